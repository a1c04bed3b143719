/*
 * Browser-driven checks of grid containers, both on run-time forms and in the form designer, each
 * run inside WebTestRunner.RunTest with a supplied driver. The run-time tests open a form through
 * RunFlow, look up controls by fixed component IDs, and then assert cell placement, sizes,
 * margins, styling, visibility and enablement rules, and validation display.
 * CustomValidationStyleTest attaches a validation provider built by ValidationProvider to each
 * control before it reads validation state. ConvertToGridLayoutActionTest edits a stored form,
 * saves it and runs it. Its finally block reverts the form to a named checkpoint, so later runs
 * start from the same structure.
 */
using System;
using Decisions.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using LabelAlignment = TorveNor.Design.Properties.LabelAlignment;
using LabelVerticalAlignment = TorveNor.Design.Properties.LabelVerticalAlignment;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// Test for Silver Grid
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
    [TestFixture()]
    public class SilverGridTest : BaseUnitTest
    {
        /// <summary>
        /// RunFlow Page
        /// </summary>
        /// <param name="driver">The <see cref="RemoteWebDriver"/></param>
        /// <param name="id">The Form ID <see cref="string"/></param>
        /// <returns>Returns instance of <see cref="BasePage"/></returns>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            // A new RunFlowPage is built on every call and returned as BasePage. The tests use
            // only BasePage members on it (GetComponentByID, WaitForPortalSpinner,
            // WaitUntilSpinnerGone), so a derived fixture can override this to return another page
            // type without changing the tests.
            return new RunFlowPage(driver, id);
        }

        /// <summary>
        /// Gets the validation provider function by accepting the validation parameters as inputs
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            // Each read of the property returns a factory lambda, and each call of that lambda
            // creates a separate ValidationProvider. Every control in CustomValidationStyleTest
            // therefore gets its own provider, built from the parameters that control returns from
            // InitializeValidationParam.
            get { return (validationParam) => new ValidationProvider(validationParam); }
        }

        /// <summary>
        /// To check the control sizes set in the control container layout
        /// </summary>
        [Test]
        public void ControlsSizeTest()
        {
            // RunTest supplies the driver to the lambda. Every step that follows works through
            // that driver or through page objects created from it.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "02ecb39d-13ff-11e9-b150-e0d55e9239a6");
                // Components are looked up by their fixed IDs on the opened form. Changing the
                // form definition without changing these IDs would make the lookups find nothing.
                var grid = runFlowPage.GetComponentByID<SilverGrid>("3ae773a9-20ab-49a8-9ecd-c2fdd1d1a450");
                var silverLabel = runFlowPage.GetComponentByID<SilverLabel>("693434cb-53e6-48aa-b295-67458fd0a94e");
                var silverButton = runFlowPage.GetComponentByID<SilverButton>("168c5d0e-1d06-43d0-8827-b43160c999cf");

                // Asserts
                grid.IsControlPresentInTheCell(silverButton.ComponentId, 0, 0);
                // The expected sizes come from the rendered label and button themselves. The check
                // is therefore that cell (0, 0) and cell (1, 1) match their controls, not that
                // they match fixed numbers.
                grid.AssertControlSize(silverLabel.Size, 0, 0);
                grid.AssertControlSize(silverButton.Size, 1, 1);
            });
        }

        /// <summary>
        /// To check given height, width, inner margin, outer margin, help message and grid rows & columns sizes are set on grid container
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // One form holds every grid used by this test. The lookups below pick out each grid by
            // ID, and each is asserted with its own expected row and column layouts.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "221e056d-c3f8-11e9-97b7-902b34399dbf");
                // The four grids read here differ in how their rows and columns are sized:
                // requested sizes only, explicit row height, a mix of fixed and resizing rows, and
                // nested grid layouts.
                var baseGrid = runFlowPage.GetComponentByID<SilverGrid>("a8d08e32-3450-488c-b384-d331b5b870a1");
                var gridWithGivenRowHeight = runFlowPage.GetComponentByID<SilverGrid>("0064a2b7-4e61-4ef4-a797-9ed53412b1f9");
                var gridWithMixedRowResize = runFlowPage.GetComponentByID<SilverGrid>("27380f26-ab8b-4d34-9504-25de2769982e");
                var gridWithMixedRowSizeResize = runFlowPage.GetComponentByID<SilverGrid>("1b81f70a-7a5e-4e2a-8a0f-6da9429be1d8");

                // Base grid
                var resizeColumn = new GridCellLayout { RequestedSize = 40, ResizeType = ResizeType.Resize };
                // Each GridCellLayout pairs a RequestedSize with a ResizeType. The base grid
                // expects two entries, 40 and 65, both of type Resize.
                var fixedColumn = new GridCellLayout { RequestedSize = 65, ResizeType = ResizeType.Resize };

                // Asserts
                FrameworkUnitTestAssertion.Assert(baseGrid.IsLoaded, "Fail: Grid container is not loaded on the form.");

                // The same layout list is passed for both columns and rows. The second argument is
                // 200 for columns and 150 for rows, the same figures used for the width and height
                // asserted further down.
                baseGrid.AssertGridColumns(new() { resizeColumn, fixedColumn }, 200);
                baseGrid.AssertGridRows(new() { resizeColumn, fixedColumn }, 150);

                // The row assertion for the base grid is issued a second time with identical
                // arguments.
                baseGrid.AssertGridRows(new() { resizeColumn, fixedColumn }, 150);

                // Grid with given row height
                resizeColumn = new GridCellLayout { RequestedSize = 40, ResizeType = ResizeType.Grow };
                // The local names are bound to new objects for each grid. Values set in one block
                // therefore apply only to the assertions that directly follow it.
                fixedColumn = new GridCellLayout { RequestedSize = 65, ResizeType = ResizeType.Grow };
                // The third entry for this grid is a Resize layout with requested size 20, after
                // two Grow entries of 40 and 65.
                var gridFixedAndResizeColumn = new GridCellLayout { RequestedSize = 20, ResizeType = ResizeType.Resize };

                // This grid expects three layout entries where the base grid expected two, with
                // the same 200 and 150 dimensions.
                gridWithGivenRowHeight.AssertGridColumns(new() { resizeColumn, fixedColumn, gridFixedAndResizeColumn }, 200);
                gridWithGivenRowHeight.AssertGridRows(new() { resizeColumn, fixedColumn, gridFixedAndResizeColumn }, 150);

                // Grid with mix of fixed and resize rows
                resizeColumn = new GridCellLayout { RequestedSize = 40, ResizeType = ResizeType.Grow };
                fixedColumn = new GridCellLayout { RequestedSize = 58, ResizeType = ResizeType.Grow };
                // A Fixed entry of 50 appears here for the first time, between the Grow entries
                // and a Resize entry of requested size 1.
                gridFixedAndResizeColumn = new GridCellLayout { RequestedSize = 50, ResizeType = ResizeType.Fixed };
                var secondFixedRowSecondColumn = new GridCellLayout { RequestedSize = 1, ResizeType = ResizeType.Resize };

                // The four-entry list mixes Grow, Fixed and Resize, and is checked against the
                // same 200 column dimension.
                gridWithMixedRowResize.AssertGridColumns(
                    new() { resizeColumn, fixedColumn, gridFixedAndResizeColumn, secondFixedRowSecondColumn }, 200);
                gridWithMixedRowResize.AssertGridRows(
                    new() { resizeColumn, fixedColumn, gridFixedAndResizeColumn, secondFixedRowSecondColumn }, 150);

                // Grid with mix of fixed and resize rows containing grid layouts
                resizeColumn = new GridCellLayout { RequestedSize = 40, ResizeType = ResizeType.Grow };
                fixedColumn = new GridCellLayout { RequestedSize = 65, ResizeType = ResizeType.Grow };
                // The nested-layout grid expects six entries: two Grow, then Resize 10, Fixed 50,
                // Fixed 20 and Resize 10.
                var resizeRow = new GridCellLayout { RequestedSize = 10, ResizeType = ResizeType.Resize };
                gridFixedAndResizeColumn = new GridCellLayout { RequestedSize = 50, ResizeType = ResizeType.Fixed };
                var gridThirdColumnFixedLayoutRow = new GridCellLayout { RequestedSize = 20, ResizeType = ResizeType.Fixed };
                var gridThirdColumnThirdLayoutRow = new GridCellLayout { RequestedSize = 10, ResizeType = ResizeType.Resize };
                // The column check passes 200 as its dimension, like the other grids.
                gridWithMixedRowSizeResize.AssertGridColumns(
                    new() { resizeColumn, fixedColumn, resizeRow, gridFixedAndResizeColumn, gridThirdColumnFixedLayoutRow,
                            gridThirdColumnThirdLayoutRow },
                    200);
                // The row check for this grid passes 200 rather than the 150 used for the other
                // grids' rows.
                gridWithMixedRowSizeResize.AssertGridRows(
                    new() { resizeColumn, fixedColumn, resizeRow, gridFixedAndResizeColumn, gridThirdColumnFixedLayoutRow,
                            gridThirdColumnThirdLayoutRow }, 200);

                // These three containers are used only for size, margin, outer margin and
                // help-message checks, not for row and column layouts.
                var FormattingsContainer = runFlowPage.GetComponentByID<SilverGrid>("2a7f3460-68a9-4e15-8f1f-a1fefd39e17c");
                var marginSetupContainer = runFlowPage.GetComponentByID<SilverGrid>("b0c95a00-4e40-4f7f-a5b5-00b8f0a534ac");
                var sameOuterMarginContainer = runFlowPage.GetComponentByID<SilverGrid>("4e30ac1f-8fd1-4f4e-b542-0419e95df94f");
                // Height and width are compared with exact equality. A container rendered at 150.5
                // or 199 would fail even though it is close.
                FrameworkUnitTestAssertion.Assert(FormattingsContainer.Size.Height == 150, $"Fail: {nameof(SilverGrid)} container is not loaded in given height. Given height '150', loaded in height '{FormattingsContainer.Size.Height}'");
                // The failure messages embed the measured value, so a failed run reports the size
                // the container actually rendered at.
                FrameworkUnitTestAssertion.Assert(FormattingsContainer.Size.Width == 200, $"Fail: {nameof(SilverGrid)} container is not loaded in given width. Given width '200', loaded in width '{FormattingsContainer.Size.Width}'");

                // Assert Inner margin
                marginSetupContainer.AssertInnerMargin(10, 0, 0, 0, 1);
                // Together the two calls cover both arrangements of those final two arguments on
                // the same container.
                marginSetupContainer.AssertInnerMargin(10, 0, 0, 1, 0);

                // Asserts outer margin
                sameOuterMarginContainer.AssertOuterMargin(20);

                // The expected text comes from the shared WebTestConstants.HelpMessage. Changing
                // that constant changes the expectation for every test that reads it.
                FrameworkUnitTestAssertion.Assert(FormattingsContainer.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on Grid container. Expected '{WebTestConstants.HelpMessage}' and actual is '{FormattingsContainer.HelpMessage}'");
            });
        }

        /// <summary>
        /// To test the visibilityRule of SilverGrid and its normal behavior
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // The flow starts on a form with rule-driven visibility and enablement, moves forward
            // to a second form, moves back, and moves forward again. Controls are looked up again
            // after each navigation.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "a8fb59c0-c3f6-11e9-97b7-902b34399dbf");

                // The spinner wait comes before the component lookups, so the lookups run against
                // a loaded form.
                runFlowPage.WaitForPortalSpinner();

                // The two text boxes drive the grid's rules: text in one is expected to show the
                // grid, text in the other to enable it.
                var visibleTextbox = runFlowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                var disableTextbox = runFlowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                var visibilitySilverGrid = runFlowPage.GetComponentByID<SilverGrid>("792946cb-bc24-4d27-b6b5-7c2b6576dc48");
                var visibilitySilverCheckbox = runFlowPage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");
                var silverCloseButton = runFlowPage.GetComponentByID<SilverCloseButton>("b54b1c4a-9b4c-4226-a3b4-896df0b43cb8");

                // Asserts
                FrameworkUnitTestAssertion.Assert(!visibilitySilverGrid.IsVisible(), $"Fail: {nameof(SilverGrid)} control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(visibilitySilverGrid.IsDisabled(), $"Fail: {nameof(SilverGrid)} control is still enable when InitiallyEnable is set to false.");
                FrameworkUnitTestAssertion.Assert(!silverCloseButton.IsVisible(), $"Fail: silverCloseButton control is visible when its {nameof(SilverGrid)} container is hidden.");
                // The WithWait variants appear on checks whose state may settle after rendering or
                // after input. The plain variants read the state directly.
                FrameworkUnitTestAssertion.Assert(silverCloseButton.IsDisabledWithWait(), $"Fail: silverCloseButton control is enable when its {nameof(SilverGrid)} container is disable.");

                // Typing "visible" is expected to show the grid while leaving it disabled, so
                // visibility and enablement are asserted separately.
                visibleTextbox.Text = "visible";
                FrameworkUnitTestAssertion.Assert(visibilitySilverGrid.IsVisibleWithWait(), $"Fail: {nameof(SilverGrid)} control is not visible, even after entering 'visible' text into visibleTextBox. ");
                FrameworkUnitTestAssertion.Assert(visibilitySilverGrid.IsDisabled(), $"Fail: {nameof(SilverGrid)} control get enabled after making {nameof(SilverGrid)} visible.");
                // The close button is expected to become visible along with its container, but to
                // stay disabled because the container is still disabled.
                FrameworkUnitTestAssertion.Assert(silverCloseButton.IsVisibleWithWait(), $"Fail: silverCloseButton control is hidden when its {nameof(SilverGrid)} container is visible.");
                FrameworkUnitTestAssertion.Assert(silverCloseButton.IsDisabled(), $"Fail: silverCloseButton control is enable when its {nameof(SilverGrid)} container is disable.");

                // Typing "enable" is expected to enable both the grid and the close button inside
                // it.
                disableTextbox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(visibilitySilverGrid.IsEnabledWithWait(), $"Fail: {nameof(SilverGrid)} control is not enable, even after entering 'enable' text into disableTextBox. ");
                FrameworkUnitTestAssertion.Assert(silverCloseButton.IsEnabledWithWait(), $"Fail: silverCloseButton control is disable when its {nameof(SilverGrid)} container is enable.");

                // The click leads to another form. Waiting for the spinner to clear before the
                // lookups keeps them from running against the previous form.
                visibilitySilverCheckbox.Click();
                runFlowPage.WaitUntilSpinnerGone();
                // These grids and the text area belong to the form reached by the click, so their
                // IDs are looked up only after navigation.
                var hiddenSilverGrid = runFlowPage.GetComponentByID<SilverGrid>("07310f71-c9b7-403b-b442-f3304d376d6b");
                var disableSilverGrid = runFlowPage.GetComponentByID<SilverGrid>("f0ef18e3-724d-4fe9-b3e9-b38c90b1c21c");
                var forwardTextArea = runFlowPage.GetComponentByID<SilverTextArea>("ba99eefd-94e7-489a-a5b7-bf7bfc0978a8");
                var previousForm = runFlowPage.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                // Asserts
                FrameworkUnitTestAssertion.Assert(!hiddenSilverGrid.IsVisible(), $"Fail: Hidden{nameof(SilverGrid)} control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(disableSilverGrid.IsDisabled(), $"Fail: Disable{nameof(SilverGrid)} control is still enabled when InitiallyEnable is set to false.");
                // The text area is expected to follow its container's disabled state even though
                // it has a horizontal scrollbar.
                FrameworkUnitTestAssertion.Assert(forwardTextArea.IsDisabled(), "Fail: Text Area gets enable when it has a horizontal scrollbar even after Container is disabled.");

                // The previous button returns to the first form. The forward button is looked up
                // again, because the reference obtained before navigation belongs to the earlier
                // rendering.
                previousForm.Click();
                runFlowPage.WaitUntilSpinnerGone();
                // The two check boxes on the first form supply the values that decide visibility
                // and enablement on the second form.
                var visiblilitySilverCheckbox = runFlowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                var enableCheckbox = runFlowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                visibilitySilverCheckbox = runFlowPage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // Asserts
                FrameworkUnitTestAssertion.Assert(visiblilitySilverCheckbox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableCheckbox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                // Both values are set to true before navigating forward, so the second form is
                // expected to open with its grids shown and enabled.
                visiblilitySilverCheckbox.Value = true;
                enableCheckbox.Value = true;
                visibilitySilverCheckbox.Click();
                runFlowPage.WaitUntilSpinnerGone();

                // The same IDs as on the first forward visit are looked up again, since the second
                // form has been rendered anew.
                var hiddenSilverContainer = runFlowPage.GetComponentByID<SilverGrid>("07310f71-c9b7-403b-b442-f3304d376d6b");
                var disableSilverContainer = runFlowPage.GetComponentByID<SilverGrid>("f0ef18e3-724d-4fe9-b3e9-b38c90b1c21c");
                forwardTextArea = runFlowPage.GetComponentByID<SilverTextArea>("ba99eefd-94e7-489a-a5b7-bf7bfc0978a8");

                // Asserts
                FrameworkUnitTestAssertion.Assert(hiddenSilverContainer.IsVisibleWithWait(), $"Fail: HiddenSilverGrid control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(disableSilverContainer.IsEnabledWithWait(), $"Fail: DisableSilverGrid control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(forwardTextArea.IsEnabledWithWait(), "Text area does not gets enable even after Container is enabled.");
            });
        }

        /// <summary>
        /// To check the grid control displayed with any given css style
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            // Each container on the form is set up with one styling option, and its computed style
            // is compared with a literal expected string.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "d05770b8-c3ff-11e9-97b7-902b34399dbf");
                var cssClassContainer = runFlowPage.GetComponentByID<SilverGrid>("69935e65-69cd-44d5-98a0-75ae8046fa11");
                var bgColorWithBorderStyle = runFlowPage.GetComponentByID<SilverGrid>("422f6a8a-28cd-40db-bbc2-76954027796a");
                var transparentColorContainer = runFlowPage.GetComponentByID<SilverGrid>("a50b1245-ec2c-452c-925d-4302b3b468d8");
                var bgColorContainer = runFlowPage.GetComponentByID<SilverGrid>("80b6ba79-6e98-46dc-a5db-f44dd8731509");
                var bgImageTestContainer = runFlowPage.GetComponentByID<SilverGrid>("e924cd95-71ae-4859-9927-87fd260042f4");
                var horizontalAlignImageTestContainer = runFlowPage.GetComponentByID<SilverGrid>("79ae3abb-cdd7-4287-b8fd-50015d60bea6");
                var verticalAlignImageTestContainer = runFlowPage.GetComponentByID<SilverGrid>("c93fd567-a134-4b80-8061-ed63c9f12cb5");
                var stretchImageTestContainer = runFlowPage.GetComponentByID<SilverGrid>("104044fe-df60-4f0d-90e7-a341eab72adb");


                // Asserts
                cssClassContainer.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", $"Fail: Expected background-color is not applied on Grid container via CSS class.", isAncestorObject: true);
                cssClassContainer.AssertCssStyle("border-style", "solid", $"Fail: Expected border-style is not applied on Grid container via CSS class.", isAncestorObject: true);
                cssClassContainer.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", $"Fail: Expected border-color is not applied on Grid container via CSS class.", isAncestorObject: true);
                cssClassContainer.AssertCssStyle("border-width", "2px", $"Fail: Expected border-width is not applied on Grid container via CSS class.", isAncestorObject: true);

                // This container is checked for border width, border colour and corner radius,
                // with the radius read from the border-radius style.
                bgColorWithBorderStyle.AssertCssStyle("border-width", "2px", $"Fail: Given border width is not applied on Grid container.", isAncestorObject: true);
                bgColorWithBorderStyle.AssertCssStyle("border-color", "rgba(152, 186, 255, 255)", $"Fail: Given border color is not applied on Grid container.", isAncestorObject: true);
                bgColorWithBorderStyle.AssertCssStyle("border-radius", "20px", $"Fail: Given corner radius is not applied on Grid container.", isAncestorObject: true);
                // A transparent background is expected as white with alpha 0, not as the keyword
                // "transparent".
                transparentColorContainer.AssertCssStyle("background-color", "rgba(255, 255, 255, 0)", $"Fail: Expected transparent background is not applied on Grid container.", isAncestorObject: true);

                bgColorContainer.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", $"Fail: Given background color is not applied on Grid container.", isAncestorObject: true);
                // Each background-image container is checked on both axes: centre and middle here,
                // left and bottom next, then right and top.
                bgImageTestContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, $"Fail: Given background image is not horizontally aligned to given alignment.");
                bgImageTestContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, $"Fail: Given background image is not vertically aligned to given alignment.");

                horizontalAlignImageTestContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left, $"Fail: Given background image is not horizontally aligned to given alignment.");
                horizontalAlignImageTestContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom, $"Fail: Given background image is not vertically aligned to given alignment.");

                verticalAlignImageTestContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, $"Fail: Given background image is not horizontally aligned to given alignment.");
                verticalAlignImageTestContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, $"Fail: Given background image is not vertically aligned to given alignment.");
                // Stretching is checked through a boolean from IsBackgroundImageStretched rather
                // than through a CSS string.
                FrameworkUnitTestAssertion.Assert(stretchImageTestContainer.IsBackgroundImageStretched(), $"Fail: Given background image is not stretched.");

            });
        }

        /// <summary>
        /// To test the custom CSS Validations provided on each grid control working properly and shows desired CSS styling
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            // Two parallel scenarios run here, one for a fatal rule and one for a warning rule.
            // Each has its own grid, text box and event button, and every one of these controls
            // gets a validation provider before any click.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var runFlowPage = RunFlow(driver, "d54cd288-c403-11e9-97b7-902b34399dbf");
                // Validation is assigned from a provider built on the grid's own
                // InitializeValidationParam result, and Name is set so it can serve as the
                // identifier in the message check.
                var fatalGrid = runFlowPage.GetComponentByID<SilverGrid>("4e30ac1f-8fd1-4f4e-b542-0419e95df94f");
                fatalGrid.Validation = ValidationProvider(fatalGrid.InitializeValidationParam());
                fatalGrid.Name = "Fatal Grid";
                var warningGrid = runFlowPage.GetComponentByID<SilverGrid>("a58c9ebe-ec92-4784-8382-20be77e5968d");
                warningGrid.Validation = ValidationProvider(warningGrid.InitializeValidationParam());
                warningGrid.Name = "Warning Grid";

                // The text boxes and event buttons also get providers, so the tests can assert
                // that they show no validation while the grid does.
                var validationTextbox1 = runFlowPage.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                validationTextbox1.Validation = ValidationProvider(validationTextbox1.InitializeValidationParam());

                var validationTextbox2 = runFlowPage.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                validationTextbox2.Validation = ValidationProvider(validationTextbox2.InitializeValidationParam());

                var validationEventbutton1 = runFlowPage.GetComponentByID<SilverEventButton>("f9208b39-2a57-4fb8-ab45-bf5cd0828b56");
                validationEventbutton1.Validation = ValidationProvider(validationEventbutton1.InitializeValidationParam());
                var validationEventbutton2 = runFlowPage.GetComponentByID<SilverEventButton>("4769cee2-f6fc-4a9a-8997-f9bee06914c2");
                validationEventbutton2.Validation = ValidationProvider(validationEventbutton2.InitializeValidationParam());

                // On load the grid must show no validation; the rule is expected to fire only when
                // the event button is clicked.
                FrameworkUnitTestAssertion.Assert(fatalGrid.HasNoValidations(), "Fail: On load, expected no validation on Grid container.");
                validationEventbutton1.Click();
                // The broken rule's message is expected on the grid, matched by the grid's Name,
                // and not on the text box or the button.
                FrameworkUnitTestAssertion.Assert(fatalGrid.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", identifier: fatalGrid.Name), $"Fail: Grid container does not has expected validation message.");
                FrameworkUnitTestAssertion.Assert(!validationTextbox1.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                FrameworkUnitTestAssertion.Assert(!validationEventbutton1.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                // Entering "admin" satisfies the rule. Clicking again re-evaluates it, and
                // WaitUntilAllValidationsGone must return true for the message to count as
                // cleared.
                validationTextbox1.Text = "admin";
                validationEventbutton1.Click();
                FrameworkUnitTestAssertion.Assert(fatalGrid.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on Grid container.");

                // The warning grid goes through the same sequence. Its message differs only by the
                // "Warning" prefix.
                FrameworkUnitTestAssertion.Assert(warningGrid.HasNoValidations(), "Fail: On load, expected no validation on Grid container.");
                validationEventbutton2.Click();
                FrameworkUnitTestAssertion.Assert(warningGrid.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", identifier: warningGrid.Name), $"Fail: Grid container does not has expected validation message.");
                FrameworkUnitTestAssertion.Assert(!validationTextbox2.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                FrameworkUnitTestAssertion.Assert(!validationEventbutton2.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                validationTextbox2.Text = "admin";
                validationEventbutton2.Click();
                FrameworkUnitTestAssertion.Assert(warningGrid.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on Grid container.");
            });
        }

        /// <summary>
        /// To test the convert to grid layout action on grid containers in the form designer
        /// </summary>
        [Test]
        public virtual void ConvertToGridLayoutActionTest()
        {
            // The designer is opened on a stored form, and the form is changed, saved, run and
            // reopened. The finally block reverts it to a checkpoint, including when an assertion
            // throws partway through.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                // Goes to the Formdesigner page
                // Clicks on the Explorer tab In the left pane
                // Asserts the grids in the form
                var designer = new FormDesigner(driver, "93275a94-c3f6-11e9-97b7-902b34399dbf", "fd42dcb6-96a0-11eb-9862-00155d0af404",
                      "formId", "admin@portal.example", "YOUR_ADMIN_PASSWORD");
                // The designer constructor and this wait sit outside the try, so the checkpoint
                // revert runs only once these have completed.
                designer.WaitForPortalSpinner();
                try
                {
                    // The explorer tree shows nodes as "Name [Type]". The assertions rely on the
                    // type in brackets changing from SilverGrid to GridLayout after conversion.
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Root Container [SilverGrid]"),
                        $"Fail: 'Root Container [SilverGrid]' is not present under the explorer tab.");
                    // This is the original list of nodes expected under Parent Grid. "Grid Layout"
                    // is already a GridLayout, and the three grids below it are SilverGrid.
                    string[] childGridNames = { "Grid Layout [GridLayout]", "Child Grid [SilverGrid]", "Sub Child Grid [SilverGrid]", "Button",
                        "Label", "TextBox [TextBox]", "Grid [SilverGrid]" };
                    designer.LeftSideBar.Explorer.NodeTree.AssertChildNodes("Parent Grid [SilverGrid]", childGridNames,
                        $"Fail: Not getting expected child node for 'Parent Grid [SilverGrid]' under the explorer tab.");

                    // Act
                    designer.LeftSideBar.Explorer.NodeTree.Click("Root Container [SilverGrid]");
                    new ContextMenu(driver).ClickOnAction("Convert to Grid Layout");
                    new ConfirmDialog(designer, "Grid to GridLayout").ClickYes();

                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Root Container [GridLayout]"),
                        $"Fail: 'Root Container [GridLayout]' is not present under the explorer tab after converting it to grid layout.");
                    string[] convertedGridNames = new[] { "Grid Layout [GridLayout]", "Child Grid [GridLayout]", "Sub Child Grid [GridLayout]", "Button",
                        "Label", "TextBox [TextBox]", "Grid [GridLayout]" };
                    designer.LeftSideBar.Explorer.NodeTree.AssertChildNodes("Parent Grid [GridLayout]", convertedGridNames,
                        $"Fail: Not getting expected child node for 'Parent Grid [GridLayout]' under the explorer tab when only converting it Root container and its child to grid layout.");
                    // Two Undo calls are issued, and the checks that follow expect the original
                    // SilverGrid tree back.
                    designer.Header.Undo();
                    designer.Header.Undo();
                    designer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Root Container [SilverGrid]"),
                        $"Fail: 'Root Container [SilverGrid]' is not present under the explorer tab after performing undo action.");
                    designer.LeftSideBar.Explorer.NodeTree.AssertChildNodes("Parent Grid [SilverGrid]", childGridNames,
                        $"Fail: Not getting expected child node for 'Parent Grid [SilverGrid]' under the explorer tab after performing undo action.");

                    // Selecting a SilverGrid is expected to show its Inner Margin property and an
                    // action menu containing the conversion action.
                    designer.LeftSideBar.Explorer.NodeTree.Click("Child Grid [SilverGrid]");
                    designer.RightSideBar.WaitForLoading();
                    FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByDataLabelWithWait("Inner Margin"), $"Fail: 'Inner Margin' property is not displayed after selecting " +
                    $"'Child Grid [SilverGrid]'.");
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed for SilverGrid control after selecting it from explorer tab.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Convert to Grid Layout"), $"Fail: 'Convert to Grid Layout' action is not present on action menu of SilverGrid control.");
                    contextMenu.ClickOnAction("Convert to Grid Layout");

                    // The dialog message is compared with exact string equality, so any change in
                    // wording or punctuation fails the test.
                    var confirmDialog = new ConfirmDialog(designer, "Grid to GridLayout");
                    var expectedConfirmMessage = "Would you like to convert all Grid children to GridLayout also?";
                    var actualConfirmMessage = confirmDialog.GetMessage();
                    FrameworkUnitTestAssertion.Assert(actualConfirmMessage == expectedConfirmMessage, $"Fail: 'Grid to GridLayout' confirmation dialog does not has expected message, " +
                       $"expected message as '{expectedConfirmMessage}' but getting '{actualConfirmMessage}'.");

                    // Yes converts Child Grid and the grid below it. The expected list keeps "Grid
                    // [SilverGrid]" unchanged.
                    confirmDialog.ClickYes();
                    designer.WaitUntilSpinnerGone();

                    // Act
                    childGridNames = new[] { "Grid Layout [GridLayout]", "Child Grid [GridLayout]", "Sub Child Grid [GridLayout]", "Button",
                        "Label", "TextBox [TextBox]", "Grid [SilverGrid]" };
                    designer.LeftSideBar.Explorer.NodeTree.AssertChildNodes("Parent Grid [SilverGrid]", childGridNames, $"Fail: Not getting expected child node for 'Parent Grid [SilverGrid]' under the explorer tab after converting its child grids to grid layout.");

                    // Row Gap in the property pane shows that the selected node now carries
                    // GridLayout properties.
                    FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByDataLabelWithWait("Row Gap"), $"Fail: 'Row Gap' property is not displayed after converting grid to grid layout.");
                    // Answering No converts only Parent Grid, so its children are expected to keep
                    // the types from the previous step.
                    designer.LeftSideBar.Explorer.NodeTree.Click("Parent Grid [SilverGrid]");
                    new ContextMenu(driver).ClickOnAction("Convert to Grid Layout");
                    new ConfirmDialog(designer, "Grid to GridLayout").ClickNo();
                    designer.LeftSideBar.Explorer.NodeTree.AssertChildNodes("Parent Grid [GridLayout]", childGridNames,
                        $"Fail: Not getting expected child node for 'Parent Grid [GridLayout]' under the explorer tab when only converting it grid layout.");

                    // The list expected after this Yes conversion of Root Container still holds
                    // "Grid [SilverGrid]". In this state, the conversion leaves that grid
                    // unchanged, unlike the first root conversion.
                    designer.LeftSideBar.Explorer.NodeTree.Click("Root Container [SilverGrid]");
                    new ContextMenu(driver).ClickOnAction("Convert to Grid Layout");
                    new ConfirmDialog(designer, "Grid to GridLayout").ClickYes();

                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Root Container [GridLayout]"),
                        $"Fail: 'Root Container [GridLayout]' is not present under the explorer tab after converting it to grid layout.");
                    designer.LeftSideBar.Explorer.NodeTree.AssertChildNodes("Parent Grid [GridLayout]", childGridNames,
                        $"Fail: Not getting expected child node for 'Parent Grid [GridLayout]' under the explorer tab when only converting it Root container and its child to grid layout.");

                    // Act: Save and Run the Form
                    designer.Header.ClickOnCloseIcon();
                    new Decisions.UnitTests.Web.PageModels.Dialogs.SaveDialog(designer, "Save Form").Save();
                    // The save must finish before the home page is used; otherwise the run could
                    // load the form as it was before saving.
                    designer.Header.WaitForSaving();
                    var homePage = new HomePage(driver);
                    homePage.WaitUntilSpinnerGone();
                    // The form is started from the list page by its row name, and its content
                    // appears in a FormDialog.
                    homePage.ListPageGridView.ExecuteActionForRow("ConvertToGridLayoutActionTestForm", "Run Form");
                    var formDialog = new FormDialog(homePage);
                    // Assert
                    // Check the children GridLayouts
                    // Check the parent GridLayout
                    var grid = formDialog.GetComponentByID<GridLayout>("e75b89c4-f729-4f84-bf1a-16e67ee43ea9");
                    var childGridLayout = formDialog.GetComponentByID<GridLayout>("56e8e11c-d9c1-48ef-bf14-95bc5de77629");
                    var Subchild = formDialog.GetComponentByID<GridLayout>("82de6110-f5bf-4583-a4a5-dfd1001d2ff5");
                    // The border width and colour set on the original grid are expected to remain
                    // after conversion to a grid layout.
                    childGridLayout.AssertCssStyle("border-width", "1px", $"Fail: Given border width is not applied on childGridLayout after converting it to grid layout.", isAncestorObject: true);
                    childGridLayout.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", $"Fail: Given border color is not applied on childGridLayout after converting it to grid layout.", isAncestorObject: true);
                    var innerLabel = formDialog.GetComponentByID<SilverButton>("5cfc8a74-df49-49f9-9d92-766d1d406e2e");
                    // Clicking the button inside the converted layout is expected to close the
                    // dialog, which shows that the control still works at run time.
                    innerLabel.Click();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Form dialog does not get closed after clicking on the button control.");
                    homePage.WaitUntilSpinnerGone();

                    // Act
                    homePage.ListPageGridView.ExecuteActionForRow("ConvertToGridLayoutActionTestForm", "Edit Form");
                    designer = new FormDesigner(driver);
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    // The reopened designer must show the same tree as before saving, which shows
                    // the conversions were stored.
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Root Container [GridLayout]"),
                        $"Fail: 'Root Container [GridLayout]' is not present under the explorer tab after editing the form.");
                    designer.LeftSideBar.Explorer.NodeTree.AssertChildNodes("Parent Grid [GridLayout]", childGridNames,
                        $"Fail: Not getting expected child node for 'Parent Grid [GridLayout]' under the explorer tab after editing the form.");
                }
                finally
                {
                    // The revert runs whether the test passes or fails, returning the stored form
                    // to the checkpoint that the initial tree assertions expect.
                    designer.RevertToCheckPoint("ConvertToGridLayoutActionTestFormCheckPoint");
                }
            });
        }
    }
}
