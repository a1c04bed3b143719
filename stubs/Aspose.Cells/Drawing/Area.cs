// Stand-in for Aspose.Cells (not served): the fill of a chart part.
using System.Drawing;
using Aspose.Cells.Charts;

namespace Aspose.Cells.Drawing
{
	public class Area
	{
		private Color foregroundColor = Color.Empty;

		public FormattingType Formatting { get; set; }

		/// <summary>
		/// The fill colour; setting it makes the fill the area's own.
		/// </summary>
		public Color ForegroundColor
		{
			get { return foregroundColor; }
			set
			{
				foregroundColor = value;
				Formatting = FormattingType.Custom;
			}
		}
	}
}
