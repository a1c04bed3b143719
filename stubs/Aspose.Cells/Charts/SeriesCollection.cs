// Stand-in for Aspose.Cells (not served): the series of a chart.
using System.Collections.Generic;

namespace Aspose.Cells.Charts
{
	public class SeriesCollection
	{
		private readonly Chart chart;
		private readonly List<Series> series = new List<Series>();

		internal SeriesCollection(Chart chart)
		{
			this.chart = chart;
		}

		/// <summary>
		/// Whether each point (or series) gets its own colour.
		/// </summary>
		public bool IsColorVaried { get; set; }

		public int Count
		{
			get { return series.Count; }
		}

		public Series this[int index]
		{
			get { return series[index]; }
		}

		/// <summary>
		/// Adds a series whose values are the cells of the area, such as "Data!B1:B5", and returns its index.
		/// </summary>
		public int Add(string area, bool isVertical)
		{
			series.Add(new Series(chart.Type, area));
			return series.Count - 1;
		}

		internal List<Series> Items
		{
			get { return series; }
		}
	}
}
