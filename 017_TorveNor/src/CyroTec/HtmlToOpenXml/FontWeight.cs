namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Specifies the font weight
	/// </summary>
	internal enum FontWeight
	{
		/// <summary>
		/// Normal is used by default.
		/// </summary>
		Normal,

		/// <summary>
		/// Increment with a normal weight is bold.
		/// </summary>
		Bold,

		/// <summary>
		/// Increment with a bold weight is bolder
		/// </summary>
		Bolder = Bold
	}

}
