/*
 * Checks, through a browser driver supplied by WebTestRunner, that grid layouts on a test page
 * render with their configured size, column and row layouts, cell placement, and enabled and
 * visible states. BasicTest opens the page through a HomePage model and looks up each grid layout
 * and child control by its component ID. It then asserts against them in sequence. Expected column
 * and row layouts are built as GridCellLayout objects, each pairing a RequestedSize with a
 * ResizeType, and are passed with a total size to AssertGridColumns and AssertGridRows. Every
 * check carries a message describing the expectation that failed.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using Decisions.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Page_Controls.Layouts
{
    /// <summary>
    /// Files the fixture under the 'Page Controls' and 'Page Layouts' category of the framework
    /// test runner, alongside the NUnit fixture marker.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Layouts")]
    [TestFixture]
    public class GridLayoutOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // Every page model below is built from the driver that RunTest passes into this
            // delegate, so all lookups and assertions must stay inside it.
            WebTestRunner.RunTest(driver =>
            {
                // The page ID and name select the test page that holds all the controls below, and
                // every later lookup is by component ID within that page.
                HomePage homePage = new HomePage(driver, "070c7048-f0ea-11ea-9b04-0c9d9266b5e4", "BasicTestPage");

                #region Load GridLayout
                // The component IDs must match controls on the page, and each layout found here is
                // asserted in its own section below.
                GridLayout gridLayoutWithGivenHeightAndWidth = homePage.GetComponentByID<GridLayout>("ee87a360-c5f3-4141-9385-a1f696d344f3");
                GridLayout stretchedGridLayout = homePage.GetComponentByID<GridLayout>("4bd42d76-ba63-40c1-8b37-1a6e8aaf96ed");
                GridLayout areaGridLayout = homePage.GetComponentByID<GridLayout>("f98f798a-ff7e-4f7d-9e1d-7e897a6d31de");
                GridLayout sameCellMultipleChildGridLayout = homePage.GetComponentByID<GridLayout>("9549f576-4897-4d25-814e-83882bc9726f");
                #endregion Load GridLayout
                
                #region LoadinngGridPart
                // These two layouts are used only for the disabled and hidden state checks at the
                // end.
                GridLayout invisibleGridLayout = homePage.GetComponentByID<GridLayout>("518523a6-b0b4-4ba1-b662-0b058cb93ca8");
                GridLayout disabledGridLayout = homePage.GetComponentByID<GridLayout>("de3ef823-0bc7-4da6-8106-d55647bb4fa0");
                #endregion LoadinngGridPart
                
                #region LoadingControls
                // The rich text box's component ID is also passed as a string to
                // IsControlPresentInTheCell later, so the two must stay in step if either changes.
                FolderDataRichTextBoxPart richTextBoxPartInSpanGridCell =
                    homePage.GetComponentByID<FolderDataRichTextBoxPart>("63043cbe-2e6d-4a0a-b7c9-d993e5e4b4b3");
                OpenUrl openUrlPartInGridCell =
                    homePage.GetComponentByID<OpenUrl>("f72599a7-72c3-4c08-8062-9a421874bc9a");
                #endregion LoadingControls
                
                #region Size Assertions
                
                // Loaded state is asserted first so that a missing layout fails with this message
                // rather than on the size reads that follow.
                FrameworkUnitTestAssertion.Assert(gridLayoutWithGivenHeightAndWidth.IsLoaded, "Fail: Grid layout is not loaded on the page.");
                
                // The expected 150 by 200 matches the totals passed to AssertGridRows and
                // AssertGridColumns for this same layout below.
                FrameworkUnitTestAssertion.Assert(gridLayoutWithGivenHeightAndWidth.Size.Height == 150, $"Fail: Grid Layout is not loaded in given height. Given height '150', loaded in height '{gridLayoutWithGivenHeightAndWidth.Size.Height}'");
                
                FrameworkUnitTestAssertion.Assert(gridLayoutWithGivenHeightAndWidth.Size.Width == 200, $"Fail: Grid Layout is not loaded in given width. Given width '200', loaded in width '{gridLayoutWithGivenHeightAndWidth.Size.Width}'");
                
                #endregion Size Assertions
                
                #region Grid Layout Tests
                
                #region Resize-Resize
                // There are two Resize cells, requested at 40 and 65, and the same two objects
                // describe both columns and rows, so the layout must show this arrangement in both
                // directions.
                GridCellLayout resizeColumnWithRequestedSize40 = new GridCellLayout
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Resize
                };
                GridCellLayout resizeColumnWithRequestedSize65 = new GridCellLayout
                {
                    RequestedSize = 65,
                    ResizeType = ResizeType.Resize
                };
                // The second argument is the total size the expected cells are checked against:
                // 200 for columns and 150 for rows, the width and height asserted above.
                gridLayoutWithGivenHeightAndWidth.AssertGridColumns(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65 }, 200);
                gridLayoutWithGivenHeightAndWidth.AssertGridRows(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65 }, 150);
                #endregion Resize-Resize
                
                #region Grow-Resize-Resize
                // The variables are reassigned with new objects rather than mutated, so the lists
                // built for the previous layout are unaffected. Here the 40 and 65 cells become
                // Grow, and a third Resize cell of 20 is added for the stretched layout.
                resizeColumnWithRequestedSize40 = new GridCellLayout
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Grow
                };
                resizeColumnWithRequestedSize65 = new GridCellLayout
                {
                    RequestedSize = 65,
                    ResizeType = ResizeType.Grow
                };
                GridCellLayout resizeColumnWithRequestedSize20 = new GridCellLayout
                {
                    RequestedSize = 20,
                    ResizeType = ResizeType.Resize
                };
                stretchedGridLayout.AssertGridColumns(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65, resizeColumnWithRequestedSize20 }, 200);
                stretchedGridLayout.AssertGridRows(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65, resizeColumnWithRequestedSize20}, 150);
                #endregion Grow-Resize-Resize
                
                #region Grow-Grow-Fixed-Resize
                // Variable names carry over from earlier sections and no longer describe their
                // contents. The initializers govern: 40 Grow, 58 Grow, 50 Fixed, and a Resize cell
                // of 1, listed in that order.
                resizeColumnWithRequestedSize40 = new GridCellLayout
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Grow
                };
                resizeColumnWithRequestedSize65 = new GridCellLayout
                {
                    RequestedSize = 58,
                    ResizeType = ResizeType.Grow
                };
                resizeColumnWithRequestedSize20 = new GridCellLayout
                {
                    RequestedSize = 50,
                    ResizeType = ResizeType.Fixed
                };
                GridCellLayout fixedColumnWithRequestedSize1 = new GridCellLayout
                {
                    RequestedSize = 1,
                    ResizeType = ResizeType.Resize
                };
                // The same four-cell list is checked for the area layout, against 200 for columns
                // and 150 for rows.
                areaGridLayout.AssertGridColumns(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65, resizeColumnWithRequestedSize20, fixedColumnWithRequestedSize1 }, 200);
                areaGridLayout.AssertGridRows(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65, resizeColumnWithRequestedSize20, fixedColumnWithRequestedSize1 }, 150);
                #endregion Grow-Grow-Fixed-Resize
                
                #region Grow-Grow-Resize-Fixed-Fixed-Resize
                // The last layout gets six cells, in the order the lists below pass them: Grow 40,
                // Grow 65, Resize 10, Fixed 50, Fixed 20 and Resize 10.
                resizeColumnWithRequestedSize40 = new GridCellLayout
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Grow
                };
                resizeColumnWithRequestedSize65 = new GridCellLayout
                {
                    RequestedSize = 65,
                    ResizeType = ResizeType.Grow
                };
                GridCellLayout fixedColumnWithRequestedSize10 = new GridCellLayout
                {
                    RequestedSize = 10,
                    ResizeType = ResizeType.Resize
                };
                GridCellLayout fixedColumnWithRequestedSize20 = new GridCellLayout
                {
                    RequestedSize = 50,
                    ResizeType = ResizeType.Fixed
                };
                GridCellLayout fixedColumnWithRequestedSize202 = new GridCellLayout
                {
                    RequestedSize = 20,
                    ResizeType = ResizeType.Fixed
                };
                GridCellLayout resizeColumnWithRequestedSize10 = new GridCellLayout
                {
                    RequestedSize = 10,
                    ResizeType = ResizeType.Resize
                };
                sameCellMultipleChildGridLayout.AssertGridColumns(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65, fixedColumnWithRequestedSize10, fixedColumnWithRequestedSize20, fixedColumnWithRequestedSize202, resizeColumnWithRequestedSize10 }, 200);
                sameCellMultipleChildGridLayout.AssertGridRows(
                    new System.Collections.Generic.List<GridCellLayout>() { resizeColumnWithRequestedSize40, resizeColumnWithRequestedSize65, fixedColumnWithRequestedSize10, fixedColumnWithRequestedSize20, fixedColumnWithRequestedSize202, resizeColumnWithRequestedSize10 }, 200);
                #endregion Grow-Grow-Resize-Fixed-Fixed-Resize
                
                #endregion Grid Layout Tests
                
                #region Gridpart Tests
               
                // The four numeric arguments locate the cell. AssertControlSize gets the same
                // four, so both checks address the same cell, and it compares them against the
                // size read from the rich text box model.
                FrameworkUnitTestAssertion.Assert(areaGridLayout.IsControlPresentInTheCell("63043cbe-2e6d-4a0a-b7c9-d993e5e4b4b3", 1, 2, 2, 3), "Fail: FolderDataRichTextBoxPart is not present under correct cell.");
                areaGridLayout.AssertControlSize(richTextBoxPartInSpanGridCell.Size, 1, 2, 2, 3);
                // Enabled and visible states are checked on the layout with the WithWait methods,
                // and on its child control through the control's own IsEnable and IsVisible
                // properties. A layout state that does not carry over to its content therefore
                // also fails.
                FrameworkUnitTestAssertion.Assert(areaGridLayout.IsEnabledWithWait(), "Fail: Grid layout is not enabled when its initially enable property is set to true");
                FrameworkUnitTestAssertion.Assert(richTextBoxPartInSpanGridCell.IsEnable, "Fail: FolderDataRichTextBoxPart control present under enable Grid layout is not enabled.");
                
                // The disabled and invisible layouts are checked only for their own state, with no
                // child control checks.
                FrameworkUnitTestAssertion.Assert(disabledGridLayout.IsDisabledWithWait(), "Fail: Grid layout is enabled when its initially enable property is set to false");
                
                FrameworkUnitTestAssertion.Assert(areaGridLayout.IsVisibleWithWait(), "Fail: Grid layout is not visible when its initially visible property is set to true");
                FrameworkUnitTestAssertion.Assert(richTextBoxPartInSpanGridCell.IsVisible, "Fail: FolderDataRichTextBoxPart control present under visible Grid layout is not visible.");
               
                FrameworkUnitTestAssertion.Assert(invisibleGridLayout.IsHiddenWithWait(), "Fail: Grid layout is visible when its initially visible property is set to false");
                #endregion Gridpart Tests
                
            });
        }
    }
}
