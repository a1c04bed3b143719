namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Represents the possible location for html abbreviations
	/// </summary>
	public enum AcronymPosition
	{
		/// <summary>
		/// the definition of the abbreviations will be inserted as footnotes.
		/// </summary>
		PageEnd,

		/// <summary>
		/// the definition of the abbreviations will be insert as document endnotes.
		/// </summary>
		DocumentEnd
	}
}
