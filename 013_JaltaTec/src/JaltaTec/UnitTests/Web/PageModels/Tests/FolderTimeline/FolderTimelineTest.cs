using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart.Sections;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.FolderTimeline
{
    using Assignment = TorveNor.ServiceLayer.Services.Assignments.Assignment;

    /// <summary>
    /// unit-tests for 'FolderTimeline' feature included.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    internal class FolderTimelineTest : BaseUnitTest
    {
        // folder ids which are static and used to clean test data and verify the specific folder data
        private const string FOLDER_ID = "6f9d4c92-213b-11e8-9bce-902b34bb47a3";
        /// <summary>
        /// This page name is passed with the folder id to every HomePage that opens the process
        /// folder list.
        /// </summary>
        private const string PAGE_NAME = "List";
        /// <summary>
        /// Every test deletes all Folder rows whose entity_folder_id equals this id in its finally
        /// block. Two tests running against the same server at the same time would remove each
        /// other's seeded data.
        /// </summary>
        private const string PROCESS_DATA_FOLDER = "73671bd9-22b4-11e8-9bce-902b34bb47a3";
        private const string FOLDERTIMELINE_ID = "eded1f34-da37-4c85-bc65-4ab11c8883c5";
        /// <summary>
        /// ALL_ENTITY_TIMELINE_ID holds the same value, and several tests pass this id as a
        /// literal. All of them refer to one timeline part.
        /// </summary>
        private const string FOLDERTIMELINE_ID_DEFAULT = "e4372255-1bcd-4ca3-bb4d-672ddea6de4e";
        /// <summary>
        /// Used only by CheckForAssignedToGroupName, to reach the "All" secondary action.
        /// </summary>
        private const string DEFAULT_ACTION_BAR_ID = "0abbc3b7-13fb-4c37-bbf2-d867725a3e8f";
        private const string ALL_ENTITY_TIMELINE_ID = "e4372255-1bcd-4ca3-bb4d-672ddea6de4e";
        /// <summary>
        /// This seeding flow is shared by AllFiltersTest, ExpandCollapseIndividualState and
        /// AddCommentAndChangeStateTest, so its data must satisfy all three.
        /// </summary>
        private const string ALL_ENTITY_FLOW_ID = "5accaa85-6e3f-11e8-9c2f-7e8bca18d09d";

        /// <summary>
        /// Test default order of data on folder timeline. It has comments, info, assignment for a folder and timeline is shown by state as well as sequential
        /// </summary>
        [Test]
        public void DefaultDataOrderTest()
        {
            // Seeds the "Default Setting" folder and reads its states by state, then again in
            // sequential layout, on the default timeline part.
            WebTestRunner.RunTest((driver) =>
            {
                string _userDefaultfiltersOnFolderTimeline = "Default Setting";

                FlowExecutionStateInstruction _flowExecutionState = FlowEngine.Start("aa679c0a-213b-11e8-9bce-902b34bb47a3");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid mode is set before the row action, because RunDefaultActionByName works
                    // on the grid view.
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The "Default Setting" row is the process folder the flow above created.
                    // Opening it shows the timeline part with the default id.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_userDefaultfiltersOnFolderTimeline);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID_DEFAULT);

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    #region ShowBy-State

                    // By-state mode keeps one header per state, in order of first entry, oldest
                    // first. The repeated "Started" therefore shows only once here, although the
                    // sequential check below expects it twice.
                    string[] _expectedProcessViewFolderShowByState = { "Started", "Work", "Completed" };

                    // assert used to verify order of information on the folder time line when displayed by state
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedProcessViewFolderShowByState, "Fail : States are not in expected normal sequence");

                    #endregion

                    #region ShowBy-Sequential

                    // toggle show by sequential switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);

                    // re-load the part as Toggle on button results into re-laoding of the part
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID_DEFAULT);

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // Sequential mode shows one header per visit. The seeded "Started" state is
                    // entered twice, so the three by-state headers above become four here. Any
                    // change to the seeding flow's path must update both arrays together.
                    string[] _expectedProcessViewFolderShowBySequential = { "Started", "Started", "Work", "Completed" };
                    //assert used to verify order of information on the folder time line when displayed sequential
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedProcessViewFolderShowBySequential, "Fail : States are not in expected normal sequence");

                    #endregion

                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    // This deletes every folder under PROCESS_DATA_FOLDER, not just the one this
                    // flow created. It runs even when an assertion above fails.
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }

            });


        }

        /// <summary>
        /// Test data order of date on timeline in reverse order. Folder which is used to fetch data is 'folder_ProcessData_Non-Default__1'
        /// </summary>
        [Test]
        public void ReverseDataOrderTest()
        {
            // Seeds the "Non-Default ProcessData" folder. Its part opens in sequential layout and
            // lists newest first.
            WebTestRunner.RunTest((driver) =>
            {
                string _defaultFolderChildTimelineData = "Non-Default ProcessData";

                // execute flow to insert dummy data
                FlowExecutionStateInstruction _flowExecutionState = FlowEngine.Start("c830e131-21f8-11e8-9bce-902b34bb47a3");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_defaultFolderChildTimelineData);

                    // prepare folder-timeline silver part instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    #region ShowBy-State

                    // This first check lists "Started" twice, which is the sequential layout. So
                    // this part opens in sequential mode, and the toggle to State below merges the
                    // repeat. DefaultShowByStateOrSequential asserts the same sequential default
                    // for this part id.
                    string[] _expectedShowByState = { "Completed", "Work", "Started", "Started" };

                    //assert used to verify order of information on the folder time line when displayed by state
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedShowByState, "Fail : States are not in expected normal sequence");

                    #endregion

                    #region ShowBy-Sequential

                    // toggle show by state switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.State);

                    // re-load the part as Toggle on button results into re-laoding of the part
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // By state, the two visits of "Started" fold into one header, so four
                    // sequential entries become three. The order is newest first, the reverse of
                    // the Started, Work, Completed order that DefaultDataOrderTest expects on the
                    // default part.
                    string[] _expectedShowBySequential = { "Completed", "Work", "Started" };

                    //assert used to verify order of information on the folder time line after toggling
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedShowBySequential, "Fail : States are not in expected normal sequence");
                    #endregion
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Non-Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });
        }

        /// <summary>
        /// Test default expanded state of states
        /// </summary>
        [Test]
        public void DefaultExpandedStateTest()
        {
            // The same seeded data as DefaultDataOrderTest, checked for the expanded default in
            // both layouts.
            WebTestRunner.RunTest((driver) =>
            {
                string _userDefaultfiltersOnFolderTimeline = "Default Setting";

                // execute flow to insert dummy data on designer folder
                FlowExecutionStateInstruction _flowExecutionState = FlowEngine.Start("aa679c0a-213b-11e8-9bce-902b34bb47a3");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The "Default Setting" row is expected to open with states expanded in both
                    // layouts. DefaultCollapsedStateTest checks the other row, which opens
                    // collapsed.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_userDefaultfiltersOnFolderTimeline);

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    #region ShowBy-State
                    //Assert that state is expanded by default
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStatesExpanded(),
                         "Fail : ShowBy-State : State has to be in expanded state by default as per settings");
                    #endregion

                    #region ShowBy-Sequential

                    // toggle show by sequential switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);

                    // re-assign the folder timeline part
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert folder time line states are expanded by default 
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStatesExpanded(),
                        "Fail  : ShowBy-Sequential : State has to be in expanded state by default as per settings");

                    #endregion

                }
                finally
                {

                    // Cleaning up the folder data so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }

            });


        }

        /// <summary>
        /// Test default collapsed state of the states
        /// </summary>
        [Test]
        public void DefaultCollapsedStateTest()
        {

            // The same seeded data as ReverseDataOrderTest, checked for the collapsed default in
            // both layouts.
            WebTestRunner.RunTest((driver) =>
            {
                string _defaultFolderChildTimelineData = "Non-Default ProcessData";

                // execute flow to insert dummy data on designer folder
                FlowExecutionStateInstruction _flowExecutionState = FlowEngine.Start("c830e131-21f8-11e8-9bce-902b34bb47a3");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The "Non-Default ProcessData" row opens on the other timeline part, in
                    // sequential layout, with its states collapsed. That is why the sequential
                    // check comes first here.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_defaultFolderChildTimelineData);

                    // prepare folder-timeline silver part instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    #region ShowBy-Sequential
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsAllStateCollapsed(),
                        "Fail : ShowBy-Sequential : State has to be in collapsed state by default as per settings");
                    #endregion

                    #region ShowBy-State

                    // toggle show by state switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.State);

                    // re-load the part as Toggle on button results into re-laoding of the part
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    //Assert that state is collapsed by default
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsAllStateCollapsed(),
                         "Fail : ShowBy-State : State has to be in collapsed state by default as per settings");
                    #endregion

                }
                finally
                {

                    //Cleaning up the folderdata 'folder_ProcessData_Non-Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }

            });
        }

        /// <summary>
        /// TestShow and Hide of Filters panel from custom header
        /// </summary>
        [Test]
        public void ShowHideFilterPanelTest()
        {
            // Opens both seeded rows in turn. Filters are expected on the first and absent on the
            // second.
            WebTestRunner.RunTest((driver) =>
            {
                string _defaultFolderChildTimelineData = "Non-Default ProcessData";
                string _userDefaultfiltersOnFolderTimeline = "Default Setting";

                // execute flow to insert dummy data on designer folder
                FlowEngine.Start("aa679c0a-213b-11e8-9bce-902b34bb47a3");
                // Both flows are started, since this test opens both the "Default Setting" and the
                // "Non-Default ProcessData" rows.
                FlowEngine.Start("c830e131-21f8-11e8-9bce-902b34bb47a3");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();


                    #region Filter is enabled by default
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_userDefaultfiltersOnFolderTimeline);

                    // prepare folder-timeline silver part instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert if header part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsLoaded(), "Fail : Header part of folder time-line is not displayed");

                    // assert that search bar, info, comment, attach etc filters are loaded as they are enabled by default for 'Default' folder
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsFiltersLoaded(), "Fail : : Filters are enable by default still they are invisible here");
                    #endregion

                    #region Filter is disabled by default
                    // prepare home page instance
                    _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The non-default row opens on the other timeline part. The header must still
                    // load there, while the filters are expected to be hidden.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_defaultFolderChildTimelineData);

                    // prepare folder-timeline silver part instance
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert if header part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsLoaded(), "Fail : Header part of folder time-line is not displayed");

                    // assert that search bar, info, comment, attach etc filters are not loaded as they are disabled by default for 'Non-Default' folder
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Header.IsFiltersLoaded(), "Fail : : Filters are disabled by default still they are visible here");
                    #endregion
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Non-Default__1' and 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });
        }

        /// <summary>
        /// Test default or by default selected show by state or sequential as per earlier settings even when new page loads
        /// If 'Show by state' was selected earlier it will stick on the page even when new page loads, if not user will see by sequential as default
        /// </summary>
        [Test]
        public void DefaultShowByStateOrSequential()
        {
            // The chosen layout follows each folder's setting: State for one row and Sequential
            // for the other, checked on fresh page loads.
            WebTestRunner.RunTest((driver) =>
            {
                string _defaultFolderChildTimelineData = "Non-Default ProcessData";
                string _userDefaultfiltersOnFolderTimeline = "Default Setting";

                // execute flow to insert dummy data on designer folder
                FlowEngine.Start("aa679c0a-213b-11e8-9bce-902b34bb47a3");
                // Both seeding flows run here, because the grid has to hold both rows opened
                // below.
                FlowEngine.Start("c830e131-21f8-11e8-9bce-902b34bb47a3");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // select user 'Default Setting' from folder

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_userDefaultfiltersOnFolderTimeline);

                    // prepare folder-timeline silver part instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert if only switches are visible or not
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsLoaded(), "Fail : ");

                    // by default always ShowBy state
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsActiveShowBy(Sections.ShowBy.State, true), "Fail : :");
                    // Both switches are checked, so the default is exclusive: for the "Default
                    // Setting" row, State is on and Sequential is off.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsActiveShowBy(Sections.ShowBy.Sequential, false), "Fail : :");


                    // select 'Non-Default ProcessData' from folder

                    // prepare home-page instance
                    _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    // A new HomePage returns to the folder list so the second row can be opened.
                    // The earlier page objects are replaced below.
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_defaultFolderChildTimelineData);

                    // prepare folder-timeline silver part instance
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert if only switches are visible or not
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsLoaded(), "Fail : ");

                    // by default ShowBy sequential
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsActiveShowBy(Sections.ShowBy.Sequential, true), "Fail : :");
                    // The reverse holds for the "Non-Default ProcessData" row on the other part:
                    // Sequential is on and State is off.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsActiveShowBy(Sections.ShowBy.State, false), "Fail : :");
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Non-Default__1' and 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });
        }

        /// <summary>
        /// Test each individual filters and their specific actions on default folder
        /// </summary>
        [Test]
        public void AllFiltersTest()
        {
            // Hides and reshows Info, Assignments, Comments and Files in turn. Each block leaves
            // its filter shown again.
            WebTestRunner.RunTest((driver) =>
            {
                // This row opens the process folder made by ALL_ENTITY_FLOW_ID. Other tests open a
                // row of the same name after running different seeding flows.
                string _timeLineParentFolderData = "TimelineData";

                FlowEngine.Start(ALL_ENTITY_FLOW_ID);

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert if header part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsLoaded(), "Fail : Header part of folder time-line is not displayed");

                    // assert that search bar, info, comment, attach etc filters are loaded as they are enabled by default
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsFiltersLoaded(), "Fail : : Filters are enable by default still they are invisible here");


                    // Assert on 'Hide Info' where info are hidden from context-menu, info panel should get hidden
                    // Assert on 'Show Info' where info will get displayed when user clicks on 'Show Info' from context-menu
                    #region Test 'Info' filter where here info panel gets hidden and gets re-shown
                    _homePage.CheckAndCloseNotification(10);
                    // Each menu open is preceded by closing notifications, so a popup cannot cover
                    // the header's menu button.
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    // A new ContextMenu is made every time the menu opens, since its entries
                    // change: "Hide Info" is offered while info shows, and "Show Info" once it is
                    // hidden.
                    ContextMenu _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Hide Info", 5),
                        "Fail : 'Hide Info' action not present");

                    // hide the info on the folder timeline
                    _contextMenu.ClickOnAction("Hide Info");

                    // wait for folder-timeline silver part to Load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert Info part is not displayed after 'Hide Info' filter is applied
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Info), "Fail : Hide Info filter is applied, still Info content is visible");

                    // The timeline reloaded after the hide action, so notifications are closed
                    // again before the menu is reopened for the matching Show action.
                    _homePage.CheckAndCloseNotification(10);

                    // re-open the context menu, it should display 'Show Info' now
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Show Info", 5),
                       "Fail : 'Show Info' action not present");

                    // re-display the info on the folder timeline
                    _contextMenu.ClickOnAction("Show Info");

                    // wait for folder-timeline silver part to Load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert Info part gets displayed after clicking on 'Show Info' action from context-menu
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Info),
                        "Show Info filter is re-applied still Info content is not visible");
                    #endregion

                    // Assert on 'Hide Assignments' where assignments are hidden from context-menu, assignments should get hidden
                    // Assert on 'Show Assignments' where assignments will get displayed when user clicks on 'Show Assignments' from context-menu
                    #region Test 'Assignments' filter where here assignments get hidden and get re-shown
                    _homePage.CheckAndCloseNotification(10);
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    _contextMenu = new ContextMenu(driver);
                    // Menu texts are matched as written: the plural "Hide Assignments" here, and
                    // the singular "Hide Comment" in the comment block.
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Hide Assignments", 5),
                        "Fail : 'Hide Assignments' action not present");

                    // hide the 'Assignments' on the folder timeline
                    _contextMenu.ClickOnAction("Hide Assignments");

                    // wait for folder-timeline silver part to load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert assignment part is not displayed after 'Hide Assignment' filter is applied'
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Assignment), "Fail :Hide Assignments Filter is applied but still Assignments content is visible");

                    _homePage.CheckAndCloseNotification(10);

                    // re-open the context menu, it should display 'Show Assignments' now
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Show Assignments", 5),
                       "Fail : Show Assignment Filter is re-applied, but still Assignments content is not visible");

                    // re-display the 'Assignments' on the folder timeline
                    _contextMenu.ClickOnAction("Show Assignments");

                    // wait for folder-timeline silver part to load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert assignments get displayed after clicking on 'Show Assignments' action from context-menu
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Assignment),
                        "Fail :Hide Assignments Filter is applied even after clicking on 'Show Assignments' action");
                    #endregion

                    // Assert on 'Hide Comments' where comments are hidden from folder-timeline
                    // Assert on 'Show Comments' after clicking on 'Show Comments' action from context menu,comments should be re-displayed

                    #region Test 'Comments' filter
                    _homePage.CheckAndCloseNotification(10);
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Hide Comment", 5),
                        "Fail : 'Hide Comment' action not present");

                    // hide the 'Comments' on the folder timeline
                    _contextMenu.ClickOnAction("Hide Comment");

                    // wait for folder-timeline silver part to Load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert comment part is not displayed after 'Hide Comment' filter is applied'
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Comment), "Fail : Hide Comment filter is applied, still comments are visible");

                    _homePage.CheckAndCloseNotification(10);

                    // re-open the context menu, it should display 'Show Comments' now
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Show Comment", 5),
                       "Fail : 'Show Comment' action not present");

                    // re-display the 'Comments' on the folder timeline
                    _contextMenu.ClickOnAction("Show Comment");

                    // wait for folder-timeline silver part to load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert comments get displayed after clicking on 'Show Comment' action from context-menu
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Comment),
                        "Fail : Show Comment filter is re-applied, still comments are not visible");

                    #endregion

                    // Assert on 'Hide Files' and 'Show Files' filter
                    #region Test 'Attach' filter
                    _homePage.CheckAndCloseNotification(2);
                    // The Files round trip has the same shape as the three above. Every filter is
                    // restored before the next block starts, so each block begins with all content
                    // shown.
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Hide Files", 5),
                        "Fail : 'Hide Files' action not present");

                    // hide the 'Attach' on the folder timeline
                    _contextMenu.ClickOnAction("Hide Files");

                    // wait for folder-timeline silver part to Load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert attach part is not displayed after 'Hide Files' filter is applied'
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Files), "Fail : Hide Files filter is applied, still files are visible");

                    // re-open the context menu, it should display 'Show Files' now
                    _folderTimelineSilverPart.Header.OpenContextMenu();
                    _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Show Files", 5),
                       "Fail : 'Show Files' action not present");

                    // re-display the 'Attach' on the folder timeline
                    _contextMenu.ClickOnAction("Show Files");

                    // wait for folder-timeline silver part to load as it gets re-loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert files get displayed after clicking on 'Show Files' action from context-menu
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsFilterApplied(Sections.Filters.Files), "Fail : Hide Files filter is removed, still files are not visible");

                    #endregion

                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }



            });
        }

        /// <summary>
        /// Test 'SortOrderAsCreatedOnDate' on folder timeline
        /// Here we will set the 'TimelineData' folder flow for flow option to 'Sort order' and will set it to 'CreatedOnDate'
        /// with this creation made on should get used for sorting while ordering the comments inside the state header
        /// </summary>
        [Test]
        public void SortOrderAsCreatedOnDate()
        {
            // Comments are sorted by creation date, so editing a comment's title must not move it.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "SortOrderAsCreatedOnDate";
                string[] _expectedStates = { "Started", "State 1", "State 2" };
                string[] _expectedComments = { "First", "Second" };

                try
                {
                    // Seeding runs inside the try, so the cleanup also runs if the flow throws.
                    FlowEngine.StartSyncFlow("80c0ac08-cc53-11ea-9ce3-902b34b3f4ae");

                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner();

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // assert if grid view is loaded 
                    FrameworkUnitTestAssertion.Assert(_reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView");

                    // open sub folder on grid view
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);
                    _homePage.WaitForPortalSpinner();

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("0d4b01a9-4aa8-40ea-8a0f-afcbdb6a4cce");

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail: FolderTimeline not loaded");

                    //Assert if states are in expected sequence
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStates, "Fail: States are not in expected sequence");

                    //Assert if comments are in expected default order
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedComments, "Fail: Default comment sequence is not matching with the actual when folder time line sort order is set as CreatedOnDate.");

                    //Open 'All' action for the comment "FirstComment"
                    _folderTimelineSilverPart.Content.OpenAction("FirstComment", "ALL", true, true);

                    //Get the context menu instance
                    ContextMenu _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'ALL' action of comment.");
                    // The menu is checked against these six actions. "Edit Comment" among them is
                    // needed for the steps below.
                    _contextMenu.AssertExpectedActions(new string[] { "Delete Comment", "Edit Comment", "Add", "Dependencies", "Import/Export", "Manage" }, "Fail: Not getting expected actions on the action menu when clicked on the 'All'.", 10);

                    //Click on the action 'Edit Comment'
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Edit Comment", 5), "Fail: 'Edit Comment' Action is not displayed after clicking on 'All' action of comment.");
                    _contextMenu.ClickOnAction("Edit Comment");

                    _homePage.WaitForPortalSpinner();

                    //Add comment form is displayed, checking if dialog is displayed and clicking on it to save the comment title change
                    AddCommentDialog _addCommentDialog = new AddCommentDialog(_homePage, "Edit Comment");
                    FrameworkUnitTestAssertion.Assert(_addCommentDialog.IsDialogDisplayed(), "Fail: Edit Comment dialog not displayed after clicking on the Edit Comment action.");
                    // Only the title changes. The comment's place in the sort is what the check
                    // after saving depends on.
                    _addCommentDialog.SetCommentTitle("NewFirst").Save();

                    _homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(_addCommentDialog.IsDialogClosed(), "Fail: Edit Comment dialog does not gets closed after clicking on Save button");

                    // The sort order here is created date. Renaming a comment does not change when
                    // it was created, so it keeps first place. First, Second becomes NewFirst,
                    // Second with no change of position.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    //Assert if comments are in expected default order
                    _folderTimelineSilverPart.Content.AssertExpectedComments(new string[] { "NewFirst", "Second" }, "Fail: Comment sequence is not matching after changing the first comment title when folder time line sort order is set as CreatedOnDate.");

                }
                finally
                {
                    // Cleaning up the process viewer data with comments associated and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }
            }
            );
        }

        /// <summary>
        /// Test 'SortOrderAsModifiedDate' on folder timeline
        /// Here we will set the 'TimelineData' folder flow for flow option to 'Sort order' and will set it to 'ModifiedOnDate'
        /// with this creation modified on date should get used for sorting while ordering the comments inside the state header
        /// </summary>
        [Test]
        public void SortOrderAsModifiedDate()
        {
            // Comments are sorted by modified date, so editing a comment's title moves it behind
            // the untouched one.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "SortOrderAsModifiedDate";
                string[] _expectedStates = { "Started", "State 1", "State 2" };
                string[] _expectedComments = { "First", "Second" };


                try
                {
                    FlowEngine.StartSyncFlow("e8b8b3b3-cc56-11ea-9ce3-902b34b3f4ae");

                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner();

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();


                    // assert if grid view is loaded 
                    FrameworkUnitTestAssertion.Assert(_reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                    // open sub folder on grid view
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);
                    _homePage.WaitForPortalSpinner();

                    SilverTabContainer _tabContainerComponent = _homePage.GetComponentByID<SilverTabContainer>("ad76fde9-b2f9-40af-a6a0-5701f38c2bdf");
                    FrameworkUnitTestAssertion.Assert(_tabContainerComponent.IsLoaded, "Fail: TabContainer layout is not loaded on the page.");

                    // The timeline is read only after "Tab B" is selected. "Tab A" is the tab
                    // expected to be active on load.
                    _tabContainerComponent.TabControl.AssertTabs(new string[] { "Tab A", "Tab B", "Tab C" });
                    FrameworkUnitTestAssertion.Assert(_tabContainerComponent.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: 'Tab A' is not active on Tab Container on page load even when Tab A is set as default active tab.");

                    _tabContainerComponent.TabControl.SelectTab("Tab B");
                    FrameworkUnitTestAssertion.Assert(_tabContainerComponent.TabControl.IsTabSelectedWithWait("Tab B", 2), "Fail : 'Tab B' is not selected, after clicking on it.");
                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("0d4b01a9-4aa8-40ea-8a0f-afcbdb6a4cce");

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail: FolderTimeline not loaded");

                    //Assert if states are in expected sequence
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStates, "Fail: States are not in expected sequence");

                    //Assert if comments are in expected default order
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedComments, "Fail: Default comment sequence is not matching with the actual when folder time line sort order is set as ModifiedDate.");

                    //Open 'All' action for the comment "FirstComment"
                    _folderTimelineSilverPart.Content.OpenAction("FirstComment", "ALL", true, true);

                    //Get the context menu instance
                    ContextMenu _contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(_contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of comment.");

                    //Click on the action 'Edit Comment'
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Edit Comment", 5), "Fail: 'Edit Comment' Action is not displayed after clicking on 'All' action of comment.");
                    _contextMenu.ClickOnAction("Edit Comment");


                    // wait for the portal spinner to get loaded
                    _homePage.WaitForPortalSpinner();


                    // When clicked on 'Edit Comment' it will display a form, check if dialog is displayed and clicking on it to save the comment title change
                    AddCommentDialog _addCommentDialog = new AddCommentDialog(_homePage, "Edit Comment");
                    FrameworkUnitTestAssertion.Assert(_addCommentDialog.IsDialogDisplayed(), "Fail: Edit Comment dialog not displayed after clicking on the Edit Comment action.");
                    _addCommentDialog.SetCommentTitle("NewFirst").Save();

                    // wait for the portal spinner to get loaded
                    _homePage.WaitForPortalSpinner();

                    // asser if the edit comment has been saved and dialog gets closed
                    FrameworkUnitTestAssertion.Assert(_addCommentDialog.IsDialogClosed(), "Fail: Edit Comment dialog does not gets closed after clicking on Save button");
                    // The sort order here is modified date. The edited comment now has the newest
                    // modification time, so it moves behind the untouched one. The expected order
                    // flips from First, Second to Second, NewFirst. SortOrderAsCreatedOnDate makes
                    // the same edit and expects the order to stay.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    //Assert if comments are in expected order after the change
                    _folderTimelineSilverPart.Content.AssertExpectedComments(new string[] { "Second", "NewFirst" }, "Fail: Comment sequence is not matching after changing the first comment title when folder time line sort order is set as ModifiedDate.");
                }
                finally
                {
                    // Cleaning up the process viewer data with comments associated and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }
            }
            );
        }

        /// <summary>
        /// Test on search
        /// </summary>
        [Test]
        public void SearchTest()
        {
            // Adds a comment, then searches, clears, and searches again across a layout toggle.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "EntityAddAndFilterTest";

                // Execute flow to insert dummy data
                FlowEngine.Start("941fc3d6-2393-11e8-9bce-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner();

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // open sub folder on grid view
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);
                    _homePage.WaitUntilSpinnerGone();

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // prepare portal action bar instance
                    PortalActionsBar _portalActionsBar = new PortalActionsBar(_homePage);

                    // assert all comments
                    string _secondCommentTitle = "Second Comment";

                    // Two comments are expected before the search: "Flow Comment" from the seeding
                    // flow, and "Second Comment", which the Add menu below creates.
                    string[] _expectedCommentsNoneFilter = { "Flow Comment", _secondCommentTitle };

                    // A search for "Second Comment" should leave one entry, since "Flow Comment"
                    // does not contain that text.
                    string[] _expectedCommentsWithFilter = { _secondCommentTitle };

                    // add comment before search
                    _portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Add");

                    // prepare context menu instance
                    ContextMenu _contextMenu = new ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(_contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on the Add secondary action");

                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Entity", 5), "Fail: 'Entity' Action is not displayed after clicking on 'Add' action. ");
                    _contextMenu.ClickOnAction("Entity");

                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Entity' action. ");
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasSubActionPresent("Comment"), "Fail: 'Comment' Action is not displayed after clicking on 'Entity' action. ");

                    // activate comment sub action
                    _contextMenu.ClickOnSubAction("Comment");

                    _homePage.WaitUntilSpinnerGone();

                    AddCommentDialog _dialog = new AddCommentDialog(_homePage, "Comment", ".propertyWindow");

                    // assert comment
                    _dialog.SetCommentTitle(_secondCommentTitle).Save();

                    // wait for work to be completed
                    _homePage.WaitUntilSpinnerGone();

                    // assert expected comments without search key word in timeline
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsNoneFilter, "Expected comment before search are not matching");


                    //  search a comment till focus out
                    _folderTimelineSilverPart.Header.ClickOnSearchIcon();
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsSearchBarVisible(), "Fail : Search bar not visible even after clicking of search icon");

                    // The typed text is the title of the comment just added.
                    _folderTimelineSilverPart.Header.Search(_secondCommentTitle);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // The search bar must stay open after focus leaves it, as long as it holds
                    // text.
                    _folderTimelineSilverPart.Header.SearchTabout();
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsSearchBarVisible(), "Fail : Search bar does not remain visible after adding text in it and focusing out of search bar");

                    // assert expected search comment in timeline
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsWithFilter, "Expected comments after search are not matching with actual comments");

                    // clear all word search
                    _folderTimelineSilverPart.Header.ClearSearch();
                    // Clearing the search must bring back both comments.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();


                    // assert none expected search comments in timeline after the clear-search
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsNoneFilter, "Expected comments after clearing search are not matching with actual comments");

                    // search again and toggle to sequential

                    _folderTimelineSilverPart.Header.Search(_secondCommentTitle);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();


                    // The search is typed before the toggle, and nothing new is typed after it.
                    // The filtered result must therefore survive the layout change.
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert expected search comment in timeline
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsWithFilter, "Expected comments after search are not matching with actual comments");

                    // clear all word search
                    _folderTimelineSilverPart.Header.ClearSearch();
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // A second search, typed in sequential layout, checks that searching works
                    // there on its own, not just that an earlier filter was carried over.
                    _folderTimelineSilverPart.Header.Search(_secondCommentTitle);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert expected search comment in timeline
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsWithFilter, "Expected comments after search are not matching with actual comments");

                    // clear all word search
                    _folderTimelineSilverPart.Header.ClearSearch();
                    // A final clear in sequential layout must again show both comments.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert none expected search comments in timeline after the clear-search
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsNoneFilter, "Expected comments after clearing search are not matching with actual comments");
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });
        }

        /// <summary>
        /// Test to auto re-size comment box on the folder timeline, box should get stretched when we type a per width long chunk of text or
        /// 'shift+enter' (to create a new line)
        /// important points to note down,
        /// Initial size of the comment box is 1 line only
        /// After typing per width long chunk of text with / without 'shift+enter', box should get expanded
        /// After resetting the comment box, box should get reset back to 1 line
        /// </summary>
        [Test]
        public void VariableCommentBoxSizeTest()
        {
            // The comment box height is counted in lines: 1 at rest, growing with Shift+Enter or
            // wrapped text, and back to 1 after a reset.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "EntityAddAndFilterTest";

                FlowEngine.Start("941fc3d6-2393-11e8-9bce-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    // This part id is also used by the search and colour tests that open rows of
                    // other seeded folders.
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert if header part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsLoaded(), "Fail : Header part of folder time-line is not displayed");

                    // assert that search bar, info, comment, attach etc filters are loaded as they are enabled by default
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Header.IsFiltersLoaded(), "Fail : : Filters are enable by default still they are invisible here");


                    #region check default comment box lines
                    // check initially comment box has 1 line only
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Footer.GetCommentBoxNumberOfLines() == 1,
                        "Fail : Initial size of comment box has to be 1 line only");
                    #endregion

                    #region check comment box shift+enter
                    //Test auto re-sizing by pressing 'Shift+Enter'
                    _folderTimelineSilverPart.Footer.AddLineToCommentBox();
                    // Each Shift+Enter adds one line: 1 becomes 2 here, and 3 after the second
                    // call. The assertions depend on these steps running in this order from a box
                    // that starts at 1 line.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Footer.GetCommentBoxNumberOfLines() == 2,
                        "Fail : After adding line to comment box (Shift+Enter) size of comment box has to be 2 lines");

                    _folderTimelineSilverPart.Footer.AddLineToCommentBox();
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Footer.GetCommentBoxNumberOfLines() == 3,
                        "Fail : After adding 3rd line to comment box (Shift+Enter) size of comment box has to be 3 lines");
                    #endregion

                    #region reset comment box
                    // The reset has to come before the long-text step. Without it, the box would
                    // still hold the three lines made by Shift+Enter, and the "more than 3 lines"
                    // check could pass without any wrapping.
                    _folderTimelineSilverPart.Footer.ResetCommentBox();

                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Footer.GetCommentBoxNumberOfLines() == 1,
                        "Fail : After resting comment box size of comment box has to be 1 line");
                    #endregion

                    #region check comment box long text
                    // This is 400 copies of '$' with no spaces, so the only way the box can grow
                    // is by wrapping the text over its width. The text must stay long enough to
                    // need at least four lines.
                    string _longText = new String('$', 400);

                    _folderTimelineSilverPart.Footer.OnlyAddTextInCommentBox(_longText);

                    // The check is "> 3", so any height from 4 lines up passes. An exact count
                    // would be tied to the width the box has in the browser.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Footer.GetCommentBoxNumberOfLines() > 3,
                        "Fail : After Adding very long string which required 4 lines with respect to width of comment box, comment box size is not increased to 4 lines"
                     );

                    #endregion
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));


                }
            });

        }

        /// <summary>
        /// Test expand-collapse functionality by-controls
        /// TestParentFolderOption is the folder flow with add entity flow configured which added all verities of entities in sequence
        /// </summary>
        [Test]
        public void ExapandCollapseByControlsTest()
        {
            // Cycles Collapsed, Default and Expanded modes in both layouts, then checks that
            // clicking a stuck header scrolls its state into view.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                // execute flow to insert dummy data
                FlowEngine.Start("a7e35b2c-6fbc-11e8-9bde-902b34bb47a3");

                try
                {

                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner();

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");
                    // Default view mode sticks state headers at the top. The first check needs at
                    // least one header stuck there before the collapse switch turns that off.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    #region ShowBy-State [Default-Sticky Mode]

                    // assert if state headers are stacked at top in default mode
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) > 0, "Fail :ShowBy-State: States has to be in default mode (sticky mode) by default");

                    //Turn ON 'Sticky' Collapse mode over full folder timeline
                    _folderTimelineSilverPart.Switches.ToggleViewBy(Sections.ViewBy.Collapsed);

                    // assert state headers are collapsed
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsAllStateCollapsed(), "Fail :ShowBy-State: State has to be in collapsed after clicking on collapse button");

                    // assert that state headers are not stacked at top after they are collapsed
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) == 0, "Fail :ShowBy-State: No state should be attached at top as sticky mode is OFF");

                    //assert content count on state header
                    _folderTimelineSilverPart.Content.AssertContentCountForState("Step One", 6);
                    // Collapsed headers show how many entries each state holds: 6 for Step One and
                    // 4 for Step Four by state. These numbers come from the data the seeding flow
                    // writes. In Expanded mode the counts must disappear, as checked further down.
                    _folderTimelineSilverPart.Content.AssertContentCountForState("Step Four", 4);

                    //Turn ON Default mode (sticky mode)
                    _folderTimelineSilverPart.Switches.ToggleViewBy(Sections.ViewBy.Default);

                    // assert that state header are sticked at bottom as expand mode is set to default
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Bottom) > 0,
                          "Fail :ShowBy-State: States has to be in default mode (sticky mode) and sticked at top when clicking on default(sticky) mode icon");

                    //Turn ON 'Expand' mode over full folder timeline
                    _folderTimelineSilverPart.Switches.ToggleViewBy(Sections.ViewBy.Expanded);
                    // Expanded mode also turns sticking off. Nothing may stick at the top, and the
                    // per-state counts checked below must be hidden.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert that state headers are not stacked at top after they are expanded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) == 0, "Fail :ShowBy-State: No state should be attached at top as sticky mode is OFF");

                    // assert state header are expanded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStatesExpanded(), "Fail :ShowBy-State: State has to be in expanded after clicking on expand button");

                    // With Expanded mode on, no state may show its content count. Both states that
                    // showed counts above are rechecked.
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsContentCountDisplayedForState("Step One"), "Fail: State content count should be invisible for all states when 'Expand mode' in ON");
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsContentCountDisplayedForState("Step Four"), "Fail: State content count should be invisible for all states when 'Expand mode' in ON");

                    // assert if only switches are visible or not
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsLoaded(), "Fail : Switches are not loaded");
                    #endregion

                    #region ShowBy-Sequential [Default-Sticky Mode]
                    // Toggle to ShowBy-Sequential
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // The part is fetched again after switching to sequential, because the toggle
                    // reloads it and the later switch and content checks need the reloaded part.
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    //Turn ON 'Sticky' Collapse mode over full folder timeline
                    _folderTimelineSilverPart.Switches.ToggleViewBy(Sections.ViewBy.Collapsed);

                    // assert state headers are collapsed
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsAllStateCollapsed(), "Fail : ShowBy-Sequential: State has to be in collapsed after clicking on collapse button");

                    // In sequential mode the counts belong to single headers: 3 entries for Step
                    // Two and 1 for Step Three. They change whenever the seeding flow adds or
                    // moves entries.
                    _folderTimelineSilverPart.Content.AssertContentCountForState("Step Two", 3);
                    _folderTimelineSilverPart.Content.AssertContentCountForState("Step Three", 1);

                    // assert that state headers are not stacked at top after they are collapsed
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) == 0, "Fail :ShowBy-State: No state should be attached at top as sticky mode is OFF");

                    //Turn ON Default mode (sticky mode
                    _folderTimelineSilverPart.Switches.ToggleViewBy(Sections.ViewBy.Default);

                    // assert that state header are sticked at bottom as expand mode is set to default
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Bottom) > 0, "Fail :ShowBy-Sequential: States has to be in default mode (sticky mode) and sticked at top when clicking on default(sticky) mode icon");

                    // Back in Default mode, headers that are not stuck are expanded again, so they
                    // must not show a content count.
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsContentCountDisplayedForState("Step Two"), "In default(sticky) mode non-sticked statehaders should not show content count");
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsContentCountDisplayedForState("Step Three"), "In default(sticky) mode non-sticked statehaders should not show content count");

                    //Turn ON 'Expand' mode over full folder timeline
                    _folderTimelineSilverPart.Switches.ToggleViewBy(Sections.ViewBy.Expanded);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert that state headers are expanded after clicking on expand button
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStatesExpanded(), "Fail :ShowBy-Sequential: State has to be in expanded after clicking on expand button");

                    // assert that state headers are not stacked at top after they are expanded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) == 0, "Fail :ShowBy-State: No state should be attached at top as sticky mode is OFF");

                    // The test switches back to Default mode and by-state layout before scrolling.
                    // Headers only stick in Default mode: the Collapsed and Expanded checks above
                    // both expect zero headers stuck at the top.
                    _folderTimelineSilverPart.Switches.ToggleViewBy(Sections.ViewBy.Default);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.State);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // The scroll ends on the first comment, near the top. This leaves the headers
                    // of later states out of view, so they stick at the bottom. The checks below
                    // need the Default mode and by-state layout set just above.
                    _folderTimelineSilverPart.Content.ScrollToComment("Middle Test Comment");
                    _folderTimelineSilverPart.Content.ScrollToComment("First Test Comment");

                    // Index 0 takes the first header stuck at the bottom. While it is stuck, its
                    // state header must not be inside the scrollable area, which the next
                    // assertion checks before the click.
                    string _linkedState_1 = _folderTimelineSilverPart.Content.GetStuckStateNameByIndex(0, Sections.TimelineContent.StickPosition.Bottom);
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsStateInView(_linkedState_1), "Fail : As state header '" + _linkedState_1 + "' is at stick state then it should not be visible in folder timeline's scrollable area");
                    // Clicking a header stuck at the bottom is expected to bring its state into
                    // the scroll area. That removes the header from the sticky container and makes
                    // the real header visible, as the next two checks require.
                    _folderTimelineSilverPart.Content.ClickOnStickedStateHeader(_linkedState_1, Sections.TimelineContent.StickPosition.Bottom);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsStateSticked(_linkedState_1, Sections.TimelineContent.StickPosition.Bottom), "Fail: After clicking on sticked state header it should get removed from sticking container, '" + _linkedState_1 + " is not getting removed'");

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStateInView(_linkedState_1, true), "Fail : As state header '" + _linkedState_1 + "' is not sticked then it should be visible in folder timeline's scrollable area");
                    #endregion
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));


                }
            });
        }

        /// <summary>
        /// Test data order in ShowByState and ShowBySequential
        /// </summary>
        [Test]
        public void ByStateBySequentialTest()
        {
            // Compares the sequential and by-state orders for a flow that enters two states twice.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                FlowEngine.Start("d7223fc0-268a-11e8-9bce-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);

                    #region ShowBy-State
                    string[] _expectedStatesOrderShowByState =
                    {
                        "Started",
                        "Step One",
                        "Step Four",
                        "Step Two",
                        "Step Three"
                    };

                    // This list has seven sequential entries against five by state. "Step One" and
                    // "Step Four" are each entered twice, and every later visit gets its own
                    // header here. The by-state array lists each state once.
                    string[] _expectedStatesOrderShowByStateSequential =
                    {
                        "Started",
                        "Step One",
                        "Step Four",
                        "Step Two",
                        "Step Three",
                        "Step One",
                        "Step Four"
                    };

                    #endregion

                    #region ShowBy-Sequential

                    // No toggle comes before this check, so the part is read in its opening
                    // sequential layout. Only after switching to State does the shorter five-entry
                    // list apply. Swapping the two assertions would test each array against the
                    // wrong layout.
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStatesOrderShowByStateSequential, "Fail : Data order is not matching when shown by sequential mode");

                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.State);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStatesOrderShowByState, "Fail : Data order is not matching when shown by state mode");
                    #endregion
                }

                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));


                }
            });
        }

        /// <summary>
        /// Test on sub states
        /// </summary>
        [Test]
        public void SubStateTest()
        {
            // Sub-states of "Starting" and "Work" must be present in both layouts.
            WebTestRunner.RunTest((driver) =>
            {

                string _timeLineParentFolderData = "TimelineData";

                // execute flow to insert dummy data
                FlowEngine.Start("b803168a-2771-11e8-9bce-902b34bb47a3");

                try
                {

                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // open 'TimelineData' from folder
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert if first state "Starting" has sub-steps
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.StateHasSubstate("Starting"), "Fail : 'Starting' state does not have any sub-state");

                    // assert if second state "work" has sub-step Finishing...
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.StateHasSubstate("Work", "Finishing....."), "Fail : 'Work' state does not have 'Finishing.....' sub-state");

                    // Toggle to ShowBy-Sequential
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);
                    // Sub-states must be reported under the same parent states in both layouts.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert if first state "Starting" has sub-steps
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.StateHasSubstate("Starting"), "Fail : 'Starting' state does not have any sub-state");

                    // assert if second state "work" has sub-step Finishing...
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.StateHasSubstate("Work", "Finishing....."), "Fail : 'Work' state does not have 'Finishing.....' sub-state");
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }

            });
        }

        /// <summary>
        /// Test - 'ExpandCollapseIndividualState'
        /// Expand or collapse an individual state on the folder timeline by clicking on its state header,
        /// it should just display / hide the list of 'Content' of the respective state
        /// Both 'State' and 'Sequential' modes are tested to make sure that each scenario works fine
        /// </summary>
        [Test]
        public void ExpandCollapseIndividualState()
        {
            // Collapses and expands a single state by clicking its header, in both layouts.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                FlowEngine.Start(ALL_ENTITY_FLOW_ID);

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // close notification to avoid obstruction while collapsing state
                    new NotificationBox(_homePage).CheckAndCloseNotification(10);

                    #region ShowBy-State
                    // Click on thie individual state 'state one' to collapse it, and assert that it is collapsed
                    _folderTimelineSilverPart.Content.ClickOnStateHeader("state one");
                    // ClickOnStateHeader toggles the state. The first click collapses it and the
                    // second expands it, so "state one" has to start expanded for both checks to
                    // pass.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStateCollapsed("state one"), "Fail :ShowBy-State:Collapse Individual State is not working.'state one' must be collapse");

                    // Assert number of entities present inside the state
                    _folderTimelineSilverPart.Content.AssertContentCountForState("state one", 3);

                    // Click on thie individual state 'state one' to expand it, and assert that it is expanded
                    _folderTimelineSilverPart.Content.ClickOnStateHeader("state one");
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStateExpanded("state one"), "Fail :ShowBy-State:Expand Individual State is not working.'state one' must be Expand");

                    // Assert that state content count should not get displayed when state is expanded
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsContentCountDisplayedForState("state one"), "Fail :ShowBy-State: State content count is displayed even when state is expanded");

                    #endregion

                    #region ShowBy-Sequential
                    // Toggle to ShowBy-Sequential
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // close notification to avoid obstruction while collapsing state
                    _homePage.CheckAndCloseNotification(10);

                    // Click on thie individual state 'state one' to collapse it, and assert that it is collapsed
                    _folderTimelineSilverPart.Content.ClickOnStateHeader("state one");
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStateCollapsed("state one"), "Fail :ShowBy-Sequential:Collapse Individual State is not working.'state one' must be collapse");

                    // The expected count here is 2, against 3 by state, for the same seeded data.
                    // Each count belongs to the header the click lands on in the current layout.
                    _folderTimelineSilverPart.Content.AssertContentCountForState("state one", 2);

                    // Click on thie individual state 'state one' to expand it, and assert that it is expanded
                    _folderTimelineSilverPart.Content.ClickOnStateHeader("state one");

                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStateExpanded("state one"), "Fail :ShowBy-Sequential:Expand Individual State is not working.'state one' must be Expand");
                    #endregion

                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }


            });


        }

        /// <summary>
        /// Test 'AddCommentAndChangeState'
        /// One user should be able to add comment and should be able to change the state of the folder when clicked on the respective action
        /// Here adding text comments, text comments consisting html tag, script tag with alerts, special characters to check that all these edge cases are working fine
        /// Test the 'Next-Step' functionality for data form as well
        /// In the end verify that state sequence is matching
        /// </summary>
        [Test]
        public void AddCommentAndChangeStateTest()
        {
            // Adds comments and approves an assignment, then checks the state move and how markup
            // and special characters are shown.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                FlowEngine.Start(ALL_ENTITY_FLOW_ID);

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    // toggle show by state switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.State);
                    // The toggle reloads the part, and the wait lets that finish before the
                    // comment box is used.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // By-state order is the order of first entry. "state four" therefore comes
                    // last, after "state two", even though it is reached by a non-sequential
                    // change.
                    string[] _expectedStatesAfterMixedCommentsAndStateChange =
                    {
                        "Started",
                        "state one",
                        "state two",
                        "state four"
                    };

                    // The comment has to be added before the assignment is opened. The later check
                    // that it left the current state means something only if it was in the current
                    // state first.
                    string _addTestComment = "From CommentBox";
                    // This is the assignment title the seeding flow creates. The timeline lookup
                    // uses this text exactly as written.
                    string _assignmentName = "assigment1";

                    // The comment is typed in the footer box while the by-state layout is active.
                    _folderTimelineSilverPart.Footer.AddComment(_addTestComment);

                    // The part's spinner is waited out for up to 5 seconds before the comment is
                    // looked up.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone(5);

                    // assert if added comment is in current state
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsCommentInCurrentSate(_addTestComment), "Fail : '" + _addTestComment + "' comment is not in current state");

                    // The seeded assignment must be in the current state before it is opened.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment(_assignmentName), "Fail : assignment not found in current state");

                    // open 'Open' action on assignment
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentName, "OPEN", true, false);

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // click on Next button for 'Partially Open" view which changes data to different state from current one
                    SilverButton _nextButton = new SilverButton(_homePage, "8b835f9f-ead9-44df-8d1a-bd7eaf343324");
                    // The Next button on the opened form moves the folder to another state.
                    _nextButton.Click();
                    // The portal spinner is waited out before the comment's new position is
                    // checked.
                    _homePage.WaitUntilSpinnerGone();

                    // assert that comment is not visible in current state as the state has been changed
                    _folderTimelineSilverPart.Content.WaitUntilCommentIsInCurrentState(_addTestComment);
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsCommentInCurrentSate(_addTestComment), "Fail :As state is changed now  '" + _addTestComment + "' comment should not be in current state");

                    // match state sequence
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStatesAfterMixedCommentsAndStateChange, "Fail : ShowBy-State : States not matching after approving assignment to forwarding flow");


                    //Assert non sequential state changes
                    string _message = "Fail : Non sequential state change is not matching after approving '" + _assignmentName + "' assignment";

                    // Each call names a state header, an index, the state on the other side of a
                    // non-sequential change, and From or To for the direction. The pairs follow
                    // the path the Next button sent the folder along.
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("state four", 0, "state one", Sections.TimelineContent.ChangeState.From, _message);
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("state two", 0, "state one", Sections.TimelineContent.ChangeState.To, _message);

                    #region Test with different combination of entries
                    //Insert Style tag containing body tag with display: none which may block things/ folder-timeline
                    string _addTestComment_2 = "<style>body { display: none; }</style>";

                    // If this text were applied as markup, the body would be hidden and the
                    // IsVisible check below would fail. The comment is also expected not to show
                    // up as text in the current state.
                    _folderTimelineSilverPart.Footer.AddComment(_addTestComment_2);

                    _folderTimelineSilverPart.WaitUntilSpinnerGone(5);

                    // assert that folder time-line is visible
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsVisible, "Folder timeline become invisible after adding style tage with body tage set to display: none");

                    // assert that added style tag comment is not present in current state
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsCommentInCurrentSate(_addTestComment_2), "Fail : 'html' comment is present in current state which is not expected");

                    // add comment containing normal html with script tag like alert():
                    string _addTestComment_3 = "<script>alert(0)</script>";

                    // Unlike the style comment, this one must appear in the current state with its
                    // tags as plain text. If the script ran instead, an open alert would block the
                    // WebDriver commands that follow.
                    _folderTimelineSilverPart.Footer.AddComment(_addTestComment_3);

                    _folderTimelineSilverPart.WaitUntilSpinnerGone(5);

                    // assert that folder time-line is visible
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsVisible, "Folder timeline become invisible after adding script tags with alert.");

                    // assert that added script tag comment is present as plain text in current state
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsCommentInCurrentSate(_addTestComment_3), "Fail : Added comment containing script tag alert is not present in current state.");

                    // add comment containing chars like `~!@#$%^&*()_+=-`{12}][\|;:/?.'>,/*-+
                    string _addTestComment_4 = @"""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,/*-+.Testing~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,/*-+.";

                    // In a verbatim string, "" stands for one quote character. The stored comment
                    // text begins with a double quote and has more quotes inside the parentheses.
                    _folderTimelineSilverPart.Footer.AddComment(_addTestComment_4);

                    _folderTimelineSilverPart.WaitUntilSpinnerGone(5);

                    // assert that folder time-line is visible
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsVisible, "Folder timeline become invisible after adding comment containing special characters.");

                    // assert that added special characters comment is present in current state
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsCommentInCurrentSate(_addTestComment_4), "Fail : Added comment containing special characters is not present in current state.");
                    #endregion
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }


            });


        }

        /// <summary>
        /// Multiple time change state (on a new sequence)
        /// </summary>
        [Test]
        public void ChangeStateMultiTimesOnSequence()
        {
            // Rejects, then approves, the same assignment title, and checks that the sequential
            // list grows from 3 to 5 to 7 entries.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                FlowEngine.Start("741ec494-3102-11e8-9bd0-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);
                    // The wait runs on the report viewer after the row action, before the timeline
                    // part is looked up.
                    _reportViewerPart.ReportViewer.WaitForPortalSpinner();

                    // This part opens in sequential layout, which is why its sequence arrays list
                    // repeated states.
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    // initialize states
                    string _assignmentName = "Approval Request 1";
                    string _addTestComment = "From CommentBox";
                    string[] _expectedStatesInitial =
                    {
                        "Started",
                        "Step One",
                        "Step Two"
                    };

                    // Rejecting the assignment sends the folder back to "Step One". The sequential
                    // list grows from 3 to 5 entries, with Step One and Step Two each appearing
                    // twice.
                    string[] _expectedStatesAfterRejectingFirstAssignment =
                     {
                        "Started",
                        "Step One",
                        "Step Two",
                        "Step One",
                        "Step Two",
                    };

                    // On the second pass, approving moves on to Step Three and then Step Four,
                    // which adds two more entries: 5 becomes 7. The earlier visits stay in the
                    // list because sequential mode never merges repeats.
                    string[] _expectedStatesAfterApprovingFirstAssignment =
                    {
                        "Started",
                        "Step One",
                        "Step Two",
                        "Step One",
                        "Step Two",
                        "Step Three",
                        "Step Four"
                    };


                    // assert data order in sequence of initial states
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStatesInitial, "Fail : ShowBy-State : States not matching with initial states");

                    // The comment is added while the folder sits in the second visit of "Step
                    // Two".
                    _folderTimelineSilverPart.Footer.AddComment(_addTestComment);
                    // This waits for the new comment to reach the current state before the
                    // assertion reads it.
                    _folderTimelineSilverPart.Content.WaitUntilCommentIsInCurrentState(_addTestComment);

                    // assert if added comment is in current state
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsCommentInCurrentSate(_addTestComment), "Fail : '" + _addTestComment + "' comment is not in current state");

                    // open the assignment
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentName, "OPEN", true, false);

                    // click on Reject button for 'Partially Open" view which changes data to different state from current one
                    SilverButton _rejectButton = new SilverButton(_homePage, "2f6af565-e778-4eb3-a372-005052dbebca");
                    // Reject sends the folder back to "Step One".
                    _rejectButton.Click();

                    // The part is fetched again before the sequence check.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();


                    // assert state sequence after first assignment is rejected
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert data order in sequence after rejection
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStatesAfterRejectingFirstAssignment, "Fail : ShowBy-Sequential : States not matching after rejecting first assignment to forwarding flow");


                    #region Change state for the second time
                    // wait till timeline is loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // After the rejection, the test expects an assignment with the same title to
                    // be waiting again. It is opened by name, and the Next button below approves
                    // it.
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentName, "OPEN", true, false);

                    // click on Next button for 'Partially Open" view which changes data to different state from current one
                    SilverButton _nextButton = new SilverButton(_homePage, "8b835f9f-ead9-44df-8d1a-bd7eaf343324");
                    // Next moves the folder forward to "Step Three".
                    _nextButton.Click();
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // assert comment is not visible in current state as the state has been changed
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsCommentInCurrentSate(_addTestComment, 0), "Fail :As state is changed now  '" + _addTestComment + "' comment should not be in current state");
                    // The comment was added while "Step Two" was current. After the state moves
                    // on, it must stay under that earlier "Step Two" header and must not follow
                    // the folder into the new current state.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsCommentInState("Step Two", _addTestComment), "Fail :As state is changed now  '" + _addTestComment + "' comment should not be in current state");

                    // assert state sequence after first assignment is approved
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert complete order of state after first assignment is approved and second entered on forwarding flow
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStatesAfterApprovingFirstAssignment, "Fail : ShowBy-Sequential : States not matching after approving first assignment to forwarding flow");

                    #endregion
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });
        }

        /// <summary>
        /// Test - 'DefaultColorTest'
        /// Scenario Used - "States projected on foldertimeline are having custom colors
        /// Checking background colors and border colors for respective states applied from a AppearanceMode and from AppearanceModeExpression
        /// Checking sub-step background color
        /// This test will run both for ShowState, ShowSequential mode folder-timeline
        /// </summary>
        [Test]
        public void StateAndSubStateColorTest()
        {
            // Header, border and sub-state colours per state, in both layouts.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                // execute flow to insert dummy data
                FlowEngine.Start("91c01336-2d01-11e8-9bcf-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    // initialize expected background colors and border colors
                    string _expectedBackgroundColor_1 = "rgba(255, 128, 128, 1)";
                    // Header backgrounds are written with alpha 1, while borders and sub-states
                    // use alpha 255. Each string stays in the form its own assertion compares
                    // against. A border shares the RGB of its header: Step One is 255, 128, 128 in
                    // both.
                    string _expectedBackgroundColor_2 = "rgba(255, 64, 64, 1)";
                    string _expectedBackgroundColor_3 = "rgba(144, 0, 0, 1)";
                    string _expectedBackgroundColor_4 = "rgba(96, 0, 0, 1)";

                    // Sub-state colours do not follow their parent state colours. The same four
                    // values are checked again after the switch to sequential.
                    string _expectedSubStateBackgroundColor_1 = "rgba(255, 255, 102, 255)";
                    string _expectedSubStateBackgroundColor_2 = "rgba(190, 227, 150, 255)";
                    string _expectedSubStateBackgroundColor_3 = "rgba(107, 107, 107, 255)";
                    string _expectedSubStateBackgroundColor_4 = "rgba(93, 212, 255, 255)";

                    #region ShowByState
                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step One", _expectedBackgroundColor_1,
                        "Fail : Shown By - State : Background color of 'Step One' header not matching");
                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step Two", _expectedBackgroundColor_2,
                        "Fail : Shown By - State : Background color of 'Step Two' header not matching");
                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step Three", _expectedBackgroundColor_3,
                        "Fail : Shown By - State : Background color of 'Step Three' header not matching");
                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step Four", _expectedBackgroundColor_4,
                        "Fail : Shown By - State : Background color of 'Step Four' header not matching");

                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step One", "rgba(255, 128, 128, 255)",
                        "Fail : Shown By - State : Border color of 'Step One' state not matching");
                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step Two", "rgba(255, 64, 64, 255)",
                        "Fail : Shown By - State : Border color of 'Step Two' state not matching");
                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step Three", "rgba(144, 0, 0, 255)",
                        "Fail : Shown By - State : Border color of 'Step Three' state not matching");
                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step Four", "rgba(96, 0, 0, 255)",
                        "Fail : Shown By - State : Border color of 'Step Four' state not matching");

                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step One", _expectedSubStateBackgroundColor_1,
                        "Fail : Shown By - State : Background color of 'Sub Step One' not matching");
                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step Two", _expectedSubStateBackgroundColor_2,
                        "Fail : Shown By - State : Background color of 'Sub Step Two' not matching");
                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step Three", _expectedSubStateBackgroundColor_3,
                        "Fail : Shown By - State : Background color of 'Sub Step Three' not matching");
                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step Four", _expectedSubStateBackgroundColor_4,
                        "Fail : Shown By - State : Background color of 'Sub Step Four' not matching");
                    #endregion

                    #region ShowBySequential
                    // toggle show by sequential switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);
                    // After the toggle, the same colours are expected for each state name, so
                    // colour must not depend on layout. The variables above are reused unchanged.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();


                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step One", _expectedBackgroundColor_1,
                        "Fail : Shown By - Sequential : Background color of 'Step One' header not matching");
                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step Two", _expectedBackgroundColor_2,
                        "Fail : Shown By - Sequential : Background color of 'Step Two' header not matching");
                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step Three", _expectedBackgroundColor_3,
                        "Fail : Shown By - Sequential : Background color of 'Step Three' header not matching");
                    _folderTimelineSilverPart.Content.AssertHeaderBackgroundColor("Step Four", _expectedBackgroundColor_4,
                        "Fail : Shown By - Sequential : Background color of 'Step Four' header not matching");

                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step One", "rgba(255, 128, 128, 255)",
                        "Fail : Shown By - Sequential : Border color of 'Step One' state not matching");
                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step Two", "rgba(255, 64, 64, 255)",
                        "Fail : Shown By - Sequential : Border color of 'Step Two' state not matching");
                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step Three", "rgba(144, 0, 0, 255)",
                        "Fail : Shown By - Sequential : Border color of 'Step Three' state not matching");
                    _folderTimelineSilverPart.Content.AssertStateBorderColor("Step Four", "rgba(96, 0, 0, 255)",
                        "Fail : Shown By - Sequential : Border color of 'Step Four' state not matching");

                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step One", _expectedSubStateBackgroundColor_1,
                        "Fail : Shown By - Sequential : Background color of 'Sub Step One' not matching");
                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step Two", _expectedSubStateBackgroundColor_2,
                        "Fail : Shown By - Sequential : Background color of 'Sub Step Two' not matching");
                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step Three", _expectedSubStateBackgroundColor_3,
                        "Fail : Shown By - Sequential : Background color of 'Sub Step Three' not matching");
                    _folderTimelineSilverPart.Content.AssertSubStateColor("Sub Step Four", _expectedSubStateBackgroundColor_4,
                        "Fail : Shown By - Sequential : Background color of 'Sub Step Four' not matching");
                    #endregion
                }
                finally
                {

                    // Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }

            });
        }

        /// <summary>
        /// Test per entity icon on folder-timeline
        /// </summary>
        [Test]
        public void EntitiesIconsTest()
        {
            // Adds a To Do so icons for assignments, comments and info can each be checked inside
            // a state.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                // execute flow to insert dummy data
                FlowEngine.Start("91c01336-2d01-11e8-9bcf-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    PortalActionsBar _portalActionsBar = new PortalActionsBar(_homePage);

                    FrameworkUnitTestAssertion.Assert(_portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: action bar is not loaded. ");
                    // The part's own spinner is waited out after the action bar loads, before the
                    // Add menu is used.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    #region Add Assignment
                    string _assignmentName = "Assignment One";

                    FrameworkUnitTestAssertion.Assert(_portalActionsBar.ActionBar.HasActionByCategory(ActionCategory.Secondary, "Add"), "Fail: 'Add' Action is not displayed on action bar");
                    _portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Add");

                    ContextMenu _contextMenu = new ContextMenu(driver);

                    // Entity is a submenu of Add, and the To Do entry is picked from that submenu.
                    FrameworkUnitTestAssertion.Assert(_contextMenu.IsVisibleWithWait(5), "Fail: action menu is not displayed after clicking on add action ");
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasActionPresent("Entity", 5), "Fail: 'Entity' Action is not displayed after clicking on 'Add' action. ");

                    _contextMenu.ClickOnAction("Entity");

                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Entity' action. ");
                    // The sub-action label has to match the dialog title passed below; both are
                    // "To Do (Assigned To Me)".
                    FrameworkUnitTestAssertion.Assert(_contextMenu.HasSubActionPresent("To Do (Assigned To Me)"), "Fail: 'Comment' Action is not displayed after clicking on 'Entity' action. ");
                    _contextMenu.ClickOnSubAction("To Do (Assigned To Me)");

                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(3));

                    AddAssignmentDialog _addAssignmentDialog = new AddAssignmentDialog(_homePage, "To Do (Assigned To Me)");

                    // An assignment is added so the state holds an assignment, a comment and info
                    // when their icons are compared.
                    _addAssignmentDialog.SetAssignmentTitle(_assignmentName).Save().WaitUntilSpinnerGone();

                    #endregion

                    #region Entities Icon Assert

                    // assert that icons are matching with its entities respectively
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.AssertIconForEntitesInsideState(Sections.Filters.Assignment), "Fail : Icon for assignment is not matching");
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.AssertIconForEntitesInsideState(Sections.Filters.Comment), "Fail : Icon for comment is not matching");
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.AssertIconForEntitesInsideState(Sections.Filters.Info), "Fail : Icon for Infos is not matching");
                    #endregion
                }
                finally
                {

                    // Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }



            });
        }

        /// <summary>
        /// Toggling show and hide of time stamps on state headers
        /// </summary>
        [Test]
        public void TimeStampOnOffTest()
        {
            // The state timestamp shows on one seeded row and is hidden on the other.
            WebTestRunner.RunTest((driver) =>
            {
                string _defaultFolderChildTimelineData = "Non-Default ProcessData";
                string _userDefaultfiltersOnFolderTimeline = "Default Setting";

                // execute flow to insert dummy data on designer folder
                FlowEngine.Start("aa679c0a-213b-11e8-9bce-902b34bb47a3");
                FlowEngine.Start("c830e131-21f8-11e8-9bce-902b34bb47a3");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The first row opens on the default timeline part.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_userDefaultfiltersOnFolderTimeline);

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert that time stamp is visible on state header when 'Show State Timestamp in folder timeline' is not disabled
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsTimeStampVisibleforStateHeader(),
                        "Fail : Time stamp is not visible on state even when it is not disabled");

                    // A new HomePage opens the folder list again for the second row.
                    _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Timestamps are expected on the "Default Setting" row and hidden on the
                    // "Non-Default ProcessData" row. Both rows come from the two flows started
                    // above.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_defaultFolderChildTimelineData);

                    // prepare folderTimeline instance
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert that time stamp is not visible on state header when 'Show State Timestamp in folder timeline' is disabled
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Content.IsTimeStampVisibleforStateHeader(),
                        "Fail : Time stamp is visible on state even when it is disabled");
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Non-Default__1' and 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });

        }

        /// <summary>
        /// 'Hide State' - option in state details, when turned On it should hide the entire state section visible on there
        /// This test just check for the 'Hide State' part only on state basic detail form
        /// </summary>
        [Test]
        public void StateHeadersHidden()
        {
            // All states are hidden, so the timeline holds three states but no headers and no
            // header controls.
            WebTestRunner.RunTest((driver) =>
            {
                string _defaultFolderChildTimelineData = "Default Setting";

                // execute flow to insert dummy data on designer folder
                FlowEngine.Start("b532954d-e43e-11e9-9c41-e0d55e923878");

                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // This row opens the timeline part used only by this test.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_defaultFolderChildTimelineData);

                    // prepare folderTimeline instance
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("56201af4-240c-4138-b736-42d7e73c5f62");

                    // assert if folder time line is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // assert total number of states present on the folder timeline
                    int _expectedFolderTimelineProjectedStateCount = 3;
                    // Three states are expected on the timeline, even though none of them shows a
                    // header.
                    int _actualFolderTimelineProjectedStateCount = _folderTimelineSilverPart.Content.GetStatesCount();

                    FrameworkUnitTestAssertion.Assert(_actualFolderTimelineProjectedStateCount == _expectedFolderTimelineProjectedStateCount,
                        string.Format("Fail : Folder time-line expected to have expected number of states, Expected count: {0}, Actual count: {1}", _expectedFolderTimelineProjectedStateCount, _actualFolderTimelineProjectedStateCount));

                    // state has been made invisible
                    // assert state count, but due to state invisibility it should have 0 states on the folder timeline sections header area
                    int _expectedHidedState = 0;
                    // With "Hide State" on, the header count is 0 against 3 states. The
                    // expand/collapse and sticky icons, which act on headers, are expected to be
                    // gone too.
                    int _actualState = _folderTimelineSilverPart.Content.GetStateHeadersCount();

                    FrameworkUnitTestAssertion.Assert(_actualState == _expectedHidedState,
                        string.Format("Fail : There are state header on folder time-line even when 'Hide State' property is set true, Expected count: {0}, Actual count: {1}", _expectedHidedState, _actualState));

                    // assert that there is no expand collapse icon displayed
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Switches.HasExpandCollapseIcon(), "Folder time-line not expected to have expand collapse icon");

                    // assert that as there is no 'Sticky Mode' is there to float the hides state
                    FrameworkUnitTestAssertion.Assert(!_folderTimelineSilverPart.Switches.HasStickyModeIcon(), "Folder time-line not expected to have sticky mode icon");
                }
                finally
                {
                    //Cleaning up the folder data so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });

        }


        /// <summary>
        /// Test behavior for settings 'Max States' when set true for a particular entity at 'State' level
        /// With 'Max states' ON, states should not stick at top and should be expanded
        /// </summary>
        [Test]
        public void MaxStatesModeOnStateTest()
        {
            // Sticky and expanded behaviour without max states, then with max states turned on by
            // a second flow.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                // Seeding runs inside the try here, so the cleanup also runs if the flow throws.
                try
                {
                    // Execute flow to insert dummy data
                    FlowEngine.Start("91c01336-2d01-11e8-9bcf-902b34bb47a3");

                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The row opens on FOLDERTIMELINE_ID.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");


                    #region Default ShowState mode
                    // Without max states, Default mode sticks headers at the top. The check is
                    // repeated after the toggle, so both layouts are covered.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) > 0, "Fail : ByState : Max states mode set to OFF, still states are not stacking at top even in default headers mode");


                    // toggle state mode switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.State);
                    // The part's spinner is waited out before the sticky check is repeated.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();


                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) > 0,
                        "Fail : ByState : Max states mode set to OFF, still states are not stacking at top even in default headers mode");

                    #endregion

                    #region Max State ON on ShowState
                    // execute flow to make max states true
                    FlowEngine.Start("6cfaffe0-3332-11e8-9bd0-902b34bb47a3");

                    // prepare home-page instance
                    _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    // The folder list is loaded again after the second flow.
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));


                    // prepare report viewer instance
                    _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The "MaxStates" row is opened after the second flow has run. It shows on the
                    // other timeline part.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName("MaxStates");

                    // prepare folderTimeline instance
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("d31563ba-8a32-4504-9d09-ee6264d95b49");

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");


                    // All states are expected to be expanded in this first layout.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStatesExpanded(),
                        "Fail : ByState : Max states mode set to ON, states are no getting forcefully expanded");

                    // toggle state mode switch
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.State);
                    // The part's spinner is waited out before the sticky and expanded checks.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // With max states on, no header may stick at the top, and all states must stay
                    // expanded in either layout.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.NumberOfStateStucked(Sections.TimelineContent.StickPosition.Top) == 0,
                        "Fail : ByState : Max states mode set to ON, states are no getting forcefully expanded");


                    // All states are expected to be expanded in this layout too.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStatesExpanded(),
                        "Fail : ByState : Max states mode set to ON, states are no getting forcefully expanded");

                    #endregion
                }
                finally
                {

                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }

            });
        }

        /// <summary>
        /// Test show or hide of 'ShowBy Toggles' aka. switch on the folder-tiemline
        /// For ShowBy Toggles to get visible, non-sequential flow state change should be there
        /// </summary>
        [Test]
        public void ShowByTogglesVisibilityTest()
        {
            // The layout toggles appear only after the first non-sequential state change.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                FlowEngine.Start("8b659e72-2c0e-11e8-9bcf-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    // This waits up to 10 seconds for the portal before the grid is used.
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The row action runs right after grid mode is set.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    // The switches part must load even while its layout toggles are hidden. The
                    // next check depends on that.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsLoaded(), "Fail : Switches part not loaded");

                    // until we do not find a non-sequential state changing assignment click on it, all ShowBy Toggles switch should be hidden
                    string _assignmentName = "Approval Request 1";
                    // The toggles stay hidden as long as every state change follows the sequence.
                    // Rejecting the assignment below makes the first non-sequential change.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsShowByTogglesHidden(), "Fail : ShowBy toggle (switch) has to be invisible as there are no non-sequential states changes occurred");

                    //Go and click over assignment
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The assignment is opened from the timeline.
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentName, "OPEN", true, false);
                    // click on Reject button for 'Partially Open" view which changes data to different state and makes it a non-sequential
                    SilverButton _rejectButton = new SilverButton(_homePage, "2f6af565-e778-4eb3-a372-005052dbebca");
                    // The reject causes the first non-sequential change.
                    _rejectButton.Click();
                    // The portal spinner is waited out before the part is fetched again.
                    _homePage.WaitUntilSpinnerGone();


                    // Now as completion has been done with state changing assignment, all ShowBy Toggles switch should be visible
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>("e4372255-1bcd-4ca3-bb4d-672ddea6de4e");
                    // The part is fetched again after the reject, because the timeline reloads.
                    // The toggles are then checked on the reloaded part.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Switches.IsShowByTogglesVisible(), "Fail : ShowBy toggle (switch) has to be visible as there are non-sequential states changes occurred");

                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });
        }





        /// <summary>
        /// Test Folder timeline on validating the folder id from selection bus
        /// Account id  will be taken from current user context
        /// </summary>
        [Test]
        public void FolderIdFromSelectionBusTest()
        {
            // Selecting a grid row changes the folder the timeline shows through the selection
            // bus. The check runs first with no data, then with two seeded rows.
            WebTestRunner.RunTest((driver) =>
            {
                // prepage home page instance and naviagate to page
                HomePage _homePage = new HomePage(driver, FOLDER_ID, "FolderIDFromSelectionBusTestPage");
                // Nothing has been seeded yet. The grid must show no data, and the timeline must
                // load without an error dialog. The try starts only after these checks, once there
                // is data to delete.
                _homePage.WaitForPortalSpinner();

                // prepare report viewer object
                ReportViewerPart _reportViewer = _homePage.GetComponentByID<ReportViewerPart>("d863fe24-e180-40cf-8f65-e65c0a500184");
                _reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The grid must be in grid view before the no-data check reads it.
                FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                _reportViewer.ReportViewer.WaitUntilSpinnerGone();


                // prepare folder-time line instance
                FolderTimelineSilverPart _folderTimeline = _homePage.GetComponentByID<FolderTimelineSilverPart>("05a496c5-bb87-4bb5-a903-7ceb549ba0f5");
                _folderTimeline.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(_folderTimeline.IsLoaded(), "Fail: FolderTimeline not loaded on the page");


                // assert that no-data is displayed in report viewer grid-view view as there is no such data present for the logged user
                FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on when no data is present where report viewer.");

                // assert if error dialog is not displayed
                ErrorDialog _errorDialog = _homePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                // A null result means no error dialog appeared within 5 seconds.
                FrameworkUnitTestAssertion.AssertIsNull(_errorDialog, "Error dialog displayed when report viewer has no data and FolderTimeline gets updated as per the selection made on the report viewer via selection bus.");

                try
                {
                    // execute flow to run some valid data
                    FlowEngine.StartSyncFlow("aa679c0a-213b-11e8-9bce-902b34bb47a3");
                    // These are the flows used by DefaultDataOrderTest and
                    // ByStateBySequentialTest. Their rows, "Default Setting" and "TimelineData",
                    // are selected below.
                    FlowEngine.StartSyncFlow("d7223fc0-268a-11e8-9bce-902b34bb47a3");


                    // refres the browser to fetch new dummy data
                    _homePage.RefreshBrowser();

                    // prepage home page instance
                    _homePage = new HomePage(driver);
                    // After the browser refresh, a new HomePage is built for the reloaded page.
                    _homePage.WaitForPortalSpinner();

                    // prepare report viewer object
                    _reportViewer = _homePage.GetComponentByID<ReportViewerPart>("d863fe24-e180-40cf-8f65-e65c0a500184");
                    _reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                    // prepare folder-time line instance
                    _folderTimeline = _homePage.GetComponentByID<FolderTimelineSilverPart>("05a496c5-bb87-4bb5-a903-7ceb549ba0f5");
                    _folderTimeline.WaitUntilSpinnerGone();
                    // The timeline must load again after the refresh, before any row is selected.
                    FrameworkUnitTestAssertion.Assert(_folderTimeline.IsLoaded(), "Fail: FolderTimeline not loaded on the page");


                    // select row 1
                    _reportViewer.ReportViewer.GridView.SelectEntity("Default Setting");

                    // expected state sequence for output of 'aa679c0a-213b-11e8-9bce-902b34bb47a3' flow
                    string[] _expectedStatesFirstRow =
                    {
                        "Started",
                        "Work",
                        "Completed",
                    };
                    // This is the same order DefaultDataOrderTest expects by state for this data.
                    _folderTimeline.Content.AssertStateSequence(_expectedStatesFirstRow, "Fail : State sequence on the FolderTimeline does not match.");

                    // select row 2
                    _reportViewer.ReportViewer.GridView.SelectEntity("TimelineData");
                    // The part is fetched again after the selection changes, since the timeline
                    // reloads for the newly selected folder.
                    _homePage.WaitUntilSpinnerGone();

                    // re-assign folder timeline instance after updates
                    _folderTimeline = _homePage.GetComponentByID<FolderTimelineSilverPart>("05a496c5-bb87-4bb5-a903-7ceb549ba0f5");
                    _folderTimeline.WaitUntilSpinnerGone();

                    // expected state sequence for output of 'd7223fc0-268a-11e8-9bce-902b34bb47a3' flow
                    string[] _expectedStatesSecondRow =
                    {
                        "Started",
                        "Step One",
                        "Step Four",
                        "Step Two",
                        "Step Three"
                    };
                    // This is the same five-entry by-state order as in ByStateBySequentialTest.
                    // Selecting a second row must replace the timeline's folder, not add to what
                    // is already shown.
                    _folderTimeline.Content.AssertStateSequence(_expectedStatesSecondRow, "Fail : State sequence on the FolderTimeline does not match.");
                }
                finally
                {
                    //Cleaning up the process viewer data with comments associated and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }
            });
        }



        /// <summary>
        /// Checking the behaviour of the every non-sequential state as expected, is it fine for reverse order or not
        /// </summary>
        [Test]
        public void NonSequentialStatesOnReverseTest()
        {
            // Non-sequential links on a newest-first timeline after a reject and then an approval.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                // initialize folder timeline part id
                string _folderTimelineId = "d31563ba-8a32-4504-9d09-ee6264d95b49";


                FlowEngine.Start("f575a120-38a4-11e8-9bd0-902b34bb47a3");


                try
                {
                    // prepare home-page instance
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // prepare report viewer instance
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    // This part id shows newest first in the checks below.
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(_folderTimelineId);

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    // initialize expected state formats
                    string _assignmentName = "Approval Request 1";
                    // This part lists newest first, so the three initial states read in reverse:
                    // Step Two, Step One, Started.
                    string[] _expectedSeqences =
                    {
                        "Step Two",
                        "Step One",
                        "Started"
                    };
                    // After one reject and one approval, the list holds five entries, newest
                    // first, ending at "Started".
                    string[] _expectedStatesAfterApprovingFirstAssignment =
                    {
                        "Step Four",
                        "Step Three",
                        "Step Two",
                        "Step One",
                        "Started",
                    };


                    // assert data order in sequence of initial states
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedSeqences, "Fail : ShowBy-State : States not matching with initial states");

                    // reject assignment
                    SilverButton _nextButton;
                    // The first OPEN on this assignment is followed by Reject, and the second by
                    // Next, so the same title is used for both passes.
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentName, "OPEN", true, false);

                    // click on Reject button for 'Partially Open" view which changes data to different state from current one
                    _nextButton = new SilverButton(_homePage, "2f6af565-e778-4eb3-a372-005052dbebca");
                    // The reject button is looked up by its id on the form that OPEN shows.
                    _nextButton.Click();
                    // The portal spinner and then the part's own spinner are both waited out
                    // before the non-sequential links are read.
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    string _message = "Fail : Non sequential state change is not matching after rejecting '" + _assignmentName + " assignment'";

                    // assert if first state is sticked and 1, 2 to that states are going to first state
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("Step Two", 0, "Step One", Sections.TimelineContent.ChangeState.From, _message);
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("Step Two", 1, "Step One", Sections.TimelineContent.ChangeState.To, _message);

                    // assert if second-state is sticked and first state points to its state
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("Step One", 0, "Step Two", Sections.TimelineContent.ChangeState.To, _message);

                    #region Change state 2nd time
                    // wait till timeline is loaded
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // The notification left by the reject is closed so it cannot cover the
                    // assignment's OPEN action.
                    _homePage.CheckAndCloseNotification(2);
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentName, "OPEN", true, false);

                    // click on Next button for 'Partially Open" view which changes data to different state from current one
                    _nextButton = new SilverButton(_homePage, "8b835f9f-ead9-44df-8d1a-bd7eaf343324");
                    // The Next button is looked up by its id on the form opened for the second
                    // pass.
                    _nextButton.Click();
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // The checks made after the reject are repeated after the approval. Earlier
                    // non-sequential links must stay in place while the new Step Three link is
                    // added.
                    _message = "Fail : Non sequential state change is not matching after approving '" + _assignmentName + "' assignment";

                    // assert if first state is sticked and 1, 2 to that states are going to first state
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("Step Three", 0, "Step Two", Sections.TimelineContent.ChangeState.From, _message);

                    // assert if first state is sticked and 1, 2 to that states are going to first state
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("Step Two", 0, "Step One", Sections.TimelineContent.ChangeState.From, _message);
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("Step Two", 1, "Step One", Sections.TimelineContent.ChangeState.To, _message);

                    // assert if second-state is sticked and first state points to its state
                    _folderTimelineSilverPart.Content.AssertNonSequentialState("Step One", 0, "Step Two", Sections.TimelineContent.ChangeState.To, _message);
                    #endregion

                    // assert complete order of state after first assignment is approved and second entered on forwarding flow
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(_folderTimelineId);
                    _folderTimelineSilverPart.Content.AssertStateSequence(_expectedStatesAfterApprovingFirstAssignment, "Fail : ShowBy-State : States not matching after approving first assignment to forwarding flow");
                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }

            });
        }

        /// <summary>
        /// Testing the account search entry in folder timeline inside the text box
        /// </summary>
        [Test]
        public void SearchingWithAccountPermissionTest()
        {
            // An account mention through the comment box, then search and clear in both layouts.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                // Execute flow to insert dummy data
                FlowEngine.Start("b803168a-2771-11e8-9bce-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    // The portal spinner is waited out before the report viewer is used.
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    // This is the default timeline part, the same one opened through its literal
                    // id in other tests.
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID_DEFAULT);

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    // close folder timeline notification
                    _homePage.CheckAndCloseNotification(5);

                    // search permission
                    _folderTimelineSilverPart.Footer.AccountSearch("@admin");

                    // The part's spinner is waited out before the account entry is checked.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // The mention typed with "@admin" is expected to appear as an account
                    // permission entry named "ADMINISTRATOR ACCOUNT" under the "Completed" state.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAccountPermissionByState("Completed", "ADMINISTRATOR ACCOUNT", 0), "Fail : Account permission info not found after adding comment by @admin account");


                    //Assert if comments are in expected default order
                    string[] _expectedComments = { "Sub-Comment", "Comment", "Comment" };
                    // "Comment" is contained in "Sub-Comment" but not the other way round. A
                    // search for "Sub-Comment" is expected to keep only that one of the three
                    // entries.
                    string[] _expectedCommentsSearch = { "Sub-Comment" };

                    // Three comments are expected before any search.
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedComments, "Expected comments after clearing search are not matching with actual comments");

                    _folderTimelineSilverPart.Header.ClickOnSearchIcon();

                    _folderTimelineSilverPart.Header.Search("Sub-Comment");

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // One comment is expected after the search.
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsSearch, "Expected comments after search are not matching with actual comments");

                    // clear comments after every search test

                    _homePage.CheckAndCloseNotification(5);

                    // Clearing must bring back all three comments.
                    _folderTimelineSilverPart.Header.ClearSearch();

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedComments, "Expected comments after clearing search are not matching with actual comments");

                    // The same search-and-clear pair is repeated after switching to sequential, so
                    // both layouts are checked with the same expected arrays.
                    _folderTimelineSilverPart.Switches.ToggleShowBy(Sections.ShowBy.Sequential);

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    _folderTimelineSilverPart.Header.ClickOnSearchIcon();

                    _folderTimelineSilverPart.Header.Search("Sub-Comment");

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // One comment is expected after the search in sequential layout.
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedCommentsSearch, "Expected comments after search are not matching with actual comments");

                    // clear comments after every search test

                    _folderTimelineSilverPart.Header.ClearSearch();

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // All three comments are expected again after the clear.
                    _folderTimelineSilverPart.Content.AssertExpectedComments(_expectedComments, "Expected comments after clearing search are not matching with actual comments");


                }

                finally
                {

                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }
            });
        }

        /// <summary>
        /// Check that assignment gets displayed the respective state inside which they are expecting inputs from users
        /// </summary>
        public void AssignmentsInRespectiveState()
        {
            // An assignment must sit under the state in which it waits for input, and stay there
            // once completed.
            WebTestRunner.RunTest((driver) =>
            {
                string _timeLineParentFolderData = "TimelineData";

                FlowEngine.Start("8b659e72-2c0e-11e8-9bcf-902b34bb47a3");

                try
                {
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(_timeLineParentFolderData);

                    // The default timeline part is used.
                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID_DEFAULT);

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time-line part not loaded");

                    string _assignmentName = "Approval Request 1";
                    string _assignmentName_2 = "Approval Request 2";
                    SilverButton _nextButton;

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    #region Initial assignment in state 'Step Two'
                    // assert assignment in its intital state as expected
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Step Two", _assignmentName), "Fail : '" + _assignmentName + "' expected to be in 'Step Two' state");

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // approve assignment
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentName, "OPEN", true, false);

                    _nextButton = new SilverButton(_homePage, "8b835f9f-ead9-44df-8d1a-bd7eaf343324");
                    // Next approves the assignment.
                    _nextButton.Click();

                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // The notification is closed before the part is fetched again and searched for
                    // the next assignment.
                    _homePage.CheckAndCloseNotification(5);

                    //Assert that the next assignment is now in 'Step Four'
                    _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID_DEFAULT);
                    // The next assignment must appear in "Step Four", while the completed one
                    // stays in "Step Two".
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Step Four", _assignmentName_2), "Fail :'" + _assignmentName_2 + "' expected to be in 'Step Four' state");
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Step Two", _assignmentName, false), "Fail : Completed assignment '" + _assignmentName_2 + "' is expected to be in 'Step Two' state");
                    #endregion
                }
                finally
                {

                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }



            });
        }


        /// <summary>
        /// Test assignments on various states and complete them to check that timeline is rendering the state w.r.to states
        /// </summary>
        [Test]
        public void AssignmentCompletionOnVariousState()
        {
            // Completes three seeded assignments one after another, then adds and marks complete a
            // To Do in the final state.
            WebTestRunner.RunTest((driver) =>
            {
                // This flow seeds a folder whose assignments are expected under "Started", "First"
                // and "Second" in turn, with the folder ending in "Completed".
                FlowEngine.Start("3005aa3b-7e0a-11e9-b1ab-e0d55e9239a6");

                try
                {
                    // The portal spinner is waited out for up to 10 seconds before the report
                    // viewer is used.
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(_reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer data not loaded with defualt grid view.");
                    // The report data must be loaded before the row action runs.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded.");
                    // Here the row is opened through its "View" action rather than its default
                    // action.
                    _reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ProcessViewData", "View");


                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);
                    // The timeline must load after the View action.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder timeline is not loaded after clicking on process view.");

                    // The first assignment must be current under "Started".
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Started", "First Assignment"), "Fail: On folder timeline, current 'First Assignment' is not present under 'Started' state.");

                    _folderTimelineSilverPart.Content.HoverOnAssignmentAuthor("Started", "First Assignment");
                    // The tooltip must show within 10 seconds.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasToolTipDisplayed(10), "Fail: Tool-tip is not displayed, when hovering on First Assignment's author name.");
                    // The tooltip on the author name must show the email address of the account
                    // running the test, read from the current user context.
                    _folderTimelineSilverPart.Content.AssertToolTipText(UserContextHolder.GetCurrent().GetAccount().EmailAddress, "Fail: Tool-tip text is not matching with expected text, when hovering on First Assignment's author name.");

                    // The first assignment is opened from the timeline.
                    _folderTimelineSilverPart.Content.OpenAction("First Assignment", "OPEN", true, false);

                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // The same button id is used for all three assignments. Each OPEN action shows
                    // a form whose Next button has this id.
                    SilverButton _nextButton = new SilverButton(_homePage, "083d569e-12b0-4b12-ade0-e4ecd4b5bc98");
                    FrameworkUnitTestAssertion.Assert(_nextButton.IsDisplayed, "Fail: Next button is not visible on form when clicked on 'OPEN' action of Assignment. ");
                    // Next completes the first assignment.
                    _nextButton.Click();

                    // The spinner is waited out before the timeline is read.
                    _homePage.WaitUntilSpinnerGone();

                    // Notifications are closed before the timeline is checked.
                    new NotificationBox(_homePage).CheckAndCloseNotification(10);

                    // Passing false looks for the completed entry rather than a current one. A
                    // completed assignment must stay under the state it was issued in, while the
                    // next one appears under the new state.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Started", "First Assignment", false), "Fail: On folder timeline, completed 'First Assignment' is not present under 'Started' state.");
                    // The second assignment must be current under "First".
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("First", "Second Assignment"), "Fail: On folder timeline, current 'Second Assignment' is not present under 'First' state.");

                    // The second assignment is opened from the timeline.
                    _folderTimelineSilverPart.Content.OpenAction("Second Assignment", "OPEN", true, false);

                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    _nextButton = new SilverButton(_homePage, "083d569e-12b0-4b12-ade0-e4ecd4b5bc98");
                    // The Next button must be visible on the opened form.
                    FrameworkUnitTestAssertion.Assert(_nextButton.IsDisplayed, "Fail: Next button is not visible on form when clicked on 'OPEN' action of Assignment. ");

                    // Next completes the second assignment.
                    _nextButton.Click();

                    _homePage.WaitUntilSpinnerGone();

                    // The second assignment completes under the state it was issued in, while the
                    // third is expected under the next one.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("First ", "Second Assignment", false), "Fail: On folder timeline, completed 'Second Assignment' is not present under 'First ' state.");
                    // The third assignment must be current under "Second".
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Second ", "Third Assignment"), "Fail: On folder timeline, current 'Third Assignment' is not present under 'Second ' state.");

                    // The third assignment is opened from the timeline.
                    _folderTimelineSilverPart.Content.OpenAction("Third Assignment", "OPEN", true, false);

                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    _nextButton = new SilverButton(_homePage, "083d569e-12b0-4b12-ade0-e4ecd4b5bc98");
                    FrameworkUnitTestAssertion.Assert(_nextButton.IsDisplayed, "Fail: Next button is not visible on form when clicked on 'OPEN' action of Assignment. ");

                    // Next completes the third assignment.
                    _nextButton.Click();

                    _homePage.WaitUntilSpinnerGone();

                    // The third assignment must be completed under "Second".
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Second ", "Third Assignment", false), "Fail: On folder timeline, completed 'Third Assignment' is not present under 'Second ' state.");
                    // The "Completed" state is scrolled into view and must be expanded before its
                    // content is read.
                    _folderTimelineSilverPart.Content.ScrollToStateContent("Completed");
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStateExpanded("Completed"), "Fail: After clicking on header, 'Completed' state is not expanded.");


                    // The "Completed" state must hold the "100% Complete" comment.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsCommentInState("Completed ", "100% Complete"), "Fail: On folder timeline, 'Completed' state does not has expected comment , expected comment as '100% Complete'");

                    PortalActionsBar _portalActionsBar = new PortalActionsBar(_homePage);
                    // The Add action is on the secondary category of the action bar.
                    _portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Add");
                    ContextMenu _contextMenu = new ContextMenu(driver);
                    // A To Do added at this point is expected under "Completed", since that is the
                    // current state after the third Next.
                    _contextMenu.HoverOnAction("Entity").ClickOnSubAction("To Do (Assigned To Me)");
                    string _assignmentTitleOne = "TODO Assignment";

                    _homePage.WaitForPortalSpinner();
                    AddAssignmentDialog _addTodoAssignmentDialog = new AddAssignmentDialog(_homePage, "To Do (Assigned To Me)");

                    // The To Do dialog must be displayed before its title is set.
                    FrameworkUnitTestAssertion.Assert(_addTodoAssignmentDialog.IsDialogDisplayed(), "Fail: 'To Do (Assigned To Me)' dialog is not displayed when we clicked on the 'To Do (Assigned To Me)' action.");

                    // The title is set and saved, and the spinner is waited out.
                    _addTodoAssignmentDialog.SetAssignmentTitle(_assignmentTitleOne).Save().WaitUntilSpinnerGone();

                    // The dialog must close after saving.
                    FrameworkUnitTestAssertion.Assert(_addTodoAssignmentDialog.IsDialogClosed(), "Fail: 'To Do (Assigned To Me)' dialog does not get closed after clicking on the Add To Do button");
                    // The part's spinner is waited out before the To Do is checked.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();

                    // The To Do must be current under "Completed".
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Completed", _assignmentTitleOne), "Fail: '" + _assignmentTitleOne + "' with 'Current' status is expected to be in 'Completed' state");

                    // Notifications are closed before scrolling.
                    new NotificationBox(_homePage).CheckAndCloseNotification(5);

                    // The "Completed" state is scrolled into view again.
                    _folderTimelineSilverPart.Content.ScrollToStateContent("Completed");
                    // The state must still be expanded.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsStateExpanded("Completed"), "Fail: After clicking on header, 'Completed' state is not expanded.");

                    // MARK COMPLETE is opened on the To Do.
                    _folderTimelineSilverPart.Content.OpenAction(_assignmentTitleOne, "MARK COMPLETE", true, false);
                    // MARK COMPLETE asks for confirmation. Without the OK click, the To Do stays
                    // current and the final check fails.
                    ConfirmActionHandler _confirmActionHandler = new ConfirmActionHandler(_homePage, "Mark Complete");
                    // OK confirms the completion.
                    _confirmActionHandler.ClickOnOkButton();

                    // The part's spinner is waited out before the final check.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // The To Do must still be under "Completed", now as a completed entry.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("Completed", _assignmentTitleOne, false), "Fail: '" + _assignmentTitleOne + "' with 'Completed' status is expected to be in 'Completed' state");

                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));

                }

            });
        }

        /// <summary>
        /// Test to check assignee of an assignemnt should be shown as group name where assignment assigns to a group
        /// </summary>
        [Test]
        public void CheckForAssignedToGroupName()
        {
            // A To Do assigned to a group must show that group's name as its assignee.
            WebTestRunner.RunTest((driver) =>
            {
                // These are declared outside the try so the finally block can read the id.
                string _assignmentName = string.Empty;
                string _assignmentId = string.Empty;
                try
                {
                    // Execute flow to insert dummy data
                    FlowEngine.Start("83f1e2fe-be82-11e4-8d7c-005056c00008");

                    // The process folder list is opened after seeding.
                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    _homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart _reportViewerPart = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The "Persistent Folder" row opens on FOLDERTIMELINE_ID.
                    _reportViewerPart.ReportViewer.GridView.RunDefaultActionByName("Persistent Folder");

                    FolderTimelineSilverPart _folderTimelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);

                    // assert if folder time-line part is loaded
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded");

                    // A comment made by the seeding flow must show in the current state before the
                    // To Do is added.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.IsCommentInCurrentSate("comment name"), "Fail: Comment name added from flow not found.");

                    //Add assignment for which assignee is of type group

                    _homePage.WaitUntilSpinnerGone();
                    // The default action bar is looked up by its id.
                    ActionsBar _actionBar = _homePage.GetComponentByID<ActionsBar>(DEFAULT_ACTION_BAR_ID);
                    // All is on the secondary category.
                    _actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu _contextMenu = new ContextMenu(driver);
                    // The To Do entry is reached through All, then Add, then Entity. The dialog it
                    // opens is titled "Add To Do".
                    _contextMenu.HoverOnAction("Add").HoverOnSubAction("Entity").ClickOnSubCategoryAction("To Do");

                    // The dialog is titled "Add To Do".
                    PropertyGridDialog _propertyGridDialog = new PropertyGridDialog(_homePage, "Add To Do", true, true);
                    _propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    PropertyGrid.Editors.StringEditor _activityNameEditor = _propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PropertyGrid.Editors.StringEditor>("Name");
                    // The To Do is named "abc", which the lookup after saving uses.
                    _activityNameEditor.Text = "abc";

                    PropertyGrid.Editors.ComboEditor _assigneeType = _propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PropertyGrid.Editors.ComboEditor>("Type of Assignee");
                    _assigneeType.ClickOnDropDownButton();
                    // Group is chosen as the type of assignee.
                    _assigneeType.SelectItem("Group");

                    PropertyGrid.Editors.SelectElementRegistrationEditor _selectGroup = _propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PropertyGrid.Editors.SelectElementRegistrationEditor>("Assign To Group");
                    // Pick opens the entity picker, in which the group is found by search.
                    _selectGroup.ClickOnEntityAction(PropertyGrid.Editors.EntityAction.Pick);

                    // show group entity in dialog
                    PickEntityDialog _pickEntityDialog = new PickEntityDialog(_homePage, "Pick Entity");
                    string _adminGroup = "Administrators";
                    _pickEntityDialog.Searchbox.Text = _adminGroup;
                    // The search box is submitted to list the group.
                    _pickEntityDialog.Searchbox.Submit();

                    // The group must be visible after the search.
                    FrameworkUnitTestAssertion.Assert(_pickEntityDialog.TreeView.IsNodeVisible(_adminGroup), "Fail: '" + _adminGroup + "' is not visible after searching for '" + _adminGroup + "' on pick entity dialog. ");

                    _pickEntityDialog.TreeView.Click(_adminGroup);
                    // The pick is confirmed only after the tree reports the group as selected, so
                    // the dialog returns "Administrators".
                    FrameworkUnitTestAssertion.Assert(_pickEntityDialog.TreeView.SelectedNode == _adminGroup, "Fail: Not getting expected entity as selected on pick entity dialog, after clicking on it, expected '" + _adminGroup + "' as selcected but getting '" + _pickEntityDialog.TreeView.SelectedNode + "'.");
                    // Pick confirms the choice.
                    _pickEntityDialog.ClickOnPickButton();
                    _homePage.WaitUntilSpinnerGone();
                    // The picker must close after Pick.
                    FrameworkUnitTestAssertion.Assert(_pickEntityDialog.IsDialogClosed(), "Fail: After clicking on sumbit button PickEntityDialog does not get closed");

                    // The property grid is submitted only after the picker has closed, so the
                    // chosen group is part of the values sent.
                    _propertyGridDialog.SubmitValueOnPropertyGrid();
                    // The property grid dialog must close after submit.
                    FrameworkUnitTestAssertion.Assert(_propertyGridDialog.IsDialogClosed(), "Fail: After clicking on sumbit button Add TO Do does not get closed");

                    // The part's spinner is waited out before the assignment is looked up.
                    _folderTimelineSilverPart.WaitUntilSpinnerGone();
                    // The new assignment is looked up by its name "abc" among the current user's
                    // assignments. FirstOrDefault gives null when none matches, and the id then
                    // stays as it was set above.
                    Assignment _assignment = AssignmentService.Instance.GetMyAssignments(UserContextHolder.GetCurrent()).FirstOrDefault(t => t.EntityName == "abc");
                    _assignmentId = _assignment != null ? _assignment.AssignmentId : string.Empty;

                    // The assignment must be on the timeline.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignment("abc"), "Fail: Unable to find assignment with name as 'abc' on the timeline");

                    // The assignee shown for "abc" must be the group name.
                    FrameworkUnitTestAssertion.Assert(_folderTimelineSilverPart.Content.HasAssignmentAssignTo("abc", "Administrators"), "Fail: Unable to find assignment with assign to 'Administrators' on the timeline");

                }
                finally
                {
                    // The assignment is removed by its id before the folder rows are deleted.
                    ORM<Assignment> assignmentOrm = new ORM<Assignment>();
                    assignmentOrm.Delete(_assignmentId, true);

                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }
            });
        }

        /// <summary>
        /// Test may fail in case a fresh connection is used as comments data gets created while use preparation so sort order changes
        /// </summary>
        [Test]
        public void TestCommentAreInOrderAndInCorrectState()
        {
            // Two runs of the flow create two rows. Each row's timeline must show the same states
            // and the same comment order.
            WebTestRunner.RunTest((driver) =>
            {
                // The sample page opens under its own folder id.
                HomePage _homePage = new HomePage(driver, "1a1ee30f-1307-11eb-80e1-00155d0a2c10", "SamplePage");
                _homePage.WaitForPortalSpinner();

                RunFlowButton _flowRunButton = _homePage.GetComponentByID<RunFlowButton>("5cd8d415-2e7b-4db0-ab26-a97e690fbfdd");
                // The run button is treated as a plain button.
                _flowRunButton.ButtonType = ButtonType.Button;

                // The run button must load before it is clicked.
                FrameworkUnitTestAssertion.Assert(_flowRunButton.IsLoaded, "Fail: Run Flow Button is not loaded on the page");


                ReportViewerPart _reportViewer = _homePage.GetComponentByID<ReportViewerPart>("b401a994-abcf-4bf3-81fa-f4281cce8c8f");
                _reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                _reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // The grid view must load before rows are counted.
                FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView");


                FolderTimelineSilverPart _folderTimeline = _homePage.GetComponentByID<FolderTimelineSilverPart>("ae6bf543-ad81-498f-afba-20cdccd2dffc");
                // The timeline loads before any row is selected, and is read again after each
                // selection.
                _folderTimeline.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(_folderTimeline.IsLoaded(), "Fail: FolderTimeline not loaded on the page");

                string[] _expectedStates = { "Started", "State 1", "State 2" };
                string[] _expectedComments = { "This is Comment #1", "This is Comment #2", "This is Comment #3", "This is Comment #4", "This is Comment #5", "This is Comment #6" };

                try
                {
                    // Each click runs the flow once, so two clicks give the two rows counted
                    // below.
                    _flowRunButton.Click();
                    _homePage.WaitForPortalSpinner();
                    _flowRunButton.Click();
                    _homePage.WaitForPortalSpinner();

                    _reportViewer.ReportViewer.ReportHeader.Refresh();
                    // The grid is refreshed after both flow runs, so the new rows are listed.
                    _reportViewer.ReportViewer.WaitUntilSpinnerGone();


                    // This waits up to 10 seconds for exactly 2 rows after the refresh.
                    FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), string.Format("Fail: Data row count does not match on the report viewer. Expected: '2' and Actual: '{0}'.", _reportViewer.ReportViewer.GridView.GetDataRowsCount()));

                    //Selecting the first row of data and confirming timeline shows its comments in expected sequence and in expected state
                    _reportViewer.ReportViewer.GridView.ClickOnSpecificColumnOfRow("0", "Last Name", 1, false);
                    // Row indexes are passed as strings, "0" for the first row and "1" for the
                    // second.
                    FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(10)), "Fail: First row on the report viewer is not selected after clicking on it");
                    // The part's spinner is waited out after the first row is selected.
                    _folderTimeline.WaitUntilSpinnerGone();


                    FrameworkUnitTestAssertion.Assert(_folderTimeline.IsLoaded(), "Fail: FolderTimeline not loaded");
                    // Both rows are expected to show the same three states and the same six
                    // comments, in the same order.
                    _folderTimeline.Content.AssertStateSequence(_expectedStates, "Fail: States are not in expected sequence for the first row of data present on the report viewer");
                    _folderTimeline.Content.AssertExpectedComments(_expectedComments, "Fail: Comment sequence is not matching with the actual for the first row of data present on the report viewer");

                    //Selecting the second row of data and confirming timeline shows its comments in expected sequence and in expected state
                    _reportViewer.ReportViewer.GridView.ClickOnSpecificColumnOfRow("1", "Last Name", 1, false);
                    // The second row must be selected before the timeline is read.
                    FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(10)), "Fail: Second row on the report viewer is not selected after clicking on it");
                    // The part's spinner is waited out after the second row is selected.
                    _folderTimeline.WaitUntilSpinnerGone();


                    FrameworkUnitTestAssertion.Assert(_folderTimeline.IsLoaded(), "Fail: FolderTimeline not loaded");
                    _folderTimeline.Content.AssertStateSequence(_expectedStates, "Fail: States are not in expected sequence for the second row of data present on the report viewer");
                    // The second row must show the same states and comments as the first.
                    _folderTimeline.Content.AssertExpectedComments(_expectedComments, "Fail: Comment sequence is not matching with the actual for the second row of data present on the report viewer");
                }
                finally
                {
                    //Cleaning up the folder data so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    // This test's data sits under its own parent folder, so it deletes by that id
                    // instead of PROCESS_DATA_FOLDER.
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "bff2b35e-1307-11eb-80e1-00155d0a2c10"));
                }
            });
        }


        /// <summary>
        /// Tests for flow execution extension ' SetDescription' script action (as a replacemnent of GetDescription action)
        /// This action is used to set description of flow exceution using a type of script action.
        /// Here testing for designer execution as well as code-compiled execution
        /// Folder Name: 'folder_ProcessData_Default__1' used as process folder
        /// Folder Name: 'folder_ProcessData_Ext_Desc__1' used to create folder whose parent is 'folder_ProcessData_Default__1' and having sub process folder 'folder_TestSetDescription_SubProcessData__1' for testing description
        /// </summary>
        [Test]
        public void DescriptionFromFlowExecutionExtensionTest()
        {
            // The description set by the flow must survive a code compile triggered by editing a
            // data type.
            WebTestRunner.RunTest((driver) =>
            {
                // The description must read "HelloWorld" both before and after the data type edit
                // below triggers a code compile.
                try
                {
                    //Start flow to set description
                    FlowEngine.Start("69a51804-868a-11eb-9d10-902b34b3f4ae");

                    HomePage _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    // The portal spinner is waited out before the report viewer is used.
                    _homePage.WaitForPortalSpinner();

                    ReportViewerPart _reportViewer = _homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    _reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    _reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(_reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with GridView");

                    // The "SampleProcessView" row is opened by its default action.
                    _reportViewer.ReportViewer.GridView.RunDefaultActionByName("SampleProcessView");
                    _homePage.WaitForPortalSpinner();

                    FolderTimelineSilverPart _timelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);
                    // The timeline must load on the process view page.
                    FrameworkUnitTestAssertion.Assert(_timelineSilverPart.IsLoaded(), "Fail: FolderTimeline is not loaded after clicking on process view page.");

                    //Get FolderDataRichTextBox part which display the description
                    FolderDataRichTextBoxPart _descriptionBox = _homePage.GetComponentByID<FolderDataRichTextBoxPart>("6102648b-dfed-421a-9a61-b811b9175944");
                    // The description part must load.
                    FrameworkUnitTestAssertion.Assert(_descriptionBox.IsLoaded, "Fail: FolderDataRichTextBoxPart showing description is not loaded on process view page.");
                    // The description part must contain "HelloWorld" after the first flow run,
                    // before any data type change.
                    FrameworkUnitTestAssertion.Assert(_descriptionBox.IsTextContains("HelloWorld"), "Fail: FolderDataRichTextBoxPart which shows the description using flow execution extension description flow does not contain expected text. Expected containing text 'HelloWorld', but getting '" + _descriptionBox.Text + "' ");

                    //Goto 'Description-FlowExecutionExtensionData' designer folder
                    _homePage = new HomePage(driver, "7b02339e-8689-11eb-9d10-902b34b3f4ae", PAGE_NAME);
                    // The designer folder opens with the list page.
                    _homePage.WaitForPortalSpinner();

                    //Update the data structure on the designer folder slightly.
                    string _entityName = @"SampleValueList [UnitTests.UITesting.PageControls.FolderTimeline.DescriptionFlowExecutionExtensionData]";

                    // This waits up to 60 seconds for the value list row to be listed in the
                    // designer folder.
                    FrameworkUnitTestAssertion.Assert(_homePage.ListPageGridView.IsRowPresent(_entityName, 60), "Fail: Created entity data structure as Value List is not present on 'Description-FlowExecutionExtensionData' designer folder.");

                    _homePage.ListPageGridView.ExecuteActionForRow(_entityName, "Edit Value List");

                    PropertyGridDialog _dialog = new PropertyGridDialog(_homePage, "Edit Enum Data Type", true, true);
                    // The SAVE button must be present on the dialog.
                    FrameworkUnitTestAssertion.Assert(_dialog.HasButtonWithText("SAVE", 10), "Fail: On 'Edit Enum Data Type' dialog not getting button with text as 'SAVE'.");

                    PropertyGrid.Editors.LinkArrayEditor _valuesLinkArray = _dialog.PropertyGrid.GetEditorByDataLabel<PropertyGrid.Editors.LinkArrayEditor>("Values");
                    // The value list must hold exactly 2 values before one is removed.
                    FrameworkUnitTestAssertion.Assert(_valuesLinkArray.MatchItemCountWithWait(2, 10), string.Format("Fail: Added value count on the 'Values' link array editor does not match on 'Edit Enum Data Type' dialog. Expected count is '2' and actual is '{0}'.", _valuesLinkArray.GetItemCount()));

                    // Removing the value at index 1 takes the list from 2 values to 1. Saving that
                    // change brings up the "Code Compile" notification waited on below.
                    _valuesLinkArray.Remove(1);
                    FrameworkUnitTestAssertion.Assert(_valuesLinkArray.MatchItemCountWithWait(1, 10), string.Format("Fail: Added value count on the 'Values' link array editor does not match after removing one value. Expected count is '1' and actual is '{0}'.", _valuesLinkArray.GetItemCount()));

                    // The dialog is submitted.
                    _dialog.SubmitValueOnPropertyGrid();
                    _homePage.WaitUntilSpinnerGone();
                    // The dialog must close after SAVE.
                    FrameworkUnitTestAssertion.Assert(_dialog.IsDialogClosed(), "Fail: 'Edit Enum Data Type' dialog is not closed when clicked on the 'SAVE' button");

                    //Wait for notification 
                    NotificationBox _notificationBox = new NotificationBox(_homePage);
                    // This waits for the notification to be displayed.
                    _notificationBox.WaitUntillNotificationDisplayed();
                    // The notification text must contain "Code Compile". The check reads the first
                    // notification shown after saving.
                    FrameworkUnitTestAssertion.Assert(_notificationBox.HasExpectedContent("Code Compile"), "Fail: Expected Value is not displayed in notification pop-up regarding 'Code Compile', Expected: 'Code Compile' and Actual: " + _notificationBox.NotificationText);
                    // The notification is closed before navigating back, so it cannot cover the
                    // grid.
                    _notificationBox.CheckAndCloseNotification(20);


                    //Go back to the process folder again and check the values are re-executed from the 'SetDescription' script action flow
                    _homePage = new HomePage(driver, PROCESS_DATA_FOLDER, PAGE_NAME);
                    // Back in the process folder, the view is opened from the list page grid
                    // rather than the report viewer used at the start.
                    _homePage.WaitForPortalSpinner();

                    // The row must be found again after the compile, before its default action
                    // runs and the description is read a second time.
                    FrameworkUnitTestAssertion.Assert(_homePage.ListPageGridView.IsRowPresent("SampleProcessView", 10), "Fail: Created process folder not found.");
                    _homePage.WaitUntilSpinnerGone();
                    // The row is opened by its default action.
                    _homePage.ListPageGridView.RunDefaultActionByName("SampleProcessView");
                    _homePage.WaitForPortalSpinner();

                    _timelineSilverPart = _homePage.GetComponentByID<FolderTimelineSilverPart>(FOLDERTIMELINE_ID);
                    // The timeline must load again.
                    FrameworkUnitTestAssertion.Assert(_timelineSilverPart.IsLoaded(), "Fail: FolderTimeline is not loaded after clicking on process view page.");

                    //Get FolderDataRichTextBox part which display the description
                    _descriptionBox = _homePage.GetComponentByID<FolderDataRichTextBoxPart>("6102648b-dfed-421a-9a61-b811b9175944");
                    // The description part must load again.
                    FrameworkUnitTestAssertion.Assert(_descriptionBox.IsLoaded, "Fail: FolderDataRichTextBoxPart for showing the description is not loaded on process view page.");
                    // The same text is required after the compile, so the description is produced
                    // again without a change in its result.
                    FrameworkUnitTestAssertion.Assert(_descriptionBox.IsTextContains("HelloWorld"), "Fail: FolderDataRichTextBoxPart which shows the description using flow execution extension description flow does not contain expected text after the code compile. Expected containing text 'HelloWorld', but getting '" + _descriptionBox.Text + "' ");

                }
                finally
                {
                    //Cleaning up the folderdata 'folder_ProcessData_Default__1' so it does not get compared in next test and reinitialize it to its original state.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, PROCESS_DATA_FOLDER));
                }
            });
        }

    }
}
