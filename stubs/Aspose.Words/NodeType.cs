// Stand-in for Aspose.Words (not served): the kinds of node that the stand-in tells apart.
namespace Aspose.Words
{
	public enum NodeType
	{
		Any,
		Paragraph,
		Table,
		Shape,
		StructuredDocumentTag
	}
}
