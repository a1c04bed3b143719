/*
 * Turns an Output of row and column dimensions into a laid-out matrix. PrepareData rebuilds the
 * MatrixInfo header trees from the dimension trees and creates a cell for each pair of leaf row
 * and leaf column that has intersection data. PreRender fixes per-level column heights and row
 * widths into colsHeight and rowsWidth, then sizes the cells, measures and positions every header
 * recursively, and can stretch leaf headers to fill the space left by fullWidth and fullHeight.
 * MeasureRow reads rowsWidth by level, so Render or PreRender must fill those lists before rows
 * are measured.
 */
using NorbeTix.UI.Controls.Matrix;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TorveNor.Design.Report.Matrix
{
    public class MatrixView
    {

        private MatrixInfo matrix;

        /// <summary>
        /// Set to true at the end of PreRender and reset to false by PrepareData.
        /// </summary>
        public bool initialized = false;

        private const int MIN_COL_WIDTH = 42;
        private const int MIN_ROW_HEIGHT = 20;

        public bool ShowRemoveControl { get; set; }
        public MatrixCellSizeMode ItemSizeMode { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }


        public Output Data { get; set; }


        public MatrixInfo MatrixInfo
        {
            get { return matrix; }
        }

        /// <summary>
        /// Total area in which the matrix is laid out. PreRender subtracts the header areas from
        /// these to get the space left for columns and rows.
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
        /// Per-level sizes shared between the render passes and the measuring methods.
        /// rowsWidth[level] gives the width of each row-header level, and colsHeight[level] gives
        /// the height of each column-header level. Both are refilled on every Render or PreRender.
        /// </summary>
        List<double> rowsWidth = new List<double>();
        List<double> colsHeight = new List<double>();

        /// <summary>
        /// Starts the minimums at the MIN_ constants and creates the MatrixInfo with its
        /// back-reference to this view.
        /// </summary>
        public MatrixView()
        {
            this.MinimumColumnWidth = MIN_COL_WIDTH;
            this.MinimumRowHeight = MIN_ROW_HEIGHT;
            this.matrix = new MatrixInfo
            {
                MatrixView = this
            };
        }

        public SizeF getSizeOfCell(CellInfo cellInfo)
        {
            return new SizeF();
        }
        public SizeF getSizeOfHeader(HeaderInfo headerInfo)
        {
            return new SizeF();
        }

        /// <summary>
        /// Computes only the per-level header sizes and totals; cells and header positions are not
        /// touched. Column heights are rounded up with Math.Ceiling here, which PreRender does not
        /// do.
        /// </summary>
        public void Render(out double rowAreaWidth, out double colAreaHeight)
        {
            colsHeight.Clear();
            rowsWidth.Clear();
            double rowAreaWidthRender = 0;
            double colAreaHeightRender = 0;

            int maxLevel = 0;
            HeaderInfo headerInfo = null;
            List<HeaderInfo> columns = matrix.GetAllColumns(out maxLevel);

            // The loop runs from level 0 up to maxLevel inclusive, so one height is added per
            // level. Each level takes the larger of MinimumRowHeight and the size reported for the
            // header with the longest caption at that level. A level with no header keeps the
            // minimum.
            for (int i = 0; i <= maxLevel; i++)
            {
                double height = MinimumRowHeight;
                headerInfo = columns.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (headerInfo != null)
                {
                    height = Math.Ceiling(Math.Max(height, getSizeOfHeader(headerInfo).Height));
                }
                colsHeight.Add(height);
                colAreaHeightRender += height;
            }

            columns = matrix.GetAllRows(out maxLevel);
            for (int i = 0; i <= maxLevel; i++)
            {
                double width = MinimumColumnWidth;
                headerInfo = columns.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (headerInfo != null)
                {
                    width = Math.Max(width, getSizeOfHeader(headerInfo).Width);
                }

                // Row levels also look at the longest-captioned header that has more than one
                // child, and keep the larger of the two widths.
                headerInfo = columns.Where(hi => hi.Level == i && hi.Children.Count > 1).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (headerInfo != null)
                {
                    width = Math.Max(width, getSizeOfHeader(headerInfo).Width);
                }
                rowsWidth.Add(width);
                rowAreaWidthRender += width;
            }

            rowAreaWidth = rowAreaWidthRender;
            colAreaHeight = colAreaHeightRender;
        }




        /// <summary>
        /// Runs the same per-level sizing as Render, then sizes cells from the item settings,
        /// measures every header tree, and finally stretches leaf headers. This pass sets
        /// initialized.
        /// </summary>
        public void PreRender(out double rowAreaWidth, out double colAreaHeight)
        {
            colsHeight.Clear();
            rowsWidth.Clear();
            double rowAreaWidthRender = 0;
            double colAreaHeightRender = 0;

            int maxLevel = 0;
            HeaderInfo headerInfo = null;
            List<HeaderInfo> columns = matrix.GetAllColumns(out maxLevel);


            for (int i = 0; i <= maxLevel; i++)
            {
                double height = MinimumRowHeight;
                headerInfo = columns.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (headerInfo != null)
                {
                    height = Math.Max(height, getSizeOfHeader(headerInfo).Height);
                }
                colsHeight.Add(height);
                colAreaHeightRender += height;
            }

            columns = matrix.GetAllRows(out maxLevel);
            for (int i = 0; i <= maxLevel; i++)
            {
                double width = MinimumColumnWidth;
                headerInfo = columns.Where(hi => hi.Level == i).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (headerInfo != null)
                {
                    width = Math.Max(width, getSizeOfHeader(headerInfo).Width);
                }

                headerInfo = columns.Where(hi => hi.Level == i && hi.Children.Count > 1).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (headerInfo != null)
                {
                    width = Math.Max(width, getSizeOfHeader(headerInfo).Width);
                }
                rowsWidth.Add(width);
                rowAreaWidthRender += width;

            }

            rowAreaWidth = rowAreaWidthRender;
            colAreaHeight = colAreaHeightRender;

            // Space left beside the row area and below the column area. For example, fullWidth 800
            // with two row levels of 42 leaves 716.
            double availableWidth = fullWidth - rowAreaWidth;
            double availableHeight = fullHeight - colAreaHeight;

            // A NaN desired size in UseValue mode is filled with 98% of the available space. With
            // 716 available, that gives Math.Round(701.68) = 702. A value that is already set is
            // kept.
            if (ColumnSizeMode == MatrixCellSizeMode.UseValue && Double.IsNaN(ColumnDesiredWidth))
            {
                ColumnDesiredWidth = Math.Round(availableWidth * 98 / 100);
            }
            if (RowSizeMode == MatrixCellSizeMode.UseValue && Double.IsNaN(RowDesiredHeight))
            {
                RowDesiredHeight = Math.Round(availableHeight * 98 / 100);
            }

            double itemMinWidth = ItemSizeMode == MatrixCellSizeMode.UseMinimum ? Double.MaxValue : 0;
            double itemMinHeight = ItemSizeMode == MatrixCellSizeMode.UseMinimum ? Double.MaxValue : 0;
            double itemMaxWidth = 0;
            double itemMaxHeight = 0;
            double itemSmalestWidth = Double.MaxValue;
            double itemSmalestHeight = Double.MaxValue;


            // Each cell is passed to this measuring view before its size is read.
            IMeasureCell cellView = new CellView();
            foreach (CellInfo cellInfo in matrix.Cells)
            {
                cellInfo.ItemSizeMode = ItemSizeMode;
                // In UseValue mode, every cell takes the view's ItemWidth and ItemHeight.
                if (cellInfo.ItemSizeMode == MatrixCellSizeMode.UseValue)
                {
                    cellInfo.ItemWidth = ItemWidth;
                    cellInfo.ItemHeight = ItemHeight;
                }

                cellView.SetCellData(cellInfo);
                if (ItemSizeMode == MatrixCellSizeMode.UseMinimum)
                {
                    itemMinWidth = Math.Min(itemMinWidth, getSizeOfCell(cellInfo).Width);
                    itemMinHeight = Math.Min(itemMinHeight, getSizeOfCell(cellInfo).Height);
                }
                else
                {

                    itemMinWidth = Math.Max(itemMinWidth, getSizeOfCell(cellInfo).Width);
                    itemMinHeight = Math.Max(itemMinHeight, getSizeOfCell(cellInfo).Height);
                }

                // Tracks the largest and smallest item sizes over cells whose sizes are not NaN.
                // If no cell has a size, the smallest stays Double.MaxValue and the largest stays
                // 0.
                if (!double.IsNaN(cellInfo.ItemWidth))
                {
                    itemMaxWidth = Math.Max(itemMaxWidth, cellInfo.ItemWidth);
                    itemSmalestWidth = Math.Min(itemSmalestWidth, cellInfo.ItemWidth);
                }
                if (!double.IsNaN(cellInfo.ItemHeight))
                {
                    itemMaxHeight = Math.Max(itemMaxHeight, cellInfo.ItemHeight);
                    itemSmalestHeight = Math.Min(itemSmalestHeight, cellInfo.ItemHeight);
                }

                cellInfo.Height = getSizeOfCell(cellInfo).Height;
            }

            // This second pass can only run after the first has found the extremes. UseMinimum
            // gives every cell the smallest item size, Stretch gives every cell the largest, and
            // any other mode leaves each cell's own size.
            foreach (CellInfo cellInfo in matrix.Cells)
            {
                if (ItemSizeMode == MatrixCellSizeMode.UseMinimum)
                {
                    cellInfo.ItemWidth = itemSmalestWidth;
                    cellInfo.ItemHeight = itemSmalestHeight;
                }
                else if (ItemSizeMode == MatrixCellSizeMode.Stretch)
                {
                    cellInfo.ItemWidth = itemMaxWidth;
                    cellInfo.ItemHeight = itemMaxHeight;
                }

                int amount = 0;

                if(cellInfo.IntersectionData != null)
                {
                    // The cell width is the item width times the number of display entries. For
                    // example, ItemWidth 30 with three entries gives 90. With no intersection or
                    // no entries, Width is left unchanged.
                    amount = (cellInfo.IntersectionData.DisplayData ?? new IntersectionDisplayData[] { }).Length;
                }

                if (amount > 0)
                {
                    cellInfo.Width = cellInfo.ItemWidth * amount;
                }
            }

            // Measuring starts at the origin; the resulting totals decide whether stretching is
            // needed.
            var outWidth = MeasureColumns(0, 0, matrix.Columns).Width;
            var outHeight = MeasureRows(0, 0, matrix.Rows).Height;

            // Columns are stretched only when the measured tree is narrower than the available
            // width. The stretch acts on leaf columns taken in MatrixInfo's breadth-first order.
            if (ColumnSizeMode == MatrixCellSizeMode.Stretch && outWidth < availableWidth)
            {
                StretchHeaders(this.MatrixInfo.GetFinalColumns(), availableWidth, true);
            }

            // The row overflow test and the stretch both use the height left below the column
            // area.
            if (RowSizeMode == MatrixCellSizeMode.Stretch && outHeight < availableHeight)
            {
                StretchHeaders(this.MatrixInfo.GetFinalRows(), availableHeight, false);
            }

            this.initialized = true;
        }

        /// <summary>
        /// Lays siblings left to right, moving offsetX by each header's final width. Returns the
        /// summed width and the tallest height, each rounded with Convert.ToInt32. It stops at the
        /// first header whose measured width rounds to 0. An empty list returns 0 by 0, which
        /// MeasureColumn reads as having no children.
        /// </summary>
        Size MeasureColumns(double offsetX, double offsetY, IEnumerable<HeaderInfo> columns)
        {
            double totalWidth = 0;
            double maxHeight = 0;
            foreach (HeaderInfo headerInfo in columns)
            {
                Size size = MeasureColumn(offsetX, offsetY, headerInfo);
                if (size.Width == 0)
                {
                    break;
                }
                offsetX += headerInfo.Width;
                totalWidth += headerInfo.Width;
                maxHeight = Math.Max(maxHeight, headerInfo.Height);
            }

            return new Size(Convert.ToInt32(totalWidth), Convert.ToInt32(maxHeight));
        }

        Size MeasureColumn(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            Size size = new Size();
            double? cellMaxWidth = null;
            // The widest cell is ignored in UseValue mode, where every column takes
            // ColumnDesiredWidth.
            if (headerInfo.Cells.Count > 0 && ColumnSizeMode != MatrixCellSizeMode.UseValue)
            {
                cellMaxWidth = headerInfo.Cells.Max(c => c.Width);
            }

            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;

            if (ColumnSizeMode == MatrixCellSizeMode.UseValue)
            {
                headerInfo.Width = ColumnDesiredWidth;
            }
            else
            {
                // The floor is MinimumColumnWidth only in UseMinimum mode; otherwise it is the
                // constant 42. The result is the largest of that floor, the header's own size and
                // its widest cell.
                headerInfo.Width = Math.Max(ColumnSizeMode == MatrixCellSizeMode.UseMinimum ? MinimumColumnWidth : MIN_COL_WIDTH, getSizeOfHeader(headerInfo).Width);
                headerInfo.Width = Math.Max(headerInfo.Width, cellMaxWidth.GetValueOrDefault());
            }

            headerInfo.Height = Math.Max(RowSizeMode == MatrixCellSizeMode.UseMinimum ? MinimumRowHeight : MIN_ROW_HEIGHT, getSizeOfHeader(headerInfo).Height);

            // Children are measured directly below this header, starting at its left edge.
            offsetY += headerInfo.Height;

            IEnumerable<HeaderInfo> children = headerInfo.Children;
            size = MeasureColumns(offsetX, offsetY, children);

            // A header is at least as wide as its children together. When the header is wider, the
            // children are spread evenly. For example, width 100 over three children of 30 gives
            // ceil(100/3) = 34, so the header grows to 102 and the children sit at X, X+34 and
            // X+68.
            if (size.Width > 0)
            {
                headerInfo.MinWidth = headerInfo.Width;
                headerInfo.Width = Math.Max(headerInfo.Width, (double)size.Width);

                if (size.Width < headerInfo.Width)
                {
                    //make all the same size
                    int childCount = children.Count();
                    double sameWidth = Math.Ceiling(headerInfo.Width / childCount);
                    if (sameWidth < headerInfo.Width)
                    {
                        headerInfo.Width = sameWidth * childCount;
                    }
                    MakeSameWidth(headerInfo.X, sameWidth, children);
                }
            }

            // A leaf above the deepest level is extended down through the heights of all lower
            // levels, so that it reaches the bottom of the column area. For example, with
            // colsHeight [20, 20, 20], a leaf at level 0 becomes 20 + 40 = 60 high.
            if (size.Height == 0)
            {
                if (headerInfo.Level < colsHeight.Count - 1)
                {
                    var height = colsHeight.Skip(headerInfo.Level + 1).Sum();
                    headerInfo.MinHeight = headerInfo.Height = headerInfo.Height + height;
                }
            }
            // A parent's height includes the full height of its children's block, and MinHeight
            // records that total.
            if (headerInfo.Children.Count > 0)
            {
                headerInfo.MinHeight = headerInfo.Height = headerInfo.Height + size.Height;
            }
            return new Size(Convert.ToInt32(headerInfo.Width), Convert.ToInt32(headerInfo.Height));
        }

        /// <summary>
        /// Mirror of MeasureColumns: stacks siblings top to bottom, sums their heights, keeps the
        /// widest, and stops at the first header whose height rounds to 0.
        /// </summary>
        internal Size MeasureRows(double offsetX, double offsetY, IEnumerable<HeaderInfo> rows)
        {

            double maxWidth = 0;
            double totalHeight = 0;
            foreach (HeaderInfo headerInfo in rows)
            {
                Size size = MeasureRow(offsetX, offsetY, headerInfo);
                if (size.Height == 0)
                {
                    break;
                }
                offsetY += headerInfo.Height;
                totalHeight += headerInfo.Height;
                maxWidth = Math.Max(maxWidth, headerInfo.Width);
            }

            return new Size(Convert.ToInt32(maxWidth), Convert.ToInt32(totalHeight));
        }

        internal Size MeasureRow(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            Size size = new Size();

            // Unlike columns, the tallest cell is considered in every row size mode.
            double? cellMaxHeight = null;
            if (headerInfo.Cells.Count > 0)
            {
                cellMaxHeight = headerInfo.Cells.Max(c => c.Height);
            }

            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;
            // Width comes from the per-level table. A Level at or beyond rowsWidth.Count throws,
            // so the render pass must have covered this depth.
            headerInfo.Width = rowsWidth[headerInfo.Level];
            headerInfo.Height = Math.Max(RowSizeMode == MatrixCellSizeMode.UseMinimum ? MinimumRowHeight : MIN_ROW_HEIGHT, getSizeOfHeader(headerInfo).Height);
            headerInfo.Height = Math.Max(headerInfo.Height, cellMaxHeight.GetValueOrDefault());

            // Children are placed to the right of this header, starting at its top edge.
            offsetX += headerInfo.Width;

            IEnumerable<HeaderInfo> children = headerInfo.Children;
            size = MeasureRows(offsetX, offsetY, children);

            // Same even spreading as for columns, applied vertically. For example, height 50 over
            // two children totalling 40 gives 25 each.
            if (size.Height > 0)
            {
                headerInfo.MinHeight = headerInfo.Height;
                headerInfo.Height = Math.Max(headerInfo.Height, (double)size.Height);

                if (size.Height < headerInfo.Height)
                {
                    //make all the same height
                    int childCount = children.Count();
                    double sameHeight = Math.Ceiling(headerInfo.Height / childCount);
                    if (sameHeight < headerInfo.Height)
                    {
                        headerInfo.Height = sameHeight * childCount;
                    }
                    MakeSameHeight(headerInfo.Y, sameHeight, children);
                }
            }

            // A leaf above the deepest level takes the widths of all lower levels, so that it
            // reaches the right edge of the row area.
            if (size.Height == 0)
            {
                if (headerInfo.Level < rowsWidth.Count - 1)
                {
                    var width = rowsWidth.Skip(headerInfo.Level + 1).Sum();
                    headerInfo.MinWidth = headerInfo.Width = headerInfo.Width + width;
                }
            }
            if (headerInfo.Children.Count > 0)
            {
                headerInfo.MinWidth = headerInfo.Width = headerInfo.Width + size.Width;
            }

            return new Size(Convert.ToInt32(headerInfo.Width), Convert.ToInt32(headerInfo.Height));
        }

        /// <summary>
        /// Places the given headers side by side from offsetX, all with the same width. Only these
        /// headers are moved; their own children keep their positions.
        /// </summary>
        void MakeSameWidth(double offsetX, double width, IEnumerable<HeaderInfo> headers)
        {
            foreach (HeaderInfo headerInfo in headers)
            {
                headerInfo.X = offsetX;
                headerInfo.Width = width;
                offsetX += width;
            }
        }

        /// <summary>
        /// Vertical counterpart of MakeSameWidth: stacks the headers from offsetY with equal
        /// heights.
        /// </summary>
        void MakeSameHeight(double offsetY, double height, IEnumerable<HeaderInfo> headers)
        {
            foreach (HeaderInfo headerInfo in headers)
            {
                headerInfo.Y = offsetY;
                headerInfo.Height = height;
                offsetY += height;
            }
        }

        /// <summary>
        /// Gives each header a fair share of the space. Headers already at or above space/count
        /// keep their size, and the remaining space is split among the smaller ones. For example,
        /// space 300 with widths 50, 200 and 40 gives a share of 100: the 200 is kept, and the
        /// other two become (300 - 200) / 2 = 50 each, growing by 0 and 10.
        /// </summary>
        private void StretchHeaders(List<HeaderInfo> headers, double space, bool horizontal)
        {
            if (headers.Count == 0)
            {
                return;
            }

            double headerSize = space / headers.Count();

            double totalTakenSpace = 0;
            List<int> toResizeIndexes = new List<int>();
            for (int i = 0; i < headers.Count(); i++)
            {
                if (horizontal)
                {
                    if (headers[i].Width < headerSize)
                    {
                        toResizeIndexes.Add(i);
                    }
                    else
                    {
                        totalTakenSpace += headers[i].Width;
                    }
                }
                else
                {
                    if (headers[i].Height < headerSize)
                    {
                        toResizeIndexes.Add(i);
                    }
                    else
                    {
                        totalTakenSpace += headers[i].Height;
                    }
                }
            }

            if (toResizeIndexes.Count > 0)
            {
                headerSize = (space - totalTakenSpace) / toResizeIndexes.Count();
                double expandWidth = 0;
                double expandHeight = 0;
                for (int i = 0; i < headers.Count(); i++)
                {
                    HeaderInfo headerInfo = headers[i];
                    if (toResizeIndexes.Contains(i))
                    {
                        // The growth along the stretched axis is passed to UpdateNext and
                        // UpdateParent together with the running total for the other axis. That
                        // total stays 0 within a single call, because only one direction is
                        // stretched per call.
                        double expand = horizontal ? headerSize - headerInfo.Width : headerSize - headerInfo.Height;
                        if (horizontal)
                        {
                            expandWidth += expand;
                            headerInfo.Width = headerSize;
                            MakeSameWidth(headerInfo.X, headerInfo.Width, headerInfo.Children);
                            headerInfo.UpdateNext(expand, expandHeight);
                            headerInfo.UpdateParent(expand, expandHeight);
                        }
                        else
                        {
                            expandHeight += expand;
                            headerInfo.Height = headerSize;
                            MakeSameHeight(headerInfo.Y, headerInfo.Height, headerInfo.Children);
                            headerInfo.UpdateNext(expandWidth, expand);
                            headerInfo.UpdateParent(expandWidth, expand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Discards any earlier headers and cells first, so the previous layout must be recomputed
        /// with PreRender afterwards. A null Output leaves the matrix empty.
        /// </summary>
        public void PrepareData(Output data)
        {
            matrix.Clear();
            this.initialized = false;
            this.Data = data;
            Output args = data;
            if (args == null)
                return;

            // Null dimension lists are treated as empty, and null dimensions are skipped by
            // BuildRows and BuildColumns.
            foreach (DataDimension rowDim in args.Rows ?? new DataDimension[] { })
            {
                RowHeaderInfo row = BuildRows(rowDim);
                if (row == null)
                    continue;
                matrix.AddRow(row);
            }

            foreach (DataDimension colDimension in args.Columns ?? new DataDimension[] { })
            {
                ColumnHeaderInfo column = BuildColumns(colDimension);
                if (column == null)
                    continue;
                matrix.AddColumn(column);
            }

            List<IntersectionData> datas = new List<IntersectionData>();
            // Works on a copy of the intersections, so that each one can be removed once it is
            // used.
            datas.AddRange(args.IntersectionData?.ToArray() ?? new IntersectionData[] { });

            // Pairs every leaf row with every leaf column in depth-first order. Each pair takes
            // the first intersection whose Row and Column compare equal with ==. Removing the used
            // entry means a duplicate entry for the same pair is never picked twice. Pairs without
            // data get no cell.
            foreach (HeaderInfo row in this.GetFinalHeaders(matrix.Rows))
            {
                foreach (HeaderInfo column in this.GetFinalHeaders(matrix.Columns))
                {
                    IntersectionData intersection = datas.FirstOrDefault(i => i.Row == row.Dimension && i.Column == column.Dimension);
                    datas.Remove(intersection);

                    if (intersection == null)
                        continue;
                    
                    string fmtString = GetCellFormatString(row.Dimension, column.Dimension);

                    CellInfo cellInfo = new CellInfo(intersection, fmtString);

                    // A cell counts as Summary when either of its dimensions is Summary; otherwise
                    // it counts as DataSelection.
                    if (column.Dimension.DimensionType == DataDimensionType.Summary || row.Dimension.DimensionType == DataDimensionType.Summary)
                    {
                        cellInfo.DimensionType = DataDimensionType.Summary;
                    }
                    else
                    {
                        cellInfo.DimensionType = DataDimensionType.DataSelection;
                    }

                    cellInfo.OwningColumn = column;
                    cellInfo.OwningRow = row;

                    matrix.AddCell(cellInfo);
                }
            }
        }

        /// <summary>
        /// Walks up from each dimension to the nearest ancestor (or itself) that has a
        /// CellValueFormat, counting steps, and the nearer format wins. For example, a format found
        /// at the first argument's parent (distance 1) loses to one on the second argument itself
        /// (distance 0). At equal distance, the second argument's format wins only if its dimension
        /// is Summary. The result is null when neither chain has a format.
        /// </summary>
        private static string GetCellFormatString(DataDimension colDimension, DataDimension rowDimension)
        {
            string finalFormatString;
            string colFormatString = null;
            int dist = 0;
            DataDimension col = colDimension;
            while (col != null)
            {
                if (col.CellValueFormat != null)
                {
                    colFormatString = col.CellValueFormat;
                    break;
                }
                col = col.Parent;
                ++dist;
            }

            string rowFormatString = null;
            int dist2 = 0;
            DataDimension row = rowDimension;
            while (row != null)
            {
                if (row.CellValueFormat != null)
                {
                    rowFormatString = row.CellValueFormat;
                    break;
                }
                row = row.Parent;
                ++dist2;
                // When the column search found a format, the row search stops once it has walked
                // further than the column search did. A row format farther up the tree than the
                // column's format could never win below anyway.
                if (colFormatString != null && dist2 > dist)
                    break;
            }
            if (colFormatString != null && rowFormatString != null)
            {
                if (dist == dist2)
                {
                    if (rowDimension.DimensionType == DataDimensionType.Summary)
                        finalFormatString = rowFormatString;
                    else
                        finalFormatString = colFormatString;
                }
                else if (dist < dist2)
                    finalFormatString = colFormatString;
                else
                    finalFormatString = rowFormatString;
            }
            else if (colFormatString != null)
                finalFormatString = colFormatString;
            else
                finalFormatString = rowFormatString;
            return finalFormatString;
        }

        /// <summary>
        /// Builds the column header and its whole subtree depth-first. ShowRemoveControl is copied
        /// at build time, so changing it later does not affect headers already built.
        /// </summary>
        private ColumnHeaderInfo BuildColumns(DataDimension dimension)
        {
            if (dimension == null)
                return null;

            ColumnHeaderInfo column = matrix.BuildColumn(dimension.Name ?? string.Empty, dimension);
            column.ShowRemoveControl = this.ShowRemoveControl;

            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                this.BuildChildren(dimension.Children, column);
            }
            return column;
        }

        /// <summary>
        /// Recursion follows the dimension tree. Each child header is attached to its parent header
        /// rather than to the matrix's top-level list.
        /// </summary>
        private void BuildChildren(IEnumerable<DataDimension> children, ColumnHeaderInfo parent)
        {
            foreach (DataDimension dimension in children)
            {
                ColumnHeaderInfo column = matrix.BuildColumn(dimension.Name ?? string.Empty, dimension);
                column.ShowRemoveControl = this.ShowRemoveControl;
                parent.AddColumn(column);

                if (dimension.Children != null && dimension.Children.Count > 0)
                {
                    this.BuildChildren(dimension.Children, column);
                }
            }
        }

        /// <summary>
        /// Row counterpart of BuildColumns.
        /// </summary>
        private RowHeaderInfo BuildRows(DataDimension dimension)
        {
            if (dimension == null)
                return null;

            RowHeaderInfo row = matrix.BuildRow(dimension.Name ?? string.Empty, dimension);
            row.ShowRemoveControl = this.ShowRemoveControl;
            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                this.BuildChildren(dimension.Children, row);
            }
            return row;
        }

        private void BuildChildren(IEnumerable<DataDimension> children, RowHeaderInfo parent)
        {
            foreach (DataDimension dimension in children)
            {
                RowHeaderInfo row = matrix.BuildRow(dimension.Name ?? string.Empty, dimension);
                row.ShowRemoveControl = this.ShowRemoveControl;
                parent.AddRow(row);

                if (dimension.Children != null && dimension.Children.Count > 0)
                {
                    this.BuildChildren(dimension.Children, row);
                }
            }
        }

        /// <summary>
        /// Returns leaf headers in depth-first, left-to-right order. For roots A (children A1, A2)
        /// and B, the result is A1, A2, B. MatrixInfo's walker would give B, A1, A2 for the same
        /// tree.
        /// </summary>
        private List<HeaderInfo> GetFinalHeaders(IEnumerable<HeaderInfo> headers)
        {
            List<HeaderInfo> finals = new List<HeaderInfo>();
            foreach (HeaderInfo headerInfo in headers)
            {
                if (headerInfo.Children.Count > 0)
                {
                    finals.AddRange(GetFinalHeaders(headerInfo.Children));
                }
                else
                {
                    finals.Add(headerInfo);
                }
            }
            return finals;
        }
    }
}
