// Stand-in for Aspose.Words (not served): the picture a shape shows, kept as encoded image bytes.
using SkiaSharp;

namespace Aspose.Words.Drawing
{
	public class ImageData
	{
		private readonly Shape shape;
		private byte[] imageBytes;

		internal ImageData(Shape shape)
		{
			this.shape = shape;
		}

		internal byte[] ImageBytes
		{
			get { return imageBytes; }
		}

		public ImageSize ImageSize { get; private set; }

		// The bitmap is stored as PNG.
		public void SetImage(SKBitmap image)
		{
			if (image == null)
				throw new System.ArgumentNullException(nameof(image));
			using (SKImage skImage = SKImage.FromBitmap(image))
			using (SKData data = skImage.Encode(SKEncodedImageFormat.Png, 100))
				SetImage(data.ToArray());
		}

		public void SetImage(byte[] imageBytes)
		{
			if (imageBytes == null)
				throw new System.ArgumentNullException(nameof(imageBytes));
			SKEncodedImageFormat format;
			using (SKCodec codec = SKCodec.Create(new SKMemoryStream(imageBytes)))
			{
				// SkiaSharp cannot read formats such as EMF and WMF, so they are refused here,
				// while Aspose.Words accepts them as images.
				if (codec == null)
					throw new System.ArgumentException("The image format is not supported.", nameof(imageBytes));
				ImageSize = new ImageSize(codec.Info.Width, codec.Info.Height);
				format = codec.EncodedFormat;
			}
			// Word shows PNG, JPEG, GIF and BMP; other formats are stored as PNG.
			if (format != SKEncodedImageFormat.Png && format != SKEncodedImageFormat.Jpeg && format != SKEncodedImageFormat.Gif && format != SKEncodedImageFormat.Bmp)
			{
				using (SKBitmap bitmap = SKBitmap.Decode(imageBytes))
				using (SKImage skImage = SKImage.FromBitmap(bitmap))
				using (SKData data = skImage.Encode(SKEncodedImageFormat.Png, 100))
					imageBytes = data.ToArray();
				format = SKEncodedImageFormat.Png;
			}
			Format = format;
			this.imageBytes = imageBytes;
			shape.ImageSet();
		}

		internal SKEncodedImageFormat Format { get; private set; }

		internal ImageData CopyFor(Shape other)
		{
			return new ImageData(other) { imageBytes = imageBytes, ImageSize = ImageSize, Format = Format };
		}
	}
}
