/*
 * A smoke test that opens IncrementalSearchPage through WebTestRunner.RunTest and types "acc" into
 * the incremental search box, then clicks its submit icon. It checks that the suggestion container
 * becomes visible and that some visible table-cell span contains "acc" when compared
 * case-insensitively. It also checks that no error dialog appears within five seconds.
 * CheckSuggestion polls for the matching span through a jQuery filter run in the page.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
	[FrameworkUnitTestCategory("Smoke Test", "Page Controls")]
	[NUnit.Framework.TestFixture]
	internal class IncrementalSearchSilverPartWebTest : BaseUnitTest
	{
		[NUnit.Framework.Test]
		public void IncrementalSearchTest()
		{
			WebTestRunner.RunTest((driver) =>
			{
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				HomePage incrementalSearchPage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01","IncrementalSearchPage");
				incrementalSearchPage.WaitUntilSpinnerGone();

				// Waits up to 60 seconds for the search box to be visible before typing into it.
				WebElementHelper.AssertIfElementIsPresent(driver, ".incremental-search-box:visible", "Unable to find Incremental Search on the page", 60);

				WebElementHelper.FindElementAndProvideInput(waitableDriver, ".incremental-search-box input", "Unable to find Incremental Search box input element", "acc");
				// The ':visible' filter makes sure the click goes to a submit icon that is
				// rendered.
				WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".incremental-search-box .dp-searchbox__submit:visible", "Unable to find search icon on the incremental search box");
				IWebElement suggestionOptions = waitableDriver.GetElementByCssSelector("div.OuterDivSuggestion:visible");
				// The suggestion container is only expected after the input has been sent and
				// submitted.
				FrameworkUnitTestAssertion.AssertNotNull(suggestionOptions, "Suggested Options are expected after sending text in search box but is not coming.");
				FrameworkUnitTestAssertion.AssertNotNull(CheckSuggestion(waitableDriver, "Acc"), "Suggested options are not correct, 'AccountPage' is expected to be in suggested options but it is not there or searched text not highlighted properly.");
				// The short five second window only checks that no error dialog showed up; a null
				// result means none was found.
				var errorDialog = incrementalSearchPage.GetErrorDialog(TimeSpan.FromSeconds(5));
				FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Error dialog is displayed when search is made on the Incremental Search");
			});
		}
		#region Private methods
		private IWebElement CheckSuggestion(WebDriverWait waitableDriver, string suggestionName)
		{
			IWebElement suggestionItem = waitableDriver.UntilWithoutTimeout((d) =>
			{
				var js = d as IJavaScriptExecutor;
				// The filter lowercases each visible span's text and keeps those containing "acc";
				// for example, "AccountPage" becomes "accountpage" and matches, and [0] returns
				// the first match or nothing.
				return js == null ? null : (IWebElement)js.ExecuteScript("return $('td span:visible').filter(function(){return ($(this).text()).toLowerCase().indexOf('"+"acc"+"')>-1})[0]");
			});
			if (suggestionItem == null)
				return null;
			return suggestionItem;
		}
		#endregion
	}
}
