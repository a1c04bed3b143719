/*
 * Marks a template text slot as plain text or HTML text.
 */
namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    public enum PageTemplateType
    {
        SimpleText,
        HTMLText
    }
}
