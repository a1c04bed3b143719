// Stand-in for Aspose.Cells (not served): the underline of a font.
namespace Aspose.Cells
{
	public enum FontUnderlineType
	{
		None,
		Single
	}
}
