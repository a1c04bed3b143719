/*
 * Provides a base for single-series charts drawn with a ComponentOne C1Chart placed in the
 * template part named "container". UpdateChart creates the chart, and a legend if one is wanted,
 * the first time it is needed. It then refills the chart from BuildInternalDataSource, which
 * copies the items, folds small groups into "Other" and gives every item a color. Derived classes
 * configure the chart and its series through SetupChart and SetupDataSeries, and may override
 * CreateDataSeries. A press and release on the same plot element counts as a click and goes to
 * HandleSelection. Unloading drops the chart, so the next build creates a new one.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using TorveNor.Design.Report;
using NorbeTix.UI.Utilities;
using System.Windows.Markup;
using C1.Silverlight.Chart;
using ChartType = TorveNor.Design.Report.ChartType;
using NorbeTix.UI.Themes;
using System.Windows.Data;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Charting
{


    /// <summary>
    /// Base class for all single series C1 charts.
    /// </summary>
    public abstract class C1BaseSingleSeriesChart : SingleSeriesChart
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1BaseSingleSeriesChart" /> class.
        /// </summary>
        /// <param name="chartType">Type of the chart.</param>
        public C1BaseSingleSeriesChart(ChartType chartType)
        {
            this.chartInfo = TorveNor.Design.Report.ChartInfo.BuildChartInfo(chartType);
            ThemeManager.SetStyleKey(this, "Charts.C1BaseSingleSeriesChart");
            this.Unloaded += this.OnC1BaseSingleSeriesChartUnloaded;
        }

        private void OnC1BaseSingleSeriesChartUnloaded(object sender, RoutedEventArgs e)
        {
            // The grid's children are emptied and both fields are set to null. The next
            // UpdateChart therefore builds a new chart and grid instead of reusing the old ones.
            if(this.containedGrid != null)
                this.containedGrid.Children.Clear();
            this.chart = null;
            this.containedGrid = null;
        }

        #region OnApplyTemplate
		/// <summary>
		/// Invoked whenever application code or internal processes (such as 
		/// a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
		/// In simplest terms, this means the method is called just before a UI element displays in an 
		/// application.
		/// </summary>
		public override void OnApplyTemplate()
		{
            base.OnApplyTemplate();

            var newContainer = this.GetTemplateChild("container") as ContentControl;
            // Work is done only when the template part actually changes. The old container's
            // content is cleared so the grid can be placed into the new container, because an
            // element can have only one visual parent.
            if(this.container != newContainer)
            {
                if(this.container != null)
                    this.container.Content = null;

                this.container = newContainer;
                if (this.container != null)
                {
                    this.container.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                    this.container.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
                    // If BuildChartElements ran before the template was applied, the chart already
                    // exists and only needs to be attached to the new container.
                    if (this.containedGrid != null || this.chart != null)
                        UpdateChart();
                }
            }
		}
        #endregion

        #region BuildChartElements
		/// <summary>
		/// Builds the chart elements based on the specified <see cref="P:NorbeTix.UI.Controls.Charting.ChartControl.ChartInfo"/> 
		/// for this chart.
		/// </summary>
        public override void BuildChartElements()
        {
            base.BuildChartElements();            
            this.UpdateChart();
            
        }
		#endregion

        /// <summary>
        /// The chart, grid and legend are built only while chart is null, so the legend layout is
        /// fixed at first build. Later changes to ChartLegendPosition take effect only after
        /// unloading resets the chart. Data is refreshed on every call.
        /// </summary>
        private void UpdateChart()
        {
            if (this.chart == null)
            {
                var grid = new Grid();
                grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                grid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                this.chart = new C1Chart();
                this.chart.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                this.chart.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                this.SetupChart(this.chart);

                Grid.SetColumn(this.chart, 0);
                Grid.SetRow(this.chart, 0);
                grid.Children.Add(this.chart);

                this.containedGrid = grid;

                // South gives rows of 75* and 25* with the legend in row 1, and North swaps them
                // so the chart moves to row 1. East and West do the same with columns. Any other
                // position that is not Off leaves the legend in cell 0,0 together with the chart.
                if (this.chartInfo.ChartLegendPosition != ChartLegendPosition.Off)
                {
                    // create legend.
                    var legend = new C1ChartLegend();
                    legend.Chart = this.chart;
                    legend.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    legend.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                    int legendRow = 0, legendColumn = 0;
                    if (this.chartInfo.ChartLegendPosition == ChartLegendPosition.South)
                    {
                        grid.RowDefinitions.Clear();
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(75, System.Windows.GridUnitType.Star) });
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, System.Windows.GridUnitType.Star) });
                        legendRow = 1;
                    }
                    else if (this.chartInfo.ChartLegendPosition == ChartLegendPosition.North)
                    {                        
                        grid.RowDefinitions.Clear();
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, System.Windows.GridUnitType.Star) });
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(75, System.Windows.GridUnitType.Star) });
                        Grid.SetRow(this.chart, 1);
                    }
                    else if (this.chartInfo.ChartLegendPosition == ChartLegendPosition.East)
                    {
                        grid.ColumnDefinitions.Clear();
                        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(75, System.Windows.GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(25, System.Windows.GridUnitType.Star) });
                        legendColumn = 1;
                    }
                    else if (this.chartInfo.ChartLegendPosition == ChartLegendPosition.West)
                    {
                        grid.ColumnDefinitions.Clear();
                        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(25, System.Windows.GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(75, System.Windows.GridUnitType.Star) });
                        Grid.SetColumn(this.chart, 1);
                    }
                    // The legend sits in a vertically scrolling viewer, so a long legend scrolls
                    // inside its 25% share instead of growing the grid.
                    var sv = new ScrollViewer();
                    sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    sv.Content = legend;
                    sv.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    sv.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    Grid.SetRow(sv, legendRow);
                    Grid.SetColumn(sv, legendColumn);

                    Themes.ThemeManager.SetStyleKey(sv, "TreeScrollViewer");
                    grid.Children.Add(sv);
                }
            }

            // Nothing is attached while the container is missing. OnApplyTemplate attaches the
            // grid once the part exists.
            if (this.containedGrid != null && this.container != null)
            {
                this.container.Content = this.containedGrid;
            }
            else if(this.chart != null && this.container != null)
            {
                this.container.Content = this.chart;
            }

            this.UpdateChartData();
        }

        #region UpdateChartData
		/// <summary>
		/// Updates the chart data.
		/// </summary>
		private void UpdateChartData()
		{
            if (this.chart == null)
                return;

            // Colors are reset before BuildInternalDataSource asks the host for new colors, so
            // generated colors start from the host's reset state on each refresh.
            this.Host.ResetColors();
            var chartData = new ChartData();

            var source = this.BuildInternalDataSource();

            // With an empty source, the chart receives a ChartData with no series and an empty
            // palette.
            if (source != null && source.Count > 0)
            {
                chartData.Children.Add(CreateDataSeries(source));
                this.SetupDataSeries(chartData.Children[0]);
                // These handlers connect each plot element to the click handling. The Unloaded
                // handler removes the mouse subscriptions that the Loaded handler adds.
                chartData.Children[0].PlotElementLoaded += this.OnChartPlotElementLoaded;
                chartData.Children[0].PlotElementUnloaded += this.OnChartPlotElementUnloaded;

                if (this.chartInfo.ShowTooltip)
                {
                    var pointTooltip =
@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                        xmlns:c1=""http://schemas.componentone.com/winfx/2006/xaml"">
                                              <TextBlock>
                                                  <Run Text=""{Binding Path=Name}"" />
                                              </TextBlock>
                                          </DataTemplate>";
                    // The tooltip is parsed from XAML text at runtime, and it shows each point's
                    // Name binding.
                    chartData.Children[0].PointTooltipTemplate = XamlReader.Parse(pointTooltip) as DataTemplate;
                }
                chartData.ItemNames = source.Select(i => i.Label);

                this.Host.ResetColors();
            }

            /* 
             * For whatever reason, C1 decided to not assign any kind of legend entry to series, and instead assigns a custom palette to the chart.
             * We NEED the colors in the legend, so we need to build the palette. if we don't build this, the colors in the legend will be random
             * and not match the pie.
             */
            this.chart.Data = chartData;
            // Brushes follow the order of source, so entry n of the palette matches data point n.
            // An item that still has no color is given a generated one and keeps it.
            this.chart.CustomPalette = source.Select(i => DesignerColorUtilities.ConvertToBrush(i.Color ?? (i.Color = this.Host.GenerateColor())));
		}
        #endregion

        protected abstract void SetupChart(C1.Silverlight.Chart.C1Chart chart);

        protected abstract void SetupDataSeries(DataSeries series);

        /// <summary>
        /// The default series binds only the item's Value. Derived charts may override this to add
        /// more bindings.
        /// </summary>
        protected virtual DataSeries CreateDataSeries(List<AggregatedDataItem> items)
        {
            return new DataSeries()
            {
                ItemsSource = items,
                ValueBinding = new Binding("Value"),
            };
        }
        
        protected virtual void OnChartPlotElementLoaded(object sender, EventArgs e)
        {
            PlotElement el = sender as PlotElement;
            if (el != null)
            {
                el.MouseLeftButtonDown += OnChartElementMouseLeftButtonDown;
                el.MouseLeftButtonUp += OnChartElementMouseLeftButtonUp;
                
                var dataItem = el.DataPoint.DataObject as AggregatedDataItem;
                if (dataItem != null)
                {
                    // The fill uses the same item color that went into CustomPalette, so the
                    // slices or bars match the legend.
                    el.Fill = ColorUtilities.GetBrush(dataItem.Color ?? this.Host.GenerateColor());
                }
                // With borders off, the stroke thickness is set to zero. With borders on, the
                // stroke changes only if a border color is given, and the default stroke is kept
                // otherwise.
                if (!this.chartInfo.ElementsHaveBorder)
                    el.StrokeThickness = 0.0;
                else if(this.chartInfo.ElementsBorderColor != null)
                    el.Stroke = ColorUtilities.GetBrush(this.chartInfo.ElementsBorderColor);
            }
        }

        private void OnChartPlotElementUnloaded(object sender, EventArgs e)
        {
            PlotElement el = sender as PlotElement;
            if (el != null)
            {
                el.MouseLeftButtonDown -= OnChartElementMouseLeftButtonDown;
                el.MouseLeftButtonUp -= OnChartElementMouseLeftButtonUp;
            }
        }

        private void OnChartElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var el = sender as PlotElement;
            if (el != null)
            {
                // Capturing the mouse makes sure the matching button-up reaches this element even
                // if the pointer has left it. A press that fails to capture is ignored.
                if (el.CaptureMouse())
                {
                    currentEl = el;

                    // A pressed pie slice is pulled out by 10 as visual feedback, and the
                    // button-up handler sets it back to 0.
                    if (currentEl is PieSlice)
                    {
                        ((PieSlice)currentEl).Offset = 10;
                    }
                }
            }
        }

        private void OnChartElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var el = sender as PlotElement;
            // Only the element that captured the press is handled, so a release that started on
            // another element does nothing.
            if (el != null && el == currentEl)
            {
                if (currentEl is PieSlice)
                {
                    ((PieSlice)currentEl).Offset = 0;
                }
                currentEl.ReleaseMouseCapture();

                // The click counts only if the button is released over the element that was
                // pressed. Dragging off the element cancels the selection.
                if (currentEl.IsInside(e))
                {
                    var dataItem = currentEl.DataPoint.DataObject as AggregatedDataItem;
                    if (dataItem != null)
                        this.HandleSelection(dataItem, e);
                }
                currentEl = null;
            }
        }

        protected void HandleSelection(AggregatedDataItem item, GlobalPoint point)            
        {
            // Chart items are copies made in BuildInternalDataSource without Intersection, so the
            // matching original is looked up by label. An "Other" label with no match would leave
            // item null, and then the click is ignored.
            if (item.Intersection == null)
                item = this.DataSource.FirstOrDefault(i => i.Label == item.Label);
            if (item == null)
                return;

            if (item.Navigable)
            {
                ContextMenuItem[] items =
                    {
                        new ContextMenuItem(string.Format("Go to {0}", item.Label), (i) => {this.Host.NavigateTo(item);}),
                        new ContextMenuItem(string.Format("Browse {0}", item.Label), (i) => {this.Host.BrowseData(item);}),
                     };
                ContextMenuView menuView = new ContextMenuView(items);
                menuView.AutoHideMenu = true;
                // The menu is anchored at the click point rather than at a plot element.
                menuView.StickTo = point;
                menuView.Show();
            }
            else
            {
                this.Host.BrowseData(item);
            }
        }

        /// <summary>
        /// Each kept item is copied with only its label, value and navigable flag. The copy keeps
        /// the original's color if it has one and otherwise gets a newly generated color, in source
        /// order. For example, with values 10, 8, 5, 2 and 1, a count of 3, and the first three
        /// labels returned, the result holds three copies plus "Other" = 3, which takes the last
        /// generated color.
        /// </summary>
        protected System.Collections.Generic.List<AggregatedDataItem> BuildInternalDataSource()
        {
            Dictionary<string, AggregatedDataItem> biggest = null;
            // Grouping happens only when there are more items than GroupsOverXCount, and kept
            // items are matched by label.
            if (this.ChartInfo.PutAnyGroupOverXIntoOtherCategory && this.ChartInfo.GroupsOverXCount < this.DataSource.Count)
            {
                biggest = ChartHost.FindNMaxElements(this.DataSource, this.ChartInfo.GroupsOverXCount);
            }

            var source = new System.Collections.Generic.List<AggregatedDataItem>();
            double otherCategory = 0;
            foreach (var item in this.DataSource)
            {
                if (biggest != null && !biggest.ContainsKey(item.Label))
                {
                    otherCategory += Convert.ToDouble(item.Value);
                    continue;
                }

                var newItem = new AggregatedDataItem(item.Label, item.Value, item.Navigable);

                source.Add(newItem);

                if (item.Color != null)
                    newItem.Color = item.Color;
                else
                    newItem.Color = this.Host.GenerateColor();
            }

            // "Other" is added only when the folded sum is positive. It is not navigable, so
            // HandleSelection looks up a DataSource item with the same label.
            if (otherCategory > 0)
            {                
                source.Add(new AggregatedDataItem("Other", otherCategory, false) { Color = this.Host.GenerateColor() });
            }

            return source;
        }

        /// <summary>
        /// Holds the pressed plot element between mouse down and mouse up. It is null when no press
        /// is in progress.
        /// </summary>
        private C1.Silverlight.Chart.PlotElement currentEl = null;
        /// <summary>
        /// This is the template part the chart is shown in. It is replaced in OnApplyTemplate.
        /// </summary>
        private System.Windows.Controls.ContentControl container = null;
        /// <summary>
        /// The grid holding the chart and its optional legend. It is the content given to the
        /// container.
        /// </summary>
        private System.Windows.Controls.Grid containedGrid = null;
        private C1.Silverlight.Chart.C1Chart chart = null;
    }
   
}
