/*
 * Browser tests for the rule designer, driven through Selenium page models and helper classes,
 * with direct server-side calls for ID lookups, settings and cleanup. The first test builds a rule
 * of the form "If Name contains 'a' and (Either Name is 'admin' Or Name is a second value)". It
 * then runs the rule in the debugger with four inputs and checks the outcome of each branch and
 * the final result. The second test checks that inputs added before a debug session are not kept,
 * and that they are kept after the rule is saved and reopened from the portal grid. Private
 * helpers create rules through the portal dialogs, pick anchor data, start debugger sessions and
 * poll the debugger tabs; the tests share no state except the constant IDs.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    /// <summary>
    /// Each test gets its own browser session from WebTestRunner. Entities it creates are removed
    /// in finally blocks through the ORM, so a failed assertion still deletes the rule.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Rule Designer")]
    [TestFixture]
    public class RuleDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// ID and name of a prebuilt rule that several forms depend on.
        /// RuleDependencyWarningMessage opens it in the designer by both values and expects a
        /// warning that counts four dependencies.
        /// </summary>
        private const string RULE_USED_IN_MULTIPLE_ENTITIES_ID = "67943e88-af8f-11e9-9eb4-902b34b80ee3";

        private const string RULE_USED_IN_MULTIPLE_ENTITIES_NAME = "RuleUsedInMultipleEntities-DoNotUse";

        /// <summary>
        /// Prebuilt rule with a single dependent form; used in the second half of
        /// RuleDependencyWarningMessage, after the warning threshold is lowered to 0.
        /// </summary>
        private const string RULE_USED_IN_SINGLE_ENTITY_ID = "baef27f0-af9a-11e9-9eb4-902b34b80ee3";

        private const string RULE_USED_IN_SINGLE_ENTITY_NAME = "RuleUsedInSingleEntity-DoNotUse";

        /// <summary>
        /// Portal folder listing the dependent forms that RunFormUsingSameEntity runs after the
        /// rules above are changed.
        /// </summary>
        private const string DEPENDENCY_ENTITY_FOLDER_ID = "8ae1f162-af92-11e9-9eb4-902b34b80ee3";

        [Test]
        public void CreateRuleHavingAndIfEitherOrConditionTest()
        {
            // The whole scenario runs inside the callback after the runner logs in and opens the
            // designer app. The try/finally inside ensures the created rule is deleted even when
            // an assertion throws.
            WebTestRunner.LoginUserAndRunDesignerTest(driver =>
            {
                // Shared 60-second wait passed to every WebElementHelper call below, so each
                // element lookup can retry up to that limit.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Guid.ToString() in its default format gives 36 characters with hyphens;
                // stripping them leaves 32 hex digits, so ruleName is "R_" plus 32 characters (34
                // in total) and does not collide with earlier runs.
                string uniqueRuleName = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                string ruleName = "R_" + uniqueRuleName;
                // Stays empty until the rule is created and looked up; the finally block deletes
                // whatever value it holds at that point.
                string ruleID = string.Empty;

                try
                {

                    // The same folder ID is used again below to look up the new rule by name, so
                    // the rule must be created in the folder this page shows.
                    HomePage portalHomePage = new HomePage(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "List");

                    // Waits on the loading indicator before touching the action bar, which would
                    // otherwise not yet be clickable.
                    WebElementHelper.CheckVisibility(waitableDriver, "div.loading");

                    // Creates the rule through the portal dialogs. The helper returns only once
                    // the designer surface is visible, but it does not return the ID.
                    ClickOnCreateRuleAndProvideRuleName(portalHomePage, waitableDriver, driver, "Create Rule", ruleName);
                    // The ID is fetched from the server by name, which is why the name was made
                    // unique above; the designer page model and the cleanup both need it.
                    ruleID = DataFormHelper.GetEntityIDByName("d97880f6-7f36-11e6-89d2-a9a21ea24109", ruleName);

                    // Attaches a page model to the designer that the create dialog already opened,
                    // then waits for the portal spinner before any interaction.
                    RuleDesignerPage designer = new RuleDesignerPage(driver, ruleID, ruleName, 0);
                    designer.WaitForPortalSpinner();

                    // The rule needs a string input called "Name" before any condition can refer
                    // to it. After saving the input designer, the prompt must list it, or the
                    // condition steps below would have nothing to pick.
                    DataDesignerPage inputTab = designer.OpenInputDataDesigner(expectInputNode: true);
                    inputTab.ListView.AddRow("Name");
                    inputTab.SaveAndClose();
                    designer.WaitUntilSpinnerGone();
                    designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("Name");

                    // Builds the top-level If condition: Name contains the constant "a". Every
                    // later debug run depends on this being the first condition.
                    designer.BuildCondition("Contains", new RuleBuilderInput { DataLabel = "value", Type = typeof(string), Value = "a" }, "Name");

                    //Check there are no rule builder dialog is left open.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data:visible", 0, "Rule builder dialog is still present even after clicking on Close button.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-info-no-debug span:contains('Name'):visible", "Input value 'Name' is not displayed on rule info after creating and adding all condition.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-info-no-debug span:contains('Contains')", "Condition - Contains is not added");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-info-no-debug span:contains('a'):last", "Given Value on mapping is not added.");

                    // The Add link on the main rule row opens a menu. Choosing "Add Either/Or
                    // Group" appends a group with separate EITHER and OR rows, which the selectors
                    // below address through .any-row-either and .any-row-or.
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-surface .Rulemain .rule-action-info-block input[value=Add]:visible", "Add link button is not displayed on rule surface for adding condition for 'EITHER'.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".menu-container:visible", "Menu displaying rule condition is not visible after clicking on Add link");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".menu-container .ShowTooltipForAction .Action-text-center:contains('Add Either/Or Group'):visible", "Add Either/Or Group condition is not displayed on the Menu Container");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-condition-text .info-text-block:contains('Either'):visible", "Added Add Either/Or Group condition is not added after seleting the same codition.");

                    //Code for adding condition under EITHER node
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-text-container .all-rule-content-row .any-row-either .rule-text-container .all-rule-content-row .rule-action-info-block .link:visible", "Add link for adding condition under EITHER is not found.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".menu-container .ShowTooltipForAction .Action-text-center:contains('Add Either/Or Group'):visible", "Menu displaying rule condition is not visible after clicking on Add link of EITHER condition.");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".menu-container .ShowTooltipForAction span:contains('Add Condition'):last", "Add Condition is not displayed on menu for adding conddition for EITHER");

                    // Anchors the new condition on the Name input. The helper also asserts that
                    // Name sits at position 1 in the picker and is of type String.
                    SelectNameForAnchorData(portalHomePage, waitableDriver);
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Next')", "Unable to find next button after selecting condition for file data input.");
                    // The verb tree loads asynchronously, so the test waits on its loading marker
                    // before clicking the "Is" verb.
                    WebElementHelper.WaitUntilElementExists(waitableDriver, ".jstree-loading");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data .dp-datadef-pick li a:contains(Is):first", "Unabe to find Is condition under 'Evaluate' node.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer .jstree-clicked:contains('Is'):visible", "Is is not selected after clicking on it.");
                    // Selecting a verb must replace the "Pick Verb" placeholder in the rule text.
                    // Both checks are made: "is" present and the placeholder count equal to zero.
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-builder-text-item span:contains('is'):visible", "Pick Verb on rule designer does not get updated after selecting 'Is' on rule builder edit layer for Either condition");
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-builder-text-item span:contains('Pick Verb'):visible", 0, "Rule builder text item on rule designer does not get updated as selected Text rules condition 'Is' for Either condition. It still shows 'Pick Verb'.");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Next'):visible", "Unable to find next button after selecting condition for file data input.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer__data input[type=text]:visible", "Unable to find input box for providing value for mapping type");
                    // The constant typed here, "admin", is the value the EITHER branch compares
                    // Name with. The next check requires that no validation error remains once a
                    // value is present.
                    WebElementHelper.FindElementAndProvideInput(waitableDriver, ".rule-layer__data input[type=text]:visible", "Unable to find input box for providing value for mapping type", "admin");
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data .dpc-validation-error:visible", 0, "Validation is shown on input box even after providing value for mapping type");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Done'):visible", "Unable to find Done button after providing mapping value.");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Close'):visible", "Unable to find close button after setting rule condition.");

                    //Check there are no rule builder dialog is left open.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data:visible", 0, "Rule builder dialog is still present even after clicking on Close button.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".any-row-either .rule-info-no-debug span:contains('Name'):visible", "Input value 'Name' is not displayed on rule info after creating and adding all condition for EITHER condition.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".any-row-either .rule-info-no-debug span:contains('is')", "Condition - IS is not added for EITHER condition");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".any-row-either .rule-info-no-debug span:contains('admin'):last", "Given Value on mapping 'admin' is not added for EITHER condition.");

                    //Code for adding conddition for 'OR'
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-surface .Rulemain .all-rule-content-row .any-row-or .rule-action-info-block input.link:visible", "Add link button is not displayed on rule surface for adding condition for 'OR'.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".menu-container .ShowTooltipForAction span:contains('Add Condition')", "Menu displaying rule condition is not visible after clicking on Add link");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".menu-container .ShowTooltipForAction span:contains('Add Condition')", "Add Condition is not displayed on menu for adding condition for OR");

                    // The builder layer opens fresh for this condition, so Name has to be picked
                    // again as anchor data.
                    SelectNameForAnchorData(portalHomePage, waitableDriver);
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Next')", "Unable to find next button after selecting condition for file data input.");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data .dp-datadef-pick li a:contains(Is):first", "Unabe to find IS condition under 'Evaluate' node.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer .jstree-clicked:contains('Is'):visible", "Is is not selected after clicking on it.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-builder-text-item span:contains('is'):visible", "Pick Verb on rule designer does not get updated after selecting 'Is' on rule builder edit layer for Or condition");
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-builder-text-item span:contains('Pick Verb'):visible", 0, "Rule builder text item on rule designer does not get updated as selected Text rules condition 'is' for Or condition. It still shows 'Pick Verb'.");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Next')", "Unable to find next button after selecting condition for file data input.");
                    WebElementHelper.FindElementAndProvideInput(waitableDriver, ".rule-layer__data input[type=text]:visible", "Unable to find input box for providing value for mapping type", "robina");
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data .dpc-validation-error:visible", 0, "Validation is shown on input box even after providing value for mapping type");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Done')", "Unable to find Done button after providing mapping value.");
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data button:contains('Close'):visible", "Unable to find close button after setting rule condition.");

                    //Check there are no rule builder dialog is left open.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data:visible", 0, "Rule builder dialog is still present even after clicking on Close button.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".any-row-or .rule-info-no-debug span:contains('Name'):visible", "Input value 'Name' is not displayed on rule info after creating and adding all condition for OR condition.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".any-row-or .rule-info-no-debug span:contains('is')", "Condition - IS is not added for OR condition");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".any-row-or .rule-info-no-debug span:contains('robina'):last", "Given Value on mapping 'robina' is not added for OR condition.");

                    //Start the debugger
                    DebugDialog debugDialog = designer.Header.Debug();
                    // The debugger opens only after the save completes, so the test waits for
                    // saving before it looks for the debugger window.
                    designer.Header.WaitForSaving();  //rule auto saves when debug dialog gets launched.
                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window #debugger-root:visible", "Debugger window is not displayed after clicking on debug rule.");

                    //Provide debug input on unit test input tab
                    // Check for If,Either, Or  condition validation when using valid value for If coondition
                    ProvideValueOnInputBoxAndClickOnRun(debugDialog, "a");
                    // The debugger may open on another tab; the results below are read from the
                    // RULE tab, so that tab must be active first.
                    CheckRuleTabIsActiveIfNotClickOnIt(waitableDriver, driver);

                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .rule-info-success-text .dpc-rule-step-evaluation__verb:contains(Contains)", "If condition is expected to be true for valid input but getting false.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .any-row-either .rule-info-failure-text .dpc-rule-step-evaluation:visible", "Either condition is expected to be false when IF condition is true for input value 'a'.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .any-row-or .rule-info-failure-text .dpc-rule-step-evaluation", "Or condition is expected to be false when IF condition is true for input value 'a'.");
                    // CheckFinalResult compares with Contains, so "False" is matched as a
                    // substring of the result label's text.
                    CheckFinalResult(waitableDriver, "False", "Final result does not match.");

                    //Start new unit test after checking button availability.
                    CreateNewSession(waitableDriver, driver);

                    //Provide debug input on unit test input tab
                    //Check for If,Either, Or  condition validation when using invalid value for If coondition
                    ProvideValueOnInputBoxAndClickOnRun(debugDialog, "b");
                    CheckRuleTabIsActiveIfNotClickOnIt(waitableDriver, driver);

                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .rule-info-failure-text .dpc-rule-step-evaluation__verb:contains(Contains):visible", "If condition is expected to be false but getting true for invalid input.");
                    CheckFinalResult(waitableDriver, "False", "Final result does not match.");

                    //Start new unit test after checking button availability.
                    CreateNewSession(waitableDriver, driver);

                    //Provide debug input on unit test input tab
                    //Check for If,Either, Or condition validation when If and Either condition should be true
                    ProvideValueOnInputBoxAndClickOnRun(debugDialog, "admin");
                    CheckRuleTabIsActiveIfNotClickOnIt(waitableDriver, driver);

                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .rule-info-success-text .dpc-rule-step-evaluation__verb:contains(Contains):visible", "If condition is expected to be true for valid input but getting false.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .any-row-either .rule-info-success-text .dpc-rule-step-evaluation:visible", "Either condition is expected to be true for input value 'admin'.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .any-row-or .rule-info-normal:visible", "Or condition is expected not be executed when IF and Either condition is true for input value 'admin'.");
                    CheckFinalResult(waitableDriver, "True", "Final result does not match.");

                    //Start new unit test after checking button availability.
                    CreateNewSession(waitableDriver, driver);

                    //Provide debug input on unit test input tab
                    //Check for If,Either, Or condition validation when If and OR condition should be true
                    ProvideValueOnInputBoxAndClickOnRun(debugDialog, "robina");
                    CheckRuleTabIsActiveIfNotClickOnIt(waitableDriver, driver);

                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .rule-info-success-text .dpc-rule-step-evaluation__verb:contains(Contains):visible", "If condition is expected to be true for valid input but getting false.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .any-row-either .rule-info-failure-text .dpc-rule-step-evaluation:visible", "Either condition is expected to be false when OR and If condition is true for input value 'robina'.");
                    WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .rule-debugger:visible .all-rule-content-row .any-row-or .rule-info-success-text .dpc-rule-step-evaluation:visible", "Or condition is expected to be true when for input value 'robina'.");
                    CheckFinalResult(waitableDriver, "True", "Final result does not match.");
                }
                finally
                {
                    //Delete the newly created rule.
                    ORM<ElementRegistration> elementORM = new ORM<ElementRegistration>();
                    // Runs on success and on failure. If creation failed before the lookup, ruleID
                    // is still the initial empty string.
                    elementORM.Delete(ruleID, true);
                }
            }, openApp: true, username: "admin@company.example", password: "admin");
        }

        [Test]
        public void SaveDialogAferDebug()
        {
            // Runs without the explicit login used above; the two trailing arguments are passed to
            // the runner as they stand.
            WebTestRunner.RunTest(driver =>
            {
                // Set through the out parameter of CreateStatementRule; the finally block deletes
                // by this value.
                string ruleID = null;
                try
                {
                    // "My Designs" folder list page; CreateStatementRule later looks the rule up
                    // in the same folder, so both must agree.
                    HomePage portalHomePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    portalHomePage.WaitForPortalSpinner();
                    string ruleName = WebTestsHelper.GetUniqueText("Rule");

                    // Creates the rule and opens it in the designer. Both the ID, needed for
                    // cleanup and reloads, and the page model come back through out parameters.
                    CreateStatementRule(driver, UserContextHolder.GetCurrent(), ruleName, portalHomePage, out ruleID, out RuleDesignerPage designer);

                    //Add InputData
                    DataDesignerPage inputTab = designer.OpenInputDataDesigner(expectInputNode: true);
                    // An input is added before the first debug run so that the later reload can
                    // show whether opening the debugger kept it.
                    inputTab.ListView.AddRow("inputTest");
                    inputTab.SaveAndClose();
                    designer.WaitUntilSpinnerGone();
                    designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("inputTest");

                    //Debug the rule
                    designer.Header.Debug();
                    designer.WaitUntilSpinnerGone();

                    //Close the debugger
                    DebugDialog debugDialog = new DebugDialog(designer);
                    debugDialog.Close();

                    //CHECK PLATFORM-2837
                    FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
                    designer.WaitUntilSpinnerGone();

                    // Reload designer to verify inputs are valid
                    designer = new RuleDesignerPage(driver, ruleID, ruleName);

                    //Verify inputs are valid
                    FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == ruleName, "Fail: Correct rule name is not displayed on designer header, expected '" + ruleName + "' but getting '" + designer.Header.DesignerEntityName + "'");
                    // Although Debug() was used, the input from before is not expected after the
                    // reload, so it is added again below before the final save.
                    designer.CheckPromptDoesNotShowInputs();

                    inputTab = designer.OpenInputDataDesigner(expectInputNode: true);
                    inputTab.ListView.AddRow("inputTest");
                    inputTab.SaveAndClose();
                    designer.WaitUntilSpinnerGone();
                    designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("inputTest");

                    // Debug again
                    designer.Header.Debug();
                    designer.WaitUntilSpinnerGone();

                    // Close debugger and rule
                    debugDialog = new DebugDialog(designer);
                    debugDialog.Close();

                    //CHECK PLATFORM-2837
                    FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
                    designer.WaitUntilSpinnerGone();
                    // Closing the designer with unsaved changes brings up the "Save Rule"
                    // registration dialog that is handled next.
                    designer.Header.Close();

                    // Save the rule
                    ElementRegistrationDialog ruleNameDialog = new ElementRegistrationDialog(designer, "Save Rule");
                    ruleNameDialog.Save();
                    designer.Header.WaitForSaving();

                    //Check designer page is closed
                    FrameworkUnitTestAssertion.Assert(designer.IsDesignerGetsClosed(), "Fail: Rule designer does not gets closed when saving the rule after clicking on debug then close.");

                    //CHECK PLATFORM-2898
                    //Goto the report viewer and verify the entity as well as action buttons are getting loaded.
                    portalHomePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    portalHomePage.WaitUntilSpinnerGone();

                    ReportViewerPart reportViewerPart = portalHomePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Switched to Grid so that rows can be found by name and row actions run
                    // through the grid view API.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer of 'My Apps' folder's list page.");

                    // Make sure our new rule is present
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(ruleName), "Fail: '" + ruleName + "' rule is not created under 'My Apps' " + "Designer Project".ToLower() + ".");

                    // Edit the rule
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(ruleName, "Edit Rule");

                    // Reload designer to verify inputs are valid
                    designer = new RuleDesignerPage(driver, ruleID, ruleName, 0);

                    //Verify inputs are valid
                    FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == ruleName, "Fail: Correct rule name is not displayed on designer header, expected '" + ruleName + "' but getting '" + designer.Header.DesignerEntityName + "'");
                    // This time the input must still be there: after a real save it is part of the
                    // stored rule, unlike after the debug-only round trip above.
                    designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("inputTest");

                }
                finally
                {
                    ORM<ElementRegistration> elementORM = new ORM<ElementRegistration>();
                    // Cleanup by the ID from CreateStatementRule; this call takes only the ID,
                    // unlike the first test.
                    elementORM.Delete(ruleID);

                }
            }, null, false);
        }

        /// <summary>
        /// Checks the dependency warning shown when a rule used elsewhere is saved, then confirms
        /// that each dependent form validates against the new value. The designer setting is
        /// changed in the middle of the method and restored in finally.
        /// </summary>
        private void RuleDependencyWarningMessage()
        {
            DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
            // The original threshold is read before the browser run so that the finally block can
            // write it back.
            var initialValueOfDependentEntities = designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows;

            WebTestRunner.RunTest(driver =>
            {
                RuleDesignerPage ruleDesigner = new RuleDesignerPage(driver, RULE_USED_IN_MULTIPLE_ENTITIES_ID, RULE_USED_IN_MULTIPLE_ENTITIES_NAME);
                // A fresh value is set as the rule's constant, so the dependent forms can pass
                // validation only if they use the rule as just saved.
                string val2 = WebTestsHelper.GetUniqueText("RV");
                ruleDesigner.OpenRuleBuilderLayer();
                ruleDesigner.ClickLayerButton("Next");
                ruleDesigner.SelectVerb("Contains").ClickLayerButton("Next");
                // Layer 3 is the value step of the builder. Ctrl+A then Delete clears the old
                // constant before val2 is typed, so the two values are not joined.
                WebElementHelper.SendKeysToPropertyEditorTextBox(WebTestsHelper.GetWaitableDriver(driver), ruleDesigner.GetRuleBuilderLayer(3), "value__constant", Keys.Control + "a" + Keys.Delete, val2);
                ruleDesigner.ClickLayerButton("Done").CloseRuleBuilderLayer();
                // Closing with changes brings up the Save Rule dialog; saving then triggers the
                // dependency warning instead of closing at once.
                ruleDesigner.ClickClose();
                ElementRegistrationDialog ruleNameDialog = new ElementRegistrationDialog(ruleDesigner, "Save Rule");
                ruleNameDialog.Save();

                WarningMessageDialog warningMessageDialog = new WarningMessageDialog(ruleDesigner);
                FrameworkUnitTestAssertion.Assert(warningMessageDialog.IsDialogLoaded(), "Fail: Warning dialog does not get loaded.");

                // The message text includes the dependency count and must match exactly, so the
                // four dependents of this rule are part of what the test expects.
                string expectedWarningMessage = "This Rule has 4 dependencies, you may need to change them too. Do you want to continue?";
                string actualWarningMessage = warningMessageDialog.GetMessage();
                FrameworkUnitTestAssertion.Assert(actualWarningMessage == expectedWarningMessage, "Fail: Warning message does not matched. Expected is '" + expectedWarningMessage + "' and actual is '" + actualWarningMessage + "'");
                // Confirming the warning lets the save go ahead; the spinner wait makes sure it
                // has finished before the forms are run.
                warningMessageDialog.ClickYes();
                ruleDesigner.WaitUntilSpinnerGone();

                HomePageOptions homePageOptions = new HomePageOptions
                {
                    FolderId = RuleDesignerWebTest.DEPENDENCY_ENTITY_FOLDER_ID,
                    PageName = "List"
                };
                HomePage portalHomePage = new HomePage(driver, homePageOptions);
                portalHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Each dependent form is run with the new value. The helper first proves that a
                // wrong value breaks the rule, then that val2 satisfies it.
                RunFormUsingSameEntity(ruleDesigner, "First Dependent Form", "b7853bdc-ba82-49a1-9471-1f1ae8c81aa9", val2);
                RunFormUsingSameEntity(ruleDesigner, "Second Dependent Form", "5f5e6e80-de32-4d85-a57a-8571b13210be", val2);
                RunFormUsingSameEntity(ruleDesigner, "Third Dependent Form", "98de74d0-21d4-4af2-a1f9-2bb16117bd81", val2);
                RunFormUsingSameEntity(ruleDesigner, "Fourth Dependent Form", "44ba68bb-ce97-4be3-9abb-5489728686e0", val2);

                // With the threshold at 0, a rule with one dependency is already over the limit,
                // so the single-entity rule below must also show the warning.
                designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = 0;
                PortalSettingsService.SaveSettings();

                // From here on the setting is changed on the server, so everything after it sits
                // in try and the finally block restores the value read at the start.
                try
                {
                    ruleDesigner = new RuleDesignerPage(driver, RULE_USED_IN_SINGLE_ENTITY_ID, RULE_USED_IN_SINGLE_ENTITY_NAME);
                    val2 = WebTestsHelper.GetUniqueText("RV");
                    ruleDesigner.OpenRuleBuilderLayer();
                    ruleDesigner.ClickLayerButton("Next");
                    ruleDesigner.SelectVerb("Contains").ClickLayerButton("Next");
                    WebElementHelper.SendKeysToPropertyEditorTextBox(WebTestsHelper.GetWaitableDriver(driver), ruleDesigner.GetRuleBuilderLayer(3), "value__constant", Keys.Control + "a" + Keys.Delete, val2);
                    ruleDesigner.ClickLayerButton("Done").CloseRuleBuilderLayer();
                    ruleDesigner.ClickClose();
                    ruleNameDialog = new ElementRegistrationDialog(ruleDesigner, "Save Rule");
                    ruleNameDialog.Save();

                    warningMessageDialog = new WarningMessageDialog(ruleDesigner);
                    FrameworkUnitTestAssertion.Assert(warningMessageDialog.IsDialogLoaded(), "Fail: Warning dialog does not get loaded.");

                    // Same flow as the first rule; only the expected count differs, 1 instead of
                    // 4.
                    expectedWarningMessage = "This Rule has 1 dependencies, you may need to change them too. Do you want to continue?";
                    actualWarningMessage = warningMessageDialog.GetMessage();
                    FrameworkUnitTestAssertion.Assert(actualWarningMessage == expectedWarningMessage, "Fail: Warning message does not matched. Expected is '" + expectedWarningMessage + "' and actual is '" + actualWarningMessage + "'");
                    warningMessageDialog.ClickYes();
                    ruleDesigner.WaitUntilSpinnerGone();

                    // Reloads the dependency folder page so that the report viewer is present for
                    // the form run that follows.
                    portalHomePage = new HomePage(driver, homePageOptions);
                    RunFormUsingSameEntity(ruleDesigner, "RuleUsedInSingleEntity - Form", "ef875e13-2900-4e88-824a-38ad82a58bb1", val2);
                }
                finally
                {
                    // Writes back the original threshold and saves it, so that other tests see the
                    // setting as it was before.
                    designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = initialValueOfDependentEntities;
                    PortalSettingsService.SaveSettings();
                }
            }, null, false);
        }

        /// <summary>
        /// Runs one form from the page's report viewer and checks that its validation follows the
        /// rule. Any text other than valueToTest should break the rule, and valueToTest should
        /// clear the error.
        /// </summary>
        private void RunFormUsingSameEntity(BasePage page, string formName, string textBoxId, string valueToTest)
        {
            // The report viewer is found by a fixed component ID, the same one used on the "My
            // Designs" page in SaveDialogAferDebug.
            ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

            // Waits for the viewer spinner and checks that the viewer and grid view loaded before
            // the row action, so the row lookup does not fail because the grid is still empty.
            reportViewerPart.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Page is not loaded with report viewer having right side as preview panel with actions.");
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report viewer with rightside preview panel with actions is not loaded on Grid View");
            reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(formName, "Run Form");

            FormDialog formDialog = new FormDialog(page);
            // textBoxId differs per form while the submit button ID is the same in every form
            // dialog this helper opens.
            SilverTextBox textBox = formDialog.GetComponentByID<SilverTextBox>(textBoxId);
            SilverButton submitButton = formDialog.GetComponentByID<SilverButton>("0c2059d3-f8f2-4122-9775-da22c2c751ff");

            // "Sample Text" differs from the unique value set in the rule, so the rule's
            // validation message must appear first.
            textBox.Text = "Sample Text";
            FrameworkUnitTestAssertion.Assert(textBox.Validation.HasValidationWithMessage("Validation Rule Broken"), "Fail: Validation tooltip with message does not found on the textbox control.");
            textBox.Text = valueToTest;
            // After the correct value is typed, the validation must clear; the argument 5 bounds
            // how long the helper waits for that.
            FrameworkUnitTestAssertion.Assert(textBox.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the textbox control even after setting the correct value in it.");
            submitButton.Click();
            // Waits for the form dialog to close so that the next call can find the report viewer
            // again.
            formDialog.WaitForFormDialogClosed();
        }

        /// <summary>
        /// Creates a Statement Rule from the secondary "All" action menu, opens it in the designer
        /// and returns its server ID. The ID is found by name in the "My Designs" folder, so the
        /// caller must create on that folder's page.
        /// </summary>
        private static void CreateStatementRule(RemoteWebDriver driver, AbstractUserContext userContext, string ruleName, HomePage homePage, out string ruleID, out RuleDesignerPage designer)
        {
            PortalActionsBar actionBar = new PortalActionsBar(homePage);

            //Assert action bar is present.
            FrameworkUnitTestAssertion.Assert(actionBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on " + "Designer Project".ToLower() + ".");

            // Unlike ClickOnCreateRuleAndProvideRuleName, this uses the Secondary category with an
            // "All" group to reach "Create Rule".
            actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Rule");
            CreateEntityDialog createEntityDialog = new EitherOrDialog(homePage, "Create Rule").Create<CreateEntityDialog>();
            // Requires "Statement Rule" at position 1 among the offered templates before selecting
            // it.
            createEntityDialog.AssertTemplateOrder("Statement Rule", 1);

            createEntityDialog.SelectTemplate("Statement Rule");

            CreateEntityNameDialog nameDialog = new CreateEntityNameDialog(homePage, "Create Statement Rule");
            // The name field must have focus when the dialog opens, so that typing can start at
            // once.
            FrameworkUnitTestAssertion.Assert(nameDialog.NameHasFocus, "Fail: Name field does not has focus on create rule entity name dialog.");
            nameDialog.Name = ruleName;
            nameDialog.Create();
            // Waits for the portal to finish creating the rule before querying the server;
            // otherwise the lookup could run before the rule exists.
            homePage.WaitForPortalSpinner();

            // Server-side lookup by folder and name. FirstOrDefault takes the first match, so a
            // name shared by several rules would pick whichever comes first.
            var ruleRegistration = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, "MY__DESIGNS__FOLDER__ID", ruleName).FirstOrDefault();

            ruleID = ruleRegistration.GetEntityId();
            // Attaches to the designer that opens after creation and checks that the header shows
            // the given name.
            designer = new RuleDesignerPage(driver, ruleID, ruleName, 0);
            FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == ruleName, "Fail: Correct rule name is not displayed on designer header, expected '" + ruleName + "' but getting '" + designer.Header.DesignerEntityName + "'");
        }

        /// <summary>
        /// Picks the Name input as the anchor data in the open rule builder layer. It checks the
        /// picked sequence and that further items can be chosen after it.
        /// </summary>
        private void SelectNameForAnchorData(BasePage page, WebDriverWait waitableDriver)
        {
            // Restricts the picker to the current .rule-layer, since only the builder layer holds
            // the data picker.
            var element = WebDriverExtender.GetElementByCssSelector(waitableDriver, ".rule-layer", false);
            SequentialPicker sequentialPicker = new SequentialPicker(page, element).PickNext("Name");

            // Position 1 of the sequence must be "Name" with type String, the input the test added
            // in the input data designer.
            FrameworkUnitTestAssertion.Assert(sequentialPicker.SequenceContainsItem(1, "Name", "String"), "Added data input is not displayed: Name should be displayed");
            sequentialPicker.AssertHasNextItems();
        }

        /// <summary>
        /// Creates a Statement Rule from the primary action whose name is contentName. It returns
        /// once the designer surface is visible and leaves the ID lookup to the caller.
        /// </summary>
        private void ClickOnCreateRuleAndProvideRuleName(HomePage portalHomePage, WebDriverWait waitableDriver, RemoteWebDriver driver, string contentName, string ruleName)
        {
            // Waits for the loading overlay to clear first, since the action bar cannot be clicked
            // while it covers the page.
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");

            PortalActionsBar actionBar = new PortalActionsBar(portalHomePage);

            //Click on create rule.
            actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, contentName);

            CreateEntityDialog createEntityDialog = new EitherOrDialog(portalHomePage, contentName).Create<CreateEntityDialog>();

            // Here the template list is checked by name only; CreateStatementRule checks the
            // template's order instead.
            createEntityDialog.AssertTemplateNames("Statement Rule");
            createEntityDialog.SelectTemplate("Statement Rule");

            //On string name dialog write name for rule an click on ok button. 
            CreateEntityNameDialog nameDialog = new CreateEntityNameDialog(portalHomePage, "Create Statement Rule");

            nameDialog.Name = ruleName;
            nameDialog.Create();
            // Allows up to 10 seconds for the spinner after creation before asserting that the
            // designer surface is shown.
            portalHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

            //Check rule designer window is displayed.
            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-surface:visible", "Rule Designer mot visible after providing rule name and clicking on OK button");
        }

        /// <summary>
        /// Starts a new debugger session from the navigation tree and waits until the unit test
        /// runner view with its inputs is visible again.
        /// </summary>
        private void CreateNewSession(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            // Checks that the element is visible before clicking it, so a missing node fails with
            // this message rather than a generic click error.
            WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window #debugger-navigation [id*='newSessionNode_anchor'] .dt-new-session-label:visible", "Create New Session button not found on debugger dialog.");
            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".debugger-window #debugger-navigation [id*='newSessionNode_anchor'] .dt-new-session-label", "Create New Session button not found on debugger dialog.");
            // The runner view must be visible before ProvideValueOnInputBoxAndClickOnRun looks up
            // the Name editor in it.
            WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .unittests-runner:visible", "New Session is not displayed after clicking on Create New Session button.");
        }

        /// <summary>
        /// Types one value into the Name input of the debugger's input grid and starts a run. The
        /// Name editor only exists because the test added that input to the rule.
        /// </summary>
        private void ProvideValueOnInputBoxAndClickOnRun(DebugDialog debugDialog, string inputValueToCheck)
        {
            //Provide debug input on unit test input tab
            var inputPropertyGrid = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid;
            StringEditor stringEditor = inputPropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            // Clears the editor first, so the new value replaces rather than joins the value left
            // from the previous session.
            stringEditor.Clear();
            stringEditor.Text = inputValueToCheck;
            debugDialog.StartDebugging(null, false);
        }

        /// <summary>
        /// Reads the logical result label of the visible rule debugger and checks that its text
        /// contains expectedResult. A missing label fails with its own message before the text is
        /// read.
        /// </summary>
        private void CheckFinalResult(WebDriverWait waitableDriver, string expectedResult, string assertionText)
        {
            var finalResult = WebDriverExtender.GetElementByCssSelector(waitableDriver, ".debugger-window .rule-debugger:visible .logical-result [class*='text-view']:visible", false);
            FrameworkUnitTestAssertion.AssertNotNull(finalResult, "Fail : Logical Result label is missing");
            string result = finalResult.Text;
            // Uses Contains, not equality, so extra text around "True" or "False" in the label
            // does not fail the check; the comparison is case-sensitive.
            FrameworkUnitTestAssertion.Assert(result.Contains(expectedResult), $"Fail : {assertionText}.Expected : '{expectedResult}' but getting '{result}'");
        }

        /// <summary>
        /// Makes the RULE tab of the debugger active. It polls the active tab and clicks RULE
        /// whenever another tab is active, until RULE is shown.
        /// </summary>
        private void CheckRuleTabIsActiveIfNotClickOnIt(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            string tabName = string.Empty;
            // Each poll runs jQuery in the page to read the active tab's text. Returning a
            // non-null value ends the wait, while null makes it poll again.
            var actionMethod = WebDriverExtender.UntilWithoutTimeout(waitableDriver, d => {
                IJavaScriptExecutor js = d as IJavaScriptExecutor;
                if (js != null)
                {
                    tabName = Convert.ToString(js.ExecuteScript($"return $(\"#debugger-content .ui-tabs-nav .ui-state-active .ui-tabs-anchor\").text()"));
                    // The IndexOf check is case-insensitive and already covers the exact-match
                    // case, so any tab text containing "rule" counts as active.
                    if (tabName.Equals("RULE") || tabName.IndexOf("RULE", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        return "closed";
                    }
                    else
                    {
                        // Clicks the RULE tab and then returns null, so the next poll checks
                        // whether the click took effect.
                        WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#debugger-content .ui-tabs-nav .tabItem .ui-tabs-anchor td:contains('RULE')", "Unable to find 'RULE' tab on the rule debugger.");
                    }
                }
                // Also reached when the driver cannot run scripts; the wait then keeps returning
                // null.
                return null;
            });
            // A null result from the wait means RULE never became active, which fails the test.
            FrameworkUnitTestAssertion.AssertNotNull(actionMethod, $"Fail : RULE tab does not become active tab after clicking on it.");
        }

        /// <summary>
        /// Same polling pattern as CheckRuleTabIsActiveIfNotClickOnIt, but driven by element count.
        /// It clicks buttonSelector until exactly one element matches elementSelector.
        /// </summary>
        private void ClickAgainOnButtonIfNavigationIsNotDone(WebDriverWait waitableDriver, RemoteWebDriver driver, string elementSelector, string buttonSelector, string buttonAssertionText, string assertionText)
        {
            var actionMethod = WebDriverExtender.UntilWithoutTimeout(waitableDriver, d =>
            {
                IJavaScriptExecutor js = d as IJavaScriptExecutor;
                if (js != null)
                {
                    // jQuery's length comes back through Selenium as a number object, so
                    // Convert.ToInt32 turns it into an int before the comparison.
                    object isCheckBoxIsPresent = js.ExecuteScript($"return $(\"{elementSelector}\").length");
                    // Only a count of exactly 1 ends the wait. Zero, or two or more matches, leads
                    // to another click.
                    if (Convert.ToInt32(isCheckBoxIsPresent).Equals(1))
                    {
                        return "closed";
                    }
                    else
                    {
                        // Clicks the navigation button again; the next poll counts the elements
                        // afresh.
                        WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, buttonSelector, buttonAssertionText);
                    }
                }
                return null;
            });
            // Fails with assertionText when the wait returns null, that is, when the single target
            // element never appeared.
            FrameworkUnitTestAssertion.AssertNotNull(actionMethod, $"Fail : {assertionText}.");
        }

    }
}
