/*
 * End-to-end Selenium test that runs a flow, closes the form dialog the flow shows, opens a
 * process view from the report grid and checks Folder Data parts on that page. It then deletes
 * folder rows through the ORM. The flow id and folder type passed to WebElementHelper.RunFlow are
 * the same values used in the delete conditions. Soft assertions are wrapped in
 * exceptions.Execute, and the try/finally runs the delete even when an unwrapped assertion throws.
 * exceptions.Assert() is called only after the cleanup.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using TorveNor.Utilities.Data;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls"), TestFixture]
    public class FolderDataControlWebTest:BaseUnitTest
    {
        [Test]
        public void FolderDataControlsTest()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ExceptionHolder exceptions = new ExceptionHolder();

                try
                {
                    // Runs before the close button is looked up, because this step is what brings
                    // up the visible form dialog.
                    NavigateToFolderAndRunFlow(waitableDriver, driver);

                    //Closing the form dialog
                    var currentPage = new HomePage(driver);
                    // Only a visible dialog close button matches; notifications are checked just
                    // before the click.
                    IWebElement closeLink = waitableDriver.GetElementByCssSelector("button.ui-dialog-titlebar-close:visible");
                    FrameworkUnitTestAssertion.AssertNotNull(closeLink, "Fail : Unable to find close link on form.");
                    WebElementHelper.CheckNotification(waitableDriver, driver);
                    closeLink.Click();
                    // Expects zero visible .form-surface-view elements after the click, confirming
                    // the dialog closed.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".form-surface-view:visible", 0, "Form dialog does not get close after clicking close link");

                    // The refresh comes before the grid lookup, so the row is searched for in the
                    // reloaded page.
                    currentPage.TopBar.NavigationBar.RefreshPage();

                    //Opening the process view from the report grid
                    IWebElement processData = waitableDriver.GetElementByCssSelector(".dp-report-grid-viewer__cell-holder:contains('CustomProcessViewPage')");
                    FrameworkUnitTestAssertion.AssertNotNull(processData, "Process data not found.");
                    // The row cell is found by its text 'CustomProcessViewPage', and that cell's
                    // default-action element is clicked to open the process view.
                    WebElementExtender.FindElementSafe(processData, By.ClassName("dp-report-grid-viewer__cell-default-action")).Click();

                    //Asserting Folder Data control on Process View Page.
                    string stateValue = CheckFolderDataSilverPartOnProcessViewPage(waitableDriver, ".SilverPartSection div[id*='FolderDataState']", "State", exceptions).Text;
                    // Wrapped in exceptions.Execute, so the assertion runs through the holder
                    // rather than directly here; the state text must equal 'Started' exactly.
                    exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(stateValue.Equals("Started"), string.Format("Fail : Value on Folder Date State does not match. Expected : 'Started' but Getting : {0}.", stateValue)));

                    string textBlockValue = CheckFolderDataSilverPartOnProcessViewPage(waitableDriver, ".FolderDataTextBlockHolder:first .FolderDataTextBlock", "Text Block showing Process view folder name", exceptions).Text;
                    // Uses Contains rather than Equals: the text block only has to include the
                    // process view folder name.
                    exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(textBlockValue.Contains("CustomProcessViewPage"), $"Fail : Value on Folder Date State does not match. Expected : 'CustomProcessViewPage' but Getting : {textBlockValue}." ));

                 
                }
                finally
                {
                    //Deleting the Folder.
                    new ORM<Folder>().Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "cd7acd51-2c9b-11e6-bb8d-005056c00008"), new FieldWhereCondition("folder_type_name", QueryMatchType.Equals, "ProcessViewPageFromFlow"));
                }
                // Runs after the finally block, so the folder is already deleted when held
                // failures are raised.
                exceptions.Assert();
            });
        }

        private void NavigateToFolderAndRunFlow(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            WebElementHelper.RunFlow(driver, "cd7acd51-2c9b-11e6-bb8d-005056c00008", "ProcessViewPageFromFlow");
            IWebElement fileUploadForm = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
            FrameworkUnitTestAssertion.AssertNotNull(fileUploadForm,"Fail : 'Form present on the flow is not loaded when flow is run'.");
            IWebElement fileElement = waitableDriver.GetElementByCssSelector("#256da72b-92f6-4ec2-80dd-b11ad2d3a139 input:visible");
            FrameworkUnitTestAssertion.AssertNotNull(fileElement, "Fail : Unable to find file upload control on the form.");
        }

        /// <summary>
        /// Reads the text of the grid's actions cells through jQuery and takes the EntityID value
        /// from it with JsonUtility; blank grid text gives an empty id, which then fails the
        /// assertion.
        /// </summary>
        private string GetProcessViewEntityId(RemoteWebDriver driver)
        {
            //Getting the Process View Entity Id
            String gridData = driver.ExecuteScript("return $('div.reportViewerData td[aria-describedby*=\"_actions\"]').text()") as string;
            String processViewEntityId = !string.IsNullOrWhiteSpace(gridData) ? JsonUtility.GetValueByName(gridData, "EntityID") : "";
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(processViewEntityId), "Folder Entity Id not Found.");
            return processViewEntityId;
        }

        /// <summary>
        /// Prefixes controlSelector with the fixed visible data-component-id scope, so
        /// '.FolderDataTextBlockHolder:first .FolderDataTextBlock' is searched only inside that
        /// component. The found element is returned to the caller whatever the outcome of the
        /// not-null check routed through the holder.
        /// </summary>
        private  IWebElement CheckFolderDataSilverPartOnProcessViewPage(WebDriverWait waitableDriver, string controlSelector, string assertionMessage, ExceptionHolder exceptions)
        {
            //Assert folder data part on the page that are on the custom process view selected above
            var folderDataControl = waitableDriver.GetElementByCssSelector("[data-component-id='29c60ed4-25ff-4519-97ee-adf1b300b18a']:visible " + controlSelector);
            exceptions.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(folderDataControl, string.Format("Fail : Folder Data {0} silver part not found on the process view page.0", assertionMessage)));

            return folderDataControl;
        }
    }
}
