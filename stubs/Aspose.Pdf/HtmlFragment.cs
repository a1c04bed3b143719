// Stand-in for Aspose.Pdf (not served): HTML laid out on a page when the document is saved, running on
// over new pages as needed.
namespace Aspose.Pdf
{
	public class HtmlFragment : BaseParagraph
	{
		public HtmlFragment(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}
}
