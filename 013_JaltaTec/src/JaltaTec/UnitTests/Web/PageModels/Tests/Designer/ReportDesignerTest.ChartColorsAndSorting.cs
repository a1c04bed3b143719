/*
 * Drives the report designer in a browser through three UI tests, each run inside
 * WebTestRunner.RunTest, which hands a Selenium driver to the test body. The first test adds a
 * base color on the pie view and checks that other views keep their own palettes, in both the
 * preview and the run-report dialog. It then removes that color and gives one pie slice a
 * user-defined color. The second checks bullet-chart threshold validations as the target, ok and
 * good values change, and the third sorts a grid column through the Sorting property and the grid
 * filter layer. Page-model editors are fetched again after view switches and dialog closes, and
 * the color and sorting tests revert the report to a named checkpoint in a finally block.
 */
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Exercises per-view base colors and per-item user-defined colors on a report with several
        /// chart views, checking each change in the designer preview and again at run time.
        /// </summary>
        [Test]
        public void ChartsViewWithBaseAndUserDefinedColorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens a fixed existing report, the one whose header name is asserted below,
                // rather than a blank one, because the assertions depend on its chart views and
                // data labels.
                var designer = new ReportDesigner(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "0f5432f3-8082-11ea-ab4e-0c9d9266b5e4");
                designer.WaitForPortalSpinner();

                #region Load designer and assert
                designer.Header.AssertEntityName("ReportContainingAllChartTypes", "Fail: Correct report name is not displayed on designer header.");

                // Every step inside this try block changes the saved report, so the finally block
                // reverts it even when an assertion fails partway through.
                try
                {
                    designer.SelectView("Pies");
                    FrameworkUnitTestAssertion.Assert(designer.IsViewSelected("Pies"), "Fail: 'Pies' view is not selected after selecting it.");
                    FrameworkUnitTestAssertion.Assert(designer.PieChart.IsViewLoaded(), "Fail: Pie Chart is not loaded after selecting 'Pies' view.");
                    FrameworkUnitTestAssertion.Assert(designer.PieChart.HasPieLabel("Robin 2"), $"Fail: 'Robin 2' pie label is not displayed under the preview.");

                    // The palette editor lives in the right sidebar's property grid and belongs to
                    // whichever view is selected, which is why it is fetched again after each view
                    // switch below.
                    var baseColor = designer.RightSideBar.Properties.GetEditorByDataLabel<ColorPaletteEditor>("Base Colors");
                    baseColor.AddColor();

                    var colorPicker = new ColorPickerDialog(designer, "Pick Color");
                    colorPicker.PickColor("#FF0000");
                    // The picker reports its current color in rgba form, so picking "#FF0000" is
                    // checked against "rgba(255, 0, 0, 1)". The palette assertion uses the same
                    // string, while the chart preview below reports "rgb(255, 0, 0)", and each
                    // check needs the exact format that element exposes.
                    string testColor = "rgba(255, 0, 0, 1)";
                    colorPicker.AssertCurrentColor(testColor);
                    colorPicker.Pick();
                    FrameworkUnitTestAssertion.Assert(colorPicker.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");

                    baseColor.AssertAddedColor(new string[] { testColor }, "Fail: Color is not added after adding it.");
                    // The preview redraws after the palette changes, so the spinner must be gone
                    // before slice colors are read.
                    designer.WaitUntilSpinnerGone();
                    // With one red base color added, slice 0 takes it, while slice 3 expects
                    // rgb(241, 105, 32). Later, with no base color and only a user-defined color
                    // set, slice 2 expects that same value.
                    designer.PieChart.AssertAppliedColorByIndex(0, "rgb(255, 0, 0)", "Fail: Added base color is not applied to the first pie tracker('Casey 1') under the preview.");
                    designer.PieChart.AssertAppliedColorByIndex(3, "rgb(241, 105, 32)", "Fail: Fourth pie tracker('Jordan 1') does not has default color under the preview, when added a base color.");

                    designer.SelectView("Areas");
                    FrameworkUnitTestAssertion.Assert(designer.IsViewSelected("Areas"), "Fail: 'Areas' view is not selected after selecting it.");
                    designer.RightSideBar.WaitForLoading();
                    // After switching to Areas, the sidebar reloads and the earlier editor
                    // reference would point at the Pies property grid. A count of 0 here shows
                    // that a base color added on Pies is not shared with Areas.
                    baseColor = designer.RightSideBar.Properties.GetEditorByDataLabel<ColorPaletteEditor>("Base Colors");
                    int actualCount = baseColor.AddedColorsCount;
                    FrameworkUnitTestAssertion.Assert(actualCount == 0, $"Fail: Not getting expected base color count on areas chart, after adding base color on the 'Pies' chart expected '0' but getting '{actualCount}'.");

                    designer.SelectView("Bars");
                    FrameworkUnitTestAssertion.Assert(designer.IsViewSelected("Bars"), "Fail: 'Bars' view is not selected after selecting it.");
                    designer.RightSideBar.WaitForLoading();
                    baseColor = designer.RightSideBar.Properties.GetEditorByDataLabel<ColorPaletteEditor>("Base Colors");
                    actualCount = baseColor.AddedColorsCount;
                    FrameworkUnitTestAssertion.Assert(actualCount == 0, $"Fail: Not getting expected base color count on bars chart, after adding base color on the 'Pies' chart expected '0' but getting '{actualCount}'.");

                    // Adds a separate base color on Bars so that the run-time check can tell the
                    // two views' palettes apart.
                    baseColor.AddColor();
                    colorPicker = new ColorPickerDialog(designer, "Pick Color");
                    string testBarsColor = "#FFFF00";
                    colorPicker.PickColor(testBarsColor);
                    // HexToRGB converts "#FFFF00" into the string the picker and palette report.
                    // The bar-chart assertions below take the hex form directly.
                    string testBarsColorRgb = WebTestsHelper.HexToRGB(testBarsColor);
                    colorPicker.AssertCurrentColor(testBarsColorRgb);
                    colorPicker.Pick();
                    FrameworkUnitTestAssertion.Assert(colorPicker.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");

                    baseColor.AssertAddedColor(new string[] { testBarsColorRgb }, "Fail: Color is not added after adding it.");
                    designer.WaitUntilSpinnerGone();
                    // Bars are located by their label text ("22", "57") rather than by index. The
                    // first bar should take the added color and the second should fall back to
                    // BaseChartsView.DEFAULT_COLOR_4.
                    designer.BarsChart.AssertAppliedColorViabBarLabelText("22", testBarsColor, "Fail: Added base color is not applied to the first bar tracker('Jordan 22') under the preview.");
                    designer.BarsChart.AssertAppliedColorViabBarLabelText("57", BaseChartsView.DEFAULT_COLOR_4, "Fail: Second bar tracker('Robin 57') does not has default color under the preview, when added a base color.");

                    // Running the report opens a dialog that must be wrapped in a fresh
                    // RunReportDialog page model before its charts can be inspected.
                    designer.Header.RunReport();
                    designer.WaitUntilSpinnerGone();

                    var report = new RunReportDialog(designer, "ReportContainingAllChartTypes");
                    // The viewer is switched to chart mode and the Areas type first. The Areas
                    // chart uses rgb(79, 98, 196), the same value pie slice 0 shows once its base
                    // color is removed, and this confirms that neither added color leaked into
                    // Areas.
                    report.ReportViewerPart.ReportViewMode = ReportViewMode.Charts;
                    report.ReportViewerPart.ChartView.Type = ChartTypes.Areas;
                    FrameworkUnitTestAssertion.Assert(report.ReportViewerPart.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart view is not loaded as default chart view.");
                    report.ReportViewerPart.ChartView.Areas.AssertAppliedColorOnAreaChartByIndex("rgb(79, 98, 196)", "Fail: Area chart does not has default color.");

                    // SelectChartType is called first and the Type property is set after it, so
                    // the Pies sub-view is in place before its IsTypeViewLoaded and color
                    // assertions run.
                    SelectChartType(report, "Pies");
                    report.ReportViewerPart.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(report.ReportViewerPart.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart is not loaded after selecting 'Pies' from chart type list.");

                    // These run-time slice colors repeat the preview expectations, so the pie
                    // palette saved in the designer matches what the viewer renders.
                    report.ReportViewerPart.ChartView.Pies.AssertAppliedColorByIndex(0, "rgb(255, 0, 0)", "Fail: Added base color is not applied to the first pie tracker('Casey 1') at run time.");
                    report.ReportViewerPart.ChartView.Pies.AssertAppliedColorByIndex(3, "rgb(241, 105, 32)", "Fail: Fourth pie tracker('Jordan 1') does not has default color at run time, when added a base color.");

                    SelectChartType(report, "Bars");
                    report.ReportViewerPart.ChartView.Type = ChartTypes.Bars;
                    FrameworkUnitTestAssertion.Assert(report.ReportViewerPart.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Bars' from chart type list.");

                    // Bars at run time must show their own yellow base color, not the red one from
                    // Pies.
                    report.ReportViewerPart.ChartView.Bars.AssertAppliedColorViabBarLabelText("22", testBarsColor, "Fail: Added base color is not applied to the first bar tracker('Jordan 22') at runtime.");
                    report.ReportViewerPart.ChartView.Bars.AssertAppliedColorViabBarLabelText("57", BaseChartsView.DEFAULT_COLOR_4, "Fail: Second bar tracker('Robin 57') does not has default color at runtime.");

                    // The run dialog has to be closed before the designer's views and sidebar can
                    // be used again.
                    CloseRunReportDialog(report);

                    // Removing the color needs SelectColor first, because the Remove action
                    // applies to the selected palette entry. AssertSelectedColor confirms the
                    // selection before the removal.
                    designer.SelectView("Pies");
                    designer.RightSideBar.WaitForLoading();
                    baseColor = designer.RightSideBar.Properties.GetEditorByDataLabel<ColorPaletteEditor>("Base Colors");
                    baseColor.SelectColor(testColor);
                    baseColor.AssertSelectedColor(testColor);
                    baseColor.ClickOnAction(ColorPaletteAction.Remove);
                    actualCount = baseColor.AddedColorsCount;
                    FrameworkUnitTestAssertion.Assert(actualCount == 0, $"Fail: Not getting expected base color count after removing added color, expected '0' but getting '{actualCount}'.");

                    designer.WaitUntilSpinnerGone();
                    // Without the added color, slice 0 goes back to rgb(79, 98, 196), and slice 3
                    // moves from rgb(241, 105, 32) to rgb(252, 181, 64).
                    designer.PieChart.AssertAppliedColorByIndex(0, "rgb(79, 98, 196)", "Fail: Default base color is not applied to the first pie tracker('Casey 1') under the preview after removing the base color.");
                    designer.PieChart.AssertAppliedColorByIndex(3, "rgb(252, 181, 64)", "Fail: Default base color is not applied to the fourth pie tracker('Jordan 1') under the preview after removing the base color.");

                    designer.SelectView("Bars");
                    FrameworkUnitTestAssertion.Assert(designer.IsViewSelected("Bars"), "Fail: 'Bars' view is not selected after selecting it.");
                    designer.RightSideBar.WaitForLoading();
                    baseColor = designer.RightSideBar.Properties.GetEditorByDataLabel<ColorPaletteEditor>("Base Colors");
                    actualCount = baseColor.AddedColorsCount;
                    // Bars still holds its one color after the Pies color is removed, so removals
                    // are per view just like additions.
                    FrameworkUnitTestAssertion.Assert(actualCount == 1, $"Fail: Not getting expected base color count on bars chart, after removing base color on the 'Pies' chart expected '1' but getting '{actualCount}'.");

                    designer.SelectView("Pies");
                    designer.RightSideBar.WaitForLoading();
                    var useCustomColors = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Use Custom Colors");
                    // IsValueMatchedWithWait polls the editor, so the check tolerates the sidebar
                    // finishing its load after WaitForLoading returns. The flag starts false on
                    // Pies and is switched on before the user-defined colors editor is used.
                    FrameworkUnitTestAssertion.Assert(useCustomColors.IsValueMatchedWithWait(false), "Fail: 'Use Custom Colors' property does not set to false by default for Pie chart.");
                    useCustomColors.Value = true;
                    FrameworkUnitTestAssertion.Assert(useCustomColors.IsValueMatchedWithWait(true), "Fail: 'Use Custom Colors' property is not set to true after setting it for Pie chart.");

                    // Add on the link-array editor opens the "Add User Defined Colors" dialog,
                    // which is wrapped as a PropertyGridDialog on the next line.
                    var userColor = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("User Defined Colors");
                    userColor.Add();

                    var propertyGrid = new PropertyGridDialog(designer, "Add User Defined Colors", isAsync: true, forceRefreshProperties: true);
                    var nameField = propertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");

                    // Both fields start empty, so both required-field messages must already be
                    // visible before any input.
                    FrameworkUnitTestAssertion.Assert(nameField.Validation.HasValidationWithMessage("Name must be specified"), "Fail: Not getting correct validation on 'Name' field on the 'Add User Defined Colors' dialog when its empty.");

                    var colorField = propertyGrid.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Color");
                    FrameworkUnitTestAssertion.Assert(colorField.Validation.HasValidationWithMessage("Color is not defined"), "Fail: Not getting correct validation on 'Color' field on the 'Add User Defined Colors' dialog when its empty.");

                    // Submitting with the name still missing brings up a ValidationDialog carrying
                    // the same message. After ClickYes, the test keeps filling the same property
                    // grid, so the Add dialog is expected to stay open.
                    propertyGrid.SubmitValueOnPropertyGrid();
                    var validationDialog = new ValidationDialog(designer);
                    FrameworkUnitTestAssertion.Assert(validationDialog.IsDisplayed(), "Fail: Expected validation dialog to be displayed when submitting the value of 'Add User Defined Colors' dialog.");
                    validationDialog.AssertValidationMessage("Name must be specified");
                    validationDialog.ClickYes();

                    // Each field's validation must clear once it has a value. The "Robin" name
                    // makes the chosen color target the "Robin 2" pie slice asserted below.
                    nameField.Text = "Robin";
                    FrameworkUnitTestAssertion.Assert(nameField.Validation.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on the 'Name' field after giving value to it, on the 'Add User Defined Colors' dialog.");

                    colorField.Pick();
                    // This picker is opened from the Color field inside the property-grid dialog,
                    // so that dialog, not the designer, is passed as its parent.
                    colorPicker = new ColorPickerDialog(propertyGrid, "Pick Color");
                    colorPicker.PickColor(testBarsColor);
                    colorPicker.AssertCurrentColor(testBarsColorRgb);
                    colorPicker.Pick();
                    FrameworkUnitTestAssertion.Assert(colorPicker.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");

                    // The solid preview on the Color field reports the rgb form returned by
                    // HexToRGB.
                    colorField.AssertSolidColorPreview(testBarsColorRgb, "after selecting a color.");
                    FrameworkUnitTestAssertion.Assert(colorField.Validation.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on the 'Color' field after giving value to it, on the 'Add User Defined Colors' dialog.");

                    // With both fields valid, the second submit closes the dialog instead of
                    // raising the validation dialog.
                    propertyGrid.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGrid.IsDialogClosed(), "Fail: 'Add User Defined Colors' dialog does not get closed after clicking on 'OK' button");

                    designer.WaitUntilSpinnerGone();
                    // Slice 1 ("Robin 2") takes the user-defined yellow, given here as rgb(255,
                    // 255, 0), while slice 2 keeps its palette color.
                    designer.PieChart.AssertAppliedColorByIndex(1, "rgb(255, 255, 0)", "Fail: Added User defined color is not applied to the second pie tracker('Robin 2') under the preview.");
                    designer.PieChart.AssertAppliedColorByIndex(2, "rgb(241, 105, 32)", "Fail: Default base color is not applied to the third pie tracker('Morgan 1') under the adding user defined color for Robin.");

                    designer.Header.RunReport();
                    // Here the test waits for the header's save to finish before building the run
                    // dialog, while the first run waited for the spinner.
                    designer.Header.WaitForSaving();
                    report = new RunReportDialog(designer, "ReportContainingAllChartTypes");
                    report.ReportViewerPart.ReportViewMode = ReportViewMode.Charts;
                    report.ReportViewerPart.ChartView.Type = ChartTypes.Areas;
                    FrameworkUnitTestAssertion.Assert(report.ReportViewerPart.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart view is not loaded as default chart view.");

                    // Repeats the Areas-then-Pies sequence so the user-defined color is also
                    // checked in the run-time viewer.
                    SelectChartType(report, "Pies");
                    report.ReportViewerPart.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(report.ReportViewerPart.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart is not loaded after selecting 'Pies' from chart type list.");
                    report.ReportViewerPart.ChartView.Pies.AssertAppliedColorByIndex(1, "rgb(255, 255, 0)", "Fail: Added User defined color is not applied to the second pie tracker('Robin 2') at run time.");
                    report.ReportViewerPart.ChartView.Pies.AssertAppliedColorByIndex(2, "rgb(241, 105, 32)", "Fail: Default base color is not applied to the third pie tracker('Morgan 1') under the adding user defined color for Robin.");

                    CloseRunReportDialog(report);

                    designer.WaitUntilSpinnerGone();
                    // The editor is fetched again after the run dialog closes, and all items are
                    // removed from it. MatchItemCountWithWait(0) polls until the list empties, and
                    // actualCount is read only for the failure message.
                    userColor = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("User Defined Colors");
                    userColor.RemoveAllListItems();
                    actualCount = userColor.GetItemCount();
                    FrameworkUnitTestAssertion.Assert(userColor.MatchItemCountWithWait(0), $"Fail: Not getting expected user defined color count after removing all colors, expected '0' but getting '{actualCount}'.");

                    designer.WaitUntilSpinnerGone();
                    // Once the user-defined color is gone, slice 1 returns to its palette color
                    // rgb(214, 61, 40).
                    designer.PieChart.AssertAppliedColorByIndex(1, "rgb(214, 61, 40)", "Fail: Default color is not applied to the second pie tracker('Robin 2') under the preview after removing the added user defined color.");
                }
                finally
                {
                    // Restores the shared report from its checkpoint so later tests start from the
                    // same palettes and user-defined colors.
                    designer.RevertToCheckPoint("ReportContainingAllChartTypes_Checkpoint");
                }
                #endregion
            });
        }

        /// <summary>
        /// Checks the bullet chart's threshold validations. Fatal messages say target and ok values
        /// must exceed the minimum, and a warning says the ok value must be below the good value.
        /// Each is traced as the fields change.
        /// </summary>
        [Test]
        public void BulletesChartsViewValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var designer = new ReportDesigner(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "0f5432f3-8082-11ea-ab4e-0c9d9266b5e4");
                designer.WaitForPortalSpinner();

                #region Load designer and assert
                designer.Header.AssertEntityName("ReportContainingAllChartTypes", "Fail: Correct report name is not displayed on designer header.");

                // These are the defaults the report opens with: target and ok both fail the
                // minimum check, and ok also carries the good-value warning.
                designer.SelectView("Bullets Chart");
                FrameworkUnitTestAssertion.Assert(designer.IsViewSelected("Bullets Chart"), "Fail: 'Bullets Chart' view is not selected after selecting it.");
                var targetValue = designer.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Target value");
                FrameworkUnitTestAssertion.Assert(targetValue.Validation.HasValidationWithMessage("Target should be more than Minimum"), "Fail: Not getting expected fatal validation on the 'Target value' field at default.");
                var okValue = designer.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Ok value");
                FrameworkUnitTestAssertion.Assert(okValue.Validation.HasValidationWithMessage("Ok Value should be more than Minimum"), "Fail: Not getting expected fatal validation on the 'OK value' field at default.");
                FrameworkUnitTestAssertion.Assert(okValue.Validation.HasValidationWithMessage("Ok Value should be less than Good Value"), "Fail: Not getting expected warning validation on the 'OK value' field at default.");

                // A target of 50 clears every message on that field.
                targetValue.ValueAsInt = 50;
                FrameworkUnitTestAssertion.Assert(targetValue.Validation.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on the 'Target value' field after entering value as 50.");
                // An ok value of 10 clears its fatal message, but the warning stays until good is
                // raised above 10.
                okValue.ValueAsInt = 10;
                FrameworkUnitTestAssertion.Assert(!okValue.Validation.HasFatalValidations(), "Fail: Fatal validation is still displayed on the 'Ok value' field after entering value as 10.");
                FrameworkUnitTestAssertion.Assert(okValue.Validation.HasWarningValidations(), "Fail: Warning validation is not displayed on the 'Ok value' field after entering value as 10.");
                FrameworkUnitTestAssertion.Assert(okValue.Validation.HasValidationWithMessage("Ok Value should be less than Good Value"), "Fail: Expected warning validation is not displayed on the 'Ok value' field after entering value as 10.");

                var goodValue = designer.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Good value");
                // Setting good to 30 makes 10 < 30, so the ok field's warning clears. This shows
                // the ok field's validation is re-evaluated when a different field changes.
                goodValue.ValueAsInt = 30;
                FrameworkUnitTestAssertion.Assert(okValue.Validation.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on the 'Ok value' field when 'Good value' is 30 and 'Ok value' is 10.");
                #endregion
            });
        }

        /// <summary>
        /// Sorts one grid column from the sidebar's Sorting property, then from the filter layer's
        /// column editor. It checks that the two places agree and that the preview rows follow the
        /// chosen order.
        /// </summary>
        [Test]
        public void ColumnsSortingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Uses the folder and blank-report constants declared elsewhere in this partial
                // class, so the data source and fields are built up from nothing inside the try
                // block.
                var designer = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                designer.WaitForPortalSpinner();

                #region Load designer and assert
                try
                {
                    // Adds the "Faculty" source with "Age" and "First Name". With no sorting yet,
                    // the preview lists the names in source order: Steve, Martina, Shane, Mike.
                    designer.AddDataSource("Faculty");
                    string columnName = "First Name";
                    designer.AddDataFields("Age", columnName);

                    FrameworkUnitTestAssertion.Assert(designer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when data view is selected on report designer.");
                    string[] expectedValues = new string[] { "Steve", "Martina", "Shane", "Mike" };
                    designer.GridView.AssertColumnValues(columnName, 1, expectedValues, "Fail: Added data fields are not displayed With correct values under preview.");

                    var sortingProperty = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Sorting");
                    sortingProperty.AssertSelectedValue("None", "Fail: Not getting correct value as selected for 'Sorting' property by default.");
                    
                    sortingProperty.ClickOnDropDownButton();
                    // The list offers three items: the default "None" plus the "Ascending" and
                    // "Descending" choices used in this test.
                    sortingProperty.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Sorting' property.");
                    sortingProperty.SelectItem("Ascending");

                    designer.WaitUntilSpinnerGone();
                    sortingProperty.AssertSelectedValue("Ascending", "Fail: 'Ascending' is not selected for 'Sorting' property after selecting it.");
                    // OrderBy with the default string comparer gives Martina, Mike, Shane, Steve,
                    // which is the ascending order the grid must show.
                    designer.GridView.AssertColumnValues(columnName, 1, expectedValues.OrderBy(i => i).ToArray(), $"Fail: '{columnName}' column value does not get sorted in ascending order, after changing the 'Sorting' property.");

                    FrameworkUnitTestAssertion.Assert(designer.HasFilterAction(), "Fail: Filter action icon is not displayed.");
                    designer.ClickOnFilterAction();

                    var filterLayer = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(), "Fail: Filter layer is not displayed when clicked on the filter icon.");
                    // The sorting set through the property must also appear on the filter layer,
                    // as Ascending for this column.
                    FrameworkUnitTestAssertion.Assert(filterLayer.CheckHasSortingOrder(columnName, SortingOrder.Ascending), $"Fail: Not getting sorting order as ascending for '{columnName}' column on grid filter layer, when selected ascending for 'Sorting' property");
                    filterLayer.CloseLayer();

                    // The filter layer was closed, so the filter action is clicked again and a new
                    // GridViewFilterLayer wraps the reopened layer.
                    FrameworkUnitTestAssertion.Assert(designer.HasFilterAction(), "Fail: Filter action icon is not displayed.");
                    designer.ClickOnFilterAction();

                    filterLayer = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    // Editing the column from the filter layer opens an "Edit First Name" property
                    // grid. Its Sorting editor must already show Ascending before it is switched
                    // to Descending.
                    filterLayer.ClickOnEditColumn(columnName);
                    var layer = new PropertyGridDialog(designer, "Edit First Name", isAsync: true, forceRefreshProperties: true);
                    sortingProperty = layer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    sortingProperty.AssertSelectedValue("Ascending", "Fail: Not getting correct value as selected for 'Sorting' property on the 'Edit First Name' dialog, when selected ascending for 'Sorting' property.");
                    sortingProperty.ClickOnDropDownButton();
                    sortingProperty.SelectItem("Descending");

                    sortingProperty.AssertSelectedValue("Descending", "Fail: 'Descending' is not selected for 'Sorting' property after selecting it on the 'Edit First Name' dialog.");
                    // After OK closes the dialog, the filter layer still has to be applied once
                    // its spinner clears, so the change reaches the grid.
                    layer.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(layer.IsDialogClosed(), "Fail: 'Edit First Name' dialog does not get closed after clicking on OK button.");
                    filterLayer.WaitUntilSpinnerGone();
                    filterLayer.Apply();
                    designer.WaitUntilSpinnerGone();

                    // The layer is reopened to confirm the descending order was stored on the
                    // column.
                    designer.ClickOnFilterAction();
                    filterLayer = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(filterLayer.CheckHasSortingOrder(columnName, SortingOrder.Descending), $"Fail: Not getting sorting order as descending for '{columnName}' column on grid filter layer, when selected descending for 'Sorting' property");
                    filterLayer.CloseLayer();

                    // The sidebar property is fetched again and must now read Descending. The grid
                    // should list Steve, Shane, Mike, Martina, the OrderByDescending result of the
                    // same four names.
                    sortingProperty = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Sorting");
                    sortingProperty.AssertSelectedValue("Descending", "Fail: Not getting correct value as selected for 'Sorting' property, when selected descending for 'Sorting' property on the 'Edit First Name' dialog.");
                    designer.GridView.AssertColumnValues(columnName, 1, expectedValues.OrderByDescending(i => i).ToArray(), $"Fail: '{columnName}' column value does not get sorted in descending order, after changing the 'Sorting' property on the 'Edit First Name' dialog.");

                    FrameworkUnitTestAssertion.Assert(designer.HasFilterAction(), "Fail: Filter action icon is not displayed.");
                    designer.ClickOnFilterAction();
                    filterLayer = new GridViewFilterLayer(driver);
                    // Opening the column editor once more checks that Descending persists in the
                    // dialog, not only in the grid and the sidebar.
                    filterLayer.ClickOnEditColumn(columnName);
                    layer = new PropertyGridDialog(designer, "Edit First Name", isAsync: true, forceRefreshProperties: true);
                    sortingProperty = layer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    sortingProperty.AssertSelectedValue("Descending", "Fail: Not getting correct value as selected for 'Sorting' property on the 'Edit First Name' dialog");
                }
                finally
                {
                    // Reverts the designer to its checkpoint so the data source, fields and
                    // sorting added here do not carry into other tests.
                    designer.RevertToCheckPoint("Checkpoint For Unit Test");
                }
                #endregion
            });
        }    
    }
}
