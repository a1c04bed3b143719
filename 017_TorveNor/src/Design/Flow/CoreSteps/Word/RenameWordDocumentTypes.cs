/*
 * Registers, through TypeUtilities.RenameType, a mapping for ten type names. Each mapping goes
 * from the full name under TorveNor.Design.Flow.CoreSteps.OpenXML to the identical type name under
 * TorveNor.Design.Flow.CoreSteps.Word. The mappings are made when Initialize is called.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
	public class RenameWordDocumentTypes : IInitializable
	{
		#region IInitializable implementation

		public void Initialize()
		{
			// Each pair differs only in the namespace segment, so the old and new names must keep
			// the same type name.
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.WordFormSteps", "TorveNor.Design.Flow.CoreSteps.Word.WordFormSteps");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.DocumentSteps", "TorveNor.Design.Flow.CoreSteps.Word.DocumentSteps");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.AdditionalDocumentSteps", "TorveNor.Design.Flow.CoreSteps.Word.AdditionalDocumentSteps");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.AddImageToWordDocStep", "TorveNor.Design.Flow.CoreSteps.Word.AddImageToWordDocStep");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.HtmlToWordDocument", "TorveNor.Design.Flow.CoreSteps.Word.HtmlToWordDocument");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.InsertTextAtBookmarks", "TorveNor.Design.Flow.CoreSteps.Word.InsertTextAtBookmarks");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.SetCheckboxFieldsInWordDoc", "TorveNor.Design.Flow.CoreSteps.Word.SetCheckboxFieldsInWordDoc");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.DocumentPhrase", "TorveNor.Design.Flow.CoreSteps.Word.DocumentPhrase");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.WordReplaceMode", "TorveNor.Design.Flow.CoreSteps.Word.WordReplaceMode");
			TypeUtilities.RenameType("TorveNor.Design.Flow.CoreSteps.OpenXML.ImageSizePreference", "TorveNor.Design.Flow.CoreSteps.Word.ImageSizePreference");
		}

		#endregion
	}
}
