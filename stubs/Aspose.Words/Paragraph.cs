// Stand-in for Aspose.Words (not served): one paragraph of a story.
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class Paragraph
	{
		internal Paragraph(W.Paragraph element)
		{
			Element = element;
		}

		internal W.Paragraph Element { get; private set; }
	}
}
