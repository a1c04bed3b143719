/*
 * Runs browser tests of a vertical stack layout control. Each of the five tests passes a lambda to
 * WebTestRunner.RunTest, which hands it a RemoteWebDriver. The lambda opens a form through RunFlow
 * with a flow ID, finds components by ID on the returned page, and asserts on their size, scroll
 * bars, visibility, enabled state, validation messages or CSS. RunFlow and ValidationProvider are
 * virtual hooks, so a derived fixture can swap the page type or validation provider and reuse
 * every test body. Components are looked up only once their page is showing, and after each
 * navigation the tests fetch new references by ID instead of reusing earlier ones.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using Welnotec.Components;
using TorveNor.Design.Properties;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverTextArea = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextArea;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;
using UserDefined = JaltaTec.UnitTests.Web.PageModels.Controls.UserControls.UserDefined;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
	/// <summary>
	/// The FrameworkUnitTestCategory attribute tags the fixture with a category and a subcategory
	/// string. TestFixture lets NUnit discover the [Test] methods below.
	/// </summary>
	[FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
	[TestFixture]
	public class SilverVerticalStackTest : BaseUnitTest
	{
		/// <summary>
		/// Every test opens its form through this one factory, so an override that returns a
		/// different BasePage changes how all five tests load their forms. The id argument is the
		/// flow identifier that selects which form is opened.
		/// </summary>
		protected virtual BasePage RunFlow(RemoteWebDriver driver, string id) => new RunFlowPage(driver, id);

		/// <summary>
		/// Each read of this property builds a new delegate that wraps its ValidationParameters
		/// argument in a ValidationProvider. CustomValidationStyleTest calls it once per component,
		/// so every component gets its own provider instance. A derived fixture can override the
		/// property to plug in another IValidationProvider.
		/// </summary>
		protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider { get => new Func<ValidationParameters, IValidationProvider>(validationParam => new ValidationProvider(validationParam)); }

		/// <summary>
		/// Checks how a vertical stack sizes its cells under different sizing modes: scroll,
		/// fit-children-then-expand, and fit-children. For each mode it looks at scroll-bar
		/// presence, leftover space and per-cell heights.
		/// </summary>
		[Test]
		public void CellsSizeTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// All the stacks and buttons in this test live on the same form, so they are all
				// looked up once from this single page before any assertion runs.
				var page = this.RunFlow(driver, "9aa02ccf-17e6-11e9-b153-e0d55e9239a6");
				var verticalStackAsScroll = page.GetComponentByID<SilverVerticalStack>("102dd05e-506d-4dcc-8671-7db112453863");
				var verticalStackAsScrollWithScrollBar = page.GetComponentByID<SilverVerticalStack>("bf39dc4f-f249-4755-85a2-6bf4307f0fe4");
				var verticalStackAsScrollWithReamaningSpaces = page.GetComponentByID<SilverVerticalStack>("20bb0277-493e-4849-ab75-32ae0a3d637a");
				var verticalStackAsFitChildrenThenExpandWithLessControlSize = page.GetComponentByID<SilverVerticalStack>("d4eecf9a-a27c-49de-8278-e35dfe698154");
				var verticalStackAsFitChildrenThenExpandWithScrollBar = page.GetComponentByID<SilverVerticalStack>("6bb06a55-bab0-43aa-b79c-f5a53bdec4cb");
				var verticalStackAsFitChildrenThenExpandWithMaxHeight = page.GetComponentByID<SilverVerticalStack>("bb08364f-542a-4990-be1c-e98e1d77e791");
				var verticalStackAsFitChildrenWithExactSize = page.GetComponentByID<SilverVerticalStack>("656016fe-09db-4307-a380-a9539f4109f4");
				var verticalStackAsFitChildrenWithExtraaSpaces = page.GetComponentByID<SilverVerticalStack>("0e4bee47-3ea9-47c7-9243-d091be198500");
				var verticalStackAsFitChildrenWithLessSpaces = page.GetComponentByID<SilverVerticalStack>("a518ddcf-9811-40bf-98a1-9d526c9fcf12");

				// These two buttons are checked later against their host cells. The button must
				// keep its own size, and the previous button must stretch to the cell height.
				var button = page.GetComponentByID<SilverButton>("311ecf31-c29d-4857-8492-c9d9b8d37485");
				var previousButton = page.GetComponentByID<SilverPreviousButton>("6dd44350-8ccc-4aca-a95f-6d2dcb7ef35e");

				// Exact-fit scroll case: four 50-high cells with zero remaining space and no
				// scroll bar, which accounts for 4 × 50 = 200 in all. The failure messages refer
				// to this stack as verticalStackAsScrollWithExactSize, which is a different name
				// from the variable.
				FrameworkUnitTestAssertion.Assert(!verticalStackAsScroll.HasVerticalScrollBar(), "Fail : Expected no scroll bar on verticalStackAsScrollWithExactSize, but scrollbar displayed.");
				verticalStackAsScroll.AssertRemainingSpaces(0, "Fail : verticalStackAsScrollWithExactSize has some remaining spaces.");
				verticalStackAsScroll.AssertCellsHeight(new int[] { 50, 50, 50, 50 }, "Fail: Cell's height of verticalStackAsScrollWithExactSize is not matching.");

				// Scroll case with leftover room: three 50-high cells plus 50 of remaining space
				// (3 × 50 + 50 = 200), still with no scroll bar. Cells keep their height here
				// rather than growing to absorb the gap.
				FrameworkUnitTestAssertion.Assert(!verticalStackAsScrollWithReamaningSpaces.HasVerticalScrollBar(), "Fail : Expected no scroll bar on verticalStackAsScrollWithReamaningSpaces, but scrollbar displayed.");
				verticalStackAsScrollWithReamaningSpaces.AssertRemainingSpaces(50, "Fail : verticalStackAsScrollWithReamaningSpaces has some remaining spaces.");
				verticalStackAsScrollWithReamaningSpaces.AssertCellsHeight(new int[] { 50, 50, 50 }, "Fail: Cell's height of verticalStackAsScrollWithReamaningSpaces is not matching.");

				var previousButtonOnScrollVStack = page.GetComponentByID<SilverPreviousButton>("506c21c7-9aad-4c95-8c57-44882b514497");
				// A previous button placed in a 50-high scroll cell must render at exactly the
				// cell height, 50.
				FrameworkUnitTestAssertion.Assert(previousButtonOnScrollVStack.Size.Height == 50, $"Fail : Previous button on verticalStackAsScroll does not render in height same as cell height, verticalStackAsScroll's cell height '50' and controls's height '{previousButtonOnScrollVStack.Size.Height}'.");

				// When the content is taller than the stack, a scroll bar must appear. Cells then
				// keep their 60 height each (4 × 60 = 240) and the remaining space reads as 0.
				FrameworkUnitTestAssertion.Assert(verticalStackAsScrollWithScrollBar.HasVerticalScrollBar(), "Fail : Expected scroll bar on verticalStackAsScrollWithScrollBar, but no scrollbar displayed.");
				verticalStackAsScrollWithScrollBar.AssertRemainingSpaces(0, "Fail : verticalStackAsScrollWithScrollBar has some remaining spaces.");
				verticalStackAsScrollWithScrollBar.AssertCellsHeight(new int[] { 60, 60, 60, 60 }, "Fail: Cell's height of verticalStackAsScrollWithScrollBar is not matching.");

				// In the fit-children-then-expand mode, three cells each come out at 67. The
				// standalone button inside must still render at its own 50 × 120 rather than
				// filling the 67-high cell.
				FrameworkUnitTestAssertion.Assert(!verticalStackAsFitChildrenThenExpandWithLessControlSize.HasVerticalScrollBar(), "Fail : Expected no scroll bar on verticalStackAsFitChildrenThenExpandWithLessControlSize, but scrollbar displayed.");
				verticalStackAsFitChildrenThenExpandWithLessControlSize.AssertCellsHeight(new int[] { 67, 67, 67 }, "Fail: Cell's height of verticalStackAsFitChildrenThenExpandWithLessControlSize is not matching.");
				FrameworkUnitTestAssertion.Assert(button.Size.Height == 50, $"Fail : Button on VerticalStackAsFitChildren does not render in given height, Expected '50' and Getting '{button.Size.Height}'.");
				FrameworkUnitTestAssertion.Assert(button.Size.Width == 120, $"Fail : Button on VerticalStackAsFitChildren does not render in given width, Expected '120' and Getting '{button.Size.Width}'.");

				FrameworkUnitTestAssertion.Assert(!verticalStackAsFitChildrenThenExpandWithMaxHeight.HasVerticalScrollBar(), "Fail : Expected no scroll bar on verticalStackAsFitChildrenThenExpandWithMaxHeight, but scrollbar displayed.");
				verticalStackAsFitChildrenThenExpandWithMaxHeight.AssertCellsHeight(new int[] { 67, 67, 67 }, "Fail: Cell's height of verticalStackAsFitChildrenThenExpandWithMaxHeight is not matching.");
				// With the max-height variant, the previous button is expected to fill its 67-high
				// cell. This contrasts with the plain button above, which stays at 50.
				FrameworkUnitTestAssertion.Assert(previousButton.Size.Height == 67, $"Fail : Previous Button  on VerticalStackAsFitChildren with max height does not render in given height, Expected '67' and Getting '{previousButton.Size.Height}'.");

				// Overflow in fit-children-then-expand mode behaves like the scroll case: a scroll
				// bar appears and the four cells stay at 60 each.
				FrameworkUnitTestAssertion.Assert(verticalStackAsFitChildrenThenExpandWithScrollBar.HasVerticalScrollBar(), "Fail : Expected scroll bar on verticalStackAsFitChildrenThenExpandWithScrollBar, but no scrollbar displayed.");
				verticalStackAsFitChildrenThenExpandWithScrollBar.AssertCellsHeight(new int[] { 60, 60, 60, 60 }, "Fail: Cell's height of verticalStackAsFitChildrenThenExpandWithScrollBar is not matching.");

				FrameworkUnitTestAssertion.Assert(!verticalStackAsFitChildrenWithExactSize.HasVerticalScrollBar(), "Fail : Expected no scroll bar on verticalStackAsFitChildrenWithExactSize, but scrollbar displayed.");
				verticalStackAsFitChildrenWithExactSize.AssertRemainingSpaces(0, "Fail : verticalStackAsFitChildrenWithExactSize has some remaining spaces.");
				verticalStackAsFitChildrenWithExactSize.AssertCellsHeight(new int[] { 50, 50, 50, 50 }, "Fail: Cell's height of verticalStackAsFitChildrenWithExactSize is not matching.");

				// In fit-children mode with extra room, the spare space goes into the cells
				// instead of being left over. The result is cells of 75, 75 and 50 (total 200)
				// with 0 remaining, so the cells are not all the same height.
				FrameworkUnitTestAssertion.Assert(!verticalStackAsFitChildrenWithExtraaSpaces.HasVerticalScrollBar(), "Fail : Expected no scroll bar on verticalStackAsFitChildrenWithExtraaSpaces, but scrollbar displayed.");
				verticalStackAsFitChildrenWithExtraaSpaces.AssertRemainingSpaces(0, "Fail : verticalStackAsFitChildrenWithExtraaSpaces has some remaining spaces.");
				verticalStackAsFitChildrenWithExtraaSpaces.AssertCellsHeight(new int[] { 75, 75, 50 }, "Fail: Cell's height of verticalStackAsFitChildrenWithExtraaSpaces is not matching.");

				// The close button's cell is expected to be 50 high, and the button must fill it
				// exactly.
				var closeButton = page.GetComponentByID<SilverCloseButton>("823f66f8-f1c7-4a90-a619-0e06cc6485f9");
				FrameworkUnitTestAssertion.Assert(closeButton.Size.Height == 50, $"Fail : Close button on verticalStackAsFitChildren does not render in height same as cell height, verticalStackAsFitChildren's cell height '50' and controls's height '{closeButton.Size.Height}'.");

				// In fit-children mode with too little room, four 50-high cells are still
				// expected, with no scroll bar and 0 remaining space. The scroll-bar failure
				// message reuses the ExtraaSpaces name.
				FrameworkUnitTestAssertion.Assert(!verticalStackAsFitChildrenWithLessSpaces.HasVerticalScrollBar(), "Fail : Expected no scroll bar on verticalStackAsFitChildrenWithExtraaSpaces, but scrollbar displayed.");
				verticalStackAsFitChildrenWithLessSpaces.AssertRemainingSpaces(0, "Fail : verticalStackAsFitChildrenWithLessSpaces has some remaining spaces.");
				verticalStackAsFitChildrenWithLessSpaces.AssertCellsHeight(new int[] { 50, 50, 50, 50 }, "Fail: Cell's height of verticalStackAsFitChildrenWithLessSpaces is not matching.");
			});
		}

		/// <summary>
		/// Smoke test: the stack is present, has the configured 150 height and 180 width, and shows
		/// the shared help-message constant.
		/// </summary>
		[Test]
		public void BasicTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				var page = this.RunFlow(driver, "806b3eb1-c96a-11e9-97b9-902b34399dbf");
				var verticalStackBasicTest = page.GetComponentByID<SilverVerticalStack>("45b5c76e-6c79-4fdb-aa4b-44b4d08273f5");
				// IsLoaded is asserted first, so a missing stack fails here with a clear message
				// instead of failing later inside a size read.
				FrameworkUnitTestAssertion.Assert(verticalStackBasicTest.IsLoaded, "Fail: Vertical Stack is not loaded on form.");
				FrameworkUnitTestAssertion.Assert(verticalStackBasicTest.Size.Height == 150, $"Fail: Vertical stack layout is not loaded in given height. Given height '150', loaded in height '{verticalStackBasicTest.Size.Height}'");
				FrameworkUnitTestAssertion.Assert(verticalStackBasicTest.Size.Width == 180, $"Fail: Vertical stack layout is not loaded in given width. Given width '180', loaded in width '{verticalStackBasicTest.Size.Width}'");
				// The expected text comes from WebTestConstants.HelpMessage. If that constant and
				// the form's configured help text get out of step, this check fails.
				FrameworkUnitTestAssertion.Assert(verticalStackBasicTest.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on vertical stack container. Expected '{WebTestConstants.HelpMessage}' and actual is '{verticalStackBasicTest.HelpMessage}'");
			});
		}

		/// <summary>
		/// Checks visibility and enabled-state rules in three stages. First, text typed into text
		/// boxes shows and enables a stack on the same form. Second, a stack and the controls
		/// inside it are disabled after navigating to another form. Third, checkbox values carried
		/// from the first form show and enable stacks on the second.
		/// </summary>
		[Test]
		public void VisibilityRuleTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				var page = this.RunFlow(driver, "065af614-c968-11e9-97b9-902b34399dbf");
				var visibleTextBox = page.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
				var enableTextBox = page.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
				var verticalStack = page.GetComponentByID<SilverVerticalStack>("aabf7012-90e4-4043-9c00-c7e19e4a5311");
				var searchButton = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");
				// Initial state: the stack starts hidden and disabled, and both states are checked
				// before any input is given.
				FrameworkUnitTestAssertion.Assert(!verticalStack.IsVisible(), "Fail: verticalStack control is still visible when InitiallyVisible is set to false.");
				FrameworkUnitTestAssertion.Assert(verticalStack.IsDisabled(), "Fail: verticalStack control is still enable when InitiallyEnable is set to false.");

				// Typing "visible" should trigger only the visibility rule. The next two asserts
				// confirm the stack appears while staying disabled, which shows that the two rules
				// act independently.
				visibleTextBox.Text = "visible";
				// The WithWait variants are used after an input change so the assertion can allow
				// time for the rule to take effect. The plain IsDisabled check that follows
				// expects the state not to have changed.
				FrameworkUnitTestAssertion.Assert(verticalStack.IsVisibleWithWait(), "Fail: verticalStack control is not visible, even after entering 'visible' text into visibleTextBox. ");
				FrameworkUnitTestAssertion.Assert(verticalStack.IsDisabled(), "Fail: verticalStack control get enabled after making verticalStack visible.");
				enableTextBox.Text = "enable";
				FrameworkUnitTestAssertion.Assert(verticalStack.IsEnabledWithWait(), "Fail: verticalStack control is not enable, even after entering 'enable' text into disableTextBox. ");

				// Clicking search moves to another form. WaitUntilSpinnerGone must finish before
				// any lookup, or the IDs could be resolved against the form that is being
				// replaced.
				searchButton.Click();
				page.WaitUntilSpinnerGone();
				// Within this block, the variable checked for visibility is disableVertical and
				// the one checked for the disabled state is hiddenVertical. The later checkbox
				// stage checks the same pair in the same roles.
				var hiddenVertical = page.GetComponentByID<SilverVerticalStack>("0920cac7-d5a2-4948-bca1-7b80c107c879");
				var disableVertical = page.GetComponentByID<SilverVerticalStack>("de45c01e-da55-4d46-80c9-c5ad8e7c0fa7");
				var userDefinedUnderVertical = page.GetComponentByID<SilverVerticalStack>("897ea318-ba95-45a6-bebe-79e1fa65c9ec");
				// These lookups go through userDefinedUnderVertical rather than the page, so the
				// controls are searched for only inside that stack. This lets the test confirm
				// that disabling the container also disables its children.
				var userDefinedControl = userDefinedUnderVertical.GetComponentByID<UserDefined>("ede4db71-2349-469a-92de-9e3f0aba0454");
				var textAreaControl = userDefinedUnderVertical.GetComponentByID<SilverTextArea>("5f697b4c-dcd3-40e5-90de-271638c20758");
				var previousButton = page.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");
				FrameworkUnitTestAssertion.Assert(!disableVertical.IsVisible(), "Fail: HiddenVerticalStack control is still visible when InitiallyVisible is set to false.");
				FrameworkUnitTestAssertion.Assert(hiddenVertical.IsDisabled(), "Fail: DisableVerticalStack control is still enabled when InitiallyEnable is set to false.");
				FrameworkUnitTestAssertion.Assert(userDefinedUnderVertical.IsDisabled(), "Vertical Stack is not disabled even after InitiallyEnable is set to false.");
				FrameworkUnitTestAssertion.Assert(userDefinedControl.IsDisabled(), "User Defined control inside Vertical Stack is not disabled even after whole container is disabled");
				FrameworkUnitTestAssertion.Assert(textAreaControl.IsDisabled(), "Text Area control inside Vertical Stack is not disabled even after whole container is disabled");

				// Going back returns to the first form. The checkboxes and the search button are
				// then fetched again, because references taken before the navigation are not
				// reused.
				previousButton.Click();
				page.WaitUntilSpinnerGone();
				var visibilityCheckBox = page.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
				var enableCheckBox = page.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
				// This is the same ID as searchButton. It is looked up again because the first
				// form has been reloaded.
				var searchButton1 = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");
				FrameworkUnitTestAssertion.Assert(visibilityCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
				FrameworkUnitTestAssertion.Assert(enableCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

				// Both checkboxes are set to true before searching, so the second form receives
				// those values. The stacks that were hidden and disabled in the earlier pass
				// should now be visible and enabled.
				visibilityCheckBox.Value = true;
				enableCheckBox.Value = true;
				searchButton1.Click();
				page.WaitUntilSpinnerGone();
				// The stacks are looked up again by the same IDs as before, because the second
				// form has been loaded a second time.
				var hiddenVertical1 = page.GetComponentByID<SilverVerticalStack>("0920cac7-d5a2-4948-bca1-7b80c107c879");
				var disableVertical1 = page.GetComponentByID<SilverVerticalStack>("de45c01e-da55-4d46-80c9-c5ad8e7c0fa7");
				FrameworkUnitTestAssertion.Assert(disableVertical1.IsVisibleWithWait(), "Fail: HiddenVerticalStack control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
				FrameworkUnitTestAssertion.Assert(hiddenVertical1.IsEnabledWithWait(), "Fail: DisableVerticalStack control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
			});
		}

		/// <summary>
		/// Checks that a broken validation rule triggered by an event button shows up only on the
		/// vertical stack, not on the text box or the button. It also checks that the message
		/// clears once the text box value satisfies the rule. This is done once for a fatal rule
		/// and once for a warning rule.
		/// </summary>
		[Test]
		public void CustomValidationStyleTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				var page = this.RunFlow(driver, "75cfd9b3-c969-11e9-97b9-902b34399dbf");

				// Every component that later has its validation state asserted first gets a
				// provider from ValidationProvider. Without the assignment, the
				// Has/HasNo/WaitUntil validation calls would have no provider to use.
				var verticalStackFatal = page.GetComponentByID<SilverVerticalStack>("f42abd8e-5ee7-4580-993b-ccdc1af56a41");
				// InitializeValidationParam is called on the same component that receives the
				// provider, so each provider is built from that component's own parameters.
				verticalStackFatal.Validation = ValidationProvider(verticalStackFatal.InitializeValidationParam());
				// The Name set here is passed as controlName when the expected validation message
				// is matched, so the two must stay identical.
				verticalStackFatal.Name = "Vertical Stack Fatal";

				var verticalStackWarning = page.GetComponentByID<SilverVerticalStack>("5913b95d-4ec4-4c77-8f57-d92ae535bf94");
				verticalStackWarning.Validation = ValidationProvider(verticalStackWarning.InitializeValidationParam());
				verticalStackWarning.Name = "Vertical Stack Warning";

				// The text boxes and event buttons are also given providers so the test can assert
				// that they show no validations, not only that the stack does.
				var textboxFatalRule = page.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
				textboxFatalRule.Validation = ValidationProvider(textboxFatalRule.InitializeValidationParam());

				var textboxWarningRule = page.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
				textboxWarningRule.Validation = ValidationProvider(textboxWarningRule.InitializeValidationParam());

				var eventButtonFatalRule = page.GetComponentByID<SilverEventButton>("f9208b39-2a57-4fb8-ab45-bf5cd0828b56");
				eventButtonFatalRule.Validation = ValidationProvider(eventButtonFatalRule.InitializeValidationParam());

				var eventButtonWarningRule = page.GetComponentByID<SilverEventButton>("4769cee2-f6fc-4a9a-8997-f9bee06914c2");
				eventButtonWarningRule.Validation = ValidationProvider(eventButtonWarningRule.InitializeValidationParam());

				// Baseline: no validation is shown before any button click, so whatever appears
				// later can be traced to the click.
				FrameworkUnitTestAssertion.Assert(verticalStackFatal.HasNoValidations(), "Fail: On load, expected no validation on verticalStack layout.");

				// The first click happens while the text box does not contain "admin", so the
				// fatal rule breaks. The message is expected on the stack, carrying the stack's
				// Name, and not on the text box or the button.
				eventButtonFatalRule.Click();
				FrameworkUnitTestAssertion.Assert(verticalStackFatal.HasValidationWithMessage($"Fatal Validation Rule Broken: Textbox value should contain admin.", controlName: verticalStackFatal.Name), "Fail: verticalStack layout does not has expected validation message.");
				FrameworkUnitTestAssertion.Assert(!textboxFatalRule.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
				FrameworkUnitTestAssertion.Assert(!eventButtonFatalRule.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

				// Once "admin" is entered, the rule is satisfied. A second click must clear the
				// message, and WaitUntilAllValidationsGone allows time for it to disappear instead
				// of checking only once.
				textboxFatalRule.Text = "admin";
				eventButtonFatalRule.Click();

				FrameworkUnitTestAssertion.Assert(verticalStackFatal.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on verticalStack layout.");

				// The warning stack repeats the same baseline, break and clear sequence with its
				// own text box and button, expecting a "Warning" message prefix instead of
				// "Fatal".
				FrameworkUnitTestAssertion.Assert(verticalStackWarning.HasNoValidations(), "Fail: On load, expected no validation on verticalStack layout.");
				eventButtonWarningRule.Click();
				FrameworkUnitTestAssertion.Assert(verticalStackWarning.HasValidationWithMessage($"Warning Validation Rule Broken: Textbox value should contain admin.", controlName: verticalStackWarning.Name), "Fail: verticalStack layout does not has expected validation message.");
				FrameworkUnitTestAssertion.Assert(!textboxWarningRule.HasValidations(), "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");
				FrameworkUnitTestAssertion.Assert(!eventButtonWarningRule.HasValidations(), "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

				textboxWarningRule.Text = "admin";
				eventButtonWarningRule.Click();
				FrameworkUnitTestAssertion.Assert(verticalStackWarning.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on verticalStack layout.");
			});
		}

		/// <summary>
		/// Checks display attributes on fourteen stacks: CSS-class styling, border, transparency,
		/// background colour, background-image alignment and stretching, and inner and outer
		/// margins.
		/// </summary>
		[Test]
		public void DisplayAttributeTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				var page = this.RunFlow(driver, "ae2b87d7-c95f-11e9-97b9-902b34399dbf");
				// Each display attribute is set on its own stack, so a failure points at exactly
				// one attribute.
				var verticalStackCssClass = page.GetComponentByID<SilverVerticalStack>("5199d4c3-b787-4903-aa6a-31ca3e4bd53d");
				var verticalStackBorderness = page.GetComponentByID<SilverVerticalStack>("8e62dc70-cf78-472e-9d33-e6bdcb3bece2");
				var verticalStackTransparent = page.GetComponentByID<SilverVerticalStack>("9c021cc2-8c52-45f8-a2bd-4f4413563e77");
				var verticalStackBackgroundColor = page.GetComponentByID<SilverVerticalStack>("a0e738c4-2fba-4759-8b15-00e4d9f42bad");
				var verticalStackBackgroundTopLeft = page.GetComponentByID<SilverVerticalStack>("5675d3b3-3c3a-4ef0-ab30-22746789fb08");
				var verticalStackBackgroundCenterMiddle = page.GetComponentByID<SilverVerticalStack>("1cfedaa9-a8a6-4022-9846-0f4cbee709db");
				var verticalStackBackgroundRightBottom = page.GetComponentByID<SilverVerticalStack>("b3c3eed3-b5c7-4149-88b4-757f27ac3f9c");
				var verticalStackBackgroundStretch = page.GetComponentByID<SilverVerticalStack>("5dd5c059-b4a5-40b8-b5d2-49f8c7b8fd5d");
				var verticalStackInnerMargin = page.GetComponentByID<SilverVerticalStack>("c8b6dc5f-8e90-4ee6-934f-89eb53a24566");
				var verticalStackInnerMargin1 = page.GetComponentByID<SilverVerticalStack>("90d1c00e-4dba-4831-a0c9-787d601a888f");
				var verticalStackInnerMargin2 = page.GetComponentByID<SilverVerticalStack>("704d6c9a-e464-40fc-942b-e29bdd4fffff");
				var verticalStackOuterMargin = page.GetComponentByID<SilverVerticalStack>("0e214ead-d8e8-4818-a38b-58828aa03922");
				var verticalStackOuterMargin1 = page.GetComponentByID<SilverVerticalStack>("56306cbb-eac6-42a3-b8f0-5aeb03af9546");
				var verticalStackOuterMargin2 = page.GetComponentByID<SilverVerticalStack>("e6690866-54dd-41e5-b0c2-3519f3f0c248");

				// AssertCssStyle compares a CSS property by name against an exact string, so the
				// expected values must match the spacing and format of the strings given here
				// exactly.
				verticalStackCssClass.AssertCssStyle("background-color", $"rgba(128, 0, 128, 1)", $"Fail: Expected background-color is not applied on verticalStack layout via CSS class.");
				verticalStackCssClass.AssertCssStyle("border-style", $"solid", $"Fail: Expected border-style is not applied on verticalStack layout via CSS class.");
				verticalStackCssClass.AssertCssStyle("border-color", $"rgba(0, 128, 0, 255)", $"Fail: Expected border-color is not applied on verticalStack layout via CSS class.");
				verticalStackCssClass.AssertCssStyle("border-width", $"2px", $"Fail: Expected border-width is not applied on verticalStack layout via CSS class.");

				verticalStackBorderness.AssertCssStyle("border-width", $"2px", $"Fail: Given border width is not applied on verticalStack layout.");
				verticalStackBorderness.AssertCssStyle("border-color", $"rgba(152, 186, 255, 255)", $"Fail: Given border color is not applied on verticalStack layout.");
				verticalStackBorderness.AssertCssStyle("border-radius", $"20px", $"Fail: Given corner radius is not applied on verticalStack layout.");

				verticalStackTransparent.AssertCssStyle("background-color", $"rgba(255, 255, 255, 0)", $"Fail: Expected transparent background is not applied on verticalStack layout.");
				verticalStackBackgroundColor.AssertCssStyle("background-color", $"rgba(255, 255, 0, 1)", $"Fail: Given background color is not applied on verticalStack layout.");

				// Each background-image stack is checked on both axes, using LabelAlignment for
				// the horizontal axis and LabelVerticalAlignment for the vertical axis. This
				// covers left/top, center/middle and right/bottom.
				verticalStackBackgroundTopLeft.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left, "Fail: Given background image is not horizontally aligned to given alignment.");
				verticalStackBackgroundTopLeft.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image is not vertically aligned to given alignment.");

				verticalStackBackgroundCenterMiddle.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, "Fail: Given background image is not horizontally aligned to given alignment.");
				verticalStackBackgroundCenterMiddle.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned to given alignment.");

				verticalStackBackgroundRightBottom.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image is not horizontally aligned to given alignment.");
				verticalStackBackgroundRightBottom.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom, "Fail: Given background image is not vertically aligned to given alignment.");
				
				// The stretch case uses a boolean check instead of an alignment assertion.
				FrameworkUnitTestAssertion.Assert(verticalStackBackgroundStretch.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");

				// Three stacks are checked with first arguments of 10, 4 and 20. The second and
				// third arguments, 0 and 1, are the same in every call.
				verticalStackInnerMargin.AssertInnerMargin(10, 0, 1);
				verticalStackInnerMargin1.AssertInnerMargin(4, 0, 1);
				verticalStackInnerMargin2.AssertInnerMargin(20, 0, 1);
			
				// The outer margins are checked with a single expected value each: 10, 15 and 20.
				verticalStackOuterMargin.AssertOuterMargin(10);
				verticalStackOuterMargin1.AssertOuterMargin(15);
				verticalStackOuterMargin2.AssertOuterMargin(20);
			});
		}
	}
}
