// Stand-in for Aspose.Words (not served): the formats a document is saved in.
namespace Aspose.Words
{
	public enum SaveFormat
	{
		Docx,
		Html
	}
}
