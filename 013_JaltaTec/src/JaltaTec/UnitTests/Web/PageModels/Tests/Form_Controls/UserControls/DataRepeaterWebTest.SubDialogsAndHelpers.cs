/*
 * Browser tests for a data repeater form control, run through WebTestRunner.RunTest with a
 * RemoteWebDriver. One test checks that rows deleted with the repeater's remove button do not come
 * back when an event button adds a row. Three tests open a sub dialog from a button, a link and an
 * image inside a repeater row, pick an account in a grid, press Done, and check that the chosen
 * value reaches that row's textbox while the first row keeps its own value. Each test creates a
 * RunFlowPage for a flow id and a WebDriverWait with a 60 second timeout, which it passes to the
 * private helpers. RunSubDialogFlowAndCheckDataReturn drives the dialog and then calls
 * CheckValueOnTheControl, which polls a jQuery expression until the expected text appears.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {

        [Test]
        public void TestRemovedRowAreNotShownWhenAddingNewRowViaEventButton()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The page object is built for this flow id and is not used again; the next
                // assertion expects a visible form surface afterwards.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "64ae8b86-66dc-11e7-9bfa-902b34b3f4ae");
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view:visible", "Form not loaded after performing run flow action");
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e']:visible", "Unable to find data repeater control on the form");
                // The selector uses jQuery-only pseudo-classes (:eq, :visible), so focusing is
                // done through ExecuteScript and $ instead of a WebDriver element lookup; it puts
                // focus on the first textbox value holder of the repeater before Remove is
                // clicked.
                driver.ExecuteScript("$(\"" + "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .silvertextbox:eq(0) .valueHolder:visible" + "\").focus()");
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#3374a57c-ab18-42bd-a5a5-528454ff71ee .dataRepeaterRemoveButton:visible", "Unable to find Data Repeater Remove button on the main form");
                // Zero visible item holders means the default row was removed, which is the state
                // the event button must start from.
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:visible", 0, "Default present data row is not removed from the data repeater after clicking Data Repeater Remove Button.");
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#7a55acd2-82d3-4102-9241-bca05aa23de8 button:visible", "Unable to find Event button on the form");
                // Exactly one visible item holder is required: a count above 1 would mean the
                // removed row reappeared together with the new one.
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:visible", 1, "After removing all rows when adding new row using Event Button previously removed rows also displayed.");
            });
        }

        #region DataRepeaterActionTestCases

        /// <summary>
        /// Scenario : 1) Add new item holder on data repeater form using data repeater add button.
        /// 2) On the new item holder added open the subdialog using sub dialog button control.
        /// 3) In the sub dialog select the value from dynamic data grid and run the sub dialog using done button.
        /// 4) Check the value of the text box on the first data repeater gets update.
        /// </summary>
        [Test]
        public void PopUpSubDialogByButtonFromDataRepeaterForm()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Each sub dialog test opens the same flow, whose repeater rows hold a sub dialog
                // button, link and image, each paired with its own textbox index 0, 1 or 2.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "01b6c17b-4ac1-11e7-9bf6-902b34b3f4ae");
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form which has sub dialog control on it");
                // The first run happens while the repeater has a single row, so the button
                // selector has no :eq and matches that row's control; GUEST ACCOUNT is expected in
                // textbox 0 of row 0.
                RunSubDialogFlowAndCheckDataReturn(waitableDriver, driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [data-component-name='SilverSubDataFlowButton'] button:visible", "Button", "GUEST ACCOUNT", "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:eq(0)", "Unable to find first text box on the data repeater form");
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#0f27f71a-58fa-47cb-9b53-cc1b0456b094 .dataRepeaterAddButton", "Unable to find the Data Repeater Add button.");
                // Two visible item holders confirm the Add button created row 1 before the second
                // sub dialog run targets it with :eq(1).
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='datarepeater'] [id*='repeaterItemHolder']:visible", 2, "Repeater item holder is not added on the data repeater after clicking on Data Repeater Add Button when repeater has Sub Dialog button controls on it.");
                // A different account is picked for row 1 so the later check on row 0 can tell
                // whether the second run overwrote the first row.
                RunSubDialogFlowAndCheckDataReturn(waitableDriver, driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverSubDataFlowButton'] button:visible", "Button", "ADMINISTRATOR ACCOUNT", "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(1) .silvertextbox:eq(0)", "Unable to find first text box on the new added item holder on data repeater form");
                // string.Format with no arguments and no braces in the text returns the selector
                // unchanged.
                string firstRepeaterTextBoxSelector = string.Format("[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:eq(0)");
                // The value expression becomes return $("… .silvertextbox:eq(0) input").val()
                // inside CheckValueOnTheControl; row 0 must still read GUEST ACCOUNT after row 1
                // received ADMINISTRATOR ACCOUNT.
                CheckValueOnTheControl(waitableDriver, driver, firstRepeaterTextBoxSelector, "Unable to find first text box on the data repeater form", "(\"" + firstRepeaterTextBoxSelector + " input\").val()", "GUEST ACCOUNT", "Value of textbox on the first repeater gets change when adding new repeater and running subdialog from using sub dialog button present on the new added repeater");
            });
        }

        /// <summary>
        /// Scenario : 1) Add new item holder on data repeater form using data repeater add button.
        /// 2) On the new item holder added open the subdialog using sub dialog link control.
        /// 3) In the sub dialog select the value from dynamic data grid and run the sub dialog using done button.
        /// 4) Check the value of the text box on the first data repeater gets update.
        /// </summary>
        [Test]
        public void PopUpSubDialogByLinkFromDataRepeaterForm()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "01b6c17b-4ac1-11e7-9bf6-902b34b3f4ae");
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form which has sub dialog control on it");
                // Same sequence as the button test, but through the link control and textbox index
                // 1.
                RunSubDialogFlowAndCheckDataReturn(waitableDriver, driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [data-component-name='SilverSubDataFlowLink'] .SubDataFlowLink:visible", "Link", "GUEST ACCOUNT", "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:eq(1)", "Unable to find second textbox on the data repeater form");
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#0f27f71a-58fa-47cb-9b53-cc1b0456b094 .dataRepeaterAddButton", "Unable to find the Data Repeater Add button.");
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='datarepeater'] [id*='repeaterItemHolder']:visible", 2, "Repeater item holder is not added on the data repeater after clicking on Data Repeater Add Button when repeater has Sub Dialog button controls on it.");
                RunSubDialogFlowAndCheckDataReturn(waitableDriver, driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverSubDataFlowLink'] .SubDataFlowLink:visible", "Link", "ADMINISTRATOR ACCOUNT", "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(1) .silvertextbox:eq(1)", "Unable to find second textbox on the new added item holder on data repeater form");
                string firstRepeaterTextBoxSelector = string.Format("[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:eq(1)");
                // Row 0's second textbox must still hold GUEST ACCOUNT after the link in row 1 was
                // used.
                CheckValueOnTheControl(waitableDriver, driver, firstRepeaterTextBoxSelector, "Unable to find first text box on the data repeater form", "(\"" + firstRepeaterTextBoxSelector + " input\").val()", "GUEST ACCOUNT", "Value of textbox on the first repeater gets change when adding new repeater and running subdialog from using sub dialong link control present on the new added repeater");
            });
        }

        /// <summary>
        /// Scenario : 1) Add new item holder on data repeater form using data repeater add button.
        /// 2) On the new item holder added open the subdialog using sub dialog image button control.
        /// 3) In the sub dialog select the value from dynamic data grid and run the sub dialog using done button.
        /// 4) Check the value of the text box on the first data repeater gets update.
        /// </summary>
        [Test]
        public void PopUpSubDialogByImageButtonFromDataRepeaterForm()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "01b6c17b-4ac1-11e7-9bf6-902b34b3f4ae");
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form which has sub dialog control on it");
                // Same sequence through the image control, targeting textbox index 2.
                RunSubDialogFlowAndCheckDataReturn(waitableDriver, driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [data-component-name='SilverSubDataFlowImage'] img:visible", "Image Button", "GUEST ACCOUNT", "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:eq(2)", "Unable to find third textbox on the data repeater form");
                WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#0f27f71a-58fa-47cb-9b53-cc1b0456b094 .dataRepeaterAddButton", "Unable to find the Data Repeater Add button.");
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='datarepeater'] [id*='repeaterItemHolder']:visible", 2, "Repeater item holder is not added on the data repeater after clicking on Data Repeater Add Button when repeater has Sub Dialog button controls on it.");
                RunSubDialogFlowAndCheckDataReturn(waitableDriver, driver, "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverSubDataFlowImage'] img:visible", "Image Button", "ADMINISTRATOR ACCOUNT", "[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(1) .silvertextbox:eq(2)", "Unable to find third textbox on the new added item holder data repeater form");
                string firstRepeaterTextBoxSelector = string.Format("[data-component-id='e754dac4-5e58-4565-9b6e-4fe7ebdab62d'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:eq(2)");
                // Row 0's third textbox must keep GUEST ACCOUNT after the image in row 1 runs the
                // sub dialog.
                CheckValueOnTheControl(waitableDriver, driver, firstRepeaterTextBoxSelector, "Unable to find first text box on the data repeater form", "(\"" + firstRepeaterTextBoxSelector + " input\").val()", "GUEST ACCOUNT", "Value of textbox on the first repeater gets change when adding new repeater and running subdialog form by subdialog image button present on the new added repeater");
            });
        }
        #endregion

        #region HelperMethods
        /// <summary>
        /// Reads the computed CSS property named by colorCss and lets
        /// WebElementHelper.AssertColorOfElement compare it with expectedColor; that result is the
        /// assertion condition, and the message shows the raw CSS value. A null selector is
        /// replaced with an empty string.
        /// </summary>
        private static void CheckColor(WebDriverWait waitableDriver, string controlSelector, string colorCss, string expectedColor, string assertionMessage)
        {
            var webEle = waitableDriver.GetElementByCssSelector(controlSelector ?? "");
            var colorOfTheControl = webEle.GetCssValue(colorCss);
            var colorRGBA = WebElementHelper.AssertColorOfElement(colorOfTheControl, expectedColor);
            FrameworkUnitTestAssertion.Assert(colorRGBA, $"Fail : {assertionMessage} does not match. Expected : {expectedColor} and Getting is {colorOfTheControl}'");
        }

        /// <summary>
        /// Compares the computed height or width string exactly, so expectedSize must match the
        /// browser's format, for example "20px" rather than "20". Null selector or property name
        /// become empty strings.
        /// </summary>
        private static void CheckSize(WebDriverWait waitableDriver, string controlSelector, string heightOrWidth, string expectedSize, string assertionMessage)
        {
            var webEle = waitableDriver.GetElementByCssSelector(controlSelector ?? "");
            var controlSize = webEle.GetCssValue(heightOrWidth ?? "");
            FrameworkUnitTestAssertion.Assert(controlSize == expectedSize, $"Fail : {assertionMessage}. Expected :'{expectedSize}' but getting:'{controlSize}'");
        }
        /// <summary>
        /// Reads the element's value attribute and requires an exact match, unlike
        /// CheckValueOnTheControl, which accepts a substring and polls.
        /// </summary>
        private void FindValueOnControlPresentOnDataRepeater(WebDriverWait waitableDriver, RemoteWebDriver driver, string controlSelector, string controlAssertion, string expectedValue, string assertionForValue)
        {

            var controlElement = waitableDriver.GetElementByCssSelector(controlSelector);
            FrameworkUnitTestAssertion.AssertNotNull(controlElement, "Fail : " + controlAssertion + ".");
            var valueProperty = controlElement.GetAttribute("value");
            FrameworkUnitTestAssertion.Assert(valueProperty.Equals(expectedValue), string.Format("Fail : " + assertionForValue + ".Expected : '{0}' but getting : '{1}'", expectedValue, valueProperty));
        }
        /// <summary>
        /// Opens the home page in its Tiles view, waits up to 5 seconds for the portal spinner,
        /// searches for the flow by name in the designer, clicks its Run Flow action, and then
        /// requires a visible form surface.
        /// </summary>
        private void NavigateToFolderAndRunFlow(WebDriverWait waitableDriver, RemoteWebDriver driver, string flowName)
        {
            HomePage homePage = new HomePage(driver, "b51d5047-d961-11e6-9bdf-902b34b3f4ae", "Tiles");
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
            WebElementHelper.SearchAndClickDesignerElement(driver, waitableDriver, flowName);
            var element = WebElementHelper.GetBaseFlowActionElementByActionName(waitableDriver, "Run Flow");
            element.Click();
            var formLoaded = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
            FrameworkUnitTestAssertion.AssertNotNull(formLoaded, "Fail :  Form is not loaded");
        }

        /// <summary>
        /// Tab is sent only after the target element is found, so the focus check compares the
        /// active element against an element that already exists.
        /// </summary>
        private void CheckFocusAfterTab(WebDriverWait waitableDriver, RemoteWebDriver driver, string controlSelector, string assertionForControl, string assertionForFocus)
        {
            bool hasFocus = false;
            var element = waitableDriver.GetElementByCssSelector(controlSelector ?? "");
            FrameworkUnitTestAssertion.AssertNotNull(element, "Fail : " + assertionForControl);
            WebTestsHelper.PressKey(driver, OpenQA.Selenium.Keys.Tab);
            // Polls until the browser's active element equals the target; hasFocus lives outside
            // the lambda, so the final assertion uses the result of the last poll.
            waitableDriver.UntilWithoutTimeout(d =>
            {
                hasFocus = driver.SwitchTo().ActiveElement().Equals(element);
                return hasFocus;
            });
            FrameworkUnitTestAssertion.Assert(hasFocus, "Fail : " + assertionForFocus);
        }

        /// <summary>
        /// Confirms the control exists, then polls a jQuery expression built by the caller: "return
        /// $" is prefixed to selectorForValue, so ("#x input").val() runs as return $("#x
        /// input").val().
        /// </summary>
        private void CheckValueOnTheControl(WebDriverWait waitableDriver, RemoteWebDriver driver, string controlSelector, string controlAssertion, string selectorForValue, string expectedValue, string textMatchAssertionMessage)
        {
            var controlElement = waitableDriver.GetElementByCssSelector(controlSelector);
            FrameworkUnitTestAssertion.AssertNotNull(controlElement, "Fail : " + controlAssertion + ".");
            // Kept outside the lambda so the failure message can report the last value read.
            string value = string.Empty;
            var result = waitableDriver.UntilWithoutTimeout(d => //Untill method to get latest data from the field after some operation
            {
                if (d is IJavaScriptExecutor js)
                {
                    // Convert.ToString turns a null script result into an empty string, so the
                    // comparisons below do not receive null.
                    value = Convert.ToString(js.ExecuteScript("return $" + selectorForValue));
                    // The Contains test already covers equality, so any value containing the
                    // expected text passes; for example "GUEST ACCOUNT" passes for a field reading
                    // "GUEST ACCOUNT 01".
                    if (value.Equals(expectedValue) || value.Contains(expectedValue))
                    {
                        // Any non-null return ends the wait; null makes it poll again.
                        return "closed";
                    }
                    else
                    {
                        return null;
                    }
                }
                else return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(result, $"Fail :  {textMatchAssertionMessage}. Expected : '{expectedValue}' but getting : '{value}'.");
        }

        /// <summary>
        /// Sequence: click the sub dialog control, confirm the dialog and its grid are visible,
        /// select the row whose AccountID cell contains valueNameToSelect, wait for the row
        /// highlight, press Done, wait for the grid to disappear, then check the textbox picked up
        /// the value.
        /// </summary>
        private void RunSubDialogFlowAndCheckDataReturn(WebDriverWait waitableDriver, RemoteWebDriver driver, string cssSelectorForSubDialogControl, string subDialogType, string valueNameToSelect, string textboxSelector, string assertionForTextBox)
        {
            var subdialogControl = waitableDriver.GetElementByCssSelector(cssSelectorForSubDialogControl);
            // subDialogType is used only in this message, for example "Button", "Link" or "Image
            // Button".
            FrameworkUnitTestAssertion.AssertNotNull(subdialogControl, "Fail : Sub dialog " + subDialogType + " does not found on the form");
            WebTestsHelper.DoSafeFromStaling(waitableDriver, () => { subdialogControl.Click(); }); //click on the sub dialog button to open sub dialog pop up.
            WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='72a1ced6-6e98-4955-a791-d6f0d80e9558']:visible", "Sub Dialog is not shown after clicking on sub dialog control"); //check sub dialog is present
            WebElementHelper.AssertIfElementIsPresent(driver, "#249a4d39-4490-44c9-a903-239a64c555a0 .ui-jqgrid-btable:visible", "Dynamic data grid table does not found on the form");
            // valueNameToSelect is placed unquoted inside jQuery :contains, giving :contains(GUEST
            // ACCOUNT); :contains matches substrings, so a name shared by several rows, such as
            // ACCOUNT, matches all of them.
            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, "#249a4d39-4490-44c9-a903-239a64c555a0 .ui-jqgrid-btable td[aria-describedby*=AccountID]:contains(" + valueNameToSelect + "):visible", valueNameToSelect + " does not found on the data grid.");
            // Done is clicked only once the row has the ui-state-highlight class, so the dialog
            // returns the selected account rather than an empty selection.
            var isRowSelected = waitableDriver.UntilWithoutTimeout(d => //check grid row selected before clicking on done button
            {
                if (d is IJavaScriptExecutor js)
                {
                    // The script returns the result of jQuery hasClass on the cell's parent row,
                    // which is cast straight to bool.
                    var result = (bool)js.ExecuteScript(String.Format("return $(\"#249a4d39-4490-44c9-a903-239a64c555a0 .ui-jqgrid-btable td[aria-describedby*=AccountID]:contains(" + valueNameToSelect + ")\").parent('tr').hasClass(\"ui-state-highlight\")"));
                    if (result == true)
                    {
                        return "Closed";
                    }
                    else
                    {
                        // If the highlight is missing, the cell is clicked again through jQuery
                        // and the wait polls once more.
                        driver.ExecuteScript("$(\"#249a4d39-4490-44c9-a903-239a64c555a0 .ui-jqgrid-btable td[aria-describedby*=AccountID]:contains(" + valueNameToSelect + ")\").click()");
                        return null;
                    }
                }
                else return null;
            });
            // Done is clicked through CheckElementAndExecuteClickEvent, which takes the same
            // waitable driver, driver, selector and message as FindElementAndClickOnIt.
            WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, "#618201ce-04d6-43ad-b4c0-0c9219ba024a button:visible", "Done button does not found on the sub dialog form");
            // Zero visible grid tables is taken as the sign that the sub dialog flow closed.
            WebElementHelper.CheckLengthOfTheElement(waitableDriver, "#249a4d39-4490-44c9-a903-239a64c555a0 .ui-jqgrid-btable:visible", 0, "Sub dialog flow does not closed after clicking on Done button");
            string firstTextboxSelector = String.Format(textboxSelector);
            // Reuses CheckValueOnTheControl so the textbox is polled until its input value
            // contains the selected account name, for example ADMINISTRATOR ACCOUNT for row 1.
            CheckValueOnTheControl(waitableDriver, driver, textboxSelector, assertionForTextBox, "(\"" + textboxSelector + " input\").val()", valueNameToSelect, "Selected value from sub dialog flow is not displayed on the textbox present");
        }

        #endregion
    }
}
