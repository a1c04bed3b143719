// Stand-in for Aspose.Words (not served): the size of an image in pixels and, at 96 pixels an inch, in points.
namespace Aspose.Words.Drawing
{
	public class ImageSize
	{
		internal ImageSize(int widthPixels, int heightPixels)
		{
			WidthPixels = widthPixels;
			HeightPixels = heightPixels;
		}

		public int WidthPixels { get; private set; }

		public int HeightPixels { get; private set; }

		public double WidthPoints
		{
			get { return WidthPixels * 72.0 / 96.0; }
		}

		public double HeightPoints
		{
			get { return HeightPixels * 72.0 / 96.0; }
		}
	}
}
