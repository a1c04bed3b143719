/*
 * Browser-driven tests for the assignments part of a portal page, with both tests working against
 * one fixed folder id. BasicTest starts two flows that create assignments in that folder and opens
 * the page. It checks the names and assignees under the current and all views. It then marks one
 * assignment completed through the ORM and reloads, expecting it under all but not under current.
 * Finally it deletes every assignment in the folder and reloads, expecting both views to be empty.
 * BasicPropertyTest reads seven differently configured instances of the part and checks their part
 * type, help message, visibility, enablement, title bar and CSS styling. Both tests end with a
 * finally block that deletes all assignments in the folder, whatever the outcome.
 */
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Folders;
using Decisions.UnitTests;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Folders
{
    using Assignment = TorveNor.ServiceLayer.Services.Assignments.Assignment;

    /// <summary>
    /// Runs under the "Page Controls" category; the two tests share no fields other than the folder
    /// constant, and each one builds its own page objects and cleanup.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class AssignmentsSilverPartTest : BaseUnitTest
    {
        /// <summary>
        /// Folder id used three ways: to open the page in HomePage, as the filter for the ORM
        /// fetch, and as the filter for the ORM deletes. Every cleanup removes all assignments
        /// whose entity_folder_id equals this value, not only the ones a test created.
        /// </summary>
        private const string CURRENT_FOLDER = "e2f64d8a-fa26-11e9-97d2-902b34399dbf";

        /// <summary>
        /// Walks the part through three states of the same data: freshly created, one item
        /// completed, and everything deleted. A reload follows each state change so the part
        /// re-queries.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All browser work runs inside this lambda with the driver that RunTest hands in, and
            // the cleanup in finally runs inside it too.
            WebTestRunner.RunTest((driver) =>
            {
                // start a flow which has one completed assignment assigned to current user and other not completed assignment assigned to other user
                var flowResult1 = FlowEngine.Start("4459be42-fa45-11e9-97d3-902b34399dbf", null);

                // Its to wait till flows complete, else test might delete assignment creating in flow due to the clean up in finally.
                var flowResult2 = FlowEngine.StartSyncFlow("53c630e3-fa45-11e9-97d3-902b34399dbf", null);

                // Created before the try so the same ORM instance serves the fetch and store in
                // the middle of the test and the delete in finally.
                ORM<Assignment> assignment = new ORM<Assignment>();
                // Any assertion that throws still reaches the finally delete, so a failed run
                // leaves no assignments in the folder for the next test.
                try
                {
                    // load home page
                    var homePage = new HomePage(driver, CURRENT_FOLDER, "BasicPropertyTestPage");
                    // Reading components before the spinner clears could find the part before its
                    // content is rendered.
                    homePage.WaitForPortalSpinner();

                    // testing initial Basic Property on assignments part
                    var assignmentsPart = homePage.GetComponentByID<AssignmentsSilverPart>("5894cbd1-05d7-4ba1-b30d-c08e7cf06abe");

                    // Checked first because every later lookup goes through this part object.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.IsLoaded, $"Fail: AssignmentsSilverPart is not loaded on the page.");

                    // validate if current assignment is present under current with correct name
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Second Assignment", 20), $"Fail: 'Second Assignment' assignment is not displayed under current on AssignmentsSilverPart");
                    // The first lookups after the initial load pass 20 to HasAssignment, while
                    // lookups later in the test pass 5.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("First Assignment", 20), $"Fail: 'First Assignment' assignment is not displayed under current on AssignmentsSilverPart");
                    // Checks the assignee shown for the row with this name against the expected
                    // account.
                    assignmentsPart.AssertAssignmentAssignedTo("First Assignment", "admin@company.example", $"Fail: Not getting correct name to which 'First Assignment' assignment is assigned under current on AssignmentsSilverPart", 10);
                    // The row assigned to the other account must also appear in the current view,
                    // next to the rows assigned to the first account.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Assigned To Designer", 5), $"Fail: 'Assigned To Designer' assignment is not displayed under current on AssignmentsSilverPart");
                    // The row assigned to the other account must show that account as its
                    // assignee, not the first one.
                    assignmentsPart.AssertAssignmentAssignedTo("Assigned To Designer", "designer@company.example", $"Fail: Not getting correct name to which 'Assigned To Designer' assignment is assigned under current on AssignmentsSilverPart", 10);

                    // validate if current assignment is present on all link with correct name
                    assignmentsPart.ClickOnAllLink();
                    // After switching to the all view, the same three assignments are expected
                    // again, so the current and all views agree while nothing is completed.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Second Assignment", 5), $"Fail: 'Second Assignment' assignment is not displayed under all on AssignmentsSilverPart");
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("First Assignment", 5), $"Fail: 'First Assignment' assignment is not displayed under all on AssignmentsSilverPart");
                    // The assignee check is repeated in this view because the all view draws its
                    // rows separately from the current view.
                    assignmentsPart.AssertAssignmentAssignedTo("First Assignment", "admin@company.example", $"Fail: Not getting correct name to which 'First Assignment' assignment is assigned under all on AssignmentsSilverPart", 10);
                    // The row for the other account is expected in the all view as well.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Assigned To Designer", 5), $"Fail: 'Assigned To Designer' assignment is not displayed under all on AssignmentsSilverPart");
                    // Its assignee must read the same in this view as it did under current.
                    assignmentsPart.AssertAssignmentAssignedTo("Assigned To Designer", "designer@company.example", $"Fail: Not getting correct name to which 'Assigned To Designer' assignment is assigned under all on AssignmentsSilverPart", 10);

                    // marking 'First Assignment' completed and rechecking that it does not show up on current anymore, but still shows on all
                    // this will mimic situation where after completing assignment assigned to this user, this assigment does not show up on current anymore
                    var currentFolderAssignments = assignment.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER) }, false, false);
                    // Picks the row by EntityName among the assignments fetched for the folder. If
                    // none matches, FirstOrDefault returns null and the next line throws, which
                    // fails the test and still runs the finally cleanup.
                    var firstAssignment = currentFolderAssignments.FirstOrDefault(i => i.EntityName == "First Assignment");
                    // Only the Completed flag changes; the record keeps its name and assignee,
                    // which the checks under all rely on after the reload.
                    firstAssignment.Completed = true;
                    // The change is written straight to storage, so the open page does not show it
                    // until the browser refresh below.
                    assignment.Store(firstAssignment);

                    // reload page to redo querries
                    homePage.RefreshBrowser();
                    // Waits up to ten seconds for the reloaded portal before the part is looked up
                    // again.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // Rebuilt without folder and page arguments because the refresh leaves the
                    // browser on the same page. Elements found before the refresh belong to the
                    // old document, so the page object and the part are looked up again.
                    homePage = new HomePage(driver);
                    // Same component id as before the refresh, fetched from the new page object.
                    assignmentsPart = homePage.GetComponentByID<AssignmentsSilverPart>("5894cbd1-05d7-4ba1-b30d-c08e7cf06abe");

                    // validate its not present on current, but still present on all
                    FrameworkUnitTestAssertion.Assert(!assignmentsPart.HasAssignment("First Assignment", 5), $"Fail: completed 'First Assignment' assignment is still displayed under current on AssignmentsSilverPart");
                    // These checks run without clicking a link, so they rely on the reloaded part
                    // opening in the current view.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Second Assignment", 5), $"Fail: 'Second Assignment' assignment is not displayed under current on AssignmentsSilverPart");
                    // The row assigned to the other account was not touched, so it is expected to
                    // remain under current.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Assigned To Designer", 5), $"Fail: 'Assigned To Designer' assignment is not displayed under current on AssignmentsSilverPart");

                    // Switches to the all view, which is expected to list completed assignments as
                    // well.
                    assignmentsPart.ClickOnAllLink();
                    // The untouched row is expected under all, as it was before the change.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Second Assignment", 5), $"Fail: 'Second Assignment' assignment is not displayed under all on AssignmentsSilverPart");
                    // The completed assignment is expected under all; this is the only view where
                    // it should still appear.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("First Assignment", 5), $"Fail: 'First Assignment' assignment is not displayed after completing it under all on AssignmentsSilverPart");
                    // Completing the assignment must not change the assignee shown for it.
                    assignmentsPart.AssertAssignmentAssignedTo("First Assignment", "admin@company.example", $"Fail: Not getting correct name to which 'First Assignment' assignment is assigned under all on AssignmentsSilverPart", 10);
                    // The row for the other account is expected under all as well.
                    FrameworkUnitTestAssertion.Assert(assignmentsPart.HasAssignment("Assigned To Designer", 5), $"Fail: 'Assigned To Designer' assignment is not displayed under all on AssignmentsSilverPart");
                    // Its assignee is checked again after the reload.
                    assignmentsPart.AssertAssignmentAssignedTo("Assigned To Designer", "designer@company.example", $"Fail: Not getting correct name to which 'Assigned To Designer' assignment is assigned under all on AssignmentsSilverPart", 10);

                    // deleting all assignment, Since its not allowed to delete from portal, so using ORM
                    assignment.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));

                    // reload page to redo querries
                    homePage.RefreshBrowser();
                    // Same reload sequence as after the completion: refresh, wait, then rebuild
                    // the page object and the part.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // A fresh page object is needed for the same stale-document reason as the
                    // earlier reload.
                    homePage = new HomePage(driver);
                    // The part is found again by the same component id.
                    assignmentsPart = homePage.GetComponentByID<AssignmentsSilverPart>("5894cbd1-05d7-4ba1-b30d-c08e7cf06abe");

                    // validate that items are completely removed from current
                    FrameworkUnitTestAssertion.Assert(!assignmentsPart.HasAssignment("First Assignment", 5), $"Fail: completed 'First Assignment' assignment is still displayed under current on AssignmentsSilverPart" +
                        "after deleting all assignment");
                    // Negated checks: HasAssignment must return false, because the ORM delete
                    // removed every record in the folder.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPart.HasAssignment("Second Assignment", 5), $"Fail: 'Second Assignment' assignment is not still displayed under current on AssignmentsSilverPart" +
                        "after deleting all assignment");
                    // Covers the row assigned to the other account, which the delete removes along
                    // with the first account's rows.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPart.HasAssignment("Assigned To Designer", 5), $"Fail: 'Assigned To Designer' assignment is still not displayed under current on AssignmentsSilverPart" +
                        "after deleting all assignment");

                    // validate that items are completely removed from all after deleting
                    assignmentsPart.ClickOnAllLink();
                    // The all view must also be empty, showing that the deleted records are gone
                    // and not just filtered out.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPart.HasAssignment("Second Assignment", 5), $"Fail: 'Second Assignment' assignment is still displayed under all on AssignmentsSilverPart after deleting all assignment");
                    // The completed row, which was still listed under all before the delete, must
                    // now be gone too.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPart.HasAssignment("First Assignment", 5), $"Fail: 'First Assignment' assignment is still displayed after completing it under all on AssignmentsSilverPart" +
                        "after deleting all assignment");
                    // The last negated check covers the other account's row in the all view.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPart.HasAssignment("Assigned To Designer", 5), $"Fail: 'Assigned To Designer' assignment is still displayed under all on AssignmentsSilverPart" +
                        "after deleting all assignment");
                }
                finally
                {
                    // clean up all created assignments
                    assignment.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));
                }
            });
        }

        /// <summary>
        /// Checks only the configuration of the parts; no assignment is changed while the test
        /// runs.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // Unlike BasicTest, only the synchronous flow is started here, before the try, so its
            // assignments exist before cleanup can run.
            WebTestRunner.RunTest((driver) =>
            {
                // Its to wait till flows complete, else test might delete assignment creating in flow due to the clean up in finally.
                var flowResult2 = FlowEngine.StartSyncFlow("53c630e3-fa45-11e9-97d3-902b34399dbf", null);

                // Cleanup runs whether or not a property assertion fails.
                try
                {
                    // load home page
                    var homePage = new HomePage(driver, CURRENT_FOLDER, "BasicPropertyTestPage");
                    // Waits up to ten seconds, where BasicTest's first load calls
                    // WaitForPortalSpinner with no argument.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // basic property
                    var assignmentsPartAsBaseContent = homePage.GetComponentByID<AssignmentsSilverPart>("5894cbd1-05d7-4ba1-b30d-c08e7cf06abe");
                    // Each id picks one instance of the part on the same page, and each instance
                    // is set up with different properties; the variable names tell which property
                    // each one covers.
                    var assignmentsPartAsContainer = homePage.GetComponentByID<AssignmentsSilverPart>("ccb35277-9363-444f-a563-b764e79084e6");
                    var assignmentsPartInitiallyDisable = homePage.GetComponentByID<AssignmentsSilverPart>("1c47536a-431e-4280-bf85-f133c9388250");
                    var assignmentsPartInitiallyHidden = homePage.GetComponentByID<AssignmentsSilverPart>("b40692b6-fee3-4993-bdb7-5ef7a0a4d40f");
                    var assignmentsPartWithChromolessType = homePage.GetComponentByID<AssignmentsSilverPart>("13bbf49b-1697-46f1-b5e6-b2eb8eae4251");
                    var assignmentsPartWithHiddenTitleBar = homePage.GetComponentByID<AssignmentsSilverPart>("5193c14d-d0d4-4bd8-b2eb-31531db16a6d");
                    var assignmentsPartWithMiscellaneousProperties = homePage.GetComponentByID<AssignmentsSilverPart>("790aef0b-86b6-4474-89ee-f19325fa96f4");

                    // testing part type of AssignmentsSilverPart
                    FrameworkUnitTestAssertion.Assert(assignmentsPartAsBaseContent.IsPartTypeMatching("BaseContent"), $"Fail: Part type is not matched with Expected Part type for assignmentsPartAsBaseContent");
                    // Part type is checked for four instances; the hidden, hidden-title-bar and
                    // miscellaneous instances get no type check.
                    FrameworkUnitTestAssertion.Assert(assignmentsPartAsContainer.IsPartTypeMatching("Container"), $"Fail: Part type is not matched with Expected Part type for assignmentsPartAsContainer");
                    // The instance named for initial disabling is expected to report the part type
                    // "Child".
                    FrameworkUnitTestAssertion.Assert(assignmentsPartInitiallyDisable.IsPartTypeMatching("Child"), $"Fail: Part type is not matched with Expected Part type for assignmentsPartInitiallyDisable");
                    // The Chromeless type is checked on its own instance.
                    FrameworkUnitTestAssertion.Assert(assignmentsPartWithChromolessType.IsPartTypeMatching("Chromeless"), $"Fail: Part type is not matched with Expected Part type for assignmentsPartWithChromolessType");

                    // testing help message
                    FrameworkUnitTestAssertion.Assert(assignmentsPartInitiallyDisable.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on assignmentsPartAsBaseContent. Expected '{WebTestConstants.HelpMessage}' and actual is '{assignmentsPartInitiallyDisable.HelpMessage}'");

                    // testing properties
                    // 1) Initial Visibility
                    FrameworkUnitTestAssertion.Assert(assignmentsPartAsBaseContent.IsVisible, $"Fail: assignmentsPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                    // Negated: the instance configured as not initially visible must report
                    // IsVisible as false.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPartInitiallyHidden.IsVisible, $"Fail: assignmentsPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                    // 2) Initial Enable
                    FrameworkUnitTestAssertion.Assert(assignmentsPartAsContainer.IsEnable, $"Fail: assignmentsPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                    // Negated: the instance configured as not initially enabled must report
                    // IsEnable as false.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPartInitiallyDisable.IsEnable, $"Fail: assignmentsPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                    // 3) Use Small TitleBar
                    FrameworkUnitTestAssertion.Assert(assignmentsPartAsBaseContent.Header.IsTitleBarSmall, $"Fail: assignmentsPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                    // Title bar size is checked twice, once through the IsTitleBarSmall flag and
                    // once through the style assertion, for both the small and the large case.
                    assignmentsPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                    // The container instance is the large title bar case, so the flag must be
                    // false.
                    FrameworkUnitTestAssertion.Assert(!assignmentsPartAsContainer.Header.IsTitleBarSmall, $"Fail: assignmentsPartAsContainer does not obey 'Use Small TitleBar' property as false");
                    // The style assertion for the container instance expects the large style.
                    assignmentsPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                    // 4) Hide TitleBar
                    FrameworkUnitTestAssertion.Assert(!assignmentsPartInitiallyDisable.Header.IsTitleBarHidden, $"Fail: TitleBar on assignmentsPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                    // The disabled instance serves as the visible title bar case, and this
                    // instance as the hidden one.
                    FrameworkUnitTestAssertion.Assert(assignmentsPartWithHiddenTitleBar.Header.IsTitleBarHidden, $"Fail: TitleBar on assignmentsPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");              

                    // 5) Styling via CSS class
                    assignmentsPartWithMiscellaneousProperties.AssertStyle("background-color", "rgba(173, 216, 230, 1)", "Fail: Given background-color via CSS class is not applied on assignmentsPart.");
                    // Expected values are compared as strings, so they must match the browser's
                    // reported form, such as the rgba notation used for colors.
                    assignmentsPartWithMiscellaneousProperties.AssertStyle("border-style", "solid", "Fail: Given border-style via CSS class is not applied on assignmentsPart");
                    // Border color is checked on the same instance that carries the CSS class.
                    assignmentsPartWithMiscellaneousProperties.AssertStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Given border-color via CSS class is not applied on assignmentsPart");
                    // Border width is expected in pixel form.
                    assignmentsPartWithMiscellaneousProperties.AssertStyle("border-width", "2px", "Fail: Given border-width via CSS class is not applied on assignmentsPart");
                    // Text color is the last style checked on this instance.
                    assignmentsPartWithMiscellaneousProperties.AssertStyle("color", "rgba(255, 0, 0, 1)", "Fail: Given color via CSS class is not applied on assignmentsPart");
                }
                finally
                {
                    // clean up all created assignments
                    var assignment = new ORM<Assignment>();
                    // The ORM is created inside finally here, and it deletes every assignment in
                    // the shared folder, the same as in BasicTest.
                    assignment.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));
                }
            });
        }
    }
}
