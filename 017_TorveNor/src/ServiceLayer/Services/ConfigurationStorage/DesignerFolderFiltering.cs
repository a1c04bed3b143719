namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    using System;
    using System.Linq;

    /// <summary>
    /// Matches designer items against a DesignerFolderFilter: the search text in the name, one of
    /// the element types and one of the tags; an empty criterion matches every item.
    /// </summary>
    internal static class DesignerFolderFiltering
    {
        internal static bool IsMatch(DesignerFolderItem item, DesignerFolderFilter filter)
        {
            if (!string.IsNullOrEmpty(filter.SearchText)
                && (item.Name ?? string.Empty).IndexOf(filter.SearchText, StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }
            if (filter.ElementTypes != null && filter.ElementTypes.Length > 0
                && !(item.ElementType ?? new string[0]).Any(type => filter.ElementTypes.Contains(type)))
            {
                return false;
            }
            if (filter.Tags != null && filter.Tags.Length > 0
                && !(item.Tags ?? new string[0]).Any(tag => filter.Tags.Contains(tag, StringComparer.OrdinalIgnoreCase)))
            {
                return false;
            }
            return true;
        }
    }
}
