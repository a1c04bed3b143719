// Stand-in for Aspose.Words (not served): the options of saving a document as HTML: where its style sheet and images go.
namespace Aspose.Words.Saving
{
	public class HtmlSaveOptions : SaveOptions
	{
		private readonly SaveFormat saveFormat;

		public HtmlSaveOptions() : this(SaveFormat.Html)
		{
		}

		public HtmlSaveOptions(SaveFormat saveFormat)
		{
			this.saveFormat = saveFormat;
		}

		public override SaveFormat SaveFormat
		{
			get { return saveFormat; }
		}

		public CssStyleSheetType CssStyleSheetType { get; set; }

		public string CssStyleSheetFileName { get; set; }

		public bool ExportFontResources { get; set; }

		public string FontsFolder { get; set; }

		public string FontsFolderAlias { get; set; }

		public string ImagesFolder { get; set; }

		public string ImagesFolderAlias { get; set; }

		// Pictures are written inside the HTML file as data URIs instead of as files beside it.
		internal virtual bool EmbedImages
		{
			get { return false; }
		}
	}
}
