/*
 * Draws aggregated data on a toolkit Chart. Assigning a non-null DataSource rebuilds one series
 * per dictionary entry. Each series gets the type chosen by ChartType, a theme template and one
 * brush from the Host, and can fold the smaller groups into an "Other" item. The series subclasses
 * color individual points before each data-point update and, afterwards, call back into
 * UpdateLegend, which rebuilds LegendItems. A selection change records the chosen item, and a
 * left-button release then opens a navigate/browse menu for it or browses it directly. Host must
 * be set before DataSource, because styling asks the Host for a brush.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TorveNor.Design.Report;
using NorbeTix.UI.Controls.Charting;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
    /// <summary>
    /// Adapter between the report's chart description (ChartInfo) and the toolkit Chart control it
    /// owns and fills.
    /// </summary>
    public class ToolkitChart : IChartSeries, IChart
    {
        private ChartInfo chartInfo;
        private Chart chart;
        private Dictionary<string, List<AggregatedDataItem>> dataSource;
        private GlobalPoint mousePoint;
        private ContextMenuView menu;
        private AggregatedDataItem selectedItem;
        /// <summary>
        /// Brush created lazily by SetupStyle on first use and never reset, so every series built
        /// by this instance shares the same background color.
        /// </summary>
        private Brush seriesColor;
        protected ObservableCollection<ChartLegendItem> legendItems;
        private ChartHost host;
        private ObservableCollection<ChartLegendItem> legendItemCollection;

        /// <summary>
        /// Starts with a default ChartInfo and an empty legend collection so UpdateLegend can clear
        /// and fill it without null checks.
        /// </summary>
        public ToolkitChart()
        {
            chartInfo = new ChartInfo();
            chart = new Chart();
            this.LegendItems = new ObservableCollection<ChartLegendItem>();
            ThemeManager.SetStyleKey(chart, "ToolkitChart");
        }

        public ChartType ChartType
        {
            get { return chartInfo.ChartType; }
            set
            {
                chartInfo.ChartType = value;
            }
        }

        public ChartHost Host { get => host; set => host = value; }
        /// <summary>
        /// Any non-null ChartInfo assigned here is switched to allow custom colors, overriding what
        /// the caller set on that flag.
        /// </summary>
        public ChartInfo ChartInfo
        {
            get { return this.chartInfo; }
            set
            {
                this.chartInfo = value;
                if (this.chartInfo != null) chartInfo.CanUseCustomColors = true;
            }
        }

        public ObservableCollection<ChartLegendItem> LegendItems { get => legendItemCollection; private set => legendItemCollection = value; }
        /// <summary>
        /// Setting a non-null value immediately rebuilds all series, so ChartType, ChartInfo and
        /// Host must already be configured. Setting null stores null but leaves the existing series
        /// on screen.
        /// </summary>
        public Dictionary<string, List<AggregatedDataItem>> DataSource
        {
            get { return this.dataSource; }
            set
            {
                this.dataSource = value;
                if (this.dataSource != null)
                {
                    this.BuildChartElements();
                }
            }
        }

        /// <summary>
        /// True only when at least one group holds a non-null, non-empty list; for example {"A":
        /// [], "B": null} yields false.
        /// </summary>
        public bool HasData
        {
            get
            {
                if (dataSource == null) return false;
                if (dataSource.Count == 0) return false;
                foreach(var list in dataSource.Values)
                {
                    if ((list!= null) && (list.Count > 0)) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Adds the single chart instance to the panel; a WPF element can have only one logical
        /// parent, so the chart must be removed from any previous panel first.
        /// </summary>
        public void Show(Panel area)
        {
            area.Children.Add(this.chart);
        }

        /// <summary>
        /// Builds one series for a group. When folding is enabled and the group has more items than
        /// GroupsOverXCount, only the items whose Label is in the top-N lookup are kept, and all
        /// others are summed into one "Other" item.
        /// </summary>
        private ISeries BuildChartSeries(string title, IList<AggregatedDataItem> dataSource)
        {
            DataPointSeries dataPointSeries = this.BuildSeries(this.ChartType);
            // Folding applies only when the item count strictly exceeds the limit; with a limit of
            // 3 and exactly 3 items the list is used unchanged.
            if (this.chartInfo.PutAnyGroupOverXIntoOtherCategory && this.chartInfo.GroupsOverXCount < dataSource.Count)
            {
                // Membership is tested by Label, so every item sharing a top label is kept, in the
                // original list order.
                var topElements = ChartHost.FindNMaxElements(dataSource, this.chartInfo.GroupsOverXCount);
                var list = new List<AggregatedDataItem>();
                decimal otherValue = 0;
                Type t = null;
                foreach(var item in dataSource)
                {
                    if (topElements.ContainsKey(item.Label))
                    {
                        list.Add(item);
                    }
                    else
                    {
                        // Convert.ToDecimal turns a null value into 0, so null items add nothing
                        // to the sum. Example: values 2 and 1 outside the top 3 give otherValue =
                        // 3.
                        otherValue += Convert.ToDecimal(item.Value);
                        // The type of the first non-null folded value is kept so the summed "Other" value
                        // can be converted back to that same type. This keeps the dependent axis
                        // seeing one value type.
                        if(t == null && item.Value != null)
                        {
                            t = item.Value.GetType();
                        }
                    }
                }
                // Only a positive sum adds an "Other" item. Because a positive sum needs at least
                // one non-null folded value, t is set whenever ChangeType runs.
                if(otherValue > 0)
                {
                    var converted = Convert.ChangeType(otherValue, t, System.Globalization.CultureInfo.InvariantCulture);
                    // The "Other" item is created with false, so HandleItemSelection browses it
                    // directly instead of offering a navigation menu.
                    list.Add(new AggregatedDataItem("Other", converted, false));
                }
                dataPointSeries.ItemsSource = list;
            }
            else
            {
                dataPointSeries.ItemsSource = dataSource;
            }

            // Items bind by property name: Label drives the category axis and Value the numeric
            // axis, so any item type placed in ItemsSource must expose both.
            dataPointSeries.IndependentValueBinding = new Binding("Label");
            dataPointSeries.DependentValueBinding = new Binding("Value");
            dataPointSeries.Title = title;
            dataPointSeries.IsSelectionEnabled = true;
            // A zero transition makes rebuilt data points appear at their final positions
            // immediately.
            dataPointSeries.TransitionDuration = TimeSpan.FromMilliseconds(0);
            this.SetupStyle(dataPointSeries);
            return dataPointSeries;
        }

        /// <summary>
        /// Starts from a bar series, so any chart type not matched below, including unknown values,
        /// renders as bars. Each series gets this chart as Owner so it can trigger legend rebuilds.
        /// </summary>
        private DataPointSeries BuildSeries(ChartType chartType)
        {
            DataPointSeries series = new ToolkitBarSeries() { Owner = this };
            if (chartType == TorveNor.Design.Report.ChartType.Areas)
                series = new ToolkitAreaBarSeries() { Owner = this };
            else if (chartType == TorveNor.Design.Report.ChartType.Dots)
                series = new ToolkitScatterSeries() { Owner = this };
            else if (chartType == TorveNor.Design.Report.ChartType.Bubbles)
                series = new ToolkitBubbleSeries() { Owner = this };
            else if (chartType == TorveNor.Design.Report.ChartType.Columns)
                series = new ToolkitColumnSeries() { Owner = this };
            else if (chartType == TorveNor.Design.Report.ChartType.Lines)
                series = new ToolkitLineSeries() { Owner = this };
            else if (chartType == TorveNor.Design.Report.ChartType.Pies)
                series = new ToolkitPieSeries() { Owner = this };

            return series;
        }

        /// <summary>
        /// Gives each data point a themed template and the shared background brush. The branches
        /// test the toolkit base types, so the first matching base class decides the template.
        /// </summary>
        private void SetupStyle(DataPointSeries series)
        {
            Style style = null;
            // Requires Host to be set; the brush is generated once and then reused for later
            // series.
            if (this.seriesColor == null) seriesColor = this.Host.GenerateBrush();
            if (series is BarSeries)
            {
                style = new Style();
                style.TargetType = typeof(BarDataPoint);
                style.Setters.Add(new Setter(Control.TemplateProperty, ThemeManager.Instance.GetTemplate("Toolkit.BarDataPointTemplate")));
            }
            else if (series is AreaSeries)
            {
                style = new Style();
                style.TargetType = typeof(AreaDataPoint);
                style.Setters.Add(new Setter(Control.TemplateProperty, ThemeManager.Instance.GetTemplate("Toolkit.AreaDataPointTemplate")));
            }
            else if (series is ScatterSeries)
            {
                style = new Style();
                style.TargetType = typeof(ScatterDataPoint);
                style.Setters.Add(new Setter(Control.TemplateProperty, ThemeManager.Instance.GetTemplate("Toolkit.ScatterDataPointTemplate")));
            }
            else if (series is BubbleSeries)
            {
                style = new Style();
                style.TargetType = typeof(BubbleDataPoint);
                style.Setters.Add(new Setter(Control.TemplateProperty, ThemeManager.Instance.GetTemplate("Toolkit.BubbleDataPointTemplate")));
            }
            else if (series is ColumnSeries)
            {
                style = new Style();
                style.TargetType = typeof(ColumnDataPoint);
                style.Setters.Add(new Setter(Control.TemplateProperty, ThemeManager.Instance.GetTemplate("Toolkit.ColumnDataPointTemplate")));
            }
            else if (series is LineSeries)
            {
                // Line series are additionally given the theme's polyline style for the connecting
                // line, separate from the point template.
                var polylineStyle = ThemeManager.Instance.GetStyle("Toolkit.PolylineStyle");
                (series as LineSeries).PolylineStyle = polylineStyle;
                style = new Style();
                style.TargetType = typeof(LineDataPoint);
                style.Setters.Add(new Setter(Control.TemplateProperty, ThemeManager.Instance.GetTemplate("Toolkit.LineDataPointTemplate")));
            }


            // A series type with no branch above, such as a pie series, keeps a null style, and
            // its DataPointStyle is set to null.
            if (style != null)
            {
                style.Setters.Add(new Setter(Control.BackgroundProperty, this.seriesColor));
            }

            series.DataPointStyle = style;
        }

        /// <summary>
        /// Replaces all series from DataSource, one per key, in the dictionary's enumeration order.
        /// DataSource must be non-null when this public method is called directly.
        /// </summary>
        public void BuildChartElements()
        {
            // Handlers are removed from the old series before they are cleared, so discarded
            // series no longer feed HandleSelection or OnMouseLeftButtonUp.
            foreach (DataPointSeries series in chart.Series)
            {
                series.SelectionChanged -= new SelectionChangedEventHandler(HandleSelection);
                series.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnMouseLeftButtonUp));
            }

            this.chart.Series.Clear();
            foreach(var item in this.DataSource)
            {
                chart.Series.Add(this.BuildChartSeries(item.Key, item.Value));
            }

            foreach (DataPointSeries series in chart.Series)
            {
                series.SelectionChanged += new SelectionChangedEventHandler(HandleSelection);
                // Registered with handledEventsToo set to true, so the release still reaches this
                // chart when a data point or other element has already marked the event handled.
                series.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnMouseLeftButtonUp), true);
            }
        }

        /// <summary>
        /// Rebuilds the legend from scratch each time any owned series finishes updating its
        /// points, so with several series it runs several times. The final pass reflects every
        /// series.
        /// </summary>
        internal void UpdateLegend()
        {
            this.LegendItems.Clear();
            foreach (var toolkitSeries in chart.Series.OfType<IToolkitSeries>())
            {
                if (toolkitSeries.LegendItem != null)
                {
                    Brush brush = null;

                    // attempt to find a setter in the series' style that sets the BackgroundProperty
                    var style = toolkitSeries.DataPointStyle;
                    var styleTargetType = style.TargetType;

                    // Looks up a public static BackgroundProperty on the style's target type or
                    // its base classes. This lets the loop below find the background setter
                    // without hard-coding each data point type.
                    var fieldInfo = styleTargetType.GetField("BackgroundProperty", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
                    if (fieldInfo != null)
                    {
                        var backgroundProperty = fieldInfo.GetValue(null) as DependencyProperty;
                        if (backgroundProperty != null)
                        {
                            // If several setters target the background, the last one wins. With no
                            // match, brush stays null and is passed on as null.
                            foreach (Setter setter in toolkitSeries.DataPointStyle.Setters)
                            {
                                if (setter.Property == backgroundProperty)
                                    brush = setter.Value as Brush;
                            }
                        }
                    }

                    // if a declared LegendItem is available, use that to build a legend item for this series
                    this.LegendItems.Add(new ChartLegendItem() { Label = toolkitSeries.LegendItem.Content.ToString(), Color = DesignerColorUtilities.ConvertToDesignerColor(brush)});
                }

                // iterate through all the declared LegendItems declared for each data point. Some series (e.g., Pie)  
                // might use these to build their own legend items. Also, make sure that these legend items are visible
                // by checking for non-null Tag values
                foreach (var dataPoint in toolkitSeries.DataPoints)
                {
                    // Tag is set to true only by the series subclasses when an item carries its
                    // own Color, so only individually colored points get their own legend entry.
                    if (dataPoint.Tag != null)
                    {
                        // The label uses the point's format string, or "{0}" when none is set. A
                        // null independent value prints "(n/a)", and a label "North" with no
                        // format gives "North".
                        this.LegendItems.Add(new ChartLegendItem() { Label = string.Format(dataPoint.IndependentValueStringFormat ?? "{0}", dataPoint.IndependentValue ?? "(n/a)"), Color = DesignerColorUtilities.ConvertToDesignerColor(dataPoint.Background) });
                    }
                }
            }
        }

        /// <summary>
        /// Captures the release position first so any context menu opens at the cursor. It then
        /// acts on the item last recorded by HandleSelection, which may be from an earlier
        /// selection.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.mousePoint = new GlobalPoint(e);
            this.HandleItemSelection(this.selectedItem);
        }

        private void HandleSelection(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes items is ignored, so selectedItem keeps the previous item
            // rather than being cleared.
            if (e.AddedItems.Count == 0) return;
            this.selectedItem = e.AddedItems[0] as AggregatedDataItem;
        }

        private void HandleItemSelection(AggregatedDataItem item)
        {
            // Nothing happens until an item has been selected. Navigable items offer two choices
            // in a menu, and others go straight to BrowseData.
            if (item == null) return;
            if (item.Navigable)
            {
                ContextMenuItem[] items =
                {
                    new ContextMenuItem(string.Format("Go to {0}", item.Label),
                        i => this.Host.NavigateTo(item)),
                    new ContextMenuItem(string.Format("Browse {0}", item.Label), i => this.Host.BrowseData(item))
                };
                // An open menu from a previous click is hidden first, so at most one menu built
                // here is shown at a time.
                if (this.menu != null && this.menu.IsShown)
                {
                    this.menu.Hide();
                }
                // The menu sticks to the point captured on mouse release and hides itself
                // automatically.
                this.menu = new ContextMenuView(items) { AutoHideMenu = true, StickTo = this.mousePoint };
                this.menu.Show();
            }
            else
            {
                this.Host.BrowseData(item);
            }
        }
    }

    /// <summary>
    /// Bar series that colors individual points and reports back to its owning ToolkitChart. The
    /// five sibling classes below repeat the same pattern for their own base series.
    /// </summary>
    public class ToolkitBarSeries : BarSeries, IToolkitSeries
    {
        private ToolkitChart owner;

        public ToolkitChart Owner { get => owner; set => owner = value; }
        /// <summary>
        /// Before the base update applies data, each active point whose item has a Color gets that
        /// brush. The point is also tagged true so UpdateLegend lists it separately. Points without
        /// a color keep the style's shared brush.
        /// </summary>
        protected override void OnBeforeUpdateDataPoints()
        {
            base.OnBeforeUpdateDataPoints();
            foreach (DataPoint point in this.ActiveDataPoints)
            {
                var astState = point.DataContext as AggregatedDataItem;
                if (astState != null)
                {
                    if (astState.Color != null)
                    {
                        point.Background = DesignerColorUtilities.ConvertToBrush(astState.Color);
                        point.Tag = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the toolkit has refreshed the points, so the legend sees the final
        /// backgrounds and tags. Series without an Owner skip the legend rebuild.
        /// </summary>
        protected override void OnAfterUpdateDataPoints()
        {
            base.OnAfterUpdateDataPoints();
            if (this.Owner != null) this.Owner.UpdateLegend();
        }

        #region IToolkitSeries Members

        public IEnumerable<DataPoint> DataPoints
        {
            get { return this.ActiveDataPoints; }
        }

        /// <summary>
        /// Re-declared with new so the inherited legend item and point style can be read through
        /// IToolkitSeries.
        /// </summary>
        public new LegendItem LegendItem
        {
            get { return base.LegendItem; }
        }

        public new Style DataPointStyle
        {
            get { return base.DataPointStyle; }
        }
        #endregion
    }

    public class ToolkitAreaBarSeries : AreaSeries, IToolkitSeries
    {
        private ToolkitChart owner;

        public ToolkitChart Owner { get => owner; set => owner = value; }
        protected override void OnBeforeUpdateDataPoints()
        {
            base.OnBeforeUpdateDataPoints();
            foreach (DataPoint point in this.ActiveDataPoints)
            {
                var astState = point.DataContext as AggregatedDataItem;
                if (astState != null)
                {
                    if (astState.Color != null)
                    {
                        point.Background = DesignerColorUtilities.ConvertToBrush(astState.Color);
                        point.Tag = true;
                    }
                }
            }
        }

        protected override void OnAfterUpdateDataPoints()
        {
            base.OnAfterUpdateDataPoints();
            if (this.Owner != null) this.Owner.UpdateLegend();
        }

        #region IToolkitSeries Members

        public IEnumerable<DataPoint> DataPoints
        {
            get { return this.ActiveDataPoints; }
        }

        public new LegendItem LegendItem
        {
            get { return base.LegendItem; }
        }

        public new Style DataPointStyle
        {
            get { return base.DataPointStyle; }
        }
        #endregion
    }

    public class ToolkitScatterSeries : ScatterSeries, IToolkitSeries
    {
        private ToolkitChart owner;

        public ToolkitChart Owner { get => owner; set => owner = value; }
        protected override void OnBeforeUpdateDataPoints()
        {
            base.OnBeforeUpdateDataPoints();
            foreach (DataPoint point in this.ActiveDataPoints)
            {
                // Uses a direct cast rather than as, unlike the bar, area, column and line series.
                var astState = (AggregatedDataItem)point.DataContext;
                if (astState != null)
                {
                    if (astState.Color != null)
                    {
                        point.Background = DesignerColorUtilities.ConvertToBrush(astState.Color);
                        point.Tag = true;
                    }
                }
            }
        }

        protected override void OnAfterUpdateDataPoints()
        {
            base.OnAfterUpdateDataPoints();
            if (this.Owner != null) this.Owner.UpdateLegend();
        }

        #region IToolkitSeries Members

        public IEnumerable<DataPoint> DataPoints
        {
            get { return this.ActiveDataPoints; }
        }

        public new LegendItem LegendItem
        {
            get { return base.LegendItem; }
        }

        public new Style DataPointStyle
        {
            get { return base.DataPointStyle; }
        }
        #endregion
    }

    public class ToolkitBubbleSeries : BubbleSeries, IToolkitSeries
    {
        private ToolkitChart owner;

        public ToolkitChart Owner { get => owner; set => owner = value; }
        protected override void OnBeforeUpdateDataPoints()
        {
            base.OnBeforeUpdateDataPoints();
            foreach (DataPoint point in this.ActiveDataPoints)
            {
                // Uses a direct cast rather than as, like the scatter series above.
                var astState = (AggregatedDataItem)point.DataContext;
                if (astState != null)
                {
                    if (astState.Color != null)
                    {
                        point.Background = DesignerColorUtilities.ConvertToBrush(astState.Color);
                        point.Tag = true;
                    }
                }
            }
        }

        protected override void OnAfterUpdateDataPoints()
        {
            base.OnAfterUpdateDataPoints();
            if (this.Owner != null) this.Owner.UpdateLegend();
        }

        #region IToolkitSeries Members

        public IEnumerable<DataPoint> DataPoints
        {
            get { return this.ActiveDataPoints; }
        }

        public new LegendItem LegendItem
        {
            get { return base.LegendItem; }
        }

        public new Style DataPointStyle
        {
            get { return base.DataPointStyle; }
        }
        #endregion
    }

    public class ToolkitColumnSeries : ColumnSeries, IToolkitSeries
    {
        private ToolkitChart owner;

        public ToolkitChart Owner { get => owner; set => owner = value; }
        protected override void OnBeforeUpdateDataPoints()
        {
            base.OnBeforeUpdateDataPoints();
            foreach (DataPoint point in this.ActiveDataPoints)
            {
                var astState = point.DataContext as AggregatedDataItem;
                if (astState != null)
                {
                    if (astState.Color != null)
                    {
                        point.Background = DesignerColorUtilities.ConvertToBrush(astState.Color);
                        point.Tag = true;
                    }
                }
            }
        }

        protected override void OnAfterUpdateDataPoints()
        {
            base.OnAfterUpdateDataPoints();
            if (this.Owner != null) this.Owner.UpdateLegend();
        }

        #region IToolkitSeries Members

        public IEnumerable<DataPoint> DataPoints
        {
            get { return this.ActiveDataPoints; }
        }

        public new LegendItem LegendItem
        {
            get { return base.LegendItem; }
        }

        public new Style DataPointStyle
        {
            get { return base.DataPointStyle; }
        }
        #endregion
    }

    public class ToolkitLineSeries : LineSeries, IToolkitSeries
    {
        private ToolkitChart owner;
        /// <summary>
        /// Assigns the theme style key for line data points when the series is constructed, before
        /// SetupStyle adds the polyline style.
        /// </summary>
        public ToolkitLineSeries()
        {
            ThemeManager.SetStyleKey(this, "Toolkit.LineDataPointStyle");
        }
        public ToolkitChart Owner { get => owner; set => owner = value; }
        protected override void OnBeforeUpdateDataPoints()
        {
            base.OnBeforeUpdateDataPoints();
            foreach (DataPoint point in this.ActiveDataPoints)
            {
                var astState = point.DataContext as AggregatedDataItem;
                if (astState != null)
                {
                    if (astState.Color != null)
                    {
                        point.Background = DesignerColorUtilities.ConvertToBrush(astState.Color);
                        point.Tag = true;
                        // The first Polyline in the visual tree takes each colored point's brush
                        // in turn, so the line ends up in the color of the last colored point. If
                        // the template has not produced a polyline yet, nothing changes.
                        var polyline = this.GetVisualDescendants().OfType<Polyline>().FirstOrDefault();
                        if (polyline != null) polyline.Stroke = point.Background;
                    }
                }
            }
        }

        protected override void OnAfterUpdateDataPoints()
        {
            base.OnAfterUpdateDataPoints();
            if (this.Owner != null) this.Owner.UpdateLegend();
        }

        #region IToolkitSeries Members

        public IEnumerable<DataPoint> DataPoints
        {
            get { return this.ActiveDataPoints; }
        }

        public new LegendItem LegendItem
        {
            get { return base.LegendItem; }
        }

        public new Style DataPointStyle
        {
            get { return base.DataPointStyle; }
        }
        #endregion
    }

}
