/*
 * Checks, in a browser session supplied by WebTestRunner.RunTest, that grid layout containers on
 * one test page load at their configured pixel size, lay out cells to match expected
 * specifications, and follow their disabled and initial-visibility settings. A HomePage is built
 * for a page identifier and name, and each control is fetched from it by component ID. Plain
 * assertions then cover load state and size, and the grid's own AssertGridColumns and
 * AssertGridRows helpers compare each grid against a GridCellLayout list and a total extent. Each
 * list describes one grid cell by cell in order, and the same list is reused for columns and rows.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using System.Collections.Generic;
using Decisions.UnitTests;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Decisions.UnitTests.Web.PageModels.Controls.Layouts;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Layouts
{
    /// <summary>
    /// Tags the fixture with a page-controls category and a page-layouts subcategory.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Layouts")]
    [TestFixture]
    public class SilverGridOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // All page work runs inside this callback, which receives the driver that the HomePage
            // is built on.
            WebTestRunner.RunTest((driver) =>
			{
                // Every component lookup below goes through this one HomePage, so the IDs used
                // must belong to the page it is constructed for.
                HomePage homePage =
                    new HomePage(driver, "7d14d2b3-f3db-11e9-97d0-902b34399dbf", "BasicTestPage");
                // Four grids carry different mixes of cell resize types, one is set up disabled
                // and one is set up initially hidden; the IDs are fixed strings that must match
                // the controls on the page.
                SilverGrid silverGrid = homePage.GetComponentByID<SilverGrid>("9c2d96ac-f562-4a6a-b696-87a9f6706f57");
                SilverGrid silverGrid2 = homePage.GetComponentByID<SilverGrid>("61c718cc-df6f-44a5-8c00-78d131e4a764");
                SilverGrid silverGrid3 = homePage.GetComponentByID<SilverGrid>("eaeb55b2-1f6b-4719-a21f-004bb3868753");
                SilverGrid silverGrid4 = homePage.GetComponentByID<SilverGrid>("86d544c1-1957-42f6-81a8-98db5a6ae756");
                SilverGrid silverGridDisabled = homePage.GetComponentByID<SilverGrid>("f60ab2b8-464d-468f-a565-8182ea732397");
                SilverGrid silverGridNotVisible = homePage.GetComponentByID<SilverGrid>("a9aa0821-f502-4883-9ad8-79881f4e6ffb");
                // The OpenUrl sits inside the disabled grid and shows whether children of a
                // disabled container still load and render.
                OpenUrl openUrlInDisabledArea = homePage.GetComponentByID<OpenUrl>("cbcedc7a-7303-403d-a721-e0f4e6ad085b");
                RichTextPart richTextPart = homePage.GetComponentByID<RichTextPart>("52017920-8365-472f-bacd-baac1e09601a");

                
                //Basic checks
                FrameworkUnitTestAssertion.Assert(silverGrid.IsLoaded, "Fail: SilverGrid container is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(richTextPart.IsEnable, "Fail: RichTextPart control present inside grid layout is not enabled.");
                // The expected 150 by 200 size must match the first grid's configured height and
                // width; the same two numbers are the totals passed to its row and column checks
                // below.
                FrameworkUnitTestAssertion.Assert(silverGrid.Size.Height == 150, $"Fail: SilverGrid container is not loaded in given height. Given height '150', loaded in height '{silverGrid.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(silverGrid.Size.Width == 200, $"Fail: SilverGrid container is not loaded in given width. Given width '200', loaded in width '{silverGrid.Size.Width}'");


                // Both cells use Resize with requested sizes 40 and 65, totalling 105 against a
                // width of 200 and a height of 150.
                GridCellLayout column1 = new GridCellLayout() {RequestedSize = 40, ResizeType = ResizeType.Resize};
                GridCellLayout column2 = new GridCellLayout() {RequestedSize = 65, ResizeType = ResizeType.Resize};

                //Resize everything, no pixels
                silverGrid.AssertGridColumns(new List<GridCellLayout>() {column1, column2}, 200);
                silverGrid.AssertGridRows(new List<GridCellLayout>() {column1, column2}, 150);

                // Two Grow cells and one Resize cell, with requested sizes totalling 40 + 65 + 20
                // = 125.
                column1 = new GridCellLayout() {RequestedSize = 40, ResizeType = ResizeType.Grow};
                column2 = new GridCellLayout() {RequestedSize = 65, ResizeType = ResizeType.Grow};
                GridCellLayout column3 = new GridCellLayout() {RequestedSize = 20, ResizeType = ResizeType.Resize};

                //Grow panels combination
                silverGrid2.AssertGridColumns(new List<GridCellLayout>() {column1, column2, column3}, 200);
                silverGrid2.AssertGridRows(new List<GridCellLayout>() {column1, column2, column3}, 150);

                // The third cell is Fixed at 50, and requested sizes total 40 + 58 + 50 + 1 = 149.
                column1 = new GridCellLayout() {RequestedSize = 40, ResizeType = ResizeType.Grow};
                column2 = new GridCellLayout() {RequestedSize = 58, ResizeType = ResizeType.Grow};
                column3 = new GridCellLayout() {RequestedSize = 50, ResizeType = ResizeType.Fixed};
                GridCellLayout column4 = new GridCellLayout() {RequestedSize = 1, ResizeType = ResizeType.Resize};
                
                //Combination of fixed sizes and resize
                silverGrid3.AssertGridColumns(new List<GridCellLayout>() {column1, column2, column3, column4}, 200);
                silverGrid3.AssertGridRows(new List<GridCellLayout>() {column1, column2, column3, column4}, 150);

                // Six cells cover Grow, Resize and Fixed together, with requested sizes totalling
                // 40 + 65 + 10 + 50 + 20 + 10 = 195.
                column1 = new GridCellLayout() {RequestedSize = 40, ResizeType = ResizeType.Grow};
                column2 = new GridCellLayout() {RequestedSize = 65, ResizeType = ResizeType.Grow};
                column3 = new GridCellLayout() {RequestedSize = 10, ResizeType = ResizeType.Resize};
                column4 = new GridCellLayout() {RequestedSize = 50, ResizeType = ResizeType.Fixed};
                GridCellLayout column5 = new GridCellLayout() {RequestedSize = 20, ResizeType = ResizeType.Fixed};
                GridCellLayout column6 = new GridCellLayout() {RequestedSize = 10, ResizeType = ResizeType.Resize};
                
                //Combination of all possible panels
                silverGrid4.AssertGridColumns(new List<GridCellLayout>() {column1, column2, column3, column4, column5, column6}, 200);
                // Unlike the other grids, rows here are checked against a total of 200, the same
                // total used for this grid's columns.
                silverGrid4.AssertGridRows(new List<GridCellLayout>() {column1, column2, column3, column4, column5, column6}, 200);
                // Enabled state is compared between the first grid and the grid set up disabled.
                FrameworkUnitTestAssertion.Assert(!silverGrid.IsDisabled(), "Fail: SilverGrid container is expected to be initially Enable.");
                FrameworkUnitTestAssertion.Assert(silverGridDisabled.IsLoaded, "Fail: SilverGrid container is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(silverGridDisabled.IsDisabled(), "Fail: SilverGrid container is expected to be initially disabled.");
                // Both IsLoaded and IsVisible must hold for the child inside the disabled grid.
                FrameworkUnitTestAssertion.Assert(openUrlInDisabledArea.IsLoaded && openUrlInDisabledArea.IsVisible, "Fail: OpenUrl is expected to be loaded under disabled SilverGrid container.");
                // The visible and hidden checks contrast the first grid with the grid configured
                // as initially not visible.
                FrameworkUnitTestAssertion.Assert(silverGrid.IsVisibleWithWait(), "Fail: Grid container is not visible when its initially visible property is set to true.");
                FrameworkUnitTestAssertion.Assert(silverGridNotVisible.IsHiddenWithWait(), "Fail: Grid container is not hidden when its initially visible property is set to false.");
            });
        } 
    }
}
