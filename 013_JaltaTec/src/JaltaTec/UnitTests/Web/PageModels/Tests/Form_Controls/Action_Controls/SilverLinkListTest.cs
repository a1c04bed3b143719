/*
 * Runs browser UI checks on the link list component: how its items, links and styles render, how
 * it reacts to validation, visibility and enable rules, how key presses trigger actions, and what
 * value it submits. Each NUnit test passes its whole scenario to WebTestRunner.RunTest as a lambda
 * that receives a driver. The lambda builds a RunFlowPage from that driver and an ID, then reaches
 * every list, text box and button through GetComponentByID. Steps must run in the order written.
 * Typed text changes the rules that later asserts wait on, and after each submit or
 * previous-button click the page is waited on before components are looked up again. The class
 * declares no fields, so each test keeps its state in locals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// TestFixture is the NUnit marker that makes the public [Test] methods below discoverable. The
    /// category attribute files the fixture under the two labels passed to it.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverLinkListTest : BaseUnitTest
    {
        /// <summary>
        /// Checks two lists on one form: one with links shown and one without. The test submits
        /// through the first list, then moves back with the previous button and submits through the
        /// second. Each time it first tries Submit with a required text box empty, then fills it
        /// and tries again. Output boxes on the following page must show both the typed text and
        /// the clicked item's label.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest receives the scenario as a lambda and supplies the driver. Nothing in this
            // method creates or releases the driver itself; it only hands it to RunFlowPage.
            WebTestRunner.RunTest(driver =>
            {

                // The string passed alongside the driver selects what RunFlowPage opens. Each test
                // in this class passes a different one, so each starts from its own page rather
                // than from the previous test's state.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "eed2e47a-b25c-11e7-b03b-1c1b0ddcbb2c");
                // WaitForPortalSpinner runs before any component lookup here and in
                // KeyTriggersTest. The other tests look components up straight after constructing
                // the page.
                runFlowPage.WaitForPortalSpinner();

                // Get SilverLinkList with link visible
                var silverLinkListWithLink = runFlowPage.GetComponentByID<SilverLinkList>("2c3f88c4-3a45-4d0d-841a-e8f16515053d").ShowLinks();
                // IsLoaded is asserted before any content check, so a component that is not there
                // fails with this message instead of with an item mismatch further down.
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.IsLoaded, "Fail: Link List with link is not loaded");

                // One array serves as the expected items for both lists on this page, here and
                // again for the linkless list. SequenceEqual compares order as well as content, so
                // a list showing Cancel before Submit would not match it.
                var expected = new string[] { "Submit", "Cancel" };
                // The interpolated message is built before Assert runs, so Items is read even when
                // the check passes. For a list showing Submit and Cancel, the message would end
                // actual - 'Submit,Cancel'.
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.HasItemsWithWait(expected), $"Fail: Items are not populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkListWithLink.Items)}'");
                // All returns true for an empty sequence, so this check fails only when a present
                // link carries a title other than go-to.
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.Links.All(s => s == "go-to"), $"Fail: invalid links title, expected -'go-to', actual - '{string.Join(",", silverLinkListWithLink.Links)}'");
                // Plain string equality is used, so the help text must match
                // WebTestConstants.HelpMessage exactly, including case and whitespace.
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{silverLinkListWithLink.HelpMessage}'");

                // Get SilverLinkList without link visible
                var silverLinkList = runFlowPage.GetComponentByID<SilverLinkList>("953d4261-111e-47b1-948e-fd318601b717");
                // This second list is looked up without ShowLinks, and only its item texts are
                // checked below, not link titles or help text.
                FrameworkUnitTestAssertion.Assert(silverLinkList.IsLoaded, "Fail: Link List not loaded");

                // Items is read with SequenceEqual at once, with no wait, against the same
                // expected array used for the first list.
                FrameworkUnitTestAssertion.Assert(silverLinkList.Items.SequenceEqual(expected), $"Fail: Items are populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkList.Items)}'");


                // Get SilverTextBox1
                var silverTextBox1 = runFlowPage.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                // This is the required field the next steps depend on. It must still be empty when
                // Submit is first selected.
                FrameworkUnitTestAssertion.Assert(silverTextBox1.IsLoaded, "Fail: TextBox1 not loaded");

                //Validation test - TextBox is required perform an outcome without the TextBox as empty to check required validation and check validation is shown
                silverLinkListWithLink.SelectItem("Submit");
                // The first Submit happens while the text box is still empty, so the flow is
                // expected to raise the required message named here instead of moving on. That
                // failed attempt is what gives the later successful submit its meaning.
                silverLinkListWithLink.HasFatalValidation("'TextBox' must be specified");
                silverTextBox1.HasFatalValidations();
                // Filling the box after the failed attempt and selecting Submit again is the path
                // that lets the form go through. The value admin is what the output box must show
                // afterwards.
                silverTextBox1.Text = "admin";
                silverLinkListWithLink.SelectItem("Submit");
                // The wait sits between the selection and the next lookup, so the output
                // components are searched for only after the submit has been waited on.
                runFlowPage.WaitForFormSubmit();

                // Get SilverTextBox1
                var outputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a76de661-ec32-422b-951a-c5dac5d5dff1");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: OutputTextBox not loaded");
                // The output box must show exactly the admin typed into TextBox1 before the second
                // Submit.
                FrameworkUnitTestAssertion.Assert(outputTextBox.Text == "admin", $"Fail: Incorrect value submitted, output textbox expected value - 'admin' actual value - {outputTextBox.Text}");

                // Get SilverTextBox2
                var linkValueTextBox = runFlowPage.GetComponentByID<SilverTextBox>("14ce7538-54e5-461b-8f1f-b504ff8a1d57");
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.IsLoaded, "Fail: LinkValueTextBox not loaded");
                // The link value box must hold the label of the clicked item, here Submit. This
                // shows the chosen item reached the flow as well as the typed text.
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.Text == "Submit", $"Fail: Incorrect value submitted, link value textbox expected value - 'Submit' actual value - {linkValueTextBox.Text}");

                var silverPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("892a877c-0e68-460f-8dd1-08617d4b3e1d");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: SilverPreviousButton not loaded");
                // Clicking previous and waiting returns to a form holding TextBox2 and the second
                // list, which the rest of this test exercises.
                silverPreviousButton.Click();
                runFlowPage.WaitForFormSubmit();

                // Get SilverTextBox2
                var silverTextBox2 = runFlowPage.GetComponentByID<SilverTextBox>("e407a1cc-fb46-4b0f-8355-20755646f743");
                FrameworkUnitTestAssertion.Assert(silverTextBox2.IsLoaded, "Fail: TextBox2 not loaded");

                // The list is looked up again by the same ID after the navigation instead of
                // reusing the object from before the submit, so the checks below act on the list
                // as it is rendered now.
                silverLinkList = runFlowPage.GetComponentByID<SilverLinkList>("953d4261-111e-47b1-948e-fd318601b717");
                FrameworkUnitTestAssertion.Assert(silverLinkList.IsLoaded, "Fail: Link List not loaded");

                //Validation test - TextBox is required perform an outcome without the TextBox as empty to check required validation and check validation is shown
                silverLinkList.SelectItem("Submit");
                // Same pattern as the first list: Submit is selected while TextBox2 is still
                // empty, so the required message must appear first.
                silverLinkList.HasFatalValidation("'TextBox' must be specified");
                silverLinkList.HasFatalValidations();

                // admin-2 differs from the first run's admin, so the output check below can tell
                // this submit apart from the earlier one.
                silverTextBox2.Text = "admin-2";
                silverLinkList.SelectItem("Submit");
                runFlowPage.WaitForFormSubmit();

                // Get SilverTextBox1
                outputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a76de661-ec32-422b-951a-c5dac5d5dff1");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: OutputTextBox not loaded");
                // Expecting admin-2 rather than admin proves the output box reflects this second
                // submit and not a value left from the first.
                FrameworkUnitTestAssertion.Assert(outputTextBox.Text == "admin-2", $"Fail: Incorrect value submitted, output textbox expected value - 'admin-2' actual value - {outputTextBox.Text}");

                // Get SilverTextBox2
                linkValueTextBox = runFlowPage.GetComponentByID<SilverTextBox>("14ce7538-54e5-461b-8f1f-b504ff8a1d57");
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.IsLoaded, "Fail: LinkValueTextBox not loaded");
                // The expected label is Submit again, because the item selected on the second list
                // has the same text as on the first.
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.Text == "Submit", $"Fail: Incorrect value submitted, link value textbox expected value - 'Submit' actual value - {linkValueTextBox.Text}");

            });
        }

        /// <summary>
        /// Checks four lists whose items come from different sources; the messages name them flow
        /// simple, flow complex, data flow simple and data flow complex. It verifies their items,
        /// link titles, classes and a label style. It then selects one item from each in turn and
        /// reads the chosen label back from the link value box, going back with the previous button
        /// between selections.
        /// </summary>
        [Test]
        public void ConsumerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "180ed6d4-b33c-11e7-b03c-1c1b0ddcbb2c");

                // Get link SilverLinkList from  fromFlowSimpleType
                var silverLinkListFlowSimple = runFlowPage.GetComponentByID<SilverLinkList>("3627ed88-23db-4707-a446-a83cb68acc77").ShowLinks();
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowSimple.IsLoaded, "Fail: SilverLinkList as 'fromFlowSimpleType' not loaded");

                // expected is declared once and reassigned for each list, so every assert compares
                // against the most recent assignment above it.
                string[] expected = {"Ali Baba", "Expedia"};
                // These items are read at once with SequenceEqual, unlike the two data flow lists
                // further down, which go through HasItemsWithWait.
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowSimple.Items.SequenceEqual(expected), $"Fail: Items are not populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkListFlowSimple.Items)}'");
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowSimple.Links.All(s => s == "go-to"), $"Fail: invalid links title, expected -'go-to', actual - '{string.Join(",", silverLinkListFlowSimple.Links)}'");

                // Check if the applied css classes are showing correctly:
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowSimple.ListItemHasClass("linklist-list"), $"SilverLinkList Item - 'linklist-list' class is not applied");
                // Three separate checks cover the list item, the item link and the item label.
                // Each passes a single class name to the component's own helper.
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowSimple.ItemLinkHasClass( "linklist-button"), $"SilverLinkList Link - 'linklist-button' not applied correctly");
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowSimple.ItemLabelHasClass("linklist-label"), $"SilverLinkList Text - 'linklist-label' class is not applied");

                // Get link SilverLinkList from fromFlowComplexType
                var silverLinkListFlowComplex = runFlowPage.GetComponentByID<SilverLinkList>("179607e0-7538-45f6-942a-32c034ccb8ae");
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowComplex.IsLoaded, "Fail: SilverLinkList as 'fromFlowComplexType' not loaded");
                expected = new string[] {"Hawk Eye", "Hulk"};
                // The complex list is fetched without ShowLinks, so only its item texts and a
                // label style are checked here, not link titles.
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowComplex.Items.SequenceEqual(expected), $"Fail: Items are not populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkListFlowComplex.Items)}'");
                // Check label style
                silverLinkListFlowComplex.AssertItemLabelStyle("text-decoration", "underline", "SilverLinkList Label - Text Decoration is not applied correctly");
                
                // Get data flow SilverLinkList
                var silverLinkListDataFlowSimple = runFlowPage.GetComponentByID<SilverLinkList>("eee92dcd-1f04-47a8-9312-a21fbac45b5e").ShowLinks();
                // The comment and message mark this list as filled by a data flow, which is why
                // its items are checked with HasItemsWithWait rather than by reading Items
                // directly.
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.IsLoaded, "Fail: SilverLinkList as 'fromDataFlowSimpleType' not loaded");

                expected = new string [] {"EBay", "Amazon"};
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.HasItemsWithWait(expected), $"Fail: Items are not populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkListDataFlowSimple.Items)}'");
                // Once the items are present, WaitUntilAllValidationsGone must return true: a list
                // filled by a data flow at start-up is expected to show no validation messages.
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.WaitUntilAllValidationsGone(), $"Fail: Data flow with simple type link list showing validation when items are populated using data flow and triggered at start up.");
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.Links.All(s => s == "go-to"), $"Fail: invalid links title, expected -'go-to', actual - '{string.Join(",", silverLinkListDataFlowSimple.Links)}'");

                // Check if the applied css classes are showing correctly:
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.ListItemHasClass("linklist-list"), $"SilverLinkList Item - 'linklist-list' class is not applied");
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.ItemLinkHasClass("linklist-button"), $"SilverLinkList Link - 'linklist-button' not applied correctly");
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.ItemLabelHasClass("linklist-label"), $"SilverLinkList Text - 'linklist-label' class is not applied");


                // Get link SilverLinkList from fromDataFlowComplexType
                var silverLinkListDataFlowComplex = runFlowPage.GetComponentByID<SilverLinkList>("609b3437-8c8d-4a18-a81c-d29c8cbe9fbb");
                // At this point the data flow complex list is only checked for load. Its items are
                // asserted only after the event button below is clicked.
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowComplex.IsLoaded, "Fail: SilverLinkList as 'fromDataFlowComplexType' not loaded");

                var silverEventButton = runFlowPage.GetComponentByID<SilverEventButton>("30b750d3-725d-4fb1-8274-d43b50c080d1");
                // The event button is checked for load before it is clicked, so a missing button
                // fails with its own message rather than as an empty list.
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsLoaded, "Fail: SilverEventButton is not loaded");

                //Running event button so that SilverLinkList bound to data flow will get populated and can test label css also
                silverEventButton.Click();
                
                // The click just above is what fills this list, so the items are awaited rather
                // than read, and they must come in the order Thor then Black Widow.
                expected = new string[] { "Thor", "Black Widow" };
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowComplex.HasItemsWithWait(expected), $"Fail: Items are not populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkListDataFlowComplex.Items)}'");
                // Check label style
                silverLinkListDataFlowComplex.AssertItemLabelStyle("font-weight", "700", "SilverLinkList Label - Text Decoration is not applied correctly");

                // Trigger the 'outcome'

                silverLinkListFlowSimple.SelectItem("Expedia");
                // Selecting Expedia on the flow simple list triggers a submit. The wait must
                // finish before the link value box is looked up on the next page.
                runFlowPage.WaitForFormSubmit();
                
                var linkValueTextBox = runFlowPage.GetComponentByID<SilverTextBox>("14ce7538-54e5-461b-8f1f-b504ff8a1d57");
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.IsLoaded, $"Fail: SilverTextBox as 'linkValueTextBox' not loaded");
                // The link value box must hold Expedia, the label of the item just clicked.
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.Text == "Expedia", $"Fail: Incorrect value submitted, link value textbox expected value - 'Expedia' actual value - {linkValueTextBox.Text}");
                
                var silverPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("892a877c-0e68-460f-8dd1-08617d4b3e1d");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: SilverPreviousButton not loaded");
                // Each previous click plus wait returns to the page with the four lists so that
                // the next list can be tried. The button is fetched again by the same ID every
                // time.
                silverPreviousButton.Click();
                runFlowPage.WaitForFormSubmit();

                // Assert flow complex type SilverLinkList 
                silverLinkListFlowComplex = runFlowPage.GetComponentByID<SilverLinkList>("179607e0-7538-45f6-942a-32c034ccb8ae");
                // This list is fetched again after navigating back, for the same reason as the
                // re-lookups in BasicTest.
                FrameworkUnitTestAssertion.Assert(silverLinkListFlowComplex.IsLoaded, "Fail: SilverLinkList as 'fromFlowComplexType' not loaded");

                silverLinkListFlowComplex.SelectItem("Hulk");
                linkValueTextBox = runFlowPage.GetComponentByID<SilverTextBox>("14ce7538-54e5-461b-8f1f-b504ff8a1d57");
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.IsLoaded, "Fail: SilverTextBox as 'linkValueTextBox' not loaded");
                // Hulk is the second item of the complex list, and its label is what the link
                // value box must read after the selection.
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.Text == "Hulk", $"Fail: Incorrect value submitted, link value textbox expected value - 'Hulk' actual value - {linkValueTextBox.Text}");
                
                silverPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("892a877c-0e68-460f-8dd1-08617d4b3e1d"); 
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: SilverPreviousButton not loaded");

                silverPreviousButton.Click();
                // Going back once more reaches the data flow simple list for its own selection.
                runFlowPage.WaitForFormSubmit();

                // Assert data flow simple SilverLinkList 
                silverLinkListDataFlowSimple = runFlowPage.GetComponentByID<SilverLinkList>("eee92dcd-1f04-47a8-9312-a21fbac45b5e").ShowLinks();
                // ShowLinks is applied again on the new object, just as on the first lookup of
                // this list.
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.IsLoaded, "Fail: SilverLinkList as 'fromDataFlowSimpleType' not loaded");

                expected = new string [] {"EBay", "Amazon"};
                // The data flow items are awaited again after the return, rather than assumed
                // present from the first visit.
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowSimple.HasItemsWithWait(expected), $"Fail: Items are not populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkListDataFlowSimple.Items)}'");

                silverLinkListDataFlowSimple.SelectItem("EBay");
                linkValueTextBox = runFlowPage.GetComponentByID<SilverTextBox>("14ce7538-54e5-461b-8f1f-b504ff8a1d57");
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.IsLoaded, $"Fail: SilverTextBox as 'linkValueTextBox' not loaded");
                // EBay, the first item of this list, must now be the value in the link value box.
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.Text == "EBay", $"Fail: Incorrect value submitted, link value textbox expected value - 'EBay' actual value - {linkValueTextBox.Text}");
                
                silverPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("892a877c-0e68-460f-8dd1-08617d4b3e1d");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: SilverPreviousButton not loaded");
                silverPreviousButton.Click();
                runFlowPage.WaitForFormSubmit();

                // Assert data flow complex SilverLinkList
                silverLinkListDataFlowComplex = runFlowPage.GetComponentByID<SilverLinkList>("609b3437-8c8d-4a18-a81c-d29c8cbe9fbb");
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowComplex.IsLoaded, "Fail: SilverLinkList as 'fromDataFlowComplexType' not loaded");

                silverEventButton = runFlowPage.GetComponentByID<SilverEventButton>("30b750d3-725d-4fb1-8274-d43b50c080d1");
                // The event button is clicked again after returning, because the comments mark the
                // data flow complex list as filled by that click. The earlier click happened
                // before the navigation away.
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsLoaded, "Fail: SilverEventButton not loaded");

                //Running event button so that SilverLinkList bound to data flow will get populated
                silverEventButton.Click();

                expected = new string[] { "Thor", "Black Widow" };
                // The same pair, in the same order, must appear after this second click as after
                // the first.
                FrameworkUnitTestAssertion.Assert(silverLinkListDataFlowComplex.HasItemsWithWait(expected), $"Fail: Items are not populated correctly, expected - '{string.Join(",", expected)}', actual - '{string.Join(",", silverLinkListDataFlowComplex.Items)}'");

                silverLinkListDataFlowComplex.SelectItem("Thor");
                linkValueTextBox = runFlowPage.GetComponentByID<SilverTextBox>("14ce7538-54e5-461b-8f1f-b504ff8a1d57");
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.IsLoaded, $"Fail: SilverTextBox as 'linkValueTextBox' not loaded");
                // Thor, the first item of the data flow complex list, must reach the link value
                // box.
                FrameworkUnitTestAssertion.Assert(linkValueTextBox.Text == "Thor", $"Fail: Incorrect value submitted, link value textbox expected value - 'Thor' actual value - {linkValueTextBox.Text}");

                silverPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("892a877c-0e68-460f-8dd1-08617d4b3e1d"); 
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, "Fail: SilverPreviousButton not loaded");

                silverPreviousButton.Click();
                // This last previous click and wait leave the flow back on the list page when the
                // test ends.
                runFlowPage.WaitForFormSubmit();

            });
        }

        /// <summary>
        /// Toggles two text boxes and checks that four lists follow visibility and enable rules.
        /// Lists 1 and 2 start hidden and appear only while the first box reads show. Lists 3 and 4
        /// start disabled and become enabled only while the second box reads enable.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "eed2e477-b25c-11e7-b03b-1c1b0ddcbb2c");

                var visibilitySLL1 = runFlowPage.GetComponentByID<SilverLinkList>("690dddfd-392a-49c5-a18d-ff66a81bc477");
                var visibilitySLL2 = runFlowPage.GetComponentByID<SilverLinkList>("be32b982-b92e-497e-a0b9-142be2694f96");
                var visibilitySLL3 = runFlowPage.GetComponentByID<SilverLinkList>("e1d96148-f854-4880-bdd2-9fdbe70c5756");
                var visibilitySLL4 = runFlowPage.GetComponentByID<SilverLinkList>("08ec7dd8-fcca-42be-b35a-028e3a38be16");

                var visibilityTextBox1 = runFlowPage.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                // The four lists and two boxes are fetched once here and reused through every
                // toggle below.
                var visibilityTextBox2 = runFlowPage.GetComponentByID<SilverTextBox>("0a4ddc48-a432-4e81-8513-48f248b33be5");


                //Verify that the drop downs are hidden When one of the visibility forms in correct state
                FrameworkUnitTestAssertion.Assert(visibilitySLL1.IsHiddenWithWait(), "Fail: Drop down is visible when initially visible is set to false from form.");
                // The messages mark lists 1 and 3 as set from the form and lists 2 and 4 as set
                // from the flow, so each rule source is tested for both hiding and disabling.
                FrameworkUnitTestAssertion.Assert(visibilitySLL2.IsHiddenWithWait(), "Fail: Drop down is visible when initially visible is set to false from flow.");
                FrameworkUnitTestAssertion.Assert(visibilitySLL3.IsDisabledWithWait(), "Fail: Drop down is enable when initially disable is set to false from form.");
                FrameworkUnitTestAssertion.Assert(visibilitySLL4.IsDisabledWithWait(), "Fail: Drop down is enable when initially disable is set to false from flow.");

                //Verify that the drop down are now visible when one of the visibility form changed to correct state
                visibilityTextBox1.Text = "show";
                // Typing show into the first box must make lists 1 and 2 visible. The WithWait
                // checks are used because the state changes only after the text does.
                FrameworkUnitTestAssertion.Assert(visibilitySLL1.IsVisibleWithWait(), "Fail: Visibility rule not working, drop down button 1 should be visible.");
                FrameworkUnitTestAssertion.Assert(visibilitySLL2.IsVisibleWithWait(), "Fail: Visibility rule not working, drop down button 2 should be visible.");

                //Verify that the drop down are now hidden when one of the visibility form changed to different state
                visibilityTextBox1.Text = "hide";
                // Changing the text to hide must hide both lists again, showing the rule is
                // re-applied on each change and not only once at start.
                FrameworkUnitTestAssertion.Assert(visibilitySLL1.IsHiddenWithWait(), "Fail: Visibility rule not working, drop down button 1 should be hidden.");
                FrameworkUnitTestAssertion.Assert(visibilitySLL2.IsHiddenWithWait(), "Fail: Visibility rule not working, drop down button 2 should be hidden.");

                //Verify that the drop down are now enabled when one of the visibility form changed to correct state
                visibilityTextBox2.Text = "enable";
                // The second box drives only lists 3 and 4: enable must enable both.
                FrameworkUnitTestAssertion.Assert(visibilitySLL3.IsEnabledWithWait(), "Fail: Visibility rule not working, drop down button 3 should be enabled.");
                FrameworkUnitTestAssertion.Assert(visibilitySLL4.IsEnabledWithWait(), "Fail: Visibility rule not working, drop down button 4 should be enabled.");

                //Verify that the drop down are now disabled when one of the visibility form changed to different state
                visibilityTextBox2.Text = "disable";
                // disable must return both lists to the disabled state they started in.
                FrameworkUnitTestAssertion.Assert(visibilitySLL3.IsDisabledWithWait(), "Fail: Visibility rule not working, drop down button 3 should be disabled.");
                FrameworkUnitTestAssertion.Assert(visibilitySLL4.IsDisabledWithWait(), "Fail: Visibility rule not working, drop down button 4 should be disabled.");
            });
        }

        /// <summary>
        /// Checks validation on two lists. On load, a custom rule message and a red container
        /// background must show; both must clear when the rule's input box reads admin. Submit must
        /// then stop on a required text box until it is filled. On the next page, an outcome button
        /// must raise the same rule message on a second list, and it must clear when its watched
        /// box reads admin.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "eed2e489-b25c-11e7-b03b-1c1b0ddcbb2c");

                // Get validation SilverLinkList
                var validationSilverLinkList = runFlowPage.GetComponentByID<SilverLinkList>("f6111071-b4b1-4044-bdd4-c8972d3620cf").ShowLinks();
                FrameworkUnitTestAssertion.Assert(validationSilverLinkList.IsLoaded, "Fail: SilverLinkList not loaded");

                // Get SilverTextBox0
                var silverTextBox0 = runFlowPage.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                FrameworkUnitTestAssertion.Assert(silverTextBox0.IsLoaded, "Fail: SilverTextBox not loaded");

                // Get SilverTextBox1
                var silverTextBox1 = runFlowPage.GetComponentByID<SilverTextBox>("d8390862-6dcc-4e11-8918-963b3b35d87d");
                FrameworkUnitTestAssertion.Assert(silverTextBox1.IsLoaded, "Fail: SilverTextBox as 'validationRuleInputTextBox' not loaded");

                //Run Test for the validation rule: 'If the value of this text box is admin, then what I type is invalid'
                var expected = new string[] { "Textbox should contain admin." };
                // expected holds the single message the custom rule shows on load, before anything
                // is typed. It is reused later to check the second list on the next page.
                FrameworkUnitTestAssertion.Assert(validationSilverLinkList.GetAllFatalValidations().SequenceEqual(expected), $"Fail: Validation rule on form load not working, expected validation - 'Textbox should contain admin.', actual validation - '{string.Join(",", validationSilverLinkList.GetAllFatalValidations())}'");

                // Check if the validation style is applied on the silver link list, this is done as SilverLinkList has a border style that can be used to indicate invalid something which is completely different from texboxes and list boxes 
                validationSilverLinkList.AssertContainerStyle("background-color", "rgba(255, 0, 0, 1)", "Custom Validation style as background color is not displayed. ");

                // Change the text to make the Validation is gone
                silverTextBox1.Text = "admin";
                // Typing admin into the rule's input box satisfies its condition, so
                // WaitUntilAllValidationsGone must return true before the container background is
                // checked again.
                FrameworkUnitTestAssertion.Assert(validationSilverLinkList.WaitUntilAllValidationsGone(), $"Validation rule: Validations must go away when condition is satisfied, expected - No Validations");
                // Check if the validation style is removed as the validation is gone, this is done as SilverLinkList has a border style that can be used to indicate invalid something which is completely different from texboxes and list boxes 
                validationSilverLinkList.AssertContainerStyle("background-color", "rgba(255, 255, 255, 1)", "Custom Validation style as background color is stii visible on list ,even after validation gone from the list. ");

                //Validation test - TextBox is required perform an outcome without the TextBox as empty to check required validation and check validation is shown
                validationSilverLinkList.SelectItem("Submit");
                var expectedTexBox = new[] { "'TextBox' must be specified" };
                // With the custom rule satisfied, Submit still fails, now on the required text
                // box. So the only message expected is the required one.
                FrameworkUnitTestAssertion.Assert(validationSilverLinkList.GetAllFatalValidations().SequenceEqual(expectedTexBox), $"Fail: Required validation not working, expected validation - 'TextBox' must be specified, actual validation - '{string.Join(",", validationSilverLinkList.GetAllFatalValidations())}'");
                // A C# assignment evaluates to the value assigned, so this line both fills the
                // text box and sets expectedValue to Test123 for the output check.
                string expectedValue = silverTextBox0.Text = "Test123";
                validationSilverLinkList.SelectItem("Submit");
                runFlowPage.WaitForFormSubmit();


                // Get SilverTextBox1
                var outputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a76de661-ec32-422b-951a-c5dac5d5dff1");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: SilverTextBox as 'outputTextBox' not loaded");
                // The output box must equal expectedValue, which is Test123 from the chained
                // assignment above.
                FrameworkUnitTestAssertion.Assert(outputTextBox.Text == expectedValue, $"Incorrect output textbox value, expected - {expectedValue}, actual - {outputTextBox.Text}");

                // Get SilverTextBox2
                var silverTextBox2 = runFlowPage.GetComponentByID<SilverTextBox>("14ce7538-54e5-461b-8f1f-b504ff8a1d57");
                FrameworkUnitTestAssertion.Assert(silverTextBox2.IsLoaded, "Fail: SilverTextBox as 'linkValueTextBox' not loaded");
                const string SubmitString = "Submit";
                // The link value box must read Submit, the label of the item selected on the
                // previous page.
                FrameworkUnitTestAssertion.Assert(silverTextBox2.Text == SubmitString, $"Fail: Incorrect value submitted, link value textbox expected value - '{SubmitString}' actual value - {silverTextBox2.Text}");

                // Get outcome SilverButton
                var silverButton = runFlowPage.GetComponentByID<SilverButton>("2c57d909-2c66-455e-9b59-4d9597517b66");
                // This outcome button is clicked while the text box is still empty, to test that
                // the rule fires on an outcome as well as on load.
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: SilverButton not loaded");

                // Get validation SilverLinkList
                var validationSilverLinkList1 = runFlowPage.GetComponentByID<SilverLinkList>("8cfbe61f-6d67-4664-9a73-3a1527a2f6f6");
                // This is the second validation list, and the one the outcome click below must
                // mark with the rule's message.
                FrameworkUnitTestAssertion.Assert(validationSilverLinkList1.IsLoaded, "Fail: SilverLinkList not loaded");

                //Validation test - Run outcome with empty textbox, then assert all validation of silver_link_list 1 should be same as silver_link_list 0
                silverButton.Click();

                //After making api call into .net  it wait for response in this case there should be wait for validation to come before assertion
                FrameworkUnitTestAssertion.Assert(validationSilverLinkList1.GetAllFatalValidations().SequenceEqual(expected), $"Fail: Validation rule on all outcome not working, expected validation - 'Textbox should contain admin.', actual validation - '{string.Join(",", validationSilverLinkList1.GetAllFatalValidations())}'");

                // Setting this box, which read Submit a moment ago, to admin satisfies the same
                // rule. The second list's validations must then clear.
                silverTextBox2.Text = "admin";
                FrameworkUnitTestAssertion.Assert(validationSilverLinkList1.WaitUntilAllValidationsGone(), $"Validation rule: Validations must go away when condition is satisfied, expected - No Validations");
            });
        }

        /// <summary>
        /// Sends the keys 1 to 4 to one list, each bound to an item with a different trigger, and
        /// checks the effect of each in turn. Focus must move to the text box, a validation message
        /// must appear, the box must get admin, and a submit must carry admin to the output box.
        /// The order matters: each key acts on the page state left by the ones before it.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "eed2e48c-b25c-11e7-b03b-1c1b0ddcbb2c");
                runFlowPage.WaitForPortalSpinner();

                var silverLinkList = runFlowPage.GetComponentByID<SilverLinkList>("4c242a9e-f357-4e2d-b99e-675bee9e9f64");
                FrameworkUnitTestAssertion.Assert(silverLinkList.IsLoaded, "Fail: SilverLinkList not loaded");

                var textBox = runFlowPage.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: SilverTextBox as 'textBox' not loaded");

                //Test key trigger - 'Go to control'
                silverLinkList.SendKey("1"); //This item is set to go to control on click
                // After key 1, IsActiveWithWait must report that the text box holds focus.
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), $"Go to Control trigger not working, expected - textbox should get focus.");

                //Test Key trigger - 'Validate'
                silverLinkList.SendKey("2"); //This item sets validation on textBox and applies required
                var expected = new[] { "Textbox should contain admin" };
                // Key 2 must raise exactly this one message on the text box. SequenceEqual
                // compares exact strings, so it must match character for character, including the
                // absence of a final period.
                FrameworkUnitTestAssertion.Assert(textBox.GetAllFatalValidations().SequenceEqual(expected), $"Validation rule trigger not working, expected validation on textbox - " + $"{string.Join(",", expected)}, actual validation - {string.Join(",", textBox.GetAllFatalValidations())}");


                //Test Key trigger - 'Trigger action'
                silverLinkList.SendKey("3"); //This item sets textbox to 'admin' in the data value flow assigned to control on click
                // The failure text is interpolated when this call is made, before
                // AssertUntilTextMatch starts, so it reports the value read at call time.
                textBox.AssertUntilTextMatch("admin", $"Data flow trigger not working, expected textbox value - 'admin', actual value - {textBox.Text}");

                //Test key trigger - 'Run Submit'
                silverLinkList.SendKey("4"); //This item sets textbox to 'admin' - run submit
                // Key 4's item submits, so the form submit is waited on before the output box is
                // looked up on the next page.
                runFlowPage.WaitForFormSubmit();

                var output = runFlowPage.GetComponentByID<SilverTextBox>("a76de661-ec32-422b-951a-c5dac5d5dff1");
                FrameworkUnitTestAssertion.Assert(output.IsLoaded, "Fail: SilverTextBox as 'outputTextBox' not loaded");
                // The output box must reach admin, the value the comment on key 4 says its item
                // sets before the submit.
                output.AssertUntilTextMatch("admin", $"Key trigger for 'Trigger action' not working, output expected textbox value - 'admin', actual value - {output.Text}");

            });
        }

        /// <summary>
        /// Checks two lists on one page. One has font and border settings, and its label and
        /// container styles must match the CSS values below. The other carries custom classes,
        /// colors, a transparent background and no border.
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "eed2e48f-b25c-11e7-b03b-1c1b0ddcbb2c");

                // Get SilverLinkList with custom css classes
                var silverLinkListWithLink = runFlowPage.GetComponentByID<SilverLinkList>("44882353-83d4-4c23-ae53-06feca3c6751");
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.IsLoaded, "Fail: SilverLinkList as 'customCssClassBtn' not loaded");

                // Get SilverLinkList with font style
                var silverLinkList = runFlowPage.GetComponentByID<SilverLinkList>("948947ef-7aba-43f9-b138-7c298f7386cf");
                // This list carries the font and border settings; the other list fetched above
                // carries the custom classes.
                FrameworkUnitTestAssertion.Assert(silverLinkList.IsLoaded, "Fail: SilverLinkList as 'fontStyleBtn' not loaded");

                // Check label style
                silverLinkList.AssertItemLabelStyle("font-family", "Trebuchet MS", "SilverLinkList Label - Font family is not applied correctly");
                // Values are written the way browsers report CSS values: sizes in px, colors as
                // rgba with alpha 1 for opaque, and weight as the number 700.
                silverLinkList.AssertItemLabelStyle("font-size", "15px", "SilverLinkList Label - Font size is not applied correctly");
                silverLinkList.AssertItemLabelStyle("color", "rgba(255, 102, 102, 1)", "SilverLinkList - Font color is not applied correctly");
                silverLinkList.AssertItemLabelStyle("font-style", "italic", "SilverLinkList Label - Font style is not applied correctly");
                silverLinkList.AssertItemLabelStyle("font-weight", "700", "SilverLinkListLabel - Font weight is not applied correctly");
                silverLinkList.AssertItemLabelStyle("text-decoration", "underline","SilverLinkList Label - Text Decoration is not applied correctly");


                // Check container style
                silverLinkList.AssertContainerStyle("background-color", "rgba(255, 255, 255, 1)", "SilverLinkList Label - Incorrect background on container");
                // Each side of the border is asserted on its own property, because color, style
                // and width are separate per-side properties in CSS.
                silverLinkList.AssertContainerStyle("border-top-color", "rgba(160, 172, 183, 1)", "SilverLinkList Label - border-top-color background on container");
                silverLinkList.AssertContainerStyle("border-right-color", "rgba(160, 172, 183, 1)", "SilverLinkList Label - border-right-color on container");
                silverLinkList.AssertContainerStyle("border-bottom-color", "rgba(160, 172, 183, 1)", "SilverLinkList Label - border-bottom-color on container");
                silverLinkList.AssertContainerStyle("border-left-color", "rgba(160, 172, 183, 1)", "SilverLinkList Label - border-left-color on container");

                silverLinkList.AssertContainerStyle("border-top-style", "solid", "SilverLinkList Label - border-top-style background on container");
                silverLinkList.AssertContainerStyle("border-right-style", "solid", "SilverLinkList Label - border-right-style on container");
                silverLinkList.AssertContainerStyle("border-bottom-style", "solid", "SilverLinkList Label - border-bottom-style on container");
                silverLinkList.AssertContainerStyle("border-left-style", "solid", "SilverLinkList Label - border-left-style on container");

                // The widths must all be 2px, completing the color, style and width triple for
                // each of the four sides.
                silverLinkList.AssertContainerStyle("border-top-width", "2px", "SilverLinkList Label - border-top-color background on container");
                silverLinkList.AssertContainerStyle("border-right-width", "2px", "SilverLinkList Label - border-right-color on container");
                silverLinkList.AssertContainerStyle("border-bottom-width", "2px", "SilverLinkList Label - border-bottom-color on container");
                silverLinkList.AssertContainerStyle("border-left-width", "2px", "SilverLinkList Label - border-left-width on container");

                // Check if the applied css classes are showing correctly:
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.ListItemHasClass("linklist-list"), $"SilverLinkList Item - 'linklist-list' class is not applied");
                // These class checks use the list with custom classes, not the one styled above.
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.ItemLinkHasClass("linklist-button"), $"SilverLinkList Link - 'linklist-button' not applied correctly");
                FrameworkUnitTestAssertion.Assert(silverLinkListWithLink.ItemLabelHasClass("linklist-label"), $"SilverLinkList Text - 'linklist-label' class is not applied");


                // Check color, background and border color for SilverLinkList control

                //Assert Item
                string suffix = "SilverLinkList Label - {0}";
                // suffix is a format template with {0}, so this yields the message SilverLinkList
                // Label - background is not applied correctly.
                string expectedError = string.Format(suffix, "background is not applied correctly");
                string error = string.Format(suffix, "color is not applied correctly");
                // error goes with the label color and expectedError with the label background,
                // below.
                silverLinkListWithLink.AssertItemLabelStyle("color", "rgba(255, 0, 0, 1)", error);
                silverLinkListWithLink.AssertItemLabelStyle("background-color", "rgba(251, 245, 193, 1)", expectedError);

                //Assert Link
                suffix = "SilverLinkList Link - {0}";
                expectedError = string.Format(suffix, "color is not applied correctly");
                // The link's color is checked separately from the label's and differs from it, so
                // the two elements can be told apart.
                silverLinkListWithLink.AssertItemLinkStyle("color", "rgba(165, 42, 42, 1)", expectedError);

                // Just to test if item css is taking is check for item
                suffix = "SilverLinkList Label - {0}";
                expectedError = string.Format(suffix, "background is not applied correctly");
                // This checks the item element itself rather than its label, with a background
                // different from the label's.
                silverLinkListWithLink.AssertItemStyle("background-color", "rgba(255, 228, 196, 1)", expectedError);


                // Check if the transparent color comes for transparent background 
                silverLinkListWithLink.AssertContainerStyle("background-color", "rgba(255, 255, 255, 0)", "SilverLinkList Background property as Transparent not working");

                //Check no border for no border property
                suffix = "SilverLinkList - Border property as No Border not working. Getting {0} width.";
                // An rgba alpha of 0, checked just above, is how a transparent background is
                // reported. Here the template yields, for the top side, SilverLinkList - Border
                // property as No Border not working. Getting top width. Each side must report 0px.
                silverLinkListWithLink.AssertContainerStyle("border-top-width", "0px", string.Format(suffix, "top"));
                silverLinkListWithLink.AssertContainerStyle("border-right-width", "0px", string.Format(suffix, "right"));
                silverLinkListWithLink.AssertContainerStyle("border-bottom-width", "0px", string.Format(suffix, "bottom"));
                silverLinkListWithLink.AssertContainerStyle("border-left-width", "0px", string.Format(suffix, "left"));

            });
        }
    }
}
