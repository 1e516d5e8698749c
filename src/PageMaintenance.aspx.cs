/*
 * Lets an administrator keep track of which projects fill named recommendation slots. Each slot is
 * a RecommendCategory value whose members are ProjectRecommended rows, listed in a ListBox bound
 * through projectDAL. Add handlers look up a project by the exact name typed in, then insert a
 * recommendation row and an OperationalTransaction log row inside one TransactionScope before
 * rebinding the list. Remove handlers delete each selected item and log each deletion, all inside
 * a single scope. The first-level slot is also keyed by the parent category chosen in
 * ddlProjectCategory, so its bind, add and remove all read that drop-down's selected value.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QuasaLia.WADAL;
using QuasaLia.WACommon.Log;
using QuasaLia.WAModel.Projects;
using System.Transactions;
using QuasaLia.WAModel.Management;

public partial class Page_PageMaintenance : System.Web.UI.Page
{
    /// <summary>
    /// These data-access objects are created once per page instance, and every handler in the same
    /// request shares them.
    /// </summary>
    QuasaLia.WADAL.Projects.Project projectDAL = new QuasaLia.WADAL.Projects.Project();
    QuasaLia.WADAL.Projects.ProjectRecommended recommendDAL = new QuasaLia.WADAL.Projects.ProjectRecommended();
    QuasaLia.WADAL.Management.OperationalTransaction otDAL = new QuasaLia.WADAL.Management.OperationalTransaction();
    QuasaLia.WADAL.Common.Category categoryDAL = new QuasaLia.WADAL.Common.Category();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Binding happens only on the first request. Rebinding on a postback would replace the
        // list items and lose the selections that the remove handlers read.
        if (!IsPostBack)
        {
            BindIndexRecommendProject();
            BindIndexSucceedProject();
            BindIndexHotProject();

            BindListBox(lbDiscoverRecommend, RecommendCategory.DiscoverRecommend);
            BindListBox(lbDiscoverHot, RecommendCategory.DiscoverHotProjects);
            BindListBox(lbDiscoverSucceed, RecommendCategory.DiscoverSucceedProject);

            BindShareProject();

            // BindCategory must run before the next line, because the first-level list is bound
            // for the selected value, which is the first category added. With no categories there
            // is no value for int.Parse to read.
            BindCategory();
            BindFLCListBox(lbProjectFLRecommended, RecommendCategory.FirstPageRecommendated, int.Parse(ddlProjectCategory.SelectedValue));

            // Start on view 0 and select tab 0 so that the menu and the MultiView agree.
            mv1.ActiveViewIndex = 0;
            menuTabs.Items[0].Selected = true;
        }
    }

    private void BindCategory()
    {
        DataTable dtCategory = categoryDAL.GetAllParentCategories();
        foreach (DataRow dr in dtCategory.Rows)
        {
            string name = dr["CategoryName"].ToString();
            // Decoding turns stored entities back into characters. The drop-down encodes item text
            // when it renders, so the names do not appear with entities in them.
            name = HttpUtility.HtmlDecode(name);
            ddlProjectCategory.Items.Add(new ListItem(name, dr["CategoryID"].ToString()));
        }
    }

    #region Menu
    protected void menuTabs_MenuItemClick(object sender, MenuEventArgs e)
    {
        // Each menu item's Value is the index of the view it shows. Only view 2 triggers a fresh
        // read of the home-page recommendation list.
        mv1.ActiveViewIndex = int.Parse(menuTabs.SelectedItem.Value);

        if (mv1.ActiveViewIndex == 2)
        {
            BindIndexRecommendProject();
        }
    }
    #endregion

    #region 首页-推荐项目: 接受网站运营的设置。
    protected void btnAddToIndexRecommend_Click(object sender, EventArgs e)
    {
        // The cap counts the items bound at the last bind. With 9 items already listed, the click
        // does nothing and shows no message.
        if (lbProjectList.Items.Count < 9)
        {
            AddRecommend(RecommendCategory.IndexRecommend, txtProjectName.Text.Trim());
            BindIndexRecommendProject();
        }
    }

    protected void btnRemoveSelectedProject_Click(object sender, EventArgs e)
    {
        // If Delete throws inside the scope, Complete is skipped. The catch then logs a failure
        // row. The catch also wraps the rebind, so an error there is logged as a failed removal
        // even though the deletion already completed.
        try
        {
            RemoveProjectFromRecommented(lbProjectList, RecommendCategory.IndexRecommend);
            BindIndexRecommendProject();
        }
        catch (Exception ex)
        {
            RecordFailedOperation(RecommendCategory.IndexRecommend);
            Logger.WriteErrorLog(ex);
        }
    }

    private void BindIndexRecommendProject()
    {
        // The slot is passed by its enum name. This is the same string AddRecommend stores in
        // RecommendCategory, so reads and writes match.
        lbProjectList.DataSource = projectDAL.GetProjectShowModelListByRecommendCategory(RecommendCategory.IndexRecommend.ToString());
        lbProjectList.DataTextField = "ProjectName";
        lbProjectList.DataValueField = "ProjectID";
        lbProjectList.DataBind();
    }
    #endregion

    #region  首页-热销项目
    protected void btnAddToIndexHot_Click(object sender, EventArgs e)
    {
        // The home-page hot slot holds at most 3 projects, checked against the currently bound
        // list.
        if (lbIndexHot.Items.Count < 3)
        {
            AddRecommend(RecommendCategory.IndexHotProjects, txtProjectNameHot.Text.Trim());
            BindIndexHotProject();
        }
    }

    protected void btnRemoveSelectedIndexHot_Click(object sender, EventArgs e)
    {
        try
        {
            RemoveProjectFromRecommented(lbIndexHot, RecommendCategory.IndexHotProjects);
            BindIndexHotProject();
        }
        catch (Exception ex)
        {
            RecordFailedOperation(RecommendCategory.IndexHotProjects);
            Logger.WriteErrorLog(ex);
        }
    }

    private void BindIndexHotProject()
    {
        lbIndexHot.DataSource = projectDAL.GetProjectShowModelListByRecommendCategory(RecommendCategory.IndexHotProjects.ToString());
        lbIndexHot.DataTextField = "ProjectName";
        lbIndexHot.DataValueField = "ProjectID";
        lbIndexHot.DataBind();
    }
    #endregion

    #region 首页-众筹成功项目
    protected void btnAddToIndexSucceed_Click(object sender, EventArgs e)
    {
        // The home-page success slot is also capped at 3. AddRecommend additionally requires the
        // project's status to be Succeed here.
        if (lbProjectIndexSucceed.Items.Count < 3)
        {
            AddRecommend(RecommendCategory.IndexSucceedProject, txtProjectNameIndexSucceed.Text.Trim());
            BindIndexSucceedProject();
        }
    }

    protected void btnRemoveSelectedIndexSucceed_Click(object sender, EventArgs e)
    {
        try
        {
            RemoveProjectFromRecommented(lbProjectIndexSucceed, RecommendCategory.IndexSucceedProject);
            BindIndexSucceedProject();
        }
        catch (Exception ex)
        {
            RecordFailedOperation(RecommendCategory.IndexSucceedProject);
            Logger.WriteErrorLog(ex);
        }
    }

    private void BindIndexSucceedProject()
    {
        lbProjectIndexSucceed.DataSource = projectDAL.GetProjectShowModelListByRecommendCategory(RecommendCategory.IndexSucceedProject.ToString());
        lbProjectIndexSucceed.DataTextField = "ProjectName";
        lbProjectIndexSucceed.DataValueField = "ProjectID";
        lbProjectIndexSucceed.DataBind();
    }
    #endregion

    /// <summary>
    /// Adds a project to a slot unless it is already there, logging the addition. Doubling single
    /// quotes keeps the name inside the filter literal. For example, O'Neil becomes
    /// ProjectName='O''Neil'.
    /// </summary>
    private void AddRecommend(RecommendCategory category, string projectName)
    {
        string filter = "ProjectName='" + projectName.Replace("'", "''") + "'";
        // Only the home-page success slot adds the status condition. The discover success slot
        // accepts a project in any status.
        if (category == RecommendCategory.IndexSucceedProject)
        {
            filter = filter + " AND Status='" + ProjectStatus.Succeed.ToString() + "'";
        }

        var projectModelList = projectDAL.GetModelList(filter);

        if (projectModelList.Count > 0)
        {
            // When several projects share the name, the first one returned by GetModelList is
            // used.
            int projectID = projectModelList[0].ProjectID;

            // An existing row for this project and slot turns the add into a silent no-op, which
            // keeps at most one row per pair.
            if (recommendDAL.GetModel(projectID, category) == null)
            {
                // Complete is reached only after both Add calls return. An exception skips it, and
                // the scope is disposed without committing.
                using (TransactionScope ts = new TransactionScope())
                {
                    QuasaLia.WAModel.Projects.ProjectRecommended model = new QuasaLia.WAModel.Projects.ProjectRecommended();
                    model.ProjectID = projectID;
                    model.RecommendCategory = category.ToString();
                    model.CreatedBy = HttpContext.Current.User.Identity.Name;
                    model.CreatedTime = DateTime.Now;
                    recommendDAL.Add(model);

                    OperationalTransaction ot = new OperationalTransaction();
                    ot.CreatedBy = HttpContext.Current.User.Identity.Name;
                    ot.CreateTime = DateTime.Now;
                    ot.LoginName = HttpContext.Current.User.Identity.Name;
                    ot.OperationDescription = "添加推荐项目，推荐类型：" + category.ToString()
                        + ", 添加项目名称：" + projectName;
                    ot.OperationResult = "添加";
                    ot.OperationType = OperationType.ProjectMaintenance.ToString();
                    otDAL.Add(ot);

                    ts.Complete();
                }
            }
        }
        else
        {
            // This alert appears when no project has that exact name. For the home-page success
            // slot, it also appears when a matching project is not in Succeed status.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "wrongproject", "<script>alert('没有此项目！');</script>");
        }
    }

    /// <summary>
    /// Item values are project IDs, set by DataValueField at bind time. With nothing selected, the
    /// loop does nothing and the scope completes with no work.
    /// </summary>
    private void RemoveProjectFromRecommented(ListBox lb, RecommendCategory category)
    {
        using (TransactionScope ts = new TransactionScope())
        {
            foreach (ListItem li in lb.Items)
            {
                if (li.Selected)
                {
                    recommendDAL.Delete(int.Parse(li.Value), category);

                    OperationalTransaction ot = new OperationalTransaction();
                    ot.CreatedBy = HttpContext.Current.User.Identity.Name;
                    ot.CreateTime = DateTime.Now;
                    ot.LoginName = HttpContext.Current.User.Identity.Name;
                    // The log text names only the slot, not which project was removed.
                    ot.OperationDescription = "删除推荐项目，推荐类型：" + category.ToString();
                    ot.OperationResult = "删除";
                    ot.OperationType = OperationType.ProjectMaintenance.ToString();
                    otDAL.Add(ot);
                }
            }

            // A single Complete covers every deletion and log row in this call, so they commit or
            // fail together.
            ts.Complete();
        }
    }


    #region 分享页推荐
    protected void btnAddToShare_Click(object sender, EventArgs e)
    {
        // The share slot is capped at 6 projects.
        if (lbProjectShare.Items.Count < 6)
        {
            AddRecommend(RecommendCategory.SharedProject, txtProjectNameShare.Text.Trim());
            BindShareProject();
        }
    }

    private void BindShareProject()
    {
        lbProjectShare.DataSource = projectDAL.GetProjectShowModelListByRecommendCategory(RecommendCategory.SharedProject.ToString());
        lbProjectShare.DataTextField = "ProjectName";
        lbProjectShare.DataValueField = "ProjectID";
        lbProjectShare.DataBind();
    }

    protected void btnRemoveSelectedShare_Click(object sender, EventArgs e)
    {
        try
        {
            RemoveProjectFromRecommented(lbProjectShare, RecommendCategory.SharedProject);
            BindShareProject();
        }
        catch (Exception ex)
        {
            RecordFailedOperation(RecommendCategory.SharedProject);
            Logger.WriteErrorLog(ex);
        }
    }
    #endregion

    /// <summary>
    /// Writes its log row outside any TransactionScope, after the caller's scope is already
    /// disposed. The description matches the one used for a successful removal; only
    /// OperationResult differs.
    /// </summary>
    private void RecordFailedOperation(RecommendCategory rc)
    {
        OperationalTransaction ot = new OperationalTransaction();
        ot.CreatedBy = HttpContext.Current.User.Identity.Name;
        ot.CreateTime = DateTime.Now;
        ot.LoginName = HttpContext.Current.User.Identity.Name;
        // Every caller is a remove handler, so the text always describes a deletion.
        ot.OperationDescription = "删除推荐项目，推荐类型：" + rc.ToString();
        ot.OperationResult = "删除失败";
        ot.OperationType = OperationType.ProjectMaintenance.ToString();
        otDAL.Add(ot);
    }

    #region 发现页-推荐项目: 接受网站运营的设置。
    protected void btnDiscoverRecommend_Click(object sender, EventArgs e)
    {
        // Each discover slot is capped at 6, counted from the list box as last bound.
        if (lbDiscoverRecommend.Items.Count < 6)
        {
            AddRecommend(RecommendCategory.DiscoverRecommend, txtDiscoverRecommend.Text.Trim());
            BindListBox(lbDiscoverRecommend, RecommendCategory.DiscoverRecommend);
        }
    }

    protected void btnRemoveDiscoverRecommendAdd_Click(object sender, EventArgs e)
    {
        try
        {
            // Follows the same remove, rebind and failure-logging sequence as the home-page
            // handlers, but for the discover recommendation slot.
            RemoveProjectFromRecommented(lbDiscoverRecommend, RecommendCategory.DiscoverRecommend);
            BindListBox(lbDiscoverRecommend, RecommendCategory.DiscoverRecommend);
        }
        catch (Exception ex)
        {
            RecordFailedOperation(RecommendCategory.DiscoverRecommend);
            Logger.WriteErrorLog(ex);
        }
    }
    #endregion

    #region 发现页-热销项目
    protected void btnDiscoverHotAdd_Click(object sender, EventArgs e)
    {
        // Discover hot slot: the same add flow, with a cap of 6.
        if (lbDiscoverHot.Items.Count < 6)
        {
            AddRecommend(RecommendCategory.DiscoverHotProjects, txtDiscoverHot.Text.Trim());
            BindListBox(lbDiscoverHot, RecommendCategory.DiscoverHotProjects);
        }
    }

    protected void btnRemoveDiscoverHot_Click(object sender, EventArgs e)
    {
        try
        {
            RemoveProjectFromRecommented(lbDiscoverHot, RecommendCategory.DiscoverHotProjects);

            BindListBox(lbDiscoverHot, RecommendCategory.DiscoverHotProjects);
        }
        catch (Exception ex)
        {
            RecordFailedOperation(RecommendCategory.DiscoverHotProjects);
            Logger.WriteErrorLog(ex);
        }
    }
    #endregion

    #region 发现页-众筹成功项目
    protected void btnDiscoverSucceedAdd_Click(object sender, EventArgs e)
    {
        if (lbDiscoverSucceed.Items.Count < 6)
        {
            // Unlike the home-page success slot, this add applies no status filter, so any project
            // with a matching name can be added.
            AddRecommend(RecommendCategory.DiscoverSucceedProject, txtDiscoverSucceed.Text.Trim());
            BindListBox(lbDiscoverSucceed, RecommendCategory.DiscoverSucceedProject);
        }
    }

    protected void btnRemoveDiscoverSucceed_Click(object sender, EventArgs e)
    {
        try
        {
            RemoveProjectFromRecommented(lbDiscoverSucceed, RecommendCategory.DiscoverSucceedProject);
            BindListBox(lbDiscoverSucceed, RecommendCategory.DiscoverSucceedProject);
        }
        catch (Exception ex)
        {
            RecordFailedOperation(RecommendCategory.DiscoverSucceedProject);
            Logger.WriteErrorLog(ex);
        }
    }

    #endregion

    /// <summary>
    /// Shared binder used for the discover slots. Text is the project name and value is the project
    /// ID, which is the ID the remove path parses back.
    /// </summary>
    private void BindListBox(ListBox lb, RecommendCategory rc)
    {
        lb.DataSource = projectDAL.GetProjectShowModelListByRecommendCategory(rc.ToString());
        lb.DataTextField = "ProjectName";
        lb.DataValueField = "ProjectID";
        lb.DataBind();
    }

    #region  发现页-项目分类推荐
    protected void ddlProjectCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Changing the parent category rebinds the first-level list, so it shows only that
        // category's recommendations.
        BindFLCListBox(lbProjectFLRecommended, RecommendCategory.FirstPageRecommendated, int.Parse(ddlProjectCategory.SelectedValue));
    }

    protected void btnAddToFLR_Click(object sender, EventArgs e)
    {
        // The cap of 3 applies per parent category, because the list box holds only the selected
        // category's projects.
        if (lbProjectFLRecommended.Items.Count < 3)
        {
            AddDiscoverFLRecommend(RecommendCategory.FirstPageRecommendated, txtProjectNameFirstLevelRecommended.Text.Trim(),
                int.Parse(ddlProjectCategory.SelectedValue));
            BindFLCListBox(lbProjectFLRecommended, RecommendCategory.FirstPageRecommendated, int.Parse(ddlProjectCategory.SelectedValue));
        }
    }

    /// <summary>
    /// Follows the AddRecommend flow, but the duplicate check and the new row both carry the parent
    /// category. A project can therefore hold this slot once in each of several categories.
    /// </summary>
    private void AddDiscoverFLRecommend(RecommendCategory recommendCategory, string projectName, int categoryId)
    {
        // No status condition is added here, so the only filter is the exact name with single
        // quotes doubled.
        string filter = "ProjectName='" + projectName.Replace("'", "''") + "'";

        var projectModelList = projectDAL.GetModelList(filter);
        if (projectModelList.Count > 0)
        {
            int projectID = projectModelList[0].ProjectID;

            // This uses the three-argument GetModel, so an existing row in another category does
            // not block the add.
            if (recommendDAL.GetModel(projectID, recommendCategory, categoryId) == null)
            {
                using (TransactionScope ts = new TransactionScope())
                {
                    QuasaLia.WAModel.Projects.ProjectRecommended model = new QuasaLia.WAModel.Projects.ProjectRecommended();
                    model.ProjectID = projectID;
                    model.RecommendCategory = recommendCategory.ToString();
                    model.CreatedBy = HttpContext.Current.User.Identity.Name;
                    model.CreatedTime = DateTime.Now;
                    // Writing the category ID is what lets BindFLCListBox and the category-aware
                    // Delete find this row later.
                    model.ProjectCategoryID = categoryId;
                    recommendDAL.Add(model);

                    OperationalTransaction ot = new OperationalTransaction();
                    ot.CreatedBy = HttpContext.Current.User.Identity.Name;
                    ot.CreateTime = DateTime.Now;
                    ot.LoginName = HttpContext.Current.User.Identity.Name;
                    // This log entry includes the category ID, unlike the log entries written by
                    // AddRecommend.
                    ot.OperationDescription = "添加推荐项目，推荐类型：" + recommendCategory.ToString() + ", 类别ID："
                        + categoryId + ", 添加项目名称：" + projectName;
                    ot.OperationResult = "添加";
                    ot.OperationType = OperationType.ProjectMaintenance.ToString();
                    otDAL.Add(ot);

                    ts.Complete();
                }
            }
        }
        else
        {
            ClientScript.RegisterClientScriptBlock(typeof(Page), "wrongproject", "<script>alert('没有此项目！');</script>");
        }
    }

    private void BindFLCListBox(ListBox lb, RecommendCategory rc, int categoryID)
    {
        // This is the category-filtered overload. Only rows whose category matches categoryID are
        // listed.
        lb.DataSource = projectDAL.GetProjectShowModelListByRecommendCategory(rc.ToString(), categoryID);
        lb.DataTextField = "ProjectName";
        lb.DataValueField = "ProjectID";
        lb.DataBind();
    }

    protected void btnRemoveFLR_Click(object sender, EventArgs e)
    {
        try
        {
            // The selected category is read from the drop-down posted with this click.
            RemoveProjectFromFLRRecommented(lbProjectFLRecommended, RecommendCategory.FirstPageRecommendated,
                int.Parse(ddlProjectCategory.SelectedValue));
            BindFLCListBox(lbProjectFLRecommended, RecommendCategory.FirstPageRecommendated, int.Parse(ddlProjectCategory.SelectedValue));
        }
        catch (Exception ex)
        {
            // A failure here is logged with the slot name only, without the category ID.
            RecordFailedOperation(RecommendCategory.FirstPageRecommendated);
            Logger.WriteErrorLog(ex);
        }
    }

    /// <summary>
    /// Deletes by project, slot and category, so the same project's rows in other categories stay.
    /// Each selected item gets its own log row, and all of them commit together in one scope.
    /// </summary>
    private void RemoveProjectFromFLRRecommented(ListBox lb, RecommendCategory recommendCategory, int categoryId)
    {
        using (TransactionScope ts = new TransactionScope())
        {
            foreach (ListItem li in lb.Items)
            {
                if (li.Selected)
                {
                    recommendDAL.Delete(int.Parse(li.Value), recommendCategory, categoryId);

                    OperationalTransaction ot = new OperationalTransaction();
                    ot.CreatedBy = HttpContext.Current.User.Identity.Name;
                    ot.CreateTime = DateTime.Now;
                    ot.LoginName = HttpContext.Current.User.Identity.Name;
                    ot.OperationDescription = "删除推荐项目，推荐类型：" + recommendCategory.ToString();
                    ot.OperationResult = "删除";
                    ot.OperationType = OperationType.ProjectMaintenance.ToString();
                    otDAL.Add(ot);
                }
            }

            ts.Complete();
        }
    }
    #endregion  
}
