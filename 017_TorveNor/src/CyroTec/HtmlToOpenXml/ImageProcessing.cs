namespace CyroTec.HtmlToOpenXml
{
	/// <summary>
	/// Represents the possible process for embedded images
	/// </summary>
	public enum ImageProcessing
	{
		/// <summary>
		/// it will be ignored the external embedded image.
		/// </summary>
		Ignore,

		/// <summary>
		/// it will be download automatically the external embedded images (default behavior).
		/// </summary>
		AutomaticDownload,

		/// <summary>
		/// the external embedded images must be provision on the web request manager
		/// </summary>
		ManualProvisioning
	}
}
