/*
 * Runs browser tests of the simple bars chart part through a remote web driver. Each test opens a
 * named page, waits for the portal spinner, looks up chart parts by fixed component ids and checks
 * them through page-model helpers. BasicTest drives drill-down flows: clicking a bar either opens
 * a drill report dialog at once or first shows an action menu, whose action opens a dialog or
 * navigates inside the chart. BasicPropertyTest checks part-level settings such as type,
 * visibility, enabled state, title bar and CSS styles. ChartSettingsTest checks label modes, axis
 * ranges, shortened labels, tooltips and the Show Data button.
 */
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [FrameworkUnitTestCategory(new string[] { "Page Controls", "Page Reports", "Charts" })]
    [TestFixture]
    public class SimpleBarsChartPartTest : BaseUnitTest
    {
        // Checks three charts on one page in turn. The first opens a drill report straight from a
        // bar. The second shows an action menu with a browse action. The third navigates inside
        // itself with a Go To action and then goes back.
        [Test]
        public void BasicTest()
        {
            // All browser work happens inside this delegate, which receives the driver. The page
            // model and the context menus are built from that same driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The first identifier is the same in all three tests; the second argument selects
                // the page used by this test.
                var page = new HomePage(driver, "07fdcab7-8f8a-11ea-ab68-0c9d9266b5e4", "BasicTestPage");
                // The spinner wait comes before any component lookup, so the lookups below run
                // against a loaded page. Ten seconds is the limit passed.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Each chart part is looked up once by its component id and then reused for every
                // check on it. The ids must match the parts placed on the page.
                var theSimpleBarsChartPartAsBaseContent = page.GetComponentByID<SimpleBarsChartPart>("6fd2dce3-d821-4649-aaf4-cbaaa005baae");

                var theSimpleBarsChartPartAsContainer = page.GetComponentByID<SimpleBarsChartPart>("a30b7518-410d-4c15-8020-cbe3fbbebe15");

                // This third part is the one used by the multiple-series and Go To checks further
                // down.
                var theSimpleBarsChartPartInitiallyHidden = page.GetComponentByID<SimpleBarsChartPart>("c60c695e-1866-488c-97c9-e0848851a4fb");

                // Expects 16 axis labels on the first chart. The messages for this part call it
                // the matrix-mode chart.
                theSimpleBarsChartPartAsBaseContent.BarChart.AsssertAxisLabelCount(16, "Fail: Not getting expected axis label count on simpleBarsChartWithMatrixMode.", 10);
                // Ten bar trackers are expected, yet the next check lists only five bar labels,
                // each "1". The tracker count and the length of the label list are not expected to
                // agree.
                int _TotalCountOfBarTrackers = theSimpleBarsChartPartAsBaseContent.BarChart.TotalCountOfBarTrackers;
                FrameworkUnitTestAssertion.Assert(_TotalCountOfBarTrackers == 10, $"Fail: Total bars count not matched, Expected:10, Actual: {_TotalCountOfBarTrackers} ");
                theSimpleBarsChartPartAsBaseContent.BarChart.AssertBarLabels(new string[] { "1", "1", "1", "1", "1" }, "Fail: Not getting correct bar labels on simpleBarsChartWithMatrixMode");
                // Bar trackers are found by their Y-axis label text. Here that text is a date-time
                // string that ends with the same value the bar label shows, 1.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsBaseContent.BarChart.HasBarTrackerViaOnY_Axis(@"Wednesday, 01 January 1992 17:40:19 1"), $"Fail: Bar tracker is not displayed at 'Wednesday, 01 January 1992 17:40:19 1' Y_Axis label on simpleBarsChartWithMatrixMode report viewer.");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsBaseContent.BarChart.Y_AxisHasCorrectBarLabel(@"Saturday, 11 November 1995 17:42:52 1", "1", 0), $"Fail: Bar tracker of 'Saturday, 11 November 1995 17:42:52 1' Y_Axis label does not has correct label on simpleBarsChartWithMatrixMode report viewer.");
                // The two extra arguments, "0" and "1", are the axis values this bar is expected
                // to lie between, in line with its value of 1.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsBaseContent.BarChart.IsBarTrackerViaY_LabelDisplayedBetweenCorrectAxis(@"Tuesday, 17 March 1987 17:29:24 1", "0", "1"), $"Fail: Bar tracker of 'Tuesday, 17 March 1987 17:29:24 1' Y_Axis label does not displayed between correct axis on simpleBarsChartWithMatrixMode report viewer.");
                // Clicking a bar on this chart opens a drill report dialog directly, with no
                // action menu. That is why a dialog model is built right after the click.
                theSimpleBarsChartPartAsBaseContent.BarChart.ClickOnBarTrackerViaY_AxisLabel(@"Tuesday, 26 December 2017 17:37:05 1");

                // The dialog page model is created from the page object only after the click that
                // opens the dialog.
                var _DrillReportDialog1 = new DrillReportDialog(page);
                // The viewer is switched to grid mode before any grid check, because the header
                // and column assertions below read the grid view.
                _DrillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(_DrillReportDialog1.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                // One group header is expected per grouping level. The next check expects a single
                // Height row of 5.8, so its sum and average both show as 6.
                _DrillReportDialog1.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "True [Is Married] Sum(Height): 6,Average(height): 6", "30 [Age] Sum(Height): 6,Average(height): 6" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of matrix mode.");
                // Height values are compared as full-precision strings, so 5.8 must read exactly
                // "5.800000000".
                _DrillReportDialog1.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { @"5.800000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker of matrix mode.", 5);
                // The dialog is closed before the test turns to the next chart.
                _DrillReportDialog1.Close();

                // The second chart is expected to show 8 axis labels. Its bar labels are values
                // with one decimal place.
                theSimpleBarsChartPartAsContainer.BarChart.AsssertAxisLabelCount(8, "Fail: Not getting expected axis label count on simpleBarsChartWithSubTotalsMode.", 10);
                // Each Y-axis label here pairs a group value with the bar value, such as 5.5 and
                // 5.9, and the bar label must equal that value.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsContainer.BarChart.Y_AxisHasCorrectBarLabel(@"True 5.5", "5.5", 0), $"Fail: Bar tracker of 'True 5.45' Y_Axis label does not has correct label on simpleBarsChartWithSubTotalsMode report viewer.");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsContainer.BarChart.Y_AxisHasCorrectBarLabel(@"False 5.9", "5.9", 0), $"Fail: Bar tracker of 'False 5.9' Y_Axis label does not has correct label on simpleBarsChartWithSubTotalsMode report viewer.");
                // Unlike the first chart, clicking this bar shows an action menu instead of a
                // dialog. The bar is picked by its label text, 5.5, with 0 passed as the last
                // argument.
                theSimpleBarsChartPartAsContainer.BarChart.ClickOnBarTrackerViaLabelText("5.5", 0);
                // The menu model is built from the driver, not from the page, and only after the
                // click.
                var _ContextMenu = new Action.ContextMenu(driver);
                // The test waits for the menu, then checks that the browse action is listed before
                // it clicks that action.
                FrameworkUnitTestAssertion.Assert(_ContextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on bar tracker on simpleBarsChartWithSubTotalsMode whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(_ContextMenu.HasActionPresent("Browse True", 5), "Fail: 'Browse True' action is not present on action menu when clicked on bar tracker on simpleBarsChartWithSubTotalsMode whose report has multiple grouping.");

                // Clicking the action starts a load. The spinner wait below has to finish before
                // the dialog model is created.
                _ContextMenu.ClickOnAction("Browse True");
                _ContextMenu.WaitUntilSpinnerGone();
                // The same variable is reused for a new dialog model over the newly opened dialog.
                _DrillReportDialog1 = new DrillReportDialog(page);
                _DrillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(_DrillReportDialog1.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                // Worked check: the two Height rows, 5.1 and 5.8, sum to 10.9 and average 5.45.
                // The header shows these rounded as 11 and 5, and the clicked bar showed 5.5.
                _DrillReportDialog1.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "True [Is Married] Sum(Height): 11,Average(height): 5", "30 [Age] Sum(Height): 11,Average(height): 5" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of report sub totals mode.");
                _DrillReportDialog1.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { @"5.100000000", @"5.800000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker of report sub totals mode.", 5);
                _DrillReportDialog1.Close();

                // The third chart is expected to have four bar trackers before any navigation.
                int _TotalCountOfMultipleSeriesBarTrackers = theSimpleBarsChartPartInitiallyHidden.BarChart.TotalCountOfBarTrackers;
                FrameworkUnitTestAssertion.Assert(_TotalCountOfMultipleSeriesBarTrackers == 4, $"Fail: Not getting expected numbers of bar trackers on simpleBarsChartWithMultipleSeries, expected '4' but getting '{_TotalCountOfMultipleSeriesBarTrackers}'.");
                // Clicking the bar labelled 18 opens an action menu. A fresh menu model then
                // replaces the earlier one.
                theSimpleBarsChartPartInitiallyHidden.BarChart.ClickOnBarTrackerViaLabelText("18", 0);
                _ContextMenu = new Action.ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(_ContextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on simpleBarsChartWithMultipleSeries whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(_ContextMenu.HasActionPresent("Go To False", 5), "Fail: 'Go To False' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                // Go To does not open a dialog. It changes what this chart shows, so the checks
                // that follow read the same part again.
                _ContextMenu.ClickOnAction("Go To False");
                _ContextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartInitiallyHidden.BarChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after clicking on 'Go To False' action.");
                // After a Go To, the part is expected to show a go-back control and the path
                // "False".
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartInitiallyHidden.GoBackButtonDisplayed, "Fail: Breadcrumb is not displayed on simpleBars chart view after clicking on 'Go To False' action.");
                theSimpleBarsChartPartInitiallyHidden.AssertGoneToPath("False");
                // After navigation six bar labels are expected: the values 6, 5.5 and 6.2, each
                // appearing twice.
                theSimpleBarsChartPartInitiallyHidden.BarChart.AssertBarLabels(new string[] { "6", "5.5", "6.2", "6", "5.5", "6.2" }, "Fail: Not getting correct bar tracker label on simpleBars chart view after clicking on 'Go To False' action.");
                // The label "27 6" pairs a group value with the bar value 6. The drill header
                // below expects 27 under Age, with sum and average both 6.
                theSimpleBarsChartPartInitiallyHidden.BarChart.ClickOnBarTrackerViaY_AxisLabel("27 6");

                _DrillReportDialog1 = new DrillReportDialog(page);
                _DrillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(_DrillReportDialog1.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                _DrillReportDialog1.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married] Sum(Height): 6,Average(height): 6", "27 [Age] Sum(Height): 6,Average(height): 6" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");
                // Here the column checked is First Name, with 0 as the second argument and a
                // single expected row.
                _DrillReportDialog1.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Celeste" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bar tracker.", 5);
                _DrillReportDialog1.Close();

                // After going back, the earlier menu object is used only to wait for the spinner.
                // The chart is then checked as loaded again.
                theSimpleBarsChartPartInitiallyHidden.GoBack();
                _ContextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartInitiallyHidden.BarChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To False' action .");
            });
        }//end BasicTest

        // Checks part-level settings on seven chart parts, each placed on the page with a
        // different configuration.
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Same first identifier as the other tests, with this test's own page name.
                var page = new HomePage(driver, "07fdcab7-8f8a-11ea-ab68-0c9d9266b5e4", "BasicPropertyTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Each variable is named for the setting its part is configured with. The type,
                // visibility, enabled, title bar and style checks below depend on that mapping.
                var theSimpleBarsChartPartAsBaseContent = page.GetComponentByID<SimpleBarsChartPart>("5bde1f64-1ae4-4a3a-9248-63934500ff53");

                var theSimpleBarsChartPartAsContainer = page.GetComponentByID<SimpleBarsChartPart>("1d12d634-5ca8-4653-bfae-c0b99081be35");

                var theSimpleBarsChartPartVisibilityTest = page.GetComponentByID<SimpleBarsChartPart>("35ab7ecf-98f4-4fb5-9490-63d23364b2ed");

                var theSimpleBarsChartPartAsChild = page.GetComponentByID<SimpleBarsChartPart>("7548d392-fd26-482e-bb38-86ca286ab6ac");

                var theSimpleBarsChartPartAsChromelessType = page.GetComponentByID<SimpleBarsChartPart>("61ba5e10-4f69-4f85-9bda-16a4207318e8");

                var theSimpleBarsChartPartWithHiddenTitleBar = page.GetComponentByID<SimpleBarsChartPart>("88de9f88-fed1-4e79-82a3-b1fb4f76c0e4");

                var theSimpleBarsChartPartWithCSSStyle = page.GetComponentByID<SimpleBarsChartPart>("1da2c532-14b4-450f-9d1b-93bf20191bdb");

                // Part types are compared by name: BaseContent, Container, Child and Chromeless,
                // one per part.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsBaseContent.IsPartTypeMatching("BaseContent"), $"Fail: Part type is not matched with Expected Part type for simpleBarsChartPartAsBaseContent");

                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsContainer.IsPartTypeMatching("Container"), $"Fail: Part type is not matched with Expected Part type for simpleBarsChartPartAsContainer");

                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsChild.IsPartTypeMatching("Child"), $"Fail: Part type is not matched with Expected Part type for simpleBarsChartPartInitiallyDisable");

                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsChromelessType.IsPartTypeMatching("Chromeless"), $"Fail: Part type is not matched with Expected Part type for simpleBarsChartPartWithChromolessType");

                // The help message is compared with a shared constant, so changing that constant
                // changes what this test expects.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on simpleBarsChartPartAsBaseContent. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + theSimpleBarsChartPartAsBaseContent.HelpMessage + "'");

                // One part is expected to be visible and the visibility-test part hidden, matching
                // their initial-visibility settings.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsBaseContent.IsVisible, "Fail: simpleBarsChartPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");

                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartVisibilityTest.IsVisible, "Fail: simpleBarsChartPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                // Enabled state is checked the same way: the container part is expected enabled
                // and the child part disabled.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsContainer.IsEnable, "Fail: simpleBarsChartPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");

                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartAsChild.IsEnable, "Fail: simpleBarsChartPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // The title must match exactly, so any change to this part's configured title
                // fails the check.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsChild.Header.Title == "Simple Bars Chart As Child Type and initially Disabled",
                    "Fail: Title of simpleBarsChartPartInitiallyDisable is not matching to expected title, expected 'Simple Bars Chart As Child Type and initially Disabled' and actual is '" + theSimpleBarsChartPartAsChild.Header.Title + "'. ");

                // Title bar size is checked twice, through the boolean property and through the
                // style assertion with TitleBarStyle.Small, and both must agree.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartAsBaseContent.Header.IsTitleBarSmall, "Fail: simpleBarsChartPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                theSimpleBarsChartPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                // The container part is expected to show the large title bar, so both forms of the
                // check are inverted.
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartAsContainer.Header.IsTitleBarSmall, "Fail: simpleBarsChartPartAsContainer does not obey 'Use Small TitleBar' property as false");
                theSimpleBarsChartPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // The hidden-title-bar check expects false for the child part and true for the
                // part configured to hide it.
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartAsChild.Header.IsTitleBarHidden, "Fail: TitleBar on simpleBarsChartPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");

                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on simpleBarsChartPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // Styles are compared as exact strings for each CSS property: colours in rgba(r,
                // g, b, a) form and sizes in px. The expected text must match the reported value
                // character for character.
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on title of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("font-size", "15px", "Fail: Expected font-size is not applied on title of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("font-family", "chiller", "Fail: Expected font-family is not applied on title of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-width", "2px", "Fail: Expected border-width is not applied on title of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-style", "solid", "Fail: Expected border-style is not applied on title of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on title of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertTitleStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on title of simpleBarsChartPartWithCSSStyle");
                // The container checks follow the same pattern, but on the chart container instead
                // of the title.
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-width", "2px", "Fail: Expected border-width is not applied on chart container of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-style", "solid", "Fail: Expected border-style is not applied on chart container of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on chart container of simpleBarsChartPartWithCSSStyle");
                theSimpleBarsChartPartWithCSSStyle.BarChart.AssertChartContainerStyle("background-color", "rgba(192, 192, 192, 1)", "Fail: Expected background-color is not applied on chart container of simpleBarsChartPartWithCSSStyle");
            });
        }//end BasicPropertyTest

        // Checks chart settings on four parts that differ in label mode. Title, Show Data button,
        // axis range, label length and colour settings are spread among them, as the messages
        // describe.
        [Test]
        public void ChartSettingsTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var page = new HomePage(driver, "07fdcab7-8f8a-11ea-ab68-0c9d9266b5e4", "ChartSettingsTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var theSimpleBarsChartPartWithLabelAsName = page.GetComponentByID<SimpleBarsChartPart>("39ba3d3f-7afa-4ddc-b038-51fd5003120c");

                var theSimpleBarsChartPartWithLabelAsNone = page.GetComponentByID<SimpleBarsChartPart>("f1139bbd-f9ce-4780-b33c-ca7826d7053a");

                var theSimpleBarsChartPartWithLabelAsValue = page.GetComponentByID<SimpleBarsChartPart>("aea418f4-b2f7-45f1-832a-a535c2030b0d");

                var theSimpleBarsChartPartWithLabelAsNameAndValue = page.GetComponentByID<SimpleBarsChartPart>("04362912-fc69-44c3-bb11-cb7d82b3ca09");

                // The label mode shows in the axis labels: a name for name mode, a number for
                // value mode, and a shortened name followed by a value for name-and-value mode.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsName.BarChart.HasAxisLabel("Brandon", 10), "Fail: 'Brandon' axis label is not displayed on simpleBarsCharWithLabelAsName.");
                // The part with no labels is checked by count alone, 6 axis labels.
                theSimpleBarsChartPartWithLabelAsNone.BarChart.AsssertAxisLabelCount(6, "Fail: Not getting expected axis label count on simpleBarsCharWithLabelAsNone.", 10);
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsValue.BarChart.HasAxisLabel("3", 10), "Fail: '3' axis label is not displayed on simpleBarsCharWithLabelAsValue.");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.HasAxisLabel("D…en 1", 10), "Fail: 'D…en 1' axis label is not displayed on simpleBarsCharWithLabelAsNameAndValue.");
                // The title is expected to be shown on the no-label part and hidden on the
                // name-and-value part.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNone.BarChart.IsTitleDisplayed, "Fail: Title is not displayed on simpleBarsCharWithLabelAsNone when passed value as true to its 'Show Title' property.");
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.IsTitleDisplayed, "Fail: Title is displayed on simpleBarsCharWithLabelAsNone when passed value as false to its 'Show Title' property.");
                string _title = theSimpleBarsChartPartWithLabelAsValue.BarChart.Title;
                // The expected title lists this part's step of 0.4, min of 0.4 and max of 3, which
                // the axis checks below rely on.
                string _expTitle = "Label as Value || Show Title || Step Value 0.4 || Min Value 0.4 || Max Value 3";
                FrameworkUnitTestAssertion.Assert(_title == _expTitle, $"Fail: Given title is not displayed on simpleBarsCharWithLabelAsValue, expected '{_expTitle}' but getting '{_title}'.");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsName.BarChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on simpleBarsCharWithLabelAsName when passed value as true to its 'Show data button' property.");
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is displayed on simpleBarsCharWithLabelAsNameAndValue when passed value as false to its 'Show data button' property.");
                // Clicking Show Data opens a drill report dialog. Its group headers list a sum of
                // age for each group.
                theSimpleBarsChartPartWithLabelAsName.BarChart.ClickOnShowDataButton();
                var _DrillReportDialog1 = new DrillReportDialog(page);
                _DrillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(_DrillReportDialog1.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                _DrillReportDialog1.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Brandon Sum(age): 30", "Celeste Sum(age): 57" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                _DrillReportDialog1.Close();
                // Worked range: with step 0.4 from 0.4 up to a max of 3, labels run 0.4, 0.8, 1.2,
                // 1.6, 2.0, 2.4, 2.8. Both 0.5, which is off the step, and 3.2, which is past the
                // max, must be absent. Presence checks pass 10 as the last argument and absence
                // checks pass 2.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsValue.BarChart.HasAxisLabel("0.4", 10), "Fail: '0.4' axis label is not displayed on simpleBarsCharWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartWithLabelAsValue.BarChart.HasAxisLabel("0.5", 2), "Fail: '0.5' axis label is displayed on simpleBarsCharWithLabelAsValue, when step value is set to 0.4");
                // Labels are matched as displayed text. So 1.2 and 2.8 are expected, even though
                // adding 0.4 repeatedly in floating point gives values such as 1.2000000000000002.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsValue.BarChart.HasAxisLabel("1.2", 10), "Fail: '1.2000000000000002' axis label is not displayed on simpleBarsCharWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsValue.BarChart.HasAxisLabel("2.8", 10), "Fail: '2.8000000000000003' axis label is not displayed on simpleBarsCharWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartWithLabelAsValue.BarChart.HasAxisLabel("3.2", 2), "Fail: '3.2' axis label is displayed on simpleBarsCharWithLabelAsValue, when step value is set to 0.4 and max value is 3");
                // With a min of 1.5, labels 1.5 and 1.6 must appear and 0 must not.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNone.BarChart.HasAxisLabel("1.5", 10), "Fail: '1.5' axis label is not displayed on simpleBarsCharWithLabelAsNone, when Min value is set to 1.5");
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartWithLabelAsNone.BarChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on simpleBarsCharWithLabelAsNone, when Min value is set to 1.5");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNone.BarChart.HasAxisLabel("1.6", 10), "Fail: '1.6' axis label is not displayed on simpleBarsCharWithLabelAsNone, when Min value is set to 1.5");
                // With a max of 5, labels 4 and 5 must appear and 6 must not.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.HasAxisLabel("5", 10), "Fail: '5' axis label is not displayed on simpleBarsCharWithLabelAsNameAndValue, when Max value is set to 5");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.HasAxisLabel("4", 10), "Fail: '4' axis label is not displayed on simpleBarsCharWithLabelAsNameAndValue, when Max value is set to 5");
                FrameworkUnitTestAssertion.Assert(!theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.HasAxisLabel("6", 2), "Fail: '6' axis label is displayed on simpleBarsCharWithLabelAsNameAndValue, when Max value is set to 5");
                // With a maximum label length of 4, as the messages state, name-and-value labels
                // are shortened with an ellipsis and followed by the value.
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.HasAxisLabel("F…na 1", 10), "Fail: 'F…na 1' axis label is not displayed on simpleBarsCharWithLabelAsNameAndValue, when maximum label length is set to 4");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.HasAxisLabel("B…on 1", 10), "Fail: 'B…on 1' axis label is not displayed on simpleBarsCharWithLabelAsNameAndValue, when maximum label length is set to 4");
                // The hover finds the bar by its shortened label. The tooltip is then expected to
                // show the full name and the value, separated by a colon.
                theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.HoverOnBarTrackerViaY_AxisLabel("C…te 2");
                FrameworkUnitTestAssertion.Assert(theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on bar tracker when maximum label length is set to 4");
                string _toolTip = theSimpleBarsChartPartWithLabelAsNameAndValue.BarChart.ToolTipText;
                FrameworkUnitTestAssertion.Assert(_toolTip == "Celeste: 2", $"Fail: Not getting expected text on tool tip when hovered on bar tracker of 'C…te 2' Y_label axis, expected 'Celeste' but getting '{_toolTip}'");
                // With no colour given, the bar labelled 3 is expected to use the shared fourth
                // default colour constant.
                theSimpleBarsChartPartWithLabelAsValue.BarChart.AssertAppliedColorViabBarLabelText("3", BaseChartsView.DEFAULT_COLOR_4, "Fail: Default color is not applied to the bar chart area of simpleBarsCharWithLabelAsName when no color is given.");
            });
        }//end ChartSettingsTest

    }//end SimpleBarsChartPartTest
}
