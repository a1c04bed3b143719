// Stand-in for Aspose.Words (not served): a cursor in a document's sections, headers and footers that HTML is inserted at.
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class DocumentBuilder
	{
		private Story story;
		private W.Paragraph paragraph;
		private bool atEnd;

		public DocumentBuilder(Document doc)
		{
			Document = doc;
			CurrentSection = doc.FirstSection;
		}

		public Document Document { get; private set; }

		public Section CurrentSection { get; private set; }

		public Story CurrentStory
		{
			get { return story; }
		}

		public void MoveToSection(int sectionIndex)
		{
			CurrentSection = Document.Sections[sectionIndex];
			story = null;
			paragraph = null;
			atEnd = false;
		}

		// To the start of the current section's header or footer of that kind, made when the section has none.
		public void MoveToHeaderFooter(HeaderFooterType headerFooterType)
		{
			HeaderFooter headerFooter = CurrentSection.HeadersFooters[headerFooterType];
			if (headerFooter == null)
			{
				headerFooter = new HeaderFooter(Document, headerFooterType);
				CurrentSection.HeadersFooters.Add(headerFooter);
			}
			story = headerFooter;
			paragraph = headerFooter.StoryRoot.Elements<W.Paragraph>().FirstOrDefault();
			if (paragraph == null)
				paragraph = headerFooter.StoryRoot.AppendChild(new W.Paragraph());
			atEnd = false;
		}

		// To the end of the paragraph.
		public void MoveTo(Paragraph node)
		{
			paragraph = node.Element;
			atEnd = true;
		}

		// The HTML's paragraphs go in at the cursor: before the paragraph it is at the start of, after the one it is
		// at the end of, or in place of an empty one.
		public void InsertHtml(string html)
		{
			if (paragraph == null)
				throw new System.InvalidOperationException("The builder is not in a story: move it to a header or footer first.");
			System.Collections.Generic.List<W.Paragraph> paragraphs = HtmlToParagraphs.Convert(html);
			if (paragraphs.Count == 0)
				return;
			bool empty = !paragraph.Elements<W.Run>().Any() && !paragraph.Elements<W.Hyperlink>().Any();
			OpenXmlElement anchor = paragraph;
			if (atEnd || empty)
			{
				foreach (W.Paragraph added in paragraphs)
				{
					anchor.InsertAfterSelf(added);
					anchor = added;
				}
			}
			else
			{
				foreach (W.Paragraph added in paragraphs)
					paragraph.InsertBeforeSelf(added);
			}
			if (empty)
				paragraph.Remove();
			paragraph = paragraphs[paragraphs.Count - 1];
			atEnd = true;
		}
	}
}
