/*
 * Drives one run-flow page through three phases and checks eight multi-select dropdowns and eight
 * combo boxes after each phase. The method looks up every control once by its fixed ID and asserts
 * that it has loaded. It then reuses those same objects, so every later check reads the live state
 * of the same page. The phases are: two selections (B and C) at startup; zero selections after
 * eventButton is clicked; and B and C again after the link is clicked. Every phase also clicks
 * eventButton2, waits for the spinner, and then checks the combos' list contents, so the
 * statements must keep this order.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    using System;

    using TorveNor.Utilities.FrameworkUnitTests;

    using NUnit.Framework;

    using JaltaTec.UnitTests.Web.PageModels.Controls;

    public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
    {
        /// <summary>
        /// Expects runFlowPage to already show the flow under test, because nothing in this method
        /// navigates or loads it. The caller must open the page first and pass it in. The
        /// multi-selects are checked for their startup state before any click, so no other test
        /// step may touch this page between loading it and calling this method.
        /// </summary>
        private void SelectedItemViaDataFlow(RunFlowPage runFlowPage)
        {
            // The type argument of GetComponentByID picks the wrapper that the rest of the method
            // uses for this control. The IsLoaded assertion right after it means a control that is
            // missing is reported here, by its description, before any count or click is tried on
            // it. The same lookup-then-assert pattern repeats for all nineteen controls below.
            SilverMultiSelectDropdown multiSelect1 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("636554af-3c69-4bbc-bb4d-3f9b9350c8c2");
            FrameworkUnitTestAssertion.Assert(
                multiSelect1.IsLoaded,
                "Fail: 'First Multi-Select Drop Down' withs ListInputSource as Static with required outcome as true is not loaded on form.");

            // According to the failure messages, the odd-numbered multi-selects use a Required
            // outcome and the even-numbered ones use an Optional outcome. Multi-selects one and
            // two share the Static list source, so this pair varies only the outcome setting.
            SilverMultiSelectDropdown multiSelect2 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("3531cec7-250c-45c7-94ef-789968d066b3");
            FrameworkUnitTestAssertion.Assert(
                multiSelect2.IsLoaded,
                "Fail: 'Second Multi-Select Drop Down' with ListInputSource as Static with optional outcome as true is not loaded on form.");

            // Multi-selects three through six all use the DataName source. The later messages
            // split them further: three and four take their list from the flow designer, and five
            // and six receive it through the data flow.
            SilverMultiSelectDropdown multiSelect3 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("2787e59c-6ae9-4ed0-92e7-95816864ce7f");
            FrameworkUnitTestAssertion.Assert(
                multiSelect3.IsLoaded,
                "Fail: 'Third Multi-Select Drop Down' with ListInputSource as DataName with required outcome as true is not loaded on form.");

            // This is the Optional partner of multi-select three. Both are checked with identical
            // expectations in every phase, so a failure in only one of them points at the outcome
            // setting rather than at the list source.
            SilverMultiSelectDropdown multiSelect4 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("ac834ce0-7837-4913-9f1e-34cfc354ff61");
            FrameworkUnitTestAssertion.Assert(
                multiSelect4.IsLoaded,
                "Fail: 'Fourth Multi-Select Drop Down' with ListInputSource as DataName with optional outcome as true is not loaded on form.");

            // This multi-select's list arrives via the data flow rather than from the designer.
            // Its expected selections are still B and C at startup, just like the Static ones.
            SilverMultiSelectDropdown multiSelect5 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("e52180db-7fb7-4da8-96bd-353b3628277c");
            FrameworkUnitTestAssertion.Assert(
                multiSelect5.IsLoaded,
                "Fail: 'Fifth Multi-Select Drop Down' with ListInputSource as DataName with required outcome as true is not loaded on form.");

            // This is the Optional counterpart of multi-select five. It has the same
            // DataName-via-DF source, and its expected counts are the same in all three phases.
            SilverMultiSelectDropdown multiSelect6 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("a8496cd8-673d-48f7-ac67-2eb3d232d5f2");
            FrameworkUnitTestAssertion.Assert(
                multiSelect6.IsLoaded,
                "Fail: 'Sixth Multi-Select Drop Down' with ListInputSource as DataName with optional outcome as true is not loaded on form.");

            // Multi-selects seven and eight use the Flow list source and close out the three
            // source kinds that the test covers.
            SilverMultiSelectDropdown multiSelect7 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("bfd0a294-17dd-4723-84b2-1745cb3e2254");
            FrameworkUnitTestAssertion.Assert(
                multiSelect7.IsLoaded,
                "Fail: 'Seventh Multi-Select Drop Down' with ListInputSource as Flow with required outcome as true is not loaded on form.");

            // This is the last multi-select, with the Flow source and an Optional outcome. Its
            // numbering matches dropDownEight, which the messages later pair with it.
            SilverMultiSelectDropdown multiSelect8 = runFlowPage.GetComponentByID<SilverMultiSelectDropdown>("11d7fda4-196d-492e-9e9c-e9a2f86f4328");
            FrameworkUnitTestAssertion.Assert(
                multiSelect8.IsLoaded,
                "Fail: 'Eight Multi-Select Drop Down' with ListInputSource as Flow with optional outcome as true is not loaded on form.");

            // The failure messages pair combo N with multi-select N; each combo is expected to
            // list what its multi-select currently has selected. No combo list is asserted until
            // eventButton2 has been clicked and the spinner has cleared, so these objects are only
            // checked for loading here.
            SilverCombo dropDownOne = runFlowPage.GetComponentByID<SilverCombo>("3274ea06-56cb-4d27-b9b4-36e4977b51be");
            FrameworkUnitTestAssertion.Assert(
                dropDownOne.IsLoaded,
                "Fail: 'First DropDown' is not loaded on form");

            // This is the combo the messages pair with multi-select two. Its list is checked
            // against the same expected items as combo one in every phase.
            SilverCombo dropDownTwo = runFlowPage.GetComponentByID<SilverCombo>("4c802448-ddeb-43ec-9ebf-beac38402d00");
            FrameworkUnitTestAssertion.Assert(
                dropDownTwo.IsLoaded,
                "Fail: 'Second DropDown' is not loaded on form");

            // Paired by the messages with multi-select three (the designer-level DataName list).
            SilverCombo dropDownThree = runFlowPage.GetComponentByID<SilverCombo>("a6959731-58ce-42c1-83b3-dd8f43afbdb7");
            FrameworkUnitTestAssertion.Assert(
                dropDownThree.IsLoaded,
                "Fail: 'Third DropDown' is not loaded on form");

            // Paired by the messages with multi-select four.
            SilverCombo dropDownFour = runFlowPage.GetComponentByID<SilverCombo>("1bb2f3be-bc55-4538-a655-55539cf630f3");
            FrameworkUnitTestAssertion.Assert(
                dropDownFour.IsLoaded,
                "Fail: 'Fourth DropDown' is not loaded on form");

            // Paired by the messages with multi-select five, whose list source is provided through
            // the data flow.
            SilverCombo dropDownFive = runFlowPage.GetComponentByID<SilverCombo>("b31378ba-26e8-4c79-a043-91748f3f6b4b");
            FrameworkUnitTestAssertion.Assert(
                dropDownFive.IsLoaded,
                "Fail: 'Fifth DropDown' is not loaded on form");

            // Paired by the messages with multi-select six.
            SilverCombo dropDownSix = runFlowPage.GetComponentByID<SilverCombo>("2ee0b42e-9339-4040-b1fd-0dd1a3b3494c");
            FrameworkUnitTestAssertion.Assert(
                dropDownSix.IsLoaded,
                "Fail: 'Sixth DropDown' is not loaded on form");
            
            // Paired by the messages with multi-select seven (Flow source, Required outcome).
            SilverCombo dropDownSeven = runFlowPage.GetComponentByID<SilverCombo>("541159ca-c6f5-40f7-9682-c261f4b37baf");
            FrameworkUnitTestAssertion.Assert(
                dropDownSeven.IsLoaded,
                "Fail: 'Seventh DropDown' is not loaded on form");

            // This is the last combo, paired by the messages with multi-select eight. Like the
            // others, it is only checked for loading until the first eventButton2 click.
            SilverCombo dropDownEight = runFlowPage.GetComponentByID<SilverCombo>("5e8c60b5-3007-4441-9aae-5ed083f94025");
            FrameworkUnitTestAssertion.Assert(
                dropDownEight.IsLoaded,
                "Fail: 'Eight DropDown' is not loaded on form");

            // eventButton is clicked once, between the first and second phases. Right after it,
            // all eight multi-selects are expected to report zero selections.
            SilverEventButton eventButton = runFlowPage.GetComponentByID<SilverEventButton>("c4295853-c9b5-4f3c-84eb-ec1104220fdb");
            FrameworkUnitTestAssertion.Assert(
                eventButton.IsLoaded,
                "Fail: Event button is not loaded on form");

            // eventButton2 is clicked three times, once per phase, always right before the combo
            // assertions and followed by a spinner wait. The combo checks that follow each click
            // depend on it having run.
            SilverEventButton eventButton2 = runFlowPage.GetComponentByID<SilverEventButton>("8c4428e2-b8ba-4a2b-af2c-a4c903a92a58");
            FrameworkUnitTestAssertion.Assert(
                eventButton2.IsLoaded,
                "Fail: Event button is not loaded on form");

            // eventLinkButton is clicked once, before the third phase. After it, the test expects
            // every multi-select to hold B and C again, the same state it expected at startup.
            SilverEventHyperlink eventLinkButton = runFlowPage.GetComponentByID<SilverEventHyperlink>("c184ca45-a41f-48a4-a95e-93aa2d70cb57");
            FrameworkUnitTestAssertion.Assert(
                eventLinkButton.IsLoaded,
                "Fail: Event link button is not loaded on form");

            // Checking selected value via data flow trigger at startup

            multiSelect1.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown1 ListInputSource is Static with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // The count assertion on the line above takes a 10-second timeout; this membership
            // check reads the control immediately after it. Together they pin down the selection:
            // if B and C are both selected and the count is 2, the set is exactly {B, C}, with
            // nothing extra selected.
            FrameworkUnitTestAssertion.Assert(
                multiSelect1.IsItemsSelected("B", "C"),
                "Fail: DropDown1 selected value does not match when DF trigger at startup and MulitSelectDropDown1 ListInputSource is Static with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // This repeats the count-then-membership pair for the Static/Optional multi-select.
            // The same two values, B and C, are expected whatever the outcome setting.
            multiSelect2.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown2 ListInputSource is Static with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect2.IsItemsSelected("B", "C"),
                "Fail: DropDown2 selected value does not match when DF trigger at startup and MulitSelectDropDown2 ListInputSource is Static with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // The count for the designer-level DataName multi-select is given its own 10-second
            // timeout. A slow control therefore delays only its own check and does not shorten the
            // time the others get.
            multiSelect3.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect3.IsItemsSelected("B", "C"),
                "Fail: DropDown3 selected value does not match when DF trigger at startup and MulitSelectDropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the same startup check for multi-select four. The expected count 2 matches
            // the two names passed to IsItemsSelected on the next line.
            multiSelect4.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect4.IsItemsSelected("B", "C"),
                "Fail: DropDown4 selected value does not match when DF trigger at startup and MulitSelectDropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the startup check for the first multi-select whose list comes via the data
            // flow. The expectations are unchanged from the Static and designer-sourced controls.
            multiSelect5.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect5.IsItemsSelected("B", "C"),
                "Fail: DropDown5 selected value does not match when DF trigger at startup and MulitSelectDropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the startup count for multi-select six. If the 10-second wait ends without
            // reaching 2, the message passed here names this control and its source.
            multiSelect6.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect6.IsItemsSelected("B", "C"),
                "Fail: DropDown6 selected value does not match when DF trigger at startup and MulitSelectDropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the startup check for the Flow-sourced, Required multi-select.
            multiSelect7.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown7 ListInputSource is Flow with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect7.IsItemsSelected("B", "C"),
                "Fail: DropDown7 selected value does not match when DF trigger at startup and MulitSelectDropDown7 ListInputSource is Flow with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the last startup check. After this line, all eight multi-selects have been
            // confirmed to hold exactly B and C before any button is clicked.
            multiSelect8.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger at startup and MulitSelectDropDown8 ListInputSource is Flow with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect8.IsItemsSelected("B", "C"),
                "Fail: DropDown8 selected value does not match when DF trigger at startup and MulitSelectDropDown8 ListInputSource is Flow with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // This click starts the first combo phase. Every combo assertion below comes after it,
            // so they see the page as it is after this click rather than the startup state.
            eventButton2.Click();
            // The wait runs before any combo is read. The combo checks below then have their own
            // timeouts only for the item count, not for the click's processing.
            runFlowPage.WaitUntilSpinnerGone();

            // Check Combo Box 
            FrameworkUnitTestAssertion.Assert(
                dropDownOne.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown1 list does not have expected number of items, when it gets selected value from MultiSelectDropDown1 when MultiSelectDropDown has ListInputSource as Static, Required Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownOne.TotalItemsInList}'.");

            // This runs after the count wait on the line above has passed for 2 items. Asking
            // IsInList for B and C then ties the two list entries to those names: count 2 with
            // both present means the list holds exactly B and C.
            FrameworkUnitTestAssertion.Assert(
                dropDownOne.IsInList("B", "C"),
                "Fail: DropDown 1 value does not match, when it gets selected value from MultiSelectDropDown1 when MultiSelectDropDown has ListInputSource as Static, Required Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // The click comes after the count and membership reads. The assertion below then
            // expects the list to end up not open, and the next combo is examined only after this
            // one has been checked closed.
            dropDownOne.Click();
            // IsListOpen is given the argument 5 and negated, so this passes only when the call
            // reports the list as not open.
            FrameworkUnitTestAssertion.Assert(
                !dropDownOne.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // The interpolated actual count in the message is read from TotalItemsInList while the
            // argument list is built. That happens each time this line runs, after the waiting
            // call has returned and before Assert sees the result, whether or not the check fails.
            FrameworkUnitTestAssertion.Assert(
                dropDownTwo.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown2 list does not have expected number of items, when it gets selected value from MultiSelectDropDown2 when MultiSelectDropDown has ListInputSource as Static, Optional Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownTwo.TotalItemsInList}'.");

            // This is the membership check for combo two. Together with the count 2 just
            // confirmed, it expects the list to be exactly B and C, mirroring multi-select two's
            // selection.
            FrameworkUnitTestAssertion.Assert(
                dropDownTwo.IsInList("B", "C"),
                "Fail: DropDown 2 value does not match, when it gets selected value from MultiSelectDropDown2 when MultiSelectDropDown has ListInputSource as Static, Optional Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // Clicking combo two, then checking it is not open, follows the same pattern as combo
            // one. This keeps combo two's list from staying open while combo three is read.
            dropDownTwo.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownTwo.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // The count wait for combo three uses the same 2 items and 10-second timeout as the
            // Static pair. The list source of the paired multi-select does not change the expected
            // combo content.
            FrameworkUnitTestAssertion.Assert(
                dropDownThree.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown3 list does not have expected number of items, when it gets selected value from MultiSelectDropDown3 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownThree.TotalItemsInList}'.");

            // This membership check for combo three expects B and C, the values its paired
            // multi-select was confirmed to hold at startup.
            FrameworkUnitTestAssertion.Assert(
                dropDownThree.IsInList("B", "C"),
                "Fail: DropDown 3 value does not match, when it gets selected value from MultiSelectDropDown3 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // This click-and-closed check for combo three happens before combo four is queried.
            dropDownThree.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownThree.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo four, paired with the designer-level DataName,
            // Optional multi-select.
            FrameworkUnitTestAssertion.Assert(
                dropDownFour.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown4 list does not have expected number of items, when it gets selected value from MultiSelectDropDown4 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownFour.TotalItemsInList}'.");

            // This is combo four's membership check, with B and C expected as before.
            FrameworkUnitTestAssertion.Assert(
                dropDownFour.IsInList("B", "C"),
                "Fail: DropDown 4 value does not match, when it gets selected value from MultiSelectDropDown4 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // This click and the not-open assertion below finish combo four.
            dropDownFour.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownFour.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo five. Its paired multi-select gets its list through
            // the data flow, but the expected combo count is still 2.
            FrameworkUnitTestAssertion.Assert(
                dropDownFive.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown5 list does not have expected number of items, when it gets selected value from MultiSelectDropDown5 when MultiSelectDropDown has ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownFive.TotalItemsInList}'.");

            // This is combo five's membership check for B and C.
            FrameworkUnitTestAssertion.Assert(
                dropDownFive.IsInList("B", "C"),
                "Fail: DropDown 5 value does not match, when it gets selected value from MultiSelectDropDown5 when MultiSelectDropDown has ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // This click and closed check finish combo five before combo six is read.
            dropDownFive.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownFive.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo six, with 2 items within 10 seconds.
            FrameworkUnitTestAssertion.Assert(
                dropDownSix.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown6 list does not have expected number of items, when it gets selected value from MultiSelectDropDown6 when MultiSelectDropDown has ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownSix.TotalItemsInList}'.");

            // This is combo six's membership check, expecting B and C.
            FrameworkUnitTestAssertion.Assert(
                dropDownSix.IsInList("B", "C"),
                "Fail: DropDown 6 value does not match, when it gets selected value from MultiSelectDropDown6 when MultiSelectDropDown has ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // This click and closed check finish combo six.
            dropDownSix.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownSix.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo seven, paired with the Flow-sourced, Required
            // multi-select.
            FrameworkUnitTestAssertion.Assert(
                dropDownSeven.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown7 list does not have expected number of items, when it gets selected value from MultiSelectDropDown7 when MultiSelectDropDown has ListInputSource as Flow, Required Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownSeven.TotalItemsInList}'.");

            // This is combo seven's membership check.
            FrameworkUnitTestAssertion.Assert(
                dropDownSeven.IsInList("B", "C"),
                "Fail: DropDown 7 value does not match, when it gets selected value from MultiSelectDropDown7 when MultiSelectDropDown has ListInputSource as Flow, Required Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // This click and closed check finish combo seven.
            dropDownSeven.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownSeven.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for the last combo in the first phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownEight.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown8 list does not have expected number of items, when it gets selected value from MultiSelectDropDown8 when MultiSelectDropDown has ListInputSource as Flow, Optional Outcome Scenario as True and selected value via DF. Expected item count: '2' and Actual item count: '{dropDownEight.TotalItemsInList}'.");

            // This is combo eight's membership check. Once it passes, all eight combos have been
            // confirmed to list exactly B and C.
            FrameworkUnitTestAssertion.Assert(
                dropDownEight.IsInList("B", "C"),
                "Fail: DropDown 8 value does not match, when it gets selected value from MultiSelectDropDown8 when MultiSelectDropDown has ListInputSource as Flow, Optional Outcome Scenario as True and selected value via DF. Expected item on list: 'B and C'.");

            // This is the last click and closed check of the first phase. After it, every combo
            // has been left not open before eventButton is clicked.
            dropDownEight.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownEight.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // Now, lets set selected value to Null and assert results

            eventButton.Click();
            // No spinner wait follows the eventButton click on the line above. The 10-second
            // timeout given to each count assertion is the only wait between that click and these
            // checks. Expecting 0 needs no membership check, because a count of 0 already means
            // nothing is selected.
            multiSelect1.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown1 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown1 ListInputSource is Static with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This expects zero selections for the Static, Optional multi-select after the same
            // click. It runs only after multi-select one has reached 0 or its own timeout has run
            // out.
            multiSelect2.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown2 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown2 ListInputSource is Static with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This is the zero-count check for the designer-level DataName, Required multi-select.
            multiSelect3.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown3 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This is the zero-count check for the designer-level DataName, Optional multi-select.
            multiSelect4.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown4 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This is the zero-count check for the first multi-select whose list arrives via the
            // data flow.
            multiSelect5.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown5 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This is the zero-count check for multi-select six.
            multiSelect6.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown6 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This is the zero-count check for the Flow-sourced, Required multi-select.
            multiSelect7.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown7 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown7 ListInputSource is Flow with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This is the last zero-count check. The combo phase that follows expects the combos
            // to mirror these empty selections.
            multiSelect8.AssertSelectedItemCount(0, "Fail: MultiSelectDropDown8 selected value count does not match when trying to set selected value as Null via DF. Here MultiSelectDropDown8 ListInputSource is Flow with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));

            // This is the second eventButton2 click. It comes after all eight multi-selects have
            // been confirmed empty, so the combo checks below run against those empty selections.
            eventButton2.Click();
            // As in the first phase, the spinner wait separates the click from the first combo
            // read.
            runFlowPage.WaitUntilSpinnerGone();

            // Check Combo Box  
            FrameworkUnitTestAssertion.Assert(
                dropDownOne.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown 1 list item count does not match, when it gets selected value from MultiSelectDropDown1 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as Static, Required Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownOne.TotalItemsInList}'.");

            // In this phase, no IsInList call follows the count, since a wait for 0 items leaves
            // no names to look up. The combo goes straight to the click-and-closed check.
            dropDownOne.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownOne.IsListOpen(5),
                "Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo two with 0 expected. Its interpolated actual count
            // is read after the wait returns, as with every other count message.
            FrameworkUnitTestAssertion.Assert(
                dropDownTwo.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: 2 list item count does not match, when it gets selected value from MultiSelectDropDown2 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as Static, Optional Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownTwo.TotalItemsInList}'.");

            // This clicks combo two and expects it not open even though its list was expected to
            // be empty.
            dropDownTwo.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownTwo.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the empty-list wait for combo three, paired with the designer-level
            // DataName, Required multi-select.
            FrameworkUnitTestAssertion.Assert(
                dropDownThree.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown 3 list item count does not match, when it gets selected value from MultiSelectDropDown3 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownThree.TotalItemsInList}'.");

            // This click and closed check for combo three comes before combo four is read.
            dropDownThree.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownThree.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the empty-list wait for combo four.
            FrameworkUnitTestAssertion.Assert(
                dropDownFour.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown 4 list item count does not match, when it gets selected value from MultiSelectDropDown4 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownFour.TotalItemsInList}'.");

            // This click and closed check finish combo four.
            dropDownFour.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownFour.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the empty-list wait for combo five, paired with the multi-select whose list
            // comes via the data flow.
            FrameworkUnitTestAssertion.Assert(
                dropDownFive.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: 5 list item count does not match, when it gets selected value from MultiSelectDropDown5 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownFive.TotalItemsInList}'.");

            // This click and closed check finish combo five.
            dropDownFive.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownFive.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the empty-list wait for combo six.
            FrameworkUnitTestAssertion.Assert(
                dropDownSix.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown 6 list item count does not match, when it gets selected value from MultiSelectDropDown6 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownSix.TotalItemsInList}'.");

            // This click and closed check finish combo six.
            dropDownSix.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownSix.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the empty-list wait for combo seven, paired with the Flow-sourced, Required
            // multi-select.
            FrameworkUnitTestAssertion.Assert(
                dropDownSeven.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown 7 list item count does not match, when it gets selected value from MultiSelectDropDown7 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as Flow, Required Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownSeven.TotalItemsInList}'.");

            // This click and closed check finish combo seven.
            dropDownSeven.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownSeven.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the empty-list wait for the last combo. It expects 0 items within 10
            // seconds, the same as combos one to seven.
            FrameworkUnitTestAssertion.Assert(
                dropDownEight.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown 8 list item count does not match, when it gets selected value from MultiSelectDropDown8 when MultiSelectDropDown selected value gets Null via DF, ListInputSource as Flow, Optional Outcome Scenario as True. Expected item count on list: '0' and actual: '{dropDownEight.TotalItemsInList}'.");

            // This is the last click and closed check of the empty phase, so every combo ends this
            // phase not open before the link is clicked.
            dropDownEight.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownEight.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This link click starts the third phase. Its expectations (2 selections, B and C) are
            // the same as at startup, so this phase shows that the state after the link click
            // matches the startup state.
            eventLinkButton.Click();
            // Unlike the eventButton click, this one is followed by a spinner wait before the
            // multi-selects are read. Each count assertion below still carries its own 10-second
            // timeout.
            runFlowPage.WaitUntilSpinnerGone();

            // Check selected value via event button
            multiSelect1.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown1 ListInputSource is Static with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            // This is the same count-then-membership pair as at startup, with the startup phase's
            // values and timeout. A count of 2 with B and C both selected again means exactly {B,
            // C}.
            FrameworkUnitTestAssertion.Assert(
                multiSelect1.IsItemsSelected("B", "C"),
                "Fail: DropDown1 selected value does not match when DF trigger by Event button and MulitSelectDropDown1 ListInputSource is Static with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // Multi-select two is again expected to hold B and C after the link click, matching
            // its startup state.
            multiSelect2.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown2 ListInputSource is Static with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect2.IsItemsSelected("B", "C"),
                "Fail: DropDown2 selected value does not match when DF trigger by Event button and MulitSelectDropDown2 ListInputSource is Static with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the third-phase check for the designer-level DataName, Required
            // multi-select.
            multiSelect3.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect3.IsItemsSelected("B", "C"),
                "Fail: DropDown3 selected value does not match when DF trigger by Event button and MulitSelectDropDown3 ListInputSource is DataName (List value provided at flow designer level) with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the third-phase check for multi-select four, with count 2 then B and C.
            multiSelect4.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect4.IsItemsSelected("B", "C"),
                "Fail: DropDown4 selected value does not match when DF trigger by Event button and MulitSelectDropDown4 ListInputSource is DataName (List value provided at flow designer level) with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the third-phase check for the first DF-sourced multi-select.
            multiSelect5.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect5.IsItemsSelected("B", "C"),
                "Fail: DropDown5 selected value does not match when DF trigger by Event button and MulitSelectDropDown5 ListInputSource is DataName (List value provided via DF) with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the third-phase check for multi-select six.
            multiSelect6.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect6.IsItemsSelected("B", "C"),
                "Fail: DropDown6 selected value does not match when DF trigger by Event button and MulitSelectDropDown6 ListInputSource is DataName (List value provided via DF) with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the third-phase check for the Flow-sourced, Required multi-select.
            multiSelect7.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown7 ListInputSource is Flow with Required Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect7.IsItemsSelected("B", "C"),
                "Fail: DropDown7 selected value does not match when DF trigger by Event button and MulitSelectDropDown7 ListInputSource is Flow with Required Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the last multi-select check. After it passes, all eight again hold exactly B
            // and C.
            multiSelect8.AssertSelectedItemCount(2, "Selected item count does not match where DF trigger by Event button and MulitSelectDropDown8 ListInputSource is Flow with Optional Outcome Scenario as true", TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(
                multiSelect8.IsItemsSelected("B", "C"),
                "Fail: DropDown8 selected value does not match when DF trigger by Event button and MulitSelectDropDown8 ListInputSource is Flow with Optional Outcome Scenario as true. Expected value: 'B and C'.");

            // This is the third eventButton2 click. The combo checks below compare against the
            // selections just restored, not the empty ones from the previous phase.
            eventButton2.Click();
            // The spinner wait keeps the click and the first combo read in the same order as the
            // earlier phases.
            runFlowPage.WaitUntilSpinnerGone();

            // Check Combo Box 
            FrameworkUnitTestAssertion.Assert(
                dropDownOne.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown1 list does not have expected number of items, when it gets selected value from MultiSelectDropDown1 when MultiSelectDropDown has ListInputSource as Static, Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownOne.TotalItemsInList}'.");

            // This is combo one's membership check after the count of 2 has been reached. It
            // expects the same B and C as in the first phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownOne.IsInList("B", "C"),
                "Fail: DropDown 1 value does not match, when it gets selected value from MultiSelectDropDown1 when MultiSelectDropDown has ListInputSource as Static, Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This click and closed check for combo one is repeated in this phase, so the close
            // behaviour is checked once per phase.
            dropDownOne.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownOne.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo two in the third phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownTwo.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown2 list does not have expected number of items, when it gets selected value from MultiSelectDropDown2 when MultiSelectDropDown has ListInputSource as Static, Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownTwo.TotalItemsInList}'.");

            // This is combo two's membership check, expecting B and C.
            FrameworkUnitTestAssertion.Assert(
                dropDownTwo.IsInList("B", "C"),
                "Fail: DropDown 2 value does not match, when it gets selected value from MultiSelectDropDown2 when MultiSelectDropDown has ListInputSource as Static, Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This click and closed check finish combo two.
            dropDownTwo.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownTwo.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo three in the third phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownThree.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown3 list does not have expected number of items, when it gets selected value from MultiSelectDropDown3 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownThree.TotalItemsInList}'.");

            // This is combo three's membership check.
            FrameworkUnitTestAssertion.Assert(
                dropDownThree.IsInList("B", "C"),
                "Fail: DropDown 3 value does not match, when it gets selected value from MultiSelectDropDown3 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This click and closed check finish combo three.
            dropDownThree.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownThree.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo four in the third phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownFour.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown4 list does not have expected number of items, when it gets selected value from MultiSelectDropDown4 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownFour.TotalItemsInList}'.");

            // This is combo four's membership check.
            FrameworkUnitTestAssertion.Assert(
                dropDownFour.IsInList("B", "C"),
                "Fail: DropDown 4 value does not match, when it gets selected value from MultiSelectDropDown4 when MultiSelectDropDown has ListInputSource as DataName(List value provided from flow designer level), Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This click and closed check finish combo four.
            dropDownFour.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownFour.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo five in the third phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownFive.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown5 list does not have expected number of items, when it gets selected value from DropDown5 when MultiSelectDropDown5 has ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownFive.TotalItemsInList}'.");

            // This is combo five's membership check.
            FrameworkUnitTestAssertion.Assert(
                dropDownFive.IsInList("B", "C"),
                "Fail: DropDown 5 value does not match, when it gets selected value from MultiSelectDropDown5 when MultiSelectDropDown has ListInputSource as DataName(List value provided via DF), Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This click and closed check finish combo five.
            dropDownFive.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownFive.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo six in the third phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownSix.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown6 list does not have expected number of items, when it gets selected value from MultiSelectDropDown6 when MultiSelectDropDown has ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownSix.TotalItemsInList}'.");

            // This is combo six's membership check.
            FrameworkUnitTestAssertion.Assert(
                dropDownSix.IsInList("B", "C"),
                "Fail: DropDown 6 value does not match, when it gets selected value from MultiSelectDropDown6 when MultiSelectDropDown has ListInputSource as DataName(List value provided via DF), Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This click and closed check finish combo six.
            dropDownSix.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownSix.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for combo seven in the third phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownSeven.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown7 list does not have expected number of items, when it gets selected value from MultiSelectDropDown7 when MultiSelectDropDown has ListInputSource as Flow, Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownSeven.TotalItemsInList}'.");

            // This is combo seven's membership check.
            FrameworkUnitTestAssertion.Assert(
                dropDownSeven.IsInList("B", "C"),
                "Fail: DropDown 7 value does not match, when it gets selected value from MultiSelectDropDown7 when MultiSelectDropDown has ListInputSource as Flow, Required Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This click and closed check finish combo seven.
            dropDownSeven.Click();
            FrameworkUnitTestAssertion.Assert(
                !dropDownSeven.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");

            // This is the count wait for the last combo in the third phase.
            FrameworkUnitTestAssertion.Assert(
                dropDownEight.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: DropDown8 list does not have expected number of items, when it gets selected value from MultiSelectDropDown8 when MultiSelectDropDown has ListInputSource as Flow, Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item count: '2' and Actual item count: '{dropDownEight.TotalItemsInList}'.");

            // This is combo eight's membership check. Once it passes, every combo again lists
            // exactly B and C.
            FrameworkUnitTestAssertion.Assert(
                dropDownEight.IsInList("B", "C"),
                "Fail: DropDown 8 value does not match, when it gets selected value from MultiSelectDropDown8 when MultiSelectDropDown has ListInputSource as Flow, Optional Outcome Scenario as True and selected value via DF which is triggered by event button click event. Expected item on list: 'B and C'.");

            // This is the final click of the method. No state is reset afterwards, so the page is
            // left with B and C selected and all combos checked not open.
            dropDownEight.Click();
            // This is the last assertion. The method returns right after it, and nothing here
            // closes or resets runFlowPage.
            FrameworkUnitTestAssertion.Assert(
                !dropDownEight.IsListOpen(5),
                $"Fail: Combo box list does not get closed when clicked on the drop down arrow when list was open");
        }
    }
}
