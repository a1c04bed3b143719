/*
 * Drives report viewer parts in a browser and checks what they show and where they navigate. Each
 * test hands a lambda to WebTestRunner.RunTest, which supplies the Selenium driver. Inside, a
 * HomePage is opened for a folder id and page name, the portal spinner is awaited, a
 * ReportViewerPart is looked up by component id and switched to grid mode, and load checks run
 * before any interaction. Assertions go through FrameworkUnitTestAssertion with a failure message.
 * Two tests change state outside the browser, the portal notification timeout or data written
 * through a form, and use a finally block to run restoring or follow-up work whether or not an
 * assertion fails.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
	[TestFixture]
	public partial class ReportViewerTest : BaseUnitTest
	{
        /// <summary>
        /// Checks that the report's default row action opens a folder in the grid, and that
        /// navigating away and coming back through the Folder View page ends on a different folder.
        /// </summary>
        [Test]
        public void ReportNavigationDefaultTest() 
        {
            // The page name is used both to open the page and in the load failure message at the
            // first assertion.
            var pageName = "DefaultReportNavigationPage";
			var folderId = "16d42b3e-6262-11e8-9bd8-902b34b3ba25";
			var componentId = "d5b3111d-c93a-4ae3-a79c-cd0f4ecffa92";


			// Everything that touches the browser runs inside this lambda, so the driver is only
			// used while WebTestRunner keeps it alive.
			WebTestRunner.RunTest(driver =>
			{
				var homePage = new HomePage(driver, folderId, pageName);
                // This wait has an explicit two second timeout, while the later waits after
                // navigation use five seconds or the parameterless overload.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Grid mode is set before the load checks because the following steps read the
                // GridView, not any other view.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // Row index 1 is clicked. The default action triggers navigation, so the five
                // second spinner wait that follows must finish before the folder id is read.
                reportViewerPart.ReportViewer.GridView.ClickOnDefaultRowAction(1);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The grid is expected to show a folder other than the starting one, which proves
                // the default row action changed the viewer's folder.
                reportViewerPart.ReportViewer.GridView.AssertFolderId("30aab2df-6262-11e8-9bd8-902b34b3ba25");

                // After switching pages through the navigation bar, the Folder View grid's first
                // row, index 0, is opened with its default action.
                homePage.TopBar.NavigationBar.ClickOnPage("Folder View");
                homePage.WaitForPortalSpinner();
                homePage.FolderPageGridView.ClickOnDefaultRowAction(0);
                homePage.WaitForPortalSpinner();

                // The same reportViewerPart object is reused after navigation, so this assertion
                // relies on it locating the grid again on the page now shown.
                reportViewerPart.ReportViewer.GridView.AssertFolderId("16c20be8-6267-11e8-9bd8-902b34b3ba25");
            });
        }

        /// <summary>
        /// Reaches the same folder as the default test, but through multi-select mode and the row
        /// context menu's Open then Open Folder View sub action instead of the default row action.
        /// </summary>
        [Test]
        public void ReportPortalNavigationTest()
        {
	        var pageName = "ReportPortalNavigationPage";
	        var componentId = "d327da91-2429-4604-996c-b349156a2daa"; 
	        var folderId = "16d42b3e-6262-11e8-9bd8-902b34b3ba25"; 
	        
			// The setup matches the default test except that the first spinner wait uses the
			// parameterless overload.
			WebTestRunner.RunTest(driver =>
			{
				var homePage = new HomePage(driver, folderId, pageName);
                homePage.WaitForPortalSpinner();

                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");


                //Multi-Select Row
                reportViewerPart.ReportViewer.ReportHeader.EnableMultiSelectMode();
                // Multi-select has to be confirmed as enabled first, because the per-row selection
                // icons checked next only exist in that mode.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, "Fail: RVSP: MultiSelectMode is not enabled, even after enabling it.");

                // The failure messages call index 1 the second row.
                var rowIndex = 1;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisible(rowIndex), "Fail: RVSP: Multi-Selection Icon for second row is not visible");
                reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(rowIndex);
                // The selection icon for the row must be checked after the click. The extra
                // arguments true and 2 are passed through to the grid helper unchanged.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(rowIndex, true, 2), "Fail: RVSP: Multi-Selection Icon for second row is not checked after clicking on it");

                // Checking the row is expected to open a context menu. The menu is located by
                // driver, not through the report part, and is given five seconds to appear.
                var contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail : Report : Row actions dialog not displayed after clicking on Action button.");                   
                contextMenu.ClickOnAction("Open");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubMenuDialogDisplayed(), "Fail : Report : Row actions subMenu dialog not displayed after clicking on Action from dialog.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Open Folder View"), "FAil: 'Open Folder View' action is not present under subaction of 'Open' action.");
                // The sub menu and the presence of the sub action are asserted before clicking, so
                // a missing entry fails with a clear message instead of a lookup error.
                contextMenu.ClickOnSubAction("Open Folder View");
                
                homePage.WaitForPortalSpinner();
                // This expected folder id is the same one the default row action reaches in
                // ReportNavigationDefaultTest.
                reportViewerPart.ReportViewer.GridView.AssertFolderId("30aab2df-6262-11e8-9bd8-902b34b3ba25");

                // Opening the Folder View grid's first row is expected to move the report to a
                // second folder. WaitUntilSpinnerGone is used here rather than
                // WaitForPortalSpinner.
                homePage.FolderPageGridView.ClickOnDefaultRowAction(0);
                homePage.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertFolderId("16c20be8-6267-11e8-9bd8-902b34b3ba25");
            });
		}

        /// <summary>
        /// Loads four report viewers whose design-time Initially Enable and Initially Visible
        /// settings differ, then compares each with its runtime IsEnable or IsVisible.
        /// </summary>
        [Test]
        public void ReportViewerBehaviorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The folder id and page name are passed inline here, not through locals.
                var homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "ReportViewerEnableDisableAndHideShow");
                homePage.WaitForPortalSpinner();

                var reportViewerInitiallyEnableAsTrue = homePage.GetComponentByID<ReportViewerPart>("6618acae-09f4-4d02-abe2-c3beea479eb5");
                reportViewerInitiallyEnableAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Each viewer's own spinner is awaited after switching to grid, so the view check
                // does not run while that part is still loading.
                reportViewerInitiallyEnableAsTrue.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerInitiallyEnableAsTrue.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer as 'Initially Enable as True' not loaded with GridView");

                var reportViewerInitiallyEnableAsFalse = homePage.GetComponentByID<ReportViewerPart>("a9dae6e2-a436-4d45-9ad1-7bc3d7ca5c25");
                reportViewerInitiallyEnableAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerInitiallyEnableAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerInitiallyEnableAsFalse.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer as 'Initially Enable as False' not loaded with GridView");

                var reportViewerInitiallyVisibleAsTrue = homePage.GetComponentByID<ReportViewerPart>("cba3ce87-da0d-4936-80db-565ae0d65af4");
                reportViewerInitiallyVisibleAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerInitiallyVisibleAsTrue.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerInitiallyVisibleAsTrue.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer 'Initially Visible as True' not loaded with GridView");

                // Unlike the other three, this viewer gets no GridView load check, because it is
                // expected to be hidden and the only assertion on it is IsVisible being false.
                var reportViewerInitiallyVisibleAsFalse = homePage.GetComponentByID<ReportViewerPart>("c406742a-f489-486e-b878-0d4648f3b826");
                reportViewerInitiallyVisibleAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerInitiallyVisibleAsFalse.ReportViewer.WaitUntilSpinnerGone();

                // All four state assertions run only after every part has been set up. Two expect
                // true and two expect false, matching the design-time setting in each variable
                // name.
                FrameworkUnitTestAssertion.Assert(reportViewerInitiallyEnableAsTrue.IsEnable, "Fail: Report Viewer is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!reportViewerInitiallyEnableAsFalse.IsEnable, "Fail: Report Viewer is not disabled, even after making its 'Initially Enable' property as false.");
                FrameworkUnitTestAssertion.Assert(reportViewerInitiallyVisibleAsTrue.IsVisible, "Fail: Report Viewer is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!reportViewerInitiallyVisibleAsFalse.IsVisible, "Fail: Report Viewer is not hidden, even after making its 'Initially Visible' property as false.");
            });
        }


        /// <summary>
        /// Checks that a flow bound to report row selection runs on the automatic selection at page
        /// load and again on each row clicked, each time showing a notification with the selected
        /// row's value.
        /// </summary>
        [Test]
        public void SelectedReportRowFlowTest()
        {
	        var pageName = "SelectedReportRowFlowPage";
	        var componentId = "29990b5f-328e-4c68-abb3-3451fcc3b93e";
			
            WebTestRunner.RunTest(driver =>
			{
                // The portal settings object is changed in memory and saved, so the change affects
                // the running portal, not just this test.
                var settings = PortalSettingsService.GetInternalPortalSettings();
                // The original timeout is captured before the try block so the finally block can
                // restore it even if the first assertion throws.
                TimeSpan originalNotificationTimeout = settings.NotificationTimeout;

                try
                {
                    // A five second notification timeout lets one popup clear before the next
                    // selection's popup is checked. Each visibility check waits up to 10 seconds.
                    settings.NotificationTimeout = TimeSpan.FromSeconds(5);
                    // SaveSettings is called right after the change and again in finally, so the
                    // portal never keeps the test value once the test ends.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    var homePage = new HomePage(driver, "39305ddc-e3dc-11e7-b04a-902b34bb47a3", pageName);
                    homePage.WaitForPortalSpinner();

                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                    //Not clicking any row but just auto selection of first row on page load
                    FrameworkUnitTestAssertion.Assert(homePage.IsNotificationPopupVisible(10), "Fail : Notification Box not found. Flow with behavior 'Report Selected Row Run Handler Flow' does not get executed after first row gets auto selected on report");
                    // Before any row is clicked, the popup must carry the value of the row that
                    // was auto selected on load.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.SelectedRowValueOnNotificationPopup(homePage, "Anna"), "Fail: Selected Row value  is not displayed on the notification pop-up");
                   
                    // Rows 2 and 3 are then selected in turn, and each must produce a fresh popup
                    // with its own expected value. This depends on the shortened timeout clearing
                    // the previous popup.
                    reportViewerPart.ReportViewer.GridView.SelectRowByIndex(2);
                    FrameworkUnitTestAssertion.Assert(homePage.IsNotificationPopupVisible(10), "Fail : Notification Box not found. Flow with behavior 'Report Selected Row Run Handler Flow' does not get executed after clicking on the report row");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.SelectedRowValueOnNotificationPopup(homePage, "Bruno"), "Fail: Selected Row value  is not displayed on the notification pop-up");

                    reportViewerPart.ReportViewer.GridView.SelectRowByIndex(3);
                    FrameworkUnitTestAssertion.Assert(homePage.IsNotificationPopupVisible(10), "Fail : Notification Box not found. Flow with behavior 'Report Selected Row Run Handler Flow' does not get executed after clicking on the report row");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.SelectedRowValueOnNotificationPopup(homePage, "Carla"), "Fail: Selected Row value  is not displayed on the notification pop-up");

                }
                finally
                {
                    // The timeout is restored and saved whether the assertions passed or threw.
                    settings.NotificationTimeout = originalNotificationTimeout;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
			});
		}

        /// <summary>
        /// Enters HTML markup into rich text fields through a flow form, then opens a second report
        /// and checks the Tag Name column for the markup strings as typed.
        /// </summary>
        [Test]
        public void ReportWithHTMLTagData()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The first report on the List page serves only as the place to start the flow
                // through a row action.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                // The try block starts right after the first report loads, so the flow in finally
                // runs even if the form or the later report fails.
                try
                {
                    var flowToggle = "HTMLTagFlow";
                    // Runs the row action named by flowToggle with the Run Flow action label. The
                    // form dialog opened by that flow is then wrapped as a FormDialog for the same
                    // home page.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowToggle,"Run Flow");
                    var formDialog = new FormDialog(homePage);
                    var tagName = formDialog.GetComponentByID<SilverRichTextbox>("2bc720c8-1dcd-4e77-9912-410b58edfca3");
                    var productType = formDialog.GetComponentByID<SilverRichTextbox>("c1034fcc-6554-40e8-8d3f-b90920fb05b1");
                    var description = formDialog.GetComponentByID<SilverRichTextbox>("7759ea6f-7fb8-4267-a892-caa1abbb8eec");
                    var submitButton = formDialog.GetComponentByID<SilverButton>("6685b01e-cebe-4a53-b802-065fde760608");
                    // Three kinds of markup are written: a script element, nested inline
                    // formatting, and a list. The same strings are later used as the expected
                    // column values.
                    var alertRichText = "<script>alert('Hello! I am an alert box!')</script>";
                    var boldRichText = "<b><u>Contoso</u></b>";
                    var listRichText = "<ul><li>Option1</li><li>Option2</li></ul>";
                    tagName.Text = alertRichText;
                    productType.Text = boldRichText;
                    description.Text = listRichText;
                    submitButton.Click();

                    // The dialog must close before navigating, otherwise the new HomePage could be
                    // created while the submit is still pending.
                    formDialog.WaitForFormDialogClosed();

                    // This overload takes a HomePageOptions object instead of positional folder id
                    // and page name arguments.
                    homePage = new HomePage(driver, new HomePageOptions {FolderId =  "39305ddc-e3dc-11e7-b04a-902b34bb47a3", PageName = "HTMLTagReportPage" });
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1bec541b-a536-4502-9103-ff35098889ed");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                  
                    var expectedColumnValues = new[] { alertRichText, boldRichText, listRichText };
                    // Checks the Tag Name column against all three strings in that order, so each
                    // markup string must appear as text in the grid. The remaining numeric and
                    // boolean arguments are passed to the helper unchanged.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Tag Name", 1, expectedColumnValues, "Fail : RVSP : 'Tag Name' column values are not matching with expected values.", 5, false);
                }
                finally
                {
                    // A flow is started by id with a null second argument. Because it sits in
                    // finally, it runs whether or not the assertions above passed.
                    FlowEngine.Start("133e8613-70ca-11e9-9ea6-902b34b80ee3", null);
                }
            });
        }

        /// <summary>
        /// Checks when the report header configuration icon is shown, using four viewers that
        /// differ in design-time grouping, number of views, and default folder while all header
        /// action buttons are set to None.
        /// </summary>
        [Test]
        public void HideShowConfigutaionIcon()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "HideShowOfReportConfigurationIcon");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Each of the four viewers is switched to grid and awaited up front, so the icon
                // checks below compare parts that have all finished loading.
                var reportViewerInitiallyAllKeepAsNone = homePage.GetComponentByID<ReportViewerPart>("f948e284-b103-4c8a-85b5-2262c21c65d0");
                reportViewerInitiallyAllKeepAsNone.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerInitiallyAllKeepAsNone.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerInitiallyAllKeepAsNone.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                var reportViewerGroupingAllActionsKeptAsNone = homePage.GetComponentByID<ReportViewerPart>("707d611f-8fa5-4bf1-9352-28ed03180f55");
                reportViewerGroupingAllActionsKeptAsNone.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerGroupingAllActionsKeptAsNone.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerGroupingAllActionsKeptAsNone.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                var reportViewerMultipleViewsAllActionsKeptAsNone = homePage.GetComponentByID<ReportViewerPart>("942b7655-91b3-4b25-bed7-bfd5c10c20d8");
                reportViewerMultipleViewsAllActionsKeptAsNone.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerMultipleViewsAllActionsKeptAsNone.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerMultipleViewsAllActionsKeptAsNone.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                var reportViewerDefaultFolder = homePage.GetComponentByID<ReportViewerPart>("56e9e34a-6142-48cb-b37d-7b381b75dda4");
                reportViewerDefaultFolder.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerDefaultFolder.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerDefaultFolder.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer not loaded with grid view");

                //Report Viewer has all report header actions button kept as None, no grouping present at Design time-> configuration icon should not show on report header
                FrameworkUnitTestAssertion.Assert(!reportViewerInitiallyAllKeepAsNone.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail: Configuration icon is displayed on the report header when keeping all report header actions button as 'None'.");


                //Report Viewer has all report header actions button kept as None at Design time
                //except the actions 'Expand/Collapse & AddAdhoc Chart' which forms at runtime only when grouping is done -> 
                //configuration icon should not be displayed initially since no grouping is performed
                FrameworkUnitTestAssertion.Assert(!reportViewerGroupingAllActionsKeptAsNone.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail: No grouping is done at design time, but still it is showing some grouping on report viewer part.");
                // The grouping row check just before this makes sure the icon's absence is tested
                // with no grouping present.
                FrameworkUnitTestAssertion.Assert(!reportViewerGroupingAllActionsKeptAsNone.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail: Configuration icon is displayed on the report header when all report header actions button is kept 'None' except the actions 'Expand/Collapse & AddAdhoc Chart' which forms at runtime only when grouping is done.");

                //Report Viewer has all report header actions button kept as None at Design time except the actions 'Expand/Collapse & AddAdhoc Chart' which forms at runtime only when grouping is done->
                //after providing grouping on the 'First Name' column-> 
                //configuration icon should be displayed on the report header
                reportViewerGroupingAllActionsKeptAsNone.ReportViewer.GridView.AddGrouping("First Name");
                // Adding grouping at runtime must make the icon appear. Removing the same grouping
                // must hide it again, and the grouping rows must be gone before the icon's absence
                // is checked.
                FrameworkUnitTestAssertion.Assert(reportViewerGroupingAllActionsKeptAsNone.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail: Configuration icon is not displayed on the report header when providing grouping on the 'First Name' column when 'Expand/Collapse & AddAdhoc Chart' is set to button and rest other report header buttons are set to None.");
                //after removing grouping of 'First Name' from report viewer-> configuration icon should not show
                reportViewerGroupingAllActionsKeptAsNone.ReportViewer.GridView.RemoveGrouping("First Name");
                FrameworkUnitTestAssertion.Assert(!reportViewerGroupingAllActionsKeptAsNone.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail: Grouping icon is still visible even after removing grouping from 'First Name'.");
                FrameworkUnitTestAssertion.Assert(!reportViewerGroupingAllActionsKeptAsNone.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail: Configuration icon is displayed on the report header even after removing grouping the 'First Name' column when all report header actions button is set to 'None' except the actions 'Expand/Collapse & AddAdhoc Chart'");


                //Report Viewer has all report header actions button kept as None at Design time
                //and multiple views are defined -> configuration icon should be displayed on the report header
                FrameworkUnitTestAssertion.Assert(reportViewerMultipleViewsAllActionsKeptAsNone.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail: Configuration icon is not displayed on the report header when report has multiple views on it and all report header actions button is set to 'None'.");
                // Switching this viewer to Blurb mode and checking BlurbView shows that the
                // multiple views which justify the icon can be used at runtime.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerMultipleViewsAllActionsKeptAsNone);
                FrameworkUnitTestAssertion.Assert(reportViewerMultipleViewsAllActionsKeptAsNone.ReportViewer.BlurbView.IsViewLoaded(), "Fail: Rich Text view is not loaded after changing mode at runtime.");


                //Report Viewer has all report header actions button kept as None at Design time
                //and default folder is selected -> configuration icon should be displayed on the report header
                FrameworkUnitTestAssertion.Assert(reportViewerDefaultFolder.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail: Configuration icon is not displayed on the report header when default folder is selected and all report header actions button is set to 'None' on report viewer.");

                //Click on configuration icon to check report header pop-up dialog is present
                //We are not asserting fields of 'Flow Toggle ' and 'Open In Dialog'
                //as those two report header properties does not work and there is already issue on this while mvp code.
                reportViewerDefaultFolder.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Clicking the default folder viewer's icon must open the report header dialog.
                // Only its presence is asserted, with a wait, not its fields.
                FrameworkUnitTestAssertion.Assert(reportViewerDefaultFolder.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(), "Fail: Report Header dialog is not visible when clicked on the report configuration icon");

            });
        }
    }
}
