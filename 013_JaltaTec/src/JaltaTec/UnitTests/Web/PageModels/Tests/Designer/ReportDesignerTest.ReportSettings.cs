using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        [Test]
        public void ReportSettingPropertiesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                ReportDesigner flow = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, "bfb40559-b08c-11ea-abf9-0c9d9266b5e4");

                //Although it uses for just Report, but the logic is not specific to Report, it can be used anywhere.
                flow.WaitForPortalSpinner(); //For report, first it opens Preview dialog, if it is taking more than default time(5 sec) to load ReportPreview,
                //can cause issue while chosing Report from ReportDesigner -> ReportPreview -> ChooseReport dialog. Because while getting row by reportName, table is empty and it is loading as well.

                //Assert, correct report name is displayed.
                string actualReportName = flow.Header.DesignerEntityName;
                // This name is used both for the header check and for choosing the report when
                // running it, so both rely on the same value.
                string expectedReportName = "ReportWithRunTimeFilter";
                FrameworkUnitTestAssertion.Assert(actualReportName == expectedReportName, $"Fail: Correct report name is not displayed on designer header, " +
                $"expected '{expectedReportName}' but getting '{actualReportName}'");
                try
                {
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(flow, expectedReportName);

                    //Assert, report DataRows count after getting loaded.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(11, TimeSpan.FromSeconds(5)),
                    $"Fail: Not getting expected data row count on the grid view at run time, expected '11', but getting '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'.");

                    //Assert, by default 'Add Column' link is not present under filter layer.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.HasAddColumnLink(10),
                        "Fail: 'Add Column' link is present under filter layer by default.");

                    // The filter layer is left open after the grid loads and must be closed before
                    // the column values are read and the settings popup is opened.
                    GridViewFilterLayer filterLayer = new GridViewFilterLayer(driver);
                    filterLayer.CloseLayer();

                    //Assert, by default 'Search Contents' column is empty.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Search Contents", 2, new string[] { "", "", "", "", "", "", "", "", "", "", "" },
                        "Fail: Not getting correct values under 'Search Contents' column.");

                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();

                    //Load report in matrix view.
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Matrix);

                    // The configuration icon toggles the settings popup, so a second click closes
                    // it; a missing click leaves the popup covering the report.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon(); //Close Settings PopUp.

                    // The matrix view reloads asynchronously; asserting before the spinner is gone
                    // can see the old grid.
                    runReportDialog.WaitUntilSpinnerGone();

                    // Setting the mode on the page model makes later calls target the matrix view;
                    // the page itself was switched by LoadView above.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;

                    //Assert, Report is loaded in Matrix view.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.MatrixView.IsViewLoaded(),
                        "Fail: Report is not loaded in matrix view after switching to it from grid view.");

                    //Assert, correct filter name is displayed & allow to open filter dialog.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.RuntimeFilter.IsEditLinkDisplayed(),
                        "Fail: RunTime filter edit action is not present on report when filter is runtime editable.");

                    runReportDialog.ReportViewerPart.RuntimeFilter.ClickOnEditLink();
                    PropertyGridDialog filterDialog = runReportDialog.ReportViewerPart.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    filterDialog.Close();

                    //Assert, RunEditableFilter dialog get closed.
                    FrameworkUnitTestAssertion.Assert(filterDialog.IsDialogClosed(),
                        "Fail: RunEditable Filter dialog does not get closed after clicking on its cross icon.");

                    // Clicking a matrix data cell drills down; the dialog is matched by title, so
                    // renaming the report's data types or the matrix axes changes the expected
                    // title below.
                    runReportDialog.ReportViewerPart.MatrixView.ClickOnDataCell(0, 2);
                    DrillReportDialog drillDialog = new DrillReportDialog(flow, "Flow x TorveNor.ServiceLayer.Services.ConfigurationStorage." +
                    "ElementRegistration data");

                    //Assert, drillDialog dialog get closed.
                    drillDialog.Close();
                    // The dialog must be closed before CloseRunReportDialog runs, or the run
                    // dialog cannot be closed.
                    FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogClosed(), "Fail: drillDialog dialog" +
                        " does not get closed after clicking on its cross icon.");

                    CloseRunReportDialog(runReportDialog);

                    // The 'Settings' group has to be expanded before its editors can be found by
                    // data label.
                    flow.RightSideBar.Properties.Expand(new string[] { "Settings" });
                    //Pass value as 'Yes' to 'Can Add Columns' property.
                    ComboEditor combo = flow.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Can Add Columns");
                    // The list items only exist while the dropdown is open, so the count check and
                    // the selection depend on this click.
                    combo.ClickOnDropDownButton();

                    //Assert, 'Can Add Columns' property got correct items.
                    combo.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Can Add Columns' property list.");

                    combo.SelectItem("Yes"); //Select 'Yes' from this drop down.
                    BoolEditor boolEditor = flow.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Override Drill Down Dialog Title");

                    // The title editor below is presumably shown only when this override is true,
                    // so each override flag is set before its value editor is looked up.
                    boolEditor.Value = true;
                    StringEditor strEditor = flow.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Drill Down Dialog Title");

                    strEditor.Text = "Edited New Drill Down Title";
                    boolEditor = flow.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Override RunTime Filter Dialog Title");

                    boolEditor.Value = true;
                    strEditor = flow.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("RunTime Filter Dialog Title");

                    strEditor.Text = "Edited New RunTime Filter Dialog Title";
                    boolEditor = flow.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Override Display Of Null Values");

                    boolEditor.Value = true;
                    //Pass some value to its 'Display Value For Null' property.
                    strEditor = flow.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Display Value For Null");

                    // Clear comes first so the new text replaces any existing value instead of
                    // being appended to it.
                    strEditor.Clear();
                    strEditor.Text = "Null Empty Value";

                    //Refresh preview.
                    flow.RefreshPreview();

                    // Eleven entries, one for each of the 11 data rows checked earlier; every null
                    // 'Search Contents' cell should now show the override text.
                    string[] expectedResults = { "Null Empty Value", "Null Empty Value", "Null Empty Value", "Null Empty Value", "Null Empty Value", "Null Empty Value",
                    "Null Empty Value", "Null Empty Value", "Null Empty Value", "Null Empty Value", "Null Empty Value" };

                    //Assert, 'Search Contents' column display correct values after Overriding Display Of Null Values.
                    flow.GridView.AssertColumnValues("Search Contents", 2, expectedResults,
                        "Fail: Not getting correct values under 'Search Contents' column after Overriding Display Of Null Values.");

                    // Running the report again picks up the edited settings; the first run dialog
                    // was closed before the edits.
                    runReportDialog = RunReportAndAssertGridViewLoaded(flow, expectedReportName);

                    //Assert, 'Add Column' link is present under filter layer after passing value as 'Yes' to its 'Can Add Columns' property.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasAddColumnLink(10),
                        "Fail: 'Add Column' link is not present under filter layer after passing value as 'Yes' to its 'Can Add Columns' property.");

                    //Assert, report display correct values under 'Search Contents' column when 'Override Display Of Null Values' is true.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Search Contents", 2, expectedResults,
                        "Fail: Not getting correct values under 'Search Contents' column after passing value as 'true' to its 'Override" +
                        " Display Of Null Values' property.");

                    // The grid filter is toggled here because the filter layer stays open after
                    // the 'Add Column' check.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();

                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();

                    //Load report in matrix view again.
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Matrix);

                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon(); //Close Settings PopUp.

                    runReportDialog.WaitUntilSpinnerGone();

                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;

                    //Assert, Runtime filter dialog display value which we passed in its 'Override RunTime Filter Dialog Title' title property for 'RunTime Filter Dialog Title'.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.MatrixView.IsViewLoaded(),
                        "Fail: Report is not loaded in matrix view after switching to it from grid view.");

                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.RuntimeFilter.IsEditLinkDisplayed(),
                        "Fail: RunTime filter edit action is not present on report when filter is runtime editable.");

                    runReportDialog.ReportViewerPart.RuntimeFilter.ClickOnEditLink();

                    // The dialog is found by title, so this only matches if the 'RunTime Filter
                    // Dialog Title' set above was saved and its override flag is true.
                    filterDialog = runReportDialog.ReportViewerPart.RuntimeFilter.GetEditFiltersDialog("Edited New RunTime Filter Dialog Title");
                    filterDialog.Close();

                    //Assert, RunEditableFilter dialog get closed.
                    FrameworkUnitTestAssertion.Assert(filterDialog.IsDialogClosed(),
                        "Fail: RunEditable Filter dialog does not get closed after clicking on its cross icon.");
                }
                finally
                {
                    //Revert check point.
                    flow.RevertToCheckPoint("Checkpoint For Unit Test");
                }
            });
        }
    }
}
