using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Welnotec.Components;
using System;
using System.Drawing;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Flows
{
    using Assignment = TorveNor.ServiceLayer.Services.Assignments.Assignment;

    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class RunAssignmentsSilverPartTest : BaseUnitTest
    {
        #region Fields
        /// <summary>
        /// All tests open pages and create assignments in this one folder. Each finally block
        /// deletes assignments by this folder id, so changing it here moves both the pages used and
        /// the cleanup scope.
        /// </summary>
        private const string CURRENT_FOLDER = "b2753f42-f4b1-11e9-97d1-902b34399dbf";
        #endregion

        #region Tests
        /// <summary>
        /// Checks whether runAssignmentsSilverPartTest control has loaded successfully in grid/form, it's all default sub controls are loaded, fetch on start property works fine,manually calling start method works fine
        ///, refresh,next assignments functionality works fine. 
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The count texts asserted below ("1 of 3", then "2 of 3", then "3 of 3")
                    // depend on the assignments this flow creates before the page is opened.
                    FlowEngine.StartSyncFlow("c63cf327-f4b1-11e9-97d1-902b34399dbf");

                    // 1.  Open application
                    HomePage homePage = new HomePage(driver, CURRENT_FOLDER, "BasicTestPage");
                    // The portal spinner has to be gone before controls are looked up by id, or
                    // the lookup can run against a page that is still loading.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));

                    // The control is found by its component id on the page definition, not by its
                    // position or title. The same id is reused on other test pages for the main
                    // control.
                    RunAssignmentsSilverPart runAssignmentsSilverPart = homePage.GetComponentByID<RunAssignmentsSilverPart>("13b6fc5f-ed8e-4af2-93f8-725d1478720b");

                    // 2. Assert that start button of runAssignmentSilverPart is displayed, when it doesn't have 'Fetch On Start' property set to true.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsStartButtonVisible(10), "Fail: Start button is displayed when passing value as false to its 'Fetch On Start' Property.");

                    // 3. Click on start button
                    runAssignmentsSilverPart.Start();

                    // 4. Assert that Control panel and it's buttons(End,Next,Refresh),count text and report name are visible after clicking on start button
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsControlPanelDisplayed(10), "Fail: Control panel is not displayed after clicking on start button.");
                    // The count text is "current position of total". It starts at 1 on the first
                    // assignment, and the total is the number of assignments found when Start was
                    // clicked.
                    runAssignmentsSilverPart.AssertCountText("1 of 3", "Fail: Not getting expected count text on control panel.");
                    // The report name shown in the control panel names the report that supplies
                    // the assignments. The expected value has to match the one configured on the
                    // control.
                    runAssignmentsSilverPart.AssertReportName("BasicReport", "Fail: Not getting expected report name on control panel.");

                    // 5. When user click on complete assignment widget
                    var completeWidget = runAssignmentsSilverPart.GetComponentByID<SilverButton>("3e93c159-4e7d-4baa-ad43-b75124ced535");

                    // 6. Assert that Complete widget is displayed on assignment form
                    FrameworkUnitTestAssertion.Assert(completeWidget.IsLoaded, "Fail: Button control is not loaded on assignment form.");

                    // 7. Clicking on 'Complete' button, will cause the page to submit, and the real page steps underneath will then be  rendered for the next flow step. Hence we need to execute the below wait method.
                    completeWidget.Click();       
                    
                    // Completing an assignment submits the form, and the next assignment renders
                    // behind a spinner. Reading the count text before this wait could still return
                    // "1 of 3".
                    homePage.WaitUntilSpinnerGone();

                    // 8. Assert that next assignment is getting displayed.
                    runAssignmentsSilverPart.AssertCountText("2 of 3", "Fail: Not getting expected count text on control panel.");

                    // The textbox is looked up only after the second assignment has rendered, so
                    // it points at the form now on screen.
                    var usernameTextbox = runAssignmentsSilverPart.GetComponentByID<SilverTextBox>("d3e2491f-b3db-4f39-9253-8d1d405bdb87");

                    // 9. Assert that complete widget is loaded on assignment form
                    FrameworkUnitTestAssertion.Assert(completeWidget.IsLoaded, "Fail: Button is not loaded on the assignment form.");

                    // 10. Input "admin" in username textbox.
                    usernameTextbox.Text = "admin";
                    // AssertUntilTextMatch waits for the typed value to appear. A single immediate
                    // read could run before the browser has applied the text.
                    usernameTextbox.AssertUntilTextMatch("admin", "Fail: Not getting expected text inside textbox.");

                    // 11.  Verify same behavior on clicking refresh operation.
                    runAssignmentsSilverPart.Refresh();

                    // Refresh re-renders the assignment form, so the textbox is looked up again
                    // instead of reusing the reference taken before the refresh.
                    usernameTextbox = runAssignmentsSilverPart.GetComponentByID<SilverTextBox>("d3e2491f-b3db-4f39-9253-8d1d405bdb87");

                    // The refresh reloads the assignment from its stored state, so the unsaved
                    // "admin" typed earlier is expected to be gone and the box empty.
                    usernameTextbox.AssertUntilTextMatch(string.Empty, "Fail: Not getting expected text inside textbox, after refreshing runAssignmentsSilverPart.");

                    // 12. Clicking on next button
                    runAssignmentsSilverPart.Next();
                    // Next loads another assignment behind a spinner. The count check has to wait
                    // for it to finish.
                    homePage.WaitUntilSpinnerGone();

                    // 13. Assert that the latest assignment is loaded on run the assignment silver part.
                    runAssignmentsSilverPart.AssertCountText("3 of 3", "Fail: Not getting expected count text on control panel.");
                    
                    // Each assignment renders its own form, so the complete button is looked up
                    // again for the third assignment.
                    completeWidget = runAssignmentsSilverPart.GetComponentByID<SilverButton>("3e93c159-4e7d-4baa-ad43-b75124ced535");

                    // Completing the last of the three assignments leaves nothing to page to. That
                    // is why the no-assignment message is expected next, not a new count.
                    completeWidget.Click();
                    homePage.WaitUntilSpinnerGone();

                    // 14. Assert that no assignment message is displayed when completing the last assignment.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsNoAssignmentMessageDisplayed(10), "Fail: No assignment message is not displayed when completing last assignment.");

                    // A full page reload discards the control's current state. The control object
                    // is then fetched again, because the one taken before the reload no longer
                    // describes the page.
                    homePage.TopBar.NavigationBar.RefreshPage();
                    runAssignmentsSilverPart = homePage.GetComponentByID<RunAssignmentsSilverPart>("13b6fc5f-ed8e-4af2-93f8-725d1478720b");

                    // 15. Checks that if we assign assignment to user,then after refresh will it get loaded on run assignment silver part.
                    runAssignmentsSilverPart.Start();

                    // 16. Assert that Control panel and it's buttons(End,Next,Refresh),count text and report name are visible after clicking on start button
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsControlPanelDisplayed(10), "Fail: Control panel is not displayed after clicking on start button.");
                    // After the reload, a single assignment is expected: "1 of 1".
                    runAssignmentsSilverPart.AssertCountText("1 of 1", "Fail: Not getting expected count text on control panel.");
                    // Looked up again because a new assignment form has rendered since the last
                    // lookup.
                    completeWidget = runAssignmentsSilverPart.GetComponentByID<SilverButton>("3e93c159-4e7d-4baa-ad43-b75124ced535");

                    completeWidget.Click();
                    homePage.WaitUntilSpinnerGone();

                    // 17. Assert that no assignment message is displayed when completing the last assignment.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsNoAssignmentMessageDisplayed(10), "Fail: No assignment message is not displayed when completing last assignment.");

                    // The page is reloaded again, so Start below fetches assignments afresh
                    // instead of reusing the list from the previous session.
                    homePage.TopBar.NavigationBar.RefreshPage();
                    runAssignmentsSilverPart = homePage.GetComponentByID<RunAssignmentsSilverPart>("13b6fc5f-ed8e-4af2-93f8-725d1478720b");
                    // With every assignment completed, Start is expected to find nothing and show
                    // the no-assignment message instead of a control panel.
                    runAssignmentsSilverPart.Start();

                    // 18. Assert that at the time of loading run assignmentSilverpart if there is no assignment then it will display no assignment message.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsNoAssignmentMessageDisplayed(10), "Fail: No assignment message is not displayed when no assignment is present.");
                }
                finally
                {
                    ORM<Assignment> deleteAssignments = new ORM<Assignment>();
                    // The delete runs in the finally block so that assignments created by this
                    // test are removed even when an assertion fails. Every test counts assignments
                    // from an empty folder, so leftover rows would shift the "x of y" texts in
                    // later runs.
                    deleteAssignments.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));
                }
            });
        }

        /// <summary>
        /// Checks that runAssignmentSilverPart control obeys all its property which are set directly on controls and not via dataflow are works fine or not.
        /// and help message for no assignment works or not.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {

            WebTestRunner.RunTest((driver) =>
            {

                try
                {
                    // This flow is also started by BehaviourViewAndPartSettingTest and
                    // AssignedToOtherPropertyTest. Each test clears the folder in its finally
                    // block, so no run inherits assignments from another.
                    FlowEngine.Start("e9ca8642-f590-11e9-97d1-902b34399dbf");

                    // 1.  Open application
                    HomePage homePage = new HomePage(driver, CURRENT_FOLDER, "BasicPropertyTestPage");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    RunAssignmentsSilverPart runAssignmentsSilverPart = homePage.GetComponentByID<RunAssignmentsSilverPart>("13b6fc5f-ed8e-4af2-93f8-725d1478720b");
                    // A second control on the same page carries the custom settings (Fetch On
                    // Start off, custom start text, fixed size). The first control keeps Fetch On
                    // Start on.
                    RunAssignmentsSilverPart runAssignmentSilverPartWithCustomProperties = homePage.GetComponentByID<RunAssignmentsSilverPart>("12ccd8b7-54a4-462a-9a12-933eaed5c236");

                    // 2. Assert that Control panel containing assignment widget is visible on page load when 'Fetch On Start' property passed value as true.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsStartButtonHidden(5), "Fail: Start button is displayed on when passing value as true to its 'Fetch On Start' Property.");
                    // With Fetch On Start on, the control panel appears without Start being
                    // clicked. The start button was checked as hidden just above.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsControlPanelDisplayed(10), "Fail: Control panel is not displayed on page load when passing value as true to its 'Fetch On Start' Property.");
                    var completeButton = runAssignmentsSilverPart.GetComponentByID<SilverButton>("3e93c159-4e7d-4baa-ad43-b75124ced535");
                    FrameworkUnitTestAssertion.Assert(completeButton.IsLoaded, "Fail: Button is not loaded on the assignment form.");

                    // 3. Checks that no assignment message is displayed when you click on next button on last assignment.
                    runAssignmentsSilverPart.Next();
                    // Next on the last assignment does not wrap to the first one. It ends the run
                    // and shows the no-assignment message.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsNoAssignmentMessageDisplayed(10), "Fail: No assignment message is not displayed when clicking on next button on last assignment.");

                    // 4. Asset that no assignment message matched with expected no assignment message
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.NoAssignmentMessage == "Currently No Assignment Is Present.", $"Fail: Given no assignment message is not displayed, expected 'Currently No Assignment Is Present' but getting '{runAssignmentsSilverPart.NoAssignmentMessage}'");

                    // 5. Asset that help message matched with expected help message
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{runAssignmentsSilverPart.HelpMessage}'");

                    // 6. Checks that start button is displayed on page load, when 'Fetch On Start' property is passed value as false.
                    FrameworkUnitTestAssertion.Assert(runAssignmentSilverPartWithCustomProperties.IsStartButtonVisible(10), "Fail: Start button is not displayed when passing value as false to its 'Fetch On Start' Property.");

                    // 7. Checks that start button shows custom value.
                    FrameworkUnitTestAssertion.Assert(runAssignmentSilverPartWithCustomProperties.StartButtonText == "Click To View The Assignments....", $"Fail: Given custom start button text is not displayed, expected 'Click To View The Assignments....' but getting '{runAssignmentSilverPartWithCustomProperties.StartButtonText}' ");
                    
                    // 8. Checks that control's size maches to expected.
                    FrameworkUnitTestAssertion.Assert(runAssignmentSilverPartWithCustomProperties.Size.Height == 350, $"Fail: RunAssignmentsSilverPart control is not loaded in given height. Given height '350', loaded in height '{runAssignmentSilverPartWithCustomProperties.Size.Height}'");
                    // Height and width are compared separately against the values configured on
                    // the control: 350 for height and 600 for width.
                    FrameworkUnitTestAssertion.Assert(runAssignmentSilverPartWithCustomProperties.Size.Width == 600, $"Fail: RunAssignmentsSilverPart control is not loaded in given width. Given width '600', loaded in width '{runAssignmentSilverPartWithCustomProperties.Size.Width}'");
                }
                finally
                {
                    ORM<Assignment> deleteAssignments = new ORM<Assignment>();
                    deleteAssignments.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));
                }
            });
        }

        /// <summary>
        /// Checks that runAssignmentSilverPart control's part behaviurs/ settings i.e.Silver/BaseContentPart, Container type, Initially visibile/enable ,TitleBar as full, 
        /// Width,Height, Help Message,Class, CSS Style, OnRendering Event, column /row span properties are works fine.
        /// </summary>
        [Test]
        public void BehaviourViewAndPartSettingTest()
        {

            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    FlowEngine.Start("e9ca8642-f590-11e9-97d1-902b34399dbf");

                    // 1.  Open application
                    HomePage homePage = new HomePage(driver, CURRENT_FOLDER, "BehaviourViewPartSettingTest");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // 2. Get runAssignmentsSilverPart controls
                    RunAssignmentsSilverPart runAssignmentsSilverPartAsBaseContent = homePage.GetComponentByID<RunAssignmentsSilverPart>("13b6fc5f-ed8e-4af2-93f8-725d1478720b");
                    // Each variable is a separate copy of the control, set up on the page with one
                    // setting changed. The ids tie each assertion to that specific copy.
                    RunAssignmentsSilverPart runAssignmentsSilverPartAsContainer = homePage.GetComponentByID<RunAssignmentsSilverPart>("eb4edc5e-b81c-4595-8aca-7cce3e242e75");
                    RunAssignmentsSilverPart runAssignmentsSilverPartInitiallyHidden = homePage.GetComponentByID<RunAssignmentsSilverPart>("8ab9d691-d24f-4dc7-9460-7ff43f91574a");
                    RunAssignmentsSilverPart runAssignmentsSilverPartInitiallyDisable = homePage.GetComponentByID<RunAssignmentsSilverPart>("55d1537e-58da-43c1-b52e-61bc485ef2a4");
                    RunAssignmentsSilverPart runAssignmentsSilverPartWithChromolessType = homePage.GetComponentByID<RunAssignmentsSilverPart>("4e011e6c-b251-44aa-a152-09c207fa67d0");
                    RunAssignmentsSilverPart runAssignmentsSilverPartWithDefaultSettings = homePage.GetComponentByID<RunAssignmentsSilverPart>("c9c59207-f2c3-42e4-9e29-bb042feca190");
                    RunAssignmentsSilverPart runAssignmentsSilverPartWithClassAndStyle = homePage.GetComponentByID<RunAssignmentsSilverPart>("7674d165-24df-4b70-9b0f-52b92b2c094e");

                    // 3. Checks that runAssignmentsSilverPart control's part is not changed, due to improper serialization of control information, while changing part via settings ste. 
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for RunAssignmentsSilverPartAsBaseContent");
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for RunAssignmentsSilverPartAsContainer");
                    // The initially disabled copy is also the one placed as a child part, so one
                    // control covers both settings.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for RunAssignmentsSilverPartInitiallyDisable");
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for RunAssignmentsSilverPartWithChromolessType");

                    // 4. Assert that runAssignmentsSilverPart control is visible, when your 'Initially Visible' property, is set to true.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAsBaseContent.IsVisible, "Fail: RunAssignmentsSilverPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                    
                    // 5. Assert that runAssignmentsSilverPart control is hidden, when your 'Initially Visible' property, is set to false.
                    FrameworkUnitTestAssertion.Assert(!runAssignmentsSilverPartInitiallyHidden.IsVisible, "Fail: RunAssignmentsSilverPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                    // 6. Assert that runAssignmentsSilverPart control is enable, when your 'Initially Enable' property, is set to true.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAsContainer.IsEnable, "Fail: RunAssignmentsSilverPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                    
                    // 7. Assert that runAssignmentsSilverPart control is disabled, when your 'Initially Enable' property, is set to false.
                    FrameworkUnitTestAssertion.Assert(!runAssignmentsSilverPartInitiallyDisable.IsEnable, "Fail: RunAssignmentsSilverPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                    //8.  Checks that expected class is applied via  'CSS Class name' property, on controls(container, start button) and object inspector(next,refresh button).
                    runAssignmentsSilverPartWithClassAndStyle.AssertContainerStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on RunAssignmentsSilverPart's container via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertContainerStyle("border-color", "rgba(0, 0, 255, 255)", "Fail: Expected border-color is not applied on RunAssignmentsSilverPart's container via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertContainerStyle("border-style", "solid", "Fail: Expected border-style is not applied on RunAssignmentsSilverPart's container via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertContainerStyle("border-width", "2px", "Fail: Expected border-width is not applied on RunAssignmentsSilverPart's container via CSS class");
                    
                    // 9. Assert that expected styles,applied via CSS class, on start widget.
                    runAssignmentsSilverPartWithClassAndStyle.AssertStartButonStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on RunAssignmentsSilverPart's start button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertStartButonStyle("border-color", "rgba(0, 0, 255, 255)", "Fail: Expected border-color is not applied on RunAssignmentsSilverPart's start button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertStartButonStyle("border-style", "solid", "Fail: Expected border-style is not applied on RunAssignmentsSilverPart's start button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertStartButonStyle("border-width", "2px", "Fail: Expected border-width is not applied on RunAssignmentsSilverPart's start button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertStartButonStyle("font-family", "serif", "Fail: Expected font-family is not applied on RunAssignmentsSilverPart's start button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertStartButonStyle("color", "rgba(165, 42, 42, 1)", "Fail: Expected border-width is not applied on RunAssignmentsSilverPart's start button via CSS class");

                    // 10. Clicking on start button
                    runAssignmentsSilverPartWithClassAndStyle.Start();

                    // 11. Assert that after clicking on start button custom designed control panel is loaded on run assignment silver part, which was not loaded before clicking on start widget.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartWithClassAndStyle.IsControlPanelDisplayed(10), "Fail: Control panel is not displayed after clicking on start button.");

                    // 12. Assert that expected styles,applied via CSS class, on next widget.
                    runAssignmentsSilverPartWithClassAndStyle.AssertNextButonStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on RunAssignmentsSilverPart's next button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertNextButonStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on RunAssignmentsSilverPart's next button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertNextButonStyle("border-style", "solid", "Fail: Expected border-style is not applied on RunAssignmentsSilverPart's next button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertNextButonStyle("border-width", "2px", "Fail: Expected border-width is not applied on RunAssignmentsSilverPart's next button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertNextButonStyle("font-family", "serif", "Fail: Expected font-family is not applied on RunAssignmentsSilverPart's next button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertNextButonStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected border-width is not applied on RunAssignmentsSilverPart's next button via CSS class");

                    // 13. Assert that expected styles,applied via CSS class, on refresh widget.
                    runAssignmentsSilverPartWithClassAndStyle.AssertRefreshStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on RunAssignmentsSilverPart's refresh button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertRefreshStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on RunAssignmentsSilverPart's refresh button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertRefreshStyle("border-style", "solid", "Fail: Expected border-style is not applied on RunAssignmentsSilverPart's refresh button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertRefreshStyle("border-width", "2px", "Fail: Expected border-width is not applied on RunAssignmentsSilverPart's refresh button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertRefreshStyle("font-family", "chiller", "Fail: Expected font-family is not applied on RunAssignmentsSilverPart's refresh button via CSS class");
                    runAssignmentsSilverPartWithClassAndStyle.AssertRefreshStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected border-width is not applied on RunAssignmentsSilverPart's refresh button via CSS class");

                    // 14. Assert that runAssignmentsSilverPart control obey, 'Use small TitleBar' Property when it is set to true.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAsBaseContent.Header.IsTitleBarSmall, "Fail: RunAssignmentsSilverPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                    runAssignmentsSilverPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                    // 15. Assert that runAssignmentsSilverPart control obey, 'Use small TitleBar' Property when it is set to false.
                    FrameworkUnitTestAssertion.Assert(!runAssignmentsSilverPartAsContainer.Header.IsTitleBarSmall, "Fail: RunAssignmentsSilverPartAsContainer does not obey 'Use Small TitleBar' property as false");
                    runAssignmentsSilverPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                    // 16. Assert that runAssignmentsSilverPart control obey,'Heading' property of Sliver/BaseContent part.
                    string expectedTitle = "RunAssignmentsPart As BaseContent Type Having 'Small' Visible Title Bar";
                    // The title is read from the header of the copy set up as a base content part,
                    // the only one whose heading is checked.
                    string actualTitle = runAssignmentsSilverPartAsBaseContent.Header.Title;
                    FrameworkUnitTestAssertion.Assert(actualTitle == expectedTitle, $"Fail: Title of folderDataRichTextBoxPartAsBaseContent is not matching to expected title, expected '{expectedTitle}' and actual is '{actualTitle}'. ");
                }
                finally
                {
                    ORM<Assignment> deleteAssignments = new ORM<Assignment>();
                    deleteAssignments.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));
                }
            });
        }

        /// <summary>
        /// Checks that run asssignment silver part displays only own assignments, or selected assignment via selection bus.
        /// </summary>
        [Test]
        public void AssignedToOtherPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    FlowEngine.Start("e9ca8642-f590-11e9-97d1-902b34399dbf");
                    // Two flows are started so that the report on this page lists two assignments.
                    // The row count check below expects exactly 2.
                    FlowEngine.Start("ffbfea27-f4cb-11e9-97d1-902b34399dbf");

                    // 1.  Open application
                    HomePage homePage = new HomePage(driver, CURRENT_FOLDER, "AssignedToOtherPropertiesTestPage");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // These three copies differ in who their assignments are for and in their
                    // assignment details settings. The report viewer feeds a selected assignment
                    // to the first copy through the selection bus.
                    RunAssignmentsSilverPart runAssignmentsSilverPartAssignedToDesigner = homePage.GetComponentByID<RunAssignmentsSilverPart>("4bc6f471-ee9e-4c58-9fed-e3df475783da");
                    RunAssignmentsSilverPart runAssignmentsSilverPartAssignedToOthers = homePage.GetComponentByID<RunAssignmentsSilverPart>("218e532a-4c73-4c14-b111-1437b3f7d84d");
                    RunAssignmentsSilverPart runAssignmentsSilverPartAssignmentsDetailsTest = homePage.GetComponentByID<RunAssignmentsSilverPart>("94cd95c7-3115-4c77-b6ac-f498c0ea65db");
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1d31b10f-0f7c-47f1-aeed-1c90512b6389");

                    // The view is forced to grid mode so that rows can be selected by id below.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer part is not loaded with default grid view.");
                    // Waits up to 5 seconds for both rows to load, because the report can render
                    // before its data arrives.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected number of rows on report viewer, expected row count: 2, but getting {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()} ");

                    // 2. Since selection 'selection bus' is added to report viewer, after page load runAssignment silver part will get assignment of first data row of report viewer.
                    reportViewerPart.ReportViewer.GridView.SelectRowById("0");
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAssignedToDesigner.IsControlPanelDisplayed(10), "Fail: Assignment is not loaded on RunAssignmentsSilverPart via selection bus.");
                    var doneButtonRunAssignmentsSilverPartAssignedToDesigner = runAssignmentsSilverPartAssignedToDesigner.GetComponentByID<SilverButton>("3e93c159-4e7d-4baa-ad43-b75124ced535");

                    FrameworkUnitTestAssertion.Assert(doneButtonRunAssignmentsSilverPartAssignedToDesigner.IsLoaded, "Fail: Button is not loaded on the assignment form.");

                    // 3. Assert that assignment is read only, when it is assigned itself and it is loaded on run assignment silver part
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAssignedToDesigner.IsReadOnly(5), "Fail: Assignment displayed on runAssignmentsSIlver part is assigned to other user then also it is not read only.");
                        
                    // 4.Checks that assignment is loaded on run assignment silver part,while refreshing it, and assignment is read only.
                    runAssignmentsSilverPartAssignedToDesigner.Refresh();
                    // The wait is on the control's own spinner rather than the page's, because
                    // Refresh reloads only this control.
                    runAssignmentsSilverPartAssignedToDesigner.WaitUntilSpinnerGone();
                    // Read-only has to hold again after the refresh reloads the assignment.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAssignedToDesigner.IsReadOnly(5), "Fail: After refresh, assignment displayed on runAssignmentsSIlver part is assigned to other user then also it is not read only.");

                    // 5. Assert Assignment details text is getting displayed on run assignment silver part, when 'Show Assignment Details'  property is set to true.
                    runAssignmentsSilverPartAssignedToDesigner.AssertAssignmentDetailsText("Assigned To: designer@sample.example", "Fail: Not getting expected assignment detail text.");

                    // 6. Checks that 'Background Transparency' property's value is correctly applied on assignment detail's transparent layer.
                    runAssignmentsSilverPartAssignedToDesigner.AssertLayerTransparency(50, "Fail: Transparent layer is not displayed in given size i.e. 50.");

                    // 7. Checks that assignment details text is displayed correctly according to  'Assignment Details Text Alignment' property.
                    runAssignmentsSilverPartAssignedToDesigner.AssertAssignmentDetailsTextPosition(LabelVerticalAlignment.Top, "Fail: Assignment details text is not displayed at correct position.");

                    // 8. Checks that assignment is getting loaded on page load, when run assignment silver part, has 'assigned to user through selection bus' property is set to designer user.
                    runAssignmentsSilverPartAssignedToOthers.AssertAssignmentDetailsText("Assingment For :- designer@sample.example", "Fail: Not getting expected assignment detail text.");
                    
                    // 9. Checks that 'Background Transparency' property's value is correctly applied on assignment detail's transparent layer.
                    runAssignmentsSilverPartAssignedToOthers.AssertLayerTransparency(100, "Fail: Transparent layer is not displayed in given size i.e. 100.");

                    // 10. Checks that assignment details text is displayed correctly according to  'Assignment Details Text Alignment' property.
                    runAssignmentsSilverPartAssignedToOthers.AssertAssignmentDetailsTextPosition(LabelVerticalAlignment.Middle, "Fail: Assignment details text is not displayed at correct position.");

                    // 11.  Assert that runAssignmentsSilverPart doesn't display assignment detail text, when 'Show Assignment Details'  property is set to false.                
                    runAssignmentsSilverPartAssignmentsDetailsTest.AssertAssignmentDetailsText("Assigned To:", "Fail: Not getting expected assignment detail text when 'Show Assignment Details' property is set to False.");
                    
                    // 12. Checks that 'Background Transparency' property's value is correctly applied on assignment detail's transparent layer.
                    runAssignmentsSilverPartAssignmentsDetailsTest.AssertLayerTransparency(10, "Fail: Transparent layer is not displayed in given size i.e. 10.");
                    
                    // 13. Checks that assignment details text is displayed correctly according to  'Assignment Details Text Alignment' property.
                    runAssignmentsSilverPartAssignmentsDetailsTest.AssertAssignmentDetailsTextPosition(LabelVerticalAlignment.Bottom, "Fail: Assignment details text is not displayed at correct position.");
                    // 14. Checks that font-family is applied on assignment detail's text.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAssignmentsDetailsTest.AsserttAssignmentDetailsFontFamily("TimesNewRoman"), "Fail: Given custom font-family is not applied on assignment detail's text.");
                    
                    // 15. Checks that font-size,font-Style,font-weight,text-decoration and font-color is applied on assignment detail's text.
                    runAssignmentsSilverPartAssignmentsDetailsTest.AsserttAssignmentDetailsTextStyle("font-size", "25px", "Fail: Given custom font-size is not applied on assignment detail's text.");
                    runAssignmentsSilverPartAssignmentsDetailsTest.AsserttAssignmentDetailsTextStyle("font-style", "italic", "Fail: Given custom font-style is not applied on assignment detail's text.");
                    runAssignmentsSilverPartAssignmentsDetailsTest.AsserttAssignmentDetailsTextStyle("font-weight", "700", "Fail: Given custom font-weight is not applied on assignment detail's text.");
                    runAssignmentsSilverPartAssignmentsDetailsTest.AsserttAssignmentDetailsTextStyle("text-decoration", "underline", "Fail: Given custom text-decoration is not applied on assignment detail's text.");
                    runAssignmentsSilverPartAssignmentsDetailsTest.AsserttAssignmentDetailsTextStyle("color", "rgba(112, 48, 160, 1)", "Fail: Given custom color is not applied on assignment detail's text.");

                    // 16. Checks that after completing assignment change the layout of run assignment silver part back to default.
                    reportViewerPart.ReportViewer.GridView.SelectRowById("1");
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAssignedToDesigner.IsControlPanelDisplayed(10), "Fail: Assignment is not loaded on RunAssignmentsSilverPart via selection bus.");
                    // Looked up again because the newly selected assignment has rendered a new
                    // form.
                    doneButtonRunAssignmentsSilverPartAssignedToDesigner = runAssignmentsSilverPartAssignedToDesigner.GetComponentByID<SilverButton>("3e93c159-4e7d-4baa-ad43-b75124ced535");
                    
                    FrameworkUnitTestAssertion.Assert(doneButtonRunAssignmentsSilverPartAssignedToDesigner.IsLoaded, "Fail: Button is not loaded on the assignment form.");
                    doneButtonRunAssignmentsSilverPartAssignedToDesigner.Click();
                    runAssignmentsSilverPartAssignedToDesigner.WaitUntilSpinnerGone();
                    // Once the selected assignment is completed, the control falls back to the
                    // no-assignment message and drops the previous layout.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPartAssignedToDesigner.IsNoAssignmentMessageDisplayed(10), "Fail: No assignment message is not displayed when completing the last assignment.");
                }
                finally
                {
                    ORM<Assignment> deleteAssignments = new ORM<Assignment>();
                    deleteAssignments.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));
                }
            });
        }

        /// <summary>
        /// Checks that runAssignmentSilverPart displays assignment form with dataflow applied in widgets, Visibility rules and validation rules are works fine.
        /// </summary>
        [Test]
        public void AssignmentFormWithDataFlowVisibilityAndValidationRuleTest()
        {

            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The page name is shared with BasicTest, but this flow sets up two
                    // assignments whose forms use dataflow, visibility rules and validation rules.
                    FlowEngine.Start("6d6ee0c2-0795-11ea-97de-902b34399dbf");

                    HomePage homePage = new HomePage(driver, CURRENT_FOLDER, "BasicTestPage");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    RunAssignmentsSilverPart runAssignmentsSilverPart = homePage.GetComponentByID<RunAssignmentsSilverPart>("13b6fc5f-ed8e-4af2-93f8-725d1478720b");
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsStartButtonVisible(10), "Fail: Start button is displayed when passing value as false to its 'Fetch On Start' Property.");
                    runAssignmentsSilverPart.Start();

                    // 1. Checks that control displays assignment form, when it loads the assignment form, which has data flow applied.
                    FrameworkUnitTestAssertion.Assert(runAssignmentsSilverPart.IsControlPanelDisplayed(10), "Fail: Control panel is not displayed after clicking on start button.");

                    // 2. Checks the count text on control panel.
                    runAssignmentsSilverPart.AssertCountText("1 of 2", "Fail: Not getting expected count text on control panel.");                    

                    // 3. Clicking on next button
                    runAssignmentsSilverPart.Next();
                    homePage.WaitUntilSpinnerGone();

                    // 4. Checks the count text after clicking on next button.
                    runAssignmentsSilverPart.AssertCountText("2 of 2", "Fail: Not getting expected count text on control panel after clicking on next button.");

                    // 5. Checking refresh functionality 
                    runAssignmentsSilverPart.Refresh();
                    // Widgets are looked up only after the refresh finishes, so they belong to the
                    // form currently on screen.
                    homePage.WaitUntilSpinnerGone();

                    // 6. Get widgets..
                    var usernameTextbox = runAssignmentsSilverPart.GetComponentByID<SilverTextBox>("34ca46c0-c620-4c54-8e52-b0320fd5165b");
                    var inputTextbox = runAssignmentsSilverPart.GetComponentByID<SilverTextBox>("8510ac08-417b-4985-a0a9-cd83629d7f9e");
                    var outputTextbox = runAssignmentsSilverPart.GetComponentByID<SilverTextBox>("297b2e23-3a62-4064-a7a1-bb8314c37a35");                    
                    var completeButton = runAssignmentsSilverPart.GetComponentByID<SilverButton>("239e1767-9cca-4541-9a0c-e817741d5b78");

                    // 7. Checks whether changed value from dataflow widget is applied on assignment form, after performing refresh operation.
                    usernameTextbox.AssertUntilTextMatch("ad", "Fail: Given input to textbox is not displayed on assigned form.");

                    // 8. Checks that initially hidden textbox is hidden on assignment form.
                    FrameworkUnitTestAssertion.Assert(inputTextbox.IsHiddenWithWait(), "Fail:Textbox is not hidden on assigned form, after initially hiding it.");

                    // 9. Checks whether textbox is displayed in visible mode after running visibility rule.
                    usernameTextbox.Text = "admin";
                    // Setting the username to "admin" is what triggers the visibility rule, so
                    // this line must follow the assignment above.
                    FrameworkUnitTestAssertion.Assert(usernameTextbox.IsVisibleWithWait(), "Fail: Textbox is not get visible on assigned form, after running visibility rule to make it visible.");

                    // 10. Checks whether validations are correctly applied on textbox.
                    outputTextbox.Text = "123";
                    // "123" breaks the field's validation rule. The message text has to match the
                    // one configured on the rule.
                    FrameworkUnitTestAssertion.Assert(outputTextbox.HasValidationWithMessage("Validation Rule Broken"), "Fail: Validation is not displayed for textbox on assigned form. when textbox has incorrect value according to validation rule.");
                    
                    outputTextbox.Text = "admin";
                    // Typing a valid value has to clear every validation message, not only the one
                    // shown for "123".
                    FrameworkUnitTestAssertion.Assert(outputTextbox.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed for textbox on assigned form. when textbox has correct value according to validation rule.");
                    
                    // 11. Checks whether assignment form dataflow is getting updated as per update dataflow widget.
                    inputTextbox.Text = "Northwind";
                    // The output box gets its value through the form's dataflow from the input
                    // box, so the wait allows time for that update to arrive.
                    outputTextbox.AssertUntilTextMatch("Northwind", "Fail: Textbox is not getting value from dataflow on assigned form.");                    
                   
                }
                finally
                {
                    ORM<Assignment> deleteAssignments = new ORM<Assignment>();
                    deleteAssignments.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, CURRENT_FOLDER));
                }
            });
        }
        #endregion
    }
}
