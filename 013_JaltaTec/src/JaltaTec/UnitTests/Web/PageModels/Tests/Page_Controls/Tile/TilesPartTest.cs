/*
 * Drives a browser through portal pages that hold tiles parts and checks, through page-model
 * objects, how the tiles look, what clicking a tile does, and when tile values refresh. Each test
 * runs inside WebTestRunner.RunTest, which passes in a RemoteWebDriver. The test opens a HomePage
 * by ID and page name, waits for the portal spinner, fetches parts by component ID, and calls
 * SetTileTypes before reading TileControls[0] and [1] through the typed accessor for that type. A
 * click either pushes data to a report viewer part, opens a flow context menu or form dialog,
 * navigates the page, or opens a new window. The refresh tests start flows through
 * FlowEngine.StartSyncFlow and run a cleanup flow in a finally block.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Drawing;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Tile
{
    /// <summary>
    /// Unit tests for the TilesPart
    /// Comprehension to E2: TILES-5, TILES-7 ,TILES-6, TILES-15, TILES-16 TILES-17, TILES-18, TILES-19, TILES-20, TILES-21, TILES-22, TILES-23
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Tiles Controls")]
    [TestFixture]
    public class TilesPartTest : BaseUnitTest
    {
        /// <summary>
        /// Tests the below properties of TilesPart - 
        /// 1. Is Visible, Is Enable, Seprator Width, Seprator Color, Tile size, is horizontal, show icon, show icon in center, icon color, help message
        /// 
        /// Tests the below properties of TileCounter as Tile Type - 
        /// 1. Image, Tile Title, Tile Counter, Tile Content
        /// 
        /// Tests the below properties of TileList as Tile Type - 
        /// 1. Image, Bullet Style, List Item
        ///  
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest supplies the one RemoteWebDriver that the whole body uses. Every page model
            // and ContextMenu below is built on it, so a window switch made later in a test
            // changes where every following call acts until SwitchBack is called.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            { 
                // HomePage takes a fixed ID and the name of the page to open. Every component ID
                // looked up afterwards in this test is expected to be found on this page.
                HomePage page = new HomePage(driver, "3b571c30-b650-11e8-9e89-902b34b80ee3", "TilesPartWithDifferentTilePart");
                // The portal spinner is given a five-second timeout before any part is looked up.
                // Lookups made earlier could run before the parts are on the page.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Comprehension of TILES-2
                TilesPart tilesPartWithTileImage = page.GetComponentByID<TilesPart>("8f1707e3-3fca-446b-8966-5464fc2272b2");
                // SetTileTypes takes one TileType per tile, in index order. Here tile 0 is later
                // read as TileControls[0].TileCounter and tile 1 as TileControls[1].TileList in
                // the image checks.
                tilesPartWithTileImage.SetTileTypes(TileType.TileCounter, TileType.TileList);
                // This part is fetched only for its tile size check further down; none of its
                // tiles is read or clicked.
                TilesPart tilesPartWithTileTitleBarAndSmallTiles = page.GetComponentByID<TilesPart>("bf99bb8f-ee85-453e-be2d-d7ccdd5c6438");
                tilesPartWithTileImage.SetTileTypes(TileType.TileCounter, TileType.TileList);
                // The group part is the one checked for separator width and color, horizontal
                // mode, small tile size and the Container part type. Its label and HTML text tiles
                // are never opened in this test.
                TilesPart groupTilesPartWithPaddingAndSmallTiles = page.GetComponentByID<TilesPart>("98f22a96-b4e3-4738-8e56-6ae432b642ba");
                groupTilesPartWithPaddingAndSmallTiles.SetTileTypes(TileType.TileLabel, TileType.TileHTMLText);
                // This part is fetched only for its tile size. The expected 500 by 255 is wider
                // than the small-tile group part's 240 by 271.
                TilesPart groupTilesPartWithPaddingAndLargeTiles = page.GetComponentByID<TilesPart>("935a065f-d6d0-486d-abc8-391b53e7edbe");
                groupTilesPartWithPaddingAndSmallTiles.SetTileTypes(TileType.TileLabel, TileType.TileHTMLText);
                // The disabled part is expected to be visible but not enabled. It is also the
                // example for the Child part type and the Small title bar style.
                TilesPart disableTilesPart = page.GetComponentByID<TilesPart>("7662ebff-16fe-4e67-93cf-77c614893c88");
                disableTilesPart.SetTileTypes(TileType.TileCounter, TileType.TileList);
                // Only the visibility of the hidden part is checked, so none of its tiles is read.
                TilesPart hiddenTilesPart = page.GetComponentByID<TilesPart>("4269df31-b770-45ed-9c40-05f7fa53d21a");
                hiddenTilesPart.SetTileTypes(TileType.TileLabel, TileType.TileHTMLText);

                // Visible and enabled are checked as pairs: the image part must be visible and
                // enabled, the disabled part visible and not enabled, and the hidden part only not
                // visible.
                FrameworkUnitTestAssertion.Assert(tilesPartWithTileImage.IsVisible, "Fail: TilesPartWithTileImage is not visible, even after making its 'initially visible' property as true");
                FrameworkUnitTestAssertion.Assert(tilesPartWithTileImage.IsEnable, "Fail: TilesPartWithTileImage is not enable, even after making its 'initially enable' property as true");
                FrameworkUnitTestAssertion.Assert(disableTilesPart.IsVisible, "Fail: DisableTilesPart is not visible, even after making its 'initially visible' property as true");
                FrameworkUnitTestAssertion.Assert(!disableTilesPart.IsEnable, "Fail: DisableTilesPart is enable, even after making its 'initially enable' property as false");
                FrameworkUnitTestAssertion.Assert(!hiddenTilesPart.IsVisible, "Fail: HiddenTilesPart is visible, even after making its 'initially visible' property as false");

                //Comprehension of TILES-3
                FrameworkUnitTestAssertion.Assert(groupTilesPartWithPaddingAndSmallTiles.SeparatorWidth == "5px", "Fail: TilesPart seprator width does not matched. Expected is '5px' and actual is '" + groupTilesPartWithPaddingAndSmallTiles.SeparatorWidth + "'");
                // SeparatorWidth, checked just above, is compared as the exact string '5px'. The
                // color is asserted in rgba(r, g, b, a) form, so the spacing and the alpha of 1
                // must match the browser's value character for character.
                groupTilesPartWithPaddingAndSmallTiles.AssertSepratorColor("rgba(55, 255, 146, 1)");
                // Horizontal mode is checked both ways, true for the group part and false for the
                // image part. A flag that always returned the same value fails one of the two
                // checks.
                FrameworkUnitTestAssertion.Assert(groupTilesPartWithPaddingAndSmallTiles.IsHorizontal, "Fail: TilesPart is not in horizontal mode event 'Is Horizontal' property set to true.");
                FrameworkUnitTestAssertion.Assert(!tilesPartWithTileImage.IsHorizontal, "Fail: TilesPart is in horizontal mode event 'Is Horizontal' property set to false.");
                // AssertTilesSize takes a System.Drawing.Size of width then height, and each of
                // the four parts has its own value. For example, the image part expects 390 wide
                // by 131 high, and the group part with large tiles expects 500 by 255.
                tilesPartWithTileImage.AssertTilesSize(new Size(390, 131));
                tilesPartWithTileTitleBarAndSmallTiles.AssertTilesSize(new Size(380, 300));
                groupTilesPartWithPaddingAndSmallTiles.AssertTilesSize(new Size(240, 271));
                groupTilesPartWithPaddingAndLargeTiles.AssertTilesSize(new Size(500, 255));
                // IsPartTypeMatching compares against a part type name. Three parts cover three
                // names: BaseContent for the image part, Container for the group part and Child
                // for the disabled part.
                FrameworkUnitTestAssertion.Assert(tilesPartWithTileImage.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type on tilesPart. ");
                FrameworkUnitTestAssertion.Assert(groupTilesPartWithPaddingAndSmallTiles.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type on tilesPart. ");
                FrameworkUnitTestAssertion.Assert(disableTilesPart.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type on tilesPart.");
                
                //Comprehension of TILES-15
                FrameworkUnitTestAssertion.Assert(!tilesPartWithTileImage.Header.IsTitleBarHidden, "Fail: TitleBar on tilesPartWithTileImage is not visible, even after passing No to its 'Hide TitleBar' property.");
                // The two title bar styles are checked on two different parts, Small on the
                // disabled part and Large on the image part, so both values of TitleBarStyle are
                // used.
                disableTilesPart.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                tilesPartWithTileImage.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                // The help message must equal WebTestConstants.HelpMessage exactly, so the page's
                // help text and that constant have to change together.
                FrameworkUnitTestAssertion.Assert(tilesPartWithTileImage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + tilesPartWithTileImage.HelpMessage + "'");

                //Comprehension of TILES-5 Image > a, b, c, d, f
                Size imageSize = tilesPartWithTileImage.TileControls[0].TileCounter.Image.Size;
                // The image size is compared as one Size value, so both the 100 width and the 100
                // height must match.
                FrameworkUnitTestAssertion.Assert(imageSize == new Size(100, 100), "Fail: Image size does not matched expected is '100px, 100px' and actual is '" + imageSize.ToString() + "'");
                // Alignment comes back as CSS flex values rather than plain words. Vertical is
                // 'center' and horizontal is 'flex-end', which puts the image at the end of the
                // tile's main axis.
                string imageVerticalAlignment = tilesPartWithTileImage.TileControls[0].TileCounter.Image.VerticalAlignment;
                FrameworkUnitTestAssertion.Assert(imageVerticalAlignment == "center", "Fail: Image vertical alignement does not matched. Expected is 'center' and actual is '" + imageVerticalAlignment + "'");
                string imageHorizontalAlignment = tilesPartWithTileImage.TileControls[0].TileCounter.Image.HorizontalAlignment;
                FrameworkUnitTestAssertion.Assert(imageHorizontalAlignment == "flex-end", "Fail: Image horizontal alignement does not matched. Expected is 'center' and actual is '" + imageHorizontalAlignment + "'");
                // The expected source is a relative path to the image action, with an ID argument.
                // HasImage gets true as its second argument for the counter tile's image.
                string expectedImageSource = "Action/LoadImageControlImage/?id=B1839DB201A75E0C69F89808D8A704C6";
                FrameworkUnitTestAssertion.Assert(tilesPartWithTileImage.TileControls[0].TileCounter.Image.HasImage(expectedImageSource, true), "Fail: Image source does not matched");
                // The list tile has its own image path. IsImageFitToTile takes only the path, and
                // is read through TileList because SetTileTypes gave index 1 that type.
                expectedImageSource = "Action/LoadImageControlImage/?id=FAD7244C0ACB0ED0EF8AF75CE4619336";
                FrameworkUnitTestAssertion.Assert(tilesPartWithTileImage.TileControls[1].TileList.Image.IsImageFitToTile(expectedImageSource), "Fail: Image source does not matched");

                //Comprehension of TILES-16, Push Data to Control, push data either to primary selection bus or send URL value as URL param to desired URL.
                //Transfer folder on push data as single folder to selection bus for Counter Tile Type.
                tilesPartWithTileImage.TileControls[0].Click();
                // A ContextMenu is built after the click so that it looks for the menu that the
                // counter tile has just opened.
                ContextMenu actions = new ContextMenu(driver);
                // IsVisibleWithWait(5) gives the menu time to appear, and only then does
                // HasActionPresent look for the 'Run Flow' entry with the same wait value.
                FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the counter tile");
                // 'Run Flow' is the entry this counter tile must offer. The list tile clicked next
                // is instead expected to navigate the page.
                FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Run Flow", 5), "'Run Flow' action does not visible.");

                //Transfer folder on push data as single folder to selection bus for Tile List Tile Type.
                tilesPartWithTileImage.TileControls[1].Click();

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // The report viewer part is looked up only after the spinner is gone, so the
                // lookup sees the page that the list tile click loaded.
                ReportViewerPart actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                // The view mode is set to Grid before the load checks, because both checks and the
                // URL-independent data checks go through GridView.
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Two load checks come in order: first the report viewer part itself, then its
                // grid view. A failure names the layer that did not load.
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                // The target is built on Helpers.GetBaseUrl so it follows whichever server the
                // tests run against. The FolderId and pageName parameters identify the folder and
                // page that the tile must open.
                string targetUrl = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                // Contains is used instead of equality, so the current URL may carry more than the
                // target text and still pass.
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetUrl), "Unable to naivgate afte click on the TileList: Expected URL - " + "'" + targetUrl + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
            });
        }

        /// <summary>
        /// Tests the below properties of TilesPart - 
        /// 1. Push Source
        /// 
        /// Tests the below properties of TileCounter as Tile Type - 
        /// 1. Push Target, Push Data ID
        /// 
        /// </summary>
        [Test]
        public void PushDataToControlAndURLActionTypeWithCounterTile()
        { 
            // Uses one page with two tiles parts. One part's tiles push data into a report viewer
            // part and the other part's tiles open URLs in new windows; every tile in this test is
            // a counter.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // The page ID is the one ActionTypeWithCounterTile also passes, with a different
                // page name, so the two tests open different pages under the same ID.
                HomePage page = new HomePage(driver, "12c25cdd-b651-11e8-9e89-902b34b80ee3", "TileCounterWithPushDataToControlsAndUrlActionTypes");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Comprehension of TILES-7 - push data to control and URL action type
                //Comprehension of TILES-15 - tile counter
                ReportViewerPart reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");

                //Comprehension of TILES-9 - push data to control and URL action type
                //Comprehension of TILES-19 - Tile List
                TilesPart tileListWithPushDataToControlsAndUrlActionTypes = page.GetComponentByID<TilesPart>(@"8d4974d7-f3af-488c-a3d8-d815f49d64c0");
                // Both tiles of the push part are counters. Tile 0 and tile 1 push different data,
                // and the two report checks below tell them apart by their columns.
                tileListWithPushDataToControlsAndUrlActionTypes.SetTileTypes(TileType.TileCounter, TileType.TileCounter);
                    
                //Comprehension of TILES-8 - push data to control and URL action type
                //Comprehension of TILES-10- Push Data to Control, push data either to primary selection bus or send URL value as URL param to desired URL.
                //Getting values present in the table of Account
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // Only AccountID is kept from each account. The array is later sorted and compared
                // with the grid's Account Id column, so the grid must hold the accounts that
                // GetAll returns for the current user context.
                var accountsArray = accounts.Select(t => t.AccountID).ToArray();

                // Clicking tile 0 pushes data that loads the report with Last Name, Age and Is
                // Married columns into the report viewer part.
                tileListWithPushDataToControlsAndUrlActionTypes.TileControls[0].Click();

                // The report viewer part is looked up again after the click, so the checks read
                // the part as it is after the push and not the object fetched before it.
                reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridA.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.IsReportViewerPartLoaded(), "Custom data report viewer part does not loaded");
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.GridView.IsViewLoaded(), "Grid view of custom data report viewer does not loaded.");
                // Column names are expected in upper case and in this order. Is Married therefore
                // sits at index 2, which is the index passed to AssertColumnValues next.
                string[] expectedColNames = new string[] { "LAST NAME", "AGE" , "IS MARRIED" };
                reportGridA.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                // Five expected values, one per grid row in the order the grid shows them. The
                // report must return rows whose Is Married values follow this pattern.
                string[] expectedColValues = new string[] { "False", "False", "True", "True", "False" };
                // The column name 'Is Married' and the index 2 both point at the same column. They
                // must be kept in step with the column order above when either changes.
                reportGridA.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");

                //Comprehension of TILES-8 - push data to control and URL action type
                tileListWithPushDataToControlsAndUrlActionTypes.TileControls[1].Click();
                
                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // This is a new variable, but it uses the same component ID as reportGridA. It is
                // the same report viewer part, now expected to show the account report pushed by
                // tile 1.
                ReportViewerPart reportGridB = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridB.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.IsReportViewerPartLoaded(), "Account report viewer part does not loaded");
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.GridView.IsViewLoaded(), "Grid view of Account report viewer does not loaded.");
                // Account Id is the first of the two expected columns, so index 0 goes with it in
                // the value check below.
                string[] expectedColNames_ = new string[] { "ACCOUNT ID", "EMAIL ADDRESS" };
                reportGridB.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames_, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                // The service's account IDs are sorted ascending with OrderBy before the compare,
                // so the grid is expected in ascending ID order. For service IDs 3, 1, 2 the
                // expected column reads 1, 2, 3.
                reportGridB.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accountsArray.OrderBy(t => t).ToArray(), "Fail : RVSP : Report Columns 'Email Address' values not matching with expected column names after loading report by Report Selection Bus");

                //Comprehension of TILES-6, TILES-16, Push Data to Control, push data either to primary selection bus or send URL value as URL param to desired URL
                //Push data to URL on single controller Tiletype.
                TilesPart disableTilesPart = page.GetComponentByID<TilesPart>(@"d6257cf0-159b-4ee4-858e-ff1156d0c318");
                // The URL part's tiles are declared as counters here. Each click opens a new
                // window instead of changing this page.
                disableTilesPart.SetTileTypes(TileType.TileCounter, TileType.TileCounter);
                // The click on tile 0 has to open a window before SwitchToNextWindow is called on
                // the next line.
                disableTilesPart.TileControls[0].Click();

                //Comprehension of TILES-7
                NewWindowPage nwp = disableTilesPart.SwitchToNextWindow();
                // The expected address is matched with Contains on the new window's URL, so a
                // longer URL that includes this text still passes.
                string expectedURL = @"https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                // The new window is closed first, and SwitchBack then returns the driver to the
                // original page. Without SwitchBack, the next tile click would have no open window
                // to act on.
                nwp.Close();
                // SwitchBack is called on the tiles part that did the switch, which pairs it with
                // the SwitchToNextWindow call above.
                disableTilesPart.SwitchBack();

                // The second tile repeats the same window round trip with its own expected
                // address.
                disableTilesPart.TileControls[1].Click();
                nwp = disableTilesPart.SwitchToNextWindow();
                expectedURL = "https://www.facebook.com/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();
            });
        }

        /// <summary>
        /// Tests the below properties of TileCounter as Tile Type - 
        /// 1. Image Visible, Tile Title, Background, Counter, Tile Content, Alignment, Font Style, Color.
        /// 2. Flow Action using 'Run Flow' for different page.
        /// </summary>
        [Test]
        public void ActionTypeWithCounterTile()
        {
            // Checks the styling of one counter tile, then the flow actions of three more tiles
            // parts on the same page. Each check ends with NavigateBack or a dialog close so the
            // next part can be reached.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "12c25cdd-b651-11e8-9e89-902b34b80ee3", "TileCounterPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Comprehension of TILES-7
                // This will comprehend the basic properties of Tilelist - 
                // a) Tile Type
                // b) Tile Title
                // c) Icon
                // d) Alignment
                // e) Font Size
                // f) Font Family
                // g) Color
                // h) Bullet Style
                // i) List 
                TilesPart tilesPartWithColoredTileCounters = page.GetComponentByID<TilesPart>("7504b577-a8eb-411a-b411-e7ba7183be22");
                // Only tile 0's styling is asserted here. Tile 1 is still given a counter type,
                // because SetTileTypes takes a type for each of the two tiles.
                tilesPartWithColoredTileCounters.SetTileTypes(TileType.TileCounter, TileType.TileCounter);
                // The background is asserted as an rgba string with alpha 1, in the same format
                // used for every AssertColor call in this test.
                tilesPartWithColoredTileCounters.TileControls[0].TileCounter.AssertBackgroundColor("rgba(255, 191, 191, 1)");
                // The title, counter and content sections each get the same five checks: text,
                // font size, font family, alignment and color. Their values differ per section, so
                // reading the wrong section fails at least one check.
                string tileTitleText = "This is the Tile Title Text";
                string actualValue = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.TileTitle.Text;
                FrameworkUnitTestAssertion.Assert(tileTitleText == actualValue, "Fail: Tile title text does not matched. Expected is '" + tileTitleText + "' and actual is '" + actualValue + "'.");
                // The variable named expectedFontSize holds the value read from the page. The
                // expected value is the literal '36px' inside the assertion.
                string expectedFontSize = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.TileTitle.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "36px", "Fail: Tile title font size does not matched. Expected is '36px' and actual is '" + expectedFontSize + "'.");
                string expectedFontFamily = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.TileTitle.FontFamily;
                FrameworkUnitTestAssertion.Assert(expectedFontFamily == "Arial", "Fail: Tile title font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                // Alignment is compared as a CSS text value: 'right' for the title, 'left' for the
                // counter and 'center' for the content.
                string expectedFontAlignment = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.TileTitle.Alignment;
                FrameworkUnitTestAssertion.Assert(expectedFontAlignment == "right", "Fail: Tile title alignment does not matched. Expected is 'right' and actual is '" + expectedFontAlignment + "'.");
                tilesPartWithColoredTileCounters.TileControls[0].TileCounter.TileTitle.AssertColor("rgba(0, 0, 0, 1)");

                // actualValue is reused for each section's text, and the font variables are reused
                // the same way, so each value is read fresh from its own section.
                string tileCounterText = "This is Counter Part At Middle";
                actualValue = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Counter.Text;
                FrameworkUnitTestAssertion.Assert(tileCounterText == actualValue, "Fail: Tile counter text does not matched. Expected is '" + tileCounterText + "' and actual is '" + actualValue + "'.");
                expectedFontSize = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Counter.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "20px", "Fail: Tile counter font size does not matched. Expected is '20px' and actual is '" + expectedFontSize + "'.");
                expectedFontFamily = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Counter.FontFamily;
                FrameworkUnitTestAssertion.Assert(expectedFontFamily == "Arial", "Fail: Tile counter font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                expectedFontAlignment = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Counter.Alignment;
                FrameworkUnitTestAssertion.Assert(expectedFontAlignment == "left", "Fail: Tile counter alignment does not matched. Expected is 'left' and actual is '" + expectedFontAlignment + "'.");
                // The counter color is a blue, unlike the title's black, so a check that read the
                // title element here would fail.
                tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Counter.AssertColor("rgba(48, 117, 255, 1)");

                // The content section expects 20px Arial, centered, in a dark red, which differs
                // from both the title and the counter in at least one property.
                string tileContntText = "Last Line";
                actualValue = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Content.Text;
                FrameworkUnitTestAssertion.Assert(tileContntText == actualValue, "Fail: Tile content text does not matched. Expected is '" + tileContntText + "' and actual is '" + actualValue + "'.");
                expectedFontSize = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Content.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "20px", "Fail: Tile content font size does not matched. Expected is '20px' and actual is '" + expectedFontSize + "'.");
                expectedFontFamily = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Content.FontFamily;
                FrameworkUnitTestAssertion.Assert(expectedFontFamily == "Arial", "Fail: Tile content font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                expectedFontAlignment = tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Content.Alignment;
                FrameworkUnitTestAssertion.Assert(expectedFontAlignment == "center", "Fail: Tile content alignment does not matched. Expected is 'center' and actual is '" + expectedFontAlignment + "'.");
                tilesPartWithColoredTileCounters.TileControls[0].TileCounter.Content.AssertColor("rgba(191, 0, 0, 1)");

                //Comprehension of TILES-22,Flow 'Run Flow' action with different page
                TilesPart tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // Tiles in this part run flows that move to another page. Tile 0 and tile 1 lead
                // to different FolderId values in the resulting URL.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileCounter, TileType.TileCounter);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[0].Click();

                //Report viewer part.
                ReportViewerPart actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is set before the load checks, since IsViewLoaded is read through
                // GridView.
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                // The expected URL names the destination folder and the List page, on top of the
                // base URL of the test server.
                string targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the counter tile : Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                
                //Comprehension of TILES-7
                page.NavigateBack();
                // The tiles part is fetched again after NavigateBack and SetTileTypes is called on
                // the new object, because the earlier reference was taken before the page changed.
                tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileCounter, TileType.TileCounter);
                // Tile 1 opens a different folder, shown by the second FolderId in the URL
                // expected below.
                tilesPartWithFlowActionsWithDifferentPage.TileControls[1].Click();

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();

                //Report viewer part.
                actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                // Same base URL and page name as for tile 0, with the second folder's ID, so a
                // tile that opened the first folder fails here.
                targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the counter tile : Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");

                //Comprehension of TILES-7
                page.NavigateBack();

                //Comprehension of TILES-16
                //Tile Action Flow with Rule Edit and Run Flow Action Type on Counter Tile Type
                TilesPart tilesPartWithFlowActionsSingleContextMenu = page.GetComponentByID<TilesPart>("c3ebe12f-a94d-4b8b-b6ba-a8ce46b2648c");
                // Both tiles in this part open a context menu of flow actions instead of
                // navigating. Tile 0 must offer 'Run Flow' and tile 1 'Edit Rule'.
                tilesPartWithFlowActionsSingleContextMenu.SetTileTypes(TileType.TileCounter, TileType.TileCounter);
                tilesPartWithFlowActionsSingleContextMenu.TileControls[0].Click();
                // Each ContextMenu is built after its own click. A second one is made for tile 1
                // rather than reusing this object.
                ContextMenu actions = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the counter tile");
                FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Run Flow", 5), "'Run Flow' action does not visible.");

                // Tile 1 is clicked without any step that closes the first menu, and the new
                // ContextMenu must then show 'Edit Rule'.
                tilesPartWithFlowActionsSingleContextMenu.TileControls[1].Click();
                actions = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the counter tile");
                FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Edit Rule", 5), "'Edit Rule' action does not visible.");
            
                TilesPart tilesPartFlowActionsWithMultipleActionTypes = page.GetComponentByID<TilesPart>("58fcb673-6adc-45e3-bbdc-e3bbde9da373");
                // In this part, tile 0 opens a form dialog with a label and a button, and tile 1
                // opens a dialog with three number boxes and its own button.
                tilesPartFlowActionsWithMultipleActionTypes.SetTileTypes(TileType.TileCounter, TileType.TileCounter);
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[0].Click();
                // Ten seconds are allowed here, twice the page-load wait, before the dialog is
                // wrapped and its controls are looked up.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // FormDialog is built from the page. The dialog's controls are then found by
                // component ID through the dialog object, not through the page.
                FormDialog actualFormDialog = new FormDialog(page);
                SilverLabel label = actualFormDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton okButton = actualFormDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                // The label text must equal 'Selenium Label Test' exactly; this is the only check
                // made on the first dialog.
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");

                // The first dialog is closed before tile 1 is clicked, so the next FormDialog
                // finds the number-box dialog and not the label dialog.
                actualFormDialog.CloseFormDialog();
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[1].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                actualFormDialog = new FormDialog(page);
                // The spinner wait comes after the dialog is wrapped and before the number boxes
                // are looked up, so the lookups see the dialog after it has loaded.
                page.WaitUntilSpinnerGone();
                SilverNumberBox intNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton okButtonNumberBoxes = actualFormDialog.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");
                // IsLoaded is checked before any value is read, so a control that did not load
                // fails with its own message instead of a value mismatch.
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: intNumberBox control is not loaded");
                // All three boxes start at zero, each read through its own typed getter: int 0,
                // decimal 0.00m and double 0.0.
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 0, "IntNumberBox Expected 0 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 0.00m, "DecimalNumberBox Expected 0.00 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 0.0, "DoubleNumberBox Expected 0.00 recieved " + doubleNumberBox.Text);

                // New values go in through the typed setters, one per numeric kind: 80 for the int
                // box, 9.99m for the decimal box and 87.33 for the double box.
                intNumberBox.ValueAsInt = 80;
                decimalNumberBox.ValueAsDecimal = 9.99m;
                doubleNumberBox.ValueAsDouble = 87.33;
                // The OK button of the number-box dialog submits the form that holds the three
                // values.
                okButtonNumberBoxes.Click();
                actualFormDialog.WaitForFormSubmit(); //because it prints to the label on form submit, wait until this is done before going to next step.

                // The number boxes are looked up again after submit and must hold the values they
                // were given. The decimal compare uses an m literal, so 9.99 is exact; the double
                // is compared with == against the same 87.33 literal.
                SilverLabel valueLabel = actualFormDialog.GetComponentByID<SilverLabel>("503310b7-931c-4a9c-ad75-ca2a857ebbb9");
                intNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                decimalNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                doubleNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: intNumberBox control is not loaded");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 80, "IntNumberBoxAfterSubmit Expected 80 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 9.99m, "DecimalNumberBoxAfterSubmit Expected 9.99 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 87.33, "DoubleNumberBoxAfterSubmit Expected 87.33 recieved " + doubleNumberBox.Text);
            });
        }
        
        /// <summary>
        /// Tests the below properties of TileList as Tile Type, in TileList components will be shown with All and Current Folder with Sub Folders.
        /// 1. Push Data to Url Target with Sending URL param , Push Data when another control
        /// 2. Flow Action using 'Run Flow' for different page.
        ///
        /// </summary>
        [Test]
        public void PushDataToControlAndURLActionTypeWithTileList()
        {
            // Repeats the push and URL checks of the counter test with list tiles. The component
            // IDs, report viewer part, expected columns and expected addresses are the same; only
            // the page ID, page name and tile types change.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "905ee4cd-b81a-11e8-9e89-902b34b80ee3", "TileListWithPushDataToControlsAndUrlActionTypes");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Comprehension of TILES-10
                //Comprehension of TILES-14, Push Data to Control,  push data either to primary selection bus or send URL value as URL param to desired URL
                //Push Data as Every Action
                ReportViewerPart reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                TilesPart tileListWithPushDataToControlsAndUrlActionTypes = page.GetComponentByID<TilesPart>(@"8d4974d7-f3af-488c-a3d8-d815f49d64c0");
                // Both tiles are declared TileList. The component ID is the same one the counter
                // test used, on a different page.
                tileListWithPushDataToControlsAndUrlActionTypes.SetTileTypes(TileType.TileList, TileType.TileList);

                //Getting values present in the table of Account
                //Comprehension of TILES-8 - push data to control and URL action type
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // Account IDs are collected before any click, so the expected values come from the
                // service and not from the page under test.
                var accountsArray = accounts.Select(t => t.AccountID).ToArray();
                tileListWithPushDataToControlsAndUrlActionTypes.TileControls[0].Click(); //Transfer folder on push data as every action.
                
                //Reports are loading asynchronously so need to wait for page refresh with selected folder.
                page.WaitUntilSpinnerGone();
                // This lookup follows the spinner wait, so it gets the report as loaded by tile 0.
                // Switching to Grid comes before the GridView checks.
                reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridA.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                // The column order is the same as in the counter test, so index 2 again means Is
                // Married in the value check.
                string[] expectedColNames = new string[] { "LAST NAME", "AGE" , "IS MARRIED" };
                reportGridA.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                string[] expectedColValues = new string[] { "False", "False", "True", "True", "False" };
                reportGridA.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");

                //Comprehension of TILES-8 - push data to control and URL action type
                tileListWithPushDataToControlsAndUrlActionTypes.TileControls[1].Click();

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // The same component ID is looked up a second time, now expected to show the two
                // account columns.
                ReportViewerPart reportGridB = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridB.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string[] expectedColNames_ = new string[] { "ACCOUNT ID", "EMAIL ADDRESS" };
                reportGridB.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames_, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                // The IDs are sorted ascending again, so the grid must show the accounts in
                // ascending ID order.
                reportGridB.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accountsArray.OrderBy(t => t).ToArray(), "Fail : RVSP : Report Columns 'Email Address' values not matching with expected column names after loading report by Report Selection Bus");

                //Comprehension of TILES-6, TILES-16, Push Data to Control, push data either to primary selection bus or send URL value as URL param to desired URL
                //Push data to URL on single controller Tiletype.
                TilesPart disableTilesPart = page.GetComponentByID<TilesPart>(@"d6257cf0-159b-4ee4-858e-ff1156d0c318");
                // The URL part's tiles are declared TileList here. Each click opens a window,
                // which is closed and switched back from before the next click.
                disableTilesPart.SetTileTypes(TileType.TileList, TileType.TileList);
                disableTilesPart.TileControls[0].Click();
                
                //Comprehension of TILES-7
                NewWindowPage nwp = disableTilesPart.SwitchToNextWindow();
                string expectedURL = @"https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                // Close comes before SwitchBack, so the driver leaves the new window closed and
                // lands back on the tiles page.
                nwp.Close();
                disableTilesPart.SwitchBack();

                disableTilesPart.TileControls[1].Click();
                nwp = disableTilesPart.SwitchToNextWindow();
                expectedURL = "https://www.facebook.com/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();
            });
        }

        /// <summary>
        /// Tests the below properties of TileList as Tile Type - 
        /// 1. Image Visible,  Tile Title, Background, Content, Alignment, Font Style, Color, Bullet Style, Tile List.
        /// 2. Flow Action using 'Run Flow' for different page.
        ///
        /// </summary>
        [Test]
        public void ActionTypeWithTileList()
        {
            // Checks one list tile's styling, then runs the same navigation, context menu and
            // dialog sequences as the counter test, with TileList as the type for every part.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "905ee4cd-b81a-11e8-9e89-902b34b80ee3", "TileListPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Comprehension of TILES-7
                // This will comprehend the basic properties of Tilelist - 
                // a) Tile Type
                // b) Tile Title
                // c) Icon
                // d) Alignment
                // e) Font Size
                // f) Font Family
                // g) Color
                // h) Bullet Style
                // i) List 
                TilesPart tilesPartWithColoredTileLists = page.GetComponentByID<TilesPart>("7504b577-a8eb-411a-b411-e7ba7183be22");
                // A TileList is read through three sections: TileTitle, List and Content. The List
                // section adds bullet and item checks that counter tiles do not have.
                tilesPartWithColoredTileLists.SetTileTypes(TileType.TileList, TileType.TileList);
                tilesPartWithColoredTileLists.TileControls[0].TileList.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                // The title checks match the counter test value for value: same text, 36px, Arial,
                // right alignment and black.
                string tileTitleText = "This is the Tile Title Text";
                string actualValue = tilesPartWithColoredTileLists.TileControls[0].TileList.TileTitle.Text;
                FrameworkUnitTestAssertion.Assert(tileTitleText == actualValue, "Fail: Tile title text does not matched. Expected is '" + tileTitleText + "' and actual is '" + actualValue + "'.");
                string expectedFontSize = tilesPartWithColoredTileLists.TileControls[0].TileList.TileTitle.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "36px", "Fail: Tile title font size does not matched. Expected is '36px' and actual is '" + expectedFontSize + "'.");
                string expectedFontFamily = tilesPartWithColoredTileLists.TileControls[0].TileList.TileTitle.FontFamily;
                FrameworkUnitTestAssertion.Assert(expectedFontFamily == "Arial", "Fail: Tile title font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                string expectedFontAlignment = tilesPartWithColoredTileLists.TileControls[0].TileList.TileTitle.Alignment;
                FrameworkUnitTestAssertion.Assert(expectedFontAlignment == "right", "Fail: Tile title alignment does not matched. Expected is 'right' and actual is '" + expectedFontAlignment + "'.");
                tilesPartWithColoredTileLists.TileControls[0].TileList.TileTitle.AssertColor("rgba(0, 0, 0, 1)");

                // The list font size is 15px, smaller than the 20px content and the 36px title.
                expectedFontSize = tilesPartWithColoredTileLists.TileControls[0].TileList.List.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "15px", "Fail: Tile list font size does not matched. Expected is '15px' and actual is '" + expectedFontSize + "'.");
                expectedFontFamily = tilesPartWithColoredTileLists.TileControls[0].TileList.List.FontFamily;
                // Contains is used for the list's font family, so a family value that includes
                // Arial among other names passes, while the title and content require exactly
                // 'Arial'.
                FrameworkUnitTestAssertion.Assert(expectedFontFamily.Contains("Arial"), "Fail: Tile list font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                tilesPartWithColoredTileLists.TileControls[0].TileList.List.AssertColor("rgba(0, 0, 0, 1)");
                tilesPartWithColoredTileLists.TileControls[0].TileList.List.IsBulletStyleMatched("•");
                // Each expected item starts with the bullet character, so AssertItems checks the
                // bullet and the text together, as in '• Bullet' and then '• Dash'.
                tilesPartWithColoredTileLists.TileControls[0].TileList.List.AssertItems(new string[] { "• Bullet", "• Dash" }, "List item does not matched");

                // The content section expects the same text, size, family, alignment and color as
                // the counter tile's content.
                string tileContntText = "Last Line";
                actualValue = tilesPartWithColoredTileLists.TileControls[0].TileList.Content.Text;
                FrameworkUnitTestAssertion.Assert(tileContntText == actualValue, "Fail: Tile content text does not matched. Expected is '" + tileContntText + "' and actual is '" + actualValue + "'.");
                expectedFontSize = tilesPartWithColoredTileLists.TileControls[0].TileList.Content.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "20px", "Fail: Tile content font size does not matched. Expected is '20px' and actual is '" + expectedFontSize + "'.");
                expectedFontFamily = tilesPartWithColoredTileLists.TileControls[0].TileList.Content.FontFamily;
                FrameworkUnitTestAssertion.Assert(expectedFontFamily == "Arial", "Fail: Tile content font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                expectedFontAlignment = tilesPartWithColoredTileLists.TileControls[0].TileList.Content.Alignment;
                FrameworkUnitTestAssertion.Assert(expectedFontAlignment == "center", "Fail: Tile content alignment does not matched. Expected is 'center' and actual is '" + expectedFontAlignment + "'.");
                tilesPartWithColoredTileLists.TileControls[0].TileList.Content.AssertColor("rgba(191, 0, 0, 1)");

                // Comprehension of TILES-7
                //Comprehension of TILES-22, Flow 'Run Flow' action with different page
                TilesPart tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // The different-page part is declared TileList here, and its two tiles must open
                // the same two folders as in the counter test.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileList, TileType.TileList);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[0].Click(); //Transfer folder on push data as every action.

                //Report viewer part.
                ReportViewerPart actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the TileList: Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                // NavigateBack returns to the tiles page before the same part is used again.
                page.NavigateBack();

                //Comprehension of TILES-7
                tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // Types are set again on the freshly fetched object, because the earlier one came
                // from the page before navigation.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileList, TileType.TileList);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[1].Click();

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();

                //Report viewer part.
                actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the TileList: Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                page.NavigateBack();

                //Comprehension of TILES-6, TILES-16
                TilesPart tilesPartWithFlowActionsSingleContextMenu = page.GetComponentByID<TilesPart>("c3ebe12f-a94d-4b8b-b6ba-a8ce46b2648c");
                // The context-menu part is declared TileList; its two tiles must offer the same
                // two actions as the counter tiles.
                tilesPartWithFlowActionsSingleContextMenu.SetTileTypes(TileType.TileList, TileType.TileList);
                tilesPartWithFlowActionsSingleContextMenu.TileControls[0].Click(); //Transfer folder on push data as every action.
            
                // A new ContextMenu follows each click, and the second one is built again after
                // tile 1 below.
                ContextMenu actions = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileList.");
                FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Run Flow", 5), "'Run Flow' action does not visible.");
                tilesPartWithFlowActionsSingleContextMenu.TileControls[1].Click(); //Transfer folder on push data as every action.
                actions = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileList.");
                FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Edit Rule", 5), "'Edit Rule' action does not visible.");

                //Comprehension of TILES-7
                TilesPart tilesPartFlowActionsWithMultipleActionTypes = page.GetComponentByID<TilesPart>("58fcb673-6adc-45e3-bbdc-e3bbde9da373");
                // The dialog part is declared TileList; tile 0 again opens the label dialog and
                // tile 1 the number-box dialog.
                tilesPartFlowActionsWithMultipleActionTypes.SetTileTypes(TileType.TileList, TileType.TileList);
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[0].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FormDialog flowTileListRunFlowForm = new FormDialog(page);
                SilverLabel label = flowTileListRunFlowForm.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton okButton = flowTileListRunFlowForm.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");
                
                flowTileListRunFlowForm.CloseFormDialog();
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[1].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                flowTileListRunFlowForm = new FormDialog(page);
                // Here the spinner wait goes through the dialog object rather than the page,
                // before the number boxes are looked up.
                flowTileListRunFlowForm.WaitUntilSpinnerGone();

                SilverNumberBox intNumberBox = flowTileListRunFlowForm.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = flowTileListRunFlowForm.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = flowTileListRunFlowForm.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton okButtonNumberBoxes = flowTileListRunFlowForm.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: 'intNumberBox' is not loaded");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 0, "IntNumberBox Expected 0 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 0.00m, "DecimalNumberBox Expected 0.00 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 0.0, "DoubleNumberBox Expected 0.00 recieved " + doubleNumberBox.Text);

                intNumberBox.ValueAsInt = 80;
                decimalNumberBox.ValueAsDecimal = 9.99m;
                doubleNumberBox.ValueAsDouble = 87.33;
                // OK submits the three new values: 80, 9.99m and 87.33.
                okButtonNumberBoxes.Click();
                // After OK, this test waits through the dialog's WaitUntilSpinnerGone rather than
                // WaitForFormSubmit, and then reads the values back.
                flowTileListRunFlowForm.WaitUntilSpinnerGone();

                SilverLabel valueLabel = flowTileListRunFlowForm.GetComponentByID<SilverLabel>("503310b7-931c-4a9c-ad75-ca2a857ebbb9");
                intNumberBox = flowTileListRunFlowForm.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                decimalNumberBox = flowTileListRunFlowForm.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                doubleNumberBox = flowTileListRunFlowForm.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: 'intNumberBox' is not loaded");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 80, "IntNumberBoxAfterSubmit Expected 80 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 9.99m, "DecimalNumberBoxAfterSubmit Expected 9.99 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 87.33, "DoubleNumberBoxAfterSubmit Expected 87.33 recieved " + doubleNumberBox.Text);
            });
        }

        /// <summary> 
        /// Tests the below properties of TileDoubleList as Tile Type, in TileDoubleList components will be shown with All and Current Folder with Sub Folders.
        /// 1. Push Data to Url Target with Sending URL param , Push Data when another control
        /// 2. Flow Action using 'Run Flow' for different page.
        /// </summary>
        [Test]
        public void PushDataToControlAndURLActionTypeWithTileDoubleList()
        {
            // A third run of the push and URL sequence, with TileDoubleList as the tile type and
            // the same expected report data and addresses.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "643efabd-bb1c-11e8-9e8b-902b34b80ee3", "TileDoubleListWithPushDataToControlsAndUrlActionTypes");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Comprehension of TILES-11
                //Comprehension of TILES-14
                //Push Data as Every Action
                ReportViewerPart reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                TilesPart tileDoubleListWithPushDataToControlsAndUrlActionTypes = page.GetComponentByID<TilesPart>(@"8d4974d7-f3af-488c-a3d8-d815f49d64c0");
                // Both tiles are declared TileDoubleList, on the same component ID the counter and
                // list tests use.
                tileDoubleListWithPushDataToControlsAndUrlActionTypes.SetTileTypes(TileType.TileDoubleList, TileType.TileDoubleList);

                //Getting values present in the table of Account
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // IDs are taken from the service before any click, to compare with the Account Id
                // column later.
                var accountsArray = accounts.Select(t => t.AccountID).ToArray();
                tileDoubleListWithPushDataToControlsAndUrlActionTypes.TileControls[0].Click(); //Transfer folder on push data as every action.

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // The report is looked up after the spinner clears from tile 0's push, then set to
                // Grid for the GridView checks.
                reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridA.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string[] expectedColNames = new string[] { "LAST NAME", "AGE" , "IS MARRIED" };
                reportGridA.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                string[] expectedColValues = new string[] { "False", "False", "True", "True", "False" };
                reportGridA.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");
                
                //Comprehension of TILES-8 - push data to control and URL action type
                tileDoubleListWithPushDataToControlsAndUrlActionTypes.TileControls[1].Click();
                
                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // Same component ID again, now expected to hold the account report pushed by tile
                // 1.
                ReportViewerPart reportGridB = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridB.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string[] expectedColNames_ = new string[] { "ACCOUNT ID", "EMAIL ADDRESS" };
                reportGridB.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames_, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                // The sorted IDs mean the grid must show accounts in ascending ID order, with
                // Account Id at index 0.
                reportGridB.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accountsArray.OrderBy(t => t).ToArray(), "Fail : RVSP : Report Columns 'Email Address' values not matching with expected column names after loading report by Report Selection Bus");
                
                //Comprehension of TILES-6, TILES-16, Push Data to Control, push data either to primary selection bus or send URL value as URL param to desired URL
                //Push data to URL on single controller Tiletype.
                TilesPart disableTilesPart = page.GetComponentByID<TilesPart>(@"d6257cf0-159b-4ee4-858e-ff1156d0c318");
                // The URL tiles are declared TileDoubleList; the window round trip is the same as
                // for the other tile types.
                disableTilesPart.SetTileTypes(TileType.TileDoubleList, TileType.TileDoubleList);
                disableTilesPart.TileControls[0].Click();

                //Comprehension of TILES-7
                NewWindowPage nwp = disableTilesPart.SwitchToNextWindow();
                string expectedURL = @"https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();

                disableTilesPart.TileControls[1].Click();
                nwp = disableTilesPart.SwitchToNextWindow();
                expectedURL = "https://www.facebook.com/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();
            });
        }

        /// <summary>
        /// Tests the below properties of TileDoubleList as Tile Type - 
        /// 1. Image Visible,  Tile Title, Background, Content, Alignment, Font Style, Color, Bullet Style, Tile Double List.
        /// 2. Flow Action using 'Run Flow' for different page.
        /// </summary>
        [Test]
        public void ActionTypeWithTileDoubleList()
        {
            // Checks one double-list tile's styling, then the navigation, context menu and dialog
            // sequences used for the other tile types, with TileDoubleList for every part.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "643efabd-bb1c-11e8-9e8b-902b34b80ee3", "TileDoubleListPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Comprehension of TILES-7
                // This will comprehend the basic properties of Tilelist - 
                // a) Tile Type
                // b) Tile Title
                // c) Icon
                // d) Alignment
                // e) Font Size
                // f) Font Family
                // g) Color
                // h) Bullet Style
                // i) Left List and Right List 
                TilesPart tilesPartWithColoredTileDoubleList = page.GetComponentByID<TilesPart>("7504b577-a8eb-411a-b411-e7ba7183be22");
                // TileDoubleList exposes LeftList and RightList instead of one List. Only the left
                // list gets the font and color checks.
                tilesPartWithColoredTileDoubleList.SetTileTypes(TileType.TileDoubleList, TileType.TileDoubleList);
                tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                string tileTitleText = "This is the Tile Title Text";
                string actualValue = tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.TileTitle.Text;
                FrameworkUnitTestAssertion.Assert(tileTitleText == actualValue, "Fail: Tile title text does not matched. Expected is '" + tileTitleText + "' and actual is '" + actualValue + "'.");
                string expectedFontSize = tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.TileTitle.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "36px", "Fail: Tile title font size does not matched. Expected is '36px' and actual is '" + expectedFontSize + "'.");
                string expectedFontFamily = tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.TileTitle.FontFamily;
                FrameworkUnitTestAssertion.Assert(expectedFontFamily == "Arial", "Fail: Tile title font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                string expectedFontAlignment = tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.TileTitle.Alignment;
                FrameworkUnitTestAssertion.Assert(expectedFontAlignment == "right", "Fail: Tile title alignment does not matched. Expected is 'right' and actual is '" + expectedFontAlignment + "'.");
                tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.TileTitle.AssertColor("rgba(0, 0, 0, 1)");

                // The left list is read at 15px, like the single list in the TileList test.
                expectedFontSize = tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.LeftList.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "15px", "Fail: Tile double list font size does not matched. Expected is '15px' and actual is '" + expectedFontSize + "'.");
                expectedFontFamily = tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.LeftList.FontFamily;
                FrameworkUnitTestAssertion.Assert(expectedFontFamily.Contains("Arial"), "Fail: Tile double list font family does not matched. Expected is 'Arial' and actual is '" + expectedFontFamily + "'.");
                tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.LeftList.AssertColor("rgba(0, 0, 0, 1)");
                tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.LeftList.IsBulletStyleMatched("•");
                // The left items are Bullet and Dash and the right items are Number and None, each
                // with a leading bullet, so items placed on the wrong side fail.
                tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.LeftList.AssertItems(new string[] { "• Bullet", "• Dash" }, "Fail: Left List item does not matched");
                tilesPartWithColoredTileDoubleList.TileControls[0].TileDoubleList.RightList.AssertItems(new string[] { "• Number", "• None" }, "Fail: Right List item does not matched");

                //Comprehension of TILES-22, Flow 'Run Flow' action with different page
                TilesPart tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // The different-page part is declared TileDoubleList, and its tiles must open the
                // same two folders as before.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileDoubleList, TileType.TileDoubleList);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[0].Click(); //Transfer folder on push data as every action.

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();

                //Report viewer part.
                ReportViewerPart actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the TileDoubleList: Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                // NavigateBack brings the tiles page back, so the part is fetched again below
                // before tile 1 is clicked.
                page.NavigateBack();

                //Comprehension of TILES-7
                tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // SetTileTypes is applied to the new object, because types set on the old one do
                // not carry over to it.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileDoubleList, TileType.TileDoubleList);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[1].Click();
                
                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();

                //Report viewer part.
                actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the TileDoubleList: Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                page.NavigateBack();

                //Comprehension of TILES-7
                TilesPart tilesPartWithFlowActionsSingleContextMenu = page.GetComponentByID<TilesPart>("c3ebe12f-a94d-4b8b-b6ba-a8ce46b2648c");
                // The context-menu tiles are declared TileDoubleList, and the expected actions are
                // again 'Run Flow' then 'Edit Rule'.
                tilesPartWithFlowActionsSingleContextMenu.SetTileTypes(TileType.TileDoubleList, TileType.TileDoubleList);
                tilesPartWithFlowActionsSingleContextMenu.TileControls[0].Click(); //Transfer folder on push data as every action.
                
                ContextMenu actions = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileDoubleList.");
                FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Run Flow", 5), "'Run Flow' action does not visible.");
               
                tilesPartWithFlowActionsSingleContextMenu.TileControls[1].Click(); //Transfer folder on push data as every action.
                actions = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileDoubleList.");
                FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Edit Rule", 5), "'Edit Rule' action does not visible.");

                //Comprehension of TILES-7
                TilesPart tilesPartFlowActionsWithMultipleActionTypes = page.GetComponentByID<TilesPart>("58fcb673-6adc-45e3-bbdc-e3bbde9da373");
                // The dialog part is declared TileDoubleList; tile 0 opens the label dialog and
                // tile 1 the number boxes.
                tilesPartFlowActionsWithMultipleActionTypes.SetTileTypes(TileType.TileDoubleList, TileType.TileDoubleList);
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[0].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FormDialog flowTileDoubleListRunFlowForm = new FormDialog(page);
                SilverLabel label = flowTileDoubleListRunFlowForm.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton okButton = flowTileDoubleListRunFlowForm.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");

                flowTileDoubleListRunFlowForm.CloseFormDialog();
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[1].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                flowTileDoubleListRunFlowForm = new FormDialog(page);
                // The dialog's spinner wait comes before the number boxes are looked up, as in the
                // TileList test.
                flowTileDoubleListRunFlowForm.WaitUntilSpinnerGone();
                SilverNumberBox intNumberBox = flowTileDoubleListRunFlowForm.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = flowTileDoubleListRunFlowForm.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = flowTileDoubleListRunFlowForm.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton okButtonNumberBoxes = flowTileDoubleListRunFlowForm.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: intNumberBox control is not loaded");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 0, "IntNumberBox Expected 0 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 0.00m, "DecimalNumberBox Expected 0.00 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 0.0, "DoubleNumberBox Expected 0.00 recieved " + doubleNumberBox.Text);

                intNumberBox.ValueAsInt = 80;
                decimalNumberBox.ValueAsDecimal = 9.99m;
                doubleNumberBox.ValueAsDouble = 87.33;
                okButtonNumberBoxes.Click();
                flowTileDoubleListRunFlowForm.WaitForFormSubmit(); //because it prints to the label on form submit, wait until this is done before going to next step.

                SilverLabel valueLabel = flowTileDoubleListRunFlowForm.GetComponentByID<SilverLabel>("503310b7-931c-4a9c-ad75-ca2a857ebbb9");
                intNumberBox = flowTileDoubleListRunFlowForm.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                decimalNumberBox = flowTileDoubleListRunFlowForm.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                doubleNumberBox = flowTileDoubleListRunFlowForm.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                FrameworkUnitTestAssertion.Assert(intNumberBox.IsLoaded, "Fail: intNumberBox control is not loaded");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 80, "IntNumberBoxAfterSubmit Expected 80 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 9.99m, "DecimalNumberBoxAfterSubmit Expected 9.99 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 87.33, "DoubleNumberBoxAfterSubmit Expected 87.33 recieved " + doubleNumberBox.Text);
            });
        }

        /// <summary>
        /// Tests the below properties of TileHTMLText as Tile Type - 
        /// 1. Image Visible, Tile Title, Background, Text, Alignment, Font Style, Color.
        /// 2. Push Data to Url Target , Push Data to Control and No push data.
        /// </summary>
        [Test]
        public void PushDataToControlAndURLActionTypeWithTileHTMLText()
        {
            // The push and URL sequence with HTML text tiles. It expects the same report data and
            // the same two addresses as the other tile types.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "3e4b2e63-bb21-11e8-9e8b-902b34b80ee3", "TileHTMLTextWithPushDataToControlsAndUrlActionTypes");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Comprehension of TILES-12
                ReportViewerPart reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                // The push part is fetched by the same component ID as in the other push tests.
                TilesPart tileHTMLTextWithPushDataToControlsAndUrlActionTypes =
                    page.GetComponentByID<TilesPart>(@"8d4974d7-f3af-488c-a3d8-d815f49d64c0");
                // Both tiles are declared TileHTMLText so TileControls can index them for the
                // clicks.
                tileHTMLTextWithPushDataToControlsAndUrlActionTypes.SetTileTypes(TileType.TileHTMLText, TileType.TileHTMLText);

                //Getting values present in the table of Account
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // The expected Account Id values are collected from the service before the clicks.
                var accountsArray = accounts.Select(t => t.AccountID).ToArray();
                tileHTMLTextWithPushDataToControlsAndUrlActionTypes.TileControls[0].Click(); //Transfer folder on push data as every action.

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // This lookup follows the spinner wait that comes after tile 0's push; Grid mode
                // is set before the load checks.
                reportGridA = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridA.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportGridA.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string[] expectedColNames = new string[] { "LAST NAME", "AGE" , "IS MARRIED" };
                reportGridA.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                string[] expectedColValues = new string[] { "False", "False", "True", "True", "False" };
                reportGridA.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");
                
                //Comprehension of TILES-8 - push data to control and URL action type
                tileHTMLTextWithPushDataToControlsAndUrlActionTypes.TileControls[1].Click();
                
                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // The second lookup of the same part must show the account columns after tile 1's
                // push.
                ReportViewerPart reportGridB = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridB.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string[] expectedColNames_ = new string[] { "ACCOUNT ID", "EMAIL ADDRESS" };
                reportGridB.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames_, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                reportGridB.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accountsArray.OrderBy(t => t).ToArray(), "Fail : RVSP : Report Columns 'Email Address' values not matching with expected column names after loading report by Report Selection Bus");

                //Comprehension of TILES-6, TILES-16, Push Data to Control, push data either to primary selection bus or send URL value as URL param to desired URL
                //Push data to URL on single controller Tiletype.
                TilesPart disableTilesPart = page.GetComponentByID<TilesPart>(@"d6257cf0-159b-4ee4-858e-ff1156d0c318");
                // The URL tiles are declared TileHTMLText; each click opens one window, which is
                // closed before the next click.
                disableTilesPart.SetTileTypes(TileType.TileHTMLText, TileType.TileHTMLText);
                disableTilesPart.TileControls[0].Click();

                // The new window's URL must contain the first expected address for tile 0.
                NewWindowPage nwp = disableTilesPart.SwitchToNextWindow();
                string expectedURL = @"https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();

                disableTilesPart.TileControls[1].Click();
                nwp = disableTilesPart.SwitchToNextWindow();
                expectedURL = "https://www.facebook.com/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();
            });
        }

        /// <summary>
        /// Tests the below properties of TileHTMLText as Tile Type - 
        /// 1. Image Visible, Tile Title, Background, Text, Alignment, Font Style, Color.
        /// 2. Flow Action using 'Run Flow' for different page.
        /// </summary>
        [Test]
        public void ActionTypeWithTileHTMLText()
        {
            // Checks one HTML text tile's text and inline styling, then the navigation, context
            // menu and dialog sequences with TileHTMLText for every part.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "3e4b2e63-bb21-11e8-9e8b-902b34b80ee3", "TileHTMLTextPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Comprehension of TILES-7
                // This will comprehend the basic properties of Tilelist - 
                // a) Tile Type
                // b) Tile Title
                // c) HTML Text
                // d) Alignment
                // e) Font Size
                // f) Font Family
                // g) Color
                // h) Background color
                TilesPart tilesPartWithColoredTileHTMLTexts = page.GetComponentByID<TilesPart>("7504b577-a8eb-411a-b411-e7ba7183be22");
                // HTML text tiles have no title, counter or list sections; the checks read a
                // single Text plus style queries on it.
                tilesPartWithColoredTileHTMLTexts.SetTileTypes(TileType.TileHTMLText, TileType.TileHTMLText);
                tilesPartWithColoredTileHTMLTexts.TileControls[0].TileHTMLText.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                // The HTML tile's text must match exactly, and then bold, italic, underline and
                // color are each checked by passing the same text to the tile.
                string htmlTextValue = "This is HtmlText At Middle";
                string actualValue = tilesPartWithColoredTileHTMLTexts.TileControls[0].TileHTMLText.Text;
                FrameworkUnitTestAssertion.Assert(actualValue == htmlTextValue, "Fail: Html text value does not matched. Expected is '" + htmlTextValue + "' and actual is '" + actualValue + "'");
                // Each style check returns a bool for the given text, so every one of the four
                // styles must be present on it.
                FrameworkUnitTestAssertion.Assert(tilesPartWithColoredTileHTMLTexts.TileControls[0].TileHTMLText.HasBold(htmlTextValue), "Fail: Html text not in bold.");
                FrameworkUnitTestAssertion.Assert(tilesPartWithColoredTileHTMLTexts.TileControls[0].TileHTMLText.HasItalic(htmlTextValue), "Fail: Html text not in italic.");
                FrameworkUnitTestAssertion.Assert(tilesPartWithColoredTileHTMLTexts.TileControls[0].TileHTMLText.HasUnderline(htmlTextValue), "Fail: Html text not having underline.");
                // The color here is a hex string '#008000', unlike the rgba strings that
                // AssertColor takes elsewhere.
                FrameworkUnitTestAssertion.Assert(tilesPartWithColoredTileHTMLTexts.TileControls[0].TileHTMLText.HasColor(htmlTextValue, "#008000"), "Fail: Html text not in '#008000' color.");

                //Comprehension of TILES-22,Flow 'Run Flow' action with different page
                TilesPart tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // The different-page part is declared TileHTMLText, and its tiles must open the
                // same two folders as the other tile types.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileHTMLText, TileType.TileHTMLText);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[0].Click();

                //Report viewer part.
                ReportViewerPart actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the TileHTMLText : Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                page.NavigateBack();

                //Comprehension of TILES-7
                tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // The part is fetched again after NavigateBack and given its types before tile 1
                // is clicked.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileHTMLText, TileType.TileHTMLText);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[1].Click();
                // Here the spinner wait comes right after the click, before the report viewer part
                // is looked up.
                page.WaitUntilSpinnerGone();
                
                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                //Report viewer part.
                actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate afte click on the TileHTMLText : Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                page.NavigateBack();

                //Comprehension of TILES-16
                TilesPart tilesPartWithFlowActionsSingleContextMenu = page.GetComponentByID<TilesPart>("c3ebe12f-a94d-4b8b-b6ba-a8ce46b2648c");
                // The context-menu tiles are declared TileHTMLText; tile 0 must offer 'Run Flow'
                // and tile 1 'Edit Rule'.
                tilesPartWithFlowActionsSingleContextMenu.SetTileTypes(TileType.TileHTMLText, TileType.TileHTMLText);
                tilesPartWithFlowActionsSingleContextMenu.TileControls[0].Click(); //Transfer folder on push data as every action.
                ContextMenu actionsCounter = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionsCounter.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileHTMLText.");
                FrameworkUnitTestAssertion.Assert(actionsCounter.HasActionPresent("Run Flow", 5), "'Run Flow' action does not visible.");
                tilesPartWithFlowActionsSingleContextMenu.TileControls[1].Click(); //Transfer folder on push data as every action.
                actionsCounter = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionsCounter.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileHTMLText.");
                FrameworkUnitTestAssertion.Assert(actionsCounter.HasActionPresent("Edit Rule", 5), "'Edit Rule' action does not visible.");

                //Comprehension of TILES-7
                TilesPart tilesPartFlowActionsWithMultipleActionTypes = page.GetComponentByID<TilesPart>("58fcb673-6adc-45e3-bbdc-e3bbde9da373");
                // The dialog part is declared TileHTMLText; tile 0 opens the label dialog and tile
                // 1 the number boxes.
                tilesPartFlowActionsWithMultipleActionTypes.SetTileTypes(TileType.TileHTMLText, TileType.TileHTMLText);
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[0].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FormDialog actualFormDialog = new FormDialog(page);
                SilverLabel label = actualFormDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton okButton = actualFormDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");

                actualFormDialog.CloseFormDialog();
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[1].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The number boxes are read as soon as the new FormDialog exists, after the
                // ten-second portal spinner wait above.
                actualFormDialog = new FormDialog(page);
                SilverNumberBox intNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton okButtonNumberBoxes = actualFormDialog.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 0, "IntNumberBox Expected 0 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 0.00m, "DecimalNumberBox Expected 0.00 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 0.0, "DoubleNumberBox Expected 0.00 recieved " + doubleNumberBox.Text);

                intNumberBox.ValueAsInt = 80;
                decimalNumberBox.ValueAsDecimal = 9.99m;
                doubleNumberBox.ValueAsDouble = 87.33;
                // OK submits the values 80, 9.99m and 87.33 from the three boxes.
                okButtonNumberBoxes.Click();
                // The controls are looked up again right after the OK click, and the number boxes
                // must show the values just entered.
                SilverLabel valueLabel = actualFormDialog.GetComponentByID<SilverLabel>("503310b7-931c-4a9c-ad75-ca2a857ebbb9");
                intNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                decimalNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                doubleNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 80, "IntNumberBoxAfterSubmit Expected 80 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 9.99m, "DecimalNumberBoxAfterSubmit Expected 9.99 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 87.33, "DoubleNumberBoxAfterSubmit Expected 87.33 recieved " + doubleNumberBox.Text);
            });
        }

        /// <summary>
        /// Tests the below properties of TileLabel as Tile Type - 
        /// 1. Image Visible,  Tile Title, Background, Text, Alignment. 
        /// 2. Push Data to Control.
        /// 
        /// </summary>
        [Test]
        public void SelectionBusAndURLActionTypeWithTileLabel()
        {
            // Tests label tiles that push data, a second label part whose text follows the
            // selection bus, and two parts whose label tiles open new windows.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "2322af07-bffd-11e8-9e8d-902b34b80ee3", "TileLabelWithPushDataToControlsAndUrlActionTypes");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Getting values present in the table of Account
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // The IDs are taken from the service first, to compare later with the account
                // report's Account Id column.
                var accountsArray = accounts.Select(t => t.AccountID).ToArray();

                //Comprehension of TILES-13
                TilesPart tilesPartWithPushDataToControlsAndUrlActionTypes =
                    page.GetComponentByID<TilesPart>(@"8d4974d7-f3af-488c-a3d8-d815f49d64c0");
                // Tile 1 is clicked first in this test, so the account report is checked before
                // the custom-data report, the reverse of the other push tests.
                tilesPartWithPushDataToControlsAndUrlActionTypes.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                tilesPartWithPushDataToControlsAndUrlActionTypes.TileControls[1].Click(); //Transfer folder on push data as every action.

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // The report viewer part is looked up after the spinner clears and must show the
                // two account columns.
                ReportViewerPart reportGridB = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridB.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.IsReportViewerPartLoaded(), "Account report viewer part does not loaded");
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.GridView.IsViewLoaded(), "Grid view of Account report viewer does not loaded.");
                string[] expectedColNames_ = new string[] { "ACCOUNT ID", "EMAIL ADDRESS" };
                reportGridB.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames_, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                reportGridB.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accountsArray.OrderBy(t => t).ToArray(), "Fail : RVSP : Report Columns 'Email Address' values not matching with expected column names after loading report by Report Selection Bus");
                // A second part of label tiles shows values from the selection bus. It is read
                // after the account report is loaded and before any custom data is pushed.
                TilesPart tileLabelsPushDataToControlsAndURLActionTypes = page.GetComponentByID<TilesPart>(@"ba669386-33b1-42b5-97fc-8c92624ae23b");
                tileLabelsPushDataToControlsAndURLActionTypes.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                string category_chara = tileLabelsPushDataToControlsAndURLActionTypes.TileControls[0].TileLabel.Text;
                // At this point label 0 must show only the fixed text 'is married', with nothing
                // in front of it.
                FrameworkUnitTestAssertion.Assert(category_chara == "is married", "Fail: Tilespart with tile type Label should have text 'is married' as respected report is not available.");
                category_chara = tileLabelsPushDataToControlsAndURLActionTypes.TileControls[1].TileLabel.Text;
                // Label 1 must be an empty string while no custom data has been pushed.
                FrameworkUnitTestAssertion.Assert(category_chara == "", "Fail: Tilespart with tile type Label should be empty as respected report is not available.");

                //Transfer folder on single control of two - as Push data value on every action is true on control 1.
                tilesPartWithPushDataToControlsAndUrlActionTypes.TileControls[0].Click();

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();
                // After tile 0 pushes the custom data, the report is looked up again and must show
                // the Last Name, Age and Is Married columns.
                reportGridB = page.GetComponentByID<ReportViewerPart>(@"511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reportGridB.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.IsReportViewerPartLoaded(), "Custom data report viewer part does not loaded");
                FrameworkUnitTestAssertion.Assert(reportGridB.ReportViewer.GridView.IsViewLoaded(), "Grid view of custom data report viewer does not loaded.");
                string[] expectedColNames = new string[] { "LAST NAME", "AGE", "IS MARRIED" };
                reportGridB.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                string[] expectedColValues = new string[] { "False", "False", "True", "True", "False" };
                reportGridB.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");
                // The label part is fetched again so that its text reflects the pushed data.
                tileLabelsPushDataToControlsAndURLActionTypes = page.GetComponentByID<TilesPart>(@"ba669386-33b1-42b5-97fc-8c92624ae23b");
                tileLabelsPushDataToControlsAndURLActionTypes.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                category_chara = tileLabelsPushDataToControlsAndURLActionTypes.TileControls[0].TileLabel.Text;
                // Label 0 now carries a value in front of ' is married', and label 1 must read
                // 'False'.
                FrameworkUnitTestAssertion.Assert(category_chara == "Doe is married", "Fail: Tilespart does not update via selection bus. Expected value is 'Doe is married' and actual is '" + category_chara + "'.");
                category_chara = tileLabelsPushDataToControlsAndURLActionTypes.TileControls[1].TileLabel.Text;
                FrameworkUnitTestAssertion.Assert(category_chara == "False", "Fail: Tilespart does not update via selection bus. Expected value is 'False' and actual is '" + category_chara + "'.");

                //Comprehension of TILES-18,'Set Selection' #Multiple Select# #Multiple Properties#

                reportGridB.ReportViewer.GridView.SelectRowById("2");
                // After the row with ID 2 is selected, the label part is fetched again and must
                // show that row's values. Label 1 turns from 'False' to 'True', and label 0 gets a
                // different value in front of 'is married'.
                tileLabelsPushDataToControlsAndURLActionTypes = page.GetComponentByID<TilesPart>(@"ba669386-33b1-42b5-97fc-8c92624ae23b");
                tileLabelsPushDataToControlsAndURLActionTypes.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                category_chara = tileLabelsPushDataToControlsAndURLActionTypes.TileControls[0].TileLabel.Text;
                FrameworkUnitTestAssertion.Assert(category_chara == "Roe is married", "Fail: Tilespart does not update via selection bus. Expected value is 'Roe is married' and actual is '" + category_chara + "'.");
                category_chara = tileLabelsPushDataToControlsAndURLActionTypes.TileControls[1].TileLabel.Text;
                // The label part also serves as a URL part: clicking its tiles opens windows that
                // are checked below.
                FrameworkUnitTestAssertion.Assert(category_chara == "True", "Fail: Tilespart does not update via selection bus. Expected value is 'True' and actual is '" + category_chara + "'.");
                // Comprehension of TILES-7 - push data url action type
                tileLabelsPushDataToControlsAndURLActionTypes.TileControls[0].Click();

                // The window opened by label tile 0 must contain the first expected address, and
                // it is closed and switched back from before label tile 1 is clicked.
                NewWindowPage nwp = tileLabelsPushDataToControlsAndURLActionTypes.SwitchToNextWindow();
                string expectedURL = @"https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                tileLabelsPushDataToControlsAndURLActionTypes.SwitchBack();

                // Label tile 1 repeats the window round trip with the second address.
                tileLabelsPushDataToControlsAndURLActionTypes.TileControls[1].Click();
                nwp = tileLabelsPushDataToControlsAndURLActionTypes.SwitchToNextWindow();
                expectedURL = "https://www.facebook.com/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                tileLabelsPushDataToControlsAndURLActionTypes.SwitchBack();

                //Comprehension of TILES-10 - push data url action type
                TilesPart disableTilesPart = page.GetComponentByID<TilesPart>(@"d6257cf0-159b-4ee4-858e-ff1156d0c318");
                // The separate URL part is declared TileLabel and must produce the same two
                // addresses as the label part above.
                disableTilesPart.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                disableTilesPart.TileControls[0].Click();

                nwp = disableTilesPart.SwitchToNextWindow();
                expectedURL = @"https://vendor.example/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();

                disableTilesPart.TileControls[1].Click();
                nwp = disableTilesPart.SwitchToNextWindow();
                expectedURL = "https://www.facebook.com/";
                FrameworkUnitTestAssertion.Assert(nwp.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - " + "'" + expectedURL + "', Received URL - " + "'" + nwp.GetCurrentURL() + "'");
                nwp.Close();
                disableTilesPart.SwitchBack();
            });
        }

        /// <summary>
        /// Tests the below properties of TileLabel as Tile Type - 
        /// 1. Image Visible, Tile Title, Background, Text, Alignment. 
        /// 2. Flow Action using 'Run Flow' for different page.
        /// </summary>
        [Test]
        public void ActionTypeWithTileLabel()
        {
            // Checks one label tile's text, font, alignment and color, then the navigation,
            // context menu and dialog sequences with TileLabel for every part.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "2322af07-bffd-11e8-9e8d-902b34b80ee3", "TileLabelPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                //Comprehension of TILES-11
                TilesPart tilesPartWithColoredTileLabels = page.GetComponentByID<TilesPart>("7504b577-a8eb-411a-b411-e7ba7183be22");
                // Label tiles are read through TileLabel, whose text sits directly on it and whose
                // font and color sit under Style.
                tilesPartWithColoredTileLabels.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                tilesPartWithColoredTileLabels.TileControls[0].TileLabel.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                // The label text must equal the expected string exactly; actualValue holds what
                // the page shows.
                string tileLabelTextVAlue = "This is the tile label tile part text";
                string actualValue = tilesPartWithColoredTileLabels.TileControls[0].TileLabel.Text;
                FrameworkUnitTestAssertion.Assert(tileLabelTextVAlue == actualValue, "Fail: Tile label text does not matched. Expected is '" + tileLabelTextVAlue + "' and actual is '" + actualValue + "'.");
                // Font size and family are read through Style, unlike the section objects used by
                // the other tile types.
                string expectedFontSize = tilesPartWithColoredTileLabels.TileControls[0].TileLabel.Style.FontSize;
                FrameworkUnitTestAssertion.Assert(expectedFontSize == "20px", "Fail: Tile label font size does not matched. Expected is '20px' and actual is '" + expectedFontSize + "'.");
                string expectedFontFamily = tilesPartWithColoredTileLabels.TileControls[0].TileLabel.Style.FontFamily;
                // The expected family keeps double quotes, because the browser reports a
                // multi-word family name such as Times New Roman in quotes in its computed style.
                FrameworkUnitTestAssertion.Assert(expectedFontFamily == "\"Times New Roman\"", "Fail: Tile label font family does not matched. Expected is 'Times New Roman' and actual is '" + expectedFontFamily + "'.");
                // Label alignment is read as two flex values: vertical 'center' and horizontal
                // 'flex-end', the same pair the BasicTest image expects.
                string expectedVerticalAlignment = tilesPartWithColoredTileLabels.TileControls[0].TileLabel.VerticalAlignment;
                FrameworkUnitTestAssertion.Assert(expectedVerticalAlignment == "center", "Fail: Tile label alignment does not matched. Expected is 'center' and actual is '" + expectedVerticalAlignment + "'.");
                string expectedHorizontalAlignment = tilesPartWithColoredTileLabels.TileControls[0].TileLabel.HorizontalAlignment;
                FrameworkUnitTestAssertion.Assert(expectedHorizontalAlignment == "flex-end", "Fail: Tile label alignment does not matched. Expected is 'flex-end' and actual is '" + expectedHorizontalAlignment + "'.");
                // The label's color is asserted through Style, in rgba form with alpha 1.
                tilesPartWithColoredTileLabels.TileControls[0].TileLabel.Style.AssertColor("rgba(255, 0, 0, 1)");

                //Comprehension of TILES-16, Flow 'Run Flow' action with different page
                TilesPart tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // The different-page part is declared TileLabel, and tile 0 must open the first
                // folder's List page.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[0].Click();

                //Report viewer part.
                ReportViewerPart actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                string targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate after click on the tile label : Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                // NavigateBack brings the tiles page back, so the part is fetched and typed again
                // below before tile 1 is clicked.
                page.NavigateBack();

                //Comprehension of TILES-7
                tilesPartWithFlowActionsWithDifferentPage = page.GetComponentByID<TilesPart>("38b4d644-dcb2-4a8f-9d42-b8ad41c1be22");
                // Types are set on the newly fetched object before tile 1 is clicked.
                tilesPartWithFlowActionsWithDifferentPage.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                tilesPartWithFlowActionsWithDifferentPage.TileControls[1].Click();

                //Reports are loading asynchronously so need to wait for page refresh with selected fodler
                page.WaitUntilSpinnerGone();

                //Report viewer part.
                actualRVSP = page.GetComponentByID<ReportViewerPart>(@"1f827b4a-a555-49e2-a601-98a1d346051e");
                actualRVSP.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(actualRVSP.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                targetURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46&pageName=List";
                FrameworkUnitTestAssertion.Assert(page.GetCurrentURL().Contains(targetURL), "Unable to naivgate after click on the tile label : Expected URL - " + "'" + targetURL + "', Received URL - " + "'" + page.GetCurrentURL() + "'");
                page.NavigateBack();

                //Comprehension of TILES-18
                TilesPart tilesPartWithFlowActionsSingleContextMenu = page.GetComponentByID<TilesPart>("c3ebe12f-a94d-4b8b-b6ba-a8ce46b2648c");
                // The context-menu tiles are declared TileLabel, with 'Run Flow' expected on tile
                // 0 and 'Edit Rule' on tile 1.
                tilesPartWithFlowActionsSingleContextMenu.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                tilesPartWithFlowActionsSingleContextMenu.TileControls[0].Click(); //Transfer folder on push data as every action.
                ContextMenu actionsTileLabel = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionsTileLabel.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the tile label");
                FrameworkUnitTestAssertion.Assert(actionsTileLabel.HasActionPresent("Run Flow", 5), "'Run Flow' action does not visible.");
                tilesPartWithFlowActionsSingleContextMenu.TileControls[1].Click(); //Transfer folder on push data as every action.
                actionsTileLabel = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionsTileLabel.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the tile label");
                FrameworkUnitTestAssertion.Assert(actionsTileLabel.HasActionPresent("Edit Rule", 5), "'Edit Rule' action does not visible.");

                //Comprehension of TILES-7
                TilesPart tilesPartFlowActionsWithMultipleActionTypes = page.GetComponentByID<TilesPart>("58fcb673-6adc-45e3-bbdc-e3bbde9da373");
                // The dialog part is declared TileLabel; tile 0 opens the label dialog and tile 1
                // the number boxes.
                tilesPartFlowActionsWithMultipleActionTypes.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[0].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FormDialog actualFormDialog = new FormDialog(page);
                SilverLabel label = actualFormDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton okButton = actualFormDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");

                actualFormDialog.CloseFormDialog();
                tilesPartFlowActionsWithMultipleActionTypes.TileControls[1].Click();
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The number-box dialog is wrapped after the ten-second spinner wait, and the
                // boxes must start at zero.
                actualFormDialog = new FormDialog(page);
                SilverNumberBox intNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                SilverNumberBox decimalNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                SilverNumberBox doubleNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                SilverButton okButtonNumberBoxes = actualFormDialog.GetComponentByID<SilverButton>("19532f16-f58e-4f00-bd7f-9981a36df9f7");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 0, "IntNumberBox Expected 0 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 0.00m, "DecimalNumberBox Expected 0.00 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 0.0, "DoubleNumberBox Expected 0.00 recieved " + doubleNumberBox.Text);

                intNumberBox.ValueAsInt = 80;
                decimalNumberBox.ValueAsDecimal = 9.99m;
                doubleNumberBox.ValueAsDouble = 87.33;
                // After the OK click, the controls are looked up again at once and must hold 80,
                // 9.99m and 87.33.
                okButtonNumberBoxes.Click();
                SilverLabel valueLabel = actualFormDialog.GetComponentByID<SilverLabel>("503310b7-931c-4a9c-ad75-ca2a857ebbb9");
                intNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("c14d937a-f319-4855-a6af-6a934ac4542c");
                decimalNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("b3bf40f4-03ad-4b3c-b98b-4a019c0e2ef0");
                doubleNumberBox = actualFormDialog.GetComponentByID<SilverNumberBox>("f436eaf9-c803-4244-afd2-d6c64ddb33a9");
                FrameworkUnitTestAssertion.Assert(intNumberBox.ValueAsInt == 80, "IntNumberBoxAfterSubmit Expected 80 recieved " + intNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(decimalNumberBox.ValueAsDecimal == 9.99m, "DecimalNumberBoxAfterSubmit Expected 9.99 recieved " + decimalNumberBox.Text);
                FrameworkUnitTestAssertion.Assert(doubleNumberBox.ValueAsDouble == 87.33, "DoubleNumberBoxAfterSubmit Expected 87.33 recieved " + doubleNumberBox.Text);
            });
        }

        /// <summary>
        /// Comprehension of TILES-24
        /// </summary>
        [Test]
        public void RefreshOnTreeChange()
        {
            // Compares two label parts that differ in the refresh-on-tree-change setting, as their
            // messages state. Both start at 0; a flow adding a folder elsewhere must leave both at
            // 0; a flow adding a folder with a tree change event must move the On part to 1 while
            // the Off part stays 0.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "8fa585d7-523a-11ea-9cad-902b34b3f4ae", "BasicTestPage");
                // A ten-second portal wait plus WaitUntilSpinnerGone lets the label values load
                // before the first reads.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                page.WaitUntilSpinnerGone();
                // The On and Off component IDs are the same in all four refresh tests. Each test
                // opens a different page ID, and its messages name a different refresh setting.
                TilesPart partWithAnyChangesOnTreeRefreshOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                partWithAnyChangesOnTreeRefreshOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                TilesPart partWithAnyChangesOnTreeRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                partWithAnyChangesOnTreeRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                // All four labels must read '0' at load. Plain Text is compared with ==, so the
                // value is read once.
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOn.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Tree Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnTreeRefreshOn.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOn.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Tree Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnTreeRefreshOn.TileControls[1].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOFF.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Tree Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnTreeRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOFF.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Tree Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnTreeRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                // The try starts after the load checks, so the cleanup flow in finally runs for
                // any failure from the first flow onward, but not for a failure in the load
                // checks.
                try
                {
                    // Runs the flow with this ID through FlowEngine. The same flow starts every
                    // refresh test and, per the comment that follows, adds a folder where the page
                    // is not open.
                    FlowEngine.StartSyncFlow(@"969fb899-5154-11e9-9c74-902b34b3f4ae");
                    //the below function is to assert the scenario when new folder is created in a folder where page is not open, in this case refresh should be set to false.
                    page.WaitUntilSpinnerGone();
                    // The part objects from page load are read again without being fetched anew,
                    // and all four labels must still be '0'.
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOn.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Tree Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnTreeRefreshOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOn.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Tree Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnTreeRefreshOn.TileControls[1].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOFF.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Tree Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnTreeRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOFF.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Tree Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnTreeRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                    //the below function is to assert the scenario when folder is added in the folder where page is open, but not sending the tree event, in this case refresh should be set to false.
                    FlowEngine.StartSyncFlow(@"93bea139-523b-11ea-9cad-902b34b3f4ae");
                    page.WaitUntilSpinnerGone();
                    page.WaitUntilSpinnerGone();
                    // The Off part is fetched again and checked first. TextWithWait takes the
                    // expected text and returns a bool, unlike Text, which returns the string for
                    // an == compare.
                    partWithAnyChangesOnTreeRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithAnyChangesOnTreeRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    // The Off labels must stay at '0' after the folder is added with the tree
                    // change event.
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Tree Change' property as false, refreshes when adding new folder via flow using send folder and tree change event. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnTreeRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Tree Change' property as false, refreshes when adding new folder via flow using send folder and tree change event. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnTreeRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                    page.WaitUntilSpinnerGone();
                    // The On part is fetched after the Off checks and must reach '1', one more
                    // than its load value.
                    partWithAnyChangesOnTreeRefreshOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithAnyChangesOnTreeRefreshOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    // Both tiles of the On part are checked, so a part that refreshed only one
                    // tile fails.
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOn.TileControls[0].TileLabel.TextWithWait("1"), "Fail: First tile label on Tiles part with 'Refresh On Tree Change' property as true, does not refresh even when adding new folder via flow using send folder and tree change event. Tile Label expected value is '1' and actual value is '" + partWithAnyChangesOnTreeRefreshOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnTreeRefreshOn.TileControls[1].TileLabel.TextWithWait("1"), "Fail: Second tile label on Tiles part with 'Refresh On Tree Change' property as true, does not refresh even when adding new folder via flow using send folder and tree change event. Tile Label expected value is '1' and actual value is '" + partWithAnyChangesOnTreeRefreshOn.TileControls[1].TileLabel.Text + "'.");
                }
                finally
                {
                    // The cleanup flow runs whether the assertions pass or throw. It is the flow
                    // that RefreshOnContainedEntityChange also runs as a step that removes the
                    // added data.
                    FlowEngine.StartSyncFlow(@"666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }

        /// <summary>
        /// Comprehension of TILES-25
        /// </summary>
        [Test]
        public void RefreshOnCurrentFolderChange()
        {
            // Same layout as RefreshOnTreeChange, for the current-folder setting, with a third
            // flow. The On part goes 0, then 1 after a folder is added with a send folder event,
            // then 2 after new data is added in the same folder; the Off part stays 0 throughout.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "ee7e12f8-5246-11ea-9cad-902b34b3f4ae", "BasicTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The page gets a ten-second portal wait and a spinner wait before the load-time
                // reads.
                page.WaitUntilSpinnerGone();
                TilesPart partWithCurrentFolderchangesRefreshOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                partWithCurrentFolderchangesRefreshOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                TilesPart partWithCurrentFolderchangesRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                partWithCurrentFolderchangesRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                // All four labels must read '0' before any flow runs.
                FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Current Folder Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Current Folder Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Current Folder Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Current Folder Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                // Everything from the first flow onward sits in the try, so the cleanup flow in
                // finally runs even when one of those checks fails.
                try
                {
                    // The first flow adds a folder outside the open page, so none of the four
                    // labels may change.
                    FlowEngine.StartSyncFlow(@"969fb899-5154-11e9-9c74-902b34b3f4ae");
                    //the below function is to assert the scenario when new folder is created in a folder where page is not open, in this case refresh should be set to false.
                    page.WaitUntilSpinnerGone();
                    // These reads reuse the objects fetched at page load.
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Current Folder Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Current Folder Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Current Folder Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                  FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Current Folder Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                    //is to assert the scenario when adding folder via flow using send folder event on the same folder, in this case refresh should be set to false.
                    FlowEngine.StartSyncFlow(@"ee7e1338-5246-11ea-9cad-902b34b3f4ae");
                    page.WaitUntilSpinnerGone();
                    page.WaitUntilSpinnerGone();
                    // After the send folder flow, the Off part is fetched again and must stay '0'.
                    partWithCurrentFolderchangesRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithCurrentFolderchangesRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Current Folder Change' property as false, refreshes when adding new folder via flow using send folder event on the same folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Current Folder Change' property as false, refreshes when adding new folder via flow using send folder event on the same folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                    page.WaitUntilSpinnerGone();
                    // The On part must now read '1' on both tiles.
                    partWithCurrentFolderchangesRefreshOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithCurrentFolderchangesRefreshOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.TextWithWait("1"), "Fail: First tile label on Tiles part with 'Refresh On Current Folder Change' property as true, does not refresh even when adding new folder via flow using send folder event on the same folder. Tile Label expected value is '1' and actual value is '" + partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.TextWithWait("1"), "Fail: Second tile label on Tiles part with 'Refresh On Current Folder Change' property as true, does not refresh even when adding new folder via flow using send folder event on the same folder. Tile Label expected value is '1' and actual value is '" + partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.Text + "'.");
                    //is to assert the scenario when new data is created using flow without sending any event in the same folder where page is open, in this case refresh should be set to false.
                    FlowEngine.StartSyncFlow(@"128b8a68-5305-11ea-9cad-902b34b3f4ae");
                    page.WaitUntilSpinnerGone();
                    page.WaitUntilSpinnerGone();
                    // After the third flow, the Off part is fetched again and must still read '0'.
                    partWithCurrentFolderchangesRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithCurrentFolderchangesRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Current Folder Change' property as false, refreshes when adding new data via flow using send folder event on the same folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Current Folder Change' property as false, refreshes when adding new data via flow using send folder event on the same folder. Tile Label expected value is '0' and actual value is '" + partWithCurrentFolderchangesRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                    page.WaitUntilSpinnerGone();
                    // Both parts are fetched again before the On checks, and the On labels must
                    // read '2', one more than after the previous flow.
                    partWithCurrentFolderchangesRefreshOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithCurrentFolderchangesRefreshOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    partWithCurrentFolderchangesRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithCurrentFolderchangesRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    // Both On tiles must reach '2', so each flow in this test adds one to the
                    // value the On part shows.
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.TextWithWait("2"), "Fail: First tile label on Tiles part with 'Refresh On Current Folder Change' property as true, does not refresh even when adding new data via flow using send folder event on the same folder. Tile Label expected value is '2' and actual value is '" + partWithCurrentFolderchangesRefreshOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.TextWithWait("2"), "Fail: Second tile label on Tiles part with 'Refresh On Current Folder Change' property as true, does not refresh even when adding new data via flow using send folder event on the same folder. Tile Label expected value is '2' and actual value is '" + partWithCurrentFolderchangesRefreshOn.TileControls[1].TileLabel.Text + "'.");
                  
                }
                finally
                {
                    // The cleanup flow runs in finally, as in the other refresh tests.
                    FlowEngine.StartSyncFlow(@"666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }

        /// <summary>
        /// Comprehension of TILES-26
        /// </summary>
        [Test]
        public void RefreshOnAnyFolderChange()
        {
            // Uses the first two flows of RefreshOnTreeChange, for the any-folder-change setting.
            // Nothing changes after the folder is added elsewhere; after the second flow, the On
            // part must read '1' while the Off part stays '0'.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "25ca18e3-52e6-11ea-9cad-902b34b3f4ae", "BasicTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                page.WaitUntilSpinnerGone();
                // The On and Off parts use the same component IDs as in the other refresh tests,
                // on this test's own page.
                TilesPart partWithAnyChangesOnRefreshOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                partWithAnyChangesOnRefreshOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                TilesPart partWithAnyChangesOnRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                partWithAnyChangesOnRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOn.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Any Folder Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnRefreshOn.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOn.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Any Folder Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnRefreshOn.TileControls[1].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOFF.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Any Folder Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOFF.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Any Folder Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithAnyChangesOnRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                // The try covers both flows, so the cleanup flow runs after either one even when a
                // check fails.
                try
                {
                    // Same first flow as the other refresh tests; all four labels must stay '0'
                    // after it.
                    FlowEngine.StartSyncFlow(@"969fb899-5154-11e9-9c74-902b34b3f4ae");
                    //the below function is to assert the scenario when new folder is created in a folder where page is not open, in this case refresh should be set to false.
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOn.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Any Folder Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnRefreshOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOn.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Any Folder Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnRefreshOn.TileControls[1].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOFF.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Any Folder Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOFF.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Any Folder Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                    //the below function is to assert the scenario when folder is added in the folder where page is open, but not sending the tree event, in this case refresh should be set to true.
                    FlowEngine.StartSyncFlow(@"93bea139-523b-11ea-9cad-902b34b3f4ae");
                    page.WaitUntilSpinnerGone();
                    page.WaitUntilSpinnerGone();
                    // After the second flow, the Off part is fetched again and checked with
                    // TextWithWait('0').
                    partWithAnyChangesOnRefreshOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithAnyChangesOnRefreshOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Any Folder Change' property as false, refreshes when adding new folder via flow using send folder and tree change event. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnRefreshOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Any Folder Change' property as false, refreshes when adding new folder via flow using send folder and tree change event. Tile Label expected value is '0' and actual value is '" + partWithAnyChangesOnRefreshOFF.TileControls[1].TileLabel.Text + "'.");
                    page.WaitUntilSpinnerGone();
                    // The On part is fetched again and must read '1' on both tiles.
                    partWithAnyChangesOnRefreshOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithAnyChangesOnRefreshOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOn.TileControls[0].TileLabel.TextWithWait("1"), "Fail: First tile label on Tiles part with 'Refresh On Any Folder Change' property as true, does not refresh even when adding new folder via flow using send folder and tree change event. Tile Label expected value is '1' and actual value is '" + partWithAnyChangesOnRefreshOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithAnyChangesOnRefreshOn.TileControls[1].TileLabel.TextWithWait("1"), "Fail: Second tile label on Tiles part with 'Refresh On Any Folder Change' property as true, does not refresh even when adding new folder via flow using send folder and tree change event. Tile Label expected value is '1' and actual value is '" + partWithAnyChangesOnRefreshOn.TileControls[1].TileLabel.Text + "'.");
              
                }
                finally
                {
                    // The cleanup flow runs whether or not the checks above pass.
                    FlowEngine.StartSyncFlow(@"666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }

        /// <summary>
        /// Comprehension of TILES-27
        /// </summary>
        [Test]
        public void RefreshOnContainedEntityChange()
        {
            // Runs the longest flow sequence. The On part goes 0, to 1 after a folder is added
            // without an event, stays 1 after flows that add a folder elsewhere and send events,
            // reads 3 after three entities are added, and returns to 0 after the removal flow. The
            // Off part reads 0 at every step.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage page = new HomePage(driver, "9043ffc8-530b-11ea-9cad-902b34b3f4ae", "BasicTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                page.WaitUntilSpinnerGone();
                // The same two component IDs as in the other refresh tests, on this test's page.
                TilesPart partWithRefreshOnContainedEntityChangeOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                partWithRefreshOnContainedEntityChangeOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                TilesPart partWithRefreshOnContainedEntityChangeOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                partWithRefreshOnContainedEntityChangeOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Contained Entity Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Contained Entity Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text == "0", "Fail: Text value of the first tile label on the 'TilesPart with Refresh On Contained Entity Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text == "0", "Fail: Text value of the second tile label on the 'TilesPart with Refresh On Contained Entity Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text + "'.");
                // The try covers every flow step, including the removal step near its end.
                try
                {
                    // First flow, as in the other refresh tests; all four labels must stay '0'.
                    FlowEngine.StartSyncFlow(@"969fb899-5154-11e9-9c74-902b34b3f4ae");
                    //the below function is to assert the scenario when new folder is created in a folder where page is not open, in this case refresh should be set to false.
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, refreshes even when adding data on any another folder where page is not present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, refreshes even when adding data on any another folder where page is not present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes even when adding data on any another folder where page is not present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text == "0", "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes even when adding data on any another folder where page is not present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text + "'.");
                    //the below function is to assert the scenario when folder is added in the folder where page is open, without sending the event, in this case refresh should be set to true.
                    FlowEngine.StartSyncFlow(@"715fcd57-530e-11ea-9cad-902b34b3f4ae");
                    // The spinner waits come after the flow that adds a folder without an event
                    // and before the parts are fetched again.
                    page.WaitUntilSpinnerGone();
                    page.WaitUntilSpinnerGone();
                    // The Off part is fetched again and must stay '0' after the folder is added in
                    // this page's folder.
                    partWithRefreshOnContainedEntityChangeOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithRefreshOnContainedEntityChangeOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new folder without event via flow within the same folder wher page is present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new folder without event via flow within the same folder wher page is present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text + "'.");
                    page.WaitUntilSpinnerGone();
                    // The On part must reach '1' after that flow.
                    partWithRefreshOnContainedEntityChangeOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithRefreshOnContainedEntityChangeOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.TextWithWait("1"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when adding new folder without event via flow within the same folder wher page is present. Tile Label expected value is '1' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.TextWithWait("1"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when adding new folder without event via flow within the same folder wher page is present. Tile Label expected value is '1' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text + "'.");
                    //the below function is to assert the scenario when folder is added in the folder where page is not open, but event are sent for both these scenarios, in this case refresh should be set to true.
                    FlowEngine.StartSyncFlow(@"969fb899-5154-11e9-9c74-902b34b3f4ae");
                    // Two flows run back to back: the flow that opens every refresh test runs
                    // again here, followed by a flow that, per the comment above, sends events.
                    // Only one spinner wait follows both.
                    FlowEngine.StartSyncFlow(@"e280b622-530e-11ea-9cad-902b34b3f4ae");
                    page.WaitUntilSpinnerGone();
                    // Both parts are fetched again. The On part must still read '1', so the flows
                    // for the other folder must not change its count, and the Off part stays '0'.
                    partWithRefreshOnContainedEntityChangeOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithRefreshOnContainedEntityChangeOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    partWithRefreshOnContainedEntityChangeOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithRefreshOnContainedEntityChangeOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.TextWithWait("1"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, refreshes when adding new folder events via flow on another folder wher page is not present. Tile Label expected value is '1' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.TextWithWait("1"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, refreshes when adding new folder events via flow on another folder wher page is not present. Tile Label expected value is '1' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new folder events via flow on another folder wher page is not present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new folder events via flow on another folder wher page is not present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text + "'.");
                    //the below function is to assert the scenario when adding 3 entities via flow without sending the event in the same folder where page is open, in this case refresh should be set to true.
                    FlowEngine.StartSyncFlow(@"0605ad29-530c-11ea-9cad-902b34b3f4ae");
                    page.WaitUntilSpinnerGone();
                    page.WaitUntilSpinnerGone();
                    // After the flow that adds three entities, the Off part is fetched again and
                    // must stay '0'.
                    partWithRefreshOnContainedEntityChangeOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithRefreshOnContainedEntityChangeOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new data without event via flow within the same folder wher page is present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new data without event via flow within the same folder wher page is present. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text + "'.");
                    page.WaitUntilSpinnerGone();
                    // The On part must read '3' here, not its earlier '1' plus three.
                    partWithRefreshOnContainedEntityChangeOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithRefreshOnContainedEntityChangeOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.TextWithWait("3"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when adding new data without event via flow within the same folder wher page is present. Tile Label expected value is '3' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.TextWithWait("3"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when adding new data without event via flow within the same folder wher page is present. Tile Label expected value is '3' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text + "'.");
                    //the below function is to assert the scenario when added data is deleted in the folder where page is open, but not sending the event, in this case refresh should be set to true.
                    FlowEngine.StartSyncFlow(@"666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                    page.WaitUntilSpinnerGone();
                    page.WaitUntilSpinnerGone();
                    // The cleanup flow also runs here inside the try, as a tested step. After it
                    // the Off part must still read '0'.
                    partWithRefreshOnContainedEntityChangeOFF = page.GetComponentByID<TilesPart>(@"25079887-74e8-4686-9271-282034a21456");
                    partWithRefreshOnContainedEntityChangeOFF.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when removing all the added data via flow either on same folder or another folder. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when removing all the added data via flow either on same folder or another folder. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOFF.TileControls[1].TileLabel.Text + "'.");
                    page.WaitUntilSpinnerGone();
                    // The On part must return to '0', its load value, after the data is removed.
                    partWithRefreshOnContainedEntityChangeOn = page.GetComponentByID<TilesPart>(@"d97d6972-fc43-4c07-9fc4-307b9168283d");
                    partWithRefreshOnContainedEntityChangeOn.SetTileTypes(TileType.TileLabel, TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when removing all the added data via flow either on same folder or another folder. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[0].TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.TextWithWait("0"), "Fail: Second tile label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when removing all the added data via flow either on same folder or another folder. Tile Label expected value is '0' and actual value is '" + partWithRefreshOnContainedEntityChangeOn.TileControls[1].TileLabel.Text + "'.");
                }
                finally
                {
                    // The cleanup flow runs again in finally. When every step above passed, it has
                    // already run once in this test.
                    FlowEngine.StartSyncFlow(@"666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }
    }
}
