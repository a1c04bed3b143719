// Stand-in for Aspose.Words (not served): the kinds of header and footer a section holds.
namespace Aspose.Words
{
	public enum HeaderFooterType
	{
		HeaderEven,
		HeaderPrimary,
		FooterEven,
		FooterPrimary,
		HeaderFirst,
		FooterFirst
	}
}
