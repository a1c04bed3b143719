/*
 * Draws grouped data as bars, either side by side or stacked, as chosen in the constructor.
 */
using C1.Silverlight.Chart;

using TorveNor.Design.Report;

using ChartType = TorveNor.Design.Report.ChartType;

namespace NorbeTix.UI.Controls.Charting
{
	public class BarsChart : C1BaseMultiSeriesChart
	{
		private bool stacked = false;
		
		public BarsChart(bool stacked)
			: base(ChartType.Bars)
		{
			this.stacked = stacked;
		}

		/// <summary>
		/// Base setup is not called: here the value limits go on the X axis and label rotation on
		/// the Y axis, the reverse of the base class.
		/// </summary>
		protected override void SetupChart(C1Chart chart)
		{
			if (ChartInfo.SetMinimum)
			{
				chart.View.AxisX.AutoMin = false;
				chart.View.AxisX.Min = (double)ChartInfo.MinimumBarsValue;
			}
			
			if (ChartInfo.SetMaximum)
			{
				chart.View.AxisX.AutoMax = false;
				chart.View.AxisX.Max = (double)ChartInfo.MaximumBarsValue;
			}
			
			if (ChartInfo.RotateLabels)
			{
				chart.View.AxisY.AnnoAngle = ChartInfo.RotateLabelsAngle;
			}
			
			chart.ChartType = stacked ? C1.Silverlight.Chart.ChartType.BarStacked : C1.Silverlight.Chart.ChartType.Bar;
		}
	}
}
