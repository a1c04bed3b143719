/*
 * Works on a grid map, a 2D int array with one entry per row and column where 0 means free and 1
 * means occupied. The Ensure methods first clip or drop child placements against the current row
 * and column definitions. BuildCellsMap then marks the cells each child covers, and the free-cell
 * queries read that map. GetChildResizeDirection chains these steps to decide which edges of one
 * child can shrink or grow. Cells outside the map count as occupied, so the grid border blocks
 * growth.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.Form;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Designers.Forms.Containers
{
    static class GridUtil
    {
        /// <summary>
        /// Scans row by row, left to right, and returns the first 0 cell as (row, column) in Item1
        /// and Item2. It returns (-1, -1) when every cell is occupied or the map is empty.
        /// </summary>
        public static Tuple<int, int> GetFirstEmptyCell(int[,] cellsMap)
        {
            int foundRow = -1;
            int foundColumn = -1;
            for (int row = 0; row < cellsMap.GetLength(0); row++)
            {
                for (int col = 0; col < cellsMap.GetLength(1); col++)
                {
                    if (cellsMap[row, col] == 0)
                    {
                        foundColumn = col;
                        break;
                    }
                }
                // foundColumn is only set in the inner loop, so this stops the outer scan at the
                // first row that holds a free cell.
                if (foundColumn > -1)
                {
                    foundRow = row;
                    break;
                }
            }
            return new Tuple<int, int>(foundRow, foundColumn);
        }

        /// <summary>
        /// Checks a vertical strip of rowNum cells going down from (row, column) and a horizontal
        /// strip of colNum cells going right from the same start. Passing 0 for one count checks
        /// only the other strip, and 0 for both returns true.
        /// </summary>
        public static bool AreCellsFree(int[,] cellsMap, int row, int column, int rowNum, int colNum)
        {
            for (int i = row; i < row + rowNum; i++)
            {
                if (!IsCellFree(cellsMap, i, column))
                {
                    return false;
                }            
            }
            for (int i = column; i < column + colNum; i++)
            {
                if (!IsCellFree(cellsMap, row, i))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsCellFree(int[,] cellsMap, int row, int column)
        {
            // Indexes past either end count as occupied rather than throwing, which keeps the
            // resize checks from offering growth past the grid edge.
            if (row < 0 || row > cellsMap.GetUpperBound(0))
            {
                return false;
            }
            if (column < 0 || column > cellsMap.GetUpperBound(1))
            {
                return false;
            }
            return cellsMap[row, column] == 0;
        }

        public static void EnsureChildrenColumns<C, T>(List<T> children, C[] columns)
            where C: SilverGridLayoutEntity
            where T: GridChildInfo
        {
            // Iterates over a copy because children may be removed inside the loop.
            foreach (T child in children.ToArray())
            {
                // if starting column is out of the index - remove it
                if (child.Column >= columns.Length)
                {
                    children.Remove(child);
                }
                // if ending column is outside of the index - update the number of occupied columns
                else if (child.Column + child.ColumnSpan - 1 >= columns.Length)
                {
                    child.ColumnSpan = columns.Length - child.Column;
                }
            }
        }

        public static void EnsureChildrenRows<R, T>(List<T> children, R[] rows)
            where R: SilverGridLayoutEntity
            where T : GridChildInfo
        {
            foreach (T child in children.ToArray())
            {
                // if starting row index is out of the index - remove it
                if (child.Row >= rows.Length)
                {
                    children.Remove(child);
                }
                // if ending row index is outside of the index - update the number of occupied rows
                else if (child.Row + child.RowSpan - 1 >= rows.Length)
                {
                    child.RowSpan = rows.Length - child.Row;
                }
            }
        }

        /// <summary>
        /// Marks a cell with 1 when it is occupied and leaves it 0 when free. Every cell of the
        /// child's span is marked, including the inner cells of a multi-cell span.
        /// Children must already lie inside the grid, which the Ensure methods guarantee; otherwise
        /// the indexing throws.
        /// </summary>
        public static int[,] BuildCellsMap<R, C, T>(R[] rows, C[] columns, List<T> children)
            where R : SilverGridLayoutEntity
            where C : SilverGridLayoutEntity
            where T : GridChildInfo
        {
            int[,] cellsMap = new int[rows.Length, columns.Length];
            foreach (T child in children)
            {
                // Example: Row 1, Column 0, RowSpan 2, ColumnSpan 2 marks (1,0) here, (2,0) and
                // (2,1) in the nested loop, and (1,1) in the last loop. Overlapping children just
                // mark a cell 1 again.
                cellsMap[child.Row, child.Column] = 1;
                for (int j = 1; j < child.RowSpan; j++)
                {
                    for (int k = 0; k < child.ColumnSpan; k++)
                    {
                        cellsMap[child.Row + j, child.Column + k] = 1;
                    }
                }
                for (int j = 1; j < child.ColumnSpan; j++)
                {
                    cellsMap[child.Row, child.Column + j] = 1;
                }
            }
            return cellsMap;
        }

        public static ResizeInfo[] GetChildResizeDirection<R, C, T>(IFormComponent child, R[] rows, C[] columns, List<T> children)
            where R : SilverGridLayoutEntity
            where C : SilverGridLayoutEntity
            where T : GridChildInfo
        {
            List<ResizeInfo> resizeInfoList = new List<ResizeInfo>();
            // When no entry matches the component, the result is an empty array.
            T mod = FormContainerHelper.FindChild(children, child);
            if (mod != null)
            {
                // The map includes the child's own cells, but every strip checked below lies just
                // outside them.
                int[,] cellsMap = BuildCellsMap(rows, columns, children);
                // A span of more than one column can shrink from either side, so Left and Right
                // deflate are always offered together.
                if (mod.ColumnSpan > 1)
                {
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Deflate,
                        ResizeDirection = ResizeDirection.Left
                    });
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Deflate,
                        ResizeDirection = ResizeDirection.Right
                    });
                }
                if (mod.RowSpan > 1)
                {
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Deflate,
                        ResizeDirection = ResizeDirection.Top
                    });
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Deflate,
                        ResizeDirection = ResizeDirection.Bottom
                    });
                }
                // The column just left of the child must be free along all RowSpan rows. At Column
                // 0 this checks column -1, which IsCellFree reports as occupied.
                if (AreCellsFree(cellsMap, mod.Row, mod.Column - 1, mod.RowSpan, 0))
                {
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Inflate,
                        ResizeDirection = ResizeDirection.Left
                    });
                }
                // Column + ColumnSpan is the first column past the right edge, for example 3 for a
                // child at Column 1 spanning 2.
                if (AreCellsFree(cellsMap, mod.Row, mod.Column + mod.ColumnSpan, mod.RowSpan, 0))
                {
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Inflate,
                        ResizeDirection = ResizeDirection.Right
                    });
                }
                // Passing 0 rows makes AreCellsFree test only the row above, across ColumnSpan
                // columns.
                if (AreCellsFree(cellsMap, mod.Row - 1, mod.Column, 0, mod.ColumnSpan))
                {
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Inflate,
                        ResizeDirection = ResizeDirection.Top
                    });
                }
                // Row + RowSpan is the first row below the child, checked across all of its
                // columns.
                if (AreCellsFree(cellsMap, mod.Row + mod.RowSpan, mod.Column, 0, mod.ColumnSpan ))
                {
                    resizeInfoList.Add(new ResizeInfo()
                    {
                        ExpandType = ExpandType.Inflate,
                        ResizeDirection = ResizeDirection.Bottom
                    });
                }
            }
            return resizeInfoList.ToArray();
        }
    }
}
