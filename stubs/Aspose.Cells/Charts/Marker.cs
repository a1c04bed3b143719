// Stand-in for Aspose.Cells (not served): the markers of a line or scatter series.
namespace Aspose.Cells.Charts
{
	public class Marker
	{
		public Marker()
		{
			MarkerSizePx = 7;
		}

		public ChartMarkerType MarkerStyle { get; set; }

		public int MarkerSizePx { get; set; }
	}
}
