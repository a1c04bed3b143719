// Stand-in for Aspose.Pdf (not served): saves a PDF as a Word document: the text of each page, read by PdfPig in
// reading order, one paragraph per line, each page after a page break.
using System.IO;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Pdf
{
	internal static class WordWriter
	{
		public static void Write(byte[] pdfBytes, Stream output)
		{
			using (var pdf = UglyToad.PdfPig.PdfDocument.Open(pdfBytes))
			using (var package = new MemoryStream())
			{
				using (WordprocessingDocument word = WordprocessingDocument.Create(package, WordprocessingDocumentType.Document))
				{
					MainDocumentPart main = word.AddMainDocumentPart();
					W.Body body = new W.Body();
					for (int number = 1; number <= pdf.NumberOfPages; number++)
					{
						if (number > 1)
							body.AppendChild(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
						string text = ContentOrderTextExtractor.GetText(pdf.GetPage(number), true);
						foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
							body.AppendChild(new W.Paragraph(new W.Run(new W.Text(Regex.Replace(line, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", "")) { Space = SpaceProcessingModeValues.Preserve })));
					}
					body.AppendChild(new W.SectionProperties());
					main.Document = new W.Document(body);
				}
				package.Position = 0;
				package.CopyTo(output);
			}
		}
	}
}
