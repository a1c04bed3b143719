using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        [Test]
        public void RowColorsAndIconPropertyTest()
        {
            // Drives one browser session through the whole scenario. Each step relies on the
            // designer state left by the step before it, so the order of the blocks matters.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();

                // The try starts only after the designer has opened, so the finally block reverts
                // only a report that was actually loaded.
                try
                {
                    //Add a data source, add data fields
                    reportDesigner.AddDataSource("Faculty");
                    // These two fields set up the 'Report Field' list below. It has to hold
                    // exactly 2 items, and 'is_married' is the name the Is Married field is listed
                    // under there.
                    reportDesigner.AddDataFields(new[] { "First Name", "Is Married" });

                    //Show report sttings
                    reportDesigner.ShowReportSetting();

                    //Expand the "Color and Icon" category
                    reportDesigner.RightSideBar.Properties.Expand("Colors and Icon");

                    //Get Color Rules editor, add a new color rule
                    var colorRuleLinkEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Colors and Icon Rules");
                    colorRuleLinkEditor.Add();

                    //Get the "Add Colors and Icon Rules" property grid
                    var addColorIconRuleDialog = new PropertyGridDialog(reportDesigner, "Add Colors and Icon Rules", true);

                    //Get 'Rule Source' editor, select a rule source as 'ColorFlow'
                    var ruleSourceEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Rule Source");
                    ruleSourceEditor.ClickOnDropDownButton();
                    // Checks that 3 rule sources are offered before one is picked. Adding or
                    // removing a source changes this number.
                    ruleSourceEditor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Rule Source' property list.");
                    ruleSourceEditor.SelectItem("ColorFlow");
                    // Picking a source rebuilds the dialog's editors. The 'Color Flow' editor is
                    // looked up only after the spinner is gone, so this wait has to come before
                    // that lookup.
                    addColorIconRuleDialog.WaitUntilSpinnerGone();

                    //Get the 'Color Flow' editor, select a decision flow as the color flow
                    var colorFlowEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Color Flow");
                    colorFlowEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "ColorFlowForReport");

                    //Get the 'Rule/Flow Inputs' editor, checks for 'value' input
                    var ruleFlowInputsEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Rule/Flow Inputs");
                    // The trailing " -" means the flow input 'value' has no report field mapped to
                    // it yet. The Edit(0) call that follows maps it.
                    ruleFlowInputsEditor.AssertItems(new[] { "value -" }, "Fail: Correct input is not displayed under 'Rule/Flow Inputs' after selecting ColorFlowForReport color rule.");
                    ruleFlowInputsEditor.Edit(0);

                    //Get the 'Edit Rule/Flow Inputs' page model
                    var addRuleFlowInputsDialog = new PropertyGridDialog(addColorIconRuleDialog, "Edit Rule/Flow Inputs", true);

                    //Get 'Report Field' editor, select a report field as 'is_married'
                    var reportFieldEditor = addRuleFlowInputsDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                    reportFieldEditor.ClickOnDropDownButton();
                    reportFieldEditor.AssertListItemsCount(2, "Fail: Not getting expected count of items under 'Report Field' list.");
                    reportFieldEditor.SelectItem("is_married");

                    //Submit value on property grid
                    addRuleFlowInputsDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(addRuleFlowInputsDialog.IsDialogClosed(), "Fail: 'Edit Rule/Flow Inputs' property grid dialog does not gets closed after submitting its value.");

                    //Submit value on property grid
                    addColorIconRuleDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(addColorIconRuleDialog.IsDialogClosed(), "Fail: 'Add Colors and Icon Rules' property grid dialog does not gets closed after submitting its value.");

                    //Checks if correct value is displayed under 'Colors and Icon Rules' property. Displaying: ColorFlow: ColorFlowForReport
                    colorRuleLinkEditor.AssertItems(new[] { "ColorFlow: ColorFlowForReport" }, "Fail: Correct value is not displayed under 'Colors and Icon Rules' property after adding a color rule.");

                    // The preview shows the new rule only after a refresh, so the row color checks
                    // below must come after this call.
                    reportDesigner.RefreshPreview();            //Refresh preview

                    //Assert that first row is selected
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.HasRowSelected("0", 2), "Fail: First row is not selected under preview.");

                    //Assert row with row id '1' has expected background color when it is not selected
                    reportDesigner.GridView.AssertRowBackgroundColor("1", "rgba(255, 0, 0, 1)", "Fail: Second row does not have expected background color when it is not selected.");

                    //Check the icon of row with row-id '1' with icon type as Circle, expected color as '0070C0' when it is not selected and has default Scale set to 0
                    reportDesigner.GridView.CheckIconByIconType("1", RowIconType.Circle, "Fail: Second row does not have expected icon type as circle with background color when it is not selected.", "rgba(0, 112, 192, 1)");

                    //Assert row with row id '0' has expected background color when it is selected
                    reportDesigner.GridView.AssertRowBackgroundColor("0", "rgba(255, 0, 0, 1)", "Fail: First row does not have expected background color when it is selected and its 'Show Selected Row Indicator' property is set to false.");

                    //Assert row with row id '2' has expected background color on which rule is not applied
                    reportDesigner.GridView.AssertRowBackgroundColor("2", "rgba(255, 255, 255, 1)", "Fail: Third row does not have expected background color on which rule is not applied.");

                    //Expand the "Grid View" category
                    reportDesigner.RightSideBar.Properties.Expand("Grid View");

                    //Get 'Grid Settings Type' editor, select grid settings type as 'Specified'
                    var gridSettingsTypeEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Grid Settings Type");
                    gridSettingsTypeEditor.ClickOnDropDownButton();
                    // 'Specified' is chosen first. The grid editors below are looked up only after
                    // this selection.
                    gridSettingsTypeEditor.SelectItem("Specified");

                    //Get 'Show Selected Row Indicator' editor, Set value to true
                    var showSelectedRowIndicatorEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show Selected Row Indicator");
                    showSelectedRowIndicatorEditor.Value = true;

                    //Get 'Row Left Click Action Type' editor, select as "No Actions"
                    var rowLeftClickActionTypeEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Left Click Action Type");
                    rowLeftClickActionTypeEditor.ClickOnDropDownButton();
                    rowLeftClickActionTypeEditor.SelectItem("No Actions");
                    // Changing the click action reloads the property grid. The wait keeps the
                    // 'Icon Type' lookup from finding an editor that is about to be replaced.
                    reportDesigner.WaitUntilSpinnerGone();

                    //Get 'Icon Type' editor, select as "Ghost Circle"
                    var iconTypeEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Icon Type");
                    iconTypeEditor.ClickOnDropDownButton();
                    // Checks that 4 icon types are offered. The same count is checked again later,
                    // when 'Image' is selected.
                    iconTypeEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Icon Type' property list.");
                    iconTypeEditor.SelectItem("Ghost Circle");
                    reportDesigner.WaitUntilSpinnerGone();

                    //Assert row with row id '0' has expected background color when it is selected
                    reportDesigner.GridView.AssertRowBackgroundColor("0", "rgba(0, 176, 80, 1)", "Fail: First row does not have expected background color when it is selected and its 'Show Selected Row Indicator' property is set to true.");

                    //Check the icon of row with row-id '0' with icon type as Ghost  Circle, expected color as 'FFFF00' when it is selected and has default Scale set to 0
                    reportDesigner.GridView.CheckIconByIconType("0", RowIconType.GhostCircle, "Fail: First row does not have expected icon type as Ghost circle with background color when it is selected and it has 'Show Selected Row Indicator' property as true and Ghost Circle as Icon Type.", "rgba(255, 255, 0, 255)");

                    //Check the icon of row with row-id '1' with icon type as Ghost circle, expected color as '0070C0' when it is not selected and has default Scale set to 0
                    reportDesigner.GridView.CheckIconByIconType("1", RowIconType.GhostCircle, "Fail: Second row does not have expected icon type as Ghost circle with background color when it is not selected and given Ghost Circle as Icon Type.", "rgba(0, 112, 192, 255)");

                    //Select third row
                    reportDesigner.GridView.SelectRowByIndex(2);

                    //Assert row with row id '0' has expected background color when it is not selected
                    reportDesigner.GridView.AssertRowBackgroundColor("0", "rgba(255, 0, 0, 1)", "Fail: First row does not have expected background color when it is not selected.");

                    //Check the icon of row with row-id '0' with icon type as Ghost circle, expected color as '0070C0' when it is not selected and has default Scale set to 0
                    reportDesigner.GridView.CheckIconByIconType("0", RowIconType.GhostCircle, "Fail: First row does not have expected icon type as Ghost circle with background color when it is not selected and given Ghost Circle as Icon Type.", "rgba(0, 112, 192, 255)");

                    //Modify icon flow rule
                    //Edit first rule on the "Color and Icon" category
                    colorRuleLinkEditor.Edit(0);

                    //Get the "Edit Colors and Icon Rules" page model
                    var editRuleFlowInputsDialog = new PropertyGridDialog(reportDesigner, "Edit Colors and Icon Rules", true);
                    //Get 'Rule Source' editor, select a rule source as 'IconFlow'
                    ruleSourceEditor = editRuleFlowInputsDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Rule Source");
                    ruleSourceEditor.ClickOnDropDownButton();
                    ruleSourceEditor.SelectItem("IconFlow");
                    // The same rebuild as with ColorFlow: the 'Icon Flow' editor is there only
                    // after the source change has finished loading.
                    editRuleFlowInputsDialog.WaitUntilSpinnerGone();

                    //Get the 'Icon Flow' editor, select a decision flow as the icon flow
                    var iconFlowEditor = editRuleFlowInputsDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Icon Flow");
                    iconFlowEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "IconFlowForFalse");

                    //Get the 'Rule/Flow Inputs' editor, checks for 'boolValue' input
                    ruleFlowInputsEditor = editRuleFlowInputsDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Rule/Flow Inputs");
                    // The icon flow's input is 'boolValue' and it is still unmapped. It is then
                    // bound to is_married, just as the color flow's input was.
                    ruleFlowInputsEditor.AssertItems(new[] { "boolValue -" }, "Fail: Correct input is not displayed under 'Rule/Flow Inputs' after selecting IconFlowForFalse color icon flow rule.");
                    ruleFlowInputsEditor.Edit(0);

                    //Get the 'Edit Rule/Flow Inputs' page model
                    addRuleFlowInputsDialog = new PropertyGridDialog(editRuleFlowInputsDialog, "Edit Rule/Flow Inputs", true);

                    //Get 'Report Field' editor, select a report field as 'is_married'
                    reportFieldEditor = addRuleFlowInputsDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                    reportFieldEditor.ClickOnDropDownButton();
                    reportFieldEditor.SelectItem("is_married");

                    //Submit value on property grid
                    addRuleFlowInputsDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(addRuleFlowInputsDialog.IsDialogClosed(), "Fail: 'Edit Rule/Flow Inputs' property grid dialog does not gets closed after submitting its value.");

                    //Submit value on property grid
                    editRuleFlowInputsDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(editRuleFlowInputsDialog.IsDialogClosed(), "Fail: 'Add Colors and Icon Rules' property grid dialog does not gets closed after submitting its value.");

                    //Checks if correct value is displayed under 'Colors and Icon Rules' property. Displaying: IconFlow: IconFlowForFalse
                    colorRuleLinkEditor.AssertItems(new[] { "IconFlow: IconFlowForFalse" }, "Fail: Correct value is not displayed under 'Colors and Icon Rules' property after adding a Icon Flow.");

                    //Refresh preview
                    reportDesigner.RefreshPreview();

                    //Check the icon of row with row-id '0' with icon type as Ghost Circle, expected color as '000000' as icon flow returns false.
                    reportDesigner.GridView.AssertRowBackgroundColor("0", "rgba(255, 255, 255, 1)", "Fail: First row does not have expected background color after adding Icon Flow.");
                    // Now that the rule is an icon flow, row "0" loses its rule background (white)
                    // and its ghost circle is expected in black.
                    reportDesigner.GridView.CheckIconByIconType("0", RowIconType.GhostCircle, "Fail: First row does not have expected icon type as Ghost circle with background color.", "rgba(0, 0, 0, 255)");

                    //Get 'Icon Type' editor, select as "Image"
                    iconTypeEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Icon Type");
                    iconTypeEditor.ClickOnDropDownButton();
                    iconTypeEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Icon Type' property list.");
                    iconTypeEditor.SelectItem("Image");
                    reportDesigner.WaitUntilSpinnerGone();

                    //Check the icon of row with row-id '0' with icon type as Image, expected image as 'Youtube'
                    reportDesigner.GridView.CheckIconByIconType("0", RowIconType.Image, "Fail: First row does not have expected icon type as image when it has Image as Icon Type.");

                    //Check the icon of row with row-id '1' with icon type as Image, expected as 'Youtube'
                    reportDesigner.GridView.CheckIconByIconType("1", RowIconType.Image, "Fail: Second row does not have expected icon type as image when it has Image as Icon Type.");

                    //Check the icon of row with row-id '3' with icon type as None, expected as 'Nothing
                    reportDesigner.GridView.CheckIconByIconType("3", RowIconType.None, "Fail: Fourth row does not have expected icon type as None when rule is not applied on it and has Image as Icon Type.", "rgba(0, 0, 0, 1)");

                    //Remove all color rules from 'Color Rules' LinkArrayEditor
                    colorRuleLinkEditor.RemoveAllListItems();

                    //Check if all color rules gets removed after removing all color rules from 'Color Rules' LinkArrayEditor
                    FrameworkUnitTestAssertion.Assert(colorRuleLinkEditor.MatchItemCountWithWait(0, 5), $"Fail: All color rules does not gets removed after removing all color rules from 'Color Rules' LinkArrayEditor, expected count as '0' but getting '{colorRuleLinkEditor.GetItemCount()}'");

                    //Add a new color rule
                    colorRuleLinkEditor.Add();

                    //Get the "Add Colors and Icon Rules" property grid
                    addColorIconRuleDialog = new PropertyGridDialog(reportDesigner, "Add Colors and Icon Rules", true);

                    //Get the 'Rule' editor, select a rule as the 'TrueRule'
                    var ruleEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Rule");
                    // This rule is picked directly through the 'Rule' editor as a ReportColorRule.
                    // 'Rule Source' is not changed first, unlike the flow cases.
                    ruleEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.ReportColorRule, "TrueRule");

                    //Get the 'Rule/Flow Inputs' editor, checks for 'bool' input
                    ruleFlowInputsEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Rule/Flow Inputs");
                    ruleFlowInputsEditor.AssertItems(new[] { "bool -" }, "Fail: Correct input is not displayed under 'Rule/Flow Inputs' after selecting TrueRule color rule.");
                    ruleFlowInputsEditor.Edit(0);

                    //Get the 'Edit Rule/Flow Inputs' page model
                    addRuleFlowInputsDialog = new PropertyGridDialog(addColorIconRuleDialog, "Edit Rule/Flow Inputs", true);

                    //Get 'Report Field' editor, select a report field as 'is_married'
                    reportFieldEditor = addRuleFlowInputsDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                    reportFieldEditor.ClickOnDropDownButton();
                    reportFieldEditor.SelectItem("is_married");

                    //Submit value on property grid
                    addRuleFlowInputsDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(addRuleFlowInputsDialog.IsDialogClosed(), "Fail: 'Edit Rule/Flow Inputs' property grid dialog does not gets closed after submitting its value.");

                    //Set background color for this rule
                    var backgroundEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Background");
                    backgroundEditor.Pick();
                    var colorPickerDialog = new ColorPickerDialog(addColorIconRuleDialog, "Pick Color");
                    // Each picked hex color appears later as rgba. #C00000 gives rgba(192, 0, 0,
                    // 1), #FFFF00 gives (255, 255, 0), #0070C0 gives (0, 112, 192) and #37FF92
                    // gives (55, 255, 146). If a color here changes, the matching row assertions
                    // below must change with it.
                    colorPickerDialog.PickColor("#C00000");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();

                    //Set foreground color for this rule
                    var foregroundEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Foreground");
                    foregroundEditor.Pick();
                    colorPickerDialog = new ColorPickerDialog(addColorIconRuleDialog, "Pick Color");
                    colorPickerDialog.PickColor("#FFFF00");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();

                    //Set selected background color for this rule
                    var backgroundSelectedEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Background - Selected");
                    backgroundSelectedEditor.Pick();
                    colorPickerDialog = new ColorPickerDialog(addColorIconRuleDialog, "Pick Color");
                    colorPickerDialog.PickColor("#0070C0");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();

                    //Set selected foreground color for this rule
                    var foregroundSelectedEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Foreground - Selected");
                    foregroundSelectedEditor.Pick();
                    colorPickerDialog = new ColorPickerDialog(addColorIconRuleDialog, "Pick Color");
                    colorPickerDialog.PickColor("#37FF92");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();

                    //Set image picker editor value
                    var iconImageEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>("Icon Image");
                    iconImageEditor.PickValue();
                    var imagePickerDialog = new ImagePickerDialog(addColorIconRuleDialog, "Pick Image");
                    // 'youtube-logo' is the image the 'Image' checks on row "3" below expect.
                    imagePickerDialog.SearchAndselectIcon(iconName: "youtube-logo");
                    imagePickerDialog.ClickOnPickButton();

                    //Submit value on property grid
                    addColorIconRuleDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(addColorIconRuleDialog.IsDialogClosed(), "Fail: 'Add Colors and Icon Rules' property grid dialog does not gets closed after submitting its value.");

                    //Checks if correct value is displayed under 'Colors and Icon Rules' property. Displaying: Rule: TrueRule
                    colorRuleLinkEditor.AssertItems(new[] { "Rule: TrueRule" }, "Fail: Correct value is not displayed under 'Colors and Icon Rules' property after adding a color rule.");

                    // After this refresh, only TrueRule applies. Row "0" now shows no icon and row
                    // "3" shows the image, the reverse of the icon flow result above.
                    reportDesigner.RefreshPreview();        //Refresh preview

                    //Check the icon of row with row-id '0' with icon type as none, expected image as 'Nothing' as rule is added on it and fo it icon type is image on report
                    reportDesigner.GridView.CheckIconByIconType("0", RowIconType.None, "Fail: First row does not have expected icon type as None when color rule is added on it and has Image as Icon Type.", "rgba(0, 0, 0, 1)");

                    //Check the icon of row with row-id '3' with icon type as image, expected image as 'Youtube' as rule is added on it and fo it icon type is image on report
                    reportDesigner.GridView.CheckIconByIconType("3", RowIconType.Image, "Fail: Fourth row does not have expected icon type as Image when color rule is added on it and has Image as Icon Type.");

                    //Check the background and foreground color of the  row with row-id as '3'
                    reportDesigner.GridView.AssertRowBackgroundColor("3", "rgba(192, 0, 0, 1)", "Fail: Fourth row does not have expected background color when it is not selected and has Image as Icon Type.");
                    reportDesigner.GridView.AssertRowForegroundColor("3", "rgba(255, 255, 0, 1)", "Fail: Fourth row does not have expected foreground color when it is not selected and has Image as Icon Type.");

                    //Select the row with row-id '2' and assert the selected background and foreground color
                    reportDesigner.GridView.SelectRowById("2");
                    reportDesigner.GridView.AssertRowBackgroundColor("2", "rgba(0, 112, 192, 1)", "Fail: Third row does not have expected background color when it is selected and has Image as Icon Type.");
                    reportDesigner.GridView.AssertRowForegroundColor("2", "rgba(55, 255, 146, 1)", "Fail: Third row does not have expected foreground color when it is selected and has Image as Icon Type.");

                    //Get 'Icon Type' editor, select as "None"
                    iconTypeEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Icon Type");
                    iconTypeEditor.ClickOnDropDownButton();
                    iconTypeEditor.SelectItem("None");
                    // Switching to 'None' reloads the grid, and row "2" goes back to unselected.
                    // That is why the next checks expect the rule's normal colors.
                    reportDesigner.WaitUntilSpinnerGone();

                    //Check the icon of row with row-id '2' with icon type as none, expected image as 'Nothing' as rule is added on it and for it icon type is none on report
                    reportDesigner.GridView.CheckIconByIconType("2", RowIconType.None, "Fail: Third row does not have expected icon type as None when color rule is added on it and has None as Icon Type.", "rgba(255, 255, 0, 1)");

                    //Check the background and foreground color of the  row with row-id as '2'
                    reportDesigner.GridView.AssertRowBackgroundColor("2", "rgba(192, 0, 0, 1)", "Fail: Third row does not have expected background color when it is not selected and has None as Icon Type.");
                    reportDesigner.GridView.AssertRowForegroundColor("2", "rgba(255, 255, 0, 1)", "Fail: Third row does not have expected foreground color when it is not selected and has None as Icon Type.");

                    //Select the row with row-id '3' and assert the selected background and foreground color
                    reportDesigner.GridView.SelectRowById("3");
                    reportDesigner.GridView.AssertRowBackgroundColor("3", "rgba(0, 112, 192, 1)", "Fail: Fourth row does not have expected background color when it is selected and has None as Icon Type.");
                    reportDesigner.GridView.AssertRowForegroundColor("3", "rgba(55, 255, 146, 1)", "Fail: Fourth row does not have expected foreground color when it is selected and has None as Icon Type.");

                    //Get Color Rules editor
                    colorRuleLinkEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Colors and Icon Rules");

                    //Add a new color rule
                    colorRuleLinkEditor.Add();

                    //Get the "Add Colors and Icon Rules" property grid
                    addColorIconRuleDialog = new PropertyGridDialog(reportDesigner, "Add Colors and Icon Rules", true);

                    //Get 'Rule Source' editor, select a rule source as 'ColorFlow'
                    ruleSourceEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Rule Source");
                    ruleSourceEditor.ClickOnDropDownButton();
                    ruleSourceEditor.SelectItem("ColorFlow");
                    // Same wait as before: the 'Color Flow' editor is there only after the source
                    // change has finished loading.
                    addColorIconRuleDialog.WaitUntilSpinnerGone();

                    //Get the 'Color Flow' editor, select a decision flow as the color flow
                    colorFlowEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Color Flow");
                    colorFlowEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "ColorFlowForReport");

                    //Get the 'Rule/Flow Inputs' editor, checks for 'value' input
                    ruleFlowInputsEditor = addColorIconRuleDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Rule/Flow Inputs");
                    ruleFlowInputsEditor.AssertItems(new[] { "value -" }, "Fail: Correct input is not displayed under 'Rule/Flow Inputs' after selecting ColorFlowForReport color rule.");
                    ruleFlowInputsEditor.Edit(0);

                    //Get the 'Edit Rule/Flow Inputs' page model
                    addRuleFlowInputsDialog = new PropertyGridDialog(addColorIconRuleDialog, "Edit Rule/Flow Inputs", true);

                    //Get 'Report Field' editor, select a report field as 'is_married'
                    reportFieldEditor = addRuleFlowInputsDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                    reportFieldEditor.ClickOnDropDownButton();
                    reportFieldEditor.SelectItem("is_married");

                    //Submit value on property grid
                    addRuleFlowInputsDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(addRuleFlowInputsDialog.IsDialogClosed(), "Fail: 'Edit Rule/Flow Inputs' property grid dialog does not gets closed after submitting its value.");

                    //Submit value on property grid
                    addColorIconRuleDialog.SubmitValueOnPropertyGrid();

                    //Check if we are able to submit value and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(addColorIconRuleDialog.IsDialogClosed(), "Fail: 'Add Colors and Icon Rules' property grid dialog does not gets closed after submitting its value.");

                    //Checks if correct value is displayed under 'Colors and Icon Rules' property. Displaying: ColorFlow: ColorFlowForReport and Rule: TrueRule
                    colorRuleLinkEditor.AssertItems(new[] { "ColorFlow: ColorFlowForReport", "Rule: TrueRule" }, "Fail: Correct value is not displayed under 'Colors and Icon Rules' property after adding color flow and rule.");

                    reportDesigner.RefreshPreview();        //Refresh preview

                    //Check the icon of row with row-id '2' with icon type as none, expected color as 'FFFF00'
                    reportDesigner.GridView.CheckIconByIconType("2", RowIconType.None, "Fail: Third row does not have expected icon type as None when color rule is added on it and has None as Icon Type.", "rgba(255, 255, 0, 1)");

                    //Check the background and foreground color of the  row with row-id as '2' which is not selected and rule is applied to it
                    reportDesigner.GridView.AssertRowBackgroundColor("2", "rgba(192, 0, 0, 1)", "Fail: Third row does not have expected background color when it is not selected after applying color flow and rule.");
                    // Row "2" keeps the TrueRule colors even after the color flow is added.
                    reportDesigner.GridView.AssertRowForegroundColor("2", "rgba(255, 255, 0, 1)", "Fail: Third row does not have expected foreground color when it is not selected after applying color flow and rule.");

                    //Check the icon of row with row-id '1' with icon type as none, expected color as '0070C0'
                    reportDesigner.GridView.CheckIconByIconType("1", RowIconType.None, "Fail: Second row does not have expected icon type as None when color rule is added on it and it's not selected and has None as Icon Type.", "rgba(0, 112, 192, 1)");

                    //Check the background and foreground color of the  row with row-id as '1' which is not selected and color flow is applied to it
                    reportDesigner.GridView.AssertRowBackgroundColor("1", "rgba(255, 0, 0, 1)", "Fail: Second row does not have expected background color when it is not selected after applying color flow and rule.");
                    // Row "1" gets its background and foreground from the color flow: red
                    // background, rgba(0, 112, 192, 1) foreground.
                    reportDesigner.GridView.AssertRowForegroundColor("1", "rgba(0, 112, 192, 1)", "Fail: Second row does not have expected foreground color when it is not selected after applying color flow and rule.");

                    //Run report and asserts the icon and selected colors
                    var reportRunDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");
                    reportRunDialog.ReportViewerPart.GridView.CheckIconByIconType("0", RowIconType.None, "Fail: First row does not have expected icon type as None at runtime when color rule is added on it and it's selected has None as Icon Type.", "rgba(255, 255, 0, 1)");
                    reportRunDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("0", "rgba(0, 176, 80, 1)", "Fail: First row does not have expected background color at runtime when it is selected after applying color flow and rule.");
                    reportRunDialog.ReportViewerPart.GridView.AssertRowForegroundColor("0", "rgba(255, 255, 0, 1)", "Fail: First row does not have expected foreground color at runtime when it is selected after applying color flow and rule.");

                    //Check the background and foreground color of the  row with row-id as '3' after selection
                    reportRunDialog.ReportViewerPart.GridView.SelectRowByIndex(3);
                    reportRunDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("3", "rgba(0, 112, 192, 1)", "Fail: Fourth row does not have expected background color at runtime when it is selected and has Image as Icon Type after applying color flow and rule.");
                    reportRunDialog.ReportViewerPart.GridView.AssertRowForegroundColor("3", "rgba(55, 255, 146, 1)", "Fail: Fourth row does not have expected foreground color at runtime when it is selected and has Image as Icon Type after applying color flow and rule.");

                    //Close the Run Report dialog
                    CloseRunReportDialog(reportRunDialog);

                    //Expand the "Color and Icon" category
                    reportDesigner.RightSideBar.Properties.Expand("Colors and Icon");

                    //Get Color Rules editor
                    colorRuleLinkEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Colors and Icon Rules");

                    //Remove all color rules from 'Color Rules' LinkArrayEditor
                    colorRuleLinkEditor.RemoveAllListItems();

                    //Check if all color rules gets removed after removing all color rules from 'Color Rules' LinkArrayEditor
                    FrameworkUnitTestAssertion.Assert(colorRuleLinkEditor.MatchItemCountWithWait(0, 5), $"Fail: All color rules does not gets removed after removing all color rules from 'Colors and Icon Rules' LinkArrayEditor, expected count as '0' but getting '{colorRuleLinkEditor.GetItemCount()}'");

                    // A refresh is needed before the white backgrounds can be seen. Without it,
                    // the preview would still show the removed rules.
                    reportDesigner.RefreshPreview();        //Refresh preview

                    //Assert rows background color, background color must be white (rgba(255, 255, 255, 1))
                    reportDesigner.GridView.AssertRowBackgroundColor("0", "rgba(255, 255, 255, 1)", "Fail: First row does not have expected background color on which rule was applied after removing all color rule.");
                    reportDesigner.GridView.AssertRowBackgroundColor("2", "rgba(255, 255, 255, 1)", "Fail: Third row does not have expected background color on which rule was applied after removing all color rule.");
                }
                finally
                {
                    // Runs even when an assertion above throws, so the shared blank report goes
                    // back to its saved state and the next test starts from it. The checkpoint
                    // name has to match the saved checkpoint exactly.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");    //Revert to checkpoint
                }
            });
        }
    }
}
