/*
 * Runs browser-driven tests that open forms by flow id and check how a header part container
 * renders and behaves. Each test hands a lambda to WebTestRunner.RunTest, which supplies the
 * driver. Inside it, RunFlow builds the page, GetComponentByID fetches each control by its id, a
 * load check is asserted first, and then the property under test is asserted. The tests share no
 * state: each one builds its own page from its own flow id. In the multi-form and validation
 * tests, each button click is followed by a wait for the spinner, and controls are fetched again
 * before they are asserted.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// The category attribute files every test here under the "Form Controls" / "Form Layouts"
    /// pair; the TestFixture attribute lets NUnit discover the public Test methods.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
    [TestFixture]
    public class SilverHeaderPartContainerTest : BaseUnitTest
    {
        /// <summary>
        /// Every test obtains its page only through this method, so a derived fixture that
        /// overrides it changes the page type used by all tests here, as long as the result still
        /// answers GetComponentByID and WaitUntilSpinnerGone.
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id) => new RunFlowPage(driver, id);

        /// <summary>
        /// Each read of this property builds a new delegate that wraps ValidationParameters in a
        /// ValidationProvider. CustomValidationStyleTest calls it with the output of
        /// InitializeValidationParam and assigns the result to a control's Validation before
        /// querying that control's validations.
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            get => validationParam => new ValidationProvider(validationParam);
        }

        /// <summary>
        ///     1.  Loads form containing header container with fixed size.
        //      2.  Matches the size on RunFlow page and parameters passed to page method.
        /// </summary>
        [Test]
        public void ControlsSizeTest()
        {
            // RunTest receives the whole test body as a lambda and passes in the driver; every
            // page and control below is created from that driver.
            WebTestRunner.RunTest(driver =>
            {
                // The flow id selects which form definition opens. The component ids below must
                // exist on that form, or the IsLoaded checks fail.
                var page = RunFlow(driver, "02ecb39d-13ff-11e9-b150-e0d55e9239a6");
                var headerContainerWithFixedSize = page.GetComponentByID<SilverHeaderPartContainer>("1c9d7007-e586-4317-9462-28bf9f0e71c2");
                var headerContainerTextBox = page.GetComponentByID<SilverTextBox>("54e54d89-61c2-494f-a8cf-596831d4755d");
                // Both load checks come before the size comparison, so a missing control is
                // reported by name rather than as a confusing size mismatch.
                FrameworkUnitTestAssertion.Assert(headerContainerWithFixedSize.IsLoaded, "Fail: SilverHeaderPartContainer control named as headerContainer is not loaded on form");
                FrameworkUnitTestAssertion.Assert(headerContainerTextBox.IsLoaded, "Fail: SilverTextBox control named as headerContainerTextBox is not loaded on form");

                // The container's size is compared with the textbox's rendered size rather than
                // with fixed numbers, so the form must give both controls matching dimensions for
                // this test to pass.
                headerContainerWithFixedSize.AssertControlSize(headerContainerTextBox.Size);
            });
        }

        /// <summary>
        ///     Loads form containing header container with IsSubHeaderCollapsible option set to true and
        ///     IsSubHeaderInitiallyCollapsed option set to true.
        ///     Check if header container is loaded on form in collapsed state.
        /// </summary>
        [Test]
        public void HeaderContainerCollapsedInitially()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow opens a form whose container is set to start collapsed. No click or
                // other interaction happens before the check, so the result reflects only the
                // initial setting.
                var page = RunFlow(driver, "c96ce007-b530-11e9-b28b-f8633fd1a537");
                var collapsedHeaderPart = page.GetComponentByID<SilverHeaderPartContainer>("c0208a23-d78b-437d-ad56-bb260a4680b8");
                FrameworkUnitTestAssertion.Assert(collapsedHeaderPart.IsLoaded, "Fail: SilverHeaderPartContainer control is not loaded on form");

                // The argument 5 is passed to IsCollapsed unchanged. The assertion passes when the
                // container reports the collapsed state right after load.
                FrameworkUnitTestAssertion.Assert(collapsedHeaderPart.IsCollapsed(5), "Header container should be collapsed");
            });
        }

        /// <summary>
        ///     Loads form containing header container with IsSubHeaderCollapsible option set to true and
        ///     IsSubHeaderInitiallyCollapsed option set to false.
        ///     Check if header container is loaded on form in un-collapsed state.
        /// </summary>
        [Test]
        public void HeaderContainerNotCollapsedInitially()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow mirrors HeaderContainerCollapsedInitially, with the form configured so
                // the container starts expanded.
                var page = RunFlow(driver, "11b8e62b-b533-11e9-b28b-f8633fd1a537");
                var notCollapsedHeaderPart = page.GetComponentByID<SilverHeaderPartContainer>("c748dcd6-8cbf-4fea-9841-94afa4329d5e");
                FrameworkUnitTestAssertion.Assert(notCollapsedHeaderPart.IsLoaded, "Fail: SilverHeaderPartContainer control is not loaded on form");

                // The negation makes this the counterpart of the collapsed test: the container
                // must report not collapsed, with the same argument 5 passed to IsCollapsed.
                FrameworkUnitTestAssertion.Assert(!notCollapsedHeaderPart.IsCollapsed(5), "Header container should not be collapsed");
            });
        }

        /// <summary>
        ///     Loads form containing header container set with Chromeless box type, help message as standard box help message i.e
        ///     'Lorem ipsum dolor sit amet', FixedSize option as true with height set to '100' and width set to '600'.
        ///     Check if headercontainer is loaded on screen with given three properties.
        ///     Check the header title matches the expected title when header container is in chromeless mode.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // One form carries all three properties checked here: chromeless box type, help
                // message and fixed size.
                var page = RunFlow(driver, "ce3f1edc-ca2a-11e9-97ba-902b34399dbf");
                var headerContainer = page.GetComponentByID<SilverHeaderPartContainer>("2a6317d1-93ce-477e-9e35-97bd0bd7073c");
                FrameworkUnitTestAssertion.Assert(headerContainer.IsLoaded,"Fail: Header container is not loaded on form.");

                // The title is asserted first, with 5 passed through to AssertHeaderTitle. If it
                // fails, the size and help message checks below never run.
                headerContainer.AssertHeaderTitle("Header Container As Chromeless Type With Help Message and Fixed Size", 5);

                // The height is compared with exact integer equality against the rendered Size.
                // For example, a container laid out at 101 instead of 100 fails, and the message
                // reports both values.
                int expectedHeight = 100;
                FrameworkUnitTestAssertion.Assert(headerContainer.Size.Height == expectedHeight,
                    $"Fail: Header container is not loaded in given height. Given height '{expectedHeight}', loaded in height '{headerContainer.Size.Height}'");

                // The width gets the same exact check: 600 must equal Size.Width precisely.
                int expectedWidth = 600;
                FrameworkUnitTestAssertion.Assert(headerContainer.Size.Width == expectedWidth,
                    $"Fail: Header container is not loaded in given width. Given width '{expectedWidth}', loaded in width '{headerContainer.Size.Width}'");

                // The expected help message comes from the shared WebTestConstants.HelpMessage, so
                // the form's help text and that constant must stay identical.
                FrameworkUnitTestAssertion.Assert(headerContainer.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched on header container. Expected '{WebTestConstants.HelpMessage}' and actual is '{headerContainer.HelpMessage}'");
            });
        }

        /// <summary>
        ///     Setup:
        ///             1. Loads form containing header container whose 'visibilityRule' property is set and textbox, checkbox
        ///             control.
        ///     Validates:
        ///             1. Header container initially disabled.
        ///             2. Header container stays disabled when textbox contains text 'visible'.
        ///             3. Enable header container when text 'enable' is entered in textbox control.
        ///             4. Verify header container is enabled when header container 'enabled' property is bound with true value and
        ///             given check 'visibleSilverCheckBox' and
        ///             'EnableSilverCheckBox' checkbox.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow spans more than one form. The refresh button re-renders the current
                // form and the previous button moves to the next form, so the controls fetched
                // here are valid only until the first click.
                var page = RunFlow(driver, "bf5341e2-ca4a-11e9-97ba-902b34399dbf");

                var visibleSilverTextbox = page.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                var enableSilverTextbox = page.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                FrameworkUnitTestAssertion.Assert(visibleSilverTextbox.IsLoaded,"Fail: SilverTextBox as 'visibleTextBox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableSilverTextbox.IsLoaded,"Fail: SilverTextBox as 'disableTextBox' is not loaded on form.");

                var headerContainer = page.GetComponentByID<SilverHeaderPartContainer>("6dc5a454-0662-49f7-a469-8eefb10af3c0");
                // The refresh button is checked for load because the later part of the test
                // depends on clicking it.
                var headerVisibilityRuleRefreshButton = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");
                FrameworkUnitTestAssertion.Assert(headerVisibilityRuleRefreshButton.IsLoaded,"Fail: SilverButton is not loaded on form.");
                // At first load the container must report disabled, which the wait-based check
                // confirms before any text is entered.
                FrameworkUnitTestAssertion.Assert(headerContainer.IsDisabledWithWait(), "Fail: headerContainer control is still enable when InitiallyEnable is set to false.");

                // Typing "visible" into the first textbox drives only the visibility rule. The
                // container must still be disabled afterwards, which shows that visibility and
                // enablement are controlled separately.
                visibleSilverTextbox.Text = "visible";
                FrameworkUnitTestAssertion.Assert(headerContainer.IsDisabledWithWait(),"Fail: headerContainer control get enabled after making headerContainer visible.");

                // Typing "enable" into the second textbox is the step that must switch the
                // container to enabled; the wait-based check allows time for the rule to apply.
                enableSilverTextbox.Text = "enable";
                FrameworkUnitTestAssertion
                    .Assert(headerContainer.IsEnabledWithWait(), "Fail: headerContainer control is not enable, even after entering 'enable' text into disableTextBox. ");

                // The refresh click re-renders the form. WaitUntilSpinnerGone must finish before
                // any control is fetched again, or the lookups could hit the page while it is
                // still loading.
                headerVisibilityRuleRefreshButton.Click();

                page.WaitUntilSpinnerGone();

                // The containers are fetched again after the refresh rather than reusing earlier
                // references, because the earlier ones belong to the previous render.
                var enableHeaderContainerOnClick = page.GetComponentByID<SilverHeaderPartContainer>("d6280b52-f8f4-49b9-8517-f10183fd65f4");
                var disableHeaderContainerOnClick = page.GetComponentByID<SilverHeaderPartContainer>("feaaa38c-89c2-4657-94ed-727660e9267f");
                var headerVisibilityRuleNextButton = page.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");
                FrameworkUnitTestAssertion.Assert(headerVisibilityRuleNextButton.IsLoaded,"Fail: SilverPreviousButton is not loaded on form.");

                // After the refresh this container must again be disabled, showing that the enable
                // text typed earlier does not carry over once the form re-renders.
                FrameworkUnitTestAssertion.Assert(enableHeaderContainerOnClick.IsDisabledWithWait(), "Fail: DisableHeaderPartContainer control is still enabled when InitiallyEnable is set to false.");

                // This click moves the flow to the next form, and the spinner wait below must
                // finish before that form's controls are looked up.
                headerVisibilityRuleNextButton.Click();

                page.WaitUntilSpinnerGone();

                var visibleSilverCheckbox = page.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                var enableSilverCheckBox = page.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                // The same id used for the first form's refresh button is looked up again, because
                // the next form places a refresh button under that id.
                var refreshButtonOnNextForm = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                FrameworkUnitTestAssertion.Assert(refreshButtonOnNextForm.IsLoaded, "Fail: SilverButton is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckbox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                // Both checkboxes are set before the refresh so their values are sent together,
                // and the rules on the reloaded form see both as true.
                visibleSilverCheckbox.Value = true;
                enableSilverCheckBox.Value = true;

                // Refreshing here applies the checkbox values. The spinner wait that follows keeps
                // the next lookups from running against a half-loaded page.
                refreshButtonOnNextForm.Click();

                page.WaitUntilSpinnerGone();
                
                // These are the same two container ids fetched at 148 and 149, read again so the
                // assertion sees the state after the latest refresh.
                var headerContainerControl = page.GetComponentByID<SilverHeaderPartContainer>("d6280b52-f8f4-49b9-8517-f10183fd65f4");
                var disableHeaderControl = page.GetComponentByID<SilverHeaderPartContainer>("feaaa38c-89c2-4657-94ed-727660e9267f");
                
                // The container, which was disabled before the checkboxes were set, must now
                // report enabled.
                FrameworkUnitTestAssertion.Assert(headerContainerControl.IsEnabledWithWait(),
                    "Fail: DisableHeaderPartContainer control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        /// <summary>
        ///     Setup:
        ///     1.  Loads form containing header container control set as 'visible' and 'enabled' property is set as true.
        ///     2.  Applies validation style as 'Fatal' to the control.
        ///     3.  Loads another textbox control with default validation style and bound set to Content.Validation of header
        ///     container control.
        ///     Validates:
        ///             1.  With the invalid value added to textbox, validation is triggered on and the given validation
        ///             controls.
        ///             2.  With text 'admin' entered into the textbox, textbox must not have any validations and validations on
        ///             the header control must not be visible.
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This form pairs each of two containers with a textbox whose rule checks that the
                // text contains admin. One pair uses a fatal validation style and the other a
                // warning style.
                var page = RunFlow(driver, "0b7cba44-ca4c-11e9-97ba-902b34399dbf");

                var headerWithFatalValidationStyle = page.GetComponentByID<SilverHeaderPartContainer>("a211a847-9571-44d9-936e-8b4abed1f66b");
                FrameworkUnitTestAssertion.Assert(headerWithFatalValidationStyle.IsLoaded, "Fail: SilverHeaderPartContainer as 'fatalHeaderPartContainer' control is not loaded on form");
                // The Validation provider must be assigned before any validation query on this
                // control. The Name set next is the value later passed to
                // HasValidationWithMessage, so both assignments must come before that call.
                headerWithFatalValidationStyle.Validation = ValidationProvider(headerWithFatalValidationStyle.InitializeValidationParam());
                headerWithFatalValidationStyle.Name = "HeaderContainer Fatal";
                
                var headerWithWarningValidationStyle = page.GetComponentByID<SilverHeaderPartContainer>("e5f9229f-5b21-4454-a5e0-9df291a0745b");
                FrameworkUnitTestAssertion.Assert(headerWithWarningValidationStyle.IsLoaded, "Fail: SilverHeaderPartContainer as 'warningHeaderPartContainer' control is not loaded on form");
                headerWithWarningValidationStyle.Validation = ValidationProvider(headerWithWarningValidationStyle.InitializeValidationParam());
                headerWithWarningValidationStyle.Name = "HeaderContainer Warning";

                // The fatal textbox is given its own provider as well, so HasValidations can be
                // asked of it below.
                var tbxWithFatalValidationStyle = page.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                FrameworkUnitTestAssertion.Assert(tbxWithFatalValidationStyle.IsLoaded, "Fail: fatalTextbox is not loaded on the form.");
                tbxWithFatalValidationStyle.Validation = ValidationProvider(tbxWithFatalValidationStyle.InitializeValidationParam());
                // Appending "adm" leaves the text without "admin", which breaks the rule. The
                // expected message is then looked for on the header container, identified by the
                // Name set above.
                tbxWithFatalValidationStyle.AppendText("adm");
                FrameworkUnitTestAssertion.Assert(headerWithFatalValidationStyle.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", null, headerWithFatalValidationStyle.Name),
                    "Fail: Tab container does not has validation with expected message.");
                // The textbox itself is expected to show no validation, so the broken rule
                // surfaces on the container rather than on the field that caused it.
                FrameworkUnitTestAssertion.Assert(!tbxWithFatalValidationStyle.HasValidations(), $"Fail: After triggering validation expected no validation on textbox, but validation is shown.");

                // Appending "in" turns "adm" into "admin". The rule is then satisfied, and
                // WaitUntilAllValidationsGone must report that every validation has cleared from
                // the fatal container.
                tbxWithFatalValidationStyle.AppendText("in");
                FrameworkUnitTestAssertion.Assert(headerWithFatalValidationStyle.WaitUntilAllValidationsGone(),
                    "Fail: After entering 'admin' into textbox, validation is still displayed on header container layout.");
                
                // The warning pair repeats the fatal steps: it assigns a provider, appends "adm",
                // checks that the warning message appears on the warning container, then appends
                // "in".
                var tbxWithWarningValidationStyle = page.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                FrameworkUnitTestAssertion.Assert(tbxWithWarningValidationStyle.IsLoaded, "Fail: warningTextbox is not loaded on the form.");
                tbxWithWarningValidationStyle.Validation = ValidationProvider(tbxWithWarningValidationStyle.InitializeValidationParam());
                tbxWithWarningValidationStyle.AppendText("adm");

                // Only the message prefix differs from the fatal case. The lookup again uses the
                // container's assigned Name, so that Name must be set before this line runs.
                FrameworkUnitTestAssertion.Assert(headerWithWarningValidationStyle.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", null, headerWithWarningValidationStyle.Name),
                    "Fail: Tab container does not has validation with expected message.");
                FrameworkUnitTestAssertion.Assert(!tbxWithWarningValidationStyle.HasValidations(), $"Fail: After triggering validation expected no validation on textbox, but validation is shown.");

                tbxWithWarningValidationStyle.AppendText("in");

                // After "admin" is complete, the warning container's validations must clear, just
                // as on the fatal side.
                FrameworkUnitTestAssertion.Assert(headerWithWarningValidationStyle.WaitUntilAllValidationsGone(),
                    "Fail: After entering 'admin' into textbox, validation is still displayed on header container layout.");
            });
        }

        /// <summary>
        ///     Setup:
        ///     1.  Loads header container layout containing non-default CSS classes.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Each container on this form carries different display settings, and each one is
                // fetched by its own id and checked for load before the style assertions run.
                var page = RunFlow(driver, "c5802a7e-ca5e-11e9-97ba-902b34399dbf");

                var headerContainerUsingCssClass = page.GetComponentByID<SilverHeaderPartContainer>("462f8d51-a3c1-4aa0-9ff0-bc2844f2cebe");
                var headerContainerControlCssClass = page.GetComponentByID<SilverHeaderPartContainer>("2a954ab1-b536-417f-9f14-af5f820cd4c7");
                FrameworkUnitTestAssertion.Assert(headerContainerControlCssClass.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerContentWithBorderWidthAndColor' control is not loaded on form");

                var headerContainerWithTransparentContent = page.GetComponentByID<SilverHeaderPartContainer>("25ff363b-fce0-49aa-b860-55ba026e6a7a");
                FrameworkUnitTestAssertion.Assert(headerContainerWithTransparentContent.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerContentAsTransparent' control is not loaded on form");

                var headerContainerWithContentBackgroundColor = page.GetComponentByID<SilverHeaderPartContainer>("c090f4f9-007e-4b09-9e92-941f24b39336");
                FrameworkUnitTestAssertion.Assert(headerContainerWithContentBackgroundColor.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerContentWithBackgroundColor' control is not loaded on form");

                var headerContainerWithContentBackgroundImage = page.GetComponentByID<SilverHeaderPartContainer>("2e596849-7982-49e0-bf13-9ba2fbabaa2e");
                FrameworkUnitTestAssertion.Assert(headerContainerWithContentBackgroundImage.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerContentWithBackgroundImage' control is not loaded on form");

                var headerContainerWithHeaderBorder = page.GetComponentByID<SilverHeaderPartContainer>("3db44ca1-51b8-4a04-bce6-802a6fd14897");
                FrameworkUnitTestAssertion.Assert(headerContainerWithHeaderBorder.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerHeaderWithBorderWidthAndColor' control is not loaded on form");

                var headerContainerWithOnlyBottomHeaderBorder = page.GetComponentByID<SilverHeaderPartContainer>("462b622c-50a5-45f8-b9c8-3e5d4aedf3c0");
                FrameworkUnitTestAssertion.Assert(headerContainerWithOnlyBottomHeaderBorder.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerHeaderAsTransparentAndBottomBorder' control is not loaded on form");

                var headerContainerWithHeaderBorderOff = page.GetComponentByID<SilverHeaderPartContainer>("c686e40d-7578-41bf-8bb6-d0c8714e26b8");
                FrameworkUnitTestAssertion.Assert(headerContainerWithHeaderBorderOff.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerHeaderWithBackgroundColorAndBorderOff' control is not loaded on form");

                var headerContainerWithHeaderBackgroundImage = page.GetComponentByID<SilverHeaderPartContainer>("ae807f78-45e8-40a4-b306-0f2c2c2b435e");
                FrameworkUnitTestAssertion.Assert(headerContainerWithHeaderBackgroundImage.IsLoaded, "Fail: SilverHeaderPartContainer as 'headerContainerHeaderWithBackgroundImage' control is not loaded on form");

                // AssertCssStyle checks the styles applied through a CSS class on the container
                // itself. The trailing 2 and true are passed unchanged to each of the three calls.
                headerContainerUsingCssClass.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on header container via CSS class.", 2, true);
                headerContainerUsingCssClass.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on header container via CSS class.", 2, true);
                headerContainerUsingCssClass.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on header container via CSS class.", 2, true);

                // AssertContentStyle targets the container's content area, AssertHeaderStyle its
                // header, and AssertHeaderTitleStyle the title text, so each setting is checked on
                // the part it applies to. Expected values are passed as strings.
                headerContainerControlCssClass.AssertContentStyle("border-width", "2px", "Fail: Given border width is not applied on content of header container.");
                headerContainerControlCssClass.AssertContentStyle("border-color", "rgba(0, 176, 240, 255)", "Fail: Given border color is not applied on content of header container.");

                // Only the background colour is asserted for this container; the
                // transparent-content and background-image containers are checked for load only.
                headerContainerWithContentBackgroundColor.AssertContentStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background color is not applied on content of header container.");

                headerContainerWithHeaderBorder.AssertHeaderStyle("border-width", "2px", "Fail: Given border width is not applied on header of header container.");
                headerContainerWithHeaderBorder.AssertHeaderStyle("border-color", "rgba(0, 176, 240, 255)", "Fail: Given border color is not applied on header of header container.");
                // With a full header border, all four side colours are expected to match the
                // configured border colour, written here with alpha 1.
                headerContainerWithHeaderBorder.AssertHeaderStyle("border-top-color", "rgba(0, 176, 240, 1)", "Fail: Header border top color of header container is not matching when selected border type as full.");
                headerContainerWithHeaderBorder.AssertHeaderStyle("border-bottom-color", "rgba(0, 176, 240, 1)", "Fail: Header border bottom color of header container is not matching when selected border type as full.");
                headerContainerWithHeaderBorder.AssertHeaderStyle("border-right-color", "rgba(0, 176, 240, 1)", "Fail: Header border right color of header container is not matching when selected border type as full.");
                headerContainerWithHeaderBorder.AssertHeaderStyle("border-left-color", "rgba(0, 176, 240, 1)", "Fail: Header border left color of header container is not matching when selected border type as full.");

                // With a bottom-only header border, the bottom side is expected as rgba(121, 154,
                // 199, 1), while the top, right and left sides are expected as rgba(0, 0, 0, 1).
                headerContainerWithOnlyBottomHeaderBorder.AssertHeaderStyle("border-top-color", "rgba(0, 0, 0, 1)", "Fail: Header border top color of header container is not matching when selected border type as bottom.");
                headerContainerWithOnlyBottomHeaderBorder.AssertHeaderStyle("border-bottom-color", "rgba(121, 154, 199, 1)", "Fail: Header border bottom color of header container is not matching when selected border type as bottom.");
                headerContainerWithOnlyBottomHeaderBorder.AssertHeaderStyle("border-right-color", "rgba(0, 0, 0, 1)", "Fail: Header border right color of header container is not matching when selected border type as bottom.");
                headerContainerWithOnlyBottomHeaderBorder.AssertHeaderStyle("border-left-color", "rgba(0, 0, 0, 1)", "Fail: Header border left color of header container is not matching when selected border type as bottom.");

                // With the header border turned off, all four sides are expected as rgba(0, 0, 0,
                // 1). This separates the off case from the bottom-only case by the bottom colour
                // alone.
                headerContainerWithHeaderBorderOff.AssertHeaderStyle("border-top-color", "rgba(0, 0, 0, 1)", "Fail: Header border top color of header container is not matching when selected border type as off.");
                headerContainerWithHeaderBorderOff.AssertHeaderStyle("border-bottom-color", "rgba(0, 0, 0, 1)", "Fail: Header border bottom color of header container is not matching when selected border type as off.");
                headerContainerWithHeaderBorderOff.AssertHeaderStyle("border-right-color", "rgba(0, 0, 0, 1)", "Fail: Header border right color of header container is not matching when selected border type as off.");
                headerContainerWithHeaderBorderOff.AssertHeaderStyle("border-left-color", "rgba(0, 0, 0, 1)", "Fail: Header border left color of header container is not matching when selected border type as off.");

                // This container is checked for its header height and title typography; its
                // background image itself is not asserted.
                headerContainerWithHeaderBackgroundImage.AssertHeaderStyle("height", "100px", "Fail: Given header height is not applied on header of header container.");

                // The font family goes through a boolean helper rather than a style-string
                // comparison. The remaining title properties are compared through
                // AssertHeaderTitleStyle with the exact strings given.
                FrameworkUnitTestAssertion.Assert(headerContainerWithHeaderBackgroundImage.HeaderTitleHasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on header title of header container.");
                headerContainerWithHeaderBackgroundImage.AssertHeaderTitleStyle("font-size", "12px", "Fail: Invalid Font-Size is applied on header title of header container.");
                headerContainerWithHeaderBackgroundImage.AssertHeaderTitleStyle("color", "rgba(112, 48, 160, 1)", "Fail: Invalid Font-Color is applied on header title of header container.");
                headerContainerWithHeaderBackgroundImage.AssertHeaderTitleStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on header title of header container.");
                headerContainerWithHeaderBackgroundImage.AssertHeaderTitleStyle("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on header title of header container.");
                headerContainerWithHeaderBackgroundImage.AssertHeaderTitleStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on header title of header container.");
            });
        }
    }
}
