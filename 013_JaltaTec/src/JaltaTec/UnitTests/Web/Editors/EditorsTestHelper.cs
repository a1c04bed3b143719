/*
 * Static helpers for Selenium UI tests that clear a leftover "Object is locked" dialog, close a
 * designer with a save and then run a row action from a folder's grid report, create a
 * password-authenticated portal account through the account service, and produce random strings or
 * list picks. The methods share no state, and none calls another; the UI helpers act only through
 * the RemoteWebDriver and WebDriverWait passed in.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.Editors
{
    public class EditorsTestHelper
    {
        public static void UnlockLockedObject(WebDriverWait waitableDriver, RemoteWebDriver driver, bool dialogIsRequired = true)
        {
            // checking -  if any object is locked, then first of all need to unlock it.
            // this only happens when a unit test encounter some error and close designer and all dialog and while closing everything automatically a 
            // 'Locked Object' dialog, available on that time is not interacted.
            var isLockedObject = driver.ExecuteScript("return $('span:contains(Object is locked)').closest('.ui-dialog').length");
            if (Convert.ToInt32(isLockedObject) > 0)
            {
                IWebElement lockedObjectMessageDialog = waitableDriver.GetDialogByTitle("Object is locked", dialogIsRequired);

                // When the lookup yields no dialog, nothing is clicked and the method returns
                // quietly.
                if (lockedObjectMessageDialog == null)
                    return;

                IWebElement lockedObjectYesButton = waitableDriver.GetElementByCssSelector(lockedObjectMessageDialog, "#btnYesDialog", false);

                FrameworkUnitTestAssertion.AssertNotNull(lockedObjectYesButton, "Fail : Yes button on 'Object is locked' dialog not found.");

                WebElementHelper.ExecuteClickEvent(lockedObjectYesButton, driver);
            }
        }

        public static void CloseDesignerAndSearchEntity(WebDriverWait waitableDriver, RemoteWebDriver driver, string entityName, string actionName, string folderId, string saveDailogName, string designerCloseCss = "#CloseDesignerEntityImageButton")
        {
            // The lookup only proves the close button exists; the click itself is sent as a jQuery
            // script on the same selector.
            var closeImageElement = waitableDriver.GetElementByCssSelector(designerCloseCss, false);
            FrameworkUnitTestAssertion.AssertNotNull(closeImageElement, "Fail : Designer entity close button not found on form designer.");

            driver.ExecuteScript($"$('{designerCloseCss}').click()");

            var saveDialog = waitableDriver.GetDialogByTitle(saveDailogName);
            FrameworkUnitTestAssertion.AssertNotNull(saveDialog, "Fail: 'Save Form' dialog does not visible after click on close link available on designer page.");

            // The Ok button is looked up on the whole page, not inside saveDialog.
            var saveButton = waitableDriver.GetElementByCssSelector("#btnOk", false);
            FrameworkUnitTestAssertion.AssertNotNull(saveButton, "Fail : 'Save' button not found on 'Save Form' dialog.");

            saveButton.Click();

            // The callback returns null while any .designerWindow element is still present and a
            // text once none are left, so a null result means the designer never closed.
            var designerCloseText = waitableDriver.UntilWithoutTimeout((driver) =>
            {
                if (driver is IJavaScriptExecutor javaScriptExecutor)
                {
                    var designerCount = javaScriptExecutor.ExecuteScript($"return $('.designerWindow').length");

                    if (Convert.ToInt32(designerCount) != 0)
                    {
                        return null;
                    }
                    else
                        return "Designer dialog close completely ";
                }
                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(designerCloseText, $"Fail : Designer dialog does not closed.");

            var searchBox = waitableDriver.GetElementByCssSelector("[id^='SearchBox_']:visible", false);
            FrameworkUnitTestAssertion.AssertNotNull(searchBox, "Fail : Search Box on the Designer Project not found.");

            // Opens the given folder in the "List" view, waits up to five seconds for the portal
            // spinner, then switches the report viewer with the fixed component ID to grid mode,
            // so the row action below runs against grid rows.
            HomePage homePage = new HomePage(driver, folderId, "List");
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

            var reportViewerControl = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            reportViewerControl.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            
            homePage.WaitUntilSpinnerGone();

            reportViewerControl.ReportViewer.GridView.ExecuteActionForRow(entityName, actionName);
        }

        /// <summary>
        /// Having the same logic in several unit tests can re-use this method
        /// </summary>
        public static Account AddNewAccount(string password)
        {
            Account account = new Account();
            // The GUID serves as the account ID and also forms the email address, so each call
            // yields a distinct login.
            account.AccountID = Guid.NewGuid().ToString();
            account.EmailAddress = account.AccountID + "@testmail.example";
            account.EntityFolderID = "ACCOUNTS FOLDER";
            account.CanUsePortal = true;
            account.AuthenticationType = UserAuthenticationType.Password;

            // Runs under a system user context, with null as the third argument.
            AccountService.Instance.AddNewAccount(new SystemUserContext(), account, null, password);
            return account;
        }

        public static string RandomString(int length)
        {
            Random random = new Random();
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            // Each of the length characters is drawn independently from the 36 uppercase letters
            // and digits; length 0 gives an empty string and a negative length makes
            // Enumerable.Repeat throw.
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        public static T PickRandomElement<T>(List<T> elements)
        {
            Random random = new Random();
            // Next(Count) yields an index from 0 to Count - 1; for an empty list it returns 0 and
            // the indexer then throws ArgumentOutOfRangeException.
            var randomIndex = random.Next(elements.Count);

            object element = elements[randomIndex];

            return (T)element;
        }
    }
}
