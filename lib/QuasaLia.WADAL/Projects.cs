/*
 * Reads and writes projects and their recommendation rows through DbHelper, and maps each
 * DataTable row to a model by casting its columns. Project's two list queries share one private
 * builder that joins ProjectRecommended to Project. The builder always binds the recommendation
 * type as @p0 and then appends an optional filter whose extra values follow in order.
 * ProjectRecommended builds its SELECT and DELETE from two filter constants. The two-argument
 * forms match a project under a type in any category, while the three-argument forms narrow the
 * match to one category.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QuasaLia.WAModel.Projects;
using Model = QuasaLia.WAModel.Projects;

namespace QuasaLia.WADAL.Projects
{
    public class Project
    {
        /// <summary>
        /// strWhere is used as the WHERE clause as it is.
        /// </summary>
        public List<Model.Project> GetModelList(string strWhere)
        {
            // strWhere is pasted after a fixed WHERE, so it must not be empty; a strWhere of true
            // returns every project.
            DataTable dt = DbHelper.Query("SELECT ProjectID, ProjectName, Status FROM Project WHERE " + strWhere + " ORDER BY ProjectID");
            // A direct cast throws on DBNull, so ProjectName and Status must be non-NULL on every
            // matched row.
            return dt.Rows.Cast<DataRow>().Select(r => new Model.Project
            {
                ProjectID = (int)r["ProjectID"],
                ProjectName = (string)r["ProjectName"],
                Status = (string)r["Status"]
            }).ToList();
        }

        public List<ProjectShowModel> GetProjectShowModelListByRecommendCategory(string recommendCategory)
        {
            // An empty filter leaves only the type test, so the rows of that type from every
            // category come back together.
            return GetProjectShowModelList("", recommendCategory);
        }

        public List<ProjectShowModel> GetProjectShowModelListByRecommendCategory(string recommendCategory, int categoryID)
        {
            // categoryID is @p1 because recommendCategory already fills @p0; for category 5 the
            // query ends with r.RecommendCategory = @p0 AND r.ProjectCategoryID = @p1.
            return GetProjectShowModelList(" AND r.ProjectCategoryID = @p1", recommendCategory, categoryID);
        }

        /// <summary>
        /// The projects recommended under a type, and any further filter, in the order they were added.
        /// </summary>
        private static List<ProjectShowModel> GetProjectShowModelList(string filter, params object[] values)
        {
            DataTable dt = DbHelper.Query("SELECT p.ProjectID, p.ProjectName FROM ProjectRecommended r"
                + " JOIN Project p ON p.ProjectID = r.ProjectID WHERE r.RecommendCategory = @p0" + filter
                + " ORDER BY r.ProjectRecommendedID", values);
            return dt.Rows.Cast<DataRow>().Select(r => new ProjectShowModel
            {
                ProjectID = (int)r["ProjectID"],
                ProjectName = (string)r["ProjectName"]
            }).ToList();
        }
    }

    public class ProjectRecommended
    {
        private const string KeyFilter = " WHERE ProjectID = @p0 AND RecommendCategory = @p1";
        private const string CategoryFilter = " AND ProjectCategoryID = @p2";

        public Model.ProjectRecommended GetModel(int projectID, RecommendCategory category)
        {
            // The enum member's name is the stored text, so IndexHotProjects matches rows whose
            // RecommendCategory reads IndexHotProjects.
            return GetModel(KeyFilter, projectID, category.ToString());
        }

        /// <summary>
        /// Matches only the row under the given category.
        /// </summary>
        public Model.ProjectRecommended GetModel(int projectID, RecommendCategory category, int categoryId)
        {
            return GetModel(KeyFilter + CategoryFilter, projectID, category.ToString(), categoryId);
        }

        private static Model.ProjectRecommended GetModel(string filter, params object[] values)
        {
            DataTable dt = DbHelper.Query("SELECT ProjectID, RecommendCategory, ProjectCategoryID, CreatedBy, CreatedTime"
                + " FROM ProjectRecommended" + filter, values);
            // With no matching row the result is null; with several rows it is the first one the
            // database returns. The "as" casts map a NULL ProjectCategoryID or CreatedBy to null
            // instead of throwing.
            return dt.Rows.Cast<DataRow>().Select(r => new Model.ProjectRecommended
            {
                ProjectID = (int)r["ProjectID"],
                RecommendCategory = (string)r["RecommendCategory"],
                ProjectCategoryID = r["ProjectCategoryID"] as int?,
                CreatedBy = r["CreatedBy"] as string,
                CreatedTime = (DateTime)r["CreatedTime"]
            }).FirstOrDefault();
        }

        public void Add(Model.ProjectRecommended model)
        {
            // DbHelper sends a null ProjectCategoryID or CreatedBy as DBNull, so those columns are
            // stored as NULL.
            DbHelper.Execute("INSERT INTO ProjectRecommended (ProjectID, RecommendCategory, ProjectCategoryID, CreatedBy, CreatedTime)"
                + " VALUES (@p0, @p1, @p2, @p3, @p4)",
                model.ProjectID, model.RecommendCategory, model.ProjectCategoryID, model.CreatedBy, model.CreatedTime);
        }

        public void Delete(int projectID, RecommendCategory category)
        {
            // Without the category filter, this removes the project's rows of that type under
            // every category at once.
            DbHelper.Execute("DELETE FROM ProjectRecommended" + KeyFilter, projectID, category.ToString());
        }

        /// <summary>
        /// Deletes only the row under the given category.
        /// </summary>
        public void Delete(int projectID, RecommendCategory category, int categoryId)
        {
            DbHelper.Execute("DELETE FROM ProjectRecommended" + KeyFilter + CategoryFilter, projectID, category.ToString(), categoryId);
        }
    }
}
