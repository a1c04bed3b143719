// Stand-in for Aspose.Pdf (not served): the resolution, in dots per inch, that pages are rendered at.
namespace Aspose.Pdf.Devices
{
	public class Resolution
	{
		public Resolution(int value)
		{
			X = value;
			Y = value;
		}

		public Resolution(int valueX, int valueY)
		{
			X = valueX;
			Y = valueY;
		}

		public int X { get; set; }

		public int Y { get; set; }
	}
}
