/*
 * Drives the browser-based rule designer through end-to-end truth table scenarios with Selenium
 * and NUnit. The two creation tests follow one path through the private helpers: create the table
 * from the portal dialog, look up its id by name, add a Name input with a Contains condition whose
 * cell value is "a", set the outcome, save, then debug with "a" expecting success and "b"
 * expecting failure. The converter test instead opens a stored truth table, adds a converter-flow
 * condition and rows, checkpoints the configuration, checks per-row evaluation and restores the
 * checkpoint afterwards. Most helpers poll jQuery-style selectors, asserting a dialog is present
 * before acting and absent afterwards.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Common;
using Decisions.UnitTests.Web.PageModels.Controls;
using Decisions.UnitTests.Web.PageModels.PageControls;
using Decisions.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Tests.Utilities;
using Decisions.UnitTests.Web.Designers;
using System.Linq;
using System.IO;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using Decisions.UnitTests.Web.Designers.Rule.Pages;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    /// <summary>
    /// NUnit fixture whose tests each run inside a WebTestRunner delegate that hands over a
    /// RemoteWebDriver; the category attribute files them under Designer / Rule Designer.
    /// </summary>
    [NUnit.Framework.TestFixture]
    [TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestCategory("Designer", "Rule Designer")]
    public class TruthTableDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Builds a truth table with the default single output, sets its Result cell to a constant
        /// true through the rule builder, then saves and debugs it.
        /// </summary>
        [NUnit.Framework.Test]
        public void CreateSingleDataReturnTruthTableTest()
        {
            // Every step runs inside this delegate, so the driver is already logged in and the
            // finally block below runs before the runner disposes of the browser.
            WebTestRunner.LoginUserAndRunDesignerTest((driver) =>
            {
                // A 60 second wait shared by the helper calls; the page models and
                // WebElementHelper poll through it instead of sleeping.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // The default Guid format has hyphens and no braces, so this leaves 32 hex digits
                // and the name is "TT_" plus those digits. A fresh name on each run lets
                // GetEntityId find exactly the entity created here.
                string uniqueGuid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                string ttName = "TT_" + uniqueGuid;
                // Stays empty if a step fails before GetEntityId returns, and the finally block
                // passes whatever value it holds to Delete.
                string ttId = string.Empty;

                try
                {
                    // The same folder id is later passed to GetEntityId, so the new rule has to
                    // land in this folder for the name lookup to find it.
                    HomePage homePage = new HomePage(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "List");

                    WebElementHelper.CheckVisibility(waitableDriver, "div.loading");

                    // Returns with the rule designer surface already visible, which the id lookup
                    // and the designer page model depend on.
                    this.ClickOnCreateRuleAndSelectTruthTableProvideName(homePage, waitableDriver, driver, "Create Rule", ttName);

                    // The id comes from the data layer rather than the page; it is needed both to
                    // build the designer page model and to delete the entity in finally.
                    ttId = this.GetEntityId(waitableDriver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", ttName);

                    TruthtableDesignerPage truthtableDesigner = null;

                    // The page model is built inside the helper and handed back through the out
                    // parameter so the save and debug steps reuse it.
                    this.AddInputDataAndAddCondition(homePage, waitableDriver, driver, ttId, ttName, out truthtableDesigner);

                    // With one output column the first visible output cell in the rows is the
                    // Result cell whose value is set below.
                    IWebElement resultElement = waitableDriver.GetElementByCssSelector(".rule-surface .tt-table .tt-table__row .tt-table__col-output:visible");

                    FrameworkUnitTestAssertion.AssertNotNull(resultElement, "Unable to Result Cell.");

                    // The edit button inside the cell is clicked only after the pointer is moved
                    // over the cell, so the hover has to come first.
                    Actions hoverUponGroup01Cell = new Actions(driver);
                    hoverUponGroup01Cell.MoveToElement(resultElement).Build().Perform();

                    WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, ".rule-surface .tt-table .tt-table__row .tt-table__col-output .tt-editable-text-item__button", "Unable to find edit icon after hovering");

                    // The Output Overrides section shows that the rule builder opened for the
                    // output cell rather than the condition cell.
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer__data:visible [data-path*='Output Overrides']:visible", "Rule builder is not displayed after clicking on [ignore] link present under Result", 60);

                    // Sets the outcome to the constant true; AddInputDataAndAddCondition has
                    // already set the condition cell to "a".
                    this.ClickOnLinkSelectConstantAndPassValue(waitableDriver, driver);

                    // The rule is saved before debugging, so the debugger runs the version with
                    // the condition and outcome just entered.
                    this.SaveTheCreatedRule(truthtableDesigner, waitableDriver, driver);

                    // Expects "a" to match the Contains condition and "b" not to.
                    this.DebugTheCreatedRule(truthtableDesigner, waitableDriver, driver);
                }

                finally
                {
                    // Removes the created truth table's registration by id so repeated runs do not
                    // pile up TT_ entities.
                    ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                    orm.Delete(ttId);
                }
            });
        }

        /// <summary>
        /// Same setup as the single-output test, then adds a second output named Result, expects
        /// two output columns, and fills both output values through the row's Edit Columns action
        /// before saving and debugging.
        /// </summary>
        [NUnit.Framework.Test]
        public void CreateMultipleDataReturnTruthTableTest()
        {
            WebTestRunner.LoginUserAndRunDesignerTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Gives a unique TT_ name, 32 hex digits after the prefix, as in the single-output
                // test.
                string uniqueGuid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                string ttName = "TT_" + uniqueGuid;
                string ttId = string.Empty;

                try
                {
                    HomePage homePage = new HomePage(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "List");

                    WebElementHelper.CheckVisibility(waitableDriver, "div.loading");

                    this.ClickOnCreateRuleAndSelectTruthTableProvideName(homePage, waitableDriver, driver, "Create Rule", ttName);

                    ttId = this.GetEntityId(waitableDriver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", ttName);

                    TruthtableDesignerPage truthtableDesigner = null;

                    // Leaves one output column and the condition value "a" in place before the
                    // second output is added.
                    this.AddInputDataAndAddCondition(homePage, waitableDriver, driver, ttId, ttName, out truthtableDesigner);

                    // The + button in the table header adds another output data member and opens
                    // the Add Output Data dialog.
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-surface .tt-table__add-output-btn:visible", "+ icon is not visible on rule surface for adding mulitple outcome", 60);

                    WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, ".rule-surface .tt-table__add-output-btn:visible", "Unable to find + icon for adding mulitple outcome");

                    // Naming the new output "Result" clears the required-field error that the next
                    // check expects to be gone.
                    WebElementHelper.FindElementAndProvideInput(waitableDriver, ".ui-dialog [data-path*='Input Data'] [data-label=Name] input:visible", "Name textbox field not found under Input Data node for adding Output data.", "Result");

                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".ui-dialog [data-path*='Input Data'] [data-label=Name] .dpc-validation-outline--error", 0, "Validation is still present even after providing value on Name textbox on Add Output Data dialog");

                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".ui-dialog:contains(Add Output Data) .dp-button:visible", "Unable to find OK button on Add Output Data dialog.");

                    // Zero matching OK buttons means the Add Output Data dialog closed.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".ui-dialog:contains(Add Output Data) .dp-button:visible", 0, "Add Output Data dialog is still visible after clicking on OK button");

                    // Two output columns: the default output plus the Result output just added.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".tt-table__header-row .tt-table__col-output:visible", 2, "Truth Table does not show two result column as we added two output data for multiple return.");

                    // Hovering the row's settings cell is done before the button inside it can be
                    // clicked.
                    IWebElement settingCell = waitableDriver.GetElementByCssSelector(".tt-table__row .tt-table__col-settings .dpc-icon-button");
                    Actions navigateMouseToHoverOverGearIcon = new Actions(driver);
                    navigateMouseToHoverOverGearIcon.MoveToElement(settingCell).Build().Perform();

                    // The element is looked up inside the delegate, so each attempt finds a new
                    // reference instead of reusing settingCell.
                    WebTestsHelper.DoSafeFromStaling(waitableDriver, () =>
                    {
                        IWebElement elementToHover = waitableDriver.GetElementByCssSelector(".tt-table__row .tt-setting-cell .dpc-icon-button");

                        FrameworkUnitTestAssertion.AssertNotNull(elementToHover, "Fail : Unable to find Pencil icon for adding values both input and output rule data");

                        elementToHover.Click();
                    });

                    WebElementHelper.AssertIfElementIsPresent(driver, ".dpc-action-link:contains('Edit Columns'):visible", "Menu showing Edit Column action is not displayed after clicking on Gear icon or unable to perform click action on gear icon.", 60);

                    WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, ".dpc-action-link:contains('Edit Columns'):visible", "Menu displayed after clicking on Gear icon does not display Edit Column action");

                    // The Output Values section lists every output of the row, so both outputs are
                    // edited in one layer.
                    WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer [data-path*='Output Values']:visible", "Rule builder dialog showing both output data is not visible after clicking on Edit Column action", 60);


                    // Poll loop: a non-null return ends the wait and null makes it retry. Each
                    // pass counts checked checkboxes under Output Values; one checked returns the
                    // marker, otherwise the checkbox inputs are clicked through jQuery. For
                    // example, the first pass sees 0, clicks, and the next pass sees 1 and stops.
                    object actionResult = waitableDriver.UntilWithoutTimeout((d) =>
                    {
                        IJavaScriptExecutor js = d as IJavaScriptExecutor;

                        if (js != null)
                        {
                            object status = js.ExecuteScript(string.Format("return $(\".rule-layer__data:visible [data-path*='Output Values'] .dpc-checkbox input:checked\").length"));
                            if (Convert.ToInt32(status).Equals(1))
                            {
                                return "closed";
                            }

                            else
                            {
                                // The click goes through jQuery on every matching input, and the
                                // next pass re-counts rather than trusting this click.
                                driver.ExecuteScript(string.Format("return $(\".rule-layer__data:visible [data-path*='Output Values'] .dpc-checkbox input\").click()"));
                            }
                        }

                        return null;
                    });

                    // A non-null result means the loop ended with exactly one checkbox checked.
                    FrameworkUnitTestAssertion.AssertNotNull(actionResult, "Fail : Unable to select check box value as True");

                    // Gives the added Result output the text value True; the validation check
                    // below confirms the field was accepted.
                    WebElementHelper.FindElementAndProvideInput(waitableDriver, ".rule-layer__data:visible [data-path*='Output Values'] [data-path*='Result'] input[type=text]", "Unable to find textbox for providing value for added output data 'Result'", "True");

                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data:visible [data-path*='Output Values'] [data-path*='Result'] .dpc-validation-outline--error:visible", 0, "Validation is still present even after providing output value on Result textbox");

                    // Clicking the Properties tab acts as a click outside the rule builder; in
                    // AddInputDataAndAddCondition the layer is expected to close after the same
                    // click.
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".dp-panels-root .dp-panel-toggler li:contains('Properties')", "On the right panel unable to find Properties tab");
                    
                    // Saves with both outputs set, then runs the same "a" and "b" debug checks as
                    // the single-output test.
                    this.SaveTheCreatedRule(truthtableDesigner, waitableDriver, driver);

                    this.DebugTheCreatedRule(truthtableDesigner, waitableDriver, driver);


                }

                finally
                {
                }
            });
        }


        #region PRIVATE METHODS
        /// <summary>
        /// Opens the Create Rule action, selects the Truth Table category and template, checks it
        /// is listed first and that the name dialog shows the Truth Table type, enters the name and
        /// waits for the designer surface. contentName is both the action label and the title of
        /// the either-or dialog.
        /// </summary>
        private void ClickOnCreateRuleAndSelectTruthTableProvideName(HomePage homePage, WebDriverWait waitableDriver, RemoteWebDriver driver, string contentName, string truthTableName)
        {
            // Waits for the loading overlay before clicking the action bar, so the click is not
            // taken by the overlay.
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");

            PortalActionsBar portalActionBar = new PortalActionsBar(homePage);
            portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, contentName);

            // Go to Create New Rule dialog
            CreateEntityDialog createEntityDialog = new EitherOrDialog(homePage, contentName).Create<CreateEntityDialog>("Create New");

            createEntityDialog.SelectCategory("Truth Table");
            // Checks Truth Table sits at position 1 in the template order, not only that it
            // exists.
            createEntityDialog.AssertTemplateOrder("Truth Table", 1);

            // GetActiveCategory is read a second time to put the actual category into the failure
            // message.
            FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "Truth Table", "Fail: On 'Create Rule' dialog 'Truth Table' entity list is not selected after clicking on it, getting selected entity category as '" + createEntityDialog.GetActiveCategory() + "'");

            createEntityDialog.AssertTemplateNames("Truth Table");
             
            createEntityDialog.SelectTemplate("Truth Table");

            // The name dialog is located by its title, which depends on the template chosen above.
            CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(homePage, "Create Truth Table");

            var createEntityType = createEntityNameDialog.Type;

            FrameworkUnitTestAssertion.Assert(createEntityType == "Truth Table", "Fail: Correct type name is not displayed 'Create Entity Name' Dialog, expected type name 'Truth Table' but getting '" + createEntityType + "'.");

            createEntityNameDialog.Name = truthTableName;
            // After Create, the portal spinner gets 10 seconds and then the rule surface must be
            // visible; the callers rely on that state.
            createEntityNameDialog.Create();

            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-surface:visible", "Rule Designer mot visible after providing rule name and clicking on OK button");
        }

        /// <summary>
        /// Builds the designer page model, adds an input data member Name, makes the first
        /// condition column Name Contains, and enters "a" in its condition cell. That value is why
        /// the debug runs expect "a" to succeed and "b" to fail.
        /// </summary>
        private void AddInputDataAndAddCondition(BasePage page, WebDriverWait waitableDriver, RemoteWebDriver driver, string ttId, string ttName, out TruthtableDesignerPage truthtableDesigner)
        {
            truthtableDesigner = new TruthtableDesignerPage(driver, ttId, ttName);
            // Adds one input row called Name and saves; the anchor picker below must then offer
            // Name.
            DataDesignerPage clickInputAlleTix = truthtableDesigner.OpenInputDataDesigner(true);
            clickInputAlleTix.ListView.AddRow("Name");
            clickInputAlleTix.SaveAndClose();

            // Saving input data refreshes the designer, so the spinner must clear before the
            // header phrase items are clicked.
            truthtableDesigner.WaitUntilSpinnerGone();

            // Clicks the header placeholder for the data element, which opens the rule layer that
            // SelectNameForAnchorData reads.
            this.ClickOnAnchor(waitableDriver, 1, "[Select Data Element]");

            this.SelectNameForAnchorData(page, waitableDriver);

            this.ClickOnVerb(waitableDriver, 1, "[Pick Verb]");

            // Picks Contains from the verb menu opened by ClickOnVerb.
            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data .dp-datadef-pick li a:contains(Contains):visible", "Contains condition is not displayed on rule builder menu");

            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer__data .dp-datadef-pick li a:contains(Contains):visible", "Contains is not selected after clicking on it.", 60);

            // Closes the rule builder; the following check waits until no visible rule layer data
            // remains.
            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer button:visible", "Close button is not found on rule builder dialog");

            WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data:visible", 0, "Rule Builder is still visible even after clicking outside the dialog");

            // The header phrase now has to read Name and Contains, which shows both picks were
            // applied.
            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-surface .tt-table .tt-phrase-item:contains('Name'):visible", "'Name' data member is not selected as Data Element", 60);

            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-surface .tt-table .tt-phrase-item:contains('Contains'):visible", "'Contains' is not selected as Pick Verb", 60);

            // The first editable text item in the table is the condition cell of the first row.
            IWebElement mappingLink = waitableDriver.GetElementByCssSelector(".tt-editable-text-item");

            FrameworkUnitTestAssertion.AssertNotNull(mappingLink, "Unable to find null link.");

            Actions hoverUponGroup01Cell = new Actions(driver);
            hoverUponGroup01Cell.MoveToElement(mappingLink).Build().Perform();

            WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, ".tt-editable-text-item__button", "Unable to find edit icon after hovering");

            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer__data:visible [data-path*='Inputs']:visible", "Rule builder dialog is not displayed after clicking on [ignore] link present under Add Condtion table for adding codition input data value", 60);

            // Enters "a" as the value the Contains condition compares against.
            WebElementHelper.FindElementAndProvideInput(waitableDriver, ".rule-layer__data [data-path*='Inputs'] input[type=text]:visible", "Unable to find input box for providing value for mapping type", "a");
            WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data .dpc-validation-outline--error:visible", 0, "Validation is shown on input box even after providing value for mapping type");

            // Clicking the Properties tab dismisses the rule builder layer, which the next check
            // confirms.
            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".dp-panels-root .dp-panel-toggler li:contains('Properties')", "On the right panel unable to find Properties tab");

            WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer:visible", 0, "Rule builder dialog is still present after clicking outside the dialog");
        }

        /// <summary>
        /// Passes 2 as the item index and the placeholder text to ClickOnPhraseItem.
        /// </summary>
        private void ClickOnAnchor(WebDriverWait waitableDriver, int columnIndex, string text)
        {
            this.ClickOnPhraseItem(waitableDriver, 2, columnIndex, text);
        }

        /// <summary>
        /// Passes 3 as the item index and the verb placeholder text to ClickOnPhraseItem.
        /// </summary>
        private void ClickOnVerb(WebDriverWait waitableDriver, int columnIndex, string text)
        {
            this.ClickOnPhraseItem(waitableDriver, 3, columnIndex, text);
        }

        /// <summary>
        /// Polls the header phrase items and clicks the first one whose text contains text; if the
        /// wait yields null, it returns without clicking and without asserting.
        /// </summary>
        private void ClickOnPhraseItem(WebDriverWait waitableDriver, int itemIndex, int columnIndex, string text)
        {
            By allPhraseItemsLocator = By.CssSelector(".tt-table .tt-table__header-row .tt-phrase-item");

            IWebElement anchorElement = waitableDriver.UntilWithoutTimeout((driver) => driver.FindElements(allPhraseItemsLocator).FirstOrDefault(s => s.Text.Contains(text)));
            if (anchorElement == null)
            {
                return;
            }

            anchorElement.Click();
        }

        /// <summary>
        /// Waits for the rule layer, walks its sequential picker to Name, and asserts item 1 is
        /// Name of type String and that the picker still offers further items.
        /// </summary>
        private void SelectNameForAnchorData(BasePage page, WebDriverWait waitableDriver)
        {
            IWebElement anchorCore = waitableDriver.UntilWithoutTimeout(driver => driver.FindElementSafe(By.CssSelector(".rule-layer")));

            SequentialPicker SequentialPicker = new SequentialPicker(page, anchorCore);

            SequentialPicker pickerOperation = SequentialPicker.PickNext("Name");

            FrameworkUnitTestAssertion.Assert(pickerOperation.SequenceContainsItem(1, "Name", "String"), "Added data input is not displayed: Name should be displayed");

            pickerOperation.AssertHasNextItems();
        }

        /// <summary>
        /// Runs the saved rule in the debugger twice. With "a" the condition cell must show the
        /// success icon; after a new session, with "b" it must show the failure icon. Each if block
        /// gives a sharper message when the opposite icon is showing: if "a" shows failure,
        /// successEvalCell is null, failureEvalCell is found and AssertIsNull fails with the
        /// "showing Failure" text. If neither icon appears, AssertNotNull fails instead.
        /// </summary>
        private void DebugTheCreatedRule(TruthtableDesignerPage truthtableDesigner, WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            DebugDialog ruleDebugger = truthtableDesigner.Header.Debug();

            // The debugger opens behind a loading overlay that must clear before the input grid is
            // used.
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");

            this.ProvideValueOnInputBoxAndClickOnRun(ruleDebugger, "a");
            // The evaluation icons are read from the RULE tab, so it has to be active before the
            // lookups below.
            this.CheckRuleTabIsActiveIfNotClickOnIt(waitableDriver, driver);

            IWebElement successEvalCell = waitableDriver.GetElementByCssSelector(".debugger-tabs .rule-surface .tt-table .tt-evaluation-cell__success-icon");

            if (successEvalCell == null)
            {
                IWebElement failureEvalCell = waitableDriver.GetElementByCssSelector(".debugger-tabs .rule-surface .tt-table .tt-evaluation-cell__failure-icon");
                FrameworkUnitTestAssertion.AssertIsNull(failureEvalCell, "Fail : Expected Result is Success but showing Failure for valid input.");
            }

            FrameworkUnitTestAssertion.AssertNotNull(successEvalCell, "Fail : Expected result Success is not displayed for valid input.");

            // The second run starts in a new session, so the failure icon below belongs to the "b"
            // run.
            this.CreateNewSession(waitableDriver, driver);

            this.ProvideValueOnInputBoxAndClickOnRun(ruleDebugger, "b");
            this.CheckRuleTabIsActiveIfNotClickOnIt(waitableDriver, driver);

            IWebElement failureEvalCell01 = waitableDriver.GetElementByCssSelector(".debugger-tabs .rule-surface .tt-table .tt-evaluation-cell__failure-icon");

            if (failureEvalCell01 == null)
            {
                IWebElement successEvalCell01 = waitableDriver.GetElementByCssSelector(".debugger-tabs .rule-surface .tt-table .tt-evaluation-cell__success-icon");
                FrameworkUnitTestAssertion.AssertIsNull(successEvalCell01, "Fail : Expected Result is Failure but showing Success for invalid input.");
            }

            FrameworkUnitTestAssertion.AssertNotNull(failureEvalCell01, "Fail : Expected result Failure is not displayed for invalid input.");
        }

        /// <summary>
        /// Clicks Save in the designer header, confirms the Save Rule dialog with #btnOk, waits
        /// until that button is gone, then waits for the header's saving state to finish.
        /// </summary>
        private void SaveTheCreatedRule(TruthtableDesignerPage truthtableDesigner, WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            truthtableDesigner.Header.Save();

            WebElementHelper.AssertIfElementIsPresent(driver, ".ui-dialog #btnOk:visible", "Save Rule dialog is not visible after clicking on Save Rule button", 60);
            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".ui-dialog #btnOk:visible", "Unable to find Save button on Save Rule dialog");
            WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".ui-dialog #btnOk", 0, "Save Rule dialog is still visible even after clicking on Save button.");

            truthtableDesigner.Header.WaitForSaving();
        }

        /// <summary>
        /// Resolves the id through DataFormHelper by folder and name, not through the browser.
        /// </summary>
        private string GetEntityId(WebDriverWait waitableDriver, string folderId, string entityName)
        {
            return DataFormHelper.GetEntityIDByName(folderId, entityName);
        }

        /// <summary>
        /// Clicks the debugger's Create New Session node and waits for a new unit-tests runner
        /// panel.
        /// </summary>
        private void CreateNewSession(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-root-holder #debugger-navigation [id*='newSessionNode_anchor'] .dt-new-session-label:visible", "Create New Session button not found on debugger dialog.", 60);

            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".debugger-root-holder #debugger-navigation [id*='newSessionNode_anchor'] .dt-new-session-label:visible", "Create New Session button not found on debugger dialog.");

            WebElementHelper.AssertIfElementIsPresent(driver, ".debugger-window .unittests-runner", "New Session is not displayed after clicking on Create New Session button.", 60);
        }

        /// <summary>
        /// Clears the Name editor first so the new value replaces the previous run's text instead
        /// of adding to it, then starts the run.
        /// </summary>
        private void ProvideValueOnInputBoxAndClickOnRun(DebugDialog debugDialog, string inputValueToCheck)
        {
            StringEditor editor = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            editor.Clear();
            editor.Text = inputValueToCheck;

            debugDialog.StartDebugging();
        }

        /// <summary>
        /// Sets the output mapping to Constant and its Value checkbox to checked, then closes the
        /// rule builder. Both steps are retry loops that check the state first and act only when it
        /// is not yet reached.
        /// </summary>
        private void ClickOnLinkSelectConstantAndPassValue(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer__data:visible [data-path*='Output Overrides']:visible", "Rule builder is not displayed after clicking on [ignore] link present under Result", 60);

            // Ends once the pick button reads Constant; otherwise it opens the mapping drop-down
            // and picks Constant, then checks again on the next pass.
            object checkConstantOptionResult = waitableDriver.UntilWithoutTimeout((d) =>
            {
                IJavaScriptExecutor js = d as IJavaScriptExecutor;

                if (js != null)
                {
                    object status = js.ExecuteScript(string.Format("return $(\".rule-layer__data:visible [data-path*='Output Overrides'] .dpc-pick-button:contains('Constant')\").length"));
                    if (Convert.ToInt32(status).Equals(1))
                    {
                        return "closed";
                    }

                    else
                    {
                        WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer__data:visible [data-path*='Output Overrides'] .dpc-pick-button", "Unable to find mapping selector link drop down");

                        // Prefixing the callout section selector limits the Constant link to the
                        // opened drop-down.
                        WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, new CalloutLayer().SectionCssSelector + " .dpc-action-link:contains(Constant):visible", "Unable to find constant value on the mapping selector drop down list");
                    }
                }
                return null;
            });

            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer__data:visible [data-label='Value']:visible", "Value checkbox is not displayed after selecting mapping type as constant.", 60);

            // Same check-then-click loop as in the multiple-output test, applied to the Value
            // checkbox of the constant mapping.
            object actionResult = waitableDriver.UntilWithoutTimeout((d) =>
            {
                IJavaScriptExecutor js = d as IJavaScriptExecutor;

                if (js != null)
                {
                    object status = js.ExecuteScript(string.Format("return $(\".rule-layer__data:visible [data-label='Value']:visible input:checked\").length"));
                    if (Convert.ToInt32(status).Equals(1))
                    {
                        return "closed";
                    }

                    else
                    {
                        driver.ExecuteScript(string.Format("return $(\".rule-layer__data:visible [data-label='Value']:visible input\").click()"));
                    }
                }

                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(actionResult, "Fail : Unable to select check box value as True");
            // The checked state is asserted again after the loop, as a check separate from the
            // loop's own count.
            WebElementHelper.AssertIfElementIsPresent(driver, ".rule-layer__data:visible [data-label='Value']:visible input:checked", "Check box value is not as true after clicking on it.", 60);

            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".rule-layer button:contains(Close):visible", "Close button is not found on rule builder dialog");
            WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".rule-layer__data:visible", 0, "Rule builder is still present even after clicking on close button.");
        }

        /// <summary>
        /// Polls the debugger's active tab label and accepts any label containing RULE ignoring
        /// case, so "Rule" matches at index 0. Otherwise it clicks the RULE tab and checks again,
        /// failing the test if the tab never becomes active.
        /// </summary>
        private void CheckRuleTabIsActiveIfNotClickOnIt(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            string activeTabLabel = string.Empty;
            object checkRuleIsSelected = waitableDriver.UntilWithoutTimeout((d) =>
            {
                IJavaScriptExecutor js = d as IJavaScriptExecutor;

                if (js != null)
                {
                    activeTabLabel = Convert.ToString(js.ExecuteScript(string.Format("return $(\"#debugger-content .ui-tabs-nav .ui-state-active .ui-tabs-anchor\").text()")));
                    if (activeTabLabel.Equals("RULE") || activeTabLabel.IndexOf("RULE", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        return "closed";
                    }

                    else
                    {
                        WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#debugger-content .ui-tabs-nav .tabItem .ui-tabs-anchor td:contains('RULE')", "Unable to find 'RULE' tab on the rule debugger.");
                    }
                }

                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(checkRuleIsSelected, string.Format("Fail : RULE tab does not become active tab after clicking on it.")); ;
              }

        /// <summary>
        /// Makes the data element of the condition a converter flow: opens the anchor layer,
        /// switches the variable editor's input type, picks the GetConstantStringConverterFlow flow
        /// in the ConverterFlowId editor, chooses Contains and closes the layer.
        /// </summary>
        private void AddFlowConverterAndAddCondition(TruthtableDesignerPage page, WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            ClickOnAnchor(waitableDriver, 1, "[Select Data Element]");

            IWebElement anchorCore = waitableDriver.UntilWithoutTimeout(d => d.FindElementSafe(By.CssSelector(".rule-layer")));

            page.VariableEditorSelectInputType(2);

            // The property grid is scoped to the open rule layer, so the ConverterFlowId editor is
            // looked up only inside it.
            BasePropertyGrid propertyGrid = new BasePropertyGrid(page, anchorCore);
            SelectElementRegistrationEditor constantStringSelectElementEditor = propertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("ConverterFlowId");
            constantStringSelectElementEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "GetConstantStringConverterFlow");
            page.SelectVerb(new[] { "Contains" });

            page.CloseLayer();
        }

        /// <summary>
        /// Works on a stored truth table instead of creating one: adds a converter-flow condition
        /// and string constants in chosen rows, checkpoints it, and checks each row's evaluation in
        /// the debugger. The finally block restores the checkpoint so the stored table goes back to
        /// its saved state.
        /// </summary>
        [NUnit.Framework.Test]
        public void TruthTableWithConverterInputMapping()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(remoteDriver, TimeSpan.FromSeconds(60));
                // The page model opens the stored truth table by id and name, signing in with the
                // given account.
                TruthtableDesignerPage patternMatcher = new TruthtableDesignerPage(remoteDriver, "1987eb0a-d661-11ea-9423-f8633fdc1c65", "Truth Table Converter Flow Test", "admin@platform.example", "<password>");
                try
                {       
                    patternMatcher.AddRow();
                    
                    // pick the converter flow and the Contains verb
                    this.AddFlowConverterAndAddCondition(patternMatcher, waitableDriver, remoteDriver);
                    
                    // Together with the earlier AddRow this gives the row count that
                    // EnsureRowCount(4) checks.
                    patternMatcher.AddRows(2);

                    // Results
                    patternMatcher.SetStringConstantToCell(1, 0, "val1text", "value"); // true
                    // The first argument picks the row; rows 1 and 3 get values and rows 0 and 2
                    // stay empty.
                    patternMatcher.SetStringConstantToCell(3, 0, "a", "value"); // true

                    // Confirms four rows before the checkpoint, so the saved state includes every
                    // added row.
                    patternMatcher.EnsureRowCount(4);

                    // Create checkpoint, such that we have a clean version that we can restore at the end
                    ConfigurationStorageService.Instance.CreateCheckpoint(Helpers.LoginAndGetSessionUserContext(), "1987eb0a-d661-11ea-9423-f8633fdc1c65", "ConverterFlowTestCheckpoint");

                    // Open Debugger
                    UnitTestsRunnerPage unitTestsRulePage = patternMatcher.OpenUnitTestsPage();

                    // Run Rule
                    TruthTableDebuggerPage debuggerPage = unitTestsRulePage.RunTruthTable();
                    // The expected phrases show the converter yields "val1text". Row 0 has no
                    // value and evaluates false; row 1 "val1text" contains "val1text" and row 3
                    // "val1text" contains "a", so both are true. Row 2 is not checked.
                    debuggerPage.EnsureRuleStepEval(0, 0, "val1text Contains", false);
                    debuggerPage.EnsureRuleStepEval(1, 0, "val1text Contains val1text", true);
                    debuggerPage.EnsureRuleStepEval(3, 0, "val1text Contains a", true);

                }
                finally
                {
                    // Restore the checkpoint, so that we don't leave the data component sitting in the wrong state
                    ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                    // Looks the checkpoint up by its entity name and takes the first match; if it
                    // was never created, nothing is restored.
                    ElementRegistration checkpoint = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, "ConverterFlowTestCheckpoint") }).FirstOrDefault();
                    if (checkpoint != null)
                        ConfigurationStorageService.Instance.RestoreBackup(Helpers.LoginAndGetSessionUserContext(), checkpoint.ComponentRegistrationId);
                }
            });
        }
        #endregion
    }
}
