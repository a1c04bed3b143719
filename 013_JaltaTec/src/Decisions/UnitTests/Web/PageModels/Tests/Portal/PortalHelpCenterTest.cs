/*
 * Runs browser-driven NUnit tests against the studio portal's help-center panel and against a
 * form's validation rules. Each test runs inside WebTestRunner.RunTest, which hands it a
 * RemoteWebDriver. The test opens a HomePage for a folder and page, waits for the portal spinner,
 * then drives page-model objects and checks each result with FrameworkUnitTestAssertion. Three
 * public static helpers cover the support chat, tools menu and documentation icon; they take the
 * driver or page plus a HelpCenter, so the tests here pass in the home page's panel. The helpers
 * close the windows they open, and the tools helper turns global debugging off in a finally block.
 */
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// The category attribute files every test in this fixture under "Help Center", and
    /// BaseUnitTest is the shared base for the fixture.
    /// </summary>
    [FrameworkUnitTestCategory("Help Center")]
    [TestFixture]
    public class PortalHelpCenterTest : BaseUnitTest
    {
        #region Basic Test
        /// <summary>
        /// Checks where the help center shows up. It must appear on the studio portal with a
        /// warning validation icon, be absent on the user portal, and come back after switching to
        /// the studio portal again; then the documentation icon is exercised.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest supplies the driver, and the whole lambda body is the test.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the home page on the "MY__DESIGNS__FOLDER__ID" folder with the "List"
                // page; every help-center test here starts from this same page.
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                // Waiting for the portal spinner first keeps the left-panel lookups below from
                // running against a page that is still loading.
                homePage.WaitForPortalSpinner();

                // The numeric argument differs by case: 5 where the help center is expected to be
                // present, 2 where it is expected to be absent.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.IsHelpCenterDisplayed(5), "Fail: Help center is not displayed on the studio portal.");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.Validation.HasWarningValidationAction, "Fail: Warning validation icon is not displayed on the studio portal under help center.");

                // The switch helper returns a page model, and the variable is reassigned so later
                // checks go through the model it returns.
                homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                // The check is negated, so the assertion passes only when the help center is not
                // displayed on the user portal.
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.HelpCenter.IsHelpCenterDisplayed(2), "Fail: Help center is displayed on the user portal.");

                homePage = WebTestsHelper.SwitchToStudioPortal(homePage, driver);
                // After returning from the user portal, the help center must be displayed again.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.IsHelpCenterDisplayed(5), "Fail: Help center is not displayed on the studio portal after switching from User Portal.");

                // Only the icon's presence is asserted here; whether it works is left to the
                // helper call that follows.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.HasDocumentIcon, "Fail: Documentation icon is not displayed on the studio portal under help center.");

                //checking documentation icon is ok, not checking content of documentation
                PortalHelpCenterTest.CheckDocumentationIconWorking(homePage, homePage.LeftPanel.HelpCenter);
            });
        }
        #endregion

        #region System Validations Test
        /// <summary>
        /// Checks the fatal validation icon and the system validation layer it opens. It then opens
        /// the "All Validation Issues" page in a new window and confirms that the report on that
        /// page loads with data.
        /// </summary>
        [Test]
        public void SystemValidationsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner();

                // The fatal validation icon must be present before its count can be read or the
                // icon clicked.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.Validation.HasFatalValidationAction, "Fail: Fatal validation icon is not displayed on the studio portal under help center.");

                // The count shown on the icon is captured before the layer opens; it becomes the
                // expected value for the count comparison below.
                int fatalValidationCount = homePage.LeftPanel.HelpCenter.Validation.FatalValidationCount;

                //clicking on fatal validation icon to open system validation layer
                homePage.LeftPanel.HelpCenter.Validation.ClickOnFatalValidationIcon();
                // The layer must show within the given wait after the click, otherwise the count
                // checks that follow would run on nothing.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.IsSystemValidationLayerDispalyed(5), "Fail: System validation layer is not displayed after clicking on fatal validation icon.");
                int validationCount = homePage.LeftPanel.HelpCenter.Validation.ValidationCount;

                //close the system validation layer by its cross icon and open it again.Expected validation count should same
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.Validation.IsValidationCountMatched(fatalValidationCount), "Fail: Validation count is not matching when closing the system validation layer by clicking on its cross icon then again opening it");

                //clicking on the open "System Validations" in new window and validating the result page should be - 'All Validation Issues' and the validation report part on this page is functional 
                homePage.LeftPanel.HelpCenter.OpenSystemValidationsInNewWindow();
                // SwitchToNextWindow moves the driver to the window opened by the previous action
                // and returns a model for it, whose URL is then inspected.
                NewWindowPage page = homePage.SwitchToNextWindow();
                // GetUrlParameterValue pulls the "FolderId" query parameter out of the current
                // URL. It is compared as an exact string, so any difference in case or encoding
                // fails the check.
                string folderId = WebTestsHelper.GetUrlParameterValue(page.GetCurrentURL(), "FolderId");
                FrameworkUnitTestAssertion.Assert(folderId == "SYSTEM_VALIDATION_FOLDER_ID", "Fail: After opening the system validation layer in new window, expected navigated folder Id as 'SYSTEM_VALIDATION_FOLDER_ID' but getting'" + folderId + "'");

                // The "pageName" parameter must be exactly "All Validation Issues".
                string pageName = WebTestsHelper.GetUrlParameterValue(page.GetCurrentURL(), "pageName");
                FrameworkUnitTestAssertion.Assert(pageName == "All Validation Issues", "Fail: After opening the system validation layer in new window, expected page name as 'All Validation Issues' but getting'" + pageName + "'");

                // Finds the report viewer part by its component ID.
                ReportViewerPart reportPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                // The grid view mode is set before waiting, so that the spinner wait covers the
                // grid being loaded.
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportPart.WaitUntilSpinnerGone();
                // The grid must report itself loaded before the data check runs.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded on the 'All Validation Issues' page.");
                // HasNoDataWithWait is negated, so the check passes only when the grid shows rows.
                FrameworkUnitTestAssertion.Assert(!reportPart.ReportViewer.GridView.HasNoDataWithWait(1), "Fail: No data is displayed on the 'All Validation Issues' page.");
            });
        }
        #endregion

        #region Tools
        /// <summary>
        /// Checks that the tools icon is present and then hands the rest to CheckToolsIconWorking,
        /// which drives the debugger and profiler actions.
        /// </summary>
        [Test]
        public void ToolsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner();

                // Presence is asserted first so that a missing icon fails with a clear message
                // instead of failing inside the helper.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.HasToolsIcon, "Fail: Tools icon is not displayed on the studio portal under help center.");

                // Passes the driver and the home page, so the helper can build the context menu
                // and switch windows from this page.
                PortalHelpCenterTest.CheckToolsIconWorking(driver, homePage, homePage.LeftPanel.HelpCenter);
            });
        }
        #endregion

        #region SupportChat
        /// <summary>
        /// Checks that the support chat icon is present and that the chat dialog behaves as
        /// expected.
        /// </summary>
        [Test]
        public void SupportChatTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner();

                // The icon must be present before the helper clicks it.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.HasSupportChatIcon, "Fail: Support chat icon is not displayed on the studio portal under help center.");

                // Passing true turns on the email validation branch of the helper, which the
                // default value of false would skip.
                PortalHelpCenterTest.CheckSupportChatIconWorking(driver, homePage.LeftPanel.HelpCenter, true);
            });
        }

        #endregion

        #region Flow Run Silver Part Validation Rule Test

        /// <summary>
        /// Opens a form page that contains a flow-run part and goes through its validation-rule
        /// triggers one by one: run at startup, value changed, enter, typing, exit and clear. It
        /// also checks the style applied at warning and fatal levels, an overridden required
        /// message, initially hidden controls, and validations raised when the form is submitted.
        /// </summary>
        [Test]
        public void FlowRunSilverPart_ValidationRuleTest()
        {
            // The form name doubles as the page name when the home page is opened.
            string formName = "ValidationRuleTestPage";

            WebTestRunner.RunTest(driver =>
            {
                // The folder is given by ID here rather than by a named folder constant.
                HomePage homePage = new HomePage(driver, "1f76f6b6-44a0-11e8-9be9-902b34b816c8", formName);
                // An explicit five-second spinner wait is passed for this form page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Controls are looked up inside the flow-run part, so the part is resolved first
                // and each later lookup is scoped to it.
                FlowRunSilverPart flowRun = homePage.GetComponentByID<FlowRunSilverPart>("d84a928a-6f57-4b82-ab74-128f374cc977");
                // This button submits the form; it is clicked twice further down to raise
                // submit-time validations.
                SilverButton flowButton = flowRun.GetComponentByID<SilverButton>("f7c67d0f-b096-44cf-8ebe-c7453e1aff4f");

                // Most text boxes are resolved up front by component ID; the variable names tell
                // which trigger each one exercises.
                SilverTextBox ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id = flowRun.GetComponentByID<SilverTextBox>("34a736ba-ca0a-4fb5-a4e1-77e8bdb4ae66");
                SilverTextBox ValidationRulesInitiallyVisible_1_row_2_silverTextBox_id = flowRun.GetComponentByID<SilverTextBox>("0aa21dd7-a6aa-46b5-b416-18db3b93deb9");
                SilverTextBox ValidationRules_Trigger_EnterCheck_row_1_silverTextBox_id = flowRun.GetComponentByID<SilverTextBox>("ed755c4a-ab05-4ce8-8d35-6df137c9270b");
                SilverTextBox ValidationRules_Trigger_ExitCheck_row_1_silverTextBox_id = flowRun.GetComponentByID<SilverTextBox>("7f91da6c-3bb4-441a-b8b5-ba88264bacfa");
                SilverTextBox ValidationRules_Trigger_ClearTextCheck_row_1_silverTextBox_id = flowRun.GetComponentByID<SilverTextBox>("7d08bf34-5a57-40eb-afdd-9e19bd51058e");
                SilverTextBox ValidationRules_Trigger_RunRuleAtStartUp = flowRun.GetComponentByID<SilverTextBox>("db48eaff-646e-4fa9-8df9-ef1988c6babb");
                SilverTextBox ValidationRules_Trigger_RunRuleAtStartUp_Untrue = flowRun.GetComponentByID<SilverTextBox>("1382cb50-538e-44f2-950f-323818454b58");
                SilverTextBox textBoxWithOverrideRequiredMessageProperty = flowRun.GetComponentByID<SilverTextBox>("359ab71b-15c3-488b-ade4-e9e3bdd7bf55");
                SilverTextBox textBoxTestCustomValidations = flowRun.GetComponentByID<SilverTextBox>("9cb889df-bfd5-45ce-ad11-fd0cd67e72f2");
                SilverTextBox textBoxForRunRuleAtStartupTestCustomValidations = flowRun.GetComponentByID<SilverTextBox>("16679ebd-b063-4810-a57b-08f9bea49071");
                SilverTextBox textBoxUntypedForRunRuleAtStartupTestCustomValidations = flowRun.GetComponentByID<SilverTextBox>("4a5fa4f5-4142-48f7-b8a9-8e113d1a3dac");

                // The canvas is checked alongside a text box for fatal validations and for their
                // removal.
                SilverCanvas canvasForTestCustomValidations = flowRun.GetComponentByID<SilverCanvas>("469e07f1-222a-438f-9a1d-52fb9e6f2810");

                #region Test Run Rule At Startup Trigger
                // The box must be loaded before its validations are read.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.IsLoaded, "Warning Validation Textbox is not shown on form load.");
                // With run-at-startup on, the warning is expected as soon as the form loads, with
                // up to ten seconds allowed for it to appear.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.HasWarningValidations(TimeSpan.FromSeconds(10)), "Warning Validation is not shown on form load, when run rule at startup is true.");
                // Any single warning message equal to "Validation Rule Broken" is enough for this
                // check to pass.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"), "Correct Warning Validation is not shown on form load, when run rule at startup is true.");

                //Test Breaking Effect on textbox for warning validation rule 
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-left-color") == "rgba(0, 67, 200, 1)", $"Custom Validation Style - Surrounded Border - Border Left Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-left-color")}.");
                // Each side's computed border colour is compared as an exact rgba string, so the
                // browser's formatting (for example "rgba(0, 67, 200, 1)") has to match character
                // for character.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-top-color") == "rgba(0, 67, 200, 1)", $"Custom Validation Style - Surrounded Border - Border Top Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-Top-color")}.");
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-right-color") == "rgba(0, 67, 200, 1)", $"Custom Validation Style - Surrounded Border - Border Right Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-right-color")}.");
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-bottom-color") == "rgba(0, 67, 200, 1)", $"Custom Validation Style - Surrounded Border - Border Bottom Color applied on text box does not match for break level as warning, Expected:'rgba(0, 67, 200, 1)', Getting:{ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("border-bottom-color")}.");
                // The warning-level background colour is checked in the same way; the fatal-level
                // checks further down expect the same border and background values.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("background-color") == "rgba(227, 209, 241, 1)", $"Custom Validation Style - For break level as warning background color does not match, Expected:'rgba(227, 209, 241, 1)', Getting:{ValidationRules_Trigger_RunRuleAtStartUp_Untrue.GetTextInputCSSValue("background-color")}.");

                //Test Resolution of Validation when valid value is entered when run rule at startup is true, Expected Value of Untrue Textbox is 'admin'.
                ValidationRules_Trigger_RunRuleAtStartUp_Untrue.Text = "admin";
                // "admin" is the value that satisfies the rule, so setting it must clear every
                // validation on this box.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp_Untrue.WaitUntilAllValidationsGone(), "Warning Validation is displayed though rule evaluates true, when rule run at startup");
                #endregion

                #region TestAllOtherTypesOfValidationTriggers
                //Expected Value of Textbox is 'admin'.
                textBoxForRunRuleAtStartupTestCustomValidations.Text = "Hello"; // Changing to an untrue value to check if validation is appearing
                // The box was just set to "Hello", which breaks the rule, so the "Validation Rule
                // Broken" message is expected.
                FrameworkUnitTestAssertion.Assert(textBoxForRunRuleAtStartupTestCustomValidations.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Enter");
                // The same change is also expected to show fatal validations on the canvas.
                FrameworkUnitTestAssertion.Assert(canvasForTestCustomValidations.HasFatalValidations(), "Validation is not shown though rule evaluates false when rule trigger is set to Enter");

                #region Test Custom Validation Border Style applied on textbox when validation level is fatal   
                // AssertTextInputStyle compares a computed style and fails with the given message.
                // Each side is expected to be solid, 1px and rgba(128, 128, 128, 1).
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-top-style", "solid", "Top Border Style applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-top-color", "rgba(128, 128, 128, 1)", "Top Border Color applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-top-width", "1px", "Top Border Width applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-bottom-style", "solid", "Bottom Border Style applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-bottom-color", "rgba(128, 128, 128, 1)", "Bottom Border Color applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-bottom-width", "1px", "Bottom Border Width applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-left-style", "solid", "Left Border Style applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-left-color", "rgba(128, 128, 128, 1)", "Left Border Color applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-left-width", "1px", "Left Border Width applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-right-style", "solid", "Right Border Style applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-right-color", "rgba(128, 128, 128, 1)", "Right Border Color applied on text box does not match.");
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.AssertTextInputStyle("border-right-width", "1px", "Right Border Width applied on text box does not match.");
                #endregion

                // The untyped box gets the valid value first, then the box under test, before
                // either clearance is checked.
                textBoxUntypedForRunRuleAtStartupTestCustomValidations.Text = "admin"; // Changing to the correct value to verify that validation is disappearing when corrected
                textBoxForRunRuleAtStartupTestCustomValidations.Text = "admin"; // Changing to the correct value to verify that validation is disappearing when corrected when rule evaluates true

                // The canvas is checked first, because its validations are expected to go once the
                // text box holds a valid value.
                FrameworkUnitTestAssertion.Assert(canvasForTestCustomValidations.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");
                FrameworkUnitTestAssertion.Assert(textBoxForRunRuleAtStartupTestCustomValidations.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                // Submitting with the override-message box empty raises its required validation,
                // which must show the overridden text rather than the default message.
                flowButton.Click();
                FrameworkUnitTestAssertion.Assert(textBoxWithOverrideRequiredMessageProperty.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");

                // Any non-empty text is enough to meet the required rule.
                textBoxWithOverrideRequiredMessageProperty.Text = "Testing";
                FrameworkUnitTestAssertion.Assert(textBoxWithOverrideRequiredMessageProperty.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on textBoxWithOverrideRequiredMessageProperty ");

                //Testing Trigger when rule is invalid -  Value Changed
                ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.Text = "ad";
                // "ad" has only two characters and does not equal "admin", so the value-changed
                // trigger must raise the broken-rule message.
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");

                #region Test Custom Validation Border Style applied on textbox when validation level is fatal  
                // At fatal level, the same border colours and background as in the warning case
                // are expected.
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-left-color") == "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:" + ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-left-color") + ".");
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-top-color") == "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:" + ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-Top-color") + ".");
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-right-color") == "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:" + ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-right-color") + ".");
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-bottom-color") == "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on text box does not match for break level as fatal, Expected:'rgba(0, 67, 200, 1)', Getting:" + ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("border-bottom-color") + ".");
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("background-color") == "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as fatal background color does not match, Expected:'rgba(227, 209, 241, 1)', Getting:" + ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.GetTextInputCSSValue("background-color") + ".");
                #endregion

                //Testing valid rule
                ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.Text = "admin";
                // Setting the valid value under the value-changed trigger must clear the message.
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_1_silverTextBox_id.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                //Testing Trigger when rule is invalid - Enter
                ValidationRulesInitiallyVisible_1_row_2_silverTextBox_id.SetFocus();
                // No text is entered; focusing the box alone is expected to fire the enter trigger
                // and show the broken rule.
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_2_silverTextBox_id.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Enter");

                //Testing valid rule
                ValidationRulesInitiallyVisible_1_row_2_silverTextBox_id.Text = "admin" + OpenQA.Selenium.Keys.Tab;
                // The Tab that follows "admin" leaves the box, and focusing it again re-fires the
                // enter trigger, which now sees the valid value.
                ValidationRulesInitiallyVisible_1_row_2_silverTextBox_id.SetFocus();
                FrameworkUnitTestAssertion.Assert(ValidationRulesInitiallyVisible_1_row_2_silverTextBox_id.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Enter");

                //Testing Trigger when rule is invalid - Stopped Typing
                ValidationRules_Trigger_EnterCheck_row_1_silverTextBox_id.Text = "ad";
                // Only setting the text is used here, with no focus change, to raise the
                // broken-rule message.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_EnterCheck_row_1_silverTextBox_id.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Stopped Typing");

                //Testing valid rule
                ValidationRules_Trigger_EnterCheck_row_1_silverTextBox_id.Text = "admin";
                // Replacing the text with "admin" must clear the message.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_EnterCheck_row_1_silverTextBox_id.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Stopped Typing");

                //Testing Trigger when textbox is in focus we apply rule but when focus left then the rule invalid - Exit
                ValidationRules_Trigger_ExitCheck_row_1_silverTextBox_id.SetFocus();
                // Focusing and then tabbing out with no text entered fires the exit trigger on an
                // empty value.
                ValidationRules_Trigger_ExitCheck_row_1_silverTextBox_id.Tabout();
                // The broken-rule message must appear once focus has left the box.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_ExitCheck_row_1_silverTextBox_id.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");

                //Testing valid rule
                ValidationRules_Trigger_ExitCheck_row_1_silverTextBox_id.Text = "admin";
                // A second tab-out after entering "admin" re-runs the exit rule with the valid
                // value.
                ValidationRules_Trigger_ExitCheck_row_1_silverTextBox_id.Tabout();
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_ExitCheck_row_1_silverTextBox_id.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Exit");

                //Testing Trigger when rule is invalid - Clear
                ValidationRules_Trigger_ClearTextCheck_row_1_silverTextBox_id.Text = OpenQA.Selenium.Keys.Clear;
                // The Clear key is sent as the text. Only the presence of some validation is
                // checked here, not a specific message.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_ClearTextCheck_row_1_silverTextBox_id.HasValidations(), "Validation is not shown though rule evaluates false when rule trigger is set to Clear");

                //Testing valid rule
                ValidationRules_Trigger_ClearTextCheck_row_1_silverTextBox_id.Text = "admin";
                // After "admin" is entered, this assertion expects validations to still be present
                // on the clear-trigger box.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_ClearTextCheck_row_1_silverTextBox_id.HasValidations(), "Validation is gets hidden when provding correct value and when rule trigger is set to Clear");

                //Testing Trigger when rule is invalid - Run On Value Change
                ValidationRules_Trigger_RunRuleAtStartUp.Text = "ad";
                // This box runs its rule on value change as well as at startup, so "ad" must raise
                // the message.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");

                //Testing valid rule
                ValidationRules_Trigger_RunRuleAtStartUp.Text = "admin";
                // The valid value must clear the message.
                FrameworkUnitTestAssertion.Assert(ValidationRules_Trigger_RunRuleAtStartUp.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                //Testing initially visible on original UI 
                SilverTextBox mandatoryTextBox = flowRun.GetComponentByID<SilverTextBox>("287ab1e6-5ffb-4fbd-903f-fe2b62d7e05e");
                // Resolved here rather than with the others because it is only used for the
                // initial-visibility check.
                SilverTextBox validationRulesInitiallyVisible_Row_2 = flowRun.GetComponentByID<SilverTextBox>("0c294605-7344-4c1e-9983-fdf433788d8f");
                SilverCheckBox checkBox1 = flowRun.GetComponentByID<SilverCheckBox>("10069553-2268-4398-84b1-ec898ab48bb9");

                // Both controls must be hidden even though one carries a required outcome and the
                // other a validation rule.
                FrameworkUnitTestAssertion.Assert(mandatoryTextBox.IsHiddenWithWait(), "Textbox control with required outcome does not obey the initially visible false on form.");
                FrameworkUnitTestAssertion.Assert(validationRulesInitiallyVisible_Row_2.IsHiddenWithWait(), "Textbox control with validation applied on it by rule does not obey the initially visible false on form.");
                // The checkbox is set before the submit that follows.
                checkBox1.Value = true;

                //Testing validation rule submit, 
                flowButton.Click();
                // The spinner wait comes before reading validations, so that the submit round trip
                // has finished.
                flowRun.WaitUntilSpinnerGone();
                // The minimum-length message names a five-character minimum.
                FrameworkUnitTestAssertion.Assert(textBoxTestCustomValidations.HasValidationWithMessage("'MinimumNumberOfcharacters' must have minimum 5 characters."), "Fail : minimum characters required message is not shown");
                // "Testing" has seven characters, which meets the five-character minimum, so the
                // validation must go away.
                textBoxTestCustomValidations.Text = "Testing";
                FrameworkUnitTestAssertion.Assert(textBoxTestCustomValidations.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on textBoxtWithMinimumRequiredCharacters");
                // The second submit is made after the length validation is cleared, and the
                // spinner wait lets it finish before the next lookup.
                flowButton.Click();
                flowRun.WaitUntilSpinnerGone();

                SilverTextBox validationsHiddenByDefaultTest = flowRun.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                // Per its message, this box belongs to the 'TextBox Custom Validations' form and
                // carries a fatal-level validation at load; only its loading is checked.
                FrameworkUnitTestAssertion.Assert(validationsHiddenByDefaultTest.IsLoaded, "Textbox with fatal level validation at form load not loaded on 'TextBox Custom Validations' form");

                #endregion
            });
        }

        #endregion

        /// <summary>
        /// Opens the support chat dialog and cycles through minimize, reopen, close and reopen,
        /// checking the default message each time it opens. It then round-trips an email value,
        /// and, when checkEmailValidation is true, tries three email inputs that must each fail
        /// validation.
        /// </summary>
        public static void CheckSupportChatIconWorking(RemoteWebDriver driver, HelpCenter helpCenter, bool checkEmailValidation = false)
        {
            helpCenter.ClickOnChatIcon();
            // The dialog model is built from the driver after the click; each reopening below
            // builds a new one in the same way.
            SupportChatDialog supportChatDialog = new SupportChatDialog(driver);
            FrameworkUnitTestAssertion.Assert(supportChatDialog.IsDialogDispalyed(5), "Fail: 'Support Chat' dialog is not displayed after click on the support chat icon.");
            supportChatDialog.AssertDefaultSupportMessage();
            // The chat input is expected to stay hidden until a chat is started.
            FrameworkUnitTestAssertion.Assert(!supportChatDialog.IsInputTextBoxDisplayed, "Fail: Input text box is displayed even chat is not started.");

            //testing minimize
            supportChatDialog.Minimize();
            // After minimizing, the dialog must not be displayed; the wait argument of 5 is the
            // same one used for the positive checks.
            FrameworkUnitTestAssertion.Assert(!supportChatDialog.IsDialogDispalyed(5), "Fail: 'Support Chat' dialog is displayed after clicking on the 'Minimize' icon.");
            helpCenter.ClickOnChatIcon();
            // Reopening is needed before testing Close, since Minimize hid the dialog.
            supportChatDialog = new SupportChatDialog(driver);
            FrameworkUnitTestAssertion.Assert(supportChatDialog.IsDialogDispalyed(5), "Fail: 'Support Chat' dialog is not displayed after click on the support chat icon.");
            supportChatDialog.AssertDefaultSupportMessage();

            //testing close
            supportChatDialog.Close();
            // Close must also hide the dialog.
            FrameworkUnitTestAssertion.Assert(!supportChatDialog.IsDialogDispalyed(5), "Fail: 'Support Chat' dialog is displayed after clicking on the 'Close' icon.");
            helpCenter.ClickOnChatIcon();
            supportChatDialog = new SupportChatDialog(driver);
            FrameworkUnitTestAssertion.Assert(supportChatDialog.IsDialogDispalyed(5), "Fail: 'Support Chat' dialog is not displayed after click on the support chat icon.");
            supportChatDialog.AssertDefaultSupportMessage();
            // In this third opening, the email input and the start button are expected to be
            // present before any chat starts.
            FrameworkUnitTestAssertion.Assert(supportChatDialog.IsEmailInputDisplayed, "Fail: Email Input text box is not displayed on the 'Support Chat' dialog.");
            FrameworkUnitTestAssertion.Assert(supportChatDialog.IsStartChatButtonDisplayed, "Fail: Start chat button is not displayed on the 'Support Chat' dialog.");

            supportChatDialog.Email = "Test";
            string entered = supportChatDialog.Email;
            // Reading the property back confirms that the text reached the input box.
            FrameworkUnitTestAssertion.Assert(entered == "Test", "Fail: Not getting entered email under the email address textbox, expected 'Test' but getting '" + entered + "'.");
            // Skipped by default. SupportChatTest passes true, so this branch runs in that test.
            if (checkEmailValidation)
            {
                // StartChat with "Test" must raise the invalid-address message instead of starting
                // a chat.
                supportChatDialog.StartChat();
                FrameworkUnitTestAssertion.Assert(supportChatDialog.EmailValidation.HasValidationWithMessage("Email address is not valid."), "Fail: Not getting expected validation on the email input when entered value as 'Test'.");

                // An empty email is read back with IsNullOrEmpty, so both null and "" are accepted
                // for the read-back.
                supportChatDialog.Email = string.Empty;
                entered = supportChatDialog.Email;
                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(entered), "Fail: Not getting entered email under the email address textbox, expected empty string but getting '" + entered + "'.");
                supportChatDialog.StartChat();
                // An empty email gets the same invalid-address message as a malformed one.
                FrameworkUnitTestAssertion.Assert(supportChatDialog.EmailValidation.HasValidationWithMessage("Email address is not valid."), "Fail: Not getting expected validation on the email input when not entered the email.");

                // This address is well formed but is still rejected, with a message that names the
                // address itself.
                supportChatDialog.Email = "admin@company.example";
                entered = supportChatDialog.Email;
                FrameworkUnitTestAssertion.Assert(entered == "admin@company.example", "Fail: Not getting entered email under the email address textbox, expected 'admin@company.example' but getting '" + entered + "'.");
                supportChatDialog.StartChat();
                FrameworkUnitTestAssertion.Assert(supportChatDialog.EmailValidation.HasValidationWithMessage("Email address cannot be admin@company.example."), "Fail: Not getting expected validation on the email input when entered value as 'admin@company.example'.");
            }
        }

        /// <summary>
        /// Opens the tools context menu and checks its two actions. It follows "Show Global
        /// Debugger" into a new window and back, making sure global debugging is left off, then
        /// follows "Show Profiler" and checks that the profile report loads with the expected
        /// columns.
        /// </summary>
        public static void CheckToolsIconWorking(RemoteWebDriver driver, BasePage page, HelpCenter helpCenter)
        {
            helpCenter.ClickOnToolsIcon();
            // The context menu model is built after the click, and again after each later click on
            // the tools icon.
            ContextMenu contextMenu = new ContextMenu(driver);
            FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on tools icon.");

            string[] expectedActions = new string[] { "Show Global Debugger", "Show Profiler" };
            // The action list is compared against both names; the trailing argument is passed to
            // the assertion along with the failure message.
            contextMenu.AssertExpectedActions(expectedActions, "Fail: Correct actions are not displayed on the action menu after clicking on the tools icon", 10);

            //turn off the global logging if it is already on
            try
            {
                //clicking on the show global debugger action, new window must be open with Debugger/GlobalDebugger/H/ in URL. Then again the help center must display the show global debugger and show profiler actions

                contextMenu.ClickOnAction("Show Global Debugger");
                // The debugger opens in a new window, so the driver is moved to it before its URL
                // is read.
                NewWindowPage newWindow = page.SwitchToNextWindow();
                newWindow.WaitUntilSpinnerGone();
                string url = newWindow.GetCurrentURL();
                // Only a path fragment is checked, so any host or further segments are accepted.
                FrameworkUnitTestAssertion.Assert(url.Contains("/Debugger/GlobalDebugger/H/"), "Fail : After clicking on 'Show Global Debugger' action, opened new window does not has expected URL.");

                //must contains the spinner for the debugger

                newWindow.WaitForPortalSpinner(TimeSpan.FromSeconds(60));
                //close the new window and switch back to original window
                newWindow.Close();
                // The driver is returned to the original window before the help center is clicked
                // again.
                page.SwitchBack();
                helpCenter.ClickOnToolsIcon();
                //drawer should display the Show Global Debugger and Show Profiler actions
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on tools icon.");

                expectedActions = new string[] { "Show Global Debugger", "Show Profiler" };
                // The menu must offer the same two actions after a visit to the debugger.
                contextMenu.AssertExpectedActions(expectedActions, "Fail: Correct actions are not displayed on the action menu under tool icon after clicking on 'Show Global Debugger' action", 10);

            }
            finally
            {
                // The finally block runs even when an assertion above throws. It reads the static
                // global-debugging flag and, if the flag is set, turns debugging off for the
                // current user context, so later tests do not start with it on.
                if (DebugDataStorage.GlobalDebugging)
                    DebugDataService.Instance.TurnOffGlobalDebugging(UserContextHolder.GetCurrent());
            }

            //again clicking on the tools, action menu must display the Show Global Debugger and Show Profiler actions.
            //clicking on show profiler action must open the spproiler page where url contains the PROFILER_FOLDER_ID.
            //profiler page must have the profiler report with expected report columns.
            helpCenter.ClickOnToolsIcon();
            // The menu is reopened after the try/finally so that the profiler path starts from a
            // fresh menu.
            contextMenu = new ContextMenu(driver);
            FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on tools icon.");

            expectedActions = new string[] { "Show Global Debugger", "Show Profiler" };
            contextMenu.AssertExpectedActions(expectedActions, "Fail: Correct actions are not displayed on the action menu after clicking on the tools icon", 10);

            contextMenu.ClickOnAction("Show Profiler");
            // The profiler also opens in a new window, which is moved to before its URL parameters
            // are read.
            NewWindowPage newWindowPage = page.SwitchToNextWindow();
            var folderId = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "FolderId");
            // The folder ID must be exactly "PROFILER_FOLDER_ID".
            FrameworkUnitTestAssertion.Assert(folderId == "PROFILER_FOLDER_ID", "Fail: After clicking on 'Show Profiler' action, expected navigated folder Id as 'PROFILER_FOLDER_ID' but getting'" + folderId + "'");

            string pageName = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "pageName");
            // The page name must be exactly "Profile View".
            FrameworkUnitTestAssertion.Assert(pageName == "Profile View", "Fail: After opening the system validation layer in new window, expected page name as 'Profile View' but getting'" + pageName + "'");
            // Waiting for the spinner before looking up the report part keeps the lookup from
            // running during page load.
            newWindowPage.WaitForPortalSpinner();
            ReportViewerPart reportPart = newWindowPage.GetComponentByID<ReportViewerPart>("d5721e32-7cf5-4239-8047-ec7c3ce7aec7");
            FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer part is not loaded on the 'Profile View' page.");

            // Switching to hierarchical mode comes before the column check, which reads the
            // hierarchical view.
            reportPart.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
            FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.HierarchicalView.IsViewLoaded(), "Fail: Report viewer is not loaded on the 'Profile View' page.");
            string[] expectedColumns = new string[] { "Type", "ProfileName", "Count", "With Children (ms)", "Without Children (ms)", "Objects Created", "Objects Created w/Children" };
            // Seven column names are expected, timing columns included; the 120 passed here is
            // larger than the 10 used for the menu checks.
            reportPart.ReportViewer.HierarchicalView.AssertExpectedColumnNames(expectedColumns, "Fail: Correct column names are not displayed on the report viewer of 'Profile View' page.", 120);
            // Only the profiler window is closed here; the debugger window was closed earlier in
            // the try block.
            newWindowPage.Close();
        }

        /// <summary>
        /// Clicks the documentation icon and checks that the new window's URL is the base
        /// documentation address plus a suffix chosen by the page's type. The type checks run in
        /// order and the first match wins. For example, a FlowDesignerPage gets
        /// "/flow-designer-overview", while a page matching none of them, such as the home page,
        /// keeps the base URL.
        /// </summary>
        public static void CheckDocumentationIconWorking(BasePage page, HelpCenter helpCenter)
        {
            helpCenter.ClickOnDocumentIcon();
            // The documentation opens in a new window, and the driver is moved there to read its
            // URL.
            NewWindowPage newPage = page.SwitchToNextWindow();
            string expectedURL = "https://documentation.vendor.example/v7/docs";
            if (page is FlowDesignerPage)
                expectedURL += "/flow-designer-overview";
            else if (page is RuleDesignerPage)
                expectedURL += "/about-rules";
            else if (page is PageDesigner)
                expectedURL += "/about-pages";
            else if (page is ReportDesigner)
                expectedURL += "/about-reports";
            else if (page is FormDesigner)
                expectedURL += "/about-forms";

            // This is an exact string comparison, so a trailing slash, query string or redirect to
            // another path fails the check.
            FrameworkUnitTestAssertion.Assert(newPage.GetCurrentURL() == expectedURL, "Fail: Not navigated to the documentation page after clicking on the documentation icon of help center, expected URL as '" + expectedURL + "' but getting '" + newPage.GetCurrentURL() + "'.");
            // The documentation window is closed once the URL has been checked.
            newPage.Close();
        }
    }
}
