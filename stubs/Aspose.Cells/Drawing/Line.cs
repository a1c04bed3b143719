// Stand-in for Aspose.Cells (not served): a chart line, such as the leader lines of a pie.
using System.Drawing;

namespace Aspose.Cells.Drawing
{
	public class Line
	{
		public Line()
		{
			Color = Color.Empty;
		}

		public bool IsVisible { get; set; }

		public LineType Style { get; set; }

		public WeightType Weight { get; set; }

		public Color Color { get; set; }
	}
}
