/*
 * Builds a stacked-bar chart by grouping the data source's items into composite bars keyed by item
 * label, where each series adds one segment to a bar. When grouping is on, each series keeps only
 * its largest items as separate bars and sums the rest into a per-series Other bar. After
 * building, each bar gets its share of the grand total, and every bar receives the same palette
 * with one color per segment position. Measuring aligns legend widths across bars, and the
 * ShowBarContainer property pushes its value onto the bars that already exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TorveNor.Design.Report;
using TorveNor.Utilities;
using NorbeTix.UI.Controls.Charting.Primitives;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
	public class StackedBars : MultipleChartSeries
	{
		public static readonly DependencyProperty ShowBarContainerProperty = DependencyProperty.Register("ShowBarContainer", typeof(bool), typeof(StackedBars), new PropertyMetadata(false, OnShowBarContainerChanged));

		private ObservableCollection<CompositeBar> bars;
		/// <summary>
		/// Cached palette with one entry per segment position; it is regenerated only when its
		/// length differs from the largest segment count.
		/// </summary>
		private DesignerColor[] colors;

		public StackedBars()
		{
			this.chartInfo = ChartInfo.BuildChartInfo(ChartType.StackedBars);
			this.bars = new ObservableCollection<CompositeBar>();
			ThemeManager.SetStyleKey(this, "Charts.StackedBars");
		}

		public ObservableCollection<CompositeBar> Bars
		{
			get { return this.bars; }
			// The collection instance is fixed, so callers change its contents rather than
			// replacing it.
			set { throw new NotSupportedException("Changing the Bars property is not supported."); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Reapplies the cached palette so bars built before the template was applied get their
			// stack colors; the palette may still be null at this point.
			this.UpdateBarColor(this.colors);
		}

		protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
		{
			Size result = base.MeasureOverride(availableSize);

			// Uses the widest legend text and percentage across all bars so the legend columns
			// line up; it is skipped when there are no bars because Max throws on an empty
			// sequence.
			if (this.bars.Count > 0)
			{
				double maxLegendTextWidth = this.bars.Max(item => item.LegendTextWidth);
				double maxLegendPercentWidth = this.bars.Max(item => item.LegendPercentWidth);

				foreach (var bar in this.bars)
				{
					bar.UpdateLegendElementsWidth(maxLegendTextWidth, maxLegendPercentWidth);
				}
			}

			return result;
		}

		public bool ShowBarContainer
		{
			get { return (bool)this.GetValue(ShowBarContainerProperty); }
			set { this.SetValue(ShowBarContainerProperty, value); }
		}

		private static void OnShowBarContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = d as StackedBars;
			if (chart == null)
				return;

			chart.UpdateBarContainer();
		}

		public override void BuildChartElements()
		{
			this.Bars.Clear();

			if (this.DataSource == null)
				return;

			foreach (var pair in this.DataSource)
			{
				if (pair.Value == null)
					continue;

				Dictionary<string, AggregatedDataItem> itemsToOmit = null;
				// Applies only when a series has more items than the limit; for example, 8 items
				// with a limit of 5 keeps the 5 largest and sums the other 3.
				if (ChartInfo.PutAnyGroupOverXIntoOtherCategory && ChartInfo.GroupsOverXCount < pair.Value.Count)
				{
					itemsToOmit = ChartHost.FindNMaxElements(pair.Value, ChartInfo.GroupsOverXCount);
				}

				double omittedValues = 0;
				foreach (var item in pair.Value)
				{
					CompositeBar compositeBar = null;
					if (itemsToOmit != null && itemsToOmit.ContainsKey(item.Label) == false)
					{
						omittedValues += Convert.ToDouble(item.Value);
						continue;
					}
					else
					{
						// Bars are matched by label across series, so a label that appears in two
						// series becomes one bar with two segments, added in data source order.
						compositeBar = this.Bars.FirstOrDefault(sb => sb.Label == item.Label);

						if (compositeBar == null)
						{
							compositeBar = this.BuildCompositeBar(item);

							this.Bars.Add(compositeBar);
						}

						compositeBar.Series.Add(new Tuple<string, double>(pair.Key, Convert.ToDouble(item.Value ?? 0d)));
					}
				}

				if (omittedValues > 0)
				{
					// The Other label includes the series key, so each series gets its own Other
					// bar holding a single segment.
					var lastItem = new AggregatedDataItem(pair.Key + " Other", omittedValues, false);
					var compositeBar = this.Bars.FirstOrDefault(sb => sb.Label == lastItem.Label);

					if (compositeBar == null)
					{
						compositeBar = this.BuildCompositeBar(lastItem);

						this.Bars.Add(compositeBar);
					}

					compositeBar.Series.Add(new Tuple<string, double>(pair.Key, omittedValues));
				}
			}

			this.UpdateBarValues();
		}

		public override void UpdateLegendItems()
		{
			this.LegendItems.Clear();

			if (this.ChartInfo.FieldsDefinition != null)
			{
				for (int i = 0; i < this.ChartInfo.FieldsDefinition.Length; i++)
				{
					var columnDefinition = this.ChartInfo.FieldsDefinition[i];
					// Legend entry i uses palette entry i when one exists; otherwise its color is
					// null.
					this.LegendItems.Add(new ChartLegendItem() { Label = columnDefinition.OutputName, Color = !ArrayUtilities.IsEmpty((Array)this.colors) && i < this.colors.Length ? this.colors[i] : (DesignerColor)null });
				}
			}

			foreach (var pair in this.DataSource)
			{
				if (pair.Value == null)
					continue;

				// Items with a custom color add extra legend entries after the field entries.
				foreach (var item in pair.Value.Where(i => i.UseCustomColor))
				{
					this.LegendItems.Add(new ChartLegendItem() { Label = item.Label, Color = item.Color });
				}
			}
		}

		protected override void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change to the label type triggers a rebuild, because ShowLabel and
			// ShowPercentage are fixed when each bar is created.
			if (e.PropertyName == "ChartLabelType")
			{
				this.BuildChartElements();
			}
		}

		private CompositeBar BuildCompositeBar(AggregatedDataItem dataItem)
		{
			return new CompositeBar()
			{
				Owner = this,
				ShowContainer = this.ShowBarContainer,
				SelectionHandler = this.HandleBarSelection,
				Label = dataItem.Label,
				ShowLabel = this.ChartInfo.ChartLabelType == ChartLabelType.Value || this.ChartInfo.ChartLabelType == ChartLabelType.NameAndValue,
				ShowPercentage = this.ChartInfo.ChartLabelType == ChartLabelType.NameAndValue,
			};
		}

		private void UpdateBarValues()
		{
			// Bars whose segments sum to 30 and 10 give a total of 40 and ActualValue of 0.75 and
			// 0.25; a zero total gives every bar 0.
			double total = this.bars.Sum(item => item.Series.Sum(part => part.Item2));
			int numberOfSubBarPerColumn = 0;
			foreach (var bar in this.bars)
			{
				double value = bar.Series.Sum(item => item.Item2);
				bar.ActualValue = total != 0d ? value / total : 0d;
				numberOfSubBarPerColumn = Math.Max(numberOfSubBarPerColumn, bar.Series.Count);
			}

			// A new palette is requested whenever the largest segment count changes, so colors
			// stay stable across rebuilds that keep the same shape.
			if (this.colors == null || this.colors.Length == 0 || this.colors.Length != numberOfSubBarPerColumn)
				this.colors = this.Host.GenerateColors(numberOfSubBarPerColumn);

			this.UpdateBarColor(this.colors);
		}

		private void UpdateBarColor(DesignerColor[] colors)
		{
			foreach (var bar in this.bars)
			{
				bar.SeriesColors = colors;
				bar.UpdateStackColors();
			}
		}

		private void UpdateBarContainer()
		{
			foreach (var bar in this.bars)
			{
				bar.ShowContainer = this.ShowBarContainer;
			}
		}

		internal void HandleBarSelection(Bar bar)
		{
			// The lookup searches only the first series; if the label is not found there, the
			// selection does nothing.
			string seriesName = this.DataSource.Keys.FirstOrDefault();

			if (seriesName == null)
				return;

			var item = this.DataSource[seriesName].FirstOrDefault(i => i.Label == bar.Label);

			if (item == null)
				return;

			// Navigable items show a menu to either navigate or browse, while other items go
			// straight to browsing.
			if (item.Navigable)
			{
				ContextMenuItem[] menuItems = {
												  new ContextMenuItem(string.Format("Go to {0}", item.Label), i => this.Host.NavigateTo(item)), 
												  new ContextMenuItem(string.Format("Browse {0}", item.Label), i => this.Host.BrowseData(item))
											  };

				var menu = new ContextMenuView(menuItems) { AutoHideMenu = true };
				bar.ShowMenu(menu);
			}
			else
			{
				this.Host.BrowseData(item);
			}
		}
	}
}
