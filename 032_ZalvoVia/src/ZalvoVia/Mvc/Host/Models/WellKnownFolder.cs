/*
 * Names two special folders, Favorites and Recent, with None as zero.
 */
namespace ZalvoVia.Mvc.Host.Models
{
    public enum WellKnownFolder
    {
        None,
        Favorites,
        Recent
    }
}
