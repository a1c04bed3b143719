// Stand-in for Aspose.Pdf (not served): how a document is written as TIFF.
namespace Aspose.Pdf.Devices
{
	public class TiffSettings
	{
		public CompressionType Compression { get; set; } = CompressionType.LZW;
	}
}
