using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls.Charting.SampleData;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Services.ContextData;

namespace NorbeTix.UI.Controls.Charting
{
	/// <summary>
	/// A host that would display a chart
	/// </summary>
	public class ChartHost : Control, INotifyPropertyChanged
	{
		private static readonly Dictionary<ChartType, string> knownCharts = new Dictionary<ChartType, string>
		{
			{ ChartType.Areas, "Areas" },
			{ ChartType.Bars, "Bars" },
			{ ChartType.Bubbles, "Bubbles" },
			{ ChartType.Bullet, "Bullet" },
			{ ChartType.Columns, "Columns" },
			{ ChartType.Counter, "Counter" },
			{ ChartType.Counters, "Counters" },
			{ ChartType.Dots, "Dots" },
			{ ChartType.Gauges, "Gauge" },
			{ ChartType.Lines, "Lines" },
			{ ChartType.MixedBars, "Mixed Bars" },
			{ ChartType.Pies, "Pie" },
			{ ChartType.Ring, "Ring" },
			{ ChartType.SimpleBars, "Simple Bars" },
			{ ChartType.StackedBars, "Stacked Bars" },
			{ ChartType.WinLossBars, "Win Loss Bars" },
		};

		/// <summary>
		/// Gets all charts supported by this chart host
		/// </summary>
		public static Dictionary<ChartType, string> KnownCharts
		{
			get { return knownCharts; }
		}

		private IChart chart = null;
		/// <summary>
		/// A property that would store <see cref="ChartType"/> for this host
		/// </summary>
		public ChartType ChartType
		{
			get { return this.chartType; }
			set
			{
				if (this.chartType != value)
				{
					this.chartType = value;
					// The rebuild in UpdateChartArea takes the type from ChartInfo, so it carries the new one.
					if (this.chart != null)
						this.chart.ChartInfo.ChartType = value;
					this.UpdateChartArea();
				}
			}
		}

		private ChartType chartType;
		/// <summary>
		/// A property that would store <see cref="ChartInfo"/> to be used by the host
		/// </summary>
		public ChartInfo ChartInfo
		{
			get
			{
				// This returns a fresh default when no chart exists, so callers never see null.
				// Changes made to that default object are not kept.
				return this.chart == null ? new ChartInfo() : this.chart.ChartInfo;
			}
			set
			{
				if (value == null)
					return;
				// With no chart yet, the chart kind comes from the incoming ChartInfo instead of
				// the ChartType property. The backing field is assigned directly to avoid the
				// setter's rebuild.
				if (this.chart == null)
				{
					this.chartType = value.ChartType;
					this.chart = this.BuildChart();
				}
				this.chart.ChartInfo = value;
				this.PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs("ChartInfo"));
			}
		}

		/// <summary>
		/// A getter property that would return the current underlying chart
		/// </summary>
		public IChart Chart
		{
			get { return this.chart; }
		}

		/// <summary>
		/// Breadcrumbs collection, pointing to the current point in the drilldown path
		/// </summary>
		private List<string> path;

		/// <summary>
		/// The underlying chart source, could be null if .Setup(IEnumerable)
		/// is used to provide a collection
		/// </summary>
		private ChartSource chartSource;

		/// <summary>
		/// Stores a collection of AggregatedDataItem that represent 
		/// the current chart drilldown data
		/// </summary>
		private List<AggregatedDataItem> itemsSource;

		private Grid chartArea;
		private Button showDataButton;
		private WrapPanel breadcrumbsPanel;

		private List<DesignerColor> colors = new List<DesignerColor>()
		{
			new DesignerColor(){ ColorName = "#659CD2" ,Type = ThemeGradientType.SolidColor , Opacity = 1 },
			new DesignerColor(){ ColorName = "#C45F41" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#FFCF2D" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#8AC153" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#A9A3BD" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#B1A1B1" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#9DC2B3" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#B5B5B5" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#98C1DC" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#C1C0AE" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#ADBDC0" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#2F8CE2" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#DCDCDC" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#F4F4F4" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#F4F4F4" ,Type = ThemeGradientType.SolidColor, Opacity = 1 },
			new DesignerColor(){ ColorName = "#A3A3A3" ,Type = ThemeGradientType.SolidColor, Opacity = 1 }
		};

		private bool hideNoDataMessage = false;

		private Action<IntersectionData> browseDataAction;

		/// <summary>
		/// Gets or sets a break down action that could be invoked
		/// by each chart to get the item's underlying source
		/// </summary>
		public Action<IntersectionData> BrowseDataAction
		{
            get => this.browseDataAction;
            set => this.browseDataAction = value;
        }

		public bool HideNoDataMessage
		{
			get
			{
				return hideNoDataMessage;
			}
			set
			{
				hideNoDataMessage = value;
				PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs("HideNoDataMessage"));
			}
		}

		/// <summary>
		/// Constructs a ChartHost
		/// </summary>
		public ChartHost()
		{
			ThemeManager.SetStyleKey(this, "Charts.ChartHost");
		}

		/// <summary>
		/// An event to notify subscribers of property changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#region Universal color View

		private int? currentIndex = null;

		/// <summary>
		/// Generates a new color in an iterative pattern. Always returns a different color than
		/// the last generated color. After all pre-defined colors have been exhausted, the sequence
		/// starts over from the first color.
		/// </summary>
		/// <returns></returns>
		public DesignerColor GenerateColor()
		{
			// Start at the beginning, loop to accommodate reseting index.
			this.currentIndex = this.GetIndexOfNextSuitableDesignerColor(this.currentIndex ?? -1);

			return this.colors[this.currentIndex.Value];
		}

		/// <summary>
		/// Each call continues the shared palette sequence, so consecutive calls do not restart at
		/// the first color. Use ResetColors for that.
		/// </summary>
		public DesignerColor[] GenerateColors(int count)
		{
			DesignerColor[] designerColors = new DesignerColor[count];

			for (int i = 0; i < count; i++)
				designerColors[i] = this.GenerateColor();

			return designerColors;
		}

		public Brush GenerateBrush()
		{
			DesignerColor nextColor = this.GenerateColor();

			return nextColor.GetBrush();
		}

		/// <summary>
		/// Gets the index of a color in the list of default colors that is not the same as the color
		/// at <paramref name="startIndex"/>.
		/// </summary>
		private int? GetIndexOfNextSuitableDesignerColor(int startIndex)
		{
			int index = startIndex;

			// Advance the index, wrapping around the list of colors, until it differs from the starting index.
			do
			{
				// The modulo wraps the index around the palette. Starting from -1 always gives
				// index 0 first. With a single-color palette this loop would never end, because
				// the index always comes back to its start.
				index = (index + 1) % this.colors.Count;
			}
			while (startIndex == index);

			return index;
		}

		internal void ResetColors()
		{
			this.currentIndex = null;
		}

		#endregion

		#region UI Logic

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this.chartArea = (Grid)this.GetTemplateChild("ChartArea");

			// The old handler is detached before the template child is replaced, so reapplying the
			// template does not leave a duplicate click subscription.
			if (this.showDataButton != null)
				this.showDataButton.Click -= this.OnShowDataButtonClick;

			this.showDataButton = (Button)this.GetTemplateChild("ShowDataButton");

			if (this.showDataButton != null)
				this.showDataButton.Click += this.OnShowDataButtonClick;

			this.breadcrumbsPanel = (WrapPanel)this.GetTemplateChild("breadcrumbsPanel");

			this.UpdateChartArea();
		}

		public void ShowSampleChart()
		{
			this.itemsSource = new List<AggregatedDataItem>(new SampleCollection());
			this.UpdateChartArea();
		}

		/// <summary>
		/// Setups the <see cref="ChartHost"/> to use external source.
		/// Does not update the presentation, call <see cref="DrawChart"/> to explicitly
		/// get the underlying data, and update the chart
		/// </summary>
		/// <param name="chartSource">The source to get chart data points from</param>
		public void Setup(ChartSource chartSource)
		{
			this.chartSource = chartSource;
			this.path = new List<string>();
		}

		public void Setup(int count)
		{
			List<AggregatedDataItem> totalOnlyDataSource = new List<AggregatedDataItem>()
			{
				new AggregatedDataItem("Total", count, false)
			};

			this.Setup(totalOnlyDataSource);
		}

		/// <summary>
		/// Setups the <see cref="ChartHost"/> to display the specified collection.
		/// Does not update the presentation, call <see cref="DrawChart"/> to explicitly
		/// update the chart
		/// </summary>
		/// <param name="items">Items to plot on the chart</param>
		public void Setup(IEnumerable<AggregatedDataItem> items)
		{
			// The items are copied into a new list, so later changes to the caller's collection do
			// not affect the chart.
			this.itemsSource = new List<AggregatedDataItem>(items);
		}

		public void ResetChartData()
		{
			this.itemsSource = null;
			// path exists only after Setup(ChartSource) has been called.
			if (this.path != null)
				this.path.Clear();
			this.UpdateChartArea();
		}

		/// <summary>
		/// A property that indicates if the underlying chart has a valid data source.
		/// E.g. if there is enough data to plot
		/// </summary>
		public bool HasDataSource
		{
			get
			{
				return this.chart != null && this.chart.HasData;
			}
		}

		/// <summary>
		/// Generates the DB-ready concatonated string of the current chart
		/// drilldown path
		/// </summary>
		/// <returns></returns>
		public string GetChartPath()
		{
			return this.path.Count > 0 ? string.Join("\\", this.path) : null;
		}

		/// <summary>
		/// Sets the underlying chart to redraw the chart data, and update the UI accordingly
		/// </summary>
		public void DrawChart()
		{
			this.UpdateChartArea();
		}

		/// <summary>
		/// Assigns series colors from the UseUserDefinedColors and UserDefinedColors properties,
		/// or otherwise from the color of the matching field definition
		/// </summary>
		private void UpdateSourceColors(IEnumerable<AggregatedDataItem> source)
		{
			DataPair[] colorPairs = new DataPair[] { };

			if (this.ChartInfo.UseUserDefinedColors && this.ChartInfo.UserDefinedColors != null)
				colorPairs = this.ChartInfo.UserDefinedColors;

			foreach (AggregatedDataItem item in source)
			{
				// User-defined colors match by label text, and the first pair with that name wins.
				DataPair pair = colorPairs.FirstOrDefault(p => p.Name == item.Label.ToString());

				if (pair != null)
				{
					item.Color = pair.OutputValue as DesignerColor;
					item.UseCustomColor = true;
				}
				else
				{
					if (item.Intersection == null || this.chartSource == null) continue;

					SubCalcFieldDefinition field = null;

					// This dereferences chartSource, so items with an Intersection only get their
					// colors when a ChartSource was set up.
					if (this.chartSource.UseRow)
					{
						if (item.Intersection.Row != null)
							field = this.ChartInfo.FieldsDefinition.FirstOrDefault(f => f.OutputName == item.Intersection.Row.Name);
					}
					else
					{
						if (item.Intersection.Column != null)
							field = this.ChartInfo.FieldsDefinition.FirstOrDefault(f => f.OutputName == item.Intersection.Column.Name);
					}

					if (field != null)
						item.Color = field.Color;
				}
			}
		}

		/// <summary>
		/// Updates the UI of the control to reflect the underlying chart
		/// Should be called after properties that affect chart output are changed
		/// </summary>
		private void UpdateChartArea()
		{
			if (this.chartArea == null)
				return;

			this.chartArea.Children.Clear();

			// The existing chart is dropped and rebuilt through the ChartInfo setter, which
			// creates a chart for the ChartInfo's chart type, which the ChartType setter has updated.
			// This is how a ChartType change takes effect, because BuildChart only runs when chart is null.
			if (this.chart != null)
			{
				// Reset the chart so it will be re-built. Setting this here so that many of the single series
				// charts don't have to worry about adding this code.
				ChartInfo info = this.ChartInfo;
				this.chart = null;
				// This must stay after the null assignment. With chart still set, the setter would
				// only reassign ChartInfo and never rebuild.
				this.ChartInfo = info;
			}

			if (this.chart != null)
			{
				List<string> validFields = new List<string>(this.ChartInfo.FieldsDefinition.Select(item => item.OutputName));

				Dictionary<string, List<AggregatedDataItem>> data = new Dictionary<string, List<AggregatedDataItem>>();

				if (this.chartSource != null)
				{
					// The drilldown path narrows the data. chartSource is set only by
					// Setup(ChartSource), which also creates path, so in this branch path is not
					// null.
					data = this.chartSource.GetItems(this.path, validFields);
				}
				else
				{
					if (this.itemsSource != null)
						data.Add("Design data", this.itemsSource);
				}

				// Single-series charts get only the first series from the dictionary. Every other
				// chart must implement IChartSeries, or the cast in the else branch throws.
				if (this.chart is IChartSingleSeries)
				{
					string key = data.Keys.FirstOrDefault();

					if (string.IsNullOrWhiteSpace(key)) // In case the key is null or white space, none of the data will be graphed, so just getting first value.
						key = data.Keys.FirstOrDefault();

					// An empty dictionary gives an empty list, so single-series charts always
					// receive a non-null source.
					List<AggregatedDataItem> source = data.Count > 0 ? data[key] : new List<AggregatedDataItem>();

					this.UpdateSourceColors(source);

					((IChartSingleSeries)this.chart).DataSource = source;
				}
				else
				{
					foreach (var source in data.Values)
					{
						this.UpdateSourceColors(source);
					}

					((IChartSeries)this.chart).DataSource = data;
				}

				this.chart.Show(this.chartArea);
			}

			this.PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs("HasDataSource"));
		}

		/// <summary>
		/// Updates the line of the bottom of the chart (current path of drilldown) to
		/// refelect the current drilldown path
		/// </summary>
		private void UpdateBreadcrumbs()
		{
			if (this.breadcrumbsPanel == null)
				return;

			this.breadcrumbsPanel.Children.Clear();

			// The trail is hidden at the top level. Otherwise it starts with a fixed "Chart" root
			// ahead of the drilled labels.
			if (this.path.Count == 0)
				return;

			string[] labelsArray = new string[] { "Chart" }.Concat(this.path.ToArray()).ToArray();

			for(int i = 0; i < labelsArray.Length; i++)
			{
				var labelText = labelsArray[i];

				if (this.breadcrumbsPanel.Children.Count > 0)
					this.breadcrumbsPanel.Children.Add(new TextBlock()
					{
						Text = "/",
						Margin = new Thickness(5, 0, 5, 0)
					});

				if (i == labelsArray.Length - 1)
				{
					this.breadcrumbsPanel.Children.Add(new TextBlock()
					{
						Text = labelText,
						Margin = new Thickness(0)
					});
				}
				else
				{
					Button hyperlink = new Button()
					{
						Content = labelText,
						Margin = new Thickness(0)
					};

					this.breadcrumbsPanel.Children.Add(hyperlink);

					// The tag holds the label's position in the trail, where 0 is the root.
					// Passing i to NavigateBack keeps the first i path entries, so it shows the
					// level of label i.
					hyperlink.Tag = i;
					hyperlink.Click += (s, a) =>
					{
						this.NavigateBack((int)((Control)s).Tag);
					};
				}
			}
		}

		#endregion

		private IChart BuildChart()
		{
			if (this.ChartType == ChartType.Bullet)
				return new BulletsChart() { Host = this };
			else if (this.ChartType == ChartType.Gauges)
				return new GaugeChart() { Host = this };
			else if (this.ChartType == ChartType.WinLossBars)
				return new WinLooseBars() { Host = this };
			else if (this.ChartType == ChartType.Counter)
				return new CounterChart() { Host = this };
			else if (this.ChartType == ChartType.Counters)
				return new CountersChart() { Host = this };
			else if (this.ChartType == ChartType.Pies)
				return new PieChart(false) { Host = this };
			else if (this.ChartType == ChartType.Ring)
				return new PieChart(true) { Host = this };
			else if (this.ChartType == ChartType.Bars || this.ChartType == ChartType.MixedBars || this.ChartType == ChartType.SimpleBars)
				return new BarsChart(false) { Host = this };
			else if (this.ChartType == ChartType.StackedBars)
				return new BarsChart(true) { Host = this };
			else if (this.ChartType == ChartType.Columns)
				return new ColumnsChart() { Host = this };
			else if (this.ChartType == ChartType.Lines)
				return new LinesChart() { Host = this };
			else if (this.ChartType == ChartType.Dots)
				return new PointsChart() { Host = this };
			else if (this.ChartType == ChartType.Bubbles)
				return new BubblesChart() { Host = this };
			else if (this.ChartType == ChartType.Areas)
				return new AreasChart() { Host = this };
			else
				return new ToolkitChart() { Host = this, ChartType = this.ChartType };
		}

		#region User Events

		internal void BrowseData(AggregatedDataItem item)
		{
			if (this.BrowseDataAction == null)
				return;

			this.BrowseDataAction(item.Intersection);
		}

		internal void NavigateTo(AggregatedDataItem item)
		{
			// Each drilldown appends the clicked label. GetChartPath joins these labels with
			// backslashes, so ["A","B"] becomes "A\B", and an empty path gives null.
			this.path.Add(item.Label);

			this.UpdateBreadcrumbs();
			this.UpdateChartArea();
		}

		internal void NavigateBack(int index)
		{
			// An index of 0, or any index out of range, clears the whole path and returns to the
			// root.
			if (index > 0 && index < this.path.Count)
				this.path = this.path.GetRange(0, index);
			else
				this.path.Clear();

			this.UpdateBreadcrumbs();
			this.UpdateChartArea();
		}

		private void OnShowDataButtonClick(object sender, RoutedEventArgs e)
		{
			// Passing null asks for the data without a specific intersection, unlike BrowseData,
			// which passes the item's intersection.
			if (this.browseDataAction != null)
				this.browseDataAction(null);
		}

		#endregion

		public static bool DoesChartSupportsMultipleSeries(ChartType chartType)
		{
			return chartType == ChartType.Areas
				|| chartType == ChartType.Columns
				|| chartType == ChartType.Bubbles
				|| chartType == ChartType.Bars
				|| chartType == ChartType.Dots
				|| chartType == ChartType.Lines
				|| chartType == ChartType.StackedBars;
		}


		/// <summary>
		/// Returns up to n items with the largest values, keyed by label and ignoring case. Both
		/// source.Count and n being zero returns an empty result. With source values 5,1,9,3 and n
		/// = 2, the first two seed {5,1} with 1 as the minimum. The 9 replaces 1, the new minimum
		/// becomes 5, and the 3 is then ignored, giving {5,9}.
		/// </summary>
		public static Dictionary<string, AggregatedDataItem> FindNMaxElements(IList<AggregatedDataItem> source, int n)
		{
			var result = new Dictionary<string, AggregatedDataItem>(StringComparer.OrdinalIgnoreCase);

			if (source.Count <= n)
			{
				foreach (var item in source)
					result.Add(item.Label, item);
			}
			else
			{
				// Seeding from the first item is valid because the Take(n) loop below visits it
				// again, so the tracked minimum always names an item in the result when n is at
				// least one.
				var minElementLabel = source.First().Label;
				var minElementValue = Convert.ToDouble(source.First().Value);

				foreach (AggregatedDataItem item in source.Take(n))
				{
					result.Add(item.Label, item);

					double val = Convert.ToDouble(item.Value);

					if (val < minElementValue)
					{
						minElementValue = val;
						minElementLabel = item.Label;
					}
				}

				foreach (AggregatedDataItem item in source.Skip(n))
				{
					var currentItemValue = Convert.ToDouble(item.Value);

					// Equal values do not replace, so on ties the earlier item stays in the
					// result.
					if (currentItemValue > minElementValue)
					{
						// Remove must come before Add, so the result never holds more than n
						// entries between swaps.
						result.Remove(minElementLabel);
						// Labels are dictionary keys, so a label that is already present, in any
						// letter case, throws here and in the seeding loops.
						result.Add(item.Label, item);

						// After a swap the minimum is found again with a full scan of the n kept
						// items. Each replacement costs O(n).
						AggregatedDataItem newMinElement = result.Values.Aggregate((currentMin, next) => (currentMin == null || Convert.ToDouble(next.Value) < Convert.ToDouble(currentMin.Value)) ? next : currentMin);

						minElementValue = Convert.ToDouble(newMinElement.Value);
						minElementLabel = newMinElement.Label;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// This mirrors FindNMaxElements: it keeps up to n items with the smallest values and
		/// tracks the largest kept value as the one to evict. With values 5,1,9,3 and n = 2, it
		/// seeds {5,1}, the 9 is skipped, and the 3 replaces 5, giving {1,3}.
		/// </summary>
		public static Dictionary<string, AggregatedDataItem> FindNMinElements(IList<AggregatedDataItem> source, int n)
		{
			var result = new Dictionary<string, AggregatedDataItem>(StringComparer.OrdinalIgnoreCase);

			if (source.Count <= n)
			{
				foreach (var item in source)
					result.Add(item.Label, item);
			}
			else
			{
				var maxElementLabel = source.First().Label;
				var maxElementValue = Convert.ToDouble(source.First().Value);

				foreach (AggregatedDataItem item in source.Take(n))
				{
					result.Add(item.Label, item);

					double val = Convert.ToDouble(item.Value);

					if (val > maxElementValue)
					{
						maxElementValue = val;
						maxElementLabel = item.Label;
					}
				}

				foreach (AggregatedDataItem item in source.Skip(n))
				{
					double currentItemValue = Convert.ToDouble(item.Value);

					// Strict comparison, so ties keep the earlier item.
					if (currentItemValue < maxElementValue)
					{
						result.Remove(maxElementLabel);
						result.Add(item.Label, item);

						// The largest kept value is found again with a full scan, so the next
						// eviction targets the current worst of the kept items.
						AggregatedDataItem newMaxElement = result.Values.Aggregate((currentMax, next) => (currentMax == null || Convert.ToDouble(next.Value) > Convert.ToDouble(currentMax.Value)) ? next : currentMax);

						maxElementValue = Convert.ToDouble(newMaxElement.Value);
						maxElementLabel = newMaxElement.Label;
					}
				}
			}

			return result;
		}
	}
}
