// Stand-in for Aspose.Cells (not served): one data series of a chart, its cells given as references
// such as "Data!B1:B5".
using Aspose.Cells.Drawing;

namespace Aspose.Cells.Charts
{
	public class Series
	{
		internal Series(ChartType type, string values)
		{
			Type = type;
			Values = values;
			Area = new Area();
			Marker = new Marker();
			DataLabels = new DataLabels();
			LeaderLines = new Line();
			Points = new ChartPointCollection(this);
			BubbleScale = 100;
		}

		public ChartType Type { get; set; }

		public string Name { get; set; }

		public string Values { get; set; }

		public string XValues { get; set; }

		public string BubbleSizes { get; set; }

		public int BubbleScale { get; set; }

		public bool IsColorVaried { get; set; }

		public Area Area { get; private set; }

		public Marker Marker { get; private set; }

		public DataLabels DataLabels { get; private set; }

		public bool HasLeaderLines { get; set; }

		public Line LeaderLines { get; private set; }

		public ChartPointCollection Points { get; private set; }
	}
}
