/*
 * Shows each data source item as its own Counter, and can fold the items beyond a group limit into
 * one "Other" counter. BuildChartElements clears and refills Counters. Each counter added raises
 * CollectionChanged, which styles it at once, and a final RefreshCounters pass styles them all
 * again. A new chart info, or a change to one of its properties, restyles the existing counters
 * without rebuilding them. Selecting a counter opens a Go to/Browse menu for navigable items and
 * otherwise browses the data directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using NorbeTix.UI.Controls.Charting.Primitives;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
    /// <summary>
    /// This chart is similar to the ProgressBarChart but allows all the selection dimension rows to be
    /// represented in the same plot for comparison sake.
    /// </summary>
    public class CountersChart : SingleSeriesChart
    {
        #region Fields

        private ObservableCollection<Counter> counters;

        #endregion

        #region Constructor

        public CountersChart()
        {
            this.chartInfo = ChartInfo.BuildChartInfo(ChartType.Counters);
            this.counters = new ObservableCollection<Counter>();
            // With this subscription, a counter gets its style and label settings as soon as it is
            // added, whoever adds it.
            this.counters.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnCounterCollectionChanged);

            ThemeManager.SetStyleKey(this, "Charts.CountersChart");
        }

        #endregion

        #region Properties and Methods

        public ObservableCollection<Counter> Counters
        {
            get
            {
                return this.counters;
            }

            set
            {
                // The setter throws so that the collection stays the instance made in the
                // constructor, which carries the CollectionChanged subscription.
                throw new System.NotSupportedException("Changing the Counters property is not supported.");
            }
        }

        /// <summary>
        /// Refresh chart after setting chart info.
        /// </summary>
        protected override void AfterSettingChartInfo()
        {
            base.AfterSettingChartInfo();

            this.RefreshCounters();
        }

        protected override void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshCounters();
        }

        public override void BuildChartElements()
        {
            this.Counters.Clear();

            Dictionary<string, AggregatedDataItem> nMaxItems = null;
            // nMaxItems stays null unless grouping is on and there are more items than the limit.
            // For example, with 8 items and GroupsOverXCount of 5 it is filled; with 5 items it is
            // not, and every item gets a counter.
            if (this.ChartInfo.PutAnyGroupOverXIntoOtherCategory && this.ChartInfo.GroupsOverXCount < this.DataSource.Count)
            {
                nMaxItems = ChartHost.FindNMaxElements(this.DataSource, this.ChartInfo.GroupsOverXCount);
            }

            double otherAreasAmount = 0.0d;
            foreach (var dataItem in this.DataSource)
            {
                // The lookup is by Label, so an item whose label is missing from nMaxItems adds
                // its value to the Other total instead of getting a counter.
                if (nMaxItems != null && !nMaxItems.ContainsKey(dataItem.Label))
                {
                    otherAreasAmount += Convert.ToDouble(dataItem.Value);
                    continue;
                }
            
                this.Counters.Add(new Counter() 
                {
                    Owner = this,
                    DataItem = dataItem,
                    SelectionHandler = this.HandleCounterSelection
                });
            }
            
            // Add an item representing the "Other" values
            if (otherAreasAmount > 0)
            {
                // The Other counter is added only when the folded values sum above zero. For
                // example, folded values 3 and 4 give an Other counter of 7; if they sum to 0, no
                // Other counter is added.
                var otherDataItem = new AggregatedDataItem("Other", otherAreasAmount, false);
                this.Counters.Add(new Counter()
                    {
                        Owner = this,
                        DataItem = otherDataItem,
                        SelectionHandler = this.HandleCounterSelection
                    });
            }

            RefreshCounters();
        }

        #endregion

        #region Utilities

        private void RefreshCounters()
        {
            foreach (var item in this.Counters)
            {
                RefreshCounter(item);
            }
        }

        private void OnCounterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled. The Clear in BuildChartElements raises a Reset, which
            // is ignored.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
            {
                foreach (var obj in e.NewItems)
                {
                    if (obj is Counter) RefreshCounter((Counter)obj);
                }
            }
        }

        private void HandleCounterSelection(Counter counter)
        {
            var item = counter.DataItem;
            if (item == null)
                return;

            // A navigable item gets a two-entry menu beside the counter; any other item goes
            // straight to Host.BrowseData.
            if (item.Navigable)
            {
                ContextMenuItem[] menuItems = 
                {
                    new ContextMenuItem(string.Format("Go to {0}", item.Label),
                        i => Host.NavigateTo(item)),
                    new ContextMenuItem(string.Format("Browse {0}", item.Label),
                        i => Host.BrowseData(item))
                };
                ContextMenuView menu = new ContextMenuView(menuItems) {AutoHideMenu = true};
                menu.ShowAtRight(counter);
            }
            else
            {
                Host.BrowseData(item);
            }

        }

        protected void RefreshCounter(Counter counter)
        {
            var counterInfo = this.ChartInfo as CountersChartInfo;

            if (null == counterInfo)
                return;

            counter.ShowTrendIndicator = counterInfo.UseHistoricalValue;

            counter.HistoricalValue = counterInfo.HistoricalValue;

            // The bands use <=, so a boundary value takes the lower band. With LowValue 10 and
            // NormalValue 20: 10 takes the low style (high when reversed), 15 takes normal, and 25
            // takes high (low when reversed).
            if (counter.Value <= counterInfo.LowValue)
                ThemeManager.SetStyleKey(counter, counterInfo.ReverseLowAndHighStyles ? CounterChart.CHART_COUNTER_STYLE_HIGH : CounterChart.CHART_COUNTER_STYLE_LOW);
            else if (counter.Value <= counterInfo.NormalValue)
                ThemeManager.SetStyleKey(counter, CounterChart.CHART_COUNTER_STYLE_NORMAL);
            else
                ThemeManager.SetStyleKey(counter, counterInfo.ReverseLowAndHighStyles ? CounterChart.CHART_COUNTER_STYLE_LOW : CounterChart.CHART_COUNTER_STYLE_HIGH);

            // The border and background are replaced only when the data item carries a color;
            // otherwise the theme style applies.
            if (counter.DataItem.Color != null)
            {
                counter.BorderBrush = counter.DataItem.Color.ConvertToBrush();
                counter.Background = counter.DataItem.Color.ConvertToBrush();
            }

            counter.ShowValue = (this.ChartInfo.ChartLabelType == ChartLabelType.NameAndValue
                || this.ChartInfo.ChartLabelType == ChartLabelType.Value);

            counter.ShowLabel = (this.ChartInfo.ChartLabelType == ChartLabelType.NameAndValue
                || this.ChartInfo.ChartLabelType == ChartLabelType.Name);

            // This overrides the ShowLabel value set just above, hiding the label when the label
            // behavior or the label type is None.
            if (counterInfo.LabelBehavior == CounterChartLabelBehavior.None || this.chartInfo.ChartLabelType == ChartLabelType.None)
            {
                counter.ShowLabel = false;
            }

            // The label text, behavior and width are updated only for counters that show a label.
            if (counter.ShowLabel)
            {
                counter.Label = this.GetLabel(counter.DataItem);
                counter.LabelBehavior = counterInfo.LabelBehavior;
                counter.LabelMaxWidth = counterInfo.LabelWidth;
            }
        }
        #endregion
    }
}
