/*
 * Turns designer stack and grid containers into pre-measured layout data for the HTML page views.
 * HorizontalStackPanelModel asks a stack layout calculation for each child's final width. It then
 * wraps each child in outer or half-inner margins and records one single-row StackCellInfo per
 * child. GridViewModel raises row minimums from the supplied child sizes, sizes columns and rows
 * against the grid's inner area, then walks the sorted child layout to emit row and cell records.
 * Both models do all their work in the constructor, so their public lists are filled once
 * construction returns, and the grid model also writes widened sizes back into its absolute-size
 * column definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.Forms.Containers.Internals;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using System.Web.Mvc;
using Welnotec.Designers.Forms.Fields;
using System.Drawing;
using System.Web.UI;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// ViewModel for Stack panel that Render in the view.
    /// </summary>
    public class HorizontalStackPanelModel
    {
        /// <summary>
        /// Copied from the stack's requested size; both stay 0 when the constructor receives a null
        /// stack.
        /// </summary>
        public double ContainerWidth { get; set; }
        public double ContainerHeight { get; set; }

        /// <summary>
        /// HorizontalStackPanel controls.
        /// </summary>
        /// <value>The silver horizontal stack.</value>
        private SilverHorizontalStack SilverHorizontalStack { get; set; }

        /// <summary>
        /// Collection of Stack panel cell that contains possition, height, width and marging for each stack child.
        /// </summary>
        public List<StackCellInfo> stackCellInfos = new List<StackCellInfo>();

        /// <summary>
        /// The panel's own position within its parent. Its vertical flags are handed to every cell,
        /// while the horizontal flags are worked out per child from its place in the row.
        /// </summary>
        private SilverFormComponentPosition position;

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalStackPanelModel" /> class.
        /// </summary>
        /// <param name="silverHorizontalStack">The silver horizontal stack.</param>
        public HorizontalStackPanelModel(SilverHorizontalStack silverHorizontalStack, SilverFormComponentPosition position)
        {
            this.position = position;

            // With a null stack nothing is measured, so the sizes stay 0 and stackCellInfos stays
            // empty.
            if (silverHorizontalStack != null)
            {
                this.ContainerWidth = silverHorizontalStack.RequestedWidth;
                this.ContainerHeight = silverHorizontalStack.RequestedHeight;

                this.SilverHorizontalStack = silverHorizontalStack;

                Initialize(new ContainerSize() {
                    Height = this.ContainerHeight,
                    Width = this.ContainerWidth
                });
            }
        }

        /// <summary>
        /// Measures the children along the width of finalSize and builds one cell per arranged
        /// child, in arranged order, all in row 0. The cell widths include margins, so their sum
        /// can exceed the panel width.
        /// </summary>
        private void Initialize(ContainerSize finalSize)
        {
            var layoutChildren = SilverHorizontalStack.Children.Select(c => c.GetHorizontalCalcElement(LayoutElementType.Fill)).ToList();
            var finalWidth = finalSize.Width;
            // finalWidth is passed by ref, so the calculation may change it; working on a copy
            // keeps finalSize.Width intact for the overflow check at the end.
            var arrangedChildren = new StackPanel().ComputeRequiredSize(ref finalWidth, layoutChildren, this.SilverHorizontalStack.FillMode).ToList();

            for (int i = 0; i < arrangedChildren.Count; i++)
            {
                // The first cell gets the outer margin on its left and the last cell gets it on
                // its right; gaps between cells are split evenly. Example: with OuterMargin 4 and
                // InnerMargin 10, three cells get left/right margins of 4/5, 5/5 and 5/4. A single
                // child gets 4/4.
                var margin = new Margin();
                margin.Top = this.SilverHorizontalStack.OuterMargin;
                margin.Bottom = this.SilverHorizontalStack.OuterMargin;
                margin.Left = i == 0 ? this.SilverHorizontalStack.OuterMargin : this.SilverHorizontalStack.InnerMargin / 2;
                margin.Right = i == arrangedChildren.Count - 1 ? this.SilverHorizontalStack.OuterMargin : this.SilverHorizontalStack.InnerMargin / 2;

                // This local shadows the field: it keeps only the Top, Middle and Bottom bits of
                // the panel's position and adds the horizontal position for a first, last or
                // middle child.
                var position = this.position & (SilverFormComponentPosition.Top | SilverFormComponentPosition.Middle | SilverFormComponentPosition.Bottom)
                                             | PositionExtenders.GetHorizontalChildPosition(this.position, i == 0, i == arrangedChildren.Count - 1);

                // Width and DesireSize both add the horizontal margins to the computed sizes, so a
                // child with FinalSize 100 and margins 4/5 gets Width 109.
                this.stackCellInfos.Add(new StackCellInfo()
                {
                    HasChild = true,
                    Child = arrangedChildren[i].StackChild,
                    ColIndex = i,
                    Height = finalSize.Height,
                    Width = arrangedChildren[i].FinalSize + margin.Left + margin.Right,
                    DesireSize = arrangedChildren[i].DesiredSize + margin.Left + margin.Right,
                    RowIndex = 0,
                    margin = margin,
                    Position = position,
                    MaxWidth = (double)arrangedChildren[i].MaxSize,
                    MinWidth = (double)arrangedChildren[i].MinSize,
                });
            }

            // When the margin-inclusive widths add up to more than the panel width, every cell's
            // height is reduced by a fixed 17.
            if (this.stackCellInfos.Sum(c => c.Width) > finalSize.Width)
            {
                foreach (var stackCell in this.stackCellInfos)
                {
                    stackCell.Height -= 17;
                }
            }
        }
    }

    //GridViewModel for rendering grid view with its children.
    public class GridViewModel
    {
        /// <summary>
        /// Gets or set silver grid.
        /// </summary>
        private SilverGrid SilverGrid { get; set; }

        /// <summary>
        /// Size information of the grid children, keyed by column and row.
        /// </summary>
        private List<Tuple<int, int, double, double, double, double>> childSize = new List<Tuple<int, int, double, double, double, double>>();

        /// <summary>
        /// The grid's position within its parent, used to derive each child's edge position.
        /// </summary>
        private SilverFormComponentPosition position;

        /// <summary>
        /// Gets or sets List of control instance which is GridViewCell.
        /// </summary>
        public List<GridViewCellInfo> gridViewCellInfos = new List<GridViewCellInfo>();

        /// <summary>
        /// Gets or sets the grid rows.
        /// </summary>
        public List<GridViewRowInfo> gridViewRowInfos = new List<GridViewRowInfo>();

        /// <summary>
        /// Gets or sets the grid column widths.
        /// </summary>
        public List<double> gridColumnWidth = new List<double>();


        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewModel"/> class.
        /// </summary>
        /// <param name="silverGrid">The silver grid.</param>
        public GridViewModel(SilverGrid silverGrid, List<Tuple<int, int, double, double, double, double>> childSize, SilverFormComponentPosition position)
        {
            this.position = position;
            // A null grid leaves every list empty and the container size at 0, and Measure is not
            // called.
            if (silverGrid == null)
                return;
            this.SilverGrid = silverGrid;
            // The layout area is the requested size minus the border on both sides. Example: width
            // 300 with BorderWidth 2 gives 296.
            this.ContainerWidth = SilverGrid.RequestedWidth - SilverGrid.BorderWidth * 2;
            this.ContainerHeight = SilverGrid.RequestedHeight - SilverGrid.BorderWidth * 2;
            this.childSize = childSize;
            Measure();
        }

        private int ColumnCount { get; set; }

        private int RowCount { get; set; }

        public double ContainerWidth { get; set; }

        public double ContainerHeight { get; set; }

        /// <summary>
        /// Initializes the specified rows.
        /// </summary>
        /// <param name="rows">The rows.</param>
        /// <param name="cols">The cols.</param>
        private void Initialize(List<LayoutElement> rows, List<LayoutElement> cols)
        {
            this.ColumnCount = cols.Count;
            this.RowCount = rows.Count;
            foreach (var col in cols)
            {
                this.gridColumnWidth.Add(col.FinalSize);
            }

            var rowIndex = 0;

            // Each item of sortGridChildren is one row's sequence of slots. A slot holds the
            // string "taken", a SilverGridChildInfo, or something else, which is treated as an
            // empty cell.
            var sortGridChildren = HtmlHelperExtensions.SortGridChildren(null, SilverGrid.Children, SilverGrid.Columns.Length, SilverGrid.Rows.Length);
            foreach (var children in sortGridChildren)
            {
                // rowIndex is clamped into the range of grid rows before the id lookup, so extra
                // sequences reuse the last row definition.
                var row = rows.Where(r => r.Id == SilverGrid.Rows[Math.Max(0, Math.Min(SilverGrid.Rows.Length - 1, rowIndex))].Id.ToString()).FirstOrDefault();
                var gridViewRow = new GridViewRowInfo()
                {
                    MinWidth = ContainerWidth,
                    MaxWidth = ContainerWidth,
                    Width = ContainerWidth,
                    Height = row.FinalSize,
                    MaxHeight = row.MaxSize
                };
                // Only these three types are copied to the row record; any other type leaves
                // LayoutType at its default.
                switch (row.Type)
                {
                    case LayoutElementType.AbsoluteSize:
                        gridViewRow.LayoutType = LayoutElementType.AbsoluteSize;
                        break;

                    case LayoutElementType.Auto:
                        gridViewRow.LayoutType = LayoutElementType.Auto;
                        break;

                    case LayoutElementType.Fill:
                        gridViewRow.LayoutType = LayoutElementType.Fill;
                        break;
                }

                var columnIndex = 0;
                foreach (var trigger in children)
                {
                    // A "taken" slot advances the column but produces no cell. Any other string
                    // falls through and becomes an empty cell.
                    string marker = trigger as string;
                    if (!string.IsNullOrEmpty(marker))
                    {
                        if (marker == "taken")
                        {
                            columnIndex++;
                            continue;
                        }
                    }

                    // The column definition is matched by id at the current slot index, so the
                    // cell takes that column's final, max and min widths.
                    var col = cols.Where(c => c.Id == SilverGrid.Columns[columnIndex].Id.ToString()).FirstOrDefault();
                    var gridCellInfo = new GridViewCellInfo();
                    gridCellInfo.RowIndex = rowIndex;
                    gridCellInfo.ColIndex = columnIndex;
                    gridCellInfo.Width = col.FinalSize;
                    gridCellInfo.MaxWidth = col.MaxSize;
                    gridCellInfo.MinWidth = col.MinSize;

                    // Only child cells get a margin object. Empty cells keep margin null, which
                    // later marks them as having no margin to account for.
                    var childInfo = trigger as SilverGridChildInfo;
                    if (childInfo != null)
                    {
                        gridCellInfo.HasChild = true;
                        gridCellInfo.Child = childInfo;
                        gridCellInfo.RowSpan = childInfo.RowSpan;
                        gridCellInfo.ColSpan = childInfo.ColumnSpan;

                        var childLeft = childInfo.Column;
                        var childTop = childInfo.Row;
                        var childRight = childLeft + childInfo.ColumnSpan - 1;
                        var childBottom = childTop + childInfo.RowSpan - 1;
                        gridCellInfo.margin = new Margin();
                        // Sides on the grid's outer edge use OuterMargin; inner sides get half the
                        // inner gap, rounded down. Example: InnerMargin 5 gives 2 on each inner
                        // side, so two neighbouring cells leave a gap of 4.
                        gridCellInfo.margin.Left = (childLeft == 0) ? this.SilverGrid.OuterMargin : Math.Floor(this.SilverGrid.InnerMargin / 2);
                        gridCellInfo.margin.Top = (childTop == 0) ? this.SilverGrid.OuterMargin : Math.Floor(this.SilverGrid.InnerMargin / 2);
                        gridCellInfo.margin.Right = (childRight == (cols.Count - 1)) ? this.SilverGrid.OuterMargin : Math.Floor(this.SilverGrid.InnerMargin / 2);
                        gridCellInfo.margin.Bottom = (childBottom == rows.Count - 1) ? this.SilverGrid.OuterMargin : Math.Floor(this.SilverGrid.InnerMargin / 2);
                        // The right and bottom edges are judged from the span, so a child spanning
                        // into the last column or row counts as touching that edge.
                        gridCellInfo.Position = position.GetHorizontalChildPosition(childLeft == 0, childRight == ColumnCount - 1)
                                              | position.GetVerticalChildPosition(childTop == 0, childBottom == RowCount - 1);
                    }
                    else
                    {
                        gridCellInfo.HasChild = false;
                        gridCellInfo.RowSpan = 1;
                        gridCellInfo.ColSpan = 1;
                    }
                    gridCellInfo.LayoutType = col.Type;

                    // For an absolute-size column holding a child, the cell width grows by its
                    // left and right margins. The widened value replaces the entry for the child's
                    // Column in gridColumnWidth and is written back to that column's RequestedSize
                    // on the SilverGrid.
                    if (col.Type == LayoutElementType.AbsoluteSize)
                    {
                        if (gridCellInfo.margin != null)
                        {
                            var gridColumn = SilverGrid.Columns[gridCellInfo.Child.Column];
                            this.gridColumnWidth[gridCellInfo.Child.Column] = gridCellInfo.Width = gridCellInfo.Width + gridCellInfo.margin.Left + gridCellInfo.margin.Right;
                            gridColumn.RequestedSize = (this.gridColumnWidth[gridCellInfo.Child.Column]);
                        }
                    }
                    columnIndex++;
                    this.gridViewCellInfos.Add(gridCellInfo);
                }

                // An absolute-size row grows by the largest top margin plus the largest bottom
                // margin among that row's child cells. Example: height 40 with margins 4/2 and 2/2
                // gives 40 + 4 + 2 = 46.
                if (gridViewRow.LayoutType == LayoutElementType.AbsoluteSize)
                {
                    var marginCells = this.gridViewCellInfos.Where(s => s.RowIndex == rowIndex && s.margin != null);
                    if (marginCells.Any())
                    {
                        var topHeight = marginCells.Max(d => d.margin.Top);
                        var bottomHeight = marginCells.Max(d => d.margin.Bottom);
                        gridViewRow.Height += topHeight + bottomHeight;
                    }
                }

                this.gridViewRowInfos.Add(gridViewRow);
                rowIndex++;
            }
        }

        /// <summary>
        /// Measures this instance.
        /// </summary>
        private void Measure()
        {
            var colIndex = 0;
            var rowIndex = 0;

            // The counters are incremented inside the Select, so ToList numbers the columns 0, 1,
            // 2… in declaration order; rows are numbered the same way.
            var columns = SilverGrid.Columns.Select(silverGridColumn => new LayoutElement(silverGridColumn, silverGridColumn.Id.ToString(), silverGridColumn.LayoutType, silverGridColumn.RequestedSize, silverGridColumn.MinSize, silverGridColumn.MaxSize, colIndex++)).ToList();
            var rows = SilverGrid.Rows.Select(silverGridRow => new LayoutElement(silverGridRow, silverGridRow.Id.ToString(), silverGridRow.LayoutType, silverGridRow.RequestedSize, silverGridRow.MinSize, silverGridRow.MaxSize, rowIndex++)).ToList();

            // Row minimums must reflect the child sizes before the rows are fitted to the height.
            rows = this.CompareRowChildSize(rows);
            try
            {
                // A NaN, infinite or zero width cannot be distributed, so each column simply keeps
                // its desired size.
                if (!double.IsNaN(ContainerWidth) && !double.IsPositiveInfinity(ContainerWidth) && ContainerWidth != 0)
                {
                    columns = LayoutCalculation.DoSizeCalc(ContainerWidth, columns);
                }
                else
                {
                    foreach (var col in columns)
                    {
                        col.FinalSize = col.DesiredSize;
                    }
                }
            }
            catch (Exception)
            {
                // If the size calculation throws, every column gets an equal share. Example: width
                // 296 over 4 columns gives 74 each.
                if (columns.Count > 0)
                {
                    foreach (var col in columns)
                    {
                        col.FinalSize = (ContainerWidth / columns.Count);
                    }
                }
            }
            try
            {
                // The same rules apply to rows, using ContainerHeight instead of the width.
                if (!double.IsNaN(ContainerHeight) && !double.IsPositiveInfinity(ContainerHeight) && ContainerHeight != 0)
                {
                    rows = LayoutCalculation.DoSizeCalc(ContainerHeight, rows);
                }
                else
                {
                    foreach (var row in rows)
                    {
                        row.FinalSize = row.DesiredSize;
                    }
                }
            }
            catch (Exception)
            {
                if (rows.Count > 0)
                {
                    foreach (var row in rows)
                    {
                        row.FinalSize = (ContainerHeight / rows.Count);
                    }
                }
            }

            this.Initialize(rows, columns);
        }

        /// <summary>
        /// For each row, takes the largest child minimum (Item5) among entries whose Item2 equals
        /// the row index. It lifts the row's MinSize to that value, then lifts DesiredSize to the
        /// new minimum.
        /// </summary>
        private List<LayoutElement> CompareRowChildSize(List<LayoutElement> rows)
        {
            foreach (var row in rows)
            {
                var desireRowHeight = row.DesiredSize;
                var minRowHeight = row.MinSize;
                var minTemp = 0d;
                // When childSize is null or has no entry for the row, minTemp stays 0.
                if (this.childSize != null && this.childSize.Any(t => t.Item2 == row.Index))
                {
                    var largestMinChild = this.childSize.Where(t => t.Item2 == row.Index).OrderByDescending(r => r.Item5).FirstOrDefault();
                    if (largestMinChild != null)
                        minTemp = largestMinChild.Item5;
                }
                // A NaN minimum is replaced outright. Example: a row minimum of 20 with children
                // needing 30 and 25 becomes 30.
                if (minRowHeight < minTemp || double.IsNaN(minRowHeight))
                {
                    minRowHeight = minTemp;
                }
                var maxRowHeight = row.MaxSize;
                var maxTemp = 0d;
                if (this.childSize != null && this.childSize.Any(t => t.Item2 == row.Index))
                {
                    var largestMaxChild = this.childSize.Where(t => t.Item2 == row.Index).OrderByDescending(r => r.Item6).FirstOrDefault();
                    if (largestMaxChild != null)
                        maxTemp = largestMaxChild.Item6;
                }
                if (maxRowHeight < maxTemp || double.IsNaN(maxRowHeight))
                {
                    maxRowHeight = maxTemp;
                }
                row.MinSize = minRowHeight;

                // A row whose desired size is below the minimum, or NaN, is raised to the minimum.
                // Example: desired 10 with minimum 30 becomes 30.
                if (desireRowHeight < minRowHeight || double.IsNaN(desireRowHeight))
                {
                    row.DesiredSize = minRowHeight;
                }
            }
            return rows;
        }
    }

    /// <summary>
    /// A single cell of HorizontalStackPanelModel. Width and DesireSize include the cell's
    /// horizontal margins.
    /// </summary>
    public class StackCellInfo
    {

        public double MaxHeight { get; set; }

        public double MaxWidth { get; set; }

        public double MinHeight { get; set; }

        public double MinWidth { get; set; }

        public double Height { get; set; }

        public double DesireSize { get; set; }

        public double Width { get; set; }

        public int RowIndex { get; set; }

        public int ColIndex { get; set; }

        public bool HasChild { get; set; }

        public SilverStackChildInfo Child;

        /// <summary>
        /// Per-side spacing around the child; always set by HorizontalStackPanelModel.
        /// </summary>
        public Margin margin;

        public SilverFormComponentPosition Position;
    }

    /// <summary>
    /// Per-side spacing in layout units. Both models fill it from the container's outer and inner
    /// margins.
    /// </summary>
    public class Margin
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>
    /// ViewModel for a grid row of <see cref="GridViewModel"/>
    /// </summary>
    /// 
    public class GridViewRowInfo
    {
        /// <summary>
        /// The row's layout type copied from its sized row, or the default for types other than
        /// absolute, auto and fill.
        /// </summary>
        public LayoutElementType LayoutType;

        public double MaxHeight { get; set; }

        public double MaxWidth { get; set; }

        public double MinHeight { get; set; }

        public double MinWidth { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public double Width { get; set; }
    }

    /// <summary>
    /// ViewModel for HorisontalGridChild that is childs of <see cref="GridViewModel"/>
    /// </summary>
    public class GridViewCellInfo
    {
        /// <summary>
        /// Copied from the cell's column type, which decides whether the cell's width and margins
        /// were folded into the column width.
        /// </summary>
        public LayoutElementType LayoutType;

        public double MaxHeight { get; set; }

        public double MaxWidth { get; set; }

        public double MinHeight { get; set; }

        public double MinWidth { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public int RowIndex { get; set; }

        public int ColIndex { get; set; }

        public int RowSpan { get; set; }

        public int ColSpan { get; set; }

        public bool HasChild { get; set; }

        /// <summary>
        /// Set only for occupied cells; it stays null for empty ones, as does margin.
        /// </summary>
        public SilverGridChildInfo Child;

        public Margin margin;

        public SilverFormComponentPosition Position;
    }
}
