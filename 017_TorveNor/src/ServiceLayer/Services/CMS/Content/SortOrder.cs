using System.Linq;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    /// <summary>
    /// Defines the sort order direction.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Sort in ascending order, i.e. from A to Z, small to large, etc.
        /// </summary>
        Ascending,

        /// <summary>
        /// Sort in descending order, i.e. from Z to A, large to small, etc.
        /// </summary>
        Descending
    }
}
