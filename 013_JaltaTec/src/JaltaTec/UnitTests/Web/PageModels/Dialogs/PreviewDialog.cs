/*
 * Gives the preview dialog its own type, titled "Preview" unless told otherwise.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class PreviewDialog:Dialog
    {
        public PreviewDialog(BasePage page, string dialogTitle= "Preview"):
             base(page, dialogTitle, ".ui-dialog-content", true, true)
        { }
    }
}
