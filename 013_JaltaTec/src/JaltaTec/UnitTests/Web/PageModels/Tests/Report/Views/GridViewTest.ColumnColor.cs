/*
 * Uses Selenium-driven page models to check how the report viewer's Grid view renders group header
 * rows, conditional cell and row colors, and icon flows. Each test runs inside
 * WebTestRunner.RunTest, opens a page in the grid-view folder through HomePage, fetches a
 * ReportViewerPart by component id, switches it to Grid mode and waits before asserting. The
 * grouping test changes the current user's ShowGroupTitle designer setting, saves it, and then
 * rebuilds the page so the grid is drawn under that setting. It restores the original value in a
 * finally block. The two column color tests share TestColumnColor, which clicks cells and checks
 * how the selected colors move from row to row.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using Welnotec.Components.Page.ReportViewer;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode;
using ReportViewerPart = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        #region GroupingFieldNameTest

        /// <summary>
        /// Checks group header text under three ShowGroupTitle values in turn: Always, NotInSingle
        /// and SingleOnly. Each pass saves the setting, reopens the page, fetches a different
        /// component id, groups by Is Married and then Last Name, and compares the header rows. The
        /// settings object is shared by all three passes and is put back to its first value at the
        /// end.
        /// </summary>
        [Test]
        public void GroupingFieldNameTest()
        {
            string pageName = "PageToTestGroupFieldName";
            // The grouping order matters: the first column becomes the outer level and the second
            // column nests under it. The expected rows below are written for that order.
            string firstLevelColumn = "Is Married";
            string secoundLevelColumn = "Last Name";
            WebTestRunner.RunTest((driver) =>
            {
                // Reads the designer settings for the user from UserContextHolder.GetCurrent().
                // The same object is changed and saved in every pass and again in the finally
                // block.
                DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent());
                // Stores the value from before the test so the finally block can write it back
                // even if an assertion throws part way through.
                ShowGroupTitleDefaultOptions groupTitleDefaultOption = designerSettings.ShowGroupTitle;
                try
                {
                    //Set Show Group Title to  'Always'
                    designerSettings.ShowGroupTitle = ShowGroupTitleDefaultOptions.Always;
                    // Saves the changed setting before the page is built, so the page is loaded
                    // with the new ShowGroupTitle value in place.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    // Opens the named page in the grid-view folder and waits up to five seconds
                    // for the portal spinner before it looks up any component.
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // Each pass looks up its own component id on the same page name. The three ids
                    // differ between the Always, NotInSingle and SingleOnly passes.
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("9eebb4b2-b9be-49b5-9648-a9878ef1bbb6");
                    // The viewer is switched to Grid mode first, and the test then waits for the
                    // spinner to clear. Checking load state before the spinner is gone could read
                    // a grid that is only half drawn.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    // These three checks run in a fixed order: the viewer part has loaded, data
                    // has arrived within the timeout of 5, and the Grid view is showing. Grouping
                    // is only tried after all three pass.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                    // Two grouping levels are applied, so under Always the outer header rows must
                    // carry the field name.
                    reportViewer.ReportViewer.GridView.AddGrouping(firstLevelColumn);
                    reportViewer.ReportViewer.GridView.AddGrouping(secoundLevelColumn);
                    // Only the outer-level headers are expected here. Each one has the form "value
                    // [Field Name]", for example "False [Is Married]". This list is used again in
                    // the NotInSingle pass after its second grouping.
                    List<GroupRow> expectedGroupRow = new List<GroupRow>(); 
                    expectedGroupRow.Add(new GroupRow("False [Is Married]"));
                    expectedGroupRow.Add(new GroupRow("True [Is Married]")); 
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupRow.ToArray()), $"Fail : RVSP : After grouping on '{firstLevelColumn}' column, field name is expected on grouping row but it is not shown, when 'Show Grouping Field Name' is set to 'Always'.");

                    //Set Show Group Title to  'When There Are Multiple Groups'
                    designerSettings.ShowGroupTitle = ShowGroupTitleDefaultOptions.NotInSingle;
                    // Switches to NotInSingle and saves it. The page and viewer are then rebuilt
                    // so the grid picks up the new value.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("b10f23f3-e4ba-4f38-b3b7-9c109c3943c9");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                    // Only one grouping level is applied at this point. Under NotInSingle the
                    // headers are expected to show just the value.
                    reportViewer.ReportViewer.GridView.AddGrouping(firstLevelColumn);
                    //'Fact:Setting is When There Are Multiple Groups', 'Rule: If only one level of grouping, group header NEVER has the name of the field that it's grouped on'
                    List<GroupRow> expectedGroupRowWithoutFieldName = new List<GroupRow>();
                    // Plain values with no "[Is Married]" suffix, matching the single-level rule
                    // in the comment above. These two rows stay in this list and become part of
                    // the SingleOnly expectation later.
                    expectedGroupRowWithoutFieldName.Add(new GroupRow("False"));
                    expectedGroupRowWithoutFieldName.Add(new GroupRow("True")); 
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupRowWithoutFieldName.ToArray()), $"Fail : RVSP : After grouping on '{firstLevelColumn}' column, field name is not expected on grouping row but it is not shown for first level of grouping, when 'Show Grouping Field Name' is set to 'Not On Single Grouping'.");

                    // Adding Last Name makes two levels. The outer headers are then checked
                    // against the Always list, so under NotInSingle they must carry the field name
                    // again.
                    reportViewer.ReportViewer.GridView.AddGrouping(secoundLevelColumn);
                    //'Fact:Setting is When There Are Multiple Groups', 'Rule: If only two or more levels of grouping, group header ALWAYS has the name of the field that it's grouped on'
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupRow.ToArray()), $"Fail : RVSP : After grouping on '{secoundLevelColumn}' column, field name is expected on grouping row but it is not shown for the second level of grouping, when 'Show Grouping Field Name' is set to 'Not On Single Grouping'.");

                    //Set Show Group Title to  'Only in single'
                    designerSettings.ShowGroupTitle = ShowGroupTitleDefaultOptions.SingleOnly;
                    // Switches to SingleOnly. This pass groups on two levels, so no header is
                    // expected to show a field name.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("3d49096e-7e72-4bf4-8c0b-86fbd0fed9a8");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                    // Both levels are applied straight away, so this pass never shows a
                    // single-level state.
                    reportViewer.ReportViewer.GridView.AddGrouping(firstLevelColumn);
                    reportViewer.ReportViewer.GridView.AddGrouping(secoundLevelColumn);
                    // These rows are appended to the list that already holds "False" and "True".
                    // The final check therefore covers the bare outer headers plus five inner
                    // headers, each pairing a Last Name value with an Is Married value, and none
                    // of them has a field-name suffix.
                    expectedGroupRowWithoutFieldName.Add(new GroupRow("Brandt", "False"));
                    expectedGroupRowWithoutFieldName.Add(new GroupRow("Corwin", "False"));
                    expectedGroupRowWithoutFieldName.Add(new GroupRow("Dalton", "False"));
                    expectedGroupRowWithoutFieldName.Add(new GroupRow("Dalton", "True"));
                    expectedGroupRowWithoutFieldName.Add(new GroupRow("Ellis", "True")); 
                    //'Fact:Setting is Only in single', 'Rule: Show the field name ONLY if a single level of grouping is applied'
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupRowWithoutFieldName.ToArray()), $"Fail : RVSP : After grouping on '{firstLevelColumn}' column, no field name is expected on grouping row but it is shown, when 'Show Grouping Field Name' is set to 'Never'.");
                }
                finally
                {
                    // Runs whether the test passed or failed. It writes back the captured value
                    // and saves it, so other tests see the user's setting unchanged.
                    designerSettings.ShowGroupTitle = groupTitleDefaultOption;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }
            });
        }

        #endregion GroupingFieldNameTest

        #region ColumnColorRuleTest

        /// <summary>
        /// Checks conditional colors on the ColumnPropertyEditPage viewer. Row "2" is first checked
        /// unselected and then selected, and after that TestColumnColor checks the Is Married cells
        /// as they are clicked.
        /// </summary>
        [Test]
        public void ColumnColorRuleTest()
        {
            string pageName = "ColumnPropertyEditPage";
            string componentId = "a708beac-9930-48f4-9d93-d2fc47404c15";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // SetMode returns a ReportViewerPart, and every later call uses the returned part
                // rather than the one fetched first.
                reportViewer = reportViewer.SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                try
                {
                    //Default State
                    reportViewer.ReportViewer.GridView.AssertRowBackgroundColor("2", "rgba(227, 209, 241, 1)",
                        "Fail : Background color not getting applied for third row");
                    // The foreground check uses the same row id as the background check above.
                    // Together they give the unselected colors for the whole row.
                    reportViewer.ReportViewer.GridView.AssertRowForegroundColor("2", "rgba(112, 48, 160, 1)",
                        "Fail : Background color not getting applied for third row");

                    //Selected: Since we have column position 1, So its conditional color will be applied on full row.
                    reportViewer.ReportViewer.GridView.SelectRowById("2"); 
                    // After SelectRowById("2") the row is expected to take different background
                    // and foreground colors, rgba(255, 191, 191, 1) and rgba(192, 0, 0, 1). The
                    // comment above ties this to the rule's column position, which applies the
                    // color to the full row.
                    reportViewer.ReportViewer.GridView.AssertRowBackgroundColor("2", "rgba(255, 191, 191, 1)",
                        "Fail : Selected row background color not getting applied for third row");
                    reportViewer.ReportViewer.GridView.AssertRowForegroundColor("2", "rgba(192, 0, 0, 1)",
                        "Fail : Selected row background color not getting applied for third row");

                    //Test All Column conditional colors
                    TestColumnColor(reportViewer.ReportViewer.GridView, false);
                }
                finally
                {
                }
            });
        }

        #endregion ColumnColorRuleTest

        #region ColumnColorRuleTest

        /// <summary>
        /// Runs the same steps and expected colors as ColumnColorRuleTest, but against another
        /// component id on the same page, so both configurations must give identical results.
        /// </summary>
        [Test]
        public void ColumnColorFlowTest()
        {
            string pageName = "ColumnPropertyEditPage";
            string componentId = "565608b2-adb8-4828-a9ab-57b250849155";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewer = reportViewer.SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                try
                {
                    //Default State
                    reportViewer.ReportViewer.GridView.AssertRowBackgroundColor("2", "rgba(227, 209, 241, 1)",
                        "Fail : Background color not getting applied for third row");
                    reportViewer.ReportViewer.GridView.AssertRowForegroundColor("2", "rgba(112, 48, 160, 1)",
                        "Fail : Background color not getting applied for third row");

                    //Selected: Since we have column position 1, So its conditional color will be applied on full row.
                    reportViewer.ReportViewer.GridView.SelectRowById("2"); 
                    reportViewer.ReportViewer.GridView.AssertRowBackgroundColor("2", "rgba(255, 191, 191, 1)",
                        "Fail : Selected row background color not getting applied for third row");
                    reportViewer.ReportViewer.GridView.AssertRowForegroundColor("2", "rgba(192, 0, 0, 1)",
                        "Fail : Selected row background color not getting applied for third row");

                    //Test Flow Column conditional colors
                    TestColumnColor(reportViewer.ReportViewer.GridView, false);
                }
                finally
                {
                }
            });
        }

        /// <summary>
        /// Walks selection through rows "2", "3" and "1" of the Is Married column and checks that
        /// only the clicked row shows the selected colors. Unselected matching cells show
        /// background rgba(201, 241, 255, 1) and foreground rgba(0, 176, 240, 1). A selected cell
        /// shows rgba(211, 236, 185, 1) and rgba(146, 208, 80, 1). isFirstLetterCapital is passed
        /// unchanged to every cell lookup.
        /// </summary>
        public static void TestColumnColor(GridView gridView, bool isFirstLetterCapital)
        {
            // Every assertion below targets this one column. The same 2 and 0 arguments are passed
            // to each lookup.
            string testColumnName = "Is Married";
            // In each call the first argument picks which color is read: false reads the
            // background and true reads the foreground.
            gridView.AssertCellColor(false, "2", testColumnName, 2, "rgba(201, 241, 255, 1)", "Fail : Background color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            gridView.AssertCellColor(true, "2", testColumnName, 2, "rgba(0, 176, 240, 1)", "Fail : Foreground color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            
            // Clicking a cell in row "2" selects that row. The next two checks expect the selected
            // colors there, and the two after them expect row "3" to still show the unselected
            // colors.
            gridView.ClickOnSpecificColumnOfRow("2", testColumnName, 2, isFirstLetterCapital);
            gridView.AssertCellColor(false, "2", testColumnName, 2, "rgba(211, 236, 185, 1)", "Fail : Background color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            gridView.AssertCellColor(true, "2", testColumnName, 2, "rgba(146, 208, 80, 1)", "Fail : Foreground color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            // Row "3" matches the same rule as row "2", which is why it shows the same unselected
            // colors while row "2" is selected.
            gridView.AssertCellColor(false, "3", testColumnName, 2, "rgba(201, 241, 255, 1)", "Fail : Background color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            gridView.AssertCellColor(true, "3", testColumnName, 2, "rgba(0, 176, 240, 1)", "Fail : Foreground color not getting applied for data cell in third row", isFirstLetterCapital, 0);

            // Clicking row "3" moves the selection. Row "3" now takes the selected colors, and row
            // "2" is expected to go back to its unselected colors, so only one row holds the
            // selection at a time.
            gridView.ClickOnSpecificColumnOfRow("3", testColumnName, 2, isFirstLetterCapital);
            gridView.AssertCellColor(false, "3", testColumnName, 2, "rgba(211, 236, 185, 1)", "Fail : Background color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            gridView.AssertCellColor(true, "3", testColumnName, 2, "rgba(146, 208, 80, 1)", "Fail : Foreground color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            // This confirms that the previous selection's colors are cleared from row "2" and not
            // left behind.
            gridView.AssertCellColor(false, "2", testColumnName, 2, "rgba(201, 241, 255, 1)", "Fail : Background color not getting applied for data cell in third row", isFirstLetterCapital, 0);
            gridView.AssertCellColor(true, "2", testColumnName, 2, "rgba(0, 176, 240, 1)", "Fail : Foreground color not getting applied for data cell in third row", isFirstLetterCapital, 0);

            // Row "1" is expected to show rgba(255, 255, 255, 0), which has alpha 0 and so is
            // fully transparent: no conditional background is applied to it.
            gridView.AssertCellColor(false, "1", testColumnName, 2, "rgba(255, 255, 255, 0)", "Fail : Background color is expected to be DEFAULT for this cell", isFirstLetterCapital, 0);
            // Selecting row "1" must still leave its background transparent. The check after the
            // click uses the same expected value as the check before it.
            gridView.ClickOnSpecificColumnOfRow("1", testColumnName, 2, isFirstLetterCapital);
            gridView.AssertCellColor(false, "1", testColumnName, 2, "rgba(255, 255, 255, 0)", "Fail : Background color is expected to be DEFAULT for this SELECTE cell", isFirstLetterCapital, 0);
        }
        #endregion ColumnColorRuleTest

        #region ColumnIconFlowTest

        /// <summary>
        /// Checks icon flows on two columns of the IconFlowOnColumnTest page. For First Name, cells
        /// 1 and 4 must show an Image icon and cells 0, 2 and 3 no icon. For Is Married, cells 0
        /// and 2 must show an Image icon and cells 1, 3 and 4 no icon.
        /// </summary>
        [Test]
        public void ColumnIconFlowTest()
        {
            string pageName = "IconFlowOnColumnTest";
            string componentId = "bbbac4fe-7f93-43ec-b98f-22e6b30b4091";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewer = reportViewer.SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone(); 
                string firstNameColumn = "First Name";
                string isMarriedColumn = "Is Married"; 
                // The grid view is read once here after the spinner clears. The Is Married checks
                // further down read it again through the viewer.
                GridView gridView = reportViewer.ReportViewer.GridView;
                #region Icon Flow on 0th Column
                //For Column: 'First Name' -> This column has flow active on value True
                gridView.CheckIconTypeOfColumn(1,
                    firstNameColumn, RowIconType.Image,
                    "Fail: '"+ firstNameColumn + "' Column's cell with index:1 is expected to have Image icon.",
                    "", 0);
                // The empty string argument and trailing 0 are the same for every First Name icon
                // check. The Is Married checks pass 1 in the same place.
                gridView.CheckIconTypeOfColumn(4,
                    firstNameColumn, RowIconType.Image,
                    "Fail: '" + firstNameColumn + "' Column's cell with index:4 is expected to have Image icon.",
                    "", 0);
                //Else condition: For Column: 'First Name' -> This column has flow active on value True
                FrameworkUnitTestAssertion.Assert(gridView.CheckColumnCellDoesNotHaveAnyIcon(0, firstNameColumn, 0),
                    "Fail: No Icon Flow applied on this column cell, So expected to have no icon");
                // CheckColumnCellDoesNotHaveAnyIcon returns a bool, so it is wrapped in Assert,
                // while CheckIconTypeOfColumn is called directly with its own failure message.
                FrameworkUnitTestAssertion.Assert(gridView.CheckColumnCellDoesNotHaveAnyIcon(2, firstNameColumn, 0),
                    "Fail: No Icon Flow applied on this column cell, So expected to have no icon");
                FrameworkUnitTestAssertion.Assert(gridView.CheckColumnCellDoesNotHaveAnyIcon(3, firstNameColumn, 0),
                    "Fail: No Icon Flow applied on this column cell, So expected to have no icon");
                #endregion Icon Flow on 0th Column 
                #region Icon Flow on 1th Column
                //For Column: 'Is Married' -> This column has flow active on value True
                reportViewer.ReportViewer.GridView.CheckIconTypeOfColumn(0,
                    isMarriedColumn, RowIconType.Image,
                    "Fail: '" + isMarriedColumn + "' Column's cell with index:0 is expected to have Image icon.",
                    "", 1);
                // Is Married expects icons on cells 0 and 2, which are different cells from First
                // Name's 1 and 4. This shows that each column's flow is judged on its own.
                reportViewer.ReportViewer.GridView.CheckIconTypeOfColumn(2,
                    isMarriedColumn, RowIconType.Image,
                    "Fail: '" + isMarriedColumn + "' Column's cell with index:2 is expected to have Image icon.",
                    "", 1);
                //Else condition: For Column: 'Is Married' -> This column has flow active on value True
                FrameworkUnitTestAssertion.Assert(gridView.CheckColumnCellDoesNotHaveAnyIcon(1, isMarriedColumn, 1),
                    "Fail: No Icon Flow applied on this column cell, So expected to have no icon"); 
                // Together with the checks for cells 1 and 4, this covers every cell from 0 to 4
                // in the column that does not get an icon.
                FrameworkUnitTestAssertion.Assert(gridView.CheckColumnCellDoesNotHaveAnyIcon(3, isMarriedColumn, 1),
                    "Fail: No Icon Flow applied on this column cell, So expected to have no icon");
                FrameworkUnitTestAssertion.Assert(gridView.CheckColumnCellDoesNotHaveAnyIcon(4, isMarriedColumn, 1),
                    "Fail: No Icon Flow applied on this column cell, So expected to have no icon"); 
                #endregion Icon Flow on 1th Column
            });
        }
        #endregion ColumnIconFlowTest

        #region Calculated Column ColorRule Test
        /// <summary>
        /// Checks two viewers on one page, one with a color rule and one with a color flow on
        /// calculated columns. For each it compares the column values, checks row "2" unselected,
        /// clicks row "3", and checks the selected colors.
        /// </summary>
        [Test]
        public void ColorRuleOnCalculatedColumnTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "ColorRuleOnCalculatedColumnsTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Both viewers come from the same page and are switched to Grid mode before either
                // one is checked. This test does not call a spinner wait; it goes straight to
                // IsViewLoaded.
                ReportViewerPart reportViewerWithColorFlow = homePage.GetComponentByID<ReportViewerPart>("2c41bd23-dbf5-43f8-a92e-e73888d68f1d");
                reportViewerWithColorFlow.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerWithColorRule = homePage.GetComponentByID<ReportViewerPart>("b882704d-9eb4-4447-b7ef-363f00a0bb59");
                reportViewerWithColorRule.ReportViewer.ReportViewMode = ReportViewMode.Grid; 
                // Both grids must report loaded before any values or colors are read.
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorFlow.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithColorFlow is not loaded with default Grid view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorRule.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithColorRule is not loaded with default Grid view.");

                // The expected count of 5 must match the length of the array. The values check
                // runs before the color checks, so a wrong data set fails here instead of giving a
                // misleading color failure.
                reportViewerWithColorRule.ReportViewer.GridView.AssertColumnValues("combine_text_fields", 2, new string[] { "Fiona False", "Gideon False", "Hector True", "Ivan True", "Hector False" }, "Fail: Not getting correct values under 'combine_text_fields' column on reportViewerWithColorRule.", 5, false);
                //false means not selected
                FrameworkUnitTestAssertion.Assert(!reportViewerWithColorRule.ReportViewer.GridView.HasRowSelected("2", 2), "Fail: Expected row with id 2 on reportViewerWithColorRule should not be selected, but it is selected.");
                //true menas -> checking foreground color -> conditional background color has rule(result true) -foreground color-> blue -alpha-> 1
                reportViewerWithColorRule.ReportViewer.GridView.AssertCellColor(true, "2", "combine_text_fields", 2, "rgba(0, 112, 192, 1)", "Fail: Expected foreground color is not applied on the third row's 'combine_text_fields' columns cell, when the row is not selected and rule is applied on it on reportViewerWithColorRule.", false, 0);
                //false means checking background color -> conditional background has rule(result true) -> background color-> red -alpha-> 1
                reportViewerWithColorRule.ReportViewer.GridView.AssertCellColor(false, "2", "combine_text_fields", 2, "rgba(192, 0, 0, 1)", "Fail: Expected background color is not applied on the third row's 'combine_text_fields' columns cell, when the row is not selected and rule is applied on it on reportViewerWithColorRule.", false, 0);
                //Checking the color applied on the cell of this column on not rule applicable row
                //false means checking background color -> conditional background has rule(result false) -> background color-> background color default
                reportViewerWithColorRule.ReportViewer.GridView.AssertCellColor(false, "1", "combine_text_fields", 2, "rgba(255, 255, 255, 0)", "Fail: Expected background color is not applied on the second row's 'combine_text_fields' columns cell, when the row is not selected and rule is not applied on it on reportViewerWithColorRule.", false, 0);
                //Check after row selection -> use the index by gridview
                reportViewerWithColorRule.ReportViewer.GridView.ClickOnSpecificColumnOfRow("3", "combine_text_fields", 2,false);
                // The click on row "3" must leave that row selected before its colors are read.
                // The selected state is expected to change both foreground and background, to
                // black and to yellow rgba(255, 255, 0, 1).
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorRule.ReportViewer.GridView.HasRowSelected("3", 2), "Fail: Expected row with id 3 on reportViewerWithColorRule should be selected, but it is not selected after clicking on it on reportViewerWithColorRule.");
                //true menas -> checking foreground color -> default color of text color column and it is black because of conditional_background->rule(result  true)->foreground color
                reportViewerWithColorRule.ReportViewer.GridView.AssertCellColor(true, "3", "combine_text_fields", 2, "rgba(0, 0, 0, 1)", "Fail: Expected foreground color is not applied on the fourth row's 'combine_text_fields' columns cell, when the row is selected and rule is applied on it on reportViewerWithColorRule.", false, 0);
                //false means checking background color -> conditional_background->rule(result true)->Background color
                reportViewerWithColorRule.ReportViewer.GridView.AssertCellColor(false, "3", "combine_text_fields", 2, "rgba(255, 255, 0, 1)", "Fail: Expected background color is not applied on the fourth row's 'combine_text_fields' columns cell, when the row is selected and rule is applied on it on reportViewerWithColorRule.", false, 0);

                // All five rows hold the same value in the flow column. Any difference in color
                // between rows therefore comes from selection, not from the cell value.
                reportViewerWithColorFlow.ReportViewer.GridView.AssertColumnValues("flow_inline_field", 2, new string[] { "granduncle", "granduncle", "granduncle", "granduncle", "granduncle" }, "Fail: Not getting correct values under 'flow_inline_field' column on eportViewerWithColorRule.", 5, false);
                //false means not selected
                FrameworkUnitTestAssertion.Assert(!reportViewerWithColorFlow.ReportViewer.GridView.HasRowSelected("2", 2), "Fail: Expected row with id 2 on reportViewerWithColorFlow should not be selected, but it is selected.");
                //true means -> checking foreground color -> conditional background  active-> foreground color
                reportViewerWithColorFlow.ReportViewer.GridView.AssertCellColor(true, "2", "flow_inline_field", 2, "rgba(112, 48, 160, 1)", "Fail: Expected foreground color is not applied on the third row's 'flow_inline_field' columns cell, when the row is not selected and rule is applied on it on reportViewerWithColorFlow.", false, 0);
                //false means checking background color -> conditional background is active -> background color
                reportViewerWithColorFlow.ReportViewer.GridView.AssertCellColor(false, "2", "flow_inline_field", 2, "rgba(171, 116, 213, 1)", "Fail: Expected background color is not applied on the third row's 'flow_inline_field' columns cell, when the row is not selected and rule is applied on it on reportViewerWithColorFlow.", false, 0);
                //Check after row selection
                reportViewerWithColorFlow.ReportViewer.GridView.ClickOnSpecificColumnOfRow("3", "flow_inline_field", 2,false);
                // Once row "3" is selected it is expected to show a green foreground rgba(0, 176,
                // 80, 1) and background rgba(55, 255, 146, 1). Unselected row "2" shows purple
                // tones instead, rgba(112, 48, 160, 1) and rgba(171, 116, 213, 1).
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorFlow.ReportViewer.GridView.HasRowSelected("3", 2), "Fail: Expected row with id 3 on reportViewerWithColorFlow should be selected, but it is not selected after clicking on it on reportViewerWithColorFlow.");
                //true means -> checking foreground color
                reportViewerWithColorFlow.ReportViewer.GridView.AssertCellColor(true, "3", "flow_inline_field", 2, "rgba(0, 176, 80, 1)", "Fail: Expected foreground color is not applied on the fourth row's 'flow_inline_field' columns cell, when the row is selected and rule is applied on it on reportViewerWithColorFlow.", false, 0);
                //false means checking background color
                reportViewerWithColorFlow.ReportViewer.GridView.AssertCellColor(false, "3", "flow_inline_field", 2, "rgba(55, 255, 146, 1)", "Fail: Expected background color is not applied on the fourth row's 'flow_inline_field' columns cell, when the row is selected and rule is applied on it on reportViewerWithColorFlow.", false, 0);
            });
        }
        #endregion Calculated Column ColorRule Test
    }
}
