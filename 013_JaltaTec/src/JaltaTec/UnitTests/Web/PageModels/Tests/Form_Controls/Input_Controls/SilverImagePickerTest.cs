/*
 * Runs browser tests against the SilverImagePicker form control, one per [Test] method, each
 * handing a lambda to WebTestRunner.RunTest that receives a driver. Each test opens a flow by its
 * id in a RunFlowPage, looks up components by id with GetComponentByID, acts on them (selecting
 * images by label, clicking buttons, tabbing, sending keys) and checks results through
 * FrameworkUnitTestAssertion.Assert, which takes a condition and a failure message. All tests
 * except DisplayAttributeTest wait for a spinner before the first lookup. After each
 * WaitForFormSubmit the tests look components up again, so later steps use handles from the form
 * now showing. The class has no fields, so the tests share no state in code, though TabbingTest
 * opens the same flow and component ids as VisibilityTest.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Serilog;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
  /// <summary>
  /// Groups the fixture under the "Form Controls" and "Form Input Controls" categories; the tests
  /// inherit from BaseUnitTest and each opens its own flow, so they do not depend on the order in
  /// which they run.
  /// </summary>
  [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
  [TestFixture]
  public class SilverImagePickerTest : BaseUnitTest
  {
    /// <summary>
    /// Checks required validation, selection on multi-select and single-select pickers, the help
    /// message and a label tooltip, and then checks that the selections are still shown after
    /// moving to the next form.
    /// </summary>
    [Test]
    public void BasicTest()
    {
      // Everything in the test runs inside this lambda, and every browser action in it goes
      // through the driver that RunTest supplies.
      WebTestRunner.RunTest(driver =>
      {
        // The string is the id of the flow to open; the components looked up below must belong to
        // the first form of that flow.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "490a4755-7c73-11e9-bc18-080027f9aaca");
        // Waits for the spinner before any lookup, so that GetComponentByID and IsLoaded run
        // against a rendered form rather than one still loading.
        runFlowPage.WaitUntilSpinnerGone();

        // Check if required fields are loaded on the page or not
        var multiSelectImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("742b3a36-401a-4f67-a561-16fd7418c609");
        // Each handle is checked with IsLoaded straight after its lookup, so a missing control
        // fails here with a message naming it rather than failing later on a click or selection.
        FrameworkUnitTestAssertion.Assert(multiSelectImagePicker.IsLoaded, "Fail: SilverImagePicker as 'multiSelectImagePicker' is not loaded on the form.");

        // The single-select picker's id is looked up again on the second form, which means the
        // same id is expected to resolve on both forms.
        var singleSelectImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("29e98e99-1d1a-4fe1-90c8-43a0ca9f5ed9");
        FrameworkUnitTestAssertion.Assert(singleSelectImagePicker.IsLoaded, "Fail: SilverImagePicker as 'singleSelectImagePicker' is not loaded on the form.");

        // The same button id is used for the next button on the first and second forms of this
        // flow, and again in KeyTriggerTest.
        var nextButton = runFlowPage.GetComponentByID<SilverButton>("9776097d-3e86-42cc-bfb0-943fddf9a4c1");
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");
        // Clicks next while nothing is selected; the assertions that follow expect this to raise
        // required validation on both pickers.
        nextButton.Click();
        // Waits only for the spinner, not for a form submit, because the following steps still act
        // on the first form's pickers.
        runFlowPage.WaitUntilSpinnerGone();

        // Validations should show
        multiSelectImagePicker.DataName = "MultiSelectedImagePicker";
        // Both DataName values are set before HasRequiredValidation is called; the pickers are
        // asserted with these names from here on.
        singleSelectImagePicker.DataName = "SingleSelectedImagePicker";

        // Passes only if the multi-select picker reports required validation after the empty
        // submit attempt above.
        FrameworkUnitTestAssertion.Assert(
          multiSelectImagePicker.HasRequiredValidation(), 
          "Required Validation is not showing on multiSelectImagePicker whose outcome scenario is set to required");

        // Same check for the single-select picker, which is also set to required.
        FrameworkUnitTestAssertion.Assert(
          singleSelectImagePicker.HasRequiredValidation(), 
          "Required Validation is not showing on singleSelectImagePicker whose outcome scenario is set to required");

        // Select images from image picker 
        multiSelectImagePicker.SelectImagesByLabelName("Bird", "Jerry", "Angry Birds", "Flower");
        // Four labels were clicked, but the assertion checks that only Bird, Jerry and Angry Birds
        // are reported as selected; Flower is not part of the check.
        FrameworkUnitTestAssertion.Assert(
          multiSelectImagePicker.HasImagesSelected("Bird", "Jerry", "Angry Birds"),
          "Fail: Images does not get selected on multiSelectImagePicker after clicking on it");

        // The single-select picker gets one label, and the next assertion checks that Bird is
        // selected.
        singleSelectImagePicker.SelectImagesByLabelName("Bird");
        // Passes only if HasImagesSelected returns true for the single label Bird.
        FrameworkUnitTestAssertion.Assert(
          singleSelectImagePicker.HasImagesSelected("Bird"),
          "Fail: Images does not get selected on singleSelectImagePicker after click on it");

        // Check for Help message
        FrameworkUnitTestAssertion.Assert(
          multiSelectImagePicker.HelpMessage == WebTestConstants.HelpMessage,
          "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage 
          + "' and actual is '" + multiSelectImagePicker.HelpMessage + "'");

        // Hover mouse on any image in single select image picker to show label tooltip
        singleSelectImagePicker.Hover("This is the file having '++' in Name");

        // Check for tool tip exist on image label when mouse hover on any image
        FrameworkUnitTestAssertion.Assert(singleSelectImagePicker.HasToolTipDisplayed(), 
          "Fail:  ToolTip is not displayed when label name is long");

        // Check for tool tip text when mouse hover on any image's label
        FrameworkUnitTestAssertion.Assert(
            singleSelectImagePicker.GetToolTipText == "This is the file having '++' in Name",
            "Fail: Label ToolTip text does not matched, Expected: 'This is the file having '++' in Name' and Actual: " + singleSelectImagePicker.GetToolTipText);

        // Hit next button and wait for form to load
        nextButton.Click();
        // Waits for the form submit this time because the next lookups target controls on the
        // second form.
        runFlowPage.WaitForFormSubmit();

        // Check if required fields are loaded on the page or not
        var multiSelectImagePickerOnNextForm = runFlowPage.GetComponentByID<SilverImagePicker>("d1621c02-6509-4840-8753-2205b6c45c19");
        // The second-form multi-select picker has its own id, unlike the single-select picker and
        // the button, which reuse first-form ids.
        FrameworkUnitTestAssertion.Assert(multiSelectImagePickerOnNextForm.IsLoaded,
          "Fail: SilverImagePicker as 'multiSelectImagePicker' is not loaded on the second form.");

        // Reuses the first form's single-select id, so this handle is a fresh lookup made after
        // the submit.
        var singleSelectImagePickerOnNextForm = runFlowPage.GetComponentByID<SilverImagePicker>("29e98e99-1d1a-4fe1-90c8-43a0ca9f5ed9");
        // Confirms the second-form single-select picker loaded before its selection is read.
        FrameworkUnitTestAssertion.Assert(singleSelectImagePickerOnNextForm.IsLoaded,
          "Fail: SilverImagePicker as 'singleSelectImagePicker' is not loaded on the second form.");

        // Fresh lookup of the button by the same id, made after the submit; only its IsLoaded
        // state is checked.
        var nextButtonOnNextForm = runFlowPage.GetComponentByID<SilverButton>("9776097d-3e86-42cc-bfb0-943fddf9a4c1");
        // The second-form button is only checked for loading; it is not clicked in this test.
        FrameworkUnitTestAssertion.Assert(nextButtonOnNextForm.IsLoaded, "Fail: SilverButton is not loaded on the second form.");

        // Check for images selected previously on first form after hit next
        FrameworkUnitTestAssertion.Assert(
          multiSelectImagePickerOnNextForm.HasImagesSelected("Bird", "Jerry", "Angry Birds"),
          "Fail: Images does not get selected on multiSelectImagePicker on next form");

        // Passes if Bird, chosen on the first form, shows as selected on the second form's
        // single-select picker.
        FrameworkUnitTestAssertion.Assert(
          singleSelectImagePickerOnNextForm.HasImagesSelected("Bird"),
          "Fail: Images does not get selected on singleSelectImagePicker on next form");
      });
    }

    /// <summary>
    /// Checks validation that shows on startup, on value change, at warning level and with a flow
    /// validation source, then break-level and warning-level styling and messages on the second
    /// form.
    /// </summary>
    [Test]
    public void ValidationTest()
    {
      // As in the other tests, all steps use the driver supplied to this lambda.
      WebTestRunner.RunTest(driver =>
      {
        // Opens the validation flow; the four pickers and the next button below belong to its
        // first form.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "f509b261-9676-11e9-b1c3-e0d55e9239a6");
        // The spinner wait comes before the lookups, because the startup validation is asserted
        // before any user action.
        runFlowPage.WaitUntilSpinnerGone();

        // Check if required fields are loaded on the page or not
        var imagePickerWithValidationOnStartup = runFlowPage.GetComponentByID<SilverImagePicker>("5da5288a-53d8-42a5-9b7c-d9a0b38b82f4");
        // The startup picker must be loaded before its message is read, because that message must
        // be present before anything is selected.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationOnStartup.IsLoaded, "Fail: SilverImagePicker as 'validationOnStartup' is not loaded on the form.");

        var imagePickerWithValidationOnValueChange = runFlowPage.GetComponentByID<SilverImagePicker>("a79592e8-fa05-45da-9770-e9871417a9d5");
        // The value-change picker has no validation at load; the test triggers it by selecting
        // Angry Birds.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationOnValueChange.IsLoaded, "Fail: SilverImagePicker as 'validationOnValueChange' is not loaded on the form.");

        var imagePickerWithWarningValidation = runFlowPage.GetComponentByID<SilverImagePicker>("23c52792-9a30-4c97-af49-e9f8ae5066b2");
        // The warning picker is checked with HasWarningValidations rather than by message text.
        FrameworkUnitTestAssertion.Assert(imagePickerWithWarningValidation.IsLoaded, "Fail: SilverImagePicker as 'warningValidation' is not loaded on the form.");

        var imagePickerWithValidationSourceAsFlow = runFlowPage.GetComponentByID<SilverImagePicker>("232fb4f2-0d41-4cde-bfd5-5b750b3891d9");
        // The flow-source picker follows the same Angry Birds then Cat sequence as the
        // value-change picker.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationSourceAsFlow.IsLoaded, "Fail: SilverImagePicker as 'validationSourceAsFlow' is not loaded on the form.");

        var nextButton = runFlowPage.GetComponentByID<SilverButton>("1b0893bc-f16d-4047-a374-981653e45ceb");
        // Confirms the next button loaded; it is clicked only after all four first-form pickers
        // have been brought to a passing state.
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

        // Check for validation when image picker having 'validation on startup' is selected and validation descriptions 
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationOnStartup.HasValidationWithMessage("Please Select Cat"), "Fail: Validation does not shown on startup");
        // Selecting Cat is the passing choice; every picker in this test clears its validation
        // after Cat is chosen.
        imagePickerWithValidationOnStartup.SelectImagesByLabelName("Cat");
        // WaitUntilAllValidationsGone returns a boolean, and the assertion passes only if the
        // validation went away after Cat was selected.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationOnStartup.WaitUntilAllValidationsGone(), "Fail: Validation is still present on 'validationOnStartup' image picker even after rule evaluates true");
    
        // Check for validation when image picker having 'validation on value change' is selected and validation descriptions 
        imagePickerWithValidationOnValueChange.SelectImagesByLabelName("Angry Birds");
        // Angry Birds is the failing choice, so "Please Select Cat" must appear after this
        // selection.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationOnValueChange.HasValidationWithMessage("Please Select Cat"), "Fail: Validation does not shown on value change");
        // Switching to Cat must clear the value-change validation before moving on.
        imagePickerWithValidationOnValueChange.SelectImagesByLabelName("Cat");
        // If this fails, the picker still shows its validation after the passing selection.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Validation is still present on 'validationOnValueChange' image picker even after rule evaluates true");

        // Check for warning validation when image picker is selected
        imagePickerWithWarningValidation.SelectImagesByLabelName("Angry Birds");
        // At warning level the check is HasWarningValidations, not a message match.
        FrameworkUnitTestAssertion.Assert(imagePickerWithWarningValidation.HasWarningValidations(), "Fail: Warning Validation does not shown on value change");
        // Cat also clears the warning-level validation.
        imagePickerWithWarningValidation.SelectImagesByLabelName("Cat");
        // Passes only if the warning validation is gone after Cat is selected.
        FrameworkUnitTestAssertion.Assert(imagePickerWithWarningValidation.WaitUntilAllValidationsGone(), "Fail: Warning Validation is still present on 'warningValidation' image picker even after rule evaluates true");

        // Check for validation when image picker having 'validation source as flow' is selected and validation descriptions
        imagePickerWithValidationSourceAsFlow.SelectImagesByLabelName("Angry Birds");
        // Same failing-then-passing sequence, with the rule coming from the flow rather than from
        // the control.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationSourceAsFlow.HasValidationWithMessage("Please Select Cat"), "Fail: Validation does not shown on value change when validation source as flow");
        // Cat brings the flow-source rule to true.
        imagePickerWithValidationSourceAsFlow.SelectImagesByLabelName("Cat");
        // Passes only if the flow-source validation clears after Cat is selected.
        FrameworkUnitTestAssertion.Assert(imagePickerWithValidationSourceAsFlow.WaitUntilAllValidationsGone(), "Fail: Validation is still present on 'validationSourceAsFlowm' image picker even after rule evaluates true when validation source as flow");

        // Jump on next form
        nextButton.Click();
        // The second form's lookups below need the submit to finish first.
        runFlowPage.WaitForFormSubmit();

        // Check if required fields are loaded on the page or not
        var breakLevelImagePickerAtControlLevel = runFlowPage.GetComponentByID<SilverImagePicker>("04fb8bc8-e43b-4107-b81b-453b4003003b");
        // Of these lookups, only the warning-level control picker is checked with IsLoaded before
        // use.
        var warningLevelImagePickerAtControlLevel = runFlowPage.GetComponentByID<SilverImagePicker>("0170a129-a786-40a8-a872-0aca5cad1058");
        // The form-level picker is checked only through its message and AssertCustomValidation;
        // Cat is never selected on it.
        var breakLevelImagePickerAtFormLevel = runFlowPage.GetComponentByID<SilverImagePicker>("594a4124-e570-48bd-af2d-0006261c01e0");
        // This picker is checked both before and after Cat is selected, with different expected
        // colours each time.
        var breakLevelImagePickerWithCustomCssDisplayIcon2Outline2 = runFlowPage.GetComponentByID<SilverImagePicker>("cead7849-7171-4f4d-a552-72fc9d88ee10");
        // This warning-level picker uses Surround outline and IconAndText display, unlike the
        // control-level warning picker.
        var warningLevelImagePickerWithCustomCssDisplayIcon2Outline2 = runFlowPage.GetComponentByID<SilverImagePicker>("5d694c6e-0489-4197-a54e-8c8de6298141");
        var nextButtonOnNextForm = runFlowPage.GetComponentByID<SilverButton>("0113b8be-8066-4a04-aff3-6a81db565500");

        // Check warning level image picker validation
        FrameworkUnitTestAssertion.Assert(warningLevelImagePickerAtControlLevel.IsLoaded, "Fail: warningLevelImagePickerAtControlLevel is not loaded on form.");
        // Angry Birds is the failing choice for the warning-level picker.
        warningLevelImagePickerAtControlLevel.SelectImagesByLabelName("Angry Birds");
        // Passes only if warning validation appears after the failing selection.
        FrameworkUnitTestAssertion.Assert(warningLevelImagePickerAtControlLevel.HasWarningValidations(), "Fail: Warning Validation does not shown on value change");
        // Checks outline Underline and display Icon together with the two rgba colour strings
        // "rgba(48, 117, 255, 1)" and "rgba(191, 228, 255, 1)".
        warningLevelImagePickerAtControlLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(48, 117, 255, 1)", 
          "rgba(191, 228, 255, 1)");

        // Select angry birds on warning level image picker with custom validation css
        warningLevelImagePickerWithCustomCssDisplayIcon2Outline2.SelectImagesByLabelName("Angry Birds");
        // The assertion matches this warning-level picker by its message text rather than with
        // HasWarningValidations.
        FrameworkUnitTestAssertion.Assert(warningLevelImagePickerWithCustomCssDisplayIcon2Outline2.HasValidationWithMessage("Please Select Cat"),
          "Fail : Validation on ImagePicker labeled as 'Warning Level Validation On Currency Box' does not appear even validation rule failed.");
        // Expects Surround outline, IconAndText display and the colour strings "rgba(0, 176, 240,
        // 1)" and "rgba(211, 236, 185, 1)".
        warningLevelImagePickerWithCustomCssDisplayIcon2Outline2.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 176, 240, 1)", 
          "rgba(211, 236, 185, 1)");

        //jump to enter break level form values
        nextButtonOnNextForm.Click();
        // No form-submit wait follows the click; the assertions expect the break-level rules to
        // show messages on this same form.
        FrameworkUnitTestAssertion.Assert(breakLevelImagePickerAtControlLevel.HasValidationWithMessage("Please Select Cat"),
          "Fail : Validation on ImagePicker labeled as 'Break Level Validation On Currency Box (Outline - Surround & Display - IconText)' does not appear even validation rule failed.");
        // The form-level picker must show the same "Please Select Cat" message as the
        // control-level one.
        FrameworkUnitTestAssertion.Assert(breakLevelImagePickerAtFormLevel.HasValidationWithMessage("Please Select Cat"),
        "Fail : Validation on ImagePicker labeled as 'Break Level Validation On Currency Box (Outline - Off & Display - Text)' does not appear even validation rule failed.");
        // The custom-CSS break-level picker must also show the message before any Cat selection.
        FrameworkUnitTestAssertion.Assert(breakLevelImagePickerWithCustomCssDisplayIcon2Outline2.HasValidationWithMessage("Please Select Cat"),
          "Fail : Validation on ImagePicker labeled as 'Break Level Validation On Currency Box' does not appear even validation rule failed.");
        // The button itself must carry the "Please Select Cat" message after the click.
        FrameworkUnitTestAssertion.Assert(nextButtonOnNextForm.HasValidationWithMessage("Please Select Cat"),
          "Fail : Validation on button control does not appear even validation rule failed.");

        // Failing-state style for the control-level break picker: Surround, IconAndText,
        // "rgba(255, 64, 64, 1)" and "rgba(255, 0, 0, 1)".
        breakLevelImagePickerAtControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 64, 64, 1)",
          "rgba(255, 0, 0, 1)");
        // The form-level picker expects outline Off and Text display with its own colour pair.
        breakLevelImagePickerAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(0, 0, 0, 1)", 
          "rgba(128, 202, 255, 1)");
        // Same outline, display and first colour as the control-level picker, but a different
        // second colour: "rgba(255, 255, 204, 1)".
        breakLevelImagePickerWithCustomCssDisplayIcon2Outline2.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 64, 64, 1)",
          "rgba(255, 255, 204, 1)");

        // Only two of the three break-level pickers receive Cat; the form-level picker is not
        // selected and is not checked again after this.
        breakLevelImagePickerAtControlLevel.SelectImagesByLabelName("Cat");
        // Cat also goes to the custom-CSS break-level picker before the clearing checks.
        breakLevelImagePickerWithCustomCssDisplayIcon2Outline2.SelectImagesByLabelName("Cat");
        // Validation must clear after the passing selection.
        FrameworkUnitTestAssertion.Assert(breakLevelImagePickerAtControlLevel.WaitUntilAllValidationsGone(),
          "Fail: Validation should get remove from image picker if rule run with correct input value.");
        // After clearing, the control-level picker must show the "ALL OK" valid message.
        FrameworkUnitTestAssertion.Assert(breakLevelImagePickerAtControlLevel.HasValidMessage("ALL OK"),
          "Fail: Valid validation message on image picker labeled as 'Break Level image picker At Control Level' does not found after sending valid value to it.");
        // Same clearing check for the custom-CSS picker.
        FrameworkUnitTestAssertion.Assert(breakLevelImagePickerWithCustomCssDisplayIcon2Outline2.WaitUntilAllValidationsGone(),
          "Fail: Validation should get remove from currency box if rule run with correct input value.");
        // The custom-CSS picker must also show "ALL OK".
        FrameworkUnitTestAssertion.Assert(breakLevelImagePickerWithCustomCssDisplayIcon2Outline2.HasValidMessage("ALL OK"),
          "Fail:Valid validation message on image picker labeled as 'Break Level Image Picker At Form Level' does not found after sending valid value to it.");

        // Check for validation CSS after entering correct value
        breakLevelImagePickerAtControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
          "rgba(0, 132, 180, 1)", "rgba(190, 227, 150, 1)");
        // Passing-state colours differ from the failing ones checked earlier: "rgba(192, 0, 0, 1)"
        // and "rgba(255, 242, 204, 1)" for this picker.
        breakLevelImagePickerWithCustomCssDisplayIcon2Outline2.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
          "rgba(192, 0, 0, 1)", "rgba(255, 242, 204, 1)");
      });
    }

    /// <summary>
    /// Checks initial visible and enabled settings, visibility rules driven by selections, and how
    /// two checkboxes set visibility and enablement on the second form, including a round trip
    /// through the previous button.
    /// </summary>
    [Test]
    public void VisibilityTest()
    {
      // Both passes through the second form run inside this single lambda.
      WebTestRunner.RunTest(driver =>
      {
        // TabbingTest opens this same flow and uses the same component ids.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "d3e54a61-966f-11e9-b1c3-e0d55e9239a6");
        // Waits for the spinner before the lookups.
        runFlowPage.WaitUntilSpinnerGone();

        // Check if required fields are loaded on the page or not
        var initiallyHiddenImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("9aa3cb19-d940-4f57-9be5-d00b74b05896");
        // Only this picker and the button get an IsLoaded check; the hidden and disabled pickers
        // are checked through their state below.
        var initiallyEnableAndVisibleImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("62f5b3a8-d965-4637-879c-b3d4cd27f949");
        FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleImagePicker.IsLoaded, "Fail: SilverImagePicker as 'initiallyEnableAndVisibleImagePicker' is not loaded on the form.");
        
        // The initially disabled picker is asserted only with IsDisabled.
        var initiallyDisableImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("1de6f685-bcf9-425d-ade9-4d0258582996");
        // Hidden at startup; it should become visible once Cat is selected on the value-change
        // picker.
        var visibilityOnStartupImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("c55ea41d-ab20-486f-85f1-0aa8b76bc15b");
        // This picker's visibility depends on the selection made on
        // initiallyEnableAndVisibleImagePicker.
        var visibilityOnValueChange = runFlowPage.GetComponentByID<SilverImagePicker>("090cd5b6-3911-4fe4-a057-57c6dc1c5264");
        // The two checkboxes are not changed on the first pass; they are set to true on the second
        // pass.
        var visibleSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("e2f2bee0-140f-4d5f-9290-83e45e54abd5");
        // This checkbox handle is also looked up again after the previous-button round trip,
        // before its value is set.
        var enableSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("72c5e54b-8d4f-4bc9-970b-283976641448");
        // The same next-button id is used on both passes through this form.
        var nextButton = runFlowPage.GetComponentByID<SilverButton>("5a6ea747-a6df-4ca6-8e5c-7ae976411869");
        // Confirms the button loaded before the visibility and enablement checks.
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

        // Check for images picker with visibility and enable properties
        FrameworkUnitTestAssertion.Assert(initiallyHiddenImagePicker.IsHiddenWithWait(), "Fail: initiallyHiddenImagePicker is visible when initially visible is set to false from form.");
        // Checks the visible picker with IsVisible, without a wait, unlike most other visibility
        // checks in the test.
        FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleImagePicker.IsVisible(), "Fail: initiallyEnableAndVisibleImagePicker does not visible when initially visible is set to true from form.");
        // Enablement is checked with a wait, while the disabled picker below uses IsDisabled
        // without one.
        FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleImagePicker.IsEnabledWithWait(), "Fail: initiallyEnableAndVisibleImagePicker does not enable when initially enable is set to true from form.");
        // Passes only if the picker configured as initially disabled reports disabled.
        FrameworkUnitTestAssertion.Assert(initiallyDisableImagePicker.IsDisabled(), "Fail: initiallyDisableImagePicker is enable when initially enable is set to false from form.");

        // Check if image picker having visibility on startup with false value visible image picker will not displayed
        FrameworkUnitTestAssertion.Assert(visibilityOnStartupImagePicker.IsHiddenWithWait(),
          "Fail: visibilityOnStartup is visible even after rule evaluates false.");

        // Select cat on image visibility on value change
        visibilityOnValueChange.SelectImagesByLabelName("Cat");
        // Gives the rule up to 5 seconds to show visibilityOnStartup after Cat is selected on
        // visibilityOnValueChange.
        FrameworkUnitTestAssertion.Assert(visibilityOnStartupImagePicker.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
          "Fail: visibilityOnStartup does not visible even after rule evaluates true.");

        // Select angry bird on initially enabled and visible image picker
        initiallyEnableAndVisibleImagePicker.SelectImagesByLabelName("Angry Birds");
        // Angry Birds on the first picker must hide visibilityOnValueChange within 5 seconds.
        FrameworkUnitTestAssertion.Assert(visibilityOnValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(5)),
          "Fail: visibilityOnValueChange is visible even after rule evaluates false.");

        // Select cat on initially enabled and visible image picker
        initiallyEnableAndVisibleImagePicker.SelectImagesByLabelName("Cat");
        // Switching the first picker to Cat must show visibilityOnValueChange again; this order
        // (Angry Birds, then Cat) tests both directions of the rule.
        FrameworkUnitTestAssertion.Assert(visibilityOnValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
          "Fail: visibilityOnValueChange does not visible even after rule evaluates true.");

        // Hit next button to go on second form
        nextButton.Click();
        // The second-form lookups need the submit to finish.
        runFlowPage.WaitForFormSubmit();

        // Check if required fields are loaded on the page or not
        var firstImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("48baca1a-b6a9-4819-9403-3fd14811bba7");
        // On this first pass the checkboxes were not set, so this picker is expected disabled.
        var secondImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("04678a8c-448c-406a-9f99-02e3c7fe7820");
        var visibleOnNextFormSecondImagePicker = runFlowPage.GetComponentByID<SilverButton>("9ee4452b-2b48-48e0-b097-df5ef89ac6b1");
        // The previous button is what brings the test back to the first form for the second pass.
        var previousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("007a75f8-c57b-40f1-ab3d-0461fe838720");
        // Confirms the previous button loaded before it is clicked.
        FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form.");

        // Check for images picker with InitiallyVisible and InitiallyEnable properties of false on second form
        FrameworkUnitTestAssertion.Assert(firstImagePicker.IsHiddenWithWait(), 
          "Fail: firstImagePicker control is still visible when InitiallyVisible is set to false.");
        // Expected disabled on the first pass; expected enabled on the second pass after
        // enableSilverCheckBox is set to true.
        FrameworkUnitTestAssertion.Assert(secondImagePicker.IsDisabledWithWait(), 
          "Fail: secondCurrencyBox control is still enabled when InitiallyEnable is set to false.");

        // Hit previous button to go back on first form
        previousButton.Click();
        // Waits for the first form to come back before it is looked up again.
        runFlowPage.WaitForFormSubmit();

        // Again verify for images with visibility and enable properties on first form
        initiallyEnableAndVisibleImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("62f5b3a8-d965-4637-879c-b3d4cd27f949");
        // Looked up again after returning, so the selections below act on the reloaded form.
        FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleImagePicker.IsLoaded, "Fail: SilverImagePicker as 'initiallyEnableAndVisibleImagePicker' is not loaded on the form.");
        // Fresh handle for the value-change picker on the reloaded form.
        visibilityOnValueChange = runFlowPage.GetComponentByID<SilverImagePicker>("090cd5b6-3911-4fe4-a057-57c6dc1c5264");
        // Fresh checkbox handles on the reloaded form, before their values are set.
        visibleSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("e2f2bee0-140f-4d5f-9290-83e45e54abd5");
        // Fresh handle for the enable checkbox on the reloaded form.
        enableSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("72c5e54b-8d4f-4bc9-970b-283976641448");
        // Fresh handle for the next button on the reloaded form.
        nextButton = runFlowPage.GetComponentByID<SilverButton>("5a6ea747-a6df-4ca6-8e5c-7ae976411869");
        // Confirms the next button loaded again before the second pass.
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

        // Select cat on initially enabled and visible image picker and on image picker visibility on value change
        initiallyEnableAndVisibleImagePicker.SelectImagesByLabelName("Cat");
        // Cat is selected on both pickers before the checkboxes are set.
        visibilityOnValueChange.SelectImagesByLabelName("Cat");
        // Setting both checkboxes to true is what changes the second form's result compared with
        // the first pass.
        visibleSilverCheckBox.Value = true;
        // The enable checkbox is what flips secondImagePicker from disabled to enabled on the next
        // form.
        enableSilverCheckBox.Value = true;
        // Submits the first form for the second time.
        nextButton.Click();
        // The second pass through the second form needs the submit to finish.
        runFlowPage.WaitForFormSubmit();

        // Check for images picker with InitiallyVisible and InitiallyEnable properties of true on second form
        firstImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("48baca1a-b6a9-4819-9403-3fd14811bba7");
        // Fresh handle for the second picker on the reloaded second form.
        secondImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("04678a8c-448c-406a-9f99-02e3c7fe7820");
        // With the visible checkbox true, the first picker that was hidden on the first pass must
        // now be visible.
        FrameworkUnitTestAssertion.Assert(firstImagePicker.IsVisibleWithWait(),
          "Fail: firstImagePicker control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
        // With the enable checkbox true, the second picker that was disabled on the first pass
        // must now be enabled.
        FrameworkUnitTestAssertion.Assert(secondImagePicker.IsEnabledWithWait(),
          "Fail: secondCurrencyBoxOnSecondForm control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
      });
    }

    /// <summary>
    /// Checks image loading from data flows that run on startup, automatically after a delay, and
    /// on value change, by counting the images each picker shows.
    /// </summary>
    [Test]
    public void DataFlowTest()
    {
      // All counts are read through the driver supplied to this lambda.
      WebTestRunner.RunTest(driver =>
      {
        // Opens the data-flow flow; the three pickers below differ only in what triggers their
        // data flow.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "7794c2e6-7c79-11e9-bc18-080027f9aaca");
        // Waits for the spinner, so the startup data flow has had its chance to run before the
        // count of 13 is checked.
        runFlowPage.WaitUntilSpinnerGone();

        // Check if required fields are loaded on the page or not
        var imagePickerWithDataFlowOnStartup = runFlowPage.GetComponentByID<SilverImagePicker>("a46d8aa8-0582-4262-befe-3a780966ef65");
        // IsLoaded is checked before any count is read.
        FrameworkUnitTestAssertion.Assert(imagePickerWithDataFlowOnStartup.IsLoaded, 
          "Fail: SilverImagePicker as 'dataFlowOnStartup' is not loaded on the form.");

        // This picker should start at 0 images and reach 13 only after the startup picker's value
        // changes.
        var imagePickerWithDataFlowOnValueChange = runFlowPage.GetComponentByID<SilverImagePicker>("cd5fd6ff-0399-409e-a4cc-b3ef45a36efe");
        FrameworkUnitTestAssertion.Assert(imagePickerWithDataFlowOnValueChange.IsLoaded, 
          "Fail: SilverImagePicker as 'dataFlowOnValueChange' is not loaded on the form.");

        // This picker should start at 0 and fill without any user action.
        var imagePickerWithDataFlowOnAutoRunIn3Second = runFlowPage.GetComponentByID<SilverImagePicker>("5acb19c6-ffc7-4fc2-8cc5-c804850bab88");
        FrameworkUnitTestAssertion.Assert(imagePickerWithDataFlowOnAutoRunIn3Second.IsLoaded,
          "Fail: SilverImagePicker as 'dataFlowOnAutoRunIn3Second' is not loaded on the form.");

        // The next button is only checked for loading; this test does not click it.
        var nextButton = runFlowPage.GetComponentByID<SilverButton>("424513fb-7cca-49c5-b931-b169e1b18919");
        // Confirms the button loaded; all checks in this test stay on the first form.
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, 
          "Fail: SilverButton is not loaded on the form.");

        // Check for data flow on startup
        FrameworkUnitTestAssertion.Assert(
          imagePickerWithDataFlowOnStartup.GetCountOfAllImages() == 13,
          string.Format("Fail: Data flow does not run on startup, Expected images length: '13' and Actual: {0}",
            imagePickerWithDataFlowOnStartup.GetCountOfAllImages()));

        // Checked right away at 0 images, before the delayed flow runs; moving this after the wait
        // below would test nothing.
        FrameworkUnitTestAssertion.Assert(
          imagePickerWithDataFlowOnAutoRunIn3Second.GetCountOfAllImages() == 0,
          string.Format("Fail: Images length on dataFlowOnAutoRunIn7Second image picker does not match, Expected images length: '0' and Actual: {0}",
            imagePickerWithDataFlowOnAutoRunIn3Second.GetCountOfAllImages()));

        // HasImagesCountMatched is given a target of 13 and a span of 8 seconds; string.Format
        // builds the failure text from a second GetCountOfAllImages call made before Assert runs.
        FrameworkUnitTestAssertion.Assert(
          imagePickerWithDataFlowOnAutoRunIn3Second.HasImagesCountMatched(13, TimeSpan.FromSeconds(8)),
          string.Format("Fail: Auto Run Data flow does not run in 7 seconds, Expected images length: '13' and Actual: {0}",
            imagePickerWithDataFlowOnAutoRunIn3Second.GetCountOfAllImages()));

        // Still 0 here because nothing has been selected yet on the startup picker.
        FrameworkUnitTestAssertion.Assert(
          imagePickerWithDataFlowOnValueChange.GetCountOfAllImages() == 0,
          string.Format("Fail: Images length on dataFlowOnValueChange image picker does not match, Expected images length: '0' and Actual: {0}",
            imagePickerWithDataFlowOnValueChange.GetCountOfAllImages()));

        // Select image on dataFlowOnStartup image picker to correct the data flow value on dataFlowOnValueChange image picker
        imagePickerWithDataFlowOnStartup.SelectImagesByLabelName("Angry Birds");
        // After Angry Birds is selected on the startup picker, the value-change picker must reach
        // 13 within 5 seconds.
        FrameworkUnitTestAssertion.Assert(
          imagePickerWithDataFlowOnValueChange.HasImagesCountMatched(13, TimeSpan.FromSeconds(5)),
          string.Format("Fail: Data flow does not run after 'dataFlowOnStartup Image Picker' value change, Expected images length: '13' and Actual: {0}",
            imagePickerWithDataFlowOnValueChange.GetCountOfAllImages()));
      });
    }

    /// <summary>
    /// Checks initial focus and the tab order across pickers and the next button, using the same
    /// flow and ids as VisibilityTest under names that describe tab index.
    /// </summary>
    [Test]
    public void TabbingTest()
    {
      // Focus checks run inside this lambda through the same driver.
      WebTestRunner.RunTest(driver =>
      {
        // Same flow id as VisibilityTest, so the same visibility rules apply here.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "d3e54a61-966f-11e9-b1c3-e0d55e9239a6");
        // Waits with WaitForPortalSpinner rather than WaitUntilSpinnerGone.
        runFlowPage.WaitForPortalSpinner();

        // Check if required fields are loaded on the page or not
        var imagePickerWithVisibility = runFlowPage.GetComponentByID<SilverImagePicker>("9aa3cb19-d940-4f57-9be5-d00b74b05896");
        // This is the control expected to hold focus when the form loads.
        var imagePickerWithDefaultTabIndex1 = runFlowPage.GetComponentByID<SilverImagePicker>("62f5b3a8-d965-4637-879c-b3d4cd27f949");
        // Confirms it loaded before the focus check.
        FrameworkUnitTestAssertion.Assert(imagePickerWithDefaultTabIndex1.IsLoaded, "Fail: SilverImagePicker as 'initiallyEnableAndVisibleImagePicker' is not loaded on the form.");
        
        // Same id as VisibilityTest's disabled picker; it does not appear in the focus sequence
        // checked below.
        var imagePickerWithDefaultTabIndex2 = runFlowPage.GetComponentByID<SilverImagePicker>("1de6f685-bcf9-425d-ade9-4d0258582996");
        // Hidden at startup; it must be shown first so that tabbing can reach it.
        var imagePickerWithVisibilityTabIndex2 = runFlowPage.GetComponentByID<SilverImagePicker>("c55ea41d-ab20-486f-85f1-0aa8b76bc15b");
        // Selecting Cat here is what makes TabIndex2 visible, as in VisibilityTest.
        var imagePickerWithVisibilityTabIndex3 = runFlowPage.GetComponentByID<SilverImagePicker>("090cd5b6-3911-4fe4-a057-57c6dc1c5264");
        // The button sits between TabIndex2 and TabIndex3 in the expected focus order.
        var nextButton = runFlowPage.GetComponentByID<SilverButton>("5a6ea747-a6df-4ca6-8e5c-7ae976411869");
        // Confirms the button loaded.
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

        // Tab now and check for next control visibility with higher tab index
        FrameworkUnitTestAssertion.Assert(imagePickerWithDefaultTabIndex1.IsActiveWithWait(), 
          "Fail: 'initiallyEnableAndVisibleImagePicker' control with tabIndex-1 does not have focus on form load.");
        // Tabs away first, then makes TabIndex2 visible by selecting Cat on TabIndex3.
        imagePickerWithDefaultTabIndex1.Tabout();
        imagePickerWithVisibilityTabIndex3.SelectImagesByLabelName("Cat");
        // TabIndex2 must be visible before the tab sequence below can land on it.
        FrameworkUnitTestAssertion.Assert(imagePickerWithVisibilityTabIndex2.IsVisibleWithWait(),
          "Fail: visibilityOnStartup does not visible even after rule evaluates true.");

        // Change focus on last tab index first
        imagePickerWithDefaultTabIndex1.SelectImagesByLabelName("Cat");
        // Selecting an image must also give the picker focus, and the tab sequence starts from
        // here.
        FrameworkUnitTestAssertion.Assert(imagePickerWithDefaultTabIndex1.IsActiveWithWait(),
            "Fail: 'initiallyEnableAndVisibleImagePicker' does not get active after selecting any image from this");
        // Expected order from here: TabIndex1, then TabIndex2, then nextButton, then TabIndex3.
        imagePickerWithDefaultTabIndex1.Tabout();
        // Focus must land on the picker that was just made visible.
        FrameworkUnitTestAssertion.Assert(imagePickerWithVisibilityTabIndex2.IsActiveWithWait(),
          "Fail: 'visibilityOnStartup' does not get active after tabbing out from 'initiallyEnableAndVisibleImagePicker'");
        // Tabbing from TabIndex2 should reach the button before TabIndex3.
        imagePickerWithVisibilityTabIndex2.Tabout();
        // Passes only if the button takes focus after TabIndex2.
        FrameworkUnitTestAssertion.Assert(nextButton.IsActiveWithWait(),
          "Fail: 'Submit Button' does not get active after tabbing out from 'visibilityOnStartup'");
        // The last step of the sequence tabs out from the button.
        nextButton.Tabout();
        // TabIndex3 must come after the button in the focus order.
        FrameworkUnitTestAssertion.Assert(imagePickerWithVisibilityTabIndex3.IsActiveWithWait(),
          "Fail: 'visibilityOnValueChange' does not get active after tabbing out from 'visibilityOnStartup'");
        // The click is not followed by any wait or check.
        nextButton.Click();
      });
    }

    /// <summary>
    /// Checks label and image CSS styles on two pickers, then that two selected images appear on
    /// the next form for each.
    /// </summary>
    [Test]
    public void DisplayAttributeTest()
    {
      // The style checks and the selection run in this single lambda.
      WebTestRunner.RunTest(driver =>
      {
        // No spinner wait follows here; the IsLoaded assertions below are the first checks made on
        // the form.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "11dcb9b7-9d72-11e9-a3a4-902b34bb47a3");

        // Check if required fields are loaded on the page or not
        var firstImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("29421606-3b28-4770-84a8-9cb835074b6c");
        // Confirms the first picker loaded before its label styles are checked.
        FrameworkUnitTestAssertion.Assert(firstImagePicker.IsLoaded, "Fail: SilverImagePicker as 'firstImagePicker' is not loaded on the form.");
        
        // The second picker has a CSS class applied to both its image and its label.
        var secondImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("9b37d8dd-e2a1-48c4-ae70-45eec32e33ca");
        // Confirms the second picker loaded.
        FrameworkUnitTestAssertion.Assert(secondImagePicker.IsLoaded, "Fail: SilverImagePicker as 'secondImagePicker' is not loaded on the form.");
        
        // Same pattern for the button that moves to the next form.
        var nextButton = runFlowPage.GetComponentByID<SilverButton>("926d14eb-fc28-404a-82c3-8ca2612f92ef");
        // Confirms the button loaded.
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

        // Check for css style applied in label of all images of image picker
        firstImagePicker.AssertCssStyle("Bird", "color", "rgba(146, 208, 80, 1)", "Image Picker label color does not matched");
        // Second label style check on Bird: font-style must be "italic".
        firstImagePicker.AssertCssStyle("Bird", "font-style", "italic", "font-style of Image Picker label does not matched");

        // Check for css style applied in image and label of image having Css class applied
        secondImagePicker.AssertImageCssStyle("Bird", "border-top-color", "rgba(255, 0, 0, 1)", "Border-top-color of Image does not match after applying CSS style");
        // The four border-*-color checks together cover every side of the Bird image with
        // "rgba(255, 0, 0, 1)".
        secondImagePicker.AssertImageCssStyle("Bird", "border-left-color", "rgba(255, 0, 0, 1)", "Border-top-color of Image does not match after applying CSS style");
        // Right border of the Bird image, expected "rgba(255, 0, 0, 1)".
        secondImagePicker.AssertImageCssStyle("Bird", "border-right-color", "rgba(255, 0, 0, 1)", "Border-top-color of Image does not match after applying CSS style");
        // Bottom border of the Bird image, expected "rgba(255, 0, 0, 1)".
        secondImagePicker.AssertImageCssStyle("Bird", "border-bottom-color", "rgba(255, 0, 0, 1)", "Border-top-color of Image does not match after applying CSS style");

        // Label styles on the second picker use AssertLabelCssStyle, separate from the image
        // checks above.
        secondImagePicker.AssertLabelCssStyle("Bird", "background-color", "rgba(255, 192, 203, 1)", "background-color of Image Picker label does not matched");
        // Label text colour is expected to be "rgba(0, 128, 0, 1)".
        secondImagePicker.AssertLabelCssStyle("Bird", "color", "rgba(0, 128, 0, 1)", "Color of Image Picker label does not matched");

        // Select image from both image picker
        firstImagePicker.SelectImagesByLabelName("Cat", "Bird");
        // Both pickers get the same two labels, so both are expected to show a count of 2 on the
        // next form.
        secondImagePicker.SelectImagesByLabelName("Cat", "Bird");

        // Hit next button to go on next form 
        nextButton.Click();
        // The next-form lookups need the submit to finish.
        runFlowPage.WaitForFormSubmit();

        // Check if required fields are loaded on the page or not
        var firstImagePickerOnNextForm = runFlowPage.GetComponentByID<SilverImagePicker>("d1621c02-6509-4840-8753-2205b6c45c19");
        // These second-form ids match BasicTest's second-form pickers.
        FrameworkUnitTestAssertion.Assert(firstImagePickerOnNextForm.IsLoaded, "Fail: SilverImagePicker as 'firstImagePicker' is not loaded on the second form.");

        // Same single-select id as on the second form in BasicTest.
        var secondImagePickerOnNextForm = runFlowPage.GetComponentByID<SilverImagePicker>("29e98e99-1d1a-4fe1-90c8-43a0ca9f5ed9");
        // Confirms the second picker loaded on the next form.
        FrameworkUnitTestAssertion.Assert(secondImagePickerOnNextForm.IsLoaded, 
          "Fail: SilverImagePicker as 'secondImagePicker' is not loaded on the second form.");
        
        // Same button id as in BasicTest.
        var nextButtonOnNextForm = runFlowPage.GetComponentByID<SilverButton>("9776097d-3e86-42cc-bfb0-943fddf9a4c1");
        // The button is only checked for loading.
        FrameworkUnitTestAssertion.Assert(nextButtonOnNextForm.IsLoaded, "Fail: SilverButton is not loaded on the second form.");

        // Check for selected images on next form (Document Validation)
        FrameworkUnitTestAssertion.Assert(
          firstImagePickerOnNextForm.HasImagesCountMatched(2, TimeSpan.FromSeconds(5)),
          string.Format("Fail: Images count does not match on next form, Expected: '2' and Actual: {0}",
            firstImagePickerOnNextForm.GetCountOfAllImages()));

        // Two images are expected because Cat and Bird were both selected; the check has up to 5
        // seconds.
        FrameworkUnitTestAssertion.Assert(
          secondImagePickerOnNextForm.HasImagesCountMatched(2, TimeSpan.FromSeconds(5)),
          string.Format("Fail: Selected Images is not displayed on the Second form if CSS is applied, Expected: '2' and Actual: {0}",
            secondImagePickerOnNextForm.GetCountOfAllImages()));
      });
    }

    /// <summary>
    /// Checks key triggers on a picker: 'v' runs validation, 'd' runs a data flow, 'c' moves focus
    /// to a control, and 't' triggers the next button's action.
    /// </summary>
    [Test]
    public void KeyTriggerTest()
    {
      // Key presses and focus checks all go through this lambda's driver.
      WebTestRunner.RunTest(driver =>
      {
        // Opens the key-trigger flow; its first-form button id matches BasicTest's.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "6a6a962b-9752-11e9-a3a4-902b34bb47a3");
        // Waits for the spinner before the initial focus check.
        runFlowPage.WaitUntilSpinnerGone();

        // Check if required fields are loaded on the page or not
        var firstImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("c704a76e-4bbb-4d1e-868c-65cc7114f4a5");
        // The first picker must load before it is asked to take focus.
        FrameworkUnitTestAssertion.Assert(firstImagePicker.IsLoaded, "Fail: SilverImagePicker as 'firstImagePicker' is not loaded on the form.");

        var secondImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("eab9be94-5af7-4c43-82fe-f72d4a206de2");
        // The second picker's image count is the result of the 'd' key trigger.
        FrameworkUnitTestAssertion.Assert(secondImagePicker.IsLoaded, "Fail: SilverImagePicker as 'secondImagePicker' is not loaded on the form.");

        // The text box shows the result of the 'v' key trigger.
        var textBox = runFlowPage.GetComponentByID<SilverTextBox>("e3f99294-63c4-4a32-bdad-9b8b1e02aa55");
        // Confirms the text box loaded.
        FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: SilverTextBox is not loaded on the form.");

        var nextButton = runFlowPage.GetComponentByID<SilverButton>("9776097d-3e86-42cc-bfb0-943fddf9a4c1");
        // The 'c' and 't' triggers act on this button.
        FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: SilverButton is not loaded on the form.");

        // Check if image picker with control co-ordinator having Key trigger - 'Go to Control' is on focus 
        FrameworkUnitTestAssertion.Assert(firstImagePicker.IsActiveWithWait(TimeSpan.FromSeconds(5)),
          "Fail: SilverImagePicker as 'firstImagePicker' control with tabIndex-1 does not have focus on form load.");

        // Check for image picker with key trigger set to 'Run Validation' for key premission 'v'
        firstImagePicker.SendKey("v");
        // After 'v', the text box must show "Value should be admin".
        FrameworkUnitTestAssertion.Assert(
          textBox.HasValidationWithMessage("Value should be admin"), 
          " Fail: KeyTrigger - Run Validation, textBox control does not have validation after pressing key 'v'.");
        // Sets the text box to "admin" before the next key, which matches the expected value in
        // the message.
        textBox.Text = "admin";

        // Check for image picker with key trigger set to 'Run Dataflow' for key premission 'd'
        firstImagePicker.SetFocus(); // manually setting focus on control due to runvalidation action
        // Sent only after SetFocus, so the 'd' key reaches the picker again.
        firstImagePicker.SendKey("d");
        // The second picker gets up to 10 seconds to reach 13 images after 'd'.
        FrameworkUnitTestAssertion.Assert(secondImagePicker.HasImagesCountMatched(13, TimeSpan.FromSeconds(10)),
          string.Format("Fail: KeyTrigger - Run DataFlow, Count of images does not match , Expected images length: '13' and Actual: {0}",
            secondImagePicker.GetCountOfAllImages()));

        // Check for image picker with key trigger set to 'Goto Control' for key premission 'c'
        firstImagePicker.SendKey("c");
        // 'c' must move focus to the next button within 5 seconds.
        FrameworkUnitTestAssertion.Assert(nextButton.IsActiveWithWait(TimeSpan.FromSeconds(5)),
          "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");
        firstImagePicker.SetFocus(); // manually setting focus on control due to goto action
        // Confirms focus is back before 't' is sent, because SendKey acts on this picker.
        FrameworkUnitTestAssertion.Assert(firstImagePicker.IsActiveWithWait(TimeSpan.FromSeconds(5)),
          "Fail: firstImagePicker control does not get focused, even after setting focus on it, after going to nextButton control");

        // Check for image picker with key trigger set to 'TrigerAction'['nextButton'] for key permission 't'
        firstImagePicker.SendKey("t");
        // 't' leads to a form submit, so the test waits for it before looking at the second form.
        runFlowPage.WaitForFormSubmit();

        // Check for control having key trigger set to 'TrigerAction'['nextButton'] function will hit nextButton
        var secondFormButton = runFlowPage.GetComponentByID<SilverImagePicker>("d1621c02-6509-4840-8753-2205b6c45c19");
        // Confirms the second-form control loaded.
        FrameworkUnitTestAssertion.Assert(secondFormButton.IsLoaded, "Fail: SilverImagePicker is not loaded on the second form.");
        // Being visible here shows that 't' submitted the first form.
        FrameworkUnitTestAssertion.Assert(
          secondFormButton.IsVisibleWithWait(TimeSpan.FromSeconds(5)), 
          "KeyTrigger - TrigerAction, SecondFormButton control does not displayed on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
      });
    }

    /// <summary>
    /// Checks that selecting an image runs an outcome rule that moves the flow to the next form
    /// without clicking any button.
    /// </summary>
    [Test]
    public void OutcomeRuleTest()
    {
      // The single selection and the second-form check run in this lambda.
      WebTestRunner.RunTest(driver =>
      {
        // Opens the outcome-rule flow.
        RunFlowPage runFlowPage = new RunFlowPage(driver, "08114de7-9757-11e9-a3a4-902b34bb47a3");
        // Waits for the spinner before the first lookup.
        runFlowPage.WaitUntilSpinnerGone();

        // Check if required fields are loaded on the page or not
        var firstImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("2f8d638a-20c4-4ac7-9bcf-fc6870c5cbe5");
        // Confirms the picker loaded before Cat is selected on it.
        FrameworkUnitTestAssertion.Assert(firstImagePicker.IsLoaded, "Fail: SilverImagePicker as 'firstImagePicker' is not loaded on the form.");

        // Select cat on image picker visibility on startup 
        firstImagePicker.SelectImagesByLabelName("Cat");
        // No button is clicked; selecting Cat on its own leads to the submit this call waits for.
        runFlowPage.WaitForFormSubmit();

        // Check if image picker 'On next form' is loaded or not
        var secondImagePicker = runFlowPage.GetComponentByID<SilverImagePicker>("d1621c02-6509-4840-8753-2205b6c45c19");
        // Same second-form id as in BasicTest and DisplayAttributeTest.
        FrameworkUnitTestAssertion.Assert(secondImagePicker.IsLoaded, "Fail: SilverImagePicker as 'imagePickerOnNextForm' is not loaded on the form.");

        // Execute outcome rule of control set to trigger on 'Value Change Only'
        FrameworkUnitTestAssertion.Assert(secondImagePicker.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
          "Outcome Rule - Trigger on value change, imagePickerOnNextForm control does not displayed on second form, after selecting cat on first form.");
      });
    }
  }
}
