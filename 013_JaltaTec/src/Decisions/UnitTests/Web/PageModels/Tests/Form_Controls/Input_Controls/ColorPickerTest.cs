/*
 * Drives a browser through prepared flows to check the color picker control end to end. Each test
 * opens a flow page by its ID and looks up controls by component ID. It then clicks, types or
 * sends keys, and asserts on the text box value, the preview color, validations, focus and
 * visibility. Every test body runs inside WebTestRunner.RunTest, which supplies the WebDriver.
 * Most color choices go through SelectColorFromDialog, which works on a 'Pick Color' dialog the
 * caller has already opened. After a form submit, tests wait for the submit and look controls up
 * again on the new form.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium;
using Decisions.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Tagged with the "Form Controls" category so the unit test framework groups it with the other
    /// form control tests; it inherits its setup from BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls")]
    [TestFixture]
    public class ColorPickerTest : BaseUnitTest
    {
        /*
            This method tests all the basic functionalities of ColorPicker control.
            There are two input fields available in color picker control i.e. "Color" and "Name". The value can be inputted or picked via Color-Picker-Dialog.
            You can increase/decrease the transparency of the color by changing the "Opacity" value of the color.

        */
        [Test]
        public void BasicTest()
        {
            // The driver exists only inside this lambda, so every page and control lookup for the
            // test has to happen within it.
            WebTestRunner.RunTest(driver =>
            {
                // The page is tied to one stored flow, and the component IDs below belong to that
                // flow's form, so they must change together if the flow is replaced.
                RunFlowPage page = new RunFlowPage(driver, "c356a3d6-fbd1-11ea-9b14-0c9d9266b5e4");
                // This picker gets its starting color from flow input, which is why its first
                // expected value is #b64029 without any user action.
                var faultyColorPicker = page.GetComponentByID<ColorPicker>("cbfe9a64-894b-4b1c-860d-1e1ca112e85b");
                var colorPicker = page.GetComponentByID<ColorPicker>("a1232178-8a50-4027-bdff-a0bbf8eb88a9");
                var button = page.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                FrameworkUnitTestAssertion.Assert(faultyColorPicker.IsLoaded, "Fail: Color picker control is not loaded on the form.");
                // The text box shows lowercase hex, and the preview shows the same color as rgba:
                // 0xB6 = 182, 0x40 = 64, 0x29 = 41, with alpha 1 because the color is fully
                // opaque.
                faultyColorPicker.AssertUntilTextMatch("#b64029", "Fail: Color picker's text box does not has given color via flow input.");
                faultyColorPicker.AssertPreviewColor("rgba(182, 64, 41, 1)", "Fail: Correct color is not displayed on preview color of color picker.");
                // Clearing is checked on both the preview and the text box, since each is read
                // separately. The cleared preview is transparent white, rgba(255, 255, 255, 0),
                // and the text becomes empty.
                faultyColorPicker.Clear();
                faultyColorPicker.AssertPreviewColor("rgba(255, 255, 255, 0)", "Fail: Color picker's selected color does not gets clear after clicking on the Clear icon.");
                faultyColorPicker.AssertUntilTextMatch(string.Empty, "Fail: Color picker's text box does not has empty value after clearing selected color by clicking on the Clear icon.");
                // The dialog object is built only after the click that opens the dialog, so this
                // order must be kept.
                faultyColorPicker.ClickOnPreviewColor();
                var dialog = new ColorPickerDialog(page, "Pick Color");
                // PickColor sets a base color first. The Advanced fields set next override it, so
                // the later asserts expect the Advanced values and not #002E89.
                dialog.PickColor("#002E89");
                // The Opacity, Red, Green and Blue fields live in the Advanced category, so it has
                // to be expanded before they can be set or read.
                dialog.ExpandAdvancedCategory();
                FrameworkUnitTestAssertion.Assert(dialog.IsAdvancedCategoryExpanded(5), "Fail: 'Advanced' category does not expanded after expanding it.");
                // All four channels are written first and then read back, which checks that
                // setting one field does not reset another.
                dialog.Opacity = 146;
                dialog.Red = 104;
                dialog.Green = 243;
                dialog.Blue = 112;
                FrameworkUnitTestAssertion.Assert(dialog.Opacity == 146, $"Fail: Not getting correct value for opacity, expected '146' but getting '{dialog.Opacity}'.");
                FrameworkUnitTestAssertion.Assert(dialog.Red == 104, $"Fail: Not getting correct value for red, expected '104' but getting '{dialog.Red}'.");
                FrameworkUnitTestAssertion.Assert(dialog.Green == 243, $"Fail: Not getting correct value for green, expected '243' but getting '{dialog.Green}'.");
                FrameworkUnitTestAssertion.Assert(dialog.Blue == 112, $"Fail: Not getting correct value for blue, expected '112' but getting '{dialog.Blue}'.");
                // The RGBa text lists opacity first and then red, green and blue, so the values
                // set above read back as "146,104,243,112".
                var rgba = dialog.RGBa;
                FrameworkUnitTestAssertion.Assert(rgba == "146,104,243,112", $"Fail: Not getting correct value under RGBA input, expected '146,104,243,112' but getting '{rgba}'.");
                // The hex value leaves opacity out and uses uppercase: 104 = 0x68, 243 = 0xF3 and
                // 112 = 0x70, which gives #68F370.
                var hexValue = dialog.HEX;
                FrameworkUnitTestAssertion.Assert(hexValue == "#68F370", $"Fail: Not getting correct value under Hex input, expected '#68F370' but getting '{hexValue}'.");
                // The CSS alpha is the opacity divided by 255: 146 / 255 ≈ 0.5725, shown as 0.573.
                dialog.AssertCurrentColor("rgba(104, 243, 112, 0.573)");
                // Pick closes the dialog and writes the color back to the picker that opened it.
                // Closing is confirmed before the picker is checked.
                dialog.Pick();
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                // The picker's text box holds lowercase hex with no opacity, while its preview
                // keeps the 0.573 alpha from the dialog.
                faultyColorPicker.AssertUntilTextMatch("#68f370", "Fail: Color picker's text box does not has given color as selected when selecting color by Giving Opacity, Red, Green and Blue value.");
                faultyColorPicker.AssertPreviewColor("rgba(104, 243, 112, 0.573)", "Fail: Correct color is not displayed on preview color of color picker.");
                // The second picker opens the dialog through its Pick button rather than the
                // preview. A new dialog object is created because the earlier one has closed.
                colorPicker.Pick();
                dialog = new ColorPickerDialog(page, "Pick Color");
                dialog.ExpandAdvancedCategory();
                // The Name field is a drop-down, so its list must be opened with the arrow button
                // before HasItem and SelectItemFromOpenedList can find "gold".
                dialog.Name.ClickOnArrowButton();
                FrameworkUnitTestAssertion.Assert(dialog.Name.HasItem("gold"), "Fail: 'gold' color is not present under Name list.");
                dialog.Name.SelectItemFromOpenedList("gold");
                FrameworkUnitTestAssertion.Assert(dialog.Name.IsItemSelected("gold"), "Fail: 'gold' color is not selected after selecting it from Name list.");
                rgba = dialog.RGBa;
                // Choosing by name sets full opacity. The RGBa text is alpha 255 first, then red
                // 255, green 215 and blue 0, which is #FFD700 in hex.
                FrameworkUnitTestAssertion.Assert(rgba == "255,255,215,0", $"Fail: Not getting correct value under RGBA input, expected '255,255,215,0' but getting '{rgba}'.");
                hexValue = dialog.HEX;
                FrameworkUnitTestAssertion.Assert(hexValue == "#FFD700", $"Fail: Not getting correct value under Hex input, expected '#FFD700' but getting '{hexValue}'.");
                // Full opacity of 255 shows as alpha 1 in the CSS color, unlike the 0.573 of the
                // first picker.
                dialog.AssertCurrentColor("rgba(255, 215, 0, 1)");
                dialog.Pick();
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                colorPicker.AssertUntilTextMatch("#ffd700", "Fail: Color picker's text box does not has selected color when selecting color by Name.");
                colorPicker.AssertPreviewColor("rgba(255, 215, 0, 1)", "Fail: Correct color is not displayed on preview color of color picker when selecting color by Name.");
                // Submitting moves the flow to the next form, where a picker is data mapped from
                // this picker's chosen value.
                button.Click();
                page.WaitForFormSubmit();
                // This control belongs to the next form, so it can only be looked up after
                // WaitForFormSubmit.
                var dataMappedColorPicker = page.GetComponentByID<ColorPicker>("f712b883-3f8a-4f47-83ee-777a52dc3ec4");
                dataMappedColorPicker.AssertUntilTextMatch("#ffd700", "Fail: Color picker's text box does not has mapped color value.");
                dataMappedColorPicker.AssertPreviewColor("rgba(255, 215, 0, 1)", "Fail: Correct color is not displayed on preview color of color picker via data mapping.");
                dataMappedColorPicker.ClickOnPreviewColor();
                // Opening the dialog from the mapped picker checks that the mapped value also
                // reaches the dialog's RGBa, HEX and current color, not just the text box.
                dialog = new ColorPickerDialog(page, "Pick Color");
                dialog.ExpandAdvancedCategory();
                rgba = dialog.RGBa;
                FrameworkUnitTestAssertion.Assert(rgba == "255,255,215,0", $"Fail: Not getting correct value under RGBA input, expected '255,255,215,0' but getting '{rgba}'.");
                hexValue = dialog.HEX;
                FrameworkUnitTestAssertion.Assert(hexValue == "#FFD700", $"Fail: Not getting correct value under HEX input, expected '#FFD700' but getting '{hexValue}'.");
                dialog.AssertCurrentColor("rgba(255, 215, 0, 1)");
            });
        }

        /*
            This method tests all the different properties provided by Color Picker Control.
            We have filled the value for "HelpMessage", "Required", "RequiredErrorMsg" properties to check whether they are working as they are supposed to or not.
            We have also tested "HideTextbox", "ShowRightButtons" and "HidePickIcon" property to check whether they are working as they are supposed to or not.
        */
         [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test uses its own flow. The submit button ID happens to match the one in
                // BasicTest, but it is looked up on this page.
                RunFlowPage page = new RunFlowPage(driver, "487d5f2c-fc06-11ea-9b14-0c9d9266b5e4");
                var colorPicker = page.GetComponentByID<ColorPicker>("72a7d3cf-17af-4f0f-8b01-626f7007c8d1");
                var colorPickerHideTextAndPickIcon = page.GetComponentByID<ColorPicker>("78cb836f-4fe5-49c7-9dbf-9cfbc980da69");
                var colorPickerHideRightButtons = page.GetComponentByID<ColorPicker>("cd0162f0-a7b2-40a2-8ed1-697eb9ddd489");
                var validateColorPicker = page.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                FrameworkUnitTestAssertion.Assert(colorPicker.IsLoaded, "Fail: Color picker control is not loaded on the form.");

                // The help text configured in the flow must equal the shared
                // WebTestConstants.HelpMessage, so changing either one breaks this check.
                string helpMessage = colorPicker.HelpMessage;
                FrameworkUnitTestAssertion.Assert(helpMessage == WebTestConstants.HelpMessage, "Fail: Expected help message is not displayed on color picker control. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + helpMessage + "'");

                // Clicking the button runs validation. The required picker is still empty at this
                // point, so it should carry a fatal validation with the overridden message "Select
                // Color For Testing".
                validateColorPicker.Click();
                FrameworkUnitTestAssertion.Assert(colorPicker.HasFatalValidations(), "Fail: Fatal validation is not displayed on color picker control marked as required.");
                FrameworkUnitTestAssertion.Assert(!colorPickerHideTextAndPickIcon.HasValidations(), "Fail: Validation is not displayed on color picker control marked as optional.");
                FrameworkUnitTestAssertion.Assert(colorPicker.HasValidationWithMessage("Select Color For Testing"), "Fail: Not getting overridden required validation on color picker control.");
                // Two pickers are set up in opposite ways. One hides the text box and the edit
                // icon but shows the right-hand Pick and Clear buttons; the other shows the text
                // box and edit icon but hides those buttons. Each feature is asserted present on
                // one picker and absent on the other.
                FrameworkUnitTestAssertion.Assert(colorPickerHideRightButtons.IsTextBoxDisplayed, "Fail: Text box is not displayed for color picker when its 'Show Textbox' property is set to true.");
                FrameworkUnitTestAssertion.Assert(colorPickerHideRightButtons.IsEditButtonDisplayed, "Fail: Edit button is not displayed for color picker when its 'Show Pick Icon' property is set to true.");
                FrameworkUnitTestAssertion.Assert(colorPickerHideTextAndPickIcon.IsPickButtonDisplayed, "Fail: Pick right button is not displayed for color picker when its 'Show Right Buttons' property is set to true.");
                FrameworkUnitTestAssertion.Assert(colorPickerHideTextAndPickIcon.IsClearButtonDisplayed, "Fail: Clear right button is not displayed for color picker when its 'Show Right Buttons' property is set to true.");
                FrameworkUnitTestAssertion.Assert(!colorPickerHideTextAndPickIcon.IsTextBoxDisplayed, "Fail: Text box is still displayed for color picker when its 'Show Textbox' property is set to false.");
                FrameworkUnitTestAssertion.Assert(!colorPickerHideTextAndPickIcon.IsEditButtonDisplayed, "Fail: Edit button is still displayed for color picker when its 'Show Pick Icon' property is set to false.");
                FrameworkUnitTestAssertion.Assert(!colorPickerHideRightButtons.IsPickButtonDisplayed, "Fail: Pick right button is still displayed for color picker when its 'Show Right Buttons' property is set to false.");
                FrameworkUnitTestAssertion.Assert(!colorPickerHideRightButtons.IsClearButtonDisplayed, "Fail: Clear right button is still displayed for color picker when its 'Show Right Buttons' property is set to false.");
            });
        }

        /*
            This method tests all data flow triggers provided by Color Picker Control. 
            Data flow triggers like "OnInputValueChanged","OnValueChanged" and "OnStartup" are tested.
            Data flow triggers for starting the data flow as well are present as well and are tested.
        */
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // In this flow a text box receives #FA8072 from flow input. Three pickers are fed
                // from it by data flows run on startup, on input value changed and on value
                // changed.
                RunFlowPage page = new RunFlowPage(driver, "3c1b0906-fc04-11ea-9b14-0c9d9266b5e4");
                var textBox = page.GetComponentByID<SilverTextBox>("c3273abd-80d8-4db9-b4ac-262b388f7ce7");
                var startUpColorPicker = page.GetComponentByID<ColorPicker>("62424a73-f4d8-4d70-93f2-d37b6da952fc");
                var inputValueColorPicker = page.GetComponentByID<ColorPicker>("b05e75a9-40a5-4cc4-90db-117c217a61ab");
                var valueChangedColorPicker = page.GetComponentByID<ColorPicker>("535b8df2-2222-4b74-94d2-831664d44c1c");
                var submit = page.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                FrameworkUnitTestAssertion.Assert(startUpColorPicker.IsLoaded, "Fail: Color picker control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(inputValueColorPicker.IsLoaded, "Fail: Color picker control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(valueChangedColorPicker.IsLoaded, "Fail: Color picker control is not loaded on the form.");

                // The text box keeps the uppercase value as given, while each picker shows
                // lowercase. 0xFA = 250, 0x80 = 128 and 0x72 = 114, which gives rgba(250, 128,
                // 114, 1).
                textBox.AssertUntilTextMatch("#FA8072", "Fail: Textbox does not has value given via flow input");
                startUpColorPicker.AssertPreviewColor("rgba(250, 128, 114, 1)", "Fail: Correct color is not displayed on preview color of color picker via data flow triggers at start up.");
                startUpColorPicker.AssertUntilTextMatch("#fa8072", "Fail: Color picker's text box does not has correct color via data flow triggers at start up.");
                inputValueColorPicker.AssertPreviewColor("rgba(250, 128, 114, 1)", "Fail: Correct color is not displayed on preview color of color picker via data flow triggers at input value changed.", 20);
                inputValueColorPicker.AssertUntilTextMatch("#fa8072", "Fail: Color picker's text box does not has correct color via data flow triggers at input value changed.");
                valueChangedColorPicker.AssertPreviewColor("rgba(250, 128, 114, 1)", "Fail: Correct color is not displayed on preview color of color picker via data flow triggers at value changed.", 20);
                valueChangedColorPicker.AssertUntilTextMatch("#fa8072", "Fail: Color picker's text box does not has correct color via data flow triggers at value changed.");

                // Picking on the startup picker should push the new color into the other two
                // pickers. #BF9000 is 191, 144, 0.
                startUpColorPicker.ClickOnPreviewColor();
                SelectColorFromDialog(page, "#BF9000");
                startUpColorPicker.AssertUntilTextMatch("#bf9000", "Fail: Color picker's text box does not has correct color after selecting it.");
                inputValueColorPicker.AssertPreviewColor("rgba(191, 144, 0, 1)", "Fail: Correct color is not displayed on preview color of color picker via data flow triggers at input value changed.");
                inputValueColorPicker.AssertUntilTextMatch("#bf9000", "Fail: Color picker's text box does not has correct color via data flow triggers at input value changed.");
                valueChangedColorPicker.AssertPreviewColor("rgba(191, 144, 0, 1)", "Fail: Correct color is not displayed on preview color of color picker via data flow triggers at value changed.");
                valueChangedColorPicker.AssertUntilTextMatch("#bf9000", "Fail: Color picker's text box does not has correct color via data flow triggers at value changed.");

                // Picking #FF4040 (255, 64, 64) on the input value changed picker updates the
                // value changed picker. The startup picker keeps #bf9000, so it is not fed from
                // this one.
                inputValueColorPicker.ClickOnPreviewColor();
                SelectColorFromDialog(page, "#FF4040");
                inputValueColorPicker.AssertUntilTextMatch("#ff4040", "Fail: Color picker's text box does not has correct color after selecting it.");
                startUpColorPicker.AssertUntilTextMatch("#bf9000", "Fail: Color picker's text box does not has correct color.");
                valueChangedColorPicker.AssertPreviewColor("rgba(255, 64, 64, 1)", "Fail: Correct color is not displayed on preview color of color picker via data flow triggers at value changed.");
                valueChangedColorPicker.AssertUntilTextMatch("#ff4040", "Fail: Color picker's text box does not has correct color via data flow triggers at value changed.");

                // After the submit, the next form holds a picker that is filled by an auto-run
                // data flow from a text box.
                submit.Click();
                page.WaitForFormSubmit();
                var inputToAutoRunTestTextBox = page.GetComponentByID<SilverTextBox>("5ce03f24-f888-4c7a-adfd-71b81d1ad2ab");
                // This uses the same component ID as startUpColorPicker, but the lookup comes
                // after the submit, so it finds the control on the new form. That control starts
                // empty.
                var autoRunTestColorPicker = page.GetComponentByID<ColorPicker>("62424a73-f4d8-4d70-93f2-d37b6da952fc");
                FrameworkUnitTestAssertion.Assert(autoRunTestColorPicker.IsLoaded, "Fail: Color picker control is not loaded on the next form.");
                autoRunTestColorPicker.AssertUntilTextMatch(string.Empty, "Fail: Color picker's text box does not has correct value on form load.");

                // Typing into the text box starts the auto-run data flow. The picker check is
                // given a 10-second timeout for the value to arrive.
                inputToAutoRunTestTextBox.Text = "#00FF00";
                inputToAutoRunTestTextBox.AssertUntilTextMatch("#00FF00", "Fail: Text box does not has correct value after entering value.");
                autoRunTestColorPicker.AssertUntilTextMatch("#00ff00", "Fail: Color picker's text box does not has correct color via data flow triggers at auto run.", TimeSpan.FromSeconds(10));
                autoRunTestColorPicker.AssertPreviewColor("rgba(0, 255, 0, 1)", "Fail: Correct color is not displayed on preview color of color picker via data flow triggers at auto run.");
                // Edit opens the dialog, whose current color must be the auto-run value #00FF00,
                // that is rgba(0, 255, 0, 1).
                autoRunTestColorPicker.Edit();
                var dialog = new ColorPickerDialog(page, "Pick Color");
                dialog.AssertCurrentColor("rgba(0, 255, 0, 1)");
            });
        }

        /*
            This method tests the key triggers of the Color Picker Control
            It checks run validation, run data flow, go to control and trigger action on key press
        */
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The form binds four keys on the picker, as the test's header describes: 'v' runs
                // validation, 'd' runs a data flow, 'c' moves focus to a control and 't' triggers
                // an action.
                var page = new RunFlowPage(driver, "86d7be09-f9a5-11ea-9b13-0c9d9266b5e4");
                var firstTextBox = page.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                var secondTextBox = page.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                var nextButton = page.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                var colorPicker = page.GetComponentByID<ColorPicker>("f712b883-3f8a-4f47-83ee-777a52dc3ec4");
                FrameworkUnitTestAssertion.Assert(colorPicker.IsLoaded, "Fail: Color picker control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: firstTextBox control is not loaded on the form.");
                // Keys are sent to the focused picker, so focus is set and confirmed before the
                // first key press.
                colorPicker.SetFocus();
                FrameworkUnitTestAssertion.Assert(colorPicker.IsActiveWithWait(), "Fail: Color picker control does not get focused after setting focus on it.");

                // firstTextBox is still empty here, so the validation run by 'v' shows its
                // "TextBox can not be empty." message.
                colorPicker.SendKey("v");
                FrameworkUnitTestAssertion.Assert(firstTextBox.HasValidationWithMessage("TextBox can not be empty."), "Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key 'v'.");

                // Giving firstTextBox a value lets the 'd' data flow copy something real. Typing
                // moves focus away, so the picker is focused again afterwards.
                firstTextBox.Text = "Testing";
                colorPicker.SetFocus();
                FrameworkUnitTestAssertion.Assert(colorPicker.IsActiveWithWait(), "Fail: Color picker control does not get focused, even after setting focus on it.");

                colorPicker.SendKey("d");
                // The data flow copies firstTextBox into secondTextBox. Focus must stay on the
                // picker afterwards, so 'c' is sent without refocusing.
                secondTextBox.AssertUntilTextMatch(firstTextBox.Text, " Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running data flow by pressing key 'd'.");
                FrameworkUnitTestAssertion.Assert(colorPicker.IsActiveWithWait(), "Fail: The focus of Color picker control has gone, after running data flow.");

                // 'c' moves focus to nextButton, so focus has to be brought back to the picker
                // before 't' is sent.
                colorPicker.SendKey("c");
                FrameworkUnitTestAssertion.Assert(nextButton.IsActiveWithWait(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                colorPicker.SetFocus();
                FrameworkUnitTestAssertion.Assert(colorPicker.IsActive(), "Fail: Color picker control does not get focused, even after setting focus on it, after going to nextButton control");

                // 't' triggers nextButton's action, which submits the form. The button checked
                // next exists only on the second form.
                colorPicker.SendKey("t");
                page.WaitForFormSubmit();
                var button = page.GetComponentByID<SilverButton>("ec0dd177-7daf-4724-b1db-80a3117f1a4d");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: KeyTrigger - TrigerAction, button control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }

        /*
        This method tests the visibility rule of the Color Picker Control
        It checks whether the control is shown or hidden according to visibility rule
        */
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Two pickers drive rules on the others: choosing a color on colorPicker controls
                // visibility, and choosing one on colorPickerToEnable controls enabling.
                var page = new RunFlowPage(driver, "917b6cf4-f992-11ea-9b13-0c9d9266b5e4");
                var colorPicker = page.GetComponentByID<ColorPicker>("8e28a38a-dfd7-4b43-9187-63681e57f8ee");
                FrameworkUnitTestAssertion.Assert(colorPicker.IsLoaded, "Fail: Control colorPickerToVisible is not loaded on the form.");
                var colorPickerToEnable = page.GetComponentByID<ColorPicker>("95bc0d12-0a0c-4d5f-946a-7c580057bb19");
                FrameworkUnitTestAssertion.Assert(colorPickerToEnable.IsLoaded, "Fail: Control colorPickerToEnable is not loaded on the form.");

                var colorPickerHidden = page.GetComponentByID<ColorPicker>("90e22966-6939-4b81-a142-c3828b5080db");
                var colorPickerHiddenAndDisable = page.GetComponentByID<ColorPicker>("03db8534-039a-40b6-8a12-b0ed3b50e930");
                var submit = page.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");
                // colorPickerHidden starts both hidden and disabled because of its initial
                // settings.
                FrameworkUnitTestAssertion.Assert(!colorPickerHidden.IsVisible(), "Fail: Color Picker control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(colorPickerHidden.IsDisabled(), "Fail: Color Picker control is still enable when InitiallyEnable is set to false.");

                // Choosing red on colorPicker fires the visibility rule on value changed. This
                // shows colorPickerHidden but does not enable it, and both facts are asserted.
                colorPicker.Edit();
                SelectColorFromDialog(colorPicker, "#FF0000");
                FrameworkUnitTestAssertion.Assert(colorPickerHidden.IsVisibleWithWait(), "Fail: Visibility Rule - Color Picker control is not visible, even after passing correct value to the visibility rule trigger on value changed.");
                FrameworkUnitTestAssertion.Assert(colorPickerHidden.IsDisabled(), "Fail: Color Picker control get enabled after making it visible.");

                // Choosing yellow on colorPickerToEnable fires the enable rule on input value
                // changed, which enables colorPickerHidden.
                colorPickerToEnable.Edit();
                SelectColorFromDialog(colorPickerToEnable, "#FFFF00");
                FrameworkUnitTestAssertion.Assert(colorPickerHidden.IsEnabledWithWait(), "Fail: Visibility Rule - Color Picker control is not enable, even after passing correct value to the visibility rule trigger on input value changed.");

                // Both target pickers are given values first. colorPickerToEnable is then set to
                // #00B050 (0, 176, 80), which the rule does not accept, so both targets become
                // disabled.
                colorPickerHidden.Edit();
                SelectColorFromDialog(colorPickerHidden, "#000000");
                colorPickerHiddenAndDisable.Edit();
                SelectColorFromDialog(colorPickerHiddenAndDisable, "#00B050");
                colorPickerToEnable.Edit();
                SelectColorFromDialog(colorPickerToEnable, "#00B050");
                colorPickerToEnable.AssertPreviewColor("rgba(0, 176, 80, 1)", "Fail: Correct color is not displayed on preview color of colorPickerHiddenAndDisable.");
                FrameworkUnitTestAssertion.Assert(colorPickerHidden.IsDisabledWithWait(), "Fail: Color Picker control is not disable, even after passing wrong value to the visibility rule trigger on input value changed.");
                FrameworkUnitTestAssertion.Assert(colorPickerHiddenAndDisable.IsDisabledWithWait(), "Fail: Color Picker control is not disable, even after passing wrong value to the visibility rule trigger on input value changed.");
                // The 'Hide Value When Control Is Disabled' setting is checked through the text
                // input's CSS color. It is transparent where the setting is true and black rgba(0,
                // 0, 0, 1) where it is false.
                colorPickerHiddenAndDisable.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Value of color picker text box does not gets hide after disabling it when its 'Hide Value When Control Is Disabled' property is set to true.");
                colorPickerHidden.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Value of color picker text box gets hide after disabling it when its 'Hide Value When Control Is Disabled' property is set to false.");

                // The next form has its own pickers with different IDs, also configured to start
                // hidden and disabled.
                submit.Click();
                page.WaitForFormSubmit();
                colorPickerHidden = page.GetComponentByID<ColorPicker>("e04febfa-d748-40c4-9933-c38be0a1c4aa");
                colorPickerHiddenAndDisable = page.GetComponentByID<ColorPicker>("7369634d-1547-4e30-b532-20fc200b6ed4");
                var previousButton = page.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");
                FrameworkUnitTestAssertion.Assert(!colorPickerHidden.IsVisible(), "Fail: Color Picker control is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(colorPickerHiddenAndDisable.IsDisabled(), "Fail: Color Picker control is enabled when InitiallyEnable is set to false.");

                // Going back lets the test tick the checkboxes that feed the Visible and Enable
                // flow data. Every control is looked up again after each submit because the form
                // is rendered anew.
                previousButton.Click();
                page.WaitForFormSubmit();
                var visibleCheckbox = page.GetComponentByID<SilverCheckBox>("5af02157-f11a-412f-a07e-75654caad7f1");
                var enableCheckbox = page.GetComponentByID<SilverCheckBox>("2dd8c171-5e41-40e9-b0ec-ca523ae87ec0");
                submit = page.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");
                visibleCheckbox.Value = true;
                enableCheckbox.Value = true;
                submit.Click();
                page.WaitForFormSubmit();
                colorPickerHidden = page.GetComponentByID<ColorPicker>("e04febfa-d748-40c4-9933-c38be0a1c4aa");
                colorPickerHiddenAndDisable = page.GetComponentByID<ColorPicker>("7369634d-1547-4e30-b532-20fc200b6ed4");
                FrameworkUnitTestAssertion.Assert(colorPickerHidden.IsVisibleWithWait(), "Fail: Color Picker control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(colorPickerHiddenAndDisable.IsEnabledWithWait(), "Fail: Color Picker control is not visible, even when passing value as true to its Enable Flow Data.");
            });
        }

        /// <summary>
        /// Four pickers each carry a validation rule run at a different time: on form show, on all
        /// outcomes, on value changed and on input value changed. Each case breaks the rule, checks
        /// the message and its custom style, then satisfies the rule and checks the valid message
        /// and its style. The two rgba strings passed to AssertCustomValidation are compared as
        /// given.
        /// </summary>
        [Test]
        public void ValidationRuleWithStyleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new RunFlowPage(driver, "245d5b03-fcdd-11ea-9b15-0c9d9266b5e4");
                var initializedAndNotAlteredColorPicker = page.GetComponentByID<ColorPicker>("11ff5a5f-2708-4bf5-ab4d-b177d5cd7e43");
                var initializedButNotChangedColorPicker = page.GetComponentByID<ColorPicker>("f81eea24-b457-4ad7-9b05-3de25ce1e92b");
                var changedColorPicker = page.GetComponentByID<ColorPicker>("b55ec878-b46f-4764-a50b-ba9a3ead73d1");
                var inputChangedColorPicker = page.GetComponentByID<ColorPicker>("e2806247-449b-4cae-a792-72db15b8daa5");
                var inputButton = page.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");
                // The form-show rule runs when the form loads, so its fatal message must already
                // be there before any interaction.
                FrameworkUnitTestAssertion.Assert(initializedAndNotAlteredColorPicker.HasValidationWithMessage("Fatal Rule Validation Broken:- Red Color Should Be Selected."),
                "Fail: Given fatal validation text is not displayed on colorPicker having rule trigger on form show.");
                initializedAndNotAlteredColorPicker.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(171, 116, 213, 1)", "rgba(64, 175, 255, 1)");
                // Red satisfies this rule. WaitUntilAllValidationsGone waits for the message to
                // clear before the valid "All Good" message and its style are checked.
                initializedAndNotAlteredColorPicker.Pick();
                SelectColorFromDialog(page, "#FF0000");
                FrameworkUnitTestAssertion.Assert(initializedAndNotAlteredColorPicker.WaitUntilAllValidationsGone(),
                "Fail: After passing correct value according to validation rule, fatal validation is still displayed on colorPicker.");
                FrameworkUnitTestAssertion.Assert(initializedAndNotAlteredColorPicker.HasValidMessage("All Good"), "Fail : Expected valid validation message is not displayed on colorPicker, when colorPicker has no validation.");
                initializedAndNotAlteredColorPicker.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(0, 32, 96, 1)", "rgba(255, 255, 204, 1)");

                // The all-outcomes rule runs only when an outcome fires, so nothing is shown until
                // inputButton is clicked.
                FrameworkUnitTestAssertion.Assert(!initializedButNotChangedColorPicker.HasValidations(),
                "Fail: Validation is displayed on color picker control having rule trigger on all outcome even when outcome is not triggered.");
                inputButton.Click();
                FrameworkUnitTestAssertion.Assert(initializedButNotChangedColorPicker.HasValidationWithMessage("Warning Rule Validation Broken:- Yellow Color Should Be Selected."),
                "Fail: Given warning validation text is not displayed on colorPicker having rule trigger on all outcome.");
                initializedButNotChangedColorPicker.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(128, 96, 0, 1)", "rgba(255, 192, 0, 1)");
                initializedButNotChangedColorPicker.Pick();
                // After yellow is chosen, the button is clicked again so the rule runs once more
                // and clears the warning.
                SelectColorFromDialog(page, "#FFFF00");
                inputButton.Click();
                FrameworkUnitTestAssertion.Assert(initializedButNotChangedColorPicker.WaitUntilAllValidationsGone(),
                "Fail: After passing correct value according to validation rule, warning validation trigger on all outcome is still displayed on colorPicker.");
                FrameworkUnitTestAssertion.Assert(initializedButNotChangedColorPicker.HasValidMessage("All Good"), "Fail : Expected valid validation message is not displayed on colorPicker, when colorPicker has no validation.");
                initializedButNotChangedColorPicker.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(0, 32, 96, 1)", "rgba(255, 255, 204, 1)");

                // The value changed rule wants red, so choosing yellow breaks it and choosing red
                // then clears it. This case uses the Surround outline with IconAndText display.
                FrameworkUnitTestAssertion.Assert(!changedColorPicker.HasValidations(),
                "Fail: Validation is displayed on color picker control having rule trigger on value changed even when its value is not changed.");
                changedColorPicker.Pick();
                SelectColorFromDialog(page, "#FFFF00");
                FrameworkUnitTestAssertion.Assert(changedColorPicker.HasValidationWithMessage("Fatal Rule Validation Broken:- Red Color Should Be Selected."),
                "Fail: Given fatal validation text is not displayed on colorPicker having rule trigger on value changed.");
                changedColorPicker.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(112, 48, 160, 1)", "rgba(255, 0, 0, 1)");
                changedColorPicker.Pick();
                SelectColorFromDialog(page, "#FF0000");
                FrameworkUnitTestAssertion.Assert(changedColorPicker.WaitUntilAllValidationsGone(), "Fail: After passing  correct value according to validation rule, fatal validation trigger on value changed is still displayed on colorPicker.");
                FrameworkUnitTestAssertion.Assert(changedColorPicker.HasValidMessage("All Good !!"), "Fail : Expected valid validation message is not displayed on colorPicker, when colorPicker has no validation.");
                changedColorPicker.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(56, 24, 80, 1)", "rgba(121, 255, 182, 1)");

                // The input value changed rule wants yellow, so red breaks it. Its broken style
                // has the outline Off with Icon display, while its valid style uses Surround with
                // IconAndText.
                FrameworkUnitTestAssertion.Assert(!inputChangedColorPicker.HasValidations(),
                "Fail: Validation is displayed on color picker control having rule trigger on input value changed even when its value is not changed.");
                inputChangedColorPicker.Pick();
                SelectColorFromDialog(page, "#FF0000");
                FrameworkUnitTestAssertion.Assert(inputChangedColorPicker.HasValidationWithMessage("Warning Rule Validation Broken:- Yellow Should Be Selected."),
                "Fail: Given fatal validation text is not displayed on colorPicker having rule trigger on input value changed.");
                inputChangedColorPicker.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Icon, "rgba(0, 0, 0, 1)", "rgba(255, 255, 204, 1)");
                inputChangedColorPicker.Pick();
                SelectColorFromDialog(page, "#FFFF00");
                FrameworkUnitTestAssertion.Assert(inputChangedColorPicker.WaitUntilAllValidationsGone(), "Fail: After passing  correct value according to validation rule, fatal validation trigger on input value changed is still displayed on colorPicker.");
                FrameworkUnitTestAssertion.Assert(inputChangedColorPicker.HasValidMessage("All Good !!"), "Fail : Expected valid validation message is not displayed on colorPicker, when colorPicker has no validation.");
                inputChangedColorPicker.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 0, 0, 1)", "rgba(191, 228, 255, 1)");
            });
        }

        /*
            This method test several outcome rules. It trigger outcome rules which are validation rule and form submit.
            By triggering this rules on ColorPicker, action triggers on other linked widgets.
        */
        [Test]
        public void OutcomeRuleTestFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new RunFlowPage(driver, "060052ef-fd74-11ea-9b15-0c9d9266b5e4");
                // Choosing a color on runOnValueChanged runs a validation outcome that checks
                // textBox. Choosing one on runOnInputValueChanged leads to a form submit.
                var runOnValueChanged = page.GetComponentByID<ColorPicker>("f2b2d993-07f4-467b-93e0-6cfa4738e6a0");
                var runOnInputValueChanged = page.GetComponentByID<ColorPicker>("f02424e0-d038-4e4a-b258-8eba48c146a5");
                FrameworkUnitTestAssertion.Assert(runOnValueChanged.IsLoaded, "Fail: Control as colorPickerRunOnValueChanged is not loaded on the next form.");
                FrameworkUnitTestAssertion.Assert(runOnInputValueChanged.IsLoaded, "Fail: Control as colorPickerRunOnInputValueChanged is not loaded on the next form.");
                var textBox = page.GetComponentByID<SilverTextBox>("cd778129-c808-432d-a822-1a6027a7873a");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on the next form.");
                FrameworkUnitTestAssertion.Assert(!textBox.HasValidations(), "Fail: Validation is displayed on textBox on form load.");

                // textBox is empty when the first picker's outcome validates it, so its required
                // validation appears.
                runOnValueChanged.Pick();
                SelectColorFromDialog(page, "#FF0000");
                FrameworkUnitTestAssertion.Assert(textBox.HasRequiredValidation("TextBox"), "Fail: Required validation is not displayed on textbox, Outcome rule does not triggered after value changed");

                // textBox gets a value before the second picker's outcome runs. The test then
                // waits for the submit that outcome causes and looks for a picker on the next
                // form.
                textBox.Text = "123";
                runOnInputValueChanged.Pick();
                SelectColorFromDialog(page, "#FFFF00");

                page.WaitForFormSubmit();
                var colorPickerOnNextForm = page.GetComponentByID<ColorPicker>("e04febfa-d748-40c4-9933-c38be0a1c4aa");
                FrameworkUnitTestAssertion.Assert(colorPickerOnNextForm.IsLoaded, "Fail: colorPicker control is not loaded on the form after triggering Outcome rule and navigated to the next form.");
            });
        }

        #region Private methods
        /// <summary>
        /// This helper expects the 'Pick Color' dialog to be already open, so callers must first
        /// click the preview, Pick or Edit. It builds a new dialog object by its title, picks the
        /// hex color, confirms and asserts that the dialog closed. It does not check the picker's
        /// new value; each caller asserts that itself.
        /// </summary>
        private static void SelectColorFromDialog(BasePage page, string colorHexCode)
        {
            var dialog = new ColorPickerDialog(page, "Pick Color");
            dialog.PickColor(colorHexCode);
            dialog.Pick();
            FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
        }
        #endregion
    }
}
