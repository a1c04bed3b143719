/*
 * Smoke test that opens a portal page in tile view, clicks the "SelectionTest" report cell and
 * checks that the folder tree then shows "Hidden Folder Selection Test" as the selected node.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web
{
    [FrameworkUnitTestCategory("Smoke Test")]
    [TestFixture]
    public class HiddenFolderSelectionWebTest : BaseUnitTest
    {
        [Test]
        public void HiddenFolderSelectionTest()
        {
            // This test uses RunTest, not LoginUserAndRunTest.
            WebTestRunner.RunTest(driver =>
            {
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                HomePage portal1 = new HomePage(driver, "626d96be-50b6-11e5-9c6a-902b34cef3f9", "Tiles");
                portal1.WaitForPortalSpinner(TimeSpan.FromSeconds(20));

                // The lookup matches the cell whose content is "SelectionTest" inside the report
                // grid.
                var selectionTestReportCell = WebElementHelper.GetElementFilterByContent(waitableDriver, ".reportViewerData .dp-report-grid-viewer__cell", "SelectionTest", false);
                FrameworkUnitTestAssertion.AssertNotNull(selectionTestReportCell, "Unable to find hidden folder on Hidden Folder Selection Test folder.");
                selectionTestReportCell.Click();

                // After the click, the test waits on the spinner again before reading the folder
                // tree.
                portal1.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.Assert(portal1.LeftPanel.FolderTree.IsNodeVisible("Hidden Folder Selection Test"), "Fail: 'Hidden Folder Selection Test' does not found in the folder tree.");
                // SelectedNode is compared by exact text, so any change to the folder's name fails
                // this check.
                FrameworkUnitTestAssertion.Assert(portal1.LeftPanel.FolderTree.SelectedNode == "Hidden Folder Selection Test", "Fail: 'Hidden Folder Selection Test' is not selected folder.");
            });
        }
    }
}
