// Stand-in for Aspose.Pdf (not served): a line of text stamped on a page, placed by its alignment and
// margins.
namespace Aspose.Pdf
{
	public class TextStamp
	{
		public TextStamp(string value)
		{
			Value = value;
			TextState = new TextState();
			HorizontalAlignment = HorizontalAlignment.Center;
			VerticalAlignment = VerticalAlignment.Center;
		}

		public string Value { get; set; }
		public TextState TextState { get; private set; }
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
		public double TopMargin { get; set; }
		public double BottomMargin { get; set; }
		public double LeftMargin { get; set; }
		public double RightMargin { get; set; }
	}
}
