/*
 * Browser-driven UI tests for the compact merge editor control. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the driver. The lambda opens a RunFlowPage, waits for the
 * portal spinner, and looks up controls by component ID. Values change through the same dialog
 * sequence each time: ClickMergeEditLink, set Text or walk MergeTree, Save, then
 * WaitUntilSpinnerGone. After that, waiting helpers assert text, visibility, enablement or
 * validation messages. A button click moves the flow to the next form, and the controls are looked
 * up again on the same page object because the earlier references belong to the previous form.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Files the fixture under both form-control categories so it runs with the other input-control
    /// tests.
    /// </summary>
    [FrameworkUnitTestCategory(new[] { "Form Controls", "Form Input Controls" })]
    [TestFixture]
    public class CompactMergeEditorTest : BaseUnitTest
    {

        // Checks the editor's initial text, appends a merge field through the tree, and confirms
        // the value carries into the mapped editor on the next form.
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The string passed with the driver selects which flow the page runs, and each
                // test passes its own.
                RunFlowPage page = new RunFlowPage(driver, "1d5b1186-d791-11e8-9e8e-902b34b80ee3");
                // Waits for the portal spinner so the component lookups below find rendered
                // controls.
                page.WaitForPortalSpinner();

                CompactMergeEditor mergeEditor = page.GetComponentByID<CompactMergeEditor>("ed529064-47ce-48b6-bfc8-82954a62e398");
                // Confirms the control loaded before its Text is read on the next assertion.
                FrameworkUnitTestAssertion.Assert(mergeEditor.IsLoaded, "CompactMergeEditor is not loaded on the form");

                SilverButton Button = page.GetComponentByID<SilverButton>("e08d5d5d-e549-4f5c-b974-d500d46d61dd");
                FrameworkUnitTestAssertion.Assert(Button.IsLoaded, "SilverButton is not loaded on the form");

                // Reads Text once with no retry, so the starting value must already be present
                // when the form finishes loading.
                FrameworkUnitTestAssertion.Assert(mergeEditor.Text == "ADMINISTRATOR ACCOUNT"
                    , "RichText value does not matched. Expected is 'ADMINISTRATOR ACCOUNT' and actual is '" + mergeEditor.Text + "'");

                // ClickMergeEditLink returns the dialog used for every edit in these tests. The
                // steps must stay in order: edit, Save, then WaitUntilSpinnerGone before any
                // assertion reads the editor.
                var mergeDialog = mergeEditor.ClickMergeEditLink();
                // Each Expand returns the opened node, so the chain opens MDT1, then SUB1, and
                // clicks VAR1 under it.
                mergeDialog.MergeTree.Expand("MDT1").Expand("SUB1").Click("VAR1");
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                // The selected field is expected right after the existing text, with no separator:
                // "ADMINISTRATOR ACCOUNT" followed by "MDT1.SUB1.VAR1".
                string expectedText = "ADMINISTRATOR ACCOUNTMDT1.SUB1.VAR1";
                // No TimeSpan is passed here, unlike the explicit 5 and 7 second waits in
                // DataFlowTest.
                mergeEditor.AssertUntilTextMatch(expectedText, errorMessage: "Fail: RichText value does not matched.");

                // Submits the first form so the second form's controls can be looked up.
                Button.Click();

                // Reassigns the variable to the editor on the second form; the first form's
                // reference is no longer used.
                mergeEditor = page.GetComponentByID<CompactMergeEditor>("5d54b485-58ea-4d73-a0f1-6767e5699c35");

                FrameworkUnitTestAssertion.Assert(mergeEditor.IsLoaded, "CompactMergeEditor is not loaded on the second form");

                Button = page.GetComponentByID<SilverButton>("7634efbc-3dd6-4220-92cb-43e117a81830");

                // On the mapping form, the expected string is the first form's text, then "___",
                // then the dotted merge path, then a trailing "___".
                expectedText = "ADMINISTRATOR ACCOUNT___MDT1.SUB1.VAR1___";
                mergeEditor.AssertUntilTextMatch(expectedText, errorMessage: "Fail: RichText value does not matched on the mapping form.");

            });
        }

        // Checks visibility rules first and enable/disable rules second, on two forms of one flow.
        // Rules are driven by a text box, by values from flow data, and by an on-exit rule fed
        // from a merge editor.
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "1d5b1155-d791-11e8-9e8e-902b34b80ee3");
                page.WaitForPortalSpinner();

                //Visibility
                CompactMergeEditor globalMergeEditor = page.GetComponentByID<CompactMergeEditor>("435628d6-471a-488a-afdd-52f212ad90f8");
                CompactMergeEditor hiddenMergeEditor = page.GetComponentByID<CompactMergeEditor>("ea7f1b1a-2a79-47d6-9e97-c49e07229878");
                CompactMergeEditor hiddenMergeEdtiorAtStartup = page.GetComponentByID<CompactMergeEditor>("e06b3cb3-10ef-4485-908e-29aa83068d1b");
                CompactMergeEditor mergeEditorHiddenFromFlowExpression = page.GetComponentByID<CompactMergeEditor>("571725a2-c71c-4207-928e-a288d563c853");
                CompactMergeEditor mergeEditorVisibleOnExit = page.GetComponentByID<CompactMergeEditor>("257ceda8-1185-4b42-8885-6a5e8166e166");
                SilverTextBox textBoxToModifyMergeEditor = page.GetComponentByID<SilverTextBox>("cf9452c2-7475-440b-8457-2913d6089441");
                SilverButton button = page.GetComponentByID<SilverButton>("d6ebbb17-1950-4ed3-8e8c-9f31de239c9f");

                // These three checks run before any input changes, so they cover only the initial
                // and run-at-startup settings.
                FrameworkUnitTestAssertion.Assert(globalMergeEditor.IsVisibleWithWait(), "Fail: Merge editor is not visible even it is set initially visible");
                FrameworkUnitTestAssertion.Assert(hiddenMergeEditor.IsHiddenWithWait(), "Fail: Merge editor is visible event it's initially visible set to false.");
                FrameworkUnitTestAssertion.Assert(hiddenMergeEdtiorAtStartup.IsHiddenWithWait(), "Fail: CompactMergeEditor labeled as 'CompactMergeEditor - Run At Startup As True (This should be disabled on form load)' expected to be hidden but it is visible.");

                // Typing "decisions" is the trigger for the rules checked next: the initially
                // hidden editor must now show, and the global one must be enabled.
                textBoxToModifyMergeEditor.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(globalMergeEditor.IsEnabledWithWait(), "Fail: Merge editor is not visible even it is set initially visible");
                FrameworkUnitTestAssertion.Assert(hiddenMergeEditor.IsVisibleWithWait(), "Fail: Merge editor is visible event it's initially visible set to false.");

                //expression from flow data
                CompactMergeEditor compactMergeEditorVisibleFromFlowData = page.GetComponentByID<CompactMergeEditor>("36c2c434-4af6-48fe-a6f0-d0c8bafdd4e3");
                CompactMergeEditor compactMergeEditorEnableFromFlowData = page.GetComponentByID<CompactMergeEditor>("ce4f3f68-d94f-4173-a044-5800b4c75ab3");
                CompactMergeEditor compactMergeEditorHiddenFromFlowData = page.GetComponentByID<CompactMergeEditor>("0783061c-9f95-4562-aff5-d2b9cc0e303f");
                CompactMergeEditor compactMergeEditorDisableFromFlowData = page.GetComponentByID<CompactMergeEditor>("5af72fe6-7182-4a52-8fe8-82e3762aed08");
                // The four flow-data editors are checked without any user action, so their state
                // must come from flow input alone at load.
                FrameworkUnitTestAssertion.Assert(compactMergeEditorEnableFromFlowData.IsEnabledWithWait(), "Fail : Given true to its FlowInput then also compactMergeEditorEnableFromFlowData is disabled on form "); ;
                FrameworkUnitTestAssertion.Assert(compactMergeEditorHiddenFromFlowData.IsHiddenWithWait(), "Fail : Given false to its FlowInput then also compactMergeEditorHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(compactMergeEditorDisableFromFlowData.IsDisabledWithWait(), "Fail : Given false to its FlowInput then also compactMergeEditorDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(compactMergeEditorVisibleFromFlowData.IsVisibleWithWait(), "Fail : Given true to its FlowInput then also compactMergeEditorVisibleFromFlowData is not visible on form ");
                // The on-exit editor must be hidden before its source editor is changed, so the
                // later checks show a real transition.
                FrameworkUnitTestAssertion.Assert(mergeEditorVisibleOnExit.IsHiddenWithWait(), "Fail : compactMergeEditorVisibleOnExit should not be visible before rule trigger on exit");

                // Edits the editor whose value feeds the on-exit rule. "Decisions" is the value
                // that must leave the target hidden.
                var mergeDialog = mergeEditorHiddenFromFlowExpression.ClickMergeEditLink();
                mergeDialog.Text = "Decisions";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(mergeEditorVisibleOnExit.IsHiddenWithWait(), "Fail : compactMergeEditorVisibleOnExit is visible, even after rule evaluates false that trigger on exit");

                // A second pass through the dialog with "admin" is the value under which the
                // on-exit rule must make the target visible.
                mergeDialog = mergeEditorHiddenFromFlowExpression.ClickMergeEditLink();
                mergeDialog.Text = "admin";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(mergeEditorVisibleOnExit.IsVisibleWithWait(), "Fail : compactMergeEditorVisibleOnExit does not visible, even after rule evaluates true that trigger on exit");

                // Moves on to the enable/disable form. Every reference below is fetched again
                // because the earlier controls belonged to the previous form.
                button.Click();

                //Enable/Disable
                CompactMergeEditor globalMergeEditorEnable = page.GetComponentByID<CompactMergeEditor>("1d850a26-dd20-48b1-af7e-a6b97aed23e8");
                CompactMergeEditor disableMergeEditor = page.GetComponentByID<CompactMergeEditor>("c6d5b5f0-be20-4ae4-a359-07938d2b2bde");
                CompactMergeEditor disableMergeEdtiorAtStartup = page.GetComponentByID<CompactMergeEditor>("4d1a3b3e-8585-484e-a9de-89a5a6fd2a05");
                mergeEditorHiddenFromFlowExpression = page.GetComponentByID<CompactMergeEditor>("30681810-8050-4bd5-b1ee-509a921f3e8a");
                textBoxToModifyMergeEditor = page.GetComponentByID<SilverTextBox>("3eb799ce-4f4f-4305-85a6-ff27fae69d45");
                button = page.GetComponentByID<SilverButton>("d6ebbb17-1950-4ed3-8e8c-9f31de239c9f");

                // The initial state is checked first. One editor starts enabled and the other,
                // disabled at startup, starts disabled.
                FrameworkUnitTestAssertion.Assert(disableMergeEditor.IsEnabledWithWait(), "Fail: Merge editor is not enable even it is set initially enable");
                FrameworkUnitTestAssertion.Assert(disableMergeEdtiorAtStartup.IsDisabledWithWait(), "Fail: Merge editor is enable event it's initially enable set to false.");

                // The same "decisions" input flips both editors and also disables the global one,
                // checked on the three lines below.
                textBoxToModifyMergeEditor.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(disableMergeEditor.IsDisabledWithWait(), "Fail: Merge editor is not enable even it is set initially enable");
                FrameworkUnitTestAssertion.Assert(disableMergeEdtiorAtStartup.IsEnabledWithWait(), "Fail: Merge editor is enable event it's initially enable set to false.");
                FrameworkUnitTestAssertion.Assert(globalMergeEditorEnable.IsDisabledWithWait(), "Fail: CompactMergeEditor labeled as 'CompactMergeEditor - Run At Startup As True (This should be disabled on form load)' expected to be disable but it is enable.");

            });
        }

        // Covers data flows that feed editors at startup, on auto run and on value change, and
        // direct mapping between editors. On the second form it checks that editors sharing a data
        // name stay in sync and that a bound editor follows them.
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "5ced287b-e9a5-11e8-9c5b-902b34b3f4ae");
                page.WaitForPortalSpinner();

                //Form 1
                CompactMergeEditor MergeEditor = page.GetComponentByID<CompactMergeEditor>("769d6c41-1471-4707-b5db-52f862472e74");
                // Besides loading, the startup editor's text is compared to "Hello" directly below
                // with no wait, so its data flow must finish before the form is ready.
                FrameworkUnitTestAssertion.Assert(MergeEditor.IsLoaded, "CompactMergeEditor as 'compactMergeEditorAtStartup' is not loaded on the form");

                CompactMergeEditor compactMergeEditorAutoRun = page.GetComponentByID<CompactMergeEditor>("a6366886-b4c0-4628-bdd1-85535d31408b");
                FrameworkUnitTestAssertion.Assert(compactMergeEditorAutoRun.IsLoaded, "CompactMergeEditor as 'compactMergeEditorAutoRun' is not loaded on the form");

                CompactMergeEditor toBeUpdateMergeEditor = page.GetComponentByID<CompactMergeEditor>("edfd784a-2909-470f-8af6-d81429f0510b");
                FrameworkUnitTestAssertion.Assert(toBeUpdateMergeEditor.IsLoaded, "CompactMergeEditor as 'compactMergeEditorOnValueChange' is not loaded on the form");

                CompactMergeEditor textBoxMergeEditor = page.GetComponentByID<CompactMergeEditor>("e96686b8-a594-4dbf-a7b3-a47f49086bf4");
                FrameworkUnitTestAssertion.Assert(textBoxMergeEditor.IsLoaded,"CompactMergeEditor is not loaded on the form");

                SilverButton button = page.GetComponentByID<SilverButton>("ff2c726a-34b3-43d3-bb90-364b0af8fe2e");

                //verify data
                FrameworkUnitTestAssertion.Assert(MergeEditor.Text == "Hello", "Data Flow does not get trigger at startup. RichText value does not matched. Expected: 'Hello' and actual: '" + MergeEditor.Text + "'");
                // Auto run gets a 7 second window, two more than the 5 seconds used for the other
                // waits in this test.
                compactMergeEditorAutoRun.AssertUntilTextMatch("Hello", "Fail: Data flow at auto run does not get executed. RichText value does not matched.", TimeSpan.FromSeconds(7));
                // An empty string is expected at load, so the later "Hello" on this editor shows
                // that the value-change flow ran.
                toBeUpdateMergeEditor.AssertUntilTextMatch("", "Fail: RichText value does not matched on form load.",TimeSpan.FromSeconds(5));

                // Changing this editor through the tree is the value change that should fill
                // toBeUpdateMergeEditor with "Hello".
                var mergeDialog = textBoxMergeEditor.ClickMergeEditLink();
                mergeDialog.MergeTree.Expand("MDT1").Expand("SUB1").Click("VAR1");
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                toBeUpdateMergeEditor.AssertUntilTextMatch("Hello", "Fail: Data flow at value change does not get executed. RichText value does not matched.", TimeSpan.FromSeconds(5));
                textBoxMergeEditor.AssertUntilTextMatch("MDT1.SUB1.VAR1", "Fail: RichText value does not matched", TimeSpan.FromSeconds(5));

                //direct map dataflow editor
                mergeDialog = MergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "decisions";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
                textBoxMergeEditor.AssertUntilTextMatch("Hello", "Fail: RichText value does not matched that coming from data flow", TimeSpan.FromSeconds(5));


                button.Click();

                // Waits for the submit to finish so the lookups below run against the second form.
                page.WaitForFormSubmit();

                //Form 2
                CompactMergeEditor firstDuplicateMergeEditor = page.GetComponentByID<CompactMergeEditor>("10ca13df-660b-4cf7-a22f-8508ed79ad47");
                CompactMergeEditor secondDuplicateMergeEditor = page.GetComponentByID<CompactMergeEditor>("30a5a004-ed32-48ce-99a2-f4e905294c32");
                CompactMergeEditor bindRelatedMergeEditor = page.GetComponentByID<CompactMergeEditor>("a7fe49a0-3694-472e-a903-2660ed14cc54");

                //Load Action
                FrameworkUnitTestAssertion.Assert(firstDuplicateMergeEditor.IsLoaded, "Fail: On Form 2: First CompactMergeEditor is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(secondDuplicateMergeEditor.IsLoaded, "Fail: On Form 2: Second CompactMergeEditor is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(bindRelatedMergeEditor.IsLoaded, "Fail: On Form 2: Third CompactMergeEditor is not loaded on form load");

                //verify data
                firstDuplicateMergeEditor.AssertUntilTextMatch("Hello", "Fail: On Form 2: First CompactMergeEditor does not have constant provided value");
                FrameworkUnitTestAssertion.Assert(firstDuplicateMergeEditor.Text == secondDuplicateMergeEditor.Text, "Fail: On Form 2: Value on both CompactMergeEditor 1 and 2 does not match, when both control has same data name. Expected constant value: 'Hello', value On First CompactMergeEditor:'"+ firstDuplicateMergeEditor.Text+ "' and Value On Second CompactMergeEditor:"+secondDuplicateMergeEditor.Text+".");

                //value change
                var value = firstDuplicateMergeEditor.ClickMergeEditLink();
                value.Text = "Hi";
                value.Save();
                value.WaitUntilSpinnerGone();

                // One edit on the first editor must reach both others: the second through the
                // shared data name, and the third through the data flow their change triggers.
                secondDuplicateMergeEditor.AssertUntilTextMatch("Hi", "Fail: On Form 2: CompactMergeEditor 2 does not get updated when changing value on the CompactMergeEditor 1 when both have same input data name.");
                bindRelatedMergeEditor.AssertUntilTextMatch("Hi", "Fail: On Form 2: CompactMergeEditor 3 does not get updated value via data flow, which gets trigger via CompactMergeEditor 1 and 2 value change event where MergeEditor 1 and 2 have same input data name");
            });
        }

        // Exercises validation rules that run at startup, on button click, on value change, on
        // exit and as warnings, plus the required check on a static-input editor. The last step
        // advances to the next form.
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "1d5b1163-d791-11e8-9e8e-902b34b80ee3");
                page.WaitForPortalSpinner();

                //Assert Load
                CompactMergeEditor runOnValueChangeMergeEditor = page.GetComponentByID<CompactMergeEditor>("2da79587-1b1a-44d0-9849-c7cc1500c7f2");
                FrameworkUnitTestAssertion.Assert(runOnValueChangeMergeEditor.IsLoaded, "CompactMergeEditor as 'compactMergeEditorWithValidationSourceAsFlow' is not loaded on the form");

                CompactMergeEditor runAtStartupMergeEditor = page.GetComponentByID<CompactMergeEditor>("a2d95a12-43d7-46ab-b67c-837f433458dc");
                FrameworkUnitTestAssertion.Assert(runAtStartupMergeEditor.IsLoaded, "CompactMergeEditor as 'compactMergeEditorWithValidationRuleRunAtStartup' is not loaded on the form");

                CompactMergeEditor runOnAllOutCOmeMergeEditor = page.GetComponentByID<CompactMergeEditor>("2983cc3a-4ce0-43fb-9872-c154fd5bebdb");
                FrameworkUnitTestAssertion.Assert(runOnAllOutCOmeMergeEditor.IsLoaded, "CompactMergeEditor as 'compactMergeEditorWithValidationRuleRunOnAllOutcome' is not loaded on the form");

                CompactMergeEditor runOnValueMergeEditor = page.GetComponentByID<CompactMergeEditor>("c6f308c1-cef4-4b99-83d8-cf84abff84cb");
                FrameworkUnitTestAssertion.Assert(runOnValueMergeEditor.IsLoaded, "CompactMergeEditor as 'compactMergeWithValidationRuleRunOnValueChange' is not loaded on the form");

                CompactMergeEditor onExitMergeEditor = page.GetComponentByID<CompactMergeEditor>("866e0e6d-b49c-47e1-9539-7b66c15c0a79");
                FrameworkUnitTestAssertion.Assert(onExitMergeEditor.IsLoaded, "CompactMergeEditor as 'compactMergeWithValidationRuleRunOnExit' is not loaded on the form");

                CompactMergeEditor mergeEditorWithStaticInput = page.GetComponentByID<CompactMergeEditor>("d25dc091-c85f-4343-9a1d-030c1303064d");
                FrameworkUnitTestAssertion.Assert(mergeEditorWithStaticInput.IsLoaded, "CompactMergeEditor as 'compactMergeWitStaticInput' is not loaded on the form");

                SilverButton button = page.GetComponentByID<SilverButton>("863c4044-c895-47cb-975b-e75378cf1eec");

                //Trigger On Load
                FrameworkUnitTestAssertion.Assert(runAtStartupMergeEditor.HasValidationWithMessage("Value should be admin"), "Fail : Validation on silver compact merge editor labeled as 'Validation Rule Run At Startup' does not appear even rule run on startup set to true.");

                //Val Rule - Run On Button Click
                button.Click();
                
                page.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(runAtStartupMergeEditor.HasValidations(), "Required validation does not appear on 'compactMergeEditorWithValidationRuleRunAtStartup' control after clicking on submit button.");

                // DataName is set on the page-model object before HasRequiredValidation, the check
                // that follows it.
                runAtStartupMergeEditor.DataName = "compactMergeEditorWithValidationOnStartUp";
                FrameworkUnitTestAssertion.Assert(runAtStartupMergeEditor.HasRequiredValidation(), "Required validation does not appear on 'compactMergeEditorWithValidationRuleRunAtStartup' control after clicking on submit button.");

                //Val Rule - Val Source 'Flow'
                FrameworkUnitTestAssertion.Assert(runOnValueChangeMergeEditor.HasValidationWithMessage("Input Value Should Be 'admin'"), "Fail : Validation on silver merge editor labeled as 'compactMergeEditor With Validation Rule (Trigger - Value Change)' does not appear even rule triggered on value change.");

                var mergeDialog = runOnValueChangeMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "Decisions";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
            
                FrameworkUnitTestAssertion.Assert(runOnValueChangeMergeEditor.HasValidationWithMessage("Input Value Should Be 'admin'"), "Fail : Validation on silver merge editor labeled as 'compactMergeEditor With Validation Rule (Trigger - Value Change)' does not appear even rule triggered on value change.");


                mergeDialog = runOnValueChangeMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "admin";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                // WaitUntilAllValidationsGone returns a bool, so the assertion fails if messages
                // remain when the wait ends.
                FrameworkUnitTestAssertion.Assert(runOnValueChangeMergeEditor.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from silver merge editor labeled as 'compactMergeEditor With Validation Rule (Trigger - Value Change)' if value passed to it's rule is correct.");

                //Val Rule - Rule Type - 'Warning'
                FrameworkUnitTestAssertion.Assert(runOnAllOutCOmeMergeEditor.GetAllWarningValidations().Any(a => a == "Value should be admin"), "Default required Message is not getting override with given required Message ");

                // Saving a non-matching value must keep the warning; the later "admin" save must
                // clear it.
                mergeDialog = runOnAllOutCOmeMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "Decisions";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
               
                FrameworkUnitTestAssertion.Assert(runOnAllOutCOmeMergeEditor.GetAllWarningValidations().Any(a => a == "Value should be admin"), "Fail : Validation on silver merge editor labeled as 'mergeEditor With Validation Rule (Run On Value Change)' does not appear even rule run on value changed.");

                mergeDialog = runOnAllOutCOmeMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "admin";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(runOnAllOutCOmeMergeEditor.WaitUntilAllValidationsGone(),"Fail: Validation should get remove from silver merge editor labeled as 'mergeEditor With Validation Rule (Run On Value Change)' if value passed to it's rule is correct.");

                //Val Rule - Run On
                mergeDialog = runOnValueMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "Decisions";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(runOnValueMergeEditor.HasValidationWithMessage("Input Value Should Be 'admin'"),"Fail : Validation on 'compactMergeWithValidationRuleRunOnValueChange' does not appear even rule triggered on value change.");
                mergeDialog = runOnValueMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "admin";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(runOnValueMergeEditor.WaitUntilAllValidationsGone(), "Fail : Validation on 'mergeEditorWithValidationRuleRunOnValueChange' should get removed after rule triggered on value change.");

                // Setting "admin" here clears the startup editor's rule message, which stayed in
                // place since load.
                mergeDialog = runAtStartupMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "admin";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
 
                FrameworkUnitTestAssertion.Assert(runAtStartupMergeEditor.WaitUntilAllValidationsGone(), "Fail : Validation on 'compactMergeEditorWithValidationRuleRunAtStartup' should get removed after rule triggered on value change.");

                // The on-exit editor follows the same pair: "decisions" must raise the message and
                // "admin" must remove it.
                mergeDialog = onExitMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "decisions";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
 
                FrameworkUnitTestAssertion.Assert(onExitMergeEditor.HasValidationWithMessage("Input Value Should Be 'admin'"),"Fail : Validation on 'compactMergeWithValidationRuleRunOnExit' does not appear even rule evaluates false that trigger on exit.");

                mergeDialog = onExitMergeEditor.ClickMergeEditLink();
                mergeDialog.Text = "admin";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
 
                FrameworkUnitTestAssertion.Assert(onExitMergeEditor.WaitUntilAllValidationsGone(), "Fail : Validation on 'compactMergeWithValidationRuleRunOnExit' should get removed after rule evaluates true that trigger on exit.");

                //Access Merge Editor With Static Input
                mergeEditorWithStaticInput.AssertUntilTextMatch("This is a Compact Merge Editor", "Fail: Compact Merge Editor value does not matched on form load.",TimeSpan.FromSeconds(5));

                mergeDialog = mergeEditorWithStaticInput.ClickMergeEditLink();
                // Clears the value and then submits, so the required rule fires and shows its
                // overridden message.
                mergeDialog.Text = string.Empty;
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
                button.Click();

                FrameworkUnitTestAssertion.Assert(mergeEditorWithStaticInput.HasValidationWithMessage("Value should be specified"), "Fail : Compact Merge Editor with name: 'compactMergeWitStaticInput' should have required validation with override required message");

                // A valid value followed by the button click lets the flow move past this form.
                mergeDialog = mergeEditorWithStaticInput.ClickMergeEditLink();
                mergeDialog.Text = "admin";
                mergeDialog.Save();
                mergeDialog.WaitUntilSpinnerGone();
                button.Click();

                //Open Form 2
                page.WaitUntilSpinnerGone();
                CompactMergeEditor onNextForm = page.GetComponentByID<CompactMergeEditor>("ed529064-47ce-48b6-bfc8-82954a62e398");
                // Uses a 5 second visibility wait as the last check that the flow reached the next
                // form.
                FrameworkUnitTestAssertion.Assert(onNextForm.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Fail : compactMergeEditorOnNextForm does not visible on next form.");

            });
        }

    }
}
