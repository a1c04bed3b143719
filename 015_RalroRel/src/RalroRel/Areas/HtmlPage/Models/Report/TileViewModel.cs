/*
 * Holds a tile with its type and sort style, plus the report, folder, report context and component
 * ids it belongs to.
 */
using TorveNor.Design.Report.Tiles;
using System;
using System.Runtime.CompilerServices;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class TileViewModel
    {
        public Tile Tile { get; set; }
        public String TileType { get; set; }
        public String SortStyle { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string ReportContextId { get; set; }
        public string ComponentId { get; set; }
    }
}
