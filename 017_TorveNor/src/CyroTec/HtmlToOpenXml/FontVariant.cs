namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Specifies the small-caps font variant
	/// </summary>
	internal enum FontVariant
	{
		/// <summary>
		/// Normal is used by default. All the letters are just regular letters.
		/// </summary>
		Normal,

		/// <summary>
		/// Specifies small-caps glyphs for characters.
		/// </summary>
		SmallCaps
	}
}
