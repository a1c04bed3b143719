/*
 * Renders a live matrix report as HTML. Render gets the computed Output either from the report
 * view context found by the element's ReportContextId or, when none is found, by computing it
 * through the service from the report and folder ids for the current user, and then passes it to
 * ExportMatrixToHtml. That method first asks PDFMatrixRenderer for a ready-made element and lets
 * that element's own HTML renderer draw it. Failing that, it builds the table by hand: the column
 * header rows level by level, then one row per data row, with spanning row headers tracked across
 * iterations and one intersection cell per bottom column. GetBottomRowIndex supports that tracking
 * by working out where an open header's span ends.
 */
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Page.PDF;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;

namespace TorveNor.Design.Page.HTML
{
    public sealed class HtmlMatrixRenderer : IHtmlRenderer
    {
        private static Log log = new Log("HtmlMatrixRenderer");
        private static HtmlMatrixRenderer instance = new HtmlMatrixRenderer();

        private HtmlMatrixRenderer() { }

        public static HtmlMatrixRenderer Instance
        {
            get { return instance; }
        }

        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportMatrixView matrixElement = element as ExportMatrixView;
            if (matrixElement == null)
            {
                throw new ArgumentException($"Provided element is not of type {nameof(ExportMatrixView)}.", nameof(element));
            }

            // Rendering live matrix
            try
            {
                ReportViewContext reportContext = ReportViewService.GetReportViewContextByContextId(matrixElement.ReportContextId);
                Output output =
                    reportContext == null ?
                    ReportViewService.Instance.ComputeMatrix(
                        UserContextHolder.GetCurrent(),
                        matrixElement.ReportId,
                        matrixElement.FolderId) :
                    ReportMatrixHelper.ComputeMatrix(reportContext);

                ExportMatrixToHtml(container, output);
            }
            catch (Exception ex)
            {
                // Any failure, including computation errors or the empty-sequence errors Max
                // raises below, is only logged at debug level and not rethrown, so Render returns
                // normally; markup already appended before the failure stays in the container.
                log.Debug(ex);
            }
        }

        internal static void ExportMatrixToHtml(HtmlExportContainer container, Output o)
        {
            // NaN is passed as the first argument; a non-null result is rendered through its own
            // HTML renderer, and the hand-built table below is skipped entirely.
            ExportElement element = PDFMatrixRenderer.RenderMatrix(double.NaN, o);
            if (element != null)
            {
                element.HtmlRenderer.Render(element, container);
                return;
            }
            // These rules define the grid, gridmatrix, coll-titles, rowtitle and alignment classes
            // that the markup below refers to; only the per-cell border is written inline.
            container.AddOrUpdateCssStyle(".grid", "border-collapse: collapse;");
            container.AddOrUpdateCssStyle(".grid td, .grid th", "border: 1px solid #ADADAD; height: 20px; padding: 0px 4px;");
            container.AddOrUpdateCssStyle(".grid th, .coll-titles td", "height: 24px; font-size: 12px; font-weight: bold; background: #E5E5E5; text-align: left;");
            container.AddOrUpdateCssStyle(".gridmatrix .coll-titles td", "font-size: 11px; height: 20px;");
            container.AddOrUpdateCssStyle(".gridmatrix td", "text-align: center;");
            container.AddOrUpdateCssStyle("td.rowtitle", "text-align: left; font-weight: bold; padding-top: 3px; background: #E5E5E5;");
            container.AddOrUpdateCssStyle("td.grandtotal, th.grandtotal", "text-transform: uppercase;");
            container.AddOrUpdateCssStyle("td.tright, .tright", "text-align: right;");
            container.AddOrUpdateCssStyle("td.tcenter, th.tcenter, .tcenter", "text-align: center;");

            MatrixExportDimension[] dataCols = (o.Columns ?? new DataDimension[0]).Select(d => new MatrixExportDimension(d)).ToArray();
            MatrixExportDimension[] dataRows = (o.Rows ?? new DataDimension[0]).Select(d => new MatrixExportDimension(d)).ToArray();

            // Both top-level lists must be non-empty, because Max over an empty sequence throws
            // InvalidOperationException. bottomRowHeaders is the same column Max, so the data-row
            // loop runs exactly the sum of ChildrenCountAtLeastOne over the top-level rows; e.g.
            // rows spanning 2 and 3 give 5 data rows.
            int totalWidth = dataCols.Max(c => c.Level) + dataRows.Sum(r => r.ChildrenCountAtLeastOne);
            int rowTitlesWidth = dataRows.Max(r => r.Level);
            int colTitlesHeight = dataCols.Sum(c => c.ChildrenCountAtLeastOne);
            int rowTitlesWidthLevels = dataRows.Max(r => r.Level);

            Int32 bottomRowHeaders = dataCols.Max(c => c.Level);

            container.AddHtmlContentLine("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" class=\"grid gridmatrix\">");

            List<MatrixExportDimension> target = new List<MatrixExportDimension>(dataCols);
            Int32 m = 0;
            // Column headers are written breadth-first. target holds one level of column
            // dimensions, and each pass writes one tr that starts with a blank corner cell as wide
            // as the row-title levels, then collects all children as the next level. m counts the
            // header rows written so far.
            while (target.Count > 0)
            {
                container.AddHtmlContentLine("<tr>");
                container.AddHtmlContentLine("<th colspan=\"{0}\" class=\"tcenter\">&nbsp;</th>", rowTitlesWidthLevels);
                List<MatrixExportDimension> nextList = new List<MatrixExportDimension>();
                for (int n = 0; n < target.Count; n++)
                {
                    MatrixExportDimension d = target[n];
                    // Each header spans its ChildrenCountAtLeastOne columns. A header without
                    // children stretches down to the last header row, e.g. with bottomRowHeaders 3
                    // a leaf at m 1 gets rowspan 2, while headers with children take one row.
                    // Names are HTML-encoded.
                    container.AddHtmlContentLine("<th colspan=\"{0}\" rowspan=\"{2}\" class=\"tcenter\">{1}</th>", d.ChildrenCountAtLeastOne, WebUtility.HtmlEncode(d.Source.Name), d.Children == null || d.Children.Length == 0 ? bottomRowHeaders - m : 1);
                    nextList.AddRange(d.Children ?? new MatrixExportDimension[0]);
                }
                container.AddHtmlContentLine("</tr>");
                target = nextList;
                m++;
            }
            // Last level:
            target.Clear();
            // The data columns are the GetBottomChildren of each top-level column, in order; each
            // entry becomes one cell in every data row.
            foreach (MatrixExportDimension c in dataCols)
            {
                target.AddRange(c.GetBottomChildren());
            }

            // change[k] holds the row header open at depth k, and childChange[k] holds its index
            // among its parent's children (the top-level rows for depth 0), with -1 meaning no
            // child taken yet. Deeper levels start at 0 but are reset to -1 when level 0 first
            // advances, on the first data row. At least one row level is needed, or change[0] is
            // out of range.
            MatrixExportDimension[] change = new MatrixExportDimension[rowTitlesWidthLevels];
            Int32[] childChange = new Int32[rowTitlesWidthLevels];
            childChange[0] = -1;
            change[0] = null;
            for (int dataRow = 0; dataRow < totalWidth - bottomRowHeaders; dataRow++)
            {
                container.AddHtmlContentLine("<tr>");

                // Render row header(s)
                for (int nextRow = 0; nextRow < rowTitlesWidthLevels; nextRow++)
                {
                    // A header closes once the data row reaches the end of its span as computed by
                    // GetBottomRowIndex; a closed or never-opened level then takes its next
                    // sibling.
                    if (change[nextRow] != null && dataRow >= GetBottomRowIndex(dataRows, nextRow, change, childChange))
                    {
                        change[nextRow] = null;
                    }
                    if (change[nextRow] == null)
                    {
                        // Siblings come from the top-level rows at depth 0, and otherwise from the
                        // children of the header open one level up. Advancing a level resets every
                        // deeper level, so those levels open their first child later in this same
                        // pass.
                        MatrixExportDimension[] workingOn = nextRow == 0 ? dataRows : change[nextRow - 1]?.Children;
                        if (workingOn != null && workingOn.Length > 0)
                        {
                            childChange[nextRow] = childChange[nextRow] + 1;
                            change[nextRow] = workingOn[childChange[nextRow]];
                            for (int nextChild = nextRow + 1; nextChild < rowTitlesWidthLevels; nextChild++)
                            {
                                childChange[nextChild] = -1;
                                change[nextChild] = null;
                            }

                            // The title cell spans its ChildrenCountAtLeastOne data rows; a header
                            // without children also spans the remaining title columns, e.g. with 3
                            // levels a leaf at depth 1 gets colSpan 2.
                            int colspan = 1;
                            if (change[nextRow].Children == null || change[nextRow].Children.Length == 0)
                            {
                                colspan = rowTitlesWidthLevels - nextRow;
                            }

                            container.AddHtmlContentLine("<td rowSpan=\"{0}\" colSpan=\"{2}\" class=\"rowtitle\">{1}</td>", change[nextRow].ChildrenCountAtLeastOne, WebUtility.HtmlEncode(change[nextRow].Source.Name), colspan);
                        }
                    }
                }
                // Render cells
                for (int dataColumn = 0; dataColumn < target.Count; dataColumn++)
                {
                    // The row side of each intersection is the deepest open row header, the last
                    // non-null entry of change, paired with the current bottom column.
                    IntersectionData data = o.GetIntersection(change.Last(d => d != null).Source, target[dataColumn].Source);
                    container.AddHtmlContent("<td style=\"border:1px solid #BDBDBD;\">");
                    bool hadContent = false;
                    // A computed value is written directly. Failing that, when there is an
                    // intersection template and rows are present, the first row is laid out
                    // through the template into a grid and rendered as a nested table. Otherwise
                    // the cell gets a non-breaking space.
                    if (data != null)
                    {
                        if (data.ComputedValue.HasValue)
                        {
                            container.AddHtmlContent("{0}", data.ComputedValue);
                            hadContent = true;
                        }
                        else if (o.IntersectionTemplate != null && data.Rows != null)
                        {
                            ExportLayoutGrid grid = ExportReportView.OutputCellsRow(o.IntersectionTemplate, new DataRow[] { data.Rows[0] });
                            if (grid != null)
                            {
                                grid.HtmlRenderer.Render(grid, container);
                                hadContent = true;
                            }
                        }
                    }
                    if (!hadContent)
                    {
                        container.AddHtmlContent("&nbsp;");
                    }
                    container.AddHtmlContentLine("</td>");
                }

                container.AddHtmlContentLine("</tr>");
            }

            container.AddHtmlContentLine("</table>");
        }

        /// <summary>
        /// Returns the data-row index just past the span of the header open at depth rhIndex: its
        /// own span, plus the spans of the siblings that come before it at its own level and before
        /// each of its ancestors. E.g. top-level rows A (span 2) and B (span 3) with B open at
        /// depth 0 give 3 + 2 = 5, so B closes at data row 5.
        /// </summary>
        internal static int GetBottomRowIndex(MatrixExportDimension[] allRows, int rhIndex, MatrixExportDimension[] currentRowHeaders, Int32[] currentRowHeaderIndexes)
        {
            Int32 result = currentRowHeaders[rhIndex].ChildrenCountAtLeastOne;
            for (int i = rhIndex - 1; i >= -1; i--)
            {
                result += (i == -1 ? allRows : currentRowHeaders[i].Children).Take(currentRowHeaderIndexes[i + 1]).Sum(h => h.ChildrenCountAtLeastOne);
            }
            return result;
        }
    }
}
