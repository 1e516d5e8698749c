using System.Data;

namespace QuasaLia.WADAL.Common
{
    public class Category
    {
        /// <summary>
        /// CategoryID and CategoryName of the categories that have no parent, in ID order.
        /// </summary>
        public DataTable GetAllParentCategories()
        {
            return DbHelper.Query("SELECT CategoryID, CategoryName FROM Category WHERE ParentCategoryID IS NULL ORDER BY CategoryID");
        }
    }
}
