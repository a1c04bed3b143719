/*
 * Drives a browser through WebTestRunner to open one flow page by its ID, find four diagram tile
 * components on it by ID, and check that each renders as configured. The checks cover loading,
 * visibility, background color, rendered node and link counts, margins, hidden and disabled
 * states, and the help message. All of them run inside the single callback and share its driver
 * and page model, so a failed assertion stops the remaining checks.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Validation;

using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Form_Controls
{
    /// <summary>
    /// The category attribute groups this fixture under Form Controls, next to the other control
    /// tests.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls")]
    [TestFixture]
    internal class DiagramTileFormControlTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {

            // RunTest hands the driver to the lambda, and the page model is built from that
            // driver, so every lookup and assertion must stay inside this callback.
            WebTestRunner.RunTest(driver =>
            {
                // The flow is opened by its fixed ID, and the component IDs below only resolve on
                // the form that this flow shows.
                var page = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, "0af5fae7-540d-11eb-96bf-1c1b0d5450bd");

                // The failure messages below call these four tiles diagramTileBgColor,
                // diagramTileNoBgColor, diagramTileHidden and diagramTileDisabled, in that order.
                var diagramTile_1 = page.GetComponentByID<DiagramTileViewPart>("e0c078af-b0ef-4667-bf29-0a40524710ec");
                var diagramTile_2 = page.GetComponentByID<DiagramTileViewPart>("2a6f0420-221f-4a7a-b28c-4c35adfcd563");
                var diagramTile_3 = page.GetComponentByID<DiagramTileViewPart>("f2c7d870-31e1-4dd1-9020-fcc7a0f1e384");
                var diagramTile_4 = page.GetComponentByID<DiagramTileViewPart>("df38cfe4-cd5a-4ef1-aeeb-bf3ada9fa9f0");

                // Only tiles 1, 2 and 4 are checked for loading here. Tile 3 is checked further
                // down for being hidden.
                FrameworkUnitTestAssertion.Assert(diagramTile_1.IsLoaded, "Fail: Tile 'diagramTileBgColor' not loaded");
                FrameworkUnitTestAssertion.Assert(diagramTile_2.IsLoaded, "Fail: Tile 'diagramTileNoBgColor' not loaded");
                FrameworkUnitTestAssertion.Assert(diagramTile_4.IsLoaded, "Fail: Tile 'diagramTileDisabled' not loaded");

                FrameworkUnitTestAssertion.Assert(diagramTile_1.IsVisibleWithWait(), "Fail: Tile 'diagramTileBgColor' not loaded");
                // Colors are compared as CSS rgba strings, so the expected text must match the
                // browser's computed form exactly, including spacing and the fourth alpha value.
                diagramTile_1.Tile.AssertTileBackgroundColor("rgba(199, 162, 227, 1)"); // purple
                diagramTile_2.Tile.AssertTileBackgroundColor("rgba(255, 255, 255, 0)"); // white


                // Assert nodes and lines rendering
                diagramTile_1.Tile.AssertNodesCount(3); // nodes
                diagramTile_1.Tile.AssertLinksCount(0); // lines

                // The counts are split across tiles: the node count is checked on tile 4 and the
                // link count on tile 2.
                diagramTile_4.Tile.AssertNodesCount(2); // nodes
                diagramTile_2.Tile.AssertLinksCount(2); // lines


                // Assert Margins
                diagramTile_1.Tile.AssertTileMargins("Margin(20,20,20,20)");
                // Margins are compared as the text Margin(a,b,c,d), so expected values must keep
                // that exact format. Tiles 1, 2 and 4 expect 20, 10 and 0 on every side.
                diagramTile_2.Tile.AssertTileMargins("Margin(10,10,10,10)");
                diagramTile_4.Tile.AssertTileMargins("Margin(0,0,0,0)");

                // Hidden/Disabled Properties
                FrameworkUnitTestAssertion.Assert(diagramTile_3.IsHiddenWithWait(), "Fail: Tile 'diagramTileHidden' should be hidden");
                // Tile 3 must be hidden yet still enabled, and tile 4 visible yet disabled.
                // Together they show that the hidden and disabled settings act independently.
                FrameworkUnitTestAssertion.Assert(diagramTile_3.IsEnabledWithWait(), "Fail: Tile 'diagramTileHidden' should not be disabled");
                FrameworkUnitTestAssertion.Assert(diagramTile_4.IsVisibleWithWait(), "Fail: Tile 'diagramTileDisabled' should not be hidden");
                FrameworkUnitTestAssertion.Assert(diagramTile_4.IsDisabledWithWait(), "Fail: Tile 'diagramTileDisabled' should be disabled");

                // Help message
                FrameworkUnitTestAssertion.Assert(diagramTile_1.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Expected help message is not displayed on DiagramTile control. Expected '{WebTestConstants.HelpMessage}' and actual is '{diagramTile_1.HelpMessage}'");
            });

        }
    }
}
