using System;

namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Specifies decorations that are added to the text of an element
	/// </summary>
	[Flags]
	internal enum TextDecoration
	{
		/// <summary>
		/// Normal is used by default. Defines no text decoration
		/// </summary>
		None = 0,

		/// <summary>
		/// Defines a line below the text
		/// </summary>
		Underline = 0x02,

		/// <summary>
		/// Defines a line through the middle of the text
		/// </summary>
		LineThrough = 0x04
	}

}
