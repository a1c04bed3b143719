/*
 * Series contract for the toolkit chart: its owning chart, data points, legend item and data point
 * style.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;

namespace NorbeTix.UI.Controls.Charting
{
	public interface IToolkitSeries
	{
		ToolkitChart Owner { get; set; }

		IEnumerable<DataPoint> DataPoints { get; }

		LegendItem LegendItem { get; }

		System.Windows.Style DataPointStyle { get; }
		
	}
}
