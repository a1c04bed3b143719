/*
 * Browser-driven NUnit tests for the portal's tiles page part: each test hands a lambda to
 * WebTestRunner.RunTest, opens a portal page through HomePage, waits for its spinners, finds
 * TilesPagePart components by ID and calls BuildTiles with the tile count it expects, then asserts
 * on the part and on individual tiles through TileControls. The order that matters is load, wait,
 * build, assert; after anything that changes the data (a server flow, a click, a filter) the test
 * waits on a spinner again before reading. AutoRefreshOnDifferentChangeEvents changes server data
 * through FlowEngine and undoes it in a finally block. The date-range test drives filter controls
 * and checks the tiles against DateRangeHelper values.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.CoreSteps.Tile;
using Decisions.UnitTests;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Tile
{
    /// <summary>
    /// Puts the fixture in the framework's "Page Controls" / "Page Tiles Controls" category and
    /// marks it as an NUnit fixture. Each test method runs on its own and opens its own page, so
    /// the tests do not depend on each other's browser state.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Tiles Controls")]
    [TestFixture]
    class TilesPagePartTest : BaseUnitTest
    {
        /**
         * This test asserts basic Tiles features like loading, visibility, enabled, style.
         * This test also assert Tiles content which is shared by many features which 
         * are tested indivisually.
         */
        [Test]
        public void BasicVerticleTilesTest()
        {
            // Every page model in this lambda gets the driver that RunTest passes in, so all
            // lookups and clicks run in that one browser session.
            WebTestRunner.RunTest((driver) =>
            {
                // BasicHorizontalTilesTest uses the same first argument and the same component IDs
                // and changes only the second argument, yet expects the opposite tile arrangement.
                // So the second argument decides which page those IDs resolve on.
                HomePage homePage = new HomePage(driver, "d8a717da-d551-11ea-9515-1c1b0d5450bd", "BasicVerticalTilesTest");
                // The portal spinner is waited for first and then waited out. Looking up
                // components before both waits finish could hit parts that are not rendered yet.
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                // BuildTiles returns the part, so it can be chained and assigned. The count is the
                // number of tiles the test expects, and TileControls is then used only at indexes
                // 0 to 2 for a count of 3.
                TilesPagePart part0 = homePage.GetComponentByID<TilesPagePart>("648847be-8713-45f3-b864-7d41b8a4187c").BuildTiles(3); // Header + Separator
                TilesPagePart part1 = homePage.GetComponentByID<TilesPagePart>("61466ee5-bb28-43e4-975f-259895b0d8c1").BuildTiles(3); // NO Header + NO Separator
                TilesPagePart part2 = homePage.GetComponentByID<TilesPagePart>("e6d40848-e745-4b09-8d99-c548640aa4b8").BuildTiles(3); // Header + Custom Separator
                TilesPagePart part3 = homePage.GetComponentByID<TilesPagePart>("c922ea86-cb15-4fc5-b777-625c8ae0500c").BuildTiles(3); // NO Header + NO Separator
                TilesPagePart part4 = homePage.GetComponentByID<TilesPagePart>("17089b36-dc31-46cd-9d63-57bdf6e89697").BuildTiles(3); // NO Header + Separator
                TilesPagePart part5 = homePage.GetComponentByID<TilesPagePart>("fad0c373-291d-4741-9b87-ffee1d254160").BuildTiles(3); // NO Header + Separator
                // part6 is expected to be enabled but hidden (see the enabled and visible checks
                // below), so IsEnable and IsVisible are separate properties and are checked
                // separately.
                TilesPagePart part6 = homePage.GetComponentByID<TilesPagePart>("ae823aed-3305-4401-a084-abca0c93d50b").BuildTiles(3); // NO Header + NO Separator - Not Visible/Enabled

                // Loading is checked on a different tile index for each part (0, 1 and 2), which
                // exercises all three built tile controls across parts 0 to 2.
                FrameworkUnitTestAssertion.Assert(part0.TileControls[0].IsLoaded(), "Fail: Tiles Part not loaded");// It is expected that Tiles should be loaded
                FrameworkUnitTestAssertion.Assert(part1.TileControls[1].IsLoaded(), "Fail: Tiles Part not loaded");
                FrameworkUnitTestAssertion.Assert(part2.TileControls[2].IsLoaded(), "Fail: Tiles Part not loaded");
                // part1 is expected to be disabled while still visible, which is the opposite
                // pairing from part6.
                FrameworkUnitTestAssertion.Assert(part0.IsEnable, "Fail: Tiles Part expected to be enabled");
                FrameworkUnitTestAssertion.Assert(part3.IsEnable, "Fail: Tiles Part expected to be enabled");
                FrameworkUnitTestAssertion.Assert(!part1.IsEnable, "Fail: Tiles Part expected to be disabled");
                FrameworkUnitTestAssertion.Assert(part6.IsEnable, "Fail: Tiles Part expected to be enabled");
                FrameworkUnitTestAssertion.Assert(part0.IsVisible, "Fail: Tiles Part expected to be visible");
                FrameworkUnitTestAssertion.Assert(part3.IsVisible, "Fail: Tiles Part expected to be visible");
                FrameworkUnitTestAssertion.Assert(part1.IsVisible, "Fail: Tiles Part expected to be visible");
                FrameworkUnitTestAssertion.Assert(!part6.IsVisible, "Fail: Tiles Part expected to be hidden");
                // IsHorizontal is false for each part checked here, which is the vertical layout.
                // The horizontal test checks the same IDs for true.
                FrameworkUnitTestAssertion.Assert(!part0.IsHorizontal, "Fail: Tiles Part expected to have Vertical tile arrangement");
                FrameworkUnitTestAssertion.Assert(!part3.IsHorizontal, "Fail: Tiles Part expected to have Vertical tile arrangement");
                FrameworkUnitTestAssertion.Assert(!part1.IsHorizontal, "Fail: Tiles Part expected to have Vertical tile arrangement");
                FrameworkUnitTestAssertion.Assert(!part6.IsHorizontal, "Fail: Tiles Part expected to have Vertical tile arrangement");
                // IsTitleBarHidden lives on the part's Header. part0 expects true and part3
                // expects false, so both states are covered.
                FrameworkUnitTestAssertion.Assert(part0.Header.IsTitleBarHidden, "Fail: TitleBar expected to be hidden.");
                FrameworkUnitTestAssertion.Assert(!part3.Header.IsTitleBarHidden, "Fail: TitleBar expected to be visible.");
                // TitleBarStyle is checked on parts 2 and 3 only, with one Small and one Large.
                part2.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                part3.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                part0.TileControls[0].AssertLineText(0, "This is Constant Data");
                part4.TileControls[0].AssertLineText(1, "admin@portal.example");
                part1.TileControls[0].AssertLineText(2, "User: admin@portal.example");
                part0.TileControls[1].AssertLineText(0, "This is Constant Data");
                part4.TileControls[1].AssertLineText(1, "admin@portal.example");
                part1.TileControls[1].AssertLineText(2, "Account Type: Person");
                // The help message is compared with the shared WebTestConstants.HelpMessage, and
                // both values go into the failure text so a mismatch shows what was rendered.
                FrameworkUnitTestAssertion.Assert(part0.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + part0.HelpMessage + "'");
                // The widht that we are asserting are slighly less than the mentioned value due to given border of 1px at the inner most container of each tile
                int width = 250;
                // AssertTilesSize takes one Size per tile in tile order, so the array length
                // matches the count given to BuildTiles. The width stays at 250 for every part,
                // and only the heights differ.
                part0.AssertTilesSize(new Size[] { new Size(width, 130), new Size(width, 130), new Size(width, 130) });
                // SeparatorWidth is compared as a number: 5 for part0, 0 for the parts without a
                // separator, and 25 for part2's custom separator.
                FrameworkUnitTestAssertion.Assert(part0.SeparatorWidth == 5, $"Fail: Tile Separator width not matching, Expected: 5, Actual: {part0.SeparatorWidth}");
                part1.AssertTilesSize(new Size[] { new Size(width, 117), new Size(width, 117), new Size(width, 117) });
                FrameworkUnitTestAssertion.Assert(part1.SeparatorWidth == 0, $"Fail: Tile Separator width not matching, Expected: 0, Actual: {part1.SeparatorWidth}");
                // part2 is the only vertical part whose middle tile expects a different height
                // (114) from its outer tiles (109).
                part2.AssertTilesSize(new Size[] { new Size(width, 109), new Size(width, 114), new Size(width, 109) });
                FrameworkUnitTestAssertion.Assert(part2.SeparatorWidth == 25, $"Fail: Tile Separator width not matching, Expected: 25, Actual: {part2.SeparatorWidth}");
                part3.AssertTilesSize(new Size[] { new Size(width, 124), new Size(width, 124), new Size(width, 124) });
                FrameworkUnitTestAssertion.Assert(part3.SeparatorWidth == 0, $"Fail: Tile Separator width not matching, Expected: 0, Actual: {part3.SeparatorWidth}");
                part5.AssertTilesSize(new Size[] { new Size(width, 150), new Size(width, 150), new Size(width, 150) });
                FrameworkUnitTestAssertion.Assert(part5.SeparatorWidth == 5, $"Fail: Tile Separator width not matching, Expected: 5, Actual: {part5.SeparatorWidth}");
                // Separator colours are compared as computed rgba strings. part0's alpha of 0
                // means a transparent separator even though its width is 5.
                part0.AssertSeparatorColor("rgba(255, 255, 255, 0)");
                part2.AssertSeparatorColor("rgba(201, 241, 255, 1)");
            });
        }


        /// <summary>
        /// Uses the same first HomePage argument and component IDs as the vertical test, but a
        /// different page name, and expects horizontal arrangement and different sizes.
        /// </summary>
        [Test]
        public void BasicHorizontalTilesTest()
        {
            // Runs in one browser session and, halfway through, moves to a second page for the
            // content-alignment checks.
            WebTestRunner.RunTest((driver) =>
            {
                // The second argument selects the horizontal layout page. The IDs below are the
                // vertical test's IDs again.
                HomePage homePage = new HomePage(driver, "d8a717da-d551-11ea-9515-1c1b0d5450bd", "BasicHorizontalTilesTest");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                // Built with 3 tiles, like the vertical test, so every size array below has three
                // entries.
                TilesPagePart part0 = homePage.GetComponentByID<TilesPagePart>("648847be-8713-45f3-b864-7d41b8a4187c").BuildTiles(3); // Header + Separator + Fixed Tiles Size
                TilesPagePart part1 = homePage.GetComponentByID<TilesPagePart>("61466ee5-bb28-43e4-975f-259895b0d8c1").BuildTiles(3); // NO Header + NO Separator + Fixed Tiles Size
                TilesPagePart part2 = homePage.GetComponentByID<TilesPagePart>("e6d40848-e745-4b09-8d99-c548640aa4b8").BuildTiles(3); // Header + Custom Separator
                TilesPagePart part3 = homePage.GetComponentByID<TilesPagePart>("c922ea86-cb15-4fc5-b777-625c8ae0500c").BuildTiles(3); // NO Header + NO Separator
                // Variable numbers are not shared between the two tests: part5 here uses the ID
                // that is part4 in the vertical test, and part7 uses the ID that is part5 there.
                TilesPagePart part5 = homePage.GetComponentByID<TilesPagePart>("17089b36-dc31-46cd-9d63-57bdf6e89697").BuildTiles(3); // NO Header + Separator
                TilesPagePart part7 = homePage.GetComponentByID<TilesPagePart>("fad0c373-291d-4741-9b87-ffee1d254160").BuildTiles(3); // NO Header + Separator

                FrameworkUnitTestAssertion.Assert(part0.TileControls[0].IsLoaded(), "Fail: Tiles Part not loaded");// It is expected that Tiles should be loaded
                FrameworkUnitTestAssertion.Assert(part1.TileControls[1].IsLoaded(), "Fail: Tiles Part not loaded");
                FrameworkUnitTestAssertion.Assert(part2.TileControls[2].IsLoaded(), "Fail: Tiles Part not loaded");
                // Only arrangement is checked for this page. Enabled and visible states are left
                // to the vertical test.
                FrameworkUnitTestAssertion.Assert(part0.IsHorizontal, "Fail: Tiles Part expected to have Horizontal tile arrangement");
                FrameworkUnitTestAssertion.Assert(part3.IsHorizontal, "Fail: Tiles Part expected to have Horizontal tile arrangement");
                FrameworkUnitTestAssertion.Assert(part1.IsHorizontal, "Fail: Tiles Part expected to have Horizontal tile arrangement");
                FrameworkUnitTestAssertion.Assert(part0.Header.IsTitleBarHidden, "Fail: TitleBar expected to be hidden.");
                FrameworkUnitTestAssertion.Assert(!part3.Header.IsTitleBarHidden, "Fail: TitleBar expected to be visible.");
                part2.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                part3.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                part0.TileControls[0].AssertLineText(0, "This is Constant Data");
                part5.TileControls[0].AssertLineText(1, "admin@portal.example");
                part1.TileControls[0].AssertLineText(2, "User: admin@portal.example");
                part0.TileControls[1].AssertLineText(0, "This is Constant Data");
                part5.TileControls[1].AssertLineText(1, "admin@portal.example");
                part1.TileControls[1].AssertLineText(2, "Account Type: Person");
                FrameworkUnitTestAssertion.Assert(part0.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + part0.HelpMessage + "'");
                // Height is fixed at 120 for most parts and widths vary: 263 for part0, 267 for
                // part1, 296 for part2, and 227/244/227 for part3, where the middle tile is wider.
                // part7 uses 300 with heights of 110/114/110 instead.
                int height = 120;
                part0.AssertTilesSize(new Size[] { new Size(263, height), new Size(263, height), new Size(263, height) });
                FrameworkUnitTestAssertion.Assert(part0.SeparatorWidth == 5, $"Fail: Tile Separator width not matching, Expected: 5, Actual: {part0.SeparatorWidth}");
                part1.AssertTilesSize(new Size[] { new Size(267, height), new Size(267, height), new Size(267, height) });
                FrameworkUnitTestAssertion.Assert(part1.SeparatorWidth == 0, $"Fail: Tile Separator width not matching, Expected: 0, Actual: {part1.SeparatorWidth}");
                // Due to inner border of 1px, the width has a difference of 1 or 2px.
                part2.AssertTilesSize(new Size[] { new Size(296, height), new Size(296, height), new Size(296, height) });
                // The same part2 ID expects a separator width of 5 here but 25 on the vertical
                // page, so separator settings belong to each page's part.
                FrameworkUnitTestAssertion.Assert(part2.SeparatorWidth == 5, $"Fail: Tile Separator width not matching, Expected: 5, Actual: {part2.SeparatorWidth}");
                part3.AssertTilesSize(new Size[] { new Size(227, height), new Size(244, height), new Size(227, height) });
                FrameworkUnitTestAssertion.Assert(part3.SeparatorWidth == 0, $"Fail: Tile Separator width not matching, Expected: 0, Actual: {part3.SeparatorWidth}");
                part7.AssertTilesSize(new Size[] { new Size(300, 110), new Size(300, 114), new Size(300, 110) });
                FrameworkUnitTestAssertion.Assert(part7.SeparatorWidth == 5, $"Fail: Tile Separator width not matching, Expected: 5, Actual: {part7.SeparatorWidth}");
                // part2's separator colour also differs from the vertical page, while part0 stays
                // transparent.
                part0.AssertSeparatorColor("rgba(255, 255, 255, 0)");
                part2.AssertSeparatorColor("rgba(173, 173, 173, 1)");

                // Tile Content Alignment
                homePage = new HomePage(driver, "d8a717da-d551-11ea-9515-1c1b0d5450bd", "TilesContentAlignmentTest");
                // The same driver loads the alignment page. Both waits run again because the page
                // models above belong to the previous page.
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                // part0 is rebuilt on the new page. The old reference pointed at the previous
                // page's DOM and is replaced.
                part0 = homePage.GetComponentByID<TilesPagePart>("648847be-8713-45f3-b864-7d41b8a4187c").BuildTiles(3);
                TilesPagePart part9 = homePage.GetComponentByID<TilesPagePart>("bb692807-5f36-465b-b003-2dfa9f7ae489").BuildTiles(3);
                TilesPagePart part10 = homePage.GetComponentByID<TilesPagePart>("a8d06f2b-e2c4-4d3e-9308-df8700002177").BuildTiles(3);
                // part11 has only two tiles, so only TileControls[0] and [1] are used for it.
                TilesPagePart part11 = homePage.GetComponentByID<TilesPagePart>("62116b95-7564-4b58-b6a3-08a2c846a8db").BuildTiles(2);

                // Tile Content Alignment
                part0.TileControls[0].AssertTileContentAlignment(HorizontalAlignment.Left, VerticalAlignment.Top, 5);
                // Parts 0, 9 and 10 cover the top, middle and bottom rows. Within each part, tiles
                // 0, 1 and 2 are left, right and centre, so all nine combinations are checked.
                part0.TileControls[1].AssertTileContentAlignment(HorizontalAlignment.Right, VerticalAlignment.Top, 5);
                part0.TileControls[2].AssertTileContentAlignment(HorizontalAlignment.Center, VerticalAlignment.Top, 5);
                part9.TileControls[0].AssertTileContentAlignment(HorizontalAlignment.Left, VerticalAlignment.Middle, 5);
                part9.TileControls[1].AssertTileContentAlignment(HorizontalAlignment.Right, VerticalAlignment.Middle, 5);
                part9.TileControls[2].AssertTileContentAlignment(HorizontalAlignment.Center, VerticalAlignment.Middle, 5);
                part10.TileControls[0].AssertTileContentAlignment(HorizontalAlignment.Left, VerticalAlignment.Bottom, 5);
                part10.TileControls[1].AssertTileContentAlignment(HorizontalAlignment.Right, VerticalAlignment.Bottom, 5);
                part10.TileControls[2].AssertTileContentAlignment(HorizontalAlignment.Center, VerticalAlignment.Bottom, 5);
                part11.TileControls[0].AssertLineTextAlignment(0, HorizontalAlignment.Left);
                part11.TileControls[0].AssertLineTextAlignment(1, HorizontalAlignment.Right);
                part11.TileControls[0].AssertLineTextAlignment(2, HorizontalAlignment.Center);
                part11.TileControls[1].AssertLineTextAlignment(0, HorizontalAlignment.Center);
                part11.TileControls[1].AssertLineTextAlignment(1, HorizontalAlignment.Right);
                part11.TileControls[1].AssertLineTextAlignment(2, HorizontalAlignment.Left);
                // Line index 3, the fourth line, is the overflow case. Tile 0 wraps its text and
                // tile 1 cuts it with an ellipsis.
                FrameworkUnitTestAssertion.Assert(part11.TileControls[0].HasTextWraping(3), "Fail: Tile Line expected to have its text wrapped");
                // The second argument of HasTootip is the expected presence: false for the wrapped
                // line, true for the ellipsis line.
                FrameworkUnitTestAssertion.Assert(part11.TileControls[0].HasTootip(3, false), "Fail: Tile Line expected to have no tool-tip as its text is wrapped");
                FrameworkUnitTestAssertion.Assert(part11.TileControls[1].HasEllipsis(3), "Fail: Tile Line expected to have its text overflown with Ellipsis");
                FrameworkUnitTestAssertion.Assert(part11.TileControls[1].HasTootip(3, true), "Fail: Tile Line expected to have no tool-tip as its text is overflown and hidden");
            });
        }

        [Test]
        public void AutoRefreshOnDifferentChangeEvents()
        {
            // All steps are inside try so that the finally block cleans up the server data even
            // when an assertion throws partway.
            WebTestRunner.RunTest((driver) =>
            {
                // The colour strings declared below are computed rgba values; red and yellow, or
                // blue and green, appear as pairs on tiles 0 and 1.
                try
                {
                    // This page holds the five tiles parts below, which differ in the event or
                    // condition that makes them refresh.
                    HomePage homePage = new HomePage(driver, "21abec59-d553-11ea-9515-1c1b0d5450bd", "RefreshOnChange");
                    homePage.WaitForPortalSpinner();
                    homePage.WaitUntilSpinnerGone();
                    // Tile parameters
                    string redTile = "rgba(255, 153, 153, 1)", blueTile = "rgba(93, 212, 255, 1)", tgreenTile = "rgba(121, 255, 182, 1)", yellowTile = "rgba(255, 255, 153, 1)";

                    // List of data parts that are binded to different events
                    TilesPagePart allFeaturesTilesPart = homePage.GetComponentByID<TilesPagePart>("2741d6cd-51e2-40d6-a06c-76b3ae5e74f0").BuildTiles(2); // Binded to Saved Events
                    TilesPagePart featureWithRTETilesPart = homePage.GetComponentByID<TilesPagePart>("1aa7ea2d-a93f-4995-89c8-2f9e426dbdaa").BuildTiles(2); // Binded to Specific Event
                    TilesPagePart featureWithSavedTilesPart = homePage.GetComponentByID<TilesPagePart>("8c773d4a-497e-41d1-8009-d101ca575a67").BuildTiles(2);// Binded to Specific Event
                    TilesPagePart fourthElementTilesPart = homePage.GetComponentByID<TilesPagePart>("1646e7b7-3bed-454e-857b-c879d352e20a").BuildTiles(2);  // Shows data only when fourth element is available
                    // Similar to allFeaturesTilesPart but shows data only when there is atleast one element available in list.
                    TilesPagePart atleastOneElementTilePart = homePage.GetComponentByID<TilesPagePart>("b320dd54-1ece-49e2-b53a-13ae2cc5f385").BuildTiles(2);   
                    // Assert data in list of available Tiles Part
                    allFeaturesTilesPart.TileControls[0].AssertLineText(1, "0");
                    // Before any flow runs, each part shows 0 on both tiles. This is the baseline
                    // that later steps are compared against.
                    allFeaturesTilesPart.TileControls[1].AssertLineText(1, "0");
                    featureWithRTETilesPart.TileControls[0].AssertLineText(1, "0");
                    featureWithRTETilesPart.TileControls[1].AssertLineText(1, "0");
                    featureWithSavedTilesPart.TileControls[0].AssertLineText(1, "0");
                    featureWithSavedTilesPart.TileControls[1].AssertLineText(1, "0");
                    fourthElementTilesPart.TileControls[0].AssertLineText(1, "0");
                    fourthElementTilesPart.TileControls[1].AssertLineText(1, "0");
                    atleastOneElementTilePart.TileControls[0].AssertLineText(1, "0");
                    atleastOneElementTilePart.TileControls[1].AssertLineText(1, "0");
                    // Assert background color of all the list of event specific Tiles Part
                    featureWithRTETilesPart.TileControls[0].AssertBackgroundColor(blueTile);
                    // The starting colours of the event-specific parts are blue on tile 0 and
                    // green on tile 1. Later steps switch them to red and yellow and back.
                    featureWithRTETilesPart.TileControls[1].AssertBackgroundColor(tgreenTile);
                    featureWithSavedTilesPart.TileControls[0].AssertBackgroundColor(blueTile);
                    featureWithSavedTilesPart.TileControls[1].AssertBackgroundColor(tgreenTile);

                    // Start a flow that sends a Saved Event on Event: 1
                    // Saved events [all, sets_4th, feature_a, feature_b, feature_c]
                    FlowEngine.StartSyncFlow("5dc95ab4-d561-11ea-9515-1c1b0d5450bd", null);
                    // Only allFeaturesTilesPart's spinner is awaited. The assertions on the other
                    // parts that follow run without a wait of their own.
                    allFeaturesTilesPart.WaitUntilSpinnerGone();
                    // Aassert the changes in values at part that shows list of everything on saved event and background color.
                    allFeaturesTilesPart.TileControls[0].AssertLineText(1, "5");
                    // After the first flow the counts are 5 and 0. The at-least-one-element part,
                    // checked below, stays at 0 and 0.
                    allFeaturesTilesPart.TileControls[1].AssertLineText(1, "0");
                    // Assert the changes in values at part that shows list of elements on specific event and background color.
                    featureWithRTETilesPart.TileControls[0].AssertLineText(1, "5");
                    featureWithRTETilesPart.TileControls[1].AssertLineText(1, "0");
                    featureWithSavedTilesPart.TileControls[0].AssertLineText(1, "5");
                    featureWithSavedTilesPart.TileControls[1].AssertLineText(1, "0");
                    atleastOneElementTilePart.TileControls[0].AssertLineText(1, "0");
                    atleastOneElementTilePart.TileControls[1].AssertLineText(1, "0");
                    // Both event-specific parts switch to red and yellow, matching their count
                    // change to 5 and 0.
                    featureWithRTETilesPart.TileControls[0].AssertBackgroundColor(redTile);
                    featureWithRTETilesPart.TileControls[1].AssertBackgroundColor(yellowTile);
                    featureWithSavedTilesPart.TileControls[0].AssertBackgroundColor(redTile);
                    featureWithSavedTilesPart.TileControls[1].AssertBackgroundColor(yellowTile);

                    // Start a flow that sends a Saved Event on Event 2 with updated [all, sets_4th, feature_a, feature_b]
                    FlowEngine.StartSyncFlow("a8bec276-d568-11ea-9515-1c1b0d5450bd", new DataPair("Feature Name", new string[] { "Feature X", "Feature A" }), new DataPair("Send Event", true));
                    // Only three events should be loaded in the allFeaturesTilesPart.
                    allFeaturesTilesPart.WaitUntilSpinnerGone();
                    // Assert the changes in list of feature that shows list of everything on saved event.
                    allFeaturesTilesPart.TileControls[0].AssertLineText(1, "3");
                    // The total stays at 5 but splits into 3 and 2 (3 + 2 = 5, against 5 + 0
                    // before). The event-specific parts show the same split.
                    allFeaturesTilesPart.TileControls[1].AssertLineText(1, "2");
                    // Assert the changes in values at part that shows list of elements on specific event
                    featureWithRTETilesPart.TileControls[0].AssertLineText(1, "3");
                    // With Send Event set to true, both event-specific parts track
                    // allFeaturesTilesPart exactly.
                    featureWithRTETilesPart.TileControls[1].AssertLineText(1, "2");
                    featureWithSavedTilesPart.TileControls[0].AssertLineText(1, "3");
                    featureWithSavedTilesPart.TileControls[1].AssertLineText(1, "2");

                    // Start a flow that sends a Saved Event on Event 2 with updated [all, sets_4th, feature_z, feature_g]
                    FlowEngine.StartSyncFlow("a8bec276-d568-11ea-9515-1c1b0d5450bd", new DataPair("Feature Name", new string[] { "Feature Z", "Feature G" }), new DataPair("Send Event", false));
                    // As Event was not sent on saved event, the count should be equal to above
                    allFeaturesTilesPart.WaitUntilSpinnerGone();
                    // Assert the changes in list of feature that shows list of everything on saved event.
                    allFeaturesTilesPart.TileControls[0].AssertLineText(1, "3");
                    // This run uses the same flow ID but sets Send Event to false.
                    // allFeaturesTilesPart and featureWithRTETilesPart keep 3 and 2, as the
                    // comment above says.
                    allFeaturesTilesPart.TileControls[1].AssertLineText(1, "2");
                    featureWithRTETilesPart.TileControls[0].AssertLineText(1, "3");
                    featureWithRTETilesPart.TileControls[1].AssertLineText(1, "2");
                    // Assert the changes in values at part that shows list of elements on Saved Event.
                    featureWithSavedTilesPart.TileControls[0].AssertLineText(1, "1");
                    // featureWithSavedTilesPart still moves to 1 and 4 (sum 5) without the event,
                    // and its colours go back to blue and green, while featureWithRTETilesPart
                    // stays red and yellow. The two parts now diverge.
                    featureWithSavedTilesPart.TileControls[1].AssertLineText(1, "4");
                    // Assert the changes in part that shows list of eleemnt
                    featureWithRTETilesPart.TileControls[0].AssertBackgroundColor(redTile);
                    featureWithRTETilesPart.TileControls[1].AssertBackgroundColor(yellowTile);
                    featureWithSavedTilesPart.TileControls[0].AssertBackgroundColor(blueTile);
                    // These colour asserts separate the two event-specific parts: one keeps the
                    // earlier state and the other shows the new one.
                    featureWithSavedTilesPart.TileControls[1].AssertBackgroundColor(tgreenTile);

                    // Start a flow that sends a Saved Event on Event 3 with [true]
                    FlowEngine.StartSyncFlow("42174bef-d57b-11ea-9515-1c1b0d5450bd", new DataPair("Add Or Delete", true));
                    // The flow started adds new item at index 3 which should add new visible item in partwith Fourth Element
                    allFeaturesTilesPart.WaitUntilSpinnerGone();
                    // Assert the changes in list of feature that shows list of everything on saved event.
                    allFeaturesTilesPart.TileControls[0].AssertLineText(1, "3");
                    // After the add flow, allFeaturesTilesPart stays at 3 and 2, while
                    // featureWithRTETilesPart jumps to 5 and 4.
                    allFeaturesTilesPart.TileControls[1].AssertLineText(1, "2");
                    // Assert the changes in values at part that shows list of elements on Saved Event.
                    featureWithSavedTilesPart.TileControls[0].AssertLineText(1, "1");
                    featureWithSavedTilesPart.TileControls[1].AssertLineText(1, "4");
                    // atleastOneElementTilePart still reads 0 and 0, as it has at every step so
                    // far.
                    atleastOneElementTilePart.TileControls[0].AssertLineText(1, "0");
                    atleastOneElementTilePart.TileControls[1].AssertLineText(1, "0");
                    featureWithRTETilesPart.TileControls[0].AssertLineText(1, "5");
                    featureWithRTETilesPart.TileControls[1].AssertLineText(1, "4");
                    // Assert the changes in values of part that shows value that only appear when item four is added to list
                    fourthElementTilesPart.TileControls[0].AssertLineText(1, "5");
                    // fourthElementTilesPart shows nonzero values (5 and 4) for the first time,
                    // after the flow that adds the item at index 3.
                    fourthElementTilesPart.TileControls[1].AssertLineText(1, "4");
                    // Assert the changes in part that shows list of eleemnt
                    featureWithRTETilesPart.TileControls[0].AssertBackgroundColor(redTile);
                    // featureWithRTETilesPart keeps red and yellow through this step even though
                    // its counts change.
                    featureWithRTETilesPart.TileControls[1].AssertBackgroundColor(yellowTile);

                    // Start a flow that sends a Saved Event on Event: 4
                    // Saved events [sets_4th, feature_c]
                    FlowEngine.StartSyncFlow("c388cfb8-d57a-11ea-9515-1c1b0d5450bd", new DataPair("Feature Name", "Feature L"), new DataPair("Send Event", true));
                    // Here the wait is on featureWithRTETilesPart rather than
                    // allFeaturesTilesPart, because this step's asserts read that part and the
                    // fourth-element part.
                    featureWithRTETilesPart.WaitUntilSpinnerGone();
                    featureWithRTETilesPart.TileControls[0].AssertLineText(1, "4");
                    // The counts swap to 4 and 5, and the fourth-element part below follows the
                    // same values.
                    featureWithRTETilesPart.TileControls[1].AssertLineText(1, "5");
                    // Assert the changes in values of part that shows value that only appear when item four is added to list
                    fourthElementTilesPart.TileControls[0].AssertLineText(1, "4");
                    fourthElementTilesPart.TileControls[1].AssertLineText(1, "5");
                    atleastOneElementTilePart.TileControls[0].AssertLineText(1, "0");
                    // atleastOneElementTilePart ends the sequence at 0 and 0, unchanged from the
                    // baseline.
                    atleastOneElementTilePart.TileControls[1].AssertLineText(1, "0");
                    // Assert the changes in part that shows list of eleemnt
                    featureWithRTETilesPart.TileControls[0].AssertBackgroundColor(blueTile);
                    // The final colours return to blue and green, the same as the baseline.
                    featureWithRTETilesPart.TileControls[1].AssertBackgroundColor(tgreenTile);
                }
                finally
                {
                    // Execute in all cases to avoid conflicts and other wrong behaviors with other tests using the same features
                    new ORM<Folder>().Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "79ee7c2e-cd84-11ea-9513-1c1b0d5450bd"));
                    // This runs the flow from the fourth step with Add Or Delete set to false,
                    // removing the item that step added. Together with the folder delete above, it
                    // resets the server data for the next run.
                    FlowEngine.StartSyncFlow("42174bef-d57b-11ea-9515-1c1b0d5450bd", new DataPair("Add Or Delete", false));
                }
            });
        }

        /// <summary>
        /// Checks each tile action type on constant-data tiles. It then checks tiles whose data
        /// arrives through the selection bus from a report grid row selection.
        /// </summary>
        [Test]
        public void SelectionBusAndTileActions()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This page carries both the constant-action tiles and, after the reload further
                // down, the grid and the tiles fed by selection.
                HomePage homePage = new HomePage(driver, "3c14072d-d721-11ea-9515-1c1b0d5450bd", "ActionTypesTest");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                // Built with 5 tiles. Indexes 0 to 4 match the action types in the trailing
                // comments below.
                TilesPagePart constantdataTilesPart = homePage.GetComponentByID<TilesPagePart>("f55571b5-53c9-4027-b32d-cc55cde04585").BuildTiles(5); // Constant Data
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.IsVisible, "Fail: Tiles Part with tiles having constant actions is not loaded");
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.TileControls[0].IsLoaded(), "Fail: Tile with Push Data action is not loaded"); // Push Data type
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.TileControls[1].IsLoaded(), "Fail: Tile with URL navigation action is not loaded"); // URI type
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.TileControls[2].IsLoaded(), "Fail: Tile with Run Flow action is not loaded"); // Run Flow type
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.TileControls[3].IsLoaded(), "Fail: Tile with Portal navigation action is not loaded");// Navigate type
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.TileControls[4].IsLoaded(), "Fail: Tile with Entity action is not loaded"); // Entity type

                // Test URL navigation [URI Type] by opening google
                constantdataTilesPart.TileControls[1].Click();
                // The URI tile opens a new window, so the driver must switch to it before reading
                // the title. Close acts on that window and has to come before SwitchBack so the
                // following steps run in the portal window.
                homePage.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(homePage.Title == "Google", "Fail: Expected URL is not opened in new Tab, Expected: Google, Actual: " + homePage.Title);
                homePage.Close();
                homePage.SwitchBack();

                // Test executing non long running script [Run Flow Type]
                constantdataTilesPart.TileControls[2].Click();
                // The run-flow tile shows a spinner before the dialog appears. FormDialog is
                // created only after the wait so it finds the displayed dialog.
                homePage.WaitUntilSpinnerGone();
                FormDialog formDialog = new FormDialog(homePage);
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), "Fail: Expected to have form dialog displayed after running flow by using Tile");
                // The text box is looked up by component ID inside the dialog. CloseFormDialog
                // must run before the next tile click.
                SilverTextBox textField = formDialog.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                FrameworkUnitTestAssertion.Assert(textField.IsVisible(), "Fail: Expected for is not opened after running flow by using Tile");
                formDialog.CloseFormDialog();

                // Open Page [Navigate Type]
                constantdataTilesPart.TileControls[4].Click();
                // Assert if the Action Menu is opened after clicking on tile
                ContextMenu resultActionMenu = new ContextMenu(driver);
                // Clicking TileControls[4] opens a context menu. The test checks that the menu
                // appears and lists "Edit Page", using the helpers' own wait arguments.
                FrameworkUnitTestAssertion.Assert(resultActionMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the tile");
                // Assert if the Action Menu has Run Flow action
                FrameworkUnitTestAssertion.Assert(resultActionMenu.HasActionPresent("Edit Page", 5), "'Run Flow' action does not visible.");
                // Clicking tile 3 navigates the portal. HomePage is built without IDs so it wraps
                // whatever page is now shown, and its active page is compared with the expected
                // navigation label.
                constantdataTilesPart.TileControls[3].Click();
                homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner();
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage == "APP STORE", "Fail: Portal is not navigated to expected Page, Current active Page: '" + homePage.TopBar.NavigationBar.ActivePage + "', Expected active Page: 'APP STORE'");

                // By Selection bus, Data source is a pure grid having Pure Grid implementing selection as value source where rest of the 
                // parts are configured with different actions to interact with selected item
                homePage = new HomePage(driver, "3c14072d-d721-11ea-9515-1c1b0d5450bd", "ActionTypesTest");
                // Reloads the action page to leave the page navigated to above. This time only 4
                // tiles are built, and only tile 0 is used from here on.
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                constantdataTilesPart = homePage.GetComponentByID<TilesPagePart>("f55571b5-53c9-4027-b32d-cc55cde04585").BuildTiles(4); // Constant Data
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.IsVisible, "Fail: Tiles Part with tiles having constant actions is not loaded");
                FrameworkUnitTestAssertion.Assert(constantdataTilesPart.TileControls[0].IsLoaded(), "Fail: Tile with Push Data action is not loaded"); // Push Data type
                // The report viewer is set to grid mode and, until tile 0 pushes data, is expected
                // to be empty.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("948e55db-1077-4f43-bf74-726bbab1e342").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.IsLoaded, "Fail: Report Viewer is not loaded");
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report Viewer is not expected to have data");
                TilesPagePart sourceSelectionTilesPart = homePage.GetComponentByID<TilesPagePart>("a838a448-b978-4fd7-aa22-4755bfc1efb7").BuildTiles(3); // Data from Flow
                FrameworkUnitTestAssertion.Assert(sourceSelectionTilesPart.IsVisible, "Fail: Tiles Part with tiles having actions from flow is not loaded");
                // sourceSelectionTilesPart has no tiles until a grid row is selected, so
                // HasTilesLoaded is expected to be false here.
                FrameworkUnitTestAssertion.Assert(!sourceSelectionTilesPart.HasTilesLoaded, "Fail: It is expected that Tiles part should not have any tile loaded as it is not yet updated by selection bus");

                // Tile 0's push-data action fills the report viewer. The grid must have rows
                // before a row can be selected by text.
                constantdataTilesPart.TileControls[0].Click();
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report Viewer is expected to have data");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer is expected to have GridView loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetDataRowsCount() > 0, "Fail: Report Viewer is expected to have GridView and data");
                // Selecting a row publishes it on the selection bus, and sourceSelectionTilesPart
                // then reloads from it.
                reportViewerPart.ReportViewer.GridView.SelectRowByText("TestRuleForTilePart");
                
                // Assert Line Data for Source with Tiles
                sourceSelectionTilesPart.WaitUntilSpinnerGone();
                sourceSelectionTilesPart.TileControls[0].AssertLineText(0, "TestRuleForTilePart");
                LineStyle lineStyle = new LineStyle()
                {
                    HasNoText = true,
                    HasIcon = true,
                    IconSrc = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.behavior%20i%7Crule-extension_100_100_white.png&width=48&height=48",
                    IconSize = new Size() { Height = 60, Width = 60 }
                };
                // AssertLineConfigurableStyle compares the given line of the tile with every
                // property of the LineStyle.
                sourceSelectionTilesPart.TileControls[1].AssertLineConfigurableStyle(0, lineStyle);
                // Asset Flow action at tile
                sourceSelectionTilesPart.TileControls[1].Click();
                resultActionMenu = new ContextMenu(driver);
                // Assert if the Action Menu is opened after clicking on tile
                FrameworkUnitTestAssertion.Assert(resultActionMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the tile");
                // Assert if the Action Menu has Run Flow action
                FrameworkUnitTestAssertion.Assert(resultActionMenu.HasActionPresent("Edit Rule", 5), "'Run Flow' action does not visible.");
                sourceSelectionTilesPart.TileControls[2].AssertLineText(1, "RULE").Click();
                // Asset URI Action at tile
                homePage.SwitchToNextWindow();
                // Contains is used instead of equality, so the title only has to include the
                // expected text.
                FrameworkUnitTestAssertion.Assert(homePage.Title.Contains("About Rules"), "Fail: Expected URL is not opened in new Tab, Expected: 'About Rules', Actual: " + homePage.Title);
                homePage.Close();
                homePage.SwitchBack();

                // A second row selection replaces the tile data, which checks that the part
                // follows later selections and not just the first one.
                reportViewerPart.ReportViewer.GridView.SelectRowByText("ActionsFromFlow");

                // Assert Line Data for Source with Tiles
                sourceSelectionTilesPart.WaitUntilSpinnerGone();
                sourceSelectionTilesPart.TileControls[0].AssertLineText(0, "ActionsFromFlow");
                // Style changes based on returned value
                lineStyle.IconSrc = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.flow%20step%20%7Cflow_async_white_100_100_white.png&width=48&height=48";
                // Only the icon source differs from the first row's style. HasNoText, HasIcon and
                // IconSize carry over from the same object.
                sourceSelectionTilesPart.TileControls[1].AssertLineConfigurableStyle(0, lineStyle);
                // Asset Flow action at tile
                sourceSelectionTilesPart.TileControls[1].Click();
                resultActionMenu = new ContextMenu(driver);
                // Assert if the Action Menu is opened after clicking on tile
                FrameworkUnitTestAssertion.Assert(resultActionMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the tile");
                // Assert if the Action Menu has Run Flow action
                FrameworkUnitTestAssertion.Assert(resultActionMenu.HasActionPresent("Edit Flow", 5), "'Run Flow' action does not visible.");
                // The same type-label-and-click pattern as for the first row, now expecting the
                // other label, then checking the new window's title before closing it and
                // switching back.
                sourceSelectionTilesPart.TileControls[2].AssertLineText(1, "FLOW").Click();
                // Asset URI Action at tile
                homePage.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(homePage.Title.Contains("About Flows"), "Fail: Expected URL is not opened in new Tab, Expected: 'About Flows', Actual: " + homePage.Title);
                homePage.Close();
                homePage.SwitchBack();
            });
        }

        /// <summary>
        /// Checks the configurable tile styles and the CSS applied through custom classes on tiles,
        /// lines, the part container and the separator.
        /// </summary>
        [Test]
        public void CustomCssClassTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Loads the page that holds the styled tiles part, then waits for both spinners.
                HomePage homePage = new HomePage(driver, "01f94cb1-cc1c-11ea-9513-1c1b0d5450bd", "CustomCSSTest");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                // Two tiles are built. Tile 0 and tile 1 carry different style sets.
                TilesPagePart noDSTilesPart = homePage.GetComponentByID<TilesPagePart>("43abdc4b-2c2b-45f5-ba64-98849f774388").BuildTiles(2);
                // Configurable Style Assertions
                // Configurable Styles: Background,  BorderColor, Icon
                noDSTilesPart.TileControls[0].AssertConfigurableStyle("rgba(171, 116, 213, 1)", "rgba(227, 209, 241, 255)", "0px", "5px");
                // Tile 1 expects a black background, a different border colour, and pixel
                // arguments of 10px and 10px, where tile 0 has 0px and 5px.
                noDSTilesPart.TileControls[1].AssertConfigurableStyle("rgba(0, 0, 0, 1)", "rgba(0, 206, 209, 255)", "10px", "10px");
                // Custom Style Assertions
                noDSTilesPart.TileControls[1].AssertCustomStyle(0, new List<(string, string, StyleFor)>() { ("position", "relative", StyleFor.TileContainer) });
                // The first argument of AssertCustomStyle is the line index, and each tuple is a
                // CSS property, its expected computed value and a StyleFor that picks the element
                // checked. Computed transforms come back in matrix form, so the expected value is
                // written as a matrix.
                noDSTilesPart.TileControls[0].AssertCustomStyle(0, new List<(string, string, StyleFor)>() {
                    ("border-style", "outset", StyleFor.TileContainer),
                    ("position", "relative", StyleFor.TileContainer),
                    ("transform", "matrix(1, 0, 0.36397, 1, 0, 0)", StyleFor.Icon) });
                noDSTilesPart.TileControls[1].AssertCustomStyle(0, new List<(string, string, StyleFor)>() {
                    ("border-style", "outset", StyleFor.TileContainer),
                    ("padding", "0px 10px", StyleFor.LineContent),
                    ("background-color", "rgba(51, 51, 51, 1)", StyleFor.LineContent),
                    ("box-shadow", "rgb(214, 214, 214) 0px 8px 6px -6px", StyleFor.LineContent) });
                noDSTilesPart.TileControls[1].AssertCustomStyle(3,// Tile Content Line 4
                    new List<(string, string, StyleFor)>() {
                    ("padding", "0px 10px", StyleFor.LineContent),
                    ("background-color", "rgba(51, 51, 51, 1)", StyleFor.LineContent),
                    ("box-shadow", "rgb(214, 214, 214) 0px 8px 6px -6px", StyleFor.LineContent) });
                // Container styles use plain property and value pairs without StyleFor. They are
                // checked on the part's container, not on a tile.
                noDSTilesPart.AssertContainerCustomStyle(new List<(string, string)>() {
                    ("border", "5px solid rgb(255, 127, 80)"),
                    ("padding", "2px") });
                // Separator styles are checked as computed values, including the background
                // colour, margin and min-width.
                noDSTilesPart.AssertSeparatorStyle(new List<(string, string)>() {
                    ("background-color", "rgba(255, 127, 80, 1)"),
                    ("margin", "0px 2px"),
                    ("min-width", "7px") });
            });
        }

        /// <summary>
        /// Checks that the tiles show the start date, end date and day count of whatever date range
        /// is selected, whether set through the part filter, the filter options or the top bar
        /// filter.
        /// </summary>
        [Test]
        public void TileRespectsDateRange()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Only the portal spinner is waited for here. The part's own spinner is waited out
                // after building, before the first read.
                HomePage homePage = new HomePage(driver, "5528a307-0c37-11eb-95c2-1c1b0d5450bd", "TilesRespectsDateRangeTest");
                homePage.WaitForPortalSpinner();
                TilesPagePart verticalTilesPart = homePage.GetComponentByID<TilesPagePart>("10e8076e-4130-4160-bafa-b865b785cee7").BuildTiles(2);
                verticalTilesPart.WaitUntilSpinnerGone();
                TilePageControl startDateTile = verticalTilesPart.TileControls[0];
                // The default range is last week, with 7 days. Expected dates are formatted with
                // ToShortDateString, so they follow the current culture.
                startDateTile.AssertLineText(1, DateRangeHelper.LastWeek.Item1.ToShortDateString());
                startDateTile.AssertLineText(3, DateRangeHelper.LastWeek.Item2.ToShortDateString());
                TilePageControl daysTile = verticalTilesPart.TileControls[1];
                daysTile.AssertLineText(0, "7");
                DateRangeFilterPart dateRangeFilterPart = homePage.GetComponentByID<DateRangeFilterPart>("baa11d22-2316-4d16-ada5-f31abda7106f");
                // Today is formatted once, before the Today range is selected, and reused for both
                // the start and the end.
                string today = DateTime.Today.ToShortDateString();
                // For Today the start and the end are the same date and the count is 1, so the day
                // count includes both ends.
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.Today);
                verticalTilesPart.WaitUntilSpinnerGone();
                startDateTile.AssertLineText(1, today);
                startDateTile.AssertLineText(3, today);
                daysTile.AssertLineText(0, "1");
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisWeek);
                verticalTilesPart.WaitUntilSpinnerGone();
                startDateTile.AssertLineText(1, DateRangeHelper.ThisWeek.Item1.ToShortDateString());
                startDateTile.AssertLineText(3, DateRangeHelper.ThisWeek.Item2.ToShortDateString());
                daysTile.AssertLineText(0, "7");
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisMonth);
                verticalTilesPart.WaitUntilSpinnerGone();
                startDateTile.AssertLineText(1, DateRangeHelper.ThisMonth.Item1.ToShortDateString());
                startDateTile.AssertLineText(3, DateRangeHelper.ThisMonth.Item2.ToShortDateString());
                // The month count comes from DateTime.DaysInMonth, so a 30-day month expects "30"
                // and a 31-day month expects "31".
                daysTile.AssertLineText(0, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month).ToString());
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastMonth);
                verticalTilesPart.WaitUntilSpinnerGone();
                // Last month checks only the two dates, not the day count.
                startDateTile.AssertLineText(1, DateRangeHelper.LastMonth.Item1.ToShortDateString());
                startDateTile.AssertLineText(3, DateRangeHelper.LastMonth.Item2.ToShortDateString());
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisQuarter);
                verticalTilesPart.WaitUntilSpinnerGone();
                // For quarters, both lines are read back as text, parsed as en-US dates, and
                // checked for falling inside the quarter rather than on exact boundaries.
                DateRangeHelper.AssertDatesInThisQuarter(DateRangeHelper.StringToDateTime(new string[] { startDateTile.GetLineText(1), startDateTile.GetLineText(3) }, "en-US"));
                dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastQuarter);
                verticalTilesPart.WaitUntilSpinnerGone();
                DateRangeHelper.AssertDateInLastQuarter(DateRangeHelper.StringToDateTime(new string[] { startDateTile.GetLineText(1), startDateTile.GetLineText(3) }, "en-US"));
                // Custom range from tomorrow to 15 days later. Only the two dates are checked
                // here.
                dateRangeFilterPart.DateRangeControl.SelectCustomDateRange(DateRangeHelper.Tomorrow, DateRangeHelper.Tomorrow.AddDays(15));
                verticalTilesPart.WaitUntilSpinnerGone();
                startDateTile.AssertLineText(1, DateRangeHelper.Tomorrow.ToShortDateString());
                startDateTile.AssertLineText(3, DateRangeHelper.Tomorrow.AddDays(15).ToShortDateString());
                // Year ranges are chosen through DateRangeFilterPartTest.SelectFilterOption, and
                // the wait is on the page spinner rather than the tiles part's.
                DateRangeFilterPartTest.SelectFilterOption(homePage, DateRangeTypes.ThisYear, "This Year");
                homePage.WaitUntilSpinnerGone();
                DateRangeHelper.AssertDatesInThisYear(DateRangeHelper.StringToDateTime(new string[] { startDateTile.GetLineText(1), startDateTile.GetLineText(3) }, "en-US"));
                // The expected count for this year comes from
                // DateRangeHelper.GetNumberOfDaysInYear for the current year.
                int noOfDays = DateRangeHelper.GetNumberOfDaysInYear(DateTime.Now.Year);
                daysTile.AssertLineText(0, noOfDays.ToString());
                DateRangeFilterPartTest.SelectFilterOption(homePage, DateRangeTypes.LastYear, "Last Year");
                homePage.WaitUntilSpinnerGone();
                DateRangeHelper.AssertDatesInLastYear(DateRangeHelper.StringToDateTime(new string[] { startDateTile.GetLineText(1), startDateTile.GetLineText(3) }, "en-US"));
                // Last year uses the same helper with the year minus one.
                noOfDays = DateRangeHelper.GetNumberOfDaysInYear(DateTime.Now.Year - 1);
                daysTile.AssertLineText(0, noOfDays.ToString());
                // Next year checks only the day count, using the year plus one.
                DateRangeFilterPartTest.SelectFilterOption(homePage, DateRangeTypes.NextYear, "Next Year");
                homePage.WaitUntilSpinnerGone();
                noOfDays = DateRangeHelper.GetNumberOfDaysInYear(DateTime.Now.Year + 1);
                daysTile.AssertLineText(0, noOfDays.ToString());
                // start is five days before today, and end is five days after now. Now carries a
                // time of day, but ToShortDateString drops it, so the range counts 5 + 1 + 5 = 11
                // days.
                DateTime start = DateTime.Today.AddDays(-5);
                DateTime end = DateTime.Now.AddDays(5);
                // This time the range is set through the top bar's date filter, with OpenLayer,
                // then SelectCustomDateRange, then Apply, to show that the tiles follow that
                // filter too.
                homePage.TopBar.NavigationBar.DateRangeFilter.OpenLayer();
                homePage.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.SelectCustomDateRange(start, end);
                homePage.TopBar.NavigationBar.DateRangeFilter.Apply();
                verticalTilesPart.WaitUntilSpinnerGone();
                startDateTile.AssertLineText(1, start.ToShortDateString());
                startDateTile.AssertLineText(3, end.ToShortDateString());
                // The 11 matches the inclusive count worked out where start and end are set, the
                // same inclusive counting that gives 1 for Today.
                daysTile.AssertLineText(0, "11");
            });
        }
    }
}
