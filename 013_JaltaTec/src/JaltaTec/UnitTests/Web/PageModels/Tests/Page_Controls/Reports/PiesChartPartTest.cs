/*
 * Runs browser-driven NUnit tests against pie-chart parts placed on portal pages. Each test passes
 * a lambda to WebTestRunner.RunTest, which supplies the driver. Inside, a page object is opened by
 * folder and page name, or by page ID and login. The test waits for the portal spinner and then
 * looks up the chart parts by component ID before asserting anything. Checks go through each
 * part's PieChart wrapper, drill-down dialogs, context menus and the chart configuration and
 * filter layers. The last two tests change saved chart settings step by step and call Reset so the
 * next step starts from the defaults again.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Action;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Reports
{
    /// <summary>
    /// Fixture grouped under the "Page Controls" category. The first five tests open named pages in
    /// one shared folder; the two layer tests open a page by its own ID with an explicit login.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class PiesChartPartTest : BaseUnitTest
    {
        #region Test Page Properties

        /// <summary>
        /// Folder ID passed to every HomePage built in this fixture. Together with a page name, it
        /// selects the test page to open.
        /// </summary>
        private const string PIES_CHART_PART_FOLDER_ID = "c324cdaf-904e-11ea-ab6c-0c9d9266b5e4";

        #endregion


        #region Test methods

        /// <summary>
        /// Covers three data modes of the pie part: matrix, report sub-totals and multiple series.
        /// In the first mode a click on a slice opens the drill-down dialog directly; in the other
        /// two it opens an action menu first.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest owns the driver for the lambda's lifetime, so every page object below must
            // be built from this driver.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, PIES_CHART_PART_FOLDER_ID, "BasicTestPage");
                // Waits up to ten seconds for the spinner so the parts are on the page before they
                // are looked up by ID.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                PiesChartPart pieChart_matrixMode = homePage.GetComponentByID<PiesChartPart>("f443687d-ffe9-4b8b-862f-3ebbbf55f49a");
                PiesChartPart piesChart_reportSubTotalsMode = homePage.GetComponentByID<PiesChartPart>("6782125b-f3f3-4790-8b7c-8a18762f1810");
                PiesChartPart piesChart_multipleSeries = homePage.GetComponentByID<PiesChartPart>("c7d265bf-336e-491a-921a-7180c45600ad");
                
                // HasPieLabel is given a 10-second wait. The first label check therefore also
                // serves as the wait for the matrix chart to finish drawing before trackers are
                // counted.
                FrameworkUnitTestAssertion.Assert(pieChart_matrixMode.PieChart.HasPieLabel("30.00 2",10), "Fail: '30.00 2' pie label is not displayed on piesChartWithMatrixMode.");
                int pieTrackersCount = pieChart_matrixMode.PieChart.TotalCountOfPieTrackers;
                // Four trackers are expected, matching the four labels asserted next; each label
                // pairs a value with a count, such as "30.00 2".
                FrameworkUnitTestAssertion.Assert(pieTrackersCount == 4, string.Format("Fail: Not getting expected count of pie trackers on piesChartWithMatrixMode. expected '4' but getting '{0}'.", pieTrackersCount));
                // AssertPieLabels receives the labels in the order the test expects them on the
                // chart.
                pieChart_matrixMode.PieChart.AssertPieLabels(new[] { "27.00 1", "25.00 1", "22.00 1", "30.00 2" }, "Fail: Not getting correct pie labels on piesChartWithMatrixMode");
                // Index 2 is zero-based, so this clicks the third tracker. On the matrix chart,
                // the click opens the drill-down dialog without an intermediate menu.
                pieChart_matrixMode.PieChart.ClickOnPieTrackerByIndex(2);
                // The dialog object is built from the home page after the click, so it attaches to
                // the dialog the click just opened.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);
                // Switches the dialog's report viewer to grid mode; the grid assertions below only
                // apply once the grid view is active.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on pie tracker.");
                // The two group headers show the nesting of the drilled rows: the outer grouping
                // first, then the inner grouping, each with its aggregates.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "False [Is Married] Average(age): 22,Sum(height): 6", "Stefan [First Name] Average(age): 22,Sum(height): 6" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on pie tracker of matrix mode.");
                // The 1 passed with "Height" is an extra argument to AssertColumnValues. Its
                // single expected value, "6.200000000", shows the drilled slice holds one row.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "6.200000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on pie tracker of matrix mode.");
                // Closing the dialog before moving on lets the next drill-down be attached to a
                // fresh dialog object.
                drillReportDialog.Close();

                // The sub-totals chart is expected to show two trackers, one per top-level group,
                // labelled with the group name and its sub-total.
                pieTrackersCount = piesChart_reportSubTotalsMode.PieChart.TotalCountOfPieTrackers;
                FrameworkUnitTestAssertion.Assert(pieTrackersCount == 2, string.Format("Fail: Not getting expected count of pie trackers on piesChartWithSubTotalsMode. expected '2' but getting '{0}'.", pieTrackersCount));
                piesChart_reportSubTotalsMode.PieChart.AssertPieLabels(new[] { "False 17.7", "True 10.9" }, "Fail: Not getting correct pie labels on piesChartWithSubTotalsMode");
                // On this chart, a click on tracker 0 opens an action menu rather than a dialog,
                // so the menu is located and checked first.
                piesChart_reportSubTotalsMode.PieChart.ClickOnPieTrackerByIndex(0);
                ContextMenu contextMenu = new ContextMenu(driver);
                // IsVisibleWithWait(5) and HasActionPresent(..., 5) both pass 5 as a wait
                // argument, which allows for the menu to render after the click.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on pie tracker on piesChartWithSubTotalsMode whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse False", 5), "Fail: 'Browse False' action is not present on action menu when clicked on pie tracker on piesChartWithSubTotalsMode whose report has multiple grouping.");
                // Choosing "Browse False" opens the drill-down for the False slice; the test waits
                // for the spinner before attaching the dialog.
                contextMenu.ClickOnAction("Browse False");
                contextMenu.WaitUntilSpinnerGone();
                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on pie tracker.");
                // Three Height values are expected, so browsing the sub-total slice returns every
                // row in that group rather than a single row.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "6.000000000", "5.500000000", "6.200000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on pie tracker of report sub totals mode.");
                drillReportDialog.Close();

                // The multiple-series chart is also expected to show two trackers, labelled "False
                // 24.7" and "True 30".
                pieTrackersCount = piesChart_multipleSeries.PieChart.TotalCountOfPieTrackers;
                FrameworkUnitTestAssertion.Assert(pieTrackersCount == 2, string.Format("Fail: Not getting expected count of pie trackers on piesChartWithMultipleSeries. expected '2' but getting '{0}'.", pieTrackersCount));
                piesChart_multipleSeries.PieChart.AssertPieLabels(new[] { "False 24.7", "True 30" }, "Fail: Not getting correct pie labels on piesChartWithMultipleSeries");
                // Index 1 is the "True" slice, the second of the two labels just asserted. Its
                // menu is expected to offer "Go To True" instead of a browse action.
                piesChart_multipleSeries.PieChart.ClickOnPieTrackerByIndex(1);
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on piesChartWithMultipleSeries whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To True",5), "Fail: 'Go To True' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                // "Go To True" replaces the chart in place with the contents of the True slice, so
                // the same part object is checked afterward rather than a dialog.
                contextMenu.ClickOnAction("Go To True");
                contextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(piesChart_multipleSeries.PieChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after clicking on 'Go To True' action.");
                // Once the chart has moved into a slice, the part should show a Go Back button,
                // and AssertGoneToPath checks that the path is "True".
                FrameworkUnitTestAssertion.Assert(piesChart_multipleSeries.GoBackButtonDisplayed, "Fail: Go Back button is not displayed on pies chart view after clicking on 'Go To True' action.");
                piesChart_multipleSeries.AssertGoneToPath("True");
                // After navigation, the two labels are the inner-grouping entries of the True
                // slice, each with value 30.
                piesChart_multipleSeries.PieChart.AssertPieLabels(new[] { "Aaron 30", "Adele 30" }, "Fail: Not getting correct bar tracker label on pies chart view after clicking on 'Go To True' action.");
                // At this inner level, a click on tracker 0 opens the drill-down dialog directly;
                // its headers show both the outer True group and the inner first-name group.
                piesChart_multipleSeries.PieChart.ClickOnPieTrackerByIndex(0);
                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "True [Is Married] Average(age): 30,Sum(height): 5", "Aaron [First Name] Average(age): 30,Sum(height): 5" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");
                // Column index 0 is passed for "First Name", and the single value shows that the
                // drill holds one row.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new[] { "Aaron" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bar tracker.");
                drillReportDialog.Close();
                // GoBack returns the chart to the top level. The context menu object is reused
                // only for its spinner wait, and the final check confirms the chart view loaded
                // again.
                piesChart_multipleSeries.GoBack();
                contextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(piesChart_multipleSeries.PieChart.IsViewLoaded(), "Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To True' action .");
            });
        }


        /// <summary>
        /// Checks the part's general properties (part type, help text, visibility, enabled state,
        /// title and title bar) and the CSS applied to the chart title and chart container. Each
        /// property is checked on a separately configured part.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, PIES_CHART_PART_FOLDER_ID, "BasicPropertyTestPage");
                // The spinner wait must finish before the seven parts are looked up, one per
                // property combination under test.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                PiesChartPart piesChartWithPartTypeBaseContent = homePage.GetComponentByID<PiesChartPart>("654c96ba-bac5-4b36-9629-89adf71b0654");
                PiesChartPart piesChartWithPartTypeContainer = homePage.GetComponentByID<PiesChartPart>("49c5056a-92ec-4ea8-9b30-9eb7c8d4f52c");
                PiesChartPart piesChartWithPartTypeInitiallyHidden = homePage.GetComponentByID<PiesChartPart>("a076263a-9ba6-4a86-98b8-8e77aceb23ad");
                PiesChartPart piesChartWithPartTypeDisabled = homePage.GetComponentByID<PiesChartPart>("9b811dc4-70f9-4d70-aa12-9188411e45e7");
                PiesChartPart piesChartWithChromelessTitleBarType = homePage.GetComponentByID<PiesChartPart>("eb4c8745-528f-438a-80c2-031237fc9636");
                PiesChartPart piesChartWitHiddenTitleBar = homePage.GetComponentByID<PiesChartPart>("bd080ab8-6c0b-4840-9288-2230bf06d20a");
                PiesChartPart piesChartWithCSSStyle = homePage.GetComponentByID<PiesChartPart>("325f9f7d-d09a-4f97-bb78-dcca893c8e86");

                // IsPartTypeMatching compares the part's type against the given string. Four of
                // the seven parts are checked here; the hidden, hidden-title-bar and CSS parts are
                // used only in later checks.
                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for piesCharttPartAsBaseContent");
                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for piesCharttPartAsContainer");
                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeDisabled.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for piesCharttPartInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(piesChartWithChromelessTitleBarType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for piesCharttPartWithChromolessType");

                // The expected help text comes from the shared WebTestConstants, so all part tests
                // compare against the same message.
                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeBaseContent.HelpMessage == WebTestConstants.HelpMessage, @"Fail: Help message does not matched on piesCharttPartAsBaseContent. Expected '"+ WebTestConstants.HelpMessage + "' and actual is '"+ piesChartWithPartTypeBaseContent.HelpMessage + "'");

                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeBaseContent.IsVisible, "Fail: piesCharttPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                // The initially hidden part is still found by ID, but IsVisible must be false.
                // Lookup alone does not imply the part is shown.
                FrameworkUnitTestAssertion.Assert(!piesChartWithPartTypeInitiallyHidden.IsVisible, "Fail: piesCharttPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeContainer.IsEnable, "Fail: piesCharttPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                // The same part is expected to be the "Child" type and disabled, and its title is
                // checked next even though it is disabled.
                FrameworkUnitTestAssertion.Assert(!piesChartWithPartTypeDisabled.IsEnable, "Fail: piesCharttPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");
                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeDisabled.Header.Title == "Pies Chart As Child Type and initially Disabled", @"Fail: Title of piesCharttPartInitiallyDisable is not matching to expected title, expected 'Pies Chart As Child Type and initially Disabled' and actual is '"+ piesChartWithPartTypeDisabled.Header.Title + "'. ");
                // The small title bar is checked twice: through the IsTitleBarSmall flag and
                // through AssertTitleBarStyle. The Container part is checked the same way with
                // Large.
                FrameworkUnitTestAssertion.Assert(piesChartWithPartTypeBaseContent.Header.IsTitleBarSmall, "Fail: piesCharttPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                piesChartWithPartTypeBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!piesChartWithPartTypeContainer.Header.IsTitleBarSmall, "Fail: piesCharttPartAsContainer does not obey 'Use Small TitleBar' property as false");
                piesChartWithPartTypeContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                // A part whose Hide TitleBar option is No must report a visible title bar, while
                // the dedicated hidden-title-bar part must report it hidden.
                FrameworkUnitTestAssertion.Assert(!piesChartWithPartTypeDisabled.Header.IsTitleBarHidden, "Fail: TitleBar on piesCharttPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(piesChartWitHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on piesCharttPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // The expected colours are written in rgba form, e.g. pure blue as "rgba(0, 0,
                // 255, 1)", and each call checks one CSS property on the chart title.
                piesChartWithCSSStyle.PieChart.AssertTitleStyle("color", "rgba(0, 0, 255, 1)",  "Fail: Expected color is not applied on title of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertTitleStyle("font-size", "15px", "Fail: Expected font-size is not applied on title of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertTitleStyle("font-family", "chiller", "Fail: Expected font-family is not applied on title of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertTitleStyle("border-width", "2px", "Fail: Expected border-width is not applied on title of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertTitleStyle("border-style", "solid", "Fail: Expected border-style is not applied on title of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertTitleStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on title of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertTitleStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on title of piesCharttPartWithCSSStyle");
                // The same style checks are repeated on the chart container, with a different
                // border colour and background from the title.
                piesChartWithCSSStyle.PieChart.AssertChartContainerStyle("border-width", "2px", "Fail: Expected border-width is not applied on piesChart container of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertChartContainerStyle("border-style", "solid", "Fail: Expected border-style is not applied on piesChart container of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertChartContainerStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on piesChart container of piesCharttPartWithCSSStyle");
                piesChartWithCSSStyle.PieChart.AssertChartContainerStyle("background-color", "rgba(192, 192, 192, 1)", "Fail: Expected background-color is not applied on piesChart container of piesCharttPartWithCSSStyle");
            });
        }

        /// <summary>
        /// Checks the chart-level settings: label type (name, none, value, name and value), title
        /// display and text, the Show Data button, maximum label length and tooltips.
        /// </summary>
        [Test]
        public void ChartSettingsTest()
        {
            WebTestRunner.RunTest((driver) => 
            {
                HomePage homePage = new HomePage(driver, PIES_CHART_PART_FOLDER_ID, "ChartSettingsTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                PiesChartPart chartWithLabelAsName = homePage.GetComponentByID<PiesChartPart>("a30b4938-2189-4503-88d1-edce20c29f72");
                PiesChartPart chartWithLabelAstNone = homePage.GetComponentByID<PiesChartPart>("3301fc13-2937-41fd-9785-e8772e23aebe");
                PiesChartPart chartWithLabelAsValue = homePage.GetComponentByID<PiesChartPart>("c4247afc-606e-425b-a81e-66433ce3b12c");
                PiesChartPart chartWithNameAndValue = homePage.GetComponentByID<PiesChartPart>("de693cd2-0611-45cf-a87f-7db5864e5b39");

                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.PieChart.HasPieLabel("Aaron", 10), "Fail: 'Aaron' pie label is not displayed on piesChartWithLabelAsName.");
                // A part whose label type is none must render zero pie labels, so the count is
                // asserted to be exactly 0 rather than just checked for a missing label.
                int labelsCount = chartWithLabelAstNone.PieChart.TotalPieLabelsCount;
                FrameworkUnitTestAssertion.Assert(labelsCount == 0, string.Format("Fail: Not getting expected pie label count on piesChartWithLabelAsNone, expected count as '0' but getting '{0}'.", labelsCount));
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.PieChart.HasPieLabel("30", 10), "Fail: '30' pie label is not displayed on piesChartWithLabelAsValue.");
                // With a maximum label length of 3, "True" is shortened to "T…ue" while its value,
                // 11, stays whole. The label keeps its first character and last two around an
                // ellipsis.
                FrameworkUnitTestAssertion.Assert(chartWithNameAndValue.PieChart.HasPieLabel("T…ue 11", 10), "Fail: 'T…ue 11' pie label is not displayed on piesChartWithLabelAsNameAndValue.");
                // Title display is independent of label type: the none-label part has its title
                // on, and the name-and-value part has it off.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAstNone.PieChart.IsTitleDisplayed, "Fail: Title is not displayed on piesChartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                FrameworkUnitTestAssertion.Assert(!chartWithNameAndValue.PieChart.IsTitleDisplayed, "Fail: Title is displayed on piesChartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");
                string actualTitle = chartWithLabelAsValue.PieChart.Title;
                // Title is compared as a whole string, including the "||" that is part of the
                // configured title text.
                FrameworkUnitTestAssertion.Assert(actualTitle == "Label as Value || Show Title", "Fail: Given title is not displayed on piesChartWithLabelAsValue report viewer, expected 'Label as Value || Show Title' but getting '"+ actualTitle +"'.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.PieChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on piesChartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
                FrameworkUnitTestAssertion.Assert(!chartWithNameAndValue.PieChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is displayed on piesChartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");
                // Show Data opens the same drill-down dialog as a slice click, but with every
                // group, so both group headers with their Sum(age) totals are expected.
                chartWithLabelAsName.PieChart.ClickOnShowDataButton();
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Aaron Sum(age): 30", "Adele Sum(age): 57" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                drillReportDialog.Close();
                // Both labels are shortened with the limit of 3, e.g. "False" (5 characters)
                // becomes "F…se", while the values 18 and 11 are not shortened.
                chartWithNameAndValue.PieChart.AssertPieLabels(new[] { "F…se 18", "T…ue 11" }, "Fail: Not getting correct pie labels on  piesChartWithLabelAsNameAndValue, when maximum label length is set to 3.");
                // Hovering on tracker 0 should show a tooltip with the full name and one decimal,
                // "False: 17.7". So the length limit affects only labels, not tooltips, even
                // though the label shows "F…se 18".
                chartWithNameAndValue.PieChart.HoverOnPieTrackerByIndex(0);
                FrameworkUnitTestAssertion.Assert(chartWithNameAndValue.PieChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on pie tracker when maximum label length is set to 3");
                string actualToolip = chartWithNameAndValue.PieChart.ToolTipText;
                FrameworkUnitTestAssertion.Assert(actualToolip == "False: 17.7", "Fail: Not getting expected text on tool tip when hovered on pie tracker having index as 0, expected 'False' but getting '"+ actualToolip +"'");
            });
        }

        /// <summary>
        /// Checks that pie values follow the number format (Fixed, Number, Currency) and the
        /// culture of the signed-in user. The same page is loaded twice, once per session.
        /// </summary>
        [Test]
        public void ChartSettingsCultureTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, PIES_CHART_PART_FOLDER_ID, "PersonalizationTestPage");
                // This test calls WaitForPortalSpinner without a timeout argument, unlike the
                // other named pages.
                homePage.WaitForPortalSpinner();

                PiesChartPart chartWithLabelNumberFormatFixed = homePage.GetComponentByID<PiesChartPart>("629eb58e-2e1b-4c93-b919-cbf172659d5a");
                PiesChartPart chartWithLabelNumberFormatNumber = homePage.GetComponentByID<PiesChartPart>("98eb46eb-fac5-4f68-8e24-05fd717de10c");
                PiesChartPart chartWithLabelNumberFormatCurrency = homePage.GetComponentByID<PiesChartPart>("01ec81b1-c48e-458e-9643-f13c277ea156");
                // Under the default culture, Fixed shows grouped thousands with one decimal, e.g.
                // "3,662.5". Number scales to thousands with one decimal, so 3,662.5 / 1000 = 3.66
                // becomes "3.7k". Currency puts "$" before the Number form.
                chartWithLabelNumberFormatFixed.PieChart.AssertPieValues(new string[] { "3,662.5", "4,662.5", "6,483.3", "6,816.5" }, "Fail: Pie values not matched in case of number format:Fixed on default culture");
                chartWithLabelNumberFormatNumber.PieChart.AssertPieValues(new string[] { "3.7k", "4.7k", "6.5k", "6.8k" }, "Fail: Pie values not matched in case of number format:Number on default culture");
                chartWithLabelNumberFormatCurrency.PieChart.AssertPieValues(new string[] { "$3.7k", "$4.7k", "$6.5k", "$6.8k" }, "Fail: Pie values not matched in case of number format:Currency on default culture");

                // IsClearSession starts a new session, so the page reloads under the second user's
                // culture instead of keeping the first login.
                HomePageOptions homePageOptions = new HomePageOptions()
                {
                    FolderId = PIES_CHART_PART_FOLDER_ID,
                    PageName = "PersonalizationTestPage",
                    UserId = "german@portal.example",
                    Password = "<password>",
                    IsClearSession = true
                };
                // A new HomePage replaces the old one, and the three parts are looked up again
                // below because the earlier part objects belong to the previous page load.
                homePage = new HomePage(driver, homePageOptions);
                homePage.WaitForPortalSpinner();

                chartWithLabelNumberFormatFixed = homePage.GetComponentByID<PiesChartPart>("629eb58e-2e1b-4c93-b919-cbf172659d5a");
                chartWithLabelNumberFormatNumber = homePage.GetComponentByID<PiesChartPart>("98eb46eb-fac5-4f68-8e24-05fd717de10c");
                chartWithLabelNumberFormatCurrency = homePage.GetComponentByID<PiesChartPart>("01ec81b1-c48e-458e-9643-f13c277ea156");
                // Under de-DE, the separators swap: "3,662.5" becomes "3.662,5" and "3.7k" becomes
                // "3,7k". Currency shows "€" in place of "$".
                chartWithLabelNumberFormatFixed.PieChart.AssertPieValues(new string[] { "3.662,5", "4.662,5", "6.483,3", "6.816,5" }, "Fail: Pie values not matched in case of number format:Fixed on de-DE culture");
                chartWithLabelNumberFormatNumber.PieChart.AssertPieValues(new string[] { "3,7k", "4,7k", "6,5k", "6,8k" }, "Fail: Pie values not matched in case of number format:Number on de-DE culture");
                chartWithLabelNumberFormatCurrency.PieChart.AssertPieValues(new string[] { "€3,7k", "€4,7k", "€6,5k", "€6,8k" }, "Fail: Pie values not matched in case of number format:Currency on de-DE culture");
            });
        }

        /// <summary>
        /// Checks the pie settings: slice borders, legend position and legend text type, and
        /// whether tooltips are shown.
        /// </summary>
        [Test]
        public void PieSettingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, PIES_CHART_PART_FOLDER_ID, "PieSettingTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                PiesChartPart chartWithLegendPositionAsEast = homePage.GetComponentByID<PiesChartPart>("0e08cab0-28bc-4c7a-b004-a6073b833048");
                PiesChartPart chartWithLegendPositionAsNorth = homePage.GetComponentByID<PiesChartPart>("9208149a-720c-49c7-940d-bce391841ad4");
                PiesChartPart chartWithLegendPositionAsWest = homePage.GetComponentByID<PiesChartPart>("179db982-c795-4c9c-9798-e4ccfa1d4d9d");
                PiesChartPart chartWithLegendPositionAsSouth = homePage.GetComponentByID<PiesChartPart>("45adceda-5ef3-4e86-b0ca-66ac03faaa40");
                PiesChartPart chartWithLegendPositionAsOff = homePage.GetComponentByID<PiesChartPart>("dc77d4b6-2496-4f23-b754-f762b69ab1c3");
                PiesChartPart chartWithShowTolTipAsFalse = homePage.GetComponentByID<PiesChartPart>("9df9a76d-e664-4d6b-8106-4c274bb71a9b");
                
                // HasPieTrackerByIndex waits up to 5 for tracker 1 to exist, so the style check
                // that follows has a slice to read.
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsNorth.PieChart.HasPieTrackerByIndex(1, 5), "Fail: chartWithLegendPosiitionAsNorth does not has pie tracker with index as 1.");
                // A stroke-width of "0px" on the slice is how the test detects that the slice
                // border option is off.
                chartWithLegendPositionAsNorth.PieChart.AssertPieTrackerStyle(1, "stroke-width", "0px", "Fail: Border is displayed for pie trackers on chartWithLegendPosiitionAsNorth when 'Pie slices Have Border' has value as 'False'.");

                // IsLegendDisplayed(10) waits for the legend before MatchLegendPosition checks
                // where it sits. The same pair is repeated for each compass position.
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsEast.PieChart.IsLegendDisplayed(10), "Fail: Legend is not displayed on chartWithLegendPosiitionAsEast report viewer.");
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsEast.PieChart.MatchLegendPosition(LegendPosition.East), "Fail: Legend is not displayed at East position on chartWithLegendPosiitionAsEast report viewer.");
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsNorth.PieChart.IsLegendDisplayed(10), "Fail: Legend is not displayed on chartWithLegendPosiitionAsNorth report viewer.");
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsNorth.PieChart.MatchLegendPosition(LegendPosition.North), "Fail: Legend is not displayed at North position on chartWithLegendPosiitionAsNorth report viewer.");
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsWest.PieChart.IsLegendDisplayed(10), "Fail: Legend is not displayed on chartWithLegendPosiitionAsWest report viewer.");
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsWest.PieChart.MatchLegendPosition(LegendPosition.West), "Fail: Legend is not displayed at West position on chartWithLegendPosiitionAsWest report viewer.");
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsSouth.PieChart.IsLegendDisplayed(10), "Fail: Legend is not displayed on chartWithLegendPosiitionAsSouth report viewer.");
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsSouth.PieChart.MatchLegendPosition(LegendPosition.South), "Fail: Legend is not displayed at South position on chartWithLegendPosiitionAsSouth report viewer.");
                // For the Off position, only MatchLegendPosition is called; no legend wait
                // precedes it, since no legend is expected.
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsOff.PieChart.MatchLegendPosition(LegendPosition.Off), "Fail: Legend is displayed on chartWithLegendPosiitionAsOff report viewer.");
                
                // The legend text depends on the legend type. Name and Value gives "Aaron 1", Name
                // gives just the names, and Value gives just the counts, e.g. "1", "2", "1", "1"
                // in the same order.
                chartWithLegendPositionAsEast.PieChart.AssertLegendText(new string[] { "Aaron 1", "Adele 2", "Mona 1", "Stefan 1" }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsEast report viewer when given legend type as 'Name And Value'.");
                chartWithLegendPositionAsNorth.PieChart.AssertLegendText(new string[] { "Aaron", "Adele", "Mona", "Stefan" }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsNorth report viewer when given legend type as 'Name'.");
                chartWithLegendPositionAsSouth.PieChart.AssertLegendText(new string[] { "1", "2", "1", "1" }, "Fail: Not getting expected legend text on chartWithLegendPosiitionAsSouth report viewer when given legend type as 'Value'.");
                
                // Assertion for part where 'Show Legend' and 'Show Tool Tips' property is set to false.
                FrameworkUnitTestAssertion.Assert(!chartWithShowTolTipAsFalse.PieChart.IsLegendDisplayed(5), "Fail: Legend is displayed on chartWithShowTolTipAsFalse part even when Legend Type set to 'None'.");
                // Index 3 is the fourth slice, the last of the four in this data. With tooltips
                // off, hovering there must not show a tooltip.
                chartWithShowTolTipAsFalse.PieChart.HoverOnPieTrackerByIndex(3);
                FrameworkUnitTestAssertion.Assert(!chartWithShowTolTipAsFalse.PieChart.IsToolTipDisplayed(), "Fail: Tool tip is displayed after hover on pie tracker having index as 3 of chartWithShowTolTipAsFalse when 'Show Tool Tips' property is set to false.");

                // Assertion for part where 'Legend Type' is sets to 'None', but 'Show Tool Tips' property is set to 'true'.
                chartWithLegendPositionAsOff.PieChart.HoverOnPieTrackerByIndex(3);
                // The part with the legend Off still has tooltips on. Hovering over slice 3 shows
                // the name and count, "Stefan: 1", which shows that legend and tooltip settings
                // are independent.
                FrameworkUnitTestAssertion.Assert(chartWithLegendPositionAsOff.PieChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on pie tracker having index as 3 of chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true.");
                string actualToolip = chartWithLegendPositionAsOff.PieChart.ToolTipText;
                FrameworkUnitTestAssertion.Assert(actualToolip == "Stefan: 1", "Fail: Not getting expected text on tool tip when on pie tracker having index as 3 of chartWithLegendPosiitionAsOff when 'Show Tool Tips' property is set to true, expected 'Stefan' but getting '" + actualToolip + "'");
            });
        }

        /// <summary>
        /// Applies settings through the chart configuration layer one at a time: show title,
        /// tooltip, maximum label length, element labels and label and tooltip number formats. Each
        /// setting is saved, verified and then reset.
        /// </summary>
        [Test]
        public void ChartConfigurationLayerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // PageInNewWindow opens the page by ID with an explicit login, not through the
                // shared folder used by the earlier tests.
                PageInNewWindow newWindow = new PageInNewWindow(driver, "330d0233-823c-11eb-9756-1c1b0d5450bd", "admin@portal.example", "<password>");
                newWindow.WaitForPortalSpinner();
                PiesChartPart partWithGridFilterLayer = newWindow.GetComponentByID<PiesChartPart>("84d872d8-a006-4e68-89da-b4cab99e8b46");

                FrameworkUnitTestAssertion.Assert(!partWithGridFilterLayer.PieChart.IsTitleDisplayed, "Fail: Title should not be displayed as 'Show Title' setting is false by default");
                // OpenChartConfiguration returns a layer whose setters chain, and Save applies the
                // change to the part. Every setting change here follows the open, set, save
                // pattern.
                partWithGridFilterLayer.OpenChartConfiguration().SetShowTitle(true).Save();
                FrameworkUnitTestAssertion.Assert(partWithGridFilterLayer.PieChart.IsTitleDisplayed, "Fail: Title should be displayed as 'Show Title' setting is set to true by Chart Configuration Layer");
                partWithGridFilterLayer.OpenChartConfiguration().SetShowTitle(false).Save();
                FrameworkUnitTestAssertion.Assert(!partWithGridFilterLayer.PieChart.IsTitleDisplayed, "Fail: Title should not be displayed as 'Show Title' setting is set to false by Chart Configuration Layer");

                partWithGridFilterLayer.PieChart.HoverOnPieTrackerByIndex(0);
                FrameworkUnitTestAssertion.Assert(partWithGridFilterLayer.PieChart.IsToolTipDisplayed(), "Fail: Tool-tip should be shown as it is ON by default");
                partWithGridFilterLayer.OpenChartConfiguration().SetShowToolTip(false).Save();
                // The tracker is hovered again after each Save, because the tooltip check depends
                // on a fresh hover of the redrawn chart.
                partWithGridFilterLayer.PieChart.HoverOnPieTrackerByIndex(0);
                FrameworkUnitTestAssertion.Assert(!partWithGridFilterLayer.PieChart.IsToolTipDisplayed(), "Fail: Tool-tip should not be shown as 'Show Tool-tip' setting set to false by Chart Configuration Layer");
                // Reset restores the defaults without a Save call, and the tooltip is expected to
                // come back.
                partWithGridFilterLayer.OpenChartConfiguration().Reset();
                partWithGridFilterLayer.PieChart.HoverOnPieTrackerByIndex(0);
                FrameworkUnitTestAssertion.Assert(partWithGridFilterLayer.PieChart.IsToolTipDisplayed(), "Fail: Tool-tip should be shown after Chart Configuration Layer reset");

                partWithGridFilterLayer.PieChart.AssertPieLabels(new[] { "Commuter", "Cruiser", "Sport", "Super" }, "Fail: Default pie labels not matching");
                // With limit 5, "Commuter" (8 characters) becomes "Co…ter" and "Cruiser" becomes
                // "Cr…ser". The 5-character "Sport" and "Super" stay whole.
                partWithGridFilterLayer.OpenChartConfiguration().SetMaxLabelLength(5).Save();
                partWithGridFilterLayer.PieChart.AssertPieLabels(new[] { "Co…ter", "Cr…ser", "Sport", "Super" }, "Fail: Pie labels not matching when MaxLabelLength set to '5'");
                // Raising the limit to 6 adds one trailing character: "Co…uter", "Cr…iser". The
                // two leading characters stay the same.
                partWithGridFilterLayer.OpenChartConfiguration().SetMaxLabelLength(6).Save();
                partWithGridFilterLayer.PieChart.AssertPieLabels(new[] { "Co…uter", "Cr…iser", "Sport", "Super" }, "Fail: Pie labels not matching when MaxLabelLength set to '6'");
                partWithGridFilterLayer.OpenChartConfiguration().Reset();
                partWithGridFilterLayer.PieChart.AssertPieLabels(new[] { "Commuter", "Cruiser", "Sport", "Super" }, "Fail: Pie labels not matching grid filter layer reseted");

                FrameworkUnitTestAssertion.Assert(!partWithGridFilterLayer.PieChart.HasPieValues, "Fail: Pie values should be shown as 'Show Element Labels' setting is by default True");
                // After SetShowElementLabels(true) is saved, HasPieValues must be true. Before
                // this call and after the Reset below it must be false.
                partWithGridFilterLayer.OpenChartConfiguration().SetShowElementLabels(true).Save();
                FrameworkUnitTestAssertion.Assert(partWithGridFilterLayer.PieChart.HasPieValues, "Fail: Pie values should not be shown as 'Show Element Labels' setting is set to false");
                partWithGridFilterLayer.OpenChartConfiguration().Reset();
                FrameworkUnitTestAssertion.Assert(!partWithGridFilterLayer.PieChart.HasPieValues, "Fail: Pie values should be shown as after Chart Configuration Layer reset");

                partWithGridFilterLayer.OpenChartConfiguration().SetShowElementLabels(true).Save();
                // With element labels on and no format set, values use the Number form, which
                // rounds to whole thousands here, e.g. 19,450 gives "19k".
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "29k", "37k", "19k", "41k" }, "Fail: Pie values not matching when Label Number Format set to 'Number'");
                partWithGridFilterLayer.OpenChartConfiguration().SetLabelNumberFormat(ChartNumberFormats.Fixed, null).Save();
                // The null second argument to SetLabelNumberFormat is passed with each format.
                // Fixed shows whole numbers with grouping, e.g. "19,450", "40,899".
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "29,300", "37,300", "19,450", "40,899" }, "Fail: Pie values not matching when Label Number Format set to 'Fixed'");
                partWithGridFilterLayer.OpenChartConfiguration().SetLabelNumberFormat(ChartNumberFormats.Currency, null).Save();
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "$29k", "$37k", "$19k", "$41k" }, "Fail: Pie values not matching when Label Number Format set to 'Currency'");
                partWithGridFilterLayer.OpenChartConfiguration().SetLabelNumberFormat(ChartNumberFormats.Percent, null).Save();
                // Percent multiplies by 100, so 19,450 becomes "1,945,000%".
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "2,930,000%", "3,730,000%", "1,945,000%", "4,089,900%" }, "Fail: Pie values not matching when Label Number Format set to 'Percent'");
                // Reset clears both the number format and element labels, so labels are turned
                // back on next to confirm the format returned to Number.
                partWithGridFilterLayer.OpenChartConfiguration().Reset();

                partWithGridFilterLayer.OpenChartConfiguration().SetShowElementLabels(true).Save();
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "29k", "37k", "19k", "41k" }, "Fail: Pie values not matching when Label Number Format RESET to 'Number'");

                partWithGridFilterLayer.PieChart.HoverOnPieTrackerByIndex(2);
                // The default tooltip uses the grouped whole number, "Sport: 19,450", even though
                // the element label for the same slice shows "19k".
                partWithGridFilterLayer.PieChart.AssertTootipText("Sport: 19,450");
                // The tooltip format is set separately from the label format, so Currency gives
                // "Sport: $19,450" and Percent gives "Sport: 1,945,000%". The slice is hovered
                // again after each save.
                partWithGridFilterLayer.OpenChartConfiguration().SetTootipNumberFormat(ChartNumberFormats.Currency, null).Save();
                partWithGridFilterLayer.PieChart.HoverOnPieTrackerByIndex(2);
                partWithGridFilterLayer.PieChart.AssertTootipText("Sport: $19,450");
                partWithGridFilterLayer.OpenChartConfiguration().SetTootipNumberFormat(ChartNumberFormats.Percent, null).Save();
                partWithGridFilterLayer.PieChart.HoverOnPieTrackerByIndex(2);
                partWithGridFilterLayer.PieChart.AssertTootipText("Sport: 1,945,000%");
                // After Reset the tooltip returns to its plain grouped form, which shows that the
                // tooltip format is part of what Reset clears.
                partWithGridFilterLayer.OpenChartConfiguration().Reset();
                partWithGridFilterLayer.PieChart.HoverOnPieTrackerByIndex(2);
                partWithGridFilterLayer.PieChart.AssertTootipText("Sport: 19,450");
            });
        }

        /// <summary>
        /// Uses the chart filter layer on the same page and part as the configuration test to hide,
        /// recolour, group and add labels. It resets both layers between sections.
        /// </summary>
        [Test]
        public void ChartFilterLayerLabelTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                PageInNewWindow newWindow = new PageInNewWindow(driver, "330d0233-823c-11eb-9756-1c1b0d5450bd", "admin@portal.example", "<password>");
                newWindow.WaitForPortalSpinner();
                PiesChartPart partWithGridFilterLayer = newWindow.GetComponentByID<PiesChartPart>("84d872d8-a006-4e68-89da-b4cab99e8b46");
                // Element labels are switched on first through the configuration layer so that
                // slice values can be asserted; the configuration Reset further down turns them
                // off again.
                partWithGridFilterLayer.OpenChartConfiguration().SetShowElementLabels(true).Save();
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "29k", "37k", "19k", "41k" }, "Fail: Default bar labels not matching");

                var chartFilterLayer = partWithGridFilterLayer.OpenChartFilter();
                // The filter lists the four labels in the same order as the chart before any
                // change.
                chartFilterLayer.LabelFilter.AssertLabels(new[] { "Commuter", "Cruiser", "Sport", "Super" });
                // ToggleLabel hides one label. After Save, the chart loses that slice, so three
                // values remain: 37k is gone and the others keep their order.
                chartFilterLayer.LabelFilter.ToggleLabel("Cruiser");
                chartFilterLayer.Save();
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "29k", "19k", "41k" }, "Fail: Pie value labels do not match after turning off 'Cruiser' label");
                // Reset on the filter restores the removed slice without a Save, bringing back all
                // four values.
                partWithGridFilterLayer.OpenChartFilter().Reset();
                partWithGridFilterLayer.PieChart.AssertPieValues(new[] { "29k", "37k", "19k", "41k" }, "Fail: Default Pie value labels not matching after filter layer RESET");
                // The configuration layer is reset separately, since its element-label change is
                // not undone by the filter Reset.
                partWithGridFilterLayer.OpenChartConfiguration().Reset();

                // Expected slice colours are kept as hex strings. The first three are the chart's
                // starting colours, and the last two are the colours to be picked.
                var commColor = "#4F62C4";
                var cruiColor = "#F16920";
                var superColor = "#D63D28";
                var newPickColor1 = "#7030A0";
                var newPickColor2 = "#00B050";

                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(0, commColor, "Fail: '29k' pie Original color is not matching");
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(2, cruiColor, "Fail: '29k' pie Original color is not matching");

                chartFilterLayer = partWithGridFilterLayer.OpenChartFilter();
                // Picking a colour for one label changes only its slice: index 0 takes the new
                // colour while index 2 keeps its original.
                chartFilterLayer.LabelFilter.PickLabelColor("Commuter", newPickColor1); // 4F62C4 => 7030A0
                chartFilterLayer.Save();
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(0, newPickColor1, "Fail: '29k' pie New color is not matching");
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(2, cruiColor, "Fail: '19k' pie Original color is not matching");

                chartFilterLayer = partWithGridFilterLayer.OpenChartFilter();
                // A second pick for another label is applied on top of the first, so index 0 keeps
                // the first picked colour and index 2 takes the second.
                chartFilterLayer.LabelFilter.PickLabelColor("Sport", newPickColor2);
                chartFilterLayer.Save();
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(0, newPickColor1, "Fail: '29k' pie New color is not matching");
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(2, newPickColor2, "Fail: '19k' pie New color is not matching");
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(1, superColor, "Fail: '37k' pie Original color is not matching");

                // The filter Reset drops both picked colours at once, and every checked index
                // returns to its starting colour.
                partWithGridFilterLayer.OpenChartFilter().Reset();
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(0, commColor, "Fail: '29k' pie Original color is not matching, After Filter layer reset");
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(2, cruiColor, "Fail: '19k' pie Original color is not matching, After Filter layer reset");
                partWithGridFilterLayer.PieChart.AssertAppliedColorByIndex(1, superColor, "Fail: '37k' pie Original color is not matching, After Filter layer reset");

                chartFilterLayer = partWithGridFilterLayer.OpenChartFilter();
                // GroupLabels merges three labels under the name "Common". After Save, the chart
                // has two slices: "Common" and the ungrouped "Super".
                chartFilterLayer.LabelFilter.GroupLabels(new[] { "Sport", "Cruiser", "Commuter" }, "Common");
                chartFilterLayer.Save();
                partWithGridFilterLayer.PieChart.AssertPieLabels(new[] { "Common", "Super" }, "Fail: Pie labels not matching after grouping");

                chartFilterLayer = partWithGridFilterLayer.OpenChartFilter();
                // Removing one label from the group makes it a standalone entry again, which gives
                // three labels, and the filter list is checked before the chart.
                chartFilterLayer.LabelFilter.RemoveLabelFromGroup("Sport", "Common");
                chartFilterLayer.LabelFilter.AssertLabels(new[] { "Common", "Sport", "Super" });
                chartFilterLayer.Save();
                partWithGridFilterLayer.PieChart.AssertPieLabels(new[] { "Common", "Sport", "Super" }, "Fail: Pie labels not matching after removing one label from group");
                // Reset removes the group entirely, so the four original labels come back.
                partWithGridFilterLayer.OpenChartFilter().Reset();
                partWithGridFilterLayer.PieChart.AssertPieLabels(new[] { "Commuter", "Cruiser", "Sport", "Super" }, "Fail: Pie labels not matching after removing group");

                chartFilterLayer = partWithGridFilterLayer.OpenChartFilter();
                chartFilterLayer.LabelFilter.AssertLabels(new[] { "Commuter", "Cruiser", "Sport", "Super" });
                // A label added in the filter shows up last in the list and raises the row count
                // from 4 to 5. No Save is called here, so the chart is not checked.
                chartFilterLayer.LabelFilter.AddLabel("New Data");
                chartFilterLayer.LabelFilter.AssertLabels(new[] {"Commuter", "Cruiser", "Sport", "Super", "New Data" }); // Check new Label added or NOT.
                chartFilterLayer.LabelFilter.AssertLabelRowsCount(5); // Check new Label added or NOT.
                // The row action removes the added label, and the row count drops back to 4.
                chartFilterLayer.LabelFilter.ClickOnLabelRowAction(ChartEntryRowActions.Remove, "New Data");
                chartFilterLayer.LabelFilter.AssertLabels(new[] { "Commuter", "Cruiser", "Sport", "Super" });
                chartFilterLayer.LabelFilter.AssertLabelRowsCount(4); // Check new Label is removed or NOT.
                // Adding a label with an empty name must leave the row count at 4, so an empty
                // name does not create a row.
                chartFilterLayer.LabelFilter.AddLabel(string.Empty); // Empty label Name. so should not be added.
                chartFilterLayer.LabelFilter.AssertLabelRowsCount(4);
            });
        }

        #endregion Test methods
    }
}
