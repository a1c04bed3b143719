// Stand-in for Aspose.Words (not served): where the styles of a document saved as HTML are written.
namespace Aspose.Words.Saving
{
	public enum CssStyleSheetType
	{
		Inline,
		Embedded,
		External
	}
}
