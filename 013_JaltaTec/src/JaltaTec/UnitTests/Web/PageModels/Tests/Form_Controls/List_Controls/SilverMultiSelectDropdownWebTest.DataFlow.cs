/*
 * Drives a browser through a flow page of several forms and checks how multi-select dropdowns pass
 * selections to one another through data flows. DataFlowTest looks up controls by component ID in
 * batches, and each later batch is looked up only after the step that brings its form up: the form
 * submit, the reset click or the notifier click, each followed by a wait. On each form the test
 * selects or removes items, then asserts selections, selected counts and list contents, often on a
 * source control and its paired result control. Later checks build on state left by earlier steps,
 * so the order of the steps matters. SelectedItemViaDataFlowTestWithLegacyFormRules opens a
 * different flow page, waits for the portal spinner and passes that page to
 * SelectedItemViaDataFlow.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
    {
        // Checks the DropDown control data flow functionality
        [Test]
        public void DataFlowTest()
        {
            // The whole test body is a lambda that WebTestRunner.RunTest calls with a
            // RemoteWebDriver. Every lookup and assertion below goes through that driver and the
            // one RunFlowPage built from it, so all steps share one browser session and run
            // strictly in order.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The page is opened by a flow identifier string. Every GetComponentByID call
                // below resolves controls on this page object, so each later lookup sees the page
                // as it stands after any submit or reset before it.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fc023636-a448-11e7-9c02-902b34b41aa4");
                // The first form's controls are all resolved up front by component ID. Most come
                // in pairs: a source control the test selects items in, and a control named with
                // "Result" whose selection is asserted, such as MultiSelectGetValueOnTrigger and
                // MultiSelectGetValueOnTriggerResult.
                SilverMultiSelectDropdown MultiSelectDropDownVehicleHonda = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("4107ea09-0761-4995-a29e-a786b2744c3a");
                SilverMultiSelectDropdown MultiSelectDropDownVehicleBentley = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("12ce0cce-20df-460e-a1c2-f1909b9a479e");
                SilverMultiSelectDropdown MultiSelectGetValueOnTrigger = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("04188743-f0e4-4c07-98d4-072545f792d2");
                SilverMultiSelectDropdown MultiSelectGetValueOnTriggerResult = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("643e3972-6487-45c0-bf1d-b60afa7bdf28");
                SilverMultiSelectDropdown MultiSelectGetValueAtStartup = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("d62cda65-8d62-4ea5-b740-fa5fdf83d1bf");
                SilverMultiSelectDropdown MultiSelectGetValueAtStartupResult = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("3f3517ae-79f8-41d0-a243-32f58b47c921");
                SilverMultiSelectDropdown MultiSelectDropDown1OnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5c234d3c-eff8-4e71-b2bc-5afe23678400");
                SilverMultiSelectDropdown MultiSelectGetBikePriceOnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("44daf922-9f2b-4e51-9d3d-8b2163d90f8e");
                SilverMultiSelectDropdown MultiSelectDropDown2OnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("1eb5baa3-cfdf-4f56-ae19-669403864518");
                SilverMultiSelectDropdown MultiSelectGetBikeNameOnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("4ab5a2d4-d608-4026-8562-eb8bb0eccfb6");
                SilverMultiSelectDropdown MultiSelectDropDown3OnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("8eeba4e7-675f-4922-8699-7470bd5b8df5");
                SilverMultiSelectDropdown MultiSelectGetBikeModelOnTrigger = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("a3913640-17a5-4a76-a1e8-01d312a4c553");
                SilverMultiSelectDropdown MultiSelectGetBikeAtStartup = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("805fd5e3-636b-4005-a08b-2d0f9d861443");
                SilverMultiSelectDropdown MultiSelectGetBikePriceDropDown3OnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("ddeacd71-d92a-4440-9dc7-55c8b67e1b37");
                SilverMultiSelectDropdown BikePriceMultiSelect = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("9e233481-f713-43c1-8be9-b37487adb034");
                SilverMultiSelectDropdown BikePriceMultiSelectResult = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("160c42c6-b813-4db7-91eb-372f2b598c85");
                // TriggerMultiSelect is the only button looked up for the first form. It is
                // clicked at the end of this block, just before the wait for the form submit.
                SilverButton TriggerMultiSelect = runFlowPage.GetComponentByID<SilverButton>("133d6f70-005d-492a-a07d-42a8ca34d7e6");

                // These vehicle selections carry no assertion of their own; they only change the
                // form state before the checks that follow.
                MultiSelectDropDownVehicleHonda.SelectItems("Honda");
                MultiSelectDropDownVehicleHonda.SelectItems("Bentley");
                MultiSelectDropDownVehicleBentley.SelectItems("Honda");
                MultiSelectDropDownVehicleBentley.SelectItems("Bentley");
                // Selecting "True" and then "False" on the trigger control must leave both values
                // selected on its result control; the next check passes only if IsItemsSelected
                // finds both of them.
                MultiSelectGetValueOnTrigger.SelectItems("True");
                MultiSelectGetValueOnTrigger.SelectItems("False");
                FrameworkUnitTestAssertion.Assert(MultiSelectGetValueOnTriggerResult.IsItemsSelected("True", "False"), "Fail: Not getting expected item as selected on MultiSelectGetValueOnTrigger, expected selected item as 'True','False'.");
                // No selection in this test comes before this check, so both date-time values must
                // already be selected on the result control when it runs.
                FrameworkUnitTestAssertion.Assert(MultiSelectGetValueAtStartupResult.IsItemsSelected("9/6/2017 8:03:55", "9/8/2017 23:03:44"), "Fail: Not getting expected item as selected on MultiSelectGetValueAtStartup, expected selected item as '9/6/2017 8:03:55','9/8/2017 23:03:44'.");
                // The price selections on these two value-change controls set up form state and
                // have no assertion of their own.
                MultiSelectDropDown1OnValueChange.SelectItems("69.32");
                MultiSelectDropDown1OnValueChange.SelectItems("78.01");
                MultiSelectGetBikePriceOnValueChange.SelectItems("69.32");
                MultiSelectGetBikePriceOnValueChange.SelectItems("78.01");
                // Ducati and Honda, selected one after the other on the second value-change
                // source, must both show as selected on MultiSelectGetBikeNameOnValueChange.
                MultiSelectDropDown2OnValueChange.SelectItems("Ducati");
                MultiSelectDropDown2OnValueChange.SelectItems("Honda");
                FrameworkUnitTestAssertion.Assert(MultiSelectGetBikeNameOnValueChange.IsItemsSelected("Ducati", "Honda"), "Fail: Not getting expected item as selected on MultiSelectGetBikeNameOnValueChange, expected selected item as 'Ducati','Honda'.");
                // Three models are selected one at a time, and the check after them needs
                // SuperSport, SCR 950 and Z125 Pro all selected together on
                // MultiSelectGetBikeModelOnTrigger. Each selection therefore has to add to the
                // earlier ones rather than replace them.
                MultiSelectDropDown3OnValueChange.SelectItems("SuperSport");
                MultiSelectDropDown3OnValueChange.SelectItems("SCR 950");
                MultiSelectDropDown3OnValueChange.SelectItems("Z125 Pro");
                FrameworkUnitTestAssertion.Assert(MultiSelectGetBikeModelOnTrigger.IsItemsSelected("SuperSport", "SCR 950", "Z125 Pro"), "Fail: Not getting expected item as selected on MultiSelectGetBikeModelOnTrigger, expected selected item as 'SuperSport','SCR 950','Z125 Pro'.");
                // This check also has no action before it. The two price values, each written with
                // nine decimal places, must already be selected on MultiSelectGetBikeAtStartup.
                FrameworkUnitTestAssertion.Assert(MultiSelectGetBikeAtStartup.IsItemsSelected("13000.000000000", "3000.000000000"), "Fail: Not getting expected item as selected on BikePriceMultiSelectAtStartup, expected selected item as '13000.000000000','3000.000000000'.");
                // After years 2017 and 2014 are selected, the trigger click submits the first
                // form. WaitForFormSubmit has to finish before the next lookups, because the
                // second batch of controls is resolved only after it returns.
                BikePriceMultiSelect.SelectItems("2017");
                BikePriceMultiSelect.SelectItems("2014");
                TriggerMultiSelect.Click();
                runFlowPage.WaitForFormSubmit();

                // This second batch is looked up only after the submit wait. Selections are made
                // on three value-change sources, and the outcome is checked on the auto-run
                // control, which must show "2017" as selected.
                SilverMultiSelectDropdown MultiSelectDropDownMfgOnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("49de6e07-658a-40ef-b243-58d583a163dd");
                SilverMultiSelectDropdown MultiSelectDropDownBikeOnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("f1d46fbb-4f61-4b78-ad7a-393b3f6e26ec");
                SilverMultiSelectDropdown MultiSelectDropDownBikeMfgYearOnValueChange = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("d8bd99e3-6be9-4038-998a-6a6a4d1825d8");
                SilverMultiSelectDropdown MultiSelectDropDownMfgYearAutoRun = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("6666113c-4a53-4f59-aa1f-41f65b7fcd0c");
                MultiSelectDropDownMfgOnValueChange.SelectItems("Rebel 300/500");
                MultiSelectDropDownBikeOnValueChange.SelectItems("Z125 Pro");
                MultiSelectDropDownBikeOnValueChange.SelectItems("Rebel 300/500");
                MultiSelectDropDownBikeMfgYearOnValueChange.SelectItems("Honda");
                MultiSelectDropDownBikeMfgYearOnValueChange.SelectItems("Yamaha");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDownMfgYearAutoRun.IsItemsSelected("2017"), "Fail: Not getting expected item as selected on MultiSelectDropdownMfgYearAutoRun, expected selected item as '2017'.");

                SilverMultiSelectDropdown MultiSelectDropDownVehicleMfgOnStartupFlow = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("4606595d-2576-4bd0-a392-7bbb7f571868");
                SilverMultiSelectDropdown MultiSelectDropDownVehicleMfgOnStartupFlowResult = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5524c917-a05c-47b2-a55c-842eec8d881b");
                SilverEventButton ButtonMultiSelectDropDownVehicleMfgOnStartupFlow = runFlowPage.GetComponentByID<SilverEventButton>("09f42888-3ac2-48b4-8106-ebb12c8e26c6");
                SilverMultiSelectDropdown MultiSelectDropDownVehicleBikeOnStartupFlow = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("314a26a1-a00c-456a-b0cd-b3e623c73f53");
                SilverMultiSelectDropdown MultiSelectDropDownVehicleBikeOnStartupFlowResult = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("4d0a5a14-cbf7-4c08-b189-79ede45eb7b1");
                SilverEventButton ButtonMultiSelectDropDownVehicleBikeOnStartupFlow = runFlowPage.GetComponentByID<SilverEventButton>("0be8a364-8d45-4cc3-9cce-fd93b174f935");
                SilverButton ResetSelectedItemViaDataFlow = runFlowPage.GetComponentByID<SilverButton>("b8a71e94-33bf-47c7-9dc8-740dac566d15");

                // Selecting "A" on the first startup-flow dropdown must also show "A" on its
                // result control, which confirms that a plain selection change fires the data
                // flow.
                MultiSelectDropDownVehicleMfgOnStartupFlow.SelectItems("A");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDownVehicleMfgOnStartupFlowResult.IsItemsSelected("A"), "Fail: NData flow does not get triggered by simple list selection change event, expected selected item as 'A'.");

                // The event button clears the source through a data flow. Then both the source and
                // the destination must reach zero selected items, each count check getting a
                // ten-second TimeSpan. The destination check passes only if the clearing also
                // reached it.
                ButtonMultiSelectDropDownVehicleMfgOnStartupFlow.Click();
                MultiSelectDropDownVehicleMfgOnStartupFlow.AssertSelectedItemCount(0, "Unable to set selected value as null via data flow on multi-select drop down list, selected item count does not match.", System.TimeSpan.FromSeconds(10));
                MultiSelectDropDownVehicleMfgOnStartupFlowResult.AssertSelectedItemCount(0, "Destination control 'Second Multi-Select Drop Down' selected value does not get updated as null when source control 'First Multi-Select Drop Down' selected value is set to null via data flow.", System.TimeSpan.FromSeconds(10));

                // After the clear, clicking the source opens its list. A, B and C must all still
                // be offered, so clearing the selection must not remove any value from the list
                // itself.
                MultiSelectDropDownVehicleMfgOnStartupFlow.Click();
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDownVehicleMfgOnStartupFlow.IsInList("A", "B", "C"), "Fail: Cleared selected value via data flow is not displayed on the list of the first multi-select drop down list control. Expected value on the list: 'A, B and C'.");

                // Before any action on them, the third dropdown and its result must each hold one
                // selected item. The event button then clears both to zero, repeating the earlier
                // clear check for a value that was already present when this part starts.
                MultiSelectDropDownVehicleBikeOnStartupFlow.AssertSelectedItemCount(1, "Silver Multi Select Drop Down List 3 does have one value as selected via data flow which was executed at the startup, selected item count does not match.", System.TimeSpan.FromSeconds(10));
                MultiSelectDropDownVehicleBikeOnStartupFlowResult.AssertSelectedItemCount(1, "Destination control 'Fourth Multi-Select Drop Down' does not have selected value as 'B' when source control 'Third Multi-Select Drop Down' selected value is set to B via data flow at startup.", System.TimeSpan.FromSeconds(10));
                ButtonMultiSelectDropDownVehicleBikeOnStartupFlow.Click();
                MultiSelectDropDownVehicleBikeOnStartupFlow.AssertSelectedItemCount(0, "Unable to set selected value as null via data flow on multi-select drop down list when value was selected via data flow at startup, selected item count does not match.", System.TimeSpan.FromSeconds(10));
                MultiSelectDropDownVehicleBikeOnStartupFlowResult.AssertSelectedItemCount(0, "Destination control 'Fourth Multi-Select Drop Down' selected value does not get updated as null when source control 'Third Multi-Select Drop Down' selected value is set to null via data flow", System.TimeSpan.FromSeconds(10));

                // The reset click is followed by a spinner wait, and the three dropdowns below are
                // looked up only after that wait returns.
                ResetSelectedItemViaDataFlow.Click();
                runFlowPage.WaitUntilSpinnerGone();

                SilverMultiSelectDropdown MultiSelectDropDown1 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("d857cf30-ec0f-4db0-85ea-7976750305d6");
                SilverMultiSelectDropdown MultiSelectDropDown2 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("5cc35933-6c92-48be-823e-5e389d5dcd74");
                SilverMultiSelectDropdown MultiSelectDropDown3 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("980b0ffb-7421-4cab-a099-8e9b863eb3b9");

                // Checks for the third form: the three dropdowns and the notifier button must each
                // report IsLoaded before any selection is checked.
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown1.IsLoaded, "Fail: On Form 3: First MultiSelectDropDown is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown2.IsLoaded, "Fail: On Form 3: Second MultiSelectDropDown is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown3.IsLoaded, "Fail: On Form 3: Third MultiSelectDropDown is not loaded on form load");

                SilverButton PageNotifierLoadButton = runFlowPage.GetComponentByID<SilverButton>("a477b123-656e-47e0-a233-14c73d4e570f");
                FrameworkUnitTestAssertion.Assert(PageNotifierLoadButton.IsLoaded, "Fail: Silver button not loaded on third form");
                // SelectedItems holds the four values that dropdowns 1 and 2 must both show at
                // load, and it is reused later as the expected set once all four are selected
                // again. Because && short-circuits, dropdown 2 is not checked if dropdown 1 fails,
                // and one message covers both cases.
                string[] SelectedItems = new string[] { "Porsche", "Ford", "Nissan", "Tesla" };
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown1.IsItemsSelected(SelectedItems) && MultiSelectDropDown2.IsItemsSelected(SelectedItems), "Fail : On Form 3: Selected value on both MultiSelectDropDown 1 and 2 does not match, when both control has same list item data name. Expected selected value: 'Porsche, Ford, Nissan, Tesla'. ");
                // The interpolated message is built before AssertSelectedItemCount runs, so the
                // count shown in it is read once, before the call. It can differ from the count
                // the assertion finally sees within its ten-second TimeSpan.
                MultiSelectDropDown3.AssertSelectedItemCount(0, $"Fail: On Form 3: MultiSelectDropDown 3 selected value is expected to be null on form load, but it has selected value count as '{MultiSelectDropDown3.GetSelectedItemCount()}'.", System.TimeSpan.FromSeconds(10));

                // Worked sequence on the shared selection, starting from Porsche, Ford, Nissan and
                // Tesla (4 items). Removing Nissan on dropdown 1 leaves 3 on dropdown 2. Removing
                // Porsche on dropdown 2 leaves Ford and Tesla (2) on dropdown 1. Adding Nissan
                // brings it to 3, and adding Porsche brings it to 4, which matches SelectedItems
                // again. Dropdown 3 must follow every step.
                MultiSelectDropDown1.RemoveItems("Nissan");
                // A removal made on dropdown 1 must show on dropdown 2, which is checked first by
                // count and then by the exact remaining items. Dropdown 3 is checked last, after
                // the change has reached it.
                MultiSelectDropDown2.AssertSelectedItemCount(3, $"Fail: On Form 3: MultiSelectDropDown 2 selected value is expected to be '3' after removing one item, but it has selected value count as '{MultiSelectDropDown2.GetSelectedItemCount()}'.", System.TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown2.IsItemsSelected("Porsche", "Ford", "Tesla"), "Fail: On Form 3: MultiSelectDropDown 2 selected item does not get updated when changing value 'Removing Items' done on the MultiSelectDropDown 1 when both control have same list item and selected item data name.");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown3.IsItemsSelected("Porsche", "Ford", "Tesla"), "Fail: On Form 3: MultiSelectDropDown 3 does not get updated value via data flow, which gets trigger via MultiSelectDropDown 1 and 2 value change event 'Removing Items' where both MultiSelectDropDown 1 and 2 have list item and selected item data name.");

                // The direction is now reversed: the change is made on dropdown 2 and checked on
                // dropdown 1, so the link between the two is tested both ways.
                MultiSelectDropDown2.RemoveItems("Porsche");
                MultiSelectDropDown1.AssertSelectedItemCount(2, $"Fail: On Form 3: MultiSelectDropDown 1 selected value is expected to be '2' after removing one item, but it has selected value count as '{MultiSelectDropDown1.GetSelectedItemCount()}'.", System.TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown1.IsItemsSelected("Ford", "Tesla"), "Fail: On Form 3: MultiSelectDropDown 1 selected item does not get updated when changing value 'Removing Items' done on the MultiSelectDropDown 2 when both control have list item and selected item data name. ");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown3.IsItemsSelected("Ford", "Tesla"), "Fail: On Form 3: MultiSelectDropDown 3 does not get updated value via data flow, which gets trigger via MultiSelectDropDown 1 and 2 value change event 'Removing Items' where both MultiSelectDropDown 1 and 2 have same list item and selected item data name.");

                // Adding is checked the same way as removing. Nissan added on dropdown 1 must show
                // on dropdowns 2 and 3, which then hold Ford, Nissan and Tesla.
                MultiSelectDropDown1.SelectItems("Nissan");
                MultiSelectDropDown2.AssertSelectedItemCount(3, $"Fail: On Form 3: MultiSelectDropDown 2 selected value is expected to be '3' after adding one item, but it has selected value count as '{MultiSelectDropDown2.GetSelectedItemCount()}'.", System.TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown2.IsItemsSelected("Ford", "Nissan", "Tesla"), "Fail: On Form 3: MultiSelectDropDown 2 selected item does not get updated when changing value 'Adding Items' done on the MultiSelectDropDown 1 when both control have same list item and selected item data name.");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown3.IsItemsSelected("Ford", "Nissan", "Tesla"), "Fail: On Form 3: MultiSelectDropDown 3 does not get updated value via data flow, which gets trigger via MultiSelectDropDown 1 and 2 value change event 'Adding Items' where both MultiSelectDropDown 1 and 2 have list item and selected item data name");

                // Adding Porsche back on dropdown 2 restores all four items, so the SelectedItems
                // array from the load check becomes the expected value for dropdowns 1 and 3.
                MultiSelectDropDown2.SelectItems("Porsche");
                MultiSelectDropDown1.AssertSelectedItemCount(4, $"Fail: On Form 3: MultiSelectDropDown 1 selected value is expected to be '4' after adding one item, but it has selected value count as '{MultiSelectDropDown1.GetSelectedItemCount()}'.", System.TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown1.IsItemsSelected(SelectedItems), "Fail: On Form 3: MultiSelectDropDown 1 selected item does not get updated when changing value 'Adding Items' done on the MultiSelectDropDown 2 when both control have list item and selected item data name. ");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropDown3.IsItemsSelected(SelectedItems), "Fail: On Form 3: MultiSelectDropDown 3 does not get updated value via data flow, which gets trigger via MultiSelectDropDown 1 and 2 value change event 'Adding Items' where both MultiSelectDropDown 1 and 2 have same list item and selected item data name.");

                // The notifier click and the spinner wait that follows it bring up the fourth
                // form. Its controls are looked up only after the wait.
                PageNotifierLoadButton.Click();
                runFlowPage.WaitUntilSpinnerGone();

                // The fourth form has two flow-sourced dropdowns, one taking its flow input from a
                // form control and one from an exposed form input. It also has the text box whose
                // value is typed for the exposed input, a button, and the parent combo box. Each
                // must report IsLoaded before it is used.
                SilverMultiSelectDropdown MultiSelectDropdownControlAsInput = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("e4f02221-96ed-4cf4-87da-49a79c1bb18f");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownControlAsInput.IsLoaded, "Fail: Multi-Select DropDown list with List Input Source as Flow and Flow Input Data - Source Type as Control not loaded on fourth form");

                SilverMultiSelectDropdown MultiSelectDropdownFormExposure = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("2f4d0dca-0d42-458f-ac70-fd0431db10c4");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownFormExposure.IsLoaded, "Fail: Multi-Select DropDown list with List Input Source as Flow and Flow Input Data - Source Type as Expose as Form Input not loaded on fourth form");

                SilverTextBox TextBoxFormInport = runFlowPage.GetComponentByID<SilverTextBox>("7839ad3b-665f-4891-8a51-5ba457513a23");
                FrameworkUnitTestAssertion.Assert(TextBoxFormInport.IsLoaded, "Fail: Text box not loaded on fourth form");

                SilverButton Button = runFlowPage.GetComponentByID<SilverButton>("147e8d39-cd3d-4210-8517-4544d8efbf1c");
                FrameworkUnitTestAssertion.Assert(Button.IsLoaded, "Fail: Silver button not loaded on fourth form");

                SilverCombo ParentCombo = runFlowPage.GetComponentByID<SilverCombo>("a1aecb52-2647-49ea-bd08-ee2da276f989");
                FrameworkUnitTestAssertion.Assert(ParentCombo.IsLoaded, "Fail: First Parent Combo Box not loaded on fourth form");

                // Check multi-select drop down list when List Input Source is Flow and Flow Input Data - Source Type is From Form Control
                MultiSelectDropdownControlAsInput.Click();
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownControlAsInput.IsListOpen(10), "Fail: Suggestion list is not displayed after clicking on the drop down arrow when multi-select drop-down has List Input Source as Flow and Flow Input Data - Source Type as From Form Control");
                // TotalItemsInListWithWait is called here with 0 as its first argument. C#
                // evaluates the condition before the interpolated message, so TotalItemsInList in
                // the message is read after that call has returned.
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownControlAsInput.TotalItemsInListWithWait(0, 10), $"Fail: Item count on list does not match. Expected value on list: '2' but getting: '{MultiSelectDropdownControlAsInput.TotalItemsInList}'.");
                // A second click on each list closes it. The negative IsListOpen checks confirm
                // the close before the next control is used.
                MultiSelectDropdownControlAsInput.Click();
                FrameworkUnitTestAssertion.Assert(!MultiSelectDropdownControlAsInput.IsListOpen(5), "Fail: Suggestion list does not get closed after clicking on the drop down arrow");
                // Selecting "C" in the parent combo changes the control-sourced dropdown. When
                // that dropdown is reopened, it must list exactly three items: Cat, Car and
                // Cartar.
                ParentCombo.Click();
                ParentCombo.SelectItem("C");
                FrameworkUnitTestAssertion.Assert(!ParentCombo.IsListOpen(5), "Fail: Combo box list does not get closed by its own after selecting value from the list");
                MultiSelectDropdownControlAsInput.Click();
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownControlAsInput.IsListOpen(10), "Fail: Suggestion list is not displayed after clicking on the drop down arrow when multi-select drop-down has List Input Source as Flow and Flow Input Data - From Form Control");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownControlAsInput.TotalItemsInListWithWait(3, 10), $"Fail: Item count on list does not match. Multi-select drop down does not get value when its List Input Source is Flow and Flow Input Data - Source Type is From Form Control. Expected value on list: '3' but getting: '{MultiSelectDropdownControlAsInput.TotalItemsInList}'.");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownControlAsInput.IsInList("Cat", "Car", "Cartar"), "Fail: Multi-Select Drop-down list value does not match as per value provided at form input level when the multi-select drop-down has List Input Source as Flow and Flow Input Data - Source Type is From Form Control. Expected value on the list is 'Cat, Car and Cartar'.");
                MultiSelectDropdownControlAsInput.Click();
                FrameworkUnitTestAssertion.Assert(!MultiSelectDropdownControlAsInput.IsListOpen(5), "Fail: Suggestion list does not get closed after clicking on the arrow button");

                // Check multi-select drop down list when List Input Source is Flow and Flow Input Data - Source Type is Expose as Form Input
                MultiSelectDropdownFormExposure.Click();
                // Before the text box is changed, the form-exposure dropdown must list two items,
                // Bat and Ball.
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownFormExposure.IsListOpen(10), "Fail: Suggestion list is not displayed after clicking on the drop down arrow when  multi-select drop-down has List Input Source as Flow and Flow Input Data - Source Type as Expose as Form Input");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownFormExposure.TotalItemsInListWithWait(2, 10), $"Fail: Item count on list does not match. multi-select drop-down does not get value when its List Input Source is Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on list: '2' but getting: '{MultiSelectDropdownFormExposure.TotalItemsInList}'.");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownFormExposure.IsInList("Bat", "Ball"), "Fail: List value does not match as per value provided at form input level when the multi-select drop-down has List Input Source as Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on the list is 'Bat and Ball'.");
                MultiSelectDropdownFormExposure.Click();
                FrameworkUnitTestAssertion.Assert(!MultiSelectDropdownFormExposure.IsListOpen(5), "Fail: Suggestion list does not get closed after clicking on the arrow button");

                // Change Value at form input level for the multi-select drop-down listand click on tab key to notify 
                TextBoxFormInport.Text = "C";
                TextBoxFormInport.Tabout();
                FrameworkUnitTestAssertion.Assert(!TextBoxFormInport.IsActiveWithWait(System.TimeSpan.FromSeconds(2)), "Focus should be lost from text box when clicked on tab.");
                FrameworkUnitTestAssertion.Assert(Button.IsActiveWithWait(), "Fail: Done button does not have focus after tabbing out from the text box.");

                // Check multi-select drop down list when List Input Source is Flow and Flow Input Data - Source Type is Expose as Form Input
                MultiSelectDropdownFormExposure.Click();
                // With the input now "C", the same dropdown must list three items: Cat, Car and
                // Cartar. These are the same values the control-sourced dropdown showed when "C"
                // came from the combo box.
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownFormExposure.IsListOpen(10), "Fail: Suggestion list is not displayed after clicking on the drop down arrow when multi-select drop-down has List Input Source as Flow and Flow Input Data - Source Type as Expose as Form Input");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownFormExposure.TotalItemsInListWithWait(3, 10), $"Fail: Item count on list does not match. Multi-select drop down does not get value when its List Input Source is Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on list: '3' but getting: '{MultiSelectDropdownFormExposure.TotalItemsInList}'.");
                FrameworkUnitTestAssertion.Assert(MultiSelectDropdownFormExposure.IsInList("Cat", "Car", "Cartar"), "Fail: Multi-Select Drop-down list value does not match as per value provided at form input level when the multi-select drop-down has List Input Source as Flow and Flow Input Data - Source Type is Expose as Form Input. Expected value on the list is 'Cat, Car and Cartar'.");
            });
        }

        /// <summary>
        /// Uses the same RunTest lambda pattern on a different flow page, then hands that page to a
        /// shared helper.
        /// </summary>
        [Test]
        public void SelectedItemViaDataFlowTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // WaitForPortalSpinner runs right after the page is created and before any control
                // is touched. SelectedItemViaDataFlow then receives this same RunFlowPage, so it
                // works in this test's browser session.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "27b8de73-c618-11ea-9ce1-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                SelectedItemViaDataFlow(runFlowPage);
            });
        }
    } // SilverMultiSelectDropdownWebTest's end
}
