/*
 * Browser tests that load portal pages holding several report viewers and check that runtime
 * filters show every row when they get an empty value, and narrow the rows when they get a real
 * one. Each test runs inside WebTestRunner.RunTest with a RemoteWebDriver, opens a HomePage by id
 * and name, and looks up report parts and controls by their element ids. Each report part is
 * switched to grid mode and asserted through its GridView. Two tests first start a sync flow with
 * "Check To Add" set to true, and start it again with the flag false in a finally block. Filter
 * values reach the reports in three ways: typed into a flow form and applied, picked in a grid
 * filter layer, or sent by clicking a row in another report on the same page.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {
        // REQUIRED: 
        // For Test: ForFolderAndSubfolderFilterTest
        // Folder Id "RuntimeFilterFolderId" with more than 1 sub folder contains page or simple reports

        [Test]
        public void ShowAllDataWhenFilterIsEmptyFromDashboardParameter()
        {
            // Every UI step in this test uses the driver passed in here, and the whole body runs
            // as one lambda for the runner.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                
                // Runs before the page is opened, so the page loads after the flow has finished.
                // The finally block starts the same flow with the flag set to false.
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", true));

                // The first argument is the page id and the second is the page name. A test only
                // sees the controls of the page it opens here.
                HomePage homepage = new HomePage(driver, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd", "ShowAllDataTest");

                // Waits up to ten seconds for the portal spinner. The other tests call this
                // without a timeout.
                homepage.WaitForPortalSpinner(System.TimeSpan.FromSeconds(10));

                // The four report parts are fetched and set to grid mode before anything is
                // checked, because every assertion below reads GridView values. Each part is tied
                // to one filter type: integer, decimal, date-time and boolean, in that order.
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("af746bd0-fe2d-4408-b438-81e5b56c16d0").SetMode(ReportViewMode.Grid);
                var reportViewerPart2 = homepage.GetComponentByID<ReportViewerPart>("78a6e720-ebc6-4c7f-aa71-48eeefa0ab08").SetMode(ReportViewMode.Grid);
                var reportViewerPart3 = homepage.GetComponentByID<ReportViewerPart>("62cdde72-5d31-431d-a4d4-cc9955adcd24").SetMode(ReportViewMode.Grid);
                var reportViewerPart4 = homepage.GetComponentByID<ReportViewerPart>("d031b1ec-193a-4bbb-a616-e60efa2439c3").SetMode(ReportViewMode.Grid);

                // Only the first part's spinner is awaited; the later parts are read straight away
                // by their assertions.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // The flow form holds the value editors and the combo picks which value type is
                // being edited. Both are looked up once and reused for all four cases.
                FlowRunSilverPart flowRunSilverPart = homepage.GetComponentByID<FlowRunSilverPart>("ebba8f7d-f2fb-4c12-9ea4-2e39f7c0caaa");
                SilverCombo typeSelectionCombo = homepage.GetComponentByID<SilverCombo>("f781ddef-679e-42e6-a439-f1d58260504e");

                // The same Apply button is clicked after every change, so its id is kept in one
                // variable.
                string applyButtonID = "44f5a14c-340f-4e0d-9067-71d1ec7ffeed";

                // Each case follows the same three steps: assert all rows with no value, set a
                // value and assert the narrowed rows, then apply with no value and assert all rows
                // again. The finally block runs even when an assertion throws.
                try
                {
                    // > 0 - Greater Than 0
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        "Hardpoints",
                        1,
                        new string[] { "12", "4", "13", "8", "10" },
                        "Fail: It is expected to show all data when 'Greater Than' integer filter has empty value");

                    // The type must be selected before its number box is looked up and set,
                    // because the box is found inside the flow part.
                    typeSelectionCombo.SelectItem("Integer");

                    // Worked example for "greater than 8": of 12, 4, 13, 8 and 10, only 12, 13 and
                    // 10 are expected, so 8 itself is left out and the comparison is strict.
                    flowRunSilverPart.GetComponentByID<SilverNumberBox>("8159106a-1c87-4d25-b679-7f2526ec01cd").ValueAsInt = 8; // Set Integer filter to 8

                    // The filter only changes when Apply is clicked; setting the box alone is not
                    // asserted.
                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        "Hardpoints",
                        1,
                        new string[] { "12", "13", "10" },
                        "Fail: Expected data is not shown when 'Greater Than' integer filter has value");

                    // The type is selected again and Apply is clicked with no number entered. The
                    // next assertion expects all five values back, so an empty value must turn the
                    // filter off rather than compare against zero or null.
                    typeSelectionCombo.SelectItem("Integer");

                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        "Hardpoints",
                        1,
                        new string[] { "12", "4", "13", "8", "10" },
                        "Fail: It is expected to show all data when 'Greater Than' integer filter rest to empty value");


                    // <= 0 - Less Than Or Equal To 0
                    reportViewerPart2.ReportViewer.GridView.AssertColumnValues(
                        "Cost",
                        1,
                        new string[] { "$37.50", "$150.80", "$90.10", "$35.10", "$115.50" },
                        "Fail: It is expected to show all data when 'Less Than Or Equal To' decimal filter has empty value");

                    // The decimal case runs against the second report part and checks the Cost
                    // column.
                    typeSelectionCombo.SelectItem("Decimal");

                    // Worked example for "less than or equal to 90.10": 37.50, 90.10 and 35.10
                    // remain, while 150.80 and 115.50 drop out, so a row equal to the value is
                    // kept.
                    flowRunSilverPart.GetComponentByID<SilverNumberBox>("eba186eb-1c56-4294-954b-31240dc506a3").ValueAsDecimal = 90.10m; // Set decimal filter to 90.10

                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart2.ReportViewer.GridView.AssertColumnValues(
                        "Cost",
                        1,
                        new string[] { "$37.50", "$90.10", "$35.10" },
                        "Fail: Expected data is not shown when 'Less Than Or Equal To' decimal has value");

                    // Same reset step as for the integer case, here for the decimal filter on the
                    // second part.
                    typeSelectionCombo.SelectItem("Decimal");

                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart2.ReportViewer.GridView.AssertColumnValues(
                        "Cost",
                        1,
                        new string[] { "$37.50", "$150.80", "$90.10", "$35.10", "$115.50" },
                        "Fail: It is expected to show all data when 'Less Than Or Equal To' decimal filter reset to empty value");


                    // >= 2003/01/01 - Greater Than Or Equal To 2003/01/01
                    reportViewerPart3.ReportViewer.GridView.AssertColumnValues(
                        "Introduced In",
                        1,
                        new string[] { "September 2002", "December 2005", "August 2003", "December 1989", "July 2015" },
                        "Fail: It is expected to show all data when 'Greater Than Or Equal To' date-time filter has empty value");

                    // The date-time case runs against the third report part and checks the
                    // Introduced In column.
                    typeSelectionCombo.SelectItem("DateTime");

                    // The date is entered as text in the current culture's short date format, so
                    // the picker gets the same format the browser session would show.
                    flowRunSilverPart.GetComponentByID<SilverDatePicker>("a7b7be14-5152-4f64-b6ce-ff38ecf93d47").Text = new System.DateTime(2003, 1, 1).ToShortDateString(); // Set DateTime Filter to 2003.01.01

                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    // Worked example for "on or after 1 January 2003": December 2005, August 2003
                    // and July 2015 remain, while September 2002 and December 1989 drop out.
                    reportViewerPart3.ReportViewer.GridView.AssertColumnValues(
                        "Introduced In",
                        1,
                        new string[] { "December 2005", "August 2003", "July 2015" },
                        "Fail: Expected data is not shown when 'Greater Than Or Equal To' date-time has value");

                    // Same reset step for the date-time filter; all five dates are expected back
                    // afterwards.
                    typeSelectionCombo.SelectItem("DateTime");

                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart3.ReportViewer.GridView.AssertColumnValues(
                        "Introduced In",
                        1,
                        new string[] { "September 2002", "December 2005", "August 2003", "December 1989", "July 2015" },
                        "Fail: It is expected to show all data when 'Greater Than Or Equal To' date-time filter reset to empty value");


                    // Is Vtol = false
                    reportViewerPart4.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" },
                        "Fail: It is expected to show all data when 'Equals' boolean filter has empty value");

                    // The boolean case runs against the fourth report part and checks the Model
                    // column.
                    typeSelectionCombo.SelectItem("Boolean");

                    SilverCheckBox silverCheckBox = flowRunSilverPart.GetComponentByID<SilverCheckBox>("616ece39-2177-4377-924c-a9a7477fd0ca");
                    // Three-state mode is turned on before the value is set, so the check box can
                    // later hold the unset state the reset step depends on.
                    silverCheckBox.IsThreeState = true;
                    silverCheckBox.Value = true; // "Is Vtol" true

                    // With the value set to true, only Harrier II and F-35 Lightning II are
                    // expected, the two rows whose flag is true.
                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart4.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        new string[] { "Harrier II", "F-35 Lightning II" },
                        "Fail: Expected data is not shown when 'Equals' boolean has value");

                    typeSelectionCombo.SelectItem("Boolean");

                    // The check box is looked up again after the type is selected, and three-state
                    // mode is set again before the value is written.
                    silverCheckBox = flowRunSilverPart.GetComponentByID<SilverCheckBox>("616ece39-2177-4377-924c-a9a7477fd0ca");
                    silverCheckBox.IsThreeState = true;
                    // Setting false must select the other three models. This shows that false is
                    // sent as a real filter value and is not treated as empty.
                    silverCheckBox.Value = false; // "Is Vtol" false

                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart4.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        new string[] { "Su-30", "F-22 Raptor", "Typhoon" },
                        "Fail: Expected data is not shown when 'Equals' boolean has value");

                    // Apply without setting the check box; all five models are expected back, the
                    // same as before any value was set.
                    typeSelectionCombo.SelectItem("Boolean");

                    homepage.GetComponentByID<SilverButton>(applyButtonID).Click();

                    reportViewerPart4.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" },
                        "Fail: It is expected to show all data when 'Equals' boolean filter reset to empty value");
                }
                finally
                {
                    // Starts the same flow as at the beginning, now with "Check To Add" set to
                    // false.
                    FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", false));
                    
                    // Each of the four parts is reset through its report header so no filter state
                    // is left behind for later tests.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart2.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart3.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart4.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// The expected rows are built from FolderService data at run time, not hard-coded, so the
        /// test follows whatever the folders hold when it runs.
        /// </summary>
        [Test]
        public void ForFolderAndSubfolderFilterTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Opens a different page from the other two tests and starts no flow before
                // loading it.
                HomePage homepage = new HomePage(driver, "d19d9c9f-b43f-11ea-94fa-1c1b0d5450bd", "InFoldersTest");

                homepage.WaitForPortalSpinner();

                // This single report part lists entity names; every assertion in this test reads
                // its Entity Name column.
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("0bf02540-b7eb-4c26-8da5-20c7a3c47b82").SetMode(ReportViewMode.Grid);

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                try
                {
                    // The filter's default folder; the expected list is first built from this
                    // folder and then from allFolderID once another folder has been picked.
                    string folderID = RUNTIME_FILTER_FOLDER_ID;
                    string allFolderID = "0cd89e5d-f655-11e9-97d1-902b34399dbf";

                    // Only entries whose ShortTypeName is "Page" are counted, matched by exact
                    // string.
                    string[] actualEntityNames = FolderService.Instance.GetAllEntities(UserContextHolder.GetCurrent(), folderID).Where(x => x.ShortTypeName == "Page").Select(x => x.EntityName).ToArray();
                    // Only direct sub folders of type "Designer Folder" are gathered. The loop
                    // below goes one level deep, so entities in deeper folders are not added to
                    // the expected list.
                    string[] subFolders = FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), folderID).Where(x => x.FolderTypeName == "Designer Folder").Select(x => x.FolderID).ToArray();
                    List<string> entityFromSubFolders = new List<string>();

                    // Each sub folder's page names are added to one list. Duplicate names are
                    // kept, so a name that appears twice is expected twice.
                    foreach (string subfolder in subFolders)
                    {
                        entityFromSubFolders.AddRange(FolderService.Instance.GetAllEntities(UserContextHolder.GetCurrent(), subfolder).Where(x => x.ShortTypeName == "Page").Select(x => x.EntityName));
                    }

                    // The folder's own names and the sub folder names are joined and sorted by the
                    // default string order. For example, names "B" in the folder and "A" in a sub
                    // folder give "A", "B".
                    string[] expectedResult1 = actualEntityNames.Concat(entityFromSubFolders).OrderBy(x => x).ToArray();

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        "Entity Name",
                        0,
                        expectedResult1,
                        "Fail: Entities from Folder and its sub folders does not match");

                    // Opens the grid filter layer from the report header; the same layer object is
                    // used for picking and for Apply.
                    GridViewFilterLayer filterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    // The folder editor is found by its data label text, so that text must match
                    // the label shown in the property grid.
                    FolderPickerEditor folderPicker = filterLayer.PropertyGrid.GetEditorByDataLabel<FolderPickerEditor>("For Folder and Subfolders - Select folder");
                    folderPicker.ClickOnPickButton();

                    // The pick dialog is found by its title. The search text is submitted before
                    // the tree is clicked so the node with that name can be found and clicked.
                    PickEntityDialog folderSelectionLayer = new PickEntityDialog(homepage, "Select Folder");
                    folderSelectionLayer.Searchbox.Text = "ActionsBar";
                    folderSelectionLayer.Searchbox.Submit();
                    folderSelectionLayer.TreeView.Click("ActionsBar");
                    folderSelectionLayer.ClickOnPickButton();

                    // After Apply, the grid should list the pages under the picked folder and its
                    // direct sub folders.
                    filterLayer.Apply();

                    // The second expected list is built from allFolderID with the same page and
                    // sub folder rules as the first.
                    actualEntityNames = FolderService.Instance.GetAllEntities(UserContextHolder.GetCurrent(), allFolderID).Where(x => x.ShortTypeName == "Page").Select(x => x.EntityName).ToArray();
                    subFolders = FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), allFolderID).Where(x => x.FolderTypeName == "Designer Folder").Select(x => x.FolderID).ToArray();
                    // The list is cleared before it is filled again; otherwise names from the
                    // first folder would be mixed into the second expected list.
                    entityFromSubFolders.Clear();

                    foreach (string subfolder in subFolders)
                    {
                        entityFromSubFolders.AddRange(FolderService.Instance.GetAllEntities(UserContextHolder.GetCurrent(), subfolder).Where(x => x.ShortTypeName == "Page").Select(x => x.EntityName));
                    }

                    string[] expectedResult2 = actualEntityNames.Concat(entityFromSubFolders).OrderBy(x => x).ToArray();

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        "Entity Name",
                        0,
                        expectedResult2,
                        "Fail: Entities from Folder and its sub folders does not match");

                    // Opens the filter layer again and resets the runtime filters. The grid should
                    // then match the first expected list, meaning the reset goes back to the
                    // default folder.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResetRunTimeFilters();

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        "Entity Name",
                        0,
                        expectedResult1,
                        "Fail: Entities from Folder and its sub folders does not match");
                }
                finally
                {
                    // Resets the report header even when an assertion throws, so the picked folder
                    // does not carry over to later runs.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }


        
        /// <summary>
        /// One page holds five sender reports and one receiver, the sixth part, whose filters take
        /// their values from rows clicked in the senders.
        /// </summary>
        [Test]
        public void SendDataAsFilterChangeWithNullValues()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                try
                {
                    // The flow is started inside the try block with a second flag, "Put Empty
                    // Data", so the finally block resets it even if the flow or the page load
                    // throws.
                    FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", true), new DataPair("Put Empty Data", true));
                    HomePage homepage = new HomePage(driver, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd", "GetFilterValuesFromOtherReports");

                    homepage.WaitForPortalSpinner();

                    var reportViewerPart1 = homepage.GetComponentByID<ReportViewerPart>("80163df6-40c5-497f-9f07-0405ee19f16e").SetMode(ReportViewMode.Grid);
                    var reportViewerPart2 = homepage.GetComponentByID<ReportViewerPart>("ca3cdd3a-b469-4290-b2bf-7c5933cc8ee0").SetMode(ReportViewMode.Grid);
                    var reportViewerPart3 = homepage.GetComponentByID<ReportViewerPart>("0b61d67c-8f8e-47fe-9c6b-a4fd9c249795").SetMode(ReportViewMode.Grid);
                    var reportViewerPart4 = homepage.GetComponentByID<ReportViewerPart>("874b9004-bb5b-4e31-a0a1-538a85357991").SetMode(ReportViewMode.Grid);
                    var reportViewerPart5 = homepage.GetComponentByID<ReportViewerPart>("c1fc9e62-2284-4af0-9f64-9aad96b29adf").SetMode(ReportViewMode.Grid);
                    var reportViewerPart6 = homepage.GetComponentByID<ReportViewerPart>("d54abf2d-8cfd-4e2d-84c9-2830825959b3").SetMode(ReportViewMode.Grid);

                    // Only the receiver's spinner is awaited, because the first assertion reads
                    // the receiver.
                    reportViewerPart6.ReportViewer.WaitUntilSpinnerGone();
                    // Six models, one more than in the first test. The list is reused by every
                    // check that expects no filtering.
                    string[] actualData = new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II", "D-Fighter" };
                    
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as no filter is applied yet");

                    // Clicking Typhoon in the first sender makes the receiver use "Hardpoints does
                    // not equal"; 12, 8 and 10 are then expected.
                    reportViewerPart1.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Typhoon", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Hardpoints",
                        3,
                        new string[] { "12", "8", "10" },
                        "Fail: 'Hardpoints Does Not Equal' filter not showing expected data when getting value from other report");

                    // Each sender has a row the test expects to send an empty value, and after
                    // clicking it all six models must come back. This shows an empty incoming
                    // value removes the filter instead of matching nothing.
                    reportViewerPart1.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-22 Raptor", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as 'Hardpoints Does Not Equal' filter got EMPTY value from other report");

                    // A second real value replaces the first: with F-35 Lightning II clicked, 12,
                    // 13 and 8 are expected and 10 is left out.
                    reportViewerPart1.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-35 Lightning II", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Hardpoints",
                        3,
                        new string[] { "12", "13", "8" },
                        "Fail: 'Hardpoints Does Not Equal' filter not showing expected data when getting value from other report");

                    reportViewerPart1.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-22 Raptor", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as all sender reports are sending null/empty value");

                    
                    // The second sender drives "Cost less than". Its expected rows are checked
                    // after two different clicks, with an empty-value click between them.
                    reportViewerPart2.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Typhoon", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Cost",
                        4,
                        new string[] { "$37.50", "$35.10" },
                        "Fail: 'Cost Less Than' filter not showing expected data when getting value from other report");

                    // The row that sends an empty cost differs from the first sender's empty row,
                    // so the empty case is tied to the row's data, not to a fixed row.
                    reportViewerPart2.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-35 Lightning II", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as 'Cost Less Than' filter got EMPTY value from other report");

                    reportViewerPart2.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-22 Raptor", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Cost",
                        4,
                        new string[] { "$37.50", "$90.10", "$35.10" },
                        "Fail: 'Cost Less Than' filter not showing expected data when getting value from other report");

                    reportViewerPart2.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-35 Lightning II", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as all sender reports are sending null/empty value");


                    // The third sender drives "Is Vtol equals". Clicking F-22 Raptor selects F-22
                    // Raptor and Typhoon; clicking Harrier II selects Harrier II and F-35
                    // Lightning II.
                    reportViewerPart3.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-22 Raptor", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        new string[] { "F-22 Raptor", "Typhoon" },
                        "Fail: 'Is Vtol Equals' filter not showing expected data when getting value from other report");

                    reportViewerPart3.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Su-30", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as 'Is Vtol Equals' filter got EMPTY value from other report");

                    reportViewerPart3.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Harrier II", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        new string[] { "Harrier II", "F-35 Lightning II" },
                        "Fail: 'Is Vtol Equals' filter not showing expected data when getting value from other report");

                    reportViewerPart3.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Su-30", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as all sender reports are sending null/empty value");


                    // The fourth sender drives "Introduced In greater than". Clicking Harrier II
                    // keeps September 2002, December 2005 and July 2015.
                    reportViewerPart4.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Harrier II", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Introduced In",
                        1,
                        new string[] { "September 2002", "December 2005", "July 2015" },
                        "Fail: 'Introduced In Greater Than' filter not showing expected data when getting value from other report");

                    reportViewerPart4.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Typhoon", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as 'Introduced In Greater Than' filter got EMPTY value from other report");

                    // After Su-30 is clicked, only December 2005 and July 2015 remain, so the
                    // comparison value changes with each click.
                    reportViewerPart4.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Su-30", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Introduced In",
                        1,
                        new string[] { "December 2005", "July 2015" },
                        "Fail: 'Introduced In Greater Than' filter not showing expected data when getting value from other report");

                    reportViewerPart4.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Typhoon", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as all sender reports are sending null/empty value");


                    // The fifth sender drives an equals filter on the Manufacturar column. The
                    // expected list holds the same name twice because two receiver rows share it.
                    reportViewerPart5.ReportViewer.GridView.ClickOnSpecificColumnOfRow("F-22 Raptor", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Manufacturar",
                        2,
                        new string[] { "Lockheed Martin Aeronautics", "Lockheed Martin Aeronautics" },
                        "Fail: 'Manufacturar equals' filter not showing expected data when getting value from other report");

                    // Clicking the row that sends an empty value ends the test with all six models
                    // shown again.
                    reportViewerPart5.ReportViewer.GridView.ClickOnSpecificColumnOfRow("Harrier II", 0);
                    reportViewerPart6.ReportViewer.GridView.AssertColumnValues(
                        "Model",
                        0,
                        actualData,
                        "Fail: All data should be shown as 'Manufacturar equals' filter got EMPTY value from other report");
                }
                finally
                {
                    // Starts the flow with "Check To Add" set to false. The "Put Empty Data" flag
                    // is not passed in this call.
                    FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", false));
                }
            });
        }
    }
}
