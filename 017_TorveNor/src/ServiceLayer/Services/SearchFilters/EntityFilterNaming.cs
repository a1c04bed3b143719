namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    static class EntityFilterNaming
    {
        /// <summary>
        /// Does the filter name contain an argument?
        /// </summary>
        /// <param name="filterName"></param>
        /// <returns></returns>
        internal static bool HasArgument(string filterName)
        {
            // A null filterName throws here, and so do all the helpers below that call this
            // method.
            return filterName.Contains("|");
        }

        /// <summary>
        /// Concatenates base name and argument in standard format
        /// </summary>
        /// <param name="baseName">Name of filter</param>
        /// <param name="filterArgument">Argument</param>
        /// <returns>Formatted string</returns>
        internal static string ConcatArgument(string baseName, string filterArgument)
        {
            // The argument is not escaped, so an argument containing "|" is split again at the
            // first "|" by the methods below.
            return baseName + "|" + filterArgument;
        }

        /// <summary>
        /// Gets base name of filter
        /// </summary>
        /// <param name="filterName">Name of filter</param>
        /// <returns></returns>
        internal static string GetFilterBase(string filterName)
        {
            if (HasArgument(filterName))
                return filterName.Substring(0, filterName.IndexOf("|"));
            return filterName;
        }
        
        /// <summary>
        /// Gets argument of a filter
        /// </summary>
        /// <param name="filterName">Name of filter</param>
        /// <returns></returns>
        internal static string GetFilterArgument(string filterName)
        {
            if(HasArgument(filterName))
                return filterName.Substring(filterName.IndexOf("|") + 1, filterName.Length - (filterName.IndexOf("|")+1));
            return string.Empty;
        }
    }
}
