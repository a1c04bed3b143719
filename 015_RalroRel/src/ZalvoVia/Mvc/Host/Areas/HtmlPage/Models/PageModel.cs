using RalroRel.Models;
using TorveNor.ServiceLayer.Services.Folder;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// A page of a folder as the page views show it: the folder, the page and, for a portal page, the
    /// page surface loaded from its configuration.
    /// </summary>
    public class PageModel
    {
        public string FolderId { get; set; }
        public string PageName { get; set; }
        public ViewPageData Page { get; set; }
        public SilverlightPageViewModel PageViewModel { get; set; }
        public bool IsAnonymousUser { get; set; }
    }
}
