/*
 * Lays a flat sequence of report outputs out as a grid, and formats aggregation summaries for text
 * views. BuildReportData walks the outputs once and fills cells named TextOutput_{n}, flushing a
 * ReportRow whenever the last column is filled or the group changes. Hidden group-key columns come
 * first in the column list, then one visible column per cell slot. AreTheSame decides when the
 * group has changed. GetCountAggregation, reached through GetBlurbReportCountAggregation, looks up
 * the aggregation node for a key path and turns it into a short label.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ChartSource;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Models
{
    public static class ReportDataBuilder
    {
        /// <summary>
        /// The result is built in one pass, so its order matters: when an item has to start a new
        /// row, the pending row is flushed first. Example with columnCount 2, no groups and three
        /// items: items 0 and 1 fill TextOutput_0 and TextOutput_1 and make row 1 with item 1's
        /// RowId. Item 2 fills TextOutput_0 and is flushed after the loop as row 2 with no RowId.
        /// With the default columnCount of 1, every item becomes its own row.
        /// </summary>
        public static Tuple<ReportColumnInfo[], ReportRow[]> BuildReportData(ReportCustomOutput[] reportText, int columnCount = 1)
        {
            var columns = new List<ReportColumnInfo>();
            var rows = new List<ReportRow>();

            // Index of the slot the current item goes into; currentRowData holds the cells of the
            // row not yet flushed, and currentGroup holds the group key pairs copied into every
            // row.
            var currentColumn = 0;
            var currentGroup = new List<DataPair>();
            var currentRowData = new List<DataPair>();
            for (var i = 0; i < reportText.Length; i++)
            {

                var rowData = reportText[i];
                if (!ArrayUtilities.IsEmpty(rowData.GroupData))
                {
                    // A new group closes the pending row, so cells of different groups never share
                    // a row.
                    if (!AreTheSame(currentGroup.ToArray(), rowData.GroupData))
                    {
                        if (currentRowData.Count > 0)
                        {
                            // Pads the closed row with null-valued cells while currentColumn is
                            // below columnCount, so a short row still carries trailing slot
                            // entries.
                            while (currentColumn < columnCount)
                            {
                                currentColumn++;

                                currentRowData.Add(new DataPair
                                {
                                    Name = string.Format("TextOutput_{0}", currentColumn),
                                    OutputValue = null
                                });
                            }

                            var row = new ReportRow();

                            // Every non-null text cell of a row closed early is marked IsLastSlot,
                            // not only the final one.
                            foreach (var x in currentRowData)
                            {
                                if (x.Name.StartsWith("TextOutput_"))
                                {
                                    if(x.OutputValue!=null)
                                    {
                                        ((ReportTextCellModel)x.OutputValue).IsLastSlot = true;
                                    }
                                }
                            }

                            // Group pairs come before the cells, so the hidden group columns line
                            // up ahead of the TextOutput slots.
                            row.Data = currentGroup
                                .Union(currentRowData)
                                .ToArray();
                            // The closed row takes the RowId and SelectionParameters of its last
                            // item, the one just before the item that starts the next group.
                            row.RowId = reportText[i - 1].RowId;
                            row.SelectionParameters = reportText[i - 1].SelectionParameters;
                            rows.Add(row);
                            currentRowData = new List<DataPair>();
                        }
                        else
                        {
                            // No pending cells means the previous row ended exactly on the last
                            // column; its cells are marked IsLastSlot instead, because that row is
                            // also the last of its group.
                            if (rows.Count > 0)
                            {
                                var row = rows[rows.Count - 1];
                                foreach (var x in row.Data)
                                {
                                    if (x.Name.StartsWith("TextOutput_"))
                                    {
                                        if (x.OutputValue != null)
                                        {
                                            ((ReportTextCellModel)x.OutputValue).IsLastSlot = true;
                                        }
                                    }
                                }
                            }
                        }

                        // The group is copied into a new list, and any key name not seen before
                        // gets one hidden, groupable column.
                        if (rowData.GroupData != null)
                            currentGroup = new List<DataPair>(rowData.GroupData);

                        foreach (var group in currentGroup)
                        {
                            var columnName = group.Name;

                            var firstColumn = columns
                               .FirstOrDefault(item => item.FieldName == columnName);

                            if (firstColumn == null)
                            {
                                columns.Add(new ReportColumnInfo
                                {
                                    FieldName = columnName,
                                    Title = columnName,
                                    Width = double.PositiveInfinity,
                                    IsVisible = false,
                                    AllowGroup = true,
                                    FullTypeName = typeof(object).FullName
                                });
                            }
                        }

                        // Each group starts again at the first slot.
                        currentColumn = 0;
                    }
                    else
                    {
                        // Same group: step to the next slot, or go back to slot 0 after the last
                        // one.
                        if (currentColumn < columnCount - 1)
                        {
                            currentColumn++;
                        }
                        else
                        {
                            currentColumn = 0;
                        }
                    }

                }
                else
                {
                    // No group data: an empty pending row starts at slot 0, otherwise the index
                    // moves one slot on, up to the last.
                    if (currentRowData.Count == 0)
                    {
                        currentColumn = 0;
                    }
                    else if (currentColumn < columnCount - 1)
                    {
                        currentColumn++;
                    }
                }

                var rowCount = rows.Count - 1;
                // Alternation depends on the row index plus the slot count. For the first item,
                // (-1 + 0) % 2 is -1, so false; for its neighbour, (-1 + 1) is 0, so true. On the
                // next row, with one row already stored, the first cell gives (0 + 0), so true.
                var isAlternate = (rowCount + currentRowData.Count) % 2 == 0;

                var columnsName = string.Format("TextOutput_{0}", currentColumn);

                currentRowData.Add(new DataPair
                {
                    Name = columnsName,
                    OutputValue = new ReportTextCellModel()
                    {
                        Data = rowData,
                        IsAlternate = isAlternate
                    }
                });

                // Filling the last slot flushes the row at once, with this item's RowId and
                // SelectionParameters, and starts an empty pending row.
                var isLastColumn = currentColumn == columnCount - 1;


                if (isLastColumn)
                {
                    var row = new ReportRow();
                    row.Data = currentGroup
                                 .Union(currentRowData)
                                 .ToArray();

                    row.Data = currentGroup
                                 .Union(currentRowData)
                                 .ToArray();
                    row.RowId = reportText[i].RowId;
                    row.SelectionParameters = reportText[i].SelectionParameters;
                    rows.Add(row);
                    currentRowData = new List<DataPair>();
                }
            }

            // Cells left after the loop form a final row; unlike the other flushes, it gets no
            // RowId or SelectionParameters.
            if (currentRowData.Count > 0)
            {
                var row = new ReportRow();

                foreach (var x in currentRowData)
                {
                    if (x.Name.StartsWith("TextOutput_"))
                    {
                        if (x.OutputValue != null)
                        {
                            ((ReportTextCellModel)x.OutputValue).IsLastSlot = true;
                        }
                    }
                }

                row.Data = currentGroup
                             .Union(currentRowData)
                             .ToArray();

                row.Data = currentGroup
                             .Union(currentRowData)
                             .ToArray();
                rows.Add(row);
                currentRowData = new List<DataPair>();
            }

            // Visible slot columns are added after all hidden group columns, titled "Index 0" to
            // "Index {columnCount-1}".
            for (var i = 0; i < columnCount; i++ )
            {
                columns.Add(new ReportColumnInfo
                {
                    FieldName = string.Format("TextOutput_{0}", i),
                    Title = string.Format("Index {0}", i),
                    IsRichText = false,
                    IsVisible = true,
                    AllowSort = false,
                    AllowGroup = false,
                    AllowFilter = false,
                    FullTypeName = typeof(ReportTextCellModel).FullName,
                    Width = double.PositiveInfinity
                });
            }

            var result = new Tuple<ReportColumnInfo[], ReportRow[]>(columns.ToArray(), rows.ToArray());
            return result;
        }

        /// <summary>
        /// Compares two group keys position by position: names must match, and values must be both
        /// null or have equal ToString text. Order matters, so [A=1, B=2] and [B=2, A=1] count as
        /// different.
        /// </summary>
        static bool AreTheSame(DataPair[] first, DataPair[] second)
        {
            if (first == null)
                return second == null;
            else if (second == null)
                return first == null;

            if (first.Length != second.Length)
                return false;

            for (int i = 0; i < first.Length; i++)
            {
                if (first[i].Name != second[i].Name)
                    return false;
                if (first[i].OutputValue == null)
                {
                    if (second[i].OutputValue != null)
                        return false;
                }
                else
                {
                    if (second[i].OutputValue == null)
                        return false;
                    if ((first[i].OutputValue).ToString() != (second[i].OutputValue).ToString())
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string unless aggregation is allowed in the text view; otherwise it
        /// defers to GetCountAggregation.
        /// </summary>
        public static string GetBlurbReportCountAggregation(string[] keyName, string[] Series, AggregationGroupInfo[] aggData, bool useCount = false, bool canUseAggregationInTextView = false)
        {
            if (canUseAggregationInTextView)
                return GetCountAggregation(keyName, Series, aggData, useCount);

            return String.Empty;
        }

        public static string GetCountAggregation(string[] keyName, string[] Series, AggregationGroupInfo[] aggData, bool useCount = false)
        {
            var path = keyName.ToList();
            // Null key parts are dropped before the path is built, so a key of ["East", null]
            // looks up the same node as ["East"].
            path = path.Where(i => i != null).ToList();
            var aggResult = new List<AggregationDataGroup>();

            var testPath = new PathInfo(path);

            if (testPath.IsEmpty == false)
            {
                // Nodes are matched on the text form of their PathInfo against the text form of
                // the built path.
                var actualNode = aggData.FirstOrDefault(t => t.PathInfo == testPath.ToString());
                if (actualNode != null)
                {
                    var aggData1 = actualNode.AggregationDataGroup;

                    for (var i = 0; i < aggData1.Length; i++)
                    {
                        var aggragationDataGroup = aggData1[i];

                        // Only groups named in Series are kept, and only the first group with each
                        // name.
                        if (!Series.Contains(aggragationDataGroup.Name))
                        {
                            continue;
                        }

                        if (!aggResult.Any(t => t.Name == aggragationDataGroup.Name))
                            aggResult.Add(new AggregationDataGroup
                            {
                                Name = aggragationDataGroup.Name,
                                AggregationDataItem = aggragationDataGroup.AggregationDataItem
                            });
                    }
                }
            }
            var blurb = "";

            if (aggResult.Count > 0)
            {
                // Count mode reads the first item of the first kept group. A value of 1 gives "(1
                // item)" and 3 gives "(3 items)"; 0, a negative value or a missing item leaves the
                // text empty.
                if (useCount)
                {
                    var g = aggResult.FirstOrDefault();
                    var d = g.AggregationDataItem.FirstOrDefault();
                    var keyCount = Convert.ToDecimal(d == null ? 0 : d.Value);


                    if (keyCount > 0)
                        blurb = keyCount == 1 ? String.Format("({0:F0} item)", keyCount) : String.Format("({0:F0} items)", keyCount);
                }
                else
                {
                    foreach (var g in aggResult)
                    {
                        // Otherwise each group adds "Name: value " from its first item, using the
                        // item's Format or "{0:G}". For example, Sales with value 12.5 and no
                        // format gives "Sales: 12.5 ", trailing space included.
                        blurb = blurb + g.Name + ": " + String.Format((g.AggregationDataItem[0].Format ?? "{0:G}"), g.AggregationDataItem[0].Value) + " ";
                    }
                }
            }

            return blurb;
        }
    }
}
