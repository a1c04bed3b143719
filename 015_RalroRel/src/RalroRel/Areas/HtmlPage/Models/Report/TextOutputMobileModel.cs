/*
 * Flattens report text items into mobile rows. Each item becomes one ReportRow whose data starts
 * with a "Text" pair, followed by two pairs for every tile the item carries. Distinct tiles are
 * collected along the way, and GroupNo is set from the position of the default group among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class TextOutputMobileModel
    {
        public string InstanceId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public int GroupNo { get; set; }
        public ReportRow[] ReportRows { get; set; }
        public TileData[] TileDatas { get; set; }

        /// <summary>
        /// A null items sequence, or a null TileDataList on any item, throws when the foreach
        /// reaches it.
        /// </summary>
        public TextOutputMobileModel(string instanceId, string folderId, string reportId, IEnumerable<ReportTextOutput> items, string defaultGroupName)
        {
            InstanceId = instanceId;
            FolderId = folderId;
            ReportId = reportId;
            // Acts as the value when no default group name is given.
            GroupNo = int.MaxValue;

            List<ReportRow> rows = new List<ReportRow>();
            List<TileData> tiles = new List<TileData>();

            foreach (ReportTextOutput item in items)
            {
                List<DataPair> data = new List<DataPair>()
                {
                    new DataPair()
                    {
                        Name = "Text",
                        OutputValue = item.ItemText
                    }
                };

                foreach (var tileData in item.TileDataList)
                {
                    var name = tileData.Title;
                    data.Add(new DataPair()
                    {
                        Name = name,
                        OutputValue = tileData.Name
                    });

                    // The second key adds "_Data" to the title, so tile "Status" gives the pairs
                    // "Status" (its Name) and "Status_Data" (its Data).
                    name = string.Format("{0}_Data", name);
                    data.Add(new DataPair()
                    {
                        Name = name,
                        OutputValue = tileData.Data
                    });
                    // A tile is listed once for each title and data type pair; the first
                    // occurrence is kept and later duplicates are skipped.
                    if(tiles.FirstOrDefault(tile => tile.Title == tileData.Title && tile.TileDataType == tileData.TileDataType) == null)
                    {
                        tiles.Add(tileData);
                    }
                }

                var row = new ReportRow()
                {
                    Data = data.ToArray(),
                    EntityActions = item.Actions
                };

                rows.Add(row);
            }

            if (!string.IsNullOrEmpty(defaultGroupName))
            {
                // The result is one-based: a match at index 1 gives 2. No match gives
                // IndexOf(null) = -1 and so 0.
                GroupNo = tiles.IndexOf(tiles.FirstOrDefault(item => item.Title == defaultGroupName)) + 1;
            }
            TileDatas = tiles.ToArray();
            ReportRows = rows.ToArray();
        }
    }
}
