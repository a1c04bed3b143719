/*
 * Drives one browser session through a chain of forms in a single run flow. It checks that data
 * flows, visibility rules and form-to-form mappings keep the rows of user control list containers
 * in step with the rest of each form. Each region works on one form: it looks components up by
 * fixed IDs, asserts they are loaded, changes values or clicks event buttons, then waits for the
 * expected text, row count or visibility. A submit click followed by WaitForFormSubmit moves the
 * flow to the next form, so the regions depend on running in the order written. Container lookups
 * with a second argument pick a zero-based row, and many handles are fetched again after a step
 * that repaints a container.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using Decisions.Logging;
using Serilog;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using OpenQA.Selenium;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    public partial class UserControlListContainerTest : BaseUnitTest
    {
        /// <summary>
        /// A single NUnit test covers every form in the flow. All regions share one driver and the
        /// page object created at the start, so each region starts on whatever form the previous
        /// region's submit left open. To exercise one region, the forms before it still have to be
        /// completed in this run.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            // WebTestRunner.RunTest hands the lambda a web driver; every step of the test runs
            // inside this callback against that one driver.
            WebTestRunner.RunTest((driver) =>
            {
                // The page object is bound to the flow named by the string argument. Later
                // page-level lookups on this same variable find components on whichever form the
                // flow is showing at that moment, which is how one page variable serves every form
                // below.
                RunFlowPage page = new RunFlowPage(driver, "6ae908ce-ac18-11e8-9e88-902b34b80ee3");
                #region DataFlowUserControlListContainer
                // A lookup with only an ID searches the current form; the returned container then
                // scopes its own two-argument lookups to its rows.
                UserControlListContainer dataFlowUserControlListContainer = page.GetComponentByID<UserControlListContainer>("016f2c24-2bd9-405b-bc50-dec43232105d");
                // Every component fetched in this test gets an IsLoaded check like this one before
                // it is used, except where noted, so a missing control fails with a named message
                // rather than at the first interaction.
                FrameworkUnitTestAssertion.Assert(dataFlowUserControlListContainer.IsLoaded, "Fail: UserControlListContainer as 'dataFlowUserControlListContainer' is not loaded on the form");
                // MatchRowCountWithWait polls for up to ten seconds until the container shows two
                // rows. The row lookups at indexes 0 and 1 just below assume both rows already
                // exist, so this wait has to come before them.
                FrameworkUnitTestAssertion.Assert(dataFlowUserControlListContainer.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 2 count on form load.");
                // The second argument is the zero-based row index. Row 0 carries the cable
                // textbox, the diameter number box and a label, while row 1 carries a band number
                // box, a router textbox and a second label, so each control ID is looked up only
                // on the row that holds it.
                SilverTextBox textBoxWithCableValue = dataFlowUserControlListContainer.GetComponentByID<SilverTextBox>("0a74befe-e1db-4671-a03b-2356b01e7568", 0);
                FrameworkUnitTestAssertion.Assert(textBoxWithCableValue.IsLoaded, "Fail: SilverTextBox showing cable value is not loaded on the 1st row");
                SilverNumberBox numberBoxWithDiameter = dataFlowUserControlListContainer.GetComponentByID<SilverNumberBox>("48ede1cd-f7e3-4b50-a414-7cf2c2593370", 0);
                FrameworkUnitTestAssertion.Assert(numberBoxWithDiameter.IsLoaded, "Fail: SilverNumberBox showing diameter value is not loaded on the 1st row");
                SilverLabel labelShowingUpdatedLabel = dataFlowUserControlListContainer.GetComponentByID<SilverLabel>("c3adc28b-99ba-41b3-9251-13d5cb39b1ec", 0);
                FrameworkUnitTestAssertion.Assert(labelShowingUpdatedLabel.IsLoaded, "Fail: SilverLabel showing updatedLabelByDataFlow is not loaded on the 1st row");
                SilverNumberBox numberBoxShowingband = dataFlowUserControlListContainer.GetComponentByID<SilverNumberBox>("9d102769-683a-4f23-8346-910e2ee0a240", 1);
                FrameworkUnitTestAssertion.Assert(numberBoxShowingband.IsLoaded, "Fail: SilverNumberBox showing bandInGHz is not loaded on the 2nd row");
                SilverTextBox textBoxWithRouter = dataFlowUserControlListContainer.GetComponentByID<SilverTextBox>("f33d6008-d1c2-4e82-86ee-89727302dd83", 1);
                FrameworkUnitTestAssertion.Assert(textBoxWithRouter.IsLoaded, "Fail: SilverTextBox showing router type value is not loaded on the 2nd row");
                // The second row's label gets no IsLoaded check here; its text is checked later by
                // polling until it matches the expected sentence.
                SilverLabel labelShowingUpdatedLabel2 = dataFlowUserControlListContainer.GetComponentByID<SilverLabel>("5180fed5-052c-4dc8-9911-85fd441c0a02", 1);
                // This button is found on the page, not inside the container, and submits the
                // first form. The same variable is reassigned on later forms because each form's
                // submit button has its own ID.
                SilverButton addButton = page.GetComponentByID<SilverButton>("73f5d10e-8dbf-4f5c-8ccd-63a4f873b738");
                FrameworkUnitTestAssertion.Assert(addButton.IsLoaded, "Fail: SilverButton is not loaded on the 1st row");

                // These checks read each value once with no polling, so the startup values must
                // already be in place; the only wait before them is the row-count wait.
                FrameworkUnitTestAssertion.Assert(textBoxWithCableValue.Text == "UTP",
                    $"Fail: TextBox value does not matched. Expected is 'UTP' and actual is '{textBoxWithCableValue.Text}'");
                // Decimal equality ignores scale, so 5.00m also matches a value read back as 5 or
                // 5.0.
                FrameworkUnitTestAssertion.Assert(numberBoxWithDiameter.ValueAsDecimal == 5.00m,
                    $"Fail: Diameter value does not matched. Expected is '10.00' and actual is '{numberBoxWithDiameter.ValueAsDecimal}'");
                // The expected label text is built from the row's own inputs: cable "UTP" and
                // diameter 5.00 give "UTP has '5' inch diameter.", with the number shown without
                // its decimal places. A match shows that the data flow composing the label ran at
                // startup, before any input.
                string expVal = "UTP has '5' inch diameter.";
                FrameworkUnitTestAssertion.Assert(labelShowingUpdatedLabel.Text == expVal,
                    $"Fail: DF using active form flows does not get triggered at startup. Label value does not matched. Expected is " +
                    $"'{expVal}' and actual is '{labelShowingUpdatedLabel.Text}'");
                // The second row's band value starts at 5.00 and its router text is already
                // filled, both before any user input.
                FrameworkUnitTestAssertion.Assert(numberBoxShowingband.ValueAsDecimal == 5.00m,
                    $"Fail: Diameter value should be '5.00', getting '{numberBoxShowingband.Text}'.");
                FrameworkUnitTestAssertion.Assert(textBoxWithRouter.Text == "Wireless Router",
                    $"Fail: Router type value should not be empty at startup.");
                // Changing both inputs on row 0 should recompose the label as "TP has '10' inch
                // diameter." AssertUntilTextMatch polls for up to ten seconds, so the label may
                // lag behind the two value changes without failing the check.
                textBoxWithCableValue.Text = "TP";
                numberBoxWithDiameter.ValueAsDecimal = 10.00m;
                expVal = "TP has '10' inch diameter.";
                labelShowingUpdatedLabel.AssertUntilTextMatch(expVal,
                    $"DF using active form flows does not get triggered on value change event of TextBox and NumberBox. Label value does not matched.", TimeSpan.FromSeconds(10));

                // Row 1's label follows the pattern "Router <router text> is of <band> GHz"; with
                // the startup values "Wireless Router" and 5.00 it reads "Router Wireless Router
                // is of 5 GHz". This is polled with a seven-second limit.
                expVal = $"Router Wireless Router is of 5 GHz";
                labelShowingUpdatedLabel2.AssertUntilTextMatch(expVal,
                    $"Label value does not matched.", TimeSpan.FromSeconds(7));
                // After row 1 gets "Broadband router" and 10.00, the same pattern gives "Router
                // Broadband router is of 10 GHz", again with the band shown without decimals.
                textBoxWithRouter.Text = "Broadband router";
                numberBoxShowingband.ValueAsDecimal = 10.00m;
                expVal = $"Router Broadband router is of 10 GHz";
                labelShowingUpdatedLabel2.AssertUntilTextMatch(expVal,
                    $"Label value does not matched.", TimeSpan.FromSeconds(7));

                // Submitting moves the flow to the next form; WaitForFormSubmit blocks until that
                // finishes, and no handle fetched on the first form is used after this point.
                addButton.Click();
                page.WaitForFormSubmit();
                #endregion

                #region EmptyMixedTypeRepeater
                // This container is checked only for being loaded here; its single row appears
                // later, after the empty-value event button is clicked, and is then expected to
                // hold no values.
                UserControlListContainer emptyMixedTypeRepeater = page.GetComponentByID<UserControlListContainer>("e1ae03d7-7575-4f90-a807-a095608545ac");
                FrameworkUnitTestAssertion.Assert(emptyMixedTypeRepeater.IsLoaded, "Fail: UserControlListContainer as 'emptyMixedTypeRepeater' is not loaded on the form");
                #endregion

                #region MixedTypeRepeaterWithAnyValue
                UserControlListContainer mixedTypeRepeaterWithValue = page.GetComponentByID<UserControlListContainer>("fbe6c1e0-78ed-4d2f-b8eb-e313e365ebc9");
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithValue.IsLoaded, "Fail: UserControlListContainer as 'mixedTypeRepeaterWithValue' is not loaded on the form");
                // Each event button fills one container: this one refills emptyMixedTypeRepeater,
                // and the one below fills mixedTypeRepeaterWithValue, as the clicks and row-count
                // checks further down show.
                SilverEventButton eventBtnToUpdateMTRWithEmptyValue = page.GetComponentByID<SilverEventButton>("5c562e96-77f6-418e-8c16-4421d4263fd8");
                FrameworkUnitTestAssertion.Assert(eventBtnToUpdateMTRWithEmptyValue.IsLoaded, "Fail: SilverEventButton as 'eventBtnToUpdateMTRWithEmptyValue' is not loaded on the form");
                SilverEventButton eventBtnToUpdateMTRWithValue = page.GetComponentByID<SilverEventButton>("b664f2e4-2bfa-418a-8626-691eba76a0d2");
                FrameworkUnitTestAssertion.Assert(eventBtnToUpdateMTRWithValue.IsLoaded, "Fail: SilverEventButton as 'eventBtnToUpdateMTRWithValue' is not loaded on the form");

                // The three containers fetched next get rows without a button: one through an
                // auto-run data flow, one at startup, and one that is refreshed when a value in
                // another container changes. The checks later in this region exercise them one by
                // one.
                UserControlListContainer mixedTypeRepeaterWithAutoRun = page.GetComponentByID<UserControlListContainer>("02498d91-1047-4d0f-b7ce-0a9380a99c7c");
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithAutoRun.IsLoaded, "Fail: UserControlListContainer as 'mixedTypeRepeaterWithAutoRun' is not loaded on the form");
                UserControlListContainer mixedTypeRepeaterWithRunAtStartup = page.GetComponentByID<UserControlListContainer>("1cd3c5bd-db3f-4fa1-8c4f-751d9c6da82e");
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithRunAtStartup.IsLoaded, "Fail: UserControlListContainer as 'mixedTypeRepeaterWithRunAtStartup' is not loaded on the form");
                UserControlListContainer mixedTypeRepeaterWithOnValueChange = page.GetComponentByID<UserControlListContainer>("56bb158b-4560-44b7-9ebe-f4fa78577d3d");
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithOnValueChange.IsLoaded, "Fail: UserControlListContainer as 'mixedTypeRepeaterWithOnValueChange' is not loaded on the form");

                // addButton now points at this form's submit button; it is not clicked until the
                // start of the next region.
                addButton = page.GetComponentByID<SilverButton>("841846a1-0e61-4e04-a08e-2e34472d0ee7");
                // The auto-run container must reach one row within seven seconds; its diameter
                // must read 3.00 and its cable "UTP", with no user action before it.
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithAutoRun.MatchRowCountWithWait(1, TimeSpan.FromSeconds(7)), $"Fail: Mixed Type Repeater With AutoRun DF using Active Form Flows should have 1 count. Actual count - {mixedTypeRepeaterWithAutoRun.GetUserControlItemsCount()}.");
                SilverNumberBox diameterNumberboxInAutoMTR = mixedTypeRepeaterWithAutoRun.GetComponentByID<SilverNumberBox>("0abe20d2-590b-4ea8-b84a-a4d56839e72b", 0);
                SilverTextBox cableTextboxInAutoMTR = mixedTypeRepeaterWithAutoRun.GetComponentByID<SilverTextBox>("969b1445-8952-4fab-9295-030270926138", 0);
                FrameworkUnitTestAssertion.Assert(diameterNumberboxInAutoMTR.ValueAsDecimal == 3.00m,
                    $"Fail: Value of the diameter numberbox does not matched on auto-run dataflow. Expected is '3.00' and actual is '{diameterNumberboxInAutoMTR.ValueAsDecimal}'");
                FrameworkUnitTestAssertion.Assert(cableTextboxInAutoMTR.Text == "UTP",
                    $"Fail: Value of the cable type textbox does not matched on auto-run dataflow. Expected is 'UTP' and actual is '{cableTextboxInAutoMTR.Text}'");

                // The click fills emptyMixedTypeRepeater; WaitUntilSpinnerGone waits until the
                // page's busy spinner is gone before the row count is polled for up to ten
                // seconds.
                eventBtnToUpdateMTRWithEmptyValue.Click();
                
                page.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(emptyMixedTypeRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 1 count.");
                // The disk type, vehicle name and diameter IDs are the same in
                // emptyMixedTypeRepeater, mixedTypeRepeaterWithValue and the run-at-startup and
                // on-value-change containers. Only the container and the row index tell these
                // controls apart.
                SilverTextBox diskTypeTextbox = emptyMixedTypeRepeater.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                FrameworkUnitTestAssertion.Assert(diskTypeTextbox.IsLoaded, "Fail: SilverTextBox disk type value is not loaded on the 1st row");
                SilverTextBox vehicleNameTextBox = emptyMixedTypeRepeater.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                FrameworkUnitTestAssertion.Assert(vehicleNameTextBox.IsLoaded, "Fail: SilverTextBox showing vehicle name is not loaded on the 1st row");
                // The diameter number box is read without an IsLoaded check; its value is taken
                // through ValueAsInt below.
                SilverNumberBox diameterNumberboxOnUrlExposedSurface = emptyMixedTypeRepeater.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                // After the empty-value event the single row must hold an empty disk type, an
                // empty vehicle name and a diameter of 0.
                FrameworkUnitTestAssertion.Assert(diskTypeTextbox.Text == string.Empty,
                    $"Fail: Value of the 'diskTypeTextbox' does not matched. Expected is empty and actual is '{diskTypeTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(vehicleNameTextBox.Text == string.Empty,
                    $"Fail: Value of the 'vehicleNameTextbox' does not matched. Expected is empty and actual is '{vehicleNameTextBox.Text}'");
                FrameworkUnitTestAssertion.Assert(diameterNumberboxOnUrlExposedSurface.ValueAsInt == 0,
                    $"Fail: Value of the diameter should be '0' and actual is '{diameterNumberboxOnUrlExposedSurface.Text}'");

                // Typing "admin" into the row and clicking the same button again checks that the
                // event replaces the row's contents: the expected result is the empty row again,
                // not the typed text.
                diskTypeTextbox.Text = "admin";
                eventBtnToUpdateMTRWithEmptyValue.Click();

                page.WaitUntilSpinnerGone();
                // The row count must still be one, and each control is fetched again from row 0
                // rather than reusing the handles taken before the click.
                FrameworkUnitTestAssertion.Assert(emptyMixedTypeRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 1 count.");
                diskTypeTextbox = emptyMixedTypeRepeater.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                FrameworkUnitTestAssertion.Assert(diskTypeTextbox.IsLoaded, "Fail: SilverTextBox disk type value is not loaded on the 1st row");
                vehicleNameTextBox = emptyMixedTypeRepeater.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                FrameworkUnitTestAssertion.Assert(vehicleNameTextBox.IsLoaded, "Fail: SilverTextBox showing vehicle name is not loaded on the 1st row");
                diameterNumberboxOnUrlExposedSurface = emptyMixedTypeRepeater.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                // Polling until the disk type is empty comes before the one-shot asserts, so they
                // cannot read the typed "admin" before the row has been repainted.
                diskTypeTextbox.AssertUntilTextMatch(string.Empty, " Value of the 'diskTypeTextbox' does not matched.");
                FrameworkUnitTestAssertion.Assert(diskTypeTextbox.Text == string.Empty,
                    $"Fail: Value of the 'diskTypeTextbox' does not matched. Expected is empty and actual is '{diskTypeTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(vehicleNameTextBox.Text == string.Empty,
                    $"Fail: Value of the 'vehicleNameTextbox' does not matched. Expected is empty and actual is '{vehicleNameTextBox.Text}'");
                FrameworkUnitTestAssertion.Assert(diameterNumberboxOnUrlExposedSurface.ValueAsInt == 0,
                    $"Fail: Value of the diameter should be '0' and actual is '{diameterNumberboxOnUrlExposedSurface.Text}'");

                // The value event fills mixedTypeRepeaterWithValue with two rows: row 0 holds disk
                // type "ST" with diameter 20, and row 1 holds "HST" with diameter 30, each with
                // its own vehicle name.
                eventBtnToUpdateMTRWithValue.Click();
                page.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithValue.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 1 count.");
                SilverTextBox firstDiskTypeTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                FrameworkUnitTestAssertion.Assert(firstDiskTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'firstDiskTypeTextbox' is not loaded on the 1st row");
                SilverTextBox firstVehicleNameTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextbox.IsLoaded, "Fail: SilverTextBox as 'firstVehicleNameTextbox' is not loaded on the 1st row");
                // Diameter number boxes are not checked for IsLoaded; their values are read
                // through ValueAsInt in the asserts below.
                SilverNumberBox firstDiameterNumberbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                SilverTextBox secondDiskTypeTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 1);
                FrameworkUnitTestAssertion.Assert(secondDiskTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'secondDiskTypeTextbox' is not loaded on the 2nd row");
                SilverTextBox secondVehicleNameTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 1);
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextbox.IsLoaded, "Fail: SilverTextBox as 'secondVehicleNameTextbox' is not loaded on the 2nd row");
                SilverNumberBox secondDiameterNumberbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 1);
                // These one-shot reads come right after the row-count wait, so the values must be
                // filled by the time both rows exist.
                FrameworkUnitTestAssertion.Assert(firstDiskTypeTextbox.Text == "ST",
                    $"Fail: Value of the 'firstDiskTypeTextbox' does not matched. Expected is 'ST' and actual is '{firstDiskTypeTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextbox.Text == "Tarzan",
                    $"Fail: Value of the 'firstVehicleNameTextbox' does not matched. Expected is 'Tarzan' and actual is '{firstVehicleNameTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(firstDiameterNumberbox.ValueAsInt == 20,
                    $"Fail: Value of the diameter should be '20' and actual is '{firstDiameterNumberbox.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiskTypeTextbox.Text == "HST",
                    $"Fail: Value of the 'secondDiskTypeTextbox' does not matched. Expected is 'HST' and actual is '{secondDiskTypeTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextbox.Text == "Creta",
                    $"Fail: Value of the 'secondVehicleNameTextbox' does not matched. Expected is 'Creta' and actual is '{secondVehicleNameTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiameterNumberbox.ValueAsInt == 30,
                    $"Fail: Value of the diameter should be '30' and actual is '{secondDiameterNumberbox.Text}'");

                // This is the same overwrite check as on the empty container: "admin" typed into
                // row 0's disk type should give way to "ST" after the click, and row 1 should keep
                // its values.
                firstDiskTypeTextbox.Text = "admin";
                eventBtnToUpdateMTRWithValue.Click();
                page.WaitUntilSpinnerGone();
                // Two rows are still expected, and all six handles are fetched again before any
                // value is read.
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithValue.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 1 count.");
                firstDiskTypeTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                FrameworkUnitTestAssertion.Assert(firstDiskTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'firstDiskTypeTextbox' is not loaded on the 1st row");
                firstVehicleNameTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextbox.IsLoaded, "Fail: SilverTextBox as 'firstVehicleNameTextbox' is not loaded on the 1st row");
                firstDiameterNumberbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                secondDiskTypeTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 1);
                FrameworkUnitTestAssertion.Assert(secondDiskTypeTextbox.IsLoaded, "Fail: SilverTextBox as 'secondDiskTypeTextbox' is not loaded on the 2nd row");
                secondVehicleNameTextbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 1);
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextbox.IsLoaded, "Fail: SilverTextBox as 'secondVehicleNameTextbox' is not loaded on the 2nd row");
                secondDiameterNumberbox = mixedTypeRepeaterWithValue.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 1);
                // The disk type is polled back to "ST" before the one-shot asserts that follow
                // read the other five values.
                firstDiskTypeTextbox.AssertUntilTextMatch("ST", $" Value of the 'firstDiskTypeTextbox' does not matched.");
                FrameworkUnitTestAssertion.Assert(firstDiskTypeTextbox.Text == "ST",
                    $"Fail: Value of the 'firstDiskTypeTextbox' does not matched. Expected is 'ST' and actual is '{firstDiskTypeTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextbox.Text == "Tarzan",
                    $"Fail: Value of the 'firstVehicleNameTextbox' does not matched. Expected is 'Tarzan' and actual is '{firstVehicleNameTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(firstDiameterNumberbox.ValueAsInt == 20,
                    $"Fail: Value of the diameter should be '20' and actual is '{firstDiameterNumberbox.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiskTypeTextbox.Text == "HST",
                    $"Fail: Value of the 'secondDiskTypeTextbox' does not matched. Expected is 'HST' and actual is '{secondDiskTypeTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextbox.Text == "Creta",
                    $"Fail: Value of the 'secondVehicleNameTextbox' does not matched. Expected is 'Creta' and actual is '{secondVehicleNameTextbox.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiameterNumberbox.ValueAsInt == 30,
                    $"Fail: Value of the diameter should be '30' and actual is '{secondDiameterNumberbox.Text}'");

                // The run-at-startup container must already hold the same two rows as the value
                // container, within ten seconds and without any click.
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithRunAtStartup.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: Mixed Type Repeater With RunAtStartup should have 2 count ");
                SilverTextBox firstDiskTextboxInMTRWithRunAtStartup = mixedTypeRepeaterWithRunAtStartup.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                SilverTextBox firstVehicleNameTextboxInMTRWithRunAtStartup = mixedTypeRepeaterWithRunAtStartup.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                SilverNumberBox firstDiameterNumberboxInMTRWithRunAtStartup = mixedTypeRepeaterWithRunAtStartup.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                SilverTextBox secondDiskTextboxInMTRWithRunAtStartup = mixedTypeRepeaterWithRunAtStartup.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 1);
                SilverTextBox secondVehicleNameTextboxInMTRWithRunAtStartup = mixedTypeRepeaterWithRunAtStartup.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 1);
                SilverNumberBox secondDiameterNumberboxInMTRWithRunAtStartup = mixedTypeRepeaterWithRunAtStartup.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 1);
                // IsLoaded is checked for both rows' textboxes and for row 1's diameter only; row
                // 0's diameter is checked just below for being hidden.
                FrameworkUnitTestAssertion.Assert(firstDiskTextboxInMTRWithRunAtStartup.IsLoaded, "Fail: SilverTextBox as 'firstDiskTypeTextboxInMTRWithRunAtStartup' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextboxInMTRWithRunAtStartup.IsLoaded, "Fail: SilverTextBox as 'firstVehicleNameTextboxInMTRWithRunAtStartup' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(secondDiskTextboxInMTRWithRunAtStartup.IsLoaded, "Fail: SilverTextBox as 'secondDiskTypeTextboxInMTRWithRunAtStartup' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextboxInMTRWithRunAtStartup.IsLoaded, "Fail: SilverTextBox as 'secondVehicleNameTextboxInMTRWithRunAtStartup' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(secondDiameterNumberboxInMTRWithRunAtStartup.IsLoaded, "Fail: SilverNumberBox as 'secondDiameterNumberboxInMTRWithRunAtStartup' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(firstDiskTextboxInMTRWithRunAtStartup.Text == "ST",
                    $"Fail: Value of the 'firstDiskTypeTextbox' does not matched. Expected is 'ST' and actual is '{firstDiskTextboxInMTRWithRunAtStartup.Text}'");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextboxInMTRWithRunAtStartup.Text == "Tarzan",
                    $"Fail: Value of the 'firstVehicleNameTextbox' does not matched. Expected is 'Tarzan' and actual is '{firstVehicleNameTextboxInMTRWithRunAtStartup.Text}'");
                // Row 0's diameter is read as 20 through ValueAsInt here even though it is
                // expected to be hidden in the next check.
                FrameworkUnitTestAssertion.Assert(firstDiameterNumberboxInMTRWithRunAtStartup.ValueAsInt == 20,
                    $"Fail: Value of the diameter should be '20' and actual is '{firstDiameterNumberboxInMTRWithRunAtStartup.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiskTextboxInMTRWithRunAtStartup.Text == "HST",
                    $"Fail: Value of the 'secondDiskTypeTextbox' does not matched. Expected is 'HST' and actual is '{secondDiskTextboxInMTRWithRunAtStartup.Text}'");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextboxInMTRWithRunAtStartup.Text == "Creta",
                    $"Fail: Value of the 'secondVehicleNameTextbox' does not matched. Expected is 'Creta' and actual is '{secondVehicleNameTextboxInMTRWithRunAtStartup.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiameterNumberboxInMTRWithRunAtStartup.ValueAsInt == 30,
                    $"Fail: Value of the diameter should be '30' and actual is '{secondDiameterNumberboxInMTRWithRunAtStartup.Text}'");


                // Before any vehicle name change, the on-value-change container must not report
                // itself as disabled.
                FrameworkUnitTestAssertion.Assert(!mixedTypeRepeaterWithOnValueChange.IsDisabled(), "Fail: mixedTypeRepeaterWithOnValueChange Displayed before MTRWithRunAtStartup value change ");
                // Row 0's diameter must be hidden while its vehicle name differs from the one row
                // 1 carries. Setting row 0's vehicle name to that value must make the diameter
                // visible within ten seconds, so the diameter has a visibility rule that depends
                // on the row's vehicle name.
                FrameworkUnitTestAssertion.Assert(firstDiameterNumberboxInMTRWithRunAtStartup.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    $"Fail: The Diameter element i.e; numberbox is not hidden as the vehichle name is not 'Creta' actual vehicle name is '{firstVehicleNameTextboxInMTRWithRunAtStartup.Text}'.");
                firstVehicleNameTextboxInMTRWithRunAtStartup.Text = "Creta";
                // Polling the name until it matches confirms the textbox holds the new value
                // before visibility is checked.
                firstVehicleNameTextboxInMTRWithRunAtStartup.AssertUntilTextMatch("Creta", "Vehicle name value does not matched.");
                FrameworkUnitTestAssertion.Assert(firstDiameterNumberboxInMTRWithRunAtStartup.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    $"Fail: The Diameter element i.e; numberbox is hidden as the vehichle name is 'Creta' actual vehicle name is '{firstVehicleNameTextboxInMTRWithRunAtStartup.Text}'.");

                // The on-value-change container is expected to hold the same two rows as the other
                // two containers, read here before anything is typed into it.
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithOnValueChange.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: Mixed Type Repeater With OnValueChange should have 2 count ");
                SilverTextBox firstDiskTextboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                SilverTextBox firstVehicleNameTextboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                SilverNumberBox firstDiameterNumberboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                SilverTextBox secondDiskTextboxInMTROnValueChange1 = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 1);
                SilverTextBox secondVehicleNameTextboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 1);
                SilverNumberBox secondDiameterNumberboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 1);
                FrameworkUnitTestAssertion.Assert(firstDiskTextboxInMTROnValueChange.IsLoaded, "Fail: SilverTextBox as 'firstDiskTypeTextboxInMTRWithOnValueChange' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextboxInMTROnValueChange.IsLoaded, "Fail: SilverTextBox as 'firstVehicleNameTextboxInMTRWithOnValueChange' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(secondDiskTextboxInMTROnValueChange1.IsLoaded, "Fail: SilverTextBox as 'secondDiskTypeTextboxInMTRWithOnValueChange' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextboxInMTROnValueChange.IsLoaded, "Fail: SilverTextBox as 'secondVehicleNameTextboxInMTRWithOnValueChange' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(firstDiskTextboxInMTROnValueChange.Text == "ST",
                    $"Fail: Value of the 'firstDiskTypeTextbox' does not matched. Expected is 'ST' and actual is '{firstDiskTextboxInMTROnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextboxInMTROnValueChange.Text == "Tarzan",
                    $"Fail: Value of the 'firstVehicleNameTextbox' does not matched. Expected is 'Tarzan' and actual is '{firstVehicleNameTextboxInMTROnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(firstDiameterNumberboxInMTROnValueChange.ValueAsInt == 20,
                    $"Fail: Value of the diameter should be '20' and actual is '{firstDiameterNumberboxInMTROnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiskTextboxInMTROnValueChange1.Text == "HST",
                    $"Fail: Value of the 'secondDiskTypeTextbox' does not matched. Expected is 'HST' and actual is '{secondDiskTextboxInMTROnValueChange1.Text}'");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextboxInMTROnValueChange.Text == "Creta",
                    $"Fail: Value of the 'secondVehicleNameTextbox' does not matched. Expected is 'Creta' and actual is '{secondVehicleNameTextboxInMTROnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiameterNumberboxInMTROnValueChange.ValueAsInt == 30,
                    $"Fail: Value of the diameter should be '30' and actual is '{secondDiameterNumberboxInMTROnValueChange.Text}'");
                // "admin" is typed into row 0 of the on-value-change container, then the
                // run-at-startup container's row 0 vehicle name is changed. The checks below
                // expect the on-value-change container to show its original values again, so the
                // change in the other container triggers a refresh that drops the typed text.
                firstDiskTextboxInMTROnValueChange.Text = "admin";
                firstVehicleNameTextboxInMTRWithRunAtStartup.Text = "Honda";
                firstVehicleNameTextboxInMTRWithRunAtStartup.AssertUntilTextMatch("Honda", "Vehicle name value does not matched.");
                // The row count must stay at two after the refresh, and every handle is fetched
                // again before the values are read.
                FrameworkUnitTestAssertion.Assert(mixedTypeRepeaterWithOnValueChange.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: Mixed Type Repeater With OnValueChange should have 2 count ");
                firstDiskTextboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 0);
                firstVehicleNameTextboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 0);
                firstDiameterNumberboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 0);
                secondDiskTextboxInMTROnValueChange1 = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("d285b1da-316f-4188-86ab-60d5078a0780", 1);
                secondVehicleNameTextboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverTextBox>("bb5d0325-43ec-423b-9fd9-8e586f773e76", 1);
                secondDiameterNumberboxInMTROnValueChange = mixedTypeRepeaterWithOnValueChange.GetComponentByID<SilverNumberBox>("de07b99b-73cb-4a74-a591-0864f43d72cb", 1);
                FrameworkUnitTestAssertion.Assert(firstDiskTextboxInMTROnValueChange.IsLoaded, "Fail: SilverTextBox as 'firstDiskTypeTextboxInMTRWithOnValueChange' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextboxInMTROnValueChange.IsLoaded, "Fail: SilverTextBox as 'firstVehicleNameTextboxInMTRWithOnValueChange' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(secondDiskTextboxInMTROnValueChange1.IsLoaded, "Fail: SilverTextBox as 'secondDiskTypeTextboxInMTRWithOnValueChange' is not loaded on the 2nd row");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextboxInMTROnValueChange.IsLoaded, "Fail: SilverTextBox as 'secondVehicleNameTextboxInMTRWithOnValueChange' is not loaded on the 2nd row");
                // The disk type is polled back to "ST" first; the one-shot checks after it depend
                // on that repaint having landed.
                firstDiskTextboxInMTROnValueChange.AssertUntilTextMatch("ST", $" Value of the 'firstDiskTypeTextboxInMTRWithOnValueChange' does not matched.");
                FrameworkUnitTestAssertion.Assert(firstVehicleNameTextboxInMTROnValueChange.Text == "Tarzan",
                    $"Fail: Value of the 'firstVehicleNameTextbox' does not matched. Expected is 'Tarzan' and actual is '{firstVehicleNameTextboxInMTROnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(firstDiameterNumberboxInMTROnValueChange.ValueAsInt == 20,
                    $"Fail: Value of the diameter should be '20' and actual is '{firstDiameterNumberboxInMTROnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiskTextboxInMTROnValueChange1.Text == "HST",
                    $"Fail: Value of the 'secondDiskTypeTextbox' does not matched. Expected is 'HST' and actual is '{secondDiskTextboxInMTROnValueChange1.Text}'");
                FrameworkUnitTestAssertion.Assert(secondVehicleNameTextboxInMTROnValueChange.Text == "Creta",
                    $"Fail: Value of the 'secondVehicleNameTextbox' does not matched. Expected is 'Creta' and actual is '{secondVehicleNameTextboxInMTROnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(secondDiameterNumberboxInMTROnValueChange.ValueAsInt == 30,
                    $"Fail: Value of the diameter should be '30' and actual is '{secondDiameterNumberboxInMTROnValueChange.Text}'");
                #endregion

                #region UserControlListContainer_With_EventButtons
                // The submit button found in the previous region moves the flow on to the question
                // form.
                addButton.Click();
                page.WaitForFormSubmit();

                // This container starts without rows; each click on addQuestionLink adds one row
                // whose controls depend on the question type selected in the list.
                UserControlListContainer userControlListContainer = page.GetComponentByID<UserControlListContainer>("8a867e37-91fe-44ec-87fe-ceed87d52262");
                FrameworkUnitTestAssertion.Assert(userControlListContainer.IsLoaded, "Fail: SilverTextBox as 'UserControlListContainer' is not loaded on the form");

                // The list and the link sit on the page, not inside the container, so they are
                // looked up through the page.
                SilverList selectQuestionType = page.GetComponentByID<SilverList>("4c462c72-3da8-4c08-816d-4c58f64db034");
                FrameworkUnitTestAssertion.Assert(selectQuestionType.IsLoaded, "Fail: SilverList as 'selectQuestionType' is not loaded on the form");

                SilverEventHyperlink addQuestionLink = page.GetComponentByID<SilverEventHyperlink>("e9a89beb-f062-4785-af4f-f050b77df541");
                FrameworkUnitTestAssertion.Assert(addQuestionLink.IsLoaded, "Fail: SilverEventHyperlink as 'addQuestionLink' is not loaded on the form");

                addButton = page.GetComponentByID<SilverButton>("a841688e-9917-4cb3-83c9-a48386154ac7");
                // The type list must offer all three question kinds before one is selected.
                FrameworkUnitTestAssertion.Assert(selectQuestionType.IsInList(new[] { "Textbox", "Checkbox", "MCQ" }),
                    $"List box value does not matched.");
                
                // Selecting "MCQ" and checking the selection before the click makes the new row an
                // MCQ row with a question textbox, an option textbox, an add-option link and a
                // list box.
                selectQuestionType.SelectItem("MCQ");
                FrameworkUnitTestAssertion.Assert(selectQuestionType.IsItemSelected(new[] { "MCQ" }), $"Fail: 'MCQ' item does not selected");

                addQuestionLink.Click();

                // The first click must bring the container to one row within five seconds; the
                // failure message reports the actual count.
                FrameworkUnitTestAssertion.Assert(userControlListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)),
                    $"Fail: User control list container should have 1 count. Actual count is - '{userControlListContainer.GetUserControlItemsCount()}");
                //Adding mcq type questions
                SilverTextBox addQuestionTextbox = userControlListContainer.GetComponentByID<SilverTextBox>("7617be37-8919-48eb-ae17-df33f958d4e8", 0);
                // All four MCQ controls are read from row 0, the only row at this point.
                SilverTextBox addOptionTextbox = userControlListContainer.GetComponentByID<SilverTextBox>("478349e4-3083-46ef-b375-c593db0f3289", 0);
                SilverEventHyperlink addOptionEventLink = userControlListContainer.GetComponentByID<SilverEventHyperlink>("d9c0d9d1-d9fb-45f2-9888-106747d942b1", 0);
                SilverList mcqListBox = userControlListContainer.GetComponentByID<SilverList>("cbab64b4-019c-4de0-9d9f-9af6db667f16", 0);

                FrameworkUnitTestAssertion.Assert(addQuestionTextbox.IsLoaded, $"Fail: SilverTextBox as 'addQuestionextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(addOptionTextbox.IsLoaded, $"Fail: SilverTextBox as 'addOptionTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(addOptionEventLink.IsLoaded, $"Fail: SilverEventHyperlink as 'addOptionEventLink' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(mcqListBox.IsLoaded, $"Fail: SilverList as 'mcqListBox' is not loaded on the 1st row");

                // expQuestion is kept in a variable because the mapped container on the next form
                // is checked against the same text.
                string expQuestion = "What are the types of the media?";
                addQuestionTextbox.Text = expQuestion;
                addQuestionTextbox.AssertUntilTextMatch(expQuestion, "Question does not added properly.");

                // Each add-option click moves the option textbox text into mcqListBox. There is no
                // wait between clicks; after the third, the textbox is polled until it is empty,
                // and then the list is read once and must contain "NewsPaper", "Mobile" and "TV".
                addOptionTextbox.Text = "NewsPaper";
                addOptionEventLink.Click();
                
                addOptionTextbox.Text = "Mobile";
                addOptionEventLink.Click();
                
                addOptionTextbox.Text = "TV";
                addOptionEventLink.Click();
                
                addOptionTextbox.AssertUntilTextMatch(string.Empty, "Textbox value shoudl be empty.");
                FrameworkUnitTestAssertion.Assert(mcqListBox.IsInList(new[] { "NewsPaper", "Mobile", "TV" }),
                    $"Fail: List box value does not updated via data flow. Expected is 'NewsPaper,Mobile,TV' and actual is '{String.Join(", ", mcqListBox.GetListItems())}'");

                //Adding Checkbox type of question
                selectQuestionType.SelectItem("Checkbox");
                // After "Checkbox" is selected and the link clicked, the container must reach two
                // rows within five seconds.
                FrameworkUnitTestAssertion.Assert(selectQuestionType.IsItemSelected(new[] { "Checkbox" }), $"Fail: 'Checkbox' item does not selected");
                addQuestionLink.Click();
                FrameworkUnitTestAssertion.Assert(userControlListContainer.MatchRowCountWithWait(2, TimeSpan.FromSeconds(5)),
                    $"Fail: User control list container should have 2 count. Actual count is - '{userControlListContainer.GetUserControlItemsCount()}'");
                
                // The newest question's controls are read at index 0 here and for the text
                // question below. On the next form the three kinds are read at indexes 2, 1 and 0
                // in the order they were added, so the code expects the newest row to come first.
                SilverTextBox checkboxQuestionTextbox = userControlListContainer.GetComponentByID<SilverTextBox>("49a8c192-4a46-4894-8bd3-f26616b06a85", 0);
                SilverCheckBox isCorrect = userControlListContainer.GetComponentByID<SilverCheckBox>("f449d79e-7c9e-40a0-9363-6f6927133728", 0);
                FrameworkUnitTestAssertion.Assert(checkboxQuestionTextbox.IsLoaded, $"Fail: SilverTextBox as 'checkboxQuestionTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(isCorrect.IsLoaded, $"Fail: SilverCheckBox as 'isCorrect' is not loaded on the 1st row");
                string expCheckboxQuestion = "Are you 21 or older?";
                checkboxQuestionTextbox.Text = expCheckboxQuestion;
                checkboxQuestionTextbox.AssertUntilTextMatch(expCheckboxQuestion, "Checkbox type question does not added properly.");
                // The ticked isCorrect value is checked only after the next submit, on the mapped
                // container.
                isCorrect.Value = true;
         
                //Adding text type of question
                selectQuestionType.SelectItem("Textbox");
                // The third question, of type "Textbox", must bring the row count to three; its
                // question textbox and answer text area are again read at index 0.
                FrameworkUnitTestAssertion.Assert(selectQuestionType.IsItemSelected(new[] { "Textbox" }), $"Fail: 'Textbox' item does not selected");
                addQuestionLink.Click();
                FrameworkUnitTestAssertion.Assert(userControlListContainer.MatchRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                    $"Fail: User control list container should have 3 count. Actual count is - '{userControlListContainer.GetUserControlItemsCount()}");

                SilverTextBox questionTextbox = userControlListContainer.GetComponentByID<SilverTextBox>("a057f9d9-4964-42b6-b714-a7cec2a4d408", 0);
                SilverTextArea answerTextbox = userControlListContainer.GetComponentByID<SilverTextArea>("565ce0f1-e065-455b-98cf-ab7b05bb5b53", 0);
                FrameworkUnitTestAssertion.Assert(questionTextbox.IsLoaded, $"Fail: SilverTextBox as 'questionTextbox' is not loaded on the 1st row");
                FrameworkUnitTestAssertion.Assert(answerTextbox.IsLoaded, $"Fail: SilverTextArea as 'answerTextbox' is not loaded on the 1st row");
                // Both the question and the answer are kept in variables for the mapping checks on
                // the next form.
                string expTextQuestion = "President of India?";
                questionTextbox.Text = expTextQuestion;
                questionTextbox.AssertUntilTextMatch(expTextQuestion, "Text type question does not added properly.");
                string expAnswer = "Ram Nath Kovind";
                answerTextbox.Text = expAnswer;
                answerTextbox.AssertUntilTextMatch(expAnswer, "Answer does not added properly.");

                //Save new form
                addButton.Click();
                // Submitting saves the three question rows; the next form's container is expected
                // to receive them through form-to-form mapping.
                page.WaitForFormSubmit();
                #endregion

                #region Mapping between user control list container and form-to-form-values
                // The mapped container gets no row-count or IsLoaded check; each mapped value is
                // checked by polling instead.
                UserControlListContainer mappedUserControlListContainer = page.GetComponentByID<UserControlListContainer>("d661665b-38b1-445f-a687-4696dfdd803f");
                addButton = page.GetComponentByID<SilverButton>("f4da5e20-a335-4fce-bee4-94f38c2caf5b");
                // The MCQ row sits at index 2 here, the checkbox row at 1 and the text row at 0,
                // the reverse of the order they were added on the previous form.
                SilverTextBox addQuestionTextbox2 = mappedUserControlListContainer.GetComponentByID<SilverTextBox>("7617be37-8919-48eb-ae17-df33f958d4e8", 2);
                SilverTextBox addOptionTextbox2 = mappedUserControlListContainer.GetComponentByID<SilverTextBox>("478349e4-3083-46ef-b375-c593db0f3289", 2);
                SilverEventHyperlink addOptionEventLink2 = mappedUserControlListContainer.GetComponentByID<SilverEventHyperlink>("d9c0d9d1-d9fb-45f2-9888-106747d942b1", 2);
                SilverList mcqListBox2 = mappedUserControlListContainer.GetComponentByID<SilverList>("cbab64b4-019c-4de0-9d9f-9af6db667f16", 2);

                // expQuestion carries over from the previous region, so changing the text typed
                // there changes what is expected here.
                addQuestionTextbox2.AssertUntilTextMatch(expQuestion, "MCQ question does not mapped properly.");

                // The three options added through the add-option link must reach the mapped list
                // box.
                FrameworkUnitTestAssertion.Assert(mcqListBox2.IsInList(new[] { "NewsPaper", "Mobile", "TV" }),
                    $"Fail: List box value does not mapped correctly. Expected is 'NewsPaper,Mobile,TV' and actual is '{String.Join(", ", mcqListBox2.GetListItems())}'");

                SilverTextBox checkboxQuestionTextbox2 = mappedUserControlListContainer.GetComponentByID<SilverTextBox>("49a8c192-4a46-4894-8bd3-f26616b06a85", 1);
                SilverCheckBox isCorrect2 = mappedUserControlListContainer.GetComponentByID<SilverCheckBox>("f449d79e-7c9e-40a0-9363-6f6927133728", 1);
                checkboxQuestionTextbox2.AssertUntilTextMatch(expCheckboxQuestion, "Checkbox type question does not mapped properly.");
                // The checkbox ticked on the previous form must read true, polled for up to ten
                // seconds.
                FrameworkUnitTestAssertion.Assert(isCorrect2.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)),
                    $"Fail: Checkbox value does not mapped correctly. Expected is 'true' and actual is '{isCorrect2.Value}'.");

                SilverTextBox questionTextbox2 = mappedUserControlListContainer.GetComponentByID<SilverTextBox>("a057f9d9-4964-42b6-b714-a7cec2a4d408", 0);
                SilverTextArea answerTextbox2 = mappedUserControlListContainer.GetComponentByID<SilverTextArea>("565ce0f1-e065-455b-98cf-ab7b05bb5b53", 0);
                // The text question and its answer are both polled against the values kept from
                // the previous form.
                questionTextbox2.AssertUntilTextMatch(expTextQuestion, "Text type question does not mapped properly.");
                answerTextbox2.AssertUntilTextMatch(expAnswer, "Textbox answer does not mapped properly.");

                //Save form
                addButton.Click();
                // Saving this form leads to a form with a sub-dialog button inside a mixed-type
                // container.
                page.WaitForFormSubmit();
                #endregion

                #region MixedTypeUserControlListContainer_With_EventButton
                // The container, this form's submit button and the age number box are found first.
                // The checks expect age to start at 0 and to go up by one each time the sub-dialog
                // commits a change.
                UserControlListContainer addUserControlListContainer = page.GetComponentByID<UserControlListContainer>("cd8428fa-40dd-4412-bad1-c2dd70ecedf9");
                addButton = page.GetComponentByID<SilverButton>("a9c62253-556d-48ec-a4d7-0a9827af5759");
                SilverNumberBox age = page.GetComponentByID<SilverNumberBox>("edcbf67d-b113-461d-9dc1-60d41686a86c");
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.IsLoaded, "Data Repeater is not loaded on the form");
                // One row is expected on load, filled without any user action.
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), 
                    $"Mixed type MTR row count does not match on form load where it gets constant value, Expected: '1' but Getting: '{addUserControlListContainer.GetAllItems().Count()}'");

                FrameworkUnitTestAssertion.Assert(age.IsLoaded, "Numberbox is not loaded on the form");
                // IsIntValueMatched waits up to ten seconds for age to read 0, since nothing in
                // the container has changed yet.
                FrameworkUnitTestAssertion.Assert(
                    age.IsIntValueMatched(0, TimeSpan.FromSeconds(10)),
                    $"Number box value should be '0' on form load as no change was made on mixed type MTR. Getting number box value as: '{age.ValueAsInt}'.");
                SilverTextBox book = addUserControlListContainer.GetComponentByID<SilverTextBox>("7837d060-39d6-4de1-9145-3fd033315ec7", 0);
                SilverTextBox email = addUserControlListContainer.GetComponentByID<SilverTextBox>("9d7c6b9f-14f7-4b84-acd0-8620c86ed451", 0);
                // The sub-dialog button lives in row 0. This handle is clicked again for the
                // second and third rounds without being fetched again, unlike the container, age
                // and book handles.
                SilverSubDataFlowButton subDialogButton = addUserControlListContainer.GetComponentByID<SilverSubDataFlowButton>("2659c82d-510d-4a36-8788-1a8e6895aa53", 0);
                FrameworkUnitTestAssertion.Assert(book.IsLoaded, "Book Id Textbox inside mixed type MTR 'first item/row' in not loaded");
                FrameworkUnitTestAssertion.Assert(email.IsLoaded, "EmailId Number Box inside mixed type MTR 'first item/row' in not loaded");
                // After the click, the wait for the spinner lets the sub-dialog open before its
                // controls are looked up.
                subDialogButton.Click();
                page.WaitUntilSpinnerGone();

                //Sub dialog event
                SilverTextBox accountNumberTextbox = page.GetComponentByID<SilverTextBox>("1e036ca0-b77d-445f-a04b-77874ac8b782");
                // The sub-dialog's controls are found through the page, not through the container.
                FrameworkUnitTestAssertion.Assert(accountNumberTextbox.IsLoaded, "Fail: Account Textbox on sub-dialog form is not loaded");
                SilverTextBox emailIdTextbox = page.GetComponentByID<SilverTextBox>("3a76acb3-cf15-4aba-a3dc-a7641b9c3586");
                FrameworkUnitTestAssertion.Assert(emailIdTextbox.IsLoaded, "Fail: EmailId Textbox on sub-dialog form is not loaded");
                SilverButton emailDoneButton = page.GetComponentByID<SilverButton>("fce2b1a6-f7f5-45e9-8aed-2e5c1940ff42");
                FrameworkUnitTestAssertion.Assert(emailDoneButton.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded");
                SilverButton doneButton = page.GetComponentByID<SilverButton>("896e37a1-392d-427d-aeca-3ed1854685d2");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done button on sub-dialog form is not loaded");
                // The account number is followed by Tabout, which leaves the box before Done is
                // clicked; each round that edits the account number does the same.
                accountNumberTextbox.Text = "5";
                accountNumberTextbox.Tabout();
                doneButton.Click();
                page.WaitUntilSpinnerGone();

                // After the dialog closes, the container and age are fetched again and the
                // container is re-checked for one row.
                addUserControlListContainer = page.GetComponentByID<UserControlListContainer>("cd8428fa-40dd-4412-bad1-c2dd70ecedf9");
                age = page.GetComponentByID<SilverNumberBox>("edcbf67d-b113-461d-9dc1-60d41686a86c");
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.IsLoaded, "Mixed Type Data Repeater is not re-loaded on the form after closing sub-dialog form");
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Mixed Type MTR row count does not match, Expected: '1' but Getting: '{addUserControlListContainer.GetAllItems().Count()}'");
                book = addUserControlListContainer.GetComponentByID<SilverTextBox>("7837d060-39d6-4de1-9145-3fd033315ec7", 0);
                FrameworkUnitTestAssertion.Assert(book.IsLoaded, "BookID textbox inside mixed type MTR 'first item/row' in not re-loaded after closing sub-dialog form");
                // The account number "5" typed in the dialog must show up as the book ID in row 0
                // within ten seconds.
                book.AssertUntilTextMatch("5", "Mapping between sub-dialog to mixed type MTR is not working. BookId textbox value on mixed type MTR does not match.", TimeSpan.FromSeconds(10));
                // Age must move from 0 to 1: one counted change for one dialog closed with Done
                // after an edit.
                FrameworkUnitTestAssertion.Assert(age.IsIntValueMatched(1, TimeSpan.FromSeconds(10)),
                    $"Number box value deos not match. MixedTypeUserControlListcontainer is recognizing a change value occurrence from a sub dialog within the repeater itself. Expected number box value: '1' and actual value: '{age.ValueAsInt}'.");

                subDialogButton.Click();
                page.WaitUntilSpinnerGone();

                // Each round fetches the dialog controls again, since the dialog is opened anew.
                accountNumberTextbox = page.GetComponentByID<SilverTextBox>("1e036ca0-b77d-445f-a04b-77874ac8b782");
                FrameworkUnitTestAssertion.Assert(accountNumberTextbox.IsLoaded, "Fail: Account Textbox on sub-dialog form is not loaded for the second time");
                emailIdTextbox = page.GetComponentByID<SilverTextBox>("3a76acb3-cf15-4aba-a3dc-a7641b9c3586");
                FrameworkUnitTestAssertion.Assert(emailIdTextbox.IsLoaded, "Fail: EmailId Textbox on sub-dialog form is not loaded for the second time");
                emailDoneButton = page.GetComponentByID<SilverButton>("fce2b1a6-f7f5-45e9-8aed-2e5c1940ff42");
                FrameworkUnitTestAssertion.Assert(emailDoneButton.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded for the second time");
                doneButton = page.GetComponentByID<SilverButton>("896e37a1-392d-427d-aeca-3ed1854685d2");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Done button on sub-dialog form is not loaded for the second time");
                // Second round: account number "9" replaces the book ID, and age must move from 1
                // to 2.
                accountNumberTextbox.Text = "9";
                accountNumberTextbox.Tabout();
                doneButton.Click();
                page.WaitUntilSpinnerGone();

                addUserControlListContainer = page.GetComponentByID<UserControlListContainer>("cd8428fa-40dd-4412-bad1-c2dd70ecedf9");
                age = page.GetComponentByID<SilverNumberBox>("edcbf67d-b113-461d-9dc1-60d41686a86c");
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.IsLoaded, "Mixed Type Data Repeater is not re-loaded on the form after closing sub-dialog form");
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Mixed Type MTR row count does not match, Expected: '1' but Getting: '{addUserControlListContainer.GetAllItems().Count()}'");
                book = addUserControlListContainer.GetComponentByID<SilverTextBox>("7837d060-39d6-4de1-9145-3fd033315ec7", 0);
                FrameworkUnitTestAssertion.Assert(book.IsLoaded, "BookID textbox inside mixed type MTR 'first item/row' in not re-loaded after closing sub-dialog form");
                book.AssertUntilTextMatch("9", "Mapping between sub-dialog to mixed type MTR is not working for the second time. BookId textbox value on mixed type MTR does not match.", TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(age.IsIntValueMatched(2, TimeSpan.FromSeconds(10)),
                    $"Number box value deos not match. MixedTypeUserControlListcontainer is recognizing a change value occurrence from a sub dialog within the repeater itself for the second time. Expected number box value: '2' and actual value: '{age.ValueAsInt}'.");

                // The third round opens the dialog once more with the row 0 handle fetched at the
                // start of the region.
                subDialogButton.Click();
                page.WaitUntilSpinnerGone();

                accountNumberTextbox = page.GetComponentByID<SilverTextBox>("1e036ca0-b77d-445f-a04b-77874ac8b782");
                FrameworkUnitTestAssertion.Assert(accountNumberTextbox.IsLoaded, "Fail: Account Textbox on sub-dialog form is not loaded for the second time");
                emailIdTextbox = page.GetComponentByID<SilverTextBox>("3a76acb3-cf15-4aba-a3dc-a7641b9c3586");
                FrameworkUnitTestAssertion.Assert(emailIdTextbox.IsLoaded, "Fail: EmailId Textbox on sub-dialog form is not loaded for the second time");
                emailDoneButton = page.GetComponentByID<SilverButton>("fce2b1a6-f7f5-45e9-8aed-2e5c1940ff42");
                FrameworkUnitTestAssertion.Assert(emailDoneButton.IsLoaded, "Fail: Cancel button on sub-dialog form is not loaded for the second time");
                // This round closes the dialog with emailDoneButton without editing anything, and
                // Done is not clicked.
                emailDoneButton.Click();
                page.WaitUntilSpinnerGone();

                addUserControlListContainer = page.GetComponentByID<UserControlListContainer>("cd8428fa-40dd-4412-bad1-c2dd70ecedf9");
                age = page.GetComponentByID<SilverNumberBox>("edcbf67d-b113-461d-9dc1-60d41686a86c");
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.IsLoaded, "Mixed Type Data Repeater is not re-loaded on the form after closing sub-dialog form");
                FrameworkUnitTestAssertion.Assert(addUserControlListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Mixed Type MTR row count does not match, Expected: '1' but Getting: '{addUserControlListContainer.GetAllItems().Count()}'");
                book = addUserControlListContainer.GetComponentByID<SilverTextBox>("7837d060-39d6-4de1-9145-3fd033315ec7", 0);
                FrameworkUnitTestAssertion.Assert(book.IsLoaded, "BookID textbox inside mixed type MTR 'first item/row' in not re-loaded after closing sub-dialog form");
                // The book ID must stay "9" and age must stay at 2, so closing the dialog this way
                // counts no change.
                book.AssertUntilTextMatch("9", "BookId textbox value on mixed type MTR does not match when opening sub-dialog form and clicking on cancel buttton without making any change.", TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(age.IsIntValueMatched(2, TimeSpan.FromSeconds(10)),
                    $"Number box value deos not match. MixedTypeUserControlListcontainer recognizing a change value occurrence from a sub dialog even when no changes was made on the sub-dialog form. Expected number box value: '2' and actual value: '{age.ValueAsInt}'.");
                #endregion

                #region  MixedTypeUserControlListContainer_With_Textbox
                // The submit button found at the start of the previous region moves on to the next
                // form; the components below are looked up on that form.
                addButton.Click();
                UserControlListContainer userControlForMixedTest = page.GetComponentByID<UserControlListContainer>("d472b82e-1e48-4f2a-b595-dff040f89ee0");
                // textToReturnOnMTR is row 0's textbox; the checks below expect its label
                // itIsPossibleW to be visible while the textbox holds "admin" and hidden for the
                // other values used.
                SilverTextBox textToReturnOnMTR = userControlForMixedTest.GetComponentByID<SilverTextBox>("70246e4e-b389-41c1-80bc-341e8328cc5b", 0);
                FrameworkUnitTestAssertion.Assert(textToReturnOnMTR.IsLoaded, "Fail: SilverTextBox as 'firstTextboxInMTR' is not loaded on the 1st row");
                SilverTextBox textboxToRunDataFlow = page.GetComponentByID<SilverTextBox>("46242288-2f43-442c-92b3-f6f89af81330");
                FrameworkUnitTestAssertion.Assert(textboxToRunDataFlow.IsLoaded, "Fail: SilverTextBox as 'textboxToRunDataFlow' is not loaded on the 1st row");
                // runAutoFlow gets no IsLoaded check; it is ticked near the end of the region,
                // before the counter checks that follow updatePerson clicks.
                SilverCheckBox runAutoFlow = page.GetComponentByID<SilverCheckBox>("24fb6c7a-cd66-4357-bc6c-41c2a753564c");
                // numberOfEvents is a page-level counter. The checks expect it to read 1 on load,
                // rise by one for each distinct new text in the container, and stay unchanged when
                // the same text is set again.
                SilverNumberBox numberOfEvents = page.GetComponentByID<SilverNumberBox>("5021c531-62ed-4458-b4a8-99b98972878e");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsLoaded, "Fail: SilverNumberBox as 'numberOfEvents' is not loaded on the 1st row");
                SilverLabel itIsPossibleW = userControlForMixedTest.GetComponentByID<SilverLabel>("bd47d6f1-2c1b-4888-802d-9fd493fefd6d", 0);
                SilverEventButton updatePerson = page.GetComponentByID<SilverEventButton>("083f2cd8-d5bd-419e-8f13-705d54871030");
                // yetAnother submits this form at the end of the region.
                SilverButton yetAnother = page.GetComponentByID<SilverButton>("53ca79b3-89d6-42a9-9bf3-bd232619e5a6");

                FrameworkUnitTestAssertion.Assert(userControlForMixedTest.IsLoaded, $"Fail on form no. 6: MTR does not loaded");
                // On load the label must not be visible.
                FrameworkUnitTestAssertion.Assert(!itIsPossibleW.IsVisible(), $"Fail on form no. 6: On form load, Label does not disable even after initially visible set as false");
                // On load the row text comes from a data flow that runs at startup, and the
                // counter must already read 1.
                textToReturnOnMTR.AssertUntilTextMatch("Rowena", $"Fail on form no. 6: On form load, textbox value on user control does not matched when value coming from dataflow that triggerd on startup");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(1, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: On form load, Number of MTR value change events should be 1 but it is: {numberOfEvents.ValueAsInt}");

                // Each new value typed into textboxToRunDataFlow is copied into row 0's textbox
                // and raises the counter by one: the first value makes it 2, the next 3, "admin"
                // 4, and "mixed" 5.
                textboxToRunDataFlow.Text = "decisions";
                textToReturnOnMTR.AssertUntilTextMatch("decisions", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on textboxToRunDataFlow value change");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(2, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: Number of MTR value change events should be 2 but it is: {numberOfEvents.ValueAsInt}");
                // The label stays hidden for the first two values typed into the page textbox.
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsHiddenWithWait(), $"Fail on form no. 6: Label gets visible after changing value of textbox even after visibility rule evaluates false");
                textboxToRunDataFlow.Text = "this";
                textToReturnOnMTR.AssertUntilTextMatch("this", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on textboxToRunDataFlow value change");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(3, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: Number of MTR value change events should be 3 but it is: {numberOfEvents.ValueAsInt}");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsHiddenWithWait(), $"Fail on form no. 6: Label gets visible after changing value of textbox even after visibility rule evaluates false");
                textboxToRunDataFlow.Text = "admin";
                textToReturnOnMTR.AssertUntilTextMatch("admin", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on textboxToRunDataFlow value change");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(4, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: Number of MTR value change events should be 4 but it is: {numberOfEvents.ValueAsInt}");
                // With row 0 holding "admin", the label must become visible within the wait.
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsVisibleWithWait(), $"Fail on form no. 6: Label does not get visible after changing value of textbox even after visibility rule evaluates true");
                textboxToRunDataFlow.Text = "mixed";
                textToReturnOnMTR.AssertUntilTextMatch("mixed", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on textboxToRunDataFlow value change");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(5, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: Number of MTR value change events should be 5 but it is: {numberOfEvents.ValueAsInt}");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsHiddenWithWait(), $"Fail on form no. 6: Label does not get hidden after changing value of textbox even after visibility rule evaluates false");
                // Setting "mixed" a second time is not a change, so the counter is read once and
                // must still be 5, and the label is read once and must stay hidden.
                textboxToRunDataFlow.Text = "mixed";
                textToReturnOnMTR.AssertUntilTextMatch("mixed", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on textboxToRunDataFlow value change");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.ValueAsInt == 5, $"Fail on form no. 6: Number of MTR value change events should be 5 but it is: {numberOfEvents.ValueAsInt}");
                FrameworkUnitTestAssertion.Assert(!itIsPossibleW.IsVisible(), $"Fail on form no. 6: Label does not get hidden after changing value of textbox even after visibility rule evaluates false");

                // Typing straight into the row's textbox also counts: "admin" makes the label
                // visible and the counter 6, then "hey" hides it and makes the counter 7.
                textToReturnOnMTR.Text = "admin";
                textToReturnOnMTR.AssertUntilTextMatch("admin", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on textboxToRunDataFlow value change");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsVisibleWithWait(), $"Fail on form no. 6: Label does not get visible after changing value of textbox even after visibility rule evaluates true");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(6, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: Number of MTR value change events should be 6 but it is: {numberOfEvents.ValueAsInt}");
                textToReturnOnMTR.Text = "hey";
                textToReturnOnMTR.AssertUntilTextMatch("hey", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on textboxToRunDataFlow value change");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsHiddenWithWait(), $"Fail on form no. 6: Label does not get hidden after changing value of textbox even after visibility rule evaluates false");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(7, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: Number of MTR value change events should be 7 but it is: {numberOfEvents.ValueAsInt}");

                // Each updatePerson click adds a row. The first click gives row 1 the startup text
                // with a hidden label, leaves row 0 at "hey", and moves the counter to 8.
                updatePerson.Click();
                // The spinner wait here is made on the container, not on the page.
                userControlForMixedTest.WaitUntilSpinnerGone();
                SilverTextBox textToReturnOnSecondMTR = userControlForMixedTest.GetComponentByID<SilverTextBox>("70246e4e-b389-41c1-80bc-341e8328cc5b", 1);
                SilverLabel stillContinuingW = userControlForMixedTest.GetComponentByID<SilverLabel>("bd47d6f1-2c1b-4888-802d-9fd493fefd6d", 1);
                textToReturnOnMTR.AssertUntilTextMatch("hey", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on add data event button click");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsHiddenWithWait(), $"Fail on form no. 6: Label does not get hidden after changing value of textbox even after visibility rule evaluates false");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.IsIntValueMatched(8, TimeSpan.FromSeconds(10)),
                    $"Fail on form no. 6: Number of MTR value change events should be 8 but it is: {numberOfEvents.ValueAsInt}");
                textToReturnOnSecondMTR.AssertUntilTextMatch("Rowena", $"Fail on form no. 6: Textbox value on second surface does not matched when repaint MTR via dataflow that triggerd on add data event button click");
                FrameworkUnitTestAssertion.Assert(stillContinuingW.IsHiddenWithWait(), $"Fail on form no. 6: Label does not get hidden after changing value of textbox even after visibility rule evaluates false");
                // Typing "admin" into row 1 must raise the counter to 9, checked by polling the
                // number box text rather than its numeric value.
                textToReturnOnSecondMTR.Text = "admin";
                numberOfEvents.AssertUntilTextMatch("9", $"Fail on form no. 6: Number of MTR value change events does not matched");

                // The second click adds row 2 with the startup text and a hidden label. Row 1
                // keeps "admin" with its label now visible, and the counter is read once and must
                // be 10.
                updatePerson.Click();
                userControlForMixedTest.WaitUntilSpinnerGone();
                SilverTextBox textToReturnOnThirdMTR = userControlForMixedTest.GetComponentByID<SilverTextBox>("70246e4e-b389-41c1-80bc-341e8328cc5b", 2);
                SilverLabel thirdLabelOnMTR = userControlForMixedTest.GetComponentByID<SilverLabel>("bd47d6f1-2c1b-4888-802d-9fd493fefd6d", 2);
                textToReturnOnMTR.AssertUntilTextMatch("hey", $"Fail on form no. 6: Textbox value on user control does not matched when repaint MTR via dataflow that triggerd on add data event button click");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsHiddenWithWait(), $"Fail on form no. 6: Label does not get hidden after changing value of textbox even after visibility rule evaluates false");
                textToReturnOnSecondMTR.AssertUntilTextMatch("admin", $"Fail on form no. 6: Textbox value on second surface does not matched when repaint MTR via dataflow that triggerd on add data event button click");
                FrameworkUnitTestAssertion.Assert(stillContinuingW.IsVisibleWithWait(), $"Fail on form no. 6: Label gets hidden after changing value of textbox even after visibility rule evaluates true");
                textToReturnOnThirdMTR.AssertUntilTextMatch("Rowena", $"Fail on form no. 6: Textbox value on third surface does not matched when repaint MTR via dataflow that triggerd on add data event button click");
                FrameworkUnitTestAssertion.Assert(thirdLabelOnMTR.IsHiddenWithWait(), $"Fail on form no. 6: Label does not get hidden after changing value of textbox even after visibility rule evaluates false");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.ValueAsInt == 10, $"Fail on form no. 6: Number of MTR value change events should be 10 but it is: {numberOfEvents.ValueAsInt}");

                // Setting the page textbox to "admin" updates row 0, so its textbox and label
                // handles are fetched again. Row 0's label must become visible and the counter
                // must read 11.
                textboxToRunDataFlow.Text = "admin";
                userControlForMixedTest.WaitUntilSpinnerGone();
                textToReturnOnMTR = userControlForMixedTest.GetComponentByID<SilverTextBox>("70246e4e-b389-41c1-80bc-341e8328cc5b", 0);
                itIsPossibleW = userControlForMixedTest.GetComponentByID<SilverLabel>("bd47d6f1-2c1b-4888-802d-9fd493fefd6d", 0);
                textToReturnOnMTR.AssertUntilTextMatch("admin", $"Fail on form no. 6: On form load, textbox value on user control does not matched when value coming from dataflow that triggerd on startup");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsVisibleWithWait(), $"Fail on form no. 6: On form load, Label does not disable even after initially visible set as false");
                FrameworkUnitTestAssertion.Assert(numberOfEvents.ValueAsInt == 11,
                    $"Fail on form no. 6: On form load, Number of MTR value change events should be 11 but it is: {numberOfEvents.ValueAsInt}");
                // With runAutoFlow ticked, each updatePerson click adds one to the counter: 11
                // becomes 12, then 13. No row-count check follows these clicks.
                runAutoFlow.SetCheckBoxValue(true);
                updatePerson.Click();
                userControlForMixedTest.WaitUntilSpinnerGone();
                numberOfEvents.AssertUntilTextMatch("12", $"Fail on form no. 8: Number of MTR value change events does not matched");
                updatePerson.Click();
                userControlForMixedTest.WaitUntilSpinnerGone();
                numberOfEvents.AssertUntilTextMatch("13", $"Fail on form no. 8: Number of MTR value change events does not matched");
                // A new page value now reaches two rows: row 0 gets the text as typed, and row 1
                // gets it with "_2" appended. Both labels must be hidden, and the counter must
                // reach 14.
                textboxToRunDataFlow.Text = "decisions";
                userControlForMixedTest.WaitUntilSpinnerGone();
                textToReturnOnMTR.AssertUntilTextMatch("decisions", $"Fail on form no. 6: On form load, textbox value on user control does not matched when value coming from dataflow that triggerd on startup");
                FrameworkUnitTestAssertion.Assert(itIsPossibleW.IsHiddenWithWait(), $"Fail on form no. 6: On form load, Label does not disable even after initially visible set as false");
                
                // Row 1's handles are fetched again before its repainted text and label are
                // checked.
                textToReturnOnSecondMTR = userControlForMixedTest.GetComponentByID<SilverTextBox>("70246e4e-b389-41c1-80bc-341e8328cc5b", 1);
                stillContinuingW = userControlForMixedTest.GetComponentByID<SilverLabel>("bd47d6f1-2c1b-4888-802d-9fd493fefd6d", 1);

                textToReturnOnSecondMTR.AssertUntilTextMatch("decisions_2", $"Fail on form no. 6: On form load, textbox value on user control does not matched when value coming from dataflow that triggerd on startup");
                FrameworkUnitTestAssertion.Assert(stillContinuingW.IsHiddenWithWait(), $"Fail on form no. 6: On form load, Label does not disable even after initially visible set as false");
                numberOfEvents.AssertUntilTextMatch("14", $"Fail on form no. 8: Number of MTR value change events does not matched");

                // yetAnother submits this form, and the flow moves on to the price list form.
                yetAnother.Click();
                page.WaitForFormSubmit();
                #endregion

                #region UserControlListContainer_With_Total
                // The item textbox and price number box sit on the page. Each click on
                // addItemButton adds one container row built from their values, and the total
                // number box sums the prices in the rows.
                UserControlListContainer priceListContainer = page.GetComponentByID<UserControlListContainer>("a3f71cea-b8c9-4b80-95d5-953bb5f0fbc2");
                SilverTextBox itemTextbox = page.GetComponentByID<SilverTextBox>("7ec7a792-5a02-4e7b-b095-aabf252ee462");
                FrameworkUnitTestAssertion.Assert(itemTextbox.IsLoaded, "Fail: SilverTextBox that displayed item value does not load on the form");
                SilverNumberBox priceNumberbox = page.GetComponentByID<SilverNumberBox>("1160d393-31ae-463a-9cfb-7d57b6d3ad4e");
                FrameworkUnitTestAssertion.Assert(priceNumberbox.IsLoaded, "Fail: SilverNumberBox that displayed price value does not load on the form");
                SilverNumberBox totalNumberbox = page.GetComponentByID<SilverNumberBox>("15fdd6b9-0f8d-457b-bc36-60ef7118e735");
                SilverEventButton addItemButton = page.GetComponentByID<SilverEventButton>("5ea29ffa-6c8c-4e1e-840a-63ae174d81cf");
                FrameworkUnitTestAssertion.Assert(addItemButton.IsLoaded, "Fail: SilverEventButton does not load on the form");
                FrameworkUnitTestAssertion.Assert(totalNumberbox.IsLoaded, "Fail: Textbox that displayed total does not load");
                // The total must read 0.00 on load, before any row exists.
                FrameworkUnitTestAssertion.Assert(totalNumberbox.IsDecimalValueMatched(0.00m),
                    $"Fail: Total value should be 0.00 on form load but getting {totalNumberbox.ValueAsDecimal}");

                // First item: "item1" at 12 must give one row and a total of 12.00.
                itemTextbox.Text = "item1";
                priceNumberbox.ValueAsDecimal = 12m;
                addItemButton.Click();
                priceListContainer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(priceListContainer.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"MTR row count does not match, Expected: '1' but Getting: '{priceListContainer.GetAllItems().Count()}'");
                // Row 0's item and price are read here and reused in every later check of this
                // region without being fetched again.
                SilverTextBox firstItemInMTR = priceListContainer.GetComponentByID<SilverTextBox>("2694b0ac-0215-45a5-a5c8-87265715cb87", 0);
                SilverNumberBox firstPriceInMTR = priceListContainer.GetComponentByID<SilverNumberBox>("2c6b17c4-30f4-42f0-a42a-7859aafbc2d1", 0);
                FrameworkUnitTestAssertion.Assert(firstItemInMTR.IsLoaded, "Fail: SilverTextBox as 'firstItemInMTR' not displayed on 1st row");
                FrameworkUnitTestAssertion.Assert(firstPriceInMTR.IsLoaded, "Fail: SilverNumberBox as 'firstPriceInMTR' not displayed on 1st row");
                firstItemInMTR.AssertUntilTextMatch("item1", "First item value in MTR does not match that coming from dataflow from main form");
                FrameworkUnitTestAssertion.Assert(firstPriceInMTR.IsDecimalValueMatched(12.00m),
                    $"Fail: First price value in MTR does not match that coming from dataflow from main form. Expected '12.00' and Actual:{firstPriceInMTR.ValueAsDecimal}");
                FrameworkUnitTestAssertion.Assert(totalNumberbox.IsDecimalValueMatched(12.00m),
                    $"Fail: Total value should be 12.00 but getting {totalNumberbox.ValueAsDecimal}");

                // The second item at 24 adds row 1, and the total becomes 12 + 24 = 36.00, while
                // row 0 keeps its values.
                itemTextbox.Text = "item2";
                priceNumberbox.ValueAsDecimal = 24m;
                addItemButton.Click();
                priceListContainer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(priceListContainer.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)),
                    $"MTR row count does not match, Expected: '2' but Getting: '{priceListContainer.GetAllItems().Count()}'");
                SilverTextBox secondItemInMTR = priceListContainer.GetComponentByID<SilverTextBox>("2694b0ac-0215-45a5-a5c8-87265715cb87", 1);
                SilverNumberBox secondPriceInMTR = priceListContainer.GetComponentByID<SilverNumberBox>("2c6b17c4-30f4-42f0-a42a-7859aafbc2d1", 1);
                FrameworkUnitTestAssertion.Assert(secondItemInMTR.IsLoaded, "Fail: SilverTextBox as 'secondItemInMTR' not displayed on 2nd row");
                FrameworkUnitTestAssertion.Assert(secondPriceInMTR.IsLoaded, "Fail: SilverNumberBox as 'secondPriceInMTR' not displayed on 2nd row");
                firstItemInMTR.AssertUntilTextMatch("item1", "First item value in MTR does not match that coming from dataflow from main form");
                FrameworkUnitTestAssertion.Assert(firstPriceInMTR.IsDecimalValueMatched(12.00m),
                    $"Fail: First price value in MTR does not match that coming from dataflow from main form. Expected '12.00' and Actual:{firstPriceInMTR.ValueAsDecimal}");
                secondItemInMTR.AssertUntilTextMatch("item2", "Second item value in MTR does not match that coming from dataflow from main form");
                FrameworkUnitTestAssertion.Assert(secondPriceInMTR.IsDecimalValueMatched(24.00m),
                    $"Fail: Second price value in MTR does not match that coming from dataflow from main form. Expected '24.00' and Actual:{secondPriceInMTR.ValueAsDecimal}");
                FrameworkUnitTestAssertion.Assert(totalNumberbox.IsDecimalValueMatched(36.00m),
                    $"Fail: Total value should be 36.00 but getting {totalNumberbox.ValueAsDecimal}");

                // Editing a price inside the container also moves the total: row 0 changed from 12
                // to 14 gives 14 + 24 = 38.00.
                firstPriceInMTR.ValueAsDecimal = 14m;
                FrameworkUnitTestAssertion.Assert(firstPriceInMTR.IsDecimalValueMatched(14.00m),
                    $"Fail: First price value in MTR does not match. Expected '14.00' and Actual:{firstPriceInMTR.ValueAsDecimal}");
                FrameworkUnitTestAssertion.Assert(totalNumberbox.IsDecimalValueMatched(38.00m),
                    $"Fail: Total value should be 38.00 but getting {totalNumberbox.ValueAsDecimal}");

                // The third item at 18 adds row 2; row 0 must keep its edited 14 rather than the
                // 12 it was added with.
                itemTextbox.Text = "item3";
                priceNumberbox.ValueAsDecimal = 18m;
                addItemButton.Click();
                priceListContainer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(priceListContainer.MatchRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                    $"MTR row count does not match, Expected: '3' but Getting: '{priceListContainer.GetAllItems().Count()}'");
                SilverTextBox thirdItemInMTR = priceListContainer.GetComponentByID<SilverTextBox>("2694b0ac-0215-45a5-a5c8-87265715cb87", 2);
                SilverNumberBox thirdPriceInMTR = priceListContainer.GetComponentByID<SilverNumberBox>("2c6b17c4-30f4-42f0-a42a-7859aafbc2d1", 2);
                FrameworkUnitTestAssertion.Assert(thirdItemInMTR.IsLoaded, "Fail: SilverTextBox as 'thirdItemInMTR' not displayed on 3rd row");
                FrameworkUnitTestAssertion.Assert(thirdPriceInMTR.IsLoaded, "Fail: SilverNumberBox as 'thirdPriceInMTR' not displayed on 3rd row");
                // Rows 0 and 1 are rechecked after the third add, so a repaint that reset earlier
                // rows would fail here.
                firstItemInMTR.AssertUntilTextMatch("item1", "First item value in MTR does not match that coming from data flow from main form");
                FrameworkUnitTestAssertion.Assert(firstPriceInMTR.IsDecimalValueMatched(14.00m),
                    $"Fail: First price value in MTR does not match that coming from dataflow from main form. Expected '14.00' and Actual:{firstPriceInMTR.ValueAsDecimal}");
                secondItemInMTR.AssertUntilTextMatch("item2", "Second item value in MTR does not match that coming from data flow from main form");
                FrameworkUnitTestAssertion.Assert(secondPriceInMTR.IsDecimalValueMatched(24.00m),
                    $"Fail: Second price value in MTR does not match that coming from dataflow from main form. Expected '24.00' and Actual:{secondPriceInMTR.ValueAsDecimal}");
                thirdItemInMTR.AssertUntilTextMatch("item3", "Third item value in MTR does not match that coming from data flow from main form");
                FrameworkUnitTestAssertion.Assert(thirdPriceInMTR.IsDecimalValueMatched(18.00m),
                    $"Fail: Third price value in MTR does not match that coming from dataflow from main form. Expected '18.00' and Actual:{thirdPriceInMTR.ValueAsDecimal}");
                // The total must read 14 + 24 + 18 = 56.00, the sum of all three rows after the
                // edit.
                FrameworkUnitTestAssertion.Assert(totalNumberbox.IsDecimalValueMatched(56.00m),
                    $"Fail: Total value should be 56.00 but getting {totalNumberbox.ValueAsDecimal}");
                #endregion
            });
        }
    }
}
