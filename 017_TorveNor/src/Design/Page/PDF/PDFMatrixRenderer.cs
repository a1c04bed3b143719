/*
 * Turns a computed matrix into an ExportLayoutGrid for PDF export. The first loop emits the column
 * header tree as rows, one level per row. The second loop walks the row header tree through
 * HtmlMatrixRenderer.GetBottomRowIndex, so both outputs end row spans in the same places, and it
 * fills one cell per bottom column header from the matrix intersections.
 */
using TorveNor.Design.Page.HTML;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Report.Matrix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;

namespace TorveNor.Design.Page.PDF
{
    /// <summary>
    /// Lays a computed matrix out as an export grid: the column headers as fixed rows on top, the
    /// row headers on the left and one cell per intersection, so the grid renderers can draw it.
    /// </summary>
    public static class PDFMatrixRenderer
    {
        /// <summary>
        /// Returns null when there is no matrix or it has no rows or columns. A width that is not
        /// NaN is shared equally between the grid's columns.
        /// </summary>
        public static ExportElement RenderMatrix(double width, Output o)
        {
            if (o == null || o.Columns == null || o.Rows == null || !o.Columns.Any() || !o.Rows.Any())
            {
                return null;
            }

            MatrixExportDimension[] dataCols = o.Columns.Select(d => new MatrixExportDimension(d)).ToArray();
            MatrixExportDimension[] dataRows = o.Rows.Select(d => new MatrixExportDimension(d)).ToArray();

            // The data-row loop runs totalWidth minus the header-row count times, which is the sum
            // of the row dimensions' ChildrenCountAtLeastOne. With counts 2 and 1 and a deepest
            // column Level of 2, totalWidth is 5 and 3 data rows follow.
            int totalWidth = dataCols.Max(c => c.Level) + dataRows.Sum(r => r.ChildrenCountAtLeastOne);
            // rowTitlesWidthLevels is the number of grid columns given to row headers.
            // bottomRowHeaders is the number of header rows and also becomes FixedRows.
            int rowTitlesWidthLevels = dataRows.Max(r => r.Level);
            int bottomRowHeaders = dataCols.Max(c => c.Level);

            List<ExportLayoutGridRow> rows = new List<ExportLayoutGridRow>();

            // Column headers, one tree level per row; a leaf header spans down to the last header
            // row.
            List<MatrixExportDimension> target = new List<MatrixExportDimension>(dataCols);
            int m = 0;
            while (target.Count > 0)
            {
                List<ExportLayoutGridCell> cells = new List<ExportLayoutGridCell>();
                // Every header row starts with a blank corner cell one row high that spans the
                // row-header columns, so the column headers line up over the intersection columns.
                cells.Add(CreateHeaderCell(string.Empty, 1, rowTitlesWidthLevels));
                List<MatrixExportDimension> nextList = new List<MatrixExportDimension>();
                foreach (MatrixExportDimension d in target)
                {
                    // A header spans ChildrenCountAtLeastOne columns. A leaf header also spans
                    // down to the last header row: with 2 header rows, a leaf at m = 0 gets
                    // rowSpan 2. Children are queued in order for the next row.
                    cells.Add(CreateHeaderCell(d.Source.Name, d.Children == null || d.Children.Length == 0 ? bottomRowHeaders - m : 1, d.ChildrenCountAtLeastOne));
                    nextList.AddRange(d.Children ?? new MatrixExportDimension[0]);
                }
                rows.Add(new ExportLayoutGridRow { Cells = cells.ToArray() });
                target = nextList;
                m++;
            }

            target.Clear();
            // target now holds the bottom column headers from left to right, one intersection
            // column each.
            foreach (MatrixExportDimension c in dataCols)
            {
                target.AddRange(c.GetBottomChildren());
            }

            // Row headers and intersections, walking the row header tree as the HTML matrix does.
            MatrixExportDimension[] change = new MatrixExportDimension[rowTitlesWidthLevels];
            // change holds the current header at each row level, and childChange holds that
            // header's index among its siblings. The -1 at level 0 makes the first step pick the
            // first top-level row.
            int[] childChange = new int[rowTitlesWidthLevels];
            childChange[0] = -1;
            for (int dataRow = 0; dataRow < totalWidth - bottomRowHeaders; dataRow++)
            {
                List<ExportLayoutGridCell> cells = new List<ExportLayoutGridCell>();
                for (int nextRow = 0; nextRow < rowTitlesWidthLevels; nextRow++)
                {
                    // Once dataRow reaches the header's bottom row index, its span is over, so the
                    // level is cleared and the next sibling is taken.
                    if (change[nextRow] != null && dataRow >= HtmlMatrixRenderer.GetBottomRowIndex(dataRows, nextRow, change, childChange))
                    {
                        change[nextRow] = null;
                    }
                    if (change[nextRow] == null)
                    {
                        // Level 0 takes from the top row headers and deeper levels from the
                        // children of the header one level up. A level with no such children adds
                        // no cell.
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

                            // A leaf header stretches right across the remaining header columns,
                            // so every row's intersections start in the same column. Its rowSpan
                            // covers the rows beneath it, so later rows add no cell at that level.
                            int colspan = change[nextRow].Children == null || change[nextRow].Children.Length == 0 ? rowTitlesWidthLevels - nextRow : 1;
                            cells.Add(CreateHeaderCell(change[nextRow].Source.Name, change[nextRow].ChildrenCountAtLeastOne, colspan));
                        }
                    }
                }

                for (int dataColumn = 0; dataColumn < target.Count; dataColumn++)
                {
                    // The intersection uses the deepest current row header and this bottom column.
                    // A computed value is shown as encoded text. Otherwise the intersection's
                    // first data row is laid out with the intersection template. With neither, the
                    // cell stays empty but keeps its borders.
                    IntersectionData data = o.GetIntersection(change.Last(d => d != null).Source, target[dataColumn].Source);
                    ExportElement content = null;
                    if (data != null)
                    {
                        if (data.ComputedValue.HasValue)
                        {
                            content = new ExportHtmlText { HtmlText = WebUtility.HtmlEncode(data.ComputedValue.ToString()) };
                        }
                        else if (o.IntersectionTemplate != null && data.Rows != null)
                        {
                            content = ExportReportView.OutputCellsRow(o.IntersectionTemplate, new DataRow[] { data.Rows[0] });
                        }
                    }
                    cells.Add(CreateCell(content, 1, 1, null));
                }
                rows.Add(new ExportLayoutGridRow { Cells = cells.ToArray() });
            }

            // Example: a width of 600 with 2 header columns and 4 bottom columns gives 6 columns
            // of 100 points each. A NaN width leaves RequestedWidth null.
            int columnCount = rowTitlesWidthLevels + target.Count;
            return new ExportLayoutGrid
            {
                Rows = rows.ToArray(),
                Columns = Enumerable.Range(0, columnCount).Select(i => new ExportLayoutGridColumn { RequestedWidth = double.IsNaN(width) ? null : ExportDimension.FromPoints(width / columnCount) }).ToArray(),
                FixedRows = bottomRowHeaders
            };
        }

        private static ExportLayoutGridCell CreateHeaderCell(string title, int rowSpan, int columnSpan)
        {
            // An empty title becomes a non-breaking space entity so the cell still has content;
            // any other title is encoded and bolded.
            ExportHtmlText text = new ExportHtmlText { HtmlText = string.IsNullOrEmpty(title) ? "&nbsp;" : "<b>" + WebUtility.HtmlEncode(title) + "</b>" };
            return CreateCell(text, rowSpan, columnSpan, new ExportColor { A = 255, R = 0xE5, G = 0xE5, B = 0xE5 });
        }

        private static ExportLayoutGridCell CreateCell(ExportElement content, int rowSpan, int columnSpan, ExportColor background)
        {
            // Every cell gets a grey border 1 thick on all four sides and padding of 4 left and
            // right. Data cells pass a null background.
            return new ExportLayoutGridCell
            {
                Content = content,
                RowSpan = rowSpan,
                ColumnSpan = columnSpan,
                BackgroundColor = background,
                BorderColor = new ExportColor { A = 255, R = 0xAD, G = 0xAD, B = 0xAD },
                BorderLeftThickness = 1,
                BorderRightThickness = 1,
                BorderTopThickness = 1,
                BorderBottomThickness = 1,
                PaddingLeft = 4,
                PaddingRight = 4
            };
        }
    }
}
