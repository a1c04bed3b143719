/*
 * Confirm dialog titled "Stop Impersonating" that gives ConfirmDialog the element ids of its yes
 * and no buttons.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class StopImpersonatingDialog : ConfirmDialog
	{
		public StopImpersonatingDialog(BasePage basePage) :
			base(basePage, "Stop Impersonating")
		{ }

		protected override string GetYesButtonId()
		{
			return "btImpersonateDialogStopImpersonateYes";
		}

		protected override string GetNoButtonId()
		{
			return "btImpersonateDialogStopImpersonateNo";
		}
	}
}
