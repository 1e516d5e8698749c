using System;

namespace QuasaLia.WAModel.Projects
{
    /// <summary>
    /// The lists that recommend projects. A member's name is stored as a row's RecommendCategory.
    /// </summary>
    public enum RecommendCategory
    {
        IndexRecommend,
        IndexHotProjects,
        IndexSucceedProject,
        SharedProject,
        DiscoverRecommend,
        DiscoverHotProjects,
        DiscoverSucceedProject,
        FirstPageRecommendated
    }

    /// <summary>
    /// A member's name is the text stored in a project's Status.
    /// </summary>
    public enum ProjectStatus
    {
        Succeed
    }

    public class Project
    {
        public int ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string Status { get; set; }
    }

    public class ProjectRecommended
    {
        public int ProjectID { get; set; }
        public string RecommendCategory { get; set; }
        /// <summary>Set only on the rows of the per-category list.</summary>
        public int? ProjectCategoryID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// What a recommendation list shows of a project.
    /// </summary>
    public class ProjectShowModel
    {
        public int ProjectID { get; set; }
        public string ProjectName { get; set; }
    }
}
