// Stand-in for Aspose.Pdf (not served): the header or footer band of a page, which keeps its margin
// clear of the page's flowing content.
namespace Aspose.Pdf
{
	public class HeaderFooter
	{
		public HeaderFooter()
		{
			Margin = new MarginInfo();
		}

		public MarginInfo Margin { get; set; }
	}
}
