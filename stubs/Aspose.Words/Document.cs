// Stand-in for Aspose.Words (not served): a Word document, opened and saved as docx through DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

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

		public Document(string fileName) : this(File.OpenRead(fileName))
		{
		}

		public Range Range
		{
			get { return new Range(this); }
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

		public void Save(string fileName)
		{
			using (FileStream stream = File.Create(fileName))
				Save(stream, SaveFormat.Docx);
		}
	}
}
