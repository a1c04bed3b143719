/*
 * Drives a browser through Selenium to find a data structure in a list, open its edit dialog, fill
 * members through a Quick Add dialog, and check the validation and warning feedback shown in that
 * dialog. The usual order is GetDataStructureCellByName, which refreshes the page until the row
 * shows, then OpenDataStructureEditDialog, then InitializeDataStructureDialog.
 * InitializeDataStructureDialog stores the dialog element in dataStructureDialog, and many later
 * members search inside that element. Each check polls with WaitUntil and compares element texts
 * and CSS colors. The small classes at the end carry the input for member and Quick Add steps.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor
{
    /// <summary>
    /// Shared base for data structure dialog page models. The constructor is protected, so only
    /// derived classes create it, and they are expected to set EditDataStructureActionName.
    /// </summary>
    internal class CommonDataStructure : BasePage
    {
        /// <summary>
        /// Class name of each reason entry in the dialog's validation list. Counting these elements
        /// gives GlobalValidationCount, and searching their text finds a specific message.
        /// </summary>
        protected const string VALIDATION_REASON_SELECTOR = "dpc-validation-error__reason";
        /// <summary>
        /// Text of the action menu entry that OpenDataStructureEditDialog clicks. It is matched as
        /// a substring of a span's text.
        /// </summary>
        protected string EditDataStructureActionName { get; set; }

        /// <summary>
        /// Stays null until InitializeDataStructureDialog finds a visible dialog.
        /// </summary>
        protected IWebElement dataStructureDialog = null;
        /// <summary>
        /// Bare class name. InitializeDataStructureDialog adds a leading dot and a :visible suffix
        /// to build the selector.
        /// </summary>
        protected string dataStructureDialogSelector = "edit-data-structure-dlg";
        // due to hard coded theme color
        public string validationBgColor = "rgba(255, 213, 204, 1)";
        /// <summary>
        /// Appended after three spaces to a name in the XPath used by GetDataStructureCellByName.
        /// </summary>
        public string dataStructureNamespace = "[UnitTests.UITesting.DataStructure]";

        protected CommonDataStructure(RemoteWebDriver driver) : base(driver) { }

        public static string GetNewDataStructureName()
        {
            // The "N" format gives 32 hex digits with no hyphens. Keeping the last 10 yields a
            // 16-character name such as "Entity" followed by 10 hex digits.
            string uniqueString = Guid.NewGuid().ToString("N");
            return "Entity" + uniqueString.Substring(uniqueString.Length - 10);
        }

        public void InitializeDataStructureDialog()
        {
            WaitUntil(() =>
            {
                dataStructureDialog = GetElementByCss($".{dataStructureDialogSelector}:visible");
                // A null, stale or hidden match counts as not ready. The null test comes first, so
                // IsStale and Displayed are never called on null.
                if (!(dataStructureDialog != null && !dataStructureDialog.IsStale()) || !dataStructureDialog.Displayed)
                    return false;
                else
                    return true;
            }, TimeSpan.FromSeconds(15));
        }

        /// <summary>
        /// This method handles ok on error dialog itself.
        /// </summary>
        /// <returns></returns>
        public string GetErrorMessage()
        {
            return new ErrorDialog(this).GetErrorMessage();
        }

        /// <summary>
        /// isDisplayed keeps the last poll result, so it reflects the state when waiting stopped.
        /// When assertNotNull is true, a false result throws instead of being returned.
        /// </summary>
        public bool IsValidationDialogDisplayed(bool assertNotNull = true)
        {
            ValidationDialog validationDialog = new ValidationDialog(this);
            bool isDisplayed = false;
            WaitUntil(() => { isDisplayed = validationDialog.IsDisplayed(); return isDisplayed; }, TimeSpan.FromSeconds(8));

            if (assertNotNull && !isDisplayed)
                throw new FrameworkAssertion("Error: Validation dialog is expected to be displayed for data structure while saving it instead it proceed with the validation issues in it.");

            return isDisplayed;
        }

        public void CloseValidationDialog()
        {
            ValidationDialog validationDialog = new ValidationDialog(this);
            validationDialog.ClickYes();
        }

        /// <summary>
        /// Takes an initial snapshot of the element's background color and of any div whose text
        /// contains the message. While either still signals an error, each poll refreshes the grid
        /// and re-reads both values. Whatever the final values are after 8 seconds decides whether
        /// exceptionMessage is thrown.
        /// </summary>
        protected void WaitUntilValidationGone(IWebElement element, string validatioMessage, string exceptionMessage)
        {
            string bgColor = element.GetCssValue("background-color");
            IWebElement validationElementOnPropertyGrid = dataStructureDialog.FindElementSafe(By.XPath("//div[contains(text(), '" + validatioMessage + "')]"));

            WaitUntil(() =>
            {
                if (bgColor == validationBgColor || validationElementOnPropertyGrid != null)
                {
                    RefereshPropertyGrid(element);
                    bgColor = element.GetCssValue("background-color");
                    validationElementOnPropertyGrid = dataStructureDialog.FindElementSafe(By.XPath("//div[contains(text(), '" + validatioMessage + "')]"));
                    // Returning false after re-reading makes the next poll test the fresh values
                    // rather than end the wait.
                    return false;
                }
                else
                    return true;

            }, TimeSpan.FromSeconds(8));

            if ((bgColor == validationBgColor || validationElementOnPropertyGrid != null))
                throw new FrameworkAssertion("Error: " + exceptionMessage);
        }

        /// <summary>
        /// Polls for up to 10 seconds until no reason entries remain in the dialog.
        /// </summary>
        public void WaitUntilAllGlobalIssuesIsGone()
        {
            int allIssues = 0;
            WaitUntil(() =>
            {
                allIssues = dataStructureDialog.FindElementsSafe(By.ClassName(VALIDATION_REASON_SELECTOR)).Count;
                return allIssues == 0;
            }, TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Counted fresh on every read, so successive reads can differ while validation updates.
        /// </summary>
        public int GlobalValidationCount
        {
            get
            {
                return dataStructureDialog.FindElementsSafe(By.ClassName(VALIDATION_REASON_SELECTOR)).Count;
            }
        }

        /// <summary>
        /// Succeeds only when a reason entry contains the message and the element's background
        /// equals validationBgColor. A stale element during a poll just causes a retry. The grid is
        /// refreshed only while the message is missing. The return value repeats the condition on
        /// the last captured values.
        /// </summary>
        protected bool HasValidationWithMessage(IWebElement element, string validatioMessage)
        {
            IWebElement validationElementOnPropertyGrid = null;
            string bgColor = string.Empty;
            WaitUntil(() =>
            {
                try
                {
                    var errors = dataStructureDialog.FindElementsSafe(By.ClassName(VALIDATION_REASON_SELECTOR));
                    validationElementOnPropertyGrid = errors.FirstOrDefault(x => x.Text.Contains(validatioMessage));
                    bgColor = element.GetCssValue("background-color");
                }
                catch (StaleElementReferenceException)
                {
                    return false;
                }

                if (validationElementOnPropertyGrid == null)
                    RefereshPropertyGrid(element);

                return validationElementOnPropertyGrid != null && bgColor == validationBgColor;
            }, TimeSpan.FromSeconds(10));

            return validationElementOnPropertyGrid != null && bgColor == validationBgColor;
        }

        /// <summary>
        /// Same polling as HasValidationWithMessage, but only the message text is checked, not any
        /// color.
        /// </summary>
        protected bool HasWarningWithMessage(IWebElement element, string validatioMessage)
        {
            IWebElement warningElementOnPropertyGrid = null;

            WaitUntil(() =>
            {
                try
                {
                    var warnings = dataStructureDialog.FindElementsSafe(By.ClassName(VALIDATION_REASON_SELECTOR));
                    warningElementOnPropertyGrid = warnings.FirstOrDefault(x => x.Text.Contains(validatioMessage));
                }
                catch (StaleElementReferenceException)
                {
                    return false;
                }

                if (warningElementOnPropertyGrid == null)
                    RefereshPropertyGrid(element);

                return warningElementOnPropertyGrid != null;
            }, TimeSpan.FromSeconds(10));

            return warningElementOnPropertyGrid != null;
        }

        protected bool HasValidationWithMessageForDataStructureTypeName(IWebElement element, string validatioMessage)
        {
            // Data structure type name (entity type name) is not saved yet, it's validated when changed so the def does not get invalidations like
            // other fields. The style of the feedback is also different, so using differnet validation method.

            string validationBorderColor = "rgb(230, 0, 0)";
            // Unlike the other checks, this one compares the element's border-color with
            // validationBorderColor instead of its background.
            IWebElement validationElementOnPropertyGrid = null;
            string borderColor = string.Empty;
            WaitUntil(() =>
            {
                try
                {
                    var errors = dataStructureDialog.FindElementsSafe(By.ClassName(VALIDATION_REASON_SELECTOR));
                    validationElementOnPropertyGrid = errors.FirstOrDefault(x => x.Text.Contains(validatioMessage));
                    borderColor = element.GetCssValue("border-color");
                }
                catch (StaleElementReferenceException)
                {
                    return false;
                }

                if (validationElementOnPropertyGrid == null)
                    RefereshPropertyGrid(element);

                return validationElementOnPropertyGrid != null && borderColor == validationBorderColor;
            }, TimeSpan.FromSeconds(10));

            return validationElementOnPropertyGrid != null && borderColor == validationBorderColor;
        }

        /// <summary>
        /// Opens Quick Add from the link inside DSQuickAdd, clears the textarea, and types each
        /// member name. It waits for each name to show up in the textarea, then presses Enter
        /// between names. It sets the type combo when needed, clicks OK, and waits up to 10 seconds
        /// for the dialog to close.
        /// </summary>
        protected void SetQuickAddValues(QuickAddInfo quickAddInfo)
        {
            dataStructureDialog.FindElement(By.ClassName("DSQuickAdd")).FindElement(By.TagName("a")).Click();

            WaitUntilSpinnerGone();

            WebDriverWait wait = new WebDriverWait(_driver, TimeSpan.FromSeconds(10));
            IWebElement quickAddDialog = WebElementHelper.GetDialogByTitle(wait, "Quick Add", true);

            IWebElement quickAddValueHolder = quickAddDialog.FindElement(By.TagName("textarea"));
            quickAddValueHolder.Click();
            // Ctrl+A followed by Delete clears any text already in the field.
            quickAddValueHolder.SendKeys(Keys.Control + "a" + Keys.Delete);
            for (int i = 0; i < quickAddInfo.DataMembersName.Length; i++)
            {
                string dataMember = quickAddInfo.DataMembersName[i];
                quickAddValueHolder.SendKeys(dataMember);
                WaitUntil(() =>
                {
                    return quickAddValueHolder.Text.Contains(dataMember);
                }, TimeSpan.FromSeconds(10));
                // The assert runs after the wait, so a name that never appears fails with a
                // message that includes the current textarea text.
                FrameworkUnitTestAssertion.Assert(quickAddValueHolder.Text.Contains(dataMember), "quickAddValueHolder should contains: " + dataMember + " and quickAddValueHolder: " + quickAddValueHolder.Text);

                // Enter is sent only between names. For 3 names, i=0 gives 3>1 and i=1 gives 2>1,
                // so Enter is sent, while i=2 gives 1, so no Enter is sent after the last name.
                if (quickAddInfo.DataMembersName.Length - i > 1)
                    quickAddValueHolder.SendKeys(Keys.Enter);

                WaitUntilSpinnerGone();
            }

            // The type combo is left alone for value lists and for the default "String" type.
            if (!quickAddInfo.IsValueList && quickAddInfo.DataMemberType != "String")
            { 
                IWebElement quickAddValueType = quickAddDialog.FindElement(By.ClassName("dpc-combo-box__input"));
                quickAddValueType.SendKeys(Keys.Control + "a" + Keys.Delete);
                quickAddValueType.SendKeys(quickAddInfo.DataMemberType);
                WaitUntilSpinnerGone();
            }

            // Chooses the button whose text is exactly "OK".
            IWebElement okBtn = quickAddDialog.FindElementsSafe(By.ClassName("dp-button")).FirstOrDefault(i => i.Text == "OK");
            okBtn.Click();
            WaitUntilSpinnerGone();

            WaitUntil(() =>
            {
                // A zero-second wait makes each lookup immediate, and the loop ends once the
                // lookup yields null.
                quickAddDialog = WebElementHelper.GetDialogByTitle(new WebDriverWait(_driver, TimeSpan.FromSeconds(0)), "Quick Add", false);
                return quickAddDialog == null;
            }, TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Looks for a span containing the name, three spaces, then dataStructureNamespace. Each
        /// failed poll reloads the page through RefreshPage. After 15 seconds a null result throws.
        /// </summary>
        protected IWebElement GetDataStructureCellByName(string name)
        {
            IWebElement dataStructure = null;
            WaitUntil(() =>
            {
                dataStructure = _driver.FindElementSafe(By.XPath("//span[contains(text(), '" + name + "   " + dataStructureNamespace + "')]"));
                if (!(dataStructure != null && !dataStructure.IsStale()) || !dataStructure.Displayed)
                {
                    RefreshPage();
                    return false;
                }
                else
                {
                    return true;
                }
            }, TimeSpan.FromSeconds(15));

            if (dataStructure == null)
                throw new FrameworkAssertion("Error: Unable to find data structure with name " + name + ".");

            return dataStructure;
        }

        /// <summary>
        /// Waits up to 15 seconds for a visible action menu and throws if none was found. It then
        /// closes any open notification before clicking the entry named by
        /// EditDataStructureActionName.
        /// </summary>
        protected void OpenDataStructureEditDialog()
        {
            IWebElement actionMenu = null;
            WaitUntil(() =>
            {
                actionMenu = _driver.FindElementSafe(By.ClassName("menu-container"));
                if (!(actionMenu != null && !actionMenu.IsStale()) || !actionMenu.Displayed)
                    return false;
                else
                    return true;
            }, TimeSpan.FromSeconds(15));

            if (actionMenu == null)
                throw new FrameworkAssertion("Error: Action menu is not found for Edit Defined Data Structure action");

            new NotificationBox(this).CheckAndCloseNotification(10);

            actionMenu.FindElement(By.XPath("//span[contains(text(), '" + EditDataStructureActionName + "')]")).Click();
        }

        /// <summary>
        /// Clicks the dialog's first dataStructureInput and then the element's own
        /// dataStructureInput, moving focus away and back. This runs inside DoSafeFromStaling. A
        /// null element, or a missing input in either place, leaves focus unchanged.
        /// </summary>
        private void RefereshPropertyGrid(IWebElement element)
        {
            DoSafeFromStaling(() =>
            {
                if (element == null)
                    return;
                IWebElement inputElement = element.FindElementSafe(By.ClassName("dataStructureInput"));
                IWebElement name = dataStructureDialog.FindElementSafe(By.ClassName("dataStructureInput"));
                if (inputElement != null && name != null)
                {
                    name.Click();
                    inputElement.Click();
                }
            });
        }
        /// <summary>
        /// Repeats the notification check and the page reload until both complete without throwing.
        /// Any exception counts as a failed attempt, and the wait uses WaitUntil's default timeout.
        /// </summary>
        protected void RefreshPage()
        {
            WaitUntil(() =>
            {
                try
                {
                    WebElementHelper.CheckNotification(WaitableDriver, _driver);
                    WebElementHelper.RefreshPage(WaitableDriver, _driver);
                    return true;
                }
                catch
                {
                    return false;
                }
            });
        }
        /// <summary>
        /// Builds a new wrapper around the dialog's property grid on each access.
        /// </summary>
        protected BasePropertyGrid RightSidePropertyGrid
        {
            get
            {
                return new BasePropertyGrid(this, dataStructureDialog.FindElementSafe(By.ClassName("dpc-property-grid")));
            }
        }
    }

    /// <summary>
    /// Describes one member of a data structure. IsSimpleType defaults to true, and Advanced holds
    /// optional valid values and categories.
    /// </summary>
    internal class DataMemberInfo
    {
        public string DataMemberName { get; set; }
        public string DataMemberType { get; set; }
        public bool IsSimpleType { get; set; } = true;
        public bool IsList { get; set; }
        public DataMemberAdvanced Advanced { get; set; }

    }
    internal class DataMemberAdvanced
    {
        public string[] ValidValues { get; set; }
        public string[] Categories { get; set; }
    }

    /// <summary>
    /// Input for SetQuickAddValues. DataMembersName lists the names to type in order. A
    /// DataMemberType of "String", the default, or IsValueList set to true skips the type combo.
    /// </summary>
    internal class QuickAddInfo
    {
        public string[] DataMembersName { get; set; }
        public string DataMemberType { get; set; } = "String";
        public bool IsValueList { get; set; }
    }
}
