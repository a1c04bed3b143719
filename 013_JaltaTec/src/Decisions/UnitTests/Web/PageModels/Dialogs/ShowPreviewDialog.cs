/*
 * Page model for the preview dialog, which is titled "Show Preview" by default.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
	public class ShowPreviewDialog : JaltaTec.UnitTests.Web.PageModels.Dialogs.Dialog
	{
		public ShowPreviewDialog(JaltaTec.UnitTests.Web.BasePage page, string dialogTitle = "Show Preview") : base(page, dialogTitle, ".ui-dialog-content", true, true)
		{

		}

		public void AssertImageSRC(string registrationID)
		{
			// Waits up to 10 seconds for the image, then checks its source against the
			// preview-image path built from the registration ID; for example, ID abc gives
			// /Page/ShowPreviewImage?elementRegistrationID=abc.
			var dialogImage = this.DialogBodyElement.FindElementSafeWithWait(By.TagName("img"),10);
			var expectedSrc = "/Page/ShowPreviewImage?elementRegistrationID=" + registrationID;
			FrameworkUnitTestAssertion.Assert(dialogImage.HasSource(expectedSrc, false), "Fail: Correct preview image is not displayed.");
		}

	}
}
