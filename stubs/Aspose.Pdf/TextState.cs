// Stand-in for Aspose.Pdf (not served): the font of a text stamp.
namespace Aspose.Pdf
{
	public class TextState
	{
		public TextState()
		{
			FontSize = 12;
		}

		public float FontSize { get; set; }
	}
}
