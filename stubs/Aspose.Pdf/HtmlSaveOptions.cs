// Stand-in for Aspose.Pdf (not served): the options of saving a document as HTML.
namespace Aspose.Pdf
{
	public class HtmlSaveOptions
	{
		public enum PartsEmbeddingModes
		{
			EmbedAllIntoHtml,
			EmbedCssOnly,
			NoEmbedding
		}

		public enum RasterImagesSavingModes
		{
			AsPngImagesEmbeddedIntoSvg,
			AsExternalPngFilesReferencedViaSvg,
			AsEmbeddedPartsOfPngPageBackground
		}

		public enum LettersPositioningMethods
		{
			UseEmUnitsAndCompensationOfRoundingErrorsInCss,
			UsePixelUnitsInCssLetterSpacingForIE
		}

		public PartsEmbeddingModes PartsEmbeddingMode { get; set; } = PartsEmbeddingModes.NoEmbedding;

		public RasterImagesSavingModes RasterImagesSavingMode { get; set; } = RasterImagesSavingModes.AsPngImagesEmbeddedIntoSvg;

		public LettersPositioningMethods LettersPositioningMethod { get; set; } = LettersPositioningMethods.UseEmUnitsAndCompensationOfRoundingErrorsInCss;
	}
}
