/*
 * Checks a rich text label placed on a form background through browser-driven tests. Each test
 * hands WebTestRunner a lambda that receives the driver. The lambda opens a flow by its fixed ID
 * in a RunFlowPage, waits for the loading spinner to clear, then fetches controls by component ID
 * and asserts on them. BasicTest checks the label's text and its CSS-class styling. VisibilityTest
 * checks the hidden or visible and enabled or disabled states of seven labels. Failures are
 * reported through FrameworkUnitTestAssertion with the message passed to each check.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Background_Form
{
    [FrameworkUnitTestCategory("Form Controls", "Background Form")]
    [TestFixture]
    public class SilverRichLabelTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "1e619052-0b67-11ea-97df-902b34399dbf");
                // Component lookups come after this wait, so they run against the rendered form
                // rather than one still loading.
                runFlowPage.WaitUntilSpinnerGone();

                // Both labels come from the same flow: the first carries the plain text and all
                // the style checks, and the second carries only the special-character text.
                SilverRichLabel silverRichLabel = runFlowPage.GetComponentByID<SilverRichLabel>("fe4b3049-89a4-4f1a-9296-8dbe93e22256");
                SilverRichLabel silverRichLabel1 = runFlowPage.GetComponentByID<SilverRichLabel>("42dfc96b-59ab-4940-a5af-8bb6f805c537");

                // IsLoaded is read directly rather than through a ...WithWait method, so this
                // check leans on the spinner wait above.
                FrameworkUnitTestAssertion.Assert(silverRichLabel.IsLoaded, "Fail: SilverRichLabel control is not loaded on form background.");
                silverRichLabel.AssertUntilTextMatch("Rich Text Display Control", "Fail: Given text is not displayed on background form's SilverRichLabel control.");
                // The expected text uses C# escapes, so \" stands for one quote character and \\
                // for one backslash, e.g. the browser must show a single backslash before the
                // pipe.
                silverRichLabel1.AssertUntilTextMatch("Rich Text Display Control\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,/*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,/*-+.", "Fail: SilverRichLabel does not has given text with special characters.");

                //Style Applied on control.
                silverRichLabel.AssertCssDocumentStyle("chiller", "font-family", "Fail: Expected font-family is not applied on SilverRichLabel, when styled using CSS class");
                // AssertCssDocumentStyle takes the expected value first and the CSS property name
                // second, the reverse of AssertStyle in the text block tests. Colours are written
                // in rgba form, e.g. white as rgba(255, 255, 255, 1), so an expectation given as a
                // hex or named colour would not be in the same format.
                silverRichLabel.AssertCssDocumentStyle("rgba(255, 255, 255, 1)", "color", "Fail: Expected color is not applied on SilverRichLabel, when styled using CSS class");
                silverRichLabel.AssertCssDocumentStyle("4px", "border-radius", "Fail: Expected border-radius is not applied on SilverRichLabel, when styled using CSS class");
                // Border sides are asserted one longhand property at a time (left width, style and
                // colour, and right colour) rather than through a shorthand such as border.
                silverRichLabel.AssertCssDocumentStyle("4px", "border-left-width", "Fail: Expected border-left-width is not applied on SilverRichLabel, when styled using CSS class");
                silverRichLabel.AssertCssDocumentStyle("solid", "border-left-style", "Fail: Expected border-left-style is not applied on SilverRichLabel, when styled using CSS class");
                silverRichLabel.AssertCssDocumentStyle("rgba(0, 128, 0, 1)", "border-left-color", "Fail: Expected border-left-color is not applied on SilverRichLabel, when styled using CSS class");
                silverRichLabel.AssertCssDocumentStyle("rgba(51, 102, 255, 1)", "border-right-color", "Fail: Expected border-right-color is not applied on SilverRichLabel, when styled using CSS class");
                silverRichLabel.AssertCssDocumentStyle("rgba(0, 0, 0, 1)", "background-color", "Fail: Expected background-color is not applied on SilverRichLabel, when styled using CSS class");
            });
        }

        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This flow differs from the one in BasicTest, so the component IDs below are
                // looked up only on this flow's page.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "dd5cbf5f-0b62-11ea-97df-902b34399dbf");
                runFlowPage.WaitUntilSpinnerGone();

                //Independent Controls
                SilverRichLabel independentInitialHiddenControl = runFlowPage.GetComponentByID<SilverRichLabel>("350f28f9-bec8-43b1-a000-8dccb2b0391e");
                SilverRichLabel initialVisibleDisableControl = runFlowPage.GetComponentByID<SilverRichLabel>("91b35fff-6b5e-430b-96b7-80a777825927");
                SilverRichLabel initialVisibleControl = runFlowPage.GetComponentByID<SilverRichLabel>("39e53b0d-ccad-491c-82a3-53799e19a055");
                SilverRichLabel diableControl = runFlowPage.GetComponentByID<SilverRichLabel>("ec64999c-1456-4ad9-af54-c78a8674506b");
                SilverRichLabel visibleControl = runFlowPage.GetComponentByID<SilverRichLabel>("c017e353-627f-46c9-9b24-8903832caa2e");
                SilverRichLabel initialDisableControl = runFlowPage.GetComponentByID<SilverRichLabel>("ff159d4a-f4fc-4c93-b236-8957f2d1e922");
                SilverRichLabel enabledControl = runFlowPage.GetComponentByID<SilverRichLabel>("8e2dff9c-c53e-4e82-91cb-b9a82bf96697");

                // The first three labels are each checked for both visibility and enabled state;
                // the remaining four are each checked for one property only.
                FrameworkUnitTestAssertion.Assert(independentInitialHiddenControl.IsHiddenWithWait(),
                    "Fail: RichLabel control is visible, even after making it initially hidden.");
                FrameworkUnitTestAssertion.Assert(independentInitialHiddenControl.IsEnabledWithWait(),
                    "Fail: RichLabel control is disable, even after making it initially enable.");
                FrameworkUnitTestAssertion.Assert(initialVisibleDisableControl.IsVisibleWithWait(),
                    "Fail: RichLabel control is hidden, even after making it initially visible.");
                FrameworkUnitTestAssertion.Assert(initialVisibleDisableControl.IsDisabledWithWait(),
                    "Fail: RichLabel control is enable, even after making it initially disable.");
                FrameworkUnitTestAssertion.Assert(initialVisibleControl.IsHiddenWithWait(),
                    "Fail: RichLabel control is visible, even after making it initially hidden.");
                FrameworkUnitTestAssertion.Assert(initialVisibleControl.IsDisabledWithWait(),
                    "Fail: RichLabel control is enable, even after making it initially disable.");
                // Per their messages, these last four are driven by a value passed to a visibility
                // or enable/disable dataname: false should give hidden or disabled, and true
                // visible or enabled.
                FrameworkUnitTestAssertion.Assert(diableControl.IsHiddenWithWait(),
                    "Fail: RichLabel control is visible, even after passing value as false to its visibility dataname.");
                FrameworkUnitTestAssertion.Assert(visibleControl.IsDisabledWithWait(),
                    "Fail: RichLabel control is enable, even after passing value as false to its enable/disable dataname.");
                FrameworkUnitTestAssertion.Assert(initialDisableControl.IsVisibleWithWait(),
                    "Fail: RichLabel control is hidden, even after passing value as true to its visibility dataname.");
                FrameworkUnitTestAssertion.Assert(enabledControl.IsEnabledWithWait(),
                    "Fail: RichLabel control is disabled, even after passing value as true to its enable/disable dataname.");
            });
        }
    }
}
