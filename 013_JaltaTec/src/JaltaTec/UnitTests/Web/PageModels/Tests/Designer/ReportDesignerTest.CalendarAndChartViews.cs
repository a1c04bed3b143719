/*
 * Drives the report designer in a browser through NUnit tests that each add one kind of view to a
 * blank report, check it in the designer preview and in the run-report dialog, then remove it.
 * Each test opens the same blank report, adds a data source and fields, and then works through the
 * designer's right-side property grid to configure the view and set it as the report's default
 * view. Every test wraps its steps in try/finally so the report is reverted to a named checkpoint
 * even when an assertion throws. That revert is the shared state between tests: each one assumes
 * it starts from the checkpointed blank report.
 */
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Adds a hierarchical view over a parent/child data source, picks the parent and child
        /// fields, checks the expanded and collapsed rows in the preview and at run time, then
        /// removes the view and checks that its property category is gone.
        /// </summary>
        [Test]
        public void AddHierarchicalViewTest()
        {
            // The delegate receives the browser driver from the runner, and every page model below
            // is built on that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver) 
            {
                // The designer is opened on the blank report in the test folder, and the portal
                // spinner must finish before any element is read.
                ReportDesigner d = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                d.WaitForPortalSpinner();

                // Every step is inside try so the finally block can restore the checkpoint even
                // when an assertion fails partway through.
                try
                {
                    // This is the baseline: with no hierarchical view added, the grid must not yet
                    // show a node at this path, and the check at the end of the test compares
                    // against it.
                    FrameworkUnitTestAssertion.Assert(!d.RightSideBar.Properties.HasEditorByPath(@"[Hierarchical View]"), "Fail: 'Hierarchical View' property node is displayed under report properties even when 'Hierarchical View' is not added.");
                    d.AddDataSource("Familly_ Structure");
                    FrameworkUnitTestAssertion.Assert(d.IsDataSourceAdded("Familly_ Structure", 10), "Fail: 'Familly_ Structure' data source is not added on report designer.");
                    // Only these two fields are added, so the parent and child combo lists below
                    // are expected to hold exactly two items each.
                    d.AddDataFields(new string[] { "Entity Id", "Parent Id" });
                    d.AssertAddedDataFields(new string[] { "Entity Id", "Parent Id" }, "Fail: Correct data fields are not added after adding it on report designer.", 10);
                    d.AddView("Hierarchical View");
                    d.AssertAddedViews(new string[] { "Data", "Hierarchical View" }, "Fail: Correct view are not added after adding new views on report designer.", 10);
                    d.AssertViewUnderDesignerQuickAdd(new string[] { "Data", "Hierarchical View" }, "Fail: Correct views are not displayed on designer quick add.", 10);
                    FrameworkUnitTestAssertion.Assert(d.IsViewSelected("Hierarchical View", 10), "Fail: 'Hierarchical' view is not selected after adding it.");
                    // The property category for the new view is checked only after the designer
                    // spinner and the side bar have finished loading, and that check allows up to
                    // 60 seconds.
                    d.WaitUntilSpinnerGone();
                    d.RightSideBar.WaitForLoading();
                    FrameworkUnitTestAssertion.Assert(d.RightSideBar.Properties.HasCategory("Hierarchical View", 60), "Fail: 'Hierarchical View' property category is not displayed under report properties when 'Hierarchical View' is added.");
                    // The editor is waited for and scrolled into view before it is read, because
                    // it may sit below the visible part of the property grid.
                    FrameworkUnitTestAssertion.AssertNotNull(d.RightSideBar.Properties.HasEditorByDataLabelWithWait("Parent Field", timeToWaitInSec : 5, scrollToEditor : true), "Parent Field combo editor does not present in right side property grid");
                    ComboEditor parentFieldEditor = d.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Parent Field");
                    // A new hierarchical view must start with no parent field chosen, so the combo
                    // text is expected to be empty.
                    FrameworkUnitTestAssertion.Assert(parentFieldEditor.Text == string.Empty, $"Fail: Expected no value should be selected under 'Parent Field' combo editor but getting value as '{parentFieldEditor.Text}'");
                    parentFieldEditor.ClickOnDropDownButton();
                    parentFieldEditor.AssertListItemsCount(2, "Fail: Not getting expected count of items under list of 'Parent Field' combo editor.");
                    parentFieldEditor.SelectItem("Parent Id");
                    // The text is read back after SelectItem to confirm the choice was actually
                    // applied to the editor and not only clicked.
                    string usedParentField = parentFieldEditor.Text;
                    FrameworkUnitTestAssertion.Assert(usedParentField == "Parent Id", $"Fail: Expected value is not selected under 'Parent Field' combo editor, expected value selected as '{"Parent Id"}' but getting '{parentFieldEditor.Text}'");
                    // The child field takes the other of the two added fields. Together with
                    // Parent Id it defines the tree that the preview is expected to draw.
                    ComboEditor childFieldEditor = d.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Child Field");
                    childFieldEditor.ClickOnDropDownButton();
                    childFieldEditor.AssertListItemsCount(2, "Fail: Not getting expected count of items under list of 'Child Field' combo editor.");
                    childFieldEditor.SelectItem("Entity Id");
                    string usedChildField = childFieldEditor.Text;
                    FrameworkUnitTestAssertion.Assert(usedChildField == "Entity Id", $"Fail: Expected value is not selected under 'Child Field' combo editor, expected value selected as '{"Entity Id"}' but getting '{childFieldEditor.Text}'");

                    // The preview reloads after both fields are set, so the spinner must be gone
                    // before the view and its rows are read.
                    d.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(d.HierarchicalView.IsViewLoaded(), "Fail: Hierarchical view is not loaded under preview.");
                    // The collapsed preview is read as a flat column of eleven cells in which only
                    // positions 0, 8 and 9 hold ids (1, 3, 2) and all the others are blank.
                    d.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "", "", "", "", "", "", "", "3", "2", "" }, "Fail: Not getting expected values for 'Entity Id' column under preview.", isHierarchical: false);
                    // Expanding row 0 keeps the column at eleven cells but fills position 1 with
                    // 11 and position 5 with 12, which shows the children of entity 1 in the
                    // preview.
                    d.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(d.HierarchicalView.IsRowExpanded(0), $"Fail:Row with index 0 '{"Grand Parent"}' is not expanded after clicking on its expand/collapse icon under preview.");
                    d.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "11", "", "", "", "12", "", "", "3", "2", "" }, "Fail: Not getting expected values for 'Entity Id' column under preview.", isHierarchical: false);

                    // The Settings category is expanded without the automatic load wait before its
                    // Default View combo is read.
                    d.RightSideBar.Properties.Expand(new string[] { "Settings" }, autoWaitForLoad: false);
                    ComboEditor defaultViewEditor = d.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    defaultViewEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(defaultViewEditor.HasItem("Hierarchical View"), $"Fail: {"Hierarchical View"} is not present under default view's list.");
                    // Making the hierarchical view the default view is what the run-time check
                    // below relies on to open the report in that view.
                    defaultViewEditor.SelectItem("Hierarchical View");
                    d.Header.RunReport();

                    // The dialog is looked up by the report name BlankReport after Run Report is
                    // clicked in the header.
                    RunReportDialog runReportDialog = new RunReportDialog(d, "BlankReport");
                    // This selects which view of the viewer part the following run-time checks
                    // read.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Hierarchical;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HierarchicalView.IsViewLoaded(), $"Fail: Created report is not loaded in default Hierarchical view after running it.");
                    // At run time only the three top-level rows are listed (1, 3, 2). The expand
                    // icons expected on rows 0 and 2 but not on row 1 mean that only entities 1
                    // and 2 have children there.
                    runReportDialog.ReportViewerPart.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "3", "2" }, "Fail: Not getting expected values for 'Entity Id' column at run time.", isHierarchical: false);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HierarchicalView.HasExpandCollapseIconOnRow(0), $"Fail: Expand/Collapse icon is not present on row with index 0 with 'Entity Id as {1}'.");
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.HierarchicalView.HasExpandCollapseIconOnRow(1), $"Fail: Expand/Collapse icon is present on row with index 1 with 'Entity Id as {3}'.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HierarchicalView.HasExpandCollapseIconOnRow(2), $"Fail: Expand/Collapse icon is not present on row with index 2 with 'Entity Id as {2}'.");

                    CloseRunReportDialog(runReportDialog);

                    // After the dialog closes, the designer must still have the hierarchical view
                    // selected, which confirms that running the report did not change the
                    // selection.
                    FrameworkUnitTestAssertion.Assert(d.IsViewSelected("Hierarchical View", 10), $"Fail:  {"Hierarchical View"} is not selected after closing run report dialog.");

                    // Removing the view must leave only Data, and the property node must
                    // disappear, which brings the grid back to the baseline asserted at the start.
                    d.RemoveView("Hierarchical View");
                    d.AssertAddedViews(new string[] { "Data" }, $"Fail: '{" Hierarchical View "}'{" "}view does not gets removed from views after removing it on report designer.", 10);
                    FrameworkUnitTestAssertion.Assert(!d.RightSideBar.Properties.HasEditorByPath(@"[Hierarchical View]"), $"Fail: 'Hierarchical View' property node is displayed under report properties even after removing {"'Hierarchical View'"}.");
                }
                finally
                {
                    // This restores the report to the named checkpoint so the next test again
                    // opens a blank report, whether or not the steps above passed.
                    d.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Adds a calendar view over employee data, binds the date-of-birth field as the primary
        /// calendar provider, and checks that each employee appears on the expected day of the
        /// current month at run time.
        /// </summary>
        [Test]
        public void AddCalendarViewTest() 
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver) 
            {
                ReportDesigner d = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                d.WaitForPortalSpinner();

                try
                {
                    // A flow is started by its id before the data source is added. A second flow
                    // id is started in the finally block, so that one runs even when the test
                    // fails.
                    var dataResponse = FlowEngine.Start("ba05db8e-6988-11e8-9c00-902b34b816c8");
                    d.AddDataSource("Employee Details");
                    FrameworkUnitTestAssertion.Assert(d.IsDataSourceAdded("Employee Details", 10), "Fail: 'Employee Details' data source is not added on report designer.");
                    d.AddDataFields(new string[] { "Employee Name", "Dob" });
                    d.AssertAddedDataFields(new string[] { "Employee Name", "Dob" }, "Fail: Correct data fields are not added after adding it on report designer.", 10);
                    d.AddView("Calendar");
                    d.AssertAddedViews(new string[] { "Data", "Calendar" }, "Fail: Correct view are not added after adding new views on report designer.", 10);
                    d.AssertViewUnderDesignerQuickAdd(new string[] { "Data", "Calendar" }, "Fail: Correct views are not displayed on designer quick add.", 10);
                    FrameworkUnitTestAssertion.Assert(d.IsViewSelected("Calendar", 10), "Fail: 'Hierarchical' view is not selected after adding it.");
                    // Adding a calendar view loads the merge editor, and the next steps depend on
                    // it being present.
                    FrameworkUnitTestAssertion.Assert(d.IsMergeEditorLoaded, "Fail: Merge tree is not loaded on report designer after adding 'Calendar' view.");
                    FrameworkUnitTestAssertion.Assert(d.MergeEditor.MergeTree.IsNodeVisible("Employee Name [employee_name]", timeToWaitInSec : 5), "Fail: 'Employee Name [employee_name]' node is not present under merge tree.");
                    // Clicking the tree node is expected to put the field's merge name into the
                    // editor. AssertUntilTextMatch keeps checking until the editor text matches
                    // employee_name.
                    d.MergeEditor.MergeTree.Click("Employee Name [employee_name]");
                    d.MergeEditor.AssertUntilTextMatch("employee_name", "Fail: Merge editor does not has correct values.");
                    d.RightSideBar.Properties.Expand(new string[] { "Calendar View" }, autoWaitForLoad: false);
                    ComboEditor primaryCalendarProviderEditor = d.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Primary Calendar Provider");
                    primaryCalendarProviderEditor.ClickOnDropDownButton();
                    // The provider list is expected to hold a fixed count of seven entries, and
                    // dob has to be among them before it is selected.
                    primaryCalendarProviderEditor.AssertListItemsCount(7, "Fail: Not getting expected count of items under list of 'Primary Calendar Provider' combo editor.");
                    FrameworkUnitTestAssertion.Assert(primaryCalendarProviderEditor.HasItem("dob"), "Fail: 'dob' field is not present under 'Primary Calendar Provider' list.");
                    primaryCalendarProviderEditor.SelectItem("dob");
                    // The provider text is read back to confirm that dob stays selected after the
                    // click.
                    string primaryCalendarValue = primaryCalendarProviderEditor.Text;
                    FrameworkUnitTestAssertion.Assert(primaryCalendarValue == "dob", $"Fail: Not getting expected field as selected after selecting it from list under 'Primary Calendar Provider' combo editor, expected 'dob' but getting '{primaryCalendarValue}'");



                    d.RightSideBar.Properties.Expand(new string[] { "Settings" }, autoWaitForLoad: false);
                    ComboEditor defaultViewEditor = d.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    defaultViewEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(defaultViewEditor.HasItem("Calendar"), $"Fail: {"Calendar View"} is not present under default view's list.");
                    // The calendar view becomes the report's default, and the run-time check below
                    // depends on that.
                    defaultViewEditor.SelectItem("Calendar");
                    d.Header.RunReport();

                    RunReportDialog runReportDialog = new RunReportDialog(d, "BlankReport");
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Calendar;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CalendarView.IsViewLoaded(), $"Fail: Created report is not loaded in default Calendar view after running it.");
                    // The calendar is switched to month mode before the dates are checked, because
                    // the checks below go through MonthMode.
                    runReportDialog.ReportViewerPart.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                    // Expected dates are built from today's year and month with fixed days 10 to
                    // 15. For example, a run in March checks March 11 for Pran, so the matching
                    // entries must fall in whatever month the test runs in.
                    runReportDialog.ReportViewerPart.CalendarView.MonthMode.AssertDataMatchedOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 11), new string[] { "Pran" });
                    runReportDialog.ReportViewerPart.CalendarView.MonthMode.AssertDataMatchedOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 14), new string[] { "Rajesh" });
                    runReportDialog.ReportViewerPart.CalendarView.MonthMode.AssertDataMatchedOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 15), new string[] { "Sanjeev" });
                    runReportDialog.ReportViewerPart.CalendarView.MonthMode.AssertDataMatchedOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 10), new string[] { "Shammi" });
                    runReportDialog.ReportViewerPart.CalendarView.MonthMode.AssertDataMatchedOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12), new string[] { "Amitabh" });
                    runReportDialog.ReportViewerPart.CalendarView.MonthMode.AssertDataMatchedOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 13), new string[] { "Aamir" });
                    CloseRunReportDialog(runReportDialog);

                    // The calendar view must still be selected after the run dialog closes, and
                    // then it is removed so that only Data is left.
                    FrameworkUnitTestAssertion.Assert(d.IsViewSelected("Calendar", 10), $"Fail: {"Calendar View"} is not selected after closing run report dialog.");
                    d.RemoveView("Calendar");
                    d.AssertAddedViews(new string[] { "Data" }, $"Fail: {"'Calendar View' view does not gets removed from views after removing it on report designer."}", 10);

                }
                finally
                {
                    // This flow start comes before the checkpoint revert, so it runs against the
                    // report before the report is restored.
                    var dataResponse = FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                    d.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Groups faculty data by a boolean field, adds an areas chart and a bars chart, checks
        /// their axes and values in the preview and at run time, then edits a chart and removes it
        /// after dismissing the save prompt.
        /// </summary>
        [Test]
        public void AddChartsViewTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                ReportDesigner d = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                d.WaitForPortalSpinner();

                try
                {
                    d.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(d.IsDataSourceAdded("Faculty", 10), "Fail: 'Faculty' data source is not added on report designer.");
                    d.AddDataFields(new string[] { "Last Name", "Is Married" });
                    d.AssertAddedDataFields(new string[] { "Last Name", "Is Married" }, "Fail: Correct data fields are not added after adding it on report designer.", 10);
                    d.OpenViewQuickAddPanel();
                    // Before any column is grouped, the quick add panel must not offer Charts. The
                    // grouping below is what makes it appear.
                    FrameworkUnitTestAssertion.Assert(!d.IsViewPresentUnderQuickAdd("Charts"), "Fail: 'Charts' View is displayed under view quick add panel when no grouped column is present on report designer.");
                    d.ClickOnFilterAction();
                    // The filter layer opened by the filter action is where grouping is added, and
                    // its display is waited on for up to 10 seconds.
                    GridViewFilterLayer gridViewFilterLayer = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(gridViewFilterLayer.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");
                    // Grouping by Is Married splits the rows into False and True. Those become the
                    // two axis labels that the chart checks below expect.
                    gridViewFilterLayer.AddGrouping("Is Married").Apply();
                    d.OpenViewQuickAddPanel();
                    FrameworkUnitTestAssertion.Assert(d.IsViewPresentUnderQuickAdd("Charts"), "Fail: 'Charts' View is not displayed under view quick add panel when grouped column is present on report designer.");
                    FrameworkUnitTestAssertion.Assert(d.IsViewPresentUnderQuickAdd("Areas"), "Fail: 'Areas' chart view not is displayed under view quick add panel when grouped column is present on report designer.");
                    // Picking Areas from quick add opens an Add Areas Chart property dialog
                    // instead of adding the view directly.
                    d.SelectFromQuickAddPanel("Areas");
                    PropertyGridDialog areaChartPropertyGrid = new PropertyGridDialog(d, "Add Areas Chart", true, true);
                    StringEditor titleEditor = areaChartPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    // The title typed here becomes the view's name, which is why the view list is
                    // then expected to read Areas Chart Testing.
                    titleEditor.Text = "Areas Chart Testing";
                    BoolEditor showElementLabelEditor = areaChartPropertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Element Labels");
                    showElementLabelEditor.Value = true;
                    areaChartPropertyGrid.SubmitValueOnPropertyGrid();
                    // The dialog must close on submit before the new view is checked in the
                    // designer.
                    FrameworkUnitTestAssertion.Assert(areaChartPropertyGrid.IsDialogClosed(), "Fail: 'Add Areas Chart' property grid dialog does not gets closed after submitting its value.");
                    d.AssertAddedViews(new string[] { "Data", "Areas Chart Testing" }, "Fail: Correct view are not added after adding new views on report designer.", 10);
                    FrameworkUnitTestAssertion.Assert(d.IsViewSelected("Areas Chart Testing", 10), "Fail: 'Areas Chart' view is not selected after adding it.");
                    FrameworkUnitTestAssertion.Assert(d.AreaChart.IsViewLoaded(), "Fail: Areas Chart is not loaded after adding 'Areas Chart' view.");
                    FrameworkUnitTestAssertion.Assert(d.AreaChart.HasAxisLabel("False", 10), "Fail: 'False' axis label is not displayed under preview after adding 'Areas Chart' view.");
                    FrameworkUnitTestAssertion.Assert(d.AreaChart.HasAxisLabel("True", 10), "Fail: 'True' axis label is not displayed under preview after adding 'Areas Chart' view.");
                    // The two markers both read 2, one per grouped value, so the check expects the
                    // False and True groups to hold two rows each.
                    d.AreaChart.AssertIntersectionMarkerTexts(new string[] { "2", "2" }, "Fail: Correct intersection marker is not displayed under preview.");

                    // Adding Bars by name also opens a property dialog, where only the title is
                    // set.
                    d.AddView("Bars");
                    PropertyGridDialog barChartPropertyGrid = new PropertyGridDialog(d, "Add Bars Chart", true, true);
                    titleEditor = barChartPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    titleEditor.Text = "Bars Chart";
                    barChartPropertyGrid.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(barChartPropertyGrid.IsDialogClosed(), "Fail: 'Add Bars Chart' property grid dialog does not gets closed after submitting its value.");
                    d.AssertAddedViews(new string[] { "Data", "Areas Chart Testing", "Bars Chart" }, "Fail: Correct view are not added after adding new views on report designer.", 10);
                    FrameworkUnitTestAssertion.Assert(d.IsViewSelected("Bars Chart", 10), "Fail: 'Bars Chart' view is not selected after adding it.");
                    FrameworkUnitTestAssertion.Assert(d.BarsChart.IsViewLoaded(), "Fail: Bars Chart is not loaded after adding 'Bars Chart' view.");
                    FrameworkUnitTestAssertion.Assert(d.BarsChart.HasAxisLabel("False", 10), "Fail: 'False' axis label is not displayed under preview after adding 'Bars Chart' view.");
                    FrameworkUnitTestAssertion.Assert(d.BarsChart.HasAxisLabel("True", 10), "Fail: 'True' axis label is not displayed under preview after adding 'Bars Chart' view.");
                    // The bar labels repeat the areas chart's counts, 2 and 2, for the same two
                    // groups.
                    d.BarsChart.AssertBarLabels(new string[] { "2", "2" }, "Fail: Not getting correct bar labels under preview after adding 'Bars Chart' view.");
                    // The designer switches back to the Data view before the Settings category is
                    // used. The Default View list offers a single Charts entry rather than one
                    // entry per chart.
                    d.SelectView("Data");
                    d.RightSideBar.Properties.Expand(new string[] { "Settings" }, autoWaitForLoad: false);
                    ComboEditor defaultViewEditor = d.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    defaultViewEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(defaultViewEditor.HasItem("Charts"), $"Fail: {"Charts View"} is not present under default view's list.");
                    defaultViewEditor.SelectItem("Charts");
                    d.Header.RunReport();

                    RunReportDialog runReportDialog = new RunReportDialog(d, "BlankReport");
                    // The viewer part is told to read the chart view, and its loading is checked
                    // before a chart type is chosen.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Charts;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.IsViewLoaded(), $"Fail: Created report is not loaded in default Calendar view after running it.");
                    runReportDialog.ReportViewerPart.ChartView.Type = ChartTypes.Areas;
                    // Areas is expected to load first at run time, before the bars chart is chosen
                    // from the type list.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart view is not loaded as default view when no other charts type is present on report.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Areas.HasIntersectionMarkerOnAxis("False", "2"), "Fail: 'False 2' label does not has intersection marker at runtime.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Areas.HasIntersectionMarkerOnAxis("True", "2"), "Fail: 'True 2' label does not has intersection marker at runtime.");
                    // The helper picks the bars chart by its title in the dialog, and Type is then
                    // set so that Bars is the part read by the next checks.
                    SelectChartType(runReportDialog, "Bars Chart");
                    runReportDialog.ReportViewerPart.ChartView.Type = ChartTypes.Bars;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Bars.IsTypeViewLoaded(), $"Fail: Bars Chart is not loaded after selecting {"'Bars'"} from chart type list.");
                    // Two bar trackers are expected, one for each of the False and True groups.
                    int barTracker = runReportDialog.ReportViewerPart.ChartView.Bars.TotalCountOfBarTrackers;
                    FrameworkUnitTestAssertion.Assert(barTracker == 2, $"Fail: Not getting expected numbers of bar tracker at runtime, expected '2' but getting '{barTracker}'.");
                    CloseRunReportDialog(runReportDialog);

                    // The areas chart is selected again and a legend is changed, so the report has
                    // an unsaved change when the designer is closed.
                    d.SelectView("Areas Chart Testing");
                    d.RightSideBar.WaitForLoading();
                    StringEditor entriesAxisLegendEditor = d.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Entries Axis Legend");
                    entriesAxisLegendEditor.Text = "Test";
                    // Closing with that unsaved change brings up the Save Report dialog that the
                    // next lines close.
                    d.Header.Close();

                    SaveDialog saveDialog = new SaveDialog(d, "Save Report");
                    // The dialog is closed with its cross icon and not by saving. The designer is
                    // then still in use, so the areas chart can be removed, leaving Data and Bars
                    // Chart.
                    saveDialog.Close();
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogClosed(), $"Fail:{" "}'{"Save Report"}' dialog is not closed after clicking on cross icon.");
                    d.RemoveView("Areas Chart Testing");
                    d.AssertAddedViews(new string[] { "Data", "Bars Chart" }, $"Fail: {"'Areas Chart' view"}{" "}does not gets removed from views after removing it on report designer.", 10);
                }
                finally
                {
                    // This reverts to the checkpoint, which undoes both chart views, the grouping
                    // and the legend edit whatever the outcome of the test.
                    d.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
    }
}
