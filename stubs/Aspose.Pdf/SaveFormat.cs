// Stand-in for Aspose.Pdf (not served): the formats a document is saved in.
namespace Aspose.Pdf
{
	public enum SaveFormat
	{
		Pdf,
		DocX,
		Excel
	}
}
