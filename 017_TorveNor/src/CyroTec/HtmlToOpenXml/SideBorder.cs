namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// One side of a border: its style name, colour and width. A side with no style or a width
	/// of zero draws nothing and is not valid; Empty is such a side.
	/// </summary>
	internal struct SideBorder
	{
		public static readonly SideBorder Empty = new SideBorder();

		private readonly string style;
		private readonly HtmlColor color;
		private readonly Unit width;

		public SideBorder(string style, HtmlColor color, Unit width)
		{
			this.style = style;
			this.color = color;
			this.width = width;
		}

		public string Style
		{
			get { return style; }
		}

		public HtmlColor Color
		{
			get { return color; }
		}

		public Unit Width
		{
			get { return width; }
		}

		public bool IsValid
		{
			get
			{
				return !string.IsNullOrEmpty(style)
					&& style != "none"
					&& width.Type != UnitMetric.Unknown
					&& width.Value > 0;
			}
		}
	}
}
