/*
 * Browser-driven tests for the matrix rule designer. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the driver, and the lambda builds a MatrixRulePage page
 * model for a stored rule, then drives it through output types, intersection values, input data,
 * sample sets, sync policies, debugging and unit tests. Fourteen of the eighteen tests open the
 * same rule, MATRIX_RULE_ID, so anything one test saves is what the next one loads. Within a test
 * the order matters: the page is built first, saves are confirmed in a dialog and awaited before
 * closing, and the page model is rebuilt whenever another designer has taken over the screen.
 * AddUnitTest also calls server-side services directly, to find a generated rule and to delete its
 * own unit test in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using WebTestRunner = JaltaTec.UnitTests.WebTestRunner;
using UnitTestsRunnerPage = JaltaTec.UnitTests.Web.Designers.UnitTestsRunnerPage;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Designers.MatrixRule
{
    /// <summary>
    /// The category attribute groups these tests under "Designer" / "Rule Designer", and
    /// TestFixture lets NUnit discover the class.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Rule Designer")]
    [TestFixture]
    public class MatrixRuleDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// Id and display name of the rule most tests open; the MatrixRulePage constructor takes
        /// the two together. The rule is shared, so a change one test saves persists into later
        /// tests.
        /// </summary>
        public const string MATRIX_RULE_ID = "1c5e6ca7-4666-11e9-9e8c-2016d8b5209f";
        public const string MATRIX_RULE_NAME = "Matrix Rule Web test";

        /// <summary>
        /// Rule, sample set id and sample set name used by PickSampleSetMatrixRule; SAMPLESET_NAME
        /// is the text handed to the picker and to each evaluation call.
        /// </summary>
        public const string SAMPLESET_MATRIX_RULE_ID = "f2fc6224-4675-11e9-9e8c-2016d8b5209f";
        public const string SAMPLESET_MATRIX_RULE_NAME = "Social Network Matrix";
        public const string SAMPLESET_ID = "3f36307e-e28f-11e8-ae32-9cb6d0e0433e";
        public const string SAMPLESET_NAME = "social_network.csv";

        /// <summary>
        /// Rule opened only by CheckVisibilitySyncMessageWhenDataPolicyIsChanged.
        /// </summary>
        public const string SYNC_MATRIX_RULE_ID = "0eeefb8f-5091-11e9-9e8e-2016d8b5209f";
        public const string SYNC_MATRIX_RULE_NAME = "SyncSamplePolicy";

        /// <summary>
        /// Flow id handed to MatrixRulePage.CreateMatrixRuleForRunMatrixRuleStep, which places the
        /// rule step inside that flow.
        /// </summary>
        public const string RUN_MATRIX_RULE_STEP_FLOW_ID = "d56e6f6f-3b6b-11e9-9e89-2016d8b5209f";


        /// <summary>
        /// Edits one intersection of a separate rule (id and name given as literals), then closes
        /// the designer and saves through the close-time dialog instead of the header Save button.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver,
                                                                 "92531a1a-a726-11ea-b97b-00155dec8301",
                                                                 "Matrix Rule Alabama Base Rates");
                // Waiting for the portal spinner first keeps the inline edit from reaching a grid
                // that is still loading.
                designerPage.WaitForPortalSpinner();
                // The third argument is the text expected back after editing. DateTimeInlineEditor
                // shows the difference: it types "01/03/2079 03:02" and expects "1/3/2079 3:02".
                // Here input and display are both "15".
                designerPage.SetIntersectionInlineValue(0, "15", "15");
                // Closing with an unsaved change brings up the "Save Matrix Rule" dialog.
                // WaitForSaving must finish before the test waits for the designer to close, and
                // the final assert checks that it really closed.
                designerPage.Header.ClickOnCloseIcon();
                new ElementRegistrationDialog(designerPage, "Save Matrix Rule").Save();
                designerPage.Header.WaitForSaving();
                designerPage.WaitUntilDesignerClosed();
                FrameworkUnitTestAssertion.Assert(designerPage.IsDesignerGetsClosed(10), "Matrix rule designer does not get closed");
            });
        }

        /// <summary>
        /// Switches the output to String and checks the intersections. It then presses the header
        /// Save and asserts only that the save dialog appears within five seconds; the dialog is
        /// never confirmed.
        /// </summary>
        [Test]
        public void SetUpRuleOutputTypeStringTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                designerPage.SetUpOutputType("String");
                designerPage.TestIntersectionsOnValidValues();
                designerPage.Header.Save();
                FrameworkUnitTestAssertion.Assert(new SaveDialog(designerPage, "Save Matrix Rule").IsDialogDisplayed(TimeSpan.FromSeconds(5)),
                                                  "Save dialog is not shown when click on Save button");
            });
        }

        /// <summary>
        /// Same pattern as the String test but for Boolean output. It does not touch the save
        /// dialog.
        /// </summary>
        [Test]
        public void SetUpRuleOutputTypeBooleanTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                designerPage.SetUpOutputType("Boolean");
                designerPage.TestIntersectionsOnValidValues();
            });
        }

        /// <summary>
        /// Passes "Decimal" as the output type; otherwise identical to the Boolean and Int32 tests.
        /// </summary>
        [Test]
        public void SetUpRuleOutputTypeDacimalTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                designerPage.SetUpOutputType("Decimal");
                designerPage.TestIntersectionsOnValidValues();
            });
        }

        /// <summary>
        /// Passes "Int32" as the output type and checks the intersections, with no save step.
        /// </summary>
        [Test]
        public void SetUpRuleOutputTypeInt32Test()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                designerPage.SetUpOutputType("Int32");
                designerPage.TestIntersectionsOnValidValues();
            });
        }

        /// <summary>
        /// Opens the input data designer with its first argument set to true, adds a Boolean row
        /// named "FirstRow", then removes the row at index 0.
        /// </summary>
        [Test]
        public void SetUpInputDataTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                DataDesignerPage dataDesignerPage = designerPage.OpenInputDataDesigner(true);
                dataDesignerPage.ListView.AddRow("FirstRow", "Boolean", true, true, false, false);
                // GetRow(0) takes the first row in the list, which is the row just added only when
                // the list held no rows before.
                dataDesignerPage.ListView.RemoveRow(dataDesignerPage.ListView.GetRow(0));
            });
        }

        /// <summary>
        /// Checks that the intersection count follows the axis setup: 2 after SetOneAxis and 4
        /// after SetTwoAxis. Between the two checks the output type changes from Boolean to String,
        /// and the intersections are rechecked after each change.
        /// </summary>
        [Test]
        public void SetUpDefaultDataTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                designerPage.SetOneAxis();
                FrameworkUnitTestAssertion.Assert(designerPage.IsIntersectionsCountMatched(2), "Wrong intersections count");
                designerPage.SetUpOutputType("Boolean");
                designerPage.TestIntersectionsOnValidValues();
                designerPage.SetUpOutputType("String");
                designerPage.TestIntersectionsOnValidValues();
                designerPage.SetTwoAxis();
                FrameworkUnitTestAssertion.Assert(designerPage.IsIntersectionsCountMatched(4), "Wrong intersections count");
            });
        }

        /// <summary>
        /// Sets the output to "Date Time", turns intersections 0 to 3 into date-and-time constants
        /// and fills each through the date-time editor. The expected text drops seconds and leading
        /// zeros: 2029-04-12 23:24:12 must read "4/12/2029 23:24".
        /// </summary>
        [Test]
        public void DateTime()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                designerPage.WaitForPortalSpinner();
                designerPage.SetUpOutputType("Date Time");
                designerPage.SetIntersectionConstantType("Constant Date and Time", 0);
                designerPage.SetIntersectionConstantType("Constant Date and Time", 1);
                designerPage.SetIntersectionConstantType("Constant Date and Time", 2);
                designerPage.SetIntersectionConstantType("Constant Date and Time", 3);
                DateTime datetimevalue1 = new DateTime(2008, 1, 1, 5, 20, 0);
                designerPage.SetIntersectionDateTimeValue(0, datetimevalue1, "1/1/2008 5:20");
                DateTime datetimevalue2 = new DateTime(2029, 4, 12, 23, 24, 12);
                designerPage.SetIntersectionDateTimeValue(1, datetimevalue2, "4/12/2029 23:24");
                DateTime datetimevalue3 = new DateTime(1029, 4, 23, 23, 24, 12);
                designerPage.SetIntersectionDateTimeValue(2, datetimevalue3, "4/23/1029 23:24");
                DateTime datetimevalue4 = new DateTime(1989, 11, 2, 23, 24, 12);
                designerPage.SetIntersectionDateTimeValue(3, datetimevalue4, "11/2/1989 23:24");
                // Intersection 2 is written a second time. Its 1029 value is replaced by
                // 2079-11-23, expected as "11/23/2079 23:24", so the editor is also exercised on a
                // cell that already has a value.
                DateTime datetimevalue5 = new DateTime(2079, 11, 23, 23, 24, 12);
                designerPage.SetIntersectionDateTimeValue(2, datetimevalue5, "11/23/2079 23:24");
                // Switching all four cells to "Constant Date" afterwards checks that the constant
                // type can change on cells that already hold date-time values.
                designerPage.SetIntersectionConstantType("Constant Date", 0);
                designerPage.SetIntersectionConstantType("Constant Date", 1);
                designerPage.SetIntersectionConstantType("Constant Date", 2);
                designerPage.SetIntersectionConstantType("Constant Date", 3);
            });
        }

        /// <summary>
        /// Same four date-time constants as the previous test, but the values are typed inline.
        /// Each pair shows the normalisation expected: "11/23/1079 23:24:00" comes back without
        /// seconds, and "01/03/2079 03:02" loses its leading zeros.
        /// </summary>
        [Test]
        public void DateTimeInlineEditor()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                designerPage.SetUpOutputType("Date Time");
                designerPage.SetIntersectionConstantType("Constant Date and Time", 0);
                designerPage.SetIntersectionConstantType("Constant Date and Time", 1);
                designerPage.SetIntersectionConstantType("Constant Date and Time", 2);
                designerPage.SetIntersectionConstantType("Constant Date and Time", 3);
                designerPage.SetIntersectionInlineValue(0, "11/23/2079 23:24", "11/23/2079 23:24");
                designerPage.SetIntersectionInlineValue(1, "01/03/2079 03:02", "1/3/2079 3:02");
                designerPage.SetIntersectionInlineValue(2, "11/23/1079 23:24:00", "11/23/1079 23:24");
                designerPage.SetIntersectionInlineValue(3, "12/22/2079 2:24", "12/22/2079 2:24");
            });
        }

        /// <summary>
        /// Picks the CSV sample set on its own rule and runs the sample-set evaluation with the two
        /// fixed numbers shown. It then calls EvaluateSampleTest with the second argument stepping
        /// 0 to 3, each paired with its own number, and finally opens the picker once more.
        /// </summary>
        [Test]
        public void PickSampleSetMatrixRule()
        {
            WebTestRunner.RunTest(
                (remoteDriver) =>
                {
                    MatrixRulePage designerPage = new MatrixRulePage(remoteDriver, SAMPLESET_MATRIX_RULE_ID,
                                                                     SAMPLESET_MATRIX_RULE_NAME);
                    designerPage.PickSampleset(SAMPLESET_NAME);
                    designerPage.EvaluateSampleSet(48, 154);
                    designerPage.EvaluateSampleTest(SAMPLESET_NAME, 0, 6);
                    designerPage.EvaluateSampleTest(SAMPLESET_NAME, 1, 4);
                    designerPage.EvaluateSampleTest(SAMPLESET_NAME, 2, 3);
                    designerPage.EvaluateSampleTest(SAMPLESET_NAME, 3, 4);
                    designerPage.PickSampleset(SAMPLESET_NAME);
                });
        }

        /// <summary>
        /// QA is the driver the runner passes in. A static helper first creates the rule as a step
        /// in the flow RUN_MATRIX_RULE_STEP_FLOW_ID, at stepLocation inside that flow.
        /// </summary>
        [Test]
        public void RunMatrixRuleStep()
        {
            WebTestRunner.RunTest(
                (QA) =>
                {
                    Point stepLocation = new Point(130, 70);
                    MatrixRulePage.CreateMatrixRuleForRunMatrixRuleStep(QA, "e2fefbcb-3b74-11e9-9e89-2016d8b5209f", RUN_MATRIX_RULE_STEP_FLOW_ID, stepLocation);

                    // The page model is attached with the constructor that takes a number instead
                    // of an id and name. AddUnitTest uses the same form when it returns to a
                    // designer that is already open.
                    MatrixRulePage designerPage = new MatrixRulePage(QA, 0);
                    DataDesignerPage dataDesignerPage = designerPage.OpenInputDataDesigner(true);
                    dataDesignerPage.ListView.AddRow("FirstRow", "Boolean", true, true, false, false);
                    dataDesignerPage.ListView.RemoveRow(dataDesignerPage.ListView.GetRow(0));
                });
        }

        /// <summary>
        /// The dialog returned by OpenDebugDialog is passed back into RunDebug on the same page, so
        /// the two calls must come in this order.
        /// </summary>
        [Test]
        public void RunMatrixRuleDebug()
        {
            WebTestRunner.RunTest((driver) =>
            {
                MatrixRulePage designerPage = new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                DebugDialog debugDialog = designerPage.OpenDebugDialog();
                designerPage.RunDebug(debugDialog);
            });
        }

        /// <summary>
        /// Cycles the sample policy and expects the sync message to stay hidden under the first
        /// three policies. The edit-input button must be hidden under "Input Data Equal to Sample
        /// Data" and visible under "None". The test ends by selecting "All Data Match" without
        /// checking it.
        /// </summary>
        [Test]
        public void CheckVisibilitySyncMessageWhenDataPolicyIsChanged()
        {
            WebTestRunner.RunTest(
                (remoteDriver) =>
                {
                    var designerPage = new MatrixRulePage(remoteDriver, SYNC_MATRIX_RULE_ID,
                                                          SYNC_MATRIX_RULE_NAME);
                    designerPage.SetUpSamplePolicy("Input Data Required");
                    designerPage.CheckSyncInputDataMessage(false);

                    designerPage.SetUpSamplePolicy("Input Data Equal to Sample Data");
                    designerPage.CheckSyncInputDataMessage(false);
                    designerPage.CheckEditInputButtonIsHidden();

                    designerPage.SetUpSamplePolicy("None");
                    designerPage.CheckSyncInputDataMessage(false);
                    designerPage.CheckEditInputButtonIsVisible();

                    designerPage.SetUpSamplePolicy("All Data Match");
                });
        }

        /// <summary>
        /// Creates a unit test from the designer's sample panel, gives it an evaluation rule, and
        /// checks that it appears in debug and in the Unit Test Results report. It then runs the
        /// test there and expects it to pass. The finally block removes the test through the debug
        /// service.
        /// </summary>
        [Test]
        public void AddUnitTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    MatrixRulePage matrixRulePage =
                        new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);

                    matrixRulePage.WaitForPortalSpinner();
                    // A Guid in the name keeps reruns from matching leftovers. The finally block
                    // finds the test to delete by this name alone.
                    string testName = $"test_{Guid.NewGuid()}";
                    try
                    {
                        // Opening the Samples and Unit Tests panel is what makes
                        // LeftSideBar.DataSamples and its "Unit Tests" node usable.
                        matrixRulePage.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
                        DataSamples dataSamples = matrixRulePage.LeftSideBar.DataSamples;
                        PropertyGridDialog propertyGrid = dataSamples.AddNew("Unit Tests", "New Unit Test");
                        StringEditor testNameProperty = propertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
                        // The name editor is cleared before typing so the new text does not append
                        // to the default name the dialog shows.
                        testNameProperty.Clear();
                        testNameProperty.Text = testName;
                        propertyGrid.IsColumnPropertyEditorDialog = true;
                        propertyGrid.SubmitValueOnPropertyGrid();
                        matrixRulePage.WaitUntilSpinnerGone();
                        // The last argument is passed as true, as in the other lookups of the new
                        // name.
                        FrameworkUnitTestAssertion.Assert(dataSamples.NodeTree.HasChildNode("Unit Tests", testName, true),
                                      $"Fail: After adding unit test from flow desginer it does't get added");

                        // The first unit test is deleted through the UI and a second is created
                        // under a new Guid name. Because testName is reassigned, every later check
                        // and the finally cleanup refer to the second test only.
                        dataSamples.DeleteUnitTest(testName);
                        propertyGrid = dataSamples.AddNew("Unit Tests", "New Unit Test");
                        testNameProperty = propertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
                        testNameProperty.Clear();
                        testName = $"test_{Guid.NewGuid()}";
                        testNameProperty.Text = testName;
                        propertyGrid.IsColumnPropertyEditorDialog = true;
                        propertyGrid.SubmitValueOnPropertyGrid();
                        matrixRulePage.WaitUntilSpinnerGone();
                        // EditUnitTest reopens the grid for the second test. Choosing Edit on its
                        // "Test Result Evaluation Rule" editor opens a rule designer for that
                        // rule.
                        propertyGrid = dataSamples.EditUnitTest(testName);
                        SelectElementRegistrationEditor elementRegistrationEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Test Result Evaluation Rule");
                        elementRegistrationEditor.ClickOnEntityAction(EntityAction.Edit);
                        matrixRulePage.WaitUntilSpinnerGone();

                        // The generated rule is found on the server by behaviour type and by the
                        // entity name "{testName} Unit Test Rule". If none matches, FirstOrDefault
                        // returns null and reading ComponentRegistrationId below throws; control
                        // then leaves the try and runs the cleanup.
                        ElementRegistration unitTestElementRegistration = ConfigurationStorageService.Instance
                                                                                           .FindConfigurationsByBehaviour(
                                                                                                    UserContextHolder
                                                                                                        .GetCurrent(),
                                                                                                    typeof(MatrixRuleUnitTestRuleBehavior)
                                                                                                        .FullName)
                                                                                           .FirstOrDefault(s =>
                                                                                                                s
                                                                                                                    .EntityName ==
                                                                                                                $"{testName} Unit Test Rule");
                        RuleDesignerPage unitTestRuleDesignerPage =
                            new RuleDesignerPage(
                                driver, unitTestElementRegistration.ComponentRegistrationId,
                                $"{testName} Unit Test Rule", 1);

                        // Builds an "Is True" condition on "Matrix Rule Run Result", saves it
                        // through the "Save Rule" dialog, waits for the save and closes that
                        // designer. Only then is the matrix rule page model rebuilt, because the
                        // previous page object belonged to the closed designer.
                        unitTestRuleDesignerPage.BuildCondition(conditionType: "Is True", inputs: new[] { "Matrix Rule Run Result" });
                        unitTestRuleDesignerPage.Header.Save();
                        new ElementRegistrationDialog(unitTestRuleDesignerPage, "Save Rule").Save();
                        unitTestRuleDesignerPage.Header.WaitForSaving();
                        unitTestRuleDesignerPage.Header.ClickOnCloseIcon();
                        matrixRulePage = new MatrixRulePage(driver, 0);
                        matrixRulePage.WaitUntilSpinnerGone();

                        // The "Edit Unit Test" grid opened earlier is still on screen and is
                        // closed before the header Debug button is used.
                        PropertyGridDialog unitTestPropertyGrid = new PropertyGridDialog(matrixRulePage, "Edit Unit Test");
                        unitTestPropertyGrid.Close();

                        // The test waits for saving after Debug as well as for the spinner before
                        // it reads the debug dialog, so that the new unit test is listed.
                        matrixRulePage.Header.Debug();
                        matrixRulePage.Header.WaitForSaving();
                        matrixRulePage.WaitUntilSpinnerGone();
                        DebugDialog debugDialog = new DebugDialog(matrixRulePage);
                        UnitTestsRunnerPage unitTestsRunnerPage = debugDialog.UnitTestsRunnerPage;
                        FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsUnitTestPresent(testName, true),
                                      "Fail: Unit test does not get added for matrix rule");
                        // After the debug dialog closes, the page model is rebuilt again before
                        // the close icon is used. The "Save Matrix Rule" dialog is confirmed and
                        // the save awaited, as in BasicTest.
                        debugDialog.Close();
                        matrixRulePage = new MatrixRulePage(driver, 0);
                        matrixRulePage.Header.ClickOnCloseIcon();
                        new ElementRegistrationDialog(matrixRulePage, "Save Matrix Rule").Save();
                        matrixRulePage.Header.WaitForSaving();
                        matrixRulePage.WaitUntilDesignerClosed();

                        // From the home page, the test opens the "List" page, switches the report
                        // viewer with the given component id to grid mode, and context-clicks the
                        // row named like MATRIX_RULE_NAME.
                        HomePage home = new HomePage(driver);
                        home.WaitUntilSpinnerGone();
                        home.TopBar.NavigationBar.ClickOnPage("List");
                        home.WaitUntilSpinnerGone();
                        ReportViewerPart reportViewer = home.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                        reportViewer = reportViewer.SetMode(ReportViewMode.Grid);
                        reportViewer.ReportViewer.GridView.ContextClickOnEntity("Matrix Rule Web test");
                        ContextMenu ContextMenu = new ContextMenu(driver);
                        ContextMenu.IsPrimaryAction("Edit Matrix Rule");
                        // On the Unit Test Results page a second report viewer, under its own
                        // component id, must show a row for testName, and its context menu must
                        // offer "Edit Matrix Rule" within five seconds.
                        home.TopBar.NavigationBar.ClickOnPage("Unit Test Results");
                        home.WaitUntilSpinnerGone();
                        reportViewer = home.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e");
                        reportViewer = reportViewer.SetMode(ReportViewMode.Grid);
                        FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(testName, 10),
                                      "Unit test Results page does not get updated after addding new test");

                        reportViewer.ReportViewer.GridView.ContextClickOnEntity(testName);
                        ContextMenu = new ContextMenu(driver);
                        FrameworkUnitTestAssertion.Assert(ContextMenu.HasActionPresent("Edit Matrix Rule", 5),
                                      "Edit MAtrix Rule action is not present on Unit Test for matrix rule");

                        // Before any run, both the result and the state of the new test are
                        // expected to be null.
                        reportViewer.ReportViewer.GridView.AssertUnitTestResult(testName, null);
                        reportViewer.ReportViewer.GridView.AssertUnitTestState(testName, null);
                        // The two action labels are needed twice: once to assert both are present
                        // in the folder action bar's secondary category, and once to click the
                        // single-folder one.
                        string singleFolder = "Run For Current Folder";
                        string multipleFolder = @"Run For Current Folder & Sub Folders";
                        FolderActionBarPart Folderactionbar = home.GetComponentByID<FolderActionBarPart>("a3bebb40-6129-476e-a14c-616cffa37de6");
                        FrameworkUnitTestAssertion.Assert(
                            Folderactionbar.ActionBar.IsActionBarLoadedWithWait(5),
                            $"Action bar part does not loaded on Unit Test Results Page");
                        Folderactionbar.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new[] { singleFolder, multipleFolder }, $"{singleFolder} or {multipleFolder} action does not loaded on Unit Test Results Page", 2);

                        // Running for the current folder only, then waiting for the spinner, must
                        // turn the row's result to Passed and its state to "Current".
                        Folderactionbar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, singleFolder);
                        home.WaitUntilSpinnerGone();
                        reportViewer.ReportViewer.GridView.AssertUnitTestResult(testName, TestResult.Passed);
                        reportViewer.ReportViewer.GridView.AssertUnitTestState(testName, "Current");

                    }
                    finally
                    {
                        // Runs whether the try block finished or threw. It looks the test up by
                        // name under MATRIX_RULE_ID through MatrixRuleDebugService and deletes it
                        // only if found, so a failure before the test was created ends in no
                        // deletion and no error.
                        UnitTest unittest = MatrixRuleDebugService.Instance.GetUnitTests(UserContextHolder.GetCurrent(), MATRIX_RULE_ID).FirstOrDefault(s=>s.EntityName == testName);


                        if (unittest != null)
                            MatrixRuleDebugService.Instance.DeleteUnitTest(UserContextHolder.GetCurrent(), unittest.Id);
                    }
                });
        }

        /// <summary>
        /// With the default sample set picked, the sync message must appear. ResolveAll on the sync
        /// result then brings in the three inputs the prompt is checked for. An input added
        /// afterwards must also show up as a required field in the sample data report, and removing
        /// it must clear the report's required-field validation.
        /// </summary>
        [Test]
        public void SampleSetDataAreSynced_Policy_AllDataMatch()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                MatrixRulePage matrixRulePage =
                    new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                // The assertText "Account Report" is the text the picker is checked against after
                // picking the default sample set.
                matrixRulePage.PickDefaultSampleSet(assertText: "Account Report");
                matrixRulePage.CheckSyncInputDataMessage(showMessage: true, timeoutInSeconds: 3);
                matrixRulePage.SyncWithSampleData().ResolveAll();
                matrixRulePage.CheckPromptShowsInputs(new[] { "Email Address", "Created By", "Account Id" });

                DataDesignerPage dataDesignerPage = matrixRulePage.OpenInputDataDesigner(true);
                dataDesignerPage.ListView.AddRow(text: "test", show: false, require: false);
                // Once "test" is added and saved, the prompt must list four inputs and the sync
                // message must stay hidden, which means the added input did not leave the rule out
                // of sync.
                dataDesignerPage.SaveAndClose();
                matrixRulePage.CheckPromptShowsInputs(new[] { "Email Address", "Created By", "Account Id", "test" });
                matrixRulePage.CheckSyncInputDataMessage(showMessage: false, timeoutInSeconds: 2);
                ReportDesigner designerPage = matrixRulePage.EditDefaultSampleSet();

                FrameworkUnitTestAssertion.Assert(designerPage.HasRequiredFields("test"), "Newly added inputs are not displayed in 'Sample Data Report'");
                designerPage.CloseDesigner(false);
                
                // The report designer is closed with false before the input data designer is
                // reopened to remove "test". The final check on the report opened afterwards
                // expects no required-field message.
                dataDesignerPage = matrixRulePage.OpenInputDataDesigner(true);
                dataDesignerPage.ListView.RemoveRow(name: "test");
                dataDesignerPage.SaveAndClose();
                designerPage = matrixRulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(!designerPage.IsRequiredFieldValidationMessageDisplayed(), "Required fields validation is not getting removed");
            });
        }

        /// <summary>
        /// Same steps as the All Data Match test, except that the policy is switched to "Input Data
        /// Required" instead of syncing. The added input must still reach the report's required
        /// fields. The prompt check here passes the single name "test" instead of the full list.
        /// </summary>
        [Test]
        public void SampleSetDataAreSynced_Policy_InputDataRequired()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                string policyType = "Input Data Required";

                MatrixRulePage matrixRulePage =
                    new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                matrixRulePage.PickDefaultSampleSet(assertText:"Account Report");
                matrixRulePage.CheckSyncInputDataMessage(showMessage: true, timeoutInSeconds: 3);
                // Changing the policy alone must hide the sync message that picking the sample set
                // showed three lines earlier.
                matrixRulePage.SetUpSamplePolicy(policyType);

                matrixRulePage.CheckSyncInputDataMessage(showMessage: false, timeoutInSeconds: 3);
                DataDesignerPage dataDesignerPage =
                    matrixRulePage.OpenInputDataDesigner(useInlineEditor: true);
                dataDesignerPage.ListView.AddRow(text: "test", show: false, require: false);
                dataDesignerPage.SaveAndClose();
                matrixRulePage.CheckPromptShowsInputs("test");
                matrixRulePage.CheckSyncInputDataMessage(showMessage: false, timeoutInSeconds: 2);
                ReportDesigner designerPage = matrixRulePage.EditDefaultSampleSet();

                FrameworkUnitTestAssertion.Assert(designerPage.HasRequiredFields("test"), "Newly added inputs are not displayed in 'Sample Data Report'");
                designerPage.CloseDesigner(false);

                dataDesignerPage = matrixRulePage.OpenInputDataDesigner(true);
                dataDesignerPage.ListView.RemoveRow(name: "test");
                dataDesignerPage.SaveAndClose();
                designerPage = matrixRulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(!designerPage.IsRequiredFieldValidationMessageDisplayed(), "Required fields validation is not getting removed");
            });
        }

        /// <summary>
        /// Same steps again with policy "None". Here the report must show no required-field message
        /// even after "test" is added, which is the opposite of the two tests above, and must still
        /// show none after "test" is removed.
        /// </summary>
        [Test]
        public void SampleSetDataAreNotSynced_Policy_None()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                string policyType = "None";

                MatrixRulePage matrixRulePage =
                    new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                matrixRulePage.PickDefaultSampleSet(assertText:"Account Report");
                matrixRulePage.CheckSyncInputDataMessage(showMessage: true, timeoutInSeconds: 3);
                matrixRulePage.SetUpSamplePolicy(policyType);

                matrixRulePage.CheckSyncInputDataMessage(showMessage: false, timeoutInSeconds: 3);
                DataDesignerPage dataDesignerPage =
                    matrixRulePage.OpenInputDataDesigner(useInlineEditor: true);
                dataDesignerPage.ListView.AddRow(text: "test", show: false, require: false);
                dataDesignerPage.SaveAndClose();
                matrixRulePage.CheckPromptShowsInputs("test");
                matrixRulePage.CheckSyncInputDataMessage(showMessage: false, timeoutInSeconds: 2);

                ReportDesigner designerPage = matrixRulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(
                    !designerPage.IsRequiredFieldValidationMessageDisplayed(),
                    "Required field validation is displayed in sample report even if sync policy set as None");
                designerPage.CloseDesigner(false);
                
                dataDesignerPage = matrixRulePage.OpenInputDataDesigner(true);
                dataDesignerPage.ListView.RemoveRow(name: "test");
                dataDesignerPage.SaveAndClose();
                designerPage = matrixRulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(!designerPage.IsRequiredFieldValidationMessageDisplayed(), "Required fields validation is not getting removed");
            });
        }

        /// <summary>
        /// Under "Input Data Equal to Sample Data" the edit-input button must be hidden. The test
        /// then maps intersection 0's DATA value to "select from flow" and expects the picker to
        /// offer the three sample-set fields.
        /// </summary>
        [Test]
        public void RuleInputsAreSyncedWithSampleSet_Policy_Force()
        {
            WebTestRunner.RunTest(
            (driver) =>
            {
                string policyType = "Input Data Equal to Sample Data";

                MatrixRulePage matrixRulePage =
                    new MatrixRulePage(driver, MATRIX_RULE_ID, MATRIX_RULE_NAME);
                matrixRulePage.PickDefaultSampleSet(assertText: "Account Report");
                matrixRulePage.CheckSyncInputDataMessage(showMessage: true, timeoutInSeconds: 3);
                matrixRulePage.SetUpSamplePolicy(policyType);

                matrixRulePage.CheckSyncInputDataMessage(showMessage: false, timeoutInSeconds: 3);
                matrixRulePage.CheckEditInputButtonIsHidden();
                // A String output type is set before editing intersection 0, so the intersection's
                // property grid has a DATA editor whose mapping type can be chosen.
                matrixRulePage.SetUpOutputType("String");

                PropertyGridDialog propertyGridDialog = matrixRulePage.EditIntersection(0);
                MappingTypeSelectorEditor mapTypeSelectorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("DATA");
                mapTypeSelectorEditor.SelectMappingType(MappingType.SelectFromFlow);
                // The picker is opened under the title "DATA", the same label used to find the
                // mapping editor. EnsureHasProperties checks for the same three names the All Data
                // Match test gets after ResolveAll.
                var dataSamplePicker = new PickDataForInputDialog(matrixRulePage, "DATA");
                dataSamplePicker.EnsureHasProperties(requiredProperties: new[] { "Email Address", "Created By", "Account Id" });
            });
        }
    }
}
