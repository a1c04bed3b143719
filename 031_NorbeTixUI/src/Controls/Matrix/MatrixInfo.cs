using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using TorveNor.Design.Report.Matrix;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// Describes the current MatrixView (which columns and rows are displayed)
    /// </summary>
    public class MatrixInfo
    {
        /// <summary>
        /// Gets or sets the matrix view.
        /// </summary>
        /// <value>The matrix view.</value>
        public MatrixView MatrixView { get; set; }
        /// <summary>
        /// Gets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public List<HeaderInfo> Rows { get; private set; }
        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public List<HeaderInfo> Columns { get; private set; }
        /// <summary>
        /// Gets the cells.
        /// </summary>
        /// <value>The cells.</value>
        public List<CellInfo> Cells { get; private set; }
        /// <summary>
        /// Gets the cell border brush.
        /// </summary>
        /// <value>The cell border brush.</value>
        public Brush CellBorderBrush { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MatrixInfo"/> class.
        /// </summary>
        public MatrixInfo()
        {
            this.Rows = new List<HeaderInfo>();
            this.Columns = new List<HeaderInfo>();
            this.Cells = new List<CellInfo>();
            // Opaque grey, shared by every cell added through AddCell.
            this.CellBorderBrush = new SolidColorBrush(Color.FromArgb(255, 189, 189, 189));
        }

        /// <summary>
        /// Builds a new column (not added to the Columns list)
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="dimension">The dimension.</param>
        public ColumnHeaderInfo BuildColumn(string caption, DataDimension dimension)
        {
            // Id is the dimension's hash code, so headers built from the same dimension share an
            // Id. A null dimension throws here.
            return new ColumnHeaderInfo() { Owner = this, Dimension = dimension, Id = dimension.GetHashCode(), Caption = caption };
        }

        /// <summary>
        /// Builds a new row (not added to the Rows list)
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="dimension">The dimension.</param>
        public RowHeaderInfo BuildRow(string caption, DataDimension dimension)
        {
            // As with columns, Id comes from the dimension's hash code, and a null dimension
            // throws.
            return new RowHeaderInfo() { Owner = this, Dimension = dimension, Id = dimension.GetHashCode(), Caption = caption };
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Headers and cells are only dropped from these lists. Links between headers, and
            // cells held in a header's own Cells list, are left as they are.
            this.Rows.Clear();
            this.Columns.Clear();
            this.Cells.Clear();
        }

        #region AddHeaders
        /// <summary>
        /// Adds a new column info at the end of the Columns list
        /// </summary>
        /// <param name="column">The column.</param>
        public void AddColumn(ColumnHeaderInfo column)
        {
            // The column is appended at the top level only. Child headers are not added through
            // this method.
            AddHeaderInfo(column, this.Columns);
        }

        /// <summary>
        /// Adds a new row info at the end of the Rows list
        /// </summary>
        /// <param name="row">The row.</param>
        public void AddRow(RowHeaderInfo row)
        {
            AddHeaderInfo(row, this.Rows);
        }

        /// <summary>
        /// Adds a new CellInfo and also adds it to the Cells lists
        /// of its owning Column and Row (when they are set)
        /// </summary>
        /// <param name="cell">cell</param>
        public void AddCell(CellInfo cell)
        {
            // The cell is added to each owner's Cells list and to the matrix-wide list.
            // GetAllCells reads the owners' lists, so a cell without owners is found only through
            // Cells.
            if (cell.OwningColumn != null)
                cell.OwningColumn.Cells.Add(cell);
            if (cell.OwningRow != null)
                cell.OwningRow.Cells.Add(cell);
            // Every cell gets the shared brush, so all cell borders share one Brush instance.
            cell.BorderBrush = this.CellBorderBrush;

            // Adding the same cell twice leaves it listed twice here and in its owners' lists.
            this.Cells.Add(cell);
        }
        #endregion

        /// <summary>
        /// Toggles the visibility of header.
        /// </summary>
        /// <param name="headerInfo">The header info.</param>
        public void ToggleHeader(HeaderInfo headerInfo)
        {
            // Toggle and hide requests do nothing until a view is attached.
            if (this.MatrixView == null)
                return;

            // Headers that are neither column nor row headers are ignored.
            if (headerInfo is ColumnHeaderInfo)
                this.MatrixView.ToggleColumnHeader(headerInfo);
            if (headerInfo is RowHeaderInfo)
                this.MatrixView.ToggleRowHeader(headerInfo);
        }

        /// <summary>
        /// Toggles the cells.
        /// </summary>
        /// <param name="headerInfo">The header info.</param>
        public void ToggleCells(HeaderInfo headerInfo)
        {
            if (this.MatrixView == null)
                return;

            this.MatrixView.ToggleCells(headerInfo);
        }

        /// <summary>
        /// Hides the dimension.
        /// </summary>
        /// <param name="headerInfo">The header info.</param>
        public void HideDimension(HeaderInfo headerInfo)
        {
            if (this.MatrixView == null)
                return;

            // The whole dimension of the header is hidden, not just this one header.
            if (headerInfo is ColumnHeaderInfo)
                this.MatrixView.HideColumnDimension(headerInfo.Dimension);
            if (headerInfo is RowHeaderInfo)
                this.MatrixView.HideRowDimension(headerInfo.Dimension);
        }

        /// <summary>
        /// Adds the header info.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="collection">The collection.</param>
        private void AddHeaderInfo(HeaderInfo header, List<HeaderInfo> collection)
        {
            // Index is the header's position among its siblings in this list, taken before the
            // add, so the first header gets 0 and the third gets 2.
            int numHeaders = header.Index = collection.Count;

            collection.Add(header);

            // Handle Previous, Next
            if (numHeaders > 0)
            {
                header.Previous = collection[numHeaders - 1];
                collection[numHeaders - 1].Next = header;
            }
        }

        #region GetAll
        /// <summary>
        /// Gets all the rows.
        /// </summary>
        /// <param name="maxLevel">The max level.</param>
        public List<HeaderInfo> GetAllRows(out int maxLevel)
        {
            return GetAllHeaders(this.Rows, out maxLevel);
        }

        /// <summary>
        /// Gets all the columns.
        /// </summary>
        /// <param name="maxLevel">The max level.</param>
        public List<HeaderInfo> GetAllColumns(out int maxLevel)
        {
            return GetAllHeaders(this.Columns, out maxLevel);
        }

        /// <summary>
        /// Gets all the headers.
        /// </summary>
        /// <param name="headers">The headers.</param>
        /// <param name="maxLevel">The max level.</param>
        private List<HeaderInfo> GetAllHeaders(IEnumerable<HeaderInfo> headers, out int maxLevel)
        {
            maxLevel = 0;
            List<HeaderInfo> allHeaders = new List<HeaderInfo>();
            Queue<HeaderInfo> queue = new Queue<HeaderInfo>();

            foreach (var header in headers)
            {
                HeaderInfo info = header as HeaderInfo;
                // The top-level pass also updates maxLevel, but every top-level header is dequeued
                // and checked again below.
                maxLevel = Math.Max(maxLevel, info.Level);
                queue.Enqueue(info);
            }

            // The walk is breadth-first. Top-level headers come first in list order, then each
            // level below, so a parent always comes before its children in the result.
            while (queue.Count > 0)
            {
                HeaderInfo info = queue.Dequeue();
                allHeaders.Add(info);
                // maxLevel ends as the largest Level found anywhere in the trees. It stays 0 when
                // the list is empty or every Level is 0 or below.
                maxLevel = Math.Max(maxLevel, info.Level);

                if (info.Children.Count > 0)
                {
                    foreach (var item in info.Children)
                    {
                        HeaderInfo child = item as HeaderInfo;
                        queue.Enqueue(child);
                    }
                }
            }

            return allHeaders;
        }
        #endregion

        #region GetFinal
        /// <summary>
        /// Gets all the final (bottom) rows. 
        /// </summary>
        public List<HeaderInfo> GetFinalRows()
        {
            return GetFinalHeaders(this.Rows);
        }

        /// <summary>
        /// Gets all the final (bottom) columns. 
        /// </summary>
        public List<HeaderInfo> GetFinalColumns()
        {
            return GetFinalHeaders(this.Columns);
        }

        /// <summary>
        /// Gets all the final (bottom) headers. Final headers are the ones that have no children
        /// </summary>
        /// <param name="headers">The headers.</param>
        private List<HeaderInfo> GetFinalHeaders(IEnumerable<HeaderInfo> headers)
        {
            List<HeaderInfo> finalHeaders = new List<HeaderInfo>();
            Queue<HeaderInfo> queue = new Queue<HeaderInfo>();

            foreach (var header in headers)
            {
                HeaderInfo info = header as HeaderInfo;
                queue.Enqueue(info);
            }

            while (queue.Count > 0)
            {
                HeaderInfo info = queue.Dequeue();

                // Only leaves are returned, in breadth-first order. A top-level header with no
                // children counts as a leaf itself. An empty list gives an empty result.
                if (info.Children.Count == 0)
                {
                    finalHeaders.Add(info);
                }
                else
                {
                    foreach (var item in info.Children)
                    {
                        HeaderInfo child = item as HeaderInfo;
                        queue.Enqueue(child);
                    }
                }
            }

            return finalHeaders;
        }
        #endregion

        #region Static
        /// <summary>
        /// Gets all cells corresponding to the intersection row+column
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        public static HashSet<CellInfo> GetAllCells(HeaderInfo row, HeaderInfo column)
        {
            // The result holds only cells reachable from both headers. A cell registered under a
            // row and a column leaf therefore shows up for any ancestor pair of those leaves.
            HashSet<CellInfo> cells = GetAllCells(row);
            cells.IntersectWith(GetAllCells(column));
            return cells;
        }

        /// <summary>
        /// Gets all cells in a header (goes also through children!)
        /// </summary>
        /// <param name="header">The header.</param>
        public static HashSet<CellInfo> GetAllCells(HeaderInfo header)
        {
            HashSet<CellInfo> cells = new HashSet<CellInfo>();

            // Recursion goes depth-first through the whole subtree, and the HashSet drops a cell
            // that is reached twice. A header with no children and no cells gives an empty set.
            foreach (HeaderInfo item in header.Children)
            {
                foreach (CellInfo cell in GetAllCells(item))
                    cells.Add(cell);
            }

            foreach (CellInfo item in header.Cells)
            {
                // Only cells of type Cell are collected, so other entries in header.Cells are left
                // out of the totals and intersections.
                if (item.DimensionType == DataDimensionType.DataSelection)
                    cells.Add(item);
            }

            return cells;
        }
        #endregion
    }
}
