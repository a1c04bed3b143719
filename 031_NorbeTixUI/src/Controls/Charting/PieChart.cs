/*
 * Sets up a single-series pie or doughnut chart. The constructor flag or the chart info selects
 * doughnut mode. SetupDataSeries builds a point-label template that matches the label type. Plot
 * elements get hover handlers that pull slices out when hover animation is on. Legend items are
 * rebuilt from the internal data source, and a selected sector is mapped back to its data item by
 * label.
 */
using C1.Silverlight.Chart;
using PieSlice = C1.Silverlight.Chart.PieSlice;
using ChartType = TorveNor.Design.Report.ChartType;
using NorbeTix.UI.Controls.Charting.Primitives;
using TorveNor.Design.Report;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
    /// <summary>
    /// PieChart Class
    /// </summary>
    public class PieChart : C1BaseSingleSeriesChart
    {
        /// <summary>
        /// When true, this forces a doughnut even if the chart info does not ask for one; it cannot
        /// force a plain pie.
        /// </summary>
        bool forceDonut = false;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PieChart"/> class.
        /// </summary>
        public PieChart(bool forceDonut = false)
            : base(ChartType.Pies)
        {
            this.forceDonut = forceDonut;
        }

        /// <summary>
        /// Setup the chart.
        /// </summary>
        /// <param name="chart">Chart to be setup.</param>
        protected override void SetupChart(C1Chart chart)
        {
            // Doughnut when either the flag or PieIsDonut is set, otherwise a plain pie.
            chart.ChartType = forceDonut || ChartInfo.PieIsDonut ? C1.Silverlight.Chart.ChartType.Doughnut : C1.Silverlight.Chart.ChartType.Pie;
        }

        /// <summary>
        /// Setup the data series.
        /// </summary>
        /// <param name="series">Dataseries to be set up.</param>
        protected override void SetupDataSeries(DataSeries series)
        {
            // The label markup is assembled as XAML text and parsed at runtime; Name shows the
            // name, Value the value, NameAndValue both separated by a space.
            if (chartInfo.ChartLabelType != ChartLabelType.None)
            {
                // Label runs are appended after this header. With NameAndValue, a slice named
                // North with value 42 shows "North 42".
                string template = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                              xmlns:c1=""http://schemas.componentone.com/winfx/2006/xaml"">
                                    <Border c1:PlotElement.LabelAlignment=""MiddleCenter"" Padding=""2 0""
                                            Background=""LightGray"" BorderThickness=""1"" BorderBrush=""Black"">
                                        <TextBlock>";
                if (chartInfo.ChartLabelType == ChartLabelType.Name || chartInfo.ChartLabelType == ChartLabelType.NameAndValue)
                {
                    template += @"<Run Text=""{Binding Path=Name}"" />";

                    if (chartInfo.ChartLabelType == ChartLabelType.NameAndValue)
                        template += @"<Run Text="" "" />";
                }
                if (chartInfo.ChartLabelType == ChartLabelType.Value || chartInfo.ChartLabelType == ChartLabelType.NameAndValue)
                {
                    template += @"<Run Text=""{Binding Path=Value,StringFormat=G}"" />";
                }
                template += @"</TextBlock></Border></DataTemplate>";
                // Parse throws on malformed markup. With label type None, this whole step is
                // skipped and the series keeps whatever label template it had.
                series.PointLabelTemplate = System.Windows.Markup.XamlReader.Parse(template) as System.Windows.DataTemplate;
            }
        }

        /// <summary>
        /// Setup the event handlers on the chart elements.
        /// </summary>
        /// <param name="sender">Chart.</param>
        /// <param name="e">Event arguments.</param>
        protected override void OnChartPlotElementLoaded(object sender, EventArgs e)
        {
            // Hover handlers are attached only when AnimatePieOnHover is set at the time each
            // element loads.
            base.OnChartPlotElementLoaded(sender, e);

            var element = sender as PlotElement;
            if (element != null)
            {
                if (chartInfo.AnimatePieOnHover)
                {
                    element.MouseEnter += OnPlotElementMouseEnter;
                    element.MouseLeave += OnPlotElementMouseLeave;
                }
            }
        }

        /// <summary>
        /// Pulls the hovered slice out by 7.5; elements that are not pie slices are ignored.
        /// </summary>
        private void OnPlotElementMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is PieSlice)
            {
                ((PieSlice)sender).Offset = 7.5;
            }
        }

        /// <summary>
        /// Puts the slice back in place when the pointer leaves.
        /// </summary>
        private void OnPlotElementMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is PieSlice)
            {
                ((PieSlice)sender).Offset = 0;
            }
        }

        private static bool CanGraph(double value)
        {
            // value cannot be NaN/Infinity
            return ((!double.IsNaN(value)) && (!double.IsNegativeInfinity(value)) && (!double.IsPositiveInfinity(value)) && (!double.IsInfinity(value)));
        }

        /// <summary>
        /// Comupte the legend items.
        /// </summary>
        public override void UpdateLegendItems()
        {
            // clear existing legend items
            LegendItems.Clear();

            // reset legend to initial state
            Host.ResetColors();
            // The legend mirrors the rebuilt items one to one and in the same order, copying each
            // item's label and colour.
            List<AggregatedDataItem> items = BuildInternalDataSource();

            foreach (var item in items)
            {
                LegendItems.Add(new ChartLegendItem
                                    {
                                        Label = item.Label,
                                        Color = item.Color
                                    });
            }
        }

        internal void HandleSelection(PieSector pieSector, GlobalPoint point = null)
        {
            AggregatedDataItem selectedSeriesPoint;
            // The match is by label, so with duplicate labels the first item wins; a sector with
            // no matching item is ignored.
            selectedSeriesPoint = DataSource.FirstOrDefault(i => i.Label == pieSector.Label);
            if (selectedSeriesPoint == null)
                return;
            // Delegates to the overload that takes the data item, passing the optional point
            // through.
            HandleSelection(selectedSeriesPoint, point);
        }
    }
}
