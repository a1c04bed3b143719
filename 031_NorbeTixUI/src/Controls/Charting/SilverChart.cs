/*
 * Base class for chart controls, holding the ChartInfo that configures a chart and a collection of
 * legend items. The ChartInfo setter moves the PropertyChanged subscription from the old object to
 * the new one. It calls BeforeSettingChartInfo with the incoming value while the old one is still
 * stored, then AfterSettingChartInfo once the new one is in place, and finally raises its own
 * PropertyChanged. Subclasses override these hooks along with BuildChartElements and
 * UpdateLegendItems, whose base versions do nothing.
 */
using System.Windows.Controls;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace NorbeTix.UI.Controls.Charting
{
	public abstract class SilverChart : Control, IChart, INotifyPropertyChanged
	{
		protected ChartInfo chartInfo;
		protected ObservableCollection<ChartLegendItem> legendItems;

		public SilverChart()
		{
			this.legendItems = new ObservableCollection<ChartLegendItem>();
		}

		public ChartHost Host { get; set; }

		public ChartInfo ChartInfo
		{
			get
			{
				return chartInfo;
			}
			set
			{
				// Clear the old event
				if (chartInfo != null)
					chartInfo.PropertyChanged -= OnChartInfoPropertyChanged;

				// Runs before the field changes, so an override can still read the old chartInfo.
				BeforeSettingChartInfo(value);

				this.chartInfo = value;

				// Set the new event
				if (chartInfo != null)
					chartInfo.PropertyChanged += OnChartInfoPropertyChanged;

				AfterSettingChartInfo();

				OnPropertyChanged("ChartInfo");
			}
		}

		public ObservableCollection<ChartLegendItem> LegendItems
		{
			get
			{
				return this.legendItems;
			}
		}

		public void Show(Panel area)
		{
			area.Children.Add(this);
		}

		public abstract bool HasData { get; }

		public virtual void BuildChartElements()
		{ }

		public virtual void UpdateLegendItems()
		{
		}

		protected virtual void OnChartInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)	// Only fire this if somebody is listening.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void BeforeSettingChartInfo(ChartInfo newValue)
		{
		} // BeforeSettingChartInfo

		protected virtual void AfterSettingChartInfo()
		{
		} // AfterSettingChartInfo

		/// <summary>
		/// Needs chartInfo to be set. Any label type other than None, Name or Value yields both
		/// label and value; for example, label "Q1" with value 12 gives "Q1 12".
		/// </summary>
		protected string GetLabel(AggregatedDataItem adi)
		{
			if (chartInfo.ChartLabelType == ChartLabelType.None)
				return "";
			else if (chartInfo.ChartLabelType == ChartLabelType.Name)
				return adi.Label;
			else if (chartInfo.ChartLabelType == ChartLabelType.Value)
				return string.Format("{0}", adi.Value);
			else
				return string.Format("{0} {1:G}", adi.Label, adi.Value);
		} // GetLabel

	}
}
