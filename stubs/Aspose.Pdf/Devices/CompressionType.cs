// Stand-in for Aspose.Pdf (not served): the compression of the pages of a TIFF file.
namespace Aspose.Pdf.Devices
{
	public enum CompressionType
	{
		None,
		LZW
	}
}
