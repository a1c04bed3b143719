/*
 * Builds a C1Chart and shows it in the template part named "container", with one data series per
 * group in DataSource. UpdateChart creates the chart, grid and optional legend only while chart is
 * null, which is true at first and again after Unloaded; every call then reloads the data.
 * Subclasses shape the result through SetupChart, CreateDataSeries and SetupDataSeries. Each plot
 * element gets mouse handlers when it loads. Pressing and releasing on the same element opens
 * navigation or data browsing for its item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;

using C1.Silverlight.Chart;

using TorveNor.Design.Report;

using NorbeTix.UI.Utilities;
using NorbeTix.UI.Themes;

using ChartType = TorveNor.Design.Report.ChartType;

namespace NorbeTix.UI.Controls.Charting
{
	public abstract class C1BaseMultiSeriesChart : MultipleChartSeries
	{
		private ContentControl container = null;
		private Grid containedGrid = null;
		private C1Chart chart = null;
		/// <summary>
		/// Holds the plot element that took mouse capture on button down; every button up clears
		/// it.
		/// </summary>
		private PlotElement currentEl = null;
		
		public C1BaseMultiSeriesChart(ChartType chartType)
			: base()
		{
			chartInfo = TorveNor.Design.Report.ChartInfo.BuildChartInfo(chartType);
			ThemeManager.SetStyleKey(this, "Charts.C1BaseSingleSeriesChart");
			Unloaded += OnC1BaseMultiSeriesChartUnloaded;
		}

		/// <summary>
		/// Clearing the grid detaches the chart and legend. Nulling both fields makes the next
		/// UpdateChart build a new chart from the current settings.
		/// </summary>
		private void OnC1BaseMultiSeriesChartUnloaded(object sender, RoutedEventArgs e)
		{
			if (containedGrid != null) containedGrid.Children.Clear();

			chart = null;
			containedGrid = null;
		}
		
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			
			ContentControl newContainer = GetTemplateChild("container") as ContentControl;
			// Only a changed template part is handled. The old container is emptied first, because
			// the grid can have only one visual parent.
			if (container != newContainer)
			{
				if (container != null) container.Content = null;
				
				container = newContainer;
				
				if (container != null)
				{
					container.HorizontalContentAlignment = HorizontalAlignment.Stretch;
					container.VerticalContentAlignment = VerticalAlignment.Stretch;
					
					// A chart that already exists is placed in the new container at once;
					// otherwise placement waits for BuildChartElements.
					if (containedGrid != null || chart != null) UpdateChart();
				}
			}
		}
		
		public override void BuildChartElements()
		{
			base.BuildChartElements();
			
			UpdateChart();
		}

		private void UpdateChart()
		{
			// The chart, grid and legend are made once and kept until Unloaded; later calls only
			// place them and refill the data.
			if (chart == null)
			{
			    var grid = new Grid
			        {
			            HorizontalAlignment = HorizontalAlignment.Stretch,
			            VerticalAlignment = VerticalAlignment.Stretch,
			        };

			    chart = new C1Chart
			        {
			            HorizontalAlignment = HorizontalAlignment.Stretch,
			            VerticalAlignment = VerticalAlignment.Stretch,
			        };
				SetupChart(chart);
				
				Grid.SetColumn(chart, 0);
				Grid.SetRow(chart, 0);
				grid.Children.Add(chart);

                containedGrid = grid;

				// Without a legend, the grid keeps a single cell that holds only the chart.
				if (chartInfo.ChartLegendPosition != ChartLegendPosition.Off)
				{
					C1ChartLegend legend = new C1ChartLegend();
					legend.Chart = chart;
					legend.HorizontalAlignment = HorizontalAlignment.Stretch;
					legend.VerticalAlignment = VerticalAlignment.Top;
					
					int legendRow = 0;
					int legendColumn = 0;
					
					// Each position splits the grid 75 to 25 with star sizing. North puts the
					// chart in row 0 (75) and the legend in row 1 (25). South puts the legend in
					// row 0 (25) and moves the chart to row 1. West puts the legend in column 1
					// (25). East puts it in column 0 (25) and moves the chart to column 1. Any
					// other value leaves the legend over the chart in cell 0,0.
					switch (chartInfo.ChartLegendPosition)
					{
						case ChartLegendPosition.North:
							grid.RowDefinitions.Clear();
							grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(75, System.Windows.GridUnitType.Star) });
							grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, System.Windows.GridUnitType.Star) });
							legendRow = 1;
							break;

						case ChartLegendPosition.South:
							grid.RowDefinitions.Clear();
							grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, System.Windows.GridUnitType.Star) });
							grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(75, System.Windows.GridUnitType.Star) });
							
							Grid.SetRow(chart, 1);
							break;

						case ChartLegendPosition.West:
							grid.ColumnDefinitions.Clear();
							grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(75, System.Windows.GridUnitType.Star) });
							grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(25, System.Windows.GridUnitType.Star) });

							legendColumn = 1;
							break;

						case ChartLegendPosition.East:
							grid.ColumnDefinitions.Clear();
							grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(25, System.Windows.GridUnitType.Star) });
							grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(75, System.Windows.GridUnitType.Star) });
							
							Grid.SetColumn(chart, 1);
							break;
					}

                    // The legend scrolls vertically when it does not fit its cell. Horizontal
                    // scrolling is off, so the legend gets the cell's width.
                    var scroller = new ScrollViewer
                        {
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                            Content = legend,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Stretch,
                        };
                    Grid.SetRow(scroller, legendRow);
                    Grid.SetColumn(scroller, legendColumn);
                    ThemeManager.SetStyleKey(scroller, "TreeScrollViewer");

					grid.Children.Add(scroller);
				}
			}
			
			// The grid is placed when it exists, otherwise the chart alone. Without a container
			// nothing is placed, but the data are still loaded.
			if (containedGrid != null && container != null)
		    {
			    container.Content = containedGrid;
			}
			else if (chart != null && container != null)
		    {
			    container.Content = chart;
			}
			
			UpdateChartData();
		}

		private void UpdateChartData()
		{
			// Colors are reset here, before BuildInternalDataSource asks Host.GenerateColor for
			// group colors. They are reset again before chart.Data is set, since plot elements may
			// call GenerateColor while they load.
			Host.ResetColors();
			Dictionary<string, AggregatedDataItem[]> items = BuildInternalDataSource();
			
			// With no groups, the chart keeps whatever data it already had.
			if (items != null && items.Count > 0)
			{
				ChartData chartData = new ChartData();
				
				DataSeries[] datas = CreateDataSeries(items);
				foreach (DataSeries series in datas)
				{
					chartData.Children.Add(series);
					SetupDataSeries(series.Name, series);
					
					series.PlotElementLoaded += OnChartPlotElementLoaded;
					series.PlotElementUnloaded += OnChartPlotElementUnloaded;
					
					if (chartInfo.ShowTooltip)
					{
						// The template is parsed again for every series. It shows the Name of the
						// tooltip's data context.
						string tooltipTemplate = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                            xmlns:c1=""http://schemas.componentone.com/winfx/2006/xaml"">
                                                  <TextBlock>
                                                      <Run Text=""{Binding Path=Name}"" />
                                                  </TextBlock>
                                              </DataTemplate>";
		
						series.PointTooltipTemplate = XamlReader.Parse(tooltipTemplate) as DataTemplate;
					}
				}
				
				// Category names come only from the first group in dictionary order, one GetLabel
				// result per item, so all series are labelled by position. For example, a first
				// group A, B, Other gives the names A, B, Other.
				chartData.ItemNames = items.FirstOrDefault().Value.Select(i => GetLabel(i));
				
				Host.ResetColors();
				chart.Data = chartData;
			}
		}

		/// <summary>
		/// Makes one series per entry, in enumeration order, each named by its key.
		/// </summary>
		protected virtual DataSeries[] CreateDataSeries(Dictionary<string, AggregatedDataItem[]> items)
		{
			var dataSeries = new List<DataSeries>();

			foreach (KeyValuePair<string, AggregatedDataItem[]> pair in items)
			{
				dataSeries.Add(CreateDataSeries(pair.Key, pair.Value));
			}

			return dataSeries.ToArray();
		}
		
		protected virtual DataSeries CreateDataSeries(string name, IEnumerable<AggregatedDataItem> items)
		{
			return new DataSeries
				   {
					   ItemsSource = items,
					   ValueBinding = new Binding("Value"),
					   Name = name,
			       };
		}

		/// <summary>
		/// Fixed limits go on the Y axis and label rotation on the X axis.
		/// </summary>
		protected virtual void SetupChart(C1Chart chart)
		{
			if (ChartInfo.SetMinimum)
			{
				chart.View.AxisY.AutoMin = false;
				chart.View.AxisY.Min = (double)ChartInfo.MinimumBarsValue;
			}
			
			if (ChartInfo.SetMaximum)
			{
				chart.View.AxisY.AutoMax = false;
				chart.View.AxisY.Max = (double)ChartInfo.MaximumBarsValue;
			}
			
			if (ChartInfo.RotateLabels)
			{
				chart.View.AxisX.AnnoAngle = ChartInfo.RotateLabelsAngle;
			}
		}

		protected virtual void SetupDataSeries(string name, DataSeries series)
		{
		}

		protected virtual void OnChartPlotElementLoaded(object sender, EventArgs e)
		{
			PlotElement el = sender as PlotElement;
			
			if (el != null)
			{
				el.MouseLeftButtonDown += OnChartElementMouseLeftButtonDown;
				el.MouseLeftButtonUp += OnChartElementMouseLeftButtonUp;
				
				// Only points backed by an AggregatedDataItem get a fill and border; other points
				// keep the chart's own styling.
				AggregatedDataItem item = el.DataPoint.DataObject as AggregatedDataItem;
				if (item != null)
				{
					el.Fill = ColorUtilities.GetBrush(item.Color ?? Host.GenerateColor());

					// Pies and areas keep their default stroke. For other types, no border sets
					// the thickness to 0, and a border color sets the stroke; a border without a
					// color keeps the default stroke.
					if (ChartInfo != null && ChartInfo.ChartType != ChartType.Pies && ChartInfo.ChartType != ChartType.Areas)
					{
						if (!chartInfo.ElementsHaveBorder)
							el.StrokeThickness = 0;
						else if (chartInfo.ElementsBorderColor != null)
							el.Stroke = ColorUtilities.GetBrush(chartInfo.ElementsBorderColor);
					}
				}
			}
		}

		/// <summary>
		/// Removes the handlers added on load, so an unloaded element stops reporting clicks.
		/// </summary>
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
			PlotElement el = sender as PlotElement;
			// The element becomes current only if it took capture, so the button up still reaches
			// it after the pointer leaves.
			if (el != null && el.CaptureMouse())
			{
				currentEl = el;
				
				// A pressed pie slice is pulled out by 10 until the button is released.
				PieSlice slice = currentEl as PieSlice;
				if (slice != null)
				{
					slice.Offset = 10.0;
				}
			}
		}

		private void OnChartElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			PlotElement el = sender as PlotElement;
			// A release over any element other than the pressed one only clears currentEl.
			if (el != null && el == currentEl)
			{
				PieSlice slice = currentEl as PieSlice;
				if (slice != null)
				{
					slice.Offset = 0;
				}
				
				currentEl.ReleaseMouseCapture();
				// Selection happens only if the pointer is still over the element, so pressing and
				// then dragging off cancels the click.
				if (currentEl.IsInside(e))
				{
					AggregatedDataItem item = currentEl.DataPoint.DataObject as AggregatedDataItem;
					if (item != null)
						HandleSelection(item, e);
				}
			}
			
			currentEl = null;
		}
		
		/// <summary>
		/// A navigable item opens a menu at the point with two entries: Go to calls Host.NavigateTo
		/// and Browse calls Host.BrowseData. Any other item is browsed at once.
		/// </summary>
		protected void HandleSelection(AggregatedDataItem item, GlobalPoint point)
		{
			if (item.Navigable)
			{
				var menuItem = new[]
					{
						new ContextMenuItem(string.Format("Go to {0}", item.Label), i => Host.NavigateTo(item)),
						new ContextMenuItem(string.Format("Browse {0}", item.Label), i => Host.BrowseData(item))
					};
					
				ContextMenuView view = new ContextMenuView(menuItem) { AutoHideMenu = true, StickTo = point };
				view.Show();
			}
			else
			{
				Host.BrowseData(item);
			}
		}
		
		/// <summary>
		/// Copies each group's items into new AggregatedDataItem objects and gives each a color,
		/// optionally folding items outside the top count into an Other item. The source lists are
		/// left unchanged.
		/// </summary>
		protected Dictionary<string, AggregatedDataItem[]> BuildInternalDataSource()
		{
			var ret = new Dictionary<string, AggregatedDataItem[]>();
			Dictionary<string, AggregatedDataItem> c;

			foreach (KeyValuePair<string, List<AggregatedDataItem>> item in DataSource)
			{
				// we have to update the data items, as here we modify the collection
				// we need to build a new list
				// but we also need to keep the object references, as the other user interface is using them
				
				c = null;
				DesignerColor genericColor = null;
				
				// Folding applies only when the option is on and the group has more items than
				// GroupsOverXCount. With a count of 3, a group of 5 items is folded and a group of
				// 3 is not.
				if (ChartInfo.PutAnyGroupOverXIntoOtherCategory && ChartInfo.GroupsOverXCount < item.Value.Count)
				{
					c = ChartHost.FindNMaxElements(item.Value, ChartInfo.GroupsOverXCount);
				}
				
				List<AggregatedDataItem> list = new List<AggregatedDataItem>();
				double otherValue = 0D;
				
				foreach (AggregatedDataItem i in item.Value)
				{
					if (c != null && !c.ContainsKey(i.Label))
					{
						otherValue = otherValue + Convert.ToDouble(i.Value);
						continue;
					}
					
					AggregatedDataItem newItem = new AggregatedDataItem(i.Intersection, i.Label, i.Value, i.Format, i.Navigable);
					list.Add(newItem);
					
					// genericColor is set by the first copied item, from its own color or a
					// generated one. Items with a color keep it; items without one take
					// genericColor. For example, red, none, blue gives red, red, blue, and none,
					// green gives a generated color, then green.
					if (i.Color != null)
					{
						newItem.Color = genericColor != null ? i.Color : (genericColor = i.Color);
					}
					else
					{
						newItem.Color = genericColor ?? (genericColor = Host.GenerateColor());
					}
				}
				
				// Other is added only when the folded values sum above zero. It is not navigable
				// and takes the group's first color.
				if (otherValue > 0D)
				{
					list.Add(new AggregatedDataItem("Other", otherValue, false)
					                { Color = genericColor ?? (genericColor = Host.GenerateColor()) });
				}

				ret[item.Key] = list.ToArray();
			}
			
			return ret;
		}
	}
}
