using System.Data;

namespace HelperLib.Data.FilterCollections
{
    /// <summary>
    /// Row filters over DataTables.
    /// </summary>
    public static class FilterExtensions
    {
        /// <summary>
        /// The first row that matches the filter, or null.
        /// </summary>
        public static DataRow SelectSingle(this DataTable dt, string filter)
        {
            DataRow[] rows = dt.Select(filter);
            return rows.Length > 0 ? rows[0] : null;
        }
    }
}
