/*
 * Tells whether a page's path changed through a rename or a move.
 */
namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    public enum PagePathChangedType
    {
        Renamed,
        Moved
    }
}
