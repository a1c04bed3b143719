// Stand-in for Aspose.Words (not served): one section of a document, held by its section properties element
// (the body's last one, or the one in the properties of the paragraph that ends the section).
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class Section
	{
		private readonly Document document;
		private W.SectionProperties properties;
		// The content of a section imported into the document and not yet appended to its body.
		private readonly List<OpenXmlElement> detached;

		internal Section(Document document, W.SectionProperties properties)
		{
			this.document = document;
			this.properties = properties;
		}

		internal Section(Document document, W.SectionProperties properties, List<OpenXmlElement> content)
			: this(document, properties)
		{
			detached = content;
		}

		public Document Document
		{
			get { return document; }
		}

		internal W.SectionProperties Properties
		{
			get { return properties; }
		}

		internal bool IsDetached
		{
			get { return detached != null; }
		}

		// The paragraph that ends the section, or the body's own section properties for the last section.
		private OpenXmlElement End
		{
			get { return properties.Parent is W.ParagraphProperties ? properties.Parent.Parent : properties; }
		}

		// The body elements of the section, without its section properties.
		internal List<OpenXmlElement> Content
		{
			get
			{
				if (detached != null)
					return detached;
				OpenXmlElement end = End;
				List<OpenXmlElement> content = new List<OpenXmlElement>();
				foreach (OpenXmlElement element in end.ElementsBefore().Reverse())
				{
					if (element is W.Paragraph paragraph && paragraph.ParagraphProperties?.GetFirstChild<W.SectionProperties>() != null)
						break;
					content.Insert(0, element);
				}
				if (end is W.Paragraph)
					content.Add(end);
				return content;
			}
		}

		public Body Body
		{
			get { return new Body(this); }
		}

		public PageSetup PageSetup
		{
			get { return new PageSetup(document, properties); }
		}

		public HeaderFooterCollection HeadersFooters
		{
			get { return new HeaderFooterCollection(document, properties); }
		}

		public void ClearHeadersFooters()
		{
			foreach (HeaderFooter headerFooter in HeadersFooters)
				headerFooter.ChildNodes.Clear();
		}

		// Copies the content of the other section to the end of this one; this section keeps its own properties.
		public void AppendContent(Section sourceSection)
		{
			List<OpenXmlElement> copies = NodeImporter.Import(sourceSection.Document, document, sourceSection.Content, ImportFormatMode.KeepSourceFormatting);
			foreach (W.Paragraph paragraph in copies.OfType<W.Paragraph>())
				paragraph.ParagraphProperties?.RemoveAllChildren<W.SectionProperties>();
			OpenXmlElement end = End;
			if (end == properties)
			{
				foreach (OpenXmlElement copy in copies)
					end.InsertBeforeSelf(copy);
				return;
			}
			OpenXmlElement last = end;
			foreach (OpenXmlElement copy in copies)
			{
				last.InsertAfterSelf(copy);
				last = copy;
			}
			if (last == end)
				return;
			if (!(last is W.Paragraph))
			{
				W.Paragraph closing = new W.Paragraph();
				last.InsertAfterSelf(closing);
				last = closing;
			}
			properties.Remove();
			W.Paragraph lastParagraph = (W.Paragraph)last;
			if (lastParagraph.ParagraphProperties == null)
				lastParagraph.PrependChild(new W.ParagraphProperties());
			lastParagraph.ParagraphProperties.AppendChild(properties);
		}
	}
}
