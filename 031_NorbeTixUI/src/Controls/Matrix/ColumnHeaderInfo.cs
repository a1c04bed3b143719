/*
 * Column header node that builds its part of the header tree and keeps neighbouring geometry in
 * step when it collapses or expands. AddColumn wires the links that the base class's UpdateNext
 * and UpdateParent later walk. Collapse and Expand move by the same amount, Width minus the
 * minimum width, in opposite directions, so they undo each other while Width and MinWidth stay
 * unchanged.
 */
using System;

namespace NorbeTix.UI.Controls.Matrix
{
    public class ColumnHeaderInfo : HeaderInfo
    {
        public ColumnHeaderInfo()
            : base()
        {
        }

        /// <summary>
        /// Does not detach the column from an earlier parent. The returned index is its position in
        /// Children, so a third child gets 2.
        /// </summary>
        public int AddColumn(ColumnHeaderInfo column)
        {
            column.Parent = this;

            column.Level = this.Level + 1;

            int index = column.Index = this.Children.Count;
            this.Children.Add(column);

            if (index > 0)
            {
                column.Previous = this.Children[index - 1];
                this.Children[index - 1].Next = column;
            }

            return index;
        }

        public override void Collapse()
        {
            this.IsCollapsed = this.HasCollapsedChildern = true;

            var minimalWidth = this.ComputeMinWidth();

            double offsetX = 0;
            // Example: Width 120, MinWidth 40, parent with two children gives an offset of 80, so
            // later siblings move left 80 and every ancestor narrows by 80; this header's own
            // Width is kept for Expand.
            if ((Width - minimalWidth) > 0)
                offsetX = 0 < minimalWidth ? Width - minimalWidth : Width;

            if (offsetX != 0)
            {
                // Update next width
                UpdateNext(-offsetX, 0);
                // Update parent
                UpdateParent(-offsetX, 0);
            }
        }

        public override void Expand()
        {
            this.IsCollapsed = this.HasCollapsedChildern = false;

            var minimalWidth = this.ComputeMinWidth();

            double offsetX = 0;
            if ((Width - minimalWidth) > 0)
                offsetX = 0 < minimalWidth ? Width - minimalWidth : Width;

            if (offsetX != 0)
            {
                // Update next width
                UpdateNext(offsetX, 0);
                // Update parent
                UpdateParent(offsetX, 0);
            }
        }

        protected override void OnHeaderWidthChanged()
        {
            foreach (var cell in this.Cells)
            {
                // Only stretched cells narrower than the new width grow, splitting it evenly, e.g.
                // 100 over 3 items gives 33.
                if (cell.ItemSizeMode == MatrixCellSizeMode.Stretch && cell.Width < width)
                {
                    if (cell.CellDisplayData.Count > 0)
                    {
                        cell.ItemWidth = Math.Floor(width / cell.CellDisplayData.Count);
                    }
                    else
                    {
                        cell.ItemWidth = width;
                    }
                }
            }    
        }
    }
}
