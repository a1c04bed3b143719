/*
 * Lays out an export grid and draws it onto PDF pages, one page per Render call.
 * PDFGridExportState places the cells into a PDFGridInfo table, where a spanning cell fills every
 * slot it covers, and then sizes the columns and the rows. PDFGridRenderer keeps one such state
 * per width. On each Render call it repeats the header rows on a continuation page when they fit
 * with the next row, draws the rows that fit, and splits or holds back the row that does not. The
 * count of drawn rows lives in the state and carries progress from page to page, and after each
 * call the undrawn rows are measured again. Measure reports the size of what is left.
 */
using TorveNor.Design.Page.Layouts;
using PdfSharp.Drawing;
using System;
using System.Linq;

namespace TorveNor.Design.Page.PDF
{
    /// <summary>
    /// Represents the grid layout information
    /// </summary>
    internal sealed class PDFGridInfo
    {
        /// <summary>
        /// Indexed [column, row]. A cell that spans several rows or columns has its one info object
        /// stored in each slot it covers, and empty slots stay null.
        /// </summary>
        private PDFGridCellInfo[,] cells;

        internal PDFGridInfo(int columns, int rows)
        {
            this.cells = new PDFGridCellInfo[columns, rows];

            for(int c = 0; c < columns; c++)
            {
                for (int r = 0; r < rows; r++)
                {
                    this.cells[c, r] = null;
                }
            }
        }

        /// <summary>
        /// Gives null for a slot no cell covers; indexes outside the grid throw
        /// IndexOutOfRangeException from the array.
        /// </summary>
        internal PDFGridCellInfo this[int column, int row]
        {
            get
            {
                return this.cells[column, row];
            }
        }

        /// <summary>
        /// Spans below 1 count as 1. Example: column 1 span 2, row 0 span 3 sets ColumnLeft 1,
        /// ColumnRight 2, RowTop 0, RowBottom 2 and writes the cell into six slots. The span must
        /// stay inside the grid, since a slot past the edge throws; PlaceCells clamps spans before
        /// calling.
        /// </summary>
        internal void SetCell(PDFGridCellInfo cell, int column, int columnSpan, int row, int rowSpan)
        {
            columnSpan = Math.Max(1, columnSpan);
            rowSpan = Math.Max(1, rowSpan);

            cell.ColumnLeft = column;
            cell.ColumnRight = cell.ColumnLeft + (columnSpan - 1);
            cell.RowTop = row;
            cell.RowBottom = cell.RowTop + (rowSpan - 1);

            for (int c = cell.ColumnLeft; c <= cell.ColumnRight; c++)
            {
                for (int r = cell.RowTop; r <= cell.RowBottom; r++)
                {
                    this.cells[c, r] = cell;
                }
            }
        }

        /// <summary>
        /// Because a spanning cell sits in each slot it covers, its renderer is reset once per
        /// slot.
        /// </summary>
        internal void Reset(PrintContext context)
        {
            if (this.cells == null)
            {
                return;
            }
            foreach (PDFGridCellInfo cell in this.cells)
            {
                if (cell != null)
                {
                    cell.GetRenderer().Reset(context);
                }
            }
        }
    }

    /// <summary>
    /// Represents a GridContent rendering
    /// </summary>
    public sealed class PDFGridRenderer : IPDFRenderer
    {
        /// <summary>
        /// The layout to draw; never null after construction.
        /// </summary>
        private ExportLayoutGrid grid;
        /// <summary>
        /// Built on the first Render or Measure and kept between calls, so the count of drawn rows
        /// carries over from page to page.
        /// </summary>
        private PDFGridExportState state;

        public PDFGridRenderer(ExportLayoutGrid grid)
        {
            if(grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            this.grid = grid;
        }

        /// <summary>
        /// Starts the grid again from row 0 and resets the cell renderers while keeping the
        /// measured layout. Does nothing before the first Render or Measure.
        /// </summary>
        public void Reset(PrintContext context)
        {
            if (this.state != null)
            {
                this.state.RenderedRows = 0;
                this.state.Grid.Reset(context);
            }
        }

        public PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context)
        {
            PDFGridExportState state = this.GetExportState(area.Width, area.Height, canvas, context);

            double currentRowTop = area.Top;
            // Kept so that DesiredHeight includes any repeated header, since area is moved down
            // below it.
            double areaTop = area.Top;
            bool hasMoreSpace = false;
            // Rows from firstRow on are positioned from area.Top.
            int firstRow = state.RenderedRows;
            // For a page template grid, only template content that needs more space makes the grid
            // ask for another page.
            bool templateHasMoreSpace = false;

            // Header rows are repeated only on continuation pages, once all header rows have
            // already been rendered on an earlier page.
            if (state.FixedRows > 0 && state.RenderedRows >= state.FixedRows)
            {
                // Example: row heights 20, 30, 40 with one fixed row and two rows drawn give
                // fixedHeight 20 and currentRowHeight 40, so the header is repeated only when the
                // area is at least 60 tall.
                double fixedHeight = state.RowHeights.Take(state.FixedRows).Sum();
                double currentRowHeight = state.RowHeights[state.RenderedRows];

                if (fixedHeight + currentRowHeight <= area.Height) // We can fit at least the first row
                {
                    // Header cells are positioned from the top of the grid while they are drawn.
                    firstRow = 0;
                    for (int r = 0; r < state.FixedRows; r++)
                    {
                        for (int c = 0; c < state.TotalColumns; c++)
                        {
                            PDFGridCellInfo cell = state.Grid[c, r];
                            // Each cell is drawn once, from the slot of its left column in its
                            // bottom row.
                            if (cell != null && cell.ColumnLeft == c && cell.RowBottom == r)
                            {
                                double localRowTop = area.Top;
                                for (int r2 = firstRow; r2 < Math.Max(firstRow, cell.RowTop); r2++)
                                {
                                    localRowTop += state.RowHeights[r2];
                                }
                                double cellHeight = 0;
                                for (int r2 = Math.Max(firstRow, cell.RowTop); r2 <= Math.Min(r, cell.RowBottom); r2++)
                                {
                                    cellHeight += state.RowHeights[r2];
                                }
                                if (localRowTop + cellHeight > area.Bottom)
                                {
                                    cellHeight = area.Bottom - localRowTop;
                                }
                                IPDFRenderer renderer = cell.GetRenderer();
                                if (renderer != null)
                                {
                                    XRect rect = new XRect(area.Left + GetColumnLeft(state.ColumnWidths, c), localRowTop, GetColumnWidth(state.ColumnWidths, c, cell.ColumnSpan), cellHeight);
                                    // Reset first so that the header cell draws its content again
                                    // from the start instead of continuing where an earlier page
                                    // left it.
                                    renderer.Reset(context);
                                    renderer.Render(rect, canvas, context);
                                }
                            }
                        }
                    }
                    // Moves the area below the header so body rows start under it, and positions
                    // body cells from the first undrawn row.
                    area.Y += fixedHeight;
                    area.Height -= fixedHeight;
                    firstRow = state.RenderedRows;
                    currentRowTop = area.Top;
                }
            }

            // hasMoreSpace turns true when a row does not fit, so at most one row is split or held
            // back per call.
            while (currentRowTop < area.Bottom && state.RenderedRows < state.TotalRows && !hasMoreSpace)
            {
                int row = state.RenderedRows;
                double currentRowHeight = state.RowHeights[row];
                bool rerender = false;

                // The whole row fits and counts as drawn. Its cells that end here are drawn below;
                // cells spanning further down wait for their bottom row.
                if (currentRowHeight <= area.Bottom - currentRowTop)
                {
                    if (row == state.RenderedRows)
                    {
                        state.RenderedRows++;
                    }
                }
                else
                {
                    // The row does not fit, so it is the last one handled in this call.
                    hasMoreSpace = true;
                    for (int column = 0; column < state.TotalColumns; column++)
                    {
                        PDFGridCellInfo cell = state.Grid[column, row];
                        // A single-row cell that cannot be split makes the loop step back to the
                        // previous row. Cells ending there are left as already drawn, and only
                        // cells spanning down into the row that did not fit are drawn, down to the
                        // previous row, so that row moves to the next page.
                        if (cell != null && cell.ColumnLeft == column && cell.RowBottom == row && cell.RowTop == row && !cell.CanRenderPartially)
                        {
                            row--;
                            rerender = true;
                            break;
                        }
                    }
                }

                bool rendered = false;

                // Row 0 does not fit and holds a cell that cannot be split, so nothing is drawn
                // and RenderedRows stays at 0.
                if (row < 0 && rerender)
                {
                    rendered = true;
                    break;
                }

                for (int column = 0; column < state.TotalColumns; column++)
                {
                    // A cell spanning down from an earlier row is found here too, since it fills
                    // this row's slot.
                    PDFGridCellInfo cell = state.Grid[column, row];

                    if (cell != null && cell.ColumnLeft == column)
                    {
                        // In a row that fits, only cells ending here are drawn. In the row that
                        // does not fit, each cell covering it is drawn as far as the area allows.
                        if (cell.RowBottom == row || hasMoreSpace) // render any cell that ends here
                        {
                            // Cells ending at the stepped-back row were already drawn completely;
                            // they only mark the row as not finished.
                            if (rerender && cell.RowBottom == row)
                            {
                                rendered = true;
                            }
                            else
                            {
                                // The cell starts at its own top row or the first row on this
                                // page, whichever is lower, so rows drawn on an earlier page are
                                // left out. Example: firstRow 3, RowTop 1, row 4, rows 3 and 4 at
                                // 20 and 25 give localRowTop area.Top and cellHeight 45.
                                double localRowTop = area.Top;
                                for (int rc = firstRow; rc < Math.Max(firstRow, cell.RowTop); rc++)
                                {
                                    localRowTop += state.RowHeights[rc];
                                }
                                double cellHeight = 0;
                                for (int rc = Math.Max(firstRow, cell.RowTop); rc <= Math.Min(row, cell.RowBottom); rc++)
                                {
                                    cellHeight += state.RowHeights[rc];
                                }
                                // Clips the cell at the bottom of the area; in the row that does
                                // not fit, this is where the cell is split.
                                if (localRowTop + cellHeight > area.Bottom)
                                {
                                    cellHeight = area.Bottom - localRowTop;
                                }

                                IPDFRenderer renderer = cell.GetRenderer();
                                if (renderer != null)
                                {
                                    // A cell renderer may wrap other content, and the wrapped
                                    // renderer decides whether this is template content.
                                    IPDFRenderer inner = renderer is PDFGridCellRenderer ? (renderer as PDFGridCellRenderer).Inner : renderer;
                                    bool? moreSpace = null;
                                    // The cell starts below the area, so nothing of it is drawn
                                    // and it counts as still needing space.
                                    if (cellHeight < 0)
                                    {
                                        moreSpace = true;
                                    }
                                    else
                                    {
                                        XRect rect = new XRect(area.Left + GetColumnLeft(state.ColumnWidths, column), localRowTop, GetColumnWidth(state.ColumnWidths, column, cell.ColumnSpan), cellHeight);
                                        moreSpace = renderer.Render(rect, canvas, context).NeedMoreSpace;
                                    }
                                    if (moreSpace == true)
                                    {
                                        // In a page template grid only template content that needs
                                        // more space holds the row back; other content stays cut
                                        // off at the area.
                                        if (!grid.IsPageTemplate || inner is PDFTemplateContentRenderer)
                                        {
                                            rendered = true;
                                            if (grid.IsPageTemplate && inner is PDFTemplateContentRenderer)
                                            {
                                                templateHasMoreSpace = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (!rendered)
                {
                    // Every cell of the row that did not fit was drawn completely, so the row
                    // counts as drawn.
                    if (hasMoreSpace && row == state.RenderedRows)
                    {
                        state.RenderedRows++;
                    }
                }

                // Advances by the height of the row that was checked, even after stepping back,
                // and is clamped at the area bottom.
                currentRowTop += currentRowHeight;
                if (currentRowTop > area.Bottom)
                {
                    currentRowTop = area.Bottom;
                }
            }

            // Remeasures the undrawn rows so the next call and Measure see what they still need.
            state.RecomputeHeights(canvas, context);

            // For a normal grid, NeedMoreSpace stays true while any row is undrawn.
            return new PDFRendererResult()
            {
                DesiredHeight = currentRowTop - areaTop,
                NeedMoreSpace = this.grid.IsPageTemplate ? templateHasMoreSpace : state.RenderedRows < state.TotalRows
            };
        }

        /// <summary>
        /// Example: widths 50, 80 and 120 give column 2 a left edge of 130.
        /// </summary>
        private static double GetColumnLeft(double[] widths, int column)
        {
            double width = 0;
            for (int a = 0; a < column; a++)
            {
                width += widths[a];
            }
            return width;
        }

        /// <summary>
        /// Spans past the last column are cut. Example: column 1 with span 5 over widths 50, 80,
        /// 120 gives 200.
        /// </summary>
        private static double GetColumnWidth(double[] widths, int column, int span)
        {
            double width = 0;
            for (int a = column, e = Math.Min(widths.Length, column + span); a < e; a++)
            {
                width += widths[a];
            }
            return width;
        }

        public double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return this.Measure(availableWidth, canvas, context).Height;
        }

        public XSize Measure(double availableWidth, XGraphics canvas, PrintContext context)
        {
            // The page height minus 24 points matters only when a new state is built, for row
            // heights in percent.
            PDFGridExportState state = this.GetExportState(availableWidth, canvas.PageSize.Height - 24, canvas, context);
            // A grid with no rows measures as zero.
            if (state == null || state.RowHeights == null || state.RowHeights.Length == 0)
            {
                return new XSize(0, 0);
            }
            // Header plus undrawn rows. Example: heights 20, 30, 40, 50, one fixed row and two
            // rows drawn give 20 + 40 + 50 = 110. Before anything is drawn all rows count, giving
            // 140.
            return new XSize(state.ColumnWidths.Sum(),
                 (state.RenderedRows > state.FixedRows ? state.RowHeights.Take(state.FixedRows).Sum() : 0) +
                    state.RowHeights.Skip(state.RenderedRows).Sum());
        }

        private PDFGridExportState GetExportState(double availableWidth, double availableHeight, XGraphics canvas, PrintContext context)
        {
            PDFGridExportState state = this.state;
            // Widths match when both are NaN or differ by at most double.Epsilon. Any other width
            // builds a new state, which starts again at row 0; the height is not compared.
            if (state != null && double.IsNaN(availableWidth) == double.IsNaN(state.InitialWidth) && (double.IsNaN(availableWidth) || Math.Abs(availableWidth - state.InitialWidth) <= double.Epsilon))
            {
                return state;
            }

            return this.state = new PDFGridExportState(this.grid, availableWidth, availableHeight, canvas, context, this.grid.FixedRows);
        }
    }

    /// <summary>
    /// The layout of one grid export at one width: where each cell sits, the widths of the columns
    /// and heights of the rows in points, and how many rows have been drawn so far.
    /// </summary>
    internal sealed class PDFGridExportState
    {
        private readonly ExportLayoutGrid grid;
        /// <summary>
        /// Used for row heights in percent; when it is NaN, such rows are measured from their
        /// cells.
        /// </summary>
        private readonly double availableHeight;

        internal PDFGridInfo Grid { get; private set; }

        internal int TotalColumns { get; private set; }

        internal int TotalRows { get; private set; }

        /// <summary>
        /// Header rows, repeated at the top of every continuation page.
        /// </summary>
        internal int FixedRows { get; private set; }

        internal double[] ColumnWidths { get; private set; }

        internal double[] RowHeights { get; private set; }

        /// <summary>
        /// The width the layout was made for; NaN when the width is not bounded.
        /// </summary>
        internal double InitialWidth { get; private set; }

        /// <summary>
        /// Rows from 0 up to this count are drawn completely. The renderer moves it forward, and
        /// Reset sets it to 0.
        /// </summary>
        internal int RenderedRows { get; set; }

        internal PDFGridExportState(ExportLayoutGrid grid, double availableWidth, double availableHeight, XGraphics canvas, PrintContext context, int fixedRows)
        {
            this.grid = grid;
            this.availableHeight = availableHeight;
            this.InitialWidth = availableWidth;

            // Missing rows or cells are treated as empty arrays throughout.
            ExportLayoutGridRow[] rows = grid.Rows ?? new ExportLayoutGridRow[0];
            this.TotalRows = rows.Length;
            // Example: three declared columns and a row whose cells span 2 and 2 give four
            // columns. With no rows, the declared count is used, or 0.
            this.TotalColumns = Math.Max((grid.Columns ?? new ExportLayoutGridColumn[0]).Length,
                rows.Select(r => (r.Cells ?? new ExportLayoutGridCell[0]).Sum(c => Math.Max(1, c.ColumnSpan))).DefaultIfEmpty(0).Max());
            // Clamped to the range from 0 to TotalRows.
            this.FixedRows = Math.Max(0, Math.Min(fixedRows, this.TotalRows));

            // Order matters: column widths need the placed cells, and row heights need the column
            // widths.
            this.Grid = PlaceCells(rows, this.TotalColumns);
            this.ColumnWidths = this.GetColumnWidths(availableWidth, canvas, context);
            this.RowHeights = new double[this.TotalRows];
            this.MeasureRows(0, canvas, context);
        }

        /// <summary>
        /// Cells of a row take the next columns that no cell spanning down from an earlier row
        /// holds; spans are cut at the edge of the grid.
        /// </summary>
        private static PDFGridInfo PlaceCells(ExportLayoutGridRow[] rows, int columns)
        {
            PDFGridInfo info = new PDFGridInfo(columns, rows.Length);
            for (int r = 0; r < rows.Length; r++)
            {
                int column = 0;
                foreach (ExportLayoutGridCell cell in rows[r].Cells ?? new ExportLayoutGridCell[0])
                {
                    // Skips slots taken by a cell spanning down from a row above. Example: a cell
                    // at row 0, column 0 with row span 2 makes the first cell of row 1 start at
                    // column 1.
                    while (column < columns && info[column, r] != null)
                    {
                        column++;
                    }
                    if (column >= columns)
                    {
                        // Cells left over once the row runs out of columns are dropped.
                        break;
                    }
                    int columnSpan = Math.Min(Math.Max(1, cell.ColumnSpan), columns - column);
                    int rowSpan = Math.Min(Math.Max(1, cell.RowSpan), rows.Length - r);
                    info.SetCell(new PDFGridCellInfo { Content = cell }, column, columnSpan, r, rowSpan);
                    column += columnSpan;
                }
            }
            return info;
        }

        /// <summary>
        /// Points, pixels and percentages of the available width are taken as they are; the other
        /// columns get the width their widest single-column cell asks for, shrunk in proportion
        /// when together they would not fit the width that is left.
        /// </summary>
        private double[] GetColumnWidths(double availableWidth, XGraphics canvas, PrintContext context)
        {
            ExportLayoutGridColumn[] columns = this.grid.Columns ?? new ExportLayoutGridColumn[0];
            double[] widths = new double[this.TotalColumns];
            bool[] sized = new bool[this.TotalColumns];
            for (int c = 0; c < this.TotalColumns; c++)
            {
                ExportDimension requested = c < columns.Length ? columns[c].RequestedWidth : null;
                // Percent needs a bounded width; when the width is NaN, such a column is sized
                // from its content.
                if (requested != null && (requested.DimensionType == ExportDimensionType.Points || requested.DimensionType == ExportDimensionType.Pixels
                    || (requested.DimensionType == ExportDimensionType.Percent && !double.IsNaN(availableWidth))))
                {
                    widths[c] = requested.GetPoints(availableWidth);
                    sized[c] = true;
                }
            }

            // Space left for the content-sized columns, never below 0; NaN leaves them unbounded.
            double left = double.IsNaN(availableWidth) ? double.NaN : Math.Max(0, availableWidth - widths.Sum());
            for (int c = 0; c < this.TotalColumns; c++)
            {
                if (sized[c])
                {
                    continue;
                }
                for (int r = 0; r < this.TotalRows; r++)
                {
                    PDFGridCellInfo cell = this.Grid[c, r];
                    // Only single-column cells set a width, each counted once from its top row. A
                    // column holding none stays at 0.
                    if (cell != null && cell.ColumnSpan == 1 && cell.RowTop == r)
                    {
                        widths[c] = Math.Max(widths[c], cell.GetRequestedWidth(left, canvas, context));
                    }
                }
            }

            double autoWidth = Enumerable.Range(0, this.TotalColumns).Where(c => !sized[c]).Sum(c => widths[c]);
            // Example: 300 points left and content widths 200 and 400 scale by 300/600 to 100 and
            // 200.
            if (!double.IsNaN(left) && autoWidth > left && autoWidth > 0)
            {
                for (int c = 0; c < this.TotalColumns; c++)
                {
                    if (!sized[c])
                    {
                        widths[c] = widths[c] * left / autoWidth;
                    }
                }
            }
            return widths;
        }

        private double GetColumnsWidth(int column, int span)
        {
            double width = 0;
            // Spans are cut at the last column.
            for (int c = column, e = Math.Min(this.TotalColumns, column + span); c < e; c++)
            {
                width += this.ColumnWidths[c];
            }
            return width;
        }

        /// <summary>
        /// Sets the heights of the rows from the given one on: a row with a height in points,
        /// pixels or percent of the available height keeps it, any other row is as tall as its
        /// tallest cell, and the last row of a spanning cell grows to what the cell still needs.
        /// </summary>
        private void MeasureRows(int fromRow, XGraphics canvas, PrintContext context)
        {
            ExportLayoutGridRow[] rows = this.grid.Rows ?? new ExportLayoutGridRow[0];
            for (int r = fromRow; r < this.TotalRows; r++)
            {
                ExportDimension requested = rows[r].RequestedHeight;
                if (requested != null && (requested.DimensionType == ExportDimensionType.Points || requested.DimensionType == ExportDimensionType.Pixels
                    || (requested.DimensionType == ExportDimensionType.Percent && !double.IsNaN(this.availableHeight))))
                {
                    // A fixed height is used as it is, whatever the cells need.
                    this.RowHeights[r] = requested.GetPoints(this.availableHeight);
                    continue;
                }

                double height = 0;
                for (int c = 0; c < this.TotalColumns; c++)
                {
                    PDFGridCellInfo cell = this.Grid[c, r];
                    // Each cell is measured once, at its left column in its bottom row, at the
                    // width of all its columns.
                    if (cell == null || cell.ColumnLeft != c || cell.RowBottom != r)
                    {
                        continue;
                    }
                    double cellHeight = cell.GetRequestedHeight(this.GetColumnsWidth(c, cell.ColumnSpan), canvas, context);
                    // Rows above that the cell spans already give it part of its height.
                    for (int above = Math.Max(cell.RowTop, fromRow); above < r; above++)
                    {
                        cellHeight -= this.RowHeights[above];
                    }
                    // Example: a cell over rows 1 to 3 that needs 100, with rows 1 and 2 at 30 and
                    // 25, makes row 3 at least 45. A result below 0 adds nothing.
                    height = Math.Max(height, cellHeight);
                }
                // A row in which no cell ends gets height 0 unless a fixed height was given.
                this.RowHeights[r] = height;
            }
        }

        /// <summary>
        /// Measures again the rows that are not drawn yet, the partly drawn one included, so that
        /// they ask only for the space their cells still need.
        /// </summary>
        internal void RecomputeHeights(XGraphics canvas, PrintContext context)
        {
            if (this.RenderedRows < this.TotalRows)
            {
                // Header rows are never remeasured, so the repeated header keeps the heights it
                // was first given.
                this.MeasureRows(Math.Max(this.RenderedRows, this.FixedRows), canvas, context);
            }
        }
    }
}
