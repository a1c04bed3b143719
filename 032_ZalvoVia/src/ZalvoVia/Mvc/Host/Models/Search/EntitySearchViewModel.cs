namespace ZalvoVia.Mvc.Host.Models.Search
{
    /// <summary>
    /// Model for the advanced search form: whether hidden entities are left out of the search.
    /// </summary>
    public class EntitySearchViewModel
    {
        public bool ExcludeHidden { get; set; }
    }
}
