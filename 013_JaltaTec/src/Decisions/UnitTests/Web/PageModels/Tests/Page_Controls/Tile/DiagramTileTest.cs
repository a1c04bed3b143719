using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data;
using Decisions.UnitTests.Web.PageModels.PageControls.Tiles;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Drawing;
using static Decisions.UnitTests.Web.PageModels.PageControls.Tiles.DiagramTileControl;

namespace Decisions.UnitTests.Web.PageModels.Tests.Page_Controls.Tile
{
    /// <summary>
    /// The category attribute places these tests under the Page Controls / Page Tiles Controls
    /// group in the framework's test listing.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Tiles Controls")]
    [TestFixture]
    class DiagramTileTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // Each test runs inside WebTestRunner.RunTest, which supplies the driver. All browser
            // work must stay inside the lambda.
            WebTestRunner.RunTest(driver =>
            {
                //Arrange: Initializing page instance
                var page = new HomePage(driver, "fa821d52-009e-11eb-9592-1c1b0d5450bd", "DiagramTileBasicTest");
                // Wait for the portal spinner before looking up parts, so that lookups do not run
                // against a half-rendered page.
                page.WaitForPortalSpinner();
                var Basicdiagramtile1 = page.GetComponentByID<DiagramTilePart>("b7568111-35ca-4817-bfc5-2d2d21110cd4");
                var Basicdiagramtile2 = page.GetComponentByID<DiagramTilePart>("1a358f82-6231-4a0e-9790-add2735312b2");
                var Basicdiagramtile3 = page.GetComponentByID<DiagramTilePart>("2e3ebb12-c6c0-4ae6-bd69-8279adb3c5ae");
                var Basicdiagramtile4 = page.GetComponentByID<DiagramTilePart>("dc972199-571d-4a63-a4be-88ac41628bff");
                var Basicdiagramtile5 = page.GetComponentByID<DiagramTilePart>("ca4f3c38-7988-4929-9c4b-ba5840fc598c");

                //Assert: Diagram tile parts are loaded
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile1.IsLoaded, $"Fail: Diagram Tile part with Title is not loaded");
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile2.IsLoaded, $"Fail: Diagram Tile part with No Title is not loaded");
                // A disabled tile is still expected to load; only its enabled state differs.
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile4.IsLoaded, $"Fail: Disabled Diagram Tile part is not loaded");

                //Assert: Diagram tile parts are Enabled
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile1.IsEnable, $"Fail: Diagram Tile part with Title is not Enabled");
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile2.IsEnable, $"Fail: Diagram Tile part with No Title is not Enabled");
                FrameworkUnitTestAssertion.Assert(!Basicdiagramtile4.IsEnable, $"Fail: Diagram Tile part expected to be disabled");
                // A hidden tile still reports enabled. Hidden and disabled are separate settings.
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile5.IsEnable, $"Fail: Hidden Diagram Tile part with is not Enabled");

                //Assert: Diagram tile parts are visible
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile1.IsVisible, $"Fail: Diagram Tile part with Title is not Visible");
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile2.IsVisible, $"Fail: Diagram Tile part with No Title is not Visible");
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile4.IsVisible, $"Fail: Disabled Diagram Tile part expected to be Visible");
                FrameworkUnitTestAssertion.Assert(!Basicdiagramtile5.IsVisible, $"Fail: Diagram Tile part expected to be hidden");

                //Assert: Diagram tile parts types are matched
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile1.IsPartTypeMatching("BaseContent"), $"Fail: Part type is not matched with Expected Part type on Diagram Tile part. ");
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile3.IsPartTypeMatching("Container"), $"Fail: Part type is not matched with Expected Part type on Diagram Tile part. ");
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile2.IsPartTypeMatching("Child"), $"Fail: Part type is not matched with Expected Part type on Diagram Tile part.");
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile4.IsPartTypeMatching("Chromeless"), $"Fail: Part type is not matched with Expected Part type on Diagram Tile part.");

                //Assert: TitleBar is hidden when configure TitleBar=false and visible when configure TitleBar=true
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile2.Header.IsTitleBarHidden, $"Fail: TitleBar expected to be hidden.");
                FrameworkUnitTestAssertion.Assert(!Basicdiagramtile1.Header.IsTitleBarHidden, $"Fail: TitleBar expected to be visible.");

                //Assert: TitleBar is small when configure small and Large when configure large.
                Basicdiagramtile3.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                Basicdiagramtile1.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                //ToolTip message matching.
                FrameworkUnitTestAssertion.Assert(Basicdiagramtile2.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{Basicdiagramtile2.HelpMessage}'");
            });
        }

        [Test]
        public void AdvancedTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Arrange: Initializing page instance
                var page = new HomePage(driver, "fa821d52-009e-11eb-9592-1c1b0d5450bd", "DiagramTileBasicTest");
                page.WaitForPortalSpinner();
                //Test Case 1
                var clientSetTheme1 = page.GetComponentByID<DiagramTilePart>("b7568111-35ca-4817-bfc5-2d2d21110cd4");
                //Test Case 2
                var EditorSetTheme1 = page.GetComponentByID<DiagramTilePart>("1a358f82-6231-4a0e-9790-add2735312b2");
                //Test Case 3
                var EditorSetTheme2 = page.GetComponentByID<DiagramTilePart>("2e3ebb12-c6c0-4ae6-bd69-8279adb3c5ae");
                //Test Case 4
                var EditorSetTheme3 = page.GetComponentByID<DiagramTilePart>("dc972199-571d-4a63-a4be-88ac41628bff");
                //Test Case 5
                var EditorSetTheme4 = page.GetComponentByID<DiagramTilePart>("fccafbde-62a5-48ca-8349-2fb43d5c57ba");

                //Asserting background colors of diagram tile parts, which are are set with Client setting
                clientSetTheme1.Tile.AssertTileBackgroundColor("rgba(0, 176, 240, 1)");
                // Alpha 0 means this tile is expected to render a fully transparent background.
                EditorSetTheme1.Tile.AssertTileBackgroundColor("rgba(255, 255, 255, 0)");
                EditorSetTheme4.Tile.AssertTileBackgroundColor("rgba(199, 162, 227, 1)");

                //Asserting nodes count for different diagram tile parts
                EditorSetTheme4.Tile.AssertNodesCount(3);
                EditorSetTheme4.Tile.AssertLinksCount(0);
                clientSetTheme1.Tile.AssertNodesCount(2);
                EditorSetTheme1.Tile.AssertNodesCount(3);
                EditorSetTheme1.Tile.AssertLinksCount(2);

                //Asserting Tile margins for different diagram tile parts
                EditorSetTheme4.Tile.AssertTileMargins("Margin(20,20,20,20)");
                EditorSetTheme1.Tile.AssertTileMargins("Margin(10,10,10,10)");
                clientSetTheme1.Tile.AssertTileMargins("Margin(0,0,0,0)");
            });
        }

        [Test]
        public void ShapeSettingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Arrange: Initializing page instance
                var page = new HomePage(driver, "fa821d52-009e-11eb-9592-1c1b0d5450bd", "ShapeTestPage");
                page.WaitForPortalSpinner();
                var ShapeDiagramTile = page.GetComponentByID<DiagramTilePart>("c1425f88-a889-46e8-aa0b-d5579b24ba16");

                //Assert horizental bar chart properties
                ShapeDiagramTile.Tile.InitializeShapeToTest("5cc95211-87c0-4fe4-9ba4-c421ef8c4a14");
                // Some colours are expected as hex and others as rgb() text, depending on how each
                // shape type renders. Keep the format each one uses.
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepBorder("#33B5E5", 5);
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeBackgroundColor("#F5FCFF");
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeDimensions(new Size(250, 75));
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepType("HorizontalBarChartStep");

                //Assert Textblock shape properties
                ShapeDiagramTile.Tile.InitializeShapeToTest("cff5fa1e-fa44-431c-a58f-e23db763e3e7");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepBorder("rgb(255, 192, 0)", 1);
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeBackgroundColor("rgb(255, 255, 204)");
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeDimensions(new Size(90, 115));
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepType("ShapeStep");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepNameOrLabel("Page");

                //Assert Image shape properties
                ShapeDiagramTile.Tile.InitializeShapeToTest("8d953623-5e15-40bf-b35e-82a9427b5862");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepBorder("rgb(0, 176, 240)", 8);
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeBackgroundColor("rgb(201, 241, 255)");
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeDimensions(new Size(110, 110));
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepType("ShapeStep");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepNameOrLabel("Rule");
                // A null second argument leaves the font colour out of the check for this shape.
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeFont("italic small-caps bold 13px sans-serif", null);

                //Assert start shape properties
                ShapeDiagramTile.Tile.InitializeShapeToTest("1ef13975-22ab-45c7-97f3-7ce87c6dba83");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepBorder("#007A00", 1);
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeBackgroundColor("#00CC00");
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeDimensions(new Size(34, 63));
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepType("DiagramTileStartStep");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepNameOrLabel("Start");


                //Asserting metrics shape properties
                //a) metric1-max
                ShapeDiagramTile.Tile.InitializeShapeToTest("570e433c-10d6-4e45-994c-77f1c2b4f7dc");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepBorder("rgb(144, 0, 0)", 5);
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeBackgroundColor("rgb(255, 64, 64)");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepType("BusinessMetricValueDisplay");
                // For this metric shape both the font and the font colour are checked.
                ShapeDiagramTile.Tile.ShapeToTest.AssertShapeFont("small-caps bold 15px Times New Roman", "rgb(255, 255, 255)");
                ShapeDiagramTile.Tile.ShapeToTest.AssertStepNameOrLabel("Main Step");
            });
        }


        [Test]
        public void AutoRefreshOnDifferentChangeEvents()
        {
            // Every flow started here mutates shared server data, so the finally block must always
            // run the removal flow and delete the folder, or later runs start from the wrong
            // counts.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                try
                {
                    // The first run, with "Add Single" true, seeds one request, which is why every
                    // tile must first show Requested 1 and Released 0.
                    string importRequestProcessStep = "f7b86373-079e-11eb-95b0-1c1b0d5450bd";
                    // This runs synchronously, so the data exists before the page loads and the
                    // first assertions need no refresh wait.
                    FlowEngine.StartSyncFlow(importRequestProcessStep, new DataPair("Add Single", true));

                    var deploymentTestPage = new HomePage(driver, "e6d9fc38-0713-11eb-95ae-1c1b0d5450bd", "DiagramTileRefreshTest");

                    deploymentTestPage.WaitForPortalSpinner();
                    var diagramTile = deploymentTestPage.GetComponentByID<DiagramTilePart>("7c93d396-4b2e-47b8-b803-37e2c6995581");
                    var diagramTile2 = deploymentTestPage.GetComponentByID<DiagramTilePart>("84b150ff-1308-4ec8-8f8b-efd70cfc6916");
                    var diagramTile3 = deploymentTestPage.GetComponentByID<DiagramTilePart>("3ba18f6a-6632-4b63-8e56-4aa8faeb8e92");
                    var diagramTile4 = deploymentTestPage.GetComponentByID<DiagramTilePart>("f1c04b9b-1691-488c-83dc-e3e374147eba");
                    var diagramTile5 = deploymentTestPage.GetComponentByID<DiagramTilePart>("5a9c7efa-c1e8-4bc8-b0a5-1ab5ea900ccd");

                    // This baseline stays the expectation for tiles 4 and 5 until their own
                    // trigger flows run. A change here must be matched in every "Not Updated"
                    // assertion below.
                    var expectedChartData = new DataPair[]
                    {
                        new DataPair("Requested", 1),
                        new DataPair("Released", 0)
                    };

                    // The same chart ID is read on all five tiles, so each tile's diagram must
                    // contain a chart shape with this ID.
                    string chartID = "7380a565-3ec0-4de0-a930-90ac234ac97a";

                    // Assert updated data on all Diagram tiles
                    diagramTile.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile2.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile3.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile4.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile5.Tile.AssertChartSegmentsData(chartID, expectedChartData);

                    // Act
                    FlowEngine.StartSyncFlow(importRequestProcessStep, new DataPair("Add Single", false));
                    // Assert updated data on all Diagram tiles

                    var expectedChartData2 = new DataPair[]
                    {
                        new DataPair("Requested", 5),
                        new DataPair("Released", 0)
                    };

                    // Only the first tile's spinner is awaited. Tiles 2 and 3 are assumed to
                    // refresh in the same cycle, so their assertions may race if they refresh on
                    // their own.
                    diagramTile.WaitUntilSpinnerGone();
                    diagramTile.Tile.AssertChartSegmentsData(chartID, expectedChartData2);
                    diagramTile2.Tile.AssertChartSegmentsData(chartID, expectedChartData2);
                    diagramTile3.Tile.AssertChartSegmentsData(chartID, expectedChartData2);
                    // Not Updated
                    diagramTile4.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile5.Tile.AssertChartSegmentsData(chartID, expectedChartData);

                    // This flow takes step inputs: the feature names to update and whether to send
                    // an event.
                    string importRequestProcessStepWStepInput = "2dc35497-079f-11eb-95b0-1c1b0d5450bd";
                    var featureUpdatedKey = new DataPair("Feature Name", new string[] { "Feature X", "Feature A" });
                    var eventSendKey = new DataPair("Send Event", true);
                    // Two features move from Requested to Released, giving Requested 3 and
                    // Released 2 from the previous 5 and 0.
                    FlowEngine.StartSyncFlow(importRequestProcessStepWStepInput, featureUpdatedKey, eventSendKey);
                    // Assert updated data on all Diagram tiles
                    var expectedChartData3 = new DataPair[]
                    {
                        new DataPair("Requested", 3),
                        new DataPair("Released", 2)
                    };
                    diagramTile.WaitUntilSpinnerGone();
                    diagramTile.Tile.AssertChartSegmentsData(chartID, expectedChartData3);
                    diagramTile2.Tile.AssertChartSegmentsData(chartID, expectedChartData3);
                    diagramTile3.Tile.AssertChartSegmentsData(chartID, expectedChartData3);
                    // Not Updated
                    diagramTile4.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile5.Tile.AssertChartSegmentsData(chartID, expectedChartData);

                    // Two more features move, giving 1 and 4. Because "Send Event" is false, only
                    // tile 3 is expected to pick this up.
                    featureUpdatedKey = new DataPair("Feature Name", new string[] { "Feature Z", "Feature G" });
                    eventSendKey = new DataPair("Send Event", false);
                    FlowEngine.StartSyncFlow(importRequestProcessStepWStepInput, featureUpdatedKey, eventSendKey);
                    // Assert updated data on all Diagram tiles
                    var expectedChartData4 = new DataPair[]
                    {
                        new DataPair("Requested", 1),
                        new DataPair("Released", 4)
                    };

                    // The wait is on tile 3 because it is the only tile expected to change after
                    // this flow.
                    diagramTile3.WaitUntilSpinnerGone();
                    // Tiles 1 and 2 stay on the third data set even though the server data has
                    // moved on. This shows they refresh only on the event and not on every data
                    // change.
                    diagramTile.Tile.AssertChartSegmentsData(chartID, expectedChartData3);
                    diagramTile2.Tile.AssertChartSegmentsData(chartID, expectedChartData3);
                    diagramTile3.Tile.AssertChartSegmentsData(chartID, expectedChartData4);
                    // Not Updated
                    diagramTile4.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile5.Tile.AssertChartSegmentsData(chartID, expectedChartData);

                    // This flow ID is the same one the finally block runs with "Add Or Delete"
                    // false to undo it, so the two must stay paired.
                    string importRequestProcessStep3 = "42174bef-d57b-11ea-9515-1c1b0d5450bd";
                    // This add raises Requested from 1 to 5 while Released stays 4. Only tiles 2
                    // and 4 are expected to follow.
                    FlowEngine.StartSyncFlow(importRequestProcessStep3, new DataPair("Add Or Delete", true));
                    // Assert updated data on all Diagram tiles
                    var expectedChartData5 = new DataPair[]
                    {
                        new DataPair("Requested", 5),
                        new DataPair("Released", 4)
                    };

                    // Tile 2 is awaited because it is one of the two tiles this change should
                    // refresh.
                    diagramTile2.WaitUntilSpinnerGone();
                    diagramTile.Tile.AssertChartSegmentsData(chartID, expectedChartData3);
                    diagramTile3.Tile.AssertChartSegmentsData(chartID, expectedChartData4);
                    diagramTile5.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile2.Tile.AssertChartSegmentsData(chartID, expectedChartData5);
                    // Tile 4 jumps from the baseline straight to the fifth set because it skipped
                    // every earlier refresh.
                    diagramTile4.Tile.AssertChartSegmentsData(chartID, expectedChartData5);

                    // This time a single feature name is passed, not an array.
                    var featureUpdatedKey2 = new DataPair("Feature Name", "Feature L");
                    string importRequestProcessStep4 = "c388cfb8-d57a-11ea-9515-1c1b0d5450bd";
                    // One feature moves from Requested to Released: 5,4 becomes 4,5. Only tiles 2
                    // and 4 refresh.
                    FlowEngine.StartSyncFlow(importRequestProcessStep4, featureUpdatedKey2, new DataPair("Send Event", true));
                    // Assert updated data on all Diagram tiles
                    var expectedChartData6 = new DataPair[]
                    {
                        new DataPair("Requested", 4),
                        new DataPair("Released", 5)
                    };

                    diagramTile2.WaitUntilSpinnerGone();
                    diagramTile2.Tile.AssertChartSegmentsData(chartID, expectedChartData6);
                    diagramTile4.Tile.AssertChartSegmentsData(chartID, expectedChartData6);
                    // Tile 5 has held the baseline through every flow, so it must not refresh on
                    // any of these events.
                    diagramTile5.Tile.AssertChartSegmentsData(chartID, expectedChartData);
                    diagramTile.Tile.AssertChartSegmentsData(chartID, expectedChartData3);
                    diagramTile3.Tile.AssertChartSegmentsData(chartID, expectedChartData4);
                }
                finally
                {
                    // Data Cleanup
                    ORM<Folder> deleteFolder = new ORM<Folder>();
                    // The folder ID must match where the seeding flows put their data, or cleanup
                    // silently deletes nothing.
                    deleteFolder.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "79ee7c2e-cd84-11ea-9513-1c1b0d5450bd"));
                    string importRequestProcessStep = "42174bef-d57b-11ea-9515-1c1b0d5450bd";
                    // This runs after the folder delete, so the removal flow works on what is
                    // left.
                    FlowEngine.StartSyncFlow(importRequestProcessStep, new DataPair("Add Or Delete", false));
                }
            });
        }



        /// <summary>
        /// Most of the functionality in this test is already covered under DateRangeFilter Unit tests.
        /// Unable to write automation tests for this based on StepInput because test data is dynamic. 
        /// Also it also suffers with server timezone settings.
        /// </summary>
        public void TileRespectsDateRange()
        {
            // Without a [Test] attribute this method is never run by NUnit, for the reasons in its
            // summary.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                var keyLabelsPage = new HomePage(driver, "84688f58-0862-11eb-95b4-1c1b0d5450bd", "RespectDateRangeTest");
                keyLabelsPage.WaitForPortalSpinner();
                string updateOpsMetric = "cdd63cb8-2442-449e-947b-52f4a80e5ef2";
                string requestPriceExceedMetric = "efdf92a2-4b0d-4513-a406-55c049bed10b";

                // Act
                var dailyDataTile = keyLabelsPage.GetComponentByID<DiagramTilePart>("da9ca854-c1c0-4079-ad0d-2953a687624e");
                dailyDataTile.WaitUntilSpinnerGone();
                // The expected values come from the current date, so results depend on the clock
                // and timezone of the machine running the test.
                var todayDate = DateTime.Today.ToShortDateString();
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, DateRangeHelper.ThisWeek.from.ToShortDateString());
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, DateRangeHelper.ThisWeek.from.ToShortDateString());

                // Dashboard action hasNonPermanentFindParameters="true"
                // Arrange
                //Need to reload or select new date range which will be reloaded
                var dateRangeFilterPart = keyLabelsPage.GetComponentByID<DateRangeFilterPart>("aea01f5a-df71-4f04-a853-a95e1ce91aa8");
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.Custom);
                dailyDataTile.Tile.WaitUntilSpinnerGone();
                // Assert
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, todayDate);
                dailyDataTile.Tile.AssertLabelAnnotationText(requestPriceExceedMetric, todayDate);

                //DateRangeFilter hasNonPermanentFindParameters="true"
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastWeek);
                dailyDataTile.Tile.WaitUntilSpinnerGone();
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, DateRangeHelper.LastWeek.from.ToShortDateString());
                dailyDataTile.Tile.AssertLabelAnnotationText(requestPriceExceedMetric, DateRangeHelper.LastWeek.to.ToShortDateString());

                //DateRangeFilter hasNonPermanentFindParameters="true"
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisMonth);
                dailyDataTile.Tile.WaitUntilSpinnerGone();
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, DateRangeHelper.ThisMonth.from.ToShortDateString());
                dailyDataTile.Tile.AssertLabelAnnotationText(requestPriceExceedMetric, DateRangeHelper.ThisMonth.to.ToShortDateString());

                //DateRangeFilter hasNonPermanentFindParameters="true"
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastMonth);
                dailyDataTile.Tile.WaitUntilSpinnerGone();
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, DateRangeHelper.LastMonth.from.ToShortDateString());
                dailyDataTile.Tile.AssertLabelAnnotationText(requestPriceExceedMetric, DateRangeHelper.LastMonth.to.ToShortDateString());

                //DateRangeFilter hasNonPermanentFindParameters="true"
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisQuarter);
                // For quarter and unknown ranges the exact dates are not asserted, only that both
                // fall in the current quarter.
                dailyDataTile.WaitUntilSpinnerGone();
                var dateRange = DateRangeHelper.StringToDateTime(new string[] { dailyDataTile.Tile.GetLabelAnnotationText(updateOpsMetric), dailyDataTile.Tile.GetLabelAnnotationText(requestPriceExceedMetric) });
                DateRangeHelper.AssertDatesInThisQuarter(dateRange);

                //DateRangeFilter hasNonPermanentFindParameters="true"
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.Unknown);
                dailyDataTile.WaitUntilSpinnerGone();
                dateRange = DateRangeHelper.StringToDateTime(new string[] { dailyDataTile.Tile.GetLabelAnnotationText(updateOpsMetric), dailyDataTile.Tile.GetLabelAnnotationText(requestPriceExceedMetric) });
                DateRangeHelper.AssertDatesInThisQuarter(dateRange);

                //DateRangeFilter hasNonPermanentFindParameters="true"
                dateRangeFilterPart.DateRangeControl.SelectCustomDateRange(DateRangeHelper.Tomorrow, DateRangeHelper.Tomorrow.AddDays(15));
                dailyDataTile.WaitUntilSpinnerGone();
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, DateRangeHelper.Tomorrow.ToShortDateString());
                dailyDataTile.Tile.AssertLabelAnnotationText(requestPriceExceedMetric, DateRangeHelper.Tomorrow.AddDays(15).ToShortDateString());

                //DateRangeFilterTest.SelectFilterOption will Open and filter date range
                DateRangeFilterPartTest.SelectFilterOption(keyLabelsPage, DateRangeTypes.ThisYear, "This Year");
                dailyDataTile.WaitUntilSpinnerGone();
                dateRange = DateRangeHelper.StringToDateTime(new string[] { dailyDataTile.Tile.GetLabelAnnotationText(updateOpsMetric), dailyDataTile.Tile.GetLabelAnnotationText(requestPriceExceedMetric) });
                DateRangeHelper.AssertDatesInThisYear(dateRange);

                //DateRangeFilterTest.SelectFilterOption will Open and filter date range
                DateRangeFilterPartTest.SelectFilterOption(keyLabelsPage, DateRangeTypes.LastYear, "Last Year");
                dailyDataTile.WaitUntilSpinnerGone();
                dateRange = DateRangeHelper.StringToDateTime(new string[] { dailyDataTile.Tile.GetLabelAnnotationText(updateOpsMetric), dailyDataTile.Tile.GetLabelAnnotationText(requestPriceExceedMetric) });
                DateRangeHelper.AssertDatesInLastYear(dateRange);

                // Action: hasNonPermanentFindParameters="false", so action will not update the data from -5 to +15
                DateTime from = DateTime.Today.AddDays(-5);
                DateTime to = DateTime.Now.AddDays(5);
                keyLabelsPage.TopBar.NavigationBar.DateRangeFilter.OpenLayer();
                keyLabelsPage.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.SelectCustomDateRange(from, to);
                keyLabelsPage.TopBar.NavigationBar.DateRangeFilter.Apply();
                dailyDataTile.WaitUntilSpinnerGone();
                dailyDataTile.Tile.AssertLabelAnnotationText(updateOpsMetric, from.ToShortDateString());
                dailyDataTile.Tile.AssertLabelAnnotationText(requestPriceExceedMetric, to.ToShortDateString());
            });
        }

        /// <summary>
        /// Test Case: checking tile actions and selection bus
        /// 1. Initialize the selection on report viewer
        /// 2. Select diagram tile and assert label annotation and shape image
        /// 3. Apply selection to report viewer from tile and assert
        /// 5. Right click on the node and undertake tile actions through context menu
        /// </summary>
        [Test]
        public void SelectionBusAndTileActions()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This node shows the start-step image, which changes with the selected grid row.
                string objectOfNodeID = "97105ec6-c922-4e7e-a104-52683be83d8b";
                string labelAnnotationID = "07bcf8af-eea6-4592-9c92-15e0caf5cbe9";

                //Arrange
                var page = new HomePage(driver, "c2a3be34-0875-11eb-95b4-1c1b0d5450bd", "SelectionBusTest");
                page.WaitForPortalSpinner();

                //Initially, selection updated to index 0
                ReportViewerPart rvp = page.GetComponentByID<ReportViewerPart>("fd591bf3-ca6b-448c-b1a3-bfb9e58b12fe").SetMode(ReportViewMode.Grid);
                rvp.WaitUntilSpinnerGone();
                var dtp = page.GetComponentByID<DiagramTilePart>("b11ce15a-6fdc-4966-a6c3-1072478f674f");
                // Before any click, the tile must reflect the first grid row (index 0).
                dtp.Tile.AssertLabelAnnotationText(labelAnnotationID,rvp.ReportViewer.GridView.GetCellValue("0", "Entity Name"));
                dtp.Tile.AssertShapeImage(objectOfNodeID, ImageInfoType.StepIconStartImage, "flow_async_white_100_100_white.png", "Node image did not matched");
                
                //Click second row and re-assert on tile
                rvp.ReportViewer.GridView.SelectRowByText("SelectionBusTileFlow");
                // Each row selection triggers a tile reload, so wait before asserting the new
                // label and image.
                dtp.Tile.WaitUntilSpinnerGone();
                dtp.Tile.AssertLabelAnnotationText(labelAnnotationID, "SelectionBusTileFlow");
                dtp.Tile.AssertShapeImage(objectOfNodeID, ImageInfoType.StepIconStartImage, "tiles-source_100_100_white.png", "Node image did not matched");

                //Click third row and re-assert on tile
                rvp.ReportViewer.GridView.SelectRowByText("SelectionBusTest");
                dtp.Tile.WaitUntilSpinnerGone();
                dtp.Tile.AssertLabelAnnotationText(labelAnnotationID, "SelectionBusTest");
                dtp.Tile.AssertShapeImage(objectOfNodeID, ImageInfoType.StepIconStartImage, "window_split_hor_100_100_white.png", "Node image did not matched");

                //Act: Select item 'Single Action' on the tile part for the Specific node
                dtp.Tile.ContextClickOnNode(labelAnnotationID);
                ContextMenu contextMenu = new ContextMenu(driver);
                //Assert action present 
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Single Action", 5), $"Fail: 'Single Action' action not present");
                contextMenu.ClickOnAction("Single Action");
                //Asserting Message dialog is displaying without reloading
                NotificationDialog notificationDialog = new NotificationDialog(page);
                FrameworkUnitTestAssertion.Assert(notificationDialog.IsDialogDisplayed(), $"Fail: Message dialog not displayed, after clicking on tile action");
                FrameworkUnitTestAssertion.Assert(notificationDialog.GetTitle() == "Single Action-Message-Center", $"Fail: Notification dialog title did not matched did not matched");
                // Dismiss each dialog before the next right-click so it does not block the context
                // menu.
                notificationDialog.Dismiss();

                //Act: Select item on the tile part for the other Specific node
                dtp.Tile.ContextClickOnNode(objectOfNodeID);
                contextMenu = new ContextMenu(driver);
                //Assert action present 
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Show Info", 5), $"Fail: 'Show Info' action not present");
                //Click on message action
                contextMenu.ClickOnAction("Show Info");
                //Asserting Message dialog is displaying without reloading
                notificationDialog = new NotificationDialog(page);
                FrameworkUnitTestAssertion.Assert(notificationDialog.IsDialogDisplayed(), $"Fail: Message dialog not displayed, after clicking on tile action");
                FrameworkUnitTestAssertion.Assert(notificationDialog.GetTitle() == "Info Message-Center", $"Fail: Notification dialog title did not matched did not matched");
                notificationDialog.Dismiss();

                //Act: Select item on the tile part with subactions
                dtp.Tile.ContextClickOnNode(objectOfNodeID);
                contextMenu = new ContextMenu(driver);
                // Hovering expands the submenu. The sub-actions are asserted before one of them is
                // clicked.
                contextMenu.HoverOnAction("Info Actions");
                //Asserting sub actions is displaying without reloading
                contextMenu.AssertExpectedSubActions(new string[] { "Show Info Dialog", "Show Info Notification" }, "Fail: expected sub-actions not present");
                contextMenu.ClickOnSubAction("Show Info Notification");
                //Assert notification box
                NotificationBox notificationBox = new NotificationBox(page);
                // A sub-action shows a side notification rather than a dialog, so the test waits
                // on the notification box.
                notificationBox.WaitUntillNotificationDisplayed();
                FrameworkUnitTestAssertion.Assert(notificationBox.NotificationText.Contains("Info Message-Side"), $"Fail: Notification box title did not matched did not matched");
            });
        }

        /// <summary>
        /// Test Case:
        /// 1. Reset report viewer data based on dashboard step input 'Check To Add'
        /// 2. Check the rule and assert.
        ///     - If any rule defied is not matched the tile displays the default from the data.
        ///     - Tile assets data/label does not get reset on any mismatch of the rule.
        /// 3. Data Reset 'Check To Add'
        /// </summary>
        [Test]
        public void ConfigurationRulesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                var indexStep = "9c5e86a4-0eb3-11eb-95d7-1c1b0d5450bd";
                // The data reset runs inside the try so that the finally block always removes what
                // was added, even if the add fails partway.
                try
                {
                    //Reset data to Add based on dashboard step input.
                    FlowEngine.StartSyncFlow(indexStep, new DataPair("Check To Add", true));

                    string rpvNodeSelectionID = "4dc1b8f3-97b6-4d2f-8280-f51c101d7ad7";
                    string dtpNodeID = "cc1f4c60-1c3d-4f01-9f77-f9b659ff403e";
                    string dtpStealthIconNodeID = "93b54609-3c15-4f48-aa52-b21eda6a6212";
                    // Colours here have no spaces after commas, unlike the AdvancedTest values, so
                    // they must match the format AssertOverrideBackColor compares.
                    string colorGreen = "rgba(0,176,80,1)";
                    string colorOrange = "rgba(255,128,0,1)";
                    string colorRed = "rgba(255,0,0,1)";

                    var page = new HomePage(driver, "bb68a79e-0c8c-11eb-95c5-1c1b0d5450bd", "ConfigurationRulesTest");
                    page.WaitForPortalSpinner();

                    ReportViewerPart rvp = page.GetComponentByID<ReportViewerPart>("d1b8b47a-8c72-4a67-83b3-9e31300687cc").SetMode(ReportViewMode.Grid);
                    rvp.WaitUntilSpinnerGone();
                    var dtpStealthIconNode = page.GetComponentByID<DiagramTilePart>("f740a33c-a38d-4b38-8c15-1b31d00b02b1");
                    var dtpNode = page.GetComponentByID<DiagramTilePart>("5fe366f2-d736-4b2e-b0dc-b33f7b2b5638");

                    dtpNode.WaitUntilSpinnerGone();
                    // The first load shows the default row. Its value falls in the green band of
                    // the rule.
                    dtpNode.Tile.AssertLabelAnnotationText(dtpNodeID, "$33.6 Millions");
                    dtpNode.Tile.AssertOverrideBackColor(dtpNodeID, colorGreen, "");

                    FrameworkUnitTestAssertion.Assert(!dtpStealthIconNode.Tile.IsNodeHighlighted(rpvNodeSelectionID), $"Is stealth icon(node) is not expected to be highlighted");
                    // The image is read through dtpNode while the node ID belongs to the stealth
                    // icon tile. Both IDs refer to the same diagram source.
                    dtpNode.Tile.AssertShapeImage(dtpStealthIconNodeID, ImageInfoType.ImageGroup, "bomber icon.png", "Dynamic Image: image did not match");
                    dtpStealthIconNode.Tile.AssertNodesCount(2);

                    rvp.ReportViewer.GridView.SelectRowByText("Tu-160");
                    dtpNode.WaitUntilSpinnerGone();
                    dtpNode.Tile.AssertLabelAnnotationText(dtpNodeID, "$98.5 Millions");
                    dtpNode.Tile.AssertOverrideBackColor(dtpNodeID, colorOrange, "");
                    FrameworkUnitTestAssertion.Assert(!dtpStealthIconNode.Tile.IsNodeHighlighted(rpvNodeSelectionID), $"Is stealth icon(node) is not expected to be highlighted");
                    dtpNode.Tile.AssertShapeImage(dtpStealthIconNodeID, ImageInfoType.ImageGroup, "tu160.png", "Image Rule: Image did not match");

                    rvp.ReportViewer.GridView.SelectRowByText("B-2 Spirit");
                    dtpNode.WaitUntilSpinnerGone();
                    dtpNode.Tile.AssertLabelAnnotationText(dtpNodeID, "$150.0 Millions");
                    dtpNode.Tile.AssertOverrideBackColor(dtpNodeID, colorRed, "");
                    // Only some rows highlight the stealth icon node and drop the tile to one
                    // node. The node count returns to 2 for rows that do not match.
                    FrameworkUnitTestAssertion.Assert(dtpStealthIconNode.Tile.IsNodeHighlighted(rpvNodeSelectionID), $"Is stealth icon(node) is expected to be highlighted");
                    dtpNode.Tile.AssertShapeImage(dtpStealthIconNodeID, ImageInfoType.ImageGroup, "B2.png", "Image Rule: Image did not match");
                    dtpStealthIconNode.Tile.AssertNodesCount(1);

                    rvp.ReportViewer.GridView.SelectRowByText("C-295");
                    dtpNode.WaitUntilSpinnerGone();
                    dtpNode.Tile.AssertLabelAnnotationText(dtpNodeID, "$28.0 Millions");
                    dtpNode.Tile.AssertOverrideBackColor(dtpNodeID, colorGreen, "");
                    FrameworkUnitTestAssertion.Assert(!dtpStealthIconNode.Tile.IsNodeHighlighted(rpvNodeSelectionID), $"Is stealth icon(node) is not expected to be highlighted");
                    // No image is checked for C-295, so a mismatched image rule leaves the
                    // previous image, as the summary describes.
                    dtpStealthIconNode.Tile.AssertNodesCount(2);

                    rvp.ReportViewer.GridView.SelectRowByText("F-117 Nighthawk");
                    dtpNode.WaitUntilSpinnerGone();
                    dtpNode.Tile.AssertLabelAnnotationText(dtpNodeID, "$111.2 Millions");
                    dtpNode.Tile.AssertOverrideBackColor(dtpNodeID, colorOrange, "");
                    FrameworkUnitTestAssertion.Assert(dtpStealthIconNode.Tile.IsNodeHighlighted(rpvNodeSelectionID), $"Is stealth icon(node) is expected to be highlighted");
                    // The F-117 row is highlighted but shows the default dynamic image, so
                    // highlighting and image rules are evaluated separately.
                    dtpNode.Tile.AssertShapeImage(dtpStealthIconNodeID, ImageInfoType.ImageGroup, "bomber icon.png", "Dynamic Image: image did not match");
                }
                finally
                {
                    //Reset data to Remove based on dashboard step input.
                    FlowEngine.StartSyncFlow(indexStep, new DataPair("Check To Add", false));
                }
            });
        }
        /// <summary>
        /// Test Case: Verifying different scenarios on FlowDesigner
        /// 1. Customized canvas for diagram tile part
        /// </summary>
        [Test]
        public void MiscellaneousTestScenarios()
        {
            WebTestRunner.RunTest(driver =>
                {
                //Arrange
                    var flowName = "95d4ddd3-1aad-11eb-9607-1c1b0d5450bd";
                    var stepID = "cff5fa1e-fa44-431c-a58f-e23db763e3e7";

                    // The flow designer opens this flow by ID. The shape ID matches the textblock
                    // shape checked in ShapeSettingTest.
                    var flowDesignerPage = new FlowDesignerPage(driver, "fa821d52-009e-11eb-9592-1c1b0d5450bd", flowName);

                    //Act
                    flowDesignerPage.Canvas.SelectStep(stepID);
                    flowDesignerPage.RightSideBar.WaitForLoading();
                    // Reading the Text property confirms that the right step is selected; "Page"
                    // matches the label asserted on the tile.
                    var txtbxProperty = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text"); //To verify the step is selected
                                                                                                                             //Assert
                    FrameworkUnitTestAssertion.Assert(txtbxProperty.MatchTextWithWait("Page"), "Fail: Shape properties not matched");
                });
        }
    }
}
