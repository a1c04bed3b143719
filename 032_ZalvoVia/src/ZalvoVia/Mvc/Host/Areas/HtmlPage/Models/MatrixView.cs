/*
 * Builds a grid of row and column headers with cells at their crossings, and works out every
 * header's position and size. PrepareData turns an Output's row and column dimension trees into
 * header trees, then creates a cell for each pair of leaf row and leaf column headers that has a
 * matching intersection. PreRender then sizes each header level, settles item and cell sizes,
 * places the column and row header trees starting at the origin and, in StretchToContent mode,
 * spreads leaf headers over leftover space. Render computes only the per-level sizes. The
 * per-level lists filled by Render or PreRender are shared with MeasureRow and MeasureColumn, so
 * one of those two must run before any measuring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Controls.Matrix;
using TorveNor.Design.Report.Matrix;
using System.Drawing;
using System.Web.UI.WebControls;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class MatrixView
    {
        /// <summary>
        /// Created once in the constructor with a back-reference to this view. PrepareData clears
        /// and refills it rather than replacing it, so the MatrixInfo property keeps returning the
        /// same object.
        /// </summary>
        private MatrixInfo matrix = null;
        public bool ShowRemoveControl { get; set; }
        public MatrixCellSizeMode ItemSizeMode { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }
        public Output Data { get; set; }

        public MatrixInfo MatrixInfo { get { return this.matrix; } }

        /// <summary>
        /// fullHeight and fullWidth are the total space for the control. PreRender subtracts the
        /// header areas from them to get the space left for the matrix body.
        /// </summary>
        public int fullHeight { get; set; }
        public int fullWidth { get; set; }
        public MatrixCellSizeMode ColumnSizeMode { get; set; }
        public MatrixCellSizeMode RowSizeMode { get; set; }
        public double MinimumColumnWidth { get; set; }
        public double MinimumRowHeight { get; set; }
        public double ColumnDesiredWidth { get; set; }
        public double RowDesiredHeight { get; set; }
        /// <summary>
        /// These fixed floors apply to header sizes in every mode except StretchToFit, where the
        /// settable MinimumColumnWidth and MinimumRowHeight are used instead.
        /// </summary>
        private const int MIN_COL_WIDTH = 42;
        private const int MIN_ROW_HEIGHT = 20;

        /// <summary>
        /// PrepareData resets this to false, and only the end of PreRender sets it to true; Render
        /// leaves it unchanged.
        /// </summary>
        public bool initialized = false;

        public MatrixView()
        {
            // ColumnDesiredWidth starts as NaN so the first PreRender in StretchToControlSize mode
            // derives it from the available width; once it is set, later calls keep it.
            MinimumColumnWidth = MIN_COL_WIDTH;
            MinimumRowHeight = MIN_ROW_HEIGHT;
            ColumnDesiredWidth = double.NaN;
            matrix = new MatrixInfo() { MatrixView = this };
        }

        public SizeF getSizeOfCell(CellInfo cellInfo)
        {
            return new SizeF(0, 0);
        }
        public SizeF getSizeOfHeader(HeaderInfo headerInfo)
        {
            return new SizeF(0, 0);

        }

        /// <summary>
        /// One entry per header level: rowsWidth holds the width of each row-header level and
        /// colsHeight the height of each column-header level. Render and PreRender rebuild both
        /// lists. MeasureRow reads rowsWidth by level and MeasureColumn sums the deeper entries of
        /// colsHeight, so both lists must be filled before measuring.
        /// </summary>
        private List<double> rowsWidth = new List<double>();
        private List<double> colsHeight = new List<double>();
        /// <summary>
        /// Computes only per-level header sizes and returns their totals, without placing headers
        /// or touching cells. A column level's height is the larger of MinimumRowHeight and the
        /// measured height of that level's longest-caption header, rounded up. A row level's width
        /// is the largest of MinimumColumnWidth, the longest-caption header, and the
        /// longest-caption header among those with more than one child.
        /// </summary>
        public void Render(out double rowAreaWidth, out double colAreaHeight)
        {
            colsHeight.Clear();
            rowsWidth.Clear();
            double width = 0; // columns widths
            double height = 0; // rows heights
            int maxCount = 0;
            HeaderInfo maxHeader = null;
            // columns
            List<HeaderInfo> cols = matrix.GetAllColumns(out maxCount);
            // The loop runs from 0 through maxCount inclusive, so a maxCount of 2 yields three
            // level heights.
            for (int i = 0; i <= maxCount; i++)
            {
                double h = MinimumRowHeight;
                // Caption length picks the one header per level that gets measured, the one with
                // the longest caption. A level with no headers keeps the minimum height.
                maxHeader = cols.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (maxHeader != null)
                {
                    h = Math.Ceiling(Math.Max(h, getSizeOfHeader(maxHeader).Height));
                }
                colsHeight.Add(h);
                height += h;
            }
            // rows
            maxCount = 0;
            List<HeaderInfo> rows = matrix.GetAllRows(out maxCount);
            for (int i = 0; i <= maxCount; i++)
            {
                double w = MinimumColumnWidth;
                maxHeader = rows.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (maxHeader != null)
                {
                    w = Math.Max(w, getSizeOfHeader(maxHeader).Width);
                }
                // A second candidate comes from headers with more than one child; if its measured
                // width is larger, it widens the level too.
                maxHeader = rows.Where(hi => hi.Level == i && hi.Children.Count > 1).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (maxHeader != null)
                {
                    w = Math.Max(w, getSizeOfHeader(maxHeader).Width);
                }
                rowsWidth.Add(w);
                width += w;
            }

            rowAreaWidth = width;
            colAreaHeight = height;
        }

        /// <summary>
        /// Full layout pass, run after PrepareData. It repeats Render's level sizing, except that
        /// column heights are not rounded up. It then derives the space left for the body, settles
        /// item and cell sizes, places every column and row header, and in StretchToContent mode
        /// stretches leaf headers. The out values are the row-header area width and the
        /// column-header area height.
        /// </summary>
        public void PreRender(out double rowAreaWidth, out double colAreaHeight)
        {
            colsHeight.Clear();
            rowsWidth.Clear();
            double width = 0; // columns widths
            double height = 0; // rows heights
            int maxCount = 0;
            HeaderInfo maxHeader = null;
            // columns
            List<HeaderInfo> cols = matrix.GetAllColumns(out maxCount);
            for (int i = 0; i <= maxCount; i++)
            {
                double h = MinimumRowHeight;
                maxHeader = cols.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (maxHeader != null)
                {
                    h = Math.Max(h, getSizeOfHeader(maxHeader).Height);
                }
                colsHeight.Add(h);
                height += h;
            }
            // rows
            maxCount = 0;
            List<HeaderInfo> rows = matrix.GetAllRows(out maxCount);
            for (int i = 0; i <= maxCount; i++)
            {
                double w = MinimumColumnWidth;
                maxHeader = rows.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (maxHeader != null)
                {
                    w = Math.Max(w, getSizeOfHeader(maxHeader).Width);
                }
                maxHeader = rows.Where(hi => hi.Level == i && hi.Children.Count > 1).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (maxHeader != null)
                {
                    w = Math.Max(w, getSizeOfHeader(maxHeader).Width);
                }
                rowsWidth.Add(w);
                width += w;
            }

            rowAreaWidth = width;
            colAreaHeight = height;
            // Body space is what remains after the header areas. For example, fullWidth 800 and a
            // row area of 120 leave 680 for columns. The result is negative when the headers alone
            // exceed the full size.
            var reqColumnsWidth = fullWidth - rowAreaWidth;
            var reqRowsHeight = fullHeight - colAreaHeight;
            // The desired size is computed only while it is still NaN. It takes 98 percent of the
            // body space, rounded: 680 gives 666.4, stored as 666.
            if (ColumnSizeMode == MatrixCellSizeMode.StretchToControlSize && double.IsNaN(ColumnDesiredWidth))
                ColumnDesiredWidth = Math.Round(reqColumnsWidth * 98 / 100);
            if (RowSizeMode == MatrixCellSizeMode.StretchToControlSize && double.IsNaN(RowDesiredHeight))
                RowDesiredHeight = Math.Round(reqRowsHeight * 98 / 100);

            double itemWidth = 0;
            double itemHeight = 0;
            // These start at MaxValue so the first real item size sets the minimum. If every item
            // width is NaN, StretchToFit falls back to the largest item width found (0); an
            // all-NaN height has no fallback and stays MaxValue.
            double itemWidthCalculated = double.MaxValue;
            double itemHeightCalculated = double.MaxValue;

            // One CellView is reused for every cell, with each CellInfo passed through SetCellData
            // in turn.
            IMeasureCell cell = new CellView();

            // measure each cell
            foreach (CellInfo cellInfo in matrix.Cells)
            {
                // Each cell takes the view's item size mode. In StretchToControlSize it also takes
                // the view's fixed ItemWidth and ItemHeight before SetCellData runs.
                cellInfo.ItemSizeMode = this.ItemSizeMode;
                if (cellInfo.ItemSizeMode == MatrixCellSizeMode.StretchToControlSize)
                {
                    cellInfo.ItemWidth = ItemWidth;
                    cellInfo.ItemHeight = ItemHeight;
                }
                cell.SetCellData(cellInfo);

                // NaN sizes are skipped, so they affect neither the largest size (itemWidth,
                // itemHeight) nor the smallest (the Calculated values). Example: widths 30, NaN
                // and 50 give a largest of 50 and a smallest of 30.
                if (!double.IsNaN(cellInfo.ItemWidth))
                {
                    itemWidth = Math.Max(itemWidth, cellInfo.ItemWidth);
                    itemWidthCalculated = Math.Min(itemWidthCalculated, cellInfo.ItemWidth);
                }
                if (!double.IsNaN(cellInfo.ItemHeight))
                {
                    itemHeight = Math.Max(itemHeight, cellInfo.ItemHeight);
                    itemHeightCalculated = Math.Min(itemHeightCalculated, cellInfo.ItemHeight);
                }
                // Cell heights are recorded here so MeasureRow can later grow each row header to
                // its tallest cell.
                cellInfo.Height = getSizeOfCell(cellInfo).Height;
            }
            if (itemWidthCalculated == double.MaxValue)
                itemWidthCalculated = itemWidth;
            // This second pass runs once all sizes are known. StretchToFit gives every cell the
            // smallest item size, StretchToContent gives the largest, and other modes keep each
            // cell's own sizes. With the widths above, StretchToFit sets 30 and StretchToContent
            // sets 50.
            foreach (CellInfo cellInfo in matrix.Cells)
            {
                if (ItemSizeMode == MatrixCellSizeMode.StretchToFit)
                {
                    cellInfo.ItemWidth = itemWidthCalculated;
                    cellInfo.ItemHeight = itemHeightCalculated;
                }
                else if (ItemSizeMode == MatrixCellSizeMode.StretchToContent)
                {
                    cellInfo.ItemWidth = itemWidth;
                    cellInfo.ItemHeight = itemHeight;
                }
                // A cell's width becomes its item width times its number of display values, so
                // item width 30 with three values gives 90. Cells with no intersection data or no
                // display values keep their width.
                int dispCount = cellInfo.IntersectionData?.DisplayData?.Length ?? 0;
                if (dispCount > 0)
                {
                    cellInfo.Width = cellInfo.ItemWidth * dispCount;
                }
            }

            // Measuring the column tree from (0, 0) assigns every column header's position and
            // size, and the returned width is the total body width. MeasureRow reads only
            // rowsWidth and cell heights, not column results.
            double bodyWidth = MeasureColumns(0, 0, matrix.Columns).Width;
            double bodyHeight = MeasureRows(0, 0, matrix.Rows).Height;
            // Stretching happens only in StretchToContent mode and only when the body is narrower,
            // or shorter, than the space left for it. The leaf headers from GetFinalColumns or
            // GetFinalRows then share that space.
            if (ColumnSizeMode == MatrixCellSizeMode.StretchToContent && bodyWidth < reqColumnsWidth)
            {
                StretchHeaders(MatrixInfo.GetFinalColumns(), reqColumnsWidth, true);
            }
            if (RowSizeMode == MatrixCellSizeMode.StretchToContent && bodyHeight < reqRowsHeight)
            {
                StretchHeaders(MatrixInfo.GetFinalRows(), reqRowsHeight, false);
            }
            initialized = true;
        }

        /// <summary>
        /// Lays out sibling column headers left to right from offsetX, measuring each one's
        /// subtree, and returns their total width and tallest height. It stops at the first header
        /// whose width rounds to 0, so that header and the rest are left out. An empty list returns
        /// a zero size, which MeasureColumn takes to mean no children. Convert.ToInt32 rounds to
        /// nearest, with halves going to even.
        /// </summary>
        private Size MeasureColumns(double offsetX, double offsetY, IEnumerable<HeaderInfo> columns)
        {
            double width = 0;
            double height = 0;

            foreach (HeaderInfo headerInfo in columns)
            {
                if (MeasureColumn(offsetX, offsetY, headerInfo).Width == 0)
                {
                    break;
                }
                offsetX += headerInfo.Width;
                width += headerInfo.Width;
                height = Math.Max(height, headerInfo.Height);
            }
            return new Size(Convert.ToInt32(width), Convert.ToInt32(height));
        }

        /// <summary>
        /// Sizes one column header and, recursively, its children placed directly below it. In
        /// StretchToControlSize the width is ColumnDesiredWidth; otherwise it is the largest of the
        /// mode's minimum, the measured header width and the widest cell. The height is the larger
        /// of the mode's row minimum and the measured header height, later extended to cover
        /// children or the remaining levels.
        /// </summary>
        private Size MeasureColumn(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            Size size = new Size();
            double? cellWidth = null;
            if (headerInfo.Cells.Count > 0 && ColumnSizeMode != MatrixCellSizeMode.StretchToControlSize)
                cellWidth = headerInfo.Cells.Max(c => c.Width);

            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;
            if (ColumnSizeMode == MatrixCellSizeMode.StretchToControlSize)
                headerInfo.Width = this.ColumnDesiredWidth;
            else
            {
                headerInfo.Width = Math.Max(ColumnSizeMode == MatrixCellSizeMode.StretchToFit ? MinimumColumnWidth : MIN_COL_WIDTH, getSizeOfHeader(headerInfo).Width);
                headerInfo.Width = Math.Max(headerInfo.Width, cellWidth ?? 0);
            }
            headerInfo.Height = Math.Max(RowSizeMode == MatrixCellSizeMode.StretchToFit ? MinimumRowHeight : MIN_ROW_HEIGHT, getSizeOfHeader(headerInfo).Height);
            offsetY += headerInfo.Height;
            IEnumerable<HeaderInfo> children = headerInfo.Children;
            size = MeasureColumns(offsetX, offsetY, children);
            // When children exist, MinWidth keeps the header's own width and the header grows to
            // at least the children's total. If the header is still wider, its children get equal
            // shares. Example: a 100-wide header over three children totalling 90 gives shares of
            // ceil(33.3) = 34, the header becomes 102, and the children sit at X, X+34 and X+68.
            if (size.Width > 0)
            {
                headerInfo.MinWidth = headerInfo.Width;
                headerInfo.Width = Math.Max(headerInfo.Width, size.Width);
                if (size.Width < headerInfo.Width)
                {
                    int count = children.Count();
                    double newWidth = Math.Ceiling(headerInfo.Width / count);
                    if (newWidth < headerInfo.Width)
                        headerInfo.Width = newWidth * count;
                    MakeSameWidth(headerInfo.X, newWidth, children);
                }
            }
            // A header with no measured children above the deepest level is extended down through
            // the remaining level heights, so leaves share one bottom edge. With level heights 20,
            // 20 and 25, a level-0 leaf 20 high becomes 65.
            if (size.Height == 0 && headerInfo.Level < colsHeight.Count - 1)
            {
                double addHeight = Enumerable.Sum(colsHeight.Skip(headerInfo.Level + 1));
                headerInfo.MinHeight = headerInfo.Height += addHeight;
            }
            // A parent adds its children's tallest subtree to its height, so it spans its own
            // level plus everything beneath it; MinHeight records the same total.
            if (headerInfo.Children.Count > 0)
            {
                headerInfo.MinHeight = headerInfo.Height += size.Height;
            }
            return new Size(Convert.ToInt32(headerInfo.Width), Convert.ToInt32(headerInfo.Height));
        }


        /// <summary>
        /// Row counterpart of MeasureColumns: stacks sibling row headers top to bottom from
        /// offsetY, stops at the first one whose height rounds to 0, and returns the total height
        /// and the widest width.
        /// </summary>
        internal Size MeasureRows(double offsetX, double offsetY, IEnumerable<HeaderInfo> rows)
        {
            double width = 0;
            double height = 0;

            foreach (HeaderInfo headerInfo in rows)
            {
                if (MeasureRow(offsetX, offsetY, headerInfo).Height == 0)
                {
                    break;
                }
                offsetY += headerInfo.Height;
                height += headerInfo.Height;
                width = Math.Max(width, headerInfo.Width);
            }
            return new Size(Convert.ToInt32(width), Convert.ToInt32(height));
        }

        /// <summary>
        /// Sizes one row header, with its children placed to its right. The width comes from
        /// rowsWidth at the header's level, so that list must have an entry for every level. The
        /// height is the larger of the mode's minimum and the measured header height, then at least
        /// its tallest cell. Children, equal splitting and extension across the remaining levels
        /// mirror MeasureColumn on the other axis.
        /// </summary>
        internal Size MeasureRow(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            Size size = new Size();
            double? cellHeight = null;
            if (headerInfo.Cells.Count > 0)
                cellHeight = headerInfo.Cells.Max(c => c.Height);

            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;
            headerInfo.Width = rowsWidth[headerInfo.Level];
            headerInfo.Height = Math.Max(RowSizeMode == MatrixCellSizeMode.StretchToFit ? MinimumRowHeight : MIN_ROW_HEIGHT, getSizeOfHeader(headerInfo).Height);
            headerInfo.Height = Math.Max(headerInfo.Height, cellHeight ?? 0);
            offsetX += headerInfo.Width;
            IEnumerable<HeaderInfo> children = headerInfo.Children;
            size = MeasureRows(offsetX, offsetY, children);
            if (size.Height > 0)
            {
                headerInfo.MinHeight = headerInfo.Height;
                headerInfo.Height = Math.Max(headerInfo.Height, size.Height);
                // Example: a header 50 high over two children totalling 40 gives newHeight 25;
                // since 25 is less than 50 the header becomes 50, with children at Y and Y+25.
                if (size.Height < headerInfo.Height)
                {
                    int count = children.Count();
                    double newHeight = Math.Ceiling(headerInfo.Height / count);
                    if (newHeight < headerInfo.Height)
                        headerInfo.Height = newHeight * count;
                    MakeSameHeight(headerInfo.Y, newHeight, children);
                }
            }
            // A childless row header above the deepest level is widened by the widths of all
            // deeper levels. With level widths 42, 60 and 80, a level-0 leaf becomes 182 wide.
            if (size.Height == 0 && headerInfo.Level < rowsWidth.Count - 1)
            {
                double addWidth = Enumerable.Sum(rowsWidth.Skip(headerInfo.Level + 1));
                headerInfo.MinWidth = headerInfo.Width += addWidth;
            }
            if (headerInfo.Children.Count > 0)
            {
                headerInfo.MinWidth = headerInfo.Width += size.Width;
            }
            return new Size(Convert.ToInt32(headerInfo.Width), Convert.ToInt32(headerInfo.Height));
        }

        /// <summary>
        /// Places the given headers side by side from offsetX, each exactly width wide; only their
        /// X and Width change, not their children. Example: offset 10 and width 34 put three
        /// headers at 10, 44 and 78.
        /// </summary>
        private void MakeSameWidth(double offsetX, double width, IEnumerable<HeaderInfo> headers)
        {
            foreach (HeaderInfo child in headers)
            {
                child.X = offsetX;
                child.Width = width;
                offsetX += width;
            }
        }

        /// <summary>
        /// Vertical counterpart of MakeSameWidth, setting only Y and Height.
        /// </summary>
        private void MakeSameHeight(double offsetY, double height, IEnumerable<HeaderInfo> headers)
        {
            foreach (HeaderInfo child in headers)
            {
                child.Y = offsetY;
                child.Height = height;
                offsetY += height;
            }
        }

        /// <summary>
        /// Shares space among the given headers along one axis. Headers already at or above an even
        /// share keep their size, and the space they use is set aside; the rest split what remains
        /// equally. Example: space 600 and widths 50, 250 and 100 give an even share of 200, so 250
        /// is kept and the other two become (600 − 250) / 2 = 175 each. An empty list does nothing.
        /// </summary>
        private void StretchHeaders(List<HeaderInfo> headers, double space, bool horizontal)
        {
            if (headers.Count == 0)
                return;
            double newSize = space / headers.Count;
            double used = 0;
            List<int> stretchableHeaderIndices = new List<int>();
            for (int i = 0; i < headers.Count; i++)
            {
                if (horizontal)
                {
                    if (headers[i].Width < newSize)
                        stretchableHeaderIndices.Add(i);
                    else
                        used += headers[i].Width;
                }
                else
                {
                    if (headers[i].Height < newSize)
                        stretchableHeaderIndices.Add(i);
                    else
                        used += headers[i].Height;
                }
            }
            if (stretchableHeaderIndices.Count > 0)
            {
                newSize = (space - used) / stretchableHeaderIndices.Count;
                double accumulatedWidth = 0.0;
                double accumulatedHeight = 0.0;
                for (int i = 0; i < headers.Count; i++)
                {
                    HeaderInfo info = headers[i];
                    if (stretchableHeaderIndices.Contains(i))
                    {
                        // diff is how much this header grew. Its children are resized to the new
                        // size. UpdateNext and UpdateParent receive diff on the stretched axis and
                        // 0 on the other, because within one call only the stretched axis's
                        // accumulator changes.
                        double diff = horizontal ? (newSize - info.Width) : (newSize - info.Height);
                        if (horizontal)
                        {
                            accumulatedWidth += diff;
                            info.Width = newSize;
                            MakeSameWidth(info.X, info.Width, info.Children);
                            info.UpdateNext(diff, accumulatedHeight);
                            info.UpdateParent(diff, accumulatedHeight);
                        }
                        else
                        {
                            accumulatedHeight += diff;
                            info.Height = newSize;
                            MakeSameHeight(info.Y, info.Height, info.Children);
                            info.UpdateNext(accumulatedWidth, diff);
                            info.UpdateParent(accumulatedWidth, diff);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the matrix from data: it empties the matrix, clears the initialized flag and,
        /// for null data, stops with an empty matrix. Otherwise it builds a header tree for each
        /// non-null row and column dimension, then creates cells for pairs of leaf rows and leaf
        /// columns.
        /// </summary>
        public void PrepareData(Output data)
        {
            matrix.Clear();
            this.initialized = false;
            this.Data = data;
            Output d = data;
            if (d == null) return;

            if (d.Rows != null)
            {
                foreach (DataDimension row in d.Rows)
                {
                    RowHeaderInfo rowHeader = BuildRows(row);
                    if (rowHeader != null) matrix.AddRow(rowHeader);
                }
            }
            if (d.Columns != null)
            {
                foreach (DataDimension column in d.Columns)
                {
                    ColumnHeaderInfo columnHeader = BuildColumns(column);
                    if (columnHeader != null) matrix.AddColumn(columnHeader);
                }
            }

            // Intersections are searched in a copy of the array, so matches can be removed without
            // changing data. For each leaf row and leaf column, the first intersection matching
            // both dimensions is taken and removed, so each intersection yields at most one cell
            // and later searches get shorter. A pair with no match gets no cell, and removing the
            // null result does nothing.
            List<IntersectionData> intersectionsToBuild = new List<IntersectionData>();
            intersectionsToBuild.AddRange((IntersectionData[])d.IntersectionData.Clone());
            foreach (HeaderInfo row in GetFinalHeaders(matrix.Rows))
            {
                foreach (HeaderInfo column in GetFinalHeaders(matrix.Columns))
                {
                    IntersectionData intersection = intersectionsToBuild.FirstOrDefault(i => i.Row == row.Dimension && i.Column == column.Dimension);
                    intersectionsToBuild.Remove(intersection);
                    if (intersection == null)
                        continue;
                    // The format comes from the two dimensions' ancestor chains. The cell counts
                    // as Summary when either dimension is Summary.
                    string format = GetCellFormatString(row.Dimension, column.Dimension);
                    CellInfo cell = new CellInfo(intersection, format);
                    if (column.Dimension.DimensionType == DataDimensionType.Summary || row.Dimension.DimensionType == DataDimensionType.Summary)
                        cell.DimensionType = DataDimensionType.Summary;
                    else 
                        cell.DimensionType = DataDimensionType.Normal;
                    cell.OwningColumn = column;
                    cell.OwningRow = row;
                    matrix.AddCell(cell);
                }
            }
        }

        // select cell format string from columns or row dimensions
        private static string GetCellFormatString(DataDimension colDimension, DataDimension rowDimension)
        {
            // Walks up from the first argument until a dimension has a CellValueFormat, with
            // colLevel counting the steps (0 if the dimension itself has one), then does the same
            // from the second argument, counting rowLevel. When both formats are found the nearer
            // one wins; at equal distance, rowDimension's format wins if rowDimension is Summary.
            // If only one format exists it is used, and with neither the result is null.
            string format = null;
            string colFormat = null;
            string rowFormat = null;
            int colLevel = 0, rowLevel = 0;
            for (DataDimension d = colDimension; d != null; d = d.Parent, colLevel++)
                if (d.CellValueFormat != null)
                {
                    colFormat = d.CellValueFormat;
                    break;
                }
            for (DataDimension d = rowDimension; d != null; d = d.Parent)
            {
                if (d.CellValueFormat != null)
                {
                    rowFormat = d.CellValueFormat;
                    break;
                }
                // When a column format was found, the row walk gives up once it has climbed past
                // colLevel. A row format farther up than the column's format is never picked up.
                rowLevel++;
                if (colFormat != null && rowLevel > colLevel)
                    break;
            }
            // Example: a column format on the parent (colLevel 1) and a row format on the
            // dimension itself (rowLevel 0) select the row format.
            if (colFormat != null && rowFormat != null)
            {
                // compare levels
                if (colLevel == rowLevel)
                {
                    if (rowDimension.DimensionType == DataDimensionType.Summary)
                        format = rowFormat;
                    else
                        format = colFormat;
                }
                else if (colLevel < rowLevel)
                    format = colFormat;
                else
                    format = rowFormat;
            }
            else if (colFormat != null)
            {
                format = colFormat;
            }
            else
            {
                format = rowFormat;
            }
            return format;
        }

        /// <summary>
        /// Builds a column header for dimension and, depth-first, headers for all its descendants
        /// in their original order. A null name becomes an empty string, and every header copies
        /// ShowRemoveControl. A null dimension returns null so PrepareData skips it.
        /// </summary>
        private ColumnHeaderInfo BuildColumns(DataDimension dimension)
        {
            if (dimension == null)
                return null;
            ColumnHeaderInfo header = matrix.BuildColumn(dimension.Name ?? string.Empty, dimension);
            header.ShowRemoveControl = this.ShowRemoveControl;
            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                BuildChildren(dimension.Children, header);
            }
            return header;
        }

        /// <summary>
        /// Each child header is attached to its parent before its own children are built. The
        /// RowHeaderInfo overload below does the same for rows.
        /// </summary>
        private void BuildChildren(IEnumerable<DataDimension> children, ColumnHeaderInfo parent)
        {
            foreach (DataDimension child in children)
            {
                ColumnHeaderInfo childHeader = matrix.BuildColumn(child.Name ?? string.Empty, child);
                childHeader.ShowRemoveControl = this.ShowRemoveControl;
                parent.AddColumn(childHeader);
                if (child.Children != null && child.Children.Count > 0)
                    BuildChildren(child.Children, childHeader);
            }
        }

        /// <summary>
        /// Row counterpart of BuildColumns, building RowHeaderInfo trees through matrix.BuildRow.
        /// </summary>
        private RowHeaderInfo BuildRows(DataDimension dimension)
        {
            if (dimension == null)
                return null;
            RowHeaderInfo header = matrix.BuildRow(dimension.Name ?? string.Empty, dimension);
            header.ShowRemoveControl = this.ShowRemoveControl;
            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                BuildChildren(dimension.Children, header);
            }
            return header;
        }

        private void BuildChildren(IEnumerable<DataDimension> children, RowHeaderInfo parent)
        {
            foreach (DataDimension child in children)
            {
                RowHeaderInfo childHeader = matrix.BuildRow(child.Name ?? string.Empty, child);
                childHeader.ShowRemoveControl = this.ShowRemoveControl;
                parent.AddRow(childHeader);
                if (child.Children != null && child.Children.Count > 0)
                    BuildChildren(child.Children, childHeader);
            }
        }

        // enumerate to bottom rows/columns which are children to intersections
        private List<HeaderInfo> GetFinalHeaders(IEnumerable<HeaderInfo> headers)
        {
            // Collects depth-first, so leaves come out in the same order as the tree; an empty
            // input gives an empty list. PrepareData pairs these leaves to make cells.
            List<HeaderInfo> result = new List<HeaderInfo>();
            foreach (HeaderInfo h in headers)
            {
                if (h.Children.Count > 0)
                {
                    result.AddRange(GetFinalHeaders(h.Children));
                }
                else
                {
                    result.Add(h);
                }
            }
            return result;
        }
    }
}
