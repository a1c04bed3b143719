/*
 * Writes report content into Aspose.Cells worksheets for Excel export: a flat grid of data rows, a
 * hierarchy whose rows are indented by level into merged leading columns, nested groups with
 * optional subtotal lines, and charts that are either rendered or reduced to a two-column
 * label/value table. GetGridViewExcel builds the workbook, configures the named header and
 * data-cell styles, then writes the header row and one row per data source row. OutputGroup
 * recurses through sub-groups and hands leaf rows to OutputData, which styles each row and
 * delegates the cells to OutputExcelRow. OutputGroup and OutputData return the next free row
 * index, so callers must thread that value through in order. Cell colors come from a row-wide
 * "RowColors" entry and a per-column "<name>_Colors" entry, and the per-column entry wins.
 */
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.AOP;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Replay;
using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Configuration;
using Aspose.Cells;
using System.Drawing;
using System.Text;
using Comunication = TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.OutputTemplate;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Design.Charts;
using TorveNor.Design.Charts.ChartRenderer;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportViewService : AuthenticatedService, IReportViewService
    {
        /// <summary>
        /// Exports a chart in one of two modes: when the template asks for chart data only, it
        /// writes a "Label"/"Value" table starting at the given cell; otherwise it renders the
        /// chart and keeps its source data on a separate, hidden worksheet.
        /// </summary>
        private static void ExportExcelChartView(Worksheet worksheet, ExcelOutputTemplate template, ChartOutputData outputData, int startRowIndex, int startColumnIndex, Worksheet dataWorkSheet)
        {
            if (template.OnlyChartData)
            {
                // These names must match the keys in the ChartDataSource rows, because
                // OutputExcelRow looks each cell up by column name; the widths are not applied on
                // this path, and the two columns are sized by the autofit loop below instead.
                ColumnData[] fakeColumns = new ColumnData[2]{new ColumnData()
                {
                    Name = "Label",
                    Width = 200
                },
                new ColumnData()
                {
                    Name = "Value",
                    Width = 200
                }};

                for (int i = 0; i < fakeColumns.Length; i++)
                {
                    int columnIndex = startColumnIndex + i;
                    ColumnData columnData = fakeColumns[i];
                    Cell cell = worksheet.Cells[startRowIndex, columnIndex];
                    cell.Value = columnData.Name;
                }

                if (template.ResizeRows)
                {
                    worksheet.AutoFitRow(startRowIndex);
                }
                // The header occupies the start row, so the data begins one row below it.
                startRowIndex++;

                // No cell styles are passed, so OutputData skips row styling and only writes
                // values, alignment, wrapping and colors; the returned row index is not needed
                // because nothing is written after the table.
                OutputData(startRowIndex, startColumnIndex, outputData.ChartDataSource, fakeColumns, worksheet);

                // Autofit runs after the data is written so the widths account for both the header
                // text and every value.
                for (int i = 0; i < fakeColumns.Length; i++)
                {
                    int columnIndex = startColumnIndex + i;
                    worksheet.AutoFitColumn(columnIndex);
                }

            }
            else
            {
                // The renderer receives both sheets; the data sheet is hidden afterwards, so it
                // stays in the workbook while only the chart sheet is shown.
                ChartRenderer.Instance.RenderChart(outputData, worksheet, dataWorkSheet);
                dataWorkSheet.IsVisible = false;
            }
        }

        /// <summary>
        /// Writes a hierarchical view whose first data column is indented by each row's Level; the
        /// leading maxLevel worksheet columns act as indentation gutters, and the remaining columns
        /// are shifted right by maxLevel.
        /// </summary>
        private static void ExportExcelHierarchicalView(Worksheet worksheet, ExcelOutputTemplate template, ReportOutputData outputData, int startRowIndex, int startColumnIndex)
        {
            DesignerColor separatorColor = template.GetRowSeparatorColor();
            Style headerStyle = GetOrCreateStyle(worksheet.Workbook, "Data View Header");
            Style cellStyle = GetOrCreateStyle(worksheet.Workbook, "Data Cell");
            Style alternateCellStyle = GetOrCreateStyle(worksheet.Workbook, "Alternated Data Cell");

            // An empty format list is replaced on the template itself with one default entry, so
            // the FirstOrDefault call below always finds an element.
            if (ArrayUtilities.IsEmpty(template.GroupLevelFormat))
            {
                template.GroupLevelFormat = new GroupLevelFormat[]
                {
                    new GroupLevelFormat()
                };
            }

            HierarchicalViewOutputDataRow[] rows = outputData.HierarchicalViewOutputData.Rows;
            // Rows must be non-empty, because Max on an empty sequence throws
            // InvalidOperationException.
            int maxLevel = rows.Select<HierarchicalViewOutputDataRow, int>(t => t.Level).Max();
            // Each gutter column gets the first format's indentation width; with maxLevel 2,
            // columns 0 and 1 are resized and data columns start after them.
            for (int i = 0; i < maxLevel; i++)
            {
                worksheet.Cells.SetColumnWidthPixel(i, template.GroupLevelFormat.FirstOrDefault().IndentationLevel);
            }

            // The header row merges columns 0 through maxLevel, so the first column title spans
            // the whole gutter.
            ExcelUtility.CreateRangeFromIndices(worksheet.Cells, startRowIndex, 0, startRowIndex, maxLevel).Merge();

            // Output the header names
            if (template.IncludeColumnHeaders)
            {
                for (int i = 0; i < outputData.Columns.Length; i++)
                {
                    // With startColumnIndex 0, maxLevel 2 and three columns, the titles land at
                    // column 0 (the merged gutter), then at columns 3 and 4.
                    int columnIndex = startColumnIndex + i + maxLevel;
                    ColumnData columnData = outputData.Columns[i];
                    ExcelUtility.SetColumnWidth(worksheet, columnIndex, columnData.Width);
                    Cell cell = worksheet.Cells[startRowIndex, i == 0 ? 0 : columnIndex];
                    cell.SetStyle(headerStyle);
                    ExcelUtility.SetValue(cell, columnData.Name);
                    ExcelUtility.SetBorders(cell, template.GetTitleSeparatorColor(), false, false, true, (i < outputData.Columns.Length), LineWeight.Light);
                }

                if (template.ResizeRows)
                {
                    worksheet.AutoFitRow(startRowIndex);
                }

                startRowIndex++;
            }

            // Output the data
            ColumnData[] columns = outputData.Columns;
            for (int i = 0; i < rows.Length; i++)
            {
                HierarchicalViewOutputDataRow hierarchicalViewOutputDataRow = rows[i];
                DynamicDataRow dynamicDataRow = hierarchicalViewOutputDataRow.Value;
                ExcelUtility.CreateRangeFromIndices(worksheet.Cells, startRowIndex, hierarchicalViewOutputDataRow.Level, startRowIndex, maxLevel).Merge();

                // Setting the style of the current row
                Style currentCellStyle = i % 2 == 0 ? alternateCellStyle : cellStyle;
                // Even row positions take the alternate style, so the first data row (i = 0) uses
                // "Alternated Data Cell".
                if (currentCellStyle != null)
                {
                    // The border settings are written onto the shared style object before it is
                    // applied, and they differ only for the first row (i == 0).
                    ExcelUtility.SetBorders(currentCellStyle, separatorColor, i == 0, true, false, false, LineWeight.Light);
                    int startColumn = startColumnIndex;
                    // The styled range covers gutter and data columns; with startColumnIndex 0,
                    // three columns and maxLevel 2 it spans columns 0 to 4.
                    int endColumn = startColumnIndex + columns.Length - 1 + maxLevel;
                    ExcelUtility.CreateRangeFromIndices(worksheet.Cells, startRowIndex, startColumn, startRowIndex, endColumn).SetStyle(currentCellStyle);
                }

                // Output the data 
                for (int j = 0; j < columns.Length; j++)
                {
                    // The first value sits at the row's own Level, inside a range merged from
                    // Level to maxLevel; a level-1 row with maxLevel 2 writes it at column 1,
                    // merged over 1..2, and the other values at columns 3 and 4.
                    int columnIndex = j == 0 ? hierarchicalViewOutputDataRow.Level : startColumnIndex + j + maxLevel;
                    ColumnData columnData = columns[j];
                    CellValue cellValue = dynamicDataRow.GetByName(columnData.Name);
                    if (cellValue != null && cellValue.HasValue)
                    {
                        ExcelUtility.SetHorizontalAlignment(worksheet.Cells[startRowIndex, columnIndex], columnData.Alignment);
                        bool formatSpecialDataTypes = false;
                        // A typed write with the column format is attempted only when a format
                        // exists and the value is boolean, numeric or a date.
                        if (!System.String.IsNullOrEmpty(columnData.ValueFormat))
                        {
                            if (cellValue.IsBoolean)
                            {
                                ExcelUtility.SetValue(worksheet.Cells[startRowIndex, columnIndex], cellValue.BooleanValue, columnData.ValueFormat);
                                formatSpecialDataTypes = true;
                            }
                            else if (cellValue.IsNumber)
                            {
                                ExcelUtility.SetValue(worksheet.Cells[startRowIndex, columnIndex], cellValue.NumberValue, columnData.ValueFormat);
                                formatSpecialDataTypes = true;
                            }
                            else if (cellValue.IsDate)
                            {
                                ExcelUtility.SetValue(worksheet.Cells[startRowIndex, columnIndex], cellValue.DateValue, columnData.ValueFormat);
                                formatSpecialDataTypes = true;
                            }
                        }

                        // Text values, and any value without a format, are written from the raw
                        // value instead.
                        if (!formatSpecialDataTypes)
                        {
                            ExcelUtility.SetValue(worksheet.Cells[startRowIndex, columnIndex], dynamicDataRow.GetByName(columnData.Name).RawValue, columnData.ValueFormat);
                        }
                    }

                    // Setting the style of the cell based on the row column
                    DesignerColor foregroundColor = null;
                    DesignerColor backgroundColor = null;

                    // Row-wide colors are read first; only solid-color entries are taken, and
                    // gradient entries are ignored.
                    CellValue rowColors = dynamicDataRow.GetByName("RowColors");

                    if (rowColors != null)
                    {
                        Comunication.ReportColors reportColors = rowColors.RawValue as Comunication.ReportColors;

                        if (reportColors != null)
                        {
                            if (reportColors.Foreground != null && reportColors.Foreground.Type == ThemeGradientType.SolidColor)
                            {
                                foregroundColor = reportColors.Foreground;
                            }

                            if (reportColors.Background != null && reportColors.Background.Type == ThemeGradientType.SolidColor)
                            {
                                backgroundColor = reportColors.Background;
                            }
                        }
                    }

                    // Per-column colors are read second and overwrite the row colors field by
                    // field; for example, a solid red row background with a solid blue
                    // "Price_Colors" foreground gives the Price cell blue text on red.
                    CellValue columnColors = dynamicDataRow.GetByName(string.Format("{0}_Colors", columnData.Name));
                    if (columnColors != null)
                    {
                        Comunication.ReportColors reportColors = columnColors.RawValue as Comunication.ReportColors;

                        if (reportColors != null)
                        {
                            if (reportColors.Foreground != null && reportColors.Foreground.Type == ThemeGradientType.SolidColor)
                            {
                                foregroundColor = reportColors.Foreground;
                            }

                            if (reportColors.Background != null && reportColors.Background.Type == ThemeGradientType.SolidColor)
                            {
                                backgroundColor = reportColors.Background;
                            }
                        }
                    }

                    // Colors are applied even when the cell received no value, so empty cells
                    // still show the row or column colors.
                    if (foregroundColor != null)
                    {
                        ExcelUtility.SetFontColor(worksheet.Cells[startRowIndex, columnIndex], foregroundColor);
                    }

                    if (backgroundColor != null)
                    {
                        ExcelUtility.SetBackground(worksheet.Cells[startRowIndex, columnIndex], backgroundColor);
                    }
                }

                if (hierarchicalViewOutputDataRow.Level > 0)
                {
                    SetOutlineLevel(worksheet, startRowIndex, hierarchicalViewOutputDataRow.Level);
                }

                // Autofit runs after the values are written so the row height reflects wrapped or
                // larger content.
                if (template.ResizeRows)
                {
                    worksheet.AutoFitRow(startRowIndex);
                }

                startRowIndex++;
            }
        }

        private static void SetOutlineLevel(Worksheet worksheet, int row, int level)
        {
        }

        /// <summary>
        /// Writes one group title row, then either its sub-groups (recursively, one level deeper)
        /// or its data rows, then an optional subtotal line, and returns the index of the next free
        /// row.
        /// </summary>
        private static int OutputGroup(int rowIndex, int groupColumnStartIndex, int columnIndex, ReportGroup group, ColumnData[] columns, Worksheet excelWorksheet,
                                        int level = 0, bool autofit = true, bool outlineLevel = false, bool indentLevel = false, TorveNor.Design.Report.OutputTemplate.GroupLevelFormat[] groupsFormat = null, DesignerColor separatorColor = null)
        {
            // A level beyond the configured formats reuses the last one: with two formats, level 3
            // uses index 1, and an empty list gives a default format.
            TorveNor.Design.Report.OutputTemplate.GroupLevelFormat groupLevelFormat = (ArrayUtilities.IsEmpty(groupsFormat)
                ? new TorveNor.Design.Report.OutputTemplate.GroupLevelFormat()
                : groupsFormat[Math.Min(level, groupsFormat.Length - 1)]);

            Style groupStyle = BuildGroupCellStyle(excelWorksheet, groupLevelFormat);

            // With indentation on, each level owns one gutter column, sized to that level's
            // indentation width.
            if (indentLevel)
            {
                excelWorksheet.Cells.SetColumnWidthPixel(groupColumnStartIndex + level, groupLevelFormat.IndentationLevel);
            }

            // Merge cells
            int startingColumn = indentLevel ? groupColumnStartIndex + level : columnIndex;
            // With indentation on, groupColumnStartIndex 0, level 1, columnIndex 3 and four
            // columns, the title starts at column 1 and the merge ends at column 6.
            int maxColumnIndex = indentLevel ? columnIndex + columns.Length - 1 : columns.Length;

            // The title reads "ColumnTitle: Name" when a column title exists, otherwise just the
            // group name.
            ExcelUtility.SetValue(excelWorksheet.Cells[rowIndex, startingColumn], (group.ColumnTitle != null
                ? string.Format("{0}: {1}", group.ColumnTitle, group.Name)
                : group.Name));

            if (groupStyle != null)
            {
                // The group style spans from the first gutter column, which is wider than the
                // merged title range, so the indentation cells to the left of the title share the
                // group's look.
                ExcelUtility.CreateRangeFromIndices(excelWorksheet.Cells, rowIndex, groupColumnStartIndex, rowIndex, maxColumnIndex).SetStyle(groupStyle);
            }
            ExcelUtility.CreateRangeFromIndices(excelWorksheet.Cells, rowIndex, startingColumn, rowIndex, maxColumnIndex).Merge();

            if (outlineLevel)
            {
                SetOutlineLevel(excelWorksheet, rowIndex, level);
            }

            if (autofit)
            {
                excelWorksheet.AutoFitRow(rowIndex);
            }

            // Children start on the row after the title.
            rowIndex++;
            // Output all sub groups
            if (ArrayUtilities.IsNotEmpty(group.SubGroups))
            {
                // Each recursive call returns the next free row, which becomes the starting row of
                // the following sibling.
                foreach (ReportGroup subGroup in group.SubGroups)
                {
                    rowIndex = OutputGroup(rowIndex, groupColumnStartIndex, columnIndex, subGroup, columns, excelWorksheet, level + 1, autofit,
                                    outlineLevel, indentLevel, groupsFormat, separatorColor);
                }
            }
            // Or output data rows when no sub groups
            else
            {
                // Leaf groups style their rows with the named data styles that GetGridViewExcel
                // configures.
                Style style = excelWorksheet.Workbook.GetNamedStyle("Data Cell");
                Style alternatedStyle = excelWorksheet.Workbook.GetNamedStyle("Alternated Data Cell");
                // Because level + 1 is at least 1, OutputData starts each row's style at
                // groupColumnStartIndex, so data rows also cover the gutter columns.
                rowIndex = OutputData(rowIndex, columnIndex, group.DataRows, columns, excelWorksheet, level + 1, autofit,
                                        outlineLevel, style, alternatedStyle, separatorColor, groupColumnStartIndex);
            }

            // Output subtotals
            if (ArrayUtilities.IsNotEmpty(group.SubTotals) && groupLevelFormat.IncludeSubtotals)
            {
                // Each subtotal adds "Label: value " with ValueFormat used as a composite format
                // string; a label "Total" with format "{0}" and value 12 gives "Total: 12", and
                // the trailing space is trimmed before writing.
                StringBuilder subTotalsText = new StringBuilder();

                foreach (DynamicDataRow subTotalRow in group.SubTotals)
                {
                    subTotalsText.AppendFormat("{0}", subTotalRow.GetByName("Label").TextValue);
                    subTotalsText.AppendFormat(": {0}", string.Format(subTotalRow.GetByName("ValueFormat").TextValue, subTotalRow.GetByName("Value").RawValue));
                    subTotalsText.Append(" ");
                }

                if (subTotalsText.Length > 0)
                {
                    ExcelUtility.SetValue(excelWorksheet.Cells[rowIndex, startingColumn], subTotalsText.ToString().TrimEnd());

                    Aspose.Cells.Range range = ExcelUtility.CreateRangeFromIndices(excelWorksheet.Cells, rowIndex, startingColumn, rowIndex, maxColumnIndex);
                    range.Merge();

                    // Setting the style of the range
                    Style groupCellStyle = excelWorksheet.Workbook.GetNamedStyle("Data Cell");
                    Style groupAlternatedStyle = excelWorksheet.Workbook.GetNamedStyle("Alternated Data Cell");
                    // The choice continues the data rows' alternation: rows 0, 1, 2 use alternate,
                    // normal, alternate, so after three rows (odd count) the subtotal takes the
                    // normal style; a group with no data rows counts as zero and takes the
                    // alternate style.
                    Style currentGroupCellStyle = (group.DataRows ?? new DynamicDataRow[0]).Length % 2 == 0 ? groupAlternatedStyle : groupCellStyle;
                    if (currentGroupCellStyle != null)
                    {
                        ExcelUtility.SetBorders(currentGroupCellStyle, separatorColor, false, true, false, false, LineWeight.Light);
                        range.SetStyle(currentGroupCellStyle);
                    }

                    // Setting the style of the cell based on the groupLevelFormat
                    Style subtotalStyle = excelWorksheet.Workbook.CreateStyle();
                    // The subtotal's boldness follows the level format, and its text is
                    // right-aligned.
                    subtotalStyle.Font.IsBold = groupLevelFormat.IsBold;                         // Bold the font
                    subtotalStyle.HorizontalAlignment = TextAlignmentType.Right;                 // Horizontal Right Alignment
                    // ApplyStyle with these flags changes only bold and horizontal alignment, so
                    // the background and borders set just above are kept; a false IsBold clears
                    // bold on the range.
                    range.ApplyStyle(subtotalStyle, new StyleFlag
                    {
                        FontBold = true,
                        HorizontalAlignment = true
                    });
                    if (outlineLevel)
                    {
                        SetOutlineLevel(excelWorksheet, rowIndex, level);
                    }

                    if (autofit)
                    {
                        excelWorksheet.AutoFitRow(rowIndex);
                    }

                    rowIndex++;
                }
            }

            // The returned index counts the title row, every nested row and the subtotal row if
            // one was written.
            return rowIndex;
        }

        /// <summary>
        /// Builds a workbook with a single "Data" sheet holding the report's printable columns and
        /// all data source rows, using the template's start cell, header look and alternating row
        /// backgrounds.
        /// </summary>
        internal static Workbook GetGridViewExcel(ReportViewContext context, ExcelOutputTemplate template)
        {
            List<string> views = new List<string>();
            views.Add(EnumUtility.GetName(typeof(ReportView), nameof(ReportView.Data)));

            // The sheet is found by a case-insensitive name lookup, so it can be matched whatever
            // casing CreateExcelFile gives the view name.
            Workbook workbook = CreateExcelFile(template, views);
            Worksheet worksheet = ExcelUtility.GetWorksheetByCaseInsensitiveName(workbook.Worksheets, ReportView.Data.ToString());
            // Only columns marked IncludeInPrint are exported, and their order here decides the
            // column order in the sheet.
            ReportColumnInfo[] columnInfo = context.Configuration.Columns.Where(c => c.IncludeInPrint).ToArray();
            // A column with FormatOptions None gets no ValueFormat, so OutputExcelRow writes its
            // raw value; the others get an Excel format built for the column's culture.
            ColumnData[] columns = columnInfo
                .Select(item => new ColumnData
                {
                    Name = item.Title,
                    Width = Convert.ToInt32(item.Width),
                    Filter = item.FilterText,
                    ValueFormat = (item.FormatOptions == NumberFormatOptions.None
                        ? null
                        : ReportHelper.GetExcelFormat(item, ReportHelper.GetReportColumnInfoCulture(item, context.Culture))),
                    Alignment = item.Alignment,
                    Wrapping = item.Wrapping
                }).ToArray();

            // The named styles configured here are the same ones that OutputGroup and
            // ExportExcelHierarchicalView look up by name.
            Style headerStyle = GetOrCreateStyle(workbook, "Data View Header");
            headerStyle.Font.Name = "Arial";
            // The title font size is cast to int, so any fractional part is dropped.
            headerStyle.Font.Size = (int)template.TitleFontSize;
            headerStyle.VerticalAlignment = TextAlignmentType.Center;
            if (template.IsTitleBold)
            {
                headerStyle.Font.IsBold = true;
            }
            if (template.UseTitleForegroundColor && template.TitleForegroundColor != null)
            {
                headerStyle.Font.Color = ColorTranslator.FromHtml(template.TitleForegroundColor);
            }
            if (template.UseTitleBackgroundColor && template.TitleBackgroundColor != null)
            {
                headerStyle.Pattern = BackgroundType.Solid;
                headerStyle.ForegroundColor = ColorTranslator.FromHtml(template.TitleBackgroundColor);
            }

            // Normal and alternate data rows share the 10-point Arial font and differ only in
            // their optional background color.
            Style cellStyle = GetOrCreateStyle(workbook, "Data Cell");
            cellStyle.Font.Size = 10;
            cellStyle.Font.Name = "Arial";
            cellStyle.VerticalAlignment = TextAlignmentType.Center;
            if (template.UseRowBackground && template.RowBackground != null)
            {
                cellStyle.Pattern = BackgroundType.Solid;
                cellStyle.ForegroundColor = ColorTranslator.FromHtml(template.RowBackground);
            }
            Style alternateCellStyle = GetOrCreateStyle(workbook, "Alternated Data Cell");
            alternateCellStyle.Font.Size = 10;
            alternateCellStyle.Font.Name = "Arial";
            alternateCellStyle.VerticalAlignment = TextAlignmentType.Center;
            if (template.UseRowAlternateBackground && template.AlternateRowBackground != null)
            {
                alternateCellStyle.Pattern = BackgroundType.Solid;
                alternateCellStyle.ForegroundColor = ColorTranslator.FromHtml(template.AlternateRowBackground);
            }
            DesignerColor separatorColor = template.GetRowSeparatorColor();

            // The template's start cell is 1-based and is clamped to at least 1: StartRow 0 or 1
            // gives row index 0, and StartRow 5 gives index 4.
            int startRowIndex = Math.Max(1, template.StartRow) - 1;
            int startColumnIndex = Math.Max(1, template.StartColumn) - 1;

            // Output the header names
            if (template.IncludeColumnHeaders)
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    int columnIndex = startColumnIndex + i;
                    ColumnData columnData = columns[i];
                    ExcelUtility.SetColumnWidth(worksheet, columnIndex, columnData.Width);
                    Cell cell = worksheet.Cells[startRowIndex, columnIndex];
                    cell.SetStyle(headerStyle);
                    ExcelUtility.SetValue(cell, columnData.Name);
                    ExcelUtility.SetBorders(cell, template.GetTitleSeparatorColor(), false, false, true, (i < columns.Length), LineWeight.Light);
                }

                // The header takes one row, so the data starts below it.
                startRowIndex++;
            }

            // Output the data
            DataRow[] dataRows = ReportHelper.GetAllRowsOfDataSource(context)?.ToArray() ?? new DataRow[0];
            // A null data source yields an empty array, leaving a sheet with only the header row.
            foreach (DataRow row in dataRows)
            {
                DynamicDataRow dynamicDataRow = GetDynamicDataRow(context, columnInfo, row);

                // Setting the style of the current row
                Style currentCellStyle = startRowIndex % 2 == 0 ? alternateCellStyle : cellStyle;
                // Alternation follows the absolute sheet row rather than the data position: with
                // the header on row 0, the first data row has index 1 and takes the normal style.
                if (currentCellStyle != null)
                {
                    // The border settings differ only when the data row sits on sheet row 0, which
                    // happens when there is no header row and the start row is 1.
                    ExcelUtility.SetBorders(currentCellStyle, separatorColor, startRowIndex == 0, true, false, false, LineWeight.Light);
                    int startColumn = 0;
                    int endColumn = columnInfo.Length - 1;
                    ExcelUtility.CreateRangeFromIndices(worksheet.Cells, startRowIndex, startColumn, startRowIndex, endColumn).SetStyle(currentCellStyle);
                }

                OutputExcelRow(startRowIndex, startColumnIndex, dynamicDataRow, columns, worksheet);
                startRowIndex++;
            }

            return workbook;
        }

        /// <summary>
        /// Writes each data row downwards from rowIndex, styling the full row first when styles are
        /// supplied, and returns the next free row; null or empty input returns rowIndex unchanged.
        /// </summary>
        private static int OutputData(int rowIndex, int columnIndex, DynamicDataRow[] rows, ColumnData[] columns, Worksheet excelWorksheet,
                                        int level = 0, bool autofit = true, bool outlineLevel = false, Style cellStyle = null, Style alternatedCellStyle = null, DesignerColor separatorColor = null, int styleColumnStartIndex = 0)
        {
            // Output each row
            if (ArrayUtilities.IsNotEmpty(rows))
            {
                for (int j = 0; j < rows.Length; j++)
                {
                    DynamicDataRow dynamicDataRow = rows[j];

                    // Setting the style of the row
                    Style currentCellStyle = j % 2 == 0 ? alternatedCellStyle : cellStyle;
                    if (currentCellStyle != null)
                    {
                        // The border settings are written onto the shared style object before it
                        // is applied, and they differ only for the first row (j == 0).
                        ExcelUtility.SetBorders(currentCellStyle, separatorColor, j == 0, true, false, false, LineWeight.Light);

                        // Nested rows (level above 0) start their style at styleColumnStartIndex
                        // so the group's indentation columns are covered too; top-level rows start
                        // at their own first column.
                        int startColumn = level > 0 && styleColumnStartIndex >= 0 ? styleColumnStartIndex : columnIndex;
                        int endColumn = columnIndex + columns.Length - 1;
                        ExcelUtility.CreateRangeFromIndices(excelWorksheet.Cells, rowIndex, startColumn, rowIndex, endColumn).SetStyle(currentCellStyle);
                    }

                    // Row styling comes before the cell writes so that per-cell alignment,
                    // wrapping and colors are set on top of it.
                    OutputExcelRow(rowIndex, columnIndex, dynamicDataRow, columns, excelWorksheet);

                    // Set outline level
                    if (level > 0 & outlineLevel)
                    {
                        SetOutlineLevel(excelWorksheet, rowIndex, level);
                    }

                    if (autofit)
                    {
                        excelWorksheet.AutoFitRow(rowIndex);
                    }

                    // Each row advances the index by one, so the return value equals rowIndex plus
                    // the row count.
                    rowIndex++;
                }
            }

            return rowIndex;
        }

        /// <summary>
        /// Writes one data row: column i goes to columnIndex + i, with its alignment, optional
        /// wrapping, a typed or raw value, and any solid row or column colors.
        /// </summary>
        private static void OutputExcelRow(int rowIndex, int columnIndex, DynamicDataRow row, ColumnData[] columns, Worksheet excelWorksheet)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                {
                    int currentCellIndex = columnIndex + i;
                    ColumnData columnData = columns[i];
                    CellValue cellValue = row.GetByName(columnData.Name);
                    if (cellValue != null && cellValue.HasValue)
                    {
                        ExcelUtility.SetHorizontalAlignment(excelWorksheet.Cells[rowIndex, currentCellIndex], columnData.Alignment);
                        // Wrapping is set only when the column asks for it and the cell has a
                        // value.
                        if (columnData.Wrapping == TextWrapping.Wrap)
                        {
                            ExcelUtility.SetWrapping(excelWorksheet.Cells[rowIndex, currentCellIndex]);
                        }
                        bool formatSpecialDataTypes = false;
                        // A typed write with the column format is attempted only when a format
                        // exists and the value is boolean, numeric or a date; text and unformatted
                        // values fall through to the raw write below.
                        if (!System.String.IsNullOrEmpty(columnData.ValueFormat))
                        {
                            if (cellValue.IsBoolean)
                            {
                                ExcelUtility.SetValue(excelWorksheet.Cells[rowIndex, currentCellIndex], cellValue.BooleanValue, columnData.ValueFormat);
                                formatSpecialDataTypes = true;
                            }
                            else if (cellValue.IsNumber)
                            {
                                ExcelUtility.SetValue(excelWorksheet.Cells[rowIndex, currentCellIndex], cellValue.NumberValue, columnData.ValueFormat);
                                formatSpecialDataTypes = true;
                            }
                            else if (cellValue.IsDate)
                            {
                                ExcelUtility.SetValue(excelWorksheet.Cells[rowIndex, currentCellIndex], cellValue.DateValue, columnData.ValueFormat);
                                formatSpecialDataTypes = true;
                            }
                        }

                        if (!formatSpecialDataTypes)
                        {
                            ExcelUtility.SetValue(excelWorksheet.Cells[rowIndex, currentCellIndex], row.GetByName(columnData.Name).RawValue, columnData.ValueFormat);
                        }
                    }

                    // Setting the style of the cell based on the row column
                    DesignerColor foregroundColor = null;
                    DesignerColor backgroundColor = null;

                    // Row-wide colors are read first; only solid-color foregrounds and backgrounds
                    // are accepted.
                    CellValue rowColors = row.GetByName("RowColors");

                    if (rowColors != null)
                    {
                        Comunication.ReportColors reportColors = rowColors.RawValue as Comunication.ReportColors;

                        if (reportColors != null)
                        {
                            if (reportColors.Foreground != null && reportColors.Foreground.Type == ThemeGradientType.SolidColor)
                            {
                                foregroundColor = reportColors.Foreground;
                            }

                            if (reportColors.Background != null && reportColors.Background.Type == ThemeGradientType.SolidColor)
                            {
                                backgroundColor = reportColors.Background;
                            }
                        }
                    }

                    // Per-column colors are read after the row colors and replace them field by
                    // field, so a column entry with only a solid background keeps the row's
                    // foreground.
                    CellValue columnColors = row.GetByName(string.Format("{0}_Colors", columnData.Name));
                    if(columnColors != null)
                    {
                        Comunication.ReportColors reportColors = columnColors.RawValue as Comunication.ReportColors;

                        if (reportColors != null)
                        {
                            if (reportColors.Foreground != null && reportColors.Foreground.Type == ThemeGradientType.SolidColor)
                            {
                                foregroundColor = reportColors.Foreground;
                            }

                            if (reportColors.Background != null && reportColors.Background.Type == ThemeGradientType.SolidColor)
                            {
                                backgroundColor = reportColors.Background;
                            }
                        }
                    }

                    // The colors are applied whether or not a value was written, so empty cells
                    // still carry them.
                    if (foregroundColor != null)
                    {
                        ExcelUtility.SetFontColor(excelWorksheet.Cells[rowIndex, currentCellIndex], foregroundColor);
                    }

                    if (backgroundColor != null)
                    {
                        ExcelUtility.SetBackground(excelWorksheet.Cells[rowIndex, currentCellIndex], backgroundColor);
                    }
                }
            }
        }

    }
}
