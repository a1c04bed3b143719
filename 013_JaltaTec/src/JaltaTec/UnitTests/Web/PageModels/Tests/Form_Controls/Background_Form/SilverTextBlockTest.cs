/*
 * Checks a text block placed on a form background through browser tests. Each test runs inside
 * WebTestRunner, opens a flow by ID in a RunFlowPage, waits for the spinner, then fetches controls
 * by component ID and asserts on them. BasicTest checks plain and special-character text.
 * VisibilityTest checks the hidden or visible and enabled or disabled states of seven controls.
 * DisplayAttributeTest compares font, colour, decoration and alignment across three controls
 * styled three ways: through the form's font settings, through a CSS class, and through a custom
 * style on the control.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Background_Form
{
    [FrameworkUnitTestCategory("Form Controls", "Background Form")]
    [TestFixture]
    public class SilverTextBlockTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "34556a33-90c7-11e9-b1be-e0d55e9239a6");
                // The wait comes before any lookup so that the controls below are fetched from the
                // loaded form.
                runFlowPage.WaitUntilSpinnerGone();

                SilverTextBlock silveTextBlock = runFlowPage.GetComponentByID<SilverTextBlock>("c9820f9f-3ece-4a82-a55e-c403ad00a3a8");
                SilverTextBlock silveTextBlock1 = runFlowPage.GetComponentByID<SilverTextBlock>("2d4b357c-eadc-405e-88ae-c73f36587229");

                FrameworkUnitTestAssertion.Assert(silveTextBlock.IsLoaded, "Fail: textBlock control is not loaded on form background.");
                // Every text check in this class passes 5 as a trailing argument, whereas the rich
                // label tests call the same method without it.
                silveTextBlock.AssertUntilTextMatch("Form Background's TextBlock Control", "Fail: Given text is not displayed on background form's textBlock control.", 5);
                // The C# escapes mean the page must show a literal quote wherever \" appears and a
                // single backslash wherever \\ appears.
                silveTextBlock1.AssertUntilTextMatch("TextBlock\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,/*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,/*-+.", "Fail: TextBlock does not has given text with special characters.", 5);
            });
        }

        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The visibility flow is separate from the basic flow, and its seven controls
                // mirror the layout used in the rich label visibility test.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "14332670-90cb-11e9-b1be-e0d55e9239a6");
                runFlowPage.WaitUntilSpinnerGone();

                //Independent Controls
                SilverTextBlock independentInitialHiddenControl = runFlowPage.GetComponentByID<SilverTextBlock>("ed50295a-0ae2-4754-b6ea-25b35932216c");
                SilverTextBlock initialVisibleDisableControl = runFlowPage.GetComponentByID<SilverTextBlock>("6f5c71e8-e1fb-4df5-814c-86dc39463e91");
                SilverTextBlock initialVisibleControl = runFlowPage.GetComponentByID<SilverTextBlock>("64ec601c-199e-439f-9ead-bc39569641fe");
                SilverTextBlock diableControl = runFlowPage.GetComponentByID<SilverTextBlock>("0ddf355a-fa1e-43e1-9292-03928e41557c");
                SilverTextBlock visibleControl = runFlowPage.GetComponentByID<SilverTextBlock>("8b0a8829-23b7-42fe-a5ff-a5bbf0e0eb7a");
                SilverTextBlock initialDisableControl = runFlowPage.GetComponentByID<SilverTextBlock>("b248431f-3148-4ca5-9de9-253434627472");
                SilverTextBlock enabledControl = runFlowPage.GetComponentByID<SilverTextBlock>("f01fea98-6d9f-452e-878c-57bedcab8ea2");

                // The first three controls are checked on two properties each; the last four are
                // checked on one property each, set through a data value according to the
                // messages.
                FrameworkUnitTestAssertion.Assert(independentInitialHiddenControl.IsHiddenWithWait(),
                    "Fail: TextBlock control is visible, even after making it initially hidden.");
                FrameworkUnitTestAssertion.Assert(independentInitialHiddenControl.IsEnabledWithWait(),
                    "Fail: TextBlock control is disable, even after making it initially enable.");
                FrameworkUnitTestAssertion.Assert(initialVisibleDisableControl.IsVisibleWithWait(),
                    "Fail: TextBlock control is hidden, even after making it initially visible.");
                FrameworkUnitTestAssertion.Assert(initialVisibleDisableControl.IsDisabledWithWait(),
                    "Fail: TextBlock control is enable, even after making it initially disable.");
                FrameworkUnitTestAssertion.Assert(initialVisibleControl.IsHiddenWithWait(),
                    "Fail: TextBlock control is visible, even after making it initially hidden.");
                FrameworkUnitTestAssertion.Assert(initialVisibleControl.IsDisabledWithWait(),
                    "Fail: TextBlock control is enable, even after making it initially disable.");
                FrameworkUnitTestAssertion.Assert(diableControl.IsHiddenWithWait(),
                    "Fail: TextBlock control is visible, even after passing value as false to its visibility dataname.");
                FrameworkUnitTestAssertion.Assert(visibleControl.IsDisabledWithWait(),
                    "Fail: TextBlock control is enable, even after passing value as false to its enable/disable dataname.");
                FrameworkUnitTestAssertion.Assert(initialDisableControl.IsVisibleWithWait(),
                    "Fail: TextBlock control is hidden, even after passing value as true to its visibility dataname.");
                FrameworkUnitTestAssertion.Assert(enabledControl.IsEnabledWithWait(),
                    "Fail: TextBlock control is disabled, even after passing value as true to its enable/disable dataname.");
            });
        }

        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This test checking input parameter of form and Css Classes defined on form
                RunFlowPage runFlowPage = new RunFlowPage(driver, "92a71f80-90d1-11e9-b1be-e0d55e9239a6");
                // Alignment and colour are asserted straight after this wait, so the form's
                // styling has to be in place once the spinner is gone.
                runFlowPage.WaitUntilSpinnerGone();

                // These three IDs also appear in VisibilityTest as initialVisibleControl,
                // visibleControl and enabledControl. Here they are resolved on a different flow's
                // page, so the controls found belong to that flow.
                SilverTextBlock textBlockChangedFormStyle = runFlowPage.GetComponentByID<SilverTextBlock>("64ec601c-199e-439f-9ead-bc39569641fe");
                SilverTextBlock textBlockCustomeCss = runFlowPage.GetComponentByID<SilverTextBlock>("8b0a8829-23b7-42fe-a5ff-a5bbf0e0eb7a");
                SilverTextBlock textBlockCustomStyle = runFlowPage.GetComponentByID<SilverTextBlock>("f01fea98-6d9f-452e-878c-57bedcab8ea2");

                // Font family goes through HasFontFamily with one family name. The other
                // properties are compared as the browser's computed values, e.g. bold is written
                // as 700 rather than bold.
                FrameworkUnitTestAssertion.Assert(textBlockChangedFormStyle.HasFontFamily("Arial Black"),
                    "Fail: Expected font-family is not applied on SilverTextBlock, when styled using form font");
                // AssertStyle takes the property name first, then the expected value, then the
                // failure message.
                textBlockChangedFormStyle.AssertStyle("font-size", "18px", "Fail: Expected font-size is not applied on SilverTextBlock, when styled using form font");
                textBlockChangedFormStyle.AssertStyle("color", "rgba(199, 162, 227, 1)", "Fail: Expected color is not applied on SilverTextBlock, when styled using form font");
                textBlockChangedFormStyle.AssertStyle("font-style", "italic", "Fail: Expected font-style is not applied on SilverTextBlock, when styled using form font");
                textBlockChangedFormStyle.AssertStyle("font-weight", "700", "Fail: Expected font-weight is not applied on SilverTextBlock, when styled using form font");
                textBlockChangedFormStyle.AssertStyle("text-decoration", "underline",
                    "Fail: Expected text-decoration-line is not applied on SilverTextBlock, when styled using form font");
                // Alignment is checked against the design enums LabelAlignment and
                // LabelVerticalAlignment rather than CSS strings, and these calls pass no failure
                // message.
                textBlockChangedFormStyle.AssertHorizontalAlignment(TorveNor.Design.Properties.LabelAlignment.Center);
                textBlockChangedFormStyle.AssertVerticalAlignment(TorveNor.Design.Properties.LabelVerticalAlignment.Bottom);

                // Text Block css
                FrameworkUnitTestAssertion.Assert(textBlockCustomeCss.HasFontFamily("serif"),
                    "Fail: Expected font-family is not applied on SilverTextBlock, when styled using CSS class");
                // The CSS-class control is checked on fewer properties than the other two: it has
                // no font-weight or text-decoration check.
                textBlockCustomeCss.AssertStyle("font-size", "12px", "Fail: Expected font-size is not applied on SilverTextBlock, when styled using CSS class");
                textBlockCustomeCss.AssertStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on SilverTextBlock, when styled using CSS class");
                textBlockCustomeCss.AssertStyle("font-style", "italic", "Fail: Expected font-style is not applied on SilverTextBlock, when styled using CSS class");
                // Each of the three controls expects a different alignment pair (Center and
                // Bottom, Right and Middle, Left and Stretch), so the three style sources can be
                // told apart by alignment alone.
                textBlockCustomeCss.AssertHorizontalAlignment(TorveNor.Design.Properties.LabelAlignment.Right);
                textBlockCustomeCss.AssertVerticalAlignment(TorveNor.Design.Properties.LabelVerticalAlignment.Middle);

                // Text Block non-css style
                FrameworkUnitTestAssertion.Assert(textBlockCustomStyle.HasFontFamily("Verdana"),
                    "Fail: Expected font-family is not applied on SilverTextBlock, when giving custom style");
                // The custom-style checks follow the form-style checks property for property, but
                // with different values, e.g. 20px against 18px and rgba(255, 192, 0, 1) against
                // rgba(199, 162, 227, 1).
                textBlockCustomStyle.AssertStyle("font-size", "20px", "Fail: Expected font-size is not applied on SilverTextBlock, when giving custom style");
                textBlockCustomStyle.AssertStyle("color", "rgba(255, 192, 0, 1)", "Fail: Expected color is not applied on SilverTextBlock, when giving custom style");
                textBlockCustomStyle.AssertStyle("font-style", "italic", "Fail: Expected font-style is not applied on SilverTextBlock, when giving custom style");
                textBlockCustomStyle.AssertStyle("font-weight", "700", "Fail: Expected font-weight is not applied on SilverTextBlock, when giving custom style");
                textBlockCustomStyle.AssertStyle("text-decoration", "underline",
                    "Fail: Expected text-decoration-line is not applied on SilverTextBlock, when giving custom style");
                textBlockCustomStyle.AssertHorizontalAlignment(TorveNor.Design.Properties.LabelAlignment.Left);
                textBlockCustomStyle.AssertVerticalAlignment(TorveNor.Design.Properties.LabelVerticalAlignment.Stretch);
            });
        }
    }
}
