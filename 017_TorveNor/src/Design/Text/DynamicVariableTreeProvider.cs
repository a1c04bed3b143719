using System.Linq;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// Wrapper class for category names for merge data
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class DynamicTreeNode
    {
        /// <summary>
        /// Display name of the category
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Value to use to select the category
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Path { get; set; }
        /// <summary>
        /// Does this node have design time content (is selectable on dialog tag properties screen)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool HasDesignText { get; set; }
    }

    /// <summary>
    /// Helpers for dot-separated category paths such as "Root.Sub.Field".
    /// </summary>
    public static class TextMergeVariableTreeHelper
    {
        /// <summary>
        /// Tries to get root category of path.
        /// </summary>
        /// <param name="path">
        /// A path to evaluation.
        /// </param>
        /// <param name="rootCategory">
        /// The root category.
        /// </param>
        /// <param name="categories">
        /// A list of possible root categories.
        /// </param>
        /// <returns>
        /// True if the root category is detected and false otherwise.
        /// </returns>
        public static bool TryToGetRootCategory(string path, out string rootCategory, params string[] categories)
        {
            rootCategory = null;

            if (string.IsNullOrEmpty(path) || ((categories == null) || (categories.Length == 0)))
            {
                return false;
            }

            // Requires the dot after the category, so "Order" matches "Order.Id" but not
            // "Orders.Id"; the first matching category in argument order wins.
            rootCategory = categories.FirstOrDefault(r => path.StartsWith(r + "."));
            return rootCategory != null;
        }

        /// <summary>
        /// Trims the sub path from root category of path.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="subPath">
        /// The sub path.
        /// </param>
        /// <param name="categories">
        /// The root categories list.
        /// </param>
        /// <returns>
        /// True if can trim the sub path from path and false otherwise.
        /// </returns>
        public static bool TryToRemoveRootCategory(string path, out string subPath, params string[] categories)
        {
            subPath = null;

            if (string.IsNullOrEmpty(path) || ((categories == null) || (categories.Length == 0)))
            {
                return false;
            }

            string rootCategory = null;
            if (TryToGetRootCategory(path, out rootCategory, categories))
            {
                // Drops the category and its dot: "Order.Id" with "Order" gives "Id".
                subPath = path.Remove(0, rootCategory.Length + 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Concats categories by conventional delimiter '.'.
        /// </summary>
        /// <param name="categories">
        /// The categories list to concatenate.
        /// </param>
        /// <returns>
        /// The concatenated value.
        /// </returns>
        public static string ConcatCategories(params string[] categories)
        {
            // Empty or null parts are skipped; returns null when all are empty. ("A", "", "B")
            // gives "A.B".
            string path = null;
            foreach (var category in categories)
            {
                if (!string.IsNullOrEmpty(category))
                {
                    if (path == null)
                    {
                        path = category;
                    }
                    else
                    {
                        path = path + "." + category;
                    }
                }
            }

            return path;
        }

        public static bool TryToGetCategoryAndField(string mergeFieldPath, out string category, out string dataField)
        {
            category = null;
            dataField = null;

            if (string.IsNullOrEmpty(mergeFieldPath))
            {
                return false;
            }

            // Splits at the last dot: "A.B.C" gives category "A.B" and field "C"; a path with no
            // dot fails.
            var idx = mergeFieldPath.LastIndexOf('.');
            if (idx == -1)
            {
                return false;
            }

            category = mergeFieldPath.Substring(0, idx);
            var start = idx + 1;
            dataField = mergeFieldPath.Substring(start, mergeFieldPath.Length - start);
            return true;
        }
    }
}
