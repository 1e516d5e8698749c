/*
 * Pairs Browser steps with direct SQL against the same database. The helpers insert projects,
 * categories and recommendation rows, count rows using positional $n parameters, and install a
 * trigger that raises an error to force failures. Lists ties each type-wide list box to its tab
 * view, textbox, buttons, stored type and cap, so one theory covers all seven lists. xUnit creates
 * a new instance for each test, so the cleanup in the constructor and in Dispose runs around every
 * test.
 */
using System.Net;
using Npgsql;
using Xunit;

/// <summary>
/// Drives src/PageMaintenance.aspx over HTTP on the host that start.sh started, and checks the database.
/// Each test clears the recommendation and audit rows, and its own projects and categories (named "t ...").
/// </summary>
public class PageMaintenanceTests : IDisposable
{
    /// <summary>
    /// The per-category list's type; it has its own controls and its own cap, so it is not in
    /// Lists.
    /// </summary>
    const string FL = "FirstPageRecommendated";

    /// <summary>
    /// View is the tab index that Tab posts to show the list; Cap is the most rows of that type the
    /// page lets stand.
    /// </summary>
    static readonly (int View, string List, string Text, string Add, string Remove, string Type, int Cap)[] Lists =
    {
        (2, "lbProjectList", "txtProjectName", "btnAddToIndexRecommend", "btnRemoveSelectedProject", "IndexRecommend", 9),
        (2, "lbIndexHot", "txtProjectNameHot", "btnAddToIndexHot", "btnRemoveSelectedIndexHot", "IndexHotProjects", 3),
        (2, "lbProjectIndexSucceed", "txtProjectNameIndexSucceed", "btnAddToIndexSucceed", "btnRemoveSelectedIndexSucceed", "IndexSucceedProject", 3),
        (1, "lbProjectShare", "txtProjectNameShare", "btnAddToShare", "btnRemoveSelectedShare", "SharedProject", 6),
        (0, "lbDiscoverRecommend", "txtDiscoverRecommend", "btnDiscoverRecommend", "btnRemoveDiscoverRecommendAdd", "DiscoverRecommend", 6),
        (0, "lbDiscoverHot", "txtDiscoverHot", "btnDiscoverHotAdd", "btnRemoveDiscoverHot", "DiscoverHotProjects", 6),
        (0, "lbDiscoverSucceed", "txtDiscoverSucceed", "btnDiscoverSucceedAdd", "btnRemoveDiscoverSucceed", "DiscoverSucceedProject", 6),
    };

    /// <summary>
    /// Cleanup also runs first, so rows or a trigger left by an aborted run cannot skew the counts.
    /// </summary>
    public PageMaintenanceTests() => Dispose();

    public void Dispose() => Sql("DROP FUNCTION IF EXISTS test_fail() CASCADE; DELETE FROM ProjectRecommended; DELETE FROM OperationalTransaction;"
        + " DELETE FROM Project WHERE ProjectName LIKE 't %'; DELETE FROM Category WHERE CategoryName LIKE 't %'");

    [Fact]
    public void OpeningShowsTheParentCategoriesAndTheStoredRowsOfEveryList()
    {
        // The stored name contains &amp;, and the option is expected to decode to a single &, so
        // the dropdown must emit the stored text without encoding it again.
        int parent = Category("t 影视&amp;音乐");
        Category("t 子类", parent);
        // Parent categories are listed in ID order, so the page opens on the smallest one; the
        // seeded per-category row goes there to be visible without a Choose.
        int first = (int)Sql("SELECT min(CategoryID) FROM Category WHERE ParentCategoryID IS NULL")!;
        int project = Project("t 星空");
        Recommend(project, FL, first);
        foreach (var list in Lists) Recommend(project, list.Type);

        var page = new Browser();
        Assert.Equal(HttpStatusCode.OK, page.Status);
        Assert.Contains("t 影视&音乐", page.Options("ddlProjectCategory"));
        Assert.DoesNotContain("t 子类", page.Options("ddlProjectCategory"));
        // The menu marks view 0 selected on opening; the per-category list lives in that view,
        // which is why it is checked before any Tab.
        Assert.Contains("class=\"level1 selected\" href=\"javascript:__doPostBack(&#39;menuTabs&#39;,&#39;0&#39;)\"", page.Html);
        Assert.Equal(new[] { "t 星空" }, page.Options("lbProjectFLRecommended"));
        // Only the active view is rendered, so each group of lists is checked after posting its
        // tab.
        foreach (var group in Lists.GroupBy(l => l.View))
        {
            page.Tab(group.Key);
            foreach (var list in group) Assert.Equal(new[] { "t 星空" }, page.Options(list.List));
        }
    }

    [Fact]
    public void ATabShowsItsViewAndTheHomeTabShowsRowsStoredSinceTheFirstLoad()
    {
        var page = new Browser();
        // The row is stored after the first GET, so the home tab must load its list from the
        // database on the tab postback.
        Recommend(Project("t 新项目"), "IndexRecommend");
        page.Tab(1);
        Assert.Contains("lbProjectShare", page.Html);
        Assert.DoesNotContain("lbDiscoverRecommend", page.Html);
        page.Tab(2);
        Assert.Equal(new[] { "t 新项目" }, page.Options("lbProjectList"));
    }

    [Theory]
    [InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4), InlineData(5), InlineData(6)]
    public void EachListAddsAProjectOnceUpToItsCapAndRemovesTheSelected(int index)
    {
        var list = Lists[index];
        // Cap - 2 rows already exist; for a cap of 3 that is one row, 甲 and 乙 then reach the cap
        // and 丙 is refused.
        for (int i = 0; i < list.Cap - 2; i++) Recommend(Project("t 已有" + i), list.Type);
        int a = Project("t 甲"), b = Project("t 乙");
        Project("t 丙");
        var page = new Browser().Tab(list.View);

        // The clicked button's name and value are posted, as a browser does for a submit, which is
        // how WebForms detects the click.
        page.Post((list.Text, "t 甲"), (list.Add, "添加"));
        Assert.Equal(1, Count("ProjectRecommended", "ProjectID = $1 AND RecommendCategory = $2", a, list.Type));
        Assert.Equal(1, Count("OperationalTransaction", "OperationType = 'ProjectMaintenance' AND OperationResult = '添加'"));
        Assert.Contains("t 甲", page.Options(list.List));
        // A repeated add of the same project leaves the count at Cap - 1 and writes no audit row,
        // as the later audit count of 2 confirms.
        page.Post((list.Text, "t 甲"), (list.Add, "添加"));
        Assert.Equal(list.Cap - 1, Count("ProjectRecommended", "true"));
        page.Post((list.Text, "t 乙"), (list.Add, "添加"));
        // 丙 would exceed the cap, so the count stops at Cap and only the two accepted adds are
        // audited.
        page.Post((list.Text, "t 丙"), (list.Add, "添加"));
        Assert.Equal(list.Cap, Count("ProjectRecommended", "RecommendCategory = $1", list.Type));
        Assert.Equal(2, Count("OperationalTransaction", "true"));

        // Both IDs are posted under the list's name, selecting two options; each removal writes
        // its own audit row.
        page.Post((list.List, a.ToString()), (list.List, b.ToString()), (list.Remove, "删除所选"));
        Assert.Equal(list.Cap - 2, Count("ProjectRecommended", "true"));
        Assert.Equal(0, Count("ProjectRecommended", "ProjectID IN ($1, $2)", a, b));
        Assert.Equal(2, Count("OperationalTransaction", "OperationType = 'ProjectMaintenance' AND OperationResult = '删除'"));
        Assert.DoesNotContain("t 甲", page.Options(list.List));
    }

    [Fact]
    public void ThePerCategoryListFollowsTheDropdownAndCapsAndRemovesInThatCategoryOnly()
    {
        // Both are created without a parent so that the dropdown lists them.
        int categoryA = Category("t 甲类"), categoryB = Category("t 乙类");
        int shared = Project("t 共有");
        Recommend(shared, FL, categoryA);
        Recommend(Project("t 甲二"), FL, categoryA);
        // shared sits in both categories, so removing it under A must leave its row under B.
        Recommend(shared, FL, categoryB);
        Recommend(Project("t 乙二"), FL, categoryB);
        Recommend(Project("t 乙三"), FL, categoryB);
        int added = Project("t 新");
        Project("t 多");
        var page = new Browser().Choose(categoryA);
        // Rows appear in the order they were added, so 共有 comes before 甲二.
        Assert.Equal(new[] { "t 共有", "t 甲二" }, page.Options("lbProjectFLRecommended"));

        page.Post(("txtProjectNameFirstLevelRecommended", "t 新"), ("btnAddToFLR", "添加"));
        Assert.Equal(1, Count("ProjectRecommended", "ProjectID = $1 AND ProjectCategoryID = $2", added, categoryA));
        // B's 3 rows did not block 新, yet 多 is refused once A holds 3, so the cap counts one
        // category.
        page.Post(("txtProjectNameFirstLevelRecommended", "t 多"), ("btnAddToFLR", "添加"));
        Assert.Equal(3, Count("ProjectRecommended", "ProjectCategoryID = $1", categoryA));

        page.Post(("lbProjectFLRecommended", shared.ToString()), ("btnRemoveFLR", "删除所选"));
        Assert.Equal(0, Count("ProjectRecommended", "ProjectID = $1 AND ProjectCategoryID = $2", shared, categoryA));
        Assert.Equal(1, Count("ProjectRecommended", "ProjectID = $1 AND ProjectCategoryID = $2", shared, categoryB));
    }

    [Fact]
    public void AProjectIsRecommendedOnceUnderEachCategory()
    {
        int categoryA = Category("t 甲类"), categoryB = Category("t 乙类");
        int project = Project("t 项目");
        var page = new Browser();
        // The second add under B checks the duplicate test within a category; the adds under A and
        // the first under B show that another category's row does not block an add.
        foreach (int category in new[] { categoryA, categoryB, categoryB })
            page.Choose(category).Post(("txtProjectNameFirstLevelRecommended", "t 项目"), ("btnAddToFLR", "添加"));

        Assert.Equal(1, Count("ProjectRecommended", "ProjectID = $1 AND ProjectCategoryID = $2", project, categoryA));
        Assert.Equal(1, Count("ProjectRecommended", "ProjectID = $1 AND ProjectCategoryID = $2", project, categoryB));
        // The page still shows B after the last Choose, and the project appears there once.
        Assert.Equal(new[] { "t 项目" }, page.Options("lbProjectFLRecommended"));
        Assert.Equal(new[] { "t 项目" }, page.Choose(categoryA).Options("lbProjectFLRecommended"));
    }

    [Fact]
    public void AnUnknownNameIsAlertedAndANameWithAnApostropheIsFound()
    {
        // The apostrophe checks that the name lookup still finds a name containing a quote.
        int project = Project("t O'Neil");
        var page = new Browser().Tab(1);
        page.Post(("txtProjectNameShare", "t 无此项目"), ("btnAddToShare", "添加"));
        Assert.Contains("<script>alert('没有此项目！');</script>", page.Html);
        // An unknown name writes neither a recommendation nor an audit row, so the two counts sum
        // to zero.
        Assert.Equal(0, Count("ProjectRecommended", "true") + Count("OperationalTransaction", "true"));
        page.Post(("txtProjectNameShare", "t O'Neil"), ("btnAddToShare", "添加"));
        Assert.Equal(1, Count("ProjectRecommended", "ProjectID = $1", project));
    }

    [Fact]
    public void OnlyTheHomeSucceededListAsksForStatusSucceed()
    {
        // Funding is not Succeed: the discover succeeded list accepts it, while the home succeeded
        // list refuses it with the same alert as an unknown name.
        int project = Project("t 众筹中", "Funding");
        var page = new Browser();
        page.Post(("txtDiscoverSucceed", "t 众筹中"), ("btnDiscoverSucceedAdd", "添加"));
        Assert.Equal(1, Count("ProjectRecommended", "ProjectID = $1 AND RecommendCategory = 'DiscoverSucceedProject'", project));
        page.Tab(2).Post(("txtProjectNameIndexSucceed", "t 众筹中"), ("btnAddToIndexSucceed", "添加"));
        Assert.Contains("alert('没有此项目！')", page.Html);
        Assert.Equal(0, Count("ProjectRecommended", "RecommendCategory = 'IndexSucceedProject'"));
    }

    [Theory]
    [InlineData(1, "lbProjectShare", "btnRemoveSelectedShare", "SharedProject")]
    [InlineData(0, "lbProjectFLRecommended", "btnRemoveFLR", FL)]
    public void ARemovalThatFailsPartWayKeepsEveryRowAndIsAuditedAndLogged(int view, string list, string remove, string type)
    {
        int category = Category("t 分类"), a = Project("t 甲"), b = Project("t 乙");
        // Only the per-category type gets the category; shared-list rows keep a NULL
        // ProjectCategoryID.
        Recommend(a, type, type == FL ? category : null);
        Recommend(b, type, type == FL ? category : null);
        // Only b's deletion raises, so whichever order the page deletes in, a's deletion must be
        // undone too, as the count of 2 checks.
        FailOn($"DELETE ON ProjectRecommended FOR EACH ROW WHEN (OLD.ProjectID = {b})");
        // The same yyyyMMdd file name Logger uses, in the site's App_Data/Log folder reached from
        // the test's build output.
        string log = Path.Combine(AppContext.BaseDirectory, "../../../../src/App_Data/Log", DateTime.Now.ToString("yyyyMMdd") + ".log");
        // Remembering the starting length lets the check read only the text appended during this
        // test.
        long logged = File.Exists(log) ? new FileInfo(log).Length : 0;
        // Choose comes first so the dropdown holds the seeded category; the scraped form carries
        // that selection into the Tab postback.
        var page = new Browser().Choose(category).Tab(view);

        page.Post((list, a.ToString()), (list, b.ToString()), (remove, "删除所选"));
        Assert.Equal(2, Count("ProjectRecommended", "RecommendCategory = $1", type));
        Assert.Equal(1, Count("OperationalTransaction", "true"));
        // One audit row covers the whole failed removal; its description ends with a full-width
        // colon followed by the type.
        Assert.Equal(1, Count("OperationalTransaction", "OperationResult = '删除失败' AND OperationDescription LIKE $1", "%：" + type));
        Assert.Contains("test_fail raised", File.ReadAllText(log)[(int)logged..]);
    }

    [Fact]
    public void AnAddWhoseAuditRowFailsLeavesNoRecommendation()
    {
        Project("t 甲");
        // Every audit insert raises, so the add must roll back its recommendation row with it.
        FailOn("INSERT ON OperationalTransaction FOR EACH ROW");
        new Browser().Post(("txtDiscoverHot", "t 甲"), ("btnDiscoverHotAdd", "添加"));
        Assert.Equal(0, Count("ProjectRecommended", "true"));
    }

    /// <summary>
    /// A second CREATE FUNCTION would fail while one exists; Dispose drops it with CASCADE, which
    /// also removes the trigger.
    /// </summary>
    static void FailOn(string trigger) => Sql("CREATE FUNCTION test_fail() RETURNS trigger AS $$ BEGIN RAISE 'test_fail raised'; END $$ LANGUAGE plpgsql;"
        + " CREATE TRIGGER test_fail BEFORE " + trigger + " EXECUTE FUNCTION test_fail()");

    /// <summary>
    /// The default status Succeed lets a project pass the home succeeded list's status check.
    /// </summary>
    static int Project(string name, string status = "Succeed") =>
        (int)Sql("INSERT INTO Project (ProjectName, Status) VALUES ($1, $2) RETURNING ProjectID", name, status)!;

    static int Category(string name, int? parent = null) =>
        (int)Sql("INSERT INTO Category (CategoryName, ParentCategoryID) VALUES ($1, $2) RETURNING CategoryID", name, parent)!;

    /// <summary>
    /// CreatedBy stays NULL and CreatedTime is the database's now().
    /// </summary>
    static void Recommend(int project, string type, int? category = null) =>
        Sql("INSERT INTO ProjectRecommended (ProjectID, RecommendCategory, ProjectCategoryID, CreatedTime) VALUES ($1, $2, $3, now())", project, type, category);

    /// <summary>
    /// table and where are pasted into the SQL, while values bind as $1, $2 and so on in order;
    /// count(*) comes back as a long.
    /// </summary>
    static long Count(string table, string where, params object[] values) => (long)Sql($"SELECT count(*) FROM {table} WHERE {where}", values)!;

    static object? Sql(string sql, params object?[] values)
    {
        using var connection = new NpgsqlConnection("Host=127.0.0.1;Database=quasalia;Username=quasalia;Password=quasalia");
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        // Unnamed parameters bind by position to $1, $2 and so on; a null becomes DBNull so NULL
        // can be inserted.
        foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
        return command.ExecuteScalar();
    }
}
