using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Controls.Charting.Primitives;
using NorbeTix.UI.Themes;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
    /// <summary>
    /// This is the classic counter chart model where a single counter is used to represent a scalar value.
    /// </summary>
    public class CounterChart : SingleSeriesChart
    {
        #region Constants

        internal const string CHART_COUNTER_STYLE_HIGH = "Charts.CounterHigh";
        internal const string CHART_COUNTER_STYLE_LOW = "Charts.CounterLow";
        internal const string CHART_COUNTER_STYLE_NORMAL = "Charts.CounterNormal";

        #endregion

        #region Fields

        private Counter counter;

        #endregion

        #region Constructor

        public CounterChart()
            : base()
        {
            this.chartInfo = ChartInfo.BuildChartInfo(ChartType.Counter);
            this.counter = new Counter();

            ThemeManager.SetStyleKey(this, "Charts.CounterChart");
        }

        #endregion

        #region Properties and Methods

        public Counter Counter
        {
            get
            {
                return this.counter;
            }

            set
            {
                // The counter is created once in the constructor and bound to this chart;
                // replacing it would detach it from the displayed template.
                throw new System.NotSupportedException("Changing the Counter property is not supported.");
            }
        }

        /// <summary>
        /// Set up the counter before setting the chart info then update after to pass the appropriate settings;
        /// </summary>
        /// <param name="newValue"></param>
        protected override void BeforeSettingChartInfo(ChartInfo newValue)
        {
            // Need to be careful here to either copy the settings in such a way that we don't rebind an event notification.
            // Otherwise, we can use RefreshCounter at the end to apply the settings.
            base.BeforeSettingChartInfo(newValue);

            // On the first assignment there are no previous settings to copy into.
            if (null == this.ChartInfo)
                return;

            var counterInfo = newValue as CounterChartInfo;
            if (null == counterInfo)
                return;

            // Thresholds and history settings are copied into the existing info object rather than
            // switching objects, so the property-change subscription stays bound to the same
            // instance.
            if (this.ChartInfo is CounterChartInfo)
            {
                ((CounterChartInfo)this.ChartInfo).LowValue = counterInfo.LowValue;
                ((CounterChartInfo)this.ChartInfo).NormalValue = counterInfo.NormalValue;
                ((CounterChartInfo)this.ChartInfo).HighValue = counterInfo.HighValue;
                ((CounterChartInfo)this.ChartInfo).HistoricalValueMode = counterInfo.HistoricalValueMode;
                ((CounterChartInfo)this.ChartInfo).HistoricalValue = counterInfo.HistoricalValue;
            }

            this.RefreshCounter();
        }

        protected override void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshCounter();
        }

        public override void BuildChartElements()
        {
            // Get the first data item for the counter if available.
            this.Counter.DataItem = this.DataSource.FirstOrDefault();

            RefreshCounter();
        }

        #endregion

        private void RefreshCounter()
        {
            var counterInfo = this.ChartInfo as CounterChartInfo;

            if (null == counterInfo)
                return;

            this.counter.ShowTrendIndicator = (counterInfo.HistoricalValueMode != HistoricalValueMode.NotUsed);
            this.counter.HistoricalValue = counterInfo.HistoricalValue;

            // Bounds are inclusive: value 10 with LowValue 10 is low; with LowValue 5 and
            // NormalValue 10, value 10 is normal and 10.5 is high. ReverseLowAndHighStyles swaps
            // only the outer two styles.
            if (this.counter.Value <= counterInfo.LowValue)
                ThemeManager.SetStyleKey(this.counter, counterInfo.ReverseLowAndHighStyles ? CHART_COUNTER_STYLE_HIGH : CHART_COUNTER_STYLE_LOW);
            else if (this.counter.Value <= counterInfo.NormalValue)
                ThemeManager.SetStyleKey(this.counter, CHART_COUNTER_STYLE_NORMAL);
            else
                ThemeManager.SetStyleKey(this.counter, counterInfo.ReverseLowAndHighStyles ? CHART_COUNTER_STYLE_LOW : CHART_COUNTER_STYLE_HIGH);

            this.counter.ShowLabel = (this.ChartInfo.ChartLabelType == ChartLabelType.NameAndValue 
                                  || this.ChartInfo.ChartLabelType == ChartLabelType.Name);
            
            this.counter.ShowValue = (this.ChartInfo.ChartLabelType == ChartLabelType.NameAndValue 
                                  || this.ChartInfo.ChartLabelType == ChartLabelType.Value);
        }
    }
}
