/*
 * NUnit browser tests for report viewer components on web pages, run through WebTestRunner.RunTest
 * with a Selenium driver. One test loads three linked viewers in grid mode, selects rows in the
 * top one and checks which rows end up selected in the two below it. The other test cycles a
 * single viewer through its view modes and checks that the pagination bar is shown and keeps the
 * active page across mode switches and clicks. Both tests follow the same order: locate the
 * component, set or switch the mode, wait for the spinner to clear, then assert through
 * FrameworkUnitTestAssertion.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TorveNor.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Report;
using OpenQA.Selenium.Support.Extensions;
using TorveNor;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer {
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest {

        /// <summary>
        /// Checks that a row chosen in the parent grid decides the selected rows in the child and
        /// grandchild grids. Each level is checked with the same five-second wait before the test
        /// fails.
        /// </summary>
        [Test]
        public void SelectRowFromParameterTest() {
            // The lambda receives the driver from the runner. Every page object below is built on
            // that driver, so all lookups and clicks share one browser session.
            WebTestRunner.RunTest((driver => {
                // The GUID and page name passed to HomePage choose which page is opened. The GUIDs
                // passed to GetComponentByID below must match components placed on that page.
                HomePage homePage = new HomePage(driver, "c79b6eb0-1802-11ea-97e1-902b34399dbf", "SelectRowFromParameterTestPage");
                // SetMode returns the part, so the lookup and the switch to grid mode are chained
                // in one expression.
                ReportViewerPart parentReportViewer = homePage.GetComponentByID<ReportViewerPart>("eac38c4e-5606-491d-b5ee-9a294beae904").SetMode(ReportViewMode.Grid);
                // Each viewer's spinner is awaited before the next viewer is located and switched.
                // This means all three grids have finished loading before any row assertion runs.
                parentReportViewer.ReportViewer.WaitUntilSpinnerGone();
                ReportViewerPart childReportViewer = homePage.GetComponentByID<ReportViewerPart>("2489726a-e5b3-4a5e-b847-13902fe15dfa").SetMode(ReportViewMode.Grid);
                childReportViewer.ReportViewer.WaitUntilSpinnerGone();
                ReportViewerPart grandChildReportViewer = homePage.GetComponentByID<ReportViewerPart>("e1e91310-6ae6-4dbc-88e3-3836121d7b00").SetMode(ReportViewMode.Grid);
                grandChildReportViewer.ReportViewer.WaitUntilSpinnerGone();

                // Before any click, the row with ID "0" is expected to be selected in all three
                // grids. A change to the default selection would fail all three of these asserts.
                FrameworkUnitTestAssertion.Assert(parentReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(5)), "Fail: First row is not selected on parent report viewer.");
                FrameworkUnitTestAssertion.Assert(childReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(5)), "Fail: First row is not selected on child report viewer.");
                FrameworkUnitTestAssertion.Assert(grandChildReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(5)), "Fail: First row is not selected on grand child report viewer.");

                //Passing parameter from Parent Report Viewer to Child Report Viewer.
                parentReportViewer.ReportViewer.GridView.SelectRowById("2");
                // Selecting row "2" in the parent is checked on the parent itself first, so a
                // failed click is reported separately from a failed propagation.
                FrameworkUnitTestAssertion.Assert(parentReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(5)), "Fail: Third row is not selected on parent report viewer after clicking on it.");
                // The child is expected to follow the parent with the same row ID, "2". The
                // grandchild, checked next, is expected to move to "4" instead. The two lower
                // levels therefore do not simply copy the parent's row ID.
                FrameworkUnitTestAssertion.Assert(childReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(5)), "Fail: Third row is not selected on child report viewer when passing parameter from parent report viewer as '5.800000000' .");
                FrameworkUnitTestAssertion.Assert(grandChildReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("4", TimeSpan.FromSeconds(5)), "Fail: Fifth row is not selected on grand child report viewer when passing parameter from child report viewer as 'Morgan'.");

                //Passing parameter from Parent Report Viewer to Child Report Viewer.
                parentReportViewer.ReportViewer.GridView.SelectRowById("3");
                // The second selection repeats the pattern with row "3". Here the parent, child
                // and grandchild are all expected on "3". Together with the previous step, this
                // confirms the lower grids re-evaluate on every change of the parent's row.
                FrameworkUnitTestAssertion.Assert(parentReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(5)), "Fail: Fourth row is not selected on parent report viewer after clicking on it.");
                FrameworkUnitTestAssertion.Assert(childReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(5)), "Fail: Fourth row is not selected on child report viewer when passing parameter from parent report viewer as '5.100000000' .");
                FrameworkUnitTestAssertion.Assert(grandChildReportViewer.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(5)), "Fail: Fourth row is not selected on grand child report viewer when passing parameter from child report viewer as 'Jordan'.");
            }));
        }

        /// <summary>
        /// Walks one viewer through grid, rich text, text list, matrix and layout views. Every view
        /// except matrix is expected to show a pagination bar, and a page picked in one view is
        /// expected to stay active after switching to another.
        /// </summary>
        [Test]
        public void PaginationBarOnAllViewsTest() {
            WebTestRunner.RunTest((driver => {
                // The page GUID and name pick the page holding the report; the component GUID on
                // the next line must be on that page.
                HomePage homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "PageHavingReportWithPaginationOnAllViews");
                var reportViewerWeb = homePage.GetComponentByID<ReportViewerPart>("129d2dac-4bf2-44f6-837b-a29ffefbfb16");

                // The first mode is set through the ReportViewMode property. Every later change
                // goes through CommonReportViewTest.SwitchViewMode.
                reportViewerWeb.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer with data view is not loaded, by default");
                // In grid mode, paging is checked on the ReportViewer itself through
                // HasPagingControlsDisplayed and HasPageActive. The other views check it through
                // their own Pagination object.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.HasPagingControlsDisplayed(2), "Fail : Pagination Bar is not displayed on data view.");
                // The second argument of the page-active checks follows a fixed pattern in this
                // test. It is 5 for every check before the first click and for the check right
                // after each click. It is 20 for every check made after a mode switch that follows
                // a click.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.HasPageActive(1, 5), "Fail : First page on pagination bar is not active on report viewwe with data view.");

                //To rich text
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerWeb);
                // Each switch is followed by an IsViewLoaded check. A failure then points at the
                // mode change rather than at the pagination checks after it.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer with rich text view is not loaded, " +
                                   "after changing made at run time from data view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.Pagination.IsPaginationBarDisaplyed(true), "Fail : Pagination Bar is not displayed on rich text view," +
                                  "after changing made at run time from data view.");
                // Page 1 is still expected after the first move away from grid. Nothing has been
                // clicked yet, so this only confirms the starting page holds across the switch.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.Pagination.IsPageActive(1, 5), "Fail : First page on pagination bar is not active on report viewwe with rich text view.");

                //To text list
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer with text list view is not loaded, " +
                                      "after changing made at run time from rich text view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.Pagination.IsPaginationBarDisaplyed(true), "Fail : Pagination Bar is not displayed on text list view," +
                                                 "after changing made at run time from rich text view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.Pagination.IsPageActive(1, 5), "Fail : First page on pagination bar is not active on report viewwe with text list view.");

                //To Matrix view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, reportViewerWeb);
                // Matrix is the only mode in this test whose pagination check is negated.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer with matrix view is not loaded, " +
                                    "after changing made at run time from text list view.");
                // The matrix check asks whether the bar is loaded at all, not whether it is
                // displayed. The assert passes only when IsPaginationBarLoaded returns false.
                FrameworkUnitTestAssertion.Assert(!reportViewerWeb.ReportViewer.MatrixView.Pagination.IsPaginationBarLoaded(), "Fail : Pagination Bar is loaded on matrix view," +
                                              "after changing made at run time from text list view.");

                //To layout based view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerWeb);
                // The switch to layout view comes straight from matrix, so this step also checks
                // that the bar comes back after a mode that had none.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer with layout based view is not loaded, " +
                                  "after changing made at run time from matrix view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.Pagination.IsPaginationBarDisaplyed(true), "Fail : Pagination Bar is not displayed on layout based view," +
                                "after changing made at run time from matrix view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.Pagination.IsPageActive(1, 5), "Fail : First page on pagination bar is not active on report viewwe with layout based view.");

                //Highlighted page number on pagination bar on layout based view, when range of the bar changed.
                reportViewerWeb.ReportViewer.CellView.Pagination.ClickOnPageNumber(5);
                reportViewerWeb.WaitUntilSpinnerGone();
                // After clicking page number 5, the spinner is awaited before page 5 is checked.
                // Without that wait, the check could run before the new page has rendered.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.Pagination.IsPageActive(5, 5), "Fail : 5th page on pagination bar is not active on report viewer with layout based view, " +
                                                 "when clicking on 5th page number.");
                //Asserting on Window Title of browser.
                string expectedTitle = "Decisions Studio";
                // The window title is read after a page click and compared with == on strings,
                // which is an exact, case-sensitive match. The same expectedTitle is reused for
                // the second title check further down.
                string actualTitle = homePage.WindowTitle();
                FrameworkUnitTestAssertion.Assert(actualTitle == expectedTitle, "Fail: Browser window title does not matched. Expected is '" + expectedTitle + "' and actual is '" + actualTitle + "'.");

                //Back to data view in Grid Mode
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWeb);
                // This is the first switch after a click. Page 5, picked in layout view, is
                // expected to carry over into grid mode.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer with data view is not loaded, after changing " +
                                                  "made at run time from layout based view.");
                // Page 5 is expected here with 20 as the second argument. This is the 20 that
                // follows a mode switch, not the 5 used after a click.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.HasPageActive(5, 20), "Fail : 5th page on pagination bar is not active on report viewer with data view " +
                                                                         "when switching mode from layout based view.");

                //To Text list view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer with text list view is not loaded, " +
                    "after changing made at run time from data view.");
                // Page 5 is then expected to survive two more switches, into text list and rich
                // text. The page chosen in layout view is held no matter which view is shown.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.Pagination.IsPageActive(5, 20), "Fail : 5th page on pagination bar is not active on report viewer " +
                                                                                    "with text list view when switching mode from data view.");

                //To Rich text
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer with rich text view is not loaded," +
                                                " after changing made at run time from text list view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.Pagination.IsPageActive(5, 20), "Fail : 5th page on pagination bar is not active on report viewer " +
                                                                       "with rich text view when switching mode from text list view.");
                //Highlighted page number on pagination bar on rich text view, when range of the bar changed.
                reportViewerWeb.ReportViewer.BlurbView.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                reportViewerWeb.ReportViewer.WaitUntilSpinnerGone();
                // Next moves from page 5 to page 6. The check uses 5 again because it comes right
                // after a click in the same view.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.Pagination.IsPageActive(6, 5), "Fail : 6th page on pagination bar is not active on report viewer with rich text view, " +
                    "when clicking on next button.");
                //Asserting on Window Title of browser.
                actualTitle = homePage.WindowTitle();
                FrameworkUnitTestAssertion.Assert(actualTitle == expectedTitle, "Fail: Browser window title does not matched. Expected is '" + expectedTitle + "' and actual is '" + actualTitle + "'.");

                //To Data list view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer with data view is not loaded, after changing made " +
                                                "at run time from rich text view.");
                // Page 6, chosen in rich text view, is now expected in grid mode. The following
                // switches to layout view and then text list expect page 6 as well.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.HasPageActive(6, 20), "Fail : 6th page on pagination bar is not active on report viewer with data view " +
                                                                         "when switching mode from rich text view.");

                //To Layout based view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer with layout based view is not loaded, after changing made " +
                                                "at run time from rich text view.");
                // The expected page number here is 6, as in the grid check just before it.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.Pagination.IsPageActive(6, 20), "Fail : 5th page on pagination bar is not active on " +
                                                    "report viewer with layout based view when switching mode from rich text view.");

                //To Text List view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer with text list view is not loaded, after changing " +
                    "made at run time from layout based view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.Pagination.IsPageActive(6, 20), "Fail : 6th page on pagination bar is not active on " +
                                                  "report viewer with text list view when switching mode from layout based view.");

                //Highlighted page number on pagination bar on text list view, when range of the bar changed.
                reportViewerWeb.ReportViewer.TextView.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                reportViewerWeb.ReportViewer.WaitUntilSpinnerGone();
                // After the Last button, page 11 is expected. The report behind this page must
                // therefore produce exactly 11 pages for this assert to hold.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.TextView.Pagination.IsPageActive(11, 5), "Fail : 11th page on pagination bar is not active on report viewer with text list view, " +
                                                "when clicking on last button.");


                //Back To Layout based view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer with layout based view is not loaded, after changing made " +
                                                "at run time from text list view.");
                // The final round switches through layout, rich text and grid. Each mode expects
                // page 11 with the post-switch argument 20.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.CellView.Pagination.IsPageActive(11, 20), "Fail : 11th page on pagination bar is not active on " +
                                                    "report viewer with layout based view when switching mode from text list view.");

                //To rich text view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer with rich text view is not loaded, after changing " +
                    "made at run time from layout based view.");
                // Page 11 is expected in rich text view after the switch from layout view.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.BlurbView.Pagination.IsPageActive(11, 20), "Fail : 11th page on pagination bar is not active on " +
                                  "report viewer with rich text view when switching mode from layout based view.");

                //To Grid view 
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWeb);
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer with data view is not loaded, after changing " +
                                                "made at run time from rich text view.");
                // The test ends in grid mode, checking the last page through the ReportViewer's
                // own HasPageActive rather than a view's Pagination object.
                FrameworkUnitTestAssertion.Assert(reportViewerWeb.ReportViewer.HasPageActive(11, 20), "Fail : 11th page on pagination bar is not active on report viewer with data view when switching mode from " +
                                                                              "rich text view.");
            }));
        }
    }
}
