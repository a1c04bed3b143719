/*
 * Plain field bag for a tab folder: its id, default page name and three mode flags.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class TabFolderModel
    {
        public string FolderId = string.Empty;
        public string DefaultPageName = string.Empty;
        public bool IsSlPage = false;
        public bool IsDrillView = false;
        public bool IsFromDialog = false;
    }
}
