/*
 * Holds flow, folder, page name and page context ids plus page parameters as name–value pairs,
 * with the same shape as TilePartModel.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace RalroRel.Areas.HtmlPage.Models.Page
{
    public class TilesPartInputModel
    {
        public String FlowId { get; set; }
        public String FolderId { get; set; }
        public String PageName { get; set; }
        public String PageContextId { get; set; }
        public DataPair[] PageParams { get; set; }
    }
}
