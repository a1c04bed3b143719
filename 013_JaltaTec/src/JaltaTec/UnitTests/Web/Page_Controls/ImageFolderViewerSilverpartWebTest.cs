/*
 * Logs in, opens the basic_foundation folder under System, Designers and Images in the folder
 * tree, and checks that the image folder viewer part shows at least one image.
 * ImageFolderViewerTest first calls GoToImageFolderViewerPage, which walks the tree and confirms
 * the viewer section exists. It then finds the report grid and clicks the '24x24' and 'plain' file
 * links in that order. Last, it counts the rendered image containers with jQuery. One
 * WebDriverWait with a 60 second limit serves every element lookup, and
 * WebElementHelper.DetectLoadingOverlay is called after navigation and after the second click,
 * before the next element is looked up.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    /// <summary>
    /// A single NUnit test in the "Page Controls" category; the steps inside the lambda are
    /// order-dependent, since each lookup assumes the previous click has changed the page.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
	public class ImageFolderViewerSilverpartWebTest : BaseUnitTest
	{
		[NUnit.Framework.Test]
		public void ImageFolderViewerTest()
		{
			WebTestRunner.LoginUserAndRunTest((driver) =>
			{
				// The same wait object is passed to the navigation helper and used for every
				// lookup below, so each lookup shares the 60 second limit.
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				this.GoToImageFolderViewerPage(waitableDriver, driver);

				IWebElement reportViewer = waitableDriver.GetElementByCssSelector("div.reportViewerData");
				FrameworkUnitTestAssertion.AssertNotNull(reportViewer, "Fail : Unable to find report viewer on 'Image Folder Viewer' page.");

				IWebElement reportTable = waitableDriver.GetElementByCssSelector("table.ui-jqgrid-btable");
				FrameworkUnitTestAssertion.AssertNotNull(reportTable, "Fail :  Unable to find report table on report viewer part.");

				// ':contains' is a jQuery extension rather than standard CSS, and it matches by
				// substring, so any link whose text includes '24x24' qualifies.
				IWebElement firstRowFileName = waitableDriver.GetElementByCssSelector("table.ui-jqgrid-btable tr td a:contains('24x24')");
				FrameworkUnitTestAssertion.AssertNotNull(firstRowFileName, "Fail : '24x24' row on report table not found.");
				firstRowFileName.Click();

				// This lookup runs after the '24x24' click, so it sees whatever grid state that
				// click leaves behind.
				IWebElement secondRowFileName = waitableDriver.GetElementByCssSelector("table.ui-jqgrid-btable tr td a:contains('plain')");
				FrameworkUnitTestAssertion.AssertNotNull(secondRowFileName, "Fail : 'plain' row on report table not found.");
				secondRowFileName.Click();
				// Called after the second click and before the viewer section and its images are
				// looked up.
				WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");

				IWebElement imageFolderViewerSilverPart = waitableDriver.GetElementByCssSelector("section[data-component-name='ImageFolderViewer']");
				FrameworkUnitTestAssertion.AssertNotNull(imageFolderViewerSilverPart, $"Fail : Image folder viewer silver part not found on 'Images -> basic_foundation' folder");

				IWebElement loadedImage = waitableDriver.GetElementByCssSelector("section[data-component-name='ImageFolderViewer'] div.divimageViewerdet");
				FrameworkUnitTestAssertion.AssertNotNull(loadedImage, "Fail : Image on 'plain' folder not found.");

				// jQuery's .length comes back from ExecuteScript as a boxed number, and
				// Convert.ToInt32 turns it into an int; for example, three matching divs give 3
				// and the next assertion passes, while none give 0 and it fails with that count in
				// the message.
				int imageLength = Convert.ToInt32(driver.ExecuteScript("return $('section[data-component-name=\"ImageFolderViewer\"] div.divimageViewerdet').length"));
				FrameworkUnitTestAssertion.Assert(imageLength > 0, $"Fail : Images count expected to be greater than 0 but it is actually '{imageLength}'.");
			});
		}
		private void GoToImageFolderViewerPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
		{
			// The fluent chain expands each tree level in depth order (System, then Designers,
			// then Images) before clicking the target folder; nothing runs until Execute is
			// called.
			new FolderTreeCommandHandler(driver).Expand("System").Expand("Designers").Expand("Images").Click("basic_foundation").Execute();
			WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");

			// Confirms navigation reached the folder before the test starts using the report grid.
			IWebElement imageFolderViewerSilverPart = waitableDriver.GetElementByCssSelector("section[data-component-name='ImageFolderViewer']");
			FrameworkUnitTestAssertion.AssertNotNull(imageFolderViewerSilverPart, $"Fail : Image folder viewer silver part not found on 'Images -> basic_foundation' folder");
		}
	}
}
