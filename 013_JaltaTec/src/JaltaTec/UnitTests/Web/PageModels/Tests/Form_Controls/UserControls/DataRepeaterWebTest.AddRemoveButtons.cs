/*
 * Browser tests drive data repeater forms through Selenium and check how their Add and Remove
 * buttons, per-row data flows, form rules, validation and layout behave. Each test passes a lambda
 * to WebTestRunner.RunTest and gets a driver. It opens a flow page by id, builds a 60-second
 * WebDriverWait, then alternates actions (click, focus, type) with checks through
 * WebElementHelper, WebDriverExtender and this class's CheckValueOnTheControl and CheckSize
 * helpers. Tests share no state. The order of steps inside each test matters, because later checks
 * depend on rows added, focused or filled by earlier steps.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// Adds a second row to a repeater whose form has rules, then checks the data flow, the
        /// enable rule and the validation rule inside the new row, and finally removes a row. The
        /// row focused before Remove decides which row disappears.
        /// </summary>
        [Test]
        public void DataRepeaterButtonTestWhenFormRulesAreOnUsed()
        {
            // The driver comes from WebTestRunner.RunTest; everything in this test uses that
            // driver and the one wait built below.
            WebTestRunner.RunTest((driver) =>
            {
                // runFlow is not referenced again, so the test relies only on the page state after
                // this object is constructed.
                RunFlowPage runFlow = new RunFlowPage(driver, "f15c390d-2ffc-11e7-9bf1-902b34b3f4ae");
                // Every explicit wait in this test uses up to 60 seconds, so a check that fails
                // can take that long to report.
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // The two button selectors end in :visible, which is a jQuery pseudo-class rather
                // than standard CSS. They get " input:visible" appended where they are clicked, so
                // the click lands on the inner input of the button wrapper.
                string dataRepeaterAddButtonCssSelector = "#d35f42b8-8145-48ca-975f-84028619ac95 .SilverButtonStyle:visible";
                string dataRepeaterRemoveButtonCssSelector = "#a6ce3388-e72a-4bfb-8f69-994d768f26ed .SilverButtonStyle:visible";

                // Asserts the repeater itself is shown before any button is used;
                // [id^='datarepeater'] matches ids that begin with that prefix.
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");

                // One click on Add should take the row count from one to two, which the next check
                // expects. [id*=...] matches holders whose id contains repeaterItemHolder
                // anywhere.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, dataRepeaterAddButtonCssSelector + " input:visible", "Unable to find Data Repeater Add Button on the form");
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id*='datarepeater'] [id*='repeaterItemHolder']", 2, "Repeater item holder is not added on the data repeater after clicking on Data Repeater Add Button when form rules are present on data repeater form.");

                // All four selectors target :eq(1), the second item holder under jQuery's
                // zero-based indexing, which is the row just added. The second and third textbox
                // selectors use :eq(1) and :eq(2) among SilverTextBox components inside that row.
                string secondRowFirstLabelCssSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [id*='repeaterItemHolder']:eq(1) .silverLabel:first";
                string secondRowFirstTextBoxCssSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [id*='repeaterItemHolder']:eq(1) .silvertextbox:first input.valueHolder:visible";
                string secondRowSecondTextBoxCssSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverTextBox']:eq(1)";
                string secondRowThirdTextBoxCssSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverTextBox']:eq(2)";

                // The field is clicked and then also focused through jQuery's focus(), so it has
                // focus from both the click and the script before text is typed.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, secondRowFirstTextBoxCssSelector, "Unable to find first text box on the second item holder/new added repeater which trigger data flow.");
                driver.ExecuteScript("$(\"[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [id*='repeaterItemHolder']:eq(1) .silvertextbox input.valueHolder\").focus()");
                WebElementHelper.FindElementAndProvideInput(wait, secondRowFirstTextBoxCssSelector, "Unable to find first text box on the second item holder/new added repeater which trigger data flow", "admin");
                // The label in the new row should show "admin", copied from the textbox by the
                // data flow. The fourth argument is the script fragment that reads the label's
                // text() for comparison.
                CheckValueOnTheControl(wait, driver, secondRowFirstLabelCssSelector, "Unable to find first label on the second item holder/new added repeater which shows textbox value using data flow", "(\"" + secondRowFirstLabelCssSelector + "\").text()", "admin", "Data flow not working correctly on new added repeater, label value does not get updated as per the textbox value." + "Label value -");
                // Zero .DisableControl elements under the second textbox means it is enabled while
                // the first textbox holds "admin".
                WebElementHelper.CheckLengthOfTheElement(wait, secondRowSecondTextBoxCssSelector + " .DisableControl", 0, "Second Textbox on data repeater is expected to get enabled but it is disabled when first textbox has valid input on it on the new added repeater.");
                IWebElement elementSecondRowFirstTextBoxCssSelector = WebDriverExtender.GetElementByCssSelector(wait, secondRowFirstTextBoxCssSelector, false);
                // Backspace deletes the last character, turning "admin" into "admi". The next
                // check expects exactly one .DisableControl, because that shorter value no longer
                // satisfies the rule.
                elementSecondRowFirstTextBoxCssSelector.SendKeys(Keys.Backspace);
                WebElementHelper.CheckLengthOfTheElement(wait, secondRowSecondTextBoxCssSelector + " .DisableControl", 1, "Second Textbox on data repeater is expected to get disabled but it is enabled when first textbox has invalid input on it on the new added repeater.");

                // The third textbox of the new row carries a validation rule. It is clicked and
                // script-focused the same way as the first textbox before input.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, secondRowThirdTextBoxCssSelector, "Unable to find third text box on the new added repeater which trigger validation rule");
                driver.ExecuteScript("$(\"" + secondRowThirdTextBoxCssSelector + "\").focus()");
                WebElementHelper.FindElementAndProvideInput(wait, secondRowThirdTextBoxCssSelector + " input.valueHolder:visible", "Unable to find third textbox on the new added repeater/item holder on which validation rule is applied", "Abs");
                // "Abs" is expected to produce exactly one visible .vi-bl-error marker on the
                // third textbox.
                WebElementHelper.CheckLengthOfTheElement(wait, secondRowThirdTextBoxCssSelector + " .vi-bl-error:visible", 1, "Validation is not displayed by on the third text box on the new added repeater/item holder for invalid input on which validation rule is applied");
                // Typing "Admin" is expected to clear the marker, so the following check expects
                // zero visible errors.
                WebElementHelper.FindElementAndProvideInput(wait, secondRowThirdTextBoxCssSelector + " input.valueHolder:visible", "Unable to find third textbox on the new added repeater/item holder on which validation rule is applied", "Admin");
                WebElementHelper.CheckLengthOfTheElement(wait, secondRowThirdTextBoxCssSelector + " .vi-bl-error:visible", 0, "Validation is still visible on the thrid text box on the new added repeater/item holder even after providing correct value on it");

                // The first row (:eq(0)) is clicked and focused before Remove is pressed, so the
                // remove acts on the row that holds focus.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:first input.valueHolder:visible", "Unable to find first textbox on the first item holder on data repeater");
                driver.ExecuteScript("$(\"[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:first input.valueHolder:visible\").focus()");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, dataRepeaterRemoveButtonCssSelector + " input:visible", "Unable to find the Data Repeater Remove button.");
                // Success is judged by value rather than row count: no textbox input in the
                // component may still carry the value attribute 'DESIGNER ACCOUNT'. Attribute
                // selectors match the HTML attribute, not the live typed value.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] .silvertextbox input[value='DESIGNER ACCOUNT']", 0, "Repeater item holder is not removed after clicking on Data Repeater Remove Button when form rules are present on the data repeater form");

            });
        }

        /// <summary>
        /// Opens the same flow as the previous test and checks that an Event Button inside the
        /// repeater form triggers both a data flow and a validation rule on a repeater textbox.
        /// </summary>
        [Test]
        public void EventButtonOnDataRepeaterFormTest()
        {
            // Like every test here, the work runs inside WebTestRunner.RunTest with a fresh
            // driver.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "f15c390d-2ffc-11e7-9bf1-902b34b3f4ae");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");
                // Despite the variable name, :eq(3) picks the fourth SilverTextBox component found
                // inside the repeater, counted zero-based across everything the selector matches.
                string firstRowFirstTextBoxControlCssSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverTextBox']:eq(3)";
                // Before the button is pressed the textbox value must be the empty string, which
                // shows the data flow has not run yet.
                CheckValueOnTheControl(wait, driver, firstRowFirstTextBoxControlCssSelector, "Unable to find textbox on data repeater form on which data flow and validation rule is applied",
                    "(\"" + firstRowFirstTextBoxControlCssSelector + " input\").val()", "", "Textbox shows value even when data flow is not trigged");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverEventButton'] .buttonControl:visible", "Unable to find Event Button on the data repeater form");
                // After the Event Button the same input should read "DESIGNER ACCOUNT", set by the
                // data flow.
                CheckValueOnTheControl(wait, driver, firstRowFirstTextBoxControlCssSelector, "Unable to find textbox on data repeater form on which data flow and validation rule is applied",
                    "(\"" + firstRowFirstTextBoxControlCssSelector + " input\").val()", "DESIGNER ACCOUNT", "Textbox value not match.Event Button on repeater form does not trigger the data flow on the data repeater form");
                // That value is expected to fail the textbox's validation rule, so one
                // .vi-bl-error element must appear. The data flow and the validation are checked
                // together.
                WebElementHelper.CheckLengthOfTheElement(wait, firstRowFirstTextBoxControlCssSelector + " .vi-bl-error", 1, "Validation is not shown on the textbox. Event Button on repeater form does not trigger the validation rule");

                WebElementHelper.FindElementAndProvideInput(wait, firstRowFirstTextBoxControlCssSelector + " input", "Unable to find textbox on data repeater form on which data flow and validation rule is applied", "admin");
                // jQuery's focusout() fires the blur-side handlers after "admin" is typed. The
                // check that follows expects the error count to drop to zero.
                driver.ExecuteScript("$(\"" + firstRowFirstTextBoxControlCssSelector + " input\").focusout()");
                WebElementHelper.CheckLengthOfTheElement(wait, firstRowFirstTextBoxControlCssSelector + " .vi-bl-error", 0, "Validation is stil shown on the textbox even after providing correct value on it");
            });

        }
        /// <summary>
        /// Uses a different flow. It adds two rows, checks the datepicker watermark and the focus
        /// indicator of the clicked row, then runs two data flows. The first fills only the
        /// selected row; the second fills every row.
        /// </summary>
        [Test]
        public void CheckDataRepeaterRowGetsValueViaDataFlow()
        {
            // Runs under WebTestRunner.RunTest with its own driver.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "bf48d080-477e-11e7-9bf5-902b34b3f4ae");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id^='datarepeater']", "Unable to find data repeater control on the form");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#88a0be30-e171-4cb0-9cda-6752d9730d88 .dataRepeaterAddButton:visible", "Unable to find the Data Repeater Add button.");
                // Only visible item holders are counted, so the first Add is expected to leave
                // exactly one visible row.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='datarepeater'] [id*='repeaterItemHolder']:visible", 1, "Repeater item holder is not added on the data repeater after clicking on Data Repeater Add Button.");

                //Check calendar:
                IWebElement calendar = driver.FindElement(By.ClassName("silver-datepicker"));
                // The datepicker is located with By.ClassName on the first element with that class
                // on the page, which here is the one inside the new row.
                FrameworkUnitTestAssertion.AssertNotNull(calendar, "Fail: Datepicker is not visible after adding the row.");
                string watermark = calendar.FindElementSafe(By.ClassName("datepicker-input")).GetAttribute("placeholder");
                // The placeholder must equal the literal "<M/d/yyyy>", angle brackets included.
                FrameworkUnitTestAssertion.Assert(watermark == "<M/d/yyyy>", "Fail: Watermark for datepicker inside data repeater does not matched. Expected '<M/d/yyyy>' and actual is '" + watermark + "'");

                // The second Add should bring the visible row count to two, and clicking :eq(1)
                // then selects the second row.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#88a0be30-e171-4cb0-9cda-6752d9730d88 .dataRepeaterAddButton:visible", "Unable to find the Data Repeater Add button.");
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='datarepeater'] [id*='repeaterItemHolder']:visible", 2, "Repeater item holder is not added on the data repeater after clicking on Data Repeater Add Button for the second time.");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='datarepeater'] [id*='repeaterItemHolder']:eq(1):visible", "Unable to find second row on the data repeater form");

                // The indicator color assertion runs through exceptionHolder.Execute rather than
                // by calling the assertion directly.
                ExceptionHolder exceptionHolder = new ExceptionHolder();
                // The line indicator at :eq(1) belongs to the second row. Its computed
                // background-color is compared with "rgb(255, 0, 0)" to confirm the clicked row is
                // the focused one.
                IWebElement repeaterSecondItemVisualIndicator = WebDriverExtender.GetElementByCssSelector(wait, "[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id^='datarepeater'] [id^='lineindicator']:eq(1)", false);
                string actualColor = repeaterSecondItemVisualIndicator.GetCssValue("background-color");
                bool isColorMatched = WebElementHelper.AssertColorOfElement(actualColor, "rgb(255, 0, 0)");
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(isColorMatched, string.Format("Fail : Line does not get focused when clicked on surface. Color of visual indicator does not match. Expected : {0} and Getting is {1}'", "rgb(255, 0, 0)", actualColor)));

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverTextBox']:first .valueHolder:visible", "Unable to find first name textbox on the data repeater second row");
                driver.ExecuteScript("$(\"[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverTextBox']:first .valueHolder\").focus()");
                // A separate two-second wait is used for the error dialog. A dialog that should
                // not appear is looked for briefly instead of for the full 60 seconds.
                WebDriverWait noWait = new WebDriverWait(driver, TimeSpan.FromSeconds(2));
                IWebElement errorMessage = WebDriverExtender.GetElementByCssSelector(noWait, ".message-dialog", false);

                // The lookup is expected to return null, meaning no .message-dialog appeared after
                // focusing the new row's textbox.
                FrameworkUnitTestAssertion.AssertIsNull(errorMessage, "Fail : Error is displayed after focusing on the textbox present on the new added repeater.");

                // This Event Button's data flow should fill only the selected row. The first
                // textbox of row :eq(1), the row clicked above, is then expected to read
                // "Sheldon".
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#39cf0081-1b13-4568-beab-f07cc8e56dab .buttonControl:visible", "Unable to find the Event Button on the form.");
                string textboxCssSelector = "[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='repeaterItemHolder']:eq(1) [data-component-name='SilverTextBox']:first .valueHolder";
                CheckValueOnTheControl(wait, driver, textboxCssSelector, "Unable to find first textbox on second repeater", "(\"" + textboxCssSelector + "\").val()", "Sheldon", "Selected row on repeater does not get value from the data flow");

                // This button runs the data flow that sets every row. Both row :eq(0) and row
                // :eq(1) are then expected to read "Dave", each check allowing a timeSpanValue of
                // 4.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#687ebe36-849a-48a0-adfc-e7e8000f50b1 .buttonControl:visible", "Unable to find the Event Button on the form which triggers 'Set data on each row' data flow.");
                WebElementHelper.CheckValueOnElement(driver, "$(\"[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='repeaterItemHolder']:eq(0) .silvertextbox:first .valueHolder\").val()", "Dave",
                    "Textbox on first row does not get updated when clicked on Event button which triggers 'Set data on each row' data flow", timeSpanValue: 4);
                WebElementHelper.CheckValueOnElement(driver, "$(\"[data-component-id='bb155035-ea63-4d4e-b600-bddd3b512d7f'] [id*='repeaterItemHolder']:eq(1) .silvertextbox:first .valueHolder\").val()", "Dave",
                    "Data Flow not updating all rows on Data Repeater", timeSpanValue: 4);
            });
        }

        /// <summary>
        /// Checks the rendered size of the Add and Remove buttons on the flow opened here: each
        /// must be 30px high and 150px wide.
        /// </summary>
        [Test]
        public void DataRepeaterButtonSizeTest()
        {
            // Runs under WebTestRunner.RunTest with its own driver.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Each button's presence is asserted first. The CheckSize calls then compare one
                // CSS property at a time with an exact pixel string, such as "height" against
                // "30px".
                WebElementHelper.AssertIfElementIsPresent(driver, "#bc080b21-a65c-4988-98b5-5eb24d3a34de:visible", "Unable to find Data Repeater Add Button on the form");
                CheckSize(wait, "#bc080b21-a65c-4988-98b5-5eb24d3a34de", "height", "30px", "Height of the Data Repeater Add Button does not match with the given value");
                CheckSize(wait, "#bc080b21-a65c-4988-98b5-5eb24d3a34de", "width", "150px", "Width of the Data Repeater Add Button does not match with the given value");

                // Same pair of checks for the Remove button, with the same expected values as the
                // Add button.
                WebElementHelper.AssertIfElementIsPresent(driver, "#7eccfdfc-4638-40c8-9923-587d34cfdd84:visible", "Unable to find Data Repeater Remove Button on the form");
                CheckSize(wait, "#7eccfdfc-4638-40c8-9923-587d34cfdd84", "height", "30px", "Height of the Data Repeater Remove Button does not match with the given value");
                CheckSize(wait, "#7eccfdfc-4638-40c8-9923-587d34cfdd84", "width", "150px", "Width of the Data Repeater Remove Button does not match with the given value");
            });
        }

        /// <summary>
        /// On the same flow as the size test, typing "admin" satisfies the rules that show and
        /// enable controls. Add is then exercised on the always-active first repeater and on the
        /// last repeater that the rule enables.
        /// </summary>
        [Test]
        public void DataRepeaterAddButtonFunctionalityTest()
        {
            // Runs under WebTestRunner.RunTest with its own driver.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // This input drives the hide/show and enable/disable rules, and every later step
                // depends on it holding "admin".
                WebElementHelper.FindElementAndProvideInput(wait, "#a11569be-a525-486a-8bea-42750fa01db4 .silvertextbox input:visible", "Unable to find the textbox which triggers the hide/show and enable/disable data repeaters", "admin");

                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498']:visible", "Unable to find first data repeater on the form");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#bc080b21-a65c-4988-98b5-5eb24d3a34de .SilverButtonStyle input:visible", "Unable to find the first Data Repeater Add button.");
                // After one Add click the first repeater is expected to hold exactly three item
                // holders.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id*='datarepeater'] [id*='repeaterItemHolder']", 3, "Repeater item holder is not added on the first data repeater after clicking on Data Repeater Add Button.");

                // Zero visible .ControlOverlay elements on the last repeater and on its Add button
                // is what counts as enabled here.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='65e65124-9e65-4f1a-bf1f-ad5ce04e7ae4'] .ControlOverlay:visible", 0, "Last Data Repeater is expected to get enabled after providing valid input on the text box but it is still disabled");
                WebElementHelper.CheckLengthOfTheElement(wait, "#4e142824-a7c1-41c9-b969-9056ebc2aa0b .ControlOverlay:visible", 0, "Data Repeater Add Button is expected to get enabled after providing valid input on the text box but it is still disabled");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#4e142824-a7c1-41c9-b969-9056ebc2aa0b .SilverButtonStyle input:visible", "Unable to find the Data Repeater Add button which gets enabled when rule is true.");
                // The enabled Add button should likewise bring the last repeater to three item
                // holders.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='65e65124-9e65-4f1a-bf1f-ad5ce04e7ae4'] [id*='datarepeater'] [id*='repeaterItemHolder']", 3, "Repeater item holder is not added on the last data repeater/enabled data repeater after clicking on Data Repeater Add Button.");
            });
        }

        /// <summary>
        /// Mirror of the Add test. After "admin" is typed, a row is focused and removed in the
        /// first repeater and then in the rule-enabled last repeater, and each must end with one
        /// item holder.
        /// </summary>
        [Test]
        public void DataRepeaterRemoveButtonFunctionalityTest()
        {
            // Runs under WebTestRunner.RunTest with its own driver.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                WebElementHelper.FindElementAndProvideInput(wait, "#a11569be-a525-486a-8bea-42750fa01db4 .silvertextbox input:visible", "Unable to find the textbox which triggers the hide/show and enable/disable data repeaters", "admin");

                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498']:visible", "Unable to find first data repeater on the form");
                // The first textbox of the first repeater is clicked and script-focused so that
                // Remove has a focused row to act on.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id*='datarepeater'] .silvertextbox:first input.valueHolder", "Unable to find textbox on the first item holder on data repeater");
                driver.ExecuteScript("$(\"[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id*='datarepeater'] .silvertextbox:first input.valueHolder\").focus()");
                // Remove is clicked through CheckElementAndExecuteClickEvent rather than
                // FindElementAndClickOnIt. The expected holder count afterwards is 1.
                WebElementHelper.CheckElementAndExecuteClickEvent(wait, driver, "#7eccfdfc-4638-40c8-9923-587d34cfdd84 .SilverButtonStyle input:visible", "Unable to find the first Data Repeater Remove button.");
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id*='datarepeater'] [id*='repeaterItemHolder']", 1, "Repeater item holder is not removed on the first data repeater after clicking on Data Repeater Remove Button.");

                // The Remove button is treated as enabled only when it has no visible
                // .ControlOverlay and exactly one visible .EnableControl. Both checks must pass
                // before it is used.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='65e65124-9e65-4f1a-bf1f-ad5ce04e7ae4'] .ControlOverlay:visible", 0, "Last Data Repeater is expected to get enabled after providing valid input on the text box but it is still disabled");
                WebElementHelper.CheckLengthOfTheElement(wait, "#f88c9767-b1bb-460c-8c3a-88af8f2e54db .ControlOverlay:visible", 0, "Data Repeater Remove Button is expected to get enabled after providing valid input on the text box but it is still disabled");
                WebElementHelper.CheckLengthOfTheElement(wait, "#f88c9767-b1bb-460c-8c3a-88af8f2e54db .EnableControl:visible", 1, "Data Repeater Remove Button is expected to get enabled after providing valid input on the text box but it is still disabled");
                // A row in the last repeater is clicked and then focused before its Remove button
                // is clicked; the repeater is then expected to hold one item holder.
                WebElementHelper.CheckElementAndExecuteClickEvent(wait, driver, "[data-component-id='65e65124-9e65-4f1a-bf1f-ad5ce04e7ae4'] [id*='datarepeater'] .silvertextbox:first input.valueHolder", "Unable to find textbox on the first item holder on data repeater");
                driver.ExecuteScript("$(\"[data-component-id='65e65124-9e65-4f1a-bf1f-ad5ce04e7ae4'] .silvertextbox:first input.valueHolder\").focus()");
                WebElementHelper.CheckElementAndExecuteClickEvent(wait, driver, "#f88c9767-b1bb-460c-8c3a-88af8f2e54db .SilverButtonStyle input:visible", "Unable to find the Data Repeater Remove button which gets enabled when rule is true.");
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='65e65124-9e65-4f1a-bf1f-ad5ce04e7ae4'] [id*='datarepeater'] [id*='repeaterItemHolder']", 1, "Repeater item holder is not removed on the last data repeater after clicking on Data Repeater Remove Button.");

            });
        }

        /// <summary>
        /// On a repeater whose rows come from a defined data structure, it expects two starting
        /// rows. It removes the focused first row, checks that the row holding 'Dave' is gone, then
        /// adds a row and expects two again.
        /// </summary>
        [Test]
        public void CheckWorkingOfDataRepeaterAddAndRemoveButton()
        {
            // Runs under WebTestRunner.RunTest with its own driver.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "d9fbb1b5-2035-11e7-9bef-902b34b3f4ae");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");
                // The null check confirms at least one .itemHolder exists before the count is
                // compared with 2.
                IWebElement itemHolder = WebDriverExtender.GetElementByCssSelector(wait, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id^='datarepeater'] .itemHolder", false);
                FrameworkUnitTestAssertion.AssertNotNull(itemHolder, string.Format("Fail : Unable to find repeater item holder on data repeater."));
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id^='datarepeater'] .itemHolder", 2, "Count of item holder on data repeater does not match as per given");

                // The first row's textbox is clicked and script-focused so that Remove targets
                // that row.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id*='datarepeater'] .silvertextbox:first input.valueHolder", "Unable to find textbox on the first item holder on data repeater");
                driver.ExecuteScript("$(\"[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id*='datarepeater'] .silvertextbox:first input.valueHolder\").focus()");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#c7cf4fd9-158b-4fa8-b08b-51c48783634b .SilverButtonStyle input:visible", "Unable to find the  Data Repeater Remove button.");
                // Removal is proven by value: no textbox input may still carry the value attribute
                // 'Dave'.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] .silvertextbox input[value='Dave']", 0, "On repeater using defined data structure as input type, item holder is not removed on the data repeater after clicking on Data Repeater Remove Button.");

                // After one removal and one Add, the item holder count is expected to be back at
                // two.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#ba8b1a86-25ad-4775-9bfb-087a5c9854d8 .SilverButtonStyle input:visible", "Unable to find the Data Repeater Add button.");
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id^='datarepeater'] .itemHolder", 2, "On repeater using defined data structure as input type, item holder is not add on the data repeater after clicking on Data Repeater Add Button.");
            });
        }

        /// <summary>
        /// Measures the first visible textbox in the repeater before and after Add. Adding a row
        /// must not change its computed height or width.
        /// </summary>
        [Test]
        public void CheckDataRepeaterSizeRemainsSameAfterAddingNewRow()
        {
            // Runs under WebTestRunner.RunTest with its own driver.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "f15c390d-2ffc-11e7-9bf1-902b34b3f4ae");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");

                // The null check makes sure the measurements below are not read from a missing
                // element.
                IWebElement textboxControl = WebDriverExtender.GetElementByCssSelector(wait, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] .silvertextbox:first input.valueHolder:visible", false);
                FrameworkUnitTestAssertion.AssertNotNull(textboxControl, "Fail : Unable to find textbox control on the data repeater form");
                // GetCssValue returns computed values as strings, such as "30px", and these
                // strings are compared exactly later.
                string textboxControlHeightBeforeAdding = textboxControl.GetCssValue("Height");
                string textboxControlWidthBeforeAdding = textboxControl.GetCssValue("Width");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#d35f42b8-8145-48ca-975f-84028619ac95 .SilverButtonStyle input:visible", "Unable to find the Data Repeater Add button on the form");
                // Add should bring the repeater to two item holders before the second measurement.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id*='datarepeater'] [id*='repeaterItemHolder']", 2, "Repeater item holder is not added on the data repeater after clicking on Data Repeater Add Button.");

                // The element is looked up again after Add, so the second reading comes from
                // whatever element now matches the selector.
                IWebElement textboxControlAfterAddition = WebDriverExtender.GetElementByCssSelector(wait, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] .silvertextbox:first input.valueHolder:visible", false);
                string textboxControlHeightAfterAdding = textboxControlAfterAddition.GetCssValue("Height");
                string textboxControlWidthAfterAdding = textboxControlAfterAddition.GetCssValue("Width");

                // Height and width are compared with string Equals, so both the number and the
                // unit must match exactly, for example "30px" against "30px".
                FrameworkUnitTestAssertion.Assert(textboxControlHeightBeforeAdding.Equals(textboxControlHeightAfterAdding), string.Format("Fail : Height of the control on data repeater changes after adding new item holder. Height before adding row :'{0}' Height after adding row :'{1}'.",
                    textboxControlHeightBeforeAdding, textboxControlHeightAfterAdding));
                FrameworkUnitTestAssertion.Assert(textboxControlWidthBeforeAdding.Equals(textboxControlWidthAfterAdding), string.Format("Fail : Width of the control on data repeater changes after adding new item holder. Width before adding row :'{0}' Width after adding row :'{1}'.",
                    textboxControlWidthBeforeAdding, textboxControlWidthAfterAdding));
            });
        }

    }
}
