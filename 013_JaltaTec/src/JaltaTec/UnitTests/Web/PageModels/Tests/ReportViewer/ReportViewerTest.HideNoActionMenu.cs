/*
 * NUnit UI test, in one part of the ReportViewerTest fixture, that compares two report viewer
 * parts on the same portal page by how they react to a right-click on a row. Each part is switched
 * to grid view and checked to show the same two rows, "Adam" and "Brian" in the First Name column.
 * Then the "Adam" row is context-clicked. The first part must show no action menu. The second must
 * show a menu holding a "No Actions." entry. All page objects are built from the driver that
 * WebTestRunner passes to the lambda.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        [Test]
        public void HideNoActionMenuPropertyTest()
        {
            // The lambda gets the Selenium driver, and every page model below is built on it.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "0161950c-9fb6-11eb-9d14-902b34b3f4ae", "TestPage");
                // Wait for the portal spinner before looking up components, so the lookup by ID
                // runs against the loaded page.
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPartWithHideNoActionMenuProperty = homePage.GetComponentByID<ReportViewerPart>("3606b0dc-aa00-45ae-8645-a4b766be102b");
                // Setting the view mode switches the viewer to grid, and the spinner wait that
                // follows keeps the grid checks from running mid-reload.
                reportViewerPartWithHideNoActionMenuProperty.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartWithHideNoActionMenuProperty.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithHideNoActionMenuProperty.ReportViewer.GridView.IsViewLoaded(), "Fail: Not loaded with grid view on report viewer which has Hide No Action Menu property as True.");
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithHideNoActionMenuProperty.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: Data row count does not match on report viewer which has Hide No Action Menu property as False.");
                // Row data is checked before the context click so that a missing menu can't come
                // from a missing "Adam" row.
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithHideNoActionMenuProperty.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("First Name", 0, new string[] { "Adam", "Brian" }, false, true), "Fail: 'FirstName' column does not have expected row values on report viewer which has Hide No Action Menu property as False.");
                reportViewerPartWithHideNoActionMenuProperty.ReportViewer.GridView.ContextClickOnEntity("Adam");
                // The context menu is built from the driver after the click, not from the part, so
                // it reads whatever menu the page now shows.
                ContextMenu noActionContextMenu = new ContextMenu(driver);
                // This passes only if the menu stays absent within the given wait, which is the
                // whole point of the first part.
                FrameworkUnitTestAssertion.Assert(noActionContextMenu.IsActionMenuNotDisplayed(5), "Fail: Action menu is displayed after context clicking on row containing text as 'Adam', when report viewer has 'Hide No Action Menu' property as True.");

                // The second part holds the same data, so the menu is the only thing expected to
                // differ.
                ReportViewerPart reportViewerPartWithoutHideNoActionMenuProperty = homePage.GetComponentByID<ReportViewerPart>("0e2714cf-1330-4eaf-ac0b-4f1504d4af43");
                reportViewerPartWithoutHideNoActionMenuProperty.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartWithoutHideNoActionMenuProperty.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithoutHideNoActionMenuProperty.ReportViewer.GridView.IsViewLoaded(), "Fail: Not loaded with grid view on report viewer which has Hide No Action Menu property as False.");
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithoutHideNoActionMenuProperty.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: Data row count does not match on report viewer which has Hide No Action Menu property as False.");
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithoutHideNoActionMenuProperty.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("First Name", 0, new string[] { "Adam", "Brian" }, false, true), "Fail: 'FirstName' column does not have expected row values on report viewer which has Hide No Action Menu property as False.");
                reportViewerPartWithoutHideNoActionMenuProperty.ReportViewer.GridView.ContextClickOnEntity("Adam");
                ContextMenu actionContextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionContextMenu.IsVisibleWithWait(10), "Fail: Action menu is not displayed after context clicking on row containing text as 'Adam', when report viewer has 'Hide No Action Menu' property as False.");
                // When the menu shows, it must contain the "No Actions." placeholder entry.
                FrameworkUnitTestAssertion.Assert(actionContextMenu.HasActionPresent("No Actions.", 5), "Fail: 'No Actions.' text is not displayed on action menu, after context clicking on row when the structure is created with the visibility rule to show no actions.");
            }, null, false);
        }
    }
}
