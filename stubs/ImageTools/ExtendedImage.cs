// Stand-in for ImageTools' ExtendedImage and PNG decoder: a PNG decoded by WPF's PngBitmapDecoder, handed on as a WriteableBitmap
using System.IO;
using System.Windows.Media.Imaging;

namespace ImageTools
{
	/// <summary>A decoded image.</summary>
	public class ExtendedImage
	{
		internal BitmapSource Frame { get; set; }

		/// <summary>The image as a bitmap that WPF can show (null before it is decoded).</summary>
		public WriteableBitmap ToBitmap()
		{
			return Frame == null ? null : new WriteableBitmap(Frame);
		}
	}
}

namespace ImageTools.IO.Png
{
	public class PngDecoder
	{
		/// <summary>Decodes the PNG in the stream into the image; bytes that are no PNG throw.</summary>
		public void Decode(ExtendedImage image, Stream stream)
		{
			var decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
			image.Frame = decoder.Frames[0];
		}
	}
}
