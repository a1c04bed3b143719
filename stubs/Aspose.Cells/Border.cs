// Stand-in for Aspose.Cells (not served): one side of a cell border.
using System.Drawing;

namespace Aspose.Cells
{
	public class Border
	{
		public CellBorderType LineStyle { get; set; }

		public Color Color { get; set; }
	}
}
