/*
 * Browser tests check how a report viewer's grid view renders numbers and design-time column
 * settings. The public static helpers take a GridView and a CultureInfo but no driver. Each reads
 * a cell's text and compares it with the string that GridView.GetFormattedNumber builds for the
 * same value, format and culture, failing with both strings in the message. The two [Test] methods
 * run inside WebTestRunner.RunTest. Each opens a page in the fixture's folder, switches its report
 * viewers to grid mode, asserts that the viewer and grid have loaded, and only then inspects
 * columns, filter layers and links.
 */
#region

using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using System;
using System.Globalization;
using TorveNor.Design.Properties;

#endregion

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views {
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest {
        #region Constant Fields

        /// <summary>
        /// Folder id that both tests in this part pass to HomePage with a page name. Every page
        /// opened here is looked up inside this one folder.
        /// </summary>
        private const string GRID_VIEW_FOLDER_ID = "39305ddc-e3dc-11e7-b04a-902b34bb47a3";

        #endregion

        #region Sub Methods

        /// <summary>
        /// Checks six cells of row "0" in the "Age" column. Row and name stay fixed while the third
        /// argument of GetCellValue runs from 0 to 5. Each position is paired with one
        /// NumberFormat, in the order General, Number, FixedPoint, Currency and Percent, with
        /// position 5 repeating FixedPoint. All six expectations use the same integer 23. A wrong
        /// cell therefore shows up as a formatting mismatch rather than a value mismatch.
        /// </summary>
        public static void NumberFormatingOnIntegerType(GridView gridView, CultureInfo cultureInfo, bool isFirstLetterCapital = false) {
            int testValue = 23;
            string expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.General, testValue, cultureInfo);
            // Position 0 is compared with the General format. Reordering the grid's columns would
            // require changing these index-to-format pairings together.
            string actual = gridView.GetCellValue("0", "Age", 0, isFirstLetterCapital);
            // Equals is called on the expected string, so the comparison is exact and
            // case-sensitive. Culture-dependent separators must match character for character.
            FrameworkUnitTestAssertion.Assert(expected.Equals(actual), "Fail: Formatted Number value according to NumberFormat - '" + TorveNor.Utilities.Data.NumberFormat.General + "' does not matched. Expected is '" + expected + "' and actual is '" + actual + "'");

            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, testValue, cultureInfo);
            actual = gridView.GetCellValue("0", "Age", 1, isFirstLetterCapital);
            FrameworkUnitTestAssertion.Assert(expected.Equals(actual), "Fail: Formatted Number value according to NumberFormat - '" + TorveNor.Utilities.Data.NumberFormat.Number + "' does not matched. Expected is '" + expected + "' and actual is '" + actual + "'");

            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.FixedPoint, testValue, cultureInfo);
            actual = gridView.GetCellValue("0", "Age", 2, isFirstLetterCapital);
            FrameworkUnitTestAssertion.Assert(expected.Equals(actual), "Fail: Formatted Number value according to NumberFormat - '" + TorveNor.Utilities.Data.NumberFormat.FixedPoint + "' does not matched. Expected is '" + expected + "' and actual is '" + actual + "'");

            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Currency, testValue, cultureInfo);
            actual = gridView.GetCellValue("0", "Age", 3, isFirstLetterCapital);
            FrameworkUnitTestAssertion.Assert(expected.Equals(actual), "Fail: Formatted Number value according to NumberFormat - '" + TorveNor.Utilities.Data.NumberFormat.Currency + "' does not matched. Expected is '" + expected + "' and actual is '" + actual + "'");

            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Percent, testValue, cultureInfo);
            actual = gridView.GetCellValue("0", "Age", 4, isFirstLetterCapital);
            FrameworkUnitTestAssertion.Assert(expected.Equals(actual), "Fail: Formatted Number value according to NumberFormat - '" + TorveNor.Utilities.Data.NumberFormat.Percent + "' does not matched. Expected is '" + expected + "' and actual is '" + actual + "'");

            // Only the FixedPoint type gets an explicit pattern. "{0:0.00}" turns 23 into "23.00".
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.FixedPoint, testValue, cultureInfo, "{0:0.00}");
            // Position 5 is compared against the patterned FixedPoint string built just above.
            // Position 2 is compared against FixedPoint without a pattern.
            actual = gridView.GetCellValue("0", "Age", 5, isFirstLetterCapital);
            FrameworkUnitTestAssertion.Assert(expected.Equals(actual), "Fail: Formatted Number value according to NumberFormat - '" + TorveNor.Utilities.Data.NumberFormat.FixedPoint + "' does not matched. Expected is '" + expected + "' and actual is '" + actual + "'");
        }

        /// <summary>
        /// Checks positions 1 through 5 of row "0" in "Bike Price" against General, Number,
        /// FixedPoint, Currency and Percent. Position 0 is not read here. Comparison uses the
        /// string == operator, which compares by value and yields false rather than throwing when
        /// one side is null.
        /// </summary>
        public static void NumberFormatingOnDecimalType(GridView gridView, CultureInfo cultureInfo, bool isFirstLetterCapital = false) {
            string actual = gridView.GetCellValue("0", "Bike Price", 1, isFirstLetterCapital);
            // The decimal literal 13000.000000000m carries a scale of nine digits. C# keeps that
            // scale in the decimal value, so it is not the same representation as 13000m even
            // though the two compare equal.
            string expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.General, 13000.000000000m, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched for the type 'General'. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("0", "Bike Price", 2, isFirstLetterCapital);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 13000.000000000m, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched for the type 'Number'. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("0", "Bike Price", 3, isFirstLetterCapital);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.FixedPoint, 13000.000000000m, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched for the type 'FixedPoint'. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("0", "Bike Price", 4, isFirstLetterCapital);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Currency, 13000.000000000m, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched for the type 'Currency'. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("0", "Bike Price", 5, isFirstLetterCapital);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Percent, 13000.000000000m, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched for the type 'Percent'. Expected: '" + expected + "' and actual: " + actual);
        }

        /// <summary>
        /// Checks one cell per custom pattern, stepping row and position together. Row "0" is read
        /// at position 0, row "1" at 1, row "2" at 2 and row "3" at 3, all under "Bike Price". Each
        /// expectation passes an explicit composite-format pattern to GetFormattedNumber along with
        /// the culture.
        /// </summary>
        public static void CustomFormatingOnNumberType(GridView gridView, CultureInfo cultureInfo, bool isFirstLetterCapital = false) {
            string actual = gridView.GetCellValue("0", "Bike Price", 0, isFirstLetterCapital);
            // "N9" is the standard numeric format with nine decimal places and the culture's group
            // separator. Under en-US rules, 13000 would read "13,000.000000000". The value is a
            // double literal here, unlike the decimal used in NumberFormatingOnDecimalType.
            string expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 13000d, cultureInfo, "{0:N9}");
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when 'Format Type' is set as None. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("1", "Bike Price", 1, isFirstLetterCapital);
            // The custom "#" pattern has no group separator and no decimal part. Under .NET custom
            // format rules 4999 stays "4999". The value is an int literal.
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 4999, cultureInfo, "{0:#}");
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Separator is False with Zero Decimal. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("2", "Bike Price", 2, isFirstLetterCapital);
            // "?" is not a .NET custom numeric specifier, so it is copied into the output as a
            // literal character. Under those rules 8700 would become "8?700".
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 8700, cultureInfo, "{0:#?###}");
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Separator as '?' with No Decimal. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("3", "Bike Price", 3, isFirstLetterCapital);
            // "~" is likewise copied as a literal. The ".00000" forces five decimals using the
            // culture's decimal separator, so 3000 would become "3~000.00000" under en-US rules.
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 3000d, cultureInfo, "{0:#~###.00000}");
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Separator as ~ with Five Decimal. Expected: '" + expected + "' and actual: " + actual);
        }

        /// <summary>
        /// Checks position 1 of "Double Type" for rows "0" to "5". Before each expectation is
        /// built, it overwrites NumberDecimalDigits on the caller's CultureInfo, so the culture
        /// passed in must be writable. A read-only culture throws InvalidOperationException when
        /// that property is set. The change persists after return: the caller's culture keeps the
        /// digit count set for the last value.
        /// </summary>
        public static void NumberFormatAsNone(GridView gridView, CultureInfo cultureInfo, bool isFirstLetterCapital = false) {
            string actual = gridView.GetCellValue("0", "Double Type", 1, isFirstLetterCapital);
            // The digit count is derived from the same value that is formatted on the next line.
            // Setting it before GetFormattedNumber lets the Number format use that count rather
            // than the culture's default. Each set-then-format pair must stay together and in this
            // order.
            cultureInfo.NumberFormat.NumberDecimalDigits = TorveNor.Utilities.Data.FormatUtilities.GetDecimalPlacesFromValue(12);
            string expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 12, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("1", "Double Type", 1, isFirstLetterCapital);
            cultureInfo.NumberFormat.NumberDecimalDigits = TorveNor.Utilities.Data.FormatUtilities.GetDecimalPlacesFromValue(1212.32);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 1212.32, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("2", "Double Type", 1, isFirstLetterCapital);
            cultureInfo.NumberFormat.NumberDecimalDigits = TorveNor.Utilities.Data.FormatUtilities.GetDecimalPlacesFromValue(1234.123);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 1234.123, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("3", "Double Type", 1, isFirstLetterCapital);
            cultureInfo.NumberFormat.NumberDecimalDigits = TorveNor.Utilities.Data.FormatUtilities.GetDecimalPlacesFromValue(1234.567889);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 1234.567889, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("4", "Double Type", 1, isFirstLetterCapital);
            cultureInfo.NumberFormat.NumberDecimalDigits = TorveNor.Utilities.Data.FormatUtilities.GetDecimalPlacesFromValue(1234.9);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 1234.9, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expected + "' and actual: " + actual);

            actual = gridView.GetCellValue("5", "Double Type", 1, isFirstLetterCapital);
            // As a double literal, 123456788.00234600 loses its trailing zeros. It is the same
            // value as 123456788.002346, so any decimal count derived from it cannot depend on
            // those zeros.
            cultureInfo.NumberFormat.NumberDecimalDigits = TorveNor.Utilities.Data.FormatUtilities.GetDecimalPlacesFromValue(123456788.00234600);
            expected = gridView.GetFormattedNumber(TorveNor.Utilities.Data.NumberFormat.Number, 123456788.00234600, cultureInfo);
            FrameworkUnitTestAssertion.Assert(actual == expected, "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expected + "' and actual: " + actual);
        }

        #endregion

        #region Test Methods

        /// <summary>
        /// Uses four report viewers on one page: one each with filtering disabled, filtering
        /// enabled, grouping disabled and grouping enabled. All four are checked through the filter
        /// layer opened from each viewer's header.
        /// </summary>
        [Test]
        public void EnableDisableOfColumnFilteringAndGrouping() {
            string pageName = "EnableDisableFilteringAndGroupingAtDesignTime";
            // Component ids of the four viewers, looked up by id on the page named above.
            string reportViewerWithDisabledFiltering = "a5d68d55-6ebd-4f8f-86a8-539ae92e47a6";
            string reportViewerWithEnabledFiltering = "93126ffd-d91f-4367-ab2c-fcf747ad48e0";
            string reportViewerWithDisabledGrouping = "678407df-eb46-42cb-a352-72969d876706";
            string reportViewerWithEnabledGrouping = "bae760c5-85e8-46dc-89f8-9728bd71cf07";

            // RunTest supplies the driver. All page objects are created inside the lambda and used
            // only there.
            WebTestRunner.RunTest(driver => {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Waits up to five seconds for the portal spinner before any component is looked
                // up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerWithDisabledFilteringPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerWithDisabledFiltering);
                ReportViewerPart reportViewerWithEnabledFilteringPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerWithEnabledFiltering);
                ReportViewerPart reportViewerWithDisabledGroupingPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerWithDisabledGrouping);
                ReportViewerPart reportViewerWithEnabledGroupingPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerWithEnabledGrouping);

                // Every viewer is switched to Grid mode before the load assertions, because the
                // later checks go through each viewer's GridView.
                reportViewerWithDisabledFilteringPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithEnabledFilteringPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithDisabledGroupingPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithEnabledGroupingPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerWithDisabledFilteringPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithEnabledFilteringPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDisabledGroupingPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithEnabledGroupingPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");

                // Asserts that the grid view itself has loaded, separately from the viewer part,
                // before any filter layer is opened.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDisabledFilteringPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer with Column Filtering as disable not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerWithEnabledFilteringPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer with Column Filtering as enable not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDisabledGroupingPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer with Grouping as disable not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerWithEnabledGroupingPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer with Grouping as enable not loaded with Grid View");

                // ClickOnGridFilter opens a layer and returns its page object. The same layer type
                // serves both the filtering and the grouping checks below.
                GridViewFilterLayer gridViewFilterLayerOfReportViewerwithDisabledFilter = reportViewerWithDisabledFilteringPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                // One flag, fixed at false, is passed to every column lookup in this test.
                bool isFirstLetterCapital = false;
                // Negated checks: each of the four columns must report not filterable on the
                // viewer with filtering disabled.
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerOfReportViewerwithDisabledFilter.IsColumnFilterable("Account Id", isFirstLetterCapital), "Fail : RVSP : Filtering option should not be present for 'Account Id' column when Filtering is disabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerOfReportViewerwithDisabledFilter.IsColumnFilterable("Account Type", isFirstLetterCapital), "Fail : RVSP : Filtering option should not be present for 'Account Type' column when Filtering is disabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerOfReportViewerwithDisabledFilter.IsColumnFilterable("Email Address", isFirstLetterCapital), "Fail : RVSP : Filtering option should not be present for 'Email Address' column when Filtering is disabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerOfReportViewerwithDisabledFilter.IsColumnFilterable("Entity Name", isFirstLetterCapital), "Fail : RVSP : Filtering option should not be present for 'Account Id' column when Filtering is disabled for all columns from report viewer");

                // Closes each layer before the next viewer's header is clicked, so only one layer
                // is open at a time.
                gridViewFilterLayerOfReportViewerwithDisabledFilter.CloseLayer();

                GridViewFilterLayer gridViewFilterLayerOfReportViewerwithEnabledFilter = reportViewerWithEnabledFilteringPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                // Same four columns as the disabled case, now asserted filterable.
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledFilter.IsColumnFilterable("Account Id", isFirstLetterCapital), "Fail : RVSP : Filtering option should be present for 'Account Id' column when Filtering is enabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledFilter.IsColumnFilterable("Account Type", isFirstLetterCapital), "Fail : RVSP : Filtering option should be present for 'Account Type' column when Filtering is enabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledFilter.IsColumnFilterable("Email Address", isFirstLetterCapital), "Fail : RVSP : Filtering option should be present for 'Email Address' column when Filtering is enabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledFilter.IsColumnFilterable("Entity Name", isFirstLetterCapital), "Fail : RVSP : Filtering option should be present for 'Account Id' column when Filtering is enabled for all columns from report viewer");

                gridViewFilterLayerOfReportViewerwithEnabledFilter.CloseLayer();

                GridViewFilterLayer gridViewFilterLayerOfReportViewerwithDisabledGrouping = reportViewerWithDisabledGroupingPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                // For disabled grouping only the layer-wide flag is asserted false; no per-column
                // grouping check is made.
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerOfReportViewerwithDisabledGrouping.HasGroupingEnabled(), "Fail : RVSP : Grouping option should be disabled for all columns");

                gridViewFilterLayerOfReportViewerwithDisabledGrouping.CloseLayer();

                GridViewFilterLayer gridViewFilterLayerOfReportViewerwithEnabledGrouping = reportViewerWithEnabledGroupingPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                // For enabled grouping the layer-wide flag must be true. Then each of the four
                // columns must also report groupable.
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledGrouping.HasGroupingEnabled(), "Fail : RVSP : Grouping option should be enabled for all columns");

                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledGrouping.IsColumnGroupable("Account Id", isFirstLetterCapital), "Fail : RVSP : Grouping icon should be present on 'Account Id' column when Grouping is enabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledGrouping.IsColumnGroupable("Account Type", isFirstLetterCapital), "Fail : RVSP : Grouping icon should be present on 'Account Type' column when Grouping is enabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledGrouping.IsColumnGroupable("Email Address", isFirstLetterCapital), "Fail : RVSP : Grouping icon should be present on 'Email Address' column when Grouping is enabled for all columns from report viewer");
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerOfReportViewerwithEnabledGrouping.IsColumnGroupable("Entity Name", isFirstLetterCapital), "Fail : RVSP : Grouping icon should be present on 'Entity Name' column when Grouping is enabled for all columns from report viewer");

                gridViewFilterLayerOfReportViewerwithEnabledGrouping.CloseLayer();
            });
        }

        /// <summary>
        /// Opens one page and checks design-time column settings on one viewer: custom and empty
        /// titles, width, sorting, grouping, visibility, default sort order, text wrapping and
        /// alignment. It then switches a second viewer to grid mode and runs the link checks on it.
        /// </summary>
        [Test]
        public void DefaultColumnPropertyTest() {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "DefaultCustomColumnProperties";
            string reportViewerComponentId = "9177f1ea-5cf1-4a5d-8725-8a9c673bb72e";

            WebTestRunner.RunTest(driver => {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerComponentId);
                // Grid mode is set before the load assertions so the GridView checks act on the
                // grid rendering.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // "Last Name" must show the custom title given in the third argument.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.AssertColumnTitle("Last Name", 1, "Last Name Of Person", 2, false), "Fail: 'Last Name' column does not display the custom provided title.");
                // "Age" is expected to show an empty title.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.AssertColumnTitle("Age", 2, "", 2, false), "Fail: 'Age' column display title even after keeping it empty.");
                // The measured width of "First Name" is only required to be near 250. The
                // tolerance is decided by HasSizeNearToExpextedSize.
                int actualWidthOfTheColumn = reportViewerPart.ReportViewer.GridView.GetColumnWidth("First Name", 0, false);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasSizeNearToExpextedSize(actualWidthOfTheColumn, 250), string.Format("Fail : 'First Name' column does is not rendered with the provided width, Expected : 250, Actual : {0}", actualWidthOfTheColumn));
                // Negated: "First Name" must not offer sorting. The second argument is passed as
                // -1.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsColumnSortable("First Name", -1), "Fail : RVSP : Sorting icon found on 'First Name' column, even after keeping 'Can Sort' as false at design time");
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsColumnGroupable("First Name"), "Fail : RVSP :  Grouping icon found on 'First Name' column, even after keeping 'Can Group' as false at design time");
                // Negated: "Date of Birth" must not become visible within the wait given by the
                // arguments.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasColumnVisibleWithWait("Date of Birth", 5, 2, false), "Fail : RVSP : 'Date of Birth' column is visible even when it was made hidden at design time");
                // "Is Married" must already be sorted ascending without any click.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder("Is Married", SortingOrder.Ascending), "Fail : RVSP : Default sorting not working on 'Is Married' Column, expected sorting order is ascending but it is not.");

                // Five rows in ascending order. The string "False" orders before "True", so three
                // "False" cells come first and two "True" cells follow.
                string[] expected = new string[5] {
                    "False",
                    "False",
                    "False",
                    "True",
                    "True"
                };
                // Compares the "Is Married" column, at position 3, against the five expected
                // strings, waiting for them to appear.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Is Married", 3, expected, false, true), "Fail : RVSP : 'Is Married' Column data values not matching with expected values when default sorting applied on it as ascending order");

                // "normal" and "nowrap" are CSS white-space values. Row "1" of "Is Married" is
                // expected to wrap, and row "0" of "First Name" is not.
                reportViewerPart.ReportViewer.GridView.AssertColumnTextWrapping("1", "Is Married", 3, "normal", "Fail : RVSP : 'Is Married' column text is not Wrapped, even when it is set to wrap at design time", false);
                reportViewerPart.ReportViewer.GridView.AssertColumnTextWrapping("0", "First Name", 0, "nowrap", "Fail : RVSP : 'First Name' column text is Wrapped, even when it is set to no-wrap at design time", false);
                // Expects three different alignments: Left for "Last Name", Center for "Height"
                // and Right for "First Name".
                reportViewerPart.ReportViewer.GridView.AssertColumnTextAllignment("Last Name", 1, LabelAlignment.Left, "Fail : RVSP : 'Last Name' column text is not aligned to LEFT, even when it is formatted to align left at design time", false);
                reportViewerPart.ReportViewer.GridView.AssertColumnTextAllignment("Height", 4, LabelAlignment.Center, "Fail : RVSP : 'Height' column text is not aligned to CENTER, even when it is formatted to align center at design time", false);
                reportViewerPart.ReportViewer.GridView.AssertColumnTextAllignment("First Name", 0, LabelAlignment.Right, "Fail : RVSP : 'First Name' column text is not aligned to RIGHT, even when it is formatted to align center at design time", false);

                // SetMode returns the part itself, so the lookup and the switch to Grid mode
                // happen in one expression on a second viewer.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("3aab61e9-451f-49d0-8966-52b20fa1bad8").SetMode(ReportViewMode.Grid);
                // Waits for the viewer's spinner after the mode switch so the grid is rendered
                // before its links are read.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                CheckColumnLinkOnGirdView(homePage, reportViewerPart.ReportViewer.GridView);
            });
        }

        /// <summary>
        /// Checks cells in rows 0 and 2 of the "HomePage" column at position 2. Each must be styled
        /// as a link and must open a page in a new window with the expected title. The driver must
        /// start on the page that holds the grid. After the first link it returns there, but after
        /// the second it is left on the newly opened window.
        /// </summary>
        public static void CheckColumnLinkOnGirdView(BasePage homePage, GridView gridView) {
            FrameworkUnitTestAssertion.Assert(gridView.CellValueIsLink(0, "HomePage", 2, true), "Fail: Does not have style as a Link");

            // Click, switch, check title, close, switch back: this order puts the driver on the
            // original window again, so the next grid lookup finds its cells.
            gridView.ClickOnCellLink(0, "HomePage", 2, true);
            homePage.SwitchToNextWindow();
            // The first link's window title must equal a fixed string exactly.
            FrameworkUnitTestAssertion.Assert(homePage.Title == "Google", "Fail: Click on link does not navigate to respective Site");
            homePage.Close();
            homePage.SwitchBack();

            // Row 2 is checked next; row 1 is not read.
            FrameworkUnitTestAssertion.Assert(gridView.CellValueIsLink(2, "HomePage", 2, true), "Fail: Does not have style as a Link");

            gridView.ClickOnCellLink(2, "HomePage", 2, true);
            homePage.SwitchToNextWindow();
            // The second link's title is only required to contain a fixed substring. That window
            // is not closed, and the driver is not switched back.
            FrameworkUnitTestAssertion.Assert(homePage.Title.Contains("Microsoft Docs"), "Fail: Click on link does not navigate to respective Site");
        }

        #endregion
    }
}
