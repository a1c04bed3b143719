// Stand-in for Aspose.Pdf (not served): page or block margins in points.
namespace Aspose.Pdf
{
	public class MarginInfo
	{
		public MarginInfo()
		{
		}

		public MarginInfo(double left, double bottom, double right, double top)
		{
			Left = left;
			Bottom = bottom;
			Right = right;
			Top = top;
		}

		public double Left { get; set; }
		public double Bottom { get; set; }
		public double Right { get; set; }
		public double Top { get; set; }
	}
}
