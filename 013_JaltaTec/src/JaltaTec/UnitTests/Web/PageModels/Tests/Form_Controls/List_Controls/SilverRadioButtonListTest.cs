namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    using JaltaTec.UnitTests.Web.PageModels.Controls;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Remote;
    using System;

    /// <summary>
    /// A collections of Radio Button List form data and functional test cases.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public class SilverRadioButtonListTest : BaseUnitTest
    {
        /// <summary>
        /// Verify that data flows can populate Radio Button List during flow startup as well as during runtime.
        /// </summary>
        [Test]
        public void DataTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Navigate to Silver Radio Button List - Data Test Form
                RunFlowPage targetFlowPage = new RunFlowPage(driver,
                                                             "8101b3ee-9ea1-11e7-9bec-902b34ce825b");

                SilverRadioButtonList helpMessageTestListSupportedType = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "c6cb3686-4b1c-4fcb-893b-dbc4fd0a1783");
                // Verify that text for HelpMessage property is correct
                FrameworkUnitTestAssertion.Assert(helpMessageTestListSupportedType.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage +
                    "' and actual is '" + helpMessageTestListSupportedType.HelpMessage + "'");
                // Verify that list has radio button with special characters.
                FrameworkUnitTestAssertion.Assert(helpMessageTestListSupportedType.HasItem("MP\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+."),
                    "RadioButton list does not has item with special characters.");

                SilverRadioButtonList countriesList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "1649be30-6355-4bc0-8a40-1a056e386a08");
                SilverRadioButtonList accountsList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "a20b17a2-d274-4d42-8e70-c7a6bd952c10");
                SilverRadioButtonList personsList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "53355f11-1d0c-47a5-9a64-4eaf0cce9828");
                SilverRadioButtonList personsListOnAutoRun = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "945af285-980e-4652-b012-14a9a3bdf3ef");
                SilverButton btnSubmit = targetFlowPage.GetComponentByID<SilverButton>(
                    "46f4fdf3-541e-4abd-8320-0c5473d6fb32");

                //array which has data that needs to be populated from flow data.
                var countriesData = new string[] { "India", "Pakistan", "Sri Lanka", "Bangladesh" };
                //verify that list has supplied values form data flow
                FrameworkUnitTestAssertion.Assert(countriesList.HasItems(countriesData),
                    "Provided input from flow data for value type 'Countries' list is not populated correctly, actual:" +
                    string.Join(", ", countriesList.Items) + ", expected:$" + string.Join(", ", countriesData));

                //array which has data that needs to be populated from startup flow data.
                var accountsData = new string[] { "admin@company.example", "designer@company.example", "user@company.example" };
                //verify that list has supplied values from data flow which runs at start up of page.
                FrameworkUnitTestAssertion.Assert(accountsList.HasItems(accountsData),
                    "Data flow at start up is not executed. Accounts list is not populated correctly, actual:" +
                    string.Join(", ", accountsList.Items) + ", expected:$" + string.Join(", ", accountsData));

                // The form gives this list tab index 1, so it should have focus once loading
                // finishes. Checking it here, before any clicks, keeps later interaction from
                // moving the focus first.
                FrameworkUnitTestAssertion.Assert(accountsList.IsActive(),
                    "RadioButtonList with tab index 1 does not get focus on form load when data populate via data flow at startup");

                //array which has data that needs to be populated if complex type is used.
                var personNames = new string[] { "David", "Adam", "Steve", "Cummins" };
                //verify that list has all value from complex type
                FrameworkUnitTestAssertion.Assert(personsList.HasItems(personNames),
                    "Provided input from flow data for complex type 'Persons' list is not populated correctly, actual:" +
                    string.Join(", ", personsList.Items) + ", expected:$" + string.Join(", ", personNames));

                // array of data that needs to be populated from flow at start up
                var autoRunflowFirstNames = new string[] { "Meera", "Rohan", "Kavya", "Arjun", "Kavya" };
                //verify that list has all value from complex type
                FrameworkUnitTestAssertion.Assert(personsListOnAutoRun.HasItems(autoRunflowFirstNames),
                    "Auto Run data flow not working. 'PersonInfo' first name list is not populated correctly, actual:" +
                    string.Join(", ", personsListOnAutoRun.Items) + ", expected:$" + string.Join(", ", autoRunflowFirstNames));

                //verify that default item supplied from data flow gets selected.
                string dataFlowCitySelectedItem = "Kolkata";
                // The selected-item checks for City, Country and Person must run before any
                // selection is changed in this test; after that they would no longer see the
                // defaults set by the data flow.
                FrameworkUnitTestAssertion.Assert(helpMessageTestListSupportedType.HasSelectedItem(dataFlowCitySelectedItem),
                    "Default Item property not working correctly. Invalid selected city, expected: " + dataFlowCitySelectedItem +
                    " actual: " + helpMessageTestListSupportedType.SelectedItem);

                //verify that default item supplied from flow data gets selected.
                string dataFlowCountrySelectedItem = "India";
                FrameworkUnitTestAssertion.Assert(countriesList.HasSelectedItem(dataFlowCountrySelectedItem),
                    "Invalid selected country, expected: " + dataFlowCountrySelectedItem + " actual: " +
                    countriesList.SelectedItem);

                //verify that default item supplied from complex type data flow gets selected.
                string dataFlowPersonSelectedItem = "David";
                FrameworkUnitTestAssertion.Assert(personsList.HasSelectedItem(dataFlowPersonSelectedItem),
                    "Invalid selected person, expected: " + dataFlowPersonSelectedItem + " actual: " +
                    personsList.SelectedItem);

                //populate textbox component based on selected person in personsList.
                SilverTextBox textBoxSelectedPerson = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "e85c25f6-c8a4-4498-bbf5-e356b9c80338");
                //select person.
                personsList.SelectedItem = "Steve";
                //verify that item gets selected correctly.
                FrameworkUnitTestAssertion.Assert(personsList.HasSelectedItem("Steve"),
                    "Invalid selected person, expected: Steve actual: " + personsList.SelectedItem);
                //verify that selected person is populated correctly in textbox.
                textBoxSelectedPerson.AssertUntilTextMatch("Steve", "Seleted person textbox is populated correctly, expected: Steve actual: " +
                    textBoxSelectedPerson.Text);

                //verify that data flow gets executed and accounts list has been populated correctly
                SilverEventButton evtBtnPopulateAccountsList = targetFlowPage.GetComponentByID<SilverEventButton>(
                    "7e601c2b-f4d8-4898-beaa-e4fa8e96905e");
                //raise event.
                evtBtnPopulateAccountsList.Click();
                //verify that item gets selected correctly.
                FrameworkUnitTestAssertion.Assert(accountsList.HasSelectedItem("user@company.example"),
                    "Invalid selected account, expected: user@company.example actual: " + accountsList.SelectedItem);

                SilverNumberBox newNumberBoxDataFlowCounts = targetFlowPage.GetComponentByID<SilverNumberBox>(
                    "4b424d0a-b3b5-4d29-a284-56230e86d5af");

                SilverRadioButtonList listCapitalSender = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "e1d71a29-70d9-47df-b869-78b1b24eefca");
                SilverRadioButtonList listCapitalReceiver = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "bd7ca1f6-0971-4442-b3b6-e673e6953fe8");

                FrameworkUnitTestAssertion.Assert(listCapitalSender.HasSelectedItem("Moscow"),
                  "Fail: Capital List (Sender) is expected to have 'Moscow' selected from data flow which ran at start-up");
                FrameworkUnitTestAssertion.Assert(listCapitalReceiver.HasSelectedItem("Moscow"),
                  "Fail: Capital List (Receiver) is expected to have 'Moscow' selected from data flow which ran on value change on 'Capital List (Sender)'");
                // The counter starts at 1, not 0, because the change-triggered data flow already
                // ran once while the form loaded and set the Receiver to Moscow.
                FrameworkUnitTestAssertion.Assert(newNumberBoxDataFlowCounts.ValueAsInt == 1,
                    "Fail: 'Data Flow runs counter' expected to have 1 count, Data flow ran 1st time as changed value is not same as previous value");

                // Index 2 is taken to be a different capital from Moscow, so the value changes and
                // the data flow should run a second time.
                listCapitalSender.SelectItemByIndex(2);

                FrameworkUnitTestAssertion.Assert(listCapitalReceiver.HasSelectedItem("New York"),
                  "Fail: Capital List (Receiver) is expected to have 'New York' selected from data flow which ran on value change on 'Capital List (Sender)'");
                FrameworkUnitTestAssertion.Assert(newNumberBoxDataFlowCounts.ValueAsInt == 2,
                    "Fail: 'Data Flow runs counter' expected to have 2 count Data flow ran 2nd time as changed value is not same as previous value");

                // Index 0 is taken to give the Receiver the same value it already holds, New York,
                // so the counter must stay at 2. The data flow only runs when the new value
                // differs from the previous one.
                listCapitalSender.SelectItemByIndex(0);

                FrameworkUnitTestAssertion.Assert(listCapitalReceiver.HasSelectedItem("New York"),
                  "Fail: Capital List (Receiver) is expected to have 'New York' selected from data flow which ran on value change on 'Capital List (Sender)'");
                FrameworkUnitTestAssertion.Assert(newNumberBoxDataFlowCounts.ValueAsInt == 2,
                    "Fail: 'Data Flow runs counter' expected to have 2 count Data flow did not ran 3rd time as changed value is same as previous value");

                // Selecting by name returns the list to Moscow. Since that differs from the last
                // value, the counter moves to 3.
                listCapitalSender.SelectedItem = "Moscow";

                FrameworkUnitTestAssertion.Assert(listCapitalReceiver.HasSelectedItem("Moscow"),
                  "Fail: Capital List (Receiver) is expected to have 'Moscow' selected from data flow which ran on value change on 'Capital List (Sender)'");
                FrameworkUnitTestAssertion.Assert(newNumberBoxDataFlowCounts.ValueAsInt == 3,
                    "Fail: 'Data Flow runs counter' expected to have 3 count Data flow ran 3rd time as changed value is not same as previous value");

                // Going from Moscow back to index 0 is a real change again, so the counter moves
                // to 4, even though index 0 had already been chosen before.
                listCapitalSender.SelectItemByIndex(0);

                FrameworkUnitTestAssertion.Assert(listCapitalReceiver.HasSelectedItem("New York"),
                  "Fail: Capital List (Receiver) is expected to have 'New York' selected from data flow which ran on value change on 'Capital List (Sender)'");
                FrameworkUnitTestAssertion.Assert(newNumberBoxDataFlowCounts.ValueAsInt == 4,
                    "Fail: 'Data Flow runs counter' expected to have 4 count Data flow ran 4th time as changed value is not same as previous value");

                // Index 2 is expected to produce New York again, which is the value already held.
                // The counter must therefore stay at 4. Reordering these selections changes every
                // expected count after them.
                listCapitalSender.SelectItemByIndex(2);

                FrameworkUnitTestAssertion.Assert(listCapitalReceiver.HasSelectedItem("New York"),
                  "Fail: Capital List (Receiver) is expected to have 'New York' selected from data flow which ran on value change on 'Capital List (Sender)'");
                FrameworkUnitTestAssertion.Assert(newNumberBoxDataFlowCounts.ValueAsInt == 4,
                    "Fail: 'Data Flow runs counter' expected to have 4 count Data flow did not ran 5th time as changed value is same as previous value");

                //Select item as defined in automation
                helpMessageTestListSupportedType.SelectedItem = "Mumbai";
                // These two values must differ from the defaults (Kolkata and India), otherwise
                // the output-form checks could not tell a user choice from a default that was
                // simply carried over.
                countriesList.SelectedItem = "Bangladesh";

                //submit form
                btnSubmit.Click();

                // wait for form submit.
                targetFlowPage.WaitForFormSubmit();

                // get reference for all controls on output form.
                SilverTextBox txtSelectedCity = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "10dca4e2-4aea-444a-926a-7acd7938e78c");
                // These output-form controls only exist after WaitForFormSubmit, so they are
                // looked up again here instead of being fetched with the first form's controls.
                SilverTextBox txtSelectedCountry = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "67e0aae9-c5fd-4548-862f-04463fd5c88e");
                SilverTextBox txtSelectedAccount = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "ac134719-0f81-44ec-9e23-f76cde367b11");
                SilverTextBox txtSelectedPerson = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "5c53c0ed-fb65-43a0-b07e-802a2aa1781e");

                SilverButton btnResetForm = targetFlowPage.GetComponentByID<SilverButton>(
                    "e7bbda21-85d7-4abc-8d4a-54bcc84bd3fc");

                SilverRadioButtonList listLanguages = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "4a0a55e7-8fef-4ada-86d9-c769c0de2613");

                SilverTextBox textBoxSelectedLanguage = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "a15f2c58-5724-49ce-8c28-f15fedfeefc8");

                SilverEventButton btnAssignNull = targetFlowPage.GetComponentByID<SilverEventButton>(
                    "13df2894-74fe-40a0-a9e6-3bf2f1529152");

                //verify that all value assigned in form 1 gets sign to form 2 by submitting the form.
                FrameworkUnitTestAssertion.Assert(txtSelectedCity.Text == "Mumbai",
                    "Invalid country value mapped, expected: Mumbai actual: " + txtSelectedCity.Text);
                // City and Country are checked against the values chosen just before submit.
                // Account and Person are checked against values set earlier by the event button
                // and by the Steve selection.
                FrameworkUnitTestAssertion.Assert(txtSelectedCountry.Text == "Bangladesh",
                    "Invalid city value mapped, expected: Bangladesh actual: " + txtSelectedCountry.Text);
                FrameworkUnitTestAssertion.Assert(txtSelectedAccount.Text == "user@company.example",
                    "Invalid account value mapped, expected: user@company.example actual: " + txtSelectedAccount.Text);
                FrameworkUnitTestAssertion.Assert(txtSelectedPerson.Text == "Steve",
                    "Invalid account value mapped, expected: Steve actual: " + txtSelectedPerson.Text);

                //select radio button.
                listLanguages.SelectedItem = "A";
                //verify that correct radio button has been selected on click.
                FrameworkUnitTestAssertion.Assert(listLanguages.HasSelectedItem("A"),
                    "Radio Item as 'A' is not selected when clicked on it. Expected selected item: 'A' and Actual selected item: '" +
                    listLanguages.SelectedItem + "'");
                // The wait is given 10 seconds because the textbox is filled by a data flow that
                // the value change triggers, not straight away.
                textBoxSelectedLanguage.AssertUntilTextMatch("A",
                    "Data flow does not get triggered by radio list value change event. Textbox is expected to have selected radio list value",
                    TimeSpan.FromSeconds(10));

                //raise event to set value to null
                btnAssignNull.Click();

                //verify that destination control Textbox gets updated as null when source control RadioList is set to null via data flow
                textBoxSelectedLanguage.AssertUntilTextMatch("",
                    "Destination control 'Textbox' does not get updated as null when source control 'RadioList' is set to null via data flow.",
                    TimeSpan.FromSeconds(10));

                //Verify that selected radio button and set value as null via data flow.
                FrameworkUnitTestAssertion.Assert(listLanguages.HasSelectedItem(null),
                    "Fail: Unable to set value as null via data flow, selected radio item is cleared and set to null. Expected no value to be selected but actual selected value is: '"
                    + listLanguages.SelectedItem + "'.");

                //reset form
                btnResetForm.Click();

                //wait for form to be reset
                targetFlowPage.WaitForFormSubmit();

                //Verify that selected radio button and set value as null via data flow at form load.
                SilverRadioButtonList radioButtonList1 = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "dacf4ba5-4db1-40d2-ba90-cb21b5387117");
                // Lists 1 and 2 share the same list-item and selected-item data names, so a
                // selection in one should show up in the other. List 3 is filled only by a data
                // flow that their change events trigger.
                SilverRadioButtonList radioButtonList2 = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "971ada45-0065-4308-a538-93e598a19536");
                SilverRadioButtonList radioButtonList3 = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "01e096b4-1ecd-45e2-aab5-df2c412a1fe1");

                // These lists belong to the form that the reset loads, so they are fetched only
                // after the reset wait.
                FrameworkUnitTestAssertion.Assert(radioButtonList1.IsLoaded,
                    "Fail: On Form 3: First RadioList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(radioButtonList2.IsLoaded,
                    "Fail: On Form 3: Second RadioList is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(radioButtonList3.IsLoaded,
                    "Fail: On Form 3: Third RadioList is not loaded on form load");

                // Both lists start on B because they share the same data name. List 3 starts on
                // null, which also proves its data flow has not yet run at load.
                FrameworkUnitTestAssertion.Assert(radioButtonList1.HasSelectedItem("B") && radioButtonList2.HasSelectedItem("B"),
                    "Fail: On Form 3: Selected value on both RadioList 1 and 2 does not match, when both control has same list item data name. Expected selected value: 'B', Selected value on first RadioList:'"
                    + radioButtonList1.SelectedItem + "' and Selected value On second RadioList:" + radioButtonList2.SelectedItem + ".");

                // A null argument here means no radio item is selected.
                FrameworkUnitTestAssertion.Assert(radioButtonList3.HasSelectedItem(null),
                    "Fail: On Form 3: RadioList 3 selected value is expected to be null on form load, but it has selected value as '"
                    + radioButtonList3.SelectedItem + "'.");

                //Verify that RadioList 2 selected item updates on RadioList 1 value change event when both has same list item data name
                //Verify that value updates via data flow on RadioList 1 and 2 value change event when both has same list item data name

                //Change value of RadioList 1
                radioButtonList1.SelectedItem = "A";

                //Verify that RadioList 2 selected value gets updated
                FrameworkUnitTestAssertion.Assert(radioButtonList2.HasSelectedItem("A"),
                    "Fail: On Form 3: RadioList 2 selected item does not get updated when changing value on the RadioList 1 when both control have same list item and selected item data name. Expected selected value is 'A' but actual selected value is '"
                    + radioButtonList2.SelectedItem + "'.");

                //Verify that RadioList 3 selected value gets updated via data flow
                FrameworkUnitTestAssertion.Assert(radioButtonList3.HasSelectedItem("A"),
                    "Fail: On Form 3: RadioList 3 does not get updated value via data flow, which gets trigger via RadioList 1 and 2 value change event where both RadioList 1 and 2 have list item and selected item data name, Expected selected value is 'A' but actual selected value is '"
                    + radioButtonList3.SelectedItem + "'.");

                //Change value of RadioList 2
                radioButtonList2.SelectedItem = "B";

                //Verify that RadioList 1 selected value gets updated
                FrameworkUnitTestAssertion.Assert(radioButtonList1.HasSelectedItem("B"),
                    "Fail: On Form 3: RadioList 1 selected item does not get updated when changing value on the RadioList 2 when both control have list item and selected item data name. Expected selected value is 'B' but actual selected value is '"
                    + radioButtonList1.SelectedItem + "'.");

                //Verify that RadioList 3 selected value gets updated via data flow
                FrameworkUnitTestAssertion.Assert(radioButtonList3.HasSelectedItem("B"),
                    "Fail: On Form 3: RadioList 3 does not get updated value via data flow, which gets trigger via RadioList 1 and 2 value change event where both RadioList 1 and 2 have same list item and selected item data name, Expected selected value is 'B' but actual selected value is '"
                    + radioButtonList3.SelectedItem + "'.");
            });
        }


        /// <summary>
        /// Verify that Radio button list visibility and enable state can be set statically and by data flow 
        /// during run-time, and that visibility and enable rules react to the selected item.
        /// </summary>
        [Test]
        public void VisiblityTest()
        {
            // VisiblityTest assumes the page starts with every list hidden or disabled. The later
            // checks depend on the textbox value being changed in this order: admin, then blank.
            WebTestRunner.RunTest(driver =>
            {
                // Navigate to Silver Radio Button List - Visibility Rule tab
                RunFlowPage targetFlowPage = new RunFlowPage(driver,
                                                             "c0003f85-9f9c-11e7-9bed-902b34ce825b");

                SilverRadioButtonList citiesList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "37e406c7-91bc-4ffc-9c15-d5462a35fbbe");
                SilverRadioButtonList statesList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "b6cb87a9-b5d2-4454-8b1c-cb9b0f48b39f");
                SilverRadioButtonList countriesList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "abeb983b-26c5-487a-a94e-5b919e3b7242");
                SilverRadioButtonList continentsList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "0904f7b1-3d7f-4c42-a233-6911d6aa341f");
                //verify that static input is set to false.
                FrameworkUnitTestAssertion.Assert(citiesList.IsHiddenWithWait(),
                    "Fail: As IsVisble (Static Input) is false, cities list should be hidden but it is visible.");
                //verify that visiblity bool is data flow is set to false.
                FrameworkUnitTestAssertion.Assert(statesList.IsHiddenWithWait(),
                    "Fail: As IsVisble (From Flow) is false, countries list should be hidden but it is visible.");
                //verify that static Is enable input is set to false.
                FrameworkUnitTestAssertion.Assert(countriesList.IsDisabled(),
                    "Fail: As IsEnable (Static Input) is false,countries list should be disable but it is enabled.");
                //verify that IsEnable bool is data flow is set to false.
                FrameworkUnitTestAssertion.Assert(continentsList.IsDisabled(),
                    "Fail: As IsEnable (From Flow) is false, continents list should be disable but it is enabled.");

                //initialize text box that triggers data flow from data flow
                SilverTextBox txtStaticInput = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "0a27bcf1-d5c7-4c9a-950a-fabd3c66e29b");

                //change the input to 'admin', visibility data flow should be trigger and set visibilty to true.
                txtStaticInput.Text = "admin";
                //verify that all radio lists are visible and enable
                FrameworkUnitTestAssertion.Assert(citiesList.IsVisibleWithWait(),
                    "Fail: As textbox value is admin, cities list should be visible but it is not.");
                // Visibility and enable changes happen through a data flow after the text changes,
                // so the WithWait checks are used rather than instant state reads.
                FrameworkUnitTestAssertion.Assert(statesList.IsVisibleWithWait(),
                    "Fail: As textbox value is admin, state list should be visible but it is not.");
                // Countries must be enabled by the admin step before the later US/India selections
                // can be made on it.
                FrameworkUnitTestAssertion.Assert(countriesList.IsEnabledWithWait(),
                    "Fail: As textbox value is admin, countries list should be enable but it is not.");
                FrameworkUnitTestAssertion.Assert(continentsList.IsEnabledWithWait(),
                    "Fail: As textbox value is admin, continents list should be enable but it is not.");

                //initialize submit button.
                SilverButton btnShowHide = targetFlowPage.GetComponentByID<SilverButton>(
                   "08a7da19-2a88-415c-b2ef-f2a87029a06a");
                //Verify visiblty rule at start up, 
                //If selected cities is Mumbai then hide button should be visible other wise hidden
                FrameworkUnitTestAssertion.Assert(btnShowHide.IsHiddenWithWait(),
                   "Show/Hide Button is visible, it should be hidden, visiblity rule at startup fails");

                //select Mumbai
                citiesList.SelectedItem = "Mumbai";
                //Verify visiblity rule triggered by value change event
                FrameworkUnitTestAssertion.Assert(btnShowHide.IsVisibleWithWait(),
                   "Show/Hide button should be visible when Mumbai is selected");

                //select other than Mumbai
                citiesList.SelectedItem = "Pune";
                //Verify visiblity rule triggered by value change event
                FrameworkUnitTestAssertion.Assert(btnShowHide.IsHiddenWithWait(),
                   "Show/Hide button should be hidden when Mumbai is not selected");

                //initialize button that has enable rule
                SilverButton btnEnableDisable = targetFlowPage.GetComponentByID<SilverButton>(
                        "836c08de-05ac-403c-a7ea-cca9f6933573");
                //select country and verify enable rule
                countriesList.SelectedItem = "US";
                //Verify enable result when rule is set to false
                FrameworkUnitTestAssertion.Assert(btnEnableDisable.IsDisabledWithWait(),
                   "Enable/Disable button should be disable when India is not selected.");
                //select country and verify enable rule
                countriesList.SelectedItem = "India";
                //Verify enable result when rule is set to true
                FrameworkUnitTestAssertion.Assert(btnEnableDisable.IsEnabledWithWait(),
                   "Enable/Disable button should be enable when India is selected.");

                //verify visiblity, enable result when admin text is deleted.
                txtStaticInput.Text = " ";
                //verify visbility rule result
                FrameworkUnitTestAssertion.Assert(citiesList.IsHiddenWithWait(),
                     "Cities list should be hidden as textbox does not contain admin.");
                // Setting the text to a single space rather than an empty string still makes it no
                // longer contain "admin". This should hide and disable the same four lists again.
                FrameworkUnitTestAssertion.Assert(statesList.IsHiddenWithWait(),
                     "State list should be hidden as textbox does not contain admin.");
                //verify enable rule result
                FrameworkUnitTestAssertion.Assert(countriesList.IsDisabledWithWait(),
                     "Countries list should be disabled as textbox does not contain admin.");
                // Disabling these lists last means the earlier rule checks have already finished.
                FrameworkUnitTestAssertion.Assert(continentsList.IsDisabledWithWait(),
                     "Continents list should be disbaled as textbox does not contain admin.");
            });
        }

        /// <summary>
        /// Verify that warning, fatal, required and form load validations of Radio button list work correctly,
        /// including validation styling and the valid message tooltip.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Navigate to Silver Radio Button List - Validation Rule tab
                RunFlowPage targetFlowPage = new RunFlowPage(driver,
                                                             "8277798c-9fae-11e7-9bed-902b34ce825b");

                //get state list.
                SilverRadioButtonList citiesList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                                                "38f0df53-d727-491c-b01d-1a91af9995fe");

                //verify warning message show up if maharashtra is not selected.
                citiesList.SelectedItem = "Uttar Pradesh";
                // The checks that follow look only at fatal validations, but this list's rule is a
                // warning, so it is read with the warning accessor.
                FrameworkUnitTestAssertion.Assert(citiesList.HasWarningValidation("Warning - Maharashtra is not selected."),
                    "Control: State List, Fail: Warning validation not working, Expected: Warning - Maharashtra is not selected.,Actual: $"
                    + string.Join(",", citiesList.GetAllWarningValidations()));

                //verify that validation message goes when maharashtra is selected.
                citiesList.SelectedItem = "Maharashtra";
                // WaitUntilAllValidationsGone waits for the message to clear rather than reading
                // it once, because validation updates after the selection.
                FrameworkUnitTestAssertion.Assert(citiesList.WaitUntilAllValidationsGone(),
                    "Control: State List, Fail: Validation should go away after selection, Expected: No Validations");

                SilverRadioButtonList accountsList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                                                "214fe256-62e2-4a2a-881f-bf17ff23a9a7");

                // verify that validation message from validation rule shows up in accounts list if account is not admin@company.example
                accountsList.SelectedItem = "designer@company.example";
                FrameworkUnitTestAssertion.Assert(accountsList.HasFatalValidation("Admin account is not selected"),
                    "Control: Accounts List, Fail: Validation rule not working, Expected: Admin account is not seleceted,Actual: $"
                    + string.Join(",", accountsList.GetAllFatalValidations()));

                //verify that validation message goes when admin@company.example is selected.
                accountsList.SelectedItem = "admin@company.example";
                FrameworkUnitTestAssertion.Assert(accountsList.WaitUntilAllValidationsGone(),
                    "Control: Accounts List, Fail: Validation should go away after selection, Expected: No validations");

                SilverRadioButtonList personsList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                                                "b67bd4e1-cd73-4057-a653-d1ef01eb9cab");

                //verify that validation message shows when David is not selected.
                personsList.SelectedItem = "Steve";
                // This message comes from a validation flow, not from a rule, so it can lag behind
                // the selection.
                FrameworkUnitTestAssertion.Assert(personsList.HasFatalValidation("David is not selected"),
                    "Control: Names List, Fail: Validation from flow not working, Expected: David is not seleceted, Actual: $"
                    + string.Join(",", personsList.GetAllFatalValidations()));

                //verify that validation message goes when David is selected.
                personsList.SelectedItem = "David";
                FrameworkUnitTestAssertion.Assert(personsList.WaitUntilAllValidationsGone(),
                    "Control: Names List, Fail: Validation should go away after selection, Expected: No validations");

                SilverTextBox targetTextBox = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "c85e1d92-866c-44ec-adb5-59550f3e41e8");

                //verify validation message shows on accounts list when textbox does not contain admin.
                targetTextBox.Text = "not admin";
                // Changing another control's text re-runs the rule on this list, which shows
                // validation depends on inputs outside the list.
                FrameworkUnitTestAssertion.Assert(accountsList.HasFatalValidation("Text box should contain admin"),
                    "Control: Accounts List, Fail: Validation is not applied on list, Expected: Text box should contain admin,Actual: $"
                    + string.Join(",", accountsList.GetAllFatalValidations()));

                //verify validation message goes when admin is typed in textbox.
                targetTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(accountsList.WaitUntilAllValidationsGone(),
                    "Control: Accounts List, Fail: Validation should go away after typing admin in textbox, Expected: No validations");

                SilverButton btnSubmit = targetFlowPage.GetComponentByID<SilverButton>(
                        "230d8fec-faac-4e72-b794-c3f26a8ab61c");
                // The first submit is expected to be blocked by the required field on the override
                // list, and its overridden message should show instead of the default.
                btnSubmit.Click();

                //Required validation on property - Required Message Override Test
                SilverRadioButtonList radioListWithOverrideRequiredMessage = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                "665fa18a-0989-445c-a115-442bca6169f8");

                //Verify Overridden required message
                FrameworkUnitTestAssertion.Assert(radioListWithOverrideRequiredMessage.HasValidationWithMessage("Testing Override Required Message"),
                    "Default required Message is not getting override with given required Message ");

                //Verify that required message gets disappear when selecting value in radio list
                radioListWithOverrideRequiredMessage.SelectedItem = "Testing";
                //Wait until all validation messages disappears
                FrameworkUnitTestAssertion.Assert(radioListWithOverrideRequiredMessage.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on radioButtonListWithOverrideRequiredMessage ");

                // The second submit goes through only because the required list now has a value;
                // the next lines use the following form.
                btnSubmit.Click();

                // wait for form submit.
                targetFlowPage.WaitForFormSubmit();

                //Required validation on property - Cities List
                SilverRadioButtonList citiesListRequired = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                                                "0f6dbd74-a5dc-4e2c-af7c-2c46f70299c6");
                //verify that required validation message show up if no value is selected.
                FrameworkUnitTestAssertion.Assert(citiesListRequired.HasFatalValidation("'selected Cities List' must be specified"),
                    "Control: Cities List, Fail: Required validation not working, Expected: 'selected Cities List' must be specified,Actual: $"
                    + string.Join(",", citiesListRequired.GetAllFatalValidations()));

                //verify that required validation message goes when value is selected.
                citiesListRequired.SelectedItem = "Mumbai";
                // The required message must clear once a value is chosen, without another submit.
                FrameworkUnitTestAssertion.Assert(citiesListRequired.WaitUntilAllValidationsGone(),
                    "Control: Cities List, Fail: Validation should go away after selection, Expected: No validations");

                //Process Run on outcome validation rule
                SilverRadioButtonList animalList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                                                "9c6433e8-644a-485b-8d0e-f4b459173430");
                //verify that validation message shows when Lion is not selected.
                FrameworkUnitTestAssertion.Assert(animalList.HasFatalValidation("Lion is not selected"),
                    "Control: Animal List, Fail: Validation rule on process on outcome not working, Expected: Lion is not selected,Actual: " + string.Join(",", animalList.GetAllFatalValidations()));

                //verify that validation message goes when Lion is selected.
                animalList.SelectedItem = "Lion";
                FrameworkUnitTestAssertion.Assert(animalList.WaitUntilAllValidationsGone(),
                    "Control: Animal List, Fail: Validation should go away after selection, Expected: No validations");

                //Validation rule which runs on form load
                SilverRadioButtonList continentList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                                                "3dc9a228-a5eb-40d0-ba19-00226bd43e45");
                //verify that validation message shows when continent list is not selected.
                FrameworkUnitTestAssertion.Assert(continentList.HasFatalValidation("Asia is not selected."),
                    "Control: Continent List, Fail: Validation not run on form show, Expected: Asia is not selected.,Actual: " + string.Join(",", continentList.GetAllFatalValidations()));

                //verify that validation message is overridden for background color, border width, color and style on fatal validation.
                continentList.AssertLayoutStyle("background-color", "rgba(55, 255, 146, 1)", "Fail: Overridden background color is not applied for fatal validation");
                // Border checks use the bottom side only, which is taken as the validation
                // indicator edge of this layout.
                continentList.AssertLayoutStyle("border-bottom-width", "1px", "Fail: Overridden border width applied is not applied for fatal validation");
                continentList.AssertLayoutStyle("border-bottom-color", "rgba(56, 24, 80, 1)", "Fail: Overridden border color applied is not applied for fatal validation");
                continentList.AssertLayoutStyle("border-bottom-style", "solid", "Fail: Overridden border style applied is not applied for fatal validation");

                //verify that validation message goes when continent is selected.
                continentList.SelectedItem = "Asia";
                // After selection, the colours checked next are the normal-state overrides, which
                // differ from the fatal-state ones above.
                FrameworkUnitTestAssertion.Assert(continentList.WaitUntilAllValidationsGone(),
                    "Control: Continent List, Fail: Validation should go away after selection, Expected: No Validations");

                //verify that validation message is overridden for background color, border width, color and style when no validation is present, Normal Validation state
                continentList.AssertLayoutStyle("background-color", "rgba(255, 102, 102, 1)", "Fail: Overridden background color when no validation is present");
                // The width stays at 1px in both states; only the background and border colour
                // change.
                continentList.AssertLayoutStyle("border-bottom-width", "1px", "Fail: Overridden border width is not applied when no validation is present");
                // Colours are compared in the browser's computed rgba form, so the expected
                // strings must keep that exact spacing.
                continentList.AssertLayoutStyle("border-bottom-color", "rgba(128, 0, 0, 1)", "Fail: Overridden border color is not applied when no validation is present");
                continentList.AssertLayoutStyle("border-bottom-style", "solid", "Fail: Overridden border style is not applied when no validation is present");

                //Verify that expect to get 'valid' message tool top message,since any fatal and warning messages are not there for this list.
                FrameworkUnitTestAssertion.Assert(continentList.HasValidMessage("Valid"),
                    "Control: Continent List, Fail: Valid message tooltip is not working, Expected: Valid,Actual: " + string.Join(",", continentList.GetAllValidMessages()));
            });
        }

        /// <summary>
        /// Verify that Key data flow triggers, Select Item on End / Selected End and outcomes of right side Radio button list works correctly.
        /// </summary>
        [Test]
        public void KeyTriggersAndOutcomeRulesTest()
        {
            // The key triggers work on the digit characters sent: 2 runs the validation rule, 1
            // the data flow, 3 the action and 4 the focus change. Each one is checked through its
            // side effect on another control.
            WebTestRunner.RunTest(driver =>
            {
                // Navigate to Silver Radio Button List -- Key Triggers and Outcome Rules - Page 1
                RunFlowPage targetFlowPage = new RunFlowPage(driver,
                                                             "33ec4630-a2c9-11e7-9bed-902b34ce825b");

                //Verify that all radio lists are loaded.
                SilverRadioButtonList listValidationAndEnable = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "f8486220-e707-4bf5-855e-cfdaf803fc99");
                // The textbox used by the triggers is also the outcome-trigger textbox further
                // down; both have the same ID.
                SilverRadioButtonList listDataFlow = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "4cf283aa-1b15-419d-b970-9e89aa377464");
                SilverRadioButtonList listAction = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "ac54b8ec-bc14-484c-8c61-9b1f2da3283a");
                SilverRadioButtonList listFocus = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "9cc2f638-a54a-4b92-8fe0-91b15b6ca100");
                SilverTextBox textBoxStaticInput = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "9bd6cb36-12e5-4ca7-9dec-b4bb5522effd");

                // Checking that the lists are loaded before sending keys avoids keys going to an
                // element that is not there yet.
                FrameworkUnitTestAssertion.Assert(
                    listValidationAndEnable.IsLoaded,
                    "Fail: SilverRadioButtonList control named as validationRuleTriggerList does not loaded on form");
                FrameworkUnitTestAssertion.Assert(
                    listDataFlow.IsLoaded,
                    "Fail: SilverRadioButtonList control named as dataFlowTriggerList does not loaded on form");
                FrameworkUnitTestAssertion.Assert(
                    listAction.IsLoaded,
                    "Fail: SilverRadioButtonList control named as actionTriggerList does not loaded on form");
                FrameworkUnitTestAssertion.Assert(
                    listFocus.IsLoaded,
                    "Fail: SilverRadioButtonList control named as controlToFocusList does not loaded on form");

                //Verify that validation rule trigger works when pressed key '2'.
                listValidationAndEnable.SendKey("2");
                // The validation trigger is taken as working when any fatal validation appears on
                // the textbox. The text of the message is not checked.
                FrameworkUnitTestAssertion.Assert(
                    textBoxStaticInput.GetAllFatalValidations().Length != 0,
                    "Fail: Key trigger for 'validation rule' not working");

                //Verify that data flow trigger works when pressed key '1'.
                listDataFlow.SendKey("1");
                // The data-flow trigger sets "admin" in the textbox, which later checks then
                // depend on.
                textBoxStaticInput.AssertUntilTextMatch(
                    "admin", "Fail: Key trigger for 'data flow' not working");

                //Verify that action trigger works when pressed key '3'.
                listAction.SendKey("3");
                // The action trigger is seen through its effect on another list, whose selection
                // becomes Mumbai.
                FrameworkUnitTestAssertion.Assert(
                    listDataFlow.HasSelectedItem("Mumbai"),
                    "Fail: Key trigger for 'action trigger' not working");

                //Verify that focus trigger works when pressed key '4'.
                listFocus.SendKey("4");
                // After key 4, focus should move to the static input textbox.
                FrameworkUnitTestAssertion.Assert(
                    textBoxStaticInput.IsActive(),
                    "Fail: Key trigger for 'control to focus' not working");

                //Verify that data updated via outcome rule and do submit.
                listFocus.SelectedItem = "Lion";
                //Wait until form submits
                targetFlowPage.WaitForFormSubmit();

                // Selecting Lion ran an outcome rule that submitted the form, so this textbox is
                // on the next page.
                SilverTextBox textBoxOutcomeRule = targetFlowPage.GetComponentByID<SilverTextBox>(
                "6c3f1087-5726-4227-a028-8dc047c42f70");

                //Verify that data updated via outcome rule, it value should be reflected in next form.
                textBoxOutcomeRule.AssertUntilTextMatch(
                "Lion", "Data not produced correctly when form is submitted via outcome rule, expected: 'Lion', actual: '" + textBoxOutcomeRule.Text + "'");

                //Move back to main page and continue testing.
                SilverPreviousButton btnPrevious = targetFlowPage.GetComponentByID<SilverPreviousButton>(
                "c7d73579-2b67-46b6-8255-47def8f2523d");
                // Going back reloads the first page, so controls from before must be fetched
                // again.
                btnPrevious.Click();
                targetFlowPage.WaitForFormSubmit();

                //Verify that OutCome Rule Trigger on Selection Changed works.
                SilverTextBox textBoxOutComeRuleTrigger = targetFlowPage.GetComponentByID<SilverTextBox>(
                "9bd6cb36-12e5-4ca7-9dec-b4bb5522effd");
                // "admin" is set before the selection, because the outcome rule on selection
                // change is expected to depend on this input.
                textBoxOutComeRuleTrigger.Text = "admin";
                SilverRadioButtonList listOutcome = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                "51d24e0f-6dd3-4e8a-95a9-ea10496d5357");
                // This selection alone should submit the form through the outcome rule. No button
                // is clicked.
                listOutcome.SelectedItem = "India";
                targetFlowPage.WaitForFormSubmit();

                SilverTextBox textBoxOutcomeTriggered = targetFlowPage.GetComponentByID<SilverTextBox>(
                   "28f96327-c65e-4622-9cb0-6520513a831a");
                // The Previous button is fetched again because the earlier reference points to a
                // page that has been replaced.
                btnPrevious = targetFlowPage.GetComponentByID<SilverPreviousButton>(
                "c7d73579-2b67-46b6-8255-47def8f2523d");
                // The text is read directly and not with a wait, because WaitForFormSubmit has
                // already completed.
                FrameworkUnitTestAssertion.Assert(textBoxOutcomeTriggered.Text == "India",
                    "Fail:'OutCome Rule Trigger on Selection Changed', Text should be updated to the textbox present on next form, Expected:'India', but getting:'" + textBoxOutcomeTriggered.Text + "'");
                // Revert back to main form for continuing test for other test cases
                btnPrevious.Click();
            });
        }

        /// <summary>
        /// Verify that radio button list checks the functionality and updates the display attributes
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            // This uses the same page as the key-trigger test, and the textbox ID matches its
            // static input, which is here used as the starting point for tabbing.
            WebTestRunner.RunTest(driver =>
            {
                //navigate to Display Attributes Test page
                RunFlowPage targetFlowPage = new RunFlowPage(driver, "33ec4630-a2c9-11e7-9bed-902b34ce825b");

                SilverTextBox txtControlTabTest =
                    targetFlowPage.GetComponentByID<SilverTextBox>("9bd6cb36-12e5-4ca7-9dec-b4bb5522effd");
                // Bird list items are in order with Owl straight after Parrot. The arrow-key
                // checks rely on this order.
                SilverRadioButtonList rbBirdList =
                    targetFlowPage.GetComponentByID<SilverRadioButtonList>("885e6db4-a636-4ea4-a0a2-79ef4ea88f15");


                //validate  CSS Style updated with CSS style class name
                FrameworkUnitTestAssertion.Assert(rbBirdList.ContainerHasClass("containerStyle"),
                    "Container custom css class is not applied, expected:containerStyle");
                // The item and label class checks are separate from the container check, because
                // each class goes on a different element.
                FrameworkUnitTestAssertion.Assert(rbBirdList.RadioButtonsHasClass("itemStyle"),
                    "Item custom css class is not applied, expected:itemStyle");
                FrameworkUnitTestAssertion.Assert(rbBirdList.LabelHasClass("labelStyle"),
                    "Item text custom css class is not applied, expected:labelStyle");

                //validate inherit style
                SilverRadioButtonList rbNamesList =
                    targetFlowPage.GetComponentByID<SilverRadioButtonList>("682f792a-f9e4-4fc2-ab0b-d56f7c5feccb");

                //verify overridden font size
                rbNamesList.AssertLabelStyle("font-size", "15px", "Names List - Font size is not applied correctly");

                //verify overridden font color
                rbNamesList.AssertLabelStyle("color", "rgba(255, 102, 102, 1)", "Names List - Font color is not applied correctly");

                //verify overridden font style
                rbNamesList.AssertLabelStyle("font-style", "italic", "Names List - Font style is not applied correctly");

                //verify overridden text decoration
                rbNamesList.AssertLabelStyle("text-decoration", "underline", "Names List - Text Decoration is not applied correctly");

                //verify overridden border width, color and style
                rbNamesList.AssertContainerStyle("border-width", "2px", "Fail: Overridden border width is not applied correctly.");
                // The expected alpha is written as 255 rather than 1, unlike the other rgba
                // strings, so it has to match the string the helper compares as given.
                rbNamesList.AssertContainerStyle("border-color", "rgba(160, 172, 183, 255)", "Fail: Overridden border color is not applied correctly");
                rbNamesList.AssertContainerStyle("border-style", "solid", "Fail: Overridden border style is not applied correctly");

                //verify if transparent class has been passed area is transparent
                FrameworkUnitTestAssertion.Assert(rbNamesList.ContainerHasClass("Silver-Radio-Button-Style"),
                                     "Names List - Background should be transparent.");

                // verify isHorizontal property is applied if set
                FrameworkUnitTestAssertion.Assert(rbNamesList.IsHorizontal(), "expected: Names list should be horizontal");

                //verify tab index
                txtControlTabTest.SetFocus();
                // Typing the Tab key into the textbox moves focus out of it, and the bird list
                // should be the next stop in tab order.
                txtControlTabTest.Text = Keys.Tab;
                FrameworkUnitTestAssertion.Assert(rbBirdList.IsActive(),
                                        "Tabbing does not work, birds List should get foucs.");

                //validate radio button item selection by down arrow, verify next item in the list gets selected
                rbBirdList.SelectedItem = "Parrot";
                // Down moves from Parrot to the next item and selects it; Up then brings back
                // Parrot.
                rbBirdList.SendKey(Keys.Down);
                FrameworkUnitTestAssertion.Assert(rbBirdList.SelectedItem == "Owl",
                    "Wrong item selected when down arrow key is pressed, expected - Owl, actual - " + rbBirdList.SelectedItem);

                //verify radio button up arrow selection by , verify previous item in the list gets selected
                rbBirdList.SendKey(Keys.Up);
                FrameworkUnitTestAssertion.Assert(rbBirdList.SelectedItem == "Parrot",
                    "Wrong item selected when up arrow key is pressed, expected - Parrot, actual - " + rbBirdList.SelectedItem);
            });
        }

        /// <summary>
        /// Verify PreviousNames of the List Component. and raise event 'CustomEvent' and checks the functionality of events passed on each list
        /// </summary>
        [Test]
        public void ComplexTest()
        {
            // The expected date values are built from DateTime.Now when the check runs, so a run
            // across midnight can produce a mismatch.
            WebTestRunner.RunTest(driver =>
            {
                // Verify that dropdown name list works appropriately.
                RunFlowPage targetFlowPage = new RunFlowPage(driver, "f3ef94cf-158c-11e8-9c88-902b34ce825b");

                //get textbox control
                SilverTextBox txtRadioButtonName = targetFlowPage.GetComponentByID<SilverTextBox>("7838889d-3022-4287-97d1-8562c619cc35");

                //verify  previous name
                FrameworkUnitTestAssertion.Assert(txtRadioButtonName.Text == "This is a custom radio button", "Previous names of RadioButtonList 'This is a custom radio button' does not update, actual:" + txtRadioButtonName.Text);

                //get date time control component
                SilverDateTimeBox txtDatePickerLastSelection = targetFlowPage.GetComponentByID<SilverDateTimeBox>("bde05b29-1829-445b-8c06-924d7a5c1007");

                //Verify CustomEvent has gone through on radiobuttonlist and dateTimeFormattedFrom being passed through data rule.
                txtDatePickerLastSelection.AssertUntilTextMatch(DateTime.Now.ToString(WebTestConstants.SilverDateTimeFormat), "DatePicker 'Last selection' does not update with current date string");

                //verify On radio list item area bluring, event triggered
                SilverTextBox textBoxLastInputDateString = targetFlowPage.GetComponentByID<SilverTextBox>(
                "043f8976-1e17-436f-a719-b30b316cd0d0");
                // The date is formatted with the invariant culture so the month abbreviation is in
                // English whatever the machine locale is.
                FrameworkUnitTestAssertion.Assert(textBoxLastInputDateString.Text == DateTime.Now.ToString("MMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture),
                    "Fail: 'Last Input' does not have expected value, Expected: " + DateTime.Now.ToString("MMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture) + ", Actual: " + textBoxLastInputDateString.Text);

                //verify TabIndex is raised passed through custom data rule.
                SilverTextBox textBoxTabIndex = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "6ac5ff03-6740-47ab-9ece-6b7b24730556");
                // The expected message repeats the control's display name and tab index 1;
                // changing either on the form changes this string.
                FrameworkUnitTestAssertion.Assert(textBoxTabIndex.Text == "Onfocus event Is triggered!. Event values are tabindex =1 , controlname=This is a custom radio button",
                    "Fail: 'TabIndex' message does not match, Expected: 'Onfocus event Is triggered!. Event values are tabindex =1 , controlname=This is a custom radio button'. Actual: " + textBoxTabIndex.Text);
            });
        }

        /// <summary>
        /// Verify that radio button lists show items containing HTML as plain text and pass them on to the next form.
        /// </summary>
        [Test]
        public void RadioButtonWithHTMLData()
        {
            // HTML in item text should show as literal text, so the tags are compared as plain
            // strings.
            WebTestRunner.RunTest(driver =>
            {
                // On this form some lists hold raw tags like <b>. The next form's companies list
                // wraps each name in different tags.
                RunFlowPage targetFlowPage = new RunFlowPage(driver, "e3a996e3-5cf4-11e8-9e7d-902b34b80ee3");

                SilverRadioButtonList fruitsList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "57226867-9137-4f31-ae03-042a4b8a7fb7");
                SilverRadioButtonList animalsList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "fb8571d9-f048-4fed-b087-5b2c77ba67e6");
                // The companies control here is a plain list, not a radio list, so it uses
                // IsInList and SelectItem.
                SilverList companiesList = targetFlowPage.GetComponentByID<SilverList>(
                    "bb80fffa-be7a-445d-b70c-b43c9d959800");
                SilverButton btnSubmit = targetFlowPage.GetComponentByID<SilverButton>(
                    "d520a2f4-3072-46af-b204-63350820abdd");

                //verify that items with HTML are listed as text
                var fruitsData = new string[] { "Apple", "Mango", "<b>Guava</b>" };
                FrameworkUnitTestAssertion.Assert(fruitsList.HasItems(fruitsData),
                    "Fruites list is not populated correctly, actual:" + string.Join(",", fruitsList.Items) +
                    ", expected:$" + string.Join(",", fruitsData));

                // Every animal item carries tags, so selection has to use the full tagged string.
                var animalsData = new string[] { "<b>Tiger</b>", "<b>Hyna</b>", "<b>Lion</b>" };
                FrameworkUnitTestAssertion.Assert(animalsList.HasItems(animalsData),
                    "Animals list is not populated correctly, actual:" + string.Join(",", animalsList.Items) +
                    ", expected:$" + string.Join(",", animalsData));

                // The first form shows plain company names. The next form shows them again with
                // markup.
                var companiesData = new string[] { "Microsoft", "Google", "Yahoo", "TCS" };
                // The failure message ends without the actual values.
                FrameworkUnitTestAssertion.Assert(companiesList.IsInList(companiesData),
                    "Companies list data does not found. Actual:");

                //select items and submit form
                fruitsList.SelectedItem = "<b>Guava</b>";
                animalsList.SelectedItem = "<b>Hyna</b>";
                // Only the radio list selections are checked on the next form; the Google choice
                // just has to be made for the submit.
                companiesList.SelectItem("Google");
                btnSubmit.Click();

                // wait for form submit.
                targetFlowPage.WaitForFormSubmit();

                // These controls are on the following form and are looked up only after the submit
                // wait.
                SilverRadioButtonList companiesRadioList = targetFlowPage.GetComponentByID<SilverRadioButtonList>(
                    "38ea614b-6a2e-4d92-8386-dbfc9e59d1fd");
                SilverLabel lblSelectedAnimal = targetFlowPage.GetComponentByID<SilverLabel>(
                    "e567dc07-ed0f-419f-8f13-4c643bd3055e");
                SilverTextBox txtSelectedFruit = targetFlowPage.GetComponentByID<SilverTextBox>(
                    "503a2e4d-ecc7-4564-91e0-fec00c7736e9");
                SilverButton btnNext = targetFlowPage.GetComponentByID<SilverButton>(
                    "5e938bb5-1efa-4bfc-8a0f-6ff5a8b79712");

                //verify values passed on to the next form
                companiesData = new string[] { "<b>Microsoft</b>", "<h3>Google</h3>", "<a>Yahoo</a>", "<strong>TCS</strong>" };
                // The same companies now come back as tagged strings, and they must show
                // literally, not be rendered.
                FrameworkUnitTestAssertion.Assert(companiesRadioList.HasItems(companiesData),
                    "Companies list is not populated correctly, actual:" + string.Join(",", companiesRadioList.Items) +
                    ", expected:$" + string.Join(",", companiesData));
                // The selected fruit must pass through with its tags intact.
                FrameworkUnitTestAssertion.Assert(txtSelectedFruit.Text == "<b>Guava</b>",
                    "Fail: Textbox value does not matched. Expected is '<b>Guava</b>' and actual is " + txtSelectedFruit.Text);
                // The label must show the tags as text too, not strip them.
                FrameworkUnitTestAssertion.Assert(lblSelectedAnimal.Text == "<b>Hyna</b>",
                    "Fail: Label value does not matched. Expected is '<b>Hyna</b>' and actual is " + lblSelectedAnimal.Text);
            });
        }
    }
}
