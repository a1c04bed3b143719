// Stand-in for Aspose.Words (not served): the options of saving a document as one HTML file. The stand-in
// writes the same HTML as for HtmlSaveOptions, with the style sheet in the page and, with
// ExportEmbeddedImages, the pictures inside the file as data URIs; it lays out no fixed pages.
namespace Aspose.Words.Saving
{
	public class HtmlFixedSaveOptions : HtmlSaveOptions
	{
		public HtmlFixedSaveOptions() : base(SaveFormat.Html)
		{
			CssStyleSheetType = CssStyleSheetType.Embedded;
		}

		public bool ShowPageBorder { get; set; } = true;

		public bool UseAntiAliasing { get; set; }

		public bool ExportEmbeddedFonts { get; set; }

		public bool ExportEmbeddedCss { get; set; }

		public bool ExportEmbeddedImages { get; set; }

		internal override bool EmbedImages
		{
			get { return ExportEmbeddedImages; }
		}
	}
}
