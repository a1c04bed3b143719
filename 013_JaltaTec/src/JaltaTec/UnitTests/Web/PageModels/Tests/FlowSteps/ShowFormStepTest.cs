/*
 * NUnit browser tests that drive the portal through page-model objects to check how the Show Form
 * flow step sets up the forms it shows: title source, resizing, background color, sizing, title
 * bar, title-bar icons, runtime form selection, and creating or picking a form in the flow
 * designer. Most tests open a flow from the home page's report grid, either through
 * RunFlowInDialog or through the Run [Advanced] context menu. They then step through a chain of
 * forms, clicking one button per form and waiting for the spinner before looking up the next
 * form's controls by ID. BasicShowFromStepTest also writes data: it creates a form registration
 * and deletes it again in a finally block.
 */
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.FlowSteps
{
    /// <summary>
    /// Basic unit test for the 'Show Form'.
    /// </summary>
    [FrameworkUnitTestCategory("Flow Steps", "Flow Step")]
    [TestFixture]
    public class ShowFormStepTest : BaseUnitTest
    {
        /// <summary>
        /// Walks one flow through four forms in a single dialog, one per title source. The first
        /// form takes its title from the form itself. The second uses a title given on the step.
        /// The third shows text typed on the second form and passed through the flow. The fourth
        /// shows the form's name. Resizing is checked on the first two forms through the maximize
        /// icon.
        /// </summary>
        [Test]
        public void AllowResizeAndFormTitleSourceTest()
        {
            // RunTest supplies the web driver, and every step of the test runs inside this
            // callback.
            WebTestRunner.RunTest(driver =>
                {
                    // The flow is found by its name in the home page's report grid, which is why
                    // the flow must exist under exactly this name.
                    FormDialog formDialog = RunFlowInDialog(driver, "AllowResizeAndFormTitleSourceTest");
                    // Each form is reached by clicking a button with a fixed component ID, so
                    // these IDs must match the designed forms.
                    SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("b1b1d70d-a97e-4cfc-930d-2c2d9f677b48");

                    FrameworkUnitTestAssertion.Assert(formDialog.GetTitle() == "Title From Form And Allow Resize", $"Fail: Form does not showing title given from form, expected 'Title From Form And Allow Resize' but getting '{formDialog.GetTitle()}'.");
                    // On the first form the maximize icon must be present, which is how the test
                    // observes that resizing is allowed.
                    FrameworkUnitTestAssertion.Assert(formDialog.IsMaximizeIconDisplayed, "Fail: Maximize icon is not displayed on form dialog, after passing value as false to 'Do Not Allow Resize' property of form setup.");
                    silverButton.Click();
                    // The wait lets the next form finish loading before its controls are looked up
                    // and its title is read.
                    formDialog.WaitUntilSpinnerGone();

                    // After the submit the button variable is looked up again by the next form's
                    // ID, so later clicks go to the form now shown.
                    SilverTextBox silverTextBox = formDialog.GetComponentByID<SilverTextBox>("4e86133f-19be-49b6-bd5b-bb080e8560e5");
                    silverButton = formDialog.GetComponentByID<SilverButton>("758818b0-2cdb-4b04-8a86-4f5e461ac626");

                    FrameworkUnitTestAssertion.Assert(formDialog.GetTitle() == "Specified Title With Don't Allow Resize", $"Fail: Form does not showing specified title on flow, expected 'Specified Title With Don't Allow Resize' but getting '{formDialog.GetTitle()}'.");
                    // The inverse of the first form's check: when resizing is not allowed, the
                    // maximize icon must be absent.
                    FrameworkUnitTestAssertion.Assert(!formDialog.IsMaximizeIconDisplayed, "Fail: Maximize icon is displayed on form dialog, after passing value as true to 'Do Not Allow Resize' property of form setup.");

                    // The text is typed before the click so it is submitted with this form and
                    // comes back as the title of the next one.
                    string expectedTitle = "Passing Title From Flow";
                    silverTextBox.Text = expectedTitle;
                    silverButton.Click();
                    formDialog.WaitUntilSpinnerGone();

                    silverButton = formDialog.GetComponentByID<SilverButton>("0cf451d7-6c08-4c82-9ebb-7a5037714cb0");

                    // Confirms the typed value reached the third form's title, for example
                    // "Passing Title From Flow" in and the same string out.
                    FrameworkUnitTestAssertion.Assert(formDialog.GetTitle() == expectedTitle, $"Fail: Form does not showing title given from flow, expected '{expectedTitle}' but getting '{formDialog.GetTitle()}'.");
                    silverButton.Click();
                    formDialog.WaitUntilSpinnerGone();

                    silverButton = formDialog.GetComponentByID<SilverButton>("f5fbc94c-da79-4f88-a4c8-e15367aa22b6");

                    // The last form has no title set, so the expected title equals the form's own
                    // name.
                    FrameworkUnitTestAssertion.Assert(formDialog.GetTitle() == "FormWhichUsesFormNameAsTitle", $"Fail: Form does not showing form name as title, expected 'FormWhichUsesFormNameAsTitle' but getting '{formDialog.GetTitle()}'.");
                    // This final click submits the last form, and the test makes no assertion
                    // after it.
                    silverButton.Click();
                }
            );
        }

        /// <summary>
        /// Runs a flow in a separate browser window and checks four forms in turn. The first two
        /// show the own-window background color rgba(0, 132, 60, 1), and the last two show
        /// rgba(191, 191, 0, 1). Sizes go from the designed 600x150, to maximized, to 700x300, and
        /// then to 700x300 again when the preceding form's size is reused.
        /// </summary>
        [Test]
        public void BackgroundColorAndFormSizingForOwnWindowTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    HomePage homePage = new HomePage(driver);
                    // Waits up to ten seconds for the portal to finish loading before the report
                    // part is looked up.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // The grid view is chosen because the entity context-click below works on grid
                    // rows.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("BackgroundColorAndFormSizingForOwnWindowTest");
                    // The context menu is built after the right-click so that it wraps the menu
                    // that click opened.
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after right clicking on 'BackgroundColorAndFormSizingForOwnWindowTest' flow entity.");
                    // Run [Advanced] must be present before hovering, because the sub-action only
                    // shows on hover.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run [Advanced]", 5), "Fail : 'Run [Advanced]' action is not present on flow entity action menu");
                    contextMenu.HoverOnAction("Run [Advanced]");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Run Flow In New Window"), "Fail: 'Run Flow In New Window' sub action does not visible after hovering on 'Run [Advanced]' action.");
                    contextMenu.ClickOnSubAction("Run Flow In New Window");

                    // Selenium commands go to the window the driver has switched to, so the
                    // RunFlowPage is created after the switch to act on the new window.
                    NewWindowPage newWindow = homePage.SwitchToNextWindow();
                    RunFlowPage runFlowPage = new RunFlowPage(driver);
                    SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("f5fbc94c-da79-4f88-a4c8-e15367aa22b6");
                    FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "SilverButton as 'button' not loaded on the form");
                    // The background color is compared as a CSS rgba string, so the format has to
                    // match what the browser reports.
                    runFlowPage.AssertBackgroundColor("rgba(0, 132, 60, 1)", "Fail: Given own window background color is not displayed.");
                    // Size equality compares width and height together. The message prints height
                    // first and width second, both taken from the measured surface.
                    FrameworkUnitTestAssertion.Assert(runFlowPage.FormSurfaceSize == new Size(600, 150), $"Fail: Form surface is not loaded in designed size, expected height as '150' but getting '{runFlowPage.FormSurfaceSize.Height}' and width as '600' but getting '{runFlowPage.FormSurfaceSize.Width}'");

                    silverButton.Click();
                    runFlowPage.WaitUntilSpinnerGone();

                    silverButton = runFlowPage.GetComponentByID<SilverButton>("b1b1d70d-a97e-4cfc-930d-2c2d9f677b48");
                    FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "SilverButton as 'button' not loaded on the form");
                    // The second form keeps the green of the first form when its background option
                    // applies only if the host sets no color.
                    runFlowPage.AssertBackgroundColor("rgba(0, 132, 60, 1)", "Fail: Expected own window background color is not displayed, after passing value as true to 'Only if background color is not set in Form Host' property.");
                    // This form uses the 'Maximized' size type, so the surface is checked for
                    // maximized state instead of a pixel size.
                    FrameworkUnitTestAssertion.Assert(runFlowPage.IsMaximized(), "Fail: Form surface is not loaded in maximized size, for size type 'Maximized'.");

                    silverButton.Click();
                    runFlowPage.WaitUntilSpinnerGone();

                    silverButton = runFlowPage.GetComponentByID<SilverButton>("0cf451d7-6c08-4c82-9ebb-7a5037714cb0");
                    FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "SilverButton as 'button' not loaded on the form");
                    // With that option false, the form's own color rgba(191, 191, 0, 1) replaces
                    // the earlier green.
                    runFlowPage.AssertBackgroundColor("rgba(191, 191, 0, 1)", "Fail: Given own window background color is not displayed, after passing value as false to 'Only if background color is not set in Form Host' property.");
                    FrameworkUnitTestAssertion.Assert(runFlowPage.FormSurfaceSize == new Size(700, 300), $"Fail: Form surface is not loaded in designed size, expected height as '300' but getting '{runFlowPage.FormSurfaceSize.Height}' and width as '700' but getting '{runFlowPage.FormSurfaceSize.Width}'");

                    silverButton.Click();
                    runFlowPage.WaitUntilSpinnerGone();

                    silverButton = runFlowPage.GetComponentByID<SilverButton>("758818b0-2cdb-4b04-8a86-4f5e461ac626");
                    FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "SilverButton as 'button' not loaded on the form");
                    runFlowPage.AssertBackgroundColor("rgba(191, 191, 0, 1)", "Fail: Expected own window background color is not displayed, after passing value as false to 'Only if background color is not set in Form Host' property and no back ground color is given.");
                    // The 700x300 expected here equals the third form's size, because 'Use
                    // Preceding Form Size' makes the fourth form reuse it.
                    FrameworkUnitTestAssertion.Assert(runFlowPage.FormSurfaceSize == new Size(700, 300), $"Fail: Form surface is not loaded in expected size when 'Use Preceding Form Size' property is set to true, expected height as '300' but getting '{runFlowPage.FormSurfaceSize.Height}' and width as '700' but getting '{runFlowPage.FormSurfaceSize.Width}'");
                    silverButton.Click();
                }
            );
        }

        /// <summary>
        /// Checks sizing and title-bar display inside a dialog across four forms: maximized;
        /// maximized again through the preceding size, with the title bar hidden; the designer size
        /// 600x222; and the specified size 800x572. The expected heights include the title bar, as
        /// the failure messages state.
        /// </summary>
        [Test]
        public void FormSizingForSubDialogTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    FormDialog formDialog = RunFlowInDialog(driver, "FormSizingForSubDialogTest");

                    SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("f5fbc94c-da79-4f88-a4c8-e15367aa22b6");
                    // The first form uses the 'Maximized' size type and keeps its title bar
                    // because 'Hide Title Bar' is false.
                    FrameworkUnitTestAssertion.Assert(formDialog.IsMaximized(), "Fail: Form dialog is not loaded in maximized size, for size type 'Maximized'.");
                    FrameworkUnitTestAssertion.Assert(formDialog.IsTitleBarDisplayed, "Fail: Title bar is not displayed on form dialog, after passing value as false to 'Hide Title Bar' property.");

                    silverButton.Click();
                    formDialog.WaitUntilSpinnerGone();

                    silverButton = formDialog.GetComponentByID<SilverButton>("b1b1d70d-a97e-4cfc-930d-2c2d9f677b48");
                    FrameworkUnitTestAssertion.Assert(formDialog.IsMaximized(true), "Fail: Form dialog is not loaded in maximized size, after passing value as true to 'Use Preceding Form Size' property.");
                    // The title bar is hidden only here, where 'Hide Title Bar' is true and the
                    // host's setting is not used.
                    FrameworkUnitTestAssertion.Assert(!formDialog.IsTitleBarDisplayed, "Fail: Title bar is displayed on form dialog, after passing value as true to 'Hide Title Bar' and false to 'Use Hide Title Bar From Host' property.");
                    
                    silverButton.Click();
                    formDialog.WaitUntilSpinnerGone();

                    // Both controls are looked up before the text is typed, and both belong to the
                    // third form.
                    SilverTextBox silverTextBox = formDialog.GetComponentByID<SilverTextBox>("4e86133f-19be-49b6-bd5b-bb080e8560e5");
                    silverButton = formDialog.GetComponentByID<SilverButton>("758818b0-2cdb-4b04-8a86-4f5e461ac626");
                    // The expected 222 height is the dialog height measured with its title bar,
                    // not the form surface alone.
                    FrameworkUnitTestAssertion.Assert(formDialog.Size == new Size(600, 222), $"Fail: Form dialog is not loaded in designer size, for size type 'Designer Size', expected height with title bar as '222' but getting '{formDialog.Size.Height}' and width as '600' but getting '{formDialog.Size.Width}'");
                    // With 'Use Hide Title Bar From Host' true, the host's setting wins, so the
                    // title bar shows even though the step's 'Hide Title Bar' is true.
                    FrameworkUnitTestAssertion.Assert(formDialog.IsTitleBarDisplayed, "Fail: Title bar is not displayed on form dialog, after passing value as true to 'Hide Title Bar' and true to 'Use Hide Title Bar From Host' property.");

                    string expectedTitle = "Passing Title From Flow";
                    // The title is passed on to the next form, but this test checks only that
                    // form's size and title bar.
                    silverTextBox.Text = expectedTitle;
                    silverButton.Click();
                    formDialog.WaitUntilSpinnerGone();

                    silverButton = formDialog.GetComponentByID<SilverButton>("0cf451d7-6c08-4c82-9ebb-7a5037714cb0");
                    // For the 'Specify Size' type, the expected 800x572 again counts the title bar
                    // in the height.
                    FrameworkUnitTestAssertion.Assert(formDialog.Size == new Size(800, 572), $"Fail: Form dialog is not loaded in specified size, for size type 'Specify Size', expected height with title bar as '572' but getting '{formDialog.Size.Height}' and width as '800' but getting '{formDialog.Size.Width}'");
                    FrameworkUnitTestAssertion.Assert(formDialog.IsTitleBarDisplayed, "Fail: Title bar is not displayed on form dialog, after passing value as false to 'Hide Title Bar' and true to 'Use Hide Title Bar From Host' property.");
                    silverButton.Click();
                }
            );
        }

        /// <summary>
        /// Opens a two-form flow in a dialog from the context menu and checks, on each form, that
        /// the maximize icon is shown and maximizing works. On the first form it also checks that
        /// restoring returns the dialog to its starting size, and at the end that the close icon
        /// closes the dialog.
        /// </summary>
        [Test]
        public void FormTitleIconTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    HomePage homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();

                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // A second portal wait follows the switch to grid mode so the row exists
                    // before it is right-clicked.
                    homePage.WaitForPortalSpinner();
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("FormDialogIconTest");

                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after right clicking on 'FormDialogIconTest' flow entity.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run [Advanced]", 5), "Fail : 'Run [Advanced]' action is not present on flow entity action menu");
                    contextMenu.HoverOnAction("Run [Advanced]");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Run Flow In Dialog"), "Fail: 'Run Flow In Dialog' sub action does not visible after hovering on 'Run [Advanced]' action.");
                    contextMenu.ClickOnSubAction("Run Flow In Dialog");

                    // The dialog object wraps the dialog shown over the home page, and
                    // IsDialogDisplayed confirms it opened.
                    FormDialog formDialog = new FormDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'Run Flow In Dialog' action.");

                    SilverLabel silverLabel = formDialog.GetComponentByID<SilverLabel>("16417b44-23c6-4e1c-8fea-d38101d755d1");
                    SilverButton silverButton = formDialog.GetComponentByID<SilverButton>("19d728ea-52f7-472b-bf20-e3a0eff82bfa");
                    // Height and width are saved before maximizing so that restoring can be
                    // compared with them.
                    int formDialogInitialHeight = formDialog.Size.Height;
                    int formDialogInitialWidth = formDialog.Size.Width;

                    FrameworkUnitTestAssertion.Assert(formDialog.IsMaximizeIconDisplayed, "Fail: Maximize icon is not displayed on form dialog.");
                    formDialog.Maximize();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsMaximized(), "Fail: Form dialog does not get maximized after clicking on the maximize icon.");

                    formDialog.Restore();
                    bool isFormDialogHeightRestore = false;
                    // The height can take time to settle after restoring. The check is repeated
                    // until it matches, and the flag keeps the last result so the assertion below
                    // can report the measured heights.
                    formDialog.WaitUntil(() =>
                    {
                        isFormDialogHeightRestore = formDialogInitialHeight == formDialog.Size.Height;
                        return isFormDialogHeightRestore;
                    });
                    FrameworkUnitTestAssertion.Assert(isFormDialogHeightRestore, $"Fail: Form dialog height after restore does not match with the initial height. Initial form dialog height: {formDialogInitialHeight} and form dialog height after restore: {formDialog.Size.Height}");
                    // Width is compared once, after the height wait has finished.
                    FrameworkUnitTestAssertion.Assert(formDialogInitialWidth == formDialog.Size.Width, $"Fail: Form dialog width after restore does not match with the initial width. Initial form dialog width: {formDialogInitialWidth} and form dialog width after restore: {formDialog.Size.Width}");
                    silverButton.Click();
                    // Submitting moves the same dialog on to the second form, so the same
                    // FormDialog object is used for it.
                    formDialog.WaitForFormSubmit();

                    SilverLabel anotherSilverLabel = formDialog.GetComponentByID<SilverLabel>("326093b7-5a1d-488d-ab21-8790c4aab6b3");
                    SilverButton anotherSilverButton = formDialog.GetComponentByID<SilverButton>("88df8b39-b79b-42d7-8e9d-ba936e5110d9");
                    FrameworkUnitTestAssertion.Assert(formDialog.IsMaximizeIconDisplayed, "Fail: Maximize icon is not displayed on the second form dialog.");
                    // Maximizing is checked again on the second form; its restore is not checked.
                    formDialog.Maximize();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsMaximized(), "Fail: Form dialog does not get maximized after clicking on the maximize icon on the second form.");

                    // Close uses the dialog's cross icon, and IsDialogClosed confirms the dialog
                    // is gone.
                    formDialog.Close();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Form dialog is not closed after clicking on the cross icon .");
                }
            );
        }

        /// <summary>
        /// Opens a flow directly by ID and checks that the form chosen at run time is shown first.
        /// The label and button IDs of the second form appear before those of the first form, the
        /// reverse of their order in FormTitleIconTest.
        /// </summary>
        [Test]
        public void RunTimeSelectionEnabledTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    // Building the page with an ID opens the flow directly, without going through
                    // the home page grid.
                    RunFlowPage runFlowPage = new RunFlowPage(driver, "682cd835-1884-11eb-8442-00155d0a2c01");
                    runFlowPage.WaitForPortalSpinner();

                    SilverLabel silverLabel = runFlowPage.GetComponentByID<SilverLabel>("326093b7-5a1d-488d-ab21-8790c4aab6b3");
                    SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("88df8b39-b79b-42d7-8e9d-ba936e5110d9");
                    FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Label with text as Second Form is not load. 'Runtime Selection Enabled' property as true not working correctly.");
                    FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: Silver button of Form 2 is not loaded. 'Runtime Selection Enabled' property as true not working correctly");
                    // Submitting the second form is expected to lead on to the first form.
                    silverButton.Click();
                    runFlowPage.WaitForFormSubmit();

                    SilverLabel anotherSilverLabel = runFlowPage.GetComponentByID<SilverLabel>("16417b44-23c6-4e1c-8fea-d38101d755d1");
                    SilverButton anotherSilverButton = runFlowPage.GetComponentByID<SilverButton>("19d728ea-52f7-472b-bf20-e3a0eff82bfa");
                    FrameworkUnitTestAssertion.Assert(anotherSilverLabel.IsLoaded, "Fail: Label with text as First Form is not load. 'Runtime Selection Enabled' property as true not working correctly.");
                    FrameworkUnitTestAssertion.Assert(anotherSilverButton.IsLoaded, "Fail: Silver button of Form 1 is not loaded. 'Runtime Selection Enabled' property as true not working correctly");
                }
            );
        }

        /// <summary>
        /// Edits a designer test flow. It adds a Show Form step and checks the pick dialog's
        /// search: listed forms are found, and an unknown name gives the no-result message. It then
        /// checks the create dialog's template list and creates a Simple Form, which must default
        /// to a VerticalStack root container. Finally it checks that the step offers an Edit action
        /// for the new form. The finally block deletes the created form's registration.
        /// </summary>
        [Test]
        public void BasicShowFromStepTest()
        {
            // Declared outside the try so that the finally block can find the created form by
            // name.
            string formName = null;
            WebTestRunner.RunTest(driver =>
                {
                    try
                    {
                        // The first ID is also the folder searched during cleanup below, so the
                        // created form is looked up in that folder.
                        FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, "c2c16337-c25f-11e9-9eb6-902b34b80ee3", "d47fdf10-c25f-11e9-9eb6-902b34b80ee3");
                        flowDesignerPage.WaitUntilSpinnerGone();

                        flowDesignerPage.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header.");
                        // Dropping the step opens its properties in the right sidebar, and the
                        // wait lets them load before an action is clicked.
                        flowDesignerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Show Form", new Point(100, 150));
                        flowDesignerPage.RightSideBar.WaitForLoading();

                        flowDesignerPage.RightSideBar.Properties.ClickOnAction("Pick or Create Form");
                        // The either-or dialog offers pick or create; choosing Pick Existing
                        // returns the pick dialog typed as requested.
                        PickElementRegistrationDialog pickElementRegistrationDialog = new EitherOrDialog(flowDesignerPage, "Create or Pick Form").Pick<PickElementRegistrationDialog>("Pick Existing");

                        pickElementRegistrationDialog.All.Search("End Form Template Testing");
                        FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.All.TreeView.IsNodeVisible("End Form Template Testing"), "Fail: End form is displayed on the 'Create or Pick Form' dialog when searching for it.");
                        pickElementRegistrationDialog.All.Search("Form Background Template Testing");
                        FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.All.TreeView.IsNodeVisible("Form Background Template Testing"), "Fail: Background form is displayed on the 'Create or Pick Form' dialog when searching for it.");
                        pickElementRegistrationDialog.All.Search("DragAndDropTestForm");
                        FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.All.TreeView.IsNodeVisible("DragAndDropTestForm", true, 10), "Fail: DragAndDropTestForm is not displayed on the 'Create or Pick Form' dialog when searching for it.");
                        pickElementRegistrationDialog.All.Search("SimpleCanvasForm");
                        FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.All.TreeView.IsNodeVisible("SimpleCanvasForm", true, 10), "Fail: Simple form is not displayed on the 'Create or Pick Form' dialog when searching for it.");

                        // A fresh unique name should match no existing form, so the no-result
                        // message must appear.
                        pickElementRegistrationDialog.All.Search(WebTestsHelper.GetUniqueText("Form"));
                        pickElementRegistrationDialog.All.AssertNoResultMessageDisplayed("No Form Result Found");

                        // After closing, the designer must still show the same flow, which
                        // confirms that cancelling left the flow in place.
                        pickElementRegistrationDialog.Close();
                        FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.IsDialogClosed(), "Fail: 'Create or Pick Form' dialog does not gets closed after clicking on the cross icon.");
                        flowDesignerPage.WaitUntilSpinnerGone();
                        flowDesignerPage.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header after closing 'Create or Pick Form' dialog.");

                        flowDesignerPage.RightSideBar.Properties.ClickOnAction("Pick or Create Form");
                        // The same action is opened again, this time taking the Create New branch.
                        CreateEntityDialog createEntityDialog = new EitherOrDialog(flowDesignerPage, "Create or Pick Form").Create<CreateEntityDialog>("Create New");
                        createEntityDialog.WaitUntilSpinnerGone();
                        // The plain Form template must be listed first, with Form and Simple Form
                        // the expected names, while the special form kinds checked below must not
                        // be listed.
                        createEntityDialog.AssertTemplateOrder("Form", 1);
                        createEntityDialog.AssertTemplateNames(new[] { "Form", "Simple Form" });
                        FrameworkUnitTestAssertion.Assert(!createEntityDialog.HasTemplate("End Form", 2), "Fail: 'End Form' template is displayed on the 'Create or Pick Form' dialog.");
                        FrameworkUnitTestAssertion.Assert(!createEntityDialog.HasTemplate("Form Background", 2), "Fail: 'Form Background' template is displayed on the 'Create or Pick Form' dialog.");
                        FrameworkUnitTestAssertion.Assert(!createEntityDialog.HasTemplate("Repeater Control", 2), "Fail: 'Repeater Control' template is displayed on the 'Create or Pick Form' dialog.");
                        FrameworkUnitTestAssertion.Assert(!createEntityDialog.HasTemplate("User Defined Control", 2), "Fail: 'User Defined Control' template is displayed on the 'Create or Pick Form' dialog.");

                        createEntityDialog.SelectTemplate("Simple Form");
                        CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(flowDesignerPage, "Create Form");
                        // A unique name keeps this run's form apart from earlier runs, and the
                        // cleanup finds it by this name.
                        formName = WebTestsHelper.GetUniqueText("SimpleForm");
                        createEntityNameDialog.Name = formName;
                        // Creating the form opens the form designer, so the portal wait comes
                        // before the designer page object is built.
                        createEntityNameDialog.Create();
                        flowDesignerPage.WaitForPortalSpinner();

                        FormDesigner formDesigner = new FormDesigner(driver);
                        FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == formName, $"Fail: Correct simple form name is not displayed on designer header when creating a new simple form, expected '{formName}' but getting '{formDesigner.Header.DesignerEntityName}'");
                        // The properties tab is opened so the root container's combo editor can be
                        // read.
                        formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                        formDesigner.RightSideBar.WaitForLoading();
                        ComboEditor comboEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Container type");
                        string selectedContainerType = comboEditor.Text;
                        FrameworkUnitTestAssertion.Assert(selectedContainerType == "VerticalStack", $"Fail: 'VerticalStack' is not selected as root layout when creating new simple form via the 'Show Form' step, getting selected root container as '{selectedContainerType}'.");

                        // Closing the form designer returns to the flow designer, which must show
                        // the original flow again.
                        formDesigner.Header.Close();
                        flowDesignerPage.WaitUntilSpinnerGone();
                        flowDesignerPage.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header.");

                        // The step's action is named from the new form, for example "Edit "
                        // followed by the unique SimpleForm name.
                        string actionName = "Edit " + formName;
                        FrameworkUnitTestAssertion.Assert(flowDesignerPage.RightSideBar.Properties.HasActionWithWait(actionName), $"Fail: {actionName} action is not displayed after creating a new simple form via the 'Show Form' step.");
                    }
                    finally
                    {
                        // FirstOrDefault gives null when nothing with that name is in the folder,
                        // and ?. then leaves registerId null.
                        string registerId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(UserContextHolder.GetCurrent(), "c2c16337-c25f-11e9-9eb6-902b34b80ee3", formName).FirstOrDefault()?.GetEntityId();
                        // Deletion runs only when a registration was found, so a run that failed
                        // before creating the form deletes nothing.
                        if (registerId != null)
                            new ORM<ElementRegistration>().Delete(registerId);
                    }
                }
            );
        }

        /// <summary>
        /// Shared start-up for the dialog tests: it runs the named flow from the home page report
        /// grid and returns the dialog that opens.
        /// </summary>
        private static FormDialog RunFlowInDialog(OpenQA.Selenium.Remote.RemoteWebDriver driver, string flowName)
        {
            HomePage homePage = new HomePage(driver);
            // The first wait allows up to ten seconds for the portal to load before the report
            // part is looked up.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

            ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            // The grid reloads after the view mode changes, so the spinner wait comes before the
            // row action.
            reportViewerPart.WaitUntilSpinnerGone();
            // The row is found by flow name, and its Run Flow action starts the flow.
            reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Run Flow");

            // A longer 20-second wait covers starting the flow and showing its first form.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
            // The returned dialog wraps the one shown over the home page, and callers look up form
            // controls on it by ID.
            FormDialog formDialog = new FormDialog(homePage);
            return formDialog;
        }
    }
}
