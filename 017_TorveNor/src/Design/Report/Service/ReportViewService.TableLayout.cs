/*
 * Renders a table template into an Aspose.Cells worksheet at a given start cell, and also serves
 * two report view requests for editable rows and grid data. BuildLayoutElements first turns the
 * template's cells into layout entries. It shifts or hides entries whose data fields resolve to
 * nothing and works out their column and row spans; an entry taken off the grid gets row and
 * column -1. BuildTableLayout then sizes rows and columns, writes each remaining entry's text or
 * formatted field value into its top-left cell, merges spanned ranges and applies alignment and
 * then borders. The style helpers turn template alignment, wrapping and border settings into
 * Aspose styles, falling back to a default of left/top alignment with thin black borders.
 * ValidateAndSaveRow and GetGridViewResultData look up a stored report view context by id and pass
 * the work to an editable data source or the report helper.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Data;
using System;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using Aspose.Cells;
using System.Drawing;
using Range = Aspose.Cells.Range;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportViewService : AuthenticatedService, IReportViewService
    {
        /// <summary>
        /// Draws the table with its top-left corner at startRowIndex/startColumnIndex and returns a
        /// range built from that corner plus the row and column counts the layout used.
        /// </summary>
        static Range BuildTableLayout(int startRowIndex, int startColumnIndex, DataPair[] data, TableTemplate tableTemplate, Worksheet excelWorksheet)
        {
            List<TableCellLayoutInfo> elements = BuildLayoutElements(data, tableTemplate);
            
            // Entries hidden at -1 don't raise the maximum, so the grid size comes from visible
            // entries only: visible rows 0 to 2 give rowCount 3. If every entry is hidden, both
            // counts become 0 and nothing is drawn.
            int rowCount = elements.Count > 0 ? elements.Max(element => element.Row) + 1 : 0;
            int columnCount = elements.Count > 0 ? elements.Max(element => element.Column) + 1 : 0;

            for(int column = 0;column < columnCount; column++)
            {
                double columnWidth = excelWorksheet.Cells.GetColumnWidthPixel(startColumnIndex + column);

                // ConfiguredColumns may be null. A slot applies to the column whose zero-based
                // Index equals the offset from startColumnIndex.
                TableSlotInfo width = (tableTemplate.ConfiguredColumns ?? new TableSlotInfo[0]).FirstOrDefault(item => item.Index == column);
                if (width != null)
                {
                    if (width.LengthType == LengthType.Pixel)
                    {
                        if (width.Width.HasValue)
                        {
                        }
                    }
                    else if (width.LengthType == LengthType.Percentage)
                    {

                    }
                }
                else
                {
                    // Only a column with no configured slot is auto-fitted; a configured slot of
                    // either length type skips the auto-fit.
                    excelWorksheet.AutoFitColumn(startColumnIndex + column);
                }
            }

            for (int row = 0;row < rowCount; row++)
            {
                // The row keeps the sheet's current pixel height unless a configured slot gives a
                // Height, and the height is written back either way.
                int rowHeight = excelWorksheet.Cells.GetRowHeightPixel(startRowIndex + row);

                TableSlotInfo height = (tableTemplate.ConfiguredRows ?? new TableSlotInfo[0]).FirstOrDefault(item => item.Index == row);
                if (height != null)
                {
                    if (height.Height.HasValue)
                    {
                        rowHeight = (int)height.Height.GetValueOrDefault();
                    }
                }
                excelWorksheet.Cells.SetRowHeightPixel(startRowIndex + row, rowHeight);

                for(int column = 0; column < columnCount; column++)
                {
                    // Linear search per grid slot. Entries hidden at -1 never match, and if two
                    // entries share a slot only the first in list order is drawn.
                    TableCellLayoutInfo info = elements.FirstOrDefault(item => item.Row == row && item.Column == column);
                    if (info != null)
                    {
                        // Every data template of an entry writes into the same top-left cell, so
                        // with several templates the last one that sets a value wins, and each one
                        // reapplies its own cell style.
                        foreach(CellDataTemplate cellTemplate in info.CellDataTemplateList)
                        {
                            Cell excelCell = excelWorksheet.Cells[startRowIndex + row, startColumnIndex + column];
                            if (cellTemplate is CellTextTemplate)
                            {
                                SetCellText(excelCell, (CellTextTemplate)(object)cellTemplate);
                            }
                            else if (cellTemplate is CellFieldTemplate)
                            {
                                SetCellField(excelCell, (CellFieldTemplate)(object)cellTemplate, data);
                            }

                            SetCellStyle(excelCell, cellTemplate.Style);
                        }

                        // Spans of 0 or 1 become a single cell; 0 is what BuildLayoutElements
                        // stores for SpanBehavior.None. Example: RowSpan 2 and ColumnSpan 3 at
                        // offset (1,0) cover rows start+1 to start+2 and columns start to start+2,
                        // and the range is merged.
                        var columnSpan = info.ColumnSpan > 1 ? info.ColumnSpan : 1;
                        var rowSpan =  info.RowSpan > 1 ? info.RowSpan : 1;
                        var range = excelWorksheet.Cells.CreateRange(startRowIndex + row, startColumnIndex + column, rowSpan, columnSpan);
                        if (columnSpan > 1 || rowSpan > 1)
                        {
                            range.Merge();
                        }
                        
                        // The fresh style from BuildCellTemplateStyle replaces the range's style
                        // with alignment and wrapping only. Borders therefore have to be added
                        // afterwards by SetCellRangeBorder, which touches borders alone; swapping
                        // these two calls would lose the borders.
                        range.SetStyle(BuildCellTemplateStyle(excelWorksheet, info.Style));
                        SetCellRangeBorder(range, info.Style);
                    }
                }
            }

            return Utilities.Data.ExcelUtility.CreateRangeFromIndices(excelWorksheet.Cells, startRowIndex, startColumnIndex, startRowIndex + rowCount, startColumnIndex + columnCount);
        }

        /// <summary>
        /// Writes the template's fixed text; a null cell is ignored.
        /// </summary>
        static void SetCellText(Cell? cell, CellTextTemplate template)
        {
            if(cell is not null)
                cell.Value = template.Text;
        }

        static void SetCellField(Cell? cell, CellFieldTemplate template, DataPair[] data)
        {
            if (cell is null) return;
            
            // A null data array is treated as empty, so the field resolves to null and NullString
            // is used.
            object? cellValue = GetValue(data ?? new DataPair[0], template.FieldName);
            // Example: value 3.5 with StringFormat "{0:0.00}" gives "3.50" in a culture that uses
            // a period. A missing field, or one whose OutputValue is null, gives NullString
            // instead.
            var cellString = cellValue is null ? template.NullString : GetFormatedText(template.StringFormat, cellValue);

            // A null NullString leaves the cell's existing value in place.
            if(cellString is not null)
                cell.Value = cellString;
        }

        /// <summary>
        /// Builds layout entries in passes that all change the same objects: collect, shift around
        /// empty fields, collapse configured rows and columns, then resolve spans. An entry is
        /// hidden by setting Row and Column to -1 rather than by removing it, so the returned list
        /// holds every collected entry and callers must skip negative positions.
        /// </summary>
        static List<TableCellLayoutInfo> BuildLayoutElements(DataPair[] data,  TableTemplate tableTemplate)
        {
            List<TableCellLayoutInfo> returnList = new List<TableCellLayoutInfo>();

            CellTemplate[] cells = tableTemplate.Cells ?? new CellTemplate[0];

            // These hold the highest row and column indices among collected cells, not counts.
            // They are fixed before any shifting, so later span passes measure against the
            // template's original extent.
            int maxRows = 0;
            int maxColumns = 0;

            foreach (CellTemplate cellTemplate in cells)
            {
                // Cells without items are never collected, so they take no part in shifting,
                // collapsing or span searches.
                if (!ArrayUtilities.IsEmpty(cellTemplate.Items))
                {
                    maxRows = Math.Max(maxRows, cellTemplate.Row);
                    maxColumns = Math.Max(maxColumns, cellTemplate.Column);

                    TableCellLayoutInfo item = new TableCellLayoutInfo(cellTemplate);

                    foreach (CellDataTemplate cellDataTemplate in item.CellDataTemplateList)
                    {
                        // UseMergeData marks an entry that holds at least one field template.
                        // HasValue turns true once any of its fields resolves to a non-null value;
                        // fields A and B where only B has a value give both flags true.
                        item.UseMergeData = item.UseMergeData || cellDataTemplate is CellFieldDataTemplate;

                        if (cellDataTemplate is CellFieldDataTemplate)
                        {
                            object? dataValue = GetValue(data ?? new DataPair[0], ((CellFieldDataTemplate)(object)cellDataTemplate).FieldName);
                            item.HasValue = item.HasValue || dataValue != null;
                        }
                    }

                    returnList.Add(item);
                }
            }

            // The snapshot fixes the processing order to collection order while positions are read
            // live, so a shift made for one entry is seen by every entry handled after it.
            TableCellLayoutInfo[] layoutInfos = returnList.ToArray();
            foreach (TableCellLayoutInfo layoutInfo in layoutInfos)
            {
                if (layoutInfo.NullValueBehavior == CellBehavior.None)
                    continue;

                // Only entries that have a null-value behaviour, at least one field and no
                // resolved value go on; text-only entries are never treated as empty.
                if (!layoutInfo.UseMergeData)
                    continue;
                if (layoutInfo.HasValue)
                    continue;

                if (layoutInfo.NullValueBehavior == CellBehavior.MoveRightCellLeft)
                {
                    // Example: row 0 has entries at columns 0, 1 and 2, and the one at 0 is empty
                    // with MoveRightCellLeft. The entry at 1 moves to 0 and the one at 2 moves to
                    // 1; scanning upward finds each entry at its old column before the next one
                    // shifts.
                    for (int index = layoutInfo.Column + 1; index <= maxColumns; index++)
                    {
                        TableCellLayoutInfo rightItem = returnList.FirstOrDefault(item => item.Row == layoutInfo.Row
                                                                                          && item.Column == index);
                        if (rightItem != null)
                            rightItem.Column -= 1;
                    }
                }
                else if (layoutInfo.NullValueBehavior == CellBehavior.MoveBottomCellUp)
                {
                    // Same shift down the column: each later entry up to maxRows moves up one row.
                    for (int index = layoutInfo.Row + 1; index <= maxRows; index++)
                    {
                        TableCellLayoutInfo rightItem = returnList.FirstOrDefault(item => item.Row == index
                                                                                          && item.Column == layoutInfo.Column);
                        if (rightItem != null)
                            rightItem.Row -= 1;
                    }
                }

                // The empty entry is hidden after the shift so it no longer holds the slot its
                // neighbour moved into. Any behaviour other than the two shifts still hides the
                // entry without moving the others.
                layoutInfo.Row = layoutInfo.Column = -1;
            }

            // A configured row with CollapseWhenNull hides all its entries unless one of them has
            // a field with a value, so a row of text entries alone collapses too. Rows are matched
            // by their positions after the shifts, and entries in later rows keep their row
            // numbers.
            foreach (TableSlotInfo slotInfo in tableTemplate.ConfiguredRows ?? new TableSlotInfo[0])
            {
                if (slotInfo.NullValueBehavior != TableSlotBehavior.CollapseWhenNull)
                    continue;

                if (!returnList.Where(item => item.Row == slotInfo.Index).Any(item => item.UseMergeData && item.HasValue))
                {
                    foreach (TableCellLayoutInfo matrixCell in returnList.Where(item => item.Row == slotInfo.Index))
                    {
                        matrixCell.Row = matrixCell.Column = -1;
                    }
                }
            }

            // The same rule per configured column, run after the row pass; an entry already hidden
            // by its row is no longer found in its column.
            foreach (TableSlotInfo slotInfo in tableTemplate.ConfiguredColumns ?? new TableSlotInfo[0])
            {
                if (slotInfo.NullValueBehavior != TableSlotBehavior.CollapseWhenNull)
                    continue;

                if (!returnList.Where(item => item.Column == slotInfo.Index).Any(item => item.UseMergeData && item.HasValue))
                {
                    foreach (TableCellLayoutInfo matrixCell in returnList.Where(item => item.Column == slotInfo.Index))
                    {
                        matrixCell.Row = matrixCell.Column = -1;
                    }
                }
            }

            // Span resolution runs over the snapshot, including entries already hidden, and hides
            // any entry lying under a span.
            foreach (TableCellLayoutInfo layoutInfo in layoutInfos)
            {
                // None stores 0, which BuildTableLayout draws as a single cell.
                if (layoutInfo.ColumnSpanBehavior == SpanBehavior.None)
                    layoutInfo.ColumnSpan = 0;
                else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.Specified)
                {
                    // Specified keeps the template's ColumnSpan and hides the entries it covers:
                    // Column 1 with ColumnSpan 3 hides the entries in columns 2 and 3 of that row.
                    foreach (TableCellLayoutInfo item in returnList.Where(item => item.Row == layoutInfo.Row
                                                                                  && (item.Column > layoutInfo.Column
                                                                                      && item.Column < layoutInfo.Column + layoutInfo.ColumnSpan)))
                    {
                        item.Row = item.Column = -1;
                    }
                }
                else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.AllCells)
                {
                    // AllCells stretches to the template's last column: with maxColumns 4, an
                    // entry at column 1 gets span 4 and every later entry in the row is hidden.
                    layoutInfo.ColumnSpan = maxColumns - layoutInfo.Column + 1;

                    foreach (TableCellLayoutInfo item in returnList.Where(item => item.Row == layoutInfo.Row
                                                                                  && (item.Column > layoutInfo.Column)))
                    {
                        item.Row = item.Column = -1;
                    }
                }
                else if (layoutInfo.ColumnSpanBehavior == SpanBehavior.AllFreeCells)
                {
                    // AllFreeCells stops at a later entry in the same row that has data templates
                    // and hides nothing. An entry at column 1 with such an entry at column 4 gets
                    // span 3; with none found it reaches maxColumns, as AllCells does.
                    TableCellLayoutInfo sameRowOjb = returnList.FirstOrDefault(item => item.Row == layoutInfo.Row
                                                                                       && item.Column > layoutInfo.Column
                                                                                       && item.CellDataTemplateList.Count > 0);
                    if (sameRowOjb == null)
                    {
                        layoutInfo.ColumnSpan = maxColumns - layoutInfo.Column + 1;
                    }
                    else
                    {
                        layoutInfo.ColumnSpan = sameRowOjb.Column - layoutInfo.Column;
                    }
                }

                // Row spans follow the same four rules down the entry's column, using maxRows in
                // place of maxColumns.
                if (layoutInfo.RowSpanBehavior == SpanBehavior.None)
                    layoutInfo.RowSpan = 0;
                else if (layoutInfo.RowSpanBehavior == SpanBehavior.Specified)
                {
                    foreach (TableCellLayoutInfo item in returnList.Where(item => item.Column == layoutInfo.Column
                                                                                  && (item.Row > layoutInfo.Row
                                                                                      && item.Row < layoutInfo.Row + layoutInfo.RowSpan)))
                    {
                        item.Row = item.Column = -1;
                    }
                }
                else if (layoutInfo.RowSpanBehavior == SpanBehavior.AllCells)
                {
                    layoutInfo.RowSpan = maxRows - layoutInfo.Row + 1;

                    foreach (TableCellLayoutInfo item in returnList.Where(item => item.Column == layoutInfo.Column
                                                                                  && (item.Row > layoutInfo.Row)))
                    {
                        item.Row = item.Column = -1;
                    }
                }
                else if (layoutInfo.RowSpanBehavior == SpanBehavior.AllFreeCells)
                {
                    // Example: an entry at row 0 with a data-holding entry below it at row 2 gets
                    // RowSpan 2.
                    TableCellLayoutInfo sameRowOjb = returnList.FirstOrDefault(item => item.Column == layoutInfo.Column
                                                                                       && item.Row > layoutInfo.Row
                                                                                       && item.CellDataTemplateList.Count > 0);
                    if (sameRowOjb == null)
                    {
                        layoutInfo.RowSpan = maxRows - layoutInfo.Row + 1;
                    }
                    else
                    {
                        layoutInfo.RowSpan = sameRowOjb.Row - layoutInfo.Row;
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns the OutputValue of the first pair whose Name matches by case-sensitive ordinal
        /// comparison. A missing name and a null OutputValue both give null, so callers can't tell
        /// them apart.
        /// </summary>
        static object? GetValue(IEnumerable<DataPair> data, string propertyName)
        {
            DataPair? item = data.FirstOrDefault(item => item.Name.Equals(propertyName));
            return item?.OutputValue;
        }

        /// <summary>
        /// A null or empty format falls back to "{0}", which renders the value with its own
        /// formatting under the current culture. A format with a malformed placeholder makes
        /// String.Format throw FormatException.
        /// </summary>
        static string? GetFormatedText(string format, object value)
        {
            if (string.IsNullOrEmpty(format))
                format = "{0}";

            return String.Format(format, value);
        }
        


        /// <summary>
        /// Draws a thin line on each enabled side in the border colour; BorderThickness doesn't
        /// change the line weight. Only SolidColor borders parse ColorName with
        /// ColorTranslator.FromHtml, such as "Black" or a #RRGGBB value, and other types draw
        /// transparent lines. Callers check that Border is not null first.
        /// </summary>
        static void SetStyleBordersFromTemplate(Style style, TableTemplateStyle templateStyle)
        {
            Color color = Color.Transparent;
            if (templateStyle.Border.Type == TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor)
            {
                color = System.Drawing.ColorTranslator.FromHtml(templateStyle.Border.ColorName);
            }

            if (templateStyle.HasLeftBorder)
            {
                style.SetBorder(BorderType.LeftBorder, CellBorderType.Thin, color);
            }

            if (templateStyle.HasRightBorder)
            {
                style.SetBorder(BorderType.RightBorder, CellBorderType.Thin, color);
            }

            if (templateStyle.HasTopBorder)
            {
                style.SetBorder(BorderType.TopBorder, CellBorderType.Thin, color);
            }

            if (templateStyle.HasBottomBorder)
            {
                style.SetBorder(BorderType.BottomBorder, CellBorderType.Thin, color);
            }
        }
        /// <summary>
        /// Builds a new style from the table-level template, or from the default when the template
        /// has none. It gets borders only when they are enabled, a border colour exists, thickness
        /// is positive and at least one side is set; it sets no alignment.
        /// </summary>
        static Style BuildTableCellStyle(Worksheet excelWorksheet, TableTemplate template)
        {
            Style returnStyle = excelWorksheet.Workbook.CreateStyle();

            TableTemplateStyle templateStyle = template.Style ?? BuildDefaultStyle();

            if (templateStyle.HasBorder)
            {
                if (templateStyle.Border != null)
                {
                    if (templateStyle.BorderThickness > 0 && (templateStyle.HasLeftBorder
                                                           || templateStyle.HasRightBorder
                                                           || templateStyle.HasTopBorder
                                                           || templateStyle.HasBottomBorder))
                    {
                        SetStyleBordersFromTemplate(returnStyle, templateStyle);
                    }
                }
            }

            return returnStyle;
        }


        /// <summary>
        /// Returns a new instance on each call, so callers may change it: left/top alignment with
        /// thin black solid borders on all four sides.
        /// </summary>
        static CellTemplateStyle BuildDefaultStyle()
        {
            return new CellTemplateStyle()
            {
                TextAttributes = new LabelAttributes(),
                HorizontalAlignment = TemplateHorizontalAlignment.Left,
                VerticalAlignment = TemplateVerticalAlignment.Top,
                Border = new DesignerColor()
                {
                    Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor,
                    ColorName = "Black"
                },
                HasLeftBorder = true,
                HasTopBorder = true,
                HasRightBorder = true,
                HasBottomBorder = true,
                BorderThickness = 1
            };
        }

        /// <summary>
        /// Stretch maps to Justify; Left and any value not listed map to Left.
        /// </summary>
        static TextAlignmentType ConvertTemplateAlignmentType(TemplateHorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case TemplateHorizontalAlignment.Stretch:
                    return TextAlignmentType.Justify;
                case TemplateHorizontalAlignment.Center:
                    return TextAlignmentType.Center;
                case TemplateHorizontalAlignment.Right:
                    return TextAlignmentType.Right;
                case TemplateHorizontalAlignment.Left:
                default:
                    return TextAlignmentType.Left;
            }
        }

        /// <summary>
        /// Stretch maps to Justify; Top and any value not listed map to Top.
        /// </summary>
        static TextAlignmentType ConvertTemplateAlignmentType(TemplateVerticalAlignment alignment)
        {
            switch (alignment)
            {
                case TemplateVerticalAlignment.Stretch:
                    return TextAlignmentType.Justify;
                case TemplateVerticalAlignment.Center:
                    return TextAlignmentType.Center;
                case TemplateVerticalAlignment.Bottom:
                    return TextAlignmentType.Bottom;
                case TemplateVerticalAlignment.Top:
                default:
                    return TextAlignmentType.Top;
            }
        }

        /// <summary>
        /// Creates a fresh style with alignment and wrapping only, leaving borders to
        /// SetCellRangeBorder. A null template gets the default left/top alignment.
        /// </summary>
        static Style BuildCellTemplateStyle(Worksheet excelWorksheet, CellTemplateStyle? style)
        {
            Style returnStyle = excelWorksheet.Workbook.CreateStyle();

            if (style == null)
                style = BuildDefaultStyle();

            returnStyle.HorizontalAlignment = ConvertTemplateAlignmentType(style.HorizontalAlignment);
            returnStyle.VerticalAlignment = ConvertTemplateAlignmentType(style.VerticalAlignment);
            returnStyle.IsTextWrapped = style.TextWrapping == TextWrapping.Wrap;
            

            return returnStyle;
        }

        /// <summary>
        /// Starts from the cell's current style so attributes set elsewhere are kept. It then
        /// overrides alignment, wrapping and, when borders are enabled with a colour and a positive
        /// thickness, the enabled border sides.
        /// </summary>
        static void SetCellStyle(Cell? cell, CellTemplateStyle? style)
        {
            if (cell == null)
                return;

            if (style == null)
                style = BuildDefaultStyle();

            Style excelCellStyle = cell.GetStyle();
            excelCellStyle.HorizontalAlignment = ConvertTemplateAlignmentType(style.HorizontalAlignment);
            excelCellStyle.VerticalAlignment = ConvertTemplateAlignmentType(style.VerticalAlignment);

            if (style.HasBorder
                && style.Border != null
                && style.BorderThickness > 0)
            {
                SetStyleBordersFromTemplate(excelCellStyle, style);
            }

            excelCellStyle.IsTextWrapped = style.TextWrapping == TextWrapping.Wrap;

            // The adjusted style reaches the cell only once it is written back here.
            cell.SetStyle(excelCellStyle);
        }

        static void SetCellRangeBorder(Range range, TableTemplateStyle style)
        {
            if (range == null)
                return;

            // A null style falls back to the default, so entries without a style of their own get
            // a thin black border on every side.
            if (style == null)
                style = BuildDefaultStyle();

            //  Forced to use this because the border setting on the cell doesn't work in the original excel, only with general attributes.
            //  PS: we are not using general attributes because the template only specified borders for specified blocks.
            if (style.HasBorder
                && style.Border != null)
            {
                if (style.BorderThickness > 0 && (style.HasLeftBorder
                                                  || style.HasRightBorder
                                                  || style.HasTopBorder
                                                  || style.HasBottomBorder))
                {
                    Style excelRangeStyle = range.Worksheet.Workbook.CreateStyle();
                    SetStyleBordersFromTemplate(excelRangeStyle, style);
                    // The StyleFlag limits ApplyStyle to border attributes, so the alignment and
                    // wrapping set on the range just before are kept.
                    range.ApplyStyle(excelRangeStyle, new StyleFlag() { Borders = true });
                }
            }
        }

        /// <summary>
        /// Passes the row to the first filter of the stored context that implements
        /// IEditableDataSource. An unknown context id, or a context without such a filter, returns
        /// no issues and saves nothing.
        /// </summary>
        public ValidationIssue[] ValidateAndSaveRow(AbstractUserContext context, string reportViewContextId, string rowId, DataPair[] valuesToUpdate)
        {
            ReportViewContext reportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            IEditableDataSource editableDataSource = reportViewContext?.Filters.FirstOrDefault(t => t is IEditableDataSource) as IEditableDataSource;

            if (editableDataSource is not null)
            {
                return editableDataSource.ValidateAndSaveRow(rowId, valuesToUpdate);
            }

            return new ValidationIssue[0];
        }

        public GridViewResultData? GetGridViewResultData(AbstractUserContext context, string reportViewContextId,
            ReportViewConfiguration configuration, DataPair[] selectionParams, 
            int pageIndex = 1, bool isInDesignMode = false)
        {
            ReportViewContext? viewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (viewContext == null)
            {
                return null;
            }

            // Rows are loaded only when the stored result has none, asking for data output for the
            // given page; an unknown context id has already returned null before this point.
            if (viewContext.ReportViewResult?.Rows == null)
            {
                viewContext = this.UpdateReportViewInfo(context, reportViewContextId, configuration, pageIndex,
                    ReportTextOutputType.Data);
            }

            var data = ReportHelper.GetGridViewResultData(viewContext, selectionParams, isInDesignMode);
            // Rows are released only after the grid data has been built from them, so these two
            // calls can't be swapped.
            ReportHelper.ReleaseReportViewResultRows(reportViewContextId);
            return data;
        }
    }
}
