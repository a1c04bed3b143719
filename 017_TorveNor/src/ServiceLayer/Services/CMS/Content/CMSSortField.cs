/*
 * Lists three sort fields for CMS content: Name, CreatedDate and ModifiedDate.
 */
namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    public enum CMSSortField
    {
        Name,
        CreatedDate,
        ModifiedDate
    }
}
