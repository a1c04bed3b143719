/*
 * Checks the View Completed Form dialog: the constructor finds the .viewOnlyFormInstructionInfo
 * block in the body, and each assertion polls that block for a limited time before asserting on
 * what it last saw.
 */
using JaltaTec.UnitTests.Web.Extenders;

using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;

using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class ViewCompletedFormDialog : Dialog
	{
		IWebElement formCompletedInfo;

		public ViewCompletedFormDialog(BasePage page) :
			base(page, "View Completed Form", ".ui-dialog-content", true, true)
		{
			formCompletedInfo = FindElementByCss(DialogBodyElement, ".viewOnlyFormInstructionInfo");
		}

		public void AssertOutcome(string outcome, int timeout = 10)
		{
			bool result = false;
			string actualOutcomeText = null;
			WaitUntil(() =>
			{
				// Takes the first div whose text has "Outcome:" and checks it contains the
				// outcome; for example "Approved" passes on a div reading "Outcome: Approved".
				actualOutcomeText = formCompletedInfo.FindElementsSafe(By.TagName("div"))
				.FirstOrDefault(i => i.Text.Contains("Outcome:"))?.Text;
				return result = actualOutcomeText.Contains(outcome);
			}, TimeSpan.FromSeconds(timeout));
			FrameworkUnitTestAssertion.Assert(result, "Fail: Completed outcome text does not contains expected outcome, expected outcome '" + outcome + "' getting outcome text as '" + actualOutcomeText + "'");

		}

		public void AssertUserEmail(string userEmail, int timeout = 10)
		{
			bool result = false;
			string actualCompletedByText = null;
			WaitUntil(() =>
			{
				// Matches the first div containing "Completed", so the expected email must appear
				// in that same div's text.
				actualCompletedByText = formCompletedInfo.FindElementsSafe(By.TagName("div"))
				.FirstOrDefault(i => i.Text.Contains("Completed"))?.Text;
				return result = actualCompletedByText.Contains(userEmail);
			}, TimeSpan.FromSeconds(timeout));
			FrameworkUnitTestAssertion.Assert(result, "Fail: Completed user email text does not contains expected email, expected email '" + userEmail + "' getting completed by text as '" + actualCompletedByText + "'");

		}

		public void AssertDownloadLinkButtonDisplayed()
		{
			// The button is looked up once before polling; the loop only re-reads its Displayed
			// and Enabled state for up to five seconds.
			var downloadLinkButton = formCompletedInfo.FindElementSafeWithWait(By.ClassName("dp-view-only-form__download"));
			bool isInteractable = false;
			WaitUntil(() =>
			{
				// If the lookup gave null, isInteractable stays false for the whole wait and the
				// assertion below fails.
				if (downloadLinkButton != null)
					isInteractable = downloadLinkButton.Displayed && downloadLinkButton.Enabled;
				return isInteractable;
			}, System.TimeSpan.FromSeconds(5));
			FrameworkUnitTestAssertion.Assert(isInteractable, "Fail: 'Download' link button is either not present on the 'View Completed Form' dialog or it may be hidden or disabled.");
		}
	}
}
