/*
 * Browser tests for the validation-issues display control on one run-flow form. BasicTest types
 * values into a text box and a text area and expects a fatal message from the text box and a
 * warning from the text area to appear and then disappear, with the control's Text empty, then
 * set, then empty again. It then opens the same form in the designer and checks the design-time
 * text of the same component. PropertiesTest clicks submit and then checks initial state, custom
 * CSS and styles, rule-driven enable and visibility, flow-data-driven state and alignment. Most of
 * its checks go through an ExceptionHolder, and expHolder.Assert() is its last step.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Display_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Display Controls")]
    [TestFixture]
    public class SilverControlValidationIssuesWebTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                RunFlowPage page = new RunFlowPage(driver, "fe4512b7-ba4f-11e7-9c09-902b34b3f4ae");
                SilverControlValidationIssues fatalValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("fd9fd0fd-af01-4084-8819-07907528d405");
                SilverControlValidationIssues warningValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("f043ca4e-51f6-456c-b177-02c77165e08d");
                SilverTextBox textBoxControl = page.GetComponentByID<SilverTextBox>("4034b900-5d80-4481-a5a2-0e3dbfde542a");
                SilverTextArea textAreaControl = page.GetComponentByID<SilverTextArea>("d1029b38-1977-4d66-8eca-354a1afc36eb");
                SilverButton submitButtonControl = page.GetComponentByID<SilverButton>("95ba91bb-7b89-430c-885d-c5f5f1161c9c");

                //Assert
                FrameworkUnitTestAssertion.Assert(fatalValidationDisplayControl.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + fatalValidationDisplayControl.HelpMessage + "'");
                // Read before any input is entered, so an empty value is expected here despite the
                // variable's name.
                string validationDisplayControlValueWhenAnyValidationIssue = fatalValidationDisplayControl.Text;
                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(validationDisplayControlValueWhenAnyValidationIssue), "Fail: ControlValidationIssues does not has empty value when there is no validation on the source control, getting value as '" + validationDisplayControlValueWhenAnyValidationIssue + "'");

                // "Wave" in both inputs is the value expected to raise the fatal issue on the text
                // box and the warning on the text area.
                textBoxControl.Text = "Wave";
                textAreaControl.Text = "Wave";
                FrameworkUnitTestAssertion.Assert(fatalValidationDisplayControl.GetFatalErrorMessage == "Fatal Validation Of Text Box", "Validation Display control does not display fatal validation of TextBox, Expected:'Validation Rule Broken', Getting:" + fatalValidationDisplayControl.GetFatalErrorMessage + ".");
                FrameworkUnitTestAssertion.Assert(warningValidationDisplayControl.GetWarningErrorMessage == "Warning Validation Of Text Area", "Validation Display control does not display warning validation of Text Area, Expected:'Validation Rule Broken', Getting:" + warningValidationDisplayControl.GetWarningErrorMessage + ".");

                // Once the fatal issue shows, the control's Text is expected to equal the fatal
                // message itself.
                validationDisplayControlValueWhenAnyValidationIssue = fatalValidationDisplayControl.Text;
                FrameworkUnitTestAssertion.Assert(validationDisplayControlValueWhenAnyValidationIssue == "Fatal Validation Of Text Box", "Fail: ControlValidationIssues does not has expected vale when the source control has validation, expected 'Fatal Validation Of Text Box' but getting '" + validationDisplayControlValueWhenAnyValidationIssue + "'");

                // "admin" is the value expected to clear both validation issues; the two checks
                // below depend on that.
                textBoxControl.Text = "admin";
                textAreaControl.Text = "admin";

                FrameworkUnitTestAssertion.Assert(fatalValidationDisplayControl.IsFatalValidationGone(), "Fatal Validation is still visible on Validation Display Control even when Text Box does not have validation on it.");
                FrameworkUnitTestAssertion.Assert(warningValidationDisplayControl.IsWarningValidationGone(), "Warning Validation is still visible on Validation Display Control even when Text Area does not have validation on it");

                // After the issues clear, the Text is expected to return to empty, matching the
                // first read.
                validationDisplayControlValueWhenAnyValidationIssue = fatalValidationDisplayControl.Text;
                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(validationDisplayControlValueWhenAnyValidationIssue), "Fail: ControlValidationIssues does not has empty value when validation is gone from the source control, getting value as '" + validationDisplayControlValueWhenAnyValidationIssue + "'");

                //Validate at design time
                FormDesigner page2 = new FormDesigner(driver, "95f0ca8f-ba4f-11e7-9c09-902b34b3f4ae", "1de111dc-ba50-11e7-9c09-902b34b3f4ae", "formId", "admin@company.example", "admin");
                // Waiting for the spinner first lets the header and components finish loading
                // before they are read.
                page2.WaitUntilSpinnerGone();
                page2.Header.AssertEntityName("BasicTestForm", "Fail: Correct form name is not displayed on designer header,");
                SilverControlValidationIssues fatalValidationDisplayControlDesign = page2.GetComponentByID<SilverControlValidationIssues>("fd9fd0fd-af01-4084-8819-07907528d405");
                validationDisplayControlValueWhenAnyValidationIssue = fatalValidationDisplayControlDesign.Text;
                // At design time the control shows fixed placeholder text rather than any
                // validation message.
                FrameworkUnitTestAssertion.Assert(validationDisplayControlValueWhenAnyValidationIssue == "Control Validation Display", "Fail: ControlValidationIssues control dies not has expected text at design time, expected 'Control Validation Display' but getting '" + validationDisplayControlValueWhenAnyValidationIssue + "'");
            });
        }

        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                RunFlowPage page = new RunFlowPage(driver, "fe4512b7-ba4f-11e7-9c09-902b34b3f4ae");
                SilverControlValidationIssues validationDisplayWithCSS = page.GetComponentByID<SilverControlValidationIssues>("6a8ca72e-7d53-4d45-9e69-4066f4198e47");
                SilverControlValidationIssues validationDisplayShowsWithCustomStyle = page.GetComponentByID<SilverControlValidationIssues>("3081926b-7704-4b80-bf2d-5f04c636b1f2");
                SilverControlValidationIssues initiallyDisabledValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("c2372f0c-0311-4d10-adef-349f2b9ef3b0");
                SilverControlValidationIssues initiallyHiddenValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("edd949fd-d0c6-4a1d-8361-2201484ba274");
                SilverControlValidationIssues enableDisableViaRuleValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("90f26e63-acce-4eb3-874d-c0eb9dc5854d");
                SilverControlValidationIssues hideShowViaRuleValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("762ca2ae-d71e-4d8b-9bf8-69c9362ee3ea");
                SilverControlValidationIssues fatalValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("fd9fd0fd-af01-4084-8819-07907528d405");
                SilverControlValidationIssues warningValidationDisplayControl = page.GetComponentByID<SilverControlValidationIssues>("f043ca4e-51f6-456c-b177-02c77165e08d");
                SilverControlValidationIssues validationDisplayWithLeftAndMiddleAlignment = page.GetComponentByID<SilverControlValidationIssues>("9cd51db5-ee98-4e73-8ed2-271ad5a56337");
                SilverControlValidationIssues validationDisplayWithRightAndTopAlignment = page.GetComponentByID<SilverControlValidationIssues>("81c28a32-6ed4-44f7-963b-171b61abae93");
                SilverControlValidationIssues validationDisplayWithCenterAndBottomAlignment = page.GetComponentByID<SilverControlValidationIssues>("b15e2607-bed3-48ce-bcc1-c036925b480d");
                SilverTextBox textBoxControl = page.GetComponentByID<SilverTextBox>("4034b900-5d80-4481-a5a2-0e3dbfde542a");
                SilverTextArea textAreaControl = page.GetComponentByID<SilverTextArea>("d1029b38-1977-4d66-8eca-354a1afc36eb");
                SilverButton submitButtonControl = page.GetComponentByID<SilverButton>("95ba91bb-7b89-430c-885d-c5f5f1161c9c");
                // Collects the checks passed to Execute below; expHolder.Assert() at the end of
                // the test reports through this holder.
                ExceptionHolder expHolder = new ExceptionHolder();

                //Assert
                submitButtonControl.Click();
                expHolder.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledValidationDisplayControl.IsDisabled(), "Initially disabled control validation display is enabled."));
                expHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!initiallyHiddenValidationDisplayControl.IsVisible(), "Initially hidden control validation display is visible."));
                // Expected values use the rgba(...) and numeric font-weight forms, not hex colours
                // or words such as bold.
                expHolder.Execute(() => validationDisplayWithCSS.AssertCssStyle("font-size", "18px", "Custom CSS - Font Size applied on control validation display does not match"));
                expHolder.Execute(() => validationDisplayWithCSS.AssertCssStyle("background-color", "rgba(42, 164, 235, 1)", "Custom CSS - Background Color applied on control validation display does not match"));
                expHolder.Execute(() => validationDisplayWithCSS.AssertCssStyle("color", "rgba(255, 255, 255, 1)", "Custom CSS - Color applied to input on control validation display does not match"));
                expHolder.Execute(() => validationDisplayWithCSS.AssertCssStyle("font-weight", "700", "Custom CSS - Font Weight applied to control validation display does not match"));
                expHolder.Execute(() => validationDisplayWithCSS.AssertCssStyle("text-transform", "uppercase", "Custom CSS - Text Transform applied to control validation display does not match"));
                expHolder.Execute(() => validationDisplayShowsWithCustomStyle.AssertCssStyle("color", "rgba(255, 0, 0, 1)", "Custom Style - Color applied on control validation display does not match"));
                expHolder.Execute(() => validationDisplayShowsWithCustomStyle.AssertCssStyle("font-size", "12px", "Custom Style - Font Size applied on control validation display control does not match"));
                expHolder.Execute(() => validationDisplayShowsWithCustomStyle.AssertCssStyle("font-style", "italic", "Custom Style - Font Style applied on control validation display does not match"));
                expHolder.Execute(() => validationDisplayShowsWithCustomStyle.AssertCssStyle("font-weight", "700", "Custom Style - Font Weight does not applied on control validation display does not match"));
                // Font family is checked with HasFontFamily rather than an exact CSS string
                // comparison.
                expHolder.Execute(() => FrameworkUnitTestAssertion.Assert(validationDisplayShowsWithCustomStyle.HasFontFamily("verdana"), "Fail : 'Custom Style - Font Family applied on control validation display does not match."));
                expHolder.Execute(() => validationDisplayShowsWithCustomStyle.AssertCssStyle("text-decoration", "underline", "Custom Style - Text Decoration does not applied on control validation display"));

                // Lowercase "wave" is the text-area value expected to make the rule false, which
                // should disable one display and hide the other.
                textAreaControl.Text = "wave";
                expHolder.Execute(() => FrameworkUnitTestAssertion.Assert(enableDisableViaRuleValidationDisplayControl.IsDisabled(), "Control validation display was expected to be disabled when rule evaluates false but it is enabled."));
                expHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!hideShowViaRuleValidationDisplayControl.IsVisible(), "Control validation display was expected to be hidden when rule evaluates false but it is visible."));

                // "admin" is expected to make the rule true, and the two waits below give each
                // control up to one second to become visible and enabled.
                textAreaControl.Text = "admin";
                expHolder.Execute(() => FrameworkUnitTestAssertion.Assert(hideShowViaRuleValidationDisplayControl.IsVisibleWithWait(TimeSpan.FromSeconds(1)), "Control validation display was expected to get visible when correct input is provided on text area and rule evaluates true, but it is hidden."));
                expHolder.Execute(() => FrameworkUnitTestAssertion.Assert(enableDisableViaRuleValidationDisplayControl.IsEnabledWithWait(TimeSpan.FromSeconds(1)), "Control validation display was expected to get enable when correct input is provided on text area and rule evaluates true, but it is disabled"));

                // These four controls take their initial state from flow data; they are looked up
                // only after the rule checks.
                SilverControlValidationIssues initiallyVisibleValidationDisplayControlViaFlowData = page.GetComponentByID<SilverControlValidationIssues>("4f56c4b0-14cf-48cb-b058-7098aba3b66f");
                SilverControlValidationIssues initiallyDisabledValidationDisplayControlViaFlowData = page.GetComponentByID<SilverControlValidationIssues>("f7da8b3a-ef5d-44df-b500-24df6c31b3a2");
                SilverControlValidationIssues initiallyHiddenValidationDisplayControlViaFlowData = page.GetComponentByID<SilverControlValidationIssues>("bca135cf-273a-470c-9fb6-08d165acbd79");
                SilverControlValidationIssues initiallyEnabledValidationDisplayControlViaFlowData = page.GetComponentByID<SilverControlValidationIssues>("713f54c4-2f43-4b69-a83c-ebeae5a037c7");

                // These four asserts are called directly, not through expHolder.Execute. By the
                // code, the control named initially disabled must be enabled and the one named
                // initially enabled must be disabled, matching the flow-input values given in the
                // failure messages.
                FrameworkUnitTestAssertion.Assert(!initiallyDisabledValidationDisplayControlViaFlowData.IsDisabled(), "Fail : Given true to its FlowInput then also controlValidationEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(!initiallyHiddenValidationDisplayControlViaFlowData.IsVisible(), "Fail : Given false to its FlowInput then also controlValidationHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(initiallyEnabledValidationDisplayControlViaFlowData.IsDisabled(), "Fail : Given false to its FlowInput then also controlValidationDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(initiallyVisibleValidationDisplayControlViaFlowData.IsVisible(), "Fail : Given true to its FlowInput then also controlValidationVisibleFromFlowData is not visible on form ");

                // Horizontal alignment is passed capitalised ("Left", "Right", "Center") while
                // vertical alignment is lowercase ("middle", "top", "bottom").
                expHolder.Execute(() => validationDisplayWithLeftAndMiddleAlignment.AssertVerticalAlignmentStyle("middle", "Vertical alignment applied on control validation display does not match"));
                expHolder.Execute(() => validationDisplayWithLeftAndMiddleAlignment.AssertAlignmentStyle("Left", "Alignment applied control validation display does not match"));

                expHolder.Execute(() => validationDisplayWithRightAndTopAlignment.AssertVerticalAlignmentStyle("top", "Vertical alignment applied on control validation display does not match"));
                expHolder.Execute(() => validationDisplayWithRightAndTopAlignment.AssertAlignmentStyle("Right", "Alignment applied control validation display does not match"));

                expHolder.Execute(() => validationDisplayWithCenterAndBottomAlignment.AssertVerticalAlignmentStyle("bottom", "Vertical alignment applied on control validation display does not match"));
                expHolder.Execute(() => validationDisplayWithCenterAndBottomAlignment.AssertAlignmentStyle("Center", "Alignment applied control validation display does not match"));

                // Last step of the test, called after every Execute above so all the collected
                // checks go through the holder.
                expHolder.Assert();
            });
        }
    }
}
