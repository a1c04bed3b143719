// Stand-in for Aspose.Pdf (not served): the vertical alignment of a stamp.
namespace Aspose.Pdf
{
	public enum VerticalAlignment
	{
		Top,
		Center,
		Bottom
	}
}
