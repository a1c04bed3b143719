/*
 * Drives the browser-based report designer through one long scenario for per-column color rules
 * and row icons on the "Is Married" column of the Faculty data source. The scenario adds an
 * IconFlow rule and then changes report-level icon and click settings. It then replaces that rule
 * with a ColorFlow, adds a second Rule-based color rule with explicit colors and an icon image,
 * and checks the preview grid after each change. It finishes by checking the run-time viewer and
 * removing every rule. Each stage relies on the designer state the previous stage left behind, so
 * the stages cannot be reordered or run alone. All of it sits in a try whose finally block reverts
 * the report to a named checkpoint, so the edits are rolled back even when an assertion throws.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// What this is testing:
        /// 1) Check Select Element Registration Editor, have ColorFlow type item.
        /// 2) Check Report Setting has Icon Type and also check its items.
        /// 3) Add color rule to report without Color Flow and check its color assigning.
        /// 4) Check color rule with Color Flow.
        /// 5) Check color rule with Color Flow with Image as Icon Type.
        /// 6) Check color rule with selected highlight.
        /// 7) Check color rule with selected highlight with Ghost Circle.
        /// 8) Check icon color after adding an image.
        /// 9) Check color rule with Color Flow at runtime.
        /// 10) Remove all color rules from report.
        /// </summary>
        [Test]        
        public void ColumnColorsAndIconPropertyTest()
        {
            // WebTestRunner supplies the RemoteWebDriver, and every page model below is built on
            // that one driver instance.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // Opens the blank report from the designer folder using IDs defined in the base
                // class. The portal spinner must be gone before any sidebar editor can be located.
                var designer = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                designer.WaitForPortalSpinner();
                // The try starts only after the designer object exists, so the finally block can
                // always call RevertToCheckPoint on it.
                try
                {
                    // "Is Married" is added second, and the failure messages below call it the
                    // second column. The grid checks name that column explicitly.
                    designer.AddDataSource("Faculty");
                    designer.AddDataFields(new string[] { "First Name", "Is Married" });
                    LinkArrayEditor colorRulePE = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Color Rules");
                    colorRulePE.Add();
                    // The dialog wrapper finds the open dialog by its title, so the title string
                    // must match what Add opens.
                    PropertyGridDialog dialog = new PropertyGridDialog(designer, "Add Color Rules");
                    ComboEditor optionCE = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Rule Source");
                    optionCE.ClickOnDropDownButton();
                    // Changing Rule Source swaps the editors shown in the grid. The spinner wait
                    // keeps the "Icon Flow" editor lookup from running against the old layout.
                    optionCE.SelectItem("IconFlow");
                    dialog.WaitUntilSpinnerGone();
                    SelectElementRegistrationEditor colorFlowPE = dialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Icon Flow");
                    // The flow is picked as an existing entity with ElementType.ColorFlow, the
                    // same element type used later for the "Color Flow" editor.
                    colorFlowPE.CreatePickOrEditEntity(EntityAction.Pick, ElementType.ColorFlow, "IconFlowForFalse");
                    LinkArrayEditor colorFlowPELInputs = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Rule/Flow Inputs");
                    // Once the flow is picked, its inputs list is expected to hold exactly one
                    // entry labelled "boolValue -".
                    colorFlowPELInputs.AssertItems(new string[] { "boolValue -" }, "Fail: Correct input is not displayed under 'Rule/Flow Inputs' after selecting IconFlowForFalse color icon flow rule.");
                    colorFlowPELInputs.Edit();
                    // This inner dialog is constructed on the outer dialog rather than the
                    // designer. It is submitted and confirmed closed before the outer dialog is
                    // submitted, following the nesting order.
                    PropertyGridDialog dialogForCFInput = new PropertyGridDialog(dialog, "Edit Rule/Flow Inputs");
                    ComboEditor reportFieldCE = dialogForCFInput.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                    reportFieldCE.ClickOnDropDownButton();
                    // Binds the flow's single input to the report field is_married.
                    reportFieldCE.SelectItem("is_married");
                    dialogForCFInput.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(dialogForCFInput.IsDialogClosed(), "Fail: 'Edit Rule/Flow Inputs' property grid dialog does not gets closed after submitting its value.");
                    dialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Add Color Rules' property grid dialog does not gets closed after submitting its value.");
                    // Rule entries are listed as "Source: EntityName", here the IconFlow source
                    // followed by the picked entity name.
                    colorRulePE.AssertItems(new string[] { "IconFlow: IconFlowForFalse" }, "Fail: Correct value is not displayed under 'Color Rules' property after adding a Icon Flow.");
                    // The rule only shows after the preview is refreshed. Row "0" is then expected
                    // to carry a circle icon in rgba(0, 0, 0, 1).
                    designer.RefreshPreview();
                    designer.WaitUntilSpinnerGone();
                    designer.GridView.CheckIconByIconType("0", RowIconType.Circle, "Fail: First row's second column does not has expected icon type as circle with background color.", "rgba(0, 0, 0, 1)");

                    designer.ShowReportSetting();
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "Grid View" });
                    // "Grid Settings Type" is set to Specified first. The "Icon Type" editor is
                    // looked up only after that, reusing the same variable.
                    ComboEditor iconTypeCE = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Grid Settings Type");
                    iconTypeCE.ClickOnDropDownButton();
                    iconTypeCE.SelectItem("Specified");
                    iconTypeCE = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Icon Type");
                    iconTypeCE.ClickOnDropDownButton();
                    iconTypeCE.SelectItem("Image");
                    ComboEditor leftCE = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Left Click Action Type");
                    leftCE.ClickOnDropDownButton();
                    leftCE.SelectItem("No Actions");
                    BoolEditor enableStretchModeBE = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Enable Grid Stretch Mode");
                    // Assigning Value changes the setting directly, and the following spinner wait
                    // lets the preview re-render before the icon checks.
                    enableStretchModeBE.Value = true;
                    designer.WaitUntilSpinnerGone();
                    // Rows 0 and 1 are expected to show an image while row 3 shows no icon in
                    // black, so the flow's output differs from row to row.
                    designer.GridView.CheckIconTypeOfColumn(0, "Is Married", RowIconType.Image, "Fail: First row's second column does not have expected icon type as image when it has Image as Icon Type.");
                    designer.GridView.CheckIconTypeOfColumn(1, "Is Married", RowIconType.Image, "Fail: Second row's second column does not have expected icon type as image when it has Image as Icon Type.");
                    designer.GridView.CheckIconTypeOfColumn(3, "Is Married", RowIconType.None, "Fail: Fourth row's second column does not have expected icon type as None when rule is not applied on it and has Image as Icon Type.", "rgba(0, 0, 0, 1)");

                    // Selecting the field brings its properties, including "Color Rules", back
                    // into the sidebar.
                    designer.SelectDataField("Is Married");
                    designer.RightSideBar.WaitForLoading();
                    colorRulePE = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Color Rules");
                    colorRulePE.Edit();
                    PropertyGridDialog pgdEdit = new PropertyGridDialog(designer, "Edit Color Rules");
                    optionCE = pgdEdit.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Rule Source");
                    optionCE.ClickOnDropDownButton();
                    optionCE.SelectItem("ColorFlow");
                    pgdEdit.WaitUntilSpinnerGone();
                    // With ColorFlow as the source, the editor appears under the label "Color
                    // Flow" instead of "Icon Flow".
                    colorFlowPE = pgdEdit.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Color Flow");
                    colorFlowPE.CreatePickOrEditEntity(EntityAction.Pick, ElementType.ColorFlow, "ColorFlowForReport");
                    colorFlowPELInputs = pgdEdit.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Rule/Flow Inputs");
                    // The picked color flow exposes a single input labelled "value -". It is
                    // mapped to is_married in the same way as before.
                    colorFlowPELInputs.AssertItems(new string[] { "value -" }, "Fail: Correct input is not displayed under 'Rule/Flow Inputs' after selecting ColorFlowForReport color rule.");
                    colorFlowPELInputs.Edit();
                    // The inner dialog's parent is now pgdEdit, the "Edit Color Rules" dialog.
                    dialogForCFInput = new PropertyGridDialog(pgdEdit, "Edit Rule/Flow Inputs");
                    reportFieldCE = dialogForCFInput.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                    reportFieldCE.ClickOnDropDownButton();
                    reportFieldCE.SelectItem("is_married");
                    dialogForCFInput.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(dialogForCFInput.IsDialogClosed(), "Fail: 'Edit Rule/Flow Inputs' property grid dialog does not gets closed after submitting its value.");
                    pgdEdit.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(pgdEdit.IsDialogClosed(), "Fail: 'Edit Color Rules property grid dialog does not gets closed after submitting its value.");
                    colorRulePE.AssertItems(new string[] { "ColorFlow: ColorFlowForReport" }, "Fail: Correct value is not displayed under 'Color Rules' property after adding color flow and rule.");
                    designer.RefreshPreview();
                    // Clicks row 0 to select it so that selected and unselected cells can be
                    // compared. The first argument of AssertCellColor is false for background and
                    // true for foreground, as its messages show.
                    designer.GridView.ClickOnSpecificColumnOfRow("0", "Is Married", 1);
                    designer.GridView.AssertCellColor(false, "1", "Is Married", 1, "rgba(255, 0, 0, 1)", "Fail: Second row's second column does not have expected background color when it is not selected.");
                    // Icon Type is still Image, but this color flow supplies no image. Row 1
                    // therefore has no icon, while its color is expected to be rgba(0, 112, 192,
                    // 1).
                    designer.GridView.CheckIconTypeOfColumn(1, "Is Married", RowIconType.None, "Fail: Second row's second column does not have expected icon type as none when image is selected as Icon type and color flow is added without image", "rgba(0, 112, 192, 1)");
                    // Row 0 is selected, yet its background is still expected to be the unselected
                    // red rgba(255, 0, 0, 1), because "Show Selected Row Indicator" has not been
                    // turned on yet.
                    designer.GridView.AssertCellColor(false, "0", "Is Married", 1, "rgba(255, 0, 0, 1)", "Fail: First row's second column does not have expected background color when it is selected and its 'Show Selected column Indicator' property is set to false.");
                    designer.GridView.AssertCellColor(true, "0", "Is Married", 1, "rgba(0, 112, 192, 1)", "Fail: First row's second column does not have expected foreground color when it is selected and its 'Show Selected column Indicator' property is set to false.");
                    designer.ShowReportSetting();
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "Grid View" });
                    BoolEditor showSelectedRowIndicatorBE = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show Selected Row Indicator");
                    showSelectedRowIndicatorBE.Value = true;
                    designer.WaitUntilSpinnerGone();
                    iconTypeCE = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Icon Type");
                    iconTypeCE.ClickOnDropDownButton();
                    iconTypeCE.SelectItem("Ghost Circle");
                    designer.WaitUntilSpinnerGone();
                    // Row 0 is clicked again after both setting changes before its selected state
                    // is checked.
                    designer.GridView.ClickOnSpecificColumnOfRow("0", "Is Married", 1);
                    designer.GridView.AssertCellColor(false, "0", "Is Married", 1, "rgba(0, 176, 80, 1)", "Fail: First row's second column does not have expected background color when it is selected and its 'Show Selected column Indicator' property is set to true.");
                    // Icon color strings here are written with alpha 255, while the cell color
                    // strings use 1. Each string is passed exactly as the check expects it.
                    designer.GridView.CheckIconTypeOfColumn(0, "Is Married", RowIconType.GhostCircle, "Fail: First row's second column does not have expected icon type as Ghost circle with background color when it is selected and it has 'Show Selected Row Indicator' property as true and Ghost Circle as Icon Type.", "rgba(255, 255, 0, 255)");
                    designer.GridView.CheckIconTypeOfColumn(1, "Is Married", RowIconType.GhostCircle, "Fail: Second row's second column does not have expected icon type as Ghost circle with background color when it is not selected and given Ghost Circle as Icon Type.", "rgba(0, 112, 192, 255)");

                    // Adds a second rule next to the ColorFlow one. Rule Source is left as it
                    // opens, and the "Rule" editor is fetched directly.
                    designer.SelectDataField("Is Married");
                    designer.RightSideBar.WaitForLoading();
                    colorRulePE = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Color Rules");
                    colorRulePE.Add();
                    dialog = new PropertyGridDialog(designer, "Add Color Rules");
                    SelectElementRegistrationEditor ruleEntityPE = dialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Rule");
                    ruleEntityPE.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Rule, "TrueRule");
                    colorFlowPELInputs = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Rule/Flow Inputs");
                    // TrueRule exposes one input labelled "bool -", which is mapped to is_married
                    // below.
                    colorFlowPELInputs.AssertItems(new string[] { "bool -" }, "Fail: Correct input is not displayed under 'Rule/Flow Inputs' after selecting TrueRule color rule.");
                    colorFlowPELInputs.Edit();
                    dialogForCFInput = new PropertyGridDialog(dialog, "Edit Rule/Flow Inputs");
                    reportFieldCE = dialogForCFInput.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                    reportFieldCE.ClickOnDropDownButton();
                    reportFieldCE.SelectItem("is_married");
                    dialogForCFInput.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(dialogForCFInput.IsDialogClosed(), "Fail: 'Edit Rule/Flow Inputs' property grid dialog does not gets closed after submitting its value.");
                    // Each color is chosen through a new "Pick Color" dialog opened by the
                    // editor's Pick. Here #C00000 is expected later as rgba(192, 0, 0, 1), which
                    // is C0 = 192 on the red channel.
                    ColorEditor backgroundCE = dialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Background");
                    backgroundCE.Pick();
                    ColorPickerDialog colorPickerDlg = new ColorPickerDialog(dialog, "Pick Color");
                    colorPickerDlg.PickColor("#C00000");
                    colorPickerDlg.Pick();
                    colorPickerDlg.WaitUntilSpinnerGone();
                    ColorEditor foregroundCE = dialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Foreground");
                    foregroundCE.Pick();
                    colorPickerDlg = new ColorPickerDialog(dialog, "Pick Color");
                    colorPickerDlg.PickColor("#FFFF00");
                    colorPickerDlg.Pick();
                    colorPickerDlg.WaitUntilSpinnerGone();
                    ColorEditor backgroundSelectedCE = dialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Background - Selected");
                    backgroundSelectedCE.Pick();
                    colorPickerDlg = new ColorPickerDialog(dialog, "Pick Color");
                    colorPickerDlg.PickColor("#0070C0");
                    colorPickerDlg.Pick();
                    colorPickerDlg.WaitUntilSpinnerGone();
                    ColorEditor foregroundSelectedCE = dialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Foreground - Selected");
                    foregroundSelectedCE.Pick();
                    colorPickerDlg = new ColorPickerDialog(dialog, "Pick Color");
                    colorPickerDlg.PickColor("#37FF92");
                    colorPickerDlg.Pick();
                    colorPickerDlg.WaitUntilSpinnerGone();
                    ImagePickerEditor iconImagePE = dialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>("Icon Image");
                    iconImagePE.PickValue();
                    ImagePickerDialog imagePickerDlg = new ImagePickerDialog(dialog, "Pick Image");
                    imagePickerDlg.SearchAndselectIcon("youtube-logo");
                    imagePickerDlg.ClickOnPickButton();
                    dialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Add Color Rules' property grid dialog does not gets closed after submitting its value.");
                    // Both rules are listed, with the ColorFlow entry first and the new Rule entry
                    // after it.
                    colorRulePE.AssertItems(new string[] { "ColorFlow: ColorFlowForReport", "Rule: TrueRule" }, "Fail: Correct value is not displayed under 'Color Rules' property after adding a color rule.");
                    // After the refresh, rows 2 and 3 take the TrueRule colors. Row 3, not yet
                    // clicked, shows the ghost circle in the picked foreground and the picked
                    // background.
                    designer.RefreshPreview();                    
                    designer.GridView.CheckIconTypeOfColumn(3, "Is Married", RowIconType.GhostCircle, "Fail: Fourth row's second column not have expected icon type as ghost circle when color rule is added on it and its selected and has ghost circle as Icon Type.", "rgba(255, 255, 0, 255)");
                    designer.GridView.AssertCellColor(false, "3", "Is Married", 1, "rgba(192, 0, 0, 1)", "Fail: Fourth row's second column does not have expected background color when it is not selected and has ghost circle as Icon Type.");
                    // Clicking row 2 switches it to the "- Selected" colors: the icon takes
                    // #37FF92 and the background takes #0070C0.
                    designer.GridView.ClickOnSpecificColumnOfRow("2", "Is Married", 1);
                    designer.GridView.CheckIconTypeOfColumn(2, "Is Married", RowIconType.GhostCircle, "Fail: Third row's second column not have expected icon type as ghost circle when color rule is added on it and its selected and has ghost circle as Icon Type.", "rgba(55, 255, 146, 255)");
                    designer.GridView.AssertCellColor(false, "2", "Is Married", 1, "rgba(0, 112, 192, 1)", "Fail: Third row's second column does not have expected background color when it is selected and has ghost circle as Icon Type.");

                    designer.ShowReportSetting();
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "Grid View" });
                    iconTypeCE = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Icon Type");
                    iconTypeCE.ClickOnDropDownButton();
                    // With Icon Type set to Image, rows 2 and 3 show the picked image. Row 1,
                    // colored only by the ColorFlow rule, shows none.
                    iconTypeCE.SelectItem("Image");
                    designer.WaitUntilSpinnerGone();
                    designer.GridView.CheckIconTypeOfColumn(1, "Is Married", RowIconType.None, "Fail: Second row's second column does not have expected icon type as none when it has Image as Icon Type.", "rgba(0, 112, 192, 1)");
                    designer.GridView.CheckIconTypeOfColumn(2, "Is Married", RowIconType.Image, "Fail: Third row's second column does not have expected icon type as image when it has Image as Icon Type.");
                    designer.GridView.CheckIconTypeOfColumn(3, "Is Married", RowIconType.Image, "Fail: Fourth row's second column does not have expected icon type as image when it has Image as Icon Type.");
                    iconTypeCE = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Icon Type");
                    iconTypeCE.ClickOnDropDownButton();
                    // With Icon Type set to None, no icons are drawn but the rule colors still
                    // apply.
                    iconTypeCE.SelectItem("None");
                    designer.WaitUntilSpinnerGone();
                    designer.WaitUntilSpinnerGone();
                    designer.GridView.CheckIconTypeOfColumn(2, "Is Married", RowIconType.None, "Fail: Third row's second column does not have expected icon type as None when color rule is added on it and has None as Icon Type.", "rgba(255, 255, 0, 1)");
                    designer.GridView.AssertCellColor(false, "2", "Is Married", 1, "rgba(192, 0, 0, 1)", "Fail: Third row's second column does not have expected background color when it is not selected after applying color flow and rule.");
                    designer.GridView.AssertCellColor(true, "2", "Is Married", 1, "rgba(255, 255, 0, 1)", "Fail: Third row's second column does not have expected foreground color when it is not selected after applying color flow and rule.");
                    // Row 1 keeps the ColorFlow colors: background rgba(255, 0, 0, 1) and
                    // foreground rgba(0, 112, 192, 1).
                    designer.GridView.CheckIconTypeOfColumn(1, "Is Married", RowIconType.None, "Fail: Second row's second column does not have expected icon type as None when color rule is added on it and it's not selected and has None as Icon Type.", "rgba(0, 112, 192, 1)");
                    designer.GridView.AssertCellColor(false, "1", "Is Married", 1, "rgba(255, 0, 0, 1)", "Fail: Second row's second column does not have expected background color when it is not selected after applying color flow and rule.");
                    designer.GridView.AssertCellColor(true, "1", "Is Married", 1, "rgba(0, 112, 192, 1)", "Fail: Second row's second column does not have expected foreground color when it is not selected after applying color flow and rule.");
                    // Runs the report through a base-class helper that waits for the viewer's
                    // grid. From here on the checks target the viewer's grid instead of the
                    // designer preview.
                    RunReportDialog runReportDlg = RunReportAndAssertGridViewLoaded(designer, "BlankReport");
                    runReportDlg.ReportViewerPart.GridView.ClickOnSpecificColumnOfRow("1", "Is Married", 1);
                    runReportDlg.ReportViewerPart.GridView.CheckIconTypeOfColumn(1, "Is Married", RowIconType.None, "Fail: Second row's second column does not have expected icon type as None at runtime when color rule is added on it and it's selected has None as Icon Type.", "rgba(255, 255, 0, 1)");
                    runReportDlg.ReportViewerPart.GridView.AssertCellColor(false, "1", "Is Married", 1, "rgba(0, 176, 80, 1)", "Fail: Second row's second column does not have expected background color at runtime when it is selected after applying color flow and rule.");
                    runReportDlg.ReportViewerPart.GridView.AssertCellColor(true, "1", "Is Married", 1, "rgba(255, 255, 0, 1)", "Fail: Second row's second column does not have expected foreground color at runtime when it is selected after applying color flow and rule.");
                    runReportDlg.ReportViewerPart.GridView.ClickOnSpecificColumnOfRow("3", "Is Married", 1);
                    // Row 3 selected at run time is expected to use TrueRule's selected colors,
                    // rgba(0, 112, 192, 1) and rgba(55, 255, 146, 1).
                    runReportDlg.ReportViewerPart.GridView.AssertCellColor(false, "3", "Is Married", 1, "rgba(0, 112, 192, 1)", "Fail: Fourth row's second column does not have expected background color at runtime when it is selected and has Image as Icon Type after applying color flow and rule.");
                    runReportDlg.ReportViewerPart.GridView.AssertCellColor(true, "3", "Is Married", 1, "rgba(55, 255, 146, 1)", "Fail: Fourth row's second column does not have expected foreground color at runtime when it is selected and has Image as Icon Type after applying color flow and rule.");
                    // The viewer dialog is closed before the designer is used again below.
                    CloseRunReportDialog(runReportDlg);

                    designer.SelectDataField("Is Married");
                    designer.RightSideBar.WaitForLoading();
                    colorRulePE = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Color Rules");
                    colorRulePE.RemoveAllListItems();
                    // Waits for the item count to reach zero rather than reading it once. The
                    // message then reports whatever GetItemCount returns.
                    FrameworkUnitTestAssertion.Assert(colorRulePE.MatchItemCountWithWait(0, 5), $"Fail: All color rules does not gets removed after removing all color rules from 'Color Rules' LinkArrayEditor, expected count as '0' but getting '{colorRulePE.GetItemCount()}'");
                    // With no rules left, rows 1 and 3 are expected to fall back to a background
                    // of rgba(255, 255, 255, 0), which has zero alpha.
                    designer.GridView.AssertCellColor(false, "1", "Is Married", 1, "rgba(255, 255, 255, 0)", "Fail: Second row's second column does not have expected background color on which rule was applied after removing all color rule.");
                    designer.GridView.AssertCellColor(false, "3", "Is Married", 1, "rgba(255, 255, 255, 0)", "Fail: Fourth row's second column does not have expected background color on which rule was applied after removing all color rule.");
                }
                finally
                {
                    // Runs whether the body passed or threw, reverting the report to the
                    // checkpoint of this name so that the data source, fields, settings and rules
                    // added above are not kept.
                    designer.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
    }
}
