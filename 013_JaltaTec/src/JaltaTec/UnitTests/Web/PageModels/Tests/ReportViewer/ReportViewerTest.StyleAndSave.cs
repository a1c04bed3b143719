/*
 * Browser-driven NUnit tests for report viewer parts on portal pages, each run inside
 * WebTestRunner.RunTest. One test checks CSS styling on a grid and the styling of the no-data
 * message in three views. One saves a personal copy of a report and checks that it reloads under
 * the saved name. One switches several components among grid, blurb, text, cell and matrix views
 * and checks either their data or their no-data message. Every test opens a HomePage from the same
 * folder ID and a page name, then finds ReportViewerPart components by fixed IDs. Setting
 * ReportViewMode comes before the matching view object (GridView, BlurbView and so on) is used.
 * Page state a test changes, a search or a saved report, is undone in a finally block.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Checks CSS applied to a report viewer part, both from properties and from a CSS class,
        /// on one component. It then checks the no-data message style on a second component by
        /// forcing an empty result with a search.
        /// </summary>
        [Test]
        public void ReportViewerCustomStyle()
        {
            // The same folder ID is used by all three tests; only the page name differs between
            // them.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "ReportCssStyleTestPage";

            // refreshBrowser is false, so the test navigates by building its own HomePage rather
            // than relying on the runner to reload the browser.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);

                // The portal spinner wait comes before any component lookup, so GetComponentByID
                // runs against a page that has finished its first load.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // ARRANGE
                // validate applied CSS from property and from css class
                // GridView
                ReportViewerPart rvspGrid = homePage.GetComponentByID<ReportViewerPart>("98a9e557-93d7-4b7b-b844-c1ecda583037");
                // The mode is set before GridView is touched, so the following calls go through
                // the grid view object.
                rvspGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
               
                FrameworkUnitTestAssertion.Assert(rvspGrid.ReportViewer.GridView.IsViewLoaded(),
                    "Report viewer not loaded with Grid View");
                // Computed values are compared as the browser reports them. For example, colors
                // are given in rgba form and widths in px, so the expected strings must use that
                // form.
                rvspGrid.AssertCSSStyleValue("border-style", "groove",
                    "Fail: Applied broder style via css on report viewer does not match");
                rvspGrid.AssertCSSStyleValue("border-color", "rgba(255, 127, 80, 255)",
                    "Fail: Applied broder color via css on report viewer does not match");
                rvspGrid.AssertCSSStyleValue("border-width", "4px",
                    "Fail: Applied broder width via css on report viewer does not match");
                FrameworkUnitTestAssertion.Assert(rvspGrid.HasFontFamily("Comic Sans MS"),
                    "Fail: Expected font-family is not applied on the report viewer, when styled using Css Class");
                rvspGrid.AssertCSSStyleValue("padding", "10px",
                    "Fail: Applied padding via css on report viewer does not match");
                // Waiting for the viewer spinner before the header checks keeps the column header
                // styles from being read while the grid is still rendering.
                rvspGrid.ReportViewer.WaitUntilSpinnerGone();

                //grid Column header css
                rvspGrid.ReportViewer.GridView.AssertStyleForColumnHeader(false, "background-color", "rgba(0, 191, 255, 1)",
                        "Fail: Applied background color via css to column header on report viewer does not match");
                // The first argument is true here but false for the background check above; the
                // three header checks otherwise follow the same pattern.
                rvspGrid.ReportViewer.GridView.AssertStyleForColumnHeader(true, "color", "rgba(255, 165, 0, 1)",
                    "Fail: Applied text color via css to column header on report viewer does not match");
                rvspGrid.ReportViewer.GridView.AssertStyleForColumnHeader(true, "font-style", "italic",
                    "Fail: Applied font style via css to column header on report viewer does not match");

                //No data message Styling
                ReportViewerPart rvspGrid1 = homePage.GetComponentByID<ReportViewerPart>("38df0833-66f2-474f-a8c1-d24ef74cdb4b");
                // A second component is used so that the search below empties this one and not the
                // styled grid checked above.
                rvspGrid1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(rvspGrid1.ReportViewer.GridView.IsViewLoaded(),
                    "Report viewer not loaded with Grid View");
                // The try/finally makes sure the search is cleared even if one of the style
                // assertions fails partway through the three views.
                try
                {
                    //GridView No Data message css Styling
                    rvspGrid1.ReportViewer.ReportHeader.SearchAndSubmit("Invalid");
                    // The wait lets the submitted search finish before the message style is read.
                    rvspGrid1.WaitUntilSpinnerGone();
                    // The same two properties, color and font-family, are checked in each of the
                    // grid, blurb and cell views, with identical expected values.
                    rvspGrid1.ReportViewer.GridView.AssertNoDataMessageStyle("color", "rgba(255, 0, 0, 1)", "Fail: Applied font color style via css on report viewer for 'No data to display' message not matching");
                    rvspGrid1.ReportViewer.GridView.AssertNoDataMessageStyle("font-family", "verdana", "Fail: Applied font family style via css on report viewer for 'No data to display' message not matching");

                    //RichText view
                    rvspGrid1.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // The configuration icon is opened before LoadView, and ReportViewMode is then
                    // set to the same mode so the page model targets BlurbView.
                    rvspGrid1.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                    rvspGrid1.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    // The spinner wait comes after switching view, so the message in the new view
                    // is present before it is checked.
                    rvspGrid1.WaitUntilSpinnerGone();
                    rvspGrid1.ReportViewer.BlurbView.AssertNoDataMessageStyle("color", "rgba(255, 0, 0, 1)", "Fail: Applied font color style via css on report viewer for 'No data to display' message not matching");
                    rvspGrid1.ReportViewer.BlurbView.AssertNoDataMessageStyle("font-family", "verdana", "Fail: Applied font family style via css on report viewer for 'No data to display' message not matching");

                    //Cell View
                    rvspGrid1.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                    // The search is still in effect here, so the cell view is also expected to
                    // show the no-data message.
                    rvspGrid1.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    rvspGrid1.WaitUntilSpinnerGone();
                    rvspGrid1.ReportViewer.CellView.AssertNoDataMessageStyle("color", "rgba(255, 0, 0, 1)", "Fail: Applied font color style via css on report viewer for 'No data to display' message not matching");
                    rvspGrid1.ReportViewer.CellView.AssertNoDataMessageStyle("font-family", "verdana", "Fail: Applied font family style via css on report viewer for 'No data to display' message not matching");
                }
                finally { //clear search for further test cases
                    // ClearSearch runs whether or not the assertions passed.
                    rvspGrid1.ReportViewer.ReportHeader.ClearSearch();
                    // Waiting here means the component is left loaded before the test exits.
                    rvspGrid1.WaitUntilSpinnerGone();
                }

            }, refreshBrowser: false);
        }

        /// <summary>
        /// Saves the report as a personal copy under a fixed name, reloads the component and checks
        /// it shows the same data under the saved name. The saved entry is deleted from the
        /// database afterwards.
        /// </summary>
        [Test]
        public void SaveReportTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
                string pageName = "SearchTestPage";
                // This name is used three times: as the name typed into the save dialog, as the
                // expected current report name after reload, and as the key for the cleanup
                // delete.
                string savedReportName = "DummySearchTestPage";

                HomePage homePage = new HomePage(driver, folderID, pageName);

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // The component ID is reused after the save to look up the component again.
                ReportViewerPart rvsp = homePage.GetComponentByID<ReportViewerPart>("4192a958-3e1d-4929-8b61-6c571a488800");
                rvsp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Part-level loading is asserted before the grid-specific check, so a failure
                // points to whether the whole part or only its grid failed to load.
                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");

                // ARRANGE
                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.GridView.IsViewLoaded(),
                        "Fail : Report data not loaded with GridView");

                // The expected values come from the account service under the current user
                // context, so the grid is checked against live data rather than a fixed list.
                Account[] accounts = ((IBaseEntityService<Account>)AccountService.Instance).GetAll(UserContextHolder.GetCurrent());
                string[] accIds = accounts.Select(t => t.AccountID).ToArray();
                // The IDs are sorted with the default string comparer. For example, "A2", "A10"
                // and "B1" sort to "A10", "A2", "B1", because the character '1' compares before
                // '2'.
                accIds = accIds.OrderBy(t => t).ToArray();
                
                // "Account Id" is the first column in the grid, hence index 0. The same sorted
                // array is reused after the save to show the data did not change.
                rvsp.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accIds,
                    "Fail : RVSP : column 'Account Id' values not matching", 5, false);

                ReportHeader rvspHeader = rvsp.ReportViewer.ReportHeader;

                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.ReportHeader.IsReportHeaderLoaded(),
                    "Fail : Report header is not loaded");

                FrameworkUnitTestAssertion.Assert(rvspHeader.HasConfigurationIcon(),
                    "Fail : Configuration icon is not found on report header");

                //The check specific to RVSP
                rvspHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(rvspHeader.IsReportHeaderDialogDisplayed(),
                    "Fail : Configuration box is not displayed");

                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.Save),
                    "Fail : RVSP : Save Report button does not visible on report header dialog.");

                // SaveReport on the header opens the dialog that the SaveReportDialog below wraps,
                // so it must come first.
                rvsp.ReportViewer.ReportHeader.SaveReport();
                SaveReportDialog saveReportDialog = new SaveReportDialog(homePage);
                // The option and the name are both set before the dialog's SaveReport call submits
                // them.
                saveReportDialog.SetSaveReportOption = SaveReportDialog.SaveReportOption.SaveAsMyCopy;
                saveReportDialog.SetReportName = savedReportName;
                saveReportDialog.SaveReport();
                // The wait lets the save finish before the component is looked up again.
                saveReportDialog.WaitUntilSpinnerGone();
                // The try starts after the save, so the cleanup in finally runs only once the save
                // has been attempted.
                try
                {
                    //reload the report after the Save Report operation
                    rvsp = homePage.GetComponentByID<ReportViewerPart>("4192a958-3e1d-4929-8b61-6c571a488800");
                    rvsp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.GridView.IsViewLoaded(),
                        "Fail : Report data not loaded with GridView");
                    rvsp.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accIds,
                        "Fail : RVSP : column 'Account Id' values not matching", 5, false);

                    // The header reference is refreshed from the newly fetched component so later
                    // checks do not use the pre-save header.
                    rvspHeader = rvsp.ReportViewer.ReportHeader;
                    FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.ReportHeader.IsReportHeaderLoaded(),
                        "Fail : Report header is not loaded");
                    FrameworkUnitTestAssertion.Assert(rvspHeader.HasConfigurationIcon(),
                        "Fail : Configuration icon is not found on report header");
                    rvspHeader.ClickOnConfigurationIcon();
                    // The waiting variant is used here, unlike the first dialog check, giving the
                    // dialog time to appear after the reload.
                    FrameworkUnitTestAssertion.Assert(rvspHeader.IsReportHeaderDialogDisplayedWithWait(true),
                        "Fail : Configuration box is not displayed");
                    // This is the check that the save took effect: the header must report the
                    // typed name as the current report.
                    FrameworkUnitTestAssertion.Assert(rvspHeader.HasCurrentReportByName(savedReportName),
                        $"Fail: Save report name does not found. Current report name should be '{savedReportName}'");
                }
                finally
                {
                    //Remove Saved report Entity
                    DynamicORM dataBase = new DynamicORM();
                    // Deleting the element_registration row named after the saved report lets the
                    // test save under the same name on the next run. Because it sits in finally,
                    // it runs even when the post-save assertions fail.
                    dataBase.RunQuery($"Delete from element_registration where entity_name = '{savedReportName}'");
                }
            }, refreshBrowser: false);
        }

        /// <summary>
        /// Sets up four components with different initial views, then switches each through other
        /// views via the header. For each view it checks either the expected rows or the no-data
        /// message.
        /// </summary>
        [Test]
        public void ReportWithDifferentViewsHavingNoDataTest()
        {
            WebTestRunner.RunTest((driver) =>
            {

                string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
                string pageName = "PageWithDifferentViewsHavingNoData";
                // Unlike the other tests, this one looks up components without first waiting for
                // the portal spinner.
                HomePage homePage = new HomePage(driver, folderID, pageName);


                //**ARRANGE**
                //component One with all three views, first fields on richtext view,second on text list and third is on grid view
                //On initial load 
                ReportViewerPart rvsp = homePage.GetComponentByID<ReportViewerPart>("ec9de4c0-c5ad-4b29-8612-883df1260176");
                //load first view as a Grid
                rvsp.ReportViewer.ReportViewMode = ReportViewMode.Grid;


                //component Two component with three views, with riichtext,grid is empty,text has values.                
                ReportViewerPart richTextViewWithDifferentData = homePage.GetComponentByID<ReportViewerPart>("97b8877b-6fcb-4894-9430-ca21a5658236");
                // Component two starts in grid mode, where its account ID column is checked before
                // any switch.
                richTextViewWithDifferentData.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                //Component three, with data and rich text and Textlist, weher grild and rich text views or epmty and text view has feilds added
                ReportViewerPart switcingWithFieldsReportViewer = homePage.GetComponentByID<ReportViewerPart>("a7d07112-e08a-4855-b175-52e43019be3d");
                // Component three starts in blurb mode. Its first blurb row is checked later,
                // before it is switched to grid and then text.
                switcingWithFieldsReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Blurb;

                //Component four, with matrix view
                ReportViewerPart matrixViewWithNoDimension = homePage.GetComponentByID<ReportViewerPart>("1932b869-5a40-47b5-b6cf-718912b45a40");
                // Component four starts in matrix mode, where a no-data message is expected before
                // it is switched to grid.
                matrixViewWithNoDimension.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                //Validate if check each view has loaded data in correct maner.
                //**ASSERT
                //Assertion for Component 1
                //validate which column header has displayed
                string[] expectedColumnHeader = {"Bike Name", "Bike Model", "Bike Price"};
                // In blurb view each record's fields are separated by CRLF. The four rows appear
                // in the order Ducati, Honda, Yamaha, Kawasaki, with prices shown to nine decimal
                // places.
                string[] expectedRow = {
                    "Bike Name: Ducati\r\nBike Model: SuperSport\r\nBike Price: 13000.000000000",
                    "Bike Name: Honda\r\nBike Model: Rebel 300/500\r\nBike Price: 4999.000000000",
                    "Bike Name: Yamaha\r\nBike Model: SCR 950\r\nBike Price: 8700.000000000",
                    "Bike Name: Kawasaki\r\nBike Model: Z125 Pro\r\nBike Price: 3000.000000000"
                };
                // The header order checked here, Bike Name first, is why the Bike Name values are
                // read from column index 0.
                rvsp.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnHeader,
                    "Fail: Column Names does not matching on defaultDataAndEmptyRichTextAndTextView report viewer.", 5);
                rvsp.ReportViewer.GridView.AssertColumnValues("Bike Name", 0, new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" },
                    "Fail: Column values for 'BikeName' column is not matching on defaultDataAndEmptyRichTextAndTextView report viewer.", 5, false);
                //Validation for component 1 ,  swithc to richtext and validate displayed content
                rvsp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                rvsp.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                // The configuration icon is clicked again after LoadView, before the mode is set.
                // The same pattern is repeated for every header-driven switch below.
                rvsp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                rvsp.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.BlurbView.IsViewLoaded(),
                    "Fail: defaultDataAndEmptyRichTextAndTextView as RichText view is not loaded , after Changing mode at runtime. ");

                
                // The blurb rows are matched against the four CRLF-separated strings defined
                // above, in the same order as the grid.
                rvsp.ReportViewer.BlurbView.AssertExpectedRowValues(expectedRow,
                    "Data inside defaultDataAndEmptyRichTextAndTextView on RichText does not matched , After changing Mode at runtime. ", 2);



                //Validation of Component 1 , on each view ->
                //Switching to other view mode using header , as Textlist View
                rvsp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                rvsp.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                rvsp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                rvsp.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.TextView.IsViewLoaded(),
                    "Fail: defaultDataAndEmptyRichTextAndTextView as Textlist view is not loaded , after Changing mode at runtime. ");
                //check the third row value
                string expectedValueOnMatchingRow =
                    "Bike Name: Yamaha Bike Model: SCR 950 Bike Price: 8700.000000000";
                // Index 2 is the third of the four rows, the Yamaha record.
                FrameworkUnitTestAssertion.Assert(
                    rvsp.ReportViewer.TextView.RowHasValue(2,expectedValueOnMatchingRow,2),
                    "Fail: Text on thired row of defaultDataAndEmptyRichTextAndTextView on TextList view is not matching with expected Text. ");

                //Switching to other view mode using header , as Layout/Cell View
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, rvsp);
                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.CellView.IsViewLoaded(),
                    "Fail: defaultDataAndEmptyRichTextAndTextView as Layout view is not loaded , after Changing mode at runtime. ");
                // The cell view of component one is expected to be empty even though its grid,
                // blurb and text views show the bike rows.
                FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.CellView.HasNoDataWithWait(5),
                    "Fail: No data to display message is not shown when cell view is empty. ");


                //**Validation for Component 2
                //Validate richtext and Grid view  with no data and Text view with 2 fields
                Account[] accounts = ((IBaseEntityService<Account>)AccountService.Instance).GetAll(UserContextHolder.GetCurrent());
                // The same sorted account IDs as in the save test are built in one expression,
                // sorting the accounts by AccountID before projecting.
                var accIds = accounts.OrderBy(t => t.AccountID).Select(t => t.AccountID).ToArray();

                richTextViewWithDifferentData.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accIds,
                    "Fail: Column values for 'AccountID' column is not matching on richTextAndtextViewWithDifferentValues report viewer.", 5, false);

                //Validation for component 2 ,  swithc to richtext and validate displayed content
                richTextViewWithDifferentData.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                richTextViewWithDifferentData.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                richTextViewWithDifferentData.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                richTextViewWithDifferentData.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(richTextViewWithDifferentData.ReportViewer.BlurbView.IsViewLoaded(),
                    "Fail: richTextAndtextViewWithDifferentValues as RichText view is not loaded , after Changing mode at runtime. ");


                // The email addresses are taken in account-ID order, so blurb paragraph i is
                // expected to belong to the account at position i of accIds.
                var expectedMultiLineParagraph2 = accounts.OrderBy(t => t.AccountID).Select(t => t.EmailAddress).ToArray();

                richTextViewWithDifferentData.ReportViewer.BlurbView.AssertExpectedRowValues(expectedMultiLineParagraph2,
                    "Data inside richTextAndtextViewWithDifferentValues on RichText does not matched , After changing Mode at runtime. ", 2);


                //Validation of Component 2 , on each view ->
                //Switching to other view mode using header , as Textlist View
                richTextViewWithDifferentData.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                richTextViewWithDifferentData.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                richTextViewWithDifferentData.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                richTextViewWithDifferentData.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(richTextViewWithDifferentData.ReportViewer.TextView.IsViewLoaded(),
                    "Fail: richTextAndtextViewWithDifferentValues as Textlist view is not loaded , after Changing mode at runtime. ");

                var  fistAccountID = accIds.First();
                // Joining a one-element array yields just that element. For example, if the first
                // ID were "A10", the expected text would be "Account Id: A10".
                string expectedValueOnMatchingRow2 = $"Account Id: "+  string.Join(" ", new[] { fistAccountID })  ;
                FrameworkUnitTestAssertion.Assert(
                    richTextViewWithDifferentData.ReportViewer.TextView.RowHasValue(0, expectedValueOnMatchingRow2,2),
                    "Fail: Text on first row of richTextAndtextViewWithDifferentValues on TextList view is not matching with expected Text. ");
                // This assertion is on component three, still in the blurb mode set at the start,
                // whose first row is expected to contain the smallest account ID.
                FrameworkUnitTestAssertion.Assert(
                    switcingWithFieldsReportViewer.ReportViewer.BlurbView.RowHasValue(0, accIds.First() ,2),
                    "Fail: Text on first row of defaultDataAndEmptyRichTextAndTextView on RichText view is not matching with expected Text. ");


                //**Validation for Component Three where both richtext and grid views are empty, have no data , contain only textlist
                //Switching to data view from header , after switching to textlist mode
                switcingWithFieldsReportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                switcingWithFieldsReportViewer.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                switcingWithFieldsReportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // After the header switch, the mode is set to Grid so the following checks read
                // component three's grid view.
                switcingWithFieldsReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(switcingWithFieldsReportViewer.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: defaulRichTextAndEmptyDataAndTextView as Data view is not loaded , after Changing mode at runtime. ");
                // Component three's grid view is expected to show the no-data message instead of
                // rows.
                FrameworkUnitTestAssertion.Assert(switcingWithFieldsReportViewer.ReportViewer.GridView.HasNoDataWithWait(5),
                    "Fail : Drilldown : No data Message is not displayed on defaulRichTextAndEmptyDataAndTextView when swithching to data view");

                //Switching from data view to textlist
                switcingWithFieldsReportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                switcingWithFieldsReportViewer.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                switcingWithFieldsReportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The mode is set to Text so the checks below read component three's text list.
                switcingWithFieldsReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(switcingWithFieldsReportViewer.ReportViewer.TextView.IsViewLoaded(),
                    "Fail: defaulRichTextAndEmptyDataAndTextView as Textlist view is not loaded , after Changing mode at runtime. ");

                // The text list of component three is also expected to show the no-data message,
                // after the switch from the grid view.
                FrameworkUnitTestAssertion.Assert(switcingWithFieldsReportViewer.ReportViewer.TextView.HasNoDataWithWait(5),
                 "Fail: No data to display message is not displayed on text list view when text list and grid view is empty and rich text view has added fields on it.");

                //**Validation for Component Four componet with matrix view and two columns as col-1, col -2 and Dimension is not configured for both column
                //Validate that message no data avialble is displayed here.
                FrameworkUnitTestAssertion.Assert(matrixViewWithNoDimension.ReportViewer.MatrixView.HasNoDataWithWait(5),
                    "Fail : Drilldown : No data Message is not displayed on defaulMatrixViewWithNoDimension.");

                //Switching to grid view from header
                matrixViewWithNoDimension.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                matrixViewWithNoDimension.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                matrixViewWithNoDimension.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // After switching to grid, the same bike data that the matrix showed as empty is
                // expected to appear as rows.
                matrixViewWithNoDimension.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(matrixViewWithNoDimension.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: defaulMatrixViewWithNoDimension as grid view is not loaded , after Changing mode at runtime. ");

                // In this grid, Bike Name is the third header, which is why the values below are
                // read from column index 2 instead of 0.
                string[] expectedColumnAsGridHeader = { "Bike Model", "Bike Price", "Bike Name" };
                matrixViewWithNoDimension.ReportViewer.GridView
                    .AssertExpectedColumnNames(expectedColumnAsGridHeader,
                        "Fail: Column Names does not matching on defaulMatrixViewWithNoDimension report viewer.", 5);
                // The expected names and their order match component one's Bike Name column, so
                // both components are checked against the same four rows.
                matrixViewWithNoDimension.ReportViewer.GridView.AssertColumnValues("Bike Name", 2, new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" },
                    "Fail: Column values for 'BikeName' column is not matching on defaulMatrixViewWithNoDimension report viewer.", 5, false);
            }, refreshBrowser: false);
        }
    }
}
