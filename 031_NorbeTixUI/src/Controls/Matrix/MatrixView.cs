/*
 
As is always the case with Matrix data, 
* things are:
 
* COLUMNS are hierarchical  
* ROWS are are hierarchical 
 
* each row must cross each column - for each of these intersections, there's a cell (grid square)
* each cell is actually a "query" that calculates some aggregation - what I call a `CellInfo`
 
Internally we manage the following entities:
 
* `class MatrixInfo` -> containes all information about a fully built matrix
* `class HeaderInfo` -> represents rows header or column header
* `class RowHeaderInfo` -> a specialized class that contains row-specific info
* `class ColumnHeaderInfo` -> a specialized class that contains column-specific info
* `class CellInfo` -> represents the actual cell
 
*/
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TorveNor.Design.Report.Matrix;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Providers;


namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// Hosts the matrix as four template parts: an origin canvas, a column-header strip, a
    /// row-header strip and a content panel. Setting Data rebuilds the header trees and cells in
    /// PrepareData, then sizes everything in PreRender. After that, the content panel calls Render
    /// for its visible area. Render debounces the call onto LazyRender, which rebuilds only the
    /// visuals that overlap that area. The column and row strips follow the content panel's extent
    /// so that they scroll with it along one axis each.
    /// </summary>
    public class MatrixView : ContentControl, IProvider<Output>, ITableTemplateProvider, IProvider<ITableTemplateProvider>
    {
        /// <summary>
        /// Raised on a left-button release over a cell. The IntersectionData it carries is built
        /// from the clicked view's CellInfo Row, Column, ComputedValue and DataRowCount.
        /// </summary>
        public delegate void IntersectionDataSelectedEventHandler(IntersectionData intersection);

        /// <summary>
        /// Raised on the same release when the pointer is over a RichCellItem inside a rich cell
        /// view. It can fire together with IntersectionDataSelected for a single click.
        /// </summary>
        public delegate void IntersectionItemSelectedEventHandler(RichCellItem item);
        /// <summary>
        /// Used as the column width floor in every ColumnSizeMode except UseMinimum, which uses
        /// MinimumColumnWidth instead. The constructor also uses it as the default for
        /// MinimumColumnWidth.
        /// </summary>
        private const int MIN_COL_WIDTH = 42;
        /// <summary>
        /// Used as the row height floor unless RowSizeMode is UseMinimum. It is also the
        /// constructor's default for MinimumRowHeight.
        /// </summary>
        private const int MIN_ROW_HEIGHT = 21;
        /// <summary>
        /// Each change to this property runs PrepareData and then PreRender synchronously through
        /// OnDataPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(Output), typeof(MatrixView), new PropertyMetadata(null, OnDataPropertyChanged));

        /// <summary>
        /// BuildCellVisual applies this style only to cells whose DimensionType is DataSelection.
        /// </summary>
        public static readonly DependencyProperty CellViewStyleProperty =
            DependencyProperty.Register("CellViewStyle", typeof(Style), typeof(MatrixView), null);

        /// <summary>
        /// Applied to every cell whose DimensionType is anything other than DataSelection.
        /// </summary>
        public static readonly DependencyProperty SummaryCellViewStyleProperty =
            DependencyProperty.Register("SummaryCellViewStyle", typeof(Style), typeof(MatrixView), null);

        /// <summary>
        /// Applied by BuildRowHeaderVisual to row headers whose dimension is not of the Summary
        /// type.
        /// </summary>
        public static readonly DependencyProperty RowHeaderViewStyleProperty =
            DependencyProperty.Register("RowHeaderViewStyle", typeof(Style), typeof(MatrixView), null);

        /// <summary>
        /// Applied by BuildColumnHeaderVisual to column headers whose dimension is not of the
        /// Summary type.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderViewStyleProperty =
            DependencyProperty.Register("ColumnHeaderViewStyle", typeof(Style), typeof(MatrixView), null);

        /// <summary>
        /// Applied to row headers whose Dimension.DimensionType is Summary.
        /// </summary>
        public static readonly DependencyProperty SummaryRowHeaderViewStyleProperty =
            DependencyProperty.Register("SummaryRowHeaderViewStyle", typeof(Style), typeof(MatrixView), null);

        /// <summary>
        /// Applied to column headers whose Dimension.DimensionType is Summary.
        /// </summary>
        public static readonly DependencyProperty SummaryColumnHeaderViewStyleProperty =
            DependencyProperty.Register("SummaryColumnHeaderViewStyle", typeof(Style), typeof(MatrixView), null);

        /// <summary>
        /// Filled from the template in OnApplyTemplate, and null if the template lacks the part.
        /// PreRender does nothing until the three panels exist.
        /// </summary>
        private MatrixPanel columnsPanel;
        private MatrixPanel rowsPanel;
        /// <summary>
        /// This is the only panel that gets size-change and mouse handlers and the RenderAction
        /// callback. The two header panels are driven from it.
        /// </summary>
        private MatrixPanel contentPanel;
        /// <summary>
        /// Also serves as the temporary host for the off-screen measuring control during PreRender
        /// and ToggleCells.
        /// </summary>
        private Canvas originCanvas;

        public Output Data
        {
            get
            {
                return (Output)this.GetValue(DataProperty);
            }
            set
            {
                this.SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// Works through the base DependencyObject, so non-MatrixView owners are ignored. If the
        /// template is not applied yet, or the viewport is infinite, PreRender returns early and
        /// leaves initialized false. Render then repeats both steps on the panel's first render
        /// request.
        /// </summary>
        protected static void OnDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MatrixView matrix = d as MatrixView;
            if (matrix != null)
            {
                matrix.PrepareData();
                matrix.PreRender();
            }
        }

        public Style CellViewStyle
        {
            get
            {
                return (Style)this.GetValue(CellViewStyleProperty);
            }
            set
            {
                this.SetValue(CellViewStyleProperty, value);
            }
        }

        public Style SummaryCellViewStyle
        {
            get
            {
                return (Style)this.GetValue(SummaryCellViewStyleProperty);
            }
            set
            {
                this.SetValue(SummaryCellViewStyleProperty, value);
            }
        }

        public Style RowHeaderViewStyle
        {
            get
            {
                return (Style)this.GetValue(RowHeaderViewStyleProperty);
            }
            set
            {
                this.SetValue(RowHeaderViewStyleProperty, value);
            }
        }

        public Style ColumnHeaderViewStyle
        {
            get
            {
                return (Style)this.GetValue(ColumnHeaderViewStyleProperty);
            }
            set
            {
                this.SetValue(ColumnHeaderViewStyleProperty, value);
            }
        }

        public Style SummaryRowHeaderViewStyle
        {
            get
            {
                return (Style)this.GetValue(SummaryRowHeaderViewStyleProperty);
            }
            set
            {
                this.SetValue(SummaryRowHeaderViewStyleProperty, value);
            }
        }

        public Style SummaryColumnHeaderViewStyle
        {
            get
            {
                return (Style)this.GetValue(SummaryColumnHeaderViewStyleProperty);
            }
            set
            {
                this.SetValue(SummaryColumnHeaderViewStyleProperty, value);
            }
        }

        /// <summary>
        /// Created once in the constructor and never replaced. PrepareData clears and refills it,
        /// so references returned by MatrixInfo stay the same object across Data changes.
        /// </summary>
        private MatrixInfo matrix;

        public MatrixInfo MatrixInfo
        {
            get
            {
                return matrix;
            }
        }

        /// <summary>
        /// ColumnDesiredWidth and RowDesiredHeight keep their default of 0 here. The 98 percent
        /// fallback in PreRender therefore applies only after a caller sets them to NaN.
        /// </summary>
        public MatrixView()
        {
            MinimumColumnWidth = MIN_COL_WIDTH;
            MinimumRowHeight = MIN_ROW_HEIGHT;
            matrix = new MatrixInfo() { MatrixView = this };
            // One item per row is the starting layout for rich cells. It is also the starting cap
            // that Stretch item sizing uses.
            ItemsAcrossIntersection = 1;
        }

        /// <summary>
        /// Can run more than once. The old content panel's handlers are detached before the field
        /// is reassigned, so a re-applied template does not leave duplicate subscriptions on a
        /// stale panel.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            originCanvas = GetTemplateChild("PART_Origin") as Canvas;
            columnsPanel = GetTemplateChild("PART_Columns") as MatrixPanel;
            // The column strip scrolls only horizontally and the row strip only vertically, so
            // each header strip tracks the content along one axis.
            if (columnsPanel != null)
                columnsPanel.CanHorizontallyScroll = true;

            rowsPanel = GetTemplateChild("PART_Rows") as MatrixPanel;
            if (rowsPanel != null)
                rowsPanel.CanVerticallyScroll = true;

            if (contentPanel != null)
            {
                contentPanel.SizeChanged -= OnContentPanelSizeChanged;
                contentPanel.MouseLeftButtonUp -= OnContentPanelMouseLeftButtonUp;
            }

            contentPanel = GetTemplateChild("PART_Content") as MatrixPanel;
            if (contentPanel != null)
            {
                // Hands the panel this view's Render method. From then on, the panel's own render
                // passes drive LazyRender.
                contentPanel.RenderAction = Render;
                contentPanel.SizeChanged += OnContentPanelSizeChanged;
                contentPanel.MouseLeftButtonUp += OnContentPanelMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// The two lookups are independent hit tests over different view types. Either event, both
        /// or neither may fire for one release.
        /// </summary>
        private void OnContentPanelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var intersection = GetIntersectionData(e);
            if (intersection != null && IntersectionDataSelected != null)
                IntersectionDataSelected(intersection);

            var richItem = GetIntersectionItem(e);
            if (richItem != null && IntersectionItemSelected != null)
                IntersectionItemSelected(richItem);
        }

        private void OnContentPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The content viewport changed size, so the header strips' extents and visible lengths
            // are re-synchronised.
            UpdateExtends();
        }

        /// <summary>
        /// Runs only after PreRender has completed, which guarantees all three panels are non-null.
        /// The row strip takes the content's extent height and the column strip its extent width,
        /// while each keeps its own other dimension.
        /// </summary>
        private void UpdateExtends()
        {
            if (initialized)
            {
                rowsPanel.Extent = new Size(rowsPanel.ExtentWidth, contentPanel.ExtentHeight);
                columnsPanel.Extent = new Size(contentPanel.ExtentWidth, columnsPanel.ExtentHeight);
                // The visible lengths match the content viewport, so the header strips clip
                // exactly where the content does.
                rowsPanel.Height = contentPanel.ViewportHeight;
                columnsPanel.Width = contentPanel.ViewportWidth;
            }
        }

        public bool PointIsInsideHeaders(GlobalPoint point)
        {
            // A point counts as a header when it falls in the origin corner or in either header
            // strip.
            return point.IsInside(originCanvas) || point.IsInside(columnsPanel) || point.IsInside(rowsPanel);
        }

        /// <summary>
        /// Set false at the start of PrepareData and true only at the end of a successful
        /// PreRender. Render checks it to rebuild lazily.
        /// </summary>
        bool initialized;

        internal void HighlightCell(GlobalPoint point)
        {
            // Any previous highlight is cleared first, so at most one CellHighlighter stays
            // highlighted, and none stays lit when the point leaves the content panel.
            if (hightlightedCell != null)
                hightlightedCell.SetHightlight(false);
            hightlightedCell = null;
            if (point.IsInside(contentPanel))
            {
                hightlightedCell = contentPanel.GetChildrenInsidePoint<CellHighlighter>(point);
                if (hightlightedCell != null)
                    hightlightedCell.SetHightlight(true);
            }
        }

        // Matrix data is bound to Data dependency property
        internal void PrepareData()
        {
            // Clearing and resetting initialized come before any early return. A null Data or an
            // empty dimension list therefore leaves an empty matrix, and a later Render rebuilds
            // it again.
            matrix.Clear();
            initialized = false;

            Output output = Data;
            if (output == null)
                return;

            // Null Rows or Columns are treated as empty arrays. The matrix needs at least one row
            // dimension and one column dimension, or no headers are built at all.
            DataDimension[] rowsDimensions = output.Rows?.ToArray() ?? new DataDimension[0];
            DataDimension[] colsDimensions = output.Columns?.ToArray() ?? new DataDimension[0];

            if (rowsDimensions.Length == 0 || colsDimensions.Length == 0)
                return;
            RowHeaderInfo header;
            // Each top-level dimension becomes a root header with its whole subtree attached. Null
            // entries are skipped because BuildRows returns null for them.
            foreach (DataDimension dimension in rowsDimensions)
            {
                header = BuildRows(dimension);
                if (header != null)
                    matrix.AddRow(header);
            }

            ColumnHeaderInfo columnHeader;
            foreach (DataDimension dimension in colsDimensions)
            {
                columnHeader = BuildColumns(dimension);
                if (columnHeader != null)
                    matrix.AddColumn(columnHeader);
            }

            // for all intersections
            IntersectionData intersection;
            // Cells exist only at leaf headers. Every leaf row is paired with every leaf column,
            // and an IntersectionData entry is looked up by comparing its Row and Column to the
            // two dimensions with ==. Pairs with no entry get no cell, and only the first matching
            // entry is used.
            foreach (HeaderInfo row in GetFinalHeaders(matrix.Rows))
            {
                if (output.ShowIntersectionData && output.IntersectionData.Count > 0)
                {
                    // Every leaf row gets this flag when intersection data is shown and non-empty.
                    // MeasureRow then reserves room for the collapser icon in its header.
                    row.IsCellCollapser = true;
                }
                foreach (HeaderInfo column in GetFinalHeaders(matrix.Columns))
                {
                    intersection = output.IntersectionData.FirstOrDefault(i => i.Row == row.Dimension && i.Column == column.Dimension);
                    if (intersection == null)
                        continue;

                    // The mark is removed once a cell uses the dimension, which restores the Name
                    // before the cell is created. A Summary dimension that no intersection
                    // refers to keeps its suffix.
                    UnmarkDataDimension(column.Dimension, column);
                    UnmarkDataDimension(row.Dimension, row);

                    // The row dimension is passed as the first argument and the column dimension
                    // as the second. GetCellFormatString's tie rule depends on this order.
                    var format = GetCellFormatString(row.Dimension, column.Dimension);

                    CellInfo cell = new CellInfo(intersection, format);
                    
                    // A cell counts as Summary when either of its two dimensions is Summary. For
                    // example, a Summary column crossed with an ordinary row gives a Summary cell
                    // that gets SummaryCellViewStyle.
                    if (column.Dimension.DimensionType == DataDimensionType.Summary || row.Dimension.DimensionType == DataDimensionType.Summary)
                        cell.DimensionType = DataDimensionType.Summary;
                    else
                        cell.DimensionType = DataDimensionType.DataSelection;
                    // Both owners must be set before AddCell. LazyRender later finds cells through
                    // column.Cells and checks OwningRow against the visible rows.
                    cell.OwningColumn = column;
                    cell.OwningRow = row;
                    matrix.AddCell(cell);
                }
            }
        }

        /// <summary>
        /// Walks each argument's Parent chain upward and counts the steps until it finds a non-null
        /// CellValueFormat. The smaller step count wins. Example: the first argument's format sits
        /// on its grandparent (rowDept 2) and the second's on the dimension itself (colDept 0), so
        /// the second argument's format is returned. It returns null when neither chain has a
        /// format.
        /// </summary>
        private static string GetCellFormatString(DataDimension colDimension, DataDimension rowDimension)
        {
            // get all possible format strings to apply
            string rowFormatString = null;
            int rowDept = 0;
            // rowDept ends as the step count to the format, or as the chain length when none is
            // found. It is only compared when both formats were found.
            for (var dim = colDimension; dim != null; dim = dim.Parent)
            {
                if (dim.CellValueFormat != null)
                {
                    rowFormatString = dim.CellValueFormat;
                    break;
                }
                rowDept++;
            }

            string colFormatString = null;
            int colDept = 0;
            for (var dim = rowDimension; dim != null; dim = dim.Parent)
            {
                if (dim.CellValueFormat != null)
                {
                    colFormatString = dim.CellValueFormat;
                    break;
                }
                colDept++;
                // When the first search found a format, the second search gives up once it is
                // deeper than the first result, because a deeper match could never win. When the
                // first chain had no format, the search runs to the top of its chain.
                if (rowFormatString != null && colDept > rowDept) // already failed to find something better than the parent, abort search
                    break;
            }

            // pick which one to apply
            string formatString;
            if (rowFormatString != null && colFormatString != null)
            {
                // On a tie the second argument's format is used only when the second argument's
                // dimension is Summary; otherwise the first argument's format is used.
                if (rowDept == colDept)
                {
                    if (rowDimension.DimensionType == DataDimensionType.Summary)
                        formatString = colFormatString;
                    else
                        formatString = rowFormatString;
                }
                else if (rowDept < colDept) // if row format is closer to the cell, it wins
                    formatString = rowFormatString;
                else // if col format is closer
                    formatString = colFormatString;
            }
            else if (rowFormatString != null) // no col format - get row one
                formatString = rowFormatString;
            else // no row format - get column one (may be null)
                formatString = colFormatString;
            return formatString;
        }

        /// <summary>
        /// Returns null only for a null dimension. Otherwise a null Name becomes an empty caption,
        /// and the header is marked before its children are built, so the root is marked before any
        /// child.
        /// </summary>
        private ColumnHeaderInfo BuildColumns(DataDimension dimension)
        {
            if (dimension == null)
                return null;

            ColumnHeaderInfo parentColumn = matrix.BuildColumn(dimension.Name ?? string.Empty, dimension);
            parentColumn.ShowRemoveControl = ShowRemoveControl;
            MarkDataDimension(dimension, parentColumn);

            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                // This overload is chosen by the ColumnHeaderInfo parent type. It builds the
                // subtree depth-first in the order of the Children collection.
                BuildChildren(dimension.Children, parentColumn);
            }

            return parentColumn;
        }

        /// <summary>
        /// Child entries are not null-checked, so each must be non-null. Each child is attached to
        /// its parent before its own children are built, which keeps sibling order equal to the
        /// source order.
        /// </summary>
        private void BuildChildren(IEnumerable<DataDimension> children, ColumnHeaderInfo parent)
        {
            ColumnHeaderInfo childColumn;

            foreach (DataDimension child in children)
            {
                childColumn = matrix.BuildColumn(child.Name ?? string.Empty, child);
                childColumn.ShowRemoveControl = ShowRemoveControl;
                MarkDataDimension(child, childColumn);
                parent.AddColumn(childColumn);
                if (child.Children != null && child.Children.Count > 0)
                    BuildChildren(child.Children, childColumn);
            }
        }

        /// <summary>
        /// The row counterpart of BuildColumns. It creates headers through matrix.BuildRow, applies
        /// the same null-name rule and builds its children with the RowHeaderInfo overload.
        /// </summary>
        private RowHeaderInfo BuildRows(DataDimension dimension)
        {
            if (dimension == null)
                return null;

            RowHeaderInfo parentRow = matrix.BuildRow(dimension.Name ?? string.Empty, dimension);
            parentRow.ShowRemoveControl = ShowRemoveControl;
            MarkDataDimension(dimension, parentRow);

            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                BuildChildren(dimension.Children, parentRow);
            }

            return parentRow;
        }

        /// <summary>
        /// Same depth-first build as the column overload. It attaches children with AddRow, so the
        /// tree that results is the one MeasureRow walks.
        /// </summary>
        private void BuildChildren(IEnumerable<DataDimension> children, RowHeaderInfo parent)
        {
            RowHeaderInfo childRow;

            foreach (DataDimension child in children)
            {
                childRow = matrix.BuildRow(child.Name ?? string.Empty, child);
                childRow.ShowRemoveControl = ShowRemoveControl;
                MarkDataDimension(child, childRow);
                parent.AddRow(childRow);
                if (child.Children != null && child.Children.Count > 0)
                    BuildChildren(child.Children, childRow);
            }
        }

        /// <summary>
        /// Summary dimensions have a suffix appended to their Name while headers are being
        /// built. Only Summary dimensions are changed, and IsMarked prevents appending the
        /// suffix twice. Mark, Unmark and IsMarked all build the suffix the same way, so all three
        /// must change together.
        /// </summary>
        private static void MarkDataDimension(DataDimension dimension, HeaderInfo header)
        {
            if (dimension.DimensionType != DataDimensionType.Summary)
                return;

            if (IsMarked(dimension, header))
                return;

            dimension.Name += string.Format("{{0}}", header.Id);
        }

        /// <summary>
        /// Does nothing unless IsMarked holds, which also excludes every non-Summary dimension.
        /// Replace removes every occurrence of the suffix text, not only the trailing one.
        /// </summary>
        private static void UnmarkDataDimension(DataDimension dimension, HeaderInfo header)
        {
            if (!IsMarked(dimension, header))
                return;

            dimension.Name = dimension.Name.Replace(string.Format("{{0}}", header.Id), string.Empty);
        }

        /// <summary>
        /// Returns false for any non-Summary dimension, even if its Name happens to end with the
        /// suffix. This keeps Mark and Unmark from touching ordinary names.
        /// </summary>
        private static bool IsMarked(DataDimension dimension, HeaderInfo header)
        {
            if (dimension.DimensionType != DataDimensionType.Summary)
                return false;

            return dimension.Name.EndsWith(string.Format("{{0}}", header.Id));
        }

        /// <summary>
        /// Returns leaf headers in depth-first, left-to-right order and ignores collapse state.
        /// Empty input gives an empty list. PrepareData uses it so that cells are only created
        /// where no child header exists.
        /// </summary>
        private List<HeaderInfo> GetFinalHeaders(IEnumerable<HeaderInfo> headers)
        {
            List<HeaderInfo> result = new List<HeaderInfo>();

            foreach (var header in headers)
            {
                if (header.Children.Count > 0)
                    result.AddRange(GetFinalHeaders(header.Children));
                else
                    result.Add(header);
            }

            return result;
        }

        // After the data has been builded and measured, PreRender as much as possible
        private void PreRender()
        {
            // Leaves initialized false when the template parts are missing or the viewport is
            // still unbounded. The next Render call then retries PrepareData and PreRender.
            if (rowsPanel == null || columnsPanel == null || contentPanel == null)
                return;
            if (double.IsInfinity(contentPanel.ViewportWidth) || double.IsInfinity(contentPanel.ViewportHeight))
                return;

            IMeasureCell measureMell;
            // Rich views measure cells when intersection data is shown, and plain text views
            // measure them otherwise. A single instance is reused for every cell.
            if (Data != null && Data.ShowIntersectionData)
                measureMell = new CellRichView();
            else
                measureMell = new CellView();

            // The helper hosts the measuring control under the origin canvas only for the duration
            // of this block, and removes it on dispose even if measuring throws.
            using (CellDeferHelper deferHelper = new CellDeferHelper(originCanvas, measureMell))
            {
                // measure all the cells
                foreach (CellInfo cell in matrix.Cells)
                {
                    // ItemWidth and ItemHeight are copied only in UseValue mode. In other modes
                    // the measuring view reports item sizes back through SetCellData.
                    cell.ItemSizeMode = ItemSizeMode;
                    if (cell.ItemSizeMode == MatrixCellSizeMode.UseValue)
                    {
                        cell.ItemWidth = ItemWidth;
                        cell.ItemHeight = ItemHeight;
                    }
                    cell.ItemsPerRow = ItemsAcrossIntersection;
                    measureMell.SetCellData(cell);
                    // In Stretch item size mode the cell width is capped at
                    // ItemsAcrossIntersection items. Example: item width 40 with 3 items allowed
                    // gives 80 for 2 items and 120 for 5.
                    if (cell.CellDisplayData.Count > 0 && ItemSizeMode == MatrixCellSizeMode.Stretch)
                    {
                        if (cell.CellDisplayData.Count < ItemsAcrossIntersection)
                            cell.Width = cell.ItemWidth * cell.CellDisplayData.Count;
                        else
                            cell.Width = cell.ItemWidth * ItemsAcrossIntersection;
                    }
                }
            }

            // Both lists are rebuilt here. MeasureMatrixOrigin fills them and must run before
            // MeasureColumns and MeasureRows, which index them by header Level.
            rowsWidth = new List<double>();
            colsHeight = new List<double>();
            var origin = MeasureMatrixOrigin();
            var cWidth = MeasureColumns(0, 0, matrix.Columns).Width;
            var rHeight = MeasureRows(0, 0, matrix.Rows).Height;

            var availableWidth = contentPanel.ViewportWidth;
            var availableHeight = contentPanel.ViewportHeight;

            // The origin corner is subtracted from the viewport only while Tag is null. Tag is set
            // below once an origin with a non-zero size has been measured, so later PreRender
            // passes use the full viewport.
            if (contentPanel.Tag == null) //is not a reOnApply
            {
                availableWidth -= origin.Width;
                availableHeight -= origin.Height;
            }
            // Only a NaN desired size is replaced, by 98 percent of the available space rounded to
            // a whole number. Example: 500 available gives 490.
            if (ColumnSizeMode == MatrixCellSizeMode.UseValue && double.IsNaN(ColumnDesiredWidth))
                ColumnDesiredWidth = Math.Round(availableWidth * 98/100);
            if (RowSizeMode == MatrixCellSizeMode.UseValue && double.IsNaN(RowDesiredHeight))
                RowDesiredHeight = Math.Round(availableHeight * 98/100);

            if (ColumnSizeMode == MatrixCellSizeMode.Stretch && cWidth > 0)
            {
                // If the column strip already has a width, the full width is used. Otherwise the
                // full width is used only when the rows fit vertically. When they don't, the
                // vertical scrollbar width plus 4 is reserved. Example: 600 available, rows taller
                // than the viewport and a 17 pixel scrollbar gives space 579 and cWidth 578.
                double space = columnsPanel.Width > 0 ? availableWidth : (rHeight < availableHeight ? availableWidth : availableWidth - (contentPanel.VerticalScrollbar.Width + 4));
                // Stretch only ever grows columns. Content that is already wider than the space
                // keeps its measured width and scrolls.
                if (cWidth < space)
                {
                    // give it full width
                    cWidth = space - 1;
                    StretchHeaders(this.MatrixInfo.GetFinalColumns(), cWidth, true);
                }
            }
            if (RowSizeMode == MatrixCellSizeMode.Stretch && rHeight > 0)
            {
                // Mirrors the column case: the horizontal scrollbar height plus 4 is reserved only
                // when the row strip has no height yet and the columns overflow the available
                // width.
                double space = rowsPanel.Height > 0 ? availableHeight : (cWidth < availableWidth ? availableHeight : availableHeight - (contentPanel.HorizontalScrollbar.Height + 4));
                if (rHeight < space)
                {
                    // give it full height
                    rHeight = space - 1;
                    StretchHeaders(this.MatrixInfo.GetFinalRows(), rHeight, false);
                }
            }
            // The row strip spans the origin width by the total row height, the column strip the
            // total column width by the origin height, and the content both totals.
            rowsPanel.Extent = new Size(origin.Width, rHeight);
            columnsPanel.Extent = new Size(cWidth, origin.Height);
            rowsPanel.MinWidth = origin.Width;
            columnsPanel.MinHeight = origin.Height;
            contentPanel.Extent = new Size(cWidth, rHeight);
            // Without a scroll owner nothing scrolls, so each panel is sized to its whole extent.
            if (contentPanel.ScrollOwner == null)
            {
                columnsPanel.Width = columnsPanel.ExtentWidth;
                columnsPanel.Height = origin.Height;
                rowsPanel.Height = rowsPanel.ExtentHeight;
                rowsPanel.Width = origin.Width;
                contentPanel.Width = contentPanel.ExtentWidth;
                contentPanel.Height = contentPanel.ExtentHeight;
            }
            if (origin.Width != 0 || origin.Height != 0)
                contentPanel.Tag = true;
            // Clearing the last rendered area ensures the Refresh below is not skipped by Render's
            // equality check.
            dirtyVisible = Rect.Empty;
            initialized = true;
            contentPanel.Refresh();
        }

        /// <summary>
        /// Last view area that Render accepted. LazyRender reads it when the timer fires, and it is
        /// reset to Empty wherever a full redraw is required.
        /// </summary>
        Rect dirtyVisible;
        DispatcherTimer renderTimer;

        // Called whenever MatrixPanel (which is responsible for rendering its visible area (viewArea)) needs to be rendered
        private void Render(Rect viewArea)
        {
            // Repeated requests for the same area are dropped. Each accepted request restarts a 5
            // ms timer, so a burst of scroll updates produces one LazyRender for the latest area.
            if (dirtyVisible == viewArea)
                return;

            dirtyVisible = viewArea;
            // Covers the case where Data was set before the template or a finite viewport existed,
            // so the first PreRender attempt returned early.
            if (!initialized)
            {
                PrepareData();
                PreRender();
            }

            if (renderTimer == null)
            {
                renderTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(5) };
                renderTimer.Tick += LazyRender;
            }
            if (renderTimer.IsEnabled)
                renderTimer.Stop();

            renderTimer.Start();
        }

        private void LazyRender(object sender, EventArgs e)
        {
            // Stopping the timer first makes each debounced burst render exactly once.
            renderTimer.Stop();
            Rect viewArea = dirtyVisible;

            // Clear existing visuals of all three panels
            originCanvas.Children.Clear();
            columnsPanel.Clear();
            rowsPanel.Clear();
            contentPanel.Clear();
            
            // Widen the visibility of intersecting rows and columns, which should trigger their rendering as well
            Rect extendedColumnsView = new Rect(viewArea.X, 0, columnsPanel.ViewportWidth + contentPanel.SmallScrollIncrement.Width, columnsPanel.ViewportHeight);
            Rect extendedRowsView = new Rect(0, viewArea.Y, rowsPanel.ViewportWidth, rowsPanel.ViewportHeight + contentPanel.SmallScrollIncrement.Height);

            // Calculate head elements and cells that are currently in visible areas of columns and rows panels
            List<HeaderInfo> visibleColumns = GetVisibleHeaders(extendedColumnsView, matrix.Columns);
            List<HeaderInfo> visibleRows = GetVisibleHeaders(extendedRowsView, matrix.Rows);

            List<CellInfo> collapsedCells = new List<CellInfo>();
            List<CellInfo> visibleCells = new List<CellInfo>();
            
            // Render visible columns
            foreach (HeaderInfo column in visibleColumns)
            {
                //Render column header
                HeaderInfoView columnView = BuildColumnHeaderVisual(column);
                columnsPanel.AddChild(columnView);
                foreach (CellInfo cell in column.Cells)
                {
                    // Cells hang off their column header, so each column visible on screen still
                    // renders only the cells whose row is in the visible list.
                    if (visibleRows.Contains(cell.OwningRow))
                    {
                        // Render intersecting cell, but only if its row is also currently visible
                        contentPanel.AddChild(
                            BuildCellVisual(cell)
                        );
                    }
                }
            }

            //Render visible rows
            foreach (HeaderInfo row in visibleRows)
            {
                //Render row header
                HeaderInfoView rowView = BuildRowHeaderVisual(row);
                rowsPanel.AddChild(rowView);
            }
            
            // Create collapsed cells
            foreach (HeaderInfo headerInfo in visibleColumns.Where(item => item.IsCollapsed))
            {
                HeaderInfo column = headerInfo;
                collapsedCells.Add(new CellInfo { OwningColumn = column });
            }

            foreach (HeaderInfo headerInfo in visibleRows.Where(item => item.IsCollapsed))
            {
                HeaderInfo row = headerInfo;
                collapsedCells.Add(new CellInfo { OwningRow = row });
            }

            // A collapsed column yields a synthetic cell for each visible row that is collapsed or
            // a leaf, and a collapsed row does the same for each qualifying column. The
            // visibleCells check keeps a collapsed-row by collapsed-column pair from being added
            // twice.
            foreach (var collapsedCell in collapsedCells)
            {
                if (collapsedCell.OwningRow == null)
                {
                    foreach (var row in visibleRows)
                    {
                        var visibleCell = visibleCells.Where(item => item.OwningRow == row && item.OwningColumn == collapsedCell.OwningColumn).FirstOrDefault();
                        if (visibleCell != null)
                        {
                            continue;
                        }
                        else if (row.IsCollapsed)
                        {
                            visibleCells.Add(new CellInfo { OwningRow = row, OwningColumn = collapsedCell.OwningColumn });
                        }
                        else if (row.Children.Count == 0)
                        {
                            visibleCells.Add(new CellInfo { OwningRow = row, OwningColumn = collapsedCell.OwningColumn });
                        }
                    }
                }
                if (collapsedCell.OwningColumn == null)
                {
                    foreach (var column in visibleColumns)
                    {
                        var visibleCell = visibleCells.Where(item => item.OwningRow == collapsedCell.OwningRow && item.OwningColumn == column)
                                                      .FirstOrDefault();
                        if (visibleCell != null)
                        {
                            continue;
                        }
                        else if (column.IsCollapsed)
                        {
                            visibleCells.Add(new CellInfo { OwningRow = collapsedCell.OwningRow, OwningColumn = column });
                        }
                        else if (column.Children.Count == 0)
                        {
                            visibleCells.Add(new CellInfo { OwningRow = collapsedCell.OwningRow, OwningColumn = column });
                        }
                    }
                }
            }
            // The column dimension's Calculator takes precedence over the row's. It receives the
            // values of every cell under the pair, with null values counted as 0. Without a
            // calculator, the caption is the sum of DataRowCount as long. Example: underlying
            // counts 4, 0 and 7 give "11". A calculator result with no value leaves the caption
            // unset.
            foreach (CellInfo cell in visibleCells)
            {        
                if (cell.OwningRow != null && cell.OwningColumn != null)
                {
                    ICalculator calculator = cell.OwningColumn.Dimension.Calculator ?? cell.OwningRow.Dimension.Calculator;
                    if (calculator != null)
                    {
                        var calc = calculator.Calculate(MatrixInfo.GetAllCells(cell.OwningRow, cell.OwningColumn).Select(item => item.Value.HasValue? item.Value.Value : 0), null);
                        if (calc.HasValue)
                            cell.Caption = calc.Value.ToString();
                    }
                    else
                    {
                        var aggregate = MatrixInfo.GetAllCells(cell.OwningRow, cell.OwningColumn).Sum(item => (long)item.DataRowCount);
                        cell.Caption = aggregate.ToString();
                    }
                    // Synthetic cells become Summary when either owning dimension is Summary, the
                    // same rule PrepareData uses for real cells.
                    if (cell.OwningRow.Dimension.DimensionType == DataDimensionType.Summary || cell.OwningColumn.Dimension.DimensionType == DataDimensionType.Summary)
                    {
                        cell.DimensionType = DataDimensionType.Summary;
                    }
                    contentPanel.AddChild(BuildCellVisual(cell));
                }
            }
            // Border around the content panel
            if (contentPanel.Content.Children.Count > 0)
            {
                Border blackBorder = new Border()
                {
                    Width = contentPanel.ExtentWidth + 1,
                    Height = contentPanel.ExtentHeight + 1,
                    BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 },
                    BorderBrush = matrix.CellBorderBrush,
                };

                Canvas.SetLeft(blackBorder, 0);
                Canvas.SetTop(blackBorder, 0);
                contentPanel.AddChild(blackBorder);
            }

        }

        /// <summary>
        /// Any DimensionType other than DataSelection falls through to SummaryCellViewStyle,
        /// including whatever a synthetic cell starts with.
        /// </summary>
        private FrameworkElement BuildCellVisual(CellInfo cell)
        {
            FrameworkElement visual = cell.BuildVisual();

            if (cell.DimensionType == DataDimensionType.DataSelection)
                visual.Style = CellViewStyle;
            else
                visual.Style = SummaryCellViewStyle;

            return visual;
        }

        /// <summary>
        /// Passes false to BuildVisual, the same value used for row headers. The only difference
        /// from BuildRowHeaderVisual is which pair of styles it picks.
        /// </summary>
        private HeaderInfoView BuildColumnHeaderVisual(HeaderInfo header)
        {
            HeaderInfoView view = header.BuildVisual(false);

            if (header.Dimension.DimensionType == DataDimensionType.Summary)
                view.Style = SummaryColumnHeaderViewStyle;
            else
                view.Style = ColumnHeaderViewStyle;

            return view;
        }

        private HeaderInfoView BuildRowHeaderVisual(HeaderInfo header)
        {
            HeaderInfoView view = header.BuildVisual(false);

            if (header.Dimension.DimensionType == DataDimensionType.Summary)
                view.Style = SummaryRowHeaderViewStyle;
            else
                view.Style = RowHeaderViewStyle;

            return view;
        }
        /// <summary>
        /// Used only to measure header captions off-screen. MeasureMatrixOrigin, MeasureColumn and
        /// MeasureRow create one per header and read its DesiredSize. The horizontal layout adds 7
        /// pixel side margins, the optional 18 pixel toggle, the bold caption and two 14 pixel
        /// rectangles.
        /// </summary>
        class HeaderUIElement : ContentControl
        {
            public HeaderUIElement()
            {
                Border border = new Border()
                {
                    BorderThickness = new Thickness(0.5),
                    Margin = new Thickness(0.5)
                    
                };

                StackPanel panel = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(7, 0, 7, 0)
                };
                // Collapsed by default, so it takes no space unless SetCollapsable(true) is
                // called. The callers pass true only for headers with more than one child.
                toggleRectange = new Rectangle() { Width = 18, Height = 18, Visibility = Visibility.Collapsed };
                textBlock = new TextBlock()
                {
                    FontFamily = new FontFamily("Trebuchet MS"),
                    FontSize = 12,
                    FontWeight = System.Windows.FontWeights.Bold
                };
                additionalRectange = new Rectangle() { Width = 14, Height = 18 };
                // A WPF Rectangle starts visible, so its 14 pixels are counted unless
                // SetCellCollapser(false) is called. MeasureColumn never calls SetCellCollapser.
                cellCollapser = new Rectangle() { Width = 14, Height = 18 };
                panel.Children.Add(toggleRectange);
                panel.Children.Add(textBlock);
                panel.Children.Add(additionalRectange);
                panel.Children.Add(cellCollapser);
                border.Child = panel;
                Content = border;
            }
            private TextBlock textBlock;
            private Rectangle toggleRectange; 
            private Rectangle additionalRectange; 
            private Rectangle cellCollapser;
            public void SetCollapsable(bool isCollapsable)
            {
                toggleRectange.Visibility = isCollapsable ? Visibility.Visible : Visibility.Collapsed;
            }
            public void SetCellCollapser(bool isCellCollapser)
            {
                cellCollapser.Visibility = isCellCollapser ? Visibility.Visible : Visibility.Collapsed;
            }
            public string Caption
            {
                get
                {
                    return textBlock.Text;
                }
                set
                {
                    textBlock.Text = value;
                    // Measuring with unbounded space makes DesiredSize valid right after
                    // assignment. SetCollapsable and SetCellCollapser must therefore be called
                    // before Caption, or their visibility change is not reflected.
                    Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity)); 
                }
            }
        }

        /// <summary>
        /// Places the measuring control on the host canvas at top 10000, outside the visible origin
        /// area, so it joins the visual tree while cells are measured. Dispose removes it. A
        /// measure cell that is not a Control is never hosted.
        /// </summary>
        class CellDeferHelper : IDisposable
        {
            Canvas host;
            Control control;

            public CellDeferHelper(Canvas host, IMeasureCell measureCell)
            {
                this.host = host;
                if (measureCell != null)
                    control = measureCell as Control;
                if (control != null)
                {
                    // Applying the template before measuring makes template parts such as
                    // PART_FlexPanel available to CellRichView.SetCellData.
                    control.ApplyTemplate();
                    Canvas.SetTop(control, 10000);
                    this.host.Children.Add(control);

                }
            }

            public void Dispose()
            {
                if (control != null)
                {
                    host.Children.Remove(control);
                    control = null;
                    host = null;
                }
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Contract for the two measuring views. SetCellData must write the measured Width and
        /// Height into the CellInfo it receives.
        /// </summary>
        interface IMeasureCell
        {
            void SetCellData(CellInfo cellInfo);

            void Measure(Size availableSize);

            Size DesiredSize { get; }
        }

        /// <summary>
        /// Plain measuring view. Its size is the caption text plus a 7 pixel square, within 7 pixel
        /// side margins and a half-pixel border and margin.
        /// </summary>
        class CellView : ContentControl, IMeasureCell
        {
            public CellView()
            {
                Border border = new Border()
                {
                    BorderThickness = new Thickness(0.5),
                    Margin = new Thickness(0.5)
                };

                StackPanel panel = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(7, 0, 7, 0)
                };
                textBlock = new TextBlock()
                {
                    FontFamily = new FontFamily("Trebuchet MS"),
                    FontSize = 12,
                    FontWeight = System.Windows.FontWeights.Bold
                };
                additionalRectange = new Rectangle() { Width = 7, Height = 7 };
                panel.Children.Add(textBlock);
                panel.Children.Add(additionalRectange);
                border.Child = panel;
                Content = border;
            }
            private TextBlock textBlock;
            private Rectangle additionalRectange; 
            /// <summary>
            /// Writes the cell's Width and Height from the caption's unbounded DesiredSize. It does
            /// nothing if the text block is missing, which leaves the cell's size unchanged.
            /// </summary>
            public void SetCellData(CellInfo cellInfo)
            {
                if (textBlock == null)
                    return;
                textBlock.Text = cellInfo.Caption;
                Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                cellInfo.Width = DesiredSize.Width;
                cellInfo.Height = DesiredSize.Height;
            }

            #region IMeasureCell Members

            void IMeasureCell.Measure(Size a)
            {
                Measure(a);
            }

            Size IMeasureCell.DesiredSize
            {
                get { return DesiredSize; }
            }

            #endregion
        }
        /// <summary>
        /// Rich measuring view used when intersection data is shown. Its size and item sizes come
        /// from the template's flex panel.
        /// </summary>
        class CellRichView : CellInfoRichView, IMeasureCell
        {
            private MatrixFlexPanel flexPanel;

            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();
                flexPanel = GetTemplateChild("PART_FlexPanel") as MatrixFlexPanel;
                if (flexPanel != null)
                {
                    // NaN item sizes make the flex panel size its items from content rather than
                    // from a fixed value.
                    flexPanel.ItemHeight = flexPanel.ItemWidth = double.NaN; 
                }
            }

            /// <summary>
            /// After every measure, the item size the flex panel settled on is copied back into the
            /// bound CellInfo.
            /// </summary>
            protected override Size MeasureOverride(Size availableSize)
            {
                var result = base.MeasureOverride(availableSize);
                if (this.CellInfo != null && flexPanel != null)
                {
                    this.CellInfo.ItemWidth = flexPanel.ItemWidth;
                    this.CellInfo.ItemHeight = flexPanel.ItemHeight;
                }
                return result;
            }

            /// <summary>
            /// Needs the template applied so that flexPanel is set, which CellDeferHelper ensures.
            /// ItemsPerRow is set before measuring so the wrap count affects the reported size.
            /// </summary>
            public void SetCellData(CellInfo cellInfo)
            {
                base.DataContext = cellInfo;
                SetData();
                flexPanel.ItemsPerRow = cellInfo.ItemsPerRow;
                base.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Copies the flex panel's item size into the CellInfo property, which may hold a
                // different object from the cellInfo argument if SetData rebinds it.
                if (this.CellInfo != null && flexPanel != null)
                {
                    this.CellInfo.ItemWidth = flexPanel.ItemWidth;
                    this.CellInfo.ItemHeight = flexPanel.ItemHeight;
                }
                cellInfo.Width = DesiredSize.Width;
                cellInfo.Height = DesiredSize.Height;
            }

            // Implement IMeasureCell
            void IMeasureCell.Measure(Size a)
            {
                base.Measure(a);
            }

            Size IMeasureCell.DesiredSize
            {
                get { return base.DesiredSize; }
            }
        }
        

        #region Rows
        /// <summary>
        /// Width of each row-header level, indexed by Level. All row headers at a level share this
        /// width in MeasureRow.
        /// </summary>
        List<double> rowsWidth;
        /// <summary>
        /// Finds, for each column level, the header with the longest caption by character count,
        /// and measures it to get that level's height. The heights go into colsHeight and are
        /// summed into the origin height. Row levels give rowsWidth and the origin width the same
        /// way. Example: level 0 captions "Year" and "Quarter" measure "Quarter".
        /// </summary>
        private Rect MeasureMatrixOrigin()
        {
            double width = 0;
            double height = 0;

            int maxLevel;
            var cols = this.matrix.GetAllColumns(out maxLevel);
            // The loop includes maxLevel, and a level that has no headers contributes 0.
            for (int index = 0; index <= maxLevel; index++)
            {
                double maxRowHeight = 0;
                HeaderInfo emptyRow = cols.Where(hi => hi.Level == index).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (emptyRow != null)
                {
                    //We need to check also if was toggled in order to avoid putting extra space.
                    HeaderUIElement header = new HeaderUIElement();
                    header.SetCollapsable(emptyRow.Children.Count > 1); //not header.IsCollapsed because it is shown equal
                    header.Caption = emptyRow.Caption;
                    maxRowHeight = Math.Max(maxRowHeight, header.DesiredSize.Height);

                }
                colsHeight.Add(maxRowHeight); 
                height += maxRowHeight;
            }

            cols = this.matrix.GetAllRows(out maxLevel);
            for (int index = 0; index <= maxLevel; index++)
            {
                double maxColWidth = 0;
                HeaderInfo emptyCol = cols.Where(hi => hi.Level == index).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault(); 
                if (emptyCol != null)
                {
                    //We need to check also if was toggled in order to avoid putting extra space.
                    HeaderUIElement header = new HeaderUIElement();
                    header.SetCollapsable(emptyCol.Children.Count>1); //not emptyCol.IsCollapsed because it is shown equal
                    header.Caption = emptyCol.Caption;
                    maxColWidth = Math.Max(maxColWidth, header.DesiredSize.Width);
                }
                rowsWidth.Add(maxColWidth);
                width += maxColWidth;
            }
            return new Rect(0, 0, width, height);
        }

        /// <summary>
        /// Lays sibling columns left to right from offsetX, and returns their summed width and
        /// tallest height. Empty input returns a zero size.
        /// </summary>
        private Size MeasureColumns(double offsetX, double offsetY, IEnumerable<HeaderInfo> columns)
        {
            double width = 0;
            double height = 0;

            foreach (HeaderInfo column in columns)
            {
                // Hack to try to avoid recursion bug that results in width + 0d being requested
                if (0 == MeasureColumn(offsetX, offsetY, column).Width)
                {
                    break;
                }
                offsetX += column.Width;
                width += column.Width;
                height = Math.Max(height, column.Height);
            }

            return new Size(width, height);
        }

        // Recursion function to measure columns
        // Note that header sizes go into HeaderInfo.Width | HeaderInfo.Height, but the sizes of children and all the nested children are returned back up the tree
        private Size MeasureColumn(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            Size result = new Size();
            // Stays null for headers without cells, which in practice means non-leaf headers, so
            // only leaf widths are widened by their cells.
            double? maxCellWidth = null;
            if (headerInfo.Cells.Count > 0)
            {
                maxCellWidth = headerInfo.Cells.Max(c => c.Width);
            }
            
            // Measure the size of current header
            HeaderUIElement header = new HeaderUIElement();
            header.SetCollapsable(headerInfo.Children.Count > 1);
            header.Caption = headerInfo.Caption;
            double headerWidth = header.DesiredSize.Width;
            double headerHeight = header.DesiredSize.Height;

            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;
            if (ColumnSizeMode == MatrixCellSizeMode.UseValue)
            {
                // In UseValue mode the header width ignores the caption. Only the desired width
                // and the widest cell count.
                headerInfo.Width = Math.Max(ColumnDesiredWidth, maxCellWidth ?? 0);
            }
            else
            {
                // Example: a caption that measures 30 in Stretch mode gets the 42 floor, and a
                // widest cell of 55 then raises it to 55.
                headerInfo.Width = Math.Max(ColumnSizeMode == MatrixCellSizeMode.UseMinimum? MinimumColumnWidth : MIN_COL_WIDTH, headerWidth);
                headerInfo.Width = Math.Max(headerInfo.Width, maxCellWidth ?? 0);
            }
            // Column headers use the row-height floor: MinimumRowHeight in UseMinimum mode,
            // otherwise MIN_ROW_HEIGHT.
            headerInfo.Height = Math.Max(RowSizeMode == MatrixCellSizeMode.UseMinimum ? MinimumRowHeight : MIN_ROW_HEIGHT, headerHeight);

            // Children start directly below this header, at the same X.
            offsetY += headerInfo.Height;

            // Recursively calculate the size of all child headers and put the result into result
            result = MeasureColumns(offsetX, offsetY, headerInfo.Children);

            // Extend the width of current header to match the sizes of all its child headers and cells
            if (result.Width > 0)
            {
                // MinWidth keeps the header's own width before it is widened to fit its children.
                // If the header is wider than its children's sum, MakeSameWidth spreads the extra
                // across them. Example: header 120, children 40 and 30 are redistributed to fill
                // 120.
                headerInfo.MinWidth = headerInfo.Width;
                headerInfo.Width = Math.Max(headerInfo.Width, result.Width);
                if (result.Width < headerInfo.Width) //Not inside the other IF because headerInfo becomes different on other iteration
                {
                    MakeSameWidth(headerInfo.X, headerInfo.Width, headerInfo.Children);
                }
            }
            // Extend the height of current header to match the sizes of all the child headers and cells & Update MinHeight
            if (result.Height == 0 && headerInfo.Level < colsHeight.Count - 1)
            {
                double lastColHeight = colsHeight.Skip(headerInfo.Level + 1).Sum();
                headerInfo.Height += lastColHeight;
                headerInfo.MinHeight = headerInfo.Height;
            }
            if (headerInfo.Children.Count > 0)
            {
                // A parent's height includes the tallest stack of its children, since
                // result.Height is the maximum over the children.
                headerInfo.Height += result.Height;
                headerInfo.MinHeight = headerInfo.Height;
            }

            return new Size(headerInfo.Width, headerInfo.Height);
        }

        /// <summary>
        /// Stacks sibling rows top to bottom from offsetY, and returns their summed height and
        /// widest width.
        /// </summary>
        internal Size MeasureRows(double offsetX, double offsetY, IEnumerable<HeaderInfo> rows)
        {
            double width = 0;
            double height = 0;

            foreach (HeaderInfo row in rows)
            {
                // Hack to try to avoid recursion bug that results in width + 0d being requested
                if (0 == MeasureRow(offsetX, offsetY, row).Height)
                {
                    break;
                }
                offsetY += row.Height;
                height += row.Height;
                width = Math.Max(width, row.Width);
            }

            return new Size(width, height);
        }

        internal Size MeasureRow(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            Size result = new Size();
            double? maxCellHeight = null;
            if (headerInfo.Cells.Count > 0)
                maxCellHeight = headerInfo.Cells.Max(c => c.Height);

            // Measure the size of the current header
            HeaderUIElement header = new HeaderUIElement();
            header.SetCellCollapser(headerInfo.IsCellCollapser);
            header.SetCollapsable(headerInfo.Children.Count > 1);
            header.Caption = headerInfo.Caption;
            double headerWidth = header.DesiredSize.Width;
            double headerHeight = header.DesiredSize.Height;

            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;

            // Must first assign width, because width is needed to calculate the height
            // Width to be calculated next is: result.X offset of the children 
            headerInfo.Width = rowsWidth[headerInfo.Level];
            headerInfo.Height = Math.Max(RowSizeMode==MatrixCellSizeMode.UseMinimum ? MinimumRowHeight : MIN_ROW_HEIGHT, headerHeight);
            headerInfo.Height = Math.Max(headerInfo.Height, maxCellHeight ?? 0);
            // In UseValue mode RowDesiredHeight acts as a further floor. In other modes this line
            // leaves the height unchanged.
            headerInfo.Height = Math.Max(headerInfo.Height, RowSizeMode == MatrixCellSizeMode.UseValue ? RowDesiredHeight : headerInfo.Height);

            offsetX += headerInfo.Width;

            // measure all child headers
            var children = headerInfo.Children;
            result = MeasureRows(offsetX, offsetY, children);

            // Extend the height of current header to match the sizes of all its child headers and cells
            if (result.Height > 0)
            {
                headerInfo.MinHeight = headerInfo.Height;
                headerInfo.Height = Math.Max(headerInfo.Height, result.Height);
                // When the parent is taller than its children, each child gets the rounded-up
                // equal share and the parent is rounded to share times count. Example: parent 100
                // with three children totalling 60 gives share 34, parent 102 and each child 34.
                if (result.Height < headerInfo.Height)
                {
                    int cnt = children.Count();
                    double div = Math.Ceiling(headerInfo.Height / cnt);
                    if (div < headerInfo.Height)
                        headerInfo.Height = div * cnt;
                    
                    MakeSameHeight(headerInfo.Y, div, children);
                }
            }
            // Extend the width of current header to match the sizes of all the child headers and cells & Update MinWidth
            if (result.Height == 0 && headerInfo.Level < rowsWidth.Count - 1)
            {
                double lastRowWidth = rowsWidth.Skip(headerInfo.Level + 1).Sum();
                headerInfo.Width += lastRowWidth;
                headerInfo.MinWidth = headerInfo.Width;
            }
            if (headerInfo.Children.Count > 0)
            {
                // A parent's width includes the widest chain of its children to the right of it.
                headerInfo.Width += result.Width;
                headerInfo.MinWidth = headerInfo.Width;
            }
            return new Size(headerInfo.Width,headerInfo.Height);
        }

        /// <summary>
        /// Children that are already wider than an equal share keep their width. The others split
        /// the remaining width evenly, rounded up, and the last child takes whatever is left so the
        /// total matches. Example: width 100 with children 10, 60 and 10 gives 20, 60 and 20.
        /// Grandchildren are redistributed within each new width.
        /// </summary>
        private void MakeSameWidth(double offsetX, double width, List<HeaderInfo> headers)
        {
            double result = 0;
            var sameSize = Math.Ceiling(width / headers.Count);
            double totalWidth = width;
            width -= headers.Sum(item => item.Width > sameSize ? item.Width : 0);
            sameSize = Math.Ceiling(width / headers.Count(item => item.Width <= sameSize));
            for (int i = 0; i < headers.Count; i++)
            {
                var header = headers[i];
                header.X = offsetX;
                if (header.Width < sameSize)
                {
                    if (i == headers.Count -1)
                        header.Width = totalWidth - result;
                    else
                        header.Width = sameSize;
                }
                result += header.Width;
                if (header.Children.Count > 0)
                {
                    MakeSameWidth(header.X, header.Width, header.Children);
                }
                offsetX += header.Width;
            }
        }

        /// <summary>
        /// Every header in the list gets the same height and consecutive Y positions. Each one's
        /// children split that height equally. Example: height 34 with two children gives 17 each.
        /// </summary>
        private void MakeSameHeight(double offsetY, double height, IEnumerable<HeaderInfo> headers)
        {
            foreach (HeaderInfo header in headers)
            {
                header.Y = offsetY;
                header.Height = height;
                if (header.Children.Count > 0)
                {
                    var newHeight = header.Children.Count > 1 ? header.Height / header.Children.Count : header.Height;
                    MakeSameHeight(header.Y, newHeight, header.Children);
                }
                offsetY += height;
            }
        }

        /// <summary>
        /// Operates on leaf headers. Headers already at or above the equal share keep their size,
        /// and the smaller ones split what is left equally. Example: space 300 and widths 50, 150
        /// and 40 give a share of 100, so the small ones become 75 each, with extras of 25 and 35
        /// passed to UpdateNext and UpdateParent.
        /// </summary>
        private void StretchHeaders(List<HeaderInfo> headers, double space, bool horizontal)
        {
            if (headers.Count == 0)
                return;
            
            double sameSize = space / headers.Count;
            double sumSize = 0;
            List<int> small = new List<int>(); 
            
            for (int i = 0; i < headers.Count ; i++)
            {
                if(horizontal){
                    if (headers[i].Width < sameSize) 
                        small.Add(i); 
                    else 
                        sumSize += headers[i].Width; 
                }else{
                    if (headers[i].Height < sameSize)
                        small.Add(i);
                    else
                        sumSize += headers[i].Height;
                }
            }
            if (small.Count > 0)
            {
                sameSize = (space - sumSize) / small.Count;
                double extraWidth = 0;
                double extraHeight = 0;
                for (int i = 0; i < headers.Count; i++)
                {
                    HeaderInfo header = headers[i];
                    if (small.Contains(i))
                    {
                        double extra = horizontal ? sameSize - header.Width : sameSize - header.Height;
                        if (horizontal)
                        {
                            extraWidth += extra;
                            header.Width = sameSize;
                            MakeSameWidth(header.X, header.Width, header.Children);
                            header.UpdateNext(extra, extraHeight);
                            header.UpdateParent(extra, extraHeight);
                        }
                        else
                        {
                            extraHeight += extra;
                            header.Height = sameSize;
                            MakeSameHeight(header.Y, header.Height, header.Children);
                            header.UpdateNext(extraWidth, extra);
                            header.UpdateParent(extraWidth, extra);
                        }
                    }
                }
            }
        }

        #endregion Rows

        /// <summary>
        /// A header counts as visible only when its Bound overlaps the viewport with a positive
        /// area. Children are examined only for visible, expanded headers. The result lists each
        /// parent before its descendants.
        /// </summary>
        private static List<HeaderInfo> GetVisibleHeaders(Rect viewport, IEnumerable<HeaderInfo> headers)
        {
            List<HeaderInfo> result = new List<HeaderInfo>();
            foreach (HeaderInfo header in headers)
            {
                Rect intersection = viewport;
                intersection.Intersect(header.Bound);
                if (!intersection.IsEmpty && intersection.Height > 0 && intersection.Width > 0)
                {
                    result.Add(header);
                    if (!header.IsCollapsed)
                    {
                        List<HeaderInfo> children = GetVisibleHeaders(viewport, header.Children);
                        if (children.Count > 0)
                            result.AddRange(children);
                    }
                }
            }
            return result;
        }

        private IntersectionData GetIntersectionData(MouseButtonEventArgs e)
        {
            // The pointer is converted to content-panel coordinates and shifted by the scroll
            // offsets, which matches the unscrolled Canvas positions of the cell views.
            GlobalPoint p = new GlobalPoint(e);
            Point a = p.GetPoint(contentPanel);
            a.X += contentPanel.HorizontalOffset;
            a.Y += contentPanel.VerticalOffset;

            // A zero-size rectangle at the point still intersects a cell whose bounds contain it
            // or touch it. A point on a shared border matches whichever cell comes first in child
            // order.
            Rect inter = new Rect(a, a); 
            CellInfoView intersectedCell = null;
            var cells = contentPanel.GetChildren<CellInfoView>();
            foreach(var cell in cells)
            {
                Rect r = inter;
                Rect cellRect = new Rect(Canvas.GetLeft(cell), Canvas.GetTop(cell), cell.Width, cell.Height);
                r.Intersect(cellRect);

                if(!r.IsEmpty)
                {
                    intersectedCell = cell;
                    break;
                }
            }
            if(intersectedCell != null)
            {
                return new IntersectionData()
                {
                    Row = intersectedCell.CellInfo.Row,
                    Column = intersectedCell.CellInfo.Column,
                    ComputedValue = intersectedCell.CellInfo.ComputedValue,
                    DataRowCount = intersectedCell.CellInfo.DataRowCount
                };
            }
            return null;
        }

        /// <summary>
        /// Finds the first rich cell view under the pointer, then returns the first RichCellItem
        /// descendant containing the global point. Only that first cell is searched, even if it has
        /// no matching item.
        /// </summary>
        private RichCellItem GetIntersectionItem(MouseButtonEventArgs e)
        {
            GlobalPoint p = new GlobalPoint(e);
            Point a = p.GetPoint(contentPanel);
            a.X += contentPanel.HorizontalOffset;
            a.Y += contentPanel.VerticalOffset;

            Rect inter = new Rect(a, a);
            CellInfoRichView intersectedCell = null;
            var cells = contentPanel.GetChildren<CellInfoRichView>();
            foreach (var cell in cells)
            {
                Rect r = inter;
                Rect cellRect = new Rect(Canvas.GetLeft(cell), Canvas.GetTop(cell), cell.Width, cell.Height);
                r.Intersect(cellRect);

                if (!r.IsEmpty)
                {
                    intersectedCell = cell;
                    foreach (var item in intersectedCell.GetVisualDescendants().OfType<RichCellItem>())
                    {
                        if (p.IsInside(item))
                        {
                            return item;
                        }
                    }
                    break;
                }
            }
            

            return null;
        }

        /// <summary>
        /// The change in this header's bound width is applied to the content extent, and the column
        /// strip is given the same width. Example: a collapse that shrinks a header from 300 to 80
        /// reduces the extent by 220.
        /// </summary>
        public void ToggleColumnHeader(HeaderInfo header)
        {
            Rect a = header.Bound;
            ToggleHeader(header);
            Rect b = header.Bound;

            double delta = b.Width - a.Width;

            contentPanel.Extent = new Size(contentPanel.ExtentWidth + delta, contentPanel.ExtentHeight);
            columnsPanel.Extent = new Size(contentPanel.ExtentWidth, columnsPanel.ExtentHeight);

            if (contentPanel.ScrollOwner == null)
            {
                columnsPanel.Width = columnsPanel.ExtentWidth;
                contentPanel.Width = contentPanel.ExtentWidth;
            }
            // Clearing the last area forces the Refresh to pass Render's equality check and
            // redraw.
            dirtyVisible = Rect.Empty;

            contentPanel.Refresh();
        }

        /// <summary>
        /// Row counterpart of ToggleColumnHeader. The bound's height change is applied to the
        /// content extent, and the row strip takes the new extent height.
        /// </summary>
        public void ToggleRowHeader(HeaderInfo header)
        {
            Rect a = header.Bound;
            ToggleHeader(header);
            Rect b = header.Bound;

            double delta = b.Height - a.Height;

            contentPanel.Extent = new Size(contentPanel.ExtentWidth, contentPanel.ExtentHeight + delta);
            rowsPanel.Extent = new Size(rowsPanel.ExtentWidth, contentPanel.ExtentHeight);

            if (contentPanel.ScrollOwner == null)
            {
                rowsPanel.Height = rowsPanel.ExtentHeight;
                contentPanel.Height = contentPanel.ExtentHeight;
            }

            dirtyVisible = Rect.Empty;

            contentPanel.Refresh();
        }
        /// <summary>
        /// Flips the cell detail of one row and remeasures it. Items are re-sized from scratch,
        /// with NaN meaning measure from content, unless UseValue mode fixes the item size.
        /// </summary>
        public void ToggleCells(HeaderInfo header)
        {
            // The size before toggling is kept so that the height change can be pushed to
            // neighbouring and parent headers and to the extents.
            Size a = new Size(header.Width, header.Height);
            header.AreCellsCollapsed = !header.AreCellsCollapsed;
            // Data must be non-null here. Cells are remeasured only for rows that have cells while
            // intersection data is shown.
            if (header.Cells.Count > 0 && Data.ShowIntersectionData)
            {
                IMeasureCell measureCell = new CellRichView();
                using (CellDeferHelper deferHelper = new CellDeferHelper(originCanvas, measureCell))
                {
                    foreach (CellInfo cell in header.Cells)
                    {
                        cell.ItemSizeMode = ItemSizeMode;
                        if (cell.ItemSizeMode == MatrixCellSizeMode.UseValue)
                        {
                            cell.ItemWidth = ItemWidth;
                            cell.ItemHeight = ItemHeight;
                        }
                        else
                        {
                            cell.ItemWidth = double.NaN;
                            cell.ItemHeight = double.NaN;
                        }
                        cell.ItemsPerRow = ItemsAcrossIntersection;
                        measureCell.SetCellData(cell);
                        cell.Height = measureCell.DesiredSize.Height;
                        cell.Width = measureCell.DesiredSize.Width;
                    }
                }
            }
            // The row is remeasured in place at its current X and Y. deltaH is positive when the
            // row shrinks. Example: 120 down to 80 gives deltaH 40, so both extents lose 40 and a
            // scrolled view moves up by 40.
            Size a1 = MeasureRow(header.X, header.Y, header);
            if (a1 != a)
            {
                double deltaH = a.Height - a1.Height;
                header.UpdateNext(0, -deltaH);
                header.UpdateParent(0, -deltaH);

                contentPanel.Extent = new Size(contentPanel.ExtentWidth, contentPanel.ExtentHeight - deltaH);
                rowsPanel.Extent = new Size(rowsPanel.ExtentWidth, rowsPanel.ExtentHeight - deltaH);

                if (contentPanel.ScrollOwner == null)
                {
                    rowsPanel.Height = rowsPanel.ExtentHeight;
                    contentPanel.Height = contentPanel.ExtentHeight;
                }

                contentPanel.Refresh();

                // Called directly rather than through the timer, so the new layout is drawn
                // immediately, regardless of Render's equality check.
                LazyRender(null, EventArgs.Empty);
                if (contentPanel.VerticalOffset > 0 && deltaH > 0)
                    contentPanel.SetVerticalOffset(contentPanel.VerticalOffset - deltaH);
            }
        }


        /// <summary>
        /// Height of each column-header level, indexed by Level and filled by MeasureMatrixOrigin.
        /// MeasureColumn sums its tail to extend shallow leaves.
        /// </summary>
        List<double> colsHeight;
        private void ToggleHeader(HeaderInfo header)
        {
            if (header.IsCollapsed)
                header.Expand();
            else
                header.Collapse();
        }


        /// <summary>
        /// The single CellHighlighter currently lit. HighlightCell clears it before picking a new
        /// one.
        /// </summary>
        CellHighlighter hightlightedCell;


        #region Public API

        /// <summary>
        /// Optional callbacks. The matching Show and Hide methods forward the dimension to them and
        /// do nothing when they are unset.
        /// </summary>
        public Action<DataDimension> ShowRowDimensionHandler
        {
            get;
            set;
        }

        public Action<DataDimension> HideRowDimensionHandler
        {
            get;
            set;
        }

        public Action<DataDimension> ShowColumnDimensionHandler
        {
            get;
            set;
        }

        public Action<DataDimension> HideColumnDimensionHandler
        {
            get;
            set;
        }

        public event IntersectionDataSelectedEventHandler IntersectionDataSelected;
        public event IntersectionItemSelectedEventHandler IntersectionItemSelected;

        public void ShowRowDimension(DataDimension dimension)
        {
            if (ShowRowDimensionHandler != null)
                ShowRowDimensionHandler(dimension);
        }

        public void HideRowDimension(DataDimension dimension)
        {
            if (HideRowDimensionHandler != null)
                HideRowDimensionHandler(dimension);
        }

        public void ShowColumnDimension(DataDimension dimension)
        {
            if (ShowColumnDimensionHandler != null)
                ShowColumnDimensionHandler(dimension);
        }

        public void HideColumnDimension(DataDimension dimension)
        {
            if (HideColumnDimensionHandler != null)
                HideColumnDimensionHandler(dimension);
        }

        #endregion Public API

        #region Properties

        /// <summary>
        /// These are plain properties with no change notification. A new value takes effect only at
        /// the next PreRender, ToggleCells or measure pass.
        /// </summary>
        public MatrixCellSizeMode ColumnSizeMode { get; set; }
        public MatrixCellSizeMode RowSizeMode { get; set; }

        public double MinimumColumnWidth { get; set; }
        public double MinimumRowHeight { get; set; }

        /// <summary>
        /// Used only in UseValue modes: as the column width floor and as the row height floor. A
        /// NaN value is replaced in PreRender.
        /// </summary>
        public double ColumnDesiredWidth { get; set; }
        public double RowDesiredHeight { get; set; }

        public MatrixCellSizeMode ItemSizeMode { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }
        public bool ShowRemoveControl { get; set; }

        /// <summary>
        /// Caps how many items a rich cell lays out per row. In Stretch item mode it also caps the
        /// cell width at that many item widths.
        /// </summary>
        public int ItemsAcrossIntersection { get; set; }

        #endregion Properties

        /// <summary>
        /// Exposes the current Data to consumers that ask for an Output provider.
        /// </summary>
        Output IProvider<Output>.GetProvidedStuff()
        {
            return this.Data;
        }

        ITableTemplateProvider IProvider<ITableTemplateProvider>.GetProvidedStuff()
        {
            return this;
        }

        #region ITableTemplateProvider Members

        /// <summary>
        /// Returns the intersection template only while Data is set and shows intersection data,
        /// and null otherwise. SummaryTemplate follows the same rule.
        /// </summary>
        TorveNor.Design.Report.Matrix.IntersectionTemplate.TableTemplate ITableTemplateProvider.Template
        {
            get 
            {
                if (Data != null && Data.ShowIntersectionData)
                {
                    return this.Data.IntersectionTemplate;
                }
                return null;
            }
        }

        TorveNor.Design.Report.Matrix.IntersectionTemplate.TableTemplate ITableTemplateProvider.SummaryTemplate
        {
            get
            {
                if (Data != null && Data.ShowIntersectionData)
                {
                    return this.Data.SummaryTemplate;
                }
                return null;
            }
        }

        #endregion
    }
}
