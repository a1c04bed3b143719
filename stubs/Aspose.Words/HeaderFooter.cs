// Stand-in for Aspose.Words (not served): one header or footer, held by the root element of its part.
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class HeaderFooter : Story
	{
		private readonly OpenXmlCompositeElement root;
		private readonly OpenXmlPart part;

		internal HeaderFooter(OpenXmlPart part, OpenXmlCompositeElement root, HeaderFooterType headerFooterType)
		{
			this.part = part;
			this.root = root;
			HeaderFooterType = headerFooterType;
		}

		// A new, empty header or footer part of the document, that a section refers to once added to its HeadersFooters.
		public HeaderFooter(Document doc, HeaderFooterType headerFooterType)
		{
			HeaderFooterType = headerFooterType;
			MainDocumentPart main = doc.Word.MainDocumentPart;
			if (IsHeader)
			{
				HeaderPart header = main.AddNewPart<HeaderPart>();
				header.Header = new W.Header();
				part = header;
				root = header.Header;
			}
			else
			{
				FooterPart footer = main.AddNewPart<FooterPart>();
				footer.Footer = new W.Footer();
				part = footer;
				root = footer.Footer;
			}
		}

		internal override OpenXmlCompositeElement StoryRoot
		{
			get { return root; }
		}

		internal OpenXmlPart Part
		{
			get { return part; }
		}

		public HeaderFooterType HeaderFooterType { get; private set; }

		public bool IsHeader
		{
			get { return HeaderFooterType == HeaderFooterType.HeaderPrimary || HeaderFooterType == HeaderFooterType.HeaderFirst || HeaderFooterType == HeaderFooterType.HeaderEven; }
		}

		public NodeCollection ChildNodes
		{
			get { return new NodeCollection(root); }
		}

		// The node goes in at the end of the header or footer; a paragraph's shapes get their images in this part.
		public Node AppendChild(Node newChild)
		{
			root.AppendChild(newChild.Element);
			if (newChild is Paragraph paragraph)
				paragraph.Placed();
			return newChild;
		}
	}
}
