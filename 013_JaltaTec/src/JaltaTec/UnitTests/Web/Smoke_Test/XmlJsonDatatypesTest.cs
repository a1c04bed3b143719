/*
 * Four UI smoke tests, one per type source (XSD, JSON schema, XML and JSON sample), each create a
 * uniquely named data type through the portal and then delete it again. Each test logs in through
 * WebTestRunner and opens the matching template from the "Create DataTypes/Integration" dialog via
 * NavigateToFolderAndClickOnDatatypesAction. It then types a name and pasted content with
 * GiveInput or ProvideInput, clicks CREATE and uses CheckForElement to wait for the overlay and
 * dialog to disappear. Finally DeleteCreatedStructure finds the row in the report grid, runs a
 * delete action and confirms it through FindAndClickOnDelete. All helpers share one WebDriverWait
 * with a 60 second timeout, created per test.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Threading;

namespace JaltaTec.UnitTests.Web.Smoke_Test
{
    [FrameworkUnitTestCategory("Smoke Test", "Data Types And Integration")]
    [TestFixture]
    public class XmlJsonDatatypesTest : BaseUnitTest
    {
        /// <summary>
        /// XSD text pasted by CreateDeleteTypeFromXSD: one complexType "door" whose sequence holds
        /// an int, a string, a double and a date element. The verbatim string keeps the leading
        /// indentation of every line as part of the pasted text.
        /// </summary>
        private string xsdStructure = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                <xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
                <xs:complexType name=""door"">
                <xs:sequence>
                    <xs:element name=""to"" type=""xs:int""/> 
                    <xs:element name=""from"" type=""xs:string"" />
                    <xs:element name=""heading"" type=""xs:double"" />
                    <xs:element name=""body"" type=""xs:date"" />
                </xs:sequence> 
                </xs:complexType>
                </xs:schema>";

        /// <summary>
        /// Sample XML document for CreateDeleteTypeFromXML: a door with a numeric id, a name, a
        /// decimal price and a repeated tag element. It carries the same record as jsonStructure.
        /// </summary>
        private string xmlStructure = @"<door>
                  <id>1</id>
                  <name>A green door</name>
                  <price>12.50</price>
                  <tags>
                  <tag>home</tag>
                  <tag>green</tag>
                  </tags>
                  </door>";

        /// <summary>
        /// Sample JSON object for CreateDeleteTypesFromJson; doubled quotes in the verbatim string
        /// become single quotes. Its values are a number, a string, a decimal and an array of two
        /// strings.
        /// </summary>
        private string jsonStructure = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
                }";

        /// <summary>
        /// JSON Schema for CreateDeleteTypeFromJsonSchema: an object with two required string
        /// properties and an optional integer "age" that has a minimum of 0.
        /// </summary>
        private string jsonSchema = @"{
                ""title"": ""Example Schema"",
                ""type"":""object"",
                ""properties"":{
                ""firstName"":{
                ""type"": ""string""
                },
                ""lastName"":{
                ""type"": ""string""
                },
                ""age"": {
                ""description"": ""Age in years"",
                ""type"": ""integer"",
                ""minimum"": 0
                }
                },
                ""required"": [""firstName"", ""lastName""]
                }";

        /// <summary>
        /// Test to Create XSD DataStructure and then delete the created XSD Data
        /// </summary>
        [Test]
        public void CreateDeleteTypeFromXSD()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                // One wait object shared by every helper call below, so each element lookup or
                // poll in this test gets the same 60 second limit.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // The default Guid format is 32 hex digits in hyphen-separated groups, so removing
                // "-" leaves 32 hex characters. "XSD_" plus those gives a 36-character name that
                // should not collide with earlier runs.
                string guid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                string structureName = "XSD_" + guid;
                NavigateToFolderAndClickOnDatatypesAction(waitableDriver, driver, "Create Types from XSD", "Create Types from XSD");
                GiveInput(waitableDriver, ".dpc-property-grid [data-label='XSD Structure Name'] input:visible", "Unable to find input area for providing XSD Structure Name", structureName, "XSD Structure Name");
                // A count of 0 error-marked elements means the name was accepted by the form's
                // validation.
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='XSD Structure Name'] .dpc-has-validation-error", 0, "Validation is still present on XSD Structure Name box even after providing valid input");
                GiveInput(waitableDriver, ".dpc-property-grid [data-label='XSD Structure (Paste your structure here)'] textarea", "Unable to find input area for providing XSD Structure", xsdStructure, "XSD Structure");
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='XSD Structure (Paste your structure here)'] .dpc-validation-outline--error", 0, "Validation is still present on XSD Structure box even after providing valid structure");
                // The selector is built as button.dp-button:contains(CREATE), a jQuery-style text
                // match rather than plain CSS.
                FindAndClickOnTheElement(waitableDriver, "button.dp-button:contains(" + "CREATE" + ")", "Unable to find " + "CREATE" + " button on the Create Types from XSD dialog");
                // Count 0 makes CheckForElement wait until no visible dialog overlay remains, so
                // the save has finished before the dialog title is checked.
                CheckForElement(waitableDriver, ".ui-dialog-content-overlay:visible", 0, "It keep showing spinner after clicking on CREATE button to save XSD.");
                CheckForElement(waitableDriver, ".ui-dialog .ui-dialog-titlebar .ui-dialog-title:contains('" + "Create Types from XSD" + "'):visible", 0, "Create Types from XSD dialog is still visible even after clicking on CREATE button.");
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                WebElementHelper.CheckNotification(waitableDriver, driver);
                // The structure is deleted by the same generated name, so the test cleans up what
                // it created.
                DeleteCreatedStructure(waitableDriver, driver, structureName, "Delete XSDData Structure");
            });
        }
        /// <summary>
        /// Test to Create JSON schema DataStructure and then delete created jsonSchema 
        /// </summary>
        [Test]
        public void CreateDeleteTypeFromJsonSchema()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                string guid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                string structureName = "JS_" + guid;
                NavigateToFolderAndClickOnDatatypesAction(waitableDriver, driver, "Create Types from Json Schema", "Create Types from Json Schema");
                // The JSON tests pass a whole jQuery expression to ProvideInput instead of a
                // selector. The typed value is not read back, unlike GiveInput.
                ProvideInput(waitableDriver, "$('.dpc-property-grid [data-label=\"Json Schema Name\"]').find('input[type=\"text\"]')", "Unable to find input area for providing Json Schema Name", structureName);
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='Json Schema Name'] .dpc-has-validation-error", 0, "Validation is still present on Json Schema Name box even after providing valid input");
                ProvideInput(waitableDriver, "$(\".dpc-property-grid [data-label='Json Schema (Paste your schema here)']\").find('textarea')", "Unable to find input area for providing Json Schema", jsonSchema);
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='Json Schema (Paste your schema here)'] .dpc-validation-outline--error", 0, "Validation is still present on Jscon Schema box even after providing valid structure");
                FindAndClickOnTheElement(waitableDriver, "button.dp-button:contains(" + "CREATE" + ")", "Unable to find " + "CREATE" + " button on the Create Types from Json Schema dialog");
                CheckForElement(waitableDriver, ".ui-dialog-content-overlay:visible", 0, "It keep showing spinner after clicking on CREATE button to save Json Schema.");
                CheckForElement(waitableDriver, ".ui-dialog .ui-dialog-titlebar .ui-dialog-title:contains('" + "Create Types from Json Schema" + "'):visible", 0, "Create Types from Json Schema dialog is still visible even after clicking on CREATE button.");
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                WebElementHelper.CheckNotification(waitableDriver, driver);
                // Two rows are removed here. First the row whose label is the generated name plus
                // " [UnitTests.SmokeTestFolder]", through the "Delete Defined Data Structure"
                // action. Then, after the spinner and a notification check, the row named just
                // structureName through the schema delete action.
                DeleteCreatedStructure(waitableDriver, driver, structureName + " [UnitTests.SmokeTestFolder]", "Delete Defined Data Structure");
                WebElementHelper.CheckVisibility(waitableDriver, "div#spinner");
                WebElementHelper.CheckNotification(waitableDriver, driver);
                DeleteCreatedStructure(waitableDriver, driver, structureName, "Delete Json Schema Data Structure");
            });
        }
        /// <summary>
        /// Test to Create XML DataStructure and then delete created xml
        /// </summary>
        [Test]
        public void CreateDeleteTypeFromXML()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                string guid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                string structureName = "XML_" + guid;
                // The template label passed here is "Create Types from XML", while the dialog
                // header is "Create Types from Xml". The two arguments differ in case, so each
                // must match its own place in the UI.
                NavigateToFolderAndClickOnDatatypesAction(waitableDriver, driver, "Create Types from XML", "Create Types from Xml");
                GiveInput(waitableDriver, ".dpc-property-grid [data-label='Xml Structure Name'] input:visible", "Unable to find input area for providing XML Structure Name", structureName, "XML Structure Name");
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='Xml Structure Name'] .dpc-has-validation-error", 0, "Validation is still present on Xml Structure Name box even after providing valid input");
                GiveInput(waitableDriver, ".dpc-property-grid [data-label='Xml Structure (Paste your structure here)'] textarea", "Unable to find input area for providing XML Structure", xmlStructure, "XML Structure");
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='Xml Structure (Paste your structure here)'] .dpc-validation-outline--error", 0, "Validation is still present on Xml Structure box even after providing valid structure");
                FindAndClickOnTheElement(waitableDriver, "button.dp-button:contains(" + "CREATE" + ")", "Unable to find " + "CREATE" + " button on the Create Types from Xml dialog");
                CheckForElement(waitableDriver, ".ui-dialog-content-overlay:visible", 0, "It keep showing spinner after clicking on CREATE button to save XML.");
                CheckForElement(waitableDriver, ".ui-dialog .ui-dialog-titlebar .ui-dialog-title:contains('" + "Create Types from Xml" + "'):visible", 0, "Create Types from Xml dialog is still visible even after clicking on CREATE button.");
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                WebElementHelper.CheckNotification(waitableDriver, driver);
                DeleteCreatedStructure(waitableDriver, driver, structureName, "Delete Xml Data Structure");
            });
        }
        /// <summary>
        /// Test to Create JSON DataStructure and then delete created JSON
        /// </summary>
        [Test]
        public void CreateDeleteTypesFromJson()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                string guid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                // Names use a short "J_" prefix for JSON structures, "JS_" for JSON schemas,
                // "XML_" and "XSD_". This keeps the four tests' rows apart in the same grid.
                string structureName = "J_" + guid;
                NavigateToFolderAndClickOnDatatypesAction(waitableDriver, driver, "Create Types from Json", "Create Types from Json");
                ProvideInput(waitableDriver, "$('.dpc-property-grid [data-label=\"Json Structure Name\"]').find('input[type=\"text\"]')", "Unable to find input area for providing Json Structure Name", structureName);
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='Json Structure Name'] .dpc-has-validation-error", 0, "Validation is still present on Json Structure Name box even after providing valid input");
                ProvideInput(waitableDriver, "$(\".dpc-property-grid [data-label='Json Structure (Paste your structure here)']\").find('textarea')", "Unable to find input area for providing Json Structure", jsonStructure);
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".dpc-property-grid [data-label='Json Structure (Paste your structure here)'] .dpc-validation-outline--error", 0, "Validation is still present on Json Structure box even after providing valid structure");
                FindAndClickOnTheElement(waitableDriver, "button.dp-button:contains(" + "CREATE" + ")", "Unable to find " + "CREATE" + " button on the Create Types from Json dialog");
                CheckForElement(waitableDriver, ".ui-dialog-content-overlay:visible", 0, "It keep showing spinner after clicking on CREATE button to save Json.");
                CheckForElement(waitableDriver, ".ui-dialog .ui-dialog-titlebar .ui-dialog-title:contains('" + "Create Types from Json" + "'):visible", 0, "Create Types from Json dialog is still visible even after clicking on CREATE button.");
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                WebElementHelper.CheckNotification(waitableDriver, driver);
                DeleteCreatedStructure(waitableDriver, driver, structureName, "Delete Json Data Structure");
            });
        }

        /// <summary>
        /// Opens the home page by a fixed page id and waits for both spinner states. It closes any
        /// showing notification before clicking the secondary action "Create DataTypes/Integration"
        /// in the "All" group. The "XML/JSON/CSV" category must be present before it is selected;
        /// then the template named dataTypeName is chosen. The method asserts that a property-grid
        /// dialog titled headerOnDialog is open, so the callers can start filling fields straight
        /// away.
        /// </summary>
        private void NavigateToFolderAndClickOnDatatypesAction(WebDriverWait waitableDriver, RemoteWebDriver driver, string dataTypeName,
            string headerOnDialog)
        {
            HomePage homePage = new HomePage(driver, "52429478-b8fa-11e5-8c06-005056c00008");
            homePage.WaitForPortalSpinner();
            homePage.WaitUntilSpinnerGone();
            PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
            NotificationBox notificationBox = new NotificationBox(homePage);
            notificationBox.CheckAndCloseNotification();
            portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");
            CreateEntityDialog CreateEntityDialog = homePage.GetCreateEntityDialog("Create DataTypes/Integration");
            FrameworkUnitTestAssertion.Assert(CreateEntityDialog.IsCategoryDisplayed("XML/JSON/CSV"),
                $"Fail: On 'Create DataTypes/Integration' dialog 'XML/JSON/CSV' entity category is not displayed.");
            CreateEntityDialog.SelectCategory("XML/JSON/CSV");
            CreateEntityDialog.SelectTemplate(dataTypeName);
            homePage.WaitUntilSpinnerGone();
            PropertyGridDialog unitTestDialog = new PropertyGridDialog(homePage, headerOnDialog, true, true);
            FrameworkUnitTestAssertion.Assert(unitTestDialog.IsDialogDisplayed(), "Fail: Dialog with header as " + headerOnDialog + " is not displayed after clicking on the " + dataTypeName + " action form the 'Create DataTypes/Integration' dialog");
        }

        /// <summary>
        /// Fills a field located by a jQuery expression: click, clear, type, then Tab so the field
        /// loses focus and the form reacts. The half-second pauses before and after Tab give the
        /// page time to handle the typed text. The test fails at once if the expression finds no
        /// element.
        /// </summary>
        private void ProvideInput(WebDriverWait waitableDriver, string cssSelector, string assertionText, string inputValue)
        {
            IWebElement getInput = SmokeTestHelper.GetElementUsingJquery(waitableDriver, cssSelector);
            FrameworkUnitTestAssertion.AssertNotNull(getInput, "Fail : " + assertionText + ".");
            getInput.Click();
            getInput.Clear();
            getInput.SendKeys(inputValue);
            Thread.Sleep(500);
            getInput.SendKeys(Keys.Tab);
            Thread.Sleep(500);
        }

        /// <summary>
        /// Polls the page by running jQuery's length on elementSelector until it equals count;
        /// count 0 means "wait until nothing matches". The lambda returns the marker "closed" on
        /// success and null otherwise. A null result makes the final assertion fail with
        /// assertionMessage.
        /// </summary>
        private void CheckForElement(WebDriverWait waitableDriver, string elementSelector, int count, string assertionMessage)
        {
            var isElementClosed = waitableDriver.UntilWithoutTimeout(d =>
            {
                // Script execution needs a driver that implements IJavaScriptExecutor; otherwise
                // every poll returns null and the condition can never be met.
                IJavaScriptExecutor js = d as IJavaScriptExecutor;
                if (js != null)
                {
                    // The selector is placed inside a double-quoted script string, so it must not
                    // itself contain double quotes; all callers use single quotes inside their
                    // selectors. The script also needs jQuery loaded on the page.
                    object elements = js.ExecuteScript(string.Format("return $(\"{0}\").length", elementSelector));
                    // ExecuteScript returns the length as a boxed number, so Convert.ToInt32 turns
                    // it into an int for the comparison with count.
                    if (Convert.ToInt32(elements) == (count))
                    {
                        return "closed";
                    }
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(isElementClosed, string.Format("Fail : " + assertionMessage + "."));
        }

        /// <summary>
        /// Looks up one element by selector and clicks it, failing with assertionText if no element
        /// comes back.
        /// </summary>
        private void FindAndClickOnTheElement(WebDriverWait waitableDriver, string elementSelector, string assertionText)
        {
            IWebElement getElement = waitableDriver.GetElementByCssSelector(elementSelector);
            FrameworkUnitTestAssertion.AssertNotNull(getElement, "Fail : " + assertionText + ".");
            getElement.Click();
        }

        /// <summary>
        /// Confirms a deletion by pressing the #btOK button inside the dialog that contains a
        /// span.ui-dialog-title. The pointer is moved onto the button with an Actions chain before
        /// the click.
        /// </summary>
        private void FindAndClickOnDelete(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            Actions act = new Actions(driver);
            IWebElement element = SmokeTestHelper.GetElementUsingJquery(waitableDriver, "$('span.ui-dialog-title').closest('div.ui-dialog').find('#btOK')");
            FrameworkUnitTestAssertion.AssertNotNull(element, "Fail : Unable to find 'Yes' button on Delete Defined Data Structure dialog box");
            act.MoveToElement(element).Build().Perform();
            element.Click();
        }

        /// <summary>
        /// Returns to the home page with the same page id used for navigation. It gets the report
        /// viewer part by its component id, switches it to grid view and runs actionNameForDelete
        /// on the row whose text is structureName. The confirmation click follows, so the caller
        /// only supplies the row label and action name.
        /// </summary>
        private void DeleteCreatedStructure(WebDriverWait waitableDriver, RemoteWebDriver driver, string structureName, string actionNameForDelete)
        {
            HomePage homePage = new HomePage(driver, "52429478-b8fa-11e5-8c06-005056c00008");
            // A short 5 second spinner wait is used here, unlike the default wait at navigation
            // time.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
            ReportViewerPart reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is set before the row action, because ExecuteActionForRow goes through the
            // GridView.
            reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportPart.WaitUntilSpinnerGone();
            reportPart.ReportViewer.GridView.ExecuteActionForRow(structureName, actionNameForDelete);
            FindAndClickOnDelete(waitableDriver, driver);
        }
        /// <summary>
        /// Types inputValue into a field found by cssSelector, then reads the value back with
        /// jQuery val() to confirm it stuck. If the value is empty, the same click, clear, type and
        /// Tab steps are repeated and the poll continues. textassertion is used only in the final
        /// failure message.
        /// </summary>
        private void GiveInput(WebDriverWait waitableDriver, string cssSelector, string assertionText, string inputValue, string textassertion)
        {
            IWebElement addInput = waitableDriver.GetElementByCssSelector(cssSelector);
            FrameworkUnitTestAssertion.AssertNotNull(addInput, "Fail : " + assertionText + ".");
            addInput.Click();
            addInput.Clear();
            addInput.SendKeys(inputValue);
            addInput.SendKeys(Keys.Tab);
            Thread.Sleep(500);//This sleep is required as SendKeys of name immediately clear when tab is sent
            // appValue is assigned inside the lambda on each poll; only its emptiness decides
            // whether to retry.
            string appValue = string.Empty;

            var hasStatus = waitableDriver.UntilWithoutTimeout(d =>
            {
                IJavaScriptExecutor js = d as IJavaScriptExecutor;
                if (js != null)
                {
                    // The same cssSelector is reused as a jQuery selector here, so it must be
                    // valid for jQuery (for example ":visible") and free of double quotes. A null
                    // val() result converts to an empty string and so counts as not yet filled.
                    appValue = Convert.ToString(js.ExecuteScript(string.Format("return $(\"{0}\").val()", cssSelector)));

                    if (!string.IsNullOrEmpty(appValue))
                    {
                        return "closed";
                    }
                    else
                    {
                        // The value was cleared or never taken, so the field is typed into again.
                        // Returning null keeps the wait polling, and the next round rereads the
                        // value.
                        addInput.Click();
                        addInput.Clear();
                        addInput.SendKeys(inputValue);
                        addInput.SendKeys(Keys.Tab);
                        return null;
                    }
                }
                return null;
            });
            // hasStatus is non-null only when a poll saw a non-empty value, so this assertion
            // fails if typing never stuck.
            FrameworkUnitTestAssertion.AssertNotNull(hasStatus, string.Format("Fail : Unable to perform sendkeys action while providing {0}", textassertion));
        }
    }
}
