/*
 * Browser tests that run inside WebTestRunner with a Selenium driver and check a data repeater
 * control. They cover a zero-width line indicator when the selection type is None, keyboard tab
 * order across item holders as holders are added and removed, values bound from a data structure,
 * and data flows, visibility and enable rules and validation rules inside the repeater's item
 * form. Each test constructs a RunFlowPage for a flow ID and its own 60-second WebDriverWait, then
 * drives the page through WebElementHelper and partial-class helpers such as CheckFocusAfterTab.
 * Steps within a test depend on earlier ones, because each assertion expects the holder count,
 * focus or value left by the step before it.
 */
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that a repeater whose selection type is None hides its line indicator. After the
        /// first form's button leads to a second form, the first line indicator's computed width
        /// must read exactly "0px".
        /// </summary>
        [Test] 
        public void DataRepeaterNoneSelectionTypeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");

                // The wait is handed to helpers that poll for elements or clicks; calls that take
                // only the driver do not receive this 60-second limit.
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                
                // Selectors in this file use jQuery-only forms such as :visible, :first and
                // :eq(n), which native CSS selector engines reject. They only work when resolved
                // through jQuery, the same library the ExecuteScript calls here use through $.
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view #a11569be-a525-486a-8bea-42750fa01db4:visible", "Form not loaded after performing run flow action");
                // Clicking the first form's button is the step that moves the run to the second
                // form; the next assertion checks for that second form before the repeater is
                // looked up inside it.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#9d6b80ea-9d56-40a9-9784-c9df6ccb7a22 button:visible", "Unable to find simple button control on the first form");
                
                // The second form is located by data-component-id, while the first form was
                // matched by element id with #.
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='62b2a23a-050a-41d7-b5c6-fa181015b5bf']:visible", "Second form not loaded or unable to perform click action button on the first form.");

                // [id^='datarepeater'] matches any element whose id starts with that text, so the
                // test depends only on the repeater sitting inside the given component, not on its
                // full id.
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='780439cd-3045-4376-8258-6c6e2280c823'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form which has selection types as None");

                // :first narrows the match to the first line indicator, so only one row is
                // measured.
                IWebElement mainSurfaceElement = wait.GetElementByCssSelector("[data-component-id='780439cd-3045-4376-8258-6c6e2280c823'] [id^='datarepeater'] [id^='lineindicator']:first", false);
                // GetCssValue returns the computed style as text, for example "0px" for a
                // collapsed indicator or "5px" for a visible one. The check below is therefore a
                // string comparison, not a numeric one.
                string value = mainSurfaceElement.GetCssValue("width");

                // Any width other than the exact text "0px" fails, including "0" or "0.5px", and
                // the actual value is embedded in the failure message.
                FrameworkUnitTestAssertion.Assert(value == "0px", $"Fail : Line indicator is visible on data repeater for selection type 'None. Expected width :'0px' but getting:'{value}'");

            });
        }      
        
        /// <summary>
        /// Tests keyboard tab order through a repeater placed between two main-form textboxes with
        /// tab indexes 1 and 3. It checks the order with one holder, after the repeater's Add
        /// button makes two, after Remove returns to one, and again when an event button's flow
        /// adds the holder, confirming after each round that no message dialog appeared. The final
        /// click is on the Done button.
        /// </summary>
        [Test]
        public void TabbingTestAfterAddingAndRemovingItemHolder()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "64ae8b86-66dc-11e7-9bfa-902b34b3f4ae");

                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='5797c926-dbd6-48aa-a79d-fde170cac544']:visible", "Form not loaded after performing run flow action");
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e']:visible", "Unable to find data repeater control on the form");

                //With Add and Remove Repeater Item Holder Buttons
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible", "Unable to find first textbox on the main form having tab index 1");
                // Focus is set through jQuery after the click so the tab pass starts from this
                // textbox. The CheckFocusAfterTab calls below are ordered as the expected tab
                // path, so each expectation assumes focus sits on the element named by the call
                // before it.
                driver.ExecuteScript("$(\"#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible\").focus()");

                // With one holder the expected path is main textbox 1, then the holder's first and
                // second textboxes, then main textbox 3. :eq is zero-based, so :eq(0) and :eq(1)
                // are the first and second. Each call passes the selector, a not-found message and
                // a wrong-focus message.
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder", "Unable to find first text box on first itemholder on data repeater", "First text box on Data Repeater as Tab Index 2 is expected to get focus when last focus was on the textbox with tab index as 1 present on the main form");
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(1) input.valueHolder", "Unable to find second text box on first itemholder on data repeater", "Second textbox on first item holder of Data Repeater is expected to get focus when last focus was on the first textbox of first item holder");
                // Leaving the last holder field must move focus back out to the main form's tab
                // index 3 textbox.
                CheckFocusAfterTab(wait, driver, "#39edeffb-2e5b-4ac5-b67e-06a68cd2ba75 .silvertextbox .valueHolder:visible", "Unable to find Second text box on the main form having tab index 3", "Second Textbox on main form with tab index 3 is expected get focus after clicking on tab when last focus was on the second/last textbox of item holder on data repeater");

                // Unlike the presence checks above, this call passes 2 and false, and its message
                // treats a visible .message-dialog as the failure. Here, a dialog appearing is
                // what fails the test.
                WebElementHelper.AssertIfElementIsPresent(driver, ".message-dialog:visible", "An error is displayed when tabbing done from data repeater form control to main form control after adding item holder", 2, false);

                // Starting from one holder, Add must leave exactly two visible holders. Every step
                // in the next pass relies on that second holder existing at :eq(1).
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#702bef54-0598-47aa-ada3-3d00a4234ccb .dataRepeaterAddButton:visible", "Unable to find Data Repeater Add Button on the form");
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:visible", 2, "New repeater item holder is not added on the data repeater after clicking data repeater add button.");

                // Focus is reset to the main form's first textbox before each tab pass, since the
                // previous pass ended on the tab index 3 textbox.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible", "Unable to find first textbox on the main form having tab index 1");
                driver.ExecuteScript("$(\"#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible\").focus()");

                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder", "Unable to find first text box on first itemholder on data repeater", "First text box on Data Repeater as Tab Index 2 is expected to get focus when last focus was on the textbox with tab index as 1 present on the main form");
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(1) input.valueHolder", "Unable to find second text box on first itemholder on data repeater", "Second textbox on first item holder of Data Repeater is expected to get focus when last focus was on the first textbox of first item holder");
                // These two steps are what the two-holder pass adds. Tabbing out of the first
                // holder's last field must enter the newly added holder, giving a five-step path
                // instead of three.
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(1) .silvertextbox:eq(0) input.valueHolder", "Unable to find first text box on second itemholder on data repeater added by Data Repeater Add Button", "Tabbing does not work correctly on new added item holder which was added via Repeater Add button. First textbox on second item holder is expected to get focus when last focus was on second textbox of the first item holder");
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(1) .silvertextbox:eq(1) input.valueHolder", "Unable to second first text box on second itemholder on data repeater added by Data Repeater Add Button", "Tabbing does not work correctly on new added item holder which was added via Repeater Add button. Second textbox on second item holder is expected to get focus when last focus was on first textbox of the second item holder");
                CheckFocusAfterTab(wait, driver, "#39edeffb-2e5b-4ac5-b67e-06a68cd2ba75 .silvertextbox .valueHolder:visible", "Unable to find Second text box on the main form having tab index 3", "Second Textbox on main form with tab index 3 is expected get focus after clicking on tab when last focus was on the second/last textbox on the new added item holder - second item holder added by Add Repeater button.");
                                                               
               
                // Focus is placed in the first holder's first textbox before Remove is clicked.
                // The count check after the click expects one visible holder, and its message
                // names the default holder as the one removed.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder", "Unable to find first textbox on the on the first item holder on the data repeater");
                driver.ExecuteScript("$(\"[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder\").focus()");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#3374a57c-ab18-42bd-a5a5-528454ff71ee .dataRepeaterRemoveButton:visible", "Unable to find Data Repeater Remove button on the main form");
                // A count of 1 returns the repeater to the single-holder shape, so the following
                // pass repeats the original three-step path.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:visible", 1, "Default present Item holder is not removed from the data repeater after clicking Data Repeater Remove Button.");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible", "Unable to find first textbox on the main form having tab index 1");
                driver.ExecuteScript("$(\"#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible\").focus()");

                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder", "Unable to find first text box on first itemholder on data repeater", "First text box on Data Repeater as Tab Index 2 is expected to get focus when last focus was on the textbox with tab index as 1 present on the main form");
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(1) input.valueHolder", "Unable to find second text box on first itemholder on data repeater", "Second textbox on first item holder of Data Repeater is expected to get focus when last focus was on the first textbox of first item holder");
                CheckFocusAfterTab(wait, driver, "#39edeffb-2e5b-4ac5-b67e-06a68cd2ba75 .silvertextbox .valueHolder:visible", "Unable to find Second text box on the main form having tab index 3", "Second Textbox on main form with tab index 3 is expected get focus after clicking on tab when last focus was on the second/last textbox on the item holder.");

                // Same dialog check as the first one, now after the Add and Remove buttons have
                // each been used.
                WebElementHelper.AssertIfElementIsPresent(driver, ".message-dialog:visible", "An error is displayed when tabbing done from data repeater form control to main form control after adding and removing item holder by data repeater buttons", 2, false);

                //With Event Buttons and Flows
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#7a55acd2-82d3-4102-9241-bca05aa23de8 button:visible", "Unable to find Event button on the form");
                // This time the second holder comes from the event button's flow instead of the
                // repeater's Add button. The count must again reach 2 before the five-step path is
                // checked.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:visible", 2, "New repeater item holder is not added on the data repeater after clicking Event Button which executes data flow to add new item holder.");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible", "Unable to find first textbox on the main form having tab index 1");
                driver.ExecuteScript("$(\"#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible\").focus()");

                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder", "Unable to find first text box on first itemholder on data repeater", "First text box on Data Repeater as Tab Index 2 is expected to get focus when last focus was on the textbox with tab index as 1 present on the main form");
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(1) input.valueHolder", "Unable to find second text box on first itemholder on data repeater", "Second textbox on first item holder of Data Repeater is expected to get focus when last focus was on the first textbox of first item holder");
                // A holder added by the flow must join the tab order in the same place as one
                // added by the Add button.
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(1) .silvertextbox:eq(0) input.valueHolder", "Unable to find first text box on second itemholder on data repeater added by Event Button", "Tabbing does not work correctly on new added item holder via Event button. First textbox on second item holder is expected to get focus when last focus was on second textbox of the first item holder");
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(1) .silvertextbox:eq(1) input.valueHolder", "Unable to second first text box on second itemholder on data repeater added by Event Button", "Tabbing does not work correctly on new added item holder via Event button. Second textbox on second item holder is expected to get focus when last focus was on first textbox of the second item holder");
                CheckFocusAfterTab(wait, driver, "#39edeffb-2e5b-4ac5-b67e-06a68cd2ba75 .silvertextbox .valueHolder:visible", "Unable to find Second text box on the main form having tab index 3", "Second Textbox on main form with tab index 3 is expected get focus after clicking on tab when last focus was on the second/last textbox on the new added item holder - second item holder added by Event button.");


                // Same focus-then-Remove sequence as the earlier one, so the count check below
                // again expects one holder.
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder", "Unable to find first textbox on the on the first item holder on the data repeater");
                driver.ExecuteScript("$(\"[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder\").focus()");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#3374a57c-ab18-42bd-a5a5-528454ff71ee .dataRepeaterRemoveButton:visible", "Unable to find Data Repeater Remove button on the main form");
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:visible", 1, "Default present Item holder is not removed from the data repeater after clicking Data Repeater Remove Button.");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible", "Unable to find first textbox on the main form having tab index 1");
                driver.ExecuteScript("$(\"#c9e5c97f-95d7-493c-a15e-b703def75081 .silvertextbox .valueHolder:visible\").focus()");

                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(0) input.valueHolder", "Unable to find first text box on first itemholder on data repeater", "First text box on Data Repeater as Tab Index 2 is expected to get focus when last focus was on the textbox with tab index as 1 present on the main form");
                CheckFocusAfterTab(wait, driver, "[data-component-id='fab18068-1fda-47cd-958a-11d7eeed181e'] .itemHolder:eq(0) .silvertextbox:eq(1) input.valueHolder", "Unable to find second text box on first itemholder on data repeater", "Second textbox on first item holder of Data Repeater is expected to get focus when last focus was on the first textbox of first item holder");
                CheckFocusAfterTab(wait, driver, "#39edeffb-2e5b-4ac5-b67e-06a68cd2ba75 .silvertextbox .valueHolder:visible", "Unable to find Second text box on the main form having tab index 3", "Second Textbox on main form with tab index 3 is expected get focus after clicking on tab when last focus was on the second/last textbox on the item holder.");

                // The last dialog check covers the flow-added holder; after it the Done button is
                // clicked to finish the run.
                WebElementHelper.AssertIfElementIsPresent(driver, ".message-dialog:visible", "An error is displayed when tabbing done from data repeater form control to main form control after adding and removing item holder by event buttons", 2, false);


                //Navigate to end Step as this is page form

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "#3c9a4743-c7f7-43bd-ac59-abafe934c386 button:visible", "Unable to find Done action button on the form which is connected to end step");

            });
        }

        /// <summary>
        /// Checks a repeater fed by a data structure. It expects two item holders, with string,
        /// integer, decimal and boolean members shown in the repeater's textboxes and checkbox.
        /// </summary>
        [Test]
        public void DataRepeaterUsingDataStructureAsInputType()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "d9fbb1b5-2035-11e7-9bef-902b34b3f4ae");

                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");

                // The returned element is only null-checked; the exact holder count is verified
                // separately in the next step.
                IWebElement mainSurfaceElement =
                    wait.GetElementByCssSelector("[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id^='datarepeater'] .itemHolder");
                FrameworkUnitTestAssertion.AssertNotNull(mainSurfaceElement, $"Fail : Unable to find repeater item holder on data repeater.");

                // This selector has no :visible, so hidden holders would also count toward the
                // expected 2.
                WebElementHelper.CheckLengthOfTheElement(wait, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] [id^='datarepeater'] .itemHolder", 2, "Count of item holder on data repeater does not match as per given");

                // The :eq indexes count across the whole component, so textboxes 0, 1 and 2 are
                // matched to the string, integer and decimal members in that order. Values are
                // compared as text, so "25" and "2.5" are how the page must render the integer and
                // decimal.
                FindValueOnControlPresentOnDataRepeater(wait, driver, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] .silvertextbox:eq(0) input.valueHolder", "Unable to find textbox on data repeater which shows value of data member of string type", "Dave", "String type data member value does not match on repeater textbox");
                FindValueOnControlPresentOnDataRepeater(wait, driver, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] .silvertextbox:eq(1) input.valueHolder", "Unable to find textbox on data repeater which shows value of data member of interger type", "25", "Interger type data member value does not match on repeater textbox");

                // The presence check comes first because the script below casts its result
                // straight to bool. jQuery's prop on an empty match returns undefined, which comes
                // back as null, and unboxing null to bool throws before the assertion can report.
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] .silver-checkbox:eq(0)", "Unable to find checkbox control on data repeater");

                var checkBox = (bool)driver.ExecuteScript($"return $(\"[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] .silver-checkbox:eq(0) input\").prop('checked')");
                // An unchecked box fails with "False" appended to the message.
                FrameworkUnitTestAssertion.Assert(checkBox, "Fail : Boolean type data member value does not match on repeater checkbox control.Expected value is True but getting " + checkBox.ToString());

                FindValueOnControlPresentOnDataRepeater(wait, driver, "[data-component-id='fda43b05-c422-486c-85f3-82a428b47ac5'] .silvertextbox:eq(2) input.valueHolder", "Unable to find textbox on data repeater which shows value of data member of decimal type", "2.5", "Decimal type data member value does not match on repeater textbox");

            });
        }      

        /// <summary>
        /// Checks data flows inside the repeater's item form. Nothing runs at load, and typing into
        /// the first textbox copies its text to the first label. The event button's flow fills the
        /// fourth textbox, and the event hyperlink's flow clears it without an error dialog.
        /// </summary>
        [Test]
        public void TestWoringOfDataFlowOnDataRepeater()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f15c390d-2ffc-11e7-9bf1-902b34b3f4ae");

                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");

                //No label holder will be there on the data repeater form
                string noLabelHolderCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] .silverLabel:first";
                //No text value will be there as first textbox is enabled by default and has no input value by default
                string noLabelHolderTextboxCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] .silvertextbox:first input.valueHolder:visible";
                // :eq(3) is zero-based, so this is the fourth SilverTextBox component in the
                // repeater, the one both buttons' flows write to.
                string changeLabelValueTextboxCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverTextBox']:eq(3)";


                // Expecting "" for the label at load is how the test shows the flow did not run at
                // startup. The fourth argument is a jQuery expression fragment built from the same
                // selector as the first.
                CheckValueOnTheControl(wait, driver, noLabelHolderCSSSelector, "Unable to find first label on data repeater which shows textbox value using data flow", $"(\"{noLabelHolderCSSSelector}\").text()", "", "Data flow triggers at form load even when Run at startup is set to false.");

                // Typing "Abs" into the first textbox is the trigger; the label must then read
                // "Abs".
                WebElementHelper.FindElementAndProvideInput(wait, noLabelHolderTextboxCSSSelector, "Unable to find first text box on the data repeater which trigger data flow", "Abs");
                CheckValueOnTheControl(wait, driver, noLabelHolderCSSSelector, "Unable to find first label on data repeater which shows textbox value using data flow", $"(\"{noLabelHolderCSSSelector}\").text()", "Abs", "Data flow not working correctly on data repeater label value does not get updated as per the textbox value.Label value -");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverEventButton'] .buttonControl:visible", "Unable to find Event Hyperlink Button on the data repeater form");
                // After the event button is clicked, the fourth textbox must hold the same "Abs"
                // that was typed into the first textbox.
                CheckValueOnTheControl(wait, driver, changeLabelValueTextboxCSSSelector, "Unable to find textbox on data repeater form on which data flow and validation rule is applied", $"(\"{changeLabelValueTextboxCSSSelector} input\").val()", "Abs", "Textbox value not match.Event Button on repeater form does not trigger the data flow on the data repeater form");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverEventHyperlink'] .link-button:visible", "Unable to find Event Hyperlink Button on the data repeater form");
                // The hyperlink's flow sends null, which the textbox must show as an empty string.
                CheckValueOnTheControl(wait, driver, changeLabelValueTextboxCSSSelector, "Unable to find textbox on data repeater form on which data flow and validation rule is applied", $"(\"{changeLabelValueTextboxCSSSelector} input\").val()", "", "Textbox value not match.Event Hyper Link Button on repeater form does not trigger the data flow which sends null value");
                // As in the tabbing test, passing 5 and false makes a visible .errorDialog the
                // failure case.
                WebElementHelper.AssertIfElementIsPresent(driver, ".errorDialog", "An error is displayed after running the data flow which sends null value", 5, false);

            });
        }

        /// <summary>
        /// Checks a visibility rule and an enable/disable rule on the repeater item form. At load
        /// the second textbox carries .DisableControl and the second label is hidden; after "Admin"
        /// is typed into the first textbox, both states flip.
        /// </summary>
        [Test]
        public void TestWorkingOfVisibilityRulesOnDataRepeaterForm()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f15c390d-2ffc-11e7-9bf1-902b34b3f4ae");

                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");

                #region Visibility Rule

                // :visible is part of this selector, so a hidden label yields zero matches. That
                // lets a count of 0 mean "hidden" and a presence check mean "shown".
                string visibiliityRuleLabelCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverLabel']:eq(1):visible";
                string visibiliityRuleTextboxCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] .silvertextbox:first input.valueHolder:visible";
                // This selector has no :visible, so .DisableControl is looked up inside the
                // component whether or not the component is shown.
                string changeEnableDisableTextboxCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverTextBox']:eq(1)";

                //Visibility and Enable Disable rule trigger when form load.It is diabled and hidden to begin with by custom styling by block level
                WebElementHelper.AssertIfElementIsPresent(driver, $"{changeEnableDisableTextboxCSSSelector} .DisableControl", "Second Textbox on data repeater is expected to be disabled but it is enabled when first textbox have invalid input on it");
                // A count of 0 against the :visible selector asserts that the label starts hidden.
                WebElementHelper.CheckLengthOfTheElement(wait, visibiliityRuleLabelCSSSelector, 0, $"Second Label on data repeater is expected to be hidden but it is visible when first textbox have invalid input on it");

                //No other label on item holder of data reparater to hide/show and third textbox have nothing to do with it
                WebElementHelper.FindElementAndProvideInput(wait, visibiliityRuleTextboxCSSSelector, "Unable to find first text box on the data repeater which trigger Hide/Show & Enable/Diable rule", "Admin");
                // Zero .DisableControl descendants means the textbox is now enabled. This check
                // relies on the input above having been applied first.
                WebElementHelper.CheckLengthOfTheElement(wait, changeEnableDisableTextboxCSSSelector + " .DisableControl", 0, $"Second Textbox on data repeater is expected to get enabled but it is disabled when first textbox has valid input on it");
                WebElementHelper.AssertIfElementIsPresent(driver, visibiliityRuleLabelCSSSelector, $"Second Label on data repeater is expected to be visible but it is hidden when first textbox has valid input on it");

                #endregion

            });
        }

        /// <summary>
        /// Checks validation on repeater textboxes. The third textbox shows no error until focused,
        /// shows one .vi-bl-error after focus, and clears it once "Admin" is entered. The event
        /// button's flow puts "DESIGNER ACCOUNT" into the fourth textbox, which then shows an
        /// error; after "admin" goes into the first textbox, a second click clears that error.
        /// </summary>
        [Test]
        public void TestWorkingOfValidationRuleOnDataRepeater()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f15c390d-2ffc-11e7-9bf1-902b34b3f4ae");

                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");

                string firstvisibiliityRuleTextboxCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] .silvertextbox:first input.valueHolder:visible";
                // :eq(2) and :eq(3) are zero-based, picking the third and fourth SilverTextBox
                // components.
                string changeValidationTextboxCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverTextBox']:eq(2)";
                string validationDataFlowTextboxCSSSelector = "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverTextBox']:eq(3)";

                //No other label on item holder of data reparater to hide/show and third textbox have nothing to do with it
                WebElementHelper.CheckLengthOfTheElement(wait, changeValidationTextboxCSSSelector, 1, "Unable to find third textbox on the data repeater on which validation rule is applied");
                // This first check counts .validation-issues, while the later ones count
                // .vi-bl-error. All of them carry :visible, so only indicators that are shown are
                // counted.
                WebElementHelper.CheckLengthOfTheElement(wait, $"{changeValidationTextboxCSSSelector} .validation-issues:visible", 0, "Validation is displayed by default on the thrid text box on data repeater when validation ruled is applied on it which only gets triggered when box has focus or any value changed on it");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, changeValidationTextboxCSSSelector, "Unable to find third text box on the data repeater which trigger validation rule");
                // The jQuery focus after the click sets up the expected error, since the message
                // below ties the rule to the box gaining focus.
                driver.ExecuteScript($"$(\"{changeValidationTextboxCSSSelector}\").focus()");
                WebElementHelper.CheckLengthOfTheElement(wait, $"{changeValidationTextboxCSSSelector} .vi-bl-error:visible", 1, "Validation is not displayed by on the thrid text box on data repeater on which validation rule is applied");
                WebElementHelper.FindElementAndProvideInput(wait, $"{changeValidationTextboxCSSSelector} input.valueHolder:visible", "Unable to find third textbox on the data repeater on which validation rule is applied", "Admin");
                // After "Admin" is entered, the error count must drop from 1 to 0.
                WebElementHelper.CheckLengthOfTheElement(wait, $"{changeValidationTextboxCSSSelector} .vi-bl-error:visible", 0, "Validation is still visible on the thrid text box on data repeater even after providing correct value on it");

                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverEventButton'] .buttonControl:visible", "Unable to find Event Hyperlink Button on the data repeater form");
                // The expected "DESIGNER ACCOUNT" must match the textbox value exactly, including
                // case.
                CheckValueOnTheControl(wait, driver, validationDataFlowTextboxCSSSelector, "Unable to find textbox on data repeater form on which data flow and validation rule is applied", $"(\"{validationDataFlowTextboxCSSSelector} input\").val()", "DESIGNER ACCOUNT", "Textbox value not match.Event Button on repeater form does not trigger the data flow on the data repeater form");
                WebElementHelper.CheckLengthOfTheElement(wait, $"{validationDataFlowTextboxCSSSelector} .vi-bl-error:visible", 1, "Validation is not displayed by on the forth text box on data repeater on which validation rule and data flow is applied");

                //No label holder will be there on the data repeater form
                //For Data Flow Also
                WebElementHelper.FindElementAndProvideInput(wait, firstvisibiliityRuleTextboxCSSSelector, "Unable to find first text box on the data repeater which trigger data flow", "admin");
                WebElementHelper.FindElementAndClickOnIt(wait, driver, "[data-component-id='2af3a302-4129-49d3-90ef-42158f0de33d'] [id^='datarepeater'] [data-component-name='SilverEventButton'] .buttonControl:visible", "Unable to find Event Hyperlink Button on the data repeater form");
                WebElementHelper.CheckLengthOfTheElement(wait, $"{validationDataFlowTextboxCSSSelector} .vi-bl-error:visible", 0, "Validation is not going after providing value from DataFlow");
            });
        }
    }
}
