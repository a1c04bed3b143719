// Stand-in for Aspose.Pdf (not served): the horizontal alignment of a stamp.
namespace Aspose.Pdf
{
	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right
	}
}
