/*
 * Browser-driven NUnit tests for grid layouts. Each test opens a flow by ID, looks up grid layouts
 * and their child controls on the page, and checks cell placement and size, cell sizing for
 * Resize, Grow and Fixed cells, gaps, margins, help text, visibility and enable rules, validation
 * display and CSS styling. Every test runs its body inside WebTestRunner.RunTest, whose driver
 * goes to RunFlow to get a BasePage. GetComponentByID is then called with fixed control IDs to get
 * typed page models. Checks go through FrameworkUnitTestAssertion.Assert or through the Assert
 * methods on the page models. RunFlow and ValidationProvider are virtual, so a derived fixture can
 * change how pages and validation providers are built and still reuse every test.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Generic;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using Decisions.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using Welnotec.Components;
using TorveNor.Design.Properties;
using DataRepeater = JaltaTec.UnitTests.Web.PageModels.Controls.UserControls.DataRepeater;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverCombo = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCombo;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverImage = JaltaTec.UnitTests.Web.PageModels.Controls.SilverImage;
using SilverLabel = JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// The fixture is filed under the "Form Controls", "Layouts", "Grid Layout" category path. It
    /// keeps no fields of its own. Each test opens its own flow and looks up its own controls, so
    /// no test reads page objects that another test created.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Layouts", "Grid Layout")]
    public class GridLayoutTest : BaseUnitTest
    {
        /// <summary>
        /// Opens the flow with the given ID and returns the page that every test reads controls
        /// from. Because it is virtual, a derived fixture can return a different BasePage for the
        /// same flow IDs, and every test below uses that page without change.
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            // The driver and the flow ID are passed straight to the RunFlowPage constructor. This
            // method adds no waiting of its own, which is why VisibilityRuleTest waits for the
            // portal spinner itself.
            return new RunFlowPage(driver, id);
        }

        #region IValidationProvider

        /// <summary>
        /// Used to retrieve validation provider whose validation param are initialized
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            // Returns a factory, not a provider. Each call of the delegate builds a new
            // ValidationProvider from the parameters it is given. In CustomValidationStyleTest,
            // each control gets its own provider, built from the result of its own
            // InitializeValidationParam call.
            get { return (validationParam => new ValidationProvider(validationParam)); }
        }

        #endregion IValidationProvider

        /// <remarks>Control Id '13046d0f-a3dc-41bb-9e90-1b626fe08371'</remarks>
        [Test]
        public void ControlsSizeTest()
        {
            // Checks that a grid nested inside another grid, and the controls inside both, sit in
            // the expected cell spans and have sizes that fit those spans.
            WebTestRunner.RunTest(driver =>
            {
                BasePage page = RunFlow(driver, "12892e11-aeeb-11e9-b555-802bf99b288c");

                // Assert

                GridLayout mainGridLayout = page.GetComponentByID<GridLayout>("13046d0f-a3dc-41bb-9e90-1b626fe08371");
                // The inner grid's ID must match the ID given to
                // mainGridLayout.IsControlPresentInTheCell below. The lookup and the presence
                // check name the same control, so if one ID changes, the other must change too.
                GridLayout gridLayoutUnderMainGridLayout = page.GetComponentByID<GridLayout>("51a9071c-0ab1-44e4-bff3-83a17d4bbd20");
                // The text box, label and combo are children of the inner grid, so their cell
                // checks run on gridLayoutUnderMainGridLayout. The repeater, check box, image and
                // button looked up below are checked against mainGridLayout.
                SilverTextBox textBoxUnderGridLayout = page.GetComponentByID<SilverTextBox>("b236c036-af44-4eb7-86df-87f521b649f4");
                SilverLabel labelUnderGridLayout = page.GetComponentByID<SilverLabel>("2da76154-237b-438c-a583-fa9ec2c11a3a");
                SilverCombo comboListUnderGridLayout = page.GetComponentByID<SilverCombo>("45e8dbc4-36a2-42b2-b6e1-5d60129d5724");
                DataRepeater dataRepeaterUnderMainGridLayout = page.GetComponentByID<DataRepeater>("d8f5d913-1be2-406d-b8be-0bdfb3823538");
                SilverCheckBox checkBoxUnderMainGridLayout = page.GetComponentByID<SilverCheckBox>("bfba8765-0c01-4988-ab7a-b487891f9166");
                SilverImage imageUnderMainGridLayout = page.GetComponentByID<SilverImage>("f3446ef7-d137-4c33-9b21-566a2729af7d");
                SilverButton buttonUnderMainGridLayout = page.GetComponentByID<SilverButton>("3356f839-34e4-47f8-8c2b-888d5fee76d4");

                #region GridLayout Assertions

                // Both grids must be loaded before any cell check runs, so a missing grid fails
                // with its own message and not inside a span or size check.
                FrameworkUnitTestAssertion.Assert(mainGridLayout.IsLoaded, "Fail: mainGridLayout is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(gridLayoutUnderMainGridLayout.IsLoaded, "Fail: gridLayoutUnderMainGridLayout is not loaded on the form.");

                #endregion GridLayout Assertions

                #region Control Under GridLayout Assertions

                // Grid Layout under main grid layout
                FrameworkUnitTestAssertion.Assert(mainGridLayout.IsControlPresentInTheCell("51a9071c-0ab1-44e4-bff3-83a17d4bbd20", 0, 0, 2, 2), "Fail: Grid Layout under main grid layout is not present under correct cell.");
                // This call and the presence check just above must get the same four numbers. Each
                // pair of calls first confirms that the child is in the span, then checks the
                // child's measured Size against that same span.
                mainGridLayout.AssertControlSize(gridLayoutUnderMainGridLayout.Size, 0, 0, 2, 2);

                // Text Box in Grid Layout under main grid
                FrameworkUnitTestAssertion.Assert(gridLayoutUnderMainGridLayout.IsControlPresentInTheCell("b236c036-af44-4eb7-86df-87f521b649f4", 1, 0, 2, 4), "Fail: Text Box under grid layout is not present under correct cell.");
                // The span here is counted inside gridLayoutUnderMainGridLayout, not inside the
                // main grid. The numbers only make sense within the inner grid's own rows and
                // columns.
                gridLayoutUnderMainGridLayout.AssertControlSize(textBoxUnderGridLayout.Size, 1, 0, 2, 4);

                // Label in grid layout under main grid
                FrameworkUnitTestAssertion.Assert(gridLayoutUnderMainGridLayout.IsControlPresentInTheCell("2da76154-237b-438c-a583-fa9ec2c11a3a", 2, 0, 3, 2), "Fail: Label under grid layout is not present under correct cell.");
                // The label is another inner-grid child. Its four numbers appear twice, once for
                // the presence check and once for the size check, and both must stay equal.
                gridLayoutUnderMainGridLayout.AssertControlSize(labelUnderGridLayout.Size, 2, 0, 3, 2);

                // Combo List in Grid Layout under main grid
                FrameworkUnitTestAssertion.Assert(gridLayoutUnderMainGridLayout.IsControlPresentInTheCell("45e8dbc4-36a2-42b2-b6e1-5d60129d5724", 3, 0, 4, 3), "Fail: Combo List under grid layout is not present under correct cell.");
                // This is the last child checked against the inner grid. From the repeater on, the
                // checks go back to mainGridLayout and its own spans.
                gridLayoutUnderMainGridLayout.AssertControlSize(comboListUnderGridLayout.Size, 3, 0, 4, 3);

                // Data Repeater under main grid layout
                FrameworkUnitTestAssertion.Assert(mainGridLayout.IsControlPresentInTheCell("d8f5d913-1be2-406d-b8be-0bdfb3823538", 3, 0, 4, 2), "Fail: Data Repeater under grid layout is not present under correct cell.");
                // The data repeater is a direct child of the main grid, so its span is counted in
                // mainGridLayout.
                mainGridLayout.AssertControlSize(dataRepeaterUnderMainGridLayout.Size, 3, 0, 4, 2);

                // Checkbox under main grid layout
                FrameworkUnitTestAssertion.Assert(mainGridLayout.IsControlPresentInTheCell("bfba8765-0c01-4988-ab7a-b487891f9166", 4, 1, 5, 2), "Fail: Check Box under grid layout is not present under correct cell.");
                // The check box span is checked on mainGridLayout. As with every child here, the
                // ID string must match the ID used in its GetComponentByID lookup above.
                mainGridLayout.AssertControlSize(checkBoxUnderMainGridLayout.Size, 4, 1, 5, 2);

                // Image under main grid layout
                FrameworkUnitTestAssertion.Assert(mainGridLayout.IsControlPresentInTheCell("f3446ef7-d137-4c33-9b21-566a2729af7d", 5, 2, 6, 3), "Fail: Image under grid layout is not present under correct cell.");
                // The image span is passed as the same four values to both calls, presence first
                // and then size.
                mainGridLayout.AssertControlSize(imageUnderMainGridLayout.Size, 5, 2, 6, 3);

                // Button under main grid layout
                FrameworkUnitTestAssertion.Assert(mainGridLayout.IsControlPresentInTheCell("3356f839-34e4-47f8-8c2b-888d5fee76d4", 6, 0, 7, 3), "Fail: Button under grid layout is not present under correct cell.");
                // The button is the last main-grid child. Its span is repeated exactly in the size
                // check, like every pair above.
                mainGridLayout.AssertControlSize(buttonUnderMainGridLayout.Size, 6, 0, 7, 3);

                #endregion Control Under GridLayout Assertions
            });
        }

        /// <summary>
        /// Checks how four grids divide their length among cells for different mixes of Resize,
        /// Grow and Fixed cells, in both the column and the row direction.
        /// </summary>
        [Test]
        public void GridSetupTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // BasicPropertyTest opens the same flow ID. The two tests read different grids
                // from that one form.
                BasePage page = RunFlow(driver, "07f87ed9-edea-11ea-9b04-0c9d9266b5e4");

                #region Assert Initial Load of GridLayout 

                // Assert

                GridLayout gridWithTwoResizeCells = page.GetComponentByID<GridLayout>("b17342d2-dd80-4b20-9bcd-19e7d5d7c20b");
                // The four grid variables are named after their cell mix. Each one is checked only
                // against the list built for it further down.
                GridLayout gridWithTwoGrowAndOneResizeCells = page.GetComponentByID<GridLayout>("bfeaf39e-6568-4e02-9349-282faf53e662");
                GridLayout gridWithTwoGrowOneResizeAndOneFixedCells = page.GetComponentByID<GridLayout>("2df3b72a-d72a-4dd6-b30a-10266cce9e3b");
                // This grid has six cells, the most of the four. It is the only one whose rows are
                // checked against the same length as its columns.
                GridLayout gridWithTwoGrowTwoResizeAndTwoFixedCells = page.GetComponentByID<GridLayout>("49a70bbd-d847-4d2d-ad83-c1f53a7e91f6");

                // All four grids must be loaded before any cell sizing is compared, so a missing
                // grid is reported here and not as a sizing failure.
                FrameworkUnitTestAssertion.Assert(gridWithTwoResizeCells.IsLoaded, "Fail: gridWithTwoResizeCells is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(gridWithTwoGrowAndOneResizeCells.IsLoaded, "Fail: gridWithTwoGrowAndOneResizeCells is not loaded on the form.");
                // This grid's cells mix Grow, Fixed and Resize. It is checked after the two
                // simpler grids above.
                FrameworkUnitTestAssertion.Assert(gridWithTwoGrowOneResizeAndOneFixedCells.IsLoaded, "Fail: gridWithTwoGrowOneResizeAndOneFixedCells is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(gridWithTwoGrowTwoResizeAndTwoFixedCells.IsLoaded, "Fail: gridWithTwoGrowTwoResizeAndTwoFixedCells is not loaded on the form.");

                #region All Resize Grid

                // 1. Resize = 40
                GridCellLayout resizeGridCell1 = new GridCellLayout()
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Resize
                };

                // 2. Resize = 65
                GridCellLayout resizeGridCell2 = new GridCellLayout()
                {
                    RequestedSize = 65,
                    ResizeType = ResizeType.Resize
                };

                // The same two cell objects describe both the columns and the rows. Only the
                // length changes: 200 for columns here and 150 for rows. The cells appear in the
                // list in the order they are defined above.
                gridWithTwoResizeCells.AssertGridColumns(new List<GridCellLayout>() { resizeGridCell1, resizeGridCell2 }, 200);
                // Rows reuse the very same GridCellLayout instances as the columns. A change to
                // either cell definition above therefore affects both checks.
                gridWithTwoResizeCells.AssertGridRows(new List<GridCellLayout>() { resizeGridCell1, resizeGridCell2 }, 150);
                #endregion All Resize Grid

                #region Grow and Resize Grid

                // 1. Grow = 40
                GridCellLayout growGridCell1 = new GridCellLayout()
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Grow
                };

                // 2. Grow = 65
                GridCellLayout growGridCell2 = new GridCellLayout()
                {
                    RequestedSize = 65,
                    ResizeType = ResizeType.Grow
                };

                // 3. Resize = 20
                GridCellLayout resizeGridCell3 = new GridCellLayout()
                {
                    RequestedSize = 20,
                    ResizeType = ResizeType.Resize
                };

                // Three cells in this order: Grow 40, Grow 65, Resize 20. As with the first grid,
                // columns are checked against 200 and rows against 150.
                gridWithTwoGrowAndOneResizeCells.AssertGridColumns(new List<GridCellLayout>() { growGridCell1, growGridCell2, resizeGridCell3 }, 200);
                // The row check reuses the column list's cells and changes only the length, to
                // 150.
                gridWithTwoGrowAndOneResizeCells.AssertGridRows(new List<GridCellLayout>() { growGridCell1, growGridCell2, resizeGridCell3 }, 150);

                #endregion Grow and Resize Grid

                #region Two Grow, One Fix, One Resize

                // 1. Grow = 40
                growGridCell1 = new GridCellLayout()
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Grow
                };

                // 2. Grow = 58
                growGridCell2 = new GridCellLayout()
                {
                    RequestedSize = 58,
                    ResizeType = ResizeType.Grow
                };

                // 3. Fixed = 50
                GridCellLayout FixedGridCell3 = new GridCellLayout()
                {
                    RequestedSize = 50,
                    ResizeType = ResizeType.Fixed
                };

                // 4. Resize = 1
                GridCellLayout resizeGridCell4 = new GridCellLayout()
                {
                    RequestedSize = 1,
                    ResizeType = ResizeType.Resize
                };

                // growGridCell1 and growGridCell2 were reassigned to new objects just above, so
                // the earlier grids' lists still hold the old instances, which have already been
                // checked. The order here is Grow 40, Grow 58, Fixed 50, Resize 1.
                gridWithTwoGrowOneResizeAndOneFixedCells.AssertGridColumns(new List<GridCellLayout>() { growGridCell1, growGridCell2, FixedGridCell3, resizeGridCell4 }, 200);
                // Rows use the same four cells and a length of 150, matching the first three
                // grids' row length.
                gridWithTwoGrowOneResizeAndOneFixedCells.AssertGridRows(new List<GridCellLayout>() { growGridCell1, growGridCell2, FixedGridCell3, resizeGridCell4 }, 150);

                #endregion Two Grow, One Fix, One Resize

                #region Two Grow, Two Resize, Two Fixed

                // 1. Grow = 40
                growGridCell1 = new GridCellLayout()
                {
                    RequestedSize = 40,
                    ResizeType = ResizeType.Grow
                };

                // 2. Grow = 65
                growGridCell2 = new GridCellLayout()
                {
                    RequestedSize = 65,
                    ResizeType = ResizeType.Grow
                };

                // 3. Resize = 10
                resizeGridCell3 = new GridCellLayout()
                {
                    RequestedSize = 10,
                    ResizeType = ResizeType.Resize
                };

                // 4. Fixed = 50
                GridCellLayout FixedGridCell4 = new GridCellLayout()
                {
                    RequestedSize = 50,
                    ResizeType = ResizeType.Fixed
                };

                // 5. Fixed = 20
                GridCellLayout FixedGridCell5 = new GridCellLayout()
                {
                    RequestedSize = 20,
                    ResizeType = ResizeType.Fixed
                };

                // 6. Resize = 10
                GridCellLayout resizeGridCell6 = new GridCellLayout()
                {
                    RequestedSize = 10,
                    ResizeType = ResizeType.Resize
                };

                // Six cells in this order: Grow 40, Grow 65, Resize 10, Fixed 50, Fixed 20, Resize
                // 10. resizeGridCell3 was reassigned to Resize 10 just above, so the list for the
                // Grow and Resize grid still holds its Resize 20 instance.
                gridWithTwoGrowTwoResizeAndTwoFixedCells.AssertGridColumns(new List<GridCellLayout>() { growGridCell1, growGridCell2, resizeGridCell3, FixedGridCell4, FixedGridCell5, resizeGridCell6 }, 200);
                // Unlike the other three grids, the rows here are checked against 200, the same
                // length as the columns, not 150.
                gridWithTwoGrowTwoResizeAndTwoFixedCells.AssertGridRows(new List<GridCellLayout>() { growGridCell1, growGridCell2, resizeGridCell3, FixedGridCell4, FixedGridCell5, resizeGridCell6 }, 200);

                #endregion Two Grow, Two Resize, Two Fixed

                #endregion Assert Initial Load of GridLayout 
            });
        }

        /// <remarks>Form name BasicPropertyGridLayoutUnitTestForm</remarks>
        [Test]
        public void BasicPropertyTest()
        {
            // Reads fixed size, gap, margin and help message properties from three grids on the
            // form that GridSetupTest also opens.
            WebTestRunner.RunTest(driver =>
            {
                // The flow ID is the same as in GridSetupTest. The grids read below have their own
                // IDs on that form.
                BasePage page = RunFlow(driver, "07f87ed9-edea-11ea-9b04-0c9d9266b5e4");

                #region Assert Initial Load of GridLayout 

                // Assert

                GridLayout gridWithFixedSizeAndHelpMesssage = page.GetComponentByID<GridLayout>("8dc161ba-9cb9-4447-a5f4-02573ef89be6");
                // The gap grid and the margin grid are each checked twice: first by their raw
                // property values, then by the column and row lengths left for their cells.
                GridLayout gridWithGap = page.GetComponentByID<GridLayout>("c44dc6ad-5d6c-4e4a-b210-6eea5cee9214");
                GridLayout gridWithMargins = page.GetComponentByID<GridLayout>("d3f410e8-77b0-49ce-8861-91a41b323205");

                // All three grids must load before their properties are read, so a missing grid
                // fails here with its own message.
                FrameworkUnitTestAssertion.Assert(gridWithFixedSizeAndHelpMesssage.IsLoaded, "Fail: gridWithFixedSizeAndHelpMesssage is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(gridWithGap.IsLoaded, "Fail: gridWithRowAndColumnGap is not loaded on the form.");
                // The margin grid's load is checked here, before its four margin values are read
                // below.
                FrameworkUnitTestAssertion.Assert(gridWithMargins.IsLoaded, "Fail: gridWithMargins is not loaded on the form.");

                #region GridWithFixedSizeAndHelpMessage/Form

                // Assert Width Height
                FrameworkUnitTestAssertion.Assert
                    (gridWithFixedSizeAndHelpMesssage.Size.Height == 150,
                    "Fail: Grid layout is not loaded in given height. Given height '150', loaded in height '" + gridWithFixedSizeAndHelpMesssage.Size.Height + "'");
                // Width is read from the same Size as height. Each failure message includes the
                // value actually read, so a failure shows how far off it was.
                FrameworkUnitTestAssertion.Assert
                    (gridWithFixedSizeAndHelpMesssage.Size.Width == 200,
                    "Fail: Grid layout is not loaded in given width. Given width '200', loaded in width '" + gridWithFixedSizeAndHelpMesssage.Size.Width + "'");

                // The gap grid is expected to have a row gap of 10 and a column gap of 20. The
                // same grid's cell lengths are checked a few lines further down.
                FrameworkUnitTestAssertion.Assert(gridWithGap.RowGap == 10, "Fail: Grid layout is not loaded with given row gap. Given row gap '10', but getting '" + gridWithGap.RowGap + "'");
                // The column gap is checked separately from the row gap, so each failure message
                // names the one gap that is off.
                FrameworkUnitTestAssertion.Assert(gridWithGap.ColumnGap == 20, "Fail: Grid layout is not loaded with given column gap. Given column gap '20', but getting '" + gridWithGap.ColumnGap + "'");

                #region WithMarginForm

                // 1. Resize = 1
                GridCellLayout resizeGridCell1 = new GridCellLayout()
                {
                    RequestedSize = 1,
                    ResizeType = ResizeType.Resize
                };

                // 2. Resize = 1
                GridCellLayout resizeGridCell2 = new GridCellLayout()
                {
                    RequestedSize = 1,
                    ResizeType = ResizeType.Resize
                };

                // For columns, cell size will be 178 / 2 = 89 whereas for rows, cell size will be 138 / 2 = 69

                gridWithGap.AssertGridColumns(new List<GridCellLayout>() { resizeGridCell1, resizeGridCell2 }, 178);
                // The two Resize cells with a requested size of 1 are reused unchanged for the
                // margin grid below. Only the grid and the lengths differ there.
                gridWithGap.AssertGridRows(new List<GridCellLayout>() { resizeGridCell1, resizeGridCell2 }, 138);
                #endregion WithMarginForm

                #region WithMarginsForm

                //Total width - 200, Total height - 150

                FrameworkUnitTestAssertion.Assert
                                (gridWithMargins.LeftMargins == 5,
                                "Fail: Grid layout is not loaded with given left margin. Given left margin '05', but getting '" + gridWithMargins.LeftMargins + "'");
                // Each margin side is checked on its own, with its own expected value and its own
                // message showing the value actually read.
                FrameworkUnitTestAssertion.Assert
                                (gridWithMargins.RightMargins == 10,
                                "Fail: Grid layout is not loaded with given right margin. Given right margin '10', but getting '" + gridWithMargins.RightMargins + "'");
                // The top margin is expected to be 15, read from the TopMargins property.
                FrameworkUnitTestAssertion.Assert
                                (gridWithMargins.TopMargins == 15,
                                "Fail: Grid layout is not loaded with given top margin. Given top margin '15', but getting '" + gridWithMargins.TopMargins + "'");
                // The bottom margin is expected to be 20. This is the last of the four side checks
                // before the cell lengths.
                FrameworkUnitTestAssertion.Assert
                                (gridWithMargins.BottomMargins == 20,
                                "Fail: Grid layout is not loaded with given bottom margin. Given bottom margin '20', but getting '" + gridWithMargins.BottomMargins + "'");


                // The margin grid uses the same two equal Resize cells as the gap grid. The
                // lengths passed are 183 for columns and 113 for rows.
                gridWithMargins.AssertGridColumns(new List<GridCellLayout>() { resizeGridCell1, resizeGridCell2 }, 183);
                // Rows of the margin grid are checked against 113, using the same two cell objects
                // as the columns.
                gridWithMargins.AssertGridRows(new List<GridCellLayout>() { resizeGridCell1, resizeGridCell2 }, 113);
                #endregion WithMarginsForm


                #region TwoGrowTwoResizeAndTwoFixedForm
                // The expected text comes from WebTestConstants.HelpMessage. If that constant
                // changes, this grid must show the new text for the check to pass.
                FrameworkUnitTestAssertion.Assert
                                (gridWithFixedSizeAndHelpMesssage.HelpMessage == WebTestConstants.HelpMessage,
                                "Fail: Help message does not matched on Grid layout. Expected '" + WebTestConstants.HelpMessage + "' and actual is '"
                                + gridWithFixedSizeAndHelpMesssage.HelpMessage + "'");

                #endregion TwoGrowTwoResizeAndTwoFixedForm
                #endregion GridWithFixedSizeAndHelpMessage/Form

                #endregion Assert Initial Load of GridLayout 
            });
        }

        /// <summary>
        /// Checks that visibility and enable rules on a grid apply to the grid and to a button
        /// inside it. It then moves across forms and checks two more grids whose state depends on
        /// check boxes set on another form.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // The body runs in two parts. On the first form, text entered into two text boxes
            // drives the rules. On the second form, check box values set on a form reached by a
            // button click drive them.
            WebTestRunner.RunTest(driver =>
            {
                // The flow for the visibility test has its own ID, separate from the layout and
                // property tests above.
                BasePage page = RunFlow(driver, "10d12539-eea2-11ea-9b04-0c9d9266b5e4");

                // The test waits for the portal spinner before the first lookups, so the
                // initial-state checks see the form after it has loaded.
                page.WaitForPortalSpinner();

                #region Form 1

                #region Initial State

                // Arrange
                SilverTextBox visibleTextBox = page.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                // The text entered into this box later is what is expected to enable the grid.
                // visibleTextBox plays the same part for visibility.
                SilverTextBox disableTextBox = page.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                // The grid under test starts hidden and disabled, according to the assertions and
                // failure messages below.
                GridLayout healthierGridLayout = page.GetComponentByID<GridLayout>("26f74ae1-e046-430a-ac95-90dd64f63058");
                // This button is clicked after the first form's checks to move the flow to the
                // second form.
                SilverButton healthyEventButton = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");
                // previousButton sits inside the grid. It is checked alongside the grid to show
                // that the grid's hidden and disabled state carries over to its child.
                SilverPreviousButton previousButton = page.GetComponentByID<SilverPreviousButton>("3b5f45df-9e39-42e8-b006-fa20a11c35a3");

                //Assert

                // Assert Hidden
                FrameworkUnitTestAssertion.Assert(!healthierGridLayout.IsVisible(), "Fail: GridLayout control is still visible when InitiallyVisible is set to false.");
                // Assert Disable
                FrameworkUnitTestAssertion.Assert(healthierGridLayout.IsDisabled(), "Fail: GridLayout control is still enable when InitiallyEnable is set to false.");

                // Assert Hidden condition
                FrameworkUnitTestAssertion.Assert(!previousButton.IsVisible(), "Fail: previousButton control is visible when its GridLayout container is hidden.");
                // Assert Disable Condition
                FrameworkUnitTestAssertion.Assert(previousButton.IsDisabled(), "Fail: previousButton control is enable when its GridLayout container is disable.");

                #endregion Initial State

                #region Pass Value with Visibility Rule

                // Act
                visibleTextBox.Text = "visible";

                // Assert

                // Assert Hidden and present in UI
                FrameworkUnitTestAssertion.Assert(healthierGridLayout.IsVisibleWithWait(), "Fail: GridLayout control is not visible, even after entering 'visible' text into visibleTextBox. ");
                // Assert Disable
                FrameworkUnitTestAssertion.Assert(healthierGridLayout.IsDisabled(), "Fail: GridLayout control get enabled after making GridLayout visible.");

                // Assert Hidden condition
                FrameworkUnitTestAssertion.Assert(previousButton.IsVisibleWithWait(), "Fail: previousButton control is hidden when its GridLayout container is visible.");
                // Assert Disable Condition
                FrameworkUnitTestAssertion.Assert(previousButton.IsDisabled(), "Fail: previousButton control is enable when its GridLayout container is disable.");

                #endregion Pass Value with Visibility Rule

                #region Pass Value with Enabling Rule

                // Act
                disableTextBox.Text = "enable";

                // Assert

                // Assert Hidden event present in UI
                FrameworkUnitTestAssertion.Assert(healthierGridLayout.IsEnabledWithWait(), "Fail: GridLayout control is not enable, even after entering 'enable' text into disableTextBox. ");

                // Assert Disable Condition
                FrameworkUnitTestAssertion.Assert(previousButton.IsEnabledWithWait(), "Fail: previousButton control is disable when its GridLayout container is enable.");

                #endregion Pass Value with Enabling Rule

                #endregion Form 1

                #region Form 2

                // Clicking the event button leaves the first form. WaitUntilSpinnerGone must
                // finish before any control on the next form is looked up.
                healthyEventButton.Click();
                // The spinner wait comes before the lookups below, so they run against the form
                // now showing.
                page.WaitUntilSpinnerGone();

                #region Initial State

                // The trailing notes give the state each grid should reach by the end of the test:
                // DisableGridLayout ends enabled and HiddenGridLayout ends visible. Both are
                // asserted there.
                GridLayout DisableGridLayout = page.GetComponentByID<GridLayout>("9e6c1dd0-b111-4537-b6ce-a0212c4fb9b8"); //enable

                // HiddenGridLayout is first checked with the plain IsVisible, because only its
                // hidden starting state is being confirmed.
                GridLayout HiddenGridLayout = page.GetComponentByID<GridLayout>("e08831fe-e955-41a7-8771-59f4a973088a"); //visible
                // previousButton is reassigned to the button on this form, which has a different
                // ID from the button on the first form.
                previousButton = page.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                // Assert
                // Assert Hidden
                FrameworkUnitTestAssertion.Assert(!HiddenGridLayout.IsVisible(), "Fail: HiddenGridLayout control is still visible when InitiallyVisible is set to false.");

                // Assert Disable condition
                FrameworkUnitTestAssertion.Assert(DisableGridLayout.IsDisabled(), "Fail: DisableGridLayout control is still enabled when InitiallyEnable is set to false.");

                #endregion Initial State

                #region Pass Value with Visibility Rule

                //Next button
                previousButton.Click();
                // The click leads to the form holding the two check boxes and an event button. The
                // test waits for the spinner before looking them up.
                page.WaitUntilSpinnerGone();

                // The check box values set below are what the failure messages further down name
                // as the cause of the grids becoming visible and enabled.
                SilverCheckBox visibleSilverCheckBox = page.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                // EnableSilverCheckBox goes with DisableGridLayout's enabling, as the final
                // assertion's message states.
                SilverCheckBox EnableSilverCheckBox = page.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                // This ID is the same as healthyEventButton's. The same control is looked up again
                // after the navigation, not reused from the earlier variable.
                SilverButton SilverEventButton = page.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // Assert - Check use form 1 health elements are loaded
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                // Both check boxes must be loaded before their values are set, so a missing box
                // fails with a clear message instead of at the assignment.
                FrameworkUnitTestAssertion.Assert(EnableSilverCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");


                // Both boxes are set to true before the event button is clicked, so the click
                // carries both values forward together.
                visibleSilverCheckBox.Value = true;
                // The enable box is set right after the visibility box. Neither check is made
                // until after the click and the spinner wait.
                EnableSilverCheckBox.Value = true;

                // Clicking the event button moves the flow back to the form with the two grids.
                SilverEventButton.Click();

                // The spinner wait must finish before the grids are looked up again.
                page.WaitUntilSpinnerGone();

                // Both grids are looked up again instead of reusing the objects fetched before the
                // navigation. The load checks confirm they are present on the page now showing
                // before their state is checked.
                DisableGridLayout = page.GetComponentByID<GridLayout>("9e6c1dd0-b111-4537-b6ce-a0212c4fb9b8");
                FrameworkUnitTestAssertion.Assert(DisableGridLayout.IsLoaded, "Fail: DisableGridLayout is not loaded on the form.");
                // The second lookup of HiddenGridLayout is followed by its own load check. The
                // wait variants below then check the state the rules produce.
                HiddenGridLayout = page.GetComponentByID<GridLayout>("e08831fe-e955-41a7-8771-59f4a973088a");
                FrameworkUnitTestAssertion.Assert(HiddenGridLayout.IsLoaded, "Fail: HiddenGridLayout is not loaded on the form.");

                // Assert Hidden event present in UI
                FrameworkUnitTestAssertion.Assert(HiddenGridLayout.IsVisibleWithWait(), "Fail: HiddenGridLayout control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");

                // Assert Disable condition
                FrameworkUnitTestAssertion.Assert(DisableGridLayout.IsEnabledWithWait(), "Fail: DisableGridLayout control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
                #endregion Pass Value with Visibility Rule
                #endregion Form 2
            });
        }

        /// <summary>
        /// Checks that a fatal rule and a warning rule each show their message on a grid after an
        /// event button click, not on the text box or the button. It also checks that each message
        /// clears once the text box holds "admin" and the button is clicked again.
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            // The fatal and warning cases run one after the other on the same page, each through
            // an Arrange-style setup and then its own assertions.
            WebTestRunner.RunTest(driver =>
            {
                #region Arrange
                // The flow ID selects the form with the two grids, their text boxes and their
                // event buttons.
                BasePage page = RunFlow(driver, "a97288ab-eea8-11ea-9b04-0c9d9266b5e4");

                #region Edit Props
                // The fatal grid gets its Validation from the ValidationProvider factory, built
                // from its own InitializeValidationParam result. This is set here, before any
                // validation check below reads it.
                GridLayout fatalGrid = page.GetComponentByID<GridLayout>("155867b7-d9b4-49aa-89ed-e914771a844d");
                // Setting Validation uses the virtual ValidationProvider property, so a derived
                // fixture's provider applies here without changes to the test.
                fatalGrid.Validation = ValidationProvider(fatalGrid.InitializeValidationParam());
                // The Name set here is the value passed as the third argument to
                // HasValidationWithMessage further down.
                fatalGrid.Name = "Fatal Grid";

                // The warning grid is set up the same way as the fatal grid: own provider, own
                // name.
                GridLayout warningGrid = page.GetComponentByID<GridLayout>("96dd8b78-0bfc-4e41-bc9d-09c656ee8852");
                warningGrid.Validation = ValidationProvider(warningGrid.InitializeValidationParam());
                // The warning grid's Name is what its HasValidationWithMessage call receives
                // later.
                warningGrid.Name = "Warning Grid";

                // The text box also gets a provider, because the test asserts that it carries no
                // validation while the grid does.
                SilverTextBox fatalGridValidate = page.GetComponentByID<SilverTextBox>("074ce182-8564-47a2-8cd7-59a1d1800426");
                fatalGridValidate.Validation = ValidationProvider(fatalGridValidate.InitializeValidationParam());

                // The warning text box is set up like the fatal one. It is checked for no
                // validation after the warning click.
                SilverTextBox warningGridValidate = page.GetComponentByID<SilverTextBox>("bc589555-9e8b-4082-bbc1-6e8fc842e771");
                warningGridValidate.Validation = ValidationProvider(warningGridValidate.InitializeValidationParam());

                // The fatal event button triggers the rule. It too gets a provider so the test can
                // assert that no validation shows on it.
                SilverEventButton fatalEventButtonValidationValue = page.GetComponentByID<SilverEventButton>("f9208b39-2a57-4fb8-ab45-bf5cd0828b56");
                fatalEventButtonValidationValue.Validation = ValidationProvider(fatalEventButtonValidationValue.InitializeValidationParam());

                // The warning event button's provider is set in the same way and used for the same
                // "no validation here" check.
                SilverEventButton warningEventButtonValidationValue = page.GetComponentByID<SilverEventButton>("4769cee2-f6fc-4a9a-8997-f9bee06914c2");
                // All six providers are set before the first assertion, which is why the Arrange
                // region ends here.
                warningEventButtonValidationValue.Validation = ValidationProvider(warningEventButtonValidationValue.InitializeValidationParam());

                #endregion Edit Props

                #endregion Arrange

                #region Assert 
                // Assert no validation on start
                FrameworkUnitTestAssertion.Assert(fatalGrid.HasNoValidations(),
                                                              "Fail: On load, expected no validation on grid layout.");

                // Click on fatal event button and wait for fatal validation to arrive
                fatalEventButtonValidationValue.Click();

                #region Red

                // The message must match exactly, including its wording and trailing period. The
                // second argument is passed as null and the third is the grid's Name.
                FrameworkUnitTestAssertion.Assert((fatalGrid
                                                               .HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", null, fatalGrid.Name)),
                                                              "Fail: Grid layout does not has expected validation message.");

                // Assert present validation is not on fatal textbox
                FrameworkUnitTestAssertion.Assert(!fatalGridValidate.HasValidations(),
                                                              "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");

                // Assert present validation is not on fatal eventbutton
                FrameworkUnitTestAssertion.Assert(!fatalEventButtonValidationValue.HasValidations(),
                                                              "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                #endregion Red

                #region Red - Satisfy Validation

                // Set textbox value with admin, click event, wait and assert no validation
                fatalGridValidate.Text = "admin";
                // The button is clicked again after "admin" is entered, so the rule is evaluated
                // against the new text. The check below waits for the grid's validations to clear.
                fatalEventButtonValidationValue.Click();

                // WaitUntilAllValidationsGone is used instead of HasNoValidations so the check can
                // pass once the message clears after the click.
                FrameworkUnitTestAssertion.Assert((fatalGrid
                                                               .WaitUntilAllValidationsGone()),
                                                              "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on grid layout.");

                #endregion Red - Satisfy Validation

                #region Orange

                // Assert no validation on warning grid layout
                FrameworkUnitTestAssertion.Assert((warningGrid.HasNoValidations()),
                                                              "Fail: On load, expected no validation on grid layout.");

                // Click on warning event button and wait for warning validation to arrive
                warningEventButtonValidationValue.Click();

                // The warning rule's message differs from the fatal one only in its first word. It
                // is checked on warningGrid with that grid's Name.
                FrameworkUnitTestAssertion.Assert((warningGrid
                                                               .HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", null, warningGrid.Name)),
                                                              "Fail: Grid layout does not has expected validation message.");

                // Assert present validation is not on warning textbox
                FrameworkUnitTestAssertion.Assert(!warningGridValidate.HasValidations(),
                                                              "Fail: After clicking on event button, expected no validation on textbox, but validation is shown.");

                // Assert present validation is not on warning eventbutton
                FrameworkUnitTestAssertion.Assert(!warningEventButtonValidationValue.HasValidations(),
                                                              "Fail: After clicking on event button, expected no validation on event button, but validation is shown.");

                #endregion Orange

                #region Orange - Satisfy Validation

                // Set textbox value with admin, click event, wait and assert no validation
                warningGridValidate.Text = "admin";
                // As in the fatal case, the warning button is clicked again after "admin" is
                // entered.
                warningEventButtonValidationValue.Click();

                // The warning grid must clear all its validations within the wait, just as the
                // fatal grid did.
                FrameworkUnitTestAssertion.Assert((warningGrid
                                                               .WaitUntilAllValidationsGone()),
                                                              "Fail: After entering 'admin' into textbox and clicking on event button, validation is still displayed on grid layout.");

                #endregion Orange - Satisfy Validation
                #endregion Assert
            });
        }

        //Control Ids gridLayoutWithBackgroundColorCss = dd53ec78-07c2-486f-8865-1e71db2ea751, gridLayoutWithBorderCss = 771e0c80-bba6-415c-9e53-549252860d23, gridLayoutBackgroundRemoveCss = aba13da8-020d-4678-83af-f9d8cda9775c, gridLayoutWithBackgroundWidthHeightCornerRadiusBackgroundColor = 99487c3f-fcbd-468c-90ff-96101e549437, gridLayoutBackgroundImageMiddleCentered = a2e07704-a7e0-437e-a809-e8b9615f8ad4, gridLayoutBackgroundImageTopLeft = f4db690e-ac52-4815-95c3-6b27da18f0e8, gridLayoutBackgroundImageBottomRight = 67849561-f43a-47a0-95e4-0b46ed66b2a6, gridLayoutBackgroundImageStretchBothDimension = 3e4f4d8a-4154-4608-a30d-96bee40b994f 
        /// <remarks>Form name CSSDisplayTestTitle - 43321550-eeac-11ea-9b04-0c9d9266b5e4</remarks>
        [Test]
        public void DisplayAttributeTest()
        {
            // Checks how grid containers are styled. It covers colors and borders from CSS
            // classes, a transparent background, a directly set background color, three background
            // image alignments and a stretched background image.
            WebTestRunner.RunTest(driver =>
            {
                #region Arrange
                // This flow ID belongs to the form named in the remarks above. The eight grid IDs
                // come from the comment above the method.
                BasePage page = RunFlow(driver, "43321550-eeac-11ea-9b04-0c9d9266b5e4");

                #region Styled Grid
                // Each of the eight grids carries one styling case and is checked only for that
                // case below.
                GridLayout gridLayoutWithBackgroundColorCss = page.GetComponentByID<GridLayout>("dd53ec78-07c2-486f-8865-1e71db2ea751");
                GridLayout gridLayoutWithBorderCss = page.GetComponentByID<GridLayout>("771e0c80-bba6-415c-9e53-549252860d23");
                GridLayout gridLayoutBackgroundRemoveCss = page.GetComponentByID<GridLayout>("aba13da8-020d-4678-83af-f9d8cda9775c");
                // This grid's background color is set directly, not through a CSS class. It is
                // checked right after the transparent-background grid.
                GridLayout gridLayoutWithBackgroundWidthHeightCornerRadiusBackgroundColor = page.GetComponentByID<GridLayout>("99487c3f-fcbd-468c-90ff-96101e549437");
                // The three image grids differ only in alignment: center and middle, left and top,
                // right and bottom.
                GridLayout gridLayoutBackgroundImageMiddleCentered = page.GetComponentByID<GridLayout>("a2e07704-a7e0-437e-a809-e8b9615f8ad4");
                GridLayout gridLayoutBackgroundImageTopLeft = page.GetComponentByID<GridLayout>("f4db690e-ac52-4815-95c3-6b27da18f0e8");
                GridLayout gridLayoutBackgroundImageBottomRight = page.GetComponentByID<GridLayout>("67849561-f43a-47a0-95e4-0b46ed66b2a6");
                // The stretched-image grid has no alignment checks. It is only checked for
                // stretching.
                GridLayout gridLayoutBackgroundImageStretchBothDimension = page.GetComponentByID<GridLayout>("3e4f4d8a-4154-4608-a30d-96bee40b994f");
                #endregion Styled Grid

                #endregion Arrange

                #region Assert 
                // Using CSS Class in Red
                gridLayoutWithBackgroundColorCss.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: Expected background-color is not applied on Grid container via CSS class.");
                // Four properties of the same grid are checked one by one. Each call has its own
                // failure message, so a failure names the property that differs.
                gridLayoutWithBackgroundColorCss.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on Grid container via CSS class.");
                // The expected border color is given as a literal rgba string. The comparison is
                // made against this exact text.
                gridLayoutWithBackgroundColorCss.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on Grid container via CSS class.");
                // Border width is expected as "2px", the same value the second grid is checked
                // for.
                gridLayoutWithBackgroundColorCss.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on Grid container via CSS class.");

                // Using CSS Class in Green
                gridLayoutWithBorderCss.AssertCssStyle("border-width", "2px", "Fail: Given border width is not applied on Grid container.");
                // The second grid's border is checked for width, color and corner radius. Its
                // background is not checked.
                gridLayoutWithBorderCss.AssertCssStyle("border-color", "rgba(128, 202, 255, 255)", "Fail: Given border color is not applied on Grid container.");
                // The corner radius is checked through the "border-radius" property with an
                // expected value of "20px".
                gridLayoutWithBorderCss.AssertCssStyle("border-radius", "20px", "Fail: Given corner radius is not applied on Grid container.");

                // CSS and directly
                gridLayoutBackgroundRemoveCss.AssertCssStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Expected transparent background is not applied on Grid container.");
                // The transparent grid is expected to report alpha 0, while the grid with a
                // directly set color reports alpha 1.
                gridLayoutWithBackgroundWidthHeightCornerRadiusBackgroundColor.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background color is not applied on Grid container.");

                // Image Styles
                gridLayoutBackgroundImageMiddleCentered.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, "Fail: Given background image is not horizontally aligned to given alignment.");
                // Horizontal alignment uses LabelAlignment and vertical alignment uses
                // LabelVerticalAlignment. Each image grid is checked on both axes.
                gridLayoutBackgroundImageMiddleCentered.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned to given alignment.");

                // The top-left grid is checked for Left on the horizontal axis, then Top on the
                // vertical axis.
                gridLayoutBackgroundImageTopLeft.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left, "Fail: Given background image is not horizontally aligned to given alignment.");
                // The vertical check follows the horizontal one for each image grid, so a wrong
                // vertical alignment is reported on its own.
                gridLayoutBackgroundImageTopLeft.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image is not vertically aligned to given alignment.");

                // The bottom-right grid is checked for Right on the horizontal axis and Bottom on
                // the vertical axis.
                gridLayoutBackgroundImageBottomRight.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image is not horizontally aligned to given alignment.");
                // This is the last alignment check. The stretch case below has no alignment to
                // check.
                gridLayoutBackgroundImageBottomRight.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom, "Fail: Given background image is not vertically aligned to given alignment.");

                // IsBackgroundImageStretched returns a boolean, so this check goes through
                // FrameworkUnitTestAssertion.Assert instead of an Assert method on the grid.
                FrameworkUnitTestAssertion.Assert(gridLayoutBackgroundImageStretchBothDimension.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");
                #endregion Assert
            });
        }
    }
}
