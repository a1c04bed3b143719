// Stand-in for Aspose.Cells (not served): a chart on a worksheet, written into the xlsx file as a
// DrawingML chart when the workbook is saved.
namespace Aspose.Cells.Charts
{
	public class Chart
	{
		internal Chart(ChartType type, int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn)
		{
			Type = type;
			UpperLeftRow = upperLeftRow;
			UpperLeftColumn = upperLeftColumn;
			LowerRightRow = lowerRightRow;
			LowerRightColumn = lowerRightColumn;
			Title = new Title();
			Legend = new Legend();
			PlotArea = new PlotArea();
			ValueAxis = new Axis();
			NSeries = new SeriesCollection(this);
			ShowLegend = true;
			Style = 2;
		}

		internal int UpperLeftRow { get; private set; }
		internal int UpperLeftColumn { get; private set; }
		internal int LowerRightRow { get; private set; }
		internal int LowerRightColumn { get; private set; }

		/// <summary>
		/// The type of the chart; series added later take it.
		/// </summary>
		public ChartType Type { get; set; }

		/// <summary>
		/// The built-in chart style number (1 to 48).
		/// </summary>
		public int Style { get; set; }

		public bool AutoScaling { get; set; }

		public Title Title { get; private set; }

		public Legend Legend { get; private set; }

		public bool ShowLegend { get; set; }

		public bool ShowDataTable { get; set; }

		public PlotArea PlotArea { get; private set; }

		public Axis ValueAxis { get; private set; }

		public SeriesCollection NSeries { get; private set; }

		/// <summary>
		/// Checks that every series refers to cells that can be read; the values themselves are read when
		/// the workbook is saved.
		/// </summary>
		public void Calculate()
		{
			foreach (Series series in NSeries.Items)
			{
				CellReferences.Parse(series.Values);
				if (series.XValues != null)
					CellReferences.Parse(series.XValues);
				if (series.BubbleSizes != null)
					CellReferences.Parse(series.BubbleSizes);
			}
		}
	}
}
