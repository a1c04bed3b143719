/*
 * Text output row: the displayed item text and optional tile data, on top of the folder, actions
 * and row data of ReportCustomOutput.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportTextOutput : ReportCustomOutput
    {
        /// <summary>
        /// The only constructor, so callers supply text, folder id and actions; TileDataList stays
        /// null and RowId 0 until set.
        /// </summary>
        public ReportTextOutput(string text, string folderId, EntityReportAction[] actions)
        {
            this.ItemText = text;
            this.Actions = actions;
            this.FolderId = folderId;
        }

        [DataMember]
        public string ItemText { get; set; }

        [DataMember]
        public List<TileData> TileDataList { get; set; }
    }
}
