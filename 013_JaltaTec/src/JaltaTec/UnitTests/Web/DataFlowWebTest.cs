using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Runs in both the smoke-test and form-control categories, so changes here affect both suites.
    /// </summary>
    [FrameworkUnitTestCategory(new[] { "Smoke Test", "Form Controls" })]
    [TestFixture]
    internal class DataFlowWebTest : BaseUnitTest
    {
        [Test]
        /// <summary>
        /// Method to test data flow with validation.
        /// </summary>
        public void DataFlowBlockingWithValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Short 7-second wait used only inside the dropdown recompute loop; the 60-second
                // wait below covers element lookups.
                WebDriverWait webDriverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(7));

                #region Load page

                RunFlowPage pageObj = new RunFlowPage(driver, "66fdb427-4e84-11e6-8c14-902b34b80ee3");

                #endregion Load page

                // Lookups through this wait can take up to 60 seconds before failing, since data
                // flows may recompute slowly after each interaction.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                #region Select from values in first dropdownlist

                // Finding first dropdown list.
                string sectionId = "e0e2ec2d-fc07-4089-b20f-22bff4abf613";
                // The ":visible" pseudo-selector is jQuery syntax, so this lookup relies on the
                // helper resolving selectors through jQuery rather than plain CSS.
                var dropdownElement = waitableDriver.GetElementByCssSelector(string.Format("#{0}:visible", sectionId));
                FrameworkUnitTestAssertion.AssertNotNull(dropdownElement, "Fail : First dropdown list not found on the form.");

                // Finding drop arrow and click on it to view the list items in dropdown list.
                var firstDropDownArrowButton = waitableDriver.GetElementByCssSelector(string.Format("#{0} .arrow-down:visible", sectionId));
                FrameworkUnitTestAssertion.AssertNotNull(firstDropDownArrowButton, "Fail : Unable to find drop down arrow button on drop down list control.");
                firstDropDownArrowButton.Click();

                // Finding visible drop down combobox with list items.
                var firstDropDownElement = waitableDriver.GetElementByCssSelector(string.Format(".dp-popup-layer__combobox:visible"));
                FrameworkUnitTestAssertion.AssertNotNull(firstDropDownElement, "Fail : Drop down list is not visible when clicked on drop down arrow button of first drop down list.");

                // Select item and click on it.
                var itemToSelect = waitableDriver.GetElementByCssSelector(firstDropDownElement, string.Format(".dp-combobox-item:contains('a')"));
                FrameworkUnitTestAssertion.AssertNotNull(itemToSelect, string.Format("Fail :Item 'a' not present in first dropdownlist."));
                itemToSelect.Click();

                #endregion Select from values in first dropdownlist

                #region Compute second dropdown list while avaliable values in first dropdown list

                // Finding second dropdownlist.
                string sectionIdOfSecondDropdownList = "d14d0e86-7d0f-460b-bf6b-48bcd142ef12";
                var dropdownListElement = waitableDriver.GetElementByCssSelector("#d14d0e86-7d0f-460b-bf6b-48bcd142ef12");
                FrameworkUnitTestAssertion.AssertNotNull(dropdownListElement, "Fail : Second dropdown list on form not found.");

                // Finding arrow on this drop down list and click on it.
                var arrowOnDropdownList = waitableDriver.GetElementByCssSelector(string.Format("#{0} .arrow-down:visible", sectionIdOfSecondDropdownList));
                FrameworkUnitTestAssertion.AssertNotNull(arrowOnDropdownList, "Fail : Arrow element not present on dropdown list.");
                arrowOnDropdownList.Click();

                // After clicking on it wait and check until its list is computed, Assert list item because it need to be computed according to available value in first dropdown list.
                CheckUpdatedSecondDropDownList(webDriverWait, driver, sectionIdOfSecondDropdownList, "A1");

                #endregion Compute second dropdown list while avaliable values in first dropdown list

                #region Select another value in first drop down list

                // The arrow is looked up again because selecting an item can redraw the control
                // and leave the earlier reference stale.
                firstDropDownArrowButton = waitableDriver.GetElementByCssSelector(string.Format("#e0e2ec2d-fc07-4089-b20f-22bff4abf613 .arrow-down"));
                FrameworkUnitTestAssertion.AssertNotNull(firstDropDownArrowButton, "Fail : Unable to find drop down arrow button on drop down list control.");
                firstDropDownArrowButton.Click();

                firstDropDownElement = waitableDriver.GetElementByCssSelector(string.Format(".dp-popup-layer__combobox:visible"));
                FrameworkUnitTestAssertion.AssertNotNull(firstDropDownElement, "Fail : First dropdown combo list not found.");

                // Same substring rule as before: ":contains('b')" picks the first item whose text
                // holds a 'b'.
                itemToSelect = waitableDriver.GetElementByCssSelector(firstDropDownElement, string.Format(".dp-combobox-item:contains('b')"));
                FrameworkUnitTestAssertion.AssertNotNull(itemToSelect, string.Format("Fail :Item 'a' not present in first dropdownlist."));
                itemToSelect.Click(); // Select and click on item 'b'

                #endregion Select another value in first drop down list

                // Now check in second drop down list that input value is empty.
                SilverCombo dropdownObj = pageObj.GetComponentByID<SilverCombo>(sectionIdOfSecondDropdownList);
                FrameworkUnitTestAssertion.AssertNotNull(dropdownObj, "Fail : Input Element of second dropdown list not found");
                string input = dropdownObj.Text;
                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(input), string.Format("Fail : Input value of second dropdown list should be empty. Actual value is '{0}'.", input));

                #region Click on button and check button has validation issue

                /* Click on button, This button has data flow which has validation 
                 * according to which value selected in second dropdown list button 
                 * gets execute or get blocked.
                 */
                var button = waitableDriver.GetElementByCssSelector("#d2bc41ed-1851-4704-ae5c-4e4e69e5cc5e .buttonControl");
                FrameworkUnitTestAssertion.AssertNotNull(button, "Fail : Button element not found on the form.");
                button.Click();

                /* Ondemand save control is in wait or hide mode. Still as the ondemand flows
                 * are computed after clicking on button this check is performed.
                 */
                WebElementHelper.CheckVisibility(waitableDriver, "div#spinner");

                // check "validation-issues" class is added to this button after clicking on it
                var classMessage = waitableDriver.UntilWithoutTimeout((d) =>
                {
                    IJavaScriptExecutor js = d as IJavaScriptExecutor;
                    if (js != null)
                    {
                        // The selector has no space before ".validation-issues", so the class must
                        // sit on the section element itself, not on a child.
                        var value = js.ExecuteScript($@"return $(""#d2bc41ed-1851-4704-ae5c-4e4e69e5cc5e.validation-issues"").length");
                        if (Convert.ToInt32(value) > 0)
                        {
                            return "button has validation";
                        }
                        else
                        {
                            // Invoke button click again until the validation class is shown.
                            var btn = waitableDriver.GetElementByCssSelector("#d2bc41ed-1851-4704-ae5c-4e4e69e5cc5e .buttonControl");
                            btn.Click();
                        }
                    }
                    return null;
                });
                FrameworkUnitTestAssertion.AssertNotNull(classMessage, "Fail : Button does not show validation border when no value is selected on dependency dropdown.");

                #endregion Click on button and check button has validation issue

                #region Select value in second drop down list

                // No ":visible" filter here, unlike the first lookup, because the control was
                // blurred by the button click.
                arrowOnDropdownList = waitableDriver.GetElementByCssSelector(string.Format("#{0} .arrow-down", sectionIdOfSecondDropdownList));
                FrameworkUnitTestAssertion.AssertNotNull(arrowOnDropdownList, "Fail : Arrow element not present on dropdown list.");
                arrowOnDropdownList.Click(); // As previous dropdown list get blured by clicking on button, on this dropdown list arrow at first.

                // Check list is updated according to selected value in first dropdown list, as needs to be computed.
                CheckUpdatedSecondDropDownList(webDriverWait, driver, sectionIdOfSecondDropdownList, "B1");

                #endregion Select value in second drop down list

                #region Click on button and check desired validation

                // Matches the first "button.buttonControl" on the page, so this only finds the
                // intended button while the form has one such button.
                button = waitableDriver.GetElementByCssSelector("button.buttonControl");
                FrameworkUnitTestAssertion.AssertNotNull(button, "Fail : Button element not found on the form.");
                button.Click();

                // Ondemand save control is in wait or hide mode. Still as the ondemand flows are computed after clicking on button this check is performed.
                WebElementHelper.CheckVisibility(waitableDriver, "div#spinner");

                // According to data flow there is label which has parent dropdown list's value and other has reflected dropdownlist's value. Check both.
                SilverLabel parentValueLabel = pageObj.GetComponentByID<SilverLabel>("07e126a3-2006-4d37-9413-3b72fb6c43a6");
                // The expected texts follow from the earlier steps: 'b' was picked in the first
                // dropdown and 'B1' is the first computed item of the second.
                FrameworkUnitTestAssertion.Assert(parentValueLabel.Text == "b", "Parent dropdown value does not mapped correctly. Expected is 'b' and actual is '" + parentValueLabel.Text + "'.");

                SilverLabel reflectedValueLabel = pageObj.GetComponentByID<SilverLabel>("d49a915d-a206-4d02-85ec-568c246a26b3");
                FrameworkUnitTestAssertion.Assert(reflectedValueLabel.Text == "B1", "Reflected dropdown value does not mapped correctly. Expected is 'B1' and actual is '" + reflectedValueLabel.Text + "'.");

                #endregion Click on button and check desired validation
            });
        }

        [Test]
        public void FolderEntityTypeDataFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // The flow IDs in these four tests differ only in which user-defined type the data
                // flow carries; the shared helper loads the form and fires the flow.
                RunUserDefinedTypeDataFlowAndClickCheckBox(waitableDriver, driver, "e0582c0c-363b-11e7-9bfd-902b34b80ee3");
                AssertDataGridUpdatedData(waitableDriver, driver, "Alice", "Bob", "Name");
            });
        }

        [Test]
        public void DefinedDataStructureDataTypeDataFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                RunUserDefinedTypeDataFlowAndClickCheckBox(waitableDriver, driver, "c9538f7a-363d-11e7-9bfd-902b34b80ee3");
                AssertDataGridUpdatedData(waitableDriver, driver, "High", "Urgent", "Priority");
            });
        }

        [Test]
        public void ValueListEnumTypeDataFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                RunUserDefinedTypeDataFlowAndClickCheckBox(waitableDriver, driver, "b9708c4a-363e-11e7-9bfd-902b34b80ee3");

                // Radio button list must be filled with all values via data flow.
                WebElementHelper.AssertIfElementIsPresent(driver, ".silver-radiobuttonlist", "Unable to find radio button list on the form", 60, true);
                WebElementHelper.AssertIfElementIsPresent(driver, "#f21871be-b76b-4be2-96f4-769404fde24b .SilverRadioButtonsControl:visible", "Radio list does not get updated via data flow", 60, true);
                // Expects exactly 4 radio items; a change to the value list in the flow changes
                // this count.
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "#f21871be-b76b-4be2-96f4-769404fde24b .SilverRadioButtonsControl:visible", 4, "Radio button list does not display all the values");
            });
        }

        [Test]
        public void SimpleDataStructureTypeDataFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                RunUserDefinedTypeDataFlowAndClickCheckBox(waitableDriver, driver, "7e641214-3642-11e7-9bfd-902b34b80ee3");
                AssertDataGridUpdatedData(waitableDriver, driver, "Dadar", "Vikhroli", "Address");
            });
        }

        [Test]
        public void CaseEntityTypeDataFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                RunUserDefinedTypeDataFlowAndClickCheckBox(waitableDriver, driver, "0c4d1799-3640-11e7-9bfd-902b34b80ee3");
                AssertDataGridUpdatedData(waitableDriver, driver, "Carol", "Dave", "FirstName");
            });
        }

        [Test]
        public void DataFlowExecutionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                new RunFlowPage(driver, "43498499-6876-11e7-9bfc-902b34b3f4ae");

                // Run At Startup data flow.
                WebElementHelper.AssertIfElementIsPresent(driver, "#c8f43718-0f13-4e3c-b6d2-59833e2a7f0e .silverLabel:visible", "Unable to find label on the form which shows value of textbox when data flow is kept as Run At StartUp", 60, true);
                WebElementHelper.CheckValueOnElement(driver, "$(\"#c8f43718-0f13-4e3c-b6d2-59833e2a7f0e .silverLabel:visible\").text()", "RunAtStartup", "Data Flow: Run At Startup not get executed when form loads", 60);

                // AutoRun data flow.
                WebElementHelper.AssertIfElementIsPresent(driver, "#f87f44b3-4049-46af-b710-3ea6986adfa1 .silverLabel:visible", "Unable to find label on the form which shows value of textbox when data flow is kept as AutoRun", 60, true);
                // The 4-second limit leaves a margin over the roughly 2-second auto-run delay
                // named in the failure message, so a slower run fails this check.
                WebElementHelper.CheckValueOnElement(driver, "$(\"#f87f44b3-4049-46af-b710-3ea6986adfa1 .silverLabel:visible\").text()", "AutoRun", "Data Flow: AutoRun not get executed after 2 seconds when form loads", 4);
                WebElementHelper.FindElementAndProvideInput(waitableDriver, "#f8a5b272-844b-4ff8-8a34-7361eb9ea34e input.valueHolder:visible", "Unable to find second textbox on the form from which auto run data flow gets input", "ReTestAutoRun");
                WebElementHelper.CheckValueOnElement(driver, "$(\"#f87f44b3-4049-46af-b710-3ea6986adfa1 .silverLabel:visible\").text()", "ReTestAutoRun", "Data Flow: AutoRun not get executed second time after 2 seconds", 4);

                // Run On Value Changed data flow.
                WebElementHelper.AssertIfElementIsPresent(driver, "#991bd643-e09d-42c5-a17b-257796abe70e .silverLabel", "Unable to find label on the form which shows value of textbox when data flow is kept as Run On Value Changed", 60, true);
                // An empty string is expected because nothing has changed the third textbox yet; a
                // value here means the flow ran without a change.
                WebElementHelper.CheckValueOnElement(driver, "$(\"#991bd643-e09d-42c5-a17b-257796abe70e .silverLabel\").text()", "", "Data Flow: Run On Value Changed not working, Label is expected to be null as no changes were made on the textbox", 60);
                WebElementHelper.FindElementAndProvideInput(waitableDriver, "#c84aeca7-ee1b-4fd9-a9a2-32d705c31fe0 input.valueHolder:visible", "Unable to find third textbox on the form from which execute data flow run on value changed", "ReTest");
                WebElementHelper.CheckValueOnElement(driver, "$(\"#991bd643-e09d-42c5-a17b-257796abe70e .silverLabel\").text()", "ReTest", "Data Flow: Run On Value Changed not working, Label value is expected to get changed after changing value on the textbox", 60);
            });
        }

        /// <summary>
        /// This method checks first element of the drop down first item is matches to expected or not.
        /// If not matched then it clicks the drop down arrow again until the list shows the expected first item.
        /// </summary>
        private void CheckUpdatedSecondDropDownList(WebDriverWait waitableDriver, RemoteWebDriver driver, string sectionIdOfSecondDropdownList, string firstListItem)
        {
            // Polls until the first popup item's text equals the expected value, reopening the
            // arrow each time the list is still stale.
            var dropDownListElement = waitableDriver.UntilWithoutTimeout((d) =>
            {
                IJavaScriptExecutor js = d as IJavaScriptExecutor;
                if (js != null)
                {
                    // Reads item 0 of whichever popup combobox is open, so only the second
                    // dropdown's popup may be open during this check.
                    var value = js.ExecuteScript($@"return $("".dp-popup-layer__combobox .dp-combobox-item:eq(0) span"").text()");
                    if (!Convert.ToString(value).Equals(firstListItem))
                    {
                        // Find dropdown arrowbutton and click on it.
                        var arrowOnDropdownList = waitableDriver.GetElementByCssSelector(string.Format("#{0} .arrow-down:visible", sectionIdOfSecondDropdownList));
                        // Reopening uses a script click helper instead of a native click, which
                        // can be intercepted while the popup is redrawing.
                        WebElementHelper.ExecuteClickEvent(arrowOnDropdownList, driver);
                    }
                    else
                    {
                        return "Dropdown list value not get updated.";
                    }
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(dropDownListElement, "Fail : Second dropdown list not get updated.");

            // Assert total list count as after computation of list it has 5 items in dropdown.
            var listCount = driver.ExecuteScript($@"return $("".dp-popup-layer__combobox .dp-combobox-item"").length");
            int count = Convert.ToInt32(listCount);
            // Both computed lists, for 'a' and 'b', are expected to hold exactly 5 items.
            FrameworkUnitTestAssertion.Assert(count.Equals(5), string.Format("Fail : The list count does not matched. Expected list count is '5' and actual list count is '{0}'", count));

            // Cross browser page uses jquery as a hover, which does not work with clicking event.
            driver.ExecuteScript($"$('#{sectionIdOfSecondDropdownList}.validation-issues').mouseout()");

            // Now find the first item list and click on it, this prevent from any validation issue will be gone and our removed desired checks can performed.
            var itemToSelect = waitableDriver.GetElementByCssSelector(string.Format(".dp-popup-layer__combobox .dp-combobox-item:eq(0)"));
            FrameworkUnitTestAssertion.AssertNotNull(itemToSelect, "Fail : First list item in second dropdown list not found.");
            WebElementHelper.ExecuteClickEvent(itemToSelect, driver);

            // The ID is fixed here rather than built from the parameter, so this check always
            // reads the second dropdown on this form.
            string sectionId = "#d14d0e86-7d0f-460b-bf6b-48bcd142ef12 .dp-combobox input";
            var dropdownInput = waitableDriver.GetElementByCssSelector(sectionId ?? "");
            FrameworkUnitTestAssertion.AssertNotNull(dropdownInput, "Fail : Input Element of second dropdown list not found");
            string input = driver.ExecuteScript("return $('#d14d0e86-7d0f-460b-bf6b-48bcd142ef12 .dp-combobox input').val()") as string;
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(input) && input.Equals(firstListItem), string.Format("Fail : Input value of second dropdown does not matched. Actual value is '{0}' and expected value is '{1}'.", input, firstListItem));
        }

        /// <summary>
        /// Common method which is used in user defined type data flow test case.
        /// </summary>
        private void RunUserDefinedTypeDataFlowAndClickCheckBox(WebDriverWait waitableDriver, RemoteWebDriver driver, string flowId)
        {
            RunFlowPage pageObj = new RunFlowPage(driver, flowId);
            WebElementHelper.CheckErrorDialog(driver);

            // Check if the new form is loaded.
            var rendererWindow = waitableDriver.GetElementByCssSelector(".form-surface-view:visible");
            FrameworkUnitTestAssertion.AssertNotNull(rendererWindow, "Form not loaded after run flow action.");

            // Find checkbox on the form and click on it, so that action step gets executed and out variable updated.
            var checkbox = waitableDriver.GetElementByCssSelector(string.Format(".silver-checkbox input:visible"));
            FrameworkUnitTestAssertion.AssertNotNull(checkbox, "Fail : Checkbox control does not found on the form.");
            // The click is sent through jQuery on every matching checkbox, not only the visible
            // one that was found above.
            driver.ExecuteScript("$('.silver-checkbox input').click()");
        }

        /// <summary>
        /// This method checks for data grid which is supposed to be populated via user defined type data flows.
        /// Find rows via row data, which is supposed to be updated as per data flow context.
        /// Assert that via context the data on both set of rows gets updated.
        /// </summary>
        private void AssertDataGridUpdatedData(WebDriverWait waitableDriver, RemoteWebDriver driver, string expectedRowData, string expectedRowAnotherData, string columnName)
        {
            var portlet = waitableDriver.GetElementByCssSelector(".form-surface-view .reportViewerData:visible");
            FrameworkUnitTestAssertion.AssertNotNull(portlet, "Fail : Dynamic data grid control does not visible on the form.");

            // The expected value is put into ":contains()" unquoted, so it must be a single plain
            // word such as 'Alice' or 'Dadar'.
            var firstRow = waitableDriver.GetElementByCssSelector(string.Format(".form-surface-view .reportViewerData:visible table tr td:contains({0})", expectedRowData));
            var currentFirstName = firstRow.Text;
            // The text is read before the null check, so a missing row fails with an exception
            // rather than with this message.
            FrameworkUnitTestAssertion.AssertNotNull(firstRow, string.Format("Fail : Data grid row data not equal to expected. Via data flow the expected data of row is '{0}' and actual is '{1}'.", expectedRowData, currentFirstName));

            var secondRow = waitableDriver.GetElementByCssSelector(string.Format(".form-surface-view .reportViewerData:visible table tr td:contains({0})", expectedRowAnotherData));
            currentFirstName = secondRow.Text;
            FrameworkUnitTestAssertion.AssertNotNull(secondRow, string.Format("Fail : Data grid another row data not equal to expected. Via data flow the expected data of row is '{0}' and actual is '{1}'.", expectedRowAnotherData, currentFirstName));
        }
    }
}
