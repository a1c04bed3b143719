// Stand-in for Aspose.Cells (not served): how the active worksheet is written as separated text.
namespace Aspose.Cells
{
	public class TxtSaveOptions : SaveOptions
	{
		public TxtSaveOptions(SaveFormat saveFormat) : base(saveFormat)
		{
			Separator = ',';
			QuoteType = TxtValueQuoteType.Normal;
		}

		public char Separator { get; set; }

		public TxtValueQuoteType QuoteType { get; set; }
	}
}
