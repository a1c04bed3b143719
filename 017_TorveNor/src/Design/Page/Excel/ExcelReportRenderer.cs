/*
 * Renders one exported report view into a new worksheet of a shared GemBox workbook. Render loads
 * the report definition, adds a numbered sheet, then writes either a grid or text/blurb items. A
 * grid gets a header row, grouped rows through the recursive OutputGroup and OutputGroupRows, a
 * grand subtotal line and auto-fitted columns. The helpers share a row cursor passed by ref. Any
 * exception is logged at debug level and the partly written sheet is deleted, so one failing
 * report leaves no sheet and does not stop the caller's export.
 */
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using GemBox.Spreadsheet;
using System;
using System.Data;
using System.Linq;

namespace TorveNor.Design.Page.Excel
{
    public sealed class ExcelReportRenderer : IExcelRenderer
    {
        /// <summary>
        /// Supplies the report id, folder, stored context id and output type.
        /// </summary>
        private ExportReportView reportView;

        public ExcelReportRenderer(ExportReportView reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }

            this.reportView = reportView;
        }

        /// <summary>
        /// Add a report to an existing Excel document/file
        /// </summary>
        /// <param name="container"></param>
        public void Render(ExcelExportContainer container)
        {
            // Declared outside the try block so the catch block can delete a half-filled sheet.
            ExcelWorksheet sheet = null;
            try
            {
                // get report
                ReportViewContext context = ReportViewService.GetReportViewContextByContextId(reportView.ReportContextId);
                ReportDefinition report = null;
                // Without a stored context, the definition is loaded by id under a
                // SystemUserContext.
                if (context == null)
                {
                    report = ReportHelper.LoadReport(new SystemUserContext(), reportView.ReportId);
                }
                else
                {
                    report = context.ReportDefinition;
                }

                if (report == null)
                {
                    throw new LoggedException(String.Format("Report '{0}' does not exist", reportView.ReportId));
                }

                // The prefix is the sheet count before adding, so numbering starts at 0. Names are
                // cut to the 31-character sheet-name limit. For example, "2. Quarterly sales by
                // region and product line" keeps 28 characters, giving "2. Quarterly sales by
                // region...", which is 31.
                string name = string.Format("{0}. {1}", container.File.Worksheets.Count, report.ReportName);
                if (name.Length > 31)
                {
                    name = name.Substring(0, 28).TrimEnd(new[] { '.', ' ', ',', ':' }) + "...";
                }

                // create worksheet
                sheet = container.File.Worksheets.Add(name);

                switch (reportView.OutputType)
                {
                    case ExportReportViewType.Grid:
                        Output graph = null;
                        if (context == null)
                        {
                            // A new context sets RowsPerPage to null so the fill fetches every row
                            // rather than one page.
                            context = new ReportViewContext(report, reportView.FolderId);
                            context.Configuration.RowsPerPage = null;
                            ReportHelper.FillReportViewContext(context, 0, ReportTextOutputType.None, false);

                            graph = ReportMatrixHelper.GetAggregationOutput(context, false);
                        }
                        else
                        {
                            // A stored context may hold only one page. The flag forces a full
                            // in-memory fill and is reset afterwards.
                            if (!context.HasAllDataInMemory)
                            {
                                context.RequiresAllDataInMemory = true;
                                ReportHelper.FillReportViewContext(context, 0, ReportTextOutputType.None, true);
                                context.RequiresAllDataInMemory = false;
                            }

                            // Cached aggregation data is reused when the context already has it.
                            graph = context.ReportAggregationData == null
                                ? ReportMatrixHelper.GetAggregationOutput(context, true)
                                : context.ReportAggregationData;
                        }

                        // The sheet was already added, so this exit leaves an empty sheet in the
                        // workbook.
                        if (graph == null || !context.HasColumns)
                        {
                            break;
                        }

                        // output headers
                        ReportColumnInfo[] columns = context.Configuration.Columns.Where(c => c.IncludeInPrint).ToArray();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            sheet.Cells[0, i].Value = columns[i].Title;
                            sheet.Cells[0, i].Style.Font.Weight = ExcelFont.BoldWeight;
                            sheet.Cells[0, i].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        }

                        int rowIndex = 1;
                        if (context.Configuration.Groups == null || context.Configuration.Groups.Length == 0)
                        {
                            // just dump 1st column
                            OutputGroupRows(sheet, ref rowIndex, context, columns, graph.GetIntersection(graph.Rows[0], graph.Columns[0]).Rows);
                        }
                        else
                        {
                            foreach (DataDimension dataRow in graph.Rows)
                            {
                                if (dataRow.DimensionType == DataDimensionType.Summary)
                                {
                                    continue;
                                }

                                // Each top-level non-summary row starts a group at level 1, with
                                // no indent.
                                OutputGroup(sheet, ref rowIndex, context, columns, graph, dataRow, 1);
                            }
                        }
                        if ((context.ReportDefinition.SubTotals != null) && (context.ReportDefinition.SubTotals.Length > 0))
                        {
                            string subtotalLine = string.Empty;
                            // Finds the last summary row named "Total" and joins one "OutputName
                            // value" pair per matching subtotal column. For example, with a null
                            // Format ("{0:G}") the result is "Sum 1234.5, Count 12".
                            DataDimension total = context.ReportAggregationData.Rows.LastOrDefault<DataDimension>(item => ((item.DimensionType == DataDimensionType.Summary) && (item.Name == "Total")));
                            if (total != null)
                            {
                                foreach (SubCalcFieldDefinition subTotal in context.ReportDefinition.SubTotals)
                                {
                                    DataDimension maxColumn = context.ReportAggregationData.Columns.FirstOrDefault<DataDimension>(item => (item.Name == subTotal.OutputName));
                                    if (maxColumn != null)
                                    {
                                        foreach (IntersectionData item in graph.IntersectionData)
                                        {
                                            if ((item.Column.DimensionId == maxColumn.DimensionId) && (item.Row.Id == total.Id))
                                            {
                                                string Description = subTotal.OutputName;
                                                string Value = string.Format(subTotal.Format ?? "{0:G}", item.ComputedValue);
                                                if (subtotalLine.Length > 0)
                                                {
                                                    subtotalLine = subtotalLine + ", ";
                                                }
                                                subtotalLine = subtotalLine + string.Format("{0} {1}", Description, Value);
                                            }
                                        }
                                    }
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(subtotalLine))
                            {
                                sheet.Cells[rowIndex, 0].Value = subtotalLine;
                                sheet.Cells[rowIndex, 0].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;

                                // The grand subtotal line is merged across all printed columns and
                                // made bold below the data.
                                CellRange cells = sheet.Cells.GetSubrangeAbsolute(rowIndex, 0, rowIndex, columns.Length - 1);
                                cells.Merged = true;
                                cells.Style.Font.Weight = ExcelFont.BoldWeight;
                                rowIndex += 1;
                            }
                        }
                        // Auto adjust
                        for (int x = 0; x < context.Configuration.Columns.Length; x++)
                        {
                            sheet.Columns[x].AutoFitCells();
                        }
                     

                       
                        break;
                    case ExportReportViewType.Text:
                    case ExportReportViewType.Blurb:
                        // Text output is fetched again by report id under the current user, not
                        // taken from the stored context.
                        ReportTextOutput[] output = ReportViewService.Instance.GetReportTextOutput(UserContextHolder.GetCurrent(), reportView.ReportId, reportView.FolderId, this.reportView.OutputType == ExportReportViewType.Text ? ReportTextOutputType.Text : ReportTextOutputType.Blurb );
                        if (output == null || output.Length == 0)
                        {
                            break;
                        }

                        for (int i = 0; i < output.Length; i++)
                        {
                            ReportTextOutput itemOutput = output[i];

                            // Each item goes on its own row in column 0, converted from HTML to
                            // plain text.
                            sheet.Cells[i, 0].Value = StringUtils.HtmlToAscii(itemOutput.ItemText);
                        }
                        sheet.Columns[0].AutoFitCells();
                        break;
                }
            }
            catch (Exception exc)
            {
                // The error is only logged, so the caller's export continues.
                log.Debug(exc);

                if (sheet != null)
                {
                    try
                    {
                        // A failure to delete the sheet is ignored.
                        sheet.Delete();
                    }
                    catch { }
                }
            }
        }
        private static Log log = new Log("ExcelReportRenderer");
        /// <summary>
        /// Writes one merged, bold group heading, then its content. Subtotals are appended in
        /// brackets, e.g. "North (Sum 500, Count 4)". The indent is (level−1)×6, capped at 250: 0
        /// at level 1, 6 at level 2. Non-summary children recurse at level+1. A leaf group writes
        /// its data rows from the intersection with the first column dimension.
        /// </summary>
        private static void OutputGroup(ExcelWorksheet sheet, ref int rowIndex, ReportViewContext context, ReportColumnInfo[] columns, Output data, DataDimension row, int level)
        {
            string outputLine = string.Empty;

            // Subtotals (computed columns)
            var subtotals = context.ReportDefinition.SubTotals ?? new SubCalcFieldDefinition[0];

            foreach (var subTotal in subtotals)
            {
                var maxColumn = context.ReportAggregationData.Columns.FirstOrDefault(item => (item.Name == subTotal.OutputName));

                if (maxColumn != null)
                {
                    foreach (var item in data.IntersectionData)
                    {
                        if (item.Column.DimensionId == maxColumn.DimensionId && item.Row.Id == row.Id)
                        {
                            var Description = subTotal.OutputName;

                            var Value = String.Format(subTotal.Format ?? "{0:G}", item.ComputedValue);

                            if (outputLine.Length > 0)
                            {
                                outputLine += ", ";
                            }
                            outputLine += String.Format("{0} {1}", Description, Value);
                        }
                    }
                }
            }           

            sheet.Cells[rowIndex, 0].Value = string.IsNullOrWhiteSpace(outputLine) ? row.Name : (row.Name + " (" + outputLine + ")");
            sheet.Cells[rowIndex, 0].Style.Indent = Math.Min(250, (level-1)*6);

            CellRange cells = sheet.Cells.GetSubrangeAbsolute(rowIndex, 0, rowIndex, columns.Length - 1);
            cells.Merged = true;
            cells.Style.Font.Weight = ExcelFont.BoldWeight;
            rowIndex++;

            if (row.Children != null && row.Children.Count > 0)
            {
                foreach (DataDimension item in row.Children)
                {
                    if (item.DimensionType == DataDimensionType.Summary)
                    {
                        continue;
                    }

                    OutputGroup(sheet, ref rowIndex, context, columns, data, item, level + 1);
                }
            }
            else
            {
                OutputGroupRows(sheet, ref rowIndex, context, columns, data.GetIntersection(row, data.Columns[0]).Rows);
            }
        }

        /// <summary>
        /// Writes one sheet row per data row and advances rowIndex once per row. A null array
        /// writes nothing.
        /// </summary>
        private static void OutputGroupRows(ExcelWorksheet sheet, ref int rowIndex, ReportViewContext context, ReportColumnInfo[] columns, DataRow[] dataRows)
        {
            dataRows = dataRows ?? new DataRow[0];
            foreach (DataRow dataRow in dataRows)
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    object value = ReportHelper.GetDataRowValue(dataRow, columns[i].FieldName);
                    if (value == DBNull.Value)
                    {
                        value = null;
                    }

                    if (value != null)
                    {
                        // Value types keep their type in the cell. DBNull and null become an empty
                        // string, and other objects are formatted as text, with text starting with
                        // "<" converted from HTML.
                        if (value.GetType().IsValueType)
                        {
                            sheet.Cells[rowIndex, i].Value = value;
                        }
                        else
                        {
                            string cellText = string.Format("{0}", value);
                            if (cellText.StartsWith("<"))
                            {
                                cellText = StringUtils.HtmlToAscii(cellText, true, true, false);
                            }
                            sheet.Cells[rowIndex, i].Value = cellText;
                        }
                    }
                    else
                    {
                        sheet.Cells[rowIndex, i].Value = string.Empty;
                    }
                }

                rowIndex++;
            }
        }
    }
}
