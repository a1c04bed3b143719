// Stand-in for Aspose.Words (not served): a Word document, opened and saved as docx through DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class Document
	{
		private readonly MemoryStream package;
		private readonly WordprocessingDocument word;

		public Document(Stream stream)
		{
			package = new MemoryStream();
			stream.CopyTo(package);
			package.Position = 0;
			word = WordprocessingDocument.Open(package, true);
		}

		public Document(string fileName) : this(new MemoryStream(File.ReadAllBytes(fileName)))
		{
		}

		internal WordprocessingDocument Word
		{
			get { return word; }
		}

		public SectionCollection Sections
		{
			get { return new SectionCollection(this); }
		}

		// The nodes of the given type in the document's body; isDeep also takes those nested in others.
		public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep)
		{
			return new NodeCollection(word.MainDocumentPart.Document.Body, nodeType, isDeep);
		}

		public Section FirstSection
		{
			get { SectionCollection sections = Sections; return sections.Count == 0 ? null : sections[0]; }
		}

		public Section LastSection
		{
			get { SectionCollection sections = Sections; return sections.Count == 0 ? null : sections[sections.Count - 1]; }
		}

		// A copy of the other document's section that belongs to this document, to be appended with AppendChild.
		public Section ImportNode(Section sourceSection, bool isImportChildren)
		{
			return ImportNode(sourceSection, isImportChildren, ImportFormatMode.KeepSourceFormatting);
		}

		private Section ImportNode(Section sourceSection, bool isImportChildren, ImportFormatMode importFormatMode)
		{
			List<OpenXmlElement> elements = isImportChildren ? new List<OpenXmlElement>(sourceSection.Content) : new List<OpenXmlElement>();
			elements.Add(sourceSection.Properties);
			List<OpenXmlElement> copies = NodeImporter.Import(sourceSection.Document, this, elements, importFormatMode);
			W.SectionProperties properties = (W.SectionProperties)copies[copies.Count - 1];
			copies.RemoveAt(copies.Count - 1);
			foreach (W.Paragraph paragraph in copies.OfType<W.Paragraph>())
				paragraph.ParagraphProperties?.RemoveAllChildren<W.SectionProperties>();
			return new Section(this, properties, copies);
		}

		// Appends an imported section after the last one: the last section's properties move into a paragraph
		// that ends it, and the new section's become the body's own.
		public Section AppendChild(Section section)
		{
			W.Body body = word.MainDocumentPart.Document.Body;
			W.SectionProperties last = LastSection.Properties;
			last.Remove();
			W.Paragraph closing = body.Elements<W.Paragraph>().LastOrDefault();
			if (closing == null || closing != body.LastChild || closing.ParagraphProperties?.GetFirstChild<W.SectionProperties>() != null)
			{
				closing = new W.Paragraph();
				body.AppendChild(closing);
			}
			if (closing.ParagraphProperties == null)
				closing.PrependChild(new W.ParagraphProperties());
			closing.ParagraphProperties.AppendChild(last);
			foreach (OpenXmlElement element in section.Content)
				body.AppendChild(element);
			body.AppendChild(section.Properties);
			return new Section(this, section.Properties);
		}

		public void AppendDocument(Document sourceDocument, ImportFormatMode importFormatMode)
		{
			foreach (Section section in sourceDocument.Sections)
				AppendChild(ImportNode(section, true, importFormatMode));
		}

		public Range Range
		{
			get { return new Range(this); }
		}

		// No layout is done here: the page count Word stored with the document (docProps/app.xml) when there is
		// one, else one page plus one for each explicit page break and each section break that starts a new page.
		public int PageCount
		{
			get
			{
				int stored;
				if (int.TryParse(word.ExtendedFilePropertiesPart?.Properties?.Pages?.Text, out stored) && stored > 0)
					return stored;
				W.Body body = word.MainDocumentPart?.Document?.Body;
				if (body == null)
					return 1;
				int breaks = body.Descendants<W.Break>().Count(b => b.Type != null && b.Type.Value == W.BreakValues.Page);
				breaks += body.Descendants<W.ParagraphProperties>().Count(p => p.PageBreakBefore != null);
				breaks += body.Descendants<W.ParagraphProperties>().Select(p => p.GetFirstChild<W.SectionProperties>())
					.Count(s => s != null && (s.GetFirstChild<W.SectionType>()?.Val == null || s.GetFirstChild<W.SectionType>().Val.Value != W.SectionMarkValues.Continuous));
				return breaks + 1;
			}
		}

		// The parts whose text the document holds: the body, then each header and footer.
		internal IEnumerable<OpenXmlElement> Stories
		{
			get
			{
				MainDocumentPart main = word.MainDocumentPart;
				if (main == null)
					yield break;
				if (main.Document?.Body != null)
					yield return main.Document.Body;
				foreach (HeaderPart header in main.HeaderParts)
					if (header.Header != null)
						yield return header.Header;
				foreach (FooterPart footer in main.FooterParts)
					if (footer.Footer != null)
						yield return footer.Footer;
			}
		}

		public void Save(Stream stream, SaveFormat saveFormat)
		{
			using (WordprocessingDocument copy = (WordprocessingDocument)word.Clone(stream))
			{
			}
		}

		public void Save(string fileName, Saving.SaveOptions saveOptions)
		{
			if (saveOptions is Saving.HtmlSaveOptions htmlSaveOptions && htmlSaveOptions.SaveFormat == SaveFormat.Html)
				new Saving.HtmlWriter(word.MainDocumentPart, htmlSaveOptions, fileName).Write(fileName);
			else if (saveOptions.SaveFormat == SaveFormat.Docx)
				Save(fileName);
			else
				throw new System.NotSupportedException("The Aspose.Words stand-in does not save as " + saveOptions.SaveFormat + ".");
		}

		// The format follows the file's extension, as in the library; docx and HTML are written here.
		public void Save(string fileName)
		{
			string extension = Path.GetExtension(fileName).ToLowerInvariant();
			if (extension == ".html" || extension == ".htm")
			{
				Save(fileName, new Saving.HtmlSaveOptions());
				return;
			}
			if (extension != ".docx")
				throw new System.NotSupportedException("The Aspose.Words stand-in saves documents as .docx or .html only, not as " + extension + ".");
			using (FileStream stream = File.Create(fileName))
				Save(stream, SaveFormat.Docx);
		}
	}
}
