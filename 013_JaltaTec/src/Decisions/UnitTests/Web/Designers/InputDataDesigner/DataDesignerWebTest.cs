using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Tests.Portal;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Drawing;

namespace Decisions.UnitTests.Web.Designers.InputDataDesigner
{
    [FrameworkUnitTestCategory("Designer", "Data Designer")]
    [TestFixture]
    public class DataDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Folder that holds every design pattern these tests open. HomePage navigates to it in
        /// "List" mode.
        /// </summary>
        private const string DATA_DESIGNER_TEST_FOLDER = "42df3840-23ec-11eb-961e-1c1b0d5450bd";
        /// <summary>
        /// List-page name of the temporary pattern from CreateTestDesignPattern. Tests that use it
        /// must delete it again.
        /// </summary>
        private const string TEST_DESIGN_PATTERN = "DataDesignerTesterPattern";
        /// <summary>
        /// The shared "TestDesignPattern" entity. BasicPanelsTest renames it back through this id,
        /// and CreateTestDesignPattern(true) copies its data.
        /// </summary>
        internal const string DesignPatternId = "88a02367-1d0b-462f-9388-0876bff07af0";

        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                homepage.WaitForPortalSpinner();
                // The list part is forced into Grid mode so RunDefaultActionByName can find the
                // row by its name.
                GridView gridView = homepage
                    .GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                    .SetMode(ReportViewMode.Grid)
                    .ReportViewer
                    .GridView;
                gridView.WaitUntilSpinnerGone();
                gridView.RunDefaultActionByName("TestDesignPattern");
                var flowDesigner = new DataDesignerPage(driver);

                // Confirming header data
                flowDesigner.Header.AssertEntityName("TestDesignPattern", "Fail: Input data designer title does not match");
                // Confirming input data
                flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                flowDesigner.DiagramView.AssertHasInputData("Date Time Data");
                flowDesigner.DiagramView.AssertHasInputData("Bike Data");

                //Navigating to output tab
                flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Output);
                FrameworkUnitTestAssertion.Assert(flowDesigner.TopBar.ActiveTab == DataDesignerTabs.Output, $"Fail: '{DataDesignerTabs.Output}' is expected to be active, but '{flowDesigner.TopBar.ActiveTab}' is currently active");
                // Confirming output data counts
                flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Output, 1);
                flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Input, 3);

                // confirming data selection behavior on Output diagram
                flowDesigner.DiagramView.AssertHasInputData("Decimal Data");
                // Output tab holds a single box, so index 0 is "Decimal Data".
                flowDesigner.DiagramView.SelectDataBoxByIndex(0);
                flowDesigner.RightSideBar.WaitForLoading();
                StringEditor nameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Decimal Data", 5), $"Fail: Selected box data name not matched on property grid, Expected: Decimal Data, Actual: {nameEditor.Text}");

                //Navigating to Input tab
                flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Input);
                FrameworkUnitTestAssertion.Assert(flowDesigner.TopBar.ActiveTab == DataDesignerTabs.Input, $"Fail: '{DataDesignerTabs.Input}' is expected to be active, but '{flowDesigner.TopBar.ActiveTab}' is currently active");

                // confirming data selection behavior on Input diagram
                flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                // On the Input tab index 1 is the Date Time box. Its property grid name is
                // "DateTimeData" without spaces, unlike the label on the diagram.
                flowDesigner.DiagramView.SelectDataBoxByIndex(1);
                flowDesigner.RightSideBar.WaitForLoading();

                nameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("DateTimeData",5),
                    $"Fail: Selected box data name not matched on property grid, Expected: BoolData, Actual: {nameEditor.Text}");

                // Expand and Collapse behavior confirmation
                FrameworkUnitTestAssertion.Assert(!flowDesigner.DiagramView.HasDataBoxExpanded(1), $"Fail: Data box not expected to be expanded");
                // Each toggle flips the state, so two toggles must return box 1 to collapsed.
                flowDesigner.DiagramView.ToggleExpandCollapse(1);
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasDataBoxExpanded(1), $"Fail: Data box expected to be expanded");
                flowDesigner.DiagramView.ToggleExpandCollapse(1);
                FrameworkUnitTestAssertion.Assert(!flowDesigner.DiagramView.HasDataBoxExpanded(1), $"Fail: Data box not expected to be expanded");

                // Navigating to List view
                flowDesigner.SwitchToView(DataDesignerViews.ListView);
                flowDesigner.WaitUntilSpinnerGone();

                // Closing designer
                flowDesigner.CloseDesigner();
                // No edits were made in this test, so closing must not raise a Save dialog.
                FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(10), $"Fail: Designer expected to be closed without showing Save dialog");
            });
        }

        [Test]
        public void BasicPanelsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                homepage.WaitForPortalSpinner();
                string designPatternName = "TestDesignPattern";
                homepage.WaitUntilSpinnerGone();
                homepage.ListPageGridView.RunDefaultActionByName(designPatternName);
                DataDesignerPage ddPage = new DataDesignerPage(driver);

                // Confirming header data
                ddPage.Header.AssertEntityName(designPatternName, "Fail: Input data designer title does not match");

                // Confirming input data
                ddPage.DiagramView.AssertHasInputDatas("Bool Data", "Date Time Data", "Bike Data");

                // Confirming right side bar items on diagram view
                ddPage.RightSideBar.Toggle(PropertyGridToggler.Properties);
                ddPage.RightSideBar.WaitForLoading();
                BoolEditor defaultFolderEditor = ddPage.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Default for Folder");
                FrameworkUnitTestAssertion.Assert(defaultFolderEditor.IsLoaded(),
                    $"Fail: 'Default for Folder' is not loaded on right side bar on Diagram View");

                // Confirming right side bar items on list view
                ddPage.SwitchToView(DataDesignerViews.ListView);
                // Clears the row selection so the right side bar shows the pattern's own
                // properties, such as "Default for Folder", instead of a data item's.
                ddPage.ListView.UnselectDataRow();
                ddPage.RightSideBar.Toggle(PropertyGridToggler.Properties);
                ddPage.RightSideBar.WaitForLoading();
                defaultFolderEditor = ddPage.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Default for Folder");
                FrameworkUnitTestAssertion.Assert(defaultFolderEditor.IsLoaded(),
                    $"Fail: 'Default for Folder' is not loaded on right side bar on List View");

                // Confirming Left side info panel on List View
                ddPage.LeftSideBar.Toggle(LeftSideToggler.Info);
                var nameEditor = ddPage.LeftSideBar.InfoSection.Properties.GetEditorByDataLabel<StringEditor>("Name");
                FrameworkUnitTestAssertion.Assert(nameEditor.IsLoaded(),
                    $"Fail: 'Default for Folder' is not loaded on Left Side: Info Panel on List View");
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait(designPatternName, 10), $"Fail: 'Name' does not match on info panel");

                // Confirming Left side info panel on Diagram View
                ddPage.SwitchToView(DataDesignerViews.DiagramView);
                nameEditor = ddPage.LeftSideBar.InfoSection.Properties.GetEditorByDataLabel<StringEditor>("Name");
                FrameworkUnitTestAssertion.Assert(nameEditor.IsLoaded(),
                    $"Fail: 'Default for Folder' is not loaded on Left Side: Info Panel on Diagram View");
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait(designPatternName, 10), $"Fail: 'Name' does not match on info panel");

                // The rename below is saved to the server, so the finally block must restore the
                // name even when an assertion fails. Otherwise every other test that opens
                // "TestDesignPattern" by name breaks.
                try
                {
                    // Modifying Design Pattern Name
                    var NewDesignPatternName = "DesignPattern123";
                    nameEditor.Clear();
                    nameEditor.Text = NewDesignPatternName;
                    // Saving and closing returns to the list page, where the new name is checked.
                    ddPage.SaveAndClose();

                    // Confirm updated Design Pattern Name
                    homepage.ListPageGridView.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(homepage.ListPageGridView.IsRowPresent(NewDesignPatternName, 20), "Design Pattern name does not get updated from info panel");
                    // Only a one second wait, because the old row is expected to be gone already
                    // after the new name appeared.
                    FrameworkUnitTestAssertion.Assert(!homepage.ListPageGridView.IsRowPresent(designPatternName, 1), "Design Pattern name does not get updated from info panel");

                    // Reopening the designer with the updated name
                    homepage.ListPageGridView.RunDefaultActionByName(NewDesignPatternName);
                    ddPage = new DataDesignerPage(driver);
                    ddPage.Header.AssertEntityName(NewDesignPatternName, "Fail: Input data designer title does not match");

                    // Confirming Help center
                    // Switch to List View: Collapse right side bar
                    //  Confirm Help center get displayed, Open Support view and confirm logo & items are displayed there.
                    ddPage.SwitchToView(DataDesignerViews.ListView);
                    FrameworkUnitTestAssertion.Assert(ddPage.HelpCenter.IsHelpCenterDisplayed(5), "Fail: List View: Help center not displayed when right side panel is collapsed");
                    FrameworkUnitTestAssertion.Assert(ddPage.HelpCenter.HasToolsIcon, "Fail: Tools icon is not displayed on the flow designer.");
                    PortalHelpCenterTest.CheckToolsIconWorking(driver, ddPage, ddPage.HelpCenter);

                    // Switch back to Diagram View: left side bar gets open
                    //  Confirm Help center get displayed, Open Support view and confirm logo & items are displayed there.
                    ddPage.SwitchBack();
                    // The Info toggle opens the left side bar. The help center is then expected in
                    // its embedded position.
                    ddPage.LeftSideBar.Toggle(LeftSideToggler.Info);
                    FrameworkUnitTestAssertion.Assert(ddPage.HelpCenter.IsHelpCenterDisplayed(5), "Fail: List View: Help center not displayed when right side panel is Expanded (Help center should get embed in Right Side panel)");
                    FrameworkUnitTestAssertion.Assert(ddPage.HelpCenter.HasSupportChatIcon, "Fail: Support chat icon is not displayed on the flow designer.");
                    PortalHelpCenterTest.CheckSupportChatIconWorking(driver, ddPage.HelpCenter, false);

                    // Switch to Diagram View: Collapse right side bar
                    //  Confirm Help center get displayed, Open Support view and confirm logo & items are displayed there.
                    ddPage.LeftSideBar.Toggle(LeftSideToggler.Info);
                    FrameworkUnitTestAssertion.Assert(ddPage.HelpCenter.IsHelpCenterDisplayed(5), "Fail: Help center not displayed when right side panel is collapsed");
                    ddPage.SwitchToView(DataDesignerViews.DiagramView);
                    FrameworkUnitTestAssertion.Assert(ddPage.HelpCenter.IsHelpCenterDisplayed(5), "Fail: Diagram View: Help center not displayed when right side panel is collapsed");

                    // Switch back to Diagram View: left side bar gets open
                    //  Confirm Help center get displayed
                    ddPage.LeftSideBar.Toggle(LeftSideToggler.Info);
                    FrameworkUnitTestAssertion.Assert(ddPage.HelpCenter.IsHelpCenterDisplayed(5), "Fail: Diagram View: Help center not displayed when right side panel is Expanded (Help center should get embed in Right Side panel)");

                    //Close Designer:
                    //  Confirm Designer get closed without showing SAVE dialog
                    ddPage.CloseDesigner();
                    FrameworkUnitTestAssertion.Assert(ddPage.IsDesignerGetsClosed(10), $"Fail: Designer expected to be closed without showing Save dialog");
                }
                finally
                {
                    // Reverting Design Pattern name
                    var designPattern = DesignPatternService.Instance.GetByID(UserContextHolder.GetCurrent(), DesignPatternId);
                    // The revert is skipped when the entity cannot be loaded.
                    if (designPattern != null)
                    {
                        designPattern.EntityName = designPatternName;
                        designPattern.Store();
                    }
                }
            });
        }

        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                homepage.WaitForPortalSpinner();
                homepage.WaitUntilSpinnerGone();
                // "BasicDesignPattern" is shared with other tests. Nothing here is saved, so its
                // stored names stay intact.
                homepage.ListPageGridView.RunDefaultActionByName("BasicDesignPattern");
                var flowDesigner = new DataDesignerPage(driver);

                // Confirming input data
                flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                flowDesigner.DiagramView.AssertHasInputData("Date Time Data");
                flowDesigner.DiagramView.AssertHasInputData("Bike Data");

                //Initial Confirmation
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("Bool Data", false), "Fail: 'Boolean' input data field should not have validation");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("Date Time Data", false), "Fail: 'DateTime' input data field should not have validation");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("Bike Data", false), "Fail: 'DateTime' input data field should not have validation");

                //One Validation Test
                flowDesigner.DiagramView.ClearNameOfInputBox(0);
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name").MatchTextWithWait(string.Empty, 10), $"After changing input name, it doesn't updating on property grid");
                flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name").Validation.EnsureHasFatalValidationWithMessage("Property DataName must be supplied");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, true), "Fail: 'Boolean' input data field should have validation as no data name is set");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("Date Time Data", false), "Fail: 'DateTime' input data field should not have validation");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("Bike Data", false), "Fail: 'DateTime' input data field should not have validation");

                //Two Validation Test
                flowDesigner.DiagramView.ClearNameOfInputBox(1);
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, true), "Fail: 'Boolean' input data field should have validation as no data name is set");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(1, true), "Fail: 'DateTime' input data field should have validation as no data name is set");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("Bike Data", false), "Fail: 'DateTime' input data field should not have validation");

                //Three Validation Test
                flowDesigner.DiagramView.ClearNameOfInputBox(2);
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, true), "Fail: 'Boolean' input data field should have validation as no data name is set");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(1, true), "Fail: 'DateTime' input data field should have validation as no data name is set");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(2, true), "Fail: 'Bike' input data field should have validation as no data name is set");

                // Setting Name of first item
                flowDesigner.DiagramView.SetFieldNameOfInputData(0, "New BOOL Data");
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name").MatchTextWithWait("New BOOL Data", 10), $"After changing input name, it doesn't updating on property grid");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, false), "Fail: 'Boolean' input data field should not validation as new Name is set  for it");
                flowDesigner.DiagramView.AssertHasInputData("New BOOL Data");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(1, true), "Fail: 'DateTime' input data field should have validation as no data name is set");

                // Setting Name of 2nd item
                flowDesigner.DiagramView.SetFieldNameOfInputData(1, "New DATETIME Data");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(1, false), "Fail: 'DateTime' input data field should not validation as new Name is set  for it");
                flowDesigner.DiagramView.AssertHasInputData("New DATETIME Data");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(2, true), "Fail: 'DateTime' input data field should have validation as no data name is set");

                // Setting Name of 3rd item
                flowDesigner.DiagramView.SetFieldNameOfInputData(2, "New BIKES");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(2, false), "Fail: 'Bike' input data field should not validation as new Name is set  for it");
                flowDesigner.DiagramView.AssertHasInputData("New BIKES");

                // Confirming Conflict of names
                flowDesigner.DiagramView.SetFieldNameOfInputData(1, "New BOOL Data");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, true), "Fail: 'Boolean' input data field should have validation as it has same name like DateTime input data");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(1, true), "Fail: 'DateTime' input data field should have validation as it has same name like Boolean input data");
                flowDesigner.Validation.AssertFatalValidationCount(2);

                // Confirming validation icon
                flowDesigner.Validation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(flowDesigner.Validation.IsFatalValidationLayerDisplayed(5),
                    "Fail: Fatal validation layer is not displayed after clicking on fatal validation icon.");

                // Clicking on Go to asset. (Will Go to respective data box on Diagram)
                flowDesigner.Validation.ClickOnValidationIssueAction(0, "GO TO");
                flowDesigner.DiagramView.IsSelected(0);
                flowDesigner.Validation.ClickOnValidationIssueAction(1, "GO TO");
                flowDesigner.DiagramView.IsSelected(1);

                // Removing an invalid index
                flowDesigner.Validation.ClickOnFatalValidationIcon();
                // Box 1 now has an empty name instead of a duplicate one. Box 0 becomes valid,
                // leaving the single empty-name issue.
                flowDesigner.DiagramView.ClearNameOfInputBox(1);
                flowDesigner.Validation.AssertFatalValidationCount(1);

                // Checking validation on Output diagram
                flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Output);
                FrameworkUnitTestAssertion.Assert(flowDesigner.TopBar.ActiveTab == DataDesignerTabs.Output, $"Fail: '{DataDesignerTabs.Output}' is expected to be active, but '{flowDesigner.TopBar.ActiveTab}' is currently active");
                // On the Output tab index 0 is the only output box. The validation count covers
                // both tabs, so it rises from 1 to 2.
                flowDesigner.DiagramView.ClearNameOfInputBox(0);
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, true), "Fail: 'Decimal' input data field should validation");
                flowDesigner.Validation.AssertFatalValidationCount(2);

                // Confirming validation icon
                flowDesigner.Validation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(flowDesigner.Validation.IsFatalValidationLayerDisplayed(5), "Fail: Fatal validation layer is not displayed after clicking on fatal validation icon.");

                // Clicking on Go to asset. (Will Go to respective data box on Diagram)
                flowDesigner.Validation.ClickOnValidationIssueAction(0, "GO TO");
                FrameworkUnitTestAssertion.Assert(flowDesigner.TopBar.ActiveTab == DataDesignerTabs.Input, $"Fail: '{DataDesignerTabs.Input}' is expected to be active, but '{flowDesigner.TopBar.ActiveTab}' is currently active");
                flowDesigner.DiagramView.IsSelected(1);
                flowDesigner.Validation.ClickOnValidationIssueAction(1, "GO TO");
                FrameworkUnitTestAssertion.Assert(flowDesigner.TopBar.ActiveTab == DataDesignerTabs.Output, $"Fail: '{DataDesignerTabs.Output}' is expected to be active, but '{flowDesigner.TopBar.ActiveTab}' is currently active");
                flowDesigner.DiagramView.IsSelected(0);
            });
        }

        [Test]
        public void DragAndDropNewInputTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                homepage.WaitForPortalSpinner();
                homepage.WaitUntilSpinnerGone();
                homepage.ListPageGridView.RunDefaultActionByName("BasicDesignPattern");
                var flowDesigner = new DataDesignerPage(driver);

                // Confirming input data
                flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                flowDesigner.DiagramView.AssertHasInputData("Date Time Data");
                flowDesigner.DiagramView.AssertHasInputData("Bike Data");

                // Adding single object data from tool box on Input Designer Diagram view
                flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("Decimal [Number]", new Point(200, 100));
                // The pattern starts with three inputs, so the first dropped box gets index 3 and
                // the next one index 4.
                flowDesigner.DiagramView.SetInputFromInputLayer("My Decimal Data", false, true, true);
                flowDesigner.DiagramView.AssertHasInputData("Decimal Data");
                FrameworkUnitTestAssertion.Assert(!flowDesigner.DiagramView.IsInputIsList(3), "Fail: Input is not expected to be list type");

                // Adding list object data from tool box on Input Designer Diagram view
                flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("String [Text]", new Point(200, 200));
                flowDesigner.DiagramView.SetInputFromInputLayer("String Data", true, true, true);
                flowDesigner.DiagramView.AssertHasInputData("String Data");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.IsInputIsList(4), "Fail: Input is not expected to be list type");

                // Removing the added data boxes
                flowDesigner.DiagramView.DeleteDataBox(3);
                flowDesigner.DiagramView.DeleteDataBox(3);

                // Adding single object data from tool box on Input Designer Diagram view
                flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("Decimal [Number]", new Point(200, 100));
                // A freshly dropped box shows the "[ Set Input Name ]" placeholder and has a fatal
                // validation until it is named.
                flowDesigner.DiagramView.AssertHasInputData("[ Set Input Name ]");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(3, true), "Fail: 'Decimal' input data field should have validation");
                flowDesigner.DiagramView.SetInputFromInputLayer("My Decimal Data", false, true, false);
                flowDesigner.DiagramView.AssertHasInputData("My Decimal Data");
                FrameworkUnitTestAssertion.Assert(!flowDesigner.DiagramView.IsInputIsList(3), "Fail: Input is not expected to be list type");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(3, false), "Fail: 'Decimal' input data field should not have validation");

                // Adding single object data from tool box on Input Designer Diagram view
                flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("FeatureRequest", new Point(200, 200), true);
                flowDesigner.DiagramView.AssertHasInputData("[ Set Input Name ]");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(4, true), "Fail: 'FeatureRequest' input data field should have validation");
                flowDesigner.DiagramView.SetInputFromInputLayer("My Feature Requests", true, true, false);
                flowDesigner.DiagramView.AssertHasInputData("My Feature Requests");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.IsInputIsList(4), "Fail: Input is expected to be list type");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(4, false), "Fail: 'Decimal' input data field should not have validation");

                // Switching To Output tab
                flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Output);
                // Clears the toolbox search box on the Output tab before the next drag.
                flowDesigner.LeftSideBar.ToolBox.SearchBox.Remove();

                // Adding single object data from tool box on Output Designer Diagram view
                flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("Int32 [Number]", new Point(200, 100));
                flowDesigner.DiagramView.AssertHasInputData("[ Set Output Name ]");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(1, true), "Fail: 'Int32' Output data field should have validation");
                flowDesigner.DiagramView.SetInputFromInputLayer("Age", false, true, false);
                flowDesigner.DiagramView.AssertHasInputData("Age");
                FrameworkUnitTestAssertion.Assert(!flowDesigner.DiagramView.IsInputIsList(1), "Fail: Output is not expected to be list type");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("Age", false), "Fail: 'Age' Output data field should not have validation");

                // Adding list object data from tool box on Output Designer Diagram view
                flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("FeatureRequest", new Point(200, 200), true);
                flowDesigner.DiagramView.AssertHasInputData("[ Set Output Name ]");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(2, true), "Fail: 'FeatureRequest' Output data field should have validation");
                flowDesigner.DiagramView.SetInputFromInputLayer("My Feature Requests", true, true, false);
                flowDesigner.DiagramView.AssertHasInputData("My Feature Requests");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.IsInputIsList(2), "Fail: Output is expected to be list type");
                FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData("My Feature Requests", false), "Fail: 'My Feature Requests' Output data field should not have validation");

                // Closing designer. (Confirmation Dialog Saving option)
                flowDesigner.Header.ClickOnCloseIcon();
                var saveDialog = new SaveDialog(flowDesigner, "Save Inputs");
                FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                saveDialog.DontSave();
                FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(10), "Fail: Designer expected to be closed");
            });
        }

        [Test]
        public void SetupDataFromListView()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Creates a fresh pattern with three inputs (Bool, String, Number) that this test
                // may change freely.
                var designPattern = CreateTestDesignPattern(false);
                try
                {
                    var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                    homepage.WaitForPortalSpinner();
                    // Allows up to 60 seconds for the newly stored pattern to appear on the list
                    // page.
                    FrameworkUnitTestAssertion.Assert(homepage.ListPageGridView.IsRowPresent(TEST_DESIGN_PATTERN, 60), "Fail: Unable to find 'DataDesignerTesterPattern' flow on the list page.");
                    homepage.ListPageGridView.WaitUntilSpinnerGone();
                    homepage.ListPageGridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);
                    var inputDataArray = new string[] { "Bool Data", "String Data", "Number Data" };
                    var outputDataArray = new string[] { "Bool Data", "String Data", "Number Data", "Int Data", "Decimal Data" };
                    var flowDesigner = new DataDesignerPage(driver);

                    // Confirming data on diagram view
                    flowDesigner.DiagramView.AssertHasInputDatas(inputDataArray);

                    // Switching to List View
                    flowDesigner.SwitchToView(DataDesignerViews.ListView);
                    flowDesigner.ListView.AssertHasRows(inputDataArray);
                    // List View is expected to select the last row by itself when it opens.
                    flowDesigner.ListView.AssertLastRowAutoSelected();

                    // Adding input data from list view
                    flowDesigner.ListView.AddRow("Int Data", "Int32 [Number]", false, false, false, false);
                    flowDesigner.ListView.AddRow("Decimal Data", "Decimal [Number]", false, false, false, true);
                    flowDesigner.ListView.AssertHasRows(outputDataArray);

                    // Switching To Diagram View and confirming added data box
                    flowDesigner.SwitchToView(DataDesignerViews.DiagramView);
                    flowDesigner.DiagramView.AssertHasInputDatas(outputDataArray);

                    // Closing designer. (Confirmation Dialog Saving option)
                    flowDesigner.CloseDesigner();
                    var saveDialog = new SaveDialog(flowDesigner, "Save Inputs");
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                    // The two list rows are discarded, so after reopening only the three original
                    // boxes may be present.
                    saveDialog.DontSave();
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(10), "Fail: Designer expected to be closed");

                    // ReOpening Design Pattern
                    FrameworkUnitTestAssertion.Assert(homepage.ListPageGridView.IsRowPresent(TEST_DESIGN_PATTERN, 60), "Fail: Unable to find 'DataDesignerTesterPattern' flow on the list page.");
                    homepage.ListPageGridView.WaitUntilSpinnerGone();
                    homepage.ListPageGridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);
                    flowDesigner = new DataDesignerPage(driver);

                    // Confirming default data
                    flowDesigner.DiagramView.AssertDataBoxCount(3);

                    // Switching To List View
                    flowDesigner.SwitchToView(DataDesignerViews.ListView);
                    flowDesigner.ListView.AssertRowsCount(4, 5);
                    flowDesigner.ListView.AssertHasRows(inputDataArray);

                    // Adding input data from list view
                    flowDesigner.ListView.AddRow("Int Data", "Int32 [Number]", false, false, false, false);
                    flowDesigner.ListView.AssertRowsCount(5, 5);

                    // Must be careful while switching view from one to another. (Because it auto saves current data on cache)
                    // If we need to switch views not on the Saved data, Then have to save the designer manullay
                    flowDesigner.Header.Save();
                    saveDialog = new SaveDialog(flowDesigner, "Save Inputs");
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog is not displayed when we clicked on the Save button which is present on the header");
                    saveDialog.Save();
                    flowDesigner.Header.WaitForSaving();
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogClosed(), "Fail: Save dialog does not get closed after clicking on the Save button");
                    flowDesigner.SwitchToView(DataDesignerViews.DiagramView);
                    // Waits up to 3 seconds for an error dialog. A null result means the switch
                    // succeeded.
                    ErrorDialog errorDialog = flowDesigner.GetErrorDialog(TimeSpan.FromSeconds(3));
                    FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Error dialog is displayed when Saving on List view and switching to Diagram view");

                    flowDesigner.DiagramView.AssertHasInputDatas("Bool Data", "String Data", "Number Data", "Int Data");
                }
                finally
                {
                    designPattern?.Delete();
                }
            });
        }

        [Test]
        public void ReLocationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                DeclaredInterface designPattern = null;
                try
                {
                    // Configuring Design Pattern With Default Locations
                    designPattern = CreateTestDesignPattern(true);

                    var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                    homepage.WaitForPortalSpinner();
                    GridView gridView = homepage
                        .GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                        .SetMode(ReportViewMode.Grid)
                        .ReportViewer
                        .GridView;
                    gridView.WaitUntilSpinnerGone();
                    gridView.RunDefaultActionByName(designPattern.EntityName);
                    var flowDesigner = new DataDesignerPage(driver);

                    // Confirming default relocation
                    flowDesigner.DiagramView.AssertDataBoxLocation(0, "20px", "50px");
                    flowDesigner.DiagramView.AssertDataBoxLocation(1, "20px", "470px");
                    flowDesigner.DiagramView.AssertDataBoxLocation(2, "20px", "890px");

                    // Relocating data boxes
                    flowDesigner.DiagramView.RelocateDataBox(1, new Point(50, 60));
                    flowDesigner.DiagramView.AssertDataBoxLocation(1, "60px", "50px");
                    flowDesigner.DiagramView.RelocateDataBox(0, new Point(400, 100));
                    flowDesigner.DiagramView.AssertDataBoxLocation(0, "100px", "400px");
                    // The new positions must be saved, and the reopen below must read them back
                    // unchanged.
                    flowDesigner.SaveAndClose();

                    // Confirming relocation after re opening the designer
                    gridView.RunDefaultActionByName(designPattern.EntityName);
                    flowDesigner = new DataDesignerPage(driver);
                    flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                    flowDesigner.DiagramView.AssertHasInputData("Date Time Data");
                    flowDesigner.DiagramView.AssertHasInputData("Bike Data");
                    flowDesigner.DiagramView.AssertDataBoxLocation(1, "60px", "50px");
                    flowDesigner.DiagramView.AssertDataBoxLocation(0, "100px", "400px");
                }
                finally
                {
                    // Remove
                    designPattern?.Delete();
                }
            });
        }

        [Test]
        public void ReSizeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                DeclaredInterface designPattern = null;
                try
                {
                    // First 2 inputs has size (370, 35); Bike alert data has size (370, 370)
                    designPattern = CreateTestDesignPattern(true);

                    var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                    homepage.WaitForPortalSpinner();
                    GridView gridView = homepage
                        .GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                        .SetMode(ReportViewMode.Grid)
                        .ReportViewer
                        .GridView;
                    gridView.WaitUntilSpinnerGone();
                    gridView.RunDefaultActionByName(designPattern.EntityName);
                    var flowDesigner = new DataDesignerPage(driver);

                    // Confirming default size
                    flowDesigner.DiagramView.AssertDataBoxSize(0, new Size(370, 35));
                    flowDesigner.DiagramView.AssertDataBoxSize(1, new Size(370, 35));
                    flowDesigner.DiagramView.AssertDataBoxSize(2, new Size(370, 370));

                    // Setting size
                    flowDesigner.DiagramView.ResizeDataBoxWidth(0, 300);
                    flowDesigner.DiagramView.ResizeDataBoxWidth(2, 200);
                    flowDesigner.DiagramView.AssertDataBoxSize(0, new Size(300, 35));
                    flowDesigner.DiagramView.AssertDataBoxSize(2, new Size(200, 370));
                    flowDesigner.DiagramView.ResizeDataBoxHeight(2, 350);
                    flowDesigner.DiagramView.AssertDataBoxSize(2, new Size(200, 350));
                    flowDesigner.SaveAndClose();

                    // Confirming size after re opening the designer
                    gridView.RunDefaultActionByName(designPattern.EntityName);
                    flowDesigner = new DataDesignerPage(driver);
                    flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                    flowDesigner.DiagramView.AssertHasInputData("Date Time Data");
                    flowDesigner.DiagramView.AssertHasInputData("Bike Data");
                    flowDesigner.DiagramView.AssertDataBoxSize(0, new Size(300, 35));
                    flowDesigner.DiagramView.AssertDataBoxSize(2, new Size(200, 350));

                    // Size confirmation while switching between list and single data
                    flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("String [Text]", new Point(200, 100));
                    flowDesigner.DiagramView.SetInputFromInputLayer("String Data", false, true, false);
                    FrameworkUnitTestAssertion.Assert(!flowDesigner.DiagramView.IsInputIsList(3), "Fail: Input is not expected to be list type");
                    flowDesigner.DiagramView.SelectDataBoxByIndex(3);
                    flowDesigner.WaitUntilSpinnerGone();
                    BoolEditor isListEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Is List");
                    flowDesigner.DiagramView.AssertDataBoxSize(3, new Size(370, 35));
                    // Is List switches the box between the single size 370x35 and the list size
                    // 370x370. Toggling three times proves the change works both ways and can
                    // repeat.
                    isListEditor.Value = true;
                    flowDesigner.DiagramView.AssertDataBoxSize(3, new Size(370, 370));
                    isListEditor.Value = false;
                    flowDesigner.DiagramView.AssertDataBoxSize(3, new Size(370, 35));
                    isListEditor.Value = true;
                    flowDesigner.DiagramView.AssertDataBoxSize(3, new Size(370, 370));
                }
                finally
                {
                    // Remove
                    designPattern?.Delete();
                }
            });
        }

        [Test]
        public void UndoRedoSaveTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // With no argument, the pattern gets the three fixed inputs and outputs rather
                // than a copy.
                var designPattern = CreateTestDesignPattern();
                try
                {
                    var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                    homepage.WaitForPortalSpinner();
                    GridView gridView = homepage
                        .GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                        .SetMode(ReportViewMode.Grid)
                        .ReportViewer
                        .GridView;
                    gridView.WaitUntilSpinnerGone();
                    gridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);
                    var flowDesigner = new DataDesignerPage(driver);

                    flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                    flowDesigner.DiagramView.AssertHasInputData("String Data");
                    flowDesigner.DiagramView.AssertHasInputData("Number Data");

                    // Data item rename test with validation
                    flowDesigner.DiagramView.ClearNameOfInputBox(0);
                    FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, true), "Fail: Input data need to have validation");
                    // Clearing the name counts as two undo steps, so two undos are needed to
                    // return to "Bool Data". Two redos restore the empty name.
                    flowDesigner.ClickUnDo().ClickUnDo();
                    flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, false), "Fail: Input data need to have validation");
                    flowDesigner.DiagramView.SelectDataBoxByIndex(0);
                    StringEditor nameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Bool Data", 10), $"Fail: Does not match data name on property panel");
                    FrameworkUnitTestAssertion.Assert(nameEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Data Name on property grid should not have a validation");
                    flowDesigner.ClickReDo().ClickReDo();
                    FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, true), "Fail: Input data need to have validation");
                    flowDesigner.DiagramView.SelectDataBoxByIndex(0);
                    nameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait(string.Empty, 10), "Data provided under 'Name' is not updating at design time when we click on 'Redo' action.");
                    FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Property DataName must be supplied"), "Fail: Data name validation message is not matching");

                    // Adding object with validation on empty name
                    flowDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("Decimal [Number]", new Point(200, 100));
                    flowDesigner.DiagramView.SetInputFromInputLayer("My Decimal Data", false, true, false);
                    flowDesigner.DiagramView.AssertHasInputData("My Decimal Data");
                    // The drop and the naming are separate undo steps. Undoing both leaves the
                    // dropped box at index 3 with its placeholder name.
                    flowDesigner.Header.Undo().Undo();
                    flowDesigner.DiagramView.AssertHasInputData("[ Set Input Name ]");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(3, true), "Fail: Input data need to have validation");
                    // Two fatal validations remain: box 0 with its cleared name and the unnamed
                    // box 3.
                    flowDesigner.Validation.AssertFatalValidationCount(2);
                    // Confirming name become empty after undo operation
                    flowDesigner.DiagramView.SelectDataBoxByIndex(3);
                    nameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait(string.Empty, 10), "Data provided under 'Name' is not updating at design time when we click on 'Undo' action.");
                    FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Property DataName must be supplied"), "Data provided under 'Name' is not updating at design time when we click on 'Undo' action.");

                    // Deleting box 3 drops one issue. Renaming box 0 then clears the last one, so
                    // the save below starts from a valid design.
                    flowDesigner.DiagramView.DeleteDataBox(3);
                    flowDesigner.Validation.AssertFatalValidationCount(1);
                    flowDesigner.DiagramView.SetFieldNameOfInputData(0, "New Bool Data");

                    // Confirming data gets saved
                    flowDesigner.Header.Save();
                    SaveDialog saveDialog = new SaveDialog(flowDesigner, "Save Inputs");
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                    saveDialog.Save();
                    flowDesigner.Header.WaitForSaving();
                    flowDesigner.CloseDesigner();
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(10), $"Fail: Designer expected to be closed without showing Save dialog");
                    gridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);
                    flowDesigner = new DataDesignerPage(driver);
                    flowDesigner.DiagramView.AssertHasInputData("New Bool Data");
                }
                finally
                {
                    // Remove
                    designPattern?.Delete();
                }
            });
        }

        [Test]
        public void CreateTypeFromInputDataTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var designPattern = CreateTestDesignPattern();
                // Five characters of a new GUID keep the type name unique between runs, so a type
                // left over from an earlier run does not clash.
                var typeName = "NewType_" + Guid.NewGuid().ToString().Substring(0, 5);
                var databoxNameAfterType = "Test Type Data";
                var newDataItem = "Defined Type (" + typeName + ")";
                try
                {
                    var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                    homepage.WaitForPortalSpinner();
                    homepage.ListPageGridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);

                    var flowDesigner = new DataDesignerPage(driver);
                    flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                    flowDesigner.DiagramView.AssertHasInputData("String Data");
                    flowDesigner.DiagramView.AssertHasInputData("Number Data");
                    flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Input, 3);

                    // Initiating 'Create Type From Data' creation
                    flowDesigner.TopBar.ClickOnCreateType();
                    // Per its arguments, this dialog is submitted when closed and waits for itself
                    // to close.
                    PropertyGridDialog createTypePopup = new PropertyGridDialog(homepage, "Create Type From Data", submitOnClose: true, submitOnClose_waitForDialogClose: true);
                    StringEditor dataNameEditor = createTypePopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Data Name");
                    // Setting data name
                    dataNameEditor.Text = databoxNameAfterType;
                    BoolEditor specifyTypeNameEditor = createTypePopup.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Specify Type Name");
                    // "Type Name" only appears after "Specify Type Name" is turned on, hence the
                    // wait before reading it.
                    specifyTypeNameEditor.Value = true;
                    flowDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(createTypePopup.PropertyGrid.HasEditorByDataLabelWithWait("Type Name", 5), "Fail: Editor not found for 'Type Name'");

                    // Setting Type name
                    StringEditor typeNameEditor = createTypePopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Type Name");
                    typeNameEditor.Clear();
                    typeNameEditor.Text = typeName;
                    createTypePopup.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(createTypePopup.IsDialogClosed(), "Fail: 'Create Type From Data' dialog not closed after clicking on 'CREATE' button");
                    flowDesigner.WaitForPortalSpinner();

                    // Confirming Data box after creating type
                    // Input count should be reduced to 1
                    flowDesigner.DiagramView.AssertHasInputData(databoxNameAfterType);
                    flowDesigner.DiagramView.AssertInputTypeName(0, newDataItem);
                    flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Input, 1);
                    FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, false), "Fail: New data type has validation");
                    flowDesigner.Validation.AssertFatalValidationCount(0);
                    // Closes the notification raised by the type creation before further clicks on
                    // the page.
                    new NotificationBox(flowDesigner).CheckAndCloseNotification();

                    // Switching Tab
                    // Output count should remain 3
                    flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Output);
                    // Creating a type from Input data must leave the three outputs untouched.
                    flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Output, 3);
                    flowDesigner.DiagramView.AssertHasInputData("Bool Data Out");
                    flowDesigner.DiagramView.AssertHasInputData("String Data Out");
                    flowDesigner.DiagramView.AssertHasInputData("Number Data Out");

                    // Confirming save and reopening
                    flowDesigner.Header.Save();
                    SaveDialog saveDialog = new SaveDialog(flowDesigner, "Save Inputs");
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                    saveDialog.Save();
                    flowDesigner.Header.WaitForSaving();
                    flowDesigner.CloseDesigner();
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(10), $"Fail: Designer expected to be closed");
                    homepage.ListPageGridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);

                    flowDesigner = new DataDesignerPage(driver);
                    flowDesigner.DiagramView.AssertHasInputData(databoxNameAfterType);
                    flowDesigner.DiagramView.AssertInputTypeName(0, newDataItem);
                }
                finally
                {
                    // Remove
                    designPattern?.Delete();
                    // The new type is stored outside the pattern, so it must be removed by its
                    // full name, which is the fixed namespace plus typeName.
                    DataStructureService.Instance.RemoveDataStructureByName(UserContextHolder.GetCurrent(), "UnitTests.UITesting.DesignerTesting.InputDataDesigner." + typeName);
                }
            });
        }

        [Test]
        public void CreateTypeFromOutputDataTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var designPattern = CreateTestDesignPattern();
                var typeName = "NewType_" + Guid.NewGuid().ToString().Substring(0, 5);
                var databoxNameAfterType = "Test Type Data";
                var newDataItem = "Defined Type (" + typeName + ")";
                try
                {
                    var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                    homepage.WaitForPortalSpinner();
                    homepage.ListPageGridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);

                    var flowDesigner = new DataDesignerPage(driver);
                    flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Output);
                    flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Output, 3);
                    flowDesigner.DiagramView.AssertHasInputData("Bool Data Out");
                    flowDesigner.DiagramView.AssertHasInputData("String Data Out");
                    flowDesigner.DiagramView.AssertHasInputData("Number Data Out");

                    // Initiating 'Create Type From Data' creation
                    flowDesigner.TopBar.ClickOnCreateType();
                    PropertyGridDialog createTypePopup = new PropertyGridDialog(homepage, "Create Type From Data", submitOnClose: true, submitOnClose_waitForDialogClose: true);
                    StringEditor dataNameEditor = createTypePopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Data Name");
                    // Setting data name
                    dataNameEditor.Text = databoxNameAfterType;
                    BoolEditor specifyTypeNameEditor = createTypePopup.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Specify Type Name");
                    specifyTypeNameEditor.Value = true;
                    flowDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(createTypePopup.PropertyGrid.HasEditorByDataLabelWithWait("Type Name", 5), "Fail: Editor not found for 'Type Name'");

                    // Setting Type name
                    StringEditor typeNameEditor = createTypePopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Type Name");
                    typeNameEditor.Clear();
                    typeNameEditor.Text = typeName;
                    createTypePopup.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(createTypePopup.IsDialogClosed(), "Fail: 'Create Type From Data' dialog not closed after clicking on 'CREATE' button");
                    // Same flow as the input test, mirrored: the Output tab collapses to one box
                    // and the Input tab keeps its three.
                    flowDesigner.WaitForPortalSpinner();

                    // Confirming Data box after creating type
                    // Confirm a box count get reduced to 1 from 3
                    flowDesigner.DiagramView.AssertHasInputData(databoxNameAfterType);
                    flowDesigner.DiagramView.AssertInputTypeName(0, newDataItem);
                    flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Output, 1);
                    FrameworkUnitTestAssertion.Assert(flowDesigner.DiagramView.HasValidationOnInputData(0, false), "Fail: New data type has validation");
                    flowDesigner.Validation.AssertFatalValidationCount(0);
                    new NotificationBox(flowDesigner).CheckAndCloseNotification();

                    // Switching Back to Input tab
                    // Confirm input tab still shows its original items
                    flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Input);
                    flowDesigner.TopBar.AssertDataCountOnTab(DataDesignerTabs.Input, 3);
                    flowDesigner.DiagramView.AssertHasInputData("Bool Data");
                    flowDesigner.DiagramView.AssertHasInputData("String Data");
                    flowDesigner.DiagramView.AssertHasInputData("Number Data");

                    // Confirming save and reopening
                    flowDesigner.Header.Save();
                    SaveDialog saveDialog = new SaveDialog(flowDesigner, "Save Inputs");
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                    saveDialog.Save();
                    flowDesigner.Header.WaitForSaving();
                    flowDesigner.CloseDesigner();
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(10), $"Fail: Designer expected to be closed");
                    homepage.ListPageGridView.RunDefaultActionByName(TEST_DESIGN_PATTERN);
                    flowDesigner = new DataDesignerPage(driver);
                    flowDesigner.TopBar.SwitchTab(DataDesignerTabs.Output);
                    flowDesigner.DiagramView.AssertHasInputData(databoxNameAfterType);
                    flowDesigner.DiagramView.AssertInputTypeName(0, newDataItem);
                }
                finally
                {
                    // Remove
                    designPattern?.Delete();
                    // Removes the generated type by its full name, because deleting the pattern
                    // does not remove it.
                    DataStructureService.Instance.RemoveDataStructureByName(UserContextHolder.GetCurrent(), "UnitTests.UITesting.DesignerTesting.InputDataDesigner." + typeName);
                }
            });
        }

        [Test]
        public void SetupInputDataFromPropertyGrid()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, DATA_DESIGNER_TEST_FOLDER, "List");
                homepage.WaitForPortalSpinner();
                string designPatternName = "TestDesignPattern";
                // Edits in this test are never saved. The designer is closed without handling a
                // Save dialog.
                homepage.ListPageGridView.RunDefaultActionByName(designPatternName);
                DataDesignerPage ddPage = new DataDesignerPage(driver);

                // Adding new input data
                ddPage.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("String [Text]", new Point(200, 100));
                // The new box is index 3, after the three existing inputs, and starts as a list.
                ddPage.DiagramView.SetInputFromInputLayer("test", true, true, false);
                ddPage.WaitUntilSpinnerGone();

                // PropertyGrid check
                var rsb = ddPage.RightSideBar;
                var propertyGrid = rsb.Properties;
                var dataNameEditor = propertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                FrameworkUnitTestAssertion.Assert(dataNameEditor.MatchTextWithWait("test", 10), "Input name does not get updated on property grid");
                var dataTypeEditor = propertyGrid.GetEditorByDataLabel<TypePickerEditor>("Type");
                var isListEditor = propertyGrid.GetEditorByDataLabel<BoolEditor>("Is List");
                FrameworkUnitTestAssertion.Assert(dataTypeEditor.ComboBox.IsItemSelected("String [Text]"), "Input name does not get updated on property grid");
                FrameworkUnitTestAssertion.Assert(isListEditor.IsValueMatchedWithWait(true, 10), "Input name does not get updated on property grid");

                // Make Data Non List ad update on diagram view
                FrameworkUnitTestAssertion.Assert(ddPage.DiagramView.IsList(3), "Input should be IsList");
                isListEditor.Value = false;
                ddPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(!ddPage.DiagramView.IsList(3), "After changing IsList value from property grid, it is not reflecting");

                // Changing input name and updating on Diagram view
                dataNameEditor.Text = "123";
                ddPage.DiagramView.AssertHasInputData("test 123");

                // Updating to nullable and updating on diagram view
                propertyGrid.GetEditorByDataLabel<BoolEditor>("Can Be Null").Value = true;
                dataTypeEditor.OpenList().Click("Int32");
                ddPage.DiagramView.AssertInputTypeName(3, "Int32");

                // Confirming first input Boolean [Logical]
                ddPage.DiagramView.AssertInputTypeName(0, "Boolean");
                ddPage.DiagramView.SelectDataBoxByIndex(0);
                ddPage.WaitUntilSpinnerGone();
                // The property grid is fetched again after each new selection, because it now
                // belongs to the selected box.
                propertyGrid = rsb.Properties;
                dataTypeEditor = propertyGrid.GetEditorByDataLabel<TypePickerEditor>("Type");
                FrameworkUnitTestAssertion.Assert(dataTypeEditor.ComboBox.IsItemSelected("Boolean [Logical]"), "Input name does not get updated on property grid");

                // Changing Type and Confirming changes
                dataTypeEditor.OpenList().Click("Decimal");
                ddPage.DiagramView.AssertInputTypeName(0, "Decimal");

                // Should not see 'Property Editor' by default
                FrameworkUnitTestAssertion.Assert(propertyGrid.HasEditorByDataLabelWithWait("Property Editor", 5, false), "Fail: 'Property Editor' should not be shown by default");
                propertyGrid.GetEditorByDataLabel<BoolEditor>("Select Editor").Value = true;

                // Should see 'Property Editor' when 'Select Editor' is set to True
                FrameworkUnitTestAssertion.Assert(propertyGrid.HasEditorByDataLabelWithWait("Property Editor", 5, true), "Fail: 'Property Editor' should be shown when 'Select Editor' property set to True");
                propertyGrid.GetEditorByDataLabel<BoolEditor>("Select Editor").Value = false;

                // Should not see 'Property Editor' when 'Select Editor' is set to False
                FrameworkUnitTestAssertion.Assert(propertyGrid.HasEditorByDataLabelWithWait("Property Editor", 5, false), "Fail: 'Property Editor' should not be shown when 'Select Editor' property set to False");

                // Switching To List View
                ddPage.SwitchToView(DataDesignerViews.ListView);
                // Row 1 is selected so that the Select Editor checks run against a data item in
                // List View as well.
                ddPage.ListView.SelectRow(1);
                ddPage.WaitUntilSpinnerGone();
                propertyGrid = rsb.Properties;

                // Should not see 'Property Editor' by default (List view)
                FrameworkUnitTestAssertion.Assert(propertyGrid.HasEditorByDataLabelWithWait("Property Editor", 5, false), "Fail: 'Property Editor' should not be shown by default");
                propertyGrid.GetEditorByDataLabel<BoolEditor>("Select Editor").Value = true;

                // Should see 'Property Editor' when 'Select Editor' is set to True (List view)
                FrameworkUnitTestAssertion.Assert(propertyGrid.HasEditorByDataLabelWithWait("Property Editor", 5, true), "Fail: 'Property Editor' should be shown when 'Select Editor' property set to True");
                propertyGrid.GetEditorByDataLabel<BoolEditor>("Select Editor").Value = false;

                // Should not see 'Property Editor' when 'Select Editor' is set to False (List view)
                FrameworkUnitTestAssertion.Assert(propertyGrid.HasEditorByDataLabelWithWait("Property Editor", 5, false), "Fail: 'Property Editor' should not be shown when 'Select Editor' property set to False");

                // Closing designer
                ddPage.Header.ClickOnCloseIcon();
            });
        }

        /// <summary>
        /// Builds and stores a throwaway pattern named DataDesignerTesterPattern in the test
        /// folder, then returns it. The caller owns it and must Delete it in a finally block, or
        /// later runs find a duplicate row. With copyFromExisting it reuses the input and output
        /// data of the pattern at DesignPatternId, which must exist. Otherwise it uses three fixed
        /// inputs and three fixed outputs.
        /// </summary>
        private DeclaredInterface CreateTestDesignPattern(bool copyFromExisting = false)
        {
            // Both arrays are reassigned in either branch below. The empty arrays only give the
            // variables a starting value.
            DataDescription[] inputData = new DataDescription[] { };
            DataDescription[] outputData = new DataDescription[] { };
            DeclaredInterface designPattern;
            if (copyFromExisting)
            {
                // The copy takes the stored layout of Bool, Date Time and Bike data.
                // ReLocationTest and ReSizeTest depend on that layout.
                var originalDesignPattern = AbstractEntity.GetEntityById(DesignPatternId) as DeclaredInterface;
                inputData = originalDesignPattern.InputData;
                outputData = originalDesignPattern.OutputData;
            }
            else
            {
                // These names are what SetupDataFromListView, UndoRedoSaveTest and the create-type
                // tests look for on the Input tab.
                inputData = new DataDescription[]
                        {
                        new DataDescription(typeof(bool), "Bool Data"),
                        new DataDescription(typeof(string), "String Data"),
                        new DataDescription(typeof(int), "Number Data"),
                        };
                // The " Out" suffix keeps the output names apart from the input names when the
                // create-type tests check each tab separately.
                outputData = new DataDescription[]
                    {
                        new DataDescription(typeof(bool), "Bool Data Out"),
                        new DataDescription(typeof(string), "String Data Out"),
                        new DataDescription(typeof(int), "Number Data Out"),
                    };
            }

            designPattern = new DeclaredInterface(
                    inputData,
                    outputData)
            {
                EntityName = TEST_DESIGN_PATTERN,
                EntityFolderID = DATA_DESIGNER_TEST_FOLDER
            };
            // Store persists the pattern on the server so it shows up on the folder's list page
            // opened by the browser.
            designPattern.Store();
            return designPattern;
        }
    }
}
