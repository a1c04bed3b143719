/*
 * Logs in, opens the ImageViewerSilverpart page and checks three image viewer parts by their index
 * on the page. For each part it checks the computed CSS visibility and counts its ControlOverlay
 * child divs. Index 0 must be visible with one overlay, index 1 collapsed with none, and index 2
 * visible with none. The private helpers also cover uploading a file through the third viewer's
 * file input, which only becomes visible after a hover. They can verify an uploaded image by
 * refreshing the page and then reading the Tiles page report grid. They can also delete a Document
 * record through ORM<Document>.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
	[FrameworkUnitTestCategory("Page Controls")]
	[NUnit.Framework.TestFixture]
	public class ImageViewerSilverPartWebTest : BaseUnitTest
	{
		[NUnit.Framework.Test]
		public void SimpleImageViewerTest()
		{
			WebTestRunner.LoginUserAndRunTest((driver) =>
			{
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				this.GoToImageViewerPage(driver);
				// Example: index 0 is expected to report visibility "visible" and exactly one
				// div.ControlOverlay inside it.
				this.CheckEnableAndVisibilityOfImageViewer(waitableDriver, driver, 0, "visible", 1);
				// Index 1 is expected to report the computed visibility "collapse" and to contain
				// no overlay.
				this.CheckEnableAndVisibilityOfImageViewer(waitableDriver, driver, 1, "collapse", 0);
				this.CheckEnableAndVisibilityOfImageViewer(waitableDriver, driver, 2, "visible", 0);
			});
		}
		#region Private methods
		private void SendImageFileInput(WebDriverWait waitableDriver, RemoteWebDriver driver, string imageFileName)
		{
			// jQuery ':eq' is zero-based, so ':eq(2)' selects the third image viewer part on the
			// page.
			IWebElement imageElement = waitableDriver.GetElementByCssSelector("div[data-component-name='ImageViewerSilverPart']:eq(2) img");
			FrameworkUnitTestAssertion.AssertNotNull(imageElement, "Fail : Unable to find image on image viewer");

			// The mouseover is fired through jQuery because the file input is shown only on hover.
			driver.ExecuteScript("$('div[data-component-name=ImageViewerSilverPart]:eq(2) img').mouseover()");

			// Each pass of the lambda returns null while the input is still hidden and re-fires
			// the hover, and returns the input element once jQuery reports it as visible.
			IWebElement imageInputElement = waitableDriver.UntilWithoutTimeout((d) =>
			{
				var js = d as IJavaScriptExecutor;
				if (js != null)
				{
					// Note: Due to empty overlay and input is not visible at page load event.
					//  Here need to retries until the hover is failed or input element become visible.
					object visibilityCount = js.ExecuteScript($"return $('div[data-component-name=ImageViewerSilverPart]:eq(2) input[type=file]:visible').length");

					// A count of 0 means the hover has not yet shown the input, so it is triggered
					// again and null is returned for this pass.
					if (Convert.ToInt32(visibilityCount) == 0)
					{
						driver.ExecuteScript("$('div[data-component-name=ImageViewerSilverPart]:eq(2) img').mouseover()");
						return null;
					}

					return waitableDriver.GetElementByCssSelector("div[data-component-name='ImageViewerSilverPart']:eq(2) input[type='file']:visible");
				}
				// A driver that cannot run JavaScript yields null here.
				return null;
			});
			FrameworkUnitTestAssertion.AssertNotNull(imageInputElement, "Fail : Image input element not visible after hover on it.");
			// With Selenium, sending a path to a file input selects that file for upload instead
			// of typing text.
			imageInputElement.SendKeys(imageFileName);
		}

		private void GoToImageViewerPage(RemoteWebDriver driver)
		{
			// The portal spinner wait comes before the wait for the spinner to disappear.
			HomePage home = new HomePage(driver,"efed01ea-b460-11e5-892c-902b34cd2d01","ImageViewerSilverpart");
			home.WaitForPortalSpinner();
			home.WaitUntilSpinnerGone();
		}
		private void AsseretUploadedImage(WebDriverWait waitableDriver, RemoteWebDriver driver, string expectedImageName)
		{
			// The refresh makes the viewer reload, so the image check below reads what the page
			// shows after reloading.
			IWebElement refreshButton = waitableDriver.GetElementByCssSelector("#PageHeader .portalTopBarReferesh");
			FrameworkUnitTestAssertion.AssertNotNull(refreshButton, "Fail : Refresh button not found.");
			refreshButton.Click();

			IWebElement imageElement = waitableDriver.GetElementByCssSelector("div[data-component-name='ImageViewerSilverPart']:eq(2) img:visible");
			FrameworkUnitTestAssertion.AssertNotNull(imageElement, "Fail : Unable to find image on image viewer");

			// An empty or missing src means no image was loaded into the third viewer.
			string imageSource = imageElement.GetAttribute("src");
			FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(imageSource),
				$"Fail : Image is not uploaded on image viewer as image source is empty.");

			// Switches to the Tiles page, whose report viewer lists entities including the
			// uploaded document.
			WebElementHelper.ClickOnPage(driver,"Tiles");
			WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");

			IWebElement reportViewerData = waitableDriver.GetElementByCssSelector(".ReportViewerPart");
			FrameworkUnitTestAssertion.AssertNotNull(reportViewerData, "Fail : Report viewer on tiles page does not found.");

			IWebElement reporViewerTable = waitableDriver.GetElementByCssSelector(".ReportViewerPart table.ui-jqgrid-btable:visible");
			FrameworkUnitTestAssertion.AssertNotNull(reporViewerTable, "Fail : Report table of tiles page does not found.");

			IWebElement reportViewerTableFirstRow = waitableDriver.GetElementByCssSelector(".ReportViewerPart table.ui-jqgrid-btable tr#0:visible");
			FrameworkUnitTestAssertion.AssertNotNull(reportViewerTableFirstRow, "Fail : Unable to find report table first row.");

			// The concatenated script is $('table[id^="reportGrid_"]
			// td[aria-describedby*="entity_type_short_name"]:contains("Document")').parent().find('a.GridAction')[0];
			// it returns the first action link in a row whose type cell contains "Document", or
			// nothing when there is no such row.
			IWebElement fileNameColumn = waitableDriver.UntilWithoutTimeout((d) =>
			{
				var js = d as IJavaScriptExecutor;
				return js == null ? null :
				(IWebElement)js.ExecuteScript("return $"+"(\'table[id^=\"" + "reportGrid_" + "\"] td[aria-describedby*=\"" + "entity_type_short_name" + "\"]:contains(\"" + "Document" + "\")\').parent().find('a.GridAction')[0]");
			});

			FrameworkUnitTestAssertion.AssertNotNull(fileNameColumn,
				"Fail : Image is not uploaded, unable to find image document on designer view.");
			string fileName = fileNameColumn.Text;
			// An exact, case-sensitive comparison of the link text with the expected name.
			FrameworkUnitTestAssertion.Assert(fileName.Equals(expectedImageName),
				$"Fail : Image name does not matched. Expected image name is '{expectedImageName}' and actual is '{fileName}'.");
		}
		private void DeleteImageDocument(string imageDocumentId)
		{
			// A null or empty id skips the delete entirely.
			if (!string.IsNullOrEmpty(imageDocumentId))
			{
				ORM<Document> documentRepo = new ORM<Document>();
				documentRepo.Delete(imageDocumentId, true);
			}
		}
		private void CheckEnableAndVisibilityOfImageViewer(WebDriverWait waitableDriver, RemoteWebDriver driver, int indexValue, string visibilityValue, int expectedOverlayLength)
		{
			// The index is placed in the selector, so an index of 1 produces ':eq(1)', the second
			// part.
			IWebElement imageViewerSilverPart = waitableDriver.GetElementByCssSelector($"div[data-component-name='ImageViewerSilverPart']:eq({indexValue})");
			FrameworkUnitTestAssertion.AssertNotNull(imageViewerSilverPart, "Fail : The folder image viewer silverpart not found on page.");

			// GetCssValue returns the computed style, so a part hidden through inherited or
			// stylesheet rules still reports "collapse".
			string visibility = imageViewerSilverPart.GetCssValue("visibility");
			FrameworkUnitTestAssertion.Assert(visibility.Equals(visibilityValue), $"Fail : Visibility value of image viewer silverpart does not matched. The actual value of visibility is '{visibility}' and expected is '{visibilityValue}'.");

			var overlayLengthObj = driver.ExecuteScript(
				$"return $('div[data-component-name=\"ImageViewerSilverPart\"]:eq({indexValue}) div.ControlOverlay').length");
			// The count of overlay divs tells an enabled part from a disabled one; for example,
			// index 0 with one overlay passes against an expected 1.
			var actualOverlayLength = Convert.ToInt32(overlayLengthObj);
			FrameworkUnitTestAssertion.Assert(actualOverlayLength.Equals(expectedOverlayLength),
				$"Fail : The image viewer silverpart either enable or disable. Its actual overlay lenth is '{actualOverlayLength}' and expected overlay length is '{expectedOverlayLength}'.");
		}
		#endregion
	}
}
