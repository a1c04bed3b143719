// Stand-in for Aspose.Pdf (not served): a piece of flowing page content.
namespace Aspose.Pdf
{
	public abstract class BaseParagraph
	{
	}
}
