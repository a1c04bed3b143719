// Stand-in for Aspose.Pdf (not served): collects the text of the pages it visits, read by PdfPig in
// reading order; Pure keeps the layout's blank lines, Raw gives the lines only.
using System.Collections.Generic;
using System.Text;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace Aspose.Pdf.Text
{
	public class TextAbsorber
	{
		private readonly StringBuilder text = new StringBuilder();

		public TextAbsorber(TextExtractionOptions extractionOptions)
		{
			ExtractionOptions = extractionOptions;
		}

		public TextExtractionOptions ExtractionOptions { get; private set; }

		public string Text
		{
			get { return text.ToString(); }
		}

		internal void Visit(Document document, IEnumerable<int> numbers)
		{
			using (var pdf = UglyToad.PdfPig.PdfDocument.Open(document.ReadableBytes()))
			{
				bool pure = ExtractionOptions.FormattingMode == TextExtractionOptions.TextFormattingMode.Pure;
				foreach (int number in numbers)
				{
					if (text.Length > 0)
						text.Append("\r\n");
					text.Append(ContentOrderTextExtractor.GetText(pdf.GetPage(number), pure));
				}
			}
		}
	}
}
