/*
 * One NUnit smoke test opens the ChartsOnPage page by id, waits for the portal spinner and then
 * the page spinner, and asserts that a visible div.counterHigh element exists.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.RVSP.Charts.ChartsOnPage
{
    [FrameworkUnitTestCategory("Smoke Test", "Page Controls", "Charts")]
    [TestFixture]
	public class GaugeChartOnPageTest : BaseUnitTest
	{
		[Test]
		public void CheckPageHasGaugeChart()
		{
			WebTestRunner.LoginUserAndRunTest(
			   new Action<RemoteWebDriver>((driver) =>
			   {
				   var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				   HomePage page = new HomePage(driver, "882d54e6-6f12-11e4-9010-bbe00278d969", "ChartsOnPage");
				   // The portal spinner wait comes first and the page's own spinner wait second,
				   // and both run before the element lookup.
				   page.WaitForPortalSpinner();
				   page.WaitUntilSpinnerGone();
				   var counterHighChart = waitableDriver.GetElementByCssSelector("div.counterHigh:visible");
				   FrameworkUnitTestAssertion.AssertNotNull(counterHighChart, "Fail : 'Gauge chart' not found on page");
			   }), null);
		}
	}
}
