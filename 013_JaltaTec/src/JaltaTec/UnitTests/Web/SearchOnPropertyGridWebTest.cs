/*
 * Smoke tests of the search box in the property grid of settings dialogs. Each test calls
 * ExecuteActionForSetting, which opens a settings row from the SETTINGS_SYSTEM_FOLDER home page,
 * runs its action and wraps the dialog that opens. The tests then type into the dialog's search
 * box, collapse nodes or clear the search. They check which category nodes are present, how many
 * editors show under a node, whether the node is collapsed or expanded, and the node's header
 * title. Paths are written in brackets, and a comma separates a category from an editor beneath
 * it, as in "[Importing,ApproveImport]". All tests run against the settings data on the server,
 * and one test changes a value and then sets it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web
{
    [TestFixture]
    [FrameworkUnitTestCategory("Smoke Test", "Property Grid Test")]
    public class SearchOnPropertyGridWebTest : BaseUnitTest
    {
        /// <summary>
        /// Searching for a category name is expected to show the category node together with its
        /// children, not only the node whose title matches.
        /// </summary>
        [Test]
        public void CheckSearchingCategoryNodeDisplaysAllChildNode()
        {
            WebTestRunner.RunTest(driver =>
            {
                PropertyGridDialog propertyGrid = ExecuteActionForSetting(driver, "Designer Studio Settings", "Edit Designer Settings", "Edit");

                // Search on Edit window
                propertyGrid.Search.Text = "Importing";

                // Check for category node
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Importing]", 5),
                    "Fail: 'Importing' category node is not displayed on 'Edit Designer Settings' dialog after searching for it.");
                // The path has two parts, so it refers to the ImportAssignmentGroup entry under
                // the Importing category.
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Importing,ImportAssignmentGroup]", 5),
                    "Fail: 'Approve Import By Group' category node is not displayed on 'Edit Designer Settings' dialog after searching for 'Importing'.");

                //Update on Edit window
                var boolEditor = propertyGrid.PropertyGrid.GetEditorByDataPath<BoolEditor>("[Importing,ApproveImport]");
                // After an editor under the search result is changed, the filter must still hide
                // categories that do not match, such as Grid. That check uses HasEditorByPath
                // without a wait, so it reads the grid state at once.
                boolEditor.Value = false;
                FrameworkUnitTestAssertion.Assert(!propertyGrid.PropertyGrid.HasEditorByPath("[Grid]"),
                    "Fail: 'Grid' category node is displayed on 'Edit Designer Settings' dialog after searching for 'Importing'.");

                // Reset to original state
                boolEditor.Value = true;
            });
        }

        /// <summary>
        /// The text "Export" matches more than one category. Studio Settings is expected to show 1
        /// matching editor and Export History Folder Contents 6 matching editors.
        /// </summary>
        [Test]
        public void CheckSearchingTextDisplayMultipleCategoryNodeWithSameText()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Driver object initializing
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                PropertyGridDialog propertyGrid = ExecuteActionForSetting(driver, "Designer Studio Settings", "Edit Designer Settings", "Edit");

                //Search on Edit window
                propertyGrid.Search.Text = "Export";

                //Check for category node
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Studio Settings]", 5),
                    "Fail: 'Studio Settings' category node is not displayed on 'Edit Designer Settings' dialog after searching for 'Export'.");
                // The count covers only the editors left visible by the filter under this node,
                // not every editor the category contains.
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[Studio Settings]", 1,
                    "Fail: Not getting expected count of editors under 'Studio Settings' category node after searching for 'Export'");
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Export History Folder Contents]", 5),
                    "Fail: 'Export History Folder Contents' category node is not displayed on 'Edit Designer Settings' dialog after searching for 'Export'.");
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[Export History Folder Contents]", 6,
                    "Fail: Not getting expected count of editors under 'Export History Folder Contents' category node after searching for 'Export'");
            });
        }

        /// <summary>
        /// The test collapses a node without searching and then searches for it. The count goes
        /// from 9 to 0 after the collapse and must return to 9 after the search, which shows that
        /// the search expands a node that was collapsed.
        /// </summary>
        [Test]
        public void CheckNodeCategoryShouldNotRemainCollapsedAfterSearch()
        {
            WebTestRunner.RunTest(driver =>
            {
                PropertyGridDialog propertyGrid = ExecuteActionForSetting(driver, "Designer Studio Settings", "Edit Designer Settings", "Edit");
                //NOTE: Numbers used are based on Designer Studio Settings currently present there.
                //Check for category node
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[All Designers]", 5),
                    "Fail: 'All Designers' category node is not displayed on 'Edit Designer Settings' dialog.");
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[All Designers]", 9,
                    "Fail: Not getting expected count of editors under 'All Designers' category node.");

                //Collapse category node
                propertyGrid.PropertyGrid.Collapse("[All Designers]");

                //Check for category node state and count of editors after collapsing it
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.IsCategoryNodeCollapsedWithWait("[All Designers]", 5),
                    "Fail: 'All Designers' category node is not collapsed after collapsing it.");
                // A collapsed node reports 0 child editors, which shows that this assertion counts
                // visible editors only.
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[All Designers]", 0,
                    "Fail: Not getting expected count of editors under 'All Designers' category node after collapsing it.");

                //Search on Edit window
                propertyGrid.Search.Text = "All Designers";

                //Check for category node state and count of editors after searching it
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[All Designers]", 5),
                    "Fail: 'All Designers' category node is not displayed on 'Edit Designer Settings' dialog after searching for it.");
                // A result of 9 here means the search expanded the node again. If it had stayed
                // collapsed, the count would still be 0.
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[All Designers]", 9,
                    "Fail: Not getting expected count of editors under 'All Designers' category node after searching for it when it was collapsed.");
            });
        }

        [Test]
        public void CheckChildNodeOfPortalSettingsIsVisible()
        {
            WebTestRunner.RunTest(driver =>
            {
                PropertyGridDialog propertyGrid = ExecuteActionForSetting(driver, "Portal Settings", "Edit Portal Settings", "Edit");

                // Search on Edit window
                propertyGrid.Search.Text = "Hide Search";

                // Check for category node
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Portal Settings]", 5),
                    "Fail: 'Portal Settings' category node is not displayed on 'Edit Portal Settings' dialog after searching for 'Hide Search'.");
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[Portal Settings]", 1,
                    "Fail: Not getting expected count of editors under 'Portal Settings' category node after searching for 'Hide Search'.");
            });
        }

        /// <summary>
        /// This test reverses the order of the previous one. It searches first, collapses the node
        /// while the search is active, and then clears the search. The node must expand again, and
        /// its header must drop the count suffix it showed while collapsed.
        /// </summary>
        [Test]
        public void CheckCollapsedNodeCategoryExpandAfterClearingSearchField()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Driver object initializing
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                PropertyGridDialog propertyGrid = ExecuteActionForSetting(driver, "Designer Studio Settings", "Edit Designer Settings", "Edit");

                //NOTE: Numbers used are based on Designer Studio Settings currently present there.
                //Search on Edit window
                propertyGrid.Search.Text = "All Designers";

                //Check for category node and its count of editors after searching it
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[All Designers]", 5),
                    "Fail: 'All Designers' category node is not displayed on 'Edit Designer Settings' dialog after searching for it.");
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[All Designers]", 9,
                    "Fail: Not getting expected count of editors under 'All Designers' category node.");

                //Collapse category node
                propertyGrid.PropertyGrid.Collapse("[All Designers]");

                //Check for category node state, count of editors after collapsing it and its header title
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.IsCategoryNodeCollapsedWithWait("[All Designers]", 5),
                    "Fail: 'All Designers' category node is not collapsed after collapsing it.");
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[All Designers]", 0,
                    "Fail: Not getting expected count of editors under 'All Designers' category node when its collapsed.");
                // While the node is collapsed, the header is expected to show the number of hidden
                // editors in parentheses. With 9 editors it reads "All Designers (9)".
                propertyGrid.PropertyGrid.AssertCategoryNodeHeaderTitle("[All Designers]", "All Designers (9)",
                    "Not getting expected header title for 'All Designers' category node when it's in collapsed mode");

                //Clear the search
                propertyGrid.Search.Remove();

                //Check for category node state,count of editors and header title after expanding it
                FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.IsCategoryNodeExpanedWithWait("[All Designers]", 5),
                    "Fail: 'All Designers' category node is not expanded after removing the search.");
                // After the search is cleared, the node must be expanded again with all 9 editors
                // showing. The header must go back to the plain title.
                propertyGrid.PropertyGrid.AssertCountOfChildEditorUnderCategoryNode("[All Designers]", 9,
                    "Fail: Not getting expected count of editors under 'All Designers' category node after expanding it by clearing search when it was collapsed.");
                propertyGrid.PropertyGrid.AssertCategoryNodeHeaderTitle("[All Designers]", "All Designers",
                    "Not getting expected header title for 'All Designers' category node after expanding it by clearing search when it was collapsed.");
            });
        }

        /// <summary>
        /// The method opens the settings home page, switches the settings report viewer to grid
        /// view, asserts that the named row exists, runs the given action on that row and waits for
        /// the spinner to clear. It returns a PropertyGridDialog built from that home page and the
        /// title of the dialog the action opens. The caller must pass the title that matches the
        /// chosen setting, for example "Edit Designer Settings" for "Designer Studio Settings".
        /// </summary>
        public static PropertyGridDialog ExecuteActionForSetting(RemoteWebDriver driver, string settingName, string editDialogTitle, string actionName = "Edit")
        {
            var homePage = new HomePage(driver, "SETTINGS_SYSTEM_FOLDER", "Settings");
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
            //Selecting the "Settings" Report Viewer from Home page.
            ReportViewerPart settingReportViewer = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
            settingReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

            // Checking that the row exists first gives a failure message that names the setting,
            // instead of an error raised inside ExecuteActionForRow.
            FrameworkUnitTestAssertion.Assert(settingReportViewer.ReportViewer.GridView.IsRowPresent(settingName, 10), $"Fail: '{settingName}' is not present on report viewer of SETTINGS_SYSTEM_FOLDER.");
            settingReportViewer.ReportViewer.GridView.ExecuteActionForRow(settingName, actionName);
            homePage.WaitUntilSpinnerGone();
            // The dialog is identified by its title, so a wrong editDialogTitle makes the dialog
            // model look for a dialog that is not there.
            return new PropertyGridDialog(homePage, editDialogTitle);
        }
    }
}
