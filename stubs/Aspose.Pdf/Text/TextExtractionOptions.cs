// Stand-in for Aspose.Pdf (not served): how text is read from pages.
namespace Aspose.Pdf.Text
{
	public class TextExtractionOptions
	{
		public enum TextFormattingMode
		{
			Pure,
			Raw
		}

		public TextExtractionOptions(TextFormattingMode formattingMode)
		{
			FormattingMode = formattingMode;
		}

		public TextFormattingMode FormattingMode { get; private set; }
	}
}
