// Stand-in for Aspose.Cells (not served): the charts of a worksheet.
using System.Collections;
using System.Collections.Generic;

namespace Aspose.Cells.Charts
{
	public class ChartCollection : IEnumerable<Chart>
	{
		private readonly List<Chart> charts = new List<Chart>();

		public int Count
		{
			get { return charts.Count; }
		}

		public Chart this[int index]
		{
			get { return charts[index]; }
		}

		/// <summary>
		/// Adds a chart over the cells from the upper left to the lower right one and returns its index.
		/// </summary>
		public int Add(ChartType type, int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn)
		{
			charts.Add(new Chart(type, upperLeftRow, upperLeftColumn, lowerRightRow, lowerRightColumn));
			return charts.Count - 1;
		}

		public IEnumerator<Chart> GetEnumerator()
		{
			return charts.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
