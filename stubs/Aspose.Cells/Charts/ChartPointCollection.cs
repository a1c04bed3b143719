// Stand-in for Aspose.Cells (not served): the points of a series, one per cell of its values.
using System.Collections.Generic;

namespace Aspose.Cells.Charts
{
	public class ChartPointCollection
	{
		private readonly Series series;
		private readonly Dictionary<int, ChartPoint> points = new Dictionary<int, ChartPoint>();

		internal ChartPointCollection(Series series)
		{
			this.series = series;
		}

		public int Count
		{
			get { return CellReferences.Count(series.Values); }
		}

		public ChartPoint this[int index]
		{
			get
			{
				ChartPoint point;
				if (!points.TryGetValue(index, out point))
				{
					point = new ChartPoint();
					points[index] = point;
				}
				return point;
			}
		}

		internal IEnumerable<KeyValuePair<int, ChartPoint>> Formatted
		{
			get { return points; }
		}
	}
}
