/*
 * Browser-driven NUnit tests check the data-form feature end to end. They generate forms from an
 * entity row in a report viewer with different property-grid settings, check where controls sit on
 * prebuilt forms inside a run-flow page, check that values typed into one form reach the next
 * form, and check that submitted values reach a table. Each test runs as a lambda passed to
 * WebTestRunner.RunTest, which supplies the RemoteWebDriver that every page model is built on.
 * Within a test the order of steps matters: component lookups for a form come only after a spinner
 * or form-submit wait. The tests that create data undo it in finally blocks, so cleanup runs even
 * when an assertion throws.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using can = JaltaTec.UnitTests.Web.PageModels.Controls.Layouts.SilverCanvas;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using OpenQA.Selenium.Remote;
using fl = JaltaTec.UnitTests.Web.PageModels.Controls.Layouts.SilverFlowHorizontal;
using grid = JaltaTec.UnitTests.Web.PageModels.Controls.Layouts.SilverGrid;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Drawing;

/// <summary>
/// Data-Form related unit test cases:
/// 2.Verify default grid layout on create form  
/// 4.Verify CanvasLabelLeft       
/// 5.Verify CanvasLabelTop
/// 6.Verify GridLabelTop
/// 7.Verify GridLabelLeft
/// 8.Data mapping 
/// 9.Verify storing data from data form into table.
/// </summary>
namespace JaltaTec.UnitTests.Web.PageModels.Tests
{
    /// <summary>
    /// Each test builds its own page models from the driver its lambda receives, so the tests share
    /// no state. BasicTest creates form entities and StoringDataFormValuesToDataBaseTest writes
    /// table rows, and each deletes what it made; the other two tests only read and submit prebuilt
    /// flows.
    /// </summary>
    [FrameworkUnitTestCategory("Data Form")]
    [TestFixture]
    public class DataFormTest : BaseUnitTest
    {
        /// <summary>
        /// Verify default grid layout on create form
        /// Verify CanvasLabelTop, GridLabelTop, GridLabelLeft layout style
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Runs four create-form passes against the same entity. The first keeps every default,
            // and the next three change the name, layout style and several options. Each pass
            // asserts that the dialog closed, the new row appeared, a run or preview dialog opens
            // and closes, and the form has a given number of controls: 11, 12, 12 and 13.
            WebTestRunner.RunTest(driver =>
            {
                // The home page is opened with a fixed ID and "List". The same ID is later passed
                // to GetEntityIDByName to find each generated form.
                var homePage = new HomePage(driver, "1d478318-fcae-11e9-97d8-902b34399dbf", "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Each ID is added right after its form's run or preview check and before its
                // control-count check. The finally block deletes only the IDs that are in this
                // list when it runs.
                var createdDataFormIds = new List<string>();
                try
                {
                    // The first pass submits without touching any editor, so the form keeps the
                    // default name "ProductDetail Form" that the row lookup below expects.
                    var propertyGriDialog = OpenCreateFormDialog(driver, out ReportViewerPart reportListPage, ref homePage);
                    propertyGriDialog.SubmitValueOnPropertyGrid();
                    // The spinner wait comes before the closed check, so the check sees the dialog
                    // after generation has finished rather than while the submit is still running.
                    propertyGriDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(propertyGriDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Create form dialog does not get closed after clicking on 'Generate Data Form' button");
                    FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsRowPresent("ProductDetail Form", 10), "Fail: Data Form is not created with default name.");
                    // A right-click on the new row opens its action menu. A fresh ContextMenu
                    // model is built after every right-click, and its visibility is asserted
                    // before any action is read from it.
                    reportListPage.ReportViewer.GridView.ContextClickOnEntity("ProductDetail Form");
                    var actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on 'ProductDetail Form'.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Run Form", 5), "Fail : 'Run Form' action is not present on data form's action menu");
                    // This pass and the last one use "Run Form", which is answered by a
                    // FormDialog. The two middle passes use "Preview Runtime Form", which is
                    // answered by a PreviewDialog.
                    actionMenu.ClickOnAction("Run Form");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
                    var formDialog = new FormDialog(homePage);
                    // The dialog is closed, and its closing is asserted, before the next steps.
                    // Those steps work on the list page behind the dialog.
                    formDialog.CloseFormDialog();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Run Form dialog does not get closed after clicking on its cross icon.");
                    // The ID is added to the cleanup list before the count assertion. A wrong
                    // control count therefore still leaves this form scheduled for deletion.
                    var id = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetEntityIDByName("1d478318-fcae-11e9-97d8-902b34399dbf", "ProductDetail Form");
                    createdDataFormIds.Add(id);
                    var allControlsOfTheForm = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetAllControlsOfTheForm(id);
                    var noOfControlsCreated = allControlsOfTheForm.Count();
                    // With default settings the generated form has 11 controls. Changing which
                    // options the later passes set can change the 12, 12 and 13 expected below.
                    FrameworkUnitTestAssertion.Assert(noOfControlsCreated == 11, $"Fail: Data-form is not created with expected number of controls, expected '{11}' but getting '{noOfControlsCreated}'");
                    // OpenCreateFormDialog refills reportListPage through its out parameter, so
                    // the row checks after this submit look at the freshly fetched report viewer.
                    propertyGriDialog = OpenCreateFormDialog(driver, out reportListPage, ref homePage);
                    StringEditor stringEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Form Name");
                    // The name field is cleared first, then given the name that the row lookup,
                    // context click and ID lookup of this pass all use.
                    stringEditor.Clear();
                    stringEditor.Text = "ProductDetail Form CanvasLabelTop";
                    ComboEditor comboEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Layout Style");
                    // This pass picks CanvasLabelTop, turns on Output Only, clears the
                    // done-outcome, input-data and both padding fields, and sets the cancel
                    // outcome to "Exit". The form built from these settings is expected to have 12
                    // controls.
                    comboEditor.ClickOnDropDownButton().SelectItem("CanvasLabelTop");
                    BoolEditor boolEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Output Only");
                    boolEditor.Value = true;
                    StringEditor stringEditor2 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Done Outcome Name");
                    stringEditor2.Clear();
                    StringEditor stringEditor3 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Cancel Outcome Name");
                    stringEditor3.Text = "Exit";
                    StringEditor stringEditor4 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Input Data Name");
                    stringEditor4.Clear();
                    DigitsEditor digitsEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Pad Left");
                    digitsEditor.Clear();
                    DigitsEditor digitsEditor2 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Pad Top");
                    digitsEditor2.Clear();
                    propertyGriDialog.SubmitValueOnPropertyGrid();
                    propertyGriDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(propertyGriDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Create form dialog does not get closed after clicking on 'Generate Data Form' button");
                    FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsRowPresent("ProductDetail Form CanvasLabelTop", 10), "Fail: Data Form is not created with given name 'ProductDetail Form CanvasLabelTop'.");
                    reportListPage.ReportViewer.GridView.ContextClickOnEntity("ProductDetail Form CanvasLabelTop");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on 'ProductDetail Form CanvasLabelTop'.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Preview Runtime Form", 5), "Fail : 'Preview Runtime Form' action is not present on data form's action menu");
                    // This pass opens the form through "Preview Runtime Form". The dialog that
                    // appears is modelled as a PreviewDialog titled "Preview" and closed through
                    // its Close method.
                    actionMenu.ClickOnAction("Preview Runtime Form");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
                    var previewDialog = new PreviewDialog(homePage, "Preview");
                    previewDialog.Close();
                    FrameworkUnitTestAssertion.Assert(previewDialog.IsDialogClosed(), "Fail: Preview Form dialog does not get closed after clicking on its cross icon.");
                    id = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetEntityIDByName("1d478318-fcae-11e9-97d8-902b34399dbf", "ProductDetail Form CanvasLabelTop");
                    createdDataFormIds.Add(id);
                    allControlsOfTheForm = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetAllControlsOfTheForm(id);
                    noOfControlsCreated = allControlsOfTheForm.Count();
                    // 12 controls are expected here, one more than the default form from the first
                    // pass.
                    FrameworkUnitTestAssertion.Assert(noOfControlsCreated == 12, $"Fail: Data-form is not created with expected number of controls, expected '{12}' but getting '{noOfControlsCreated}'");
                    propertyGriDialog = OpenCreateFormDialog(driver, out reportListPage, ref homePage);
                    stringEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Form Name");
                    stringEditor.Clear();
                    stringEditor.Text = "ProductDetail Form GridLabelTop";
                    comboEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Layout Style");
                    // GridLabelTop pass: only Outputs Optional is turned on, and only the
                    // done-outcome name and left padding are cleared. Other fields keep the values
                    // the dialog shows. This pass also expects 12 controls.
                    comboEditor.ClickOnDropDownButton().SelectItem("GridLabelTop");
                    BoolEditor boolEditor2 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Outputs Optional");
                    boolEditor2.Value = true;
                    stringEditor2 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Done Outcome Name");
                    stringEditor2.Clear();
                    digitsEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Pad Left");
                    digitsEditor.Clear();
                    propertyGriDialog.SubmitValueOnPropertyGrid();
                    propertyGriDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(propertyGriDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Create form dialog does not get closed after clicking on 'Generate Data Form' button");
                    FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsRowPresent("ProductDetail Form GridLabelTop", 10), "Fail: Data Form is not created with given name 'ProductDetail Form GridLabelTop'.");
                    reportListPage.ReportViewer.GridView.ContextClickOnEntity("ProductDetail Form GridLabelTop");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on 'ProductDetail Form GridLabelTop'.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Preview Runtime Form", 5), "Fail : 'Preview Runtime Form' action is not present on data form's action menu");
                    actionMenu.ClickOnAction("Preview Runtime Form");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
                    previewDialog = new PreviewDialog(homePage, "Preview");
                    previewDialog.Close();
                    FrameworkUnitTestAssertion.Assert(previewDialog.IsDialogClosed(), "Fail: Preview Form dialog does not get closed after clicking on its cross icon.");
                    id = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetEntityIDByName("1d478318-fcae-11e9-97d8-902b34399dbf", "ProductDetail Form GridLabelTop");
                    createdDataFormIds.Add(id);
                    allControlsOfTheForm = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetAllControlsOfTheForm(id);
                    noOfControlsCreated = allControlsOfTheForm.Count();
                    FrameworkUnitTestAssertion.Assert(noOfControlsCreated == 12, $"Fail: Data-form is not created with expected number of controls, expected '{12}' but getting '{noOfControlsCreated}'");

                    // The page is refreshed and a new HomePage model, built without the ID
                    // arguments, replaces the old one. Every later call in this test, including
                    // the spinner wait after "Run Form", goes through the new model.
                    homePage.TopBar.NavigationBar.ClickOnRefreshIcon();
                    homePage.WaitUntilSpinnerGone();
                    homePage = new HomePage(driver);
                    propertyGriDialog = OpenCreateFormDialog(driver, out reportListPage, ref homePage);
                    stringEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Form Name");
                    stringEditor.Clear();
                    stringEditor.Text = "ProductDetail Form GridLabelLeft";
                    comboEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Layout Style");
                    // GridLabelLeft pass: both Output Only and Outputs Optional are turned on, the
                    // cancel outcome is set to "cancel" and the top padding is cleared. This
                    // setting mix is the one expected to give 13 controls.
                    comboEditor.ClickOnDropDownButton().SelectItem("GridLabelLeft");
                    boolEditor = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Output Only");
                    boolEditor.Value = true;
                    boolEditor2 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Outputs Optional");
                    boolEditor2.Value = true;
                    stringEditor3 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Cancel Outcome Name");
                    stringEditor3.Text = "cancel";
                    digitsEditor2 = propertyGriDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Pad Top");
                    digitsEditor2.Clear();
                    propertyGriDialog.SubmitValueOnPropertyGrid();
                    propertyGriDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(propertyGriDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Create form dialog does not get closed after clicking on 'Generate Data Form' button");
                    FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsRowPresent("ProductDetail Form GridLabelLeft", 10), "Fail: Data Form is not created with given name 'ProductDetail Form GridLabelLeft'.");
                    reportListPage.ReportViewer.GridView.ContextClickOnEntity("ProductDetail Form GridLabelLeft");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on 'ProductDetail Form GridLabelLeft'.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Run Form", 5), "Fail : 'Run Form' action is not present on data form's action menu");
                    actionMenu.ClickOnAction("Run Form");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
                    formDialog = new FormDialog(homePage);
                    formDialog.CloseFormDialog();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Run Form dialog does not get closed after clicking on its cross icon.");
                    id = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetEntityIDByName("1d478318-fcae-11e9-97d8-902b34399dbf", "ProductDetail Form GridLabelLeft");
                    createdDataFormIds.Add(id);
                    allControlsOfTheForm = JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.GetAllControlsOfTheForm(id);
                    noOfControlsCreated = allControlsOfTheForm.Count();
                    FrameworkUnitTestAssertion.Assert(noOfControlsCreated == 13, $"Fail: Data-form is not created with expected number of controls, expected '{13}' but getting '{noOfControlsCreated}'");
                }
                finally
                {
                    // Runs whether the try block finished or threw. Each collected ID is deleted
                    // through ORM<ElementRegistration>. With an empty list nothing is deleted.
                    var orm = new ORM<ElementRegistration>();
                    foreach (var dataFormId in createdDataFormIds)
                    {
                        orm.Delete(dataFormId);
                    }
                }
            });
        }

        /// <summary>
        /// Check data-form layout with layout style like CanvasLabelLeft, CanvasLabelTop, GridLabelTop and GridLabelLeft.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // Opens a prebuilt flow that shows four forms one after another, one per layout style:
            // CanvasLabelLeft, CanvasLabelTop, GridLabelLeft and GridLabelTop. For each form the
            // test fetches components by ID, asserts they loaded, checks label placement, then
            // clicks a button and waits for the submit before fetching the next form's components.
            WebTestRunner.RunTest(driver =>
            {
                var runFlow = new RunFlowPage(driver, "3e095bcc-ffbb-11e9-97d8-902b34399dbf");
                runFlow.WaitUntilSpinnerGone();
                // The alias `can` is SilverCanvas and `grid` is SilverGrid, as set in the usings.
                // The first two forms are fetched as canvases and the last two as grids, so a
                // wrong layout style shows up as a container that is not loaded.
                can runFlowOption1_Canvas = runFlow.GetComponentByID<can>("523afc04-482a-495b-ba46-306aeaea679d");
                var runFlowOption1_DoneButton = runFlow.GetComponentByID<SilverButton>("a6475ba1-e8f6-4a62-96cc-d0ce0dc61107");
                var runFlowOption1_CancelButton = runFlow.GetComponentByID<SilverButton>("e39fc77a-ac38-42a6-937d-a4cd6ec88940");
                var runFLowOption1_ProductNameLabel = runFlow.GetComponentByID<SilverLabel>("0c9b2831-ba5f-46df-905b-348245458aa3");
                var runFLowOption1_PancakeLabel = runFlow.GetComponentByID<SilverLabel>("9d05cbe1-8d65-4dd8-9f98-41079df4c8c3");
                var runFlowOption1_ProductNameTextBox = runFlow.GetComponentByID<SilverTextBox>("ff652314-7e98-4f72-93aa-2b4fd162a077");
                var runFLowOption1_ProductPrizeNumberBox = runFlow.GetComponentByID<SilverNumberBox>("0f3a847e-c9f4-4b03-b9cb-9411219f720d");
                FrameworkUnitTestAssertion.Assert(runFlowOption1_Canvas.IsLoaded, "Fail: Data-form is not created with canvas layout when selected 'CanvasLabelLeft' as layout style.");
                FrameworkUnitTestAssertion.Assert(runFlowOption1_DoneButton.IsLoaded, "Fail: Done button is not loaded on data-form.");
                FrameworkUnitTestAssertion.Assert(runFLowOption1_ProductNameLabel.IsLoaded, "Fail: Product Name label is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runFLowOption1_ProductPrizeNumberBox.IsLoaded, "Fail: Product Prize number box is not loaded on the form.");
                // The canvas helpers take the driver together with the element to measure, plus a
                // number. Here both numbers are 50; the CanvasLabelTop form passes 0 and 80
                // instead.
                JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.AssertIsLabelAlignedToLeftOnCanvas(driver, runFLowOption1_ProductNameLabel, 50);
                JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.AssertTopPaddingOnCanvas(driver, runFlowOption1_ProductNameTextBox, 50);
                // Text checks on the label and the button use AssertUntilTextMatch, which takes
                // the expected text and a failure message instead of reading Text once.
                runFLowOption1_ProductNameLabel.AssertUntilTextMatch("Product Name", "Not getting expected text on label of form data.");
                runFlowOption1_DoneButton.AssertUntilTextMatch("Done", "Not getting expected text on ok button of form data.");
                runFlowOption1_DoneButton.Click();
                // The next form's controls are looked up only after WaitForFormSubmit. Moving a
                // lookup above this wait would query the page while the first form may still be
                // showing.
                runFlow.WaitForFormSubmit();
                var runFlowOption2_Canvas = runFlow.GetComponentByID<can>("06bfc86e-002a-4089-9155-c33ce27ffb62");
                var runFlowOption2_OkButton = runFlow.GetComponentByID<SilverButton>("fd7cbb3a-4b9e-42f4-9314-ad62a178f919");
                var runFLowOption2_InStockLabel = runFlow.GetComponentByID<SilverLabel>("d58b5f86-d1d5-46dd-9c23-70be546cb376");
                var runFLowOption2_InStockLabel_2 = runFlow.GetComponentByID<SilverLabel>("ee58ee85-b619-4942-bb31-245134ada532");
                var runFlowOption2_InStockCheckBox = runFlow.GetComponentByID<SilverCheckBox>("b3cbb472-a8bf-4984-9389-93f16d6e8a02");
                FrameworkUnitTestAssertion.Assert(runFlowOption2_Canvas.IsLoaded, "Fail: Data-form is not created with canvas layout when selected 'CanvasLabelTop' as layout style.");
                FrameworkUnitTestAssertion.Assert(runFlowOption2_OkButton.IsLoaded, "Fail: OK button is not loaded on data-form.");
                FrameworkUnitTestAssertion.Assert(runFLowOption2_InStockLabel_2.IsLoaded, "Fail: In Stock label is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption2_InStockCheckBox.IsLoaded, "Fail: In Stock check box is not loaded on the form.");
                // Two In Stock labels are fetched. The one with the _2 suffix is used for the load
                // and alignment checks, and the other is used for the top-padding check.
                JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.AssertIsLabelAlignedToTopOnCanvas(driver, runFLowOption2_InStockLabel_2, 0);
                JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.AssertTopPaddingOnCanvas(driver, runFLowOption2_InStockLabel, 80);
                // Unlike the first form's "Done" button, this form's button text is expected to be
                // "Ok".
                runFlowOption2_OkButton.AssertUntilTextMatch("Ok", "Not getting expected text on ok button of form data.");
                runFlowOption2_OkButton.Click();
                runFlow.WaitForFormSubmit();
                var runFlowOption3_grid = runFlow.GetComponentByID<grid>("08f708d9-0017-4bc4-ac25-79226340560e");
                var runFlowOption3_OkButton = runFlow.GetComponentByID<SilverButton>("d9284de9-4b34-4d27-b376-4f62430957cd");
                var runFlowOption3_CancelButton = runFlow.GetComponentByID<SilverButton>("ca371ab6-5b6c-4e6c-8160-0daa584e6e21");
                var runFlowOption3_OrderDateLabel = runFlow.GetComponentByID<SilverLabel>("90b8f02e-cf93-4b1f-baca-20dce5b991a5");
                var runFlowOption3_OrderDateDateTime = runFlow.GetComponentByID<SilverDateTimePicker>("c7550b58-7387-49d5-882f-18dc397d9a12");
                FrameworkUnitTestAssertion.Assert(runFlowOption3_grid.IsLoaded, "Fail: Data-form is not created with grid layout when selected 'GridLabelLeft' as layout style.");
                FrameworkUnitTestAssertion.Assert(runFlowOption3_OkButton.IsLoaded, "Fail: OK button is not loaded on data-form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption3_CancelButton.IsLoaded, "Fail: Cancel button is not loaded on data-form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption3_OrderDateLabel.IsLoaded, "Fail: Order Date label is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption3_OrderDateDateTime.IsLoaded, "Fail: Order Date Time is not loaded on the form.");
                // The grid helpers take a label and its input control rather than a number, so
                // alignment is judged from where the pair sits relative to each other.
                JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.AssertIsLabelAlignedToLeftOnGrid(driver, runFlowOption3_OrderDateLabel, runFlowOption3_OrderDateDateTime);
                // Size comes from System.Drawing, with width first and height second. This
                // GridLabelLeft grid expects Size(60, 0), while the GridLabelTop grid below
                // expects Size(0, 0).
                runFlowOption3_grid.AssertCellSize(new Size(60, 0));
                // Only the OK button is clicked here. The Cancel button of this form is only
                // checked for being loaded.
                runFlowOption3_OkButton.Click();
                runFlow.WaitForFormSubmit();
                var runFlowOption4_grid = runFlow.GetComponentByID<grid>("8200fc0e-3456-43ba-a97a-34335bffa958");
                var runFlowOption4_OkButton = runFlow.GetComponentByID<SilverButton>("64164509-3637-4849-8d43-26865ca0c217");
                var runFlowOption4_ProductUnitLabel = runFlow.GetComponentByID<SilverLabel>("ad559d20-9e73-43d2-af6c-d519e6c53068");
                var runFlowOption4_ProductUnitNumber = runFlow.GetComponentByID<SilverNumberBox>("a3fdccd2-cc99-4f34-ac09-3fed7e2fa293");
                FrameworkUnitTestAssertion.Assert(runFlowOption4_grid.IsLoaded, "Fail: Data-form is not created with grid layout when selected 'GridLabelTop' as layout style.");
                FrameworkUnitTestAssertion.Assert(runFlowOption4_OkButton.IsLoaded, "Fail: OK button is not loaded on data-form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption4_ProductUnitLabel.IsLoaded, "Fail: Product Unit label is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption4_ProductUnitNumber.IsLoaded, "Fail: Product Unit number box is not loaded on the form.");
                JaltaTec.UnitTests.Web.PageModels.Controls.DataFormHelper.AssertIsLabelAlignedToTopOnGrid(driver, runFlowOption4_ProductUnitLabel, runFlowOption4_ProductUnitNumber);
                runFlowOption4_grid.AssertCellSize(new Size(0, 0));

            });
        }
        /// <summary>
        /// Check Data mapping
        /// </summary>
        [Test]
        public void DataMappingTest()
        {
            // Runs a two-form flow. The first form arrives prefilled from constant inputs; the
            // test checks those values and the required validation, then enters new values and
            // submits. The second form must show exactly the entered values, which proves the
            // mapping between the two forms.
            WebTestRunner.RunTest(driver =>
            {
                var runFlow = new RunFlowPage(driver, "fabdd24b-0079-11ea-97d8-902b34399dbf");
                runFlow.WaitUntilSpinnerGone();
                var runFlowOption1_ProductNameTextBox = runFlow.GetComponentByID<SilverTextBox>("7496623d-362f-4628-ac1f-4856c08314af");
                var runFlowOption1_ProductPrizeNumberBox = runFlow.GetComponentByID<SilverNumberBox>("dd7068f6-2cff-4e92-b52b-edb8aeb65a76");
                var runFlowOption1_InStockCheckBox = runFlow.GetComponentByID<SilverCheckBox>("5c594ed8-fbac-4b4c-912d-397520cd6ee3");
                var runFlowOption1_OrderDateTimeDatePicker = runFlow.GetComponentByID<SilverDateTimePicker>("0a69d31c-c736-41d8-9dff-dc49385d9d4a");
                var runFlowOption1_ProductUnitNumberBox = runFlow.GetComponentByID<SilverNumberBox>("8717c599-b61a-4cd4-979f-db3e68304ee0");
                var runFlowOption1_OkButton = runFlow.GetComponentByID<SilverButton>("fa97bd66-2d7b-40a4-a6d4-46187f077d18");
                //Assert default value in data element
                runFlowOption1_ProductNameTextBox.AssertUntilTextMatch("Pencil", "Fail: Not getting expected value under product name textbox when passing constant value to data-form input");
                FrameworkUnitTestAssertion.Assert(runFlowOption1_InStockCheckBox.Value == true, "Fail: In stock check box does not has value as true when passing constant value to data-form input");
                FrameworkUnitTestAssertion.Assert(runFlowOption1_ProductPrizeNumberBox.Text == "10.00", $"Fail: Not getting expected values under product prize when passing constant value to data-form input, expected '10.00' but getting '{runFlowOption1_ProductPrizeNumberBox.Text}'.");
                var expectedDateTime = new DateTime(2019, 11, 4, 15, 26, 2);
                // The date is compared through HasDateTimeValue on the control's DateControl, not
                // through its text. The actual Value is printed in the failure message.
                FrameworkUnitTestAssertion.Assert(runFlowOption1_OrderDateTimeDatePicker.DateControl.HasDateTimeValue(expectedDateTime), $"Not getting expected date on order date time, expected -'{expectedDateTime}' but getting:'{runFlowOption1_OrderDateTimeDatePicker.DateControl.Value}', when passing constant value to data-form input");
                FrameworkUnitTestAssertion.Assert(runFlowOption1_ProductUnitNumberBox.Text == "10", $"Fail: Not getting expected values under product unit after mapping values from first form, expected '10' but getting '{runFlowOption1_ProductUnitNumberBox.Text}'.");
                // Emptying the name and clicking OK is what brings up the required validation that
                // the next assertion checks for.
                runFlowOption1_ProductNameTextBox.Text = ""; runFlowOption1_OkButton.Click(); runFlowOption1_ProductNameTextBox.DataName = "input.ProductName";
                // The failure message ties the required validation to 'Outputs Optional' being
                // false on this data form.
                FrameworkUnitTestAssertion.Assert(runFlowOption1_ProductNameTextBox.HasRequiredValidation(), "Fail: Required validation is not displayed on product name textbox, when 'Outputs Optional' is marked as false on data form.");

                runFlowOption1_ProductNameTextBox.Text = "abc";
                // Typing any text, here "abc", must clear every validation on the box before real
                // values are entered.
                FrameworkUnitTestAssertion.Assert(runFlowOption1_ProductNameTextBox.WaitUntilAllValidationsGone(), $"Fail: Entered value inside product name textbox then also vZalidation is displayed on it.");

                // These values come back on the second form as "Eraser", "5.50", unchecked, the
                // same date-time and "20". Entering 5.50m shows with two decimals, and the int 20
                // shows without any.
                runFlowOption1_ProductNameTextBox.Text = "Eraser";
                runFlowOption1_ProductPrizeNumberBox.ValueAsDecimal = 5.50m;
                runFlowOption1_InStockCheckBox.Value = false;
                runFlowOption1_OrderDateTimeDatePicker.SelectDateTimeFromCalendar(new DateTime(2008, 12, 05, 20, 52, 01));
                runFlowOption1_ProductUnitNumberBox.ValueAsInt = 20;
                runFlowOption1_OkButton.Click();
                // The spinner wait after OK separates the two forms. The second form's components
                // are looked up only after it.
                runFlow.WaitUntilSpinnerGone();
                var runFlowOption2_ProductNameTextBox = runFlow.GetComponentByID<SilverTextBox>("80feba08-584a-4dc2-a16b-70309e7b581b");
                var runFlowOption2_ProductPrizeNumberBox = runFlow.GetComponentByID<SilverNumberBox>("b19b824c-15a0-483e-b1a7-042c60f8abe8");
                var runFlowOption2_InStockCheckBox = runFlow.GetComponentByID<SilverCheckBox>("b961da2d-9af6-4d00-a045-0f26ccb3ca23");
                var runFlowOption2_OrderDateTimeDatePicker = runFlow.GetComponentByID<SilverDateTimePicker>("5b33cfa8-ce1e-48aa-a0d0-e4f975c8629c");
                var runFlowOption2_ProductUnitNumberBox = runFlow.GetComponentByID<SilverNumberBox>("0654e4a1-39e2-497d-b642-3ffef2476955");
                var runFlowOption2_OkButton = runFlow.GetComponentByID<SilverButton>("ac1e2e3b-2c66-4714-a875-6950b1163a71");
                runFlowOption2_ProductNameTextBox.AssertUntilTextMatch("Eraser", "Fail: Not getting expected value under product name textbox after mapping values from first form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption2_ProductPrizeNumberBox.Text == "5.50", $"Fail: Not getting expected values under product prize after mapping values from first form, expected '5.50' but getting '{runFlowOption2_ProductPrizeNumberBox.Text}'.");
                FrameworkUnitTestAssertion.Assert(runFlowOption2_InStockCheckBox.Value == false, "Fail: In stock check box does not has value as false after mapping values from first form.");
                expectedDateTime = new DateTime(2008, 12, 05, 20, 52, 01);
                FrameworkUnitTestAssertion.Assert(runFlowOption2_OrderDateTimeDatePicker.DateControl.HasDateTimeValue(expectedDateTime), $"Not getting expected date on order date time, expected -'{expectedDateTime}' but getting:'{runFlowOption2_OrderDateTimeDatePicker.DateControl.Value}', after mapping values from first form.");
                FrameworkUnitTestAssertion.Assert(runFlowOption2_ProductUnitNumberBox.Text == "20", $"Fail: Not getting expected values under product unit after mapping values from first form, expected '20' but getting '{runFlowOption2_ProductUnitNumberBox.Text}'.");
                // The name is emptied and its emptiness asserted before OK is clicked, and the
                // flow then ends with the completion dialog model built on the same run-flow page.
                runFlowOption2_ProductNameTextBox.Text = "";
                runFlowOption2_ProductNameTextBox.AssertUntilTextMatch(string.Empty, $" Product name textbox does not have empty value.");
                runFlowOption2_OkButton.Click();
                var runFlowComplete = new FlowCompleteDialog(runFlow);
            });
        }

        /// <summary>
        /// Check storing data-form data to database.
        /// </summary>
        [Test]
        public void StoringDataFormValuesToDataBaseTest()
        {
            // Fills every field of a form and submits it. The next step of the flow shows a
            // dynamic data grid, and the test checks that each submitted value appears in the
            // matching column.
            WebTestRunner.RunTest(driver =>
            {
                var runFlow = new RunFlowPage(driver, "559471a6-008a-11ea-97d8-902b34399dbf");
                runFlow.WaitUntilSpinnerGone();
                // The product name is held in a variable because both the grid assertion and the
                // delete in the finally block use it.
                var productName = "Pen";
                try
                {
                    var runFlowOption1_ProductNameTextBox = runFlow.GetComponentByID<SilverTextBox>("e6d64ac3-8c12-41f7-916d-f08e4de9796f");
                    var runFlowOption1_ProductPrizeNumberBox = runFlow.GetComponentByID<SilverNumberBox>("c0eae9e8-1099-4e7c-b88a-30a878e7feaa");
                    var runFlowOption1_InStockCheckBox = runFlow.GetComponentByID<SilverCheckBox>("dd0232db-3ca5-4a23-b1ee-c739591a4308");
                    var runFlowOption1_OrderDateTimeDatePicker = runFlow.GetComponentByID<SilverDateTimePicker>("29fc3b90-56cd-4dad-9274-f757fcf92db6");
                    var runFlowOption1_ProductUnitNumberBox = runFlow.GetComponentByID<SilverNumberBox>("25bacbac-dc40-4c1a-a011-88808752b962");
                    var runFlowOption1_OkButton = runFlow.GetComponentByID<SilverButton>("34e858cd-500d-42a7-a18c-c86858819378");
                    runFlowOption1_ProductNameTextBox.Text = productName;
                    // The price is entered as 20.50m, but the grid is expected to show "20.5".
                    // Grid text drops the trailing zero that the number box on the mapping form
                    // keeps.
                    runFlowOption1_ProductPrizeNumberBox.ValueAsDecimal = 20.50m;
                    runFlowOption1_InStockCheckBox.Value = true;
                    runFlowOption1_OrderDateTimeDatePicker.SelectDateTimeFromCalendar(new DateTime(2008, 12, 05, 20, 52, 01));
                    runFlowOption1_ProductUnitNumberBox.ValueAsInt = 10;
                    runFlowOption1_OkButton.Click();
                    runFlow.WaitUntilSpinnerGone();
                    var dataGrid = runFlow.GetComponentByID<SilverDynamicDataGrid>("8d600fc3-338e-460c-8f9c-54595a288353");
                    var runFlowOption2_OkButton = runFlow.GetComponentByID<SilverButton>("dc310b83-b484-47e5-97ac-7aaf9e6954d1");
                    // Each column check passes a one-element array of expected cell values plus a
                    // wait limit. On failure the message joins every row's value in that column
                    // with commas.
                    FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("ProductName", new string[] { productName }, 10), $"Fail: Data form values are not stored into data base. Expected product name as '{productName}' but getting as '{string.Join(",", dataGrid.GetCellValuesFromAllrowsByColumnName("ProductName"))}'.");
                    FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("ProductPrize", new string[] { "20.5" }, 10), $"Fail: Data form values are not stored into data base. Expected product prize as '20.5' but getting as '{string.Join(",", dataGrid.GetCellValuesFromAllrowsByColumnName("ProductPrize"))}'.");
                    // The grid shows the boolean in lower case, so the expected text is "true"
                    // rather than "True".
                    FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("InStock", new string[] { "true" }, 10), $"Fail: Data form values are not stored into data base. Expected InStock as 'true' but getting as '{string.Join(",", dataGrid.GetCellValuesFromAllrowsByColumnName("InStock"))}'.");
                    // The date picker was given 20:52:01, but the grid text has no seconds and
                    // uses a 12-hour clock, so it is expected as 8:52 PM.
                    FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("OrderDate", new string[] { "12/5/2008 8:52 PM" }, 10), $"Fail: Data form values are not stored into data base. Expected order date as '12/5/2008 8:52 PM' but getting as '{string.Join(",", dataGrid.GetCellValuesFromAllrowsByColumnName("OrderDate"))}'.");
                }
                finally
                {
                    // Runs even when an assertion throws, and deletes every row in the table whose
                    // product_name equals the name used above, including any left by earlier runs.
                    var orm = new DynamicORM();
                    // Replace doubles each single quote, as SQL string literals require, so a
                    // quote inside the name stays part of the compared text. For example, O'Pen
                    // would become O''Pen inside the literal.
                    orm.RunQuery($"delete from UnitTests_UITesting_DataForm_ProductDetail where product_name ='{productName.Replace("'", "''")}';");
                }
            });
        }

        #region Helper Method
        /// <summary>
        /// Run 'Generate Data Form' on the entity in report viewer and open create form dialog.
        /// </summary>
        private static PropertyGridDialog OpenCreateFormDialog(RemoteWebDriver driver, out JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart reportListPage, ref HomePage homePage)
        {
            // Finds the report viewer part on homePage by ID and shows it as a grid. It asserts
            // that the view loaded and that the entity row is present, runs "Generate Data Form"
            // on that row, then returns the "Create Form" dialog. The part goes back through the
            // out parameter so callers can check the new form row in the same list; homePage is
            // only read here.
            reportListPage = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is set before the load and row checks because every row lookup and action
            // below goes through GridView.
            reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportListPage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(), "Fail: list page's report viewer is not loaded in grid view.");
            FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsRowPresent("ProductDetail [UnitTests.UITesting.DataForm]", 10), "Fail: 'ProductDetail [UnitTests.UITesting.DataForm]' entity is not present on report viewer.");
            // The action is started on the entity row itself, so the entity display name must
            // match exactly what the report viewer shows, including the bracketed part.
            reportListPage.ReportViewer.GridView.ExecuteActionForRow("ProductDetail [UnitTests.UITesting.DataForm]", "Generate Data Form");
            homePage.WaitForPortalSpinner(null);
            var propertyGriDialog = new PropertyGridDialog(homePage, "Create Form", true, true);
            // IsColumnPropertyEditorDialog is set before the dialog is returned, so every caller
            // receives it configured the same way before looking up editors by data label.
            propertyGriDialog.IsColumnPropertyEditorDialog = true;
            return propertyGriDialog;
        }
        #endregion
    }
}
