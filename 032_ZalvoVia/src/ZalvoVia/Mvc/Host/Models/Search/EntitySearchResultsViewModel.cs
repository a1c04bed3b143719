/*
 * Holds one DataGrid as the report for entity search results.
 */
namespace ZalvoVia.Mvc.Host.Models.Search
{
    public class EntitySearchResultsViewModel
    {
        public DataGrid Report { get; set; }
    }
}
