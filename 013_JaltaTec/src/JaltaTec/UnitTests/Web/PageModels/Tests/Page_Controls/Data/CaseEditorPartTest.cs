/*
 * Uses WebTestRunner to drive a browser through the Case Editor part. BasicTest opens one page and
 * works on a single editor. It checks that states, activities, structure members and another
 * entity are shown, then opens the add-activity menu, adds a state, names it, and finally picks
 * Delete from that state's menu. Several steps depend on the ones before them: the context menu
 * checks need the add-activity click first, and the new state is named by its position string
 * before being found by title. PropertyTest opens a second page and checks enabled, visible, title
 * bar, part type and help text settings across six differently set up editor instances.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Action;



namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data
{
    /// <summary>
    /// Unittest for the Case Editor
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    class CaseEditorPartTest :BaseUnitTest
    {

        /// <summary>
        /// Folder resource ID that BasicTest opens; its "Case Editor" page holds the editor under
        /// test.
        /// </summary>
        private const string CaseEditorPart_FOLDER_ID = "aee652d9-0908-11e9-a38f-902b34bb47a3";
        /// <summary>
        /// BasicTest works on one editor instance, and each step below builds on what the step
        /// before it left on screen.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage page = new HomePage(driver, CaseEditorPart_FOLDER_ID, "Case Editor");
                // The spinner wait here is given an explicit five-second TimeSpan, unlike the
                // parameterless wait used in the App Store tests.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                var caseEditorPart = page.GetComponentByID<CaseEditorPart>("e689e7ca-b725-481e-be4c-de3a1bc501fb");

                // Assertion about the loading of the Case Editor
                FrameworkUnitTestAssertion.Assert(caseEditorPart.IsLoaded, "Fail: Case editor part is not loaded on the page.");

                //Assertion to check the display of 'Started' State
                var isStartedStateDispayed = caseEditorPart.IsStateDisplayed("Started");
                // Each state is checked for display before its activities are inspected or its
                // links are clicked.
                FrameworkUnitTestAssertion.Assert(isStartedStateDispayed, "Fail: 'Started' State is not Displayed.");

                //Assertion for added activity in the Started state
                FrameworkUnitTestAssertion.Assert(caseEditorPart.HasStateActivityPresent("Started", "ShowEntityDetails"), "Fail: Added Activity in 'Started' State is not Displayed.");
                
                //Add Action to started state
                caseEditorPart.ClickOnAddActivity("Started");

                //All other Assert of the ActionMenu test addresed in ActionMenuTest
                FrameworkUnitTestAssertion.Assert(caseEditorPart.IsContextMenuDisplayed(), " Popup-layer, Context Menu is not visible");
                // Both "User Action" and "Trigger Flow" are expected in the menu; its other
                // entries are not checked here.
                FrameworkUnitTestAssertion.Assert(caseEditorPart.HasActionPresent("User Action"), "Action menu displayed but does not contain Trigger Flow action ");
                FrameworkUnitTestAssertion.Assert(caseEditorPart.HasActionPresent("Trigger Flow"), "Action menu displayed but does not contain Trigger Flow action ");

                //Assertion to check the display of 'Completed' State
                var isCompletedStateDispayed = caseEditorPart.IsStateDisplayed("Completed");
                FrameworkUnitTestAssertion.Assert(isCompletedStateDispayed, "Fail: 'Completed' State is not Displayed.");

                //Assertion for added activity in the Start state
                FrameworkUnitTestAssertion.Assert(caseEditorPart.HasStateActivityPresent("Completed", "CompletedStateTestFlow"), "Fail: Added Activity in 'Completed' State is not Displayed.");
                // Clicking the add-state link on Completed is followed by a lookup of the newly
                // added state by the string "3".
                caseEditorPart.ClickOnAddStateLink("Completed");

                // Assertion For next State Creation
                var isNewStateDisplayed = caseEditorPart.IsAddedStateDisplayed("3");
                FrameworkUnitTestAssertion.Assert(isNewStateDisplayed, "Fail: After click on the Add State Link in 'In Testing' State, new Added state Dialog is not Displayed.");

                var isInTestingStateDispayed = caseEditorPart.IsStateDisplayed("In Testing");
                // After a state is added, the existing "In Testing" state must still be shown.
                FrameworkUnitTestAssertion.Assert(isInTestingStateDispayed, "Fail: 'In Testing' State is not Displayed.");

                var isAgeStructMemberDisplayed = caseEditorPart.IsStructureMemeberDisplayed("Age");
                // Age and Name are two members of the case data structure, and each is checked on
                // its own.
                FrameworkUnitTestAssertion.Assert(isAgeStructMemberDisplayed, "Fail: Case Data Structure property is not displayed.");

                var isNameStructMemberDisplayed = caseEditorPart.IsStructureMemeberDisplayed("Name");
                FrameworkUnitTestAssertion.Assert(isNameStructMemberDisplayed, "Fail: Case Data Structure property is not displayed.");

                //Assertion to check the display of 'ShowEntityForm' Other entity
                FrameworkUnitTestAssertion.Assert(caseEditorPart.IsOtherEntityDisplayed("ShowEntityForm"), "Fail: Other Entity Form is not displayed.");

                //Add State Dialog
                caseEditorPart.ClickOnAddState();

                // Set name to the Newly created State
                caseEditorPart.SetTitleOfState("4", "TestStage");
                // The state made by ClickOnAddState is renamed through its position string "4" and
                // then found by its new title, so the rename is proven by the lookup.
                var isNewlyCreatedStateDisplayed = caseEditorPart.IsStateDisplayed("TestStage");
                FrameworkUnitTestAssertion.Assert(isNewlyCreatedStateDisplayed, "Fail: TestStage State is not displayed.");

                //Delete Newly created State
                caseEditorPart.ClickOnDownArrowOfState("TestStage");

                //Open Action Menu 
                var ActionMenu = new ContextMenu(driver);

                // Both the visibility check and the Delete lookup take 5 as an argument before
                // Delete is clicked.
                FrameworkUnitTestAssertion.Assert(ActionMenu.IsVisibleWithWait(5), "Action Menu is not visible");

                // Check Delete option in Action Menu.
                FrameworkUnitTestAssertion.Assert(ActionMenu.HasActionPresent("Delete", 5), "Action menu displayed but does not contain Delete action ");
                // Choosing Delete removes the state added earlier in this test.
                ActionMenu.ClickOnAction("Delete");

            });
        }

        [Test]
        public void PropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {

                // Opens a different folder and page from BasicTest, where six editor instances are
                // each set up with different property values.
                HomePage page = new HomePage(driver, "2c875738-0908-11e9-a38f-902b34bb47a3", "BasicTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Assert that Initially Enabled and Initially Visible
                var InitiallyEnableCaseEditor = page.GetComponentByID<CaseEditorPart>("3b520397-80dd-4d36-a676-b48e2e49b372");
                var InitiallyVisibleCaseEditor = page.GetComponentByID<CaseEditorPart>("40b25ce7-7d2a-490c-a2dc-0bdbcaf347eb");
                var TitleBarHiddenCaseEditor = page.GetComponentByID<CaseEditorPart>("59e57cd7-18e0-4744-b74c-bed2dccf29e1");
                var ChromelessCaseEditor = page.GetComponentByID<CaseEditorPart>("c6f8ff06-b3b9-40b8-9322-4326c9764de3");
                var InitiallyNotVisibleCaseEditor = page.GetComponentByID<CaseEditorPart>("72d5b18b-614c-49da-8b1f-8937bb7108ab");
                // Each assertion below pairs one instance with one expected setting, and one
                // instance can serve several checks: InitiallyVisibleCaseEditor covers visible,
                // small title bar and Container part type.
                var ShowTitleBarCaseEditor = page.GetComponentByID<CaseEditorPart>("264af743-d66f-414e-a293-c11bd83e572d");

                // Enabled state is tested both ways: the TitleBarHidden instance must be disabled
                // and the InitiallyEnable instance enabled.
                FrameworkUnitTestAssertion.Assert(TitleBarHiddenCaseEditor.IsEnable == false, "CaseEditorPart is enable, even after setting 'Initially Enable' property as false");
                FrameworkUnitTestAssertion.Assert(InitiallyEnableCaseEditor.IsEnable, "CaseEditorPart is not enable, even after setting 'Initially Enable' property as true");

                FrameworkUnitTestAssertion.Assert(InitiallyNotVisibleCaseEditor.IsVisible == false, "CaseEditorPart is visible, even after setting 'Initially Visible' property as false");
                // Visibility is likewise checked in both directions on two instances.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleCaseEditor.IsVisible, "Fail: CaseEditorPart is not visible, even after setting 'Initially Visible' property as true");

                FrameworkUnitTestAssertion.Assert(InitiallyVisibleCaseEditor.Header.IsTitleBarSmall, "Fail: CaseEditorPart does not obey 'Use Small TitleBar' property as true");
                // After the IsTitleBarSmall flag is checked, AssertTitleBarStyle confirms the
                // style as well, Small here and Large for InitiallyEnableCaseEditor.
                InitiallyVisibleCaseEditor.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(InitiallyEnableCaseEditor.Header.IsTitleBarSmall == false, "Fail: CaseEditorPart does not obey 'Use Small TitleBar' property as false");
                InitiallyEnableCaseEditor.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                //Assert TitleBar visibility
                FrameworkUnitTestAssertion.Assert(!InitiallyEnableCaseEditor.Header.IsTitleBarHidden, "Fail: TitleBar on CaseEditorPart is not visible, even after passing No to its 'Hide TitleBar' property.");
                // The title bar on the instance fetched as ShowTitleBarCaseEditor must report
                // hidden, while InitiallyEnableCaseEditor's must not.
                FrameworkUnitTestAssertion.Assert(ShowTitleBarCaseEditor.Header.IsTitleBarHidden, "Fail: TitleBar on CaseEditorPart is visible, even after passing Yes to its 'Hide TitleBar' property.");

                //Assert Part Type
                FrameworkUnitTestAssertion.Assert(InitiallyEnableCaseEditor.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for CaseEditorPart");
                // The four part type strings are each checked on a different instance:
                // BaseContent, Container, Child and Chromeless.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleCaseEditor.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for CaseEditorPart");
                FrameworkUnitTestAssertion.Assert(TitleBarHiddenCaseEditor.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for CaseEditorPart");
                FrameworkUnitTestAssertion.Assert(ChromelessCaseEditor.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for CaseEditorPart");

                //Assert help Message
                FrameworkUnitTestAssertion.Assert(InitiallyEnableCaseEditor.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message on the Case Editor does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + InitiallyEnableCaseEditor.HelpMessage + "'");

            });
        }
    }
}
