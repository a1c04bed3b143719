/*
 * NUnit fixture that drives a browser through WebTestRunner to check how a horizontal split panel
 * layout behaves in running flows. Each test opens a flow by its id through RunFlow, looks up
 * components on the returned page by fixed component ids, and asserts on their state, size,
 * styling or validation. RunFlow and ValidationProvider are virtual, so a derived fixture can swap
 * the page type or the validation provider while keeping every test body. Tests that click buttons
 * which reload or change the form wait for the spinner to go and then look components up again
 * before asserting on them.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using Welnotec.Components;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverLabel = JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverRadioButtonList = JaltaTec.UnitTests.Web.PageModels.Controls.SilverRadioButtonList;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// The category attribute groups these tests under form controls and form layouts, and
    /// BaseUnitTest is the base every test here runs on.
    /// </summary>
    [NUnit.Framework.TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
    public class SilverSplitPanelHorizontalTest : BaseUnitTest
    {
        /// <summary>
        /// Runs flow and returns the page running it.
        /// </summary>
        /// <param name="driver">Remote web driver object.</param>
        /// <param name="id">Flow Id to be run.</param>
        /// <returns>A page instance for the running flow.</returns>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            // Every test gets its page through this call, so overriding it changes the page model
            // that all five tests use to find components.
            return new RunFlowPage(driver, id);
        }

        /// <summary>
        /// Provides access for validation property.
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            get
            {
                // Returns a factory rather than a provider: each call in CustomValidationStyleTest
                // passes a component's own validation parameters and gets a new ValidationProvider
                // built from them, so no provider is shared between components.
                return validationParam => new ValidationProvider(validationParam);
            }
        }

        /// <summary>
        /// Testing following scenarios:
        ///     Control gets visible and enable according to given property when InitiallyVisible and InitiallyEnable are set false respectively.
        ///     Control will be visible and enable, when condition set through Visibility and Enable properties are satisfied.
        /// </summary>
        [NUnit.Framework.Test]
        public void VisibilityRuleTest()
        {
            // RunTest supplies the driver to this lambda; all arranging, acting and asserting
            // happens inside it.
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE                     
                string testId = "c8cae74a-ce16-11e9-97bd-902b34399dbf"; //Flow Id : VisibilityRuleTest
                // The page returned here is the single handle used for every lookup and spinner
                // wait in this test, including after the form changes.
                BasePage flow = RunFlow(driver, testId);

                // The two text boxes drive the panel's visibility and enable rules; typing into
                // them is what should reveal and then enable the panel.
                SilverTextBox initiallyVisibleTextBox = flow.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox initiallyEnableTextBox = flow.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");

                // Both text boxes must be loaded before the panels are checked, because the later
                // steps depend on writing text into them.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleTextBox.IsLoaded, "Fail: SilverTextBox 'visibleTextBox' is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(initiallyEnableTextBox.IsLoaded, "Fail: SilverTextBox 'disableTextBox' is not loaded on form.");

                // One panel is checked for the visibility rule and the other for the enable rule;
                // both come from the same form as the text boxes.
                SilverSplitPanelHorizontal visibilitySplitPanelHorizontal = flow.GetComponentByID<SilverSplitPanelHorizontal>("9b2844e2-78d8-4f13-8f5e-7b826c5bdb3c");

                SilverSplitPanelHorizontal enableSplitPanelHorizontal = flow.GetComponentByID<SilverSplitPanelHorizontal>("52ec8a7e-31d8-4ed9-95ea-3c16b5e43094");

                // This refresh button is used once to move on; an equal id is looked up again
                // later on the second form instead of reusing this reference.
                SilverButton refreshButton = flow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                //ASSERT
                FrameworkUnitTestAssertion.Assert(visibilitySplitPanelHorizontal.IsHiddenWithWait(), "Fail: horizontalSplitPanel control is still visible when InitiallyVisible is set to false.");

                // The visibility panel has to start both hidden and disabled, so that the later
                // steps can show that visibility and enabling change on their own.
                FrameworkUnitTestAssertion.Assert(visibilitySplitPanelHorizontal.IsDisabledWithWait(), "Fail: horizontalSplitPanel control is still enable when InitiallyEnable is set to false.");

                // The enable panel is only checked for its starting disabled state; it is not
                // checked again after text is entered.
                FrameworkUnitTestAssertion.Assert(enableSplitPanelHorizontal.IsDisabledWithWait(), "Fail: HorizontalSplitPanel control is still enable when Initially Enable is set to false.");

                //ACT
                initiallyVisibleTextBox.Text = "visible";

                // Entering "visible" into the first text box should satisfy the visibility rule;
                // the wait variants give the client time to apply the rule before the check fails.
                FrameworkUnitTestAssertion.Assert(visibilitySplitPanelHorizontal.IsVisibleWithWait(), "Fail: horizontalSplitPanel control is not visible, even after entering 'visible' text into visibleTextBox. ");

                // Becoming visible must not also enable the panel, so the disabled state is
                // checked again right after the panel shows.
                FrameworkUnitTestAssertion.Assert(visibilitySplitPanelHorizontal.IsDisabledWithWait(), "Fail: horizontalSplitPanel control get enabled after making horizontalSplitPanel visible.");

                // Only after this text is entered should the panel become enabled, proving that
                // the enable condition is separate from the visibility one.
                initiallyEnableTextBox.Text = "enable";

                // The enabled check is made on the same panel that was just made visible, so at
                // this point it is expected to be both visible and enabled.
                FrameworkUnitTestAssertion.Assert(visibilitySplitPanelHorizontal.IsEnabledWithWait(), "Fail: horizontalSplitPanel control is not enable, even after entering 'enable' text into disableTextBox. ");

                // Clicking refresh changes what the page shows, so the wait below must finish
                // before any component on the new form is looked up.
                refreshButton.Click();

                // Lookups made while the spinner is still showing could find the old form's
                // elements or nothing, so every click that changes the form here is followed by
                // this wait.
                flow.WaitUntilSpinnerGone();

                // These panels belong to the form shown after the refresh and start with
                // visibility and enabling turned off in their settings.
                SilverSplitPanelHorizontal disableSplitPanelHorizontal = flow.GetComponentByID<SilverSplitPanelHorizontal>("0f19fe8e-41e2-4ae3-933f-53d7ccee826e");

                SilverSplitPanelHorizontal hiddenSplitPanelHorizontal = flow.GetComponentByID<SilverSplitPanelHorizontal>("54175822-661a-43fa-bc37-c1c53bdae901");

                // The previous button is found on the same refreshed form and is used to return to
                // the form that holds the check boxes.
                SilverPreviousButton previousButton = flow.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                //ASSERT
                FrameworkUnitTestAssertion.Assert(hiddenSplitPanelHorizontal.IsHiddenWithWait(), "Fail: HiddenHorizontalSplitPanel control is still visible when InitiallyVisible is set to false.");

                // Without any input these panels must stay hidden and disabled, which gives the
                // baseline for the check box step below.
                FrameworkUnitTestAssertion.Assert(disableSplitPanelHorizontal.IsDisabledWithWait(), "Fail: DisableHorizontalSplitPanel control is still enabled when InitiallyEnable is set to false.");

                //ACT
                previousButton.Click();

                // Wait again before looking up the check boxes, because the click above replaces
                // the form's contents.
                flow.WaitUntilSpinnerGone();

                // The check boxes set the values that later decide whether the hidden and disabled
                // panels show and enable.
                SilverCheckBox visibleSilverCheckBox = flow.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");

                SilverCheckBox EnableSilverCheckBox = flow.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");

                // Looked up again with the same id as the first refresh button, since the form was
                // replaced and the earlier reference belongs to the page before navigation.
                SilverButton refreshButtonOnSecondForm = flow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                //ASSERT
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");

                // Both check boxes have to be present before their values are set, or the rule
                // inputs would never be given.
                FrameworkUnitTestAssertion.Assert(EnableSilverCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                //ACT
                visibleSilverCheckBox.Value = true;

                // Both values are set before the refresh so that one round trip carries both
                // conditions.
                EnableSilverCheckBox.Value = true;

                // The refresh carries the check box values forward to the form with the panels.
                refreshButtonOnSecondForm.Click();

                // The panels are looked up only after this wait, so the asserts see the form built
                // from the new values.
                flow.WaitUntilSpinnerGone();

                // Same ids as the panels found earlier; they are fetched again because the earlier
                // references belong to the page before this refresh.
                SilverSplitPanelHorizontal initiallyDisabledSplitPanelHorizontal = flow.GetComponentByID<SilverSplitPanelHorizontal>("0f19fe8e-41e2-4ae3-933f-53d7ccee826e");

                // This panel was hidden before the check box step and is now expected to show.
                SilverSplitPanelHorizontal initiallyHiddenSplitPanelHorizontal = flow.GetComponentByID<SilverSplitPanelHorizontal>("54175822-661a-43fa-bc37-c1c53bdae901");

                //ASSERT
                FrameworkUnitTestAssertion.Assert(initiallyHiddenSplitPanelHorizontal.IsVisibleWithWait(), "Fail: HiddenHorizontalSplitPanel control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");

                // With both check boxes set to true, the panel that was disabled must now be
                // enabled, closing the round trip between the two forms.
                FrameworkUnitTestAssertion.Assert(initiallyDisabledSplitPanelHorizontal.IsEnabledWithWait(), "Fail: DisableHorizontalSplitPanel control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        /// <summary>
        /// Testing following scenarios:
        ///     Basic run of the Design Time Configuration for Horizontal SplitPanel layout, including its height, width and help message properties.
        /// </summary>
        [NUnit.Framework.Test]
        public void BasicTest()
        {
            // Checks the design-time size settings of three panels and of two buttons placed in
            // them, along with the help message.
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE                     
                string testId = "c8cae753-ce16-11e9-97bd-902b34399dbf"; //Flow Id : BasicRunTest
                // The flow here holds three panels that differ in how the split between their two
                // cells is sized.
                BasePage flow = RunFlow(driver, testId);

                // The fixed-width panel is the one whose outer height, width and help message are
                // also checked below.
                SilverSplitPanelHorizontal fixedPanelWidthLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("7e9054f4-a94c-4d34-90ee-6ec4f4657422");

                SilverSplitPanelHorizontal panelRelatedToPercentLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("ad068624-d134-4517-a4fc-6d12ffb88a4a");

                // Despite the variable names, the load messages below describe these two panels as
                // remembering and not remembering the percentage.
                SilverSplitPanelHorizontal rememberPercentagePanelLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("465d0141-55fe-4a32-bbd4-3a2d62bedc8d");

                //ASSERT
                FrameworkUnitTestAssertion.Assert(fixedPanelWidthLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal with fixed size is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(panelRelatedToPercentLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal with remember percentage is not loaded on form.");

                // All three panels must be loaded before any size is read from them.
                FrameworkUnitTestAssertion.Assert(rememberPercentagePanelLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal with do not remember percentage is not loaded on form.");

                // The plain button and the close button are sized inside a panel cell and are used
                // to check how a control's fixed width meets the cell width.
                SilverButton button = flow.GetComponentByID<SilverButton>("55f4e83a-f9a8-4b6c-a04f-2c2e59e0fc47");

                SilverCloseButton closeButton = flow.GetComponentByID<SilverCloseButton>("4758430a-27a4-4f02-92bf-800e4bb01bac");

                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: SilverButton with fixed size is not loaded on form.");

                // Both buttons need to be loaded before their widths are read.
                FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: SilverCloseButton with fixed size is not loaded on form.");

                // The panel must render at exactly 150 in height; the message reports the actual
                // height so a mismatch shows the rendered value.
                FrameworkUnitTestAssertion.Assert(fixedPanelWidthLayout.Size.Height == 150, String.Format("Fail: HorizontalSplitPanel layout is not loaded in given height. Given height '150', loaded in height '{0}'", fixedPanelWidthLayout.Size.Height));

                // Width must be exactly 180; like the height check this is an exact comparison
                // with no tolerance.
                FrameworkUnitTestAssertion.Assert(fixedPanelWidthLayout.Size.Width == 180, String.Format("Fail: HorizontalSplitPanel layout is not loaded in given width. Given width '180', loaded in width '{0}'", fixedPanelWidthLayout.Size.Width));

                // Each panel is checked against its own expected split value: 50 for the
                // fixed-width panel, 20 and 60 for the two percentage panels.
                fixedPanelWidthLayout.AssertPanelSize(50);

                // The percentage panel is expected to give 20 to its split.
                panelRelatedToPercentLayout.AssertPanelSize(20);

                // The second percentage panel is expected to give 60 to its split.
                rememberPercentagePanelLayout.AssertPanelSize(60);

                // Per its message, this button's fixed width is larger than its panel's width, and
                // it is expected to render at 35.
                FrameworkUnitTestAssertion.Assert(button.Size.Width == 35, String.Format("Fail: Width of button is not matching with expected width, when control's Fixed Width is greater than panels's width. Expected '35' but getting '{0}'.", button.Size.Width));

                // Per its message, the close button's fixed width is less than its panel's width,
                // so it is expected to keep a width of 50.
                FrameworkUnitTestAssertion.Assert(closeButton.Size.Width == 50, String.Format("Fail: Width of close button is not matching with expected width, when control's Fixed Width is less than panels's width. Expected '50' but getting '{0}'.", closeButton.Size.Width));

                // The help message is compared with the shared constant by exact string equality,
                // and both values go into the failure text.
                FrameworkUnitTestAssertion.Assert(fixedPanelWidthLayout.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on Horizontal SplitPanel container. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + fixedPanelWidthLayout.HelpMessage + "'");
            });
        }

        /// <summary>
        /// Testing following scenarios:
        ///     Checks the layout of controls when designed through silver designer.
        /// </summary>
        [NUnit.Framework.Test]
        public void ControlsSizeTest()
        {
            // Checks that controls placed in each cell of the panel report the sizes the panel
            // expects for that cell.
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE                     
                string testId = "02ecb39d-13ff-11e9-b150-e0d55e9239a6"; //Flow Id : ControlsSizeTest
                // The flow opens a form with one panel holding a radio button list on one side and
                // a label on the other.
                BasePage flow = RunFlow(driver, testId);

                // This panel is the one whose cells are checked against the sizes of the controls
                // inside them.
                SilverSplitPanelHorizontal SplitPanelHorizontalComponent = flow.GetComponentByID<SilverSplitPanelHorizontal>("c0c19782-e0d0-4c22-a808-42232b18d784");

                // The radio button list sits in the left cell and the label in the right cell,
                // matching the HorizontalCell values passed below.
                SilverRadioButtonList RadiobuttonListControlInSilverSplitPanelHorizontal = flow.GetComponentByID<SilverRadioButtonList>("be780e6f-7b45-4f08-a14b-e6a631c4f9ca");

                SilverLabel labelControlInSilverSplitPanelHorizontal = flow.GetComponentByID<SilverLabel>("fe97f006-5bc3-4586-95c6-cd472bb31148");

                // The panel and both child controls must be loaded, since their sizes are read in
                // the checks below.
                FrameworkUnitTestAssertion.Assert(SplitPanelHorizontalComponent.IsLoaded, "Fail: SilverSplitPanelHorizontal is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(RadiobuttonListControlInSilverSplitPanelHorizontal.IsLoaded, "Fail: SilverRadioButtonList is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(labelControlInSilverSplitPanelHorizontal.IsLoaded, "Fail: SilverLabel is not loaded on form.");

                // This repeats the panel load check from above with a different message.
                FrameworkUnitTestAssertion.Assert(SplitPanelHorizontalComponent.IsLoaded, "Fail: splitPanelHorizontalradioButtonList is not loaded on the form.");

                // The radio button list's rendered size is handed to the panel's own check for the
                // left cell, so the panel's view of that cell and the control's size are compared.
                SplitPanelHorizontalComponent.AssertControlSize(HorizontalCell.Left, RadiobuttonListControlInSilverSplitPanelHorizontal.Size);

                // The same check for the right cell uses the label's size.
                SplitPanelHorizontalComponent.AssertControlSize(HorizontalCell.Right, labelControlInSilverSplitPanelHorizontal.Size);
            });
        }

        /// <summary>
        /// Testing following scenarios:
        ///     Adding custom style class to clientside styling for horizontalSplitpanel layout class.
        /// </summary>
        [NUnit.Framework.Test]
        public void CustomValidationStyleTest()
        {
            // Checks fatal and warning validation shown on two panels, and that the messages land
            // on the panel and not on the text box or button that triggers them.
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE                     
                string testId = "c8cae6e0-ce16-11e9-97bd-902b34399dbf";
                // The flow holds two panels, each with a text box and an event button that fire a
                // validation rule on that panel.
                BasePage flow = RunFlow(driver, testId);

                // validate with panel layouts

                SilverSplitPanelHorizontal fatalPanel = flow.GetComponentByID<SilverSplitPanelHorizontal>("281785a4-dc80-41ee-9ed3-7dd9af0911c6");
                // Each panel is checked as loaded before its validation provider is attached,
                // because InitializeValidationParam reads from the panel on the page.
                FrameworkUnitTestAssertion.Assert(fatalPanel.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithFatalValidation' is not loaded on form.");
                // ValidationProvider returns a factory, so this call builds a provider from this
                // panel's own parameters.
                fatalPanel.Validation = ValidationProvider(fatalPanel.InitializeValidationParam());
                // The name set here is what HasValidationWithMessage receives later as its last
                // argument, so the two must match.
                fatalPanel.Name = "Fatal SplitPanelHorizontal";

                SilverSplitPanelHorizontal warningPanel = flow.GetComponentByID<SilverSplitPanelHorizontal>("3abb8ae9-0c56-4ac7-bf2c-da1d93452493");
                // The warning panel is set up the same way as the fatal one, with its own provider
                // and name.
                FrameworkUnitTestAssertion.Assert(warningPanel.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithWarningValidation' is not loaded on form.");
                warningPanel.Validation = ValidationProvider(warningPanel.InitializeValidationParam());
                warningPanel.Name = "Warning SplitPanelHorizontal";


                // create controls
                SilverTextBox fatalTextBox = flow.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                // The text boxes get providers too, so that the test can show they carry no
                // validation of their own.
                FrameworkUnitTestAssertion.Assert(fatalTextBox.IsLoaded, "Fail: SilverTextBox 'fatalTextBox' is not loaded on form.");
                // Without a provider on the text box, the later HasValidations check on it would
                // have nothing to read.
                fatalTextBox.Validation = ValidationProvider(fatalTextBox.InitializeValidationParam());

                SilverTextBox warningTextBox = flow.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                FrameworkUnitTestAssertion.Assert(warningTextBox.IsLoaded, "Fail: SilverTextBox 'WarningTextBox' is not loaded on form.");
                warningTextBox.Validation = ValidationProvider(warningTextBox.InitializeValidationParam());

                // The event buttons are what fire the validation rule for their panel.
                SilverEventButton fatalEventButton = flow.GetComponentByID<SilverEventButton>("f9208b39-2a57-4fb8-ab45-bf5cd0828b56");
                FrameworkUnitTestAssertion.Assert(fatalEventButton.IsLoaded, "Fail: SilverEventButton 'fatalEventButton' is not loaded on form.");
                // The buttons also get providers so the test can show that the validation is not
                // shown on them.
                fatalEventButton.Validation = ValidationProvider(fatalEventButton.InitializeValidationParam());

                SilverEventButton warningEventButton = flow.GetComponentByID<SilverEventButton>("4769cee2-f6fc-4a9a-8997-f9bee06914c2");
                FrameworkUnitTestAssertion.Assert(warningEventButton.IsLoaded, "Fail: SilverEventButton 'WarningEventButton' is not loaded on form.");
                // At this point all six components are loaded and have providers; the steps below
                // use them in pairs.
                warningEventButton.Validation = ValidationProvider(warningEventButton.InitializeValidationParam());


                // when no validations on panel, stylings should return basic
                FrameworkUnitTestAssertion.Assert(fatalPanel.HasNoValidations(), "Fail: On load, expected no validation on horizontalSplitPanel layout.");

                // fire event button for fatal panel with validation
                fatalEventButton.Click();

                // check fatal validation proper
                FrameworkUnitTestAssertion.Assert(fatalPanel.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", null, fatalPanel.Name), "Fail: HorizontalSplitPanel layout does not has expected validation message.");

                // check not affect on other component
                FrameworkUnitTestAssertion.Assert(!fatalTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                // Neither the text box nor the button should show the message, which shows the
                // rule is bound to the panel only.
                FrameworkUnitTestAssertion.Assert(!fatalEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                // clear validation
                fatalTextBox.Text = "admin";
                // With "admin" in the text box the rule is met, and clicking again should clear
                // the panel's message.
                fatalEventButton.Click();

                // check validation gone
                FrameworkUnitTestAssertion.Assert(fatalPanel.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on horizontalSplitPanel layout.");


                // when no validations on panel, stylings should return basic
                FrameworkUnitTestAssertion.Assert(warningPanel.HasNoValidations(), "Fail: On load, expected no validation on horizontalSplitPanel layout.");

                // fire event button for warning panel with validation
                warningEventButton.Click();

                // check warning validation proper
                FrameworkUnitTestAssertion.Assert(warningPanel.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", null, warningPanel.Name), "Fail: HorizontalSplitPanel layout does not has expected validation message.");

                // check not affect on other component
                FrameworkUnitTestAssertion.Assert(!warningTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
                // The warning pass repeats the fatal steps: no validation at load, a message after
                // the click, none on the text box or button.
                FrameworkUnitTestAssertion.Assert(!warningEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                // clear validation
                warningTextBox.Text = "admin";
                // Entering "admin" and clicking again should clear the warning on the panel, as it
                // did for the fatal one.
                warningEventButton.Click();

                // check validation gone
                FrameworkUnitTestAssertion.Assert(warningPanel.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on horizontalSplitPanel layout.");
            });
        }

        /// <summary>
        /// Testing following scenarios:
        ///     Adding css style display attribute while making container.
        /// </summary>
        [NUnit.Framework.Test]
        public void DisplayAttributeTest()
        {
            // Checks that styling set at design time, from a CSS class, borders and corner radius
            // to background colors and images, shows up on the rendered panels.
            WebTestRunner.RunTest(driver =>
            {
                //ARRANGE                     
                string testId = "c8cae750-ce16-11e9-97bd-902b34399dbf"; //Flow Id : DisplayAttributeTest
                // Each panel in this flow has a different styling setup, so each one is checked
                // for its own properties.
                BasePage flow = RunFlow(driver, testId);

                // This panel takes its background and border from a CSS class, and the next one
                // from border and corner radius settings.
                SilverSplitPanelHorizontal cssStyleLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("51ef26b1-abd7-40cb-92e9-4e9181bd7005");

                SilverSplitPanelHorizontal borderAndCornerRadiusLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("982fddcb-a0b8-42c4-8f3f-0cac3adfcd91");

                // The two background panels check a transparent fill and a solid color.
                SilverSplitPanelHorizontal transparentBgLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("7af88e22-0df9-4f50-96db-f103f9b12b26");

                SilverSplitPanelHorizontal colorStyleBgLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("c2ff50b6-5a7f-439e-8f01-b8beb52ba958");

                // Three panels place a background image at different horizontal and vertical
                // positions, and the last one stretches it.
                SilverSplitPanelHorizontal imageBgCenterBottomLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("38ebe880-980b-43f1-8f23-4809e168666a");

                SilverSplitPanelHorizontal imageBgLeftCenterLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("05e910af-d42f-4a82-b197-fe663c48bab9");

                SilverSplitPanelHorizontal imageBgRightTopLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("d185886b-e86e-4c80-a6c8-fb7eff08d46b");

                SilverSplitPanelHorizontal stretchImageBgLayout = flow.GetComponentByID<SilverSplitPanelHorizontal>("177dce67-7885-4238-81eb-0ec1055a301a");

                //ASSERT
                FrameworkUnitTestAssertion.Assert(cssStyleLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithCSSStyle' is not loaded on form.");
                // Every panel must be loaded before any style is read, or the style checks would
                // fail for the wrong reason.
                FrameworkUnitTestAssertion.Assert(borderAndCornerRadiusLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithBorderAndCornerRadius' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(transparentBgLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithTransparentBackground' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(colorStyleBgLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithColorBackground' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(imageBgCenterBottomLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithImageBackgroundCenterAndBottom' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(imageBgLeftCenterLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithImageBackgroundLeftAndCenter' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(imageBgRightTopLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithImageBackgroundRightAndTop' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(stretchImageBgLayout.IsLoaded, "Fail: SilverSplitPanelHorizontal as 'horizontalSplitPanelWithStretchImageBackground' is not loaded on form.");

                // Expected colors are written in rgba form, with alpha given as 1 for these
                // backgrounds and as 255 for the border colors.
                cssStyleLayout.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: Expected background-color is not applied on SilverSplitPanelHorizontal layout via CSS class.");
                cssStyleLayout.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on horizontalSplitPanel layout via CSS class.");
                cssStyleLayout.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on horizontalSplitPanel layout via CSS class.");
                cssStyleLayout.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on horizontalSplitPanel layout via CSS class.");
                // Border width and corner radius are given in pixels and checked as style strings.
                borderAndCornerRadiusLayout.AssertCssStyle("border-width", "2px", "Fail: Given border width is not applied on horizontalSplitPanel layout.");
                borderAndCornerRadiusLayout.AssertCssStyle("border-color", "rgba(128, 202, 255, 255)", "Fail: Given border color is not applied on horizontalSplitPanel layout.");
                borderAndCornerRadiusLayout.AssertCssStyle("border-radius", "20px", "Fail: Given corner radius is not applied on horizontalSplitPanel layout.");
                // A transparent background is expected as white with zero alpha.
                transparentBgLayout.AssertCssStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Expected transparent background is not applied on horizontalSplitPanel layout.");
                colorStyleBgLayout.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background color is not applied on horizontalSplitPanel layout.");
                // Each image panel is checked on both axes, pairing a LabelAlignment for
                // horizontal with a LabelVerticalAlignment for vertical.
                imageBgCenterBottomLayout.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, "Fail: Given background image is not horizontally aligned to given alignment.");
                imageBgCenterBottomLayout.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom, "Fail: Given background image is not vertically aligned to given alignment.");
                imageBgLeftCenterLayout.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left, "Fail: Given background image is not horizontally aligned to given alignment.");
                imageBgLeftCenterLayout.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned to given alignment.");
                imageBgRightTopLayout.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image is not horizontally aligned to given alignment.");
                imageBgRightTopLayout.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image is not vertically aligned to given alignment.");
                // The stretched image panel is checked through its own helper rather than through
                // alignment values.
                FrameworkUnitTestAssertion.Assert(stretchImageBgLayout.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");
            });
        }
    }
}
