/*
 * Drives a browser through portal pages and checks how tile page parts render and behave. Each
 * test passes a lambda to WebTestRunner.RunTest, which supplies the driver. Inside it, the test
 * opens a HomePage by an id and a page name, waits for the portal spinner, looks up parts by their
 * fixed component ids and asserts on them. The tests share no fields, so the only state carried
 * from one step to the next is the live page in the browser. Within a test the order matters: a
 * part's spinner is awaited before its lines are read, and later steps re-read lines after a flow
 * run, a row selection or a filter change.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.CoreSteps.Tile;
using TorveNor.ServiceLayer.Services.ContextData;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Tile
{
    /// <summary>
    /// The fixture holds no state of its own, so the tests can run in any order; each one builds
    /// fresh page objects from the driver handed in by RunTest.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Tiles Controls")]
    [TestFixture]
    class TilePagePartTest : BaseUnitTest
    {
        /// <summary>
        /// Uses one page with four tiles (titled, untitled, disabled and hidden) and checks load,
        /// enabled and visible flags, header state, line texts, the click action menu and the help
        /// message.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Every page object below is built from this driver, so all lookups and clicks act on
            // the browser session that RunTest owns.
            WebTestRunner.RunTest(driver =>
            {
                // The portal spinner is awaited before any component lookup so that the parts are
                // on the page when they are searched for by id.
                var home = new HomePage(driver, "01f94cb1-cc1c-11ea-9513-1c1b0d5450bd", "BasicTileTest");
                home.WaitForPortalSpinner();
                TilePagePart tilePartWithTitle = home.GetComponentByID<TilePagePart>("3b968b35-dae4-4b12-af63-b5c23a5eb7ff");
                TilePagePart tilePartWitNoTitle = home.GetComponentByID<TilePagePart>("01979e7b-c3aa-46dc-81d1-d758c61317f9");
                TilePagePart disabledTilePart = home.GetComponentByID<TilePagePart>("a566dfa2-b043-4fcd-8a9d-5cf241f34e09");
                // The hidden tile is left out of the IsLoaded checks below; it is only checked for
                // being enabled and not visible.
                TilePagePart hiddenTilePart = home.GetComponentByID<TilePagePart>("f1322006-c338-45b3-9b2e-e0a3ef00817a");

                //Asserting Is-Loaded
                FrameworkUnitTestAssertion.Assert(tilePartWithTitle.TilePageControl.IsLoaded(),
                    "Fail: Tile part with Title is not loaded");
                FrameworkUnitTestAssertion.Assert(tilePartWitNoTitle.TilePageControl.IsLoaded(),
                    "Fail: Tile part with No Title is not loaded");
                FrameworkUnitTestAssertion.Assert(disabledTilePart.TilePageControl.IsLoaded(),
                    "Fail: Disabled Tile part is not loaded");

                //Asserting Is-Enabled
                FrameworkUnitTestAssertion.Assert(tilePartWithTitle.IsEnable,
                    "Fail: Tile part with Title is not Enabled");
                FrameworkUnitTestAssertion.Assert(tilePartWitNoTitle.IsEnable,
                    "Fail: Tile part with No Title is not Enabled");
                // Disabled and hidden are separate states: the disabled tile must report IsEnable
                // false, while the hidden tile in the next check must still report IsEnable true.
                FrameworkUnitTestAssertion.Assert(!disabledTilePart.IsEnable, "Fail: Tile part expected to be disabled");
                FrameworkUnitTestAssertion.Assert(hiddenTilePart.IsEnable,
                    "Fail: Hidden Tile part with is not Enabled");

                //Asserting Is-Visible
                FrameworkUnitTestAssertion.Assert(tilePartWithTitle.IsVisible,
                    "Fail: Tile part with Title is not Visible");
                FrameworkUnitTestAssertion.Assert(tilePartWitNoTitle.IsVisible,
                    "Fail: Tile part with No Title is not Visible");
                FrameworkUnitTestAssertion.Assert(disabledTilePart.IsVisible,
                    "Fail: Disabled Tile part expected to be Visible");
                // Only the hidden tile is expected to be invisible; the disabled one is asserted
                // visible just above, so disabling a tile must not hide it.
                FrameworkUnitTestAssertion.Assert(!hiddenTilePart.IsVisible, "Fail: Tile part expected to be hidden");

                //Asserting Header Hidden
                FrameworkUnitTestAssertion.Assert(tilePartWitNoTitle.Header.IsTitleBarHidden,
                    "Fail: TitleBar expected to be hidden.");
                // Header state follows the tile's title setting: the untitled tile must have its
                // title bar hidden and the titled tile must show it.
                FrameworkUnitTestAssertion.Assert(!tilePartWithTitle.Header.IsTitleBarHidden,
                    "Fail: TitleBar expected to be visible.");

                //Asserting Header TitleStyle
                disabledTilePart.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                // Style is checked only on tiles whose title bar shows, with Small for the
                // disabled tile and Large for the titled one; the untitled tile's bar is hidden,
                // so it has no style to check.
                tilePartWithTitle.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                //Asserting Tile line Texts
                tilePartWitNoTitle.TilePageControl.AssertLineText(0, "This Is Constant Value");
                tilePartWitNoTitle.TilePageControl.AssertLineText(1, "admin@example.com");
                tilePartWitNoTitle.TilePageControl.AssertLineText(2, "Account Type:Person (HTML)");
                tilePartWitNoTitle.TilePageControl.AssertLineText(3, "This is admin@example.com (Plane Text)");
                tilePartWithTitle.TilePageControl.AssertLineText(0, "This Is Constant Value");
                disabledTilePart.TilePageControl.AssertLineText(1, "admin@example.com");

                //Asserting Flow Action
                tilePartWitNoTitle.TilePageControl.Click();
                // The menu object is built after the click so it reads the menu that the click
                // opened. The 5 passed to both checks below is the wait allowance given to those
                // helpers.
                ContextMenu actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                    "Flow action menu does not open after clicked on the counter tile");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Run Flow", 5),
                    "'Run Flow' action does not visible.");

                //Asserting Help Message
                FrameworkUnitTestAssertion.Assert(tilePartWitNoTitle.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{tilePartWitNoTitle.HelpMessage}'");
            });
        }

        /// <summary>
        /// Runs in three steps. The first checks container styles and content alignment for five
        /// tiles on one page. The second opens another page and checks per-line font, icon and
        /// alignment. The third checks wrapping, ellipsis, tooltips and icon sources on that second
        /// page.
        /// </summary>
        [Test]
        public void TileStyleAndLineStyleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the same id as BasicTest with a different page name; the pages differ only
                // by their name.
                var home = new HomePage(driver, "01f94cb1-cc1c-11ea-9513-1c1b0d5450bd", "BasicTileStyleTest");
                home.WaitForPortalSpinner();

                //Step 1 : Asserting Tile container style and content alignment
                TilePagePart tilePart1 = home.GetComponentByID<TilePagePart>("f1322006-c338-45b3-9b2e-e0a3ef00817a");
                // Each tile waits for its own spinner right after lookup, so all five are loaded
                // before any style is read in the asserts below.
                tilePart1.WaitUntilSpinnerGone();
                TilePagePart tilePart2 = home.GetComponentByID<TilePagePart>("01979e7b-c3aa-46dc-81d1-d758c61317f9");
                tilePart2.WaitUntilSpinnerGone();
                TilePagePart tilePart3 = home.GetComponentByID<TilePagePart>("54961f31-dae6-44c1-95b4-8912f0bb60ee");
                tilePart3.WaitUntilSpinnerGone();
                TilePagePart tilePart4 = home.GetComponentByID<TilePagePart>("7521d0aa-b827-4e4b-9d59-d7e53d3e4a5b");
                tilePart4.WaitUntilSpinnerGone();
                TilePagePart tilePart5 = home.GetComponentByID<TilePagePart>("9a04b6ab-9e13-4c2f-93fa-7c67f600edad");
                tilePart5.WaitUntilSpinnerGone();

                //Asserting Bookware
                tilePart1.TilePageControl.AssertConfigurableStyle("rgba(233, 246, 220, 1)", "rgba(146, 208, 80, 255)",
                    "130px", "2px");
                // Arguments go in the order the helper takes them: two rgba colours, then two
                // pixel lengths. In the first colour the alpha is written as 1 or 0, and in the
                // second as 255. The expected strings must keep these exact forms to match.
                tilePart2.TilePageControl.AssertConfigurableStyle("rgba(233, 246, 220, 1)", "rgba(0, 0, 0, 255)", "0px",
                    "0px");
                tilePart3.TilePageControl.AssertConfigurableStyle("rgba(233, 246, 220, 1)", "rgba(146, 208, 80, 255)",
                    "0px", "2px");
                tilePart4.TilePageControl.AssertConfigurableStyle("rgba(255, 255, 255, 0)", "rgba(0, 176, 240, 255)",
                    "10px", "10px");
                tilePart5.TilePageControl.AssertConfigurableStyle("rgba(227, 209, 241, 1)", "rgba(0, 0, 0, 255)",
                    "30px", "2px");

                //Asserting Bookware content alignment
                tilePart1.TilePageControl.AssertTileContentAlignment(HorizontalAlignment.Right,
                    VerticalAlignment.Middle, 2);
                // The third argument is an integer passed per tile (2, 1, 2, 10, 2 for tiles one
                // to five). Tiles are checked in the same order as the style asserts, so tilePart4
                // pairs Right and Top with 10.
                tilePart2.TilePageControl.AssertTileContentAlignment(HorizontalAlignment.Left,
                    VerticalAlignment.Middle, 1);
                tilePart3.TilePageControl.AssertTileContentAlignment(HorizontalAlignment.Center,
                    VerticalAlignment.Middle, 2);
                tilePart4.TilePageControl.AssertTileContentAlignment(HorizontalAlignment.Right, VerticalAlignment.Top,
                    10);
                tilePart5.TilePageControl.AssertTileContentAlignment(HorizontalAlignment.Right, VerticalAlignment.Bottom,
                    2);

                //Step-2: Asserting Line Styles e.g. Alignment, Color, Icon etc.
                home = new HomePage(driver, "01f94cb1-cc1c-11ea-9513-1c1b0d5450bd", "AdvancedLineConfig");
                home.WaitForPortalSpinner();
                TilePagePart tilePart6 = home.GetComponentByID<TilePagePart>("d91a477a-706f-4e92-b55f-c65acc011b22");
                tilePart6.WaitUntilSpinnerGone();
                tilePart6.TilePageControl.AssertLineText(0, "Left Side Test");
                tilePart6.TilePageControl.AssertLineText(1, "Center Text");
                tilePart6.TilePageControl.AssertLineText(2, "Right Side Test");
                tilePart6.TilePageControl.AssertLineConfigurableStyle(0, new LineStyle
                {
                    FontFamily = "Verdana",
                    FontColor = "rgba(146, 208, 80, 1)",
                    FontSize = "20px",
                    IsBold = true,
                    HasIcon = true,
                    IconSrc = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.interface%7Cleft-alignment_100_100_92D050.png&width=48&height=48",
                    IconSize = new Size(){Height = 20, Width = 20}
                });
                tilePart6.TilePageControl.AssertLineConfigurableStyle(1, new LineStyle
                {
                    FontFamily = "Arial Black",
                    FontColor = "rgba(112, 48, 160, 1)",
                    FontSize = "30px",
                    IsItalic = true,
                    HasIcon = true,
                    IconSrc = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.interface%7Ccenter-alignment_100_100_7030A0.png&width=48&height=48",
                    IconSize = new Size(){Height = 30, Width = 30}
                });
                tilePart6.TilePageControl.AssertLineConfigurableStyle(2, new LineStyle
                {
                    FontFamily = "Trebuchet MS",
                    FontColor = "rgba(0, 176, 240, 1)",
                    FontSize = "20px",
                    IsUnderlined = true,
                    HasIcon = true,
                    IconSrc = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.interface%7Cright-alignment_100_100_00B0F0.png&width=48&height=48",
                    IconSize = new Size(){Height = 30, Width = 30}
                });
                tilePart6.TilePageControl.AssertLineConfigurableStyle(3,new LineStyle()
                {
                    FontFamily = "Nunito",
                    FontColor = "rgba(0, 176, 240, 1)",
                    FontSize = "20px",
                    HasIcon = false
                });
                tilePart6.TilePageControl.AssertLineConfigurableStyle(4,new LineStyle
                {
                    FontFamily = "Nunito",
                    FontColor = "rgba(112, 48, 160, 1)",
                    FontSize = "20px",
                    HasIcon = false,
                    IsBold = true,
                    IsItalic = true,
                    IsUnderlined = true
                });
                tilePart6.TilePageControl.AssertLineConfigurableStyle(5, new LineStyle
                {
                    HasNoText = true,
                    HasIcon = true,
                    IconSrc = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.perspectiv%7Cconstruction_barrier_100_100_red.png&width=48&height=48",
                    IconSize = new Size{Height = 50, Width = 50}
                });
                // Expected alignments follow the line texts: line 1 is expected centre and line 2
                // right, matching "Center Text" and "Right Side Test".
                tilePart6.TilePageControl.AssertLineTextAlignment(0, HorizontalAlignment.Left);
                tilePart6.TilePageControl.AssertLineTextAlignment(1, HorizontalAlignment.Center);
                tilePart6.TilePageControl.AssertLineTextAlignment(2, HorizontalAlignment.Right);

                //Step-3: Asserting Line Text Formatting e.g. Text Folding, Tooltip, Ellipsis, MaxLineCount etc..
                FrameworkUnitTestAssertion.Assert(tilePart6.TilePageControl.HasTextWraping(3),
                    "Fail: Tile Line expected to have its text wrapped");
                FrameworkUnitTestAssertion.Assert(tilePart6.TilePageControl.HasTootip(3, false),
                    "Fail: Tile Line expected to have no tool-tip as its text is wrapped");
                FrameworkUnitTestAssertion.Assert(tilePart6.TilePageControl.HasEllipsis(4),
                    "Fail: Tile Line expected to have its text overflown with Ellipsis");
                FrameworkUnitTestAssertion.Assert(tilePart6.TilePageControl.HasTootip(4, true),
                    "Fail: Tile Line expected to have no tool-tip as its text is overflown and hidden");

                //Assert Icon Source
                const string data =
                    "https://www.google.co.in/images/branding/googlelogo/2x/googlelogo_color_272x92dp.png";
                FrameworkUnitTestAssertion.Assert(tilePart6.TilePageControl.HasIconSource(7, data, false),
                    $"Fail: Icon Image from URL is not loaded for Tile Line.");
                FrameworkUnitTestAssertion.Assert(tilePart6.TilePageControl.HasIconSource(6, "logo-2400x600.png", false),
                    $"Fail: Icon Image from file is not loaded for Tile Line.");
            });
        }

        /// <summary>
        /// Checks two tiles on the CustomCSSTest page. It first checks their configurable container
        /// styles, then the style values that custom CSS classes apply to the container, the icon
        /// and line content.
        /// </summary>
        [Test]
        public void CustomCssClassTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var home = new HomePage(driver, "01f94cb1-cc1c-11ea-9513-1c1b0d5450bd", "CustomCSSTest");
                home.WaitForPortalSpinner();

                //Step-1: Asserting custom css class
                TilePagePart tilePart1 = home.GetComponentByID<TilePagePart>("a1c9b22b-9769-4c46-a48d-8a400a10c924");
                tilePart1.WaitUntilSpinnerGone();
                TilePagePart tilePart2 = home.GetComponentByID<TilePagePart>("6d27efbf-36ee-4162-bfb1-1b13fa06f92d");
                tilePart2.WaitUntilSpinnerGone();
                // Both spinners are awaited above, so tilePart2 can be checked before tilePart1
                // without waiting again.
                tilePart2.TilePageControl.AssertConfigurableStyle("rgba(171, 116, 213, 1)", "rgba(227, 209, 241, 255)",
                    "0px", "5px");
                tilePart1.TilePageControl.AssertConfigurableStyle("rgba(0, 0, 0, 1)", "rgba(0, 206, 209, 255)", "10px",
                    "10px");
                // AssertCustomStyle takes a line index and a list of (property, expected value,
                // StyleFor) tuples. StyleFor chooses the element the property is read from: the
                // tile container, the icon or the line content.
                tilePart1.TilePageControl.AssertCustomStyle(0, new List<(string, string, StyleFor)>
                {
                    ("position", "relative", StyleFor.TileContainer)
                });
                tilePart2.TilePageControl.AssertCustomStyle(0, new List<(string, string, StyleFor)>()
                {
                    ("border-style", "outset", StyleFor.TileContainer),
                    ("position", "relative", StyleFor.TileContainer),
                    ("transform", "matrix(1, 0, 0.36397, 1, 0, 0)", StyleFor.Icon)
                });
                // The same index 0 on tilePart1 is checked again with a larger list. It adds a
                // container border and three line-content properties to the position check made
                // above.
                tilePart1.TilePageControl.AssertCustomStyle(0, new List<(string, string, StyleFor)>()
                {
                    ("border-style", "outset", StyleFor.TileContainer),
                    ("padding", "0px 10px", StyleFor.LineContent),
                    ("background-color", "rgba(51, 51, 51, 1)", StyleFor.LineContent),
                    ("box-shadow", "rgb(214, 214, 214) 0px 8px 6px -6px", StyleFor.LineContent)
                });
                tilePart1.TilePageControl.AssertCustomStyle(3, new List<(string, string, StyleFor)>()
                {
                    ("padding", "0px 10px", StyleFor.LineContent),
                    ("background-color", "rgba(51, 51, 51, 1)", StyleFor.LineContent),
                    ("box-shadow", "rgb(214, 214, 214) 0px 8px 6px -6px", StyleFor.LineContent)
                });
            });
        }

        [Test]
        public void AutoRefreshOnChange()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The try/finally makes sure the cleanup in the finally block runs even when an
                // assert in a step throws.
                try
                {
                    var home = new HomePage(driver, "4c9f49d2-cd77-11ea-9513-1c1b0d5450bd", "BasicTestPage");
                    home.WaitForPortalSpinner();
                    TilePagePart tile1 = home.GetComponentByID<TilePagePart>("90c1c819-cc19-45dd-bafb-a0254669b916");
                    tile1.WaitUntilSpinnerGone();
                    TilePagePart tile2 = home.GetComponentByID<TilePagePart>("9207386e-e6fc-4ef0-b4d3-94405e0b2b08");
                    tile2.WaitUntilSpinnerGone();
                    TilePagePart tile3 = home.GetComponentByID<TilePagePart>("12c4901d-a0b3-43e2-ac39-12a991e5368f");
                    tile3.WaitUntilSpinnerGone();
                    TilePagePart tile4 = home.GetComponentByID<TilePagePart>("9e8dcd21-abd1-4b68-9dc4-5219858f0558");
                    tile4.WaitUntilSpinnerGone();
                    TilePagePart tile5 = home.GetComponentByID<TilePagePart>("df7e560d-d814-4559-8796-eadb724169ad");
                    tile5.WaitUntilSpinnerGone();
                    // Baseline: all five tiles must read "0" before any flow runs. The later
                    // expected values read as a running total that grows by 3 with each count-3
                    // run: 3, 6, then 9. A tile that did not refresh keeps the value it last
                    // showed.
                    tile5.TilePageControl.AssertLineText(1, "0");
                    tile1.TilePageControl.AssertLineText(1, "0");
                    tile2.TilePageControl.AssertLineText(1, "0");
                    tile3.TilePageControl.AssertLineText(1, "0");
                    tile4.TilePageControl.AssertLineText(1, "0");

                    //Step-1: Asserting If flow Step state is Changed from X -> Y then no auto-refresh
                    FlowEngine.StartSyncFlow("11fc2299-cd85-11ea-9513-1c1b0d5450bd", new DataPair("count", 3));
                    // After the first run the total is 3. Only tile2 and tile4 pick it up; tile1,
                    // tile3 and tile5 stay at "0".
                    tile1.WaitUntilSpinnerGone();
                    tile5.TilePageControl.AssertLineText(1, "0");
                    tile1.WaitUntilSpinnerGone();
                    tile1.TilePageControl.AssertLineText(1, "0");
                    tile2.WaitForPortalSpinner();
                    tile2.TilePageControl.AssertLineText(1, "3");
                    tile3.WaitUntilSpinnerGone();
                    tile3.TilePageControl.AssertLineText(1, "0");
                    tile4.WaitUntilSpinnerGone();
                    tile4.TilePageControl.AssertLineText(1, "3");

                    //STEP-2:Asserting Send event in Tile (Yes)=> Flow Step State X -> Y => Reload Tile
                    FlowEngine.StartSyncFlow("95c0bd41-cd84-11ea-9513-1c1b0d5450bd",
                        new DataPair("count", 3),
                        new DataPair("Send Event", true));
                    // After the second run, with Send Event true, the total is 6. tile1, tile2 and
                    // tile3 show 6, tile4 keeps its earlier 3, and tile5 stays at 0.
                    tile5.WaitUntilSpinnerGone();
                    tile5.TilePageControl.AssertLineText(1, "0");
                    tile1.WaitUntilSpinnerGone();
                    tile1.TilePageControl.AssertLineText(1, "6");
                    tile2.WaitForPortalSpinner();
                    tile2.TilePageControl.AssertLineText(1, "6");
                    tile3.WaitUntilSpinnerGone();
                    tile3.TilePageControl.AssertLineText(1, "6");
                    tile4.WaitUntilSpinnerGone();
                    tile4.TilePageControl.AssertLineText(1, "3");

                    //STEP-2:Asserting If Send event in Tile (No)=> Flow Step State X -> Y => Auto-Refresh
                    FlowEngine.StartSyncFlow("95c0bd41-cd84-11ea-9513-1c1b0d5450bd",
                        new DataPair("count", 3),
                        new DataPair("Send Event", false));
                    // After the third run, with Send Event false, the total is 9. Only tile3 moves
                    // to 9, while tile1 and tile2 stay at 6 and tile4 stays at 3.
                    tile5.WaitUntilSpinnerGone();
                    tile5.TilePageControl.AssertLineText(1, "0");
                    tile1.WaitUntilSpinnerGone();
                    tile1.TilePageControl.AssertLineText(1, "6");
                    tile2.WaitForPortalSpinner();
                    tile2.TilePageControl.AssertLineText(1, "6");
                    tile3.WaitUntilSpinnerGone();
                    tile3.TilePageControl.AssertLineText(1, "9");
                    tile4.WaitUntilSpinnerGone();
                    tile4.TilePageControl.AssertLineText(1, "3");

                    //STEP-3: Assert If Flow term state (Flow State Empty) Then no auto-refresh 
                    FlowEngine.StartSyncFlow("2e1adb63-d0a2-11ea-9513-1c1b0d5450bd", null);
                    // The flow was started with null in place of data pairs, so the expected
                    // values add nothing; the total stays 9. tile4 catches up from 3 to 9 and
                    // tile2 from 6 to 9, while tile1 keeps 6 and tile5 keeps 0. tile3 is not read
                    // in this step.
                    tile4.WaitUntilSpinnerGone();
                    tile4.TilePageControl.AssertLineText(1, "9");
                    tile2.WaitForPortalSpinner();
                    tile2.TilePageControl.AssertLineText(1, "9");
                    tile5.WaitUntilSpinnerGone();
                    tile5.TilePageControl.AssertLineText(1, "0");
                    tile1.WaitUntilSpinnerGone();
                    tile1.TilePageControl.AssertLineText(1, "6");
                }
                finally
                {
                    //Clean-Up
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> orm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    // Deletes, through the ORM, the Folder rows whose entity_folder_id equals the
                    // second folder id. The same flow is then started once for each folder id, the
                    // first being the id the test page was opened with.
                    orm.Delete(new FieldWhereCondition("entity_folder_id",QueryMatchType.Equals,"79ee7c2e-cd84-11ea-9513-1c1b0d5450bd"));
                    FlowEngine.StartSyncFlow("07c141e6-cfc8-11ea-9513-1c1b0d5450bd",
                        new DataPair("Id of Folder", "4c9f49d2-cd77-11ea-9513-1c1b0d5450bd"));
                    FlowEngine.StartSyncFlow("07c141e6-cfc8-11ea-9513-1c1b0d5450bd",
                        new DataPair("Id of Folder", "79ee7c2e-cd84-11ea-9513-1c1b0d5450bd"));
                }
            });
        }

        /// <summary>
        /// Five tiles, each with a different action, sit beside a report viewer in grid mode.
        /// Clicking tile1 loads the grid, selecting rows drives tile2, and clicks on the other
        /// tiles check URL opening, running a flow and page navigation.
        /// </summary>
        [Test]
        public void SelectionBusAndTileActionsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var home = new HomePage(driver, "2d0b70d7-d0d0-11ea-9513-1c1b0d5450bd", "SelectionBusTestPage");
                home.WaitForPortalSpinner();
                TilePagePart tilePart1 = home.GetComponentByID<TilePagePart>("9bccb9a8-2cc0-4f4c-b9eb-bd8b6170ecbc");
                // Only tilePart1 waits for its spinner here; the other tiles are looked up without
                // a wait, and tilePart2 waits later after each row selection.
                tilePart1.WaitUntilSpinnerGone();
                TilePagePart tilePart2 = home.GetComponentByID<TilePagePart>("056e8a9e-6dca-4919-8bf1-cc60a5014ae6");
                TilePagePart tilePart3 = home.GetComponentByID<TilePagePart>("66402442-a29d-402f-b15a-f57e26ace1b6");
                TilePagePart tilePart4 = home.GetComponentByID<TilePagePart>("02c0283f-234a-40d8-b882-9cf6d3816414");
                TilePagePart tilePart5 = home.GetComponentByID<TilePagePart>("0220700d-a0e3-4e54-b1c4-c889329886ce");
                // SetMode returns the part, so the chained result is kept. Grid mode is needed
                // because every later data check goes through ReportViewer.GridView.
                ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>("081758cb-3bfd-46a2-815e-71c4bef78924").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                //Asserting components
                FrameworkUnitTestAssertion.Assert(tilePart1.IsVisible, "Fail: Tile Part with Push Data to Control action is not loaded");
                FrameworkUnitTestAssertion.Assert(tilePart2.IsVisible, "Fail: Tile Part with Entity Actions is not loaded");
                FrameworkUnitTestAssertion.Assert(tilePart3.IsVisible, "Fail: Tile Part with Portal Navigation action is not loaded");
                FrameworkUnitTestAssertion.Assert(tilePart4.IsVisible, "Fail: Tile Part with URL Navigation action is not loaded");
                FrameworkUnitTestAssertion.Assert(tilePart5.IsVisible, "Fail: Tile Part with Run Flow action is not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.IsLoaded,"Fail: Report Viewer is not loaded");
                // The viewer must start empty, so that the data seen after clicking tilePart1 can
                // be put down to that click.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.IsDataLoaded(5),"Fail: Report Viewer is not expected to have data");

                //Asserting Push data to control backbone object
                tilePart1.TilePageControl.Click();
                // The viewer's spinner is awaited before the data checks; the grid must hold at
                // least one row for the row selections below to find their texts.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5),"Fail: Report Viewer is not expected to have data");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Fail: Report Viewer is expected to have GridView loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetDataRowsCount() > 0,"Fail: Report Viewer is expected to have GridView and data");
                reportViewerPart.ReportViewer.GridView.SelectRowByText("SelectionBusTestPage");
                tilePart2.WaitUntilSpinnerGone();
                tilePart2.TilePageControl.AssertLineText(1, "SelectionBusTestPage");
                tilePart2.TilePageControl.Click();
                // A new ContextMenu object is built after each click, so each check reads the menu
                // opened for the row currently selected.
                var actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),"Flow action menu does not open after clicked on the tile");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Edit Page", 5),"'Run Flow' action does not visible.");
                reportViewerPart.ReportViewer.GridView.SelectRowByText("PushDataTileFlow");
                tilePart2.WaitUntilSpinnerGone();
                tilePart2.TilePageControl.AssertLineText(1, "PushDataTileFlow");
                tilePart2.TilePageControl.Click();
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),"Flow action menu does not open after clicked on the tile");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Edit Flow", 5),"'Run Flow' action does not visible.");
                reportViewerPart.ReportViewer.GridView.SelectRowByText("SelectionBusReport");
                tilePart2.WaitUntilSpinnerGone();
                tilePart2.TilePageControl.AssertLineText(1, "SelectionBusReport");
                tilePart2.TilePageControl.Click();
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),"Flow action menu does not open after clicked on the tile");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Edit Report", 5),"'Run Flow' action does not visible.");

                //Asserting Url Navigation by tile action
                tilePart4.TilePageControl.Click();
                // The URL tile opens another window. The driver moves there, checks the title and
                // closes it, then SwitchBack returns to the portal window so the clicks that
                // follow act on the tiles.
                home.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(home.Title == "Google","Fail: Expected URL is not opened in new Tab, Expected: Google, Actual: " + home.Title);
                home.Close();
                home.SwitchBack();

                //Asserting Run Flow Tile
                tilePart5.TilePageControl.Click();
                // The page spinner is awaited before the dialog checks. The text box is looked up
                // inside the dialog by component id, and the dialog is closed before tilePart3 is
                // clicked.
                home.WaitUntilSpinnerGone();
                var formDialog = new FormDialog(home);
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(),"Fail: Expected to have form dialog displayed after running flow by using Tile");
                SilverTextBox textbox = formDialog.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                FrameworkUnitTestAssertion.Assert(textbox.IsVisible(),"Fail: Expected for is not opened after running flow by using Tile");
                formDialog.CloseFormDialog();

                //Asserting NavigateToPage Tile
                tilePart3.TilePageControl.Click();
                // Navigation leaves the test page, so it is done last. A HomePage built from the
                // driver alone is used to read the page now open, whose active page must be "APP
                // STORE".
                home = new HomePage(driver);
                home.WaitForPortalSpinner();
                FrameworkUnitTestAssertion.Assert(home.TopBar.NavigationBar.ActivePage == "APP STORE",$"Fail: Portal is not navigated to expected Page, Current active Page: '{home.TopBar.NavigationBar.ActivePage}', Expected active Page: 'APP STORE'");
            });
        }


        [Test]
        public void TileRespectsDateRange()
        {
            WebTestRunner.RunTest(driver =>
            {
                var home = new HomePage(driver, "01f94cb1-cc1c-11ea-9513-1c1b0d5450bd", "TileWithDateRange");
                home.WaitForPortalSpinner();
                TilePagePart tile = home.GetComponentByID<TilePagePart>("c15125d1-f8f4-48e7-a0f8-0f1293418a69");
                tile.WaitUntilSpinnerGone();
                // With the default range both lines show today's date. ToShortDateString formats
                // with the current culture, so the page and the test must use the same date format
                // for these matches to hold.
                string toDateString = DateTime.Today.ToShortDateString();
                tile.TilePageControl.AssertLineText(1, toDateString);
                tile.TilePageControl.AssertLineText(3, toDateString);
                DateRangeFilterPart dateRing = home.GetComponentByID<DateRangeFilterPart>("9d719511-bf78-464c-a9ba-32360d6b347e");
                string yesterdayDateString = DateRangeHelper.Yesterday.ToShortDateString();

                //Asserting Options
                dateRing.DateRangeControl.SelectDateRange(DateRangeTypes.ThisWeek);
                tile.WaitUntilSpinnerGone();
                tile.TilePageControl.AssertLineText(1, DateRangeHelper.ThisWeek.Item1.ToShortDateString());
                tile.TilePageControl.AssertLineText(3, DateRangeHelper.ThisWeek.Item2.ToShortDateString());
                dateRing.DateRangeControl.SelectDateRange(DateRangeTypes.LastWeek);
                tile.WaitUntilSpinnerGone();
                tile.TilePageControl.AssertLineText(1, DateRangeHelper.LastWeek.Item1.ToShortDateString());
                tile.TilePageControl.AssertLineText(3, DateRangeHelper.LastWeek.Item2.ToShortDateString());
                dateRing.DateRangeControl.SelectDateRange(DateRangeTypes.ThisMonth);
                tile.WaitUntilSpinnerGone();
                tile.TilePageControl.AssertLineText(1, DateRangeHelper.ThisMonth.Item1.ToShortDateString());
                tile.TilePageControl.AssertLineText(3, DateRangeHelper.ThisMonth.Item2.ToShortDateString());
                dateRing.DateRangeControl.SelectDateRange(DateRangeTypes.LastMonth);
                tile.WaitUntilSpinnerGone();
                tile.TilePageControl.AssertLineText(1, DateRangeHelper.LastMonth.Item1.ToShortDateString());
                tile.TilePageControl.AssertLineText(3, DateRangeHelper.LastMonth.Item2.ToShortDateString());
                dateRing.DateRangeControl.SelectDateRange(DateRangeTypes.ThisQuarter);
                tile.WaitUntilSpinnerGone();
                // For quarters the two line texts are parsed with the en-US culture and checked as
                // a range by DateRangeHelper, instead of being compared as exact strings.
                var thisQuarterDates = DateRangeHelper.StringToDateTime(new []{tile.TilePageControl.GetLineText(1), tile.TilePageControl.GetLineText(3)},"en-US");
                DateRangeHelper.AssertDatesInThisQuarter(thisQuarterDates);
                dateRing.DateRangeControl.SelectDateRange(DateRangeTypes.LastQuarter);
                tile.WaitUntilSpinnerGone();
                var lastQuarterDates = DateRangeHelper.StringToDateTime(new []{tile.TilePageControl.GetLineText(1), tile.TilePageControl.GetLineText(3)},"en-US");
                DateRangeHelper.AssertDateInLastQuarter(lastQuarterDates);

                //Check Custom Date
                dateRing.DateRangeControl.SelectCustomDateRange(DateRangeHelper.Tomorrow, DateRangeHelper.Tomorrow.AddDays(15));
                tile.WaitUntilSpinnerGone();
                tile.TilePageControl.AssertLineText(1, DateRangeHelper.Tomorrow.ToShortDateString());
                tile.TilePageControl.AssertLineText(3, DateRangeHelper.Tomorrow.AddDays(15).ToShortDateString());

                //Check This Year
                DateRangeFilterPartTest.SelectFilterOption(home, DateRangeTypes.ThisYear,
                    "This Year");
                // The year options are chosen through DateRangeFilterPartTest.SelectFilterOption
                // with the option label rather than through SelectDateRange, and the results are
                // checked by parsing, as for quarters.
                tile.WaitUntilSpinnerGone();
                var thisYearDates = DateRangeHelper.StringToDateTime(new []{tile.TilePageControl.GetLineText(1), tile.TilePageControl.GetLineText(3)},"en-US");
                DateRangeHelper.AssertDatesInThisYear(thisYearDates);

                //Check Last Year
                DateRangeFilterPartTest.SelectFilterOption(home, DateRangeTypes.LastYear, "Last Year");
                tile.WaitUntilSpinnerGone();
                var lastYearDates = DateRangeHelper.StringToDateTime(new []{tile.TilePageControl.GetLineText(1), tile.TilePageControl.GetLineText(3)},"en-US");
                DateRangeHelper.AssertDatesInLastYear(lastYearDates);

                //Check Page Filter
                DateTime fromDateTime = DateTime.Today.AddDays(-5);
                // The page filter starts 5 days before today at midnight and ends 5 days after the
                // current time. The lines are compared as short dates, so the time part plays no
                // role. After Apply, the tile is expected to show the page range, not the custom
                // range set on the part.
                DateTime toDateTime = DateTime.Now.AddDays(5);
                home.TopBar.NavigationBar.DateRangeFilter.OpenLayer();
                home.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.SelectCustomDateRange(fromDateTime, toDateTime);
                home.TopBar.NavigationBar.DateRangeFilter.Apply();
                tile.WaitUntilSpinnerGone();
                tile.TilePageControl.AssertLineText(1, fromDateTime.ToShortDateString());
                tile.TilePageControl.AssertLineText(3, toDateTime.ToShortDateString());
            });
        }
    }
}
