// Stand-in for Aspose.Words (not served): a run of paragraphs of its own (a header or a footer).
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public abstract class Story
	{
		internal abstract OpenXmlCompositeElement StoryRoot { get; }

		public Paragraph LastParagraph
		{
			get
			{
				W.Paragraph paragraph = StoryRoot.Elements<W.Paragraph>().LastOrDefault();
				return paragraph == null ? null : new Paragraph(paragraph);
			}
		}
	}
}
