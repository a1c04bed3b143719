/*
 * Turns each aggregated data item into a Bullet control and shows the bullets through the
 * template's ItemsControl named PART_Panel. BuildChartElements refills the Bars collection,
 * optionally folding the smaller groups into one "Other" bullet, and binds each bullet's ranges
 * and format to paths under ChartInfo. SetBullets names unnamed bullets and attaches Bars to the
 * panel. It runs after the template is applied, on the first Loaded event and whenever Bars is
 * replaced, and does nothing until the panel exists. Clicking a bullet either opens a Go to /
 * Browse menu or browses the item directly.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using TorveNor.Design.Report;
using NorbeTix.UI;
using System.Windows.Data;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls.Charting.Primitives;

namespace NorbeTix.UI.Controls.Charting
{
    public class BulletsChart : SingleSeriesChart
    {
        private const string PanelElementName = "PART_Panel";
        private ItemsControl panel;
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part may be absent or not an ItemsControl, in which case panel stays null and
            // SetBullets returns without doing anything.
            panel = this.GetTemplateChild(PanelElementName) as ItemsControl;
            this.SetBullets();
        }

        public BulletsChart()
        {
            this.ChartInfo = ChartInfo.BuildChartInfo(ChartType.Bullet);
            ThemeManager.SetStyleKey(this, "Charts.BulletsChart");
            // The metadata default is one collection shared by every instance, so each chart gets
            // its own here. This set also fires OnUpdateBullets, which returns early because no
            // template has been applied yet.
            this.SetValue(BarsProperty, new ObservableCollection<Bullet>());
            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
        }
        
        public override void BuildChartElements()
        {
            base.BuildChartElements();

            // Bars is cleared and refilled in place rather than replaced, so OnUpdateBullets does
            // not fire. The panel follows the change through the collection's notifications, and
            // bullets added here get generated names only when SetBullets runs again.
            Bars.Clear();

            Dictionary<string, AggregatedDataItem> biggest = null;
            // Grouping applies only when there are more items than GroupsOverXCount. For example,
            // 5 items with a count of 3 are grouped, while 3 items with a count of 3 are all
            // shown.
            if (this.ChartInfo.PutAnyGroupOverXIntoOtherCategory && this.ChartInfo.GroupsOverXCount < this.DataSource.Count)
            {
                biggest = ChartHost.FindNMaxElements(this.DataSource, this.ChartInfo.GroupsOverXCount);
            }

            double otherCategory = 0;

            foreach (AggregatedDataItem item in this.DataSource)
            {
                // Membership is checked by label, so an item whose label matches a kept key is
                // kept even if it is a different item.
                if (biggest != null && !biggest.ContainsKey(item.Label))
                {
                    otherCategory += Convert.ToDouble(item.Value);
                    continue;
                }

                Bullet bullet = new Bullet();
                bullet.DataItem = item;
                bullet.SelectionHandler = new Action<Bullet>(this.HandleBarSelection);
                bullet.Legend = item.Label;
                bullet.Value = Convert.ToDouble(item.Value);
                // Each binding uses this chart as its source with a ChartInfo path, so a bullet
                // reads its values through whatever ChartInfo the chart holds when the binding is
                // evaluated.
                bullet.SetBinding(Bullet.OKValueProperty, new Binding("ChartInfo.OkValue") { Source = this });
                bullet.SetBinding(Bullet.GoodValueProperty, new Binding("ChartInfo.GoodValue") { Source = this });
                bullet.SetBinding(Bullet.TargetValueProperty, new Binding("ChartInfo.TargetValue") { Source = this });
                bullet.SetBinding(Bullet.BulletTypeProperty, new Binding("ChartInfo.BulletsType") { Source = this });
                bullet.SetBinding(Bullet.RulerFormatProperty, new Binding("ChartInfo.BulletsLabelFormat") { Source = this });
                bullet.SetBinding(Bullet.MinimumProperty, new Binding("ChartInfo.Minimum") { Source = this });
                bullet.SetBinding(Bullet.MaximumProperty, new Binding("ChartInfo.Maximum") { Source = this });
                this.Bars.Add(bullet);
            }

            // The folded values are summed as doubles, and the "Other" bullet appears only when
            // that sum is positive. A sum of zero or less adds nothing.
            if (otherCategory > 0)
            {
                // The synthesized item is not navigable, so selecting it goes straight to
                // BrowseData in HandleBarSelection.
                AggregatedDataItem item = new AggregatedDataItem("Other", otherCategory, false);
                Bullet bullet = new Bullet();
                bullet.DataItem = item;
                bullet.SelectionHandler = new Action<Bullet>(this.HandleBarSelection);
                bullet.Legend = item.Label;
                bullet.Value = Convert.ToDouble(item.Value);
                bullet.SetBinding(Bullet.OKValueProperty, new Binding("ChartInfo.OkValue") { Source = this });
                bullet.SetBinding(Bullet.GoodValueProperty, new Binding("ChartInfo.GoodValue") { Source = this });
                bullet.SetBinding(Bullet.TargetValueProperty, new Binding("ChartInfo.TargetValue") { Source = this });
                bullet.SetBinding(Bullet.BulletTypeProperty, new Binding("ChartInfo.BulletsType") { Source = this });
                bullet.SetBinding(Bullet.RulerFormatProperty, new Binding("ChartInfo.BulletsLabelFormat") { Source = this });
                bullet.SetBinding(Bullet.MinimumProperty, new Binding("ChartInfo.Minimum") { Source = this });
                bullet.SetBinding(Bullet.MaximumProperty, new Binding("ChartInfo.Maximum") { Source = this });
                this.Bars.Add(bullet);
            }
        }
        public void SetBullets()
        {
            if (panel == null)
                return;

            foreach (Bullet bullet in this.Bars)
            {
                // A bullet named "Control", null or empty becomes chartName_Bullet_index. For
                // example, the third bullet of a chart named Sales becomes Sales_Bullet_2.
                if (bullet.Name == "Control" || bullet.Name == null || bullet.Name == "")
                    bullet.Name = this.Name + "_Bullet_" + this.Bars.IndexOf(bullet);
            }

            panel.ItemsSource = this.Bars;
        }
        protected override void BeforeSettingChartInfo(ChartInfo newValue)
        {
            base.BeforeSettingChartInfo(newValue);

            // The copy runs only when both the incoming info and the current ChartInfo are
            // BulletsChartInfo. It moves the seven bullet settings onto the object that the bullet
            // bindings already reach through ChartInfo.
            BulletsChartInfo info = newValue as BulletsChartInfo;
            if (info == null)
                return;

            if (this.ChartInfo is BulletsChartInfo)
            {
                ((BulletsChartInfo)ChartInfo).OkValue = info.OkValue;
                ((BulletsChartInfo)ChartInfo).GoodValue = info.GoodValue;
                ((BulletsChartInfo)ChartInfo).TargetValue = info.TargetValue;
                ((BulletsChartInfo)ChartInfo).BulletsType = info.BulletsType;
                ((BulletsChartInfo)ChartInfo).BulletsLabelFormat = info.BulletsLabelFormat;
                ((BulletsChartInfo)ChartInfo).Minimum = info.Minimum;
                ((BulletsChartInfo)ChartInfo).Maximum = info.Maximum;
            }
        }


        public static DependencyProperty BarsProperty = DependencyProperty.Register("Bars", typeof(ObservableCollection<Bullet>),
            typeof(BulletsChart), new PropertyMetadata(new ObservableCollection<Bullet>(), new PropertyChangedCallback(OnUpdateBullets)));

        public ObservableCollection<Bullet> Bars
        {
            get { return (ObservableCollection<Bullet>)this.GetValue(BarsProperty); }
            set { this.SetValue(BarsProperty, value); }
        }


        public static void OnUpdateBullets(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BulletsChart bullets = d as BulletsChart;
            // Runs when Bars is assigned a new collection, including the assignment in the
            // constructor.
            bullets.SetBullets();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so it runs only on the first load.
            this.Loaded -= new RoutedEventHandler(UserControl_Loaded);
            this.SetBullets();
        }
        private void HandleBarSelection(Bullet bullet)
        {
            AggregatedDataItem item = bullet.DataItem;
            if (item == null)
                return;

            // Navigable items get a context menu anchored to the clicked bullet and hidden
            // automatically. Other items are browsed immediately.
            if (item.Navigable)
            {
                ContextMenuItem[] items =
                    {
                        new ContextMenuItem(string.Format("Go to {0}", item.Label), (i) => {this.Host.NavigateTo(item);}),
                        new ContextMenuItem(string.Format("Browse {0}", item.Label), (i) => {this.Host.BrowseData(item);}),
                     };
                ContextMenuView menuView = new ContextMenuView(items);
                menuView.AutoHideMenu = true;
                bullet.ShowMenu(menuView);
            }
            else
            {
                this.Host.BrowseData(item);
            }
        }
    }

}
