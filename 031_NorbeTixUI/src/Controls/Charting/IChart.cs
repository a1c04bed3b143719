/*
 * Chart contract: tied to a host and chart settings, it builds its elements, shows them in a panel
 * and exposes legend items.
 */
using TorveNor.Design.Report;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Charting
{
	public interface IChart
	{
		ChartHost Host { get; set; }
		ChartInfo ChartInfo { get; set; }

		bool HasData { get; }

		void Show( Panel area );

		void BuildChartElements();

        ObservableCollection<ChartLegendItem> LegendItems { get; }
	}
}
