/*
 * NUnit smoke tests for a counters chart on a page opened by id through HomePage. Each test first
 * calls SearchAndClickOnChartsOnPage and then ChartHelper.GetChartElement with the chart's
 * component id; the checks that follow are scoped to that component or to the counter classes.
 * Drill-in behaviour is left to ChartHelper.ClickOnChartElementOnPageAndCheckDrillIn, while the
 * colour, trend arrow and label checks read the DOM directly, some of them through jQuery run in
 * the browser.
 */
using System;
using System.Linq;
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
	public class CountersChartOnPage : BaseUnitTest
	{
		[Test]
		public void CheckPageHasCountersChart()
		{
			WebTestRunner.LoginUserAndRunTest(

				new Action<RemoteWebDriver>((driver) =>
				{
					var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
					SearchAndClickOnChartsOnPage(waitableDriver, driver);
					// This test asserts nothing beyond whatever GetChartElement itself checks.
					var chartElement = ChartHelper.GetChartElement(waitableDriver, "63f4f841-b438-4c3d-841b-6d429d901781", "Counters Chart");
				}), null
			);
		}

		[Test]
		public void CheckDrillInToSubchart()
		{
			WebTestRunner.LoginUserAndRunTest(

				new Action<RemoteWebDriver>((driver) =>
				{
					var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
					SearchAndClickOnChartsOnPage(waitableDriver, driver);
					var chartElement = ChartHelper.GetChartElement(waitableDriver, "63f4f841-b438-4c3d-841b-6d429d901781", "Counters Chart");
					// The selector picks the first visible element with data-value Machine inside
					// the chart; the other strings include Go To Machine and, for the sub-chart
					// check, a breadcrumb selector containing Machine.
					ChartHelper.ClickOnChartElementOnPageAndCheckDrillIn(
						waitableDriver,
						driver,
						"[data-component-id='63f4f841-b438-4c3d-841b-6d429d901781'] [data-value='Machine']:visible:eq(0)",
						"Machine Counter",
						"Go To Machine",
						"Machine Counter",
						".breadcrumbParent:contains('Machine')",
						"Dill Into Sub-chart from Machine to System Account not done");
				}), null
			);
		}

		[Test]
		public void CheckDrillInToData()
		{
			WebTestRunner.LoginUserAndRunTest(

				new Action<RemoteWebDriver>((driver) =>
				{
					var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
					SearchAndClickOnChartsOnPage(waitableDriver, driver);
					var chartElement = ChartHelper.GetChartElement(waitableDriver, "63f4f841-b438-4c3d-841b-6d429d901781", "Counters Chart");
					// Clicks the same element as CheckDrillInToSubchart, but passes Person
					// Counter, Browse Machine and a .drill-down-report selector, in line with its
					// failure message about drilling into data.
					ChartHelper.ClickOnChartElementOnPageAndCheckDrillIn(
						waitableDriver,
						driver,
						"[data-component-id='63f4f841-b438-4c3d-841b-6d429d901781'] [data-value='Machine']:visible:eq(0)",
						"Person Counter",
						"Browse Machine",
						"Person Counter",
						".drill-down-report",
						"Dill Into Data not done after clicking on browse machine button");
				}), null
			);
		}

		[Test]
		public void CheckThePresenceOfTitleOnTop()
		{
			WebTestRunner.LoginUserAndRunTest(
				new Action<RemoteWebDriver>((driver) =>
				{
					var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
					SearchAndClickOnChartsOnPage(waitableDriver, driver);
					var chartElement = ChartHelper.GetChartElement(waitableDriver, "63f4f841-b438-4c3d-841b-6d429d901781", "Counters Chart");
					var entityValue = waitableDriver.GetElementByCssSelector("[data-component-id='63f4f841-b438-4c3d-841b-6d429d901781'] .chartHeader:contains('Counters')");
					FrameworkUnitTestAssertion.AssertNotNull(entityValue, "Fail : Counters chart does not show title as 'Counters'.");
				}
				), null
			);
		}

		[Test]
		public void CheckThePresenceOfAppliedColor()
		{
			WebTestRunner.LoginUserAndRunTest(
				new Action<RemoteWebDriver>((driver) =>
				{
					var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
					SearchAndClickOnChartsOnPage(waitableDriver, driver);
					var chartElement = ChartHelper.GetChartElement(waitableDriver, "63f4f841-b438-4c3d-841b-6d429d901781", "Counters Chart");
					// Polls a script: a driver that is not an IJavaScriptExecutor yields null,
					// otherwise jQuery picks the first visible .counterHigh and [0] returns its
					// DOM node, which Selenium hands back as an IWebElement.
					var entityElement = waitableDriver.UntilWithoutTimeout(d =>
						{
							var js = d as IJavaScriptExecutor;
							if (js == null)
								return null;
							return (IWebElement)js.ExecuteScript(string.Format("return $(\".counterHigh:visible\").first()[0]"));
						});
					// GetCssValue returns the computed colour as a string and the check is an
					// exact text match, so rgb(255, 0, 0) would not pass.
					string color = entityElement.GetCssValue("background-color");
					FrameworkUnitTestAssertion.Assert(color == "rgba(255, 0, 0, 1)", String.Format("Fail :Color is not applied correctly.Expected:'rgba(255, 0, 0, 1)' but getting:'{0}'", color));
				}
				)
				, null
			);
		}

		[Test]
		public void CheckTrendArrow()
		{
			WebTestRunner.LoginUserAndRunTest(
				new Action<RemoteWebDriver>((driver) =>
				{
					var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
					SearchAndClickOnChartsOnPage(waitableDriver, driver);
					var chartElement = ChartHelper.GetChartElement(waitableDriver, "63f4f841-b438-4c3d-841b-6d429d901781", "Counters Chart");

					ExceptionHolder exceptionHolder = new ExceptionHolder();

					// Each arrow is found by its img src: Machine must show the datagrid-sort-desc
					// image and Person the datagrid-sort-asc one, and both checks go through
					// exceptionHolder.
					var machineTrendArrow = waitableDriver.GetElementByCssSelector("div[data-value='Machine'] img[src*='datagrid-sort-desc']");
					exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(machineTrendArrow, "Fail : Machine counter trend arrow should be 'Downward' but getting 'Upward'."));

					var personTrendArrow = waitableDriver.GetElementByCssSelector("div[data-value='Person'] img[src*='datagrid-sort-asc']");
					exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(personTrendArrow, "Fail : Person counter trend arrow should be 'Upward' but getting 'Downward'."));

				}
				)
				, null
			);
		}

        [Test]
        public void CheckChartLabelHasNameAndValue()
        {
            WebTestRunner.LoginUserAndRunTest(
                new Action<RemoteWebDriver>((driver) =>
                {
                    var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                    SearchAndClickOnChartsOnPage(waitableDriver, driver);
                    var chartElement = ChartHelper.GetChartElement(waitableDriver, "63f4f841-b438-4c3d-841b-6d429d901781", "Counters Chart");

                    ExceptionHolder exceptionHolder = new ExceptionHolder();

                    // The name is found with a :contains filter on the label text Person.
                    var nameOfEntity = waitableDriver.GetElementByCssSelector("div.counterLabelDiv:contains('Person') span:visible");
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(nameOfEntity,"Fail : Counter Chart does not have chart label Name as 'Person' on it."));

                    var valueOfEntity = waitableDriver.UntilWithoutTimeout(d =>
                    {
                        var js = d as IJavaScriptExecutor;
                        if (js == null)
                            return null;
                        // eq(1) is zero-based, so this takes the second span.counterValue in the
                        // whole document, not one scoped to the chart.
                        return (IWebElement)js.ExecuteScript("return $(\"span.counterValue\").eq(1)[0]");
                    });
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(valueOfEntity, "Fail : Counter Chart does not have chart label 'Value' on it."));

                }), null);
        }

        private void SearchAndClickOnChartsOnPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
		{
			// Builds the page model for the ChartsOnPage page from its id and name without keeping
			// it, then passes div.loading to WebElementHelper.CheckVisibility.
			HomePage page = new HomePage(driver, "882d54e6-6f12-11e4-9010-bbe00278d969", "ChartsOnPage");
			WebElementHelper.CheckVisibility(waitableDriver, "div.loading");
		}
	}
}
