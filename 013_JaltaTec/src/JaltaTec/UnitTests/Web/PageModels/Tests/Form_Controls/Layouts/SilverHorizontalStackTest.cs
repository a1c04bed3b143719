/*
 * Drives a browser through several test forms and checks how a horizontal stack layout sizes its
 * cells, applies visibility and enable rules, shows validation raised by its children, and renders
 * display attributes such as colours, borders, background images and margins. Each test opens its
 * own form inside WebTestRunner.RunTest through RunFlow and gets back a BasePage. It then looks up
 * controls by fixed component IDs on that page, confirms they loaded, and asserts on their
 * measured or computed state. RunFlow and ValidationProvider are virtual, so a derived fixture can
 * change how forms open and which validation provider inspects a control. No state is kept on the
 * fixture between tests.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Welnotec.Components;
using System;
using OpenQA.Selenium.Remote;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverImageButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverImageButton;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// Silver horizontal stack layout controller unit test.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
    [TestFixture]
    public class SilverHorizontalStackTest : BaseUnitTest
    {
        /// <summary>
        /// runs this form : https://localhost/Functions/UnitTests/Silvercore/UnitTests/SilverHorizontalStackLayoutTest
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="id">function id</param>
        /// <returns></returns>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id) => new RunFlowPage(driver, id);
        /// <summary>
        /// A factory that builds a ValidationProvider from the parameters a control produces
        /// through InitializeValidationParam. Each read of the property returns a new lambda, so
        /// every control given a provider in CustomValidationStyleTest gets its own instance. A
        /// subclass can override the property to swap in a different IValidationProvider without
        /// changing the tests.
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider { get => (validationParam) => new
                      ValidationProvider(validationParam); }

        /// <summary>
        /// Checks cell widths, remaining space and horizontal scroll bars on several horizontal
        /// stacks that are set up in different sizing modes on one form. It also checks how child
        /// controls size themselves inside those cells. All the stacks and buttons are looked up
        /// and checked for IsLoaded first; the layout assertions follow, grouped per stack.
        /// </summary>
        [Test]
        public void CellsSizeTest()
        {
            // WebTestRunner.RunTest supplies the RemoteWebDriver that this lambda passes to
            // RunFlow, so all browser work in the test happens inside this callback.
            WebTestRunner.RunTest((driver) =>
            {
                // RunFlow opens the form with this ID and returns the page object, and every later
                // GetComponentByID call in this test goes through it.
                BasePage basePage = RunFlow(driver, "eb7ec5e7-17f3-11e9-b153-e0d55e9239a6");

                //Get all the layouts to test.
                SilverHorizontalStack horizontalStackAsScroll = basePage.GetComponentByID<SilverHorizontalStack>("91d4ebaa-4cc7-4c82-b92d-8fcd268c6d0e");
                // Each stack is checked for IsLoaded right after its lookup, so a control that did
                // not render is reported under its own message before any width or scroll bar is
                // read from it.
                FrameworkUnitTestAssertion.Assert(horizontalStackAsScroll.IsLoaded, "Fail: horizontalStackAsScrollWithExactSize is not loaded on the form");

                // This stack and the next are laid out in the same mode as the first. They differ
                // in whether their cells overflow into a scroll bar or leave unused space, as the
                // assertions further down show.
                SilverHorizontalStack horizontalStackAsScrollWithScrollBar = basePage.GetComponentByID<SilverHorizontalStack>("0de16ea3-9ec1-4314-8c7b-bf97314bcabd");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsScrollWithScrollBar.IsLoaded, "Fail: horizontalStackAsScrollWithScrollBar is not loaded on the form");

                SilverHorizontalStack horizontalStackAsScrollWithReamaningSpaces = basePage.GetComponentByID<SilverHorizontalStack>("73d4147a-6c25-4b56-a035-0cac7669fc90");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsScrollWithReamaningSpaces.IsLoaded, "Fail: horizontalStackAsScrollWithReamaningSpaces is not loaded on the form");

                // The following three stacks use the fit-children-then-expand mode. Their cell
                // widths are asserted later without remaining-space checks, and only the scroll
                // bar variant expects a horizontal scroll bar.
                SilverHorizontalStack horizontalStackAsFitChildrenThenExpandWithLessControlSize = basePage.GetComponentByID<SilverHorizontalStack>("a01d849d-2849-4053-b2f0-39dc673e5981");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrenThenExpandWithLessControlSize.IsLoaded, "Fail: horizontalStackAsFitChildrenThenExpandWithLessControlSize is not loaded on the form");

                SilverHorizontalStack horizontalStackAsFitChildrenThenExpandWithScrollBar = basePage.GetComponentByID<SilverHorizontalStack>("a8c9429a-25ba-4e73-9c2b-14603bc4dc79");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrenThenExpandWithScrollBar.IsLoaded, "Fail: horizontalStackAsFitChildrenThenExpandWithScrollBar is not loaded on the form");

                SilverHorizontalStack horizontalStackAsFitChildrenThenExpandWithMaxHeight = basePage.GetComponentByID<SilverHorizontalStack>("ef7b6fc2-f4de-4df9-8fb6-6f66bc99d130");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrenThenExpandWithMaxHeight.IsLoaded, "Fail: horizontalStackAsFitChildrenThenExpandWithMaxHeight is not loaded on the form");

                // These three stacks use the fit-children mode with children whose sizes fill the
                // stack exactly, leave space over, or need more space than the stack has.
                SilverHorizontalStack horizontalStackAsFitChildrenWithExactSize = basePage.GetComponentByID<SilverHorizontalStack>("c75fe63a-abb0-4229-84bf-a7a516216c03");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrenWithExactSize.IsLoaded, "Fail: horizontalStackAsFitChildrenWithExactSize is not loaded on the form");

                SilverHorizontalStack horizontalStackAsFitChildrenWithExtraaSpaces = basePage.GetComponentByID<SilverHorizontalStack>("b6fa6716-d1e3-4368-973d-49da6363cfd1");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrenWithExtraaSpaces.IsLoaded, "Fail: horizontalStackAsFitChildrenWithExtraaSpaces is not loaded on the form");

                SilverHorizontalStack horizontalStackAsFitChildrenWithLessSpaces = basePage.GetComponentByID<SilverHorizontalStack>("861c5cb1-fbe5-444d-890d-d6d95e6344ac");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrenWithLessSpaces.IsLoaded, "Fail: horizontalStackAsFitChildrenWithLessSpaces is not loaded on the form");

                //Button on horizontalStackAsFitChildrenThenExpand
                SilverButton buttonOnhorizontalStackAsFitChildrenThenExpand = basePage.GetComponentByID<SilverButton>("311ecf31-c29d-4857-8492-c9d9b8d37485");
                // This button sits in a fit-children-then-expand stack; later its rendered size is
                // compared with the cell width to show it keeps its own size.
                FrameworkUnitTestAssertion.Assert(buttonOnhorizontalStackAsFitChildrenThenExpand.IsLoaded, "Fail: buttonOnhorizontalStackAsFitChildrenThenExpand is not loaded on the form");

                //image Button on horizontalStackAsFitChildrenThenExpand with max width
                SilverImageButton imageButtonOnhorizontalStackAsFitChildrenThenExpand = basePage.GetComponentByID<SilverImageButton>("20a1eef0-a427-4a83-b517-af44e8c1b204");
                // This image button is the one whose width is later expected to follow the full
                // cell width of 67.
                FrameworkUnitTestAssertion.Assert(imageButtonOnhorizontalStackAsFitChildrenThenExpand.IsLoaded, "Fail: imageButtonOnhorizontalStackAsFitChildrenThenExpand is not loaded on the form");

                //horizontalStackAsScroll
                FrameworkUnitTestAssertion.Assert(!horizontalStackAsScroll.HasHorizontalScrollBar(), "Fail : Expected no scroll bar on horizontalStackAsScrollWithExactSize, but scrollbar displayed.");
                // Four cells of 50 add up to 200 with zero remaining space and no scroll bar, so
                // in this case the cells fill the stack exactly.
                horizontalStackAsScroll.AssertRemainingSpaces(0, "Fail : horizontalStackAsScrollWithExactSize has some remaining spaces.");
                // AssertCellsWidth takes one expected width per cell; here there are four cells of
                // 50 each.
                horizontalStackAsScroll.AssertCellsWidth(new int[] { 50, 50, 50, 50 }, "Fail: Cell's width of horizontalStackAsScrollWithExactSize is not matching.");

                //horizontalStackAsScrollWithReamaningSpaces
                FrameworkUnitTestAssertion.Assert(!horizontalStackAsScrollWithReamaningSpaces.HasHorizontalScrollBar(), "Fail : Expected no scroll bar on horizontalStackAsScrollWithReamaningSpaces, but scrollbar displayed.");
                // Three cells of 50 use 150, and AssertRemainingSpaces expects 50 left over. That
                // gives the same total of 200 as the four 50-wide cells of the first stack, and
                // still no scroll bar is expected.
                horizontalStackAsScrollWithReamaningSpaces.AssertRemainingSpaces(50, "Fail : horizontalStackAsScrollWithReamaningSpaces has some remaining spaces.");
                // The cell count is three here, not four, which is why space remains unused in
                // this stack.
                horizontalStackAsScrollWithReamaningSpaces.AssertCellsWidth(new int[] { 50, 50, 50 }, "Fail: Cell's width of horizontalStackAsScrollWithReamaningSpaces is not matching.");

                //previousButton width Dependes on cell width
                SilverPreviousButton previousButton = basePage.GetComponentByID<SilverPreviousButton>("b502b1d4-f4e6-4873-a1b9-3e6de67141b1");
                // This previous button lives in the first stack, so its width can be compared with
                // that stack's cell width of 50.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: previousButton is not loaded on the form");
                // The button is expected to render exactly 50 wide, the same as its cell, so in
                // this layout a child takes the width of its cell.
                FrameworkUnitTestAssertion.Assert(previousButton.Size.Width == 50, $"Fail : Previous button on horizontalStackAsScroll does not render in width same as cell width, horizontalStackAsScroll's cell width '50' and controls's width '{previousButton.Size.Width}'.");

                //horizontalStackAsScrollWithScrollBar
                FrameworkUnitTestAssertion.Assert(horizontalStackAsScrollWithScrollBar.HasHorizontalScrollBar(), "Fail : Expected scroll bar on horizontalStackAsScrollWithScrollBar, but no scrollbar displayed.");
                // A scroll bar is expected here while remaining space is still zero. The four
                // cells of 60 add up to 240, which overflows rather than shrinking the cells.
                horizontalStackAsScrollWithScrollBar.AssertRemainingSpaces(0, "Fail : horizontalStackAsScrollWithScrollBar has some remaining spaces.");
                horizontalStackAsScrollWithScrollBar.AssertCellsWidth(new int[] { 60, 60, 60, 60 }, "Fail: Cell's width of horizontalStackAsScrollWithScrollBar is not matching.");

                //horizontalStackAsFitChildrenThenExpandWithLessControlSize
                FrameworkUnitTestAssertion.Assert(!horizontalStackAsFitChildrenThenExpandWithLessControlSize.HasHorizontalScrollBar(), "Fail : Expected no scroll bar on horizontalStackAsFitChildrenThenExpandWithLessControlSize, but scrollbar displayed.");
                // Three cells of 67 add up to 201. No remaining-space assertion is made for this
                // mode; only the widths and the absence of a scroll bar are checked.
                horizontalStackAsFitChildrenThenExpandWithLessControlSize.AssertCellsWidth(new int[] { 67, 67, 67 }, "Fail: Cell's width of horizontalStackAsFitChildrenThenExpandWithLessControlSize is not matching.");
                // Although its cell is 67 wide, the button is expected to stay 50 wide. In this
                // mode a plain button keeps its given width instead of stretching to the cell.
                FrameworkUnitTestAssertion.Assert(buttonOnhorizontalStackAsFitChildrenThenExpand.Size.Width == 50, $"Fail : Button on horizontalStackAsFitChildren does not render in given width, Expected '50' and Getting '{buttonOnhorizontalStackAsFitChildrenThenExpand.Size.Width}'.");
                // The height is checked as well, at 120, so the button keeps its given size in
                // both directions.
                FrameworkUnitTestAssertion.Assert(buttonOnhorizontalStackAsFitChildrenThenExpand.Size.Height == 120, $"Fail : Button on horizontalStackAsFitChildren does not render in given height, Expected '120' and Getting '{buttonOnhorizontalStackAsFitChildrenThenExpand.Size.Height}'.");

                //horizontalStackAsFitChildrenThenExpandWithMaxHeight
                FrameworkUnitTestAssertion.Assert(!horizontalStackAsFitChildrenThenExpandWithMaxHeight.HasHorizontalScrollBar(), "Fail : Expected no scroll bar on horizontalStackAsFitChildrenThenExpandWithMaxHeight, but scrollbar displayed.");
                // The cell widths match the previous stack, so the difference under test lies in
                // how the child control is sized.
                horizontalStackAsFitChildrenThenExpandWithMaxHeight.AssertCellsWidth(new int[] { 67, 67, 67 }, "Fail: Cell's width of horizontalStackAsFitChildrenThenExpandWithMaxHeight is not matching.");
                // Unlike the plain button, the image button is expected to be 67 wide, the full
                // cell width, even though it has a max width set.
                FrameworkUnitTestAssertion.Assert(imageButtonOnhorizontalStackAsFitChildrenThenExpand.Size.Width == 67, $"Fail : image Button on horizontalStackAsFitChildren with max width does not render in given width, Expected '67' and Getting '{imageButtonOnhorizontalStackAsFitChildrenThenExpand.Size.Width}'.");

                //horizontalStackAsFitChildrenThenExpandWithScrollBar
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrenThenExpandWithScrollBar.HasHorizontalScrollBar(), "Fail : Expected scroll bar on horizontalStackAsFitChildrenThenExpandWithScrollBar, but no scrollbar displayed.");
                // This is the fit-children-then-expand case that overflows: four cells of 60, 240
                // in total, with a scroll bar expected.
                horizontalStackAsFitChildrenThenExpandWithScrollBar.AssertCellsWidth(new int[] { 60, 60, 60, 60 }, "Fail: Cell's width of horizontalStackAsFitChildrenThenExpandWithScrollBar is not matching.");

                //horizontalStackAsFitChildrenWithExactSize
                FrameworkUnitTestAssertion.Assert(!horizontalStackAsFitChildrenWithExactSize.HasHorizontalScrollBar(), "Fail : Expected no scroll bar on horizontalStackAsFitChildrenWithExactSize, but scrollbar displayed.");
                // In fit-children mode with exact sizes the result matches the first scroll-mode
                // stack: zero remaining space and four cells of 50.
                horizontalStackAsFitChildrenWithExactSize.AssertRemainingSpaces(0, "Fail : horizontalStackAsFitChildrenWithExactSize has some remaining spaces.");
                // The same widths as the exact-size scroll stack, so here the two modes give
                // identical cell sizes.
                horizontalStackAsFitChildrenWithExactSize.AssertCellsWidth(new int[] { 50, 50, 50, 50 }, "Fail: Cell's width of horizontalStackAsFitChildrenWithExactSize is not matching.");

                //horizontalStackAsFitChildrenWithExtraaSpaces
                FrameworkUnitTestAssertion.Assert(!horizontalStackAsFitChildrenWithExtraaSpaces.HasHorizontalScrollBar(), "Fail : Expected no scroll bar on horizontalStackAsFitChildrenWithExtraaSpaces, but scrollbar displayed.");
                // Remaining space is expected to be zero even though the children leave space
                // over, so in this mode the extra width goes into the cells.
                horizontalStackAsFitChildrenWithExtraaSpaces.AssertRemainingSpaces(0, "Fail : horizontalStackAsFitChildrenWithExtraaSpaces has some remaining spaces.");
                // The cells are 75, 75 and 50, which add up to 200. The extra space went to the
                // first two cells, while the third kept 50.
                horizontalStackAsFitChildrenWithExtraaSpaces.AssertCellsWidth(new int[] { 75, 75, 50 }, "Fail: Cell's width of horizontalStackAsFitChildrenWithExtraaSpaces is not matching.");

                //Close button width Dependes on cell width
                SilverCloseButton closeButton = basePage.GetComponentByID<SilverCloseButton>("cd4c9f3e-e080-4b01-a8f6-83941e7c4726");
                // The close button sits in one of the 75-wide cells, and its width is expected to
                // match that cell exactly.
                FrameworkUnitTestAssertion.Assert(closeButton.Size.Width == 75, $"Fail : Close button on horizontalStackAsFitChildren does not render in width same as cell width, horizontalStackAsFitChildren's cell width '75' and controls's width '{closeButton.Size.Width}'.");

                //horizontalStackAsFitChildrenWithLessSpaces
                FrameworkUnitTestAssertion.Assert(!horizontalStackAsFitChildrenWithLessSpaces.HasHorizontalScrollBar(), "Fail : Expected no scroll bar on horizontalStackAsFitChildrenWithExtraaSpaces, but scrollbar displayed.");
                // Where the children need more space than the stack has, no scroll bar and no
                // remaining space are expected.
                horizontalStackAsFitChildrenWithLessSpaces.AssertRemainingSpaces(0, "Fail : horizontalStackAsFitChildrenWithLessSpaces has some remaining spaces.");
                // The cells come out at four times 50, the same as the exact-size case, so here
                // the children are fitted to the stack instead of overflowing it.
                horizontalStackAsFitChildrenWithLessSpaces.AssertCellsWidth(new int[] { 50, 50, 50, 50 }, "Fail: Cell's width of horizontalStackAsFitChildrenWithLessSpaces is not matching.");
            });
        }

        /// <summary>
        /// Opens a form with one horizontal stack and checks its basic rendered properties: that it
        /// loaded, its size, and its help message.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This form ID differs from CellsSizeTest's, so each test works on its own form.
                BasePage basePage = RunFlow(driver, "55941b29-c990-11e9-97b9-902b34399dbf");

                // The stack is looked up by its component ID; the IsLoaded check that follows
                // guards the size reads.
                SilverHorizontalStack horizontalStack = basePage.GetComponentByID<SilverHorizontalStack>
                    ("f9d994af-ef30-4f92-929c-2ac6918fff7b");

                // Checking the load first means a stack that did not render is reported as such,
                // rather than as a wrong size.
                FrameworkUnitTestAssertion.Assert(horizontalStack.IsLoaded,
                    "Fail: Horizontal Stack is not loaded on form.");

                // The expected height of 150 and the expected width of 180 below are compared
                // exactly, with no tolerance for rounding.
                FrameworkUnitTestAssertion.Assert((horizontalStack.Size.Height == 150),
                     $"Fail: Horizontal stack layout is not loaded in given height. Given height '150', loaded in height '{horizontalStack.Size.Height}'");

                // The message includes the measured width, so a failure shows how far the render
                // was from 180.
                FrameworkUnitTestAssertion.Assert((horizontalStack.Size.Width == 180),
                    $"Fail: Horizontal stack layout is not loaded in given width. Given width '180', loaded in width '{horizontalStack.Size.Width}'");

                // The help message is compared with the shared WebTestConstants.HelpMessage, and
                // the strings must match exactly.
                FrameworkUnitTestAssertion.Assert(horizontalStack.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Help message does not matched on horizontal stack container. Expected '"+WebTestConstants.HelpMessage+"' and actual is '"+horizontalStack.HelpMessage+"'");
            });
        }

        /// <summary>
        /// Checks the stack's visibility and enable rules in two ways. First, rules on the same
        /// form react to text typed into two text boxes. Then, after a popup and two navigations,
        /// rules on a second form react to checkbox values set on a previous step. The steps depend
        /// on their order, because each click changes which form is showing.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This form holds the two driver text boxes, the stack whose state they control,
                // and the button that opens the popup.
                BasePage basePage = RunFlow(driver, "4e7db410-c992-11e9-97b9-902b34399dbf");

                //Enable visible TextBox  
                SilverTextBox visibleTextBox = basePage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                //Enable enable TextBox
                SilverTextBox disableTextBox = basePage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");

                // Both text boxes must be loaded before their Text is set later; otherwise the
                // rule triggers below would have nothing to act on.
                FrameworkUnitTestAssertion.Assert(visibleTextBox.IsLoaded, "Fail: visibleTextBox is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(disableTextBox.IsLoaded, "Fail: disableTextBox is not loaded on the form");

                //Get Hidden Horizontal Stack
                SilverHorizontalStack horizontalStack = basePage.GetComponentByID<SilverHorizontalStack>("8171287f-c7b1-4a6c-8ee9-533b8ee4b73e");
                //Get Popup Button
                SilverButton popupButton = basePage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                //check horizontalStack layout initially invisible
                FrameworkUnitTestAssertion.Assert(horizontalStack.IsHiddenWithWait(), "Fail: horizontalStack control is still visible when InitiallyVisible is set to false.");

                //check horizontalStack layout initially disabled
                FrameworkUnitTestAssertion.Assert(horizontalStack.IsDisabledWithWait(), "Fail: horizontalStack control is still enable when InitiallyEnable is set to false.");

                //make horizontalStack layout visible only if 'visible' text exist in Visible text box .
                visibleTextBox.Text = "visible";
                // The WithWait checks are used here because the rule runs after the text changes
                // and the stack's state may update some time later.
                FrameworkUnitTestAssertion.Assert(horizontalStack.IsVisibleWithWait(), "Fail: horizontalStack control is not visible, even after entering 'visible' text into visibleTextBox. ");

                //ensure horizontalStack is still not enable.
                FrameworkUnitTestAssertion.Assert(horizontalStack.IsDisabledWithWait(), "Fail: horizontalStack control get enabled after making horizontalStack visible.");

                //make horizontalStack layout enabled only if 'enable' text exist in Disable text box .
                disableTextBox.Text = "enable";
                // After this the stack is both visible and enabled. The two rules are checked one
                // after the other, so each change can be tied to its own text box.
                FrameworkUnitTestAssertion.Assert(horizontalStack.IsEnabledWithWait(), "Fail: horizontalStack control is not enable, even after entering 'enable' text into disableTextBox. ");

                // This click moves to another form, so no control found before it is used after
                // it.
                popupButton.Click();
                // Waiting for the spinner keeps the next lookups from running against the form
                // that is being replaced.
                basePage.WaitUntilSpinnerGone();

                //Get check visibility and enability rules.
                SilverHorizontalStack DisableHorizontalStack = basePage.GetComponentByID<SilverHorizontalStack>("6d598f5a-3f28-46fd-a890-9bd14ecb0e2a");
                // These two stacks are on the form that the popup button opened. They start hidden
                // and disabled, set up through InitiallyVisible and InitiallyEnable.
                SilverHorizontalStack HiddenHorizontalStack = basePage.GetComponentByID<SilverHorizontalStack>("bc684dd6-58b5-4b20-9ba8-94e2998216fc");

                // This previous button goes back to the step that holds the checkboxes driving the
                // two stacks.
                SilverPreviousButton pervioteVisibilityButton = basePage.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                // Their starting state is checked before any checkbox is set, so the later visible
                // and enabled results can only come from the checkbox values.
                FrameworkUnitTestAssertion.Assert(HiddenHorizontalStack.IsHiddenWithWait(), "Fail: HiddenHorizontalStack control is still visible when InitiallyVisible is set to false.");
                // Disabled is checked with a wait, like the hidden check, because the form may
                // still be settling after the spinner is gone.
                FrameworkUnitTestAssertion.Assert(DisableHorizontalStack.IsDisabledWithWait(), "Fail: DisableHorizontalStack control is still enabled when InitiallyEnable is set to false.");

                // Going back to the earlier step is what brings the checkboxes onto the page; the
                // spinner wait that follows lets them render before they are looked up.
                pervioteVisibilityButton.Click();
                // Without this wait the checkbox lookups could run before the previous step has
                // rendered.
                basePage.WaitUntilSpinnerGone();

                //Get  popup enable and visible silverCheckBox
                SilverCheckBox visibleSilverCheckBox = basePage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                // The two checkboxes feed the rules on the next form, one for visibility and one
                // for enabling.
                SilverCheckBox enableSilverCheckBox = basePage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");

                // Get next button
                SilverButton nextVisibilityButton = basePage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // Both checkboxes are checked for IsLoaded before their values are written.
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                // Both values are set to true before the next click, so the next form gets both
                // inputs at once.
                visibleSilverCheckBox.Value = true;
                enableSilverCheckBox.Value = true;
               
                // nextVisibilityButton is looked up by the same component ID as popupButton, after
                // the navigation above, and clicking it moves forward to the form with the two
                // stacks.
                nextVisibilityButton.Click();
                // As after each click, the test waits for the spinner to go before any lookup.
                basePage.WaitUntilSpinnerGone();

                //Get banded visible and enable combo container
                DisableHorizontalStack = basePage.GetComponentByID<SilverHorizontalStack>("6d598f5a-3f28-46fd-a890-9bd14ecb0e2a");
                // Both stacks are looked up again after the round trip instead of reusing the
                // objects found before leaving the form.
                HiddenHorizontalStack = basePage.GetComponentByID<SilverHorizontalStack>("bc684dd6-58b5-4b20-9ba8-94e2998216fc");

                // With both checkboxes set to true, the stack that started hidden is now expected
                // to be visible.
                FrameworkUnitTestAssertion.Assert(HiddenHorizontalStack.IsVisibleWithWait(), "Fail: HiddenHorizontalStack control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                // The stack that started disabled is likewise expected to be enabled. Together
                // these show that values from the earlier form reach the rules here.
                FrameworkUnitTestAssertion.Assert(DisableHorizontalStack.IsEnabledWithWait(), "Fail: DisableHorizontalStack control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        /// <summary>
        /// Checks that validation raised when an event button is clicked shows on the enclosing
        /// horizontal stack, and not on the text box or the button. It also checks that the
        /// validation goes away once the text box holds "admin". A fatal case and a warning case
        /// run one after the other, each with its own stack, text box and event button.
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Each control used below gets a Validation from the ValidationProvider factory,
                // built from that control's own InitializeValidationParam, before any validation
                // state is read.
                BasePage basePage = RunFlow(driver, "1aad41e7-c991-11e9-97b9-902b34399dbf");

                //Get Fatal horizontal stack
                SilverHorizontalStack horizontalStackWithFatalValidation = basePage.GetComponentByID<SilverHorizontalStack>
                   ("2d15dba5-ff47-4327-ad03-0b5ab70e8b18");
                // IsLoaded is asserted before the provider is attached, because
                // InitializeValidationParam is called on the control that was found.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithFatalValidation.IsLoaded, "Fail: horizontalStackWithFatalValidation is not loaded on the form");
                // The stack needs its own provider, since the validation queries later in this
                // test are made on it.
                horizontalStackWithFatalValidation.Validation = ValidationProvider.Invoke(horizontalStackWithFatalValidation.InitializeValidationParam());
                // This Name is passed as the third argument of HasValidationWithMessage below, so
                // the message check and this value must stay the same.
                horizontalStackWithFatalValidation.Name = "Horizontal Stack Fatal";

                //Get Warning horizontal stack
                SilverHorizontalStack horizontalStackWithWarningValidation = basePage.GetComponentByID<SilverHorizontalStack>
                   ("4ef32d6c-be24-4aa0-b926-08f957e3cf4e");
                // The warning stack is set up the same way as the fatal one, with its own provider
                // and name.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithWarningValidation.IsLoaded, "Fail: horizontalStackWithWarningValidation is not loaded on the form");
                // The provider is again built from this stack's own parameters; it is not shared
                // with the fatal stack.
                horizontalStackWithWarningValidation.Validation = ValidationProvider.Invoke(horizontalStackWithWarningValidation.InitializeValidationParam());
                // The name given here is the one the warning message check uses later.
                horizontalStackWithWarningValidation.Name = "Horizontal Stack Warning";

                //Get Fatal TextBox  
                SilverTextBox fatalTextBox = basePage.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                // The text box gets a provider so that HasValidations can later confirm that no
                // validation appears on it.
                FrameworkUnitTestAssertion.Assert(fatalTextBox.IsLoaded, "Fail: fatalTextBox is not loaded on the form");
                // Without this provider, the later check that the text box shows no validation
                // would have nothing to query.
                fatalTextBox.Validation = ValidationProvider.Invoke(fatalTextBox.InitializeValidationParam());

                //Get Warning TextBox
                SilverTextBox WarningTextBox = basePage.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                // The warning text box gets its own provider, in the same way as the fatal one.
                FrameworkUnitTestAssertion.Assert(WarningTextBox.IsLoaded, "Fail: WarningTextBox is not loaded on the form");
                // The text box's validation state is read after the warning event button is
                // clicked.
                WarningTextBox.Validation = ValidationProvider.Invoke(WarningTextBox.InitializeValidationParam());

                //Get Fatal event button
                SilverEventButton fatalEventButton = basePage.GetComponentByID<SilverEventButton>("f9208b39-2a57-4fb8-ab45-bf5cd0828b56");
                // The event button also gets a provider, because the test asserts that the button
                // itself shows no validation.
                FrameworkUnitTestAssertion.Assert(fatalEventButton.IsLoaded, "Fail: fatalEventButton is not loaded on the form");
                // The click that triggers the fatal rule is made on this button.
                fatalEventButton.Validation = ValidationProvider.Invoke(fatalEventButton.InitializeValidationParam());

                //Get warning event button
                SilverEventButton WarningEventButton = basePage.GetComponentByID<SilverEventButton>("4769cee2-f6fc-4a9a-8997-f9bee06914c2");
                // The warning event button is set up the same way as the fatal one.
                FrameworkUnitTestAssertion.Assert(WarningEventButton.IsLoaded, "Fail: WarningEventButton is not loaded on the form");
                // This provider is read after the warning click, to check that the button shows no
                // validation.
                WarningEventButton.Validation = ValidationProvider.Invoke(WarningEventButton.InitializeValidationParam());

                //Ensure there is no validation before performing any action.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithFatalValidation.HasNoValidations(), "Fail: On load, expected no validation on horizontalStack layout.");

                //Click on event button.
                fatalEventButton.Click();

                //Ensure it has validation
                FrameworkUnitTestAssertion.Assert(horizontalStackWithFatalValidation.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", null, horizontalStackWithFatalValidation.Name), "Fail: horizontalStack layout does not has expected validation message.");

                //Ensure textBox and event button do not have any validation.
                FrameworkUnitTestAssertion.Assert(!fatalTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on TextBox, but validation is shown.");
                // Together with the text box check above, this confirms the fatal message is shown
                // only on the stack, even though the text box and button both have providers.
                FrameworkUnitTestAssertion.Assert(!fatalEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                // Once the text box holds "admin", the rule's condition is met.
                fatalTextBox.Text = "admin";
                // The rule is checked again only on this click; setting the text alone is not
                // expected to clear the message.
                fatalEventButton.Click();

                // WaitUntilAllValidationsGone waits for the message to go away. Its result is
                // asserted, so a validation that stays on the stack fails the test.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithFatalValidation.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into TextBox and clicking on event button, validation is still displayed on horizontalStack layout.");

                //Ensure there is no validation before performing any action
                FrameworkUnitTestAssertion.Assert(horizontalStackWithWarningValidation.HasNoValidations(), "Fail: On load, expected no validation on horizontalStack layout.");

                //Click on Warning event button.
                WarningEventButton.Click();

                //Ensure it has validation
                FrameworkUnitTestAssertion.Assert(horizontalStackWithWarningValidation.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", null, horizontalStackWithWarningValidation.Name), "Fail: horizontalStack layout does not has expected validation message.");

                //Ensure textBox and event button do not have any validation.
                FrameworkUnitTestAssertion.Assert(!WarningTextBox.HasValidations(), "Fail: After clicking on event button, expected no validation on teTextBoxxtbox, but validation is shown.");
                // As in the fatal case, the warning message is expected only on the stack.
                FrameworkUnitTestAssertion.Assert(!WarningEventButton.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                // Entering "admin" again meets the rule's condition, this time for the warning
                // rule.
                WarningTextBox.Text = "admin";
                // The warning rule is rechecked on this click.
                WarningEventButton.Click();
                // The warning validation is expected to clear from the stack in the same way the
                // fatal one did.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithWarningValidation.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into TextBox and clicking on event button, validation is still displayed on horizontalStack layout.");
            });
        }

        /// <summary>
        /// Checks display attributes on stacks from one form: a CSS class, border and corner
        /// radius, transparent and coloured backgrounds, background image alignment and stretch,
        /// and inner and outer margins for three sizing modes. All controls are looked up and
        /// checked for IsLoaded first, then each attribute is asserted.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Every stack in this test is on this one form, each with a single display setting
                // to check.
                BasePage basePage = RunFlow(driver, "68970b92-c993-11e9-97b9-902b34399dbf");

                //Get Horizontal Stack with css style.
                SilverHorizontalStack horizontalStackWithCSSStyle = basePage.GetComponentByID<SilverHorizontalStack>("ad0f776b-8939-4094-b6bf-d7984ee22e68");
                // Loading is checked for each stack before any of its styles are read.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithCSSStyle.IsLoaded, "Fail: horizontalStackWithCSSStyle is not loaded on the form");

                //Get Horizontal Stack with border and corner radius
                SilverHorizontalStack horizontalStackWithBorderAndCornerRadius = basePage.GetComponentByID<SilverHorizontalStack>("e48ec98b-6a25-41b0-a5e5-c2be755dd8b5");
                // This stack's border width, colour and radius are checked against the values set
                // on it.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithBorderAndCornerRadius.IsLoaded, "Fail: horizontalStackWithBorderAndCornerRadius is not loaded on the form");

                //Get Horizontal Stack with transparent background
                SilverHorizontalStack horizontalStackWithTransparentBackground = basePage.GetComponentByID<SilverHorizontalStack>("f00d649c-fd68-418f-be37-54d7d3996634");
                // The transparent background is later compared with white at zero alpha.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithTransparentBackground.IsLoaded, "Fail: horizontalStackWithTransparentBackground is not loaded on the form");

                //Get Horizontal Stack with color background
                SilverHorizontalStack horizontalStackWithColorBackground = basePage.GetComponentByID<SilverHorizontalStack>("4390e99c-463c-4084-8de1-05556218862f");
                // The coloured background is later compared with yellow at full opacity.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithColorBackground.IsLoaded, "Fail: horizontalStackWithColorBackground is not loaded on the form");

                //Get Horizontal Stack with image background center and bottom
                SilverHorizontalStack horizontalStackWithImageBackgroundCenterAndBottom = basePage.GetComponentByID<SilverHorizontalStack>("36cd072b-c948-410f-a704-40529253eabd");
                // The next three stacks each set a different horizontal and vertical alignment for
                // the background image, and both axes are asserted for each.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithImageBackgroundCenterAndBottom.IsLoaded, "Fail: horizontalStackWithImageBackgroundCenterAndBottom is not loaded on the form");

                //Get Horizontal Stack with image background left and center
                SilverHorizontalStack horizontalStackWithImageBackgroundLeftAndCenter = basePage.GetComponentByID<SilverHorizontalStack>("f40b73e0-ffa5-4b00-9bd0-3f8bde44862a");
                FrameworkUnitTestAssertion.Assert(horizontalStackWithImageBackgroundLeftAndCenter.IsLoaded, "Fail: horizontalStackWithImageBackgroundLeftAndCenter is not loaded on the form");

                //Get Horizontal Stack with image background right and top
                SilverHorizontalStack horizontalStackWithImageBackgroundRightAndTop = basePage.GetComponentByID<SilverHorizontalStack>("3fa4a0ff-5813-4d0c-981b-6c063eb9be1d");
                FrameworkUnitTestAssertion.Assert(horizontalStackWithImageBackgroundRightAndTop.IsLoaded, "Fail: horizontalStackWithImageBackgroundRightAndTop is not loaded on the form");

                //Get Horizontal Stack with stretch image background
                SilverHorizontalStack horizontalStackWithStretchImageBackground = basePage.GetComponentByID<SilverHorizontalStack>("6496b165-787c-4a7d-8537-5ad8ec1bbc88");
                // This stack is checked only for whether its background image is stretched.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithStretchImageBackground.IsLoaded, "Fail: horizontalStackWithStretchImageBackground is not loaded on the form");

                //Get Horizontal Stack with inner margin
                SilverHorizontalStack horizontalStackAsScrollWithInnerMargin = basePage.GetComponentByID<SilverHorizontalStack>("7739cdae-5bee-4dce-98f2-6798cfde4ead");
                // Inner and outer margins are checked for three sizing modes: scroll, expand
                // children then scroll, and fit children.
                FrameworkUnitTestAssertion.Assert(horizontalStackAsScrollWithInnerMargin.IsLoaded, "Fail: horizontalStackAsScrollWithInnerMargin is not loaded on the form");

                //Get Horizontal Stack with inner margin
                SilverHorizontalStack horizontalStackAsExpandChildrenThenScrollWithInnerMargin = basePage.GetComponentByID<SilverHorizontalStack>("a74aac7c-36d8-4f3d-9700-49811343ccd7");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsExpandChildrenThenScrollWithInnerMargin.IsLoaded, "Fail: horizontalStackAsExpandChildrenThenScrollWithInnerMargin is not loaded on the form");

                //Get Horizontal Stack with inner margin
                SilverHorizontalStack horizontalStackAsFitChildrernWithInnerMargin = basePage.GetComponentByID<SilverHorizontalStack>("71cd4d24-eb43-463f-8d32-8e037347a29a");
                // This stack's inner margin is later expected to be 20.
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrernWithInnerMargin.IsLoaded, "Fail: horizontalStackAsFitChildrernWithInnerMargin is not loaded on the form");

                //Get Horizontal Stack with outer margin
                SilverHorizontalStack horizontalStackAsScrollWithOuterMargin = basePage.GetComponentByID<SilverHorizontalStack>("e9675776-cecb-4106-a869-906f22f3ada1");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsScrollWithOuterMargin.IsLoaded, "Fail: horizontalStackAsScrollWithOuterMargin is not loaded on the form");

                //Get Horizontal Stack with outer margin
                SilverHorizontalStack horizontalStackAsExpandChildrenThenScrollWithOuterMargin = basePage.GetComponentByID<SilverHorizontalStack>("737d5fb4-f4b3-49ba-a7d2-fedd549e15da");
                FrameworkUnitTestAssertion.Assert(horizontalStackAsExpandChildrenThenScrollWithOuterMargin.IsLoaded, "Fail: horizontalStackAsExpandChildrenThenScrollWithOuterMargin is not loaded on the form");

                //Get Horizontal Stack with outer margin
                SilverHorizontalStack horizontalStackAsFitChildrernWithIOuterMargin = basePage.GetComponentByID<SilverHorizontalStack>("450da544-f622-44f0-ab3a-84e055d6c199");
                // Outer margins of 10, 15 and 20 are asserted for these three stacks.
                FrameworkUnitTestAssertion.Assert(horizontalStackAsFitChildrernWithIOuterMargin.IsLoaded, "Fail: horizontalStackAsFitChildrernWithIOuterMargin is not loaded on the form");

                //Assert all the css styles.
                horizontalStackWithCSSStyle.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: Expected background-color is not applied on horizontalStack layout via CSS class.");
                // The CSS class is checked through several properties, so the background alone
                // does not prove the class was applied.
                horizontalStackWithCSSStyle.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on horizontalStack layout via CSS class.");
                // The expected colour string is compared as given, so its exact form has to match
                // what AssertCssStyle reads.
                horizontalStackWithCSSStyle.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on horizontalStack layout via CSS class.");
                // The class sets a border width of 2px; the next stack gets the same width through
                // its own border setting.
                horizontalStackWithCSSStyle.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on horizontalStack layout via CSS class.");

                //Assert the horizontal stack with border and corner radius
                horizontalStackWithBorderAndCornerRadius.AssertCssStyle("border-width", "2px", "Fail: Given border width is not applied on horizontalStack layout.");
                // The border colour is compared as an rgba string.
                horizontalStackWithBorderAndCornerRadius.AssertCssStyle("border-color", "rgba(152, 186, 255, 255)", "Fail: Given border color is not applied on horizontalStack layout.");
                // The corner radius is expected as 20px.
                horizontalStackWithBorderAndCornerRadius.AssertCssStyle("border-radius", "20px", "Fail: Given corner radius is not applied on horizontalStack layout.");

                //Assert the horizontal stack with transparent background
                horizontalStackWithTransparentBackground.AssertCssStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Expected transparent background is not applied on horizontalStack layout.");

                //Assert if horizontal stack has given background color.
                horizontalStackWithColorBackground.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background color is not applied on horizontalStack layout.");

                //Assert if horizontal stack is horizontal aligned correctly or not.
                horizontalStackWithImageBackgroundCenterAndBottom.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, "Fail: Given background image is not horizontally aligned to given alignment.");
                // Background image alignment is checked on both axes, using LabelAlignment for
                // horizontal and LabelVerticalAlignment for vertical.
                horizontalStackWithImageBackgroundCenterAndBottom.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom, "Fail: Given background image is not horizontally aligned to given alignment.");

                // This stack aligns its image left and middle.
                horizontalStackWithImageBackgroundLeftAndCenter.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left, "Fail: Given background image is not horizontally aligned to given alignment.");
                // The vertical alignment here is Middle, which differs from the Bottom and Top
                // used by the other two stacks.
                horizontalStackWithImageBackgroundLeftAndCenter.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not horizontally aligned to given alignment.");

                // This stack aligns its image right and top, so across the three stacks each
                // horizontal alignment value is covered once.
                horizontalStackWithImageBackgroundRightAndTop.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image is not horizontally aligned to given alignment.");
                // Top completes the set of three vertical alignments.
                horizontalStackWithImageBackgroundRightAndTop.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image is not horizontally aligned to given alignment.");

                //Assert if horizontal stack has stretched background image.
                FrameworkUnitTestAssertion.Assert(horizontalStackWithStretchImageBackground.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");

                //Assert all the margins.
                horizontalStackAsScrollWithInnerMargin.AssertInnerMargin (10, 0);
                // AssertInnerMargin takes two numbers, and all three calls pass 0 as the second
                // one; the first is 10, 4 and 20 for the three modes.
                horizontalStackAsExpandChildrenThenScrollWithInnerMargin.AssertInnerMargin (4, 0);
                // The fit-children stack gets the largest expected inner margin, 20.
                horizontalStackAsFitChildrernWithInnerMargin.AssertInnerMargin (20, 0);
                // AssertOuterMargin takes a single value, with 10, 15 and 20 used for the three
                // modes.
                horizontalStackAsScrollWithOuterMargin.AssertOuterMargin(10);
                // The expand-then-scroll stack is expected to have an outer margin of 15.
                horizontalStackAsExpandChildrenThenScrollWithOuterMargin.AssertOuterMargin(15);
                // The fit-children stack is expected to have an outer margin of 20.
                horizontalStackAsFitChildrernWithIOuterMargin.AssertOuterMargin(20);
            });
        }
    }
}
