// Stand-in for Aspose.Pdf (not served): a rectangle in points from the lower left and upper right corners.
namespace Aspose.Pdf
{
	public class Rectangle
	{
		public Rectangle(double llx, double lly, double urx, double ury)
		{
			LLX = llx;
			LLY = lly;
			URX = urx;
			URY = ury;
		}

		public double LLX { get; private set; }
		public double LLY { get; private set; }
		public double URX { get; private set; }
		public double URY { get; private set; }

		public double Width
		{
			get { return URX - LLX; }
		}

		public double Height
		{
			get { return URY - LLY; }
		}
	}
}
