/*
 * Browser-level NUnit tests for the label form control. Each test hands a lambda to
 * WebTestRunner.RunTest, which supplies a Selenium RemoteWebDriver. The test then opens a prebuilt
 * flow through RunFlowPage by its ID, waits on the portal spinner, looks up controls by their
 * component IDs and asserts on them. The five tests cover where label text comes from (static
 * text, a data name, data flow from a text box), display properties, translation, rule-driven
 * enable and show, and number formatting. Where a text box feeds a label, the test sets or checks
 * the text box before the label, so statement order carries the cause and effect under test. Each
 * test builds its own page object and controls inside its own lambda, so no state is shared
 * between tests.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using JaltaTec.UnitTests;
using TorveNor.Design.Properties;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;

namespace Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// The category attribute groups this fixture with the other simple form control tests.
    /// TestFixture lets NUnit discover the class. Each Test method below opens its own flow page.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class LabelSimpleFormControlTest : BaseUnitTest
    {
        #region Environment
        /// <summary>
        /// Adds nothing to the base constructor.
        /// </summary>
        public LabelSimpleFormControlTest() : base()
        { }
        #endregion

        #region Tests
        [Test]
        public void BasicTest()
        {
            // The driver handed to the lambda is the only route to the browser in this test;
            // RunFlowPage wraps it, and every later lookup goes through that page object.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                
                // The ID must name a flow deployed on the server the tests run against. This form
                // holds three labels and one text box, which feeds one of the labels.
                RunFlowPage flowRunPage = new RunFlowPage(driver, "39272336-6b14-11eb-9d0a-902b34b3f4ae");
        
                #region Wait for form to load
                // Every test here calls this before its first GetComponentByID, so component
                // lookups start only after the spinner wait returns.
                flowRunPage.WaitForPortalSpinner();
                #endregion
                #region Get Components
                // Component IDs identify each control as placed in the flow designer, so a control
                // that is recreated in the flow needs its ID updated here. The generic argument
                // picks the page-model class used to read the control.
                LabelSimpleFormControl labelWithSpecialCharacterText = flowRunPage.GetComponentByID<LabelSimpleFormControl>("6f464469-cf9a-4d30-9213-5ee5abbda780");

                LabelSimpleFormControl labelGetsValueByName = flowRunPage.GetComponentByID<LabelSimpleFormControl>("da68d44d-4791-4923-a0e3-2f24ca278da8");

                LabelSimpleFormControl labelGetsValueFromDataFlow = flowRunPage.GetComponentByID<LabelSimpleFormControl>("15f1babe-9c0a-4f8b-9fba-6ea8ecf9fd48");

                // The text box is the data-flow source for labelGetsValueFromDataFlow. It is
                // fetched here so the last section can change its value.
                TextBoxCompositeControl textBox = flowRunPage.GetComponentByID<TextBoxCompositeControl>("32df6697-0b8c-4d15-ace5-2db247190043");
           
                #endregion
                #region Asserts
                // All four load checks come before any text check, so a control missing from the
                // form fails with a load message rather than with a text mismatch.
                FrameworkUnitTestAssertion.Assert(labelWithSpecialCharacterText.IsLoaded, "Fail: Label with special characters on it is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(labelGetsValueByName.IsLoaded, "Fail: Label which gets value via data name is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(labelGetsValueFromDataFlow.IsLoaded, "Fail: Label which gets value from TextBox via DataFlow is not loaded on the form");                
                               
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on the form");                            
                #endregion          

                #region Verifying Label with static text as special character
                // C# escapes matter in this literal: \" yields a literal double quote and \\ a
                // single backslash, so where the source reads ][\\|; the label must show ][\|;.
                // Any edit here must still match, character for character, the static text set on
                // the label in the flow.
                labelWithSpecialCharacterText.AssertUntilTextMatch("Torsanix \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
                    "Fail: Given static text with special character is not displayed on label control.");
                #endregion
                #region Verifying Label Control using Data Name Expression
                // The expected value comes from a data name declared at the flow level, not from
                // any control on this form.
                labelGetsValueByName.AssertUntilTextMatch("Hello",
                    "Fail: Label text does not match when it gets value via data name which is declared at flow designer level.");
                #endregion          

                #region Verifying Label Control getting value from TextBox via DataFlow at the time of flow start
                // This check runs before the text box is touched because it covers the value that
                // data flow delivers when the flow starts; setting the text box first would
                // replace that value.
                labelGetsValueFromDataFlow.AssertUntilTextMatch("Hola",
                    "Fail: Label text does not match when it gets value TextBox via data flow when data flow is triggered at startup.");
                #endregion
                #region Verifying Label Control getting value from TextBox via DataFlow on TextBox value change event
                // Setting the text box fires the second data-flow trigger, the value-change event.
                // The same label should then follow the new text, so its expected text moves from
                // 'Hola' to 'Hi'.
                textBox.Text = "Hi";

                labelGetsValueFromDataFlow.AssertUntilTextMatch("Hi",
                    "Fail: Label text does not match when it gets value TextBox via data flow when data flow is triggered on text box value change event.");
                #endregion

            });
        }

        [Test]
        public void OtherPropertyTest()
        {
            // Unlike BasicTest, each label is fetched and load-checked in its own region first,
            // and every property assertion follows in a later block.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {

                // TranslationTest uses the same flow ID but adds two extra constructor arguments.
                // The form holds labels for alignment, help message, copyability, text behavior
                // and initial states.
                RunFlowPage flowRunPage = new RunFlowPage(driver, "017c0990-6b19-11eb-9d0a-902b34b3f4ae");

                #region Wait for form to load
                flowRunPage.WaitForPortalSpinner();
                #endregion
                #region Verifying Label Alignment

                #region Verifying Label Alignment as Left and Vertical Alignment as Middle
                // Besides its own alignment check, this label serves as the visible and enabled
                // counterpart in the initial-state assertions further down.
                LabelSimpleFormControl labelVerticalAlignAsMiddleHorizontalAlignAsLeft = flowRunPage.GetComponentByID<LabelSimpleFormControl>("9c9fa333-c4dd-48fb-b806-cb717c4ddb53");
                FrameworkUnitTestAssertion.Assert(labelVerticalAlignAsMiddleHorizontalAlignAsLeft.IsLoaded, "Fail: Label as 'AlignmentAsLeftAndVerticalAlignmentAsMiddle' is not loaded on the form");
                #endregion
                #region Verifying Label Alignment as Right and Vertical Alignment as Top
                // Paired with Top vertical and Right horizontal alignment in the assertions below.
                LabelSimpleFormControl labelVerticalAlignAsTopHorizontalAlignAsRight = flowRunPage.GetComponentByID<LabelSimpleFormControl>("5f8aba85-d9b1-4a6b-b69e-ebbea21ec24f");
                FrameworkUnitTestAssertion.Assert(labelVerticalAlignAsTopHorizontalAlignAsRight.IsLoaded, "Fail: Label as 'AlignmentAsRightAndVerticalAlignmentAsTop' is not loaded on the form");
                #endregion
                #region Verifying Label Alignment as Center and Vertical Alignment as Bottom
                // Paired with Bottom vertical and Center horizontal alignment in the assertions
                // below.
                LabelSimpleFormControl labelVerticalAlignAsBottomHorizontalAlignAsCenter = flowRunPage.GetComponentByID<LabelSimpleFormControl>("84e731af-059b-4352-8d23-6560cd573b88");
                FrameworkUnitTestAssertion.Assert(labelVerticalAlignAsBottomHorizontalAlignAsCenter.IsLoaded, "Fail: Label as 'AlignmentAsCenterAndVerticalAlignmentAsBottom' is not loaded on the form");
                #endregion             
                #endregion               
                #region Verifying Label Help message
                // Its help message text is compared later against WebTestConstants.HelpMessage.
                LabelSimpleFormControl labelWithHelpMessage = flowRunPage.GetComponentByID<LabelSimpleFormControl>("052e1ea7-4c03-42c2-b74b-b043ff093438");
                FrameworkUnitTestAssertion.Assert(labelWithHelpMessage.IsLoaded, "Fail: Label with help message applied on it is not loaded on the form");                           
                #endregion
                #region Verifying Copyable property

                #region Verifying Is Copyable as true
                // The copyable-true and copyable-false labels form a pair that is asserted later
                // with opposite expectations.
                LabelSimpleFormControl labelControlIsCopyableTrue = flowRunPage.GetComponentByID<LabelSimpleFormControl>("43dea4da-e7f7-4b50-abae-5f4f6bd833ca");
                FrameworkUnitTestAssertion.Assert(labelControlIsCopyableTrue.IsLoaded, "Fail: Label as 'Is Copyable' as true is not loaded on the form");
                #endregion
                #region Verifying Is Copyable as false
                // The false half of the copyable pair. Its later assertion is negated.
                LabelSimpleFormControl labelControlIsCopyableFalse = flowRunPage.GetComponentByID<LabelSimpleFormControl>("e53dc80f-8c09-4a6b-a993-4272610ec0b3");
                FrameworkUnitTestAssertion.Assert(labelControlIsCopyableFalse.IsLoaded, "Fail: Label as 'Is Copyable' as false is not loaded on the form");               
                #endregion
                #endregion
                #region Verifying Label Text Behavior

                #region Verifying Text Behavior as Text Wrap
                // The text wrap and clipped labels form a second pair, checked later against
                // different text behavior values.
                LabelSimpleFormControl labelTextBehaviorTextWrap = flowRunPage.GetComponentByID<LabelSimpleFormControl>("c80c4ae2-1371-40af-acdd-2d9048744edb");
                FrameworkUnitTestAssertion.Assert(labelTextBehaviorTextWrap.IsLoaded, "Fail: Label with Text Behavior as 'Text Wrap' as true is not loaded on the form");
                #endregion
                #region Verifying Text Behavior as Clipped
                // The clipped half of the text behavior pair.
                LabelSimpleFormControl labelTextBehaviorClipped = flowRunPage.GetComponentByID<LabelSimpleFormControl>("12202462-34a3-4e2f-ae37-4f3afffbab23");
                FrameworkUnitTestAssertion.Assert(labelTextBehaviorClipped.IsLoaded, "Fail: Label with Text Behavior as 'Clipped' is not loaded on the form");
                #endregion                

                #endregion
                #region Verifying Label Initial Enabled and Visible states
                // The initially disabled label gets a load check here. The initially hidden label
                // is looked up without one, and its only check is the hidden assertion below.
                LabelSimpleFormControl labelIntiallyDisabled = flowRunPage.GetComponentByID<LabelSimpleFormControl>("47425c37-efad-4b84-8ab7-f5d4e0a75c1a");
                FrameworkUnitTestAssertion.Assert(labelIntiallyDisabled.IsLoaded, "Fail: Label as initially disabled as true is not loaded on the form");

                LabelSimpleFormControl labelInitiallyHidden = flowRunPage.GetComponentByID<LabelSimpleFormControl>("eaa778fe-d64c-4e5d-90fd-808e03ae2913");
                #endregion

                #region Verifying Initial Visibility
                // Initial visibility is set via behavior in the designer. The hidden label is
                // expected hidden, and the left/middle alignment label is the visible counterpart.
                FrameworkUnitTestAssertion.Assert(labelInitiallyHidden.IsHiddenWithWait(), "Fail: Label is expected to be initially hidden when set via behavior but it is visible");
                FrameworkUnitTestAssertion.Assert(labelVerticalAlignAsMiddleHorizontalAlignAsLeft.IsVisibleWithWait(), "Fail: Label is expected to be initially visible when set via behavior but it is hidden");
                #endregion
                #region Verifying Initial Enabled
                // The same label pairing covers the enabled state: the alignment label is expected
                // enabled and the initially disabled label disabled.
                FrameworkUnitTestAssertion.Assert(labelVerticalAlignAsMiddleHorizontalAlignAsLeft.IsEnabledWithWait(), "Fail: Label is expected to be initially enabled when set via behavior but it is disabled");
                FrameworkUnitTestAssertion.Assert(labelIntiallyDisabled.IsDisabledWithWait(), "Fail: Label is expected to be initially disabled when set via behavior but it is enabled");
                #endregion
                #region Vertical Alignment Assertaion
                /* Label with text as Horizontal Left, Vertical Middle */
                labelVerticalAlignAsMiddleHorizontalAlignAsLeft.AssertVerticalAlignment(LabelVerticalAlignment.Middle);
                // Each alignment label is checked on both axes. The pairs are Middle/Left,
                // Top/Right and Bottom/Center, so each of the three vertical and three horizontal
                // values used here appears once, and no two labels share a setting on either axis.
                labelVerticalAlignAsMiddleHorizontalAlignAsLeft.AssertHorizontalAlignment(LabelAlignment.Left);

                /* Label with text as Horizontal Right, Vertical Top */
                labelVerticalAlignAsTopHorizontalAlignAsRight.AssertVerticalAlignment(LabelVerticalAlignment.Top);
                // The second label of the set, with the Top/Right pairing.
                labelVerticalAlignAsTopHorizontalAlignAsRight.AssertHorizontalAlignment(LabelAlignment.Right);

                /* Label with text as Horizontal Center, Vertical Bottom */
                labelVerticalAlignAsBottomHorizontalAlignAsCenter.AssertVerticalAlignment(LabelVerticalAlignment.Bottom);
                // The last label of the set, with the Bottom/Center pairing.
                labelVerticalAlignAsBottomHorizontalAlignAsCenter.AssertHorizontalAlignment(LabelAlignment.Center);
                #endregion
                #region Verifying Copyable
                // The two assertions expect opposite results. The false label passes only when
                // IsCopyable returns false, because of the negation on the next assertion.
                FrameworkUnitTestAssertion.Assert(labelControlIsCopyableTrue.IsCopyable(), "Fail: Label is not copyable when setting 'Is Copyable' as true.");
                FrameworkUnitTestAssertion.Assert(!labelControlIsCopyableFalse.IsCopyable(), "Fail: Label is copyable when setting 'Is Copyable' as false.");
                #endregion
                #region Verifying Text Behavior
                // Wrap is checked against 'normal' and Clipped against 'nowrap', which are the CSS
                // white-space keywords for wrapping and not wrapping text.
                FrameworkUnitTestAssertion.Assert(labelTextBehaviorTextWrap.LabelTextBehavior("normal"), "Fail: Text behavior as 'Wrap' is not working.");
                FrameworkUnitTestAssertion.Assert(labelTextBehaviorClipped.LabelTextBehavior("nowrap"), "Fail: Text behavior as 'Clipped' is not working.");

                #endregion
                #region Verifying Help Message
                // This uses an exact == comparison, so the help message set in the flow and
                // WebTestConstants.HelpMessage must stay identical. The failure text prints both
                // values so a mismatch shows its difference directly.
                FrameworkUnitTestAssertion.Assert(labelWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage +
                    "' and actual is '" + labelWithHelpMessage.HelpMessage + "'");
                #endregion
            });
        }

        [Test]
        public void TranslationTest()
        {
            // This test differs from OtherPropertyTest only in how the page is opened and which
            // two labels it reads.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {

                // The flow ID matches OtherPropertyTest's. The two extra string arguments are the
                // only difference in how the page is opened, and the expected texts below depend
                // on them.
                RunFlowPage flowRunPage = new RunFlowPage(driver, "017c0990-6b19-11eb-9d0a-902b34b3f4ae", "TRANSLATION ACCOUNT", "torsanix");

                #region Wait for form to load
                flowRunPage.WaitForPortalSpinner();
                #endregion

                #region Verifying Translation

                #region Verifying Translation as true
                // The translation-true and translation-false labels form a pair on the same form,
                // so they share the same opening arguments.
                LabelSimpleFormControl labelControlTranslationTrue = flowRunPage.GetComponentByID<LabelSimpleFormControl>("fca458e1-7bc5-4c63-82fb-4772c9cf4b8c");
                FrameworkUnitTestAssertion.Assert(labelControlTranslationTrue.IsLoaded, "Fail: Label with Translation as true is not loaded on the form");
                #endregion
                #region Verifying Translation as false
                LabelSimpleFormControl labelControlTranslationFalse = flowRunPage.GetComponentByID<LabelSimpleFormControl>("20a0b410-1e04-438d-99e1-e1f7876a1b44");
                FrameworkUnitTestAssertion.Assert(labelControlTranslationFalse.IsLoaded, "Fail: Label with Translation as false is not loaded on the form");                
                #endregion

                #endregion               

                #region Verifying Translation            
                // With translation on, the label is expected to show 'Perevod' in place of its
                // source text. With translation off, the other label keeps 'Translation'. Because
                // both labels share one page, the different results come only from each label's
                // translation property.
                labelControlTranslationTrue.AssertUntilTextMatch("Perevod", 
                    "Fail: Label text does not match. May be Translation property as true is not working.");
                labelControlTranslationFalse.AssertUntilTextMatch("Translation",
                    "Fail: Label text does not match. May be Translation property as false is not working.");
                #endregion

           });
        }

        [Test]
        public void VisibilityTest()
        {
            // This test works from two text boxes whose values drive the rules that enable,
            // disable, show and hide four labels.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {

                // The form on this flow holds the two rule-driving text boxes and four labels.
                RunFlowPage flowRunPage = new RunFlowPage(driver, "5d3e5bd0-6bb8-11eb-9d0a-902b34b3f4ae");

                #region Wait for form to load
                flowRunPage.WaitForPortalSpinner();
                #endregion
                #region Get Components
                #region Textbox
                // Each text box drives one rule. This one controls enable and disable for two
                // labels, and the next controls show and hide for the other two.
                TextBoxCompositeControl textBoxForEnableDisable = flowRunPage.GetComponentByID<TextBoxCompositeControl>("73f6e6ca-f049-4801-bd96-f999ab9f87c3");
                FrameworkUnitTestAssertion.Assert(textBoxForEnableDisable.IsLoaded, "Fail: TextBox with label text as 'TextBox - For Enable/Disable' is not loaded on the form");

                TextBoxCompositeControl textBoxForHideShow = flowRunPage.GetComponentByID<TextBoxCompositeControl>("6bb4bf6b-0aa0-4e13-a20d-965745b5d65e");
                FrameworkUnitTestAssertion.Assert(textBoxForHideShow.IsLoaded, "Fail: TextBox with label text as 'TextBox - For Hide/Show' is not loaded on the form");
                #endregion
                #region Label
                // For each rule, one label starts in the state the rule can turn off and one
                // starts in the state the rule can turn on.
                LabelSimpleFormControl labelInitiallyDisabledEnableViaRule = flowRunPage.GetComponentByID<LabelSimpleFormControl>("bb69c194-cf22-436b-b3dc-a2f57a81437a");

                LabelSimpleFormControl labelInitiallyEnabledEnableViaRule = flowRunPage.GetComponentByID<LabelSimpleFormControl>("6eaa6068-bea0-4aca-b906-84e37e919c9c");

                LabelSimpleFormControl labelInitiallyHiddenShowViaRule = flowRunPage.GetComponentByID<LabelSimpleFormControl>("842501fc-6191-4bf3-921a-cf0ab84975d1");

                LabelSimpleFormControl labelInitiallyVisiblehiddenViaRule = flowRunPage.GetComponentByID<LabelSimpleFormControl>("0a7743d2-24e7-4313-8e22-d65b2e79ff37");
                #endregion
                #endregion
                #region Asserts
                // Initial states are asserted before either text box is written, so these results
                // reflect the designer settings rather than a rule outcome.
                FrameworkUnitTestAssertion.Assert(labelInitiallyHiddenShowViaRule.IsHiddenWithWait(), "Fail: Label is expected to be initially hidden when set via behavior but it is visible");

                FrameworkUnitTestAssertion.Assert(labelInitiallyVisiblehiddenViaRule.IsVisibleWithWait(), "Fail: Label is expected to be initially visible when set via behavior but it is hidden");

                FrameworkUnitTestAssertion.Assert(labelInitiallyEnabledEnableViaRule.IsEnabledWithWait(), "Fail: Label is expected to be initially enabled when set via behavior but it is disabled");

                FrameworkUnitTestAssertion.Assert(labelInitiallyDisabledEnableViaRule.IsDisabledWithWait(), "Fail: Label is expected to be initially disabled when set via behavior but it is enabled");
                #endregion

                #region Verifying Enable Disable Rule
                // 'Hi' makes the enable rule evaluate false, according to the failure messages.
                // The initially enabled label must switch to disabled, and the initially disabled
                // label must stay disabled.
                textBoxForEnableDisable.Text = "Hi";

                FrameworkUnitTestAssertion.Assert(labelInitiallyEnabledEnableViaRule.IsDisabledWithWait(), "Fail: Label with text as 'Label - Initially Enabled, Gets Enable/Disable Via Rule' " +
                    "is expected to be disabled when rule evaluates false, but it is enabled");

                FrameworkUnitTestAssertion.Assert(labelInitiallyDisabledEnableViaRule.IsDisabledWithWait(), "Fail: Label with text as 'Label - Initially Disabled, Gets Enable/Disable Via Rule' " +
                    "is expected to be disabled when rule evaluates false, but it is enabled");

                // 'admin' makes the rule evaluate true, so both labels end up enabled. The
                // Hi-then-admin order takes the initially enabled label through enabled, disabled,
                // enabled, and the initially disabled label through disabled, disabled, enabled.
                textBoxForEnableDisable.Text = "admin";

                FrameworkUnitTestAssertion.Assert(labelInitiallyEnabledEnableViaRule.IsEnabledWithWait(), "Fail: Label with text as 'Label - Initially Enabled, Gets Enable/Disable Via Rule' " +
                    "is expected to be enabled when rule evaluates true, but it is disabled");

                FrameworkUnitTestAssertion.Assert(labelInitiallyDisabledEnableViaRule.IsEnabledWithWait(), "Fail: Label with text as 'Label - Initially Disabled, Gets Enable/Disable Via Rule' " +
                    "is expected to be enabled when rule evaluates true, but it is disabled");
                #endregion

                #region Verifying Show Hide Rule
                // The show/hide rule is tested the same way on the second text box. 'Hi' evaluates
                // false, so the initially visible label must become hidden and the initially
                // hidden label must stay hidden.
                textBoxForHideShow.Text = "Hi";

                FrameworkUnitTestAssertion.Assert(labelInitiallyVisiblehiddenViaRule.IsHiddenWithWait(), "Fail: Label with text as 'Label - Initially Visible, Gets Enable/Disable Via Rule' is expected " +
                    "to be hidden when rule evaluates false, but it is visible");

                FrameworkUnitTestAssertion.Assert(labelInitiallyHiddenShowViaRule.IsHiddenWithWait(), "Fail: Label with text as 'Label - Initially Hidden, Gets Enable/Disable Via Rule' is expected " +
                    "to be hidden when rule evaluates false, but it is visible");

                // 'admin' evaluates true, so both labels must end up visible, which covers both
                // the hidden-to-visible and the visible-to-hidden-to-visible paths.
                textBoxForHideShow.Text = "admin";

                FrameworkUnitTestAssertion.Assert(labelInitiallyVisiblehiddenViaRule.IsVisibleWithWait(), "Fail: Label with text as 'Label - Initially Visible, Gets Enable/Disable Via Rule' is expected " +
                    "to be visible when rule evaluates true, but it is hidden");

                FrameworkUnitTestAssertion.Assert(labelInitiallyHiddenShowViaRule.IsVisibleWithWait(), "Fail: Label with text as 'Label - Initially Hidden, Gets Enable/Disable Via Rule' is expected " +
                    "to be visible when rule evaluates true, but it is hidden");
                #endregion              
            });
        }
                
        [Test]
        public void FormatAsNumberTest()
        {
            // Each section below checks its text box value first, then checks the label or labels
            // that format that value.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {

                // The form has one section per Format choice: Portal Setting, None and Custom. The
                // Custom section has two labels that share one text box.
                RunFlowPage flowRunPage = new RunFlowPage(driver, "509dceb9-6bd1-11eb-9d0a-902b34b3f4ae");

                #region Wait for form to load
                flowRunPage.WaitForPortalSpinner();
                #endregion

                #region Verifying Format as Number when Format as 'Portal Setting'
                #region Get components
                TextBoxCompositeControl textBoxForFormatAsNumberPortalSetting = flowRunPage.GetComponentByID<TextBoxCompositeControl>("f245b398-01cc-4390-971a-67a6c6cfe5cd");
                FrameworkUnitTestAssertion.Assert(textBoxForFormatAsNumberPortalSetting.IsLoaded, "Fail: TextBox with label text as 'TextBoxForFormattingAsPortalSetting' is not loaded on the form");

                LabelSimpleFormControl labelControlForFormatAsNumberPortalSetting = flowRunPage.GetComponentByID<LabelSimpleFormControl>("ccede174-5931-4216-92bd-4aeb57004011");
                FrameworkUnitTestAssertion.Assert(labelControlForFormatAsNumberPortalSetting.IsLoaded, "Fail: Label with 'Format As Number' property as true with 'Format' as 'Portal Setting' is not loaded on the form");
                #endregion

                #region Assertion
                // The source value is confirmed first, so a label mismatch below points at
                // formatting rather than at the input. The extra numeric argument appears only on
                // the text box checks.
                textBoxForFormatAsNumberPortalSetting.AssertUntilTextMatch("9999.566", 10, "Fail: Given constant value is not displayed on the TextBox.");

                // Traced example: 9999.566 becomes 9,999.57. A comma is inserted between
                // thousands, and the three decimals round to two, with .566 going up to .57.
                labelControlForFormatAsNumberPortalSetting.AssertUntilTextMatch("9,999.57",
                    "Fail: Value does not match when Label with 'Format As Number' property as true with 'Format' as 'Portal Setting'");
                #endregion
                #endregion

                #region Verifying Format as Number when Format as 'None'
                #region Get components
                TextBoxCompositeControl textBoxForFormatAsNumberAsNone = flowRunPage.GetComponentByID<TextBoxCompositeControl>("459255f7-b549-4c2f-b13b-62ba1e6fb2be");
                FrameworkUnitTestAssertion.Assert(textBoxForFormatAsNumberAsNone.IsLoaded, "Fail: TextBox with label text as 'TextBoxForFormattingAsNone' is not loaded on the form");

                LabelSimpleFormControl labelControlForFormatAsNumberAsNone = flowRunPage.GetComponentByID<LabelSimpleFormControl>("2bcebe10-a530-4eb0-bea5-39b424c0d4dc");
                FrameworkUnitTestAssertion.Assert(labelControlForFormatAsNumberAsNone.IsLoaded, "Fail: Label with 'Format As Number' property as true with 'Format' as 'None' is not loaded on the form");
                #endregion

                #region Assertion
                // The source contains '@', so it is not a plain number. With Format as None, the
                // label is expected to pass it through unchanged.
                textBoxForFormatAsNumberAsNone.AssertUntilTextMatch("99@99999.123", 10, "Fail: Given constant value is not displayed on the TextBox.");

                labelControlForFormatAsNumberAsNone.AssertUntilTextMatch("99@99999.123",
                    "Fail: Value does not match when Label with 'Format As Number' property as true with 'Format' as 'None'");
                #endregion
                #endregion

                #region Verifying Format as Number when Format as 'Custom'

                #region Get components
                // This single text box feeds both custom-format labels fetched below.
                TextBoxCompositeControl textBoxForFormatAsNumberCustom = flowRunPage.GetComponentByID<TextBoxCompositeControl>("122f18ad-7aef-4be3-a36d-bac91cbd43f6");
                FrameworkUnitTestAssertion.Assert(textBoxForFormatAsNumberCustom.IsLoaded, "Fail: TextBox with label text as 'TextBoxForFormattingAsCustom' is not loaded on the form");

                LabelSimpleFormControl labelControlForFormatAsNumberCustomFourDecimalsWith3GroupSeperator = flowRunPage.GetComponentByID<LabelSimpleFormControl>("1aaa3905-4e4f-4f36-bd8c-8d97b12a9f8c");
                FrameworkUnitTestAssertion.Assert(labelControlForFormatAsNumberCustomFourDecimalsWith3GroupSeperator.IsLoaded, "Fail: Label with 'Format As Number' property as true with 'Format' as 'Custom' with Decimal value and Group Separator is not loaded on the form");

                LabelSimpleFormControl labelControlCustomNoDecimalsNoGroupSeperator = flowRunPage.GetComponentByID<LabelSimpleFormControl>("07a13eb8-a82b-497c-a2b0-53b171e78388");
                FrameworkUnitTestAssertion.Assert(labelControlCustomNoDecimalsNoGroupSeperator.IsLoaded, "Fail: Label with 'Format As Number' property as true with 'Format' as 'Custom' with out Decimal value and Group Separator is not loaded on the form");
                #endregion

                #region Assertion
                // One source value, 9999999, drives both custom labels, so any difference in their
                // output comes from their decimal and group separator settings alone.
                textBoxForFormatAsNumberCustom.AssertUntilTextMatch("9999999", 10, "Fail: Given constant value is not displayed on the TextBox.");
                // Traced example: 9999999 grouped in threes from the right with '#' gives
                // 9#999#999, and four decimal places append .0000.
                labelControlForFormatAsNumberCustomFourDecimalsWith3GroupSeperator.AssertUntilTextMatch("9#999#999.0000",
                    "Fail: Value does not match when Label with 'Format As Number' property as true with 'Format' as 'Custom' and " +
                    "with 'Decimal value as 4' and 'Group Separator as #'.");
                // With zero decimals and no group separator, 9999999 is expected verbatim, with no
                // separator and no decimal point.
                labelControlCustomNoDecimalsNoGroupSeperator.AssertUntilTextMatch("9999999",
                    "Fail: Value does not match when Label with 'Format As Number' property as true with 'Format' as 'Custom' " +
                    "and with 'Decimal value as 0' and 'Group Separator as false'.");
                #endregion
                #endregion
            });
        }
        #endregion
    }
}
