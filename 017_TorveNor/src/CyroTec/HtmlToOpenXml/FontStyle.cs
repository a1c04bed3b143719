namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Specifies the font style of text
	/// </summary>
	internal enum FontStyle
	{
		/// <summary>
		/// Normal is used by default. The font will choose either the normal or the italic face.
		/// </summary>
		Normal,

		/// <summary>
		/// The font will choose the italic face, or the oblique face if there is no true italic available.
		/// </summary>
		Italic
	}
}
