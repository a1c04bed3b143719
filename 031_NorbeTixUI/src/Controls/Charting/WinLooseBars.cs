/*
 * Draws a win/loss bar chart with one WinLooseBar per data item. Each bar takes PositiveBarColor
 * when its value reaches the chart's threshold and NegativeBarColor otherwise, green and red by
 * default. BuildChartElements rebuilds Bars from DataSource and can fold all but the largest
 * groups into an Other bar. Each bar added to Bars is colored at once by the collection-changed
 * handler, and RefreshBars recolors them all when the chart info or its threshold changes.
 * Clicking a bar maps it back to a data item by label and either offers navigation or browses the
 * data.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.Charting.Primitives;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
    public class WinLooseBars : SingleSeriesChart
    {

        public WinLooseBars()
        {
            this.chartInfo = ChartInfo.BuildChartInfo(ChartType.WinLossBars);
            bars = new ObservableCollection<WinLooseBar>();
            // The handler is attached before any bar exists, so every later addition gets colored.
            bars.CollectionChanged += OnCounterCollectionChanged;
            ThemeManager.SetStyleKey(this, "Charts.WinLooseBars");
        }

        /// <summary>
        /// The color of the area corresponding to a loss.
        /// </summary>
        public static DependencyProperty NegativeBarColorProperty = DependencyProperty.Register("NegativeBarColor", typeof(DesignerColor), typeof(WinLooseBars), new PropertyMetadata(Utilities.DesignerColorUtilities.ConvertToDesignerColor(Colors.Red)));

        /// <summary>
        /// The color of the area corresponding to a win.
        /// </summary>
        public static DependencyProperty PositiveBarColorProperty = DependencyProperty.Register("PositiveBarColor", typeof(DesignerColor), typeof(WinLooseBars), new PropertyMetadata(Utilities.DesignerColorUtilities.ConvertToDesignerColor(Colors.Green)));

        /// <summary>
        /// The color of the area corresponding to a loss.
        /// </summary>
        public DesignerColor NegativeBarColor
        {
            get { return (DesignerColor)GetValue(NegativeBarColorProperty); }
            set { this.SetValue(NegativeBarColorProperty, value); }
        }

        /// <summary>
        /// The color of the area corresponding to a win.
        /// </summary>
        public DesignerColor PositiveBarColor
        {
            get { return (DesignerColor)GetValue(PositiveBarColorProperty); }
            set { this.SetValue(PositiveBarColorProperty, value); }
        }

        /// <summary>
        /// The collection of WinLooseBar's for this chart.
        /// </summary>
        public ObservableCollection<WinLooseBar> Bars
        {
            get
            {
                return this.bars;
            }
            set
            {
                // This is set internally, but if you try setting it from the Designer it won't work.
                throw new System.NotSupportedException("Changing the Bars property is not supported.");
            }
        }

        /// <summary>
        /// Copies only the new threshold onto the current WinLooseChartInfo and recolors the bars
        /// against it. Nothing happens when there is no current chart info or the new value is not
        /// a WinLooseChartInfo.
        /// </summary>
        protected override void BeforeSettingChartInfo(ChartInfo newValue)
        {
            base.BeforeSettingChartInfo(newValue);

            if (this.ChartInfo == null)
            {
                return;
            }

            WinLooseChartInfo newChartInfo = newValue as WinLooseChartInfo;
            if (newChartInfo == null)
            {
                return;
            }

            var currentData = this.ChartInfo as WinLooseChartInfo;
            if (currentData != null)
            {
                currentData.ThresholdValue = newChartInfo.ThresholdValue;
            }

            this.RefreshBars();
        }

        /// <summary>
        /// Any chart info property change recolors every bar, since the threshold may be the
        /// property that changed.
        /// </summary>
        protected override void OnChartInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RefreshBars();
        }

        public override void BuildChartElements()
        {
            this.Bars.Clear();
            System.Collections.Generic.Dictionary<string, AggregatedDataItem> dctData = null;

            // Grouping applies only when it is enabled and the source has more items than
            // GroupsOverXCount; dctData then holds the kept items keyed by label.
            if (this.ChartInfo.PutAnyGroupOverXIntoOtherCategory && ChartInfo.GroupsOverXCount < this.DataSource.Count)
            {
                dctData = ChartHost.FindNMaxElements(this.DataSource, ChartInfo.GroupsOverXCount);
            }

            double otherCategoryValue = 0;

            foreach (AggregatedDataItem item in this.DataSource)
            {
                if (dctData != null)
                {
                    // Items outside the kept set add their value to the Other total instead of
                    // getting a bar. Example: GroupsOverXCount 3 over five items leaves two, say 4
                    // and 6, so one Other bar of 10 follows the three kept bars.
                    if (!dctData.ContainsKey(item.Label))
                    {
                        otherCategoryValue += System.Convert.ToDouble(item.Value);
                        continue;
                    }
                }

                this.Bars.Add(new WinLooseBar() { Owner = this, DataItem = item, SelectionHandler = this.HandleBarSelection });
            }

            // A leftover total of zero or less produces no Other bar.
            if (otherCategoryValue > 0)
            {
                AggregatedDataItem otherCategory = new AggregatedDataItem("Other", otherCategoryValue, false);
                this.Bars.Add(new WinLooseBar() { Owner = this, DataItem = otherCategory, SelectionHandler = this.HandleBarSelection });
            }

            this.RefreshBars();
        }

        private void RefreshBars()
        {
            foreach (WinLooseBar counter in this.Bars)
            {
                this.RefreshBar(counter);
            }
        }

        private void OnCounterCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add
                && e.NewItems.Count > 0)
            {
                foreach (object obj in e.NewItems)
                {
                    if (obj is WinLooseBar)
                        this.RefreshBar((WinLooseBar)obj);
                }
            }
        }

        protected void RefreshBar(WinLooseBar bar)
        {
            WinLooseChartInfo data = this.ChartInfo as WinLooseChartInfo;

            // Without a WinLooseChartInfo, the bar keeps its previous color and sign.
            if (data == null)
                return;

            // A value equal to the threshold counts as a win: with a threshold of 0, a value of 0
            // takes PositiveBarColor.
            bar.IsPositiveBar = bar.Value >= data.ThresholdValue;
            // The color is copied onto the bar here. The color properties register no change
            // callback, so a new color shows only after the next refresh.
            bar.BarColor = bar.IsPositiveBar ? this.PositiveBarColor : this.NegativeBarColor;
        }

        internal void HandleBarSelection(Bar bar)
        {
            // Bars map back to data by label, taking the first match. A label with no match does
            // nothing, such as the Other bar built here unless a source item is also labeled
            // Other.
            var item = this.DataSource.FirstOrDefault(i => i.Label == bar.Label);

            if (item == null)
                return;

            // Navigable items get a self-hiding menu offering Go to and Browse; all other items
            // are browsed directly.
            if (item.Navigable)
            {
                ContextMenuItem[] items = new ContextMenuItem[] {
                    new ContextMenuItem(string.Format("Go to {0}", item.Label), (i) => { this.Host.NavigateTo(item); }),
                    new ContextMenuItem(string.Format("Browse {0}", item.Label), (i) => { this.Host.BrowseData(item); })
                };
                ContextMenuView menu = new ContextMenuView(items);
                menu.AutoHideMenu = true;
                bar.ShowMenu(menu);
            }
            else
            {
                this.Host.BrowseData(item);
            }
        }

        private ObservableCollection<WinLooseBar> bars;
    }
}
