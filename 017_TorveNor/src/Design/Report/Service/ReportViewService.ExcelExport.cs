/*
 * Turns a report context into an Aspose.Cells workbook with one worksheet per exported view.
 * ProcessReportContextForExport gathers sheet names from the requested views and charts, has
 * CreateExcelFile build those sheets, sets up three named styles, and then hands each sheet it can
 * find by name to a view-specific exporter. The data, text and rich-text exporters fetch those
 * styles again by the same names, so the styles must be configured before any of them runs. Each
 * exporter starts at the template's 1-based start row and column, converted to 0-based indices.
 */
using System;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.OutputTemplate;
using System.Drawing;
using NorbeTix.UI.Utilities;
using System.Linq;
using NorbeTix.UI;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Page.HTML;
using System.Data;
using Aspose.Cells;
using TorveNor.Design.Report.Service;
using System.Globalization;
using TorveNor.Design.Charts.ChartRenderer;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// This is the master class which operates on a report and determines whether to expose the needed information to
    /// the client to allow various export views as defined below.
    /// </summary>
    public partial class ReportViewService : AuthenticatedService, IReportViewService
    {
        /// <summary>
        /// Returns null, with outputData null, when there is no template; otherwise it returns a
        /// workbook and sets outputData from the context and views. When viewToExport is null,
        /// every view becomes a sheet, and a chart view adds one sheet per chart.
        /// </summary>
        public static Workbook ProcessReportContextForExport(AbstractUserContext userContext, ReportViewContext context, ExcelOutputTemplate template, ReportView[] views, string viewToExport, out ReportOutputData outputData)
        {
            outputData = null;
            if (template == null)
            {
                return null;
            }
            outputData = BuildReportOutputData(context, views);
            // When the template gives no per-level group formats, they are copied from the
            // context's group level info, one per level, keeping its font size and indentation; a
            // null GroupLevelInfo yields an empty array.
            if (ArrayUtilities.IsEmpty(template.GroupLevelFormat))
            {
                List<GroupLevelFormat> tmpList = new List<GroupLevelFormat>();
                foreach (ReportGroupLevelInfo info in context.GroupLevelInfo ?? new ReportGroupLevelInfo[0])
                {
                    tmpList.Add(new GroupLevelFormat() { FontSize = info.FontSize, IndentationLevel = info.IndentationLevel });
                }
                template.GroupLevelFormat = tmpList.ToArray();
            }
            Dictionary<string, ChartOutputData> chartSheets = new Dictionary<string, ChartOutputData>();
            List<string> workSheetNames = new List<string>();
            int chartNumber = 0;
            // Excel limits sheet names to 31 characters; room is left for the chart renderer's
            // append text within that limit.
            int maxSheetLengthAllowed = 31 - ChartRenderer.Instance.ChartRenderDataAppendText.Length;
            for (int i = 0; i < views.Length; i++)
            {
                ReportView view = views[i];
                string workSheetName = null;
                // A Charts view with no charts falls through to the else branch and gets a sheet
                // named after the view itself.
                if (view == ReportView.Charts && outputData.Charts.IsNotEmpty())
                {
                    foreach (ChartOutputData chart in outputData.Charts)
                    {
                        // The truncated title is written back to the chart, so the chart keeps the
                        // same title as its sheet name.
                        workSheetName = chart.Title = StringUtils.Truncate(chart.Title, maxSheetLengthAllowed);
                        if (viewToExport != null && viewToExport.StartsWith("|CHART|"))
                        {
                            workSheetName = string.Format("|CHART|{0}", workSheetName);
                            if (string.Compare(workSheetName, viewToExport) != 0)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Clashing names are compared ignoring case, as Excel sheet names are.
                            // The suffix is the running chart count: with a limit of 25 and
                            // chartNumber 3, a second "Sales" becomes "Sales_3", with the title
                            // first cut to 23 characters so the suffix fits.
                            if (workSheetNames.Contains(workSheetName, StringComparer.OrdinalIgnoreCase))
                            {
                                workSheetName = string.Format("{0}_{1}",StringUtils.Truncate(workSheetName,maxSheetLengthAllowed - chartNumber.ToString().Length - 1), chartNumber);
                            }
                            workSheetNames.Add(workSheetName);
                            chartSheets.Add(workSheetName, chart);
                        }
                        // chartNumber counts only charts that reach this point, so charts skipped
                        // by the continue above do not advance it.
                        chartNumber += 1;
                    }
                }
                else
                {
                    // Other views are named by EnumUtility.GetName, and that name is matched
                    // exactly against viewToExport.
                    workSheetName = EnumUtility.GetName(typeof(ReportView), view);
                    if (viewToExport != null)
                    {
                        if (string.Compare(workSheetName, viewToExport) != 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        workSheetNames.Add(workSheetName);
                    }
                }
            }
            // Sheets are created in the order their names were gathered.
            Workbook workbook = CreateExcelFile(template, workSheetNames);
            if (outputData != null)
            {
                // These three styles are fetched by name and configured here. ExportExcelDataView,
                // ExportExcelTextView and ExportExcelBlurbView fetch them again by the same names,
                // so this setup has to come before any of those calls. Title colors are parsed
                // from HTML color strings and applied only when the template both enables them and
                // gives a value.
                Style titleStyle = GetOrCreateStyle(workbook, "Data View Header");
                titleStyle.Font.Name = "Arial";
                titleStyle.Font.Size = template.TitleFontSize;
                titleStyle.VerticalAlignment = TextAlignmentType.Center;
                if (template.IsTitleBold)
                {
                    titleStyle.Font.IsBold = true;
                }
                if (template.UseTitleForegroundColor && template.TitleForegroundColor != null)
                {
                    titleStyle.Font.Color = ColorTranslator.FromHtml(template.TitleForegroundColor);
                }
                if (template.UseTitleBackgroundColor && template.TitleBackgroundColor != null)
                {
                    titleStyle.Pattern = BackgroundType.Solid;
                    titleStyle.ForegroundColor = ColorTranslator.FromHtml(template.TitleBackgroundColor);
                }

                // Data rows use a fixed 10-point Arial font; a background fill is added only when
                // the template enables one and gives a color.
                Style dataCellStyle = GetOrCreateStyle(workbook, "Data Cell");
                dataCellStyle.Font.Size = 10;
                dataCellStyle.Font.Name = "Arial";
                dataCellStyle.VerticalAlignment = TextAlignmentType.Center;
                if (template.UseRowBackground && template.RowBackground != null)
                {
                    dataCellStyle.Pattern = BackgroundType.Solid;
                    dataCellStyle.ForegroundColor = ColorTranslator.FromHtml(template.RowBackground);
                }

                // Alternate rows get the same base font and alignment, with their own optional
                // fill.
                Style alternatedDataCellStyle = GetOrCreateStyle(workbook, "Alternated Data Cell");
                alternatedDataCellStyle.Font.Size = 10;
                alternatedDataCellStyle.Font.Name = "Arial";
                alternatedDataCellStyle.VerticalAlignment = TextAlignmentType.Center;
                if (template.UseRowAlternateBackground && template.AlternateRowBackground != null)
                {
                    alternatedDataCellStyle.Pattern = BackgroundType.Solid;
                    alternatedDataCellStyle.ForegroundColor = ColorTranslator.FromHtml(template.AlternateRowBackground);
                }
                template.GetRowSeparatorColor();

                // The template's start row and column are 1-based, and values below 1 are clamped:
                // StartRow 0 and StartRow 1 both give index 0, and StartRow 3 gives 2.
                int startRow = Math.Max(1, template.StartRow) - 1;
                int startColumn = Math.Max(1, template.StartColumn) - 1;
                // Each view is exported only if a sheet with its name was created; names match
                // ignoring case.
                Worksheet dataViewSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName("Data");
                if (dataViewSheet != null)
                {
                    ExportExcelDataView(dataViewSheet, template, outputData, startRow, startColumn);
                }
                Worksheet hierarchicalViewSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName("Hierarchical View");
                if (hierarchicalViewSheet != null)
                {
                    ExportExcelHierarchicalView(hierarchicalViewSheet, template, outputData, startRow, startColumn);
                }

                // The origin is recomputed before each view, so every sheet begins at the same
                // template position.
                startRow = Math.Max(1, template.StartRow) - 1;
                startColumn = Math.Max(1, template.StartColumn) - 1;
                if (chartSheets.Any())
                {
                    foreach (var pair in chartSheets)
                    {
                        // A fresh sheet is added for each chart, even when no sheet with the
                        // chart's name is found; the chart view gets both the named sheet and the
                        // new one.
                        Worksheet reportSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName(pair.Key);
                        int chartSheetIndex = workbook.Worksheets.Add();
                        Worksheet chartSheet = workbook.Worksheets[chartSheetIndex];
                        if (reportSheet != null)
                        {
                            ExportExcelChartView(reportSheet, template, pair.Value, startRow, startColumn, chartSheet);
                        }
                    }
                }

                startRow = Math.Max(1, template.StartRow) - 1;
                startColumn = Math.Max(1, template.StartColumn) - 1;
                Worksheet matrixSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName("Matrix");
                // The matrix sheet is filled only when the context also reports a matrix. The
                // computed matrix is cached on the context, so a later export reuses it instead of
                // computing it again.
                if (matrixSheet != null && context.HasMatrix)
                {
                    if (context.MatrixOutput == null)
                    {
                        context.MatrixOutput = ReportMatrixHelper.ComputeMatrix(context);
                    }
                    var matrixOutput = context.MatrixOutput;
                    ExportExcelMatrixView(matrixSheet, template, matrixOutput, startRow, startColumn, context.Culture);
                }

                startRow = Math.Max(1, template.StartRow) - 1;
                startColumn = Math.Max(1, template.StartColumn) - 1;
                Worksheet textListSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName("Text List");
                if (textListSheet != null)
                {
                    ExportExcelTextView(textListSheet, template, outputData, startRow, startColumn);
                }

                startRow = Math.Max(1, template.StartRow) - 1;
                startColumn = Math.Max(1, template.StartColumn) - 1;
                Worksheet blurbSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName("Rich Text");
                if (blurbSheet != null)
                {
                    ExportExcelBlurbView(blurbSheet, template, outputData, startRow, startColumn);
                }

                startRow = Math.Max(1, template.StartRow) - 1;
                startColumn = Math.Max(1, template.StartColumn) - 1;
                Worksheet cellSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName("Layout Based View");
                // The layout-based sheet is filled only when the context asks for the cells
                // template.
                if (cellSheet != null && context.ShowCellsTemplate)
                {
                    ExportExcelCellsView(cellSheet, template, outputData, startRow, startColumn);
                }

                startRow = Math.Max(1, template.StartRow) - 1;
                startColumn = Math.Max(1, template.StartColumn) - 1;
                Worksheet calendarSheet = workbook.Worksheets.GetWorksheetByCaseInsensitiveName("Calendar");
                if (calendarSheet != null)
                {
                    // The calendar exporter takes the origin first, then the calendar data, the
                    // sheet, the template and the context's current calendar.
                    ExportExcelCalendarView(startRow, startColumn, outputData.Calendar,calendarSheet,template,context.CurrentCalendar);
                }
            }
            return workbook;
        }

        /// <summary>
        /// Writes the tabular data view: an optional header row of column names, then either nested
        /// groups through OutputGroup or a flat run of rows through OutputData. OutputGroup returns
        /// the next free row, which is passed to the following group so groups stack without gaps.
        /// </summary>
        private static void ExportExcelDataView(
            Worksheet worksheet,
            ExcelOutputTemplate template,
            ReportOutputData outputData,
            int startRowIndex,
            int startColumnIndex)
        {
            DesignerColor rowBorderColor = template.GetRowSeparatorColor();
            Style viewHeaderStyle = GetOrCreateStyle(worksheet.Workbook, "Data View Header");
            Style dataCellStyle = GetOrCreateStyle(worksheet.Workbook, "Data Cell");
            Style altDataCellStyle = GetOrCreateStyle(worksheet.Workbook, "Alternated Data Cell");
            // At least one group level format is guaranteed, so the format array passed to
            // OutputGroup is never empty.
            if (ArrayUtilities.IsEmpty(template.GroupLevelFormat))
            {
                template.GroupLevelFormat = new GroupLevelFormat[] { new GroupLevelFormat() };
            }

            int headerTitleStartColumn = startColumnIndex;
            if (template.IncludeColumnHeaders)
            {
                // With indented groups, the data columns shift right by one column per grouping
                // level to leave room for group labels. For example, start column 0 with two
                // GroupBy entries puts the first data column at 2. This shift only happens when
                // headers are included, and the row output below keeps it.
                if (template.IncludeGroups && outputData.GroupBy.IsNotEmpty())
                {
                    startColumnIndex = template.IndentGroups ? startColumnIndex + outputData.GroupBy.Length : startColumnIndex;
                }
                for (int columnIndex = 0; columnIndex < outputData.Columns.Length; columnIndex++)
                {
                    int shiftedColumnIndex = startColumnIndex + columnIndex;
                    ColumnData column = outputData.Columns[columnIndex];
                    // Each column's width is set from its ColumnData before the header text is
                    // written.
                    ExcelUtility.SetColumnWidth(worksheet, shiftedColumnIndex, column.Width);
                    Aspose.Cells.Cell columnValueCell = worksheet.Cells[startRowIndex, shiftedColumnIndex];
                    columnValueCell.SetStyle(viewHeaderStyle);
                    ExcelUtility.SetValue(columnValueCell, column.Name);
                    ExcelUtility.SetBorders(columnValueCell, template.GetTitleSeparatorColor(), false, false, (headerTitleStartColumn < startColumnIndex), (columnIndex < outputData.Columns.Length), LineWeight.Light);
                }
                // The indent columns left of the data get one merged header cell in the header
                // style, such as columns 0 to 1 in the example above.
                if (headerTitleStartColumn < startColumnIndex)
                {
                    Aspose.Cells.Range titleRange = worksheet.Cells.CreateRange(startRowIndex, headerTitleStartColumn, 1, startColumnIndex - headerTitleStartColumn);
                    titleRange.SetStyle(viewHeaderStyle);
                    titleRange.Merge();
                }
                if (template.ResizeRows)
                {
                    worksheet.AutoFitRow(startRowIndex);
                }
                // Data starts on the row after the header.
                startRowIndex += 1;
            }
            if (template.IncludeGroups && outputData.ReportGroups.IsNotEmpty())
            {
                // With outlining, summary rows are placed above their detail rows rather than
                // below.
                if (template.OutlineGroups)
                {
                    worksheet.Outline.SummaryRowBelow = false;
                }
                foreach (ReportGroup group in outputData.ReportGroups)
                {
                    // Each group gets both the unshifted and the shifted start column at nesting
                    // level 0, and the call returns the row after the group.
                    startRowIndex = OutputGroup(startRowIndex, headerTitleStartColumn, startColumnIndex, group, outputData.Columns, worksheet, 0,
                        template.ResizeRows, template.OutlineGroups, template.IndentGroups, template.GroupLevelFormat, rowBorderColor);
                }
            }
            else
            {
                // Without groups, all rows are written flat from the shifted column; nothing is
                // written when there is no data.
                if (outputData.AllData.IsNotEmpty())
                {
                    startRowIndex = OutputData(startRowIndex, startColumnIndex, outputData.AllData, outputData.Columns, worksheet, 0, template.ResizeRows, false, dataCellStyle, altDataCellStyle, rowBorderColor);
                }
            }
        }

        /// <summary>
        /// A new workbook with one sheet per name, in the given order. When the template repeats on
        /// each page, its top rows and left columns are printed on every page of each sheet.
        /// </summary>
        private static Workbook CreateExcelFile(ExcelOutputTemplate template, List<string> workSheetNames)
        {
            Workbook workbook = new Workbook();
            for (int i = 0; i < workSheetNames.Count; i++)
            {
                Worksheet worksheet;
                // A new workbook already holds one sheet, which is renamed for the first name
                // instead of adding another; with an empty list, that default sheet is returned
                // unrenamed.
                if (i == 0)
                {
                    worksheet = workbook.Worksheets[0];
                    worksheet.Name = workSheetNames[0];
                }
                else
                {
                    worksheet = workbook.Worksheets.Add(workSheetNames[i]);
                }

                if (template != null && template.RepeatTemplateOnEachPage)
                {
                    if (template.RowsToRepeatAtTop > 0)
                        worksheet.PageSetup.PrintTitleRows = string.Format("$1:${0}", template.RowsToRepeatAtTop);
                    if (template.ColumnsToRepeatAtLeft > 0)
                        worksheet.PageSetup.PrintTitleColumns = string.Format("$A:${0}", GetExcelColumnName(template.ColumnsToRepeatAtLeft));
                }
            }
            return workbook;
        }

        /// <summary>
        /// The letters of a 1-based column number: 1 is "A", 27 is "AA".
        /// </summary>
        private static string GetExcelColumnName(int columnNumber)
        {
            // Zero or negative input gives an empty string.
            string name = string.Empty;
            while (columnNumber > 0)
            {
                // Subtracting 1 makes the digits run from 0 to 25, with no letter for zero. For
                // 28: 27 % 26 = 1 gives "B", then 27 / 26 = 1; next 0 % 26 = 0 puts "A" in front,
                // then 0 / 26 = 0 ends the loop, giving "AB".
                int remainder = (columnNumber - 1) % 26;
                name = (char)('A' + remainder) + name;
                columnNumber = (columnNumber - 1) / 26;
            }
            return name;
        }

        /// <summary>
        /// Writes the text list as a single "Text" column, one row per item's values, with row
        /// heights fitted; nothing is written when there is no text data.
        /// </summary>
        private static void ExportExcelTextView(Worksheet worksheet, ExcelOutputTemplate template, ReportOutputData outputData, int startRowIndex, int startColumnIndex)
        {
            if (outputData.TextData.IsNotEmpty())
            {
                // Print titles that CreateExcelFile may have set from the template are cleared for
                // this sheet.
                worksheet.PageSetup.PrintTitleRows = "";
                worksheet.PageSetup.PrintTitleColumns = "";
                DesignerColor rowBorderColor = template.GetRowSeparatorColor();
                Style viewHeaderStyle = GetOrCreateStyle(worksheet.Workbook, "Data View Header");
                Style dataCellStyle = GetOrCreateStyle(worksheet.Workbook, "Data Cell");
                Style altDataCellStyle = GetOrCreateStyle(worksheet.Workbook, "Alternated Data Cell");

                ColumnData[] columns = new ColumnData[]
                {
                    new ColumnData(){Name = "Text"}
                };
                OutputData(startRowIndex, startColumnIndex, outputData.TextData.Select(item => item.Values).ToArray(), columns, worksheet, 0,
                    true, false, dataCellStyle, altDataCellStyle, rowBorderColor);
                // The single column is widened to fit its contents.
                worksheet.AutoFitColumn(startColumnIndex);
            }
        }

        /// <summary>
        /// Writes rich text blocks as a single wrapped, top-aligned "Text" column; nothing is
        /// written when there is no blurb data.
        /// </summary>
        private static void ExportExcelBlurbView(Worksheet worksheet, ExcelOutputTemplate template, ReportOutputData outputData, int startRowIndex, int startColumnIndex)
        {
            if (outputData.BlurbData.IsNotEmpty())
            {
                worksheet.PageSetup.PrintTitleRows = "";
                worksheet.PageSetup.PrintTitleColumns = "";
                DesignerColor rowBorderColor = template.GetRowSeparatorColor();
                Style viewHeaderStyle = GetOrCreateStyle(worksheet.Workbook, "Data View Header");
                Style dataCellStyle = GetOrCreateStyle(worksheet.Workbook, "Data Cell");
                Style altDataCellStyle = GetOrCreateStyle(worksheet.Workbook, "Alternated Data Cell");
                // The named data-cell styles are changed only for this sheet. The data-cell
                // style's wrap and alignment are saved here, and the finally block sets both
                // styles back to those saved values even if output throws, so later users of these
                // style objects see the earlier settings.
                bool initialTextWrapped = dataCellStyle.IsTextWrapped;
                TextAlignmentType initialVerticalAlignment = dataCellStyle.VerticalAlignment;
                dataCellStyle.IsTextWrapped = altDataCellStyle.IsTextWrapped = true;
                dataCellStyle.VerticalAlignment = altDataCellStyle.VerticalAlignment = TextAlignmentType.Top;

                ColumnData[] columns = new ColumnData[]
                {
                    new ColumnData(){Name = "Text"}
                };
                try
                {
                    // Row resizing is off in this call; rows are fitted after the column width is
                    // set, since the height of wrapped text depends on the width.
                    OutputData(startRowIndex, startColumnIndex, outputData.BlurbData.Select(item => item.Values).ToArray(), columns, worksheet, 0,
                        false, false, dataCellStyle, altDataCellStyle, rowBorderColor);
                    worksheet.AutoFitColumn(startColumnIndex);
                    worksheet.AutoFitRows();
                }
                finally
                {
                    dataCellStyle.IsTextWrapped = altDataCellStyle.IsTextWrapped = initialTextWrapped;
                    dataCellStyle.VerticalAlignment = altDataCellStyle.VerticalAlignment = initialVerticalAlignment;
                }
            }
        }

        /// <summary>
        /// Lays report cells out as a grid of blocks, style.Columns blocks per row, each block
        /// drawn by BuildTableLayout at the current origin; nothing is written when there are no
        /// cells.
        /// </summary>
        private static void ExportExcelCellsView(Worksheet worksheet, ExcelOutputTemplate template, ReportOutputData outputData, int startRowIndex, int startColumnIndex)
        {
            if (outputData.Cells == null)
            {
                return;
            }
            ReportCells reportCells = outputData.Cells;
            TableTemplate tableTemplate = reportCells.Template;
            TableTemplateStyle style = tableTemplate.Style;

            int initialStartColumnIndex = startColumnIndex;
            int cellsOutputInRow = 0;
            // The cell style is built once from the table template; when it is null, no borders
            // are drawn.
            Style tableCellStyle = BuildTableCellStyle(worksheet, tableTemplate);
            foreach (ReportCellOutput cell in reportCells.Cells)
            {
                Aspose.Cells.Range range = BuildTableLayout(startRowIndex, startColumnIndex, cell.CellData, tableTemplate, worksheet);
                if (tableCellStyle != null && cell.CellData.Length > 0)
                {
                    // This range starts at the cell's own start row and column and covers its
                    // whole block.
                    SetCellRangeBorder(worksheet.Cells.CreateRange(startRowIndex, startColumnIndex, range.RowCount - 1, range.ColumnCount - 1), tableTemplate.Style);
                }

                cellsOutputInRow += 1;
                // Each block moves the origin right by its width minus one, so a range 4 columns
                // wide moves it by 3. After style.Columns blocks, the column returns to the start
                // and the row moves down by the last block's height minus one. A Columns value of
                // 0 or 1 puts every block on its own row.
                if (cellsOutputInRow < style.Columns)
                {
                    startColumnIndex += range.ColumnCount - 1;
                }
                else
                {
                    cellsOutputInRow = 0;
                    //Reset the columns and move the rows down
                    startColumnIndex = initialStartColumnIndex;
                    startRowIndex += range.RowCount - 1;
                }
            }
        }

        /// <summary>
        /// Writes a matrix: a merged origin block at the top left, column headers over maxColDepth
        /// rows, row headers over maxRowDepth columns, and one value cell per data row and bottom
        /// column. Nothing is written when the output is null or either axis is empty.
        /// </summary>
        private static void ExportExcelMatrixView(Worksheet worksheet, ExcelOutputTemplate template, Output outputData, int startRowIndex, int startColumnIndex, CultureInfo cultureInfo)
        {
            if(outputData == null)
            {
                return;
            }
            MatrixExportDimension[] columns = (outputData.Columns ?? new DataDimension[0]).Select(d =>
            {
                return new MatrixExportDimension(d);
            }).ToArray();
            MatrixExportDimension[] rows = (outputData.Rows ?? new DataDimension[0]).Select(d =>
            {
                return new MatrixExportDimension(d);
            }).ToArray();


            if (rows.Length == 0 || columns.Length == 0)
            {
                return;
            }

            // Subtracting maxColDepth from this count gives the number of data rows the loop below
            // writes, which is the sum of the top rows' ChildrenCountAtLeastOne. For example, two
            // top rows with 3 and 1 give 4 data rows.
            int colCount = columns.Max(d => { return d.Level; }) + rows.Sum(r => { return r.ChildrenCountAtLeastOne; });

            int maxRowDepth = rows.Max(r => { return r.Level; });
            int maxColDepth = columns.Max(c => { return c.Level; });
            // The origin block spans the column-header rows and the row-header columns: with
            // column depth 2 and row depth 3, it covers 2 rows by 3 columns.
            Aspose.Cells.Range originRange = ExcelUtility.CreateRangeFromIndices(worksheet.Cells, startRowIndex, startColumnIndex, startRowIndex + maxColDepth - 1, startColumnIndex + maxRowDepth - 1);
            originRange.Merge();

            Style originStyle = BuildMatrixOriginStyle(worksheet);
            originRange.SetStyle(originStyle);

            List<MatrixExportDimension> gridColumns = new List<MatrixExportDimension>(columns);
            int currentRow = startRowIndex;
            // Column headers are written one level per sheet row, breadth first: each pass writes
            // the current level and collects its children for the next pass.
            while (gridColumns.Count > 0)
            {
                int currentCol = startColumnIndex + maxRowDepth;
                List<MatrixExportDimension> nextGridColumns = new List<MatrixExportDimension>();
                //Iterate headers for this row
                for (int i = 0; i < gridColumns.Count; i++)
                {
                    MatrixExportDimension dimension = gridColumns[i];
                    //Shift to next free cell
                    for (int j = currentCol; worksheet.Cells[currentRow, j].IsMerged; j += 1)
                    {
                        currentCol += 1;
                    }

                    Aspose.Cells.Cell gridColumn = worksheet.Cells[currentRow, currentCol];
                    ExcelUtility.SetValue(gridColumn, dimension.Source.Name);
                    // A header with no children stretches down to the last header row, so a
                    // childless header on the first of 3 levels merges 3 rows; any other header
                    // takes one row. Either kind spans ChildrenCountAtLeastOne columns.
                    Aspose.Cells.Range placeholderRange = ExcelUtility.CreateRangeFromIndices(worksheet.Cells, currentRow, currentCol, currentRow + ((dimension.Children == null || dimension.Children.Length == 0) ? maxColDepth - (currentRow - startRowIndex) : 1) - 1, currentCol + dimension.ChildrenCountAtLeastOne - 1);
                    placeholderRange.Merge();

                    Style gridColumnStyle = dimension.Source.DimensionType == DataDimensionType.Summary ? BuildSummaryHeaderStyle(worksheet) : BuildHeaderStyle(worksheet);
                    gridColumnStyle.VerticalAlignment = TextAlignmentType.Top;
                    gridColumnStyle.HorizontalAlignment = TextAlignmentType.Center;
                    placeholderRange.SetStyle(gridColumnStyle);

                    nextGridColumns.AddRange(dimension.Children ?? new MatrixExportDimension[0]);

                    currentCol += 1;
                }
                gridColumns = nextGridColumns;
                currentRow += 1;
            }
            // The bottom children of the column headers, in order, become the data columns.
            gridColumns.Clear();
            foreach (MatrixExportDimension dimension in columns)
            {
                gridColumns.AddRange(dimension.GetBottomChildren());
            }

            // Row headers are walked depth first: currentRowHeaders holds the header open at each
            // level, and lastHeaderPrintedPerLevel holds the index of the last header taken at
            // that level.
            MatrixExportDimension[] currentRowHeaders = new MatrixExportDimension[maxRowDepth];
            //Last column header printed in each level, initialize to -1 so when we increment we get 0
            int[] lastHeaderPrintedPerLevel = new int[maxRowDepth];
            // Only level 0 needs -1 here: on the first row, level 0 is filled first, and filling
            // any level resets every deeper level to -1 and null.
            lastHeaderPrintedPerLevel[0] = -1;
            currentRowHeaders[0] = null;
            for (int rowIndex = 0; rowIndex < colCount - maxColDepth; rowIndex++)
            {
                //Iterate row headers for this row
                for (int rowHeaderPrintLevel = 0; rowHeaderPrintLevel < maxRowDepth; rowHeaderPrintLevel++)
                {
                    // A header is closed once the row index reaches its bottom row, so the next
                    // sibling can be taken on this row.
                    if(currentRowHeaders[rowHeaderPrintLevel] != null && rowIndex >= ReportMatrixHelper.GetBottomRowIndex(rows, rowHeaderPrintLevel, currentRowHeaders, lastHeaderPrintedPerLevel))
                    {
                        currentRowHeaders[rowHeaderPrintLevel] = null;
                    }
                    if (currentRowHeaders[rowHeaderPrintLevel] == null)
                    {
                        //Next header to print, try top level first
                        MatrixExportDimension[] headersToPrint = rowHeaderPrintLevel == 0 ? rows : (currentRowHeaders[rowHeaderPrintLevel - 1] == null) ? null : currentRowHeaders[rowHeaderPrintLevel - 1].Children;
                        if (headersToPrint != null && headersToPrint.Length > 0)
                        {
                            lastHeaderPrintedPerLevel[rowHeaderPrintLevel] += 1;
                            currentRowHeaders[rowHeaderPrintLevel] = headersToPrint[lastHeaderPrintedPerLevel[rowHeaderPrintLevel]];
                            for (int i = rowHeaderPrintLevel + 1; i < maxRowDepth; i++)
                            {
                                lastHeaderPrintedPerLevel[i] = -1;
                                currentRowHeaders[i] = null;
                            }

                            //Create the cell and the merge range required for this header
                            int mergeAmount = 1;
                            // A header without children spans the remaining levels to the right,
                            // so a childless header at level 1 of 3 covers 2 columns; every header
                            // spans ChildrenCountAtLeastOne rows down.
                            if (currentRowHeaders[rowHeaderPrintLevel].Children == null || currentRowHeaders[rowHeaderPrintLevel].Children.Length == 0)
                            {
                                mergeAmount = maxRowDepth - rowHeaderPrintLevel;
                            }

                            ExcelUtility.SetValue(worksheet.Cells[currentRow, startColumnIndex + rowHeaderPrintLevel], currentRowHeaders[rowHeaderPrintLevel].Source.Name);
                            Aspose.Cells.Range placeholderRange = ExcelUtility.CreateRangeFromIndices(worksheet.Cells, currentRow, startColumnIndex + rowHeaderPrintLevel, (currentRow + (currentRowHeaders[rowHeaderPrintLevel].ChildrenCountAtLeastOne - 1)), (startColumnIndex + (rowHeaderPrintLevel + mergeAmount - 1)));
                            placeholderRange.Merge();

                            Style rowHeaderStyle = currentRowHeaders[rowHeaderPrintLevel].Source.DimensionType == DataDimensionType.Summary ? BuildSummaryHeaderStyle(worksheet) : BuildHeaderStyle(worksheet);
                            rowHeaderStyle.VerticalAlignment = TextAlignmentType.Top;
                            placeholderRange.SetStyle(rowHeaderStyle);
                        }
                    }
                }
                //Now insert the data
                Style matrixCellStyle = BuildMatrixCellStyle(worksheet);
                Style summaryMatrixCellStyle = BuildSummaryMatrixCellStyle(worksheet);
                for (int colIndex = 0; colIndex < gridColumns.Count; colIndex++)
                {
                    // The value is looked up by the deepest open row header's source and this data
                    // column's source.
                    IntersectionData data = outputData.IntersectionData.FirstOrDefault(i => i.Row == currentRowHeaders.Last(d => d != null).Source && i.Column == gridColumns[colIndex].Source);
                    Aspose.Cells.Cell newCell = worksheet.Cells[currentRow, startColumnIndex + maxRowDepth + colIndex];
                    // Cells where either dimension is a summary get the summary cell style.
                    newCell.SetStyle((data.Row.DimensionType == DataDimensionType.Summary || data.Column.DimensionType == DataDimensionType.Summary) ? summaryMatrixCellStyle : matrixCellStyle);
                    if(data.ComputedValue != null)
                    {
                        // A number format is built only when the helper returns one, using a clone
                        // of the culture. The value is then written as a decimal.
                        string numFormat = ReportMatrixHelper.GetCellFormatString(data.Column, data.Row);
                        string cellNumFormat = null;
                        if(!string.IsNullOrEmpty(numFormat))
                        {
                            CultureInfo tempCulture = (CultureInfo)cultureInfo.Clone();
                            var numberFormatInfo = CultureHelper.GetNumberFormat(numFormat, tempCulture);
                            cellNumFormat = ExcelUtility.GetExcelNumberFormatString(numberFormatInfo, cultureInfo, data.ComputedValue.GetType());
                        }
                        ExcelUtility.SetValue(newCell, (decimal?)data.ComputedValue, cellNumFormat);
                    }
                    // Centering is applied to the style read back from the cell, on top of the
                    // style and number format set above.
                    Style cellStyle = newCell.GetStyle();
                    cellStyle.VerticalAlignment = TextAlignmentType.Center;
                    cellStyle.HorizontalAlignment = TextAlignmentType.Center;
                    newCell.SetStyle(cellStyle);
                }

                currentRow += 1;
            }

            // Finally, the row-header columns and each data column are widened to fit their
            // contents.
            for (int i = originRange.FirstColumn; i < originRange.FirstColumn + originRange.ColumnCount; i++)
            {
                worksheet.AutoFitColumn(i);
            }
            for (int i = 0; i < gridColumns.Count; i++)
            {
                worksheet.AutoFitColumn(startColumnIndex + maxRowDepth + i);
            }
        }
    }
}
