/*
 * Browser tests drive tile parts on portal pages through page-model objects. They check rendering,
 * styles, click actions, selection-bus updates, translation, refresh rules and date-range
 * filtering. Each test hands a lambda to WebTestRunner.RunTest, builds a HomePage from the driver,
 * a page id and a page name, and waits for the spinner. It then looks parts up by id with
 * GetComponentByID; for tiles, SetTileType picks which TileControl child (TileCounter, TileLabel,
 * TileList, TileDoubleList or TileHTMLText) the assertions read. Checks go through
 * FrameworkUnitTestAssertion.Assert with a message that carries the expected and actual values.
 * The refresh tests and the date-range test change server data with FlowEngine flows and run a
 * further flow in a finally block, so that flow runs whether the checks pass or throw.
 */
using System;
using System.Drawing;
using System.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Metro;

using JaltaTec.UnitTests.Web.PageModels.Action;
using TilePart = JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles.TilePart;
using TileType = JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles.TileType;
using Helpers = JaltaTec.UnitTests.Tests.Utilities.Helpers;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Tile
{
    /// <summary>
    /// The category attribute files the fixture under 'Page Controls' and 'Page Tiles Controls' in
    /// the framework's listing, and TestFixture with the [Test] methods lets NUnit find each test.
    /// Every test method opens its own HomePage from the driver it is given, so no page model
    /// object is carried from one test to the next.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Tiles Controls")]
    [TestFixture]
    public class TilePartTest : BaseUnitTest
    {
        /// <summary>
        /// To test the Tile Tile Part with rest to the createEventDetails
        /// Add a Label-Tile part with different field name and try to get them field on that tile part.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest receives the driver and the whole test body as a lambda; every page model
            // below is built from that one driver, so the home page, the context menu and any
            // dialogs all act on the same browser session.
            WebTestRunner.RunTest(driver =>
            {
                // The HomePage constructor takes the driver, an id string and a page name.
                // TranslationTest reuses this exact id and page name, and DateRangeFilterTest
                // reuses the id with a different page name, so those tests open pages under the
                // same id as this one.
                var homepage = new HomePage(driver, "c6c75f3c-c178-11e8-9e8d-902b34b80ee3", "BasicTilePart");
                // The spinner wait comes before any lookup, so the parts are queried after the
                // page's load indicator has cleared and not while the tiles may still be
                // rendering.
                homepage.WaitForPortalSpinner();

                // SetTileType returns the TilePart itself, which lets the lookup and the type
                // choice chain in one expression. The type chosen decides which TileControl child
                // the later checks use: a part set to TileCounter is read through
                // TileControl.TileCounter, a part set to TileLabel through TileControl.TileLabel.
                TilePart tilePartAsCounter = homepage.GetComponentByID<TilePart>("17688620-a5e5-403f-9265-7afb5b1e9da0").SetTileType(TileType.TileCounter);
                TilePart tilePartWithTileLabel = homepage.GetComponentByID<TilePart>("ff4f1e0c-4424-4323-a5a4-d87dd2c17563").SetTileType(TileType.TileLabel);
                // This part is typed as a counter like the first one; the property region expects
                // it visible but not enabled, and the title-bar region expects the Small title-bar
                // style for it, against Large for the first counter.
                TilePart disableTilePart = homepage.GetComponentByID<TilePart>("33a4789a-0006-4ec1-80fc-48c6e1ce83bc").SetTileType(TileType.TileCounter);
                // The only assertion made on hiddenTilePart is that IsVisible is false, so no
                // loaded check is run for it in the rendering region below.
                TilePart hiddenTilePart = homepage.GetComponentByID<TilePart>("678095f1-0a69-4d66-9499-fdc829a4dada").SetTileType(TileType.TileLabel);

                #region ASSERT for WYSIWYG rendering
                // IsLoaded is read on the child that matches each part's type: TileCounter for the
                // first and third parts, TileLabel for the second, as set by the SetTileType calls
                // above.
                FrameworkUnitTestAssertion.Assert(tilePartAsCounter.TileControl.TileCounter.IsLoaded(), "Fail: Tile Part As Counter is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(tilePartWithTileLabel.TileControl.TileLabel.IsLoaded(), "Fail: tilePartWithTileLabel is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(disableTilePart.TileControl.TileCounter.IsLoaded(), "Fail: disableTilePart is not loaded on the page.");
                #endregion

                #region ASSERT for properties
                // IsVisible and IsEnable are properties on the part itself, not on TileControl.
                // The counter part must report both true, while the disabled and hidden parts
                // below each expect the opposite value for one of the two.
                FrameworkUnitTestAssertion.Assert(tilePartAsCounter.IsVisible, "Fail: TilesPartWithTileImage is not visible, even after making its 'initially visible' property as true");
                FrameworkUnitTestAssertion.Assert(tilePartAsCounter.IsEnable, "Fail: TilesPartWithTileImage is not enable, even after making its 'initially enable' property as true");

                FrameworkUnitTestAssertion.Assert(disableTilePart.IsVisible, "Fail: DisableTilesPart is not visible, even after making its 'initially visible' property as true");
                // The negation makes this pass only when IsEnable is false; together with
                // IsVisible being true on the line above, it means a disabled part is still
                // rendered on the page, just not enabled.
                FrameworkUnitTestAssertion.Assert(!disableTilePart.IsEnable, "Fail: DisableTilesPart is enable, even after making its 'initially enable' property as false");

                // Hidden part: IsVisible must read false. No IsEnable check is made for it, so its
                // enabled state does not affect this test.
                FrameworkUnitTestAssertion.Assert(!hiddenTilePart.IsVisible, "Fail: HiddenTilesPart is visible, even after making its 'initially visible' property as false");

                // IsPartTypeMatching compares the part type with the given string. The three parts
                // expect 'BaseContent', 'Container' and 'Child' in turn, so each of these three
                // tiles has to be set up with a different part type on the page for all three
                // lines to pass.
                FrameworkUnitTestAssertion.Assert(tilePartAsCounter.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type on TilePart. ");
                FrameworkUnitTestAssertion.Assert(tilePartWithTileLabel.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type on TilePart. ");
                FrameworkUnitTestAssertion.Assert(disableTilePart.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type on TilePart.");
                #endregion

                #region ASSERT for TitleBar
                // The negated IsTitleBarHidden requires the counter part's title bar to be shown.
                FrameworkUnitTestAssertion.Assert(!tilePartAsCounter.Header.IsTitleBarHidden, "Fail: TitleBar on tilesPartWithTileImage is not visible, even after passing No to its 'Hide TitleBar' property.");

                // AssertTitleBarStyle asserts on its own instead of returning a bool for
                // FrameworkUnitTestAssertion. The disabled part expects Small and the counter part
                // Large, so if the two parts' styles were swapped both lines would fail.
                disableTilePart.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                tilePartAsCounter.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                #endregion

                #region ASSERT for Image
                // Image.Size is a System.Drawing.Size, whose == compares width and height
                // together: 100 by 100 passes, while 100 by 99 or 99 by 100 fails.
                Size imageSize = tilePartAsCounter.TileControl.TileCounter.Image.Size;
                FrameworkUnitTestAssertion.Assert(imageSize == new Size(100, 100), "Fail: Image size does not matched expected is '100px, 100px' and actual is '" + imageSize.ToString() + "'");

                // Alignments come back as raw style strings. The image expects 'center' vertically
                // and 'flex-end' horizontally; these are flexbox values, so a setting reported as
                // 'right' would not match 'flex-end' even if it looks the same on screen.
                string vericalAlignment = tilePartAsCounter.TileControl.TileCounter.Image.VerticalAlignment;
                FrameworkUnitTestAssertion.Assert(vericalAlignment == "center", "Fail: Image vertical alignement does not matched. Expected is 'center' and actual is '" + vericalAlignment + "'");

                string horizontalAlignment = tilePartAsCounter.TileControl.TileCounter.Image.HorizontalAlignment;
                FrameworkUnitTestAssertion.Assert(horizontalAlignment == "flex-end", "Fail: Image horizontal alignement does not matched. Expected is 'flex-end' and actual is '" + horizontalAlignment + "'");
                #endregion

                #region ASSERT for Image source
                // The source is a relative action path with an id query. It is passed to HasImage
                // together with true, and the same variable is reassigned below for the label
                // tile's image.
                string imageSource = "Action/LoadImageControlImage/?id=B1839DB201A75E0C69F89808D8A704C6";
                FrameworkUnitTestAssertion.Assert(tilePartAsCounter.TileControl.TileCounter.Image.HasImage(imageSource, true), "Fail: Image source does not matched");
                #endregion

                #region ASSERT for Image source
                imageSource = "Action/LoadImageControlImage/?id=FAD7244C0ACB0ED0EF8AF75CE4619336";
                // The label tile's image is checked with IsImageFitToTile on its source path, a
                // different call from the counter tile's HasImage, so the two tiles' images are
                // not verified the same way.
                FrameworkUnitTestAssertion.Assert(tilePartWithTileLabel.TileControl.TileLabel.Image.IsImageFitToTile(imageSource), "Fail: Image source does not matched");
                #endregion

                #region ASSERT for action type
                // Clicking the counter tile is expected to open a context menu. The ContextMenu
                // model is built from the driver only after the click, so it looks for the menu
                // that this click produced.
                tilePartAsCounter.TileControl.Click();
                ContextMenu contextMenu = new ContextMenu(driver);
                // IsVisibleWithWait(5) waits, bounded by its argument, instead of reading
                // visibility once, because the menu shows up only some time after the click;
                // HasActionPresent then requires a 'Run Flow' entry in it.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the counter tile");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run Flow"), "'Run Flow' action does not visible.");
                #endregion

                #region ASSERT for helpMessage
                // The help message must equal the shared WebTestConstants.HelpMessage exactly, so
                // any difference in wording, case or whitespace fails the check.
                FrameworkUnitTestAssertion.Assert(tilePartAsCounter.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + tilePartAsCounter.HelpMessage + "'");
                #endregion
            });
        }

        /// <summary>
        /// To test the PushDataToControl Event on Tile Part as Counter with Url ActionType on it
        /// which is hte EventDetails of Tile part.
        /// </summary> 
        [Test]
        public void PushDataToControlAndURLActionTypeWithCounterTile()
        {
            // This test follows a pattern shared with the list, double-list and HTML-text variants
            // below: click one tile to push data into the report viewer on the same page and check
            // the grid, then click a second tile that opens a URL in a new browser window and
            // check that window's address.
            WebTestRunner.RunTest(driver =>
            {
                // The page id is the same as in ActionTypeWithCounterTile; only the page name
                // differs, which selects the page holding the push-data and URL tiles.
                var homepage = new HomePage(driver, "c6c75f4a-c178-11e8-9e8d-902b34b80ee3", "TileCounterWithPushDataToControlsAndUrlActionTypes");
                homepage.WaitForPortalSpinner();

                // The report viewer is looked up once before the click, but this reference is
                // replaced after the push and only the later lookup is asserted on.
                var reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                TilePart numberTile = homepage.GetComponentByID<TilePart>("c2786318-39c8-4d65-b81d-6f6041a7bd0c").SetTileType(TileType.TileCounter);

                #region ASSERT to verify the TileParts 
                // Only the push tile is checked for IsLoaded here; the URL tile is looked up and
                // checked later, after the grid checks.
                FrameworkUnitTestAssertion.Assert(numberTile.TileControl.TileCounter.IsLoaded(),"Fail: pushDataToControlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                // The click fires the push-data action. WaitUntilSpinnerGone has to come before
                // the report is read, so the grid assertions see the data pushed by the click
                // rather than what the viewer showed before it.
                numberTile.TileControl.Click();
                homepage.WaitUntilSpinnerGone();

                // The part is looked up again after the spinner clears, so the grid checks run
                // against the part found on the page at that point and not the one fetched before
                // the click.
                reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                // Setting ReportViewMode to Grid comes before the load checks, which makes
                // GridView the view that IsViewLoaded and the column asserts read.
                reporViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                // Column headers are expected upper-case, e.g. 'IS MARRIED', while
                // AssertColumnValues below names the same column 'Is Married'; each call has its
                // own matching, and both must pass.
                string[] expectedColumnNames = new string[] { "LAST NAME", "AGE", "IS MARRIED" };
                reporViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");
                
                // Expected values are the strings shown in the grid, 'True' and 'False' with a
                // capital first letter, not C# bool values; five values are listed for the pushed
                // data.
                string[] expectedColumnValues = new string[] { "False", "False", "True", "True", "False" };
                reporViewerPart.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColumnValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");
                #endregion

                #region ASSERT to verify the TileParts 
                // The URL tile is looked up only after the push checks are done, with the same
                // counter type as the push tile.
                TilePart tilePartAsUrlActionType = homepage.GetComponentByID<TilePart>("a3a46007-1ab2-48c2-80bb-23d51082e5ee").SetTileType(TileType.TileCounter);

                FrameworkUnitTestAssertion.Assert(tilePartAsUrlActionType.TileControl.TileCounter.IsLoaded(), "Fail: urlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                // Clicking this tile is expected to open a second browser window; nothing else is
                // done between the click and the switch.
                tilePartAsUrlActionType.TileControl.Click();

                // SwitchToNextWindow moves the driver to the new window and returns a page model
                // for it. The expected URL is matched with Contains, so an address with more path
                // or query text after it still passes.
                NewWindowPage newWindow = tilePartAsUrlActionType.SwitchToNextWindow();
                string expectedURL = "https://portal.example/";

                #region ASSERT to verify the URL after URL action type used on the Tilepart.
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - '" + expectedURL + "', Received URL - '"+ newWindow.GetCurrentURL() +"'");
                #endregion

                // The new window is closed first and SwitchBack then returns the driver to the
                // first window; with Selenium a closed window leaves the driver with no usable
                // current window until it is switched, so this order leaves the session back on
                // the portal page.
                newWindow.Close();
                tilePartAsUrlActionType.SwitchBack();
                #endregion
            });
        }

        /// <summary>
        /// To test the Navigate To Portal, Entity Actions and Run Flow Action Type with the Tile part as Counter.
        /// To verify the contents like tile title, counter value inside the tile part
        /// Verifying the style elements of Tile title, Counter off the tile part
        /// </summary> 
        [Test]
        public void ActionTypeWithCounterTile()
        {
            // Four counter tiles on one page are looked up by id. The first is only checked for
            // styles and text; the other three are clicked in turn, giving a navigation with
            // report and URL checks, then a context menu, then a form dialog.
            WebTestRunner.RunTest(driver =>
            {
                // Same page id as the push-data counter test, with the page name 'TileCounterPage'
                // selecting a different page.
                var homepage = new HomePage(driver, "c6c75f4a-c178-11e8-9e8d-902b34b80ee3", "TileCounterPage");
                homepage.WaitForPortalSpinner();

                TilePart tilePartAsNoneActionType = homepage.GetComponentByID<TilePart>("b65f86eb-0ad5-40d0-9cec-5036bb1de55d").SetTileType(TileType.TileCounter);

                #region ASSERT to verify the TileParts
                FrameworkUnitTestAssertion.Assert(tilePartAsNoneActionType.TileControl.TileCounter.IsLoaded(), "Fail: urlActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the style section data, tile title and counter using counter tile part.
                // The background color is given in the rgba(r, g, b, a) form, so the expected
                // string has to be written in that form to match what AssertBackgroundColor
                // compares.
                tilePartAsNoneActionType.TileControl.TileCounter.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                // Title, counter and content each get a text, font size, font family, alignment
                // and color check. The expected values differ per section: title 36px aligned
                // right, counter 20px aligned left, content 20px centred, all in Arial.
                string expectedTextTitle = "This is the Tile Title Text";
                string actualTextTitle = tilePartAsNoneActionType.TileControl.TileCounter.TileTitle.Text;
                FrameworkUnitTestAssertion.Assert(expectedTextTitle == actualTextTitle, "Fail: Tile title text does not matched. Expected is '" + expectedTextTitle + "' and actual is '" + actualTextTitle + "'.");

                // Font sizes are compared as pixel strings such as '36px', so a size reported in
                // another unit fails even if it renders at the same size.
                string actualFontSize = tilePartAsNoneActionType.TileControl.TileCounter.TileTitle.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "36px", "Fail: Tile title font size does not matched. Expected is '36px' and actual is '" + actualFontSize + "'.");

                string actualFontFamily = tilePartAsNoneActionType.TileControl.TileCounter.TileTitle.FontFamily;
                // The title's family must equal 'Arial' exactly; the list tests further down
                // accept any family string that contains 'Arial'.
                FrameworkUnitTestAssertion.Assert(actualFontFamily == "Arial", "Fail: Tile title font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");

                string actualAlignment = tilePartAsNoneActionType.TileControl.TileCounter.TileTitle.Alignment;
                // Text alignment is read as a plain value such as 'right' or 'left', unlike the
                // image alignments in BasicTest, which come back as flexbox values.
                FrameworkUnitTestAssertion.Assert(actualAlignment == "right", "Fail: Tile title alignment does not matched. Expected is 'right' and actual is '" + actualAlignment + "'.");
                tilePartAsNoneActionType.TileControl.TileCounter.TileTitle.AssertColor("rgba(0, 0, 0, 1)");

                // The counter section holds plain text here, 'This is Counter Part At Middle', and
                // is compared by string equality like the title.
                string expectedCounterText = "This is Counter Part At Middle";
                string actualCounterText = tilePartAsNoneActionType.TileControl.TileCounter.Counter.Text;
                FrameworkUnitTestAssertion.Assert(expectedCounterText == actualCounterText, "Fail: Tile counter text does not matched. Expected is '" + expectedCounterText + "' and actual is '" + actualCounterText + "'.");

                actualFontSize = tilePartAsNoneActionType.TileControl.TileCounter.Counter.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "20px", "Fail: Tile counter font size does not matched. Expected is '20px' and actual is '" + actualFontSize + "'.");

                actualFontFamily = tilePartAsNoneActionType.TileControl.TileCounter.Counter.FontFamily;
                FrameworkUnitTestAssertion.Assert(actualFontFamily == "Arial", "Fail: Tile counter font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");

                actualAlignment = tilePartAsNoneActionType.TileControl.TileCounter.Counter.Alignment;
                FrameworkUnitTestAssertion.Assert(actualAlignment == "left", "Fail: Tile counter alignment does not matched. Expected is 'left' and actual is '" + actualAlignment + "'.");
                // The counter color differs from the black title, so the three AssertColor calls
                // also tell the sections apart: a color applied to the wrong section fails one of
                // them.
                tilePartAsNoneActionType.TileControl.TileCounter.Counter.AssertColor("rgba(48, 117, 255, 1)");

                // The content section is the tile's last line; its expected text 'Last Line' is
                // also used by the list tile test.
                string expectedContentText = "Last Line";
                string actualContentText = tilePartAsNoneActionType.TileControl.TileCounter.Content.Text;
                FrameworkUnitTestAssertion.Assert(expectedContentText == actualContentText, "Fail: Tile content text does not matched. Expected is '" + expectedContentText + "' and actual is '" + actualContentText + "'.");

                actualFontSize = tilePartAsNoneActionType.TileControl.TileCounter.Content.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "20px", "Fail: Tile content font size does not matched. Expected is '20px' and actual is '" + actualFontSize + "'.");

                actualFontFamily = tilePartAsNoneActionType.TileControl.TileCounter.Content.FontFamily;
                FrameworkUnitTestAssertion.Assert(actualFontFamily == "Arial", "Fail: Tile content font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");

                actualAlignment = tilePartAsNoneActionType.TileControl.TileCounter.Content.Alignment;
                FrameworkUnitTestAssertion.Assert(actualAlignment == "center", "Fail: Tile content alignment does not matched. Expected is 'center' and actual is '" + actualAlignment + "'.");
                tilePartAsNoneActionType.TileControl.TileCounter.Content.AssertColor("rgba(191, 0, 0, 1)");
                #endregion

                #region ASSERT to verify the TileParts
                // The navigation tile is looked up only after the style checks, and is checked for
                // IsLoaded before it is clicked.
                TilePart tilePartAsNavigateToPortalActionType = homepage.GetComponentByID<TilePart>("46ac504f-b177-461c-a824-fe57e02aa3c5").SetTileType(TileType.TileCounter);

                FrameworkUnitTestAssertion.Assert(tilePartAsNavigateToPortalActionType.TileControl.TileCounter.IsLoaded(), "Fail: navigateToPortalActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Navigate To Portal Action Type

                // This click navigates the current tab to another portal page; homepage remains
                // the page model used afterwards for whatever page is loaded.
                tilePartAsNavigateToPortalActionType.TileControl.Click();


                // WaitUntilSpinnerGone follows the click so the report part on the new page is
                // looked up once loading has finished.
                homepage.WaitUntilSpinnerGone();
                #region ASSERT to verify the Report data after navigate to other portal page.

                // This viewer id is different from the one used by the push-data tests; it is
                // looked up on the page reached by the navigation.
                var reportBuilderPage = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportBuilderPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Both checks pass only if the viewer part is loaded and its grid view, selected
                // just above, has loaded data.
                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                #endregion

                #region ASSERT to verify the navigation URL after navigate to other portal page.
                // The expected URL is the base from Helpers.GetBaseUrl plus a fixed path and
                // query; Contains lets the current address hold extra text after it, such as a
                // trailing parameter.
                string expectedURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(homepage.GetCurrentURL().Contains(expectedURL), "Unable to naivgate afte click on the TileDoubleList: Expected URL - '" + expectedURL + "', Received URL - '" + homepage.GetCurrentURL() + "'");
                #endregion

                #region Navigate Back
                // NavigateBack returns to the tile page so the remaining tiles can be looked up
                // there; without it the lookups below would search the page reached by the
                // navigation.
                homepage.NavigateBack();
                #endregion
                #endregion

                #region ASSERT to verify the TileParts
                // The entity-actions tile is looked up after returning to the tile page, then
                // checked for IsLoaded before the click.
                TilePart tilePartAsEntityActionsActionType = homepage.GetComponentByID<TilePart>("ee2bde59-6e0a-4b9b-9116-3e5e156078da").SetTileType(TileType.TileCounter);
                FrameworkUnitTestAssertion.Assert(tilePartAsEntityActionsActionType.TileControl.TileCounter.IsLoaded(), "Fail: entityActionsActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the entity action actions.
                // As in BasicTest, the click should open a context menu that includes 'Run Flow';
                // the menu model is built only after the click.
                tilePartAsEntityActionsActionType.TileControl.Click();
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileDoubleList.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run Flow"), "'Run Flow' action does not visible.");
                #endregion

                #region ASSERT to verify the TileParts
                TilePart tilePartAsRunFlowActionType = homepage.GetComponentByID<TilePart>("e5a405df-0c62-449c-bb0c-5102c7957008").SetTileType(TileType.TileCounter);
                FrameworkUnitTestAssertion.Assert(tilePartAsRunFlowActionType.TileControl.TileCounter.IsLoaded(), "Fail: runFlowActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Run Flow Action Type
                // The run-flow click is followed by WaitForPortalSpinner, where the navigation
                // click used WaitUntilSpinnerGone, before the form dialog is modelled.
                tilePartAsRunFlowActionType.TileControl.Click();
                homepage.WaitForPortalSpinner();

                // FormDialog is built from homepage, and the label and button are then looked up
                // by id inside the dialog rather than on the page.
                FormDialog formDialog = new FormDialog(homepage);

                SilverLabel label = formDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton button = formDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                // The dialog label must read exactly 'Selenium Label Test'; the message repeats
                // label.Text, which reads the label a second time.
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");
                // Closing the dialog ends the test with the page left without the dialog open.
                formDialog.CloseFormDialog();

                #endregion
            });
        }

        /// <summary>
        /// To test the PushDataToControl Event on Tile Part as TileList with Url ActionType on it
        /// which is hte EventDetails of Tile part.
        /// </summary> 
        [Test]
        public void PushDataToControlAndURLActionTypeWithTileList()
        {
            // Same steps as the counter push-data test, with tiles typed as TileList so load
            // checks read TileControl.TileList.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75fe5-c178-11e8-9e8d-902b34b80ee3", "TileListWithPushDataToControlsAndUrlActionTypes");
                homepage.WaitForPortalSpinner();

                // As in the counter variant, this first viewer reference is replaced after the
                // push, and only the later lookup is asserted on.
                var reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                TilePart tileList = homepage.GetComponentByID<TilePart>("bc90d213-e03e-4fd8-958e-3da92a021a6b").SetTileType(TileType.TileList);

                #region ASSERT to verify the TileParts 
                FrameworkUnitTestAssertion.Assert(tileList.TileControl.TileList.IsLoaded(), "Fail: pushDataToControlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                // Click and spinner wait come before the report lookup, so the grid checks see the
                // data pushed by the list tile.
                tileList.TileControl.Click();
                homepage.WaitUntilSpinnerGone();

                // Re-fetched after the wait, then set to Grid view before the load and column
                // checks.
                reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reporViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                // The expected columns and the 'Is Married' values are the same as in the counter
                // variant, so every tile type is expected to push the same data.
                string[] expectedColumnNames = new string[] { "LAST NAME", "AGE", "IS MARRIED" };
                reporViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");

                string[] expectedColumnValues = new string[] { "False", "False", "True", "True", "False" };
                reporViewerPart.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColumnValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");
                #endregion

                #region ASSERT to verify the TileParts 
                // The URL tile on this page is a list tile; it is checked for IsLoaded before the
                // click.
                TilePart tilePartAsUrlActionType = homepage.GetComponentByID<TilePart>("5198f63f-12b3-4cf6-b4c4-10889bf7ed03").SetTileType(TileType.TileList);

                FrameworkUnitTestAssertion.Assert(tilePartAsUrlActionType.TileControl.TileList.IsLoaded(), "Fail: urlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                tilePartAsUrlActionType.TileControl.Click();

                // Switch, check with Contains, then close and switch back, in that order, to leave
                // the driver on the portal window.
                NewWindowPage newWindow = tilePartAsUrlActionType.SwitchToNextWindow();
                string expectedURL = "https://portal.example/";

                #region ASSERT to verify the URL after URL action type used on the Tilepart.
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - '" + expectedURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                #endregion

                // Closing the new window comes before SwitchBack so the driver is not left on a
                // closed window.
                newWindow.Close();
                tilePartAsUrlActionType.SwitchBack();
                #endregion
            });
        }

        /// <summary>
        /// To test the Navigate To Portal, Entity Actions and Run Flow Action Type with the Tile part as TileList.
        /// To verify the contents like tile title, TileList value inside the tile part
        /// Verifying the style elements of Tile title, TileList off the tile part
        /// </summary> 
        [Test]
        public void ActionTypeWithTileList()
        {
            // Same flow as the counter action test, but the tiles are typed as TileList, and the
            // style region also checks the list section: font, color, bullet and items.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75fe5-c178-11e8-9e8d-902b34b80ee3", "TileListPage");
                homepage.WaitForPortalSpinner();

                // The 'none' tile here is read only for styles and text; no click is made on it.
                TilePart tilePartAsNoneActionType = homepage.GetComponentByID<TilePart>("5a2c0ec7-16f0-4075-875c-3fa08603f466").SetTileType(TileType.TileList);

                #region ASSERT to verify the TileParts
                FrameworkUnitTestAssertion.Assert(tilePartAsNoneActionType.TileControl.TileList.IsLoaded(), "Fail: noneActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the style section data, tile title and TileList using TileList tile part.
                // The background and title checks use the same expected values as the counter
                // test; only the path through TileControl.TileList differs.
                tilePartAsNoneActionType.TileControl.TileList.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                string expectedTextTitle = "This is the Tile Title Text";
                string actualTextTitle = tilePartAsNoneActionType.TileControl.TileList.TileTitle.Text;
                FrameworkUnitTestAssertion.Assert(expectedTextTitle == actualTextTitle, "Fail: Tile title text does not matched. Expected is '" + expectedTextTitle + "' and actual is '" + actualTextTitle + "'.");

                string actualFontSize = tilePartAsNoneActionType.TileControl.TileList.TileTitle.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "36px", "Fail: Tile title font size does not matched. Expected is '36px' and actual is '" + actualFontSize + "'.");

                string actualFontFamily = tilePartAsNoneActionType.TileControl.TileList.TileTitle.FontFamily;
                FrameworkUnitTestAssertion.Assert(actualFontFamily == "Arial", "Fail: Tile title font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");

                string actualAlignment = tilePartAsNoneActionType.TileControl.TileList.TileTitle.Alignment;
                FrameworkUnitTestAssertion.Assert(actualAlignment == "right", "Fail: Tile title alignment does not matched. Expected is 'right' and actual is '" + actualAlignment + "'.");
                tilePartAsNoneActionType.TileControl.TileList.TileTitle.AssertColor("rgba(0, 0, 0, 1)");

                // List items are expected at 15px, smaller than the 20px content below.
                actualFontSize = tilePartAsNoneActionType.TileControl.TileList.List.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "15px", "Fail: Tile list font size does not matched. Expected is '15px' and actual is '" + actualFontSize + "'.");

                actualFontFamily = tilePartAsNoneActionType.TileControl.TileList.List.FontFamily;
                // Unlike the title's exact match, the list family passes with Contains: a value
                // such as 'Arial, sans-serif' passes, while one naming only 'Verdana' fails.
                FrameworkUnitTestAssertion.Assert(actualFontFamily.Contains("Arial"), "Fail: Tile list font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");
                tilePartAsNoneActionType.TileControl.TileList.List.AssertColor("rgba(0, 0, 0, 1)");

                tilePartAsNoneActionType.TileControl.TileList.List.IsBulletStyleMatched("•");

                // Items are expected with the bullet character and a space in front, e.g. '•
                // Bullet', so the item text that AssertItems reads includes its bullet.
                tilePartAsNoneActionType.TileControl.TileList.List.AssertItems(new string[] { "• Bullet", "• Dash" }, "Fail: List item does not matched");

                // The content section is checked as in the counter test: text 'Last Line', 20px,
                // Arial, centred, same color.
                string expectedContentText = "Last Line";
                string actualContentText = tilePartAsNoneActionType.TileControl.TileList.Content.Text;
                FrameworkUnitTestAssertion.Assert(expectedContentText == actualContentText, "Fail: Tile content text does not matched. Expected is '" + expectedContentText + "' and actual is '" + actualContentText + "'.");

                actualFontSize = tilePartAsNoneActionType.TileControl.TileList.Content.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "20px", "Fail: Tile content font size does not matched. Expected is '20px' and actual is '" + actualFontSize + "'.");

                actualFontFamily = tilePartAsNoneActionType.TileControl.TileList.Content.FontFamily;
                FrameworkUnitTestAssertion.Assert(actualFontFamily == "Arial", "Fail: Tile content font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");

                actualAlignment = tilePartAsNoneActionType.TileControl.TileList.Content.Alignment;
                FrameworkUnitTestAssertion.Assert(actualAlignment == "center", "Fail: Tile content alignment does not matched. Expected is 'center' and actual is '" + actualAlignment + "'.");
                tilePartAsNoneActionType.TileControl.TileList.Content.AssertColor("rgba(191, 0, 0, 1)");
                #endregion

                #region ASSERT to verify the TileParts 
                // The navigation tile is fetched after the style checks and must be loaded before
                // it is clicked.
                TilePart tilePartAsNavigateToPortalActionType = homepage.GetComponentByID<TilePart>("bf8fdfab-6d5d-4956-a595-718dbdadd5f6").SetTileType(TileType.TileList);

                FrameworkUnitTestAssertion.Assert(tilePartAsNavigateToPortalActionType.TileControl.TileList.IsLoaded(), "Fail: navigateToPortalActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Navigate To Portal Action Type 
                // Clicking navigates to the same target page as the counter variant; the report
                // viewer id and the expected URL checked below are the same.
                tilePartAsNavigateToPortalActionType.TileControl.Click();

                homepage.WaitUntilSpinnerGone();
                #region ASSERT to verify the Report data after navigate to other portal page.

                var reportBuilderPage = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportBuilderPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                #endregion

                #region ASSERT to verify the navigation URL after navigate to other portal page.
                // Same base URL plus fixed path and query as in the counter test, matched with
                // Contains.
                string expectedURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(homepage.GetCurrentURL().Contains(expectedURL), "Unable to naivgate afte click on the TileDoubleList: Expected URL - '" + expectedURL + "', Received URL - '" + homepage.GetCurrentURL() + "'");
                #endregion

                #region Navigate Back
                // Returning to the tile page is needed before the entity-actions and run-flow
                // tiles can be found.
                homepage.NavigateBack();
                #endregion
                #endregion

                #region ASSERT to verify the TileParts
                // The entity-actions tile must be loaded before the click that should open the
                // context menu.
                TilePart tilePartAsEntityActionsActionType = homepage.GetComponentByID<TilePart>("d2abebc6-6b24-4539-a788-64f5116cdaa8").SetTileType(TileType.TileList);
                FrameworkUnitTestAssertion.Assert(tilePartAsEntityActionsActionType.TileControl.TileList.IsLoaded(), "Fail: entityActionsActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the entity action actions.
                tilePartAsEntityActionsActionType.TileControl.Click();
                // The menu model is created after the click; IsVisibleWithWait(5) gives the menu
                // time to appear before HasActionPresent looks for 'Run Flow'.
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileDoubleList.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run Flow"), "'Run Flow' action does not visible.");
                #endregion

                #region ASSERT to verify the TileParts
                // The run-flow tile is last, so its dialog is the final thing opened and closed in
                // this test.
                TilePart tilePartAsRunFlowActionType = homepage.GetComponentByID<TilePart>("87304f88-cce2-4415-b786-cb8500986e46").SetTileType(TileType.TileList);
                FrameworkUnitTestAssertion.Assert(tilePartAsRunFlowActionType.TileControl.TileList.IsLoaded(), "Fail: runFlowActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Run Flow Action Type
                // WaitForPortalSpinner after the click, then the dialog label check and close, as
                // in the counter variant.
                tilePartAsRunFlowActionType.TileControl.Click();
                homepage.WaitForPortalSpinner();

                FormDialog formDialog = new FormDialog(homepage);

                SilverLabel label = formDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton button = formDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");
                formDialog.CloseFormDialog();
                #endregion
            });
        }

        /// <summary>
        /// To test the PushDataToControl Event on Tile Part as TileDoubleList with Url ActionType on it
        /// which is hte EventDetails of Tile part.
        /// </summary> 
        [Test]
        public void PushDataToControlAndURLActionTypeWithTileDoubleList()
        {
            // Same push-data and URL steps, with tiles typed as TileDoubleList so load checks read
            // TileControl.TileDoubleList.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75fbf-c178-11e8-9e8d-902b34b80ee3", "TileDoubleListWithPushDataToControlsAndUrlActionTypes");
                homepage.WaitForPortalSpinner();

                var reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                // SetTileType(TileDoubleList) is what makes TileControl.TileDoubleList the child
                // read by the load check below.
                TilePart tileDoubleList = homepage.GetComponentByID<TilePart>("321c9e06-0ae1-48fd-934d-03ae6295fd2f").SetTileType(TileType.TileDoubleList);

                #region ASSERT to verify the TileParts 
                FrameworkUnitTestAssertion.Assert(tileDoubleList.TileControl.TileDoubleList.IsLoaded(), "Fail: pushDataToControlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                // The push click and the spinner wait come before the report lookup, as in the
                // other variants.
                tileDoubleList.TileControl.Click();
                homepage.WaitUntilSpinnerGone();

                // Re-fetched and switched to Grid before the load checks, as in the counter and
                // list variants.
                reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reporViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                string[] expectedColumnNames = new string[] { "LAST NAME", "AGE", "IS MARRIED" };
                reporViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");

                // The same five expected 'Is Married' values as the other tile types, so each type
                // must push the same data.
                string[] expectedColumnValues = new string[] { "False", "False", "True", "True", "False" };
                reporViewerPart.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColumnValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");
                #endregion

                #region ASSERT to verify the TileParts 
                // The URL double-list tile must be loaded before it is clicked.
                TilePart tilePartAsUrlActionType = homepage.GetComponentByID<TilePart>("de94dc66-892e-447f-802f-94499b475be9").SetTileType(TileType.TileDoubleList);

                FrameworkUnitTestAssertion.Assert(tilePartAsUrlActionType.TileControl.TileDoubleList.IsLoaded(), "Fail: urlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                tilePartAsUrlActionType.TileControl.Click();

                // The window switch, URL check, close and switch back follow the same order as in
                // the other variants.
                NewWindowPage newWindow = tilePartAsUrlActionType.SwitchToNextWindow();
                string expectedURL = "https://portal.example/";

                #region ASSERT to verify the URL after URL action type used on the Tilepart.
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - '" + expectedURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                #endregion

                newWindow.Close();
                tilePartAsUrlActionType.SwitchBack();
                #endregion
            });
        }

        /// <summary>
        /// To test the Navigate To Portal, Entity Actions and Run Flow Action Type with the Tile part as TileDoubleList.
        /// To verify the contents like tile title, TileDoubleList value inside the tile part
        /// Verifying the style elements of Tile title, TileDoubleList off the tile part
        /// </summary> 
        [Test]
        public void ActionTypeWithTileDoubleList()
        {
            // The double-list action test checks the left list in full (font, color, bullet,
            // items) and the right list for items only, then runs the same navigate,
            // entity-actions and run-flow steps.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75fbf-c178-11e8-9e8d-902b34b80ee3", "TileDoubleListPage");
                homepage.WaitForPortalSpinner();

                // The 'none' tile here is read only for styles; its variable name differs from the
                // other variants but it plays the same part.
                TilePart tileAsNoneActionType = homepage.GetComponentByID<TilePart>("bf9c768b-5689-495f-83a3-824e863e2b45").SetTileType(TileType.TileDoubleList);

                #region ASSERT to verify the TileParts
                FrameworkUnitTestAssertion.Assert(tileAsNoneActionType.TileControl.TileDoubleList.IsLoaded(), "Fail: noneActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the style section data, tile title and TileDoubleList using TileDoubleList tile part.
                // Background and title checks use the same expected values as the counter and list
                // tests.
                tileAsNoneActionType.TileControl.TileDoubleList.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                string expectedTextTitle = "This is the Tile Title Text";
                string actualTextTitle = tileAsNoneActionType.TileControl.TileDoubleList.TileTitle.Text;
                FrameworkUnitTestAssertion.Assert(expectedTextTitle == actualTextTitle, "Fail: Tile title text does not matched. Expected is '" + expectedTextTitle + "' and actual is '" + actualTextTitle + "'.");

                string actualFontSize = tileAsNoneActionType.TileControl.TileDoubleList.TileTitle.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "36px", "Fail: Tile title font size does not matched. Expected is '36px' and actual is '" + actualFontSize + "'.");

                string actualFontFamily = tileAsNoneActionType.TileControl.TileDoubleList.TileTitle.FontFamily;
                FrameworkUnitTestAssertion.Assert(actualFontFamily == "Arial", "Fail: Tile title font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");

                string actualAlignment = tileAsNoneActionType.TileControl.TileDoubleList.TileTitle.Alignment;
                FrameworkUnitTestAssertion.Assert(actualAlignment == "right", "Fail: Tile title alignment does not matched. Expected is 'right' and actual is '" + actualAlignment + "'.");
                tileAsNoneActionType.TileControl.TileDoubleList.TileTitle.AssertColor("rgba(0, 0, 0, 1)");

                // The left list has the same 15px and Arial checks as the single list, and its
                // family is also matched with Contains.
                actualFontSize = tileAsNoneActionType.TileControl.TileDoubleList.LeftList.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "15px", "Fail: Tile double list font size does not matched. Expected is '15px' and actual is '" + actualFontSize + "'.");

                actualFontFamily = tileAsNoneActionType.TileControl.TileDoubleList.LeftList.FontFamily;
                FrameworkUnitTestAssertion.Assert(actualFontFamily.Contains("Arial"), "Fail: Tile double list font family does not matched. Expected is 'Arial' and actual is '" + actualFontFamily + "'.");
                tileAsNoneActionType.TileControl.TileDoubleList.LeftList.AssertColor("rgba(0, 0, 0, 1)");

                tileAsNoneActionType.TileControl.TileDoubleList.LeftList.IsBulletStyleMatched("•");

                // The left list must hold '• Bullet' and '• Dash' and the right list '• Number'
                // and '• None', each with the bullet prefix in the item text.
                tileAsNoneActionType.TileControl.TileDoubleList.LeftList.AssertItems(new string[] { "• Bullet", "• Dash" }, "Fail: Left List item does not matched");

                // Only the right list's items are compared; its font, color and bullet are not
                // asserted.
                tileAsNoneActionType.TileControl.TileDoubleList.RightList.AssertItems(new string[] { "• Number", "• None" }, "Fail: Right List item does not matched");
                #endregion

                #region ASSERT to verify the TileParts 
                // The navigation tile is looked up after the style checks, with the double-list
                // type.
                TilePart tilePartAsNavigateToPortalActionType = homepage.GetComponentByID<TilePart>("a70d545e-9161-436a-abe9-044568e5a8a9").SetTileType(TileType.TileDoubleList);

                FrameworkUnitTestAssertion.Assert(tilePartAsNavigateToPortalActionType.TileControl.TileDoubleList.IsLoaded(), "Fail: navigateToPortalActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Navigate To Portal Action Type

                // The click and WaitUntilSpinnerGone come before the report viewer lookup on the
                // page reached by the navigation.
                tilePartAsNavigateToPortalActionType.TileControl.Click();
                homepage.WaitUntilSpinnerGone();

                #region ASSERT to verify the Report data after navigate to other portal page.

                // Same viewer id as in the other navigation checks, set to Grid before the load
                // checks.
                var reportBuilderPage = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportBuilderPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                #endregion

                #region ASSERT to verify the navigation URL after navigate to other portal page.
                // The expected URL is built and matched with Contains, as in the other variants.
                string expectedURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(homepage.GetCurrentURL().Contains(expectedURL), "Unable to naivgate afte click on the TileDoubleList: Expected URL - '" + expectedURL + "', Received URL - '" + homepage.GetCurrentURL() + "'");
                #endregion

                #region Navigate Back
                // Back to the tile page before the entity-actions tile lookup.
                homepage.NavigateBack();
                #endregion
                #endregion

                #region ASSERT to verify the TileParts
                // The entity-actions double-list tile must be loaded before the click that opens
                // the context menu.
                TilePart tilePartAsEntityActionsActionType = homepage.GetComponentByID<TilePart>("890b586a-1c10-47e2-b092-b5d466d9dbb4").SetTileType(TileType.TileDoubleList);
                FrameworkUnitTestAssertion.Assert(tilePartAsEntityActionsActionType.TileControl.TileDoubleList.IsLoaded(), "Fail: entityActionsActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the entity action actions.
                tilePartAsEntityActionsActionType.TileControl.Click();
                // The context menu is modelled after the click and must list 'Run Flow'.
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileDoubleList.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run Flow"), "'Run Flow' action does not visible.");
                #endregion

                #region ASSERT to verify the TileParts
                // The run-flow tile is checked for IsLoaded, then clicked to open the dialog.
                TilePart tilePartAsRunFlowActionType = homepage.GetComponentByID<TilePart>("c768bd82-3454-45c9-98b4-9050d3c74ec6").SetTileType(TileType.TileDoubleList);
                FrameworkUnitTestAssertion.Assert(tilePartAsRunFlowActionType.TileControl.TileDoubleList.IsLoaded(), "Fail: runFlowActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Run Flow Action Type
                // The spinner wait, dialog label check and close follow, as in the other variants.
                tilePartAsRunFlowActionType.TileControl.Click();
                homepage.WaitForPortalSpinner();

                FormDialog formDialog = new FormDialog(homepage);

                SilverLabel label = formDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton button = formDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");
                formDialog.CloseFormDialog();
                #endregion
            });
        }

        /// <summary>
        /// To test the PushDataToControl Event on Tile Part as HTML Text with Url ActionType on it
        /// which is hte EventDetails of Tile part.
        /// </summary> 
        [Test]
        public void PushDataToControlAndURLActionTypeWithTileHTMLText()
        {
            // Same push-data and URL steps, with tiles typed as TileHTMLText so load checks read
            // TileControl.TileHTMLText.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75f99-c178-11e8-9e8d-902b34b80ee3", "TileHTMLTextWithPushDataToControlsAndUrlActionTypes");
                homepage.WaitForPortalSpinner();

                var reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                // SetTileType(TileHTMLText) makes TileControl.TileHTMLText the child read by the
                // load check below.
                TilePart tileHTMLText = homepage.GetComponentByID<TilePart>("a7a116ca-7a99-4ce1-abec-638ee9caef4a").SetTileType(TileType.TileHTMLText);

                #region ASSERT to verify the TileParts 
                FrameworkUnitTestAssertion.Assert(tileHTMLText.TileControl.TileHTMLText.IsLoaded(), "Fail: pushDataToControlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                // The push click and the spinner wait come before the report lookup, as in the
                // other variants.
                tileHTMLText.TileControl.Click();
                homepage.WaitUntilSpinnerGone();

                // Re-fetched after the spinner clears and switched to Grid before the load and
                // column checks.
                reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reporViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                string[] expectedColumnNames = new string[] { "LAST NAME", "AGE", "IS MARRIED" };
                reporViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");

                string[] expectedColumnValues = new string[] { "False", "False", "True", "True", "False" };
                reporViewerPart.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColumnValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");
                #endregion

                #region ASSERT to verify the TileParts 
                // The URL HTML-text tile must be loaded before it is clicked.
                TilePart tilePartAsUrlActionType = homepage.GetComponentByID<TilePart>("03b238cd-d1ab-48d6-9421-8e0d9a1e85c8").SetTileType(TileType.TileHTMLText);

                FrameworkUnitTestAssertion.Assert(tilePartAsUrlActionType.TileControl.TileHTMLText.IsLoaded(), "Fail: urlActionType is not loaded on the page.");
                #endregion

                #region ACT : to test push data to control action type. 
                tilePartAsUrlActionType.TileControl.Click();

                // The new-window steps match the other variants: switch, check with Contains,
                // close, switch back.
                NewWindowPage newWindow = tilePartAsUrlActionType.SwitchToNextWindow();
                string expectedURL = "https://portal.example/";

                #region ASSERT to verify the URL after URL action type used on the Tilepart.
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - '" + expectedURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                #endregion

                newWindow.Close();
                tilePartAsUrlActionType.SwitchBack();
                #endregion
            });
        }

        /// <summary>
        /// To test the Navigate To Portal, Entity Actions and Run Flow Action Type with the Tile part as HTML Text
        /// To verify the contents like tile title, HTML Text value inside the tile part
        /// </summary> 
        [Test]
        public void ActionTypeWithTileHTMLText()
        {
            // The HTML-text action test checks text and inline formatting instead of section font
            // sizes, then runs the same navigate, entity-actions and run-flow steps.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75f99-c178-11e8-9e8d-902b34b80ee3", "TileHTMLTextPage");
                homepage.WaitForPortalSpinner();

                // SetTileType(TileHTMLText) makes TileControl.TileHTMLText the child read by the
                // checks below.
                TilePart tileAsNoneActionType = homepage.GetComponentByID<TilePart>("2e34acd0-5477-45d2-8e2a-c08ba76039bc").SetTileType(TileType.TileHTMLText);

                #region ASSERT to verify the TileParts
                FrameworkUnitTestAssertion.Assert(tileAsNoneActionType.TileControl.TileHTMLText.IsLoaded(), "Fail: noneActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the style section data, tile title and TileDoubleList using TileDoubleList tile part.
                // The background color is expected to match the other tile types' 'none' tiles.
                tileAsNoneActionType.TileControl.TileHTMLText.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                // The same expectedText string is passed to each formatting check below, so bold,
                // italic, underline and color are each checked on this text.
                string expectedText = "This is HtmlText At Middle";
                string actualText = tileAsNoneActionType.TileControl.TileHTMLText.Text;
                // Text is compared by exact equality, so the HTML tile's rendered text must be
                // exactly this string with no extra whitespace.
                FrameworkUnitTestAssertion.Assert(actualText == expectedText, "Fail: Html text value does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'");
                FrameworkUnitTestAssertion.Assert(tileAsNoneActionType.TileControl.TileHTMLText.HasBold(expectedText), "Fail: Html text not in bold.");
                FrameworkUnitTestAssertion.Assert(tileAsNoneActionType.TileControl.TileHTMLText.HasItalic(expectedText), "Fail: Html text not in italic.");
                FrameworkUnitTestAssertion.Assert(tileAsNoneActionType.TileControl.TileHTMLText.HasUnderline(expectedText), "Fail: Html text not having underline.");
                // HasColor takes the color as a hex string, '#008000', while the section color
                // checks in the other tests use rgba() strings.
                FrameworkUnitTestAssertion.Assert(tileAsNoneActionType.TileControl.TileHTMLText.HasColor(expectedText, "#008000"), "Fail: Html text not in '#008000' color.");
                #endregion

                #region ASSERT to verify the TileParts 
                // The navigation HTML-text tile must be loaded before the click.
                TilePart tilePartAsNavigateToPortalActionType = homepage.GetComponentByID<TilePart>("35d2ad54-042c-49db-92a3-76831fb518ee").SetTileType(TileType.TileHTMLText);

                FrameworkUnitTestAssertion.Assert(tilePartAsNavigateToPortalActionType.TileControl.TileHTMLText.IsLoaded(), "Fail: navigateToPortalActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Navigate To Portal Action Type

                // Click, then wait for the spinner to clear before the report on the page reached
                // by navigation is looked up.
                tilePartAsNavigateToPortalActionType.TileControl.Click();
                homepage.WaitUntilSpinnerGone();

                #region ASSERT to verify the Report data after navigate to other portal page.

                // Same viewer id and Grid switch as in the other navigation checks.
                var reportBuilderPage = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportBuilderPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                #endregion

                #region ASSERT to verify the navigation URL after navigate to other portal page.
                // Base URL plus fixed path and query, matched with Contains against the current
                // address.
                string expectedURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(homepage.GetCurrentURL().Contains(expectedURL), "Unable to naivgate afte click on the TileDoubleList: Expected URL - '" + expectedURL + "', Received URL - '" + homepage.GetCurrentURL() + "'");
                #endregion

                #region Navigate Back
                // Return to the tile page so the two remaining tiles can be found.
                homepage.NavigateBack();
                #endregion
                #endregion

                #region ASSERT to verify the TileParts
                // The entity-actions HTML-text tile must be loaded before its context menu click.
                TilePart tilePartAsEntityActionsActionType = homepage.GetComponentByID<TilePart>("26a433d2-6064-4310-a105-3263667ac7c6").SetTileType(TileType.TileHTMLText);
                FrameworkUnitTestAssertion.Assert(tilePartAsEntityActionsActionType.TileControl.TileHTMLText.IsLoaded(), "Fail: entityActionsActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the entity action actions.
                tilePartAsEntityActionsActionType.TileControl.Click();
                // After the click, the menu model must become visible and list 'Run Flow'.
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileDoubleList.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run Flow"), "'Run Flow' action does not visible.");
                #endregion

                #region ASSERT to verify the TileParts
                // The run-flow tile is checked for IsLoaded, then clicked.
                TilePart tilePartAsRunFlowActionType = homepage.GetComponentByID<TilePart>("1170ca9a-6700-4137-a2d7-c9757ab7eb66").SetTileType(TileType.TileHTMLText);
                FrameworkUnitTestAssertion.Assert(tilePartAsRunFlowActionType.TileControl.TileHTMLText.IsLoaded(), "Fail: runFlowActionType is not loaded on the page.");
                #endregion

                #region ACT : to test Run Flow Action Type
                // The dialog steps match the other action tests: spinner wait, label text check,
                // close.
                tilePartAsRunFlowActionType.TileControl.Click();
                homepage.WaitForPortalSpinner();

                FormDialog formDialog = new FormDialog(homepage);

                SilverLabel label = formDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton button = formDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");
                formDialog.CloseFormDialog();
                #endregion
            });
        }

        /// <summary>
        /// To test the connection event for Tile Part, connection event name should be 
        /// available for Selection Bus. SelectionEventPart.
        /// To test the PushDataToControl Event on Tile Part as Label with Url ActionType on it
        /// which is hte EventDetails of Tile part.
        /// </summary>  
        [Test]
        public void SelectionBusAndURLActionTypeWithTileLabel()
        {
            // This test combines a selection-bus check with URL actions: a push tile fills the
            // report viewer, a second label tile follows the selected report row, and two tiles
            // open URLs in new windows.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75f73-c178-11e8-9e8d-902b34b80ee3", "TileLabelWithPushDataToControlsAndUrlActionTypes");
                homepage.WaitForPortalSpinner();

                var reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                // Two label tiles are fetched: one that pushes data when clicked, and one whose
                // text is expected to follow the report viewer's selection.
                TilePart tilePartAsLabel = homepage.GetComponentByID<TilePart>("eaee2455-c824-4a7b-a59c-0668a7aa9e2a").SetTileType(TileType.TileLabel);
                TilePart tilePartUpdateViaSelectionBus = homepage.GetComponentByID<TilePart>("a434e7d6-943a-4d15-ba41-9b46e2171d64").SetTileType(TileType.TileLabel);

                #region ASSERT to verify the TileParts 
                FrameworkUnitTestAssertion.Assert(tilePartAsLabel.TileControl.TileLabel.IsLoaded(), "Fail: pushDataToControlActionType is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(tilePartUpdateViaSelectionBus.TileControl.TileLabel.IsLoaded(), "Fail: tilePartUpdateViaSelectionBus is not loaded on the page.");

                // Before any push the bus-driven tile's text must be the empty string; the message
                // gives the reason as the related report not yet being available.
                string actualText = tilePartUpdateViaSelectionBus.TileControl.TileLabel.Text;
                FrameworkUnitTestAssertion.Assert(actualText == "", "Fail: Tilepart with tile type Label should be empty as respected report is not available.");
                #endregion

                #region ACT : to test push data to control action type. 
                // This click pushes data into the viewer; the spinner wait keeps the grid checks
                // from running before the data arrives.
                tilePartAsLabel.TileControl.Click();
                homepage.WaitUntilSpinnerGone();

                // Re-fetched after the wait and set to Grid, as in the push-data tests.
                reporViewerPart = homepage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                reporViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reporViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                string[] expectedColumnNames = new string[] { "LAST NAME", "AGE", "IS MARRIED" };
                reporViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus");

                string[] expectedColumnValues = new string[] { "False", "False", "True", "True", "False" };
                // The grid must show the same five 'Is Married' values as the other push-data
                // tests before the bus-driven tile is read.
                reporViewerPart.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColumnValues, "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus");

                #region ASSERT to verify the TileParts for connection event.
                // The bus-driven tile is looked up again after the push so its text reflects the
                // current selection, not the empty text read before.
                tilePartUpdateViaSelectionBus = homepage.GetComponentByID<TilePart>("a434e7d6-943a-4d15-ba41-9b46e2171d64").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartUpdateViaSelectionBus.TileControl.TileLabel.IsLoaded(), "Fail: tilePartUpdateViaSelectionBus is not loaded on the page.");

                actualText = tilePartUpdateViaSelectionBus.TileControl.TileLabel.Text;
                // Worked trace: before the push the text is ''; after the report loads the tile
                // must show 'Doe'; after the row with id '1' is selected below it must show 'Roe'.
                // The text follows whichever row is selected in the grid.
                FrameworkUnitTestAssertion.Assert(actualText == "Doe", "Fail: Tilepart does not update via selection bus. Expected value is 'Doe' and actual is '" + actualText + "'.");

                // Selecting the row by id '1' publishes the new selection, and the tile is looked
                // up again before its text is read.
                reporViewerPart.ReportViewer.GridView.SelectRowById("1");
                tilePartUpdateViaSelectionBus = homepage.GetComponentByID<TilePart>("a434e7d6-943a-4d15-ba41-9b46e2171d64").SetTileType(TileType.TileLabel);
                actualText = tilePartUpdateViaSelectionBus.TileControl.TileLabel.Text;
                FrameworkUnitTestAssertion.Assert(actualText == "Roe", "Fail: Tilepart does not update via selection bus. Expected value is 'Roe' and actual is '" + actualText + "'.");

                #endregion
                #endregion

                #region ACT : to test URL Action Type with the Tile part as Label.
                // The same bus-driven tile also has a URL action: clicking it opens a new window,
                // which is checked and closed before moving on.
                tilePartUpdateViaSelectionBus.TileControl.Click();
                
                NewWindowPage newWindow = tilePartUpdateViaSelectionBus.SwitchToNextWindow();
                string expectedURL = "https://portal.example/";

                #region ASSERT to verify the URL after URL action type used on the Tilepart.
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - '" + expectedURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                #endregion

                // The window is closed before SwitchBack so the driver returns to the portal
                // window before the next tile is looked up.
                newWindow.Close();
                tilePartUpdateViaSelectionBus.SwitchBack();
                #endregion

                #region ACT : to test URL Action Type
                // A separate URL tile is checked in the same way, after the driver is back on the
                // first window.
                TilePart urlTile = homepage.GetComponentByID<TilePart>("cbc0be0e-0960-4af9-9145-258d490d6e9a").SetTileType(TileType.TileLabel);

                FrameworkUnitTestAssertion.Assert(urlTile.TileControl.TileLabel.IsLoaded(), "Fail: urlActionType is not loaded on the page.");

                urlTile.TileControl.Click();

                // newWindow and expectedURL are reused from the previous block; the new window
                // page model replaces the one that was just closed.
                newWindow = urlTile.SwitchToNextWindow();
                expectedURL = "https://portal.example/";

                #region ASSERT to verify the URL after URL action type used on the Tilepart.
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains(expectedURL), "Url does not matched. Expected URL - '" + expectedURL + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                #endregion

                // Close then SwitchBack, leaving the driver on the portal window at the end of the
                // test.
                newWindow.Close();
                urlTile.SwitchBack();

                #endregion
            });
        }

        /// <summary>
        /// To test the Navigate To Portal, Entity Actions and Run Flow Action Type with the Tile part as Label.
        /// To verify the contents like tile title, Label value inside the tile part
        /// Verifying the style elements of Tile title, Label off the tile part
        /// </summary> 
        [Test]
        public void ActionTypeWithTileLabel()
        {
            // The label action test checks label text and style, then the navigate, run-flow and
            // entity-actions tiles; the run-flow dialog comes before the entity-actions menu here,
            // unlike the other action tests.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "c6c75f73-c178-11e8-9e8d-902b34b80ee3", "TileLabelPage");
                homepage.WaitForPortalSpinner();

                // SetTileType(TileLabel) makes TileControl.TileLabel the child read by the checks
                // below.
                TilePart tilePartAsNoneActionType = homepage.GetComponentByID<TilePart>("28b372ec-1ae4-4f30-b1eb-45dba4e7371b").SetTileType(TileType.TileLabel);

                #region ASSERT to verify the TileParts
                FrameworkUnitTestAssertion.Assert(tilePartAsNoneActionType.TileControl.TileLabel.IsLoaded(), "Fail: noneActionType is not loaded on the page.");
                #endregion

                #region ASSERT to verify the Label, text, font size, font family etc.
                // The background color has the same expected rgba string as the other tile types.
                tilePartAsNoneActionType.TileControl.TileLabel.AssertBackgroundColor("rgba(255, 191, 191, 1)");

                string expectedText = "This is the tile label tile part text";
                string actualText = tilePartAsNoneActionType.TileControl.TileLabel.Text;
                FrameworkUnitTestAssertion.Assert(expectedText == actualText, "Fail: Tile label text does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'.");

                // Label font settings are read through TileLabel.Style, not through title or
                // counter sections as in the other tile types.
                string actualFontSize = tilePartAsNoneActionType.TileControl.TileLabel.Style.FontSize;
                FrameworkUnitTestAssertion.Assert(actualFontSize == "20px", "Fail: Tile label font size does not matched. Expected is '20px' and actual is '" + actualFontSize + "'.");

                string actualFontFamily = tilePartAsNoneActionType.TileControl.TileLabel.Style.FontFamily;
                // The expected family includes literal double quotes because browsers report a
                // family name that contains spaces in quoted form; plain Times New Roman without
                // the quotes would not match.
                FrameworkUnitTestAssertion.Assert(actualFontFamily == "\"Times New Roman\"", "Fail: Tile label font family does not matched. Expected is 'Times New Roman' and actual is '" + actualFontFamily + "'.");

                // Vertical alignment is expected as 'center' and horizontal as 'flex-end', the
                // same flexbox values as the image in BasicTest.
                string actualVerticalAlignment = tilePartAsNoneActionType.TileControl.TileLabel.VerticalAlignment;
                FrameworkUnitTestAssertion.Assert(actualVerticalAlignment == "center", "Fail: Tile label alignment does not matched. Expected is 'center' and actual is '" + actualVerticalAlignment + "'.");

                string actualHorizontalAlignment = tilePartAsNoneActionType.TileControl.TileLabel.HorizontalAlignment;
                FrameworkUnitTestAssertion.Assert(actualHorizontalAlignment == "flex-end", "Fail: Tile label alignment does not matched. Expected is 'flex-end' and actual is '" + actualHorizontalAlignment + "'.");
                // The label color is checked through Style.AssertColor with an rgba() string.
                tilePartAsNoneActionType.TileControl.TileLabel.Style.AssertColor("rgba(255, 0, 0, 1)");
                #endregion

                #region ASSERT to verify the TileParts 
                // The navigation label tile must be loaded before it is clicked.
                TilePart tilePartAsNavigateToPortalActionType = homepage.GetComponentByID<TilePart>("45fb89d9-e428-4d6b-96c1-b70ad4fdad15").SetTileType(TileType.TileLabel);

                FrameworkUnitTestAssertion.Assert(tilePartAsNavigateToPortalActionType.TileControl.TileLabel.IsLoaded(), "Fail: navigateToPortalActionType is not loaded on the page."); 
                #endregion

                #region ACT : to test Navigate To Portal Action Type
                // The click navigates away, and the spinner wait comes before the report lookup on
                // the new page.
                tilePartAsNavigateToPortalActionType.TileControl.Click();

                homepage.WaitUntilSpinnerGone();
                #region ASSERT to verify the Report data after navigate to other portal page.

                // Same viewer id and Grid switch as in the other navigation checks.
                var reportBuilderPage = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportBuilderPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportBuilderPage.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");
                #endregion

                #region ASSERT to verify the navigation URL after navigate to other portal page.
                // Base URL plus fixed path and query, matched with Contains.
                string expectedURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=List";
                FrameworkUnitTestAssertion.Assert(homepage.GetCurrentURL().Contains(expectedURL), "Unable to naivgate afte click on the TileDoubleList: Expected URL - '" + expectedURL + "', Received URL - '" + homepage.GetCurrentURL() + "'");
                #endregion

                #region Navigate Back
                // NavigateBack is followed by another WaitUntilSpinnerGone, so the label page has
                // finished loading before the run-flow tile lookup.
                homepage.NavigateBack();
                #endregion

                homepage.WaitUntilSpinnerGone();
                #endregion

                #region ASSERT to verify the TileParts
                // The run-flow tile is looked up and clicked without an IsLoaded check in between.
                TilePart tilePartAsRunFlowActionType = homepage.GetComponentByID<TilePart>("46f8162b-1656-47f4-b8a4-429bc7dba887").SetTileType(TileType.TileLabel);
                #endregion

                #region ACT : to test Run Flow Action Type
                tilePartAsRunFlowActionType.TileControl.Click();
                // WaitForPortalSpinner before the dialog model is built, as in the other run-flow
                // checks.
                homepage.WaitForPortalSpinner();

                FormDialog formDialog = new FormDialog(homepage);

                SilverLabel label = formDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton button = formDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                // The dialog label must read 'Selenium Label Test' exactly before the dialog is
                // closed.
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test", "Label text does not matched. Expected is 'Selenium Label Test' and actual is '" + label.Text + "'");
                // The dialog is closed before the entity-actions tile is clicked, so its click
                // reaches the page and not the dialog.
                formDialog.CloseFormDialog();

                #region ASSERT to verify the TileParts
                // The entity-actions tile is looked up and clicked right after the dialog closes,
                // and the menu that opens must list 'Run Flow'.
                TilePart entityActionsActionType = homepage.GetComponentByID<TilePart>("e9eca176-47d6-490f-b2ba-4950550f8be3").SetTileType(TileType.TileLabel);
                entityActionsActionType.TileControl.Click();
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Flow action menu does not open after clicked on the TileDoubleList.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Run Flow"), "'Run Flow' action does not visible.");
                #endregion
                #endregion
            });
        }

        /// <summary>
        /// to test the translation functionality
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The two extra constructor arguments open the same page as BasicTest under
                // another account, whose session shows the translated text.
                var homepage = new HomePage(driver, "c6c75f3c-c178-11e8-9e8d-902b34b80ee3", "BasicTilePart", "TRANSLATION ACCOUNT", "<password>");
                homepage.WaitForPortalSpinner();

                #region ASSERT to verify the TileParts
                // The label tile id here is not one of those used in BasicTest, though the page is
                // the same.
                TilePart tilePart = homepage.GetComponentByID<TilePart>("1d1219ed-084e-4068-8ef6-735d963f59e2").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePart.TileControl.TileLabel.IsLoaded(), "Fail: Tile Part As Label is not loaded on the page.");

                var translatedString = "Perevod";
                // TextWithWait waits for the label to show the translated string instead of
                // reading it once, so a label that is first drawn untranslated and then updated
                // still passes.
                FrameworkUnitTestAssertion.Assert(tilePart.TileControl.TileLabel.TextWithWait(translatedString), "Fail:Label text on tile part is expected to be translated, expected: " + translatedString + ", but getting '" + tilePart.TileControl.TileLabel.Text + "'");
                #endregion
            });
        }

        /// <summary>
        /// To test whether the tilepart reloads propely on tree change event.
        /// </summary>
        [Test]
        public void RefreshOnTreeChange()
        {
            // Refresh-on-tree-change check: two label tiles, one with the property on and one with
            // it off, both start at '0'; flows then add data elsewhere and add a folder, and only
            // the 'true' tile may change, to '1'.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "1f565909-4e60-11ea-9cac-902b34b3f4ae", "BasicTestPage");
                homepage.WaitForPortalSpinner();
                // Both spinner waits run before the first lookup, so the starting '0' values are
                // read after the page has fully loaded.
                homepage.WaitUntilSpinnerGone();

                #region ASSERT to verify the TileParts
                // The component ids used for the two tiles here are the same ids used in
                // RefreshOnCurrentFolderChange and RefreshOnAnyFolderChange, on different pages.
                TilePart tilePartAsRefreshOnTreeChangeAsTrue = homepage.GetComponentByID<TilePart>("97ea4cc3-7a5e-4a3b-bed1-b6f224808486").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnTreeChangeAsTrue is not loaded on the page.");

                TilePart tilePartAsRefreshOnTreeChangeAsFalse = homepage.GetComponentByID<TilePart>("52b2198b-1322-471b-9323-6fab3ae160aa").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnTreeChangeAsFalse is not loaded on the page.");

                // The starting value for both tiles must be '0'; the later checks only mean
                // something if this holds.
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.Text == "0",
                    "Fail: Text value on the 'Tilepart with Refresh On Tree Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.Text == "0",
                    "Fail: Text value on the 'Tilepart with Refresh On Tree Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.Text + "'.");
                #endregion

                // The try/finally makes the cleanup flow below run even if an assertion in the
                // block throws, so the data added by these flows is not left for later runs.
                try
                {
                    #region ASSERT to verify the tilepart should not refresh if we add data in through flows on another folder.
                    // StartSyncFlow with the same id runs first in all four refresh tests; per the
                    // messages it adds data in another folder, which neither tile should react to.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    // Text is read right away, with no re-fetch or wait, and both tiles must still
                    // show '0'.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.Text == "0", "Fail: Tile Part with 'Refresh On Tree Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '"
                        + tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.Text == "0", "Fail: Tile Part with 'Refresh On Tree Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '"
                        + tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart with refresh on tree change as false should refresh if we add folder through flow with using send folder event and tree change event.
                    // The second flow, per the region title, adds a folder and sends folder and
                    // tree-change events; the tiles are then re-fetched before reading.
                    FlowEngine.StartSyncFlow("35268bb4-4e61-11ea-9cac-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnTreeChangeAsFalse = homepage.GetComponentByID<TilePart>("52b2198b-1322-471b-9323-6fab3ae160aa").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnTreeChangeAsFalse is not loaded on the page.");
                    // TextWithWait('0') on the 'false' tile: it must still show '0' after the
                    // events have had time to arrive.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.TextWithWait("0"), "Fail: Tile Part with 'Refresh On Tree Change' property as false, refreshes even when adding new folder via flow with using send folder and tree change event. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnTreeChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart with refresh on tree change as true should refresh if we add folder through flow with using send folder event and tree change event.
                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnTreeChangeAsTrue = homepage.GetComponentByID<TilePart>("97ea4cc3-7a5e-4a3b-bed1-b6f224808486").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnTreeChangeAsTrue is not loaded on the page.");
                    // Worked trace for the 'true' tile: '0' at load, still '0' after the first
                    // flow, and '1' once the folder added by the second flow arrives with its
                    // events.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.TextWithWait("1"), "Fail: Refresh On Tree Change property not working. Text value on the Tilepart does not match after adding new folder via flow with using send folder and tree change event. Tile Label expected value is '1' and actual value is  '" + tilePartAsRefreshOnTreeChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    #endregion
                }
                finally
                {
                    // The same flow id runs in the finally block of all four refresh tests; in
                    // RefreshOnContainedEntityChange a run of it inside the test brings both tiles
                    // back to '0'.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                }
            });
        }

        /// <summary>
        /// To test whether the tilepart reloads propely on current folder event.
        /// </summary>
        [Test]
        public void RefreshOnCurrentFolderChange()
        {
            // Refresh-on-current-folder check: the 'true' tile must move from '0' to '2' after
            // data is added in the page's own folder, while the 'false' tile stays at '0'.
            WebTestRunner.RunTest(driver =>
            {
                // A page id different from the tree-change test, holding tiles with the same
                // component ids.
                var homepage = new HomePage(driver, "356b4441-4f2a-11ea-9cac-902b34b3f4ae", "BasicTestPage");
                homepage.WaitForPortalSpinner();
                homepage.WaitUntilSpinnerGone();

                #region ASSERT to verify the TileParts
                TilePart tilePartAsRefreshOnCurrentFolderChangeAsTrue = homepage.GetComponentByID<TilePart>("97ea4cc3-7a5e-4a3b-bed1-b6f224808486").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnTreeChangeAsTrue is not loaded on the page.");

                TilePart tilePartAsRefreshOnCurrentFolderChangeAsFalse = homepage.GetComponentByID<TilePart>("52b2198b-1322-471b-9323-6fab3ae160aa").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnTreeChangeAsTrue is not loaded on the page.");

                // Both tiles must read '0' on load before any flow runs.
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.Text == "0",
                    "Fail: Text value on the 'Tilepart with Refresh On Current Folder Change property as true' on page load does not match. Expected value on Tile is '0' and Actual value as '" + tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.Text == "0",
                    "Fail: Text value on the 'Tilepart with Refresh On Current Folder Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.Text + "'.");
                #endregion

                // The cleanup flow in finally runs whether or not the checks below pass.
                try
                {
                    #region ASSERT Tile part should not refresh if we add data via flow on another folder.
                    // Adding data in another folder must not change either tile, read right after
                    // the spinner wait.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.Text == "0", "Fail: Tile Part with 'Refresh On Current Folder Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.Text == "0", "Fail: Tile Part with 'Refresh On Current Folder Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT Tile part should not refresh if we add folder via flow on same folder on current folder change as false.
                    // This flow, per the region titles, adds data in the page's own folder and
                    // sends a folder event.
                    FlowEngine.StartSyncFlow("facfbfa6-4f2a-11ea-9cac-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnCurrentFolderChangeAsFalse = homepage.GetComponentByID<TilePart>("52b2198b-1322-471b-9323-6fab3ae160aa").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnCurrentFolderChangeAsFalse is not loaded on the page.");
                    // The 'false' tile is waited on for '0', so it must stay unchanged even after
                    // the event.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.TextWithWait("0"), "Fail: Tile Part with 'Refresh On Current Folder Change' property as false, refreshes when adding data on same/current folder. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT Tile part should refresh with a event if we add folder via flow on same folder on current folder change as true.
                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnCurrentFolderChangeAsTrue = homepage.GetComponentByID<TilePart>("97ea4cc3-7a5e-4a3b-bed1-b6f224808486").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnCurrentFolderChangeAsTrue is not loaded on the page.");
                    // The 'false' tile is looked up again and checked for IsLoaded, though its
                    // value is not asserted a second time.
                    tilePartAsRefreshOnCurrentFolderChangeAsFalse = homepage.GetComponentByID<TilePart>("52b2198b-1322-471b-9323-6fab3ae160aa").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnCurrentFolderChangeAsFalse is not loaded on the page.");
                    // Worked trace for the 'true' tile: '0', then still '0' after the other-folder
                    // flow, then '2' after this flow, so this flow adds two items, not one.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.TextWithWait("2"), "Fail: Refresh On Current Folder Change property not working. Text value on the Tilepart does not match after adding new data on the same/current folder via flow with using send folder event. Tile Label expected value is '2' and actual value is '" + tilePartAsRefreshOnCurrentFolderChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    #endregion
                }
                finally
                {
                    // The same cleanup flow id as the other refresh tests.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                }
            });
        }

        /// <summary>
        /// To test whether the Tile part reloads properly on folder change.
        /// </summary>
        [Test]
        public void RefreshOnAnyFolderChange()
        {
            // Refresh-on-any-folder check: the 'true' tile goes from '0' to '1' after a folder is
            // added with a folder-change event; the 'false' tile stays at '0'.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "91cc3c11-4f2d-11ea-9cac-902b34b3f4ae", "BasicTestPage");
                homepage.WaitForPortalSpinner();
                // Both spinner waits run before the first lookup so the starting values are read
                // after loading.
                homepage.WaitUntilSpinnerGone();

                #region ASSERT to verify the TileParts
                TilePart tilePartAsRefreshOnAnyFolderChangeAsTrue = homepage.GetComponentByID<TilePart>("97ea4cc3-7a5e-4a3b-bed1-b6f224808486").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnAnyFolderChangeAsTrue is not loaded on the page.");

                TilePart tilePartAsRefreshOnAnyFolderChangeAsFalse = homepage.GetComponentByID<TilePart>("52b2198b-1322-471b-9323-6fab3ae160aa").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnAnyFolderChangeAsFalse is not loaded on the page.");

                // Both tiles must read '0' on load before any flow runs.
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.Text == "0",
                    "Fail: Text value on the 'Tilepart with Refresh On Any Folder Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.Text == "0",
                    "Fail: Text value on the 'Tilepart with Refresh On Any Folder Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.Text + "'.");
                #endregion

                // The try/finally runs the cleanup flow even if a check throws.
                try
                {
                    #region ASSERT to verify the tilepart should not refresh if we add data in through flows on another folder.
                    // Data added in another folder must not change either tile.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.Text == "0", "Fail: Tile Part with 'Refresh On Any Folder Change' property as true, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '"
                        + tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.Text == "0", "Fail: Tile Part with 'Refresh On Any Folder Change' property as false, refreshes even when adding data on any another folder. Tile Label expected value is '0' and actual value is '"
                        + tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart should refresh if we add folder through flow with using folder change event.
                    // This flow, per the region title, adds a folder and raises a folder change
                    // event; both tiles are re-fetched before reading.
                    FlowEngine.StartSyncFlow("91cc3c4e-4f2d-11ea-9cac-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnAnyFolderChangeAsFalse = homepage.GetComponentByID<TilePart>("52b2198b-1322-471b-9323-6fab3ae160aa").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnAnyFolderChangeAsFalse is not loaded on the page.");
                    // The 'false' tile must stay at '0', checked with TextWithWait; the message
                    // text names the property as true, but the tile checked is the 'false' one.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.TextWithWait("0"), "Fail: Tile Part with 'Refresh On Any Folder Change' property as true, refreshes even when adding new folder via flow with using folder change event. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnAnyFolderChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart with refresh folder change as true should refresh if we add folder through flow with using send folder event.
                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnAnyFolderChangeAsTrue = homepage.GetComponentByID<TilePart>("97ea4cc3-7a5e-4a3b-bed1-b6f224808486").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnAnyFolderChangeAsTrue is not loaded on the page.");
                    // Worked trace for the 'true' tile: '0', still '0' after the other-folder
                    // flow, then '1' after the folder-change flow.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.TextWithWait("1"), "Fail: Refresh On Any Folder Change property not working. Text value on the Tilepart does not match after adding new folder via flow with using send folder event. Tile Label expected value is '1' and actual value is '" + tilePartAsRefreshOnAnyFolderChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    #endregion
                }
                finally
                {
                    // Same cleanup flow as the other refresh tests.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                }
            });
        }

        /// <summary>
        /// To test whether Tile part reloads properly on contained entity change in any folder.
        /// </summary>
        [Test]
        public void RefreshOnContainedEntityChange()
        {
            // Refresh-on-contained-entity check: it runs the longest flow sequence, and the 'true'
            // tile's count goes 0, 1, 1, 3, 0 while the 'false' tile stays at 0 throughout.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, "483c4e82-522b-11ea-9cad-902b34b3f4ae", "BasicTestPage");
                homepage.WaitForPortalSpinner();
                homepage.WaitUntilSpinnerGone();

                #region ASSERT to verify the TileParts
                // These two component ids differ from the ones shared by the other three refresh
                // tests.
                TilePart tilePartAsRefreshOnContainedEntityChangeAsTrue = homepage.GetComponentByID<TilePart>("38ae590a-9d8f-4247-9e31-8bead113c9b3").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsTrue is not loaded on the page.");

                TilePart tilePartAsRefreshOnContainedEntityChangeAsFalse = homepage.GetComponentByID<TilePart>("c69edd72-acfb-4a89-9326-b5d899aec436").SetTileType(TileType.TileLabel);
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsFalse is not loaded on the page.");

                // Both tiles must start at '0'; the sequence below counts up from this value.
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text == "0",
                    "Fail: Text value of the label on the 'TilePart with Refresh On Contained Entity Change property as true' on page load does not match. Expected value as '0' and Actual value as '" + tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text + "'.");
                FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text == "0",
                    "Fail: Text value of the label on the 'TilePart with Refresh On Contained Entity Change property as false' on page load does not match. Expected value as '0' and Actual value as '" + tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text + "'.");
                #endregion

                // The cleanup flow runs in finally as well as within the test itself.
                try
                {
                    #region ASSERT to verify the tilepart should not refresh if we add data in through flows on another folder.
                    // First step: data in another folder changes neither tile, read immediately
                    // after the spinner.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text == "0", "Fail: Label on Tile part with 'Refresh On Contained Entity Change' property as true, refreshes even when adding data on any another folder where page is not present. Tile Label expected value is '0' and actual value is '"
                        + tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text == "0", "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes even when adding data on any another folder where page is not present. Tile Label expected value is '0' and actual value is '"
                        + tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart as false should not refresh if we add folder through flow without event.
                    // This flow, per the region titles, adds a folder without an event inside the
                    // page's folder.
                    FlowEngine.StartSyncFlow("07a01ca7-5320-11ea-9cad-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnContainedEntityChangeAsFalse = homepage.GetComponentByID<TilePart>("c69edd72-acfb-4a89-9326-b5d899aec436").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsFalse is not loaded on the page.");
                    // The 'false' tile must stay at '0' even though a contained item changed.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.TextWithWait("0"), "Fail: Label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new folder without event via flow within the same folder wher page is present. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart should refresh if we add folder and data through flow.
                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnContainedEntityChangeAsTrue = homepage.GetComponentByID<TilePart>("38ae590a-9d8f-4247-9e31-8bead113c9b3").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsTrue is not loaded on the page.");
                    // The 'true' tile refreshes without an event and reaches '1', so this property
                    // reacts to the change itself rather than to an event.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.TextWithWait("1"), "Fail: Label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when adding new folder without event via flow within the same folder wher page is present. Tile Label expected value is '1' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text + "'.");   
                    #endregion

                    #region ASSERT to verify the tilepart should not refresh if we add folder events through flow on another folder.
                    // Two flows run back to back, the first being the other-folder flow used
                    // earlier; per the region title, together they add folder events in another
                    // folder.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    FlowEngine.StartSyncFlow("b8dc994e-531f-11ea-9cad-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnContainedEntityChangeAsFalse = homepage.GetComponentByID<TilePart>("c69edd72-acfb-4a89-9326-b5d899aec436").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsFalse is not loaded on the page.");
                    // The 'false' tile must still read '0' after both flows.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.TextWithWait("0"), "Fail: Label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new folder events via flow on another folder wher page is not present. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text + "'.");

                    tilePartAsRefreshOnContainedEntityChangeAsTrue = homepage.GetComponentByID<TilePart>("38ae590a-9d8f-4247-9e31-8bead113c9b3").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsTrue is not loaded on the page.");
                    // The 'true' tile must still read '1', the value set by the earlier flow, so
                    // activity in another folder does not move its count.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.TextWithWait("1"), "Fail: Label on Tiles part with 'Refresh On Contained Entity Change' property as true, refreshes when adding new folder events via flow on another folder wher page is not present. Tile Label expected value is '1' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text + "'.");                    
                    #endregion

                    #region ASSERT to verify the tilepart as false should not refresh and as true should refresh if we add data through flow on the same folder.
                    // Per the region title, this flow adds data in the page's own folder.
                    FlowEngine.StartSyncFlow("e0651776-522b-11ea-9cad-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnContainedEntityChangeAsFalse = homepage.GetComponentByID<TilePart>("c69edd72-acfb-4a89-9326-b5d899aec436").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsFalse is not loaded on the page.");
                    // The 'false' tile stays at '0' after data is added in the same folder.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when adding new data without event via flow within the same folder wher page is present. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text + "'.");

                    homepage.WaitUntilSpinnerGone();
                    tilePartAsRefreshOnContainedEntityChangeAsTrue = homepage.GetComponentByID<TilePart>("38ae590a-9d8f-4247-9e31-8bead113c9b3").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsTrue is not loaded on the page.");
                    // Worked trace: the 'true' tile goes from '1' to '3', so this flow adds two
                    // contained items on top of the folder added earlier.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.TextWithWait("3"), "Fail: Label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when adding new data without event via flow within the same folder wher page is present. Tile Label expected value is '3' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart as false should not refresh if we remove added data through flows on either same or another folder.
                    // The cleanup flow is run here mid-test as an action, not just for cleanup:
                    // per the region title it removes the added data, and both tiles are then
                    // checked against '0'.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                    homepage.WaitUntilSpinnerGone();

                    tilePartAsRefreshOnContainedEntityChangeAsFalse = homepage.GetComponentByID<TilePart>("c69edd72-acfb-4a89-9326-b5d899aec436").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsFalse is not loaded on the page.");
                    // The 'false' tile must read '0' after the removal as well; it stays at '0' at
                    // every step of this test.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.TextWithWait("0"), "Fail: First tile label on Tiles part with 'Refresh On Contained Entity Change' property as false, refreshes when removing all the added data via flow either on same folder or another folder. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsFalse.TileControl.TileLabel.Text + "'.");
                    #endregion

                    #region ASSERT to verify the tilepart as true should refresh if we remove added data through flows on either same or another folder.
                    homepage.WaitUntilSpinnerGone();

                    tilePartAsRefreshOnContainedEntityChangeAsTrue = homepage.GetComponentByID<TilePart>("38ae590a-9d8f-4247-9e31-8bead113c9b3").SetTileType(TileType.TileLabel);
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.IsLoaded(), "Fail: refreshOnContainedEntityChangeAsTrue is not loaded on the page.");
                    // The 'true' tile returns from '3' to '0', so removing items is a contained
                    // change that it reacts to, the same as adding them.
                    FrameworkUnitTestAssertion.Assert(tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.TextWithWait("0"), "Fail: Label on Tiles part with 'Refresh On Contained Entity Change' property as true, does not refresh even when removing all the added data via flow either on same folder or another folder. Tile Label expected value is '0' and actual value is '" + tilePartAsRefreshOnContainedEntityChangeAsTrue.TileControl.TileLabel.Text + "'.");
                    #endregion
                }
                finally
                {
                    // The finally block runs the same flow again, so cleanup also happens when a
                    // check above throws before the mid-test run.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                }
            });
        }


        /// <summary>
        /// The date-range filter check uses four tile types on one page, each filtered by a
        /// date-range part. It changes the filter from the part, from presets and from the
        /// breadcrumb, and checks that all four tiles show data consistent with one another.
        /// </summary>
        [NUnit.Framework.Test]
        public void DateRangeFilterTest()
        {
            // FlowEngine.Start runs before the browser test and outside the try block, so if it
            // fails the finally flow below is not reached; per the later checks, it puts records
            // on the server dated today and tomorrow.
            FlowEngine.Start("0160324a-08d5-11e9-b147-e0d55e9239a6", null);
            WebTestRunner.RunTest(driver =>
            {
                // The try/finally around the whole body runs the closing flow whether the checks
                // pass or throw.
                try
                {
                    var homepage = new HomePage(driver, "c6c75f3c-c178-11e8-9e8d-902b34b80ee3", "TilePartWithDateRange");
                    homepage.WaitForPortalSpinner();

                    // The date-range filter part is fetched by its own type; the four tiles below
                    // share its filter.
                    DateRangeFilterPart dateRangeFilterPart = homepage.GetComponentByID<DateRangeFilterPart>("c59344bd-f2dc-42bc-a534-36fb6b955761");
                    TilePart counterTilePart = homepage.GetComponentByID<TilePart>("5345e8d5-3249-45fa-9063-067d0cff5b54").SetTileType(TileType.TileCounter);
                    TilePart dblListTilePart = homepage.GetComponentByID<TilePart>("3947c973-2ef9-45b2-928f-b2cf6444a058").SetTileType(TileType.TileDoubleList);
                    TilePart htmlTilePart = homepage.GetComponentByID<TilePart>("1b4f6b49-fed7-4153-9d3b-ce0383bf44b2").SetTileType(TileType.TileHTMLText);
                    TilePart labelTilePart = homepage.GetComponentByID<TilePart>("0cf8a28f-0e11-4a92-8b3f-7c970c7c0873").SetTileType(TileType.TileLabel);


                    // All four tiles must be loaded before the filter is changed, so a later
                    // mismatch is a filtering problem, not a missing tile.
                    FrameworkUnitTestAssertion.Assert(counterTilePart.TileControl.TileCounter.IsLoaded(), "Fail: Tile Part As Counter is not loaded on the page.");
                    FrameworkUnitTestAssertion.Assert(dblListTilePart.TileControl.TileDoubleList.IsLoaded(), "Fail: Tile Part As Double List is not loaded on the page.");
                    FrameworkUnitTestAssertion.Assert(htmlTilePart.TileControl.TileHTMLText.IsLoaded(), "Fail: Tile Part As HTML Text is not loaded on the page.");
                    FrameworkUnitTestAssertion.Assert(labelTilePart.TileControl.TileLabel.IsLoaded(), "Fail: Tile Part As Label is not loaded on the page.");


                    // Default filter
                    dateRangeFilterPart.DateRangeControl.AssertSelectedDateRangeOptions(new[] { "Today" });
                    // 'today' is today's date formatted with the 'd' short-date pattern of en-US
                    // (month/day/year, without leading zeros), the form the tiles are expected to
                    // show.
                    string today = WebTestsHelper.ConvertDateTimeToDifferentFormat(DateTime.Now, "d", new System.Globalization.CultureInfo("en-US"));
                    // Worked trace with the default 'Today' filter: one record matches, so the
                    // left list holds today's date, the right list 'Alex', and the counter '1'.
                    dblListTilePart.TileControl.TileDoubleList.LeftList.AssertItems(new string[] { today }, "Fail: Correct data is not displayed on left list of tilePartAsDoubleList when selected 'Today' date range filter as default.");
                    dblListTilePart.TileControl.TileDoubleList.RightList.AssertItems(new string[] { "Alex" }, "Fail: Correct data is not displayed on right list of tilePartAsDoubleList when selected 'Today' date range filter as default.");
                    counterTilePart.TileControl.TileCounter.Counter.AssertText("1", "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Today' date range filter as default.");
                    labelTilePart.TileControl.TileLabel.AssertText(today, "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Today' date range filter as default.");
                    // The HTML tile joins the first and last dates into one sentence; with one
                    // record both dates are today.
                    string htmlText = "First Employee DOB Is " + today + " And Last Employee DOB Is " + today;
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Today' date range filter as default.");


                    // Change the filter with custom
                    dateRangeFilterPart.DateRangeControl.SelectCustomDateRange(DateTime.Now, DateTime.Now.AddDays(2));
                    homepage.WaitUntilSpinnerGone();
                    // 'tomorrow' is built the same way as 'today', one day later, and is reused
                    // for both custom-range checks.
                    string tomorrow = WebTestsHelper.ConvertDateTimeToDifferentFormat(DateTime.Now.AddDays(1), "d", new System.Globalization.CultureInfo("en-US"));
                    // Worked trace for the custom range: left list today then tomorrow, right list
                    // Alex then Sam, counter '2', label the first date, HTML text from today to
                    // tomorrow.
                    dblListTilePart.TileControl.TileDoubleList.LeftList.AssertItems(new string[] { today, tomorrow }, "Fail: Correct data is not displayed on left list of tilePartAsDoubleList when selected 'Custom' date range filter.");
                    dblListTilePart.TileControl.TileDoubleList.RightList.AssertItems(new string[] { "Alex", "Sam" }, "Fail: Correct data is not displayed on right list of tilePartAsDoubleList when selected 'Custom' date range filter.");
                    counterTilePart.TileControl.TileCounter.Counter.AssertText("2", "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Custom' date range filter.");
                    labelTilePart.TileControl.TileLabel.AssertText(today, "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Custom' date range filter.");
                    htmlText = "First Employee DOB Is " + today + " And Last Employee DOB Is " + tomorrow;
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Custom' date range filter.");

                    // Change the filter with preset
                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisYear);
                    homepage.WaitUntilSpinnerGone();
                    // AllItems gives the left list's texts; they are converted to DateTime and
                    // checked against the range, and the other tiles must agree with them.
                    string[] itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    DateTime[] converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInThisYear(converted);
                    // Worked example: if the left list holds four dates, the counter must read
                    // '4', the label must show the first date and the HTML text must name the
                    // first and last dates.
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'This Year' date range filter.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'This Year' date range filter.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'This Year' date range filter.");

                    // After a preset is chosen on the part, the breadcrumb must show a date-range
                    // filter action; the steps below use it.
                    FrameworkUnitTestAssertion.Assert(homepage.TopBar.NavigationBar.IsDateRangeFilterActionDisplayed(), "Fail: Expected date range filter action to be displayed on bread crumb, but it is not displayed.");

                    // Change the filter with preset using bread crumb
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.LastQuarter, "Last Quarter");
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    // Each preset has its own range check on the converted dates, here last
                    // quarter.
                    dateRangeFilterPart.AssertDateInLastQuarter(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Last Quarter' date range filter.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Last Quarter' date range filter.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Last Quarter' date range filter.");


                    // Change the filter with bread crumb
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.Today, "Today");
                    // Choosing 'Today' from the breadcrumb must give the same fixed result as the
                    // default: one record, 'Alex', counter '1'.
                    homepage.WaitUntilSpinnerGone();
                    dblListTilePart.TileControl.TileDoubleList.LeftList.AssertItems(new string[] { today }, "Fail: Correct data is not displayed on left list of tilePartAsDoubleList when selected 'Today' date range filter from breadcrumb.");
                    dblListTilePart.TileControl.TileDoubleList.RightList.AssertItems(new string[] { "Alex" }, "Fail: Correct data is not displayed on right list of tilePartAsDoubleList when selected 'Today' date range filter from breadcrumb.");
                    counterTilePart.TileControl.TileCounter.Counter.AssertText("1", "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Today' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(today, "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Today' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + today + " And Last Employee DOB Is " + today;
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Today' date range filter from breadcrumb.");

                    // From here on each preset follows the same steps: select, wait, read the left
                    // list, convert, check the range, then compare counter, label and HTML text
                    // with the list.
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.ThisWeek, "This Week");
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInThisWeek(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'This Week' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'This Week' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'This Week' date range filter from breadcrumb.");

                    // 'Last Week' uses the same derived checks, with AssertDatesInLastWeek for the
                    // range.
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.LastWeek, "Last Week");
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInLastWeek(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Last Week' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Last Week' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Last Week' date range filter from breadcrumb.");

                    // This step waits for the spinner twice before reading the list.
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.ThisMonth, "This Month");
                    homepage.WaitUntilSpinnerGone();
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInThisMonth(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'This Month' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'This Month' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'This Month' date range filter from breadcrumb.");

                    // 'Last Month' and the presets that follow are checked the same way.
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.LastMonth, "Last Month");
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInLastMonth(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Last Month' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Last Month' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Last Month' date range filter from breadcrumb.");

                    // 'This Quarter' uses AssertDatesInThisQuarter on the converted list dates.
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.ThisQuarter, "This Quarter");
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInThisQuarter(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'This Quarter' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'This Quarter' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'This Quarter' date range filter from breadcrumb.");

                    // 'This Year' is chosen again, now from the breadcrumb, and checked with the
                    // same range check as the earlier selection from the part.
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.ThisYear, "This Year");
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInThisYear(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'This Year' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'This Year' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'This Year' date range filter from breadcrumb.");

                    // 'Last Year' is the last preset before the custom breadcrumb range.
                    DateRangeFilterPartTest.SelectFilterOption(homepage, DateRangeTypes.LastYear, "Last Year");
                    homepage.WaitUntilSpinnerGone();
                    itemsInDblListPart = dblListTilePart.TileControl.TileDoubleList.LeftList.AllItems;
                    converted = dateRangeFilterPart.StringToDateTime(itemsInDblListPart);
                    dateRangeFilterPart.AssertDatesInLastYear(converted);
                    counterTilePart.TileControl.TileCounter.Counter.AssertText(itemsInDblListPart.Count().ToString(), "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Last Year' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(itemsInDblListPart.First(), "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Last Year' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + itemsInDblListPart.First() + " And Last Employee DOB Is " + itemsInDblListPart.Last();
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Last Year' date range filter from breadcrumb.");

                    // Change the filter with custom on bread crumb
                    homepage.TopBar.NavigationBar.DateRangeFilter.OpenLayer();
                    // This range runs from now to one day ahead, narrower than the part's two-day
                    // range, yet the expected result is the same two records.
                    homepage.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.SelectCustomDateRange(DateTime.Now, DateTime.Now.AddDays(1));
                    homepage.TopBar.NavigationBar.DateRangeFilter.Apply();

                    homepage.WaitUntilSpinnerGone();
                    // Same expected data as the part's custom range: today and tomorrow, Alex and
                    // Sam, counter '2'.
                    dblListTilePart.TileControl.TileDoubleList.LeftList.AssertItems(new string[] { today, tomorrow }, "Fail: Correct data is not displayed on left list of tilePartAsDoubleList when selected 'Custom' date range filter from breadcrumb.");
                    dblListTilePart.TileControl.TileDoubleList.RightList.AssertItems(new string[] { "Alex", "Sam" }, "Fail: Correct data is not displayed on right list of tilePartAsDoubleList when selected 'Custom' date range filter from breadcrumb.");
                    counterTilePart.TileControl.TileCounter.Counter.AssertText("2", "Fail: Correct data is not displayed on tilePartAsCounter when selected 'Custom' date range filter from breadcrumb.");
                    labelTilePart.TileControl.TileLabel.AssertText(today, "Fail: Correct data is not displayed on tilePartAsLabel when selected 'Custom' date range filter from breadcrumb.");
                    htmlText = "First Employee DOB Is " + today + " And Last Employee DOB Is " + tomorrow;
                    htmlTilePart.TileControl.TileHTMLText.AssertText(htmlText, "Fail: Correct data is not displayed on tilePartAsHTML when selected 'Custom' date range filter from breadcrumb.");
                }
                finally
                {
                    // The closing flow runs in finally, so it runs even when a check above throws.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb", null);
                }
            });
        }
    }
}
