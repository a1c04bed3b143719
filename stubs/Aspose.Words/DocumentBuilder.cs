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
		// Set when the cursor is inside a paragraph, after this element (a bookmark start or an inserted image).
		private OpenXmlElement insertAfter;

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
			insertAfter = null;
		}

		// To the start of the first paragraph of the document's body.
		public void MoveToDocumentStart()
		{
			CurrentSection = Document.FirstSection;
			story = null;
			W.Body body = Document.Word.MainDocumentPart.Document.Body;
			paragraph = body.Descendants<W.Paragraph>().FirstOrDefault();
			if (paragraph == null)
				paragraph = body.InsertAt(new W.Paragraph(), 0);
			atEnd = false;
			insertAfter = null;
		}

		// Just after the start of the bookmark; false when the document has no bookmark of that name.
		public bool MoveToBookmark(string bookmarkName)
		{
			Bookmark bookmark = Document.Range.Bookmarks[bookmarkName];
			if (bookmark == null)
				return false;
			story = null;
			W.BookmarkStart start = bookmark.Start;
			paragraph = start.Ancestors<W.Paragraph>().FirstOrDefault();
			if (paragraph != null)
			{
				insertAfter = start;
			}
			else
			{
				// A bookmark between paragraphs: the cursor goes to the start of the next one.
				paragraph = start.ElementsAfter().OfType<W.Paragraph>().FirstOrDefault();
				if (paragraph == null)
				{
					paragraph = new W.Paragraph();
					start.InsertAfterSelf(paragraph);
				}
				insertAfter = null;
			}
			atEnd = false;
			return true;
		}

		// The image goes in at the cursor as an inline shape of its own size; the cursor stays after it.
		public Drawing.Shape InsertImage(byte[] imageBytes)
		{
			if (paragraph == null)
				MoveToDocumentStart();
			Drawing.Shape shape = new Drawing.Shape(Document, Drawing.ShapeType.Image);
			shape.WrapType = Drawing.WrapType.Inline;
			shape.ImageData.SetImage(imageBytes);
			shape.Width = shape.ImageData.ImageSize.WidthPoints;
			shape.Height = shape.ImageData.ImageSize.HeightPoints;
			W.Run run = new W.Run();
			if (insertAfter != null)
				insertAfter.InsertAfterSelf(run);
			else if (atEnd)
				paragraph.AppendChild(run);
			else if (paragraph.ParagraphProperties != null)
				paragraph.ParagraphProperties.InsertAfterSelf(run);
			else
				paragraph.PrependChild(run);
			insertAfter = run;
			shape.Attach(run);
			return shape;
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
			insertAfter = null;
		}

		// To the end of the paragraph.
		public void MoveTo(Paragraph node)
		{
			paragraph = node.ParagraphElement;
			atEnd = true;
			insertAfter = null;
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
			insertAfter = null;
		}
	}
}
