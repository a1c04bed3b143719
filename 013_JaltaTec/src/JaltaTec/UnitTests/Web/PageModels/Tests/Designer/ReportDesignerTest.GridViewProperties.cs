/*
 * Runs one end-to-end Selenium test that opens a saved data report in the report designer, changes
 * its Grid View properties one at a time, and checks each effect in the designer preview and then
 * in a run-time report dialog. Each phase follows the same pattern: change a property in the right
 * side bar, wait for the spinner, then assert on the grid, the filter layer, the slider, the
 * context menu or an opened form designer. Later phases depend on state left by earlier ones, such
 * as the added 'Hidden' field, the two grouping levels and the resized columns. All steps sit in a
 * try block whose finally calls RevertToCheckPoint on the designer.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;


using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Designer;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        #region Report Designer Test

        /// <summary>
        /// NUnit test for the Grid View property group. Its steps run in sequence on one designer
        /// session and build on each other, so moving, removing or reordering a step means changing
        /// the expected values of the steps after it.
        /// </summary>
        [Test]
        public void GridViewPropertiesTest()
        {
            // RunTest passes a driver into the lambda, and every page model below is built from
            // that same driver, so all of them act on one browser session.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the designer for one fixed report identifier inside
                // REPORT_DESIGNER_FOLDER_ID. The header check that follows confirms this
                // identifier opened 'ReportWithRunTimeFilter' before anything is changed.
                ReportDesigner rptDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, "bfb40559-b08c-11ea-abf9-0c9d9266b5e4");
                // The designer header name is read only after the portal spinner has cleared.
                rptDesigner.WaitForPortalSpinner();
                string rptName = rptDesigner.Header.DesignerEntityName;
                // reportName is the expected header text here and is also passed to every
                // RunReportAndAssertGridViewLoaded call further down.
                string reportName = "ReportWithRunTimeFilter";
                //ReportWithRunTimeFilter is the basic Data Report which contains Grid View and all the properties are set on default
                FrameworkUnitTestAssertion.Assert(rptName == "ReportWithRunTimeFilter", $"Fail: Correct report name is not displayed on designer header, expected '{reportName}' but getting '{rptName}'");

                // Everything that changes the report sits inside this try, so the checkpoint
                // revert in the finally block runs both when all assertions pass and when one of
                // them throws partway through.
                try
                {
                    //Adding data field
                    //DataField - Hidden[System.Boolean]
                    string[] fieldsToAdd = { "Hidden" };
                    // 'Hidden' must be added at this point because the second grouping level,
                    // added further down, groups on this field.
                    rptDesigner.AddDataFields(fieldsToAdd);
                    // The expected list is the three fields the report already has plus 'Hidden'.
                    string[] fieldsChecked = { "Entity Name", "Entity Type Short Name", "Search Contents", "Hidden"};
                    string assertMessage1 = "Fail: 'Hidden' data field is not added after adding it on report designer.";
                    rptDesigner.AssertAddedDataFields(fieldsChecked, assertMessage1);

                    //Row Numbering Test
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasNumberingColumn(), message: "Fail: Row numbering Column is not displayed at design time by default.");

                    // Opens the filter layer only to check its starting state: both the grouping
                    // and the sorting sections are present. The test switches both off near the
                    // end and checks that they are gone.
                    rptDesigner.ClickOnFilterAction();
                    GridViewFilterLayer gridFilterLayer = new GridViewFilterLayer(driver);
                    //Grouping
                    FrameworkUnitTestAssertion.Assert(gridFilterLayer.HasGroupingEnabled(), message: "Fail: Grouping section is not displayed on Grid Filter layer at design time by default.");
                    //Sorting
                    FrameworkUnitTestAssertion.Assert(gridFilterLayer.HasSortingSectionDisplayed(), message: "Fail: Sorting section is not displayed on Grid Filter layer at design time by default.");
                    // The layer is closed here, and the next step opens it again with a fresh
                    // GridViewFilterLayer before adding a grouping.
                    gridFilterLayer.CloseLayer();

                    rptDesigner.ClickOnFilterAction();
                    GridViewFilterLayer gridFilterLayer1 = new GridViewFilterLayer(driver);
                    // AddGrouping returns an object whose Apply commits the grouping. The spinner
                    // wait that follows gives the preview time to regroup before its headers are
                    // read.
                    gridFilterLayer1.AddGrouping("Entity Type Short Name").Apply();
                    rptDesigner.WaitUntilSpinnerGone();
                    //Grouping
                    string[] groupHeaderValues = { "Flow","Form", "Report", "Rule" };
                    string assertMessage2 = "Fail: Not getting expected group header under preview after applying grouping on 'Entity Type Short Name' column, when 'Default' is selected for its 'Show Group Field Name' property.";
                    // With one grouping level and 'Show Group Field Name' at 'Default', each
                    // header shows only the group value, giving four headers, one per entity type
                    // short name.
                    rptDesigner.GridView.AssertGroupingRowHeader(groupHeaderValues, assertMessage2);
                    //Group Field Name
                    rptDesigner.ShowReportSetting();
                    // The 'Grid View' section is expanded before any of its editors is looked up
                    // by data label. The same expand is repeated each time the test returns from a
                    // run dialog.
                    rptDesigner.RightSideBar.Properties.Expand(new string[] { "Grid View"}, false);
                    ComboEditor groupFieldNameComboEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Show Group Field Name");
                    groupFieldNameComboEditor.ClickOnDropDownButton();
                    // Four options are expected, and the test uses all four: 'Default' as the
                    // starting value, then 'Not On Single Grouping', 'Never' and 'Always'.
                    groupFieldNameComboEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Show Group Field Name' list of data field's property.");
                    // 'Not On Single Grouping' still shows bare values while only one grouping
                    // level exists, so the expected headers are the same four as in the 'Default'
                    // case.
                    groupFieldNameComboEditor.SelectItem("Not On Single Grouping");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Since previous grouping is on single item, hence grouping header value when grouping is on single item
                    string[] groupHeaderValues1 = { "Flow", "Form", "Report", "Rule" };
                    string assertMessage3 = "Fail: Not getting expected group header under preview when only 'Entity Type Short Name' is grouped, after selecting 'Not On Single Grouping' for its 'Show Group Field Name' property.";
                    rptDesigner.GridView.AssertGroupingRowHeader(groupHeaderValues1, assertMessage3);

                    rptDesigner.ClickOnFilterAction();
                    // Adds 'Hidden' as a second level under 'Entity Type Short Name'. From here
                    // on, each of the four type groups holds one 'Hidden' subgroup, so every
                    // header list has eight entries that alternate between outer and inner values.
                    new GridViewFilterLayer(driver).AddGrouping("Hidden").Apply();
                    rptDesigner.WaitUntilSpinnerGone();
                    //Now grouping is done with two items, hence get the group header values accordingly
                    //Since data type of 'Hidden' is boolean , after grouping - false is displayed in respective groups
                    string[] groupHeaderValues2 = { "Flow [Entity Type Short Name]", "False [Hidden]", "Form [Entity Type Short Name]", "False [Hidden]", "Report [Entity Type Short Name]", "False [Hidden]", "Rule [Entity Type Short Name]", "False [Hidden]" };
                    string assertMessage4 = "Fail: Not getting expected group header under preview when applied grouping on 'Hidden' and 'Entity Type Short Name', after selecting 'Not On Single Grouping' for its 'Show Group Field Name' property.";
                    // With two levels, 'Not On Single Grouping' appends the field name in brackets
                    // to every header, for example 'Flow [Entity Type Short Name]' followed by
                    // 'False [Hidden]'.
                    rptDesigner.GridView.AssertGroupingRowHeader(groupHeaderValues2, assertMessage4);

                    // The editor is looked up again before each new selection instead of reusing
                    // the earlier instance. The later property changes follow the same pattern.
                    groupFieldNameComboEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Show Group Field Name");
                    groupFieldNameComboEditor.ClickOnDropDownButton();
                    groupFieldNameComboEditor.SelectItem("Never");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Since data type of 'Hidden' is boolean , after grouping - false is displayed in respective groups
                    string[] groupHeaderValues3 = { "Flow", "False", "Form",  "False", "Report", "False", "Rule", "False" };
                    string assertMessage5 = "Fail: Not getting expected group header under preview when applied grouping on 'Hidden' and 'Entity Type Short Name', after selecting 'Never' for its 'Show Group Field Name' property.";
                    // 'Never' drops the bracketed field names at both levels, leaving the eight
                    // bare values 'Flow', 'False', 'Form', 'False' and so on.
                    rptDesigner.GridView.AssertGroupingRowHeader(groupHeaderValues3, assertMessage5);

                    groupFieldNameComboEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Show Group Field Name");
                    groupFieldNameComboEditor.ClickOnDropDownButton();
                    // 'Always' is the last grouping setting chosen, and it stays in effect for the
                    // rest of the test.
                    groupFieldNameComboEditor.SelectItem("Always");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Since data type of 'Hidden' is boolean , after grouping - false is displayed in respective groups
                    string[] groupHeaderValues4 = { "Flow [Entity Type Short Name]", "False [Hidden]", "Form [Entity Type Short Name]", "False [Hidden]", "Report [Entity Type Short Name]", "False [Hidden]", "Rule [Entity Type Short Name]", "False [Hidden]" };
                    string assertMessage6 = "Fail: Not getting expected group header under preview when applied grouping on 'Hidden' and 'Entity Type Short Name', after selecting 'Always' for its 'Show Group Field Name' property.";
                    // groupHeaderValues4 is checked again in the first run dialog, because the
                    // 'Always' setting and both grouping levels carry over into the run.
                    rptDesigner.GridView.AssertGroupingRowHeader(groupHeaderValues4, assertMessage6);

                    //Check whether 'Entity Name' and 'Entity Type Short Name' columns have width more than 100 pixels
                    int columnWidth = rptDesigner.GridView.GetColumnWidth("Entity Name", 0, false);
                    string assertMessage7 = $"Fail: 'Entity Name' column does not has correct width under preview by default expected with greater than 100 but getting {columnWidth}";
                    // Only a lower bound of 100 is asserted for the starting width. The
                    // 'Specified' step below then expects 100 through AssertColumnWidth.
                    FrameworkUnitTestAssertion.Assert(columnWidth > 100, assertMessage7);
                    // The second argument pairs each column name with a number: 0 for 'Entity
                    // Name' and 1 for 'Entity Type Short Name'. Every width call in this test
                    // keeps that same pairing.
                    columnWidth = rptDesigner.GridView.GetColumnWidth("Entity Type Short Name", 1, false);
                    string assertMessage8 = $"Fail: 'Entity Type Short Name' column does not has correct width under preview by default expected with greater than 100 but getting {columnWidth}";
                    FrameworkUnitTestAssertion.Assert(columnWidth > 100, assertMessage8);


                    //Grid Settings Type
                    ComboEditor gridSettingsTypeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Grid Settings Type");
                    gridSettingsTypeEditor.ClickOnDropDownButton();
                    // The list holds two options. Choosing 'Specified' puts both columns at the
                    // width of 100 checked just below.
                    gridSettingsTypeEditor.AssertListItemsCount(2, "Fail: Not getting expected count of items under 'Grid Settings Type' list of data field's property.");
                    gridSettingsTypeEditor.SelectItem("Specified");
                    rptDesigner.WaitUntilSpinnerGone();
                    string assertMessage9 = "Fail: 'Entity Name' column does not has correct width under preview after selecting 'Specified' for its 'Grid Settings Type' property";
                    // Both columns are expected at 100 after 'Specified' is chosen, while before
                    // it the test only required them to be wider than 100.
                    rptDesigner.GridView.AssertColumnWidth("Entity Name", 0, 100, false, assertMessage9);
                    string assertMessage10 = "Fail: 'Entity Type Short Name' column does not has correct width under preview after selecting 'Specified' for its 'Grid Settings Type' property";
                    rptDesigner.GridView.AssertColumnWidth("Entity Type Short Name", 1, 100, false, assertMessage10);

                    //Resize the both columns
                    rptDesigner.ClickOnFilterAction();
                    GridViewFilterLayer gridFilterLayer2 = new GridViewFilterLayer(driver);
                    // Resizes through the filter layer to 180. The layer is opened again with a
                    // new model before the second column is resized to 72. Both numbers are
                    // expected again at run time, and 180 later serves as the bound for stretch
                    // mode.
                    gridFilterLayer2.ResizeColumn("Entity Name", 180);
                    string assertMessage11 = "Fail: 'Entity Name' column does not has correct width under preview after resizing.";
                    rptDesigner.GridView.AssertColumnWidth("Entity Name", 0, 180, false, assertMessage11);
                    rptDesigner.ClickOnFilterAction();
                    gridFilterLayer2 = new GridViewFilterLayer(driver);
                    gridFilterLayer2.ResizeColumn("Entity Type Short Name", 72);
                    string assertMessage12 = "Fail: 'Entity Type Short Name' column does not has correct width under preview after resizing.";
                    rptDesigner.GridView.AssertColumnWidth("Entity Type Short Name", 1, 72, false, assertMessage12);

                    //Run the Report

                    RunReportDialog runReportModal = RunReportAndAssertGridViewLoaded(rptDesigner, reportName);
                    string assertMessage13 = "Fail: 'Entity Name' column does not has correct width at run time after resizing.";
                    // Run time must keep the designer resize, so the same 180 and 72 set in the
                    // filter layer are asserted here.
                    runReportModal.ReportViewerPart.GridView.AssertColumnWidth("Entity Name", 0, 180, false, assertMessage13);
                    string assertMessage14 = "Fail: 'Entity Type Short Name' column does not has correct width at run time after resizing.";
                    runReportModal.ReportViewerPart.GridView.AssertColumnWidth("Entity Type Short Name", 1, 72, false, assertMessage14);
                    
                    //Check whether Grouping Header Values are as expected
                    string assertMessage15 = "Fail: Not getting expected group header at run time when applied grouping on 'Hidden' and 'Entity Type Short Name', after selecting 'Always' for its 'Show Group Field Name' property.";
                    // The run-time grid must show the same eight bracketed headers as the preview
                    // under 'Always'.
                    runReportModal.ReportViewerPart.GridView.AssertGroupingRowHeader(groupHeaderValues4, assertMessage15);

                    //Selecting 6 th row
                    runReportModal.ReportViewerPart.GridView.SelectRowByIndex(5);
                    //Slider
                    ReportSlider reportSlider = new ReportSlider(rptDesigner);
                    // Both click action types are still at their starting values here, and a left
                    // click on a row is expected to open the report slider. The slider model is
                    // built from rptDesigner, not from the run dialog.
                    reportSlider.AssertSliderDisplayed(true, "After clicking on sixth row, by default");
                    reportSlider.CloseSlider();

                    // A right click at the starting value must bring up the action menu. The
                    // ContextMenu model is created after the click and checked through
                    // IsVisibleWithWait.
                    runReportModal.ReportViewerPart.GridView.ContextClickOnRow("5");
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on sixth row, by default");

                    //Close the dialog
                    CloseRunReportDialog(runReportModal);

                    //Grid View properties of 'Row Left Click Action Type' and 'Row Right Click Action Type' properties
                    rptDesigner.RightSideBar.Properties.Expand( new string [] { "Grid View"}, false);
                    // Three left and right combinations follow, each checked in a fresh run:
                    // 'Default Action' with 'No Actions', then 'No Actions' with 'Show Slider',
                    // then 'Show Actions' with 'Default Action'.
                    ComboEditor rowLeftClickActionTypeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Left Click Action Type");
                    rowLeftClickActionTypeEditor.ClickOnDropDownButton();
                    // Four options are expected in each click action list. Across both editors the
                    // test selects 'Default Action', 'No Actions', 'Show Slider' and 'Show
                    // Actions'.
                    rowLeftClickActionTypeEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Row Left Click Action Type' list of data field's property.");
                    rowLeftClickActionTypeEditor.SelectItem("Default Action");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Row Right Click Action Type' is on 'Default Action' by default. Select 'No Actions' only .
                    ComboEditor rowRightClickActionTypeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Right Click Action Type");
                    rowRightClickActionTypeEditor.ClickOnDropDownButton();
                    rowRightClickActionTypeEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Row Right Click Action Type' list of data field's property.");
                    rowRightClickActionTypeEditor.SelectItem("No Actions");
                    rptDesigner.WaitUntilSpinnerGone();

                    // The earlier dialog was closed before editing, so each property change needs
                    // a new run. runReportModal is reassigned to the newly opened dialog.
                    runReportModal = RunReportAndAssertGridViewLoaded(rptDesigner, reportName);
                    //Selecting 6 th row row
                    runReportModal.ReportViewerPart.GridView.SelectRowByIndex(5);
                    // 'Default Action' on a left click opens a form designer, so the test waits
                    // for the portal spinner before checking that the sixth row opened 'Advanced
                    // Masked Form'.
                    runReportModal.WaitForPortalSpinner();
                    //Default Action
                    FormDesigner formDesigner = new FormDesigner(driver);
                    formDesigner.Header.AssertEntityName("Advanced Masked Form", "Fail: Correct form designer is not displayed after clicking on the sixth row when 'Default Action' is selected for 'Row Left Click Action Type' property.");
                    // The form designer is closed, and the test waits until it is gone before the
                    // right click on the grid that follows.
                    formDesigner.Header.ClickOnCloseIcon();
                    formDesigner.WaitUntilDesignerClosed();

                    runReportModal.ReportViewerPart.GridView.ContextClickOnRow("6");
                    contextMenu = new ContextMenu(driver);
                    // The assertion is negated: with 'No Actions' on the right click,
                    // IsVisibleWithWait must report that no action menu appeared.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(), "Fail: Action menu is displayed after context clicking on sixth row, when 'No Actions' is selected for 'Row Right Click Action Type' property.");

                    //Close the dialog
                    CloseRunReportDialog(runReportModal);
                    // Closing the run dialog returns to the designer, where the 'Grid View'
                    // section is expanded again before its editors are looked up.
                    rptDesigner.RightSideBar.Properties.Expand(new string[] { "Grid View" }, false);
                    rowLeftClickActionTypeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Left Click Action Type");
                    rowLeftClickActionTypeEditor.ClickOnDropDownButton();
                    rowLeftClickActionTypeEditor.SelectItem("No Actions");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Select the 'Show Slider' item in drop down
                    rowRightClickActionTypeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Right Click Action Type");
                    rowRightClickActionTypeEditor.ClickOnDropDownButton();
                    rowRightClickActionTypeEditor.SelectItem("Show Slider");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Runtime report
                    runReportModal = RunReportAndAssertGridViewLoaded(rptDesigner, reportName);
                    // The left click is now 'No Actions', so selecting this row must not bring up
                    // the action menu.
                    runReportModal.ReportViewerPart.GridView.SelectRowByIndex(6);
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(), "Fail: Action menu is displayed after clicking on seventh row, when 'No Actions' is selected for 'Row Left Click Action Type' property.");
                    
                    runReportModal.ReportViewerPart.GridView.ContextClickOnRow("6");
                    reportSlider = new ReportSlider(rptDesigner);
                    // 'Show Slider' on the right click must open the report slider. The slider is
                    // closed again before the dialog is closed.
                    reportSlider.AssertSliderDisplayed(true, "Fail: Report Slider is displayed not after context clicking on seventh row, when 'Show Slider' is selected for 'Row Right Click Action Type' property.");
                    reportSlider.CloseSlider();

                    CloseRunReportDialog(runReportModal);
                    rptDesigner.RightSideBar.Properties.Expand(new string[] { "Grid View" }, false);
                    rowLeftClickActionTypeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Left Click Action Type");
                    rowLeftClickActionTypeEditor.ClickOnDropDownButton();
                    // The last combination sets the left click to 'Show Actions' and the right
                    // click to 'Default Action', so the two gestures swap the behaviours they had
                    // in the first combination.
                    rowLeftClickActionTypeEditor.SelectItem("Show Actions");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Show Actions' selected
                    rowRightClickActionTypeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Right Click Action Type");
                    rowRightClickActionTypeEditor.ClickOnDropDownButton();
                    rowRightClickActionTypeEditor.SelectItem("Default Action");
                    rptDesigner.WaitUntilSpinnerGone();
                    //Runtime report
                    runReportModal = RunReportAndAssertGridViewLoaded(rptDesigner, reportName);
                    runReportModal.ReportViewerPart.GridView.SelectRowByIndex(6);
                    contextMenu = new ContextMenu(driver);
                    // With 'Show Actions', selecting a row must display the action menu.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on eleventh row when 'Show Actions' is selected for 'Row Left Click Action Type' property.");

                    runReportModal.ReportViewerPart.GridView.ContextClickOnRow("6");
                    // 'Default Action' on the right click opens a form designer, and for this row
                    // the expected entity is 'Image Form'.
                    runReportModal.WaitForPortalSpinner();
                    //Default Action
                    formDesigner = new FormDesigner(driver);
                    formDesigner.Header.AssertEntityName("Image Form", "Fail: Correct form designer is not displayed after clicking on the seventh row when 'Default Action' is selected for 'Row Right Click Action Type' property.");
                    formDesigner.Header.ClickOnCloseIcon();
                    formDesigner.WaitUntilDesignerClosed();

                    //Selected Row Properties of 'Show Selected Row Indicator' and 'Selected Row Style' properties
                    FrameworkUnitTestAssertion.Assert(runReportModal.ReportViewerPart.GridView.HasRowSelected("6",2), "Fail: Seventh Row is not selected after clicking on it.");
                    string assertMessage16 = "Fail: Correct Background color is not applied on selected row by default";
                    runReportModal.ReportViewerPart.GridView.AssertRowBackgroundColor("6","rgba(255, 255, 255, 1)", assertMessage16);
                    
                    //Grid properties of 'Enable Report Numbering', 'Enable Grouping', 'Enable Sorting' properties
                    FrameworkUnitTestAssertion.Assert(runReportModal.ReportViewerPart.GridView.HasNumberingColumn(), message: "Fail: Row numbering Column is not displayed at runtime by default.");

                    // At run time, the filter layer model comes from the report header's
                    // ClickOnGridFilter rather than from the designer's filter action.
                    gridFilterLayer = runReportModal.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    //Grouping
                    FrameworkUnitTestAssertion.Assert(gridFilterLayer.HasGroupingEnabled(), message: "Fail: Grouping section is not displayed on Grid Filter layer at runtime by default.");
                    //Sorting
                    FrameworkUnitTestAssertion.Assert(gridFilterLayer.HasSortingSectionDisplayed(), message: "Fail: Sorting section is not displayed on Grid Filter layer at runtime by default.");
                    gridFilterLayer.CloseLayer();

                    CloseRunReportDialog(runReportModal);

                    rptDesigner.RightSideBar.Properties.Expand(new string[] { "Grid View" }, false);
                    BoolEditor boolEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show Selected Row Indicator");
                    // Switching on 'Show Selected Row Indicator' makes the preview select its
                    // first row, "0", and paint it rgba(255, 237, 219, 1). The same colour is
                    // expected again under 'Row Background And Right Side Indicator'.
                    boolEditor.Value = true;
                    rptDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasRowSelected("0",2), "Fail: First Row is not selected under preview.");
                    string assertMessage17 = "Fail: Correct Background color is not applied on selected row under preview after setting its 'Show Selected Row Indicator' property to true and Selected Row Style with default value.";
                    rptDesigner.GridView.AssertRowBackgroundColor("0", "rgba(255, 237, 219, 1)", assertMessage17);
                    ComboEditor selectedRowStyleEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Selected Rows Style");
                    selectedRowStyleEditor.ClickOnDropDownButton();
                    // Four style options are expected. After the starting value, the test chooses
                    // 'Left Side Indicator', 'Left And Right Side Indicator' and 'Row Background
                    // And Right Side Indicator'.
                    selectedRowStyleEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Selected Rows Style' list.");
                    selectedRowStyleEditor.SelectItem("Left Side Indicator");
                    // 'Left Side Indicator' has no right side, so the 'Right Indicator Display'
                    // editor must be absent. This check runs right after the selection, before the
                    // spinner wait.
                    FrameworkUnitTestAssertion.Assert(!rptDesigner.RightSideBar.Properties.HasEditorByDataLabel("Right Indicator Display"), "Fail: 'Right Indicator Display' editor is displayed when selected 'Left Side Indicator' for 'Selected Row Style' property.");
                    rptDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasLeftIndicator(0), "Fail: Left side indicator is not displayed for selected row under preview when selected 'Left Side Indicator' for its 'Selected Row Style' property.");
                    string assertMessage18 = "Fail: Correct Background color is not applied on selected row under preview when selected 'Left Side Indicator' for its 'Selected Row Style' property.";
                    // With only a left indicator, the selected row loses the coloured background
                    // and is expected to be white again.
                    rptDesigner.GridView.AssertRowBackgroundColor("0", "rgba(255, 255, 255, 1)", assertMessage18);

                    selectedRowStyleEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Selected Rows Style");
                    selectedRowStyleEditor.ClickOnDropDownButton();
                    selectedRowStyleEditor.SelectItem("Left And Right Side Indicator");
                    // Choosing a style with a right side makes 'Right Indicator Display' appear.
                    // Its presence is checked through the WithWait variant before the editor is
                    // fetched.
                    FrameworkUnitTestAssertion.Assert(rptDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Right Indicator Display"), "Fail: 'Right Indicator Display' editor is not displayed when selected 'Left And Right Side Indicator' for 'Selected Row Style' property.");
                    ComboEditor rightIndicatorDisplayEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Right Indicator Display");
                    string currentValue = rightIndicatorDisplayEditor.GetCurrentValue();
                    // 'Arrow' is expected as the starting value, and that is why
                    // HasArrowAsRightIndicator must hold for row 0 a few steps later.
                    FrameworkUnitTestAssertion.Assert(currentValue == "Arrow", $"Fail: 'Arrow' is not selected by default for 'Right Indicator Display' property, getting selected item as '{ currentValue }'");
                    rptDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasLeftIndicator(0), "Fail: Left Side Indicator is not displayed for selected row under preview when selected 'Left And Right Side Indicator' for its 'Selected Row Style' property.");
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasRightIndicator(0), "Fail: Right Side Indicator is not displayed for selected row under preview when selected 'Left And Right Side Indicator' for its 'Selected Row Style' property.");
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasArrowAsRightIndicator(0), "Fail: Arrow is not displayed as Right Side Indicator for selected row under preview when selected 'Arrow' for its 'Right Indicator Display' property.");

                    rightIndicatorDisplayEditor.ClickOnDropDownButton();
                    // Three options are expected: 'Arrow', 'Off' and 'On'. The test uses all
                    // three.
                    rightIndicatorDisplayEditor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Right Indicator Display' property.");
                    rightIndicatorDisplayEditor.SelectItem("Off");
                    rptDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!rptDesigner.GridView.HasRightIndicator(0), "Fail: Right Side Indicator is displayed for selected row under preview when selected 'Off' for its 'Right Indicator Display' property.");

                    // Selecting index 2 moves the left indicator to the third row. The right
                    // indicator is still checked on row 0, and it must be absent there because the
                    // display is now 'Off'.
                    rptDesigner.GridView.SelectRowByIndex(2);
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasRowSelected("2",2), "Fail: Third Row is not selected under preview after selecting it.");
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasLeftIndicator(2), "Fail: Left Side Indicator is not displayed for newly selected row under preview when selected 'Left And Right Side Indicator' for its 'Selected Row Style' property.");
                    FrameworkUnitTestAssertion.Assert(!rptDesigner.GridView.HasRightIndicator(0), "Fail: Right Side Indicator is displayed for selected row under preview when selected 'Off' for its 'Right Indicator Display' property.");

                    selectedRowStyleEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Selected Rows Style");
                    selectedRowStyleEditor.ClickOnDropDownButton();
                    // The style changes to 'Row Background And Right Side Indicator' while the
                    // display stays 'Off'. The row is therefore expected to have the coloured
                    // background but no right indicator.
                    selectedRowStyleEditor.SelectItem("Row Background And Right Side Indicator");
                    rptDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasRowSelected("0",2), "Fail: First Row is not selected under preview when selected 'Row Background And Right Side Indicator' for its 'Selected Row Style' property.");
                    FrameworkUnitTestAssertion.Assert(!rptDesigner.GridView.HasRightIndicator(0), "Fail: Right Side Indicator is displayed for selected row under preview when selected 'Row Background And Right Side Indicator' for its 'Selected Row Style' property and 'Off' for its 'Right Indicator Display' property.");
                    string assertMessage19 = "Fail: Correct Background color is not applied on selected row under preview when selected 'Row Background And Right Side Indicator' for its 'Selected Row Style' property.";
                    rptDesigner.GridView.AssertRowBackgroundColor("0", "rgba(255, 237, 219, 1)", assertMessage19);

                    rightIndicatorDisplayEditor.ClickOnDropDownButton();
                    // 'On' shows a right indicator that is not an arrow, so HasRightIndicator must
                    // be true and HasArrowAsRightIndicator must be false.
                    rightIndicatorDisplayEditor.SelectItem("On");
                    rptDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasRightIndicator(0), "Fail: Right Side Indicator is not displayed for selected row under preview when selected 'On' for its 'Right Indicator Display' property.");
                    FrameworkUnitTestAssertion.Assert(!rptDesigner.GridView.HasArrowAsRightIndicator(0), "Fail: Arrow is displayed as Right Side Indicator for selected row under preview when selected 'On' for its 'Right Indicator Display' property.");

                    rptDesigner.GridView.SelectRowByIndex(3);
                    // The pointer is moved onto row "1" after index 3 is selected, and the
                    // assertions that follow still expect row 3 to be the one that carries the
                    // selection, the right indicator and the coloured background.
                    rptDesigner.GridView.HoverOnRow("1");
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasRowSelected("3",2), "Fail: Fourth Row is not selected under preview after selecting it.");
                    FrameworkUnitTestAssertion.Assert(rptDesigner.GridView.HasRightIndicator(3), "Fail: Right Side Indicator is not displayed for newly selected row under preview when selected 'Row Background And Right Side Indicator' for its 'Selected Row Style' property and 'On' for its 'Right Indicator Display' property.");
                    FrameworkUnitTestAssertion.Assert(!rptDesigner.GridView.HasArrowAsRightIndicator(3), "Fail: Arrow is displayed as Right Side Indicator for selected row under preview when selected 'On' for its 'Right Indicator Display' property.");
                    string assertMessage20 = "Fail: Correct Background color is not applied on selected row under preview when selected 'Row Background And Right Side Indicator' for its 'Selected Row Style' property.";
                    rptDesigner.GridView.AssertRowBackgroundColor("3", "rgba(255, 237, 219, 1)", assertMessage20);

                    //Disable Row Numbering
                    BoolEditor rowNumberingEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Enable Row Numbering");
                    // The three switches are set one after another, and a single spinner wait
                    // follows the last one. The preview is read only after that wait.
                    rowNumberingEditor.Value = false;
                    //Disable Grouping property
                    BoolEditor groupingEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Enable Grouping");
                    groupingEditor.Value = false;
                    //Disable Sorting property
                    BoolEditor sortingEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Enable Sorting");
                    sortingEditor.Value = false;
                    rptDesigner.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(!rptDesigner.GridView.HasNumberingColumn(), message: "Fail: Row numbering Column is displayed at design time after setting its 'Enable Row Numbering' property to false.");

                    rptDesigner.ClickOnFilterAction();
                    gridFilterLayer = new GridViewFilterLayer(driver);
                    //Grouping
                    FrameworkUnitTestAssertion.Assert(!gridFilterLayer.HasGroupingEnabled(), message: "Fail: Grouping section is not displayed on Grid Filter layer at design time after setting its 'Enable Grouping' property to false.");
                    //Sorting
                    FrameworkUnitTestAssertion.Assert(!gridFilterLayer.HasSortingSectionDisplayed(), message: "Fail: Sorting section is not displayed on Grid Filter layer at design time after setting its 'Enable Sorting' property to false.");
                    string[] groupHeaderValues5 = { "Flow [Entity Type Short Name]", "False [Hidden]", "Form [Entity Type Short Name]", "False [Hidden]", "Report [Entity Type Short Name]", "False [Hidden]", "Rule [Entity Type Short Name]", "False [Hidden]" };
                    string assertMessage21 = "Fail: Not getting expected group header under preview, after setting its 'Enable Grouping' property to false.";
                    // Turning off 'Enable Grouping' removes the grouping section from the layer,
                    // but the two grouping levels already applied stay in the preview, so the
                    // headers still match the 'Always' form.
                    rptDesigner.GridView.AssertGroupingRowHeader(groupHeaderValues5, assertMessage21);
                    gridFilterLayer.CloseLayer();

                    //Enable Grid Stretch Mode
                    BoolEditor gridStretchModeEditor = rptDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Enable Grid Stretch Mode");
                    // With stretch mode on, 'Entity Type Short Name' must become wider than 180
                    // even though it was resized to 72, so the stored width no longer decides its
                    // size.
                    gridStretchModeEditor.Value = true;
                    rptDesigner.WaitUntilSpinnerGone();
                    //Check whether 'Entity Name' and 'Entity Type Short Name' columns have width more than 100 pixels
                    columnWidth = rptDesigner.GridView.GetColumnWidth("Entity Name", 0, false);
                    string assertMessage22 = $"Fail: 'Entity Name' column does not has correct width under preview after setting 'Enable Grid Stretch Mode' property to true expected with greater than 100 but getting {columnWidth}";
                    FrameworkUnitTestAssertion.Assert(columnWidth > 100, assertMessage22);
                    columnWidth = rptDesigner.GridView.GetColumnWidth("Entity Type Short Name", 1, false);
                    string assertMessage23 = $"Fail: 'Entity Type Short Name' column does not has correct width under preview after setting 'Enable Grid Stretch Mode' property to true expected with greater than 180 but getting {columnWidth}";
                    FrameworkUnitTestAssertion.Assert(columnWidth > 180, assertMessage23);


                    // A final run checks that the selection style, the stretched widths and the
                    // three switched-off features all carry over from the designer into run time.
                    runReportModal = RunReportAndAssertGridViewLoaded(rptDesigner, reportName);
                    // Because 'Show Selected Row Indicator' is on, the first row is expected to be
                    // selected as soon as the report runs, before any click.
                    FrameworkUnitTestAssertion.Assert(runReportModal.ReportViewerPart.GridView.HasRowSelected("0",2), "Fail: First Row is not selected after running the report.");
                    FrameworkUnitTestAssertion.Assert(runReportModal.ReportViewerPart.GridView.HasRightIndicator(0), "Fail: Right Side Indicator is not displayed for selected row at run time when selected 'Row Background And Right Side Indicator' for its 'Selected Row Style' property and 'On' for its 'Right Indicator Display' property.");
                    FrameworkUnitTestAssertion.Assert(!runReportModal.ReportViewerPart.GridView.HasArrowAsRightIndicator(0), "Fail: Arrow is displayed as Right Side Indicator for selected row at run time when selected 'On' for its 'Right Indicator Display' property.");
                    string assertMessage24 = "Fail: Correct Background color is not applied on selected row at run time when selected 'Row Background And Right Side Indicator' for its 'Selected Row Style' property.";
                    runReportModal.ReportViewerPart.GridView.AssertRowBackgroundColor("0", "rgba(255, 237, 219, 1)", assertMessage24);
                    columnWidth = runReportModal.ReportViewerPart.GridView.GetColumnWidth("Entity Name", 0, false);
                    string assertMessage25 = $"Fail: 'Entity Name' column does not has correct width at runtime after setting 'Enable Grid Stretch Mode' property to true expected with greater than 100 but getting {columnWidth}";
                    FrameworkUnitTestAssertion.Assert(columnWidth > 100, assertMessage25);
                    columnWidth = runReportModal.ReportViewerPart.GridView.GetColumnWidth("Entity Type Short Name", 1, false);
                    string assertMessage26 = $"Fail: 'Entity Type Short Name' column does not has correct width at runtime after setting 'Enable Grid Stretch Mode' property to true expected with greater than 180 but getting {columnWidth}";
                    // The run-time widths use the same bounds as the preview under stretch mode:
                    // above 100 and above 180.
                    FrameworkUnitTestAssertion.Assert(columnWidth > 180, assertMessage26);

                    FrameworkUnitTestAssertion.Assert(!runReportModal.ReportViewerPart.GridView.HasNumberingColumn(), message: "Fail: Row numbering Column is displayed at runtime after setting 'Enable Row Numbering' property to false.");

                    // With grouping and sorting switched off, neither section may appear in the
                    // run-time filter layer.
                    gridFilterLayer = runReportModal.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    //Grouping
                    FrameworkUnitTestAssertion.Assert(!gridFilterLayer.HasGroupingEnabled(), message: "Fail: Grouping section is displayed on Grid Filter layer at runtime after setting 'Enable Grouping' property to false.");
                    //Sorting
                    FrameworkUnitTestAssertion.Assert(!gridFilterLayer.HasSortingSectionDisplayed(), message: "Fail: Sorting section is displayed on Grid Filter layer at runtime after setting 'Enable Sorting' property to false.");
                    gridFilterLayer.CloseLayer();
                }
                finally
                {
                    // Runs whether the test passed or failed, restoring the report to the named
                    // checkpoint so the added field, the groupings and the property changes made
                    // above do not remain.
                    rptDesigner.RevertToCheckPoint("Checkpoint For Unit Test");
                }
            }, null, false);
        }


        #endregion

    }
}
