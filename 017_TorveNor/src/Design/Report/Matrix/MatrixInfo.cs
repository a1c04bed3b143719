/*
 * Builds and holds the header trees and cells of a report matrix: two ordered lists of top-level
 * row and column headers, plus a flat list of cells. Each cell is also registered on its owning
 * row and column. BuildRow and BuildColumn create headers, and AddRow and AddColumn append them
 * with an index and links to their neighbours. AddCell expects the cell's owners to be set first.
 * Walkers return every header breadth-first with its deepest level, or only the leaf headers, and
 * static helpers gather the cells reached under a header.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Report.Matrix
{
    public class MatrixInfo
    {

        /// <summary>
        /// Back-reference to the owning view; the MatrixView constructor sets it when it creates
        /// this instance.
        /// </summary>
        public MatrixView MatrixView { get; set; }

        /// <summary>
        /// Holds only top-level row headers; nested headers are reached through each header's
        /// Children. The private setter keeps this list instance fixed for the object's lifetime.
        /// </summary>
        public List<HeaderInfo> Rows
        {
            get;
            private set;
        }
        public List<HeaderInfo> Columns
        {
            get;
            private set;
        }
        /// <summary>
        /// Flat list of every cell added through AddCell. It has a public setter, so Clear empties
        /// whichever list is assigned at that moment.
        /// </summary>
        public List<CellInfo> Cells
        {
            get;
            set;
        }

        public MatrixInfo()
        {
            this.Rows = new List<HeaderInfo>();
            this.Columns = new List<HeaderInfo>();
            this.Cells = new List<CellInfo>();
        }

        public ColumnHeaderInfo BuildColumn(string caption, DataDimension dimension)
        {
            // Id is the dimension's hash code, so two headers built from the same dimension share
            // an Id. IsHidden is copied once here, and the header is not yet added to any list.
            ColumnHeaderInfo columnHeaderInfo = new ColumnHeaderInfo
            {
                Owner = this,
                Dimension = dimension,
                Id = dimension.GetHashCode(),
                Caption = caption,
                IsHidden = dimension.IsHidden
            };
            return columnHeaderInfo;
        }

        public RowHeaderInfo BuildRow(string caption, DataDimension dimension)
        {
            RowHeaderInfo rowHeaderInfo = new RowHeaderInfo
            {
                Owner = this,
                Dimension = dimension,
                Id = dimension.GetHashCode(),
                Caption = caption,
                IsHidden = dimension.IsHidden
            };
            return rowHeaderInfo;
        }

        /// <summary>
        /// Empties only the top-level lists and the flat cell list; the Cells lists held by the
        /// headers themselves are left untouched.
        /// </summary>
        public void Clear()
        {
            Rows.Clear();
            Columns.Clear();
            Cells.Clear();
        }

        public void AddColumn(ColumnHeaderInfo column)
        {
            AddHeaderInfo(column, Columns);
        }

        public void AddRow(RowHeaderInfo row)
        {
            AddHeaderInfo(row, Rows);
        }

        /// <summary>
        /// OwningColumn and OwningRow must be set before this call, because the cell is put into
        /// each owner's Cells list as well as the flat list. Adding the same cell twice duplicates
        /// it in all three lists.
        /// </summary>
        public void AddCell(CellInfo cell)
        {
            if (cell.OwningColumn != null)
            {
                cell.OwningColumn.Cells.Add(cell);
            }
            if (cell.OwningRow != null)
            {
                cell.OwningRow.Cells.Add(cell);
            }

            Cells.Add(cell);
        }



        public void HideDimension(HeaderInfo headerInfo)
        {
        }

        /// <summary>
        /// Index is the header's position before it is added. For example, the third header gets
        /// Index 2, its Previous becomes the second header, and that header's Next points back to
        /// it. The first header gets no Previous.
        /// </summary>
        private void AddHeaderInfo(HeaderInfo header, List<HeaderInfo> collection)
        {
            int idx = header.Index = collection.Count;
            collection.Add(header);
            if (idx > 0)
            {
                header.Previous = collection[idx - 1];
                collection[idx - 1].Next = header;
            }
        }

        public List<HeaderInfo> GetAllRows(out int maxLevel)
        {
            return GetAllHeaders(Rows, out maxLevel);
        }

        public List<HeaderInfo> GetAllColumns(out int maxLevel)
        {
            return GetAllHeaders(Columns, out maxLevel);
        }


        /// <summary>
        /// Walks breadth-first: roots in order, then their children one level at a time, tracking
        /// the highest Level seen. For roots A (children A1, A2) and B, the result is A, B, A1, A2.
        /// Empty input gives an empty list and maxLevel 0.
        /// </summary>
        private List<HeaderInfo> GetAllHeaders(IEnumerable<HeaderInfo> headers, out int maxLevel)
        {
            maxLevel = 0;
            List<HeaderInfo> allHeaders = new List<HeaderInfo>();

            Queue<HeaderInfo> allheadersQ = new Queue<HeaderInfo>();
            foreach (HeaderInfo header in headers)
            {
                maxLevel = Math.Max(maxLevel, header.Level);
                allheadersQ.Enqueue(header);
            }

            while (allheadersQ.Count > 0)
            {
                HeaderInfo header = allheadersQ.Dequeue();
                allHeaders.Add(header);
                maxLevel = Math.Max(maxLevel, header.Level);
                if (header.Children.Count > 0)
                {
                    foreach (HeaderInfo child in header.Children)
                    {
                        allheadersQ.Enqueue(child);
                    }
                }
            }
            return allHeaders;
        }

        public List<HeaderInfo> GetFinalRows()
        {
            return GetFinalHeaders(Rows);
        }

        public List<HeaderInfo> GetFinalColumns()
        {
            return GetFinalHeaders(Columns);
        }

        /// <summary>
        /// Keeps only headers without children, in breadth-first order, so shallower leaves come
        /// before deeper ones. For roots A (children A1, A2) and B, the result is B, A1, A2.
        /// </summary>
        private List<HeaderInfo> GetFinalHeaders(IEnumerable<HeaderInfo> headers)
        {
            List<HeaderInfo> allHeaders = new List<HeaderInfo>();

            Queue<HeaderInfo> allheadersQ = new Queue<HeaderInfo>();
            foreach (HeaderInfo header in headers)
            {
                allheadersQ.Enqueue(header);
            }

            while (allheadersQ.Count > 0)
            {
                HeaderInfo header = allheadersQ.Dequeue();
                if (header.Children.Count == 0)
                {
                    allHeaders.Add(header);
                }
                else
                {
                    foreach (HeaderInfo child in header.Children)
                    {
                        allheadersQ.Enqueue(child);
                    }
                }
            }
            return allHeaders;
        }




        /// <summary>
        /// Intersects the two cell sets, leaving the cells reached under both the row header and
        /// the column header.
        /// </summary>
        public static HashSet<CellInfo> GetAllCells(HeaderInfo row, HeaderInfo column)
        {
            HashSet<CellInfo> filteredCells = GetAllCells(row);
            filteredCells.IntersectWith(GetAllCells(column));
            return filteredCells;
        }

        /// <summary>
        /// Collects cells only when the header's dimension is DataSelection; any other type yields
        /// an empty set. Each child contributes its subtree only if it is DataSelection too.
        /// HashSet drops cells met twice.
        /// </summary>
        public static HashSet<CellInfo> GetAllCells(HeaderInfo header)
        {
            HashSet<CellInfo> cellsList = new HashSet<CellInfo>();
            if (header.Dimension.DimensionType == DataDimensionType.DataSelection)
            {
                foreach (HeaderInfo child in header.Children)
                {
                    foreach (CellInfo cell in GetAllCells(child))
                    {
                        cellsList.Add(cell);
                    }
                }
                foreach (CellInfo cell in header.Cells)
                {
                    cellsList.Add(cell);
                }
            }

            return cellsList;
        }
    }
}
