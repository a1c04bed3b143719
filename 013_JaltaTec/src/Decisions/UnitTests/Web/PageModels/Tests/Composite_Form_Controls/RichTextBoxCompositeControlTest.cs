/*
 * Drives rich text box controls on rendered forms through Selenium and asserts how they display
 * values, react to events and carry their data forward. Each NUnit test passes a lambda to
 * WebTestRunner.RunTest, which supplies the driver. Inside, the test builds a RunFlowPage for one
 * id, waits for the portal spinner, and looks up components by id through GetComponentByID,
 * asserting IsLoaded on most of them. It then alternates user actions (Text, Tabout, SetFocus,
 * Clear, AppendText, Click) with waiting assertions. Each test creates its own page object and
 * component handles, and within a test the order of steps matters, because many checks read a
 * value first and only then fire the event that should change it.
 */
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using System;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// Places the fixture under the framework's category label next to the NUnit TestFixture
    /// marker; no setup or teardown is defined in this class, so any shared preparation can only
    /// come from BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class RichTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the initial display from four value sources, then submits and checks that each
        /// value is mapped onto the following form. Typing into the first box is the only change,
        /// so the second form should show 'Veltrano' there and the original values everywhere else.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The whole test body is the lambda; the driver it receives is the only way the code
            // reaches the browser.
            WebTestRunner.RunTest(driver =>
            {
                // Every test begins the same way: it constructs the page for its own id, then
                // waits for the portal spinner so that no component lookup runs before that wait
                // returns.
                var runFlowPage = new RunFlowPage(driver, "fce7b3a8-4097-11eb-9d00-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                var simpleRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("702dece0-8453-47cb-a78c-e566a595dabc");
                var staticValueRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("fbce31b3-f905-4368-84bf-40d58469ad65");
                // The two DF-suffixed boxes receive HTML input, yet their expected text below has
                // no tags. It is a heading line and three items joined by \r\n, so the comparison
                // is against visible text, not markup.
                var mergeHTMLTextDF = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("96028995-4cae-418a-82da-e99c2285d363");
                var htmlTextDF = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("865679d2-6b00-41c1-a9e0-f5daa13a4b91");
                var getValueButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                // Load assertions come before any text checks, so a missing control fails with a
                // message that names it rather than failing later inside a text comparison.
                FrameworkUnitTestAssertion.Assert(simpleRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'SimpleRichTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(staticValueRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'StaticValueRichTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(mergeHTMLTextDF.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'MergeHTMLText' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(htmlTextDF.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'HTMLText' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(getValueButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                // AssertUntilTextMatch takes the expected string, a numeric limit and a failure
                // message. A limit of 5 is used for values present at load; larger limits appear
                // elsewhere in the file after actions that start rule or flow work.
                simpleRichTextBox.AssertUntilTextMatch("Wave", 5, "On SimpleRichTextBox control simple value provided via flow designer level does not displayed");
                staticValueRichTextBox.AssertUntilTextMatch("Wave", 5, "On StaticValueRichTextBox control value provided on from form designer level via Static Input property does not work");
                mergeHTMLTextDF.AssertUntilTextMatch("An Unordered HTML List\r\nCoffee\r\nTea\r\nMilk", 5, "On MergeHTMLText control value provided from the flow designer level as MergeHTMLText is not shown");
                htmlTextDF.AssertUntilTextMatch("An Unordered HTML List\r\nCoffee\r\nTea\r\nMilk", 5, "On HTMLText control value provided from the flow designer level as simple HTML is not shown");

                // Tabout moves focus out of the box before the button is clicked, so the click
                // happens with the edit already finished and an exit already fired.
                simpleRichTextBox.Text = "Veltrano";
                simpleRichTextBox.Tabout();
                getValueButton.Click();
                // After WaitForFormSubmit returns, none of the handles from the first form are
                // reused; every component is looked up again.
                runFlowPage.WaitForFormSubmit();
                // On the second form the simple box is found under a different id, while the other
                // three boxes and the button keep the ids they had on the first form.
                simpleRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("622a94a2-6a3f-4fc1-be6f-5499813cd132");
                FrameworkUnitTestAssertion.Assert(simpleRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'SimpleRichTextBox' is not loaded on the form");
                staticValueRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("fbce31b3-f905-4368-84bf-40d58469ad65");
                mergeHTMLTextDF = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("96028995-4cae-418a-82da-e99c2285d363");
                htmlTextDF = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("865679d2-6b00-41c1-a9e0-f5daa13a4b91");
                getValueButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(staticValueRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'StaticValueRichTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(mergeHTMLTextDF.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'MergeHTMLText' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(htmlTextDF.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'HTMLText' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(getValueButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                // Only the first box should differ from the first round of checks: it must show
                // the typed 'Veltrano', which shows the value survived the submit. The other three
                // must still show their original content.
                simpleRichTextBox.AssertUntilTextMatch("Veltrano", 5, "On SimpleRichTextBox control mapping does not work");
                staticValueRichTextBox.AssertUntilTextMatch("Wave", 5, "On StaticValueRichTextBox control mapping does not work");
                mergeHTMLTextDF.AssertUntilTextMatch("An Unordered HTML List\r\nCoffee\r\nTea\r\nMilk", 5, "On MergeHTMLText control mapping does not work");
                htmlTextDF.AssertUntilTextMatch("An Unordered HTML List\r\nCoffee\r\nTea\r\nMilk", 5, "On HTMLText control mapping does not work");
            });
        }

        /// <summary>
        /// Exercises data flows attached to rich text box events. One source box fires focus, exit,
        /// clear and value-change events in turn, a second source fires stopped typing, and each
        /// target box shows what its flow returned. Two more targets should be filled at startup
        /// and by auto-run with no user action.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "25607210-4094-11eb-9d00-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                // This box is the source for four events in sequence on one control, so the order
                // of the event blocks below is part of what the test checks.
                var triggersRuleOnDifferentEventsRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("77d54d0e-6034-42e8-8ce8-8a63fc128431");
                FrameworkUnitTestAssertion.Assert(triggersRuleOnDifferentEventsRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'TriggersRuleOnDifferentEvents' is not loaded on the form");

                var triggerRuleOnStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("36070885-a9fb-41f3-bee3-1145ff97cd72");
                FrameworkUnitTestAssertion.Assert(triggerRuleOnStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'TriggerRuleOnStoppedTyping' is not loaded on the form");

                var getValueOnValueChangeRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("a77ebc5b-946f-4a46-8273-aea0dcfa8715");
                FrameworkUnitTestAssertion.Assert(getValueOnValueChangeRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'GetValueOnValueChange' is not loaded on the form");

                var getValueOnStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("34fbb7d1-7522-490c-8ad2-c097de8f40de");
                FrameworkUnitTestAssertion.Assert(getValueOnStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'GetValueOnStoppedTyping' is not loaded on the form");

                var getValueOnExitRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("f8d2fc63-7fbb-4165-98cc-bfa7609988d3");
                FrameworkUnitTestAssertion.Assert(getValueOnExitRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'GetValueOnExit' is not loaded on the form");

                var getValueOnClearRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("1a8d6185-6087-4095-8da1-ba6dc45a3f22");
                FrameworkUnitTestAssertion.Assert(getValueOnClearRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'GetValueOnClear' is not loaded on the form");

                var getValueOnFocusRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("8d0db2cd-9371-4b23-a1da-d6ea10a4ab08");
                FrameworkUnitTestAssertion.Assert(getValueOnFocusRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'GetValueOnFocus' is not loaded on the form");

                var getValueOnStartupRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("5471aeee-c6cd-45ea-8753-4bc9c7e6d11a");
                FrameworkUnitTestAssertion.Assert(getValueOnStartupRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'GetValueOnStartup' is not loaded on the form");

                var getValueByAutoRunDFRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("70cfefbb-5254-454b-ba72-dd40ba10d835");
                FrameworkUnitTestAssertion.Assert(getValueByAutoRunDFRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'GetValueByAutoRunDF' is not loaded on the form");

                // Startup and auto-run results are checked before any interaction, so no later
                // action could be what filled these boxes. Auto-run is given a limit of 7 rather
                // than 5.
                getValueOnStartupRichTextBox.AssertUntilTextMatch("Hi", 5, "Data flow does not get trigger at startup");
                getValueByAutoRunDFRichTextBox.AssertUntilTextMatch("Hello", 7, "Data flow does not get trigger via auto run");

                // Each event block follows one pattern: confirm the target still shows 'Initial',
                // fire the event on the source, then wait with the larger limit of 10 for the
                // flow's result. A match therefore shows that the event, not page load, set the
                // value.
                getValueOnFocusRichTextBox.AssertUntilTextMatch("Initial", 5, "Initial value on the rich text box does not match, which gets value via focus event");
                triggersRuleOnDifferentEventsRichTextBox.SetFocus();
                getValueOnFocusRichTextBox.AssertUntilTextMatch("Hola", 10, "Data flow does not get trigger on focus event");

                getValueOnExitRichTextBox.AssertUntilTextMatch("Initial", 5, "Initial value on the rich text box does not match, which gets value via exit event");
                // Tabout after the earlier SetFocus fires the exit event on the same source box.
                triggersRuleOnDifferentEventsRichTextBox.Tabout();
                getValueOnExitRichTextBox.AssertUntilTextMatch("Hola", 10, "Data flow does not get trigger on exit event");

                getValueOnClearRichTextBox.AssertUntilTextMatch("Initial", 5, "Initial value on the rich text box does not match, which gets value by on clear event");
                // Clear empties the source, yet the target expects 'Wave', text the source never
                // held, so the value can only have come from the clear flow.
                triggersRuleOnDifferentEventsRichTextBox.Clear();
                getValueOnClearRichTextBox.AssertUntilTextMatch("Wave", 10, "Data flow does not get trigger on clear event");

                // This target starts empty rather than at 'Initial', so String.Empty is its
                // expected starting text.
                getValueOnValueChangeRichTextBox.AssertUntilTextMatch(String.Empty, 5, "Value on the rich text box does not match, which gets value on value change event");
                // Setting Text to 'Tim' fires value change, and the target is expected to echo
                // exactly that text.
                triggersRuleOnDifferentEventsRichTextBox.Text = "Tim";
                getValueOnValueChangeRichTextBox.AssertUntilTextMatch("Tim", 10, "Data flow does not get trigger on value change event");

                // Stopped typing uses its own source box. Focusing it and tabbing out without
                // typing must not run the flow, which the unchanged 'Initial' check further down
                // confirms.
                getValueOnStoppedTypingRichTextBox.AssertUntilTextMatch("Initial", 5, "Initial value on the rich text box does not match, which gets value by stopped typing event");
                triggerRuleOnStoppedTypingRichTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(triggerRuleOnStoppedTypingRichTextBox.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: RichTextBoxCompositeControl as 'TriggerRuleOnStoppedTyping' does not get active after setting focus on it");

                triggerRuleOnStoppedTypingRichTextBox.Tabout();
                // Confirms where focus went after Tabout: the value-change target is the next stop
                // in tab order. This proves an exit really happened before the 'Initial' recheck.
                FrameworkUnitTestAssertion.Assert(getValueOnValueChangeRichTextBox.IsActiveWithWait(TimeSpan.FromSeconds(5)), $"Fail: RichTextBoxCompositeControl as 'GetValueOnValueChange' does not get active after focusing out from the 'TriggerRuleOnStoppedTyping' rich text box");

                getValueOnStoppedTypingRichTextBox.AssertUntilTextMatch("Initial", 5, "Value does not match. Data flow gets triggered via exit event when setting trigger as stopped typing");
                // Only once text is entered should the stopped-typing target receive the same
                // text, 'Tesla'.
                triggerRuleOnStoppedTypingRichTextBox.Text = "Tesla";
                getValueOnStoppedTypingRichTextBox.AssertUntilTextMatch("Tesla", 10, "Data flow does not get trigger on stopped typing event");
            });
        }

        /// <summary>
        /// Checks outcome rules bound to each event. Firing the event should submit to a page with
        /// a back button, and clicking back returns to the starting form for the next event. The
        /// back button being loaded is the only evidence that the outcome fired, so each of its
        /// failure messages names the event.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "9262c1f2-40ad-11eb-9d00-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var onValueChangeRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("a77ebc5b-946f-4a46-8273-aea0dcfa8715");
                FrameworkUnitTestAssertion.Assert(onValueChangeRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnValueChange' is not loaded on the form");

                // Setting the text alone is expected to submit the form, so WaitForFormSubmit
                // follows with no click.
                onValueChangeRichTextBox.Text = "admin";
                runFlowPage.WaitForFormSubmit();

                var backButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Value Change event");
                // Back returns to the first form. The next box is looked up only after the submit
                // wait, and the back button is fetched again every round, because each round lands
                // on a newly shown page.
                backButton.Click();
                runFlowPage.WaitForFormSubmit();

                var onExitRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("f8d2fc63-7fbb-4165-98cc-bfa7609988d3");
                FrameworkUnitTestAssertion.Assert(onExitRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnExit' is not loaded on the form");

                onExitRichTextBox.Text = "admin";
                // The exit case needs Tabout after setting the text so that an exit occurs, and
                // only then is the submit awaited.
                onExitRichTextBox.Tabout();
                runFlowPage.WaitForFormSubmit();
                backButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Exit event");
                backButton.Click();
                runFlowPage.WaitForFormSubmit();

                var onStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("34fbb7d1-7522-490c-8ad2-c097de8f40de");
                FrameworkUnitTestAssertion.Assert(onStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as " + "OnStoppedTyping' is not loaded on the form");

                onStoppedTypingRichTextBox.Text = "admin";
                runFlowPage.WaitForFormSubmit();
                backButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Stopped Typing event");
                backButton.Click();
                runFlowPage.WaitForFormSubmit();

                var onFocusRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("8d0db2cd-9371-4b23-a1da-d6ea10a4ab08");
                FrameworkUnitTestAssertion.Assert(onFocusRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnFocus' is not loaded on the form");

                // For the focus case no text is entered; focusing the box alone should be enough
                // to submit.
                onFocusRichTextBox.SetFocus();
                runFlowPage.WaitForFormSubmit();
                backButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Focus event");
                backButton.Click();
                runFlowPage.WaitForFormSubmit();

                var onClearRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("1a8d6185-6087-4095-8da1-ba6dc45a3f22");
                FrameworkUnitTestAssertion.Assert(onClearRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnClear' is not loaded on the form");

                // The clear case comes last, so after its back button is seen the test ends
                // without clicking back.
                onClearRichTextBox.Clear();
                runFlowPage.WaitForFormSubmit();
                backButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, $"Fail: ButtonCompositeControl as 'backButton' is not loaded on the form. Outcome rule does not get trigger on Clear event");

            });
        }

        /// <summary>
        /// Checks four key triggers configured on one rich text box. Each is bound to a letter key
        /// and to a different action whose effect lands on a plain text box: moving focus, running
        /// an action that raises a required message, running a data flow that writes 'Hello', and
        /// running a validation.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "e656327c-4057-11eb-9cfe-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var textBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("7138524c-cde3-4bf5-80b3-793ca051e1fe");
                var keyRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("971f8053-9b1e-4986-afeb-e86152f2d003");
                FrameworkUnitTestAssertion.Assert(keyRichTextBox.IsLoaded, $"Fail: Fail: RichTextBox which with key triggers is not loaded on form.");

                var button = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
              
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, $"Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, $"Fail: ButtonCompositeControl as 'Button' is not loaded on the form");

                // Focus is set on the rich box before every key and re-checked with
                // IsActiveWithWait, because a previous trigger can leave focus elsewhere; the 'F'
                // trigger moves it to the text box by design.
                keyRichTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyRichTextBox.IsActiveWithWait(), $"Fail: RichTextBoxCompositeControl does not get focus.");
                // AppendText sends the key into the focused box. The F trigger should then move
                // focus to the text box, which IsActiveWithWait checks.
                keyRichTextBox.AppendText("F");
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), $"Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");

                keyRichTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyRichTextBox.IsActiveWithWait(), $"Fail: RichTextBoxCompositeControl does not get focus.");
                keyRichTextBox.AppendText("T");
                // After 'T', the still empty text box should report its required message within
                // the 10 second TimeSpan.
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)), $"Fail: Key Trigger as Trigger Action  does not get trigger.");

                keyRichTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyRichTextBox.IsActiveWithWait(), $"Fail: RichTextBoxCompositeControl does not get focus.");
                // 'D' should run a flow that writes 'Hello' into the text box, checked with a
                // limit of 10.
                keyRichTextBox.AppendText("D");
                textBox.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");

                keyRichTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(keyRichTextBox.IsActiveWithWait(), $"Fail: RichTextBoxCompositeControl does not get focus.");
                keyRichTextBox.AppendText("V");
                // 'V' should run validation on the text box. It now holds 'Hello' from the
                // previous step rather than 'admin', so 'Value should be admin' is expected.
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), $"Fail: Key Trigger as Run Validation does not get trigger.");
            });
        }

        /// <summary>
        /// Checks validation rules bound to startup, the outcome path and each event. For most
        /// events a non-matching value such as 'Hi' must show 'Value should be admin', and then
        /// 'admin' must remove every validation. The startup box is the only one expected to carry
        /// a message before any action.
        /// </summary>
        [Test]
        public void ValdiationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "d984eefe-40b4-11eb-9d00-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                var onValueChangeRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("a77ebc5b-946f-4a46-8273-aea0dcfa8715");
                FrameworkUnitTestAssertion.Assert(onValueChangeRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnValueChange' is not loaded on the form");

                var onExitRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("f8d2fc63-7fbb-4165-98cc-bfa7609988d3");
                FrameworkUnitTestAssertion.Assert(onExitRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnExit' is not loaded on the form");

                var onStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("34fbb7d1-7522-490c-8ad2-c097de8f40de");
                FrameworkUnitTestAssertion.Assert(onStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as " + "OnStoppedTyping' is not loaded on the form");

                var onFocusRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("8d0db2cd-9371-4b23-a1da-d6ea10a4ab08");
                FrameworkUnitTestAssertion.Assert(onFocusRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnFocus' is not loaded on the form");

                var onClearRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("1a8d6185-6087-4095-8da1-ba6dc45a3f22");
                FrameworkUnitTestAssertion.Assert(onClearRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnClear' is not loaded on the form");

                var onAllOutcomerichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("1e517528-8f03-4cbd-9914-1637f6636f29");
                FrameworkUnitTestAssertion.Assert(onAllOutcomerichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnAllOutcome' is not loaded on the form");

                var onStartupRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("72f3ea52-ded5-4374-beb0-6fe0379f36a4");
                FrameworkUnitTestAssertion.Assert(onStartupRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnStartup' is not loaded on the form");

                var getValueButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(getValueButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                // Sets the baseline: six boxes must be free of messages at load, while the startup
                // rule has already shown its message. Later messages can then be tied to the
                // events that produced them.
                onValueChangeRichTextBox.EnsureNoValidation();
                onExitRichTextBox.EnsureNoValidation();
                onAllOutcomerichTextBox.EnsureNoValidation();
                onStoppedTypingRichTextBox.EnsureNoValidation();
                onFocusRichTextBox.EnsureNoValidation();
                onClearRichTextBox.EnsureNoValidation();
                FrameworkUnitTestAssertion.Assert(onStartupRichTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");

                // The button sends the form down an outcome path that runs validation. The
                // all-outcome box then shows the message, and the value-change box is checked
                // again to confirm it stays clear.
                getValueButton.Click();
                FrameworkUnitTestAssertion.Assert(onAllOutcomerichTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");

                onValueChangeRichTextBox.EnsureNoValidation();
                // Exit case: 'Hi' plus Tabout shows the message, then 'admin' plus Tabout must
                // clear it, so the rule has to run on every exit, not only the first.
                onExitRichTextBox.Text = "Hi";
                onExitRichTextBox.Tabout();
                FrameworkUnitTestAssertion.Assert(onExitRichTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");

                onExitRichTextBox.Text = "admin";
                onExitRichTextBox.Tabout();
                FrameworkUnitTestAssertion.Assert(onExitRichTextBox.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");

                // The value-change and stopped-typing cases need no Tabout; setting Text alone is
                // expected to trigger their rules.
                onValueChangeRichTextBox.Text = "Hi";
                FrameworkUnitTestAssertion.Assert(onValueChangeRichTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");

                onValueChangeRichTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(onValueChangeRichTextBox.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");

                onStoppedTypingRichTextBox.Text = "Hi";
                FrameworkUnitTestAssertion.Assert(onStoppedTypingRichTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via stopped typing event. Validation is not shown on the control when rule evaluates false.");
                onStoppedTypingRichTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(onStoppedTypingRichTextBox.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via stopped typing event. Validation should get hide when rule evaluates true.");

                // Focus case: the box does not hold 'admin' yet, so gaining focus shows the
                // message, and setting 'admin' then clears it.
                onFocusRichTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(onFocusRichTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via focus event. Validation is not shown on the control when rule evaluates false.");
                onFocusRichTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(onFocusRichTextBox.WaitUntilAllValidationsGone(), $"Fail: Validation rule does not trigger via on focus event. Validation should get hide when rule evaluates true.");

                // Leaves and re-enters the focus box. With 'admin' now set, a second focus must
                // produce no message.
                onFocusRichTextBox.Tabout();
                onFocusRichTextBox.SetFocus();
                onFocusRichTextBox.EnsureNoValidation();
                // Clear case: clearing the box should show 'Can not be empty'; per its failure
                // text, this message appears when the rule evaluates true, unlike the other rules
                // here.
                onClearRichTextBox.SetFocus();
                onClearRichTextBox.Clear();
                FrameworkUnitTestAssertion.Assert(onClearRichTextBox.HasValidationWithMessage("Can not be empty", TimeSpan.FromSeconds(10)), $"Fail: Validation rule does not trigger via clear event. Validation is not shown on the control when rule evaluates true.");
                // Enters 'Veltrano' and deletes one character, leaving 'Veltran'. The test then
                // ends with a no-validation check on the exit box.
                onClearRichTextBox.Text = "Veltrano";
                onClearRichTextBox.AppendText(Keys.Backspace);
                onExitRichTextBox.EnsureNoValidation();
            });
        }

        /// <summary>
        /// Runs two phases over the same set of event-bound rules. On the first form the rules
        /// toggle enabled and disabled state; after a submit, on the second form, they toggle
        /// visible and hidden state. In both phases the value-change box starts off through a
        /// behavior and the startup box through a rule that evaluates false. 'Hello' drives each
        /// target off, and 'admin' drives it back on.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "b2132e6e-410d-11eb-9d00-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var triggersRuleOnDifferentEventsRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("1e517528-8f03-4cbd-9914-1637f6636f29");
                FrameworkUnitTestAssertion.Assert(triggersRuleOnDifferentEventsRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'TriggersRuleOnDifferentEvents' is not loaded on the form");

                var triggerRuleOnStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("5b026de4-da2b-44cb-97d3-89093bb37869");
                FrameworkUnitTestAssertion.Assert(triggerRuleOnStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'TriggerRuleOnStoppedTyping' is not loaded on the form");

                var onValueChangeRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("a77ebc5b-946f-4a46-8273-aea0dcfa8715");
                FrameworkUnitTestAssertion.Assert(onValueChangeRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnValueChange' is not loaded on the form");

                var onStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("34fbb7d1-7522-490c-8ad2-c097de8f40de");
                FrameworkUnitTestAssertion.Assert(onStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnStoppedTyping' is not loaded on the form");

                var onExitRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("f8d2fc63-7fbb-4165-98cc-bfa7609988d3");
                FrameworkUnitTestAssertion.Assert(onExitRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'eOnExit' is not loaded on the form");

                var onClearRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("1a8d6185-6087-4095-8da1-ba6dc45a3f22");
                FrameworkUnitTestAssertion.Assert(onClearRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnClear' is not loaded on the form");

                var onFocusRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("8d0db2cd-9371-4b23-a1da-d6ea10a4ab08");
                FrameworkUnitTestAssertion.Assert(onFocusRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnFocus' is not loaded on the form");

                var startupRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("28a6bad4-c680-4cc4-90d4-ae50ea13408b");
                FrameworkUnitTestAssertion.Assert(startupRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnStartup' is not loaded on the form");
                var getValueButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(getValueButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                // Load state: the value-change and startup boxes start disabled and the other four
                // targets start enabled, so each later disable can be tied to its event.
                onValueChangeRichTextBox.EnsureControlIsDisabled("Control as 'OnValueChange' is not disabled via behavior on form load");
                onStoppedTypingRichTextBox.EnsureControlIsEnabled();
                onExitRichTextBox.EnsureControlIsEnabled();
                onClearRichTextBox.EnsureControlIsEnabled();
                onFocusRichTextBox.EnsureControlIsEnabled();
                startupRichTextBox.EnsureControlIsDisabled("Control as 'OnStartup' is not disabled via rule at startup when rule evaluates false");

                // Focus and exit fire before any text is set on the source, and each event is
                // followed by a check on its own target only.
                triggersRuleOnDifferentEventsRichTextBox.SetFocus();
                onFocusRichTextBox.EnsureControlIsDisabled("Rule does not get trigger on focus event, making control as disable when rule evaluates false.");

                triggersRuleOnDifferentEventsRichTextBox.Tabout();
                onExitRichTextBox.EnsureControlIsDisabled("Rule does not get trigger on exit event, making control as disable when rule evaluates false.");

                // 'Hello' should leave the value-change target disabled, and the clear that
                // follows must keep it disabled.
                triggersRuleOnDifferentEventsRichTextBox.Text = "Hello";
                onValueChangeRichTextBox.EnsureControlIsDisabled("Rule does not get trigger on value change event, making control as disable when rule evaluates false.");

                triggersRuleOnDifferentEventsRichTextBox.Clear();
                onValueChangeRichTextBox.EnsureControlIsDisabled("Rule does not get trigger on clear event, making control as disable.");

                triggerRuleOnStoppedTypingRichTextBox.Text = "Hello";
                onStoppedTypingRichTextBox.EnsureControlIsDisabled("Rule does not get trigger on stopped typing event, making control as disable when rule evaluates false.");

                // With 'admin' set, value change enables its target. The Tabout and SetFocus that
                // follow reuse that same value, so the exit and focus targets become enabled
                // without retyping.
                triggersRuleOnDifferentEventsRichTextBox.Text = "admin";
                onValueChangeRichTextBox.EnsureControlIsEnabled("Rule does not get trigger on value change event, making control as enable when rule evaluates true.");

                triggersRuleOnDifferentEventsRichTextBox.Tabout();
                onExitRichTextBox.EnsureControlIsEnabled("Rule does not get trigger on exit event, making control as enable when rule evaluates true.");

                triggersRuleOnDifferentEventsRichTextBox.SetFocus();
                onFocusRichTextBox.EnsureControlIsEnabled("Rule does not get trigger on focus event, making control as enable when rule evaluates true.");

                triggerRuleOnStoppedTypingRichTextBox.Text = "admin";
                onStoppedTypingRichTextBox.EnsureControlIsEnabled("Rule does not get trigger on stopped typing event, making control as enable when rule evaluates true.");

                // One backspace turns 'admin' into 'admi', and the value-change target is expected
                // to stay enabled, so a single backspace must not count as a clear.
                triggersRuleOnDifferentEventsRichTextBox.AppendText(Keys.Backspace);
                onValueChangeRichTextBox.EnsureControlIsEnabled("Rule does trigger on clear event when only performing single back space and making control as disable which is not expected.");

                // Submitting moves to the second form. There the two source boxes have new ids
                // while the targets keep theirs, and all of them are fetched again.
                getValueButton.Click();
                runFlowPage.WaitForFormSubmit();
                triggersRuleOnDifferentEventsRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("d26f86d0-3e70-4f7d-857f-90eff3a84a8b");
                FrameworkUnitTestAssertion.Assert(triggersRuleOnDifferentEventsRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'TriggersRuleOnDifferentEvents' is not loaded on the form");

                triggerRuleOnStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("0dddb57e-60b6-44b0-ab40-3d2e10cde072");
                FrameworkUnitTestAssertion.Assert(triggerRuleOnStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'TriggerRuleOnStoppedTyping' is not loaded on the form");

                // The value-change and startup boxes get no IsLoaded check in this phase; both are
                // expected to be hidden below.
                onValueChangeRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("a77ebc5b-946f-4a46-8273-aea0dcfa8715");

                onStoppedTypingRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("34fbb7d1-7522-490c-8ad2-c097de8f40de");
                FrameworkUnitTestAssertion.Assert(onStoppedTypingRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnStoppedTyping' is not loaded on the form");

                onExitRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("f8d2fc63-7fbb-4165-98cc-bfa7609988d3");
                FrameworkUnitTestAssertion.Assert(onExitRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'eOnExit' is not loaded on the form");

                onClearRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("1a8d6185-6087-4095-8da1-ba6dc45a3f22");
                FrameworkUnitTestAssertion.Assert(onClearRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnClear' is not loaded on the form");

                onFocusRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("8d0db2cd-9371-4b23-a1da-d6ea10a4ab08");
                FrameworkUnitTestAssertion.Assert(onFocusRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'OnFocus' is not loaded on the form");

                startupRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("28a6bad4-c680-4cc4-90d4-ae50ea13408b");
                getValueButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(getValueButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                // Repeats the first phase's sequence, with hidden and visible in place of disabled
                // and enabled.
                onValueChangeRichTextBox.EnsureControlIsHidden("Control as 'OnValueChange' is not hidden via behavior on form load");
                onStoppedTypingRichTextBox.EnsureControlIsVisible();
                onExitRichTextBox.EnsureControlIsVisible();
                onClearRichTextBox.EnsureControlIsVisible();
                onFocusRichTextBox.EnsureControlIsVisible();
                startupRichTextBox.EnsureControlIsHidden("Control as 'OnStartup' is not hidden via rule at startup when rule evaluates false");

                triggersRuleOnDifferentEventsRichTextBox.SetFocus();
                onFocusRichTextBox.EnsureControlIsHidden("Rule does not get trigger on focus event, making control as hidden when rule evaluates false.");

                triggersRuleOnDifferentEventsRichTextBox.Tabout();
                onExitRichTextBox.EnsureControlIsHidden("Rule does not get trigger on exit event, making control as hidden when rule evaluates false.");

                triggersRuleOnDifferentEventsRichTextBox.Text = "Hello";
                onValueChangeRichTextBox.EnsureControlIsHidden("Rule does not get trigger on value change event, making control as hidden when rule evaluates false.");

                triggersRuleOnDifferentEventsRichTextBox.Clear();
                onValueChangeRichTextBox.EnsureControlIsHidden("Rule does not get trigger on clear event, making control as hidden.");

                triggerRuleOnStoppedTypingRichTextBox.Text = "Hello";
                onStoppedTypingRichTextBox.EnsureControlIsHidden("Rule does not get trigger on stopped typing event, making control as visible when rule evaluates false.");

                triggersRuleOnDifferentEventsRichTextBox.Text = "admin";
                onValueChangeRichTextBox.EnsureControlIsVisible("Rule does not get trigger on value change event, making control as visible when rule evaluates true.");

                triggersRuleOnDifferentEventsRichTextBox.Tabout();
                onExitRichTextBox.EnsureControlIsVisible("Rule does not get trigger on exit event, making control as visible when rule evaluates true.");

                triggersRuleOnDifferentEventsRichTextBox.SetFocus();
                onFocusRichTextBox.EnsureControlIsVisible("Rule does not get trigger on focus event, making control as visible when rule evaluates true.");

                triggerRuleOnStoppedTypingRichTextBox.Text = "admin";
                onStoppedTypingRichTextBox.EnsureControlIsVisible("Rule does not get trigger on stopped typing event, making control as visible when rule evaluates true.");

                // As in the first phase, a single backspace must leave the value-change target
                // visible.
                triggersRuleOnDifferentEventsRichTextBox.AppendText(Keys.Backspace);
                onValueChangeRichTextBox.EnsureControlIsVisible("Rule does trigger on clear event when only performing single back space and making control as hidden which is not expected.");
            });
        }

        /// <summary>
        /// Checks property bindings and tab order. Labels come from a data name, static text or a
        /// flow; required, enabled and visible flags come from flow data; a long label's styling
        /// and the help text are also checked. Required checks come last because the messages only
        /// show after the button is clicked.
        /// </summary>
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "6f1f4e96-4121-11eb-9d00-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                var labelFromDataRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("8b760820-25df-49dc-97ca-856073b5efa5");
                FrameworkUnitTestAssertion.Assert(labelFromDataRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl which gets label text form data name is not loaded on the form");

                var labelFromFDRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("b71b5816-4817-4bf7-91d6-ac1d1d646d7c");
                FrameworkUnitTestAssertion.Assert(labelFromFDRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl which gets label text via data flow is not loaded on the form");

                var requiredFromDataTrueRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("0ec0c46e-681c-4b62-9349-d04c3edffd6c");
                FrameworkUnitTestAssertion.Assert(requiredFromDataTrueRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'Get Required From Input Data As True' is not loaded on the form");

                var requiredFromDataFalseRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("f8dc6ab9-844f-4a0c-a65f-d7d629f39571");
                FrameworkUnitTestAssertion.Assert(requiredFromDataFalseRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'Get Required From Input Data As False' is not loaded on the form");

                var disabledFromDataRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("5eda4a41-594c-4d02-a5d3-8e8eb2b03425");
                FrameworkUnitTestAssertion.Assert(disabledFromDataRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'Disabled from flow data' is not loaded on the form");

                var enabledFromDataRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("98dc8622-2893-46ae-a198-adc012c65339");
                FrameworkUnitTestAssertion.Assert(enabledFromDataRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'Enabled from flow data' is not loaded on the form");

                var hiddenFromDataRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("386f3a77-4017-4106-ba3e-248f6f95a799");
                FrameworkUnitTestAssertion.Assert(hiddenFromDataRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl as 'Visible from flow data' is not loaded on the form");

                // This box has no IsLoaded check because it is expected to be hidden. Go by the
                // assertions rather than the names: the box named visibleFromData must be hidden,
                // and the one named hiddenFromData must be visible.
                var visibleFromDataRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("e15a9f3e-6c6e-453c-a500-732661d3b376");

                var loongLabelRichTextBox = runFlowPage.GetComponentByID<RichTextBoxCompositeControl>("2f043b90-5503-46b2-9f9f-0934510598f1");
                FrameworkUnitTestAssertion.Assert(loongLabelRichTextBox.IsLoaded, $"Fail: RichTextBoxCompositeControl with very long label text is not loaded on the form");

                var getValueButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(getValueButton.IsLoaded, $"Fail: ButtonCompositeControl is not loaded on the form");

                // Tab order: the false-required box should hold focus at load (tab index 1 per its
                // message). Each Tabout then moves focus to the button, then to the enabled box,
                // then to the box named hiddenFromData, and each step checks the next stop.
                FrameworkUnitTestAssertion.Assert(requiredFromDataFalseRichTextBox.IsActiveWithWait(), $"Fail: RichTextBoxCompositeControl as 'Get Required From Input Data As False' is not active on the form when it has tab index as 1");
                requiredFromDataFalseRichTextBox.Tabout();
                FrameworkUnitTestAssertion.Assert(getValueButton.IsActiveWithWait(), $"Fail: ButtonCompositeControl with TabIndex as 4 is not active after tabbing out from the 'Get Required From Input Data As False' RichTextBox.");
                getValueButton.Tabout();
                FrameworkUnitTestAssertion.Assert(enabledFromDataRichTextBox.IsActiveWithWait(), $"Fail: RichTextBoxCompositeControl as 'Enabled from flow data' is not active after tabbing out from the button control");
                enabledFromDataRichTextBox.Tabout();
                FrameworkUnitTestAssertion.Assert(hiddenFromDataRichTextBox.IsActiveWithWait(), $"Fail: RichTextBoxCompositeControl as 'Visible from flow data' is not active after tabbing out from RichTextBoxCompositeControl as 'Enabled from flow data'.");

                // Label checks cover three sources: a data name that yields 'Hello World', static
                // text equal to the control's own caption, and a data flow that returns 'Hello'.
                labelFromDataRichTextBox.AssertLabelText("Hello World", "when provided via data name from flow designer level");
                requiredFromDataTrueRichTextBox.AssertLabelText("Get Required From Input Data As True", "when provided as Static from form designer level");
                labelFromFDRichTextBox.AssertLabelText("Hello", "when provided via data flow");
                loongLabelRichTextBox.AssertLongLabelTextStyle();
                disabledFromDataRichTextBox.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                enabledFromDataRichTextBox.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                visibleFromDataRichTextBox.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                hiddenFromDataRichTextBox.EnsureControlIsVisible("VisibleFromFlowData property not working.");
                // The help text must equal the shared WebTestConstants.HelpMessage exactly.
                FrameworkUnitTestAssertion.Assert(labelFromDataRichTextBox.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{labelFromDataRichTextBox.HelpMessage}'");
                
                getValueButton.Click();
                // This step uses WaitUntilSpinnerGone rather than WaitForFormSubmit because the
                // required messages are expected on this same form, so the existing handles are
                // used without a new lookup.
                runFlowPage.WaitUntilSpinnerGone();
                // Three boxes must show required messages, each with its own text, while the box
                // whose required flag comes from data as false must show none.
                requiredFromDataTrueRichTextBox.AssertHasValidationWithMessage("Get Required From Input Data As True required");
                requiredFromDataFalseRichTextBox.EnsureNoValidation();
                labelFromDataRichTextBox.AssertHasValidationWithMessage("'Value' must be specified");
                labelFromFDRichTextBox.AssertHasValidationWithMessage("Test Required");
            });
        }
     }
}
