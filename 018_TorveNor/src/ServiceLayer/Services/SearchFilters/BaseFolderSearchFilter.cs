/*
 * Subclass of DefaultEntitySearchFilter adding no members, so it behaves as its base.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class BaseFolderSearchFilter : DefaultEntitySearchFilter
    {
    }
}
