/*
 * Acts as a stateful WebForms client for the tests. The constructor GETs the page, and each later
 * post resends the form scraped from the previous response. Html and Status always reflect the
 * latest reply. Tab and Choose cause postbacks by naming a control in __EVENTTARGET.
 */
using System.Net;
using System.Text.RegularExpressions;

/// <summary>
/// Posts the maintenance page back as a browser does: every hidden input and the selected value of each
/// dropdown of the last response, plus the fields that a step sets.
/// </summary>
class Browser
{
    static readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    List<KeyValuePair<string, string>> form = new();
    public string Html = "";
    public HttpStatusCode Status;

    public Browser() => Read(Http.GetAsync("PageMaintenance.aspx").Result);

    public Browser Post(params (string Name, string Value)[] fields)
    {
        // A name in fields drops every scraped entry of that name. fields may repeat a name, which
        // is how a multi-select sends several values.
        var posted = form.Where(f => fields.All(s => s.Name != f.Key)).Concat(fields.Select(f => KeyValuePair.Create(f.Name, f.Value)));
        Read(Http.PostAsync("PageMaintenance.aspx", new FormUrlEncodedContent(posted)).Result);
        return this;
    }

    public Browser Tab(int view) => Post(("__EVENTTARGET", "menuTabs"), ("__EVENTARGUMENT", view.ToString()));

    public Browser Choose(int category) => Post(("__EVENTTARGET", "ddlProjectCategory"), ("ddlProjectCategory", category.ToString()));

    public string[] Options(string select) =>
        Regex.Matches(Regex.Match(Html, $"<select name=\"{select}\".*?</select>", RegexOptions.Singleline).Value, "<option.*?>(.*?)</option>")
            .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();

    void Read(HttpResponseMessage response)
    {
        Status = response.StatusCode;
        Html = response.Content.ReadAsStringAsync().Result;
        // The hidden-input pattern expects the attributes in the order type, name, id, value. The
        // select pattern skips multiple selects and takes the first option marked selected before
        // the closing tag.
        form = Regex.Matches(Html, "<input type=\"hidden\" name=\"(.*?)\" id=\".*?\" value=\"(.*?)\"")
            .Concat(Regex.Matches(Html, "<select name=\"(\\w+)\"(?![^>]*multiple)[^>]*>(?:(?!</select>).)*?<option selected=\"selected\" value=\"(.*?)\"",
                RegexOptions.Singleline))
            .Select(m => KeyValuePair.Create(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
    }
}
