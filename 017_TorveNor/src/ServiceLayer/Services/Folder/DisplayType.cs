/*
 * Six display kinds; Unknown is 0, so an unset value reads as Unknown.
 */
namespace TorveNor.ServiceLayer.Services.Folder
{
    public enum DisplayType
    {
        Unknown,
        Silverlight,
        Html,
        HtmlWithSilverlight,
        HtmlMobile,
        HtmlTablet
    }
}
