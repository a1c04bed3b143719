/*
 * NUnit smoke tests that log in through WebTestRunner, open a page holding a counter chart and
 * check its DOM. The first two tests reach the page through the folder tree and a click on the
 * page name. CheckSpaceBetweenCounters instead opens a page by id, switches a report viewer part
 * to its charts view and picks the counter chart. Elements are fetched with a 60-second
 * WebDriverWait, using jQuery-style :visible and :contains filters in the selectors.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.RVSP.Charts.ChartsOnPage
{
	[FrameworkUnitTestCategory("Smoke Test", "Page Controls", "Charts")]
	[TestFixture]
	public class CounterChartOnPage : BaseUnitTest
	{
		[Test]
		public void CheckPageHasCounterChart()
		{
			// The lambda receives the driver for the logged-in session; every test here passes
			// null as the second argument.
			WebTestRunner.LoginUserAndRunTest(
			   new Action<RemoteWebDriver>((driver) =>
			   {
				   var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				   FolderTreeCommandHandler commandHandler = new FolderTreeCommandHandler(driver);
				   // Expands the Unit Tests folder and clicks Reports Testing before the page
				   // itself is opened.
				   commandHandler.Expand("Unit Tests").Click("Reports Testing").Execute();
				   SearchAndClickOnChartsOnPage(waitableDriver, driver, "PageContaningCharts");
				   var entityValue = waitableDriver.GetElementByCssSelector(".counterHigh:visible");
				   FrameworkUnitTestAssertion.AssertNotNull(entityValue, "Fail : 'Counter Chart' not found on page");

			   }), null);
		}

		[Test]
		public void CheckEntityValueAndTotalLabelOnCounterChart()
		{
			WebTestRunner.LoginUserAndRunTest(
			   new Action<RemoteWebDriver>((driver) =>
			   {
				   var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				   FolderTreeCommandHandler commandHandler = new FolderTreeCommandHandler(driver);
				   commandHandler.Expand("Unit Tests").Click("Reports Testing").Execute();
				   SearchAndClickOnChartsOnPage(waitableDriver, driver, "PageContaningCharts");
				   var entityValue = waitableDriver.GetElementByCssSelector(".counterHigh:visible");
				   FrameworkUnitTestAssertion.AssertNotNull(entityValue, "Fail : 'Counter Chart' not found on page");

				   // The later checks go through exceptionHolder.Execute, unlike the first
				   // assertion, which is called directly.
				   ExceptionHolder exceptionHolder = new ExceptionHolder();

				   entityValue = waitableDriver.GetElementByCssSelector(".counterValue:visible");
				   exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(entityValue, "Fail : Counter Chart on page does not have total enity value on it"));

				   var totalLabel = waitableDriver.GetElementByCssSelector("div.counterLabelDiv:contains('Total') span:Visible");
				   exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(totalLabel, "Fail : Counter Chart on page does not have total label on it"));

			   }), null);
		}

		[Test]
		public void CheckSpaceBetweenCounters()
		{
			WebTestRunner.LoginUserAndRunTest(
			   new Action<RemoteWebDriver>((driver) =>
			   {
				   var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

				   HomePage page = new HomePage(driver, "653b471b-838c-11e5-b2dd-902b34b80ee3", "CounterChartPage");
				   page.WaitForPortalSpinner();

				   //Click on Report to show Report Header and Change data to charts view.
				   ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("b6690105-24ec-4c85-a89b-203f8523aede");
				   // Waits for the part's spinner before the header is used; the configuration
				   // icon is clicked first, then the charts view is loaded and CounterChart
				   // selected.
				   reportViewerPart.WaitUntilSpinnerGone();
				   reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
				   reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Charts);
				   reportViewerPart.ReportViewer.ReportHeader.SelectChart("CounterChart");

				   var counterHighChart = waitableDriver.GetElementByCssSelector(".counterHigh:visible");
				   FrameworkUnitTestAssertion.AssertNotNull(counterHighChart, "Fail : 'Counter Chart' not found on page");

				   var counterLowChart = waitableDriver.GetElementByCssSelector(".counters-chart-counter-holder");
				   // The computed margin-right value is compared as exact text, so 10px passes
				   // while 10.5px or 0px fails.
				   string cssValue = counterLowChart.GetCssValue("margin-right");

				   FrameworkUnitTestAssertion.Assert(cssValue.Equals("10px"), "Fail : Space not found between Chart Counters");

			   }), null);
		}

		private void SearchAndClickOnChartsOnPage(WebDriverWait waitableDriver, RemoteWebDriver driver, string pageName)
		{
			// Only driver and pageName are used; the page is opened by clicking its name.
			WebElementHelper.ClickOnPage(driver, pageName);
		}
	}
}
