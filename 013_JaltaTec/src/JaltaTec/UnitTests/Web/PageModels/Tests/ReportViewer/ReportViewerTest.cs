using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.Extensions;
using SeleniumExtras.WaitHelpers;
using System;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports")]
    [TestFixture]
    public class ReportViewerTest : BaseUnitTest
    {
        private const string CSV_EXCEL_DATASOURCE_FOLDER_ID = "216ded52-bd66-11e8-b122-e0d55e9239a6";
        [Test]
        public void BasicTest()
        {
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "BasicTestPage" ;

            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, folderID, pageName);
                // The same component ID is used by ActionFilterTest on a different page, so the ID
                // alone does not identify a report; it is looked up within the page opened above.
                var reportViewerWithGridView = page.GetComponentByID<ReportViewerPart>("38408125-b2f4-42c9-b87a-044635f82576");
                //configuring reportviewer has been saved as GridView
                reportViewerWithGridView.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                var reportHeader = reportViewerWithGridView.ReportViewer.ReportHeader;
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.ReportHeader.IsReportHeaderLoaded(), "Fail : Report header is not loaded");
                FrameworkUnitTestAssertion.Assert(reportHeader.HasConfigurationIcon(), "Fail : Configuration icon is not found on report header");

                // The configuration icon toggles the header dialog: the first click opens it and
                // the next click closes it. Each view below therefore clicks it twice, and an odd
                // number of clicks leaves the dialog open for the next step.
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail : Configuration box is not displayed");
                FrameworkUnitTestAssertion.Assert(reportHeader.HasViewModeButtonPresent(ReportViewMode.Matrix), "Fail : Configuration box does not have icon for selected view");
                reportHeader.LoadView(ReportViewMode.Matrix);
                // The page model tracks the active view separately from the browser; without this
                // assignment it would still query the view as Grid and the Matrix check would look
                // at the wrong view.
                reportViewerWithGridView.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                // Wait for the spinner before checking the Matrix view, because the view is
                // rebuilt after LoadView and checking it too early can find the old grid.
                page.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.MatrixView.IsViewLoaded(),
                   "Fail : View is not displayed or it may not be Matrix View");
                // This check runs while the dialog is still open, because the expand and collapse
                // grouping option is read from the header dialog. The grouping option should be
                // disabled for every view except Grid.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithGridView.ReportViewer.ReportHeader.IsCollapsAllGroupingEnable(), "Fail : Expand/Collapse option is visible on Matrix View");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!reportHeader.IsReportHeaderDialogDisplayed(), "Fail : AFter closing configuration box, Configuration box is still displayed");
                // SwitchViewMode is expected to open the dialog, pick the view, update
                // ReportViewMode and wait. That is why the later steps do not repeat the manual
                // sequence used for Matrix.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithGridView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.TextView.IsViewLoaded(),
                    "Fail : Report data not loaded with \'Text View\' after clicking Text View Button");
                // Reopen the dialog only to read the grouping option state, then close it again
                // before switching to the next view.
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!reportViewerWithGridView.ReportViewer.ReportHeader.IsCollapsAllGroupingEnable(), "Fail : Expand/Collapse option is visible on Text View");
                reportHeader.ClickOnConfigurationIcon();
                // The closed state is checked with a wait, because the dialog can take a moment to
                // hide after the click.
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerWithGridView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.CellView.IsViewLoaded(),
                    "Fail : Report data not loaded with \'Layout Based View\' after clicking Layout Based View Button");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!reportViewerWithGridView.ReportViewer.ReportHeader.IsCollapsAllGroupingEnable(), "Fail : Expand/Collapse option is visible on Layout Based View");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerWithGridView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.BlurbView.IsViewLoaded(),
                    "Fail : Report data not loaded with \'Rich Text View\' after clicking Rich Text View Button");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!reportViewerWithGridView.ReportViewer.ReportHeader.IsCollapsAllGroupingEnable(), "Fail : Expand/Collapse option is visible on Bulrb View");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Tiles, reportViewerWithGridView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.TilesView.IsViewLoaded(),
                    "Fail : Report data not loaded with \'Tiles View\' after clicking Tiles View Button");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!reportViewerWithGridView.ReportViewer.ReportHeader.IsCollapsAllGroupingEnable(), "Fail : Expand/Collapse option is visible on Tiles View");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, reportViewerWithGridView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail : Report data not loaded with \'Charts View\' after clicking Charts View Button");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!reportViewerWithGridView.ReportViewer.ReportHeader.IsCollapsAllGroupingEnable(), "Fail : Expand/Collapse option is visible on Chart view");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");
                // Calendar is the last view switched in this test. The final click below closes
                // the dialog but does not check it, so the test ends in Calendar view.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Calendar, reportViewerWithGridView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithGridView.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail : Report data not loaded with \'Calendar View\' after clicking Calendar View Button");
                reportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!reportViewerWithGridView.ReportViewer.ReportHeader.IsCollapsAllGroupingEnable(), "Fail : Expand/Collapse option is visible on Calendar View");
                reportHeader.ClickOnConfigurationIcon();
            });
        }

        [Test]
        public void ActionFilterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "FilterActionTestPage");
                // Wait for the portal spinner before looking up components, since both report
                // viewers on this page load asynchronously.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                // This viewer filters its actions by category. The viewer below uses the same page
                // but filters actions by name, and each has its own expected action list.
                var reportViewerWithActionByCateory = page.GetComponentByID<ReportViewerPart>("38408125-b2f4-42c9-b87a-044635f82576");
                reportViewerWithActionByCateory.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                var reportViewerWithActionByName = page.GetComponentByID<ReportViewerPart>("dc7eb0a6-fa69-4226-8169-9d57cbcf632c");
                reportViewerWithActionByName.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerWithActionByCateory.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithActionByCategory is not loaded with default grid view.");
                // Grid rows are addressed by a row id string, not by a screen index. Grid and Rich
                // Text use "1" and "2", while Text uses "0".
                reportViewerWithActionByCateory.ReportViewer.GridView.ContextClickOnRow("1");
                // A new ContextMenu is built after each right click or selection. The menu element
                // is re-rendered each time, so an older instance could point at a stale element.
                var actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail : Action menu is not visible after right click on selected row");
                // The final argument is the expected number of actions. The menu must show exactly
                // these two, so any extra unfiltered action fails the check.
                actionMenu.AssertExpectedActions(new string[] { "Add", "Manage" }, "Fail : Action is not filtered by given category on Grid View.", 2);

                reportViewerWithActionByCateory.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Here the view is loaded inside the open dialog and the dialog is then closed
                // before ReportViewMode is updated. The dialog has to be closed before interacting
                // with rows, or it may block the click.
                reportViewerWithActionByCateory.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                reportViewerWithActionByCateory.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerWithActionByCateory.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(reportViewerWithActionByCateory.ReportViewer.BlurbView.IsViewLoaded(), "Fail: reportViewerWithActionByCategory as RichText view is not loaded , after Changing mode at runtime. ");
                // In Rich Text view a row is selected instead of right clicked, and the selection
                // alone is expected to open the action menu.
                reportViewerWithActionByCateory.ReportViewer.BlurbView.SelectRowById("2");
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail : Action menu is not visible after selecting row");
                actionMenu.AssertExpectedActions(new string[] { "Add", "Manage" }, "Fail : Action is not filtered by given category on RichText View.", 2);

                reportViewerWithActionByCateory.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerWithActionByCateory.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                reportViewerWithActionByCateory.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerWithActionByCateory.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerWithActionByCateory.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithActionByCategory as TextList view is not loaded , after Changing mode at runtime. ");
                reportViewerWithActionByCateory.ReportViewer.TextView.ContextClickOnRow("0");
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail : Action menu is not visible after right click on selected row");
                actionMenu.AssertExpectedActions(new string[] { "Add", "Manage" }, "Fail : Action is not filtered by given category on RichText View.", 2);

                // The second viewer is checked only after the first has finished. Its default Grid
                // view should be unaffected by the view changes made on the first viewer.
                FrameworkUnitTestAssertion.Assert(reportViewerWithActionByName.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithActionByName is not loaded with default grid view.");
                reportViewerWithActionByName.ReportViewer.GridView.ContextClickOnRow("1");
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail : Action menu is not visible after right click on selected row");
                // The name filter should allow only these two actions, whatever category they
                // belong to.
                actionMenu.AssertExpectedActions(new string[] { "Edit Account", "Reset Password" }, "Fail : Action is not filtered by given category on Grid View.", 2);

                reportViewerWithActionByName.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerWithActionByName.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                reportViewerWithActionByName.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerWithActionByName.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(reportViewerWithActionByName.ReportViewer.BlurbView.IsViewLoaded(), "Fail: reportViewerWithActionByName as RichText view is not loaded , after Changing mode at runtime. ");
                reportViewerWithActionByName.ReportViewer.BlurbView.SelectRowById("2");
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail : Action menu is not visible after selecting row");
                actionMenu.AssertExpectedActions(new string[] { "Edit Account", "Reset Password" }, "Fail : Action is not filtered by given category on RichText View.", 2);

                reportViewerWithActionByName.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerWithActionByName.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                reportViewerWithActionByName.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerWithActionByName.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerWithActionByName.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithActionByName as TextList view is not loaded , after Changing mode at runtime. ");
                reportViewerWithActionByName.ReportViewer.TextView.ContextClickOnRow("0");
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail : Action menu is not visible after right click on selected row");
                actionMenu.AssertExpectedActions(new string[] { "Edit Account", "Reset Password" }, "Fail : Action is not filtered by given category on RichText View.", 2);

            });
        }


    }
}
