using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Cells;
using TorveNor.Design.Charts.ChartRenderer;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Xunit;

namespace TorveNor.Tests
{
	public class ExcelNumberFormatTests
	{
		/// <summary>
		/// The general format of an exported integer column has no decimal part; a floating-point
		/// column keeps its nine decimals.
		/// </summary>
		[Fact]
		public void AnIntegerColumnIsFormattedWithoutADecimalPart()
		{
			Assert.Equal("#,#########0;-#,#########0", ExcelUtility.GetExcelNumberFormatString(NumberFormat.General, CultureInfo.InvariantCulture, typeof(int)));
			Assert.Equal("#,0.000000000;-#,0.000000000", ExcelUtility.GetExcelNumberFormatString(NumberFormat.General, CultureInfo.InvariantCulture, typeof(double)));
		}

		/// <summary>
		/// An exported bubble chart with two series names plots in each series only the values of
		/// its own rows.
		/// </summary>
		[Fact]
		public void EachBubbleSeriesPlotsOnlyTheValuesOfItsOwnRows()
		{
			Workbook book = new Workbook();
			Worksheet data = book.Worksheets.Add("Data");
			DynamicDataRow[] rows = new[] { "A", "B", "A" }.Select((name, i) => new DynamicDataRow(new DataPair("Series", name), new DataPair("Label", "L" + i), new DataPair("Value", i + 1m))).ToArray();
			new BubblesRenderer().Export(new ChartOutputData { ChartDataSource = rows }, book.Worksheets[0], data);

			// The values of the data sheet rows a range such as "Data!B2: B3" names.
			double[] Plotted(string range)
			{
				int[] ends = Regex.Matches(range, @"B(\d+)").Select(m => int.Parse(m.Groups[1].Value) - 1).ToArray();
				return Enumerable.Range(ends[0], ends[1] - ends[0] + 1).Select(row => (double)data.Cells[row, 1].Value).ToArray();
			}
			Aspose.Cells.Charts.SeriesCollection series = book.Worksheets[0].Charts[0].NSeries;
			Assert.Equal(2, series.Count);
			Assert.Equal(new[] { 1d, 3d }, Plotted(series[0].Values));
			Assert.Equal(new[] { 2d }, Plotted(series[1].Values));
		}
	}
}
