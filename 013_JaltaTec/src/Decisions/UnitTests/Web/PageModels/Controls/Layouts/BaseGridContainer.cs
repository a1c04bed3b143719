/*
 * Models a grid layout. It finds the layout's ".dp-grid" element, finishes drag-and-drop by
 * releasing over the grid cell at a given position, and checks which control sits at a point by
 * asking the browser for the element at those coordinates. Subclasses supply the column and row
 * assertions. GetComputedGridCells gives them expected sizes: fixed cells keep their requested
 * size, and auto cells share the space that is left in proportion to their requested sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

namespace Decisions.UnitTests.Web.PageModels.Controls.Layouts
{
    public abstract class BaseGridContainer : BaseLayout
    {
        public BaseGridContainer(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// Grid container Element.
        /// </summary>
        protected virtual IWebElement GridContainer
        {
            get
            {
                // The container is looked up again on every access and not cached, so each read
                // reflects the DOM after any drop or re-render.
                IWebElement container = null;
                DoSafeFromStaling(() =>
                                  {
                                      container = WaitableDriver.GetElementByCssSelector(this.ControlLayoutElement, ".dp-grid");
                                  });

                return container;
            }
        }

        /// <summary>
        /// The cell class that PerformDrop searches for candidate drop targets; subclasses can
        /// override it.
        /// </summary>
        protected virtual string CellClassName => "dp-grid__cell";

        /// <summary>
        /// Releases the pointer held in actions over the cell whose Location exactly equals
        /// coordinates. Because the match is exact, coordinates must be a cell's rendered top-left
        /// position and not just any point inside it.
        /// </summary>
        public override void PerformDrop(Actions actions, Point coordinates)
        {
            IWebElement target = null;
            DoSafeFromStaling(() => 
                              {
                                  //Below step will wait until grid cell is able to fetch
                                                                                          WaitUntil(()=> 
                                                                      {
                                                                          target = GridContainer
                                                                                     .FindElementsSafe(By.ClassName(CellClassName))
                                                                                     .FirstOrDefault(s => s.Location == coordinates);
                                                                          return target != null && target.Displayed;
                                                                      });
                                  actions.MoveToElement(target)
                                         .Release()
                                         .Build()
                                         .Perform();
                              });
            // After the release, waits until the grid element is no longer stale before returning.
            WaitUntil(() => !GridContainer.IsStale());
        }

        private IWebElement GetControl(Point coordinates)
        {
            // document.elementFromPoint works in viewport coordinates, so the same point can give
            // a different element if the page is scrolled.
            var webElementAtLocation = WaitableDriver.GetElementByJavaScript($"return document.elementFromPoint({coordinates.X},{coordinates.Y})", errorMessage: $"Fail: Element does not found by coordinates position - 'X - {coordinates.X} and Y - {coordinates.Y}'.");

            // Need to traverse up to the main form component, as the 'dropping' happens on the component wrappers and the labels
            return webElementAtLocation.FindElementSafe(By.XPath(".//*[contains(@class,\'SilverFormComponentBase\')]|.//*[contains(@class,'Silverpart')]")) ?? webElementAtLocation;
        }

        public virtual void AssertControlPosition(string controlName, Point coordinates)
        {
            var result = false;

            DoSafeFromStaling(() =>
                              {
                                  // Passes once GetControl returns a non-null element at the
                                  // point; it does not check that the element is the named
                                  // control.
                                  WaitUntil(() => result = GetControl(coordinates) != null);
                              });


            FrameworkUnitTestAssertion.Assert(result,
                                              $"Control '{controlName}' does not drag to the mentioned coordinates (X - {coordinates.X} and Y - {coordinates.Y}) position.");
        }

        public void AssertControlsName(Point coordinates, string name)
        {
            string text = GetControl(coordinates).Text;
            // Exact, case-sensitive comparison, unlike the button text check in the action
            // controls.
            bool result = text == name;
            FrameworkUnitTestAssertion.Assert(result,
                                              $"Fail: Not getting expected control name for " +
                                              $"control at coordinates (X - {coordinates.X} and Y - {coordinates.Y}) position, expected '{name}' but getting '{text}'.");
        }

        public abstract void AssertGridColumns(List<GridCellLayout> cellLayout, int columnSize);

        public abstract void AssertGridRows(List<GridCellLayout> cellLayout, int columnSize);

        /// <summary>
        /// Returns one size per entry of cellLayout, in the same order. Example: sizes Fixed 100,
        /// Auto 1 and Auto 3 with columnSize 500 give a fixed total of 100 and an auto total of 4.
        /// The ratio is (500-100)/4 = 100, so the result is 100, 100, 300.
        /// </summary>
        protected List<int> GetComputedGridCells(List<GridCellLayout> cellLayout, int columnSize)
        {
            List<int> requestedColumnSize = new List<int>();
            List<int> fixedSizeColumns = new List<int>();
            int fixedSizeColumnTotal = 0;
            List<int> autoSizeColumns = new List<int>();
            List<int> calculatedSizeColumns = new List<int>();
            int autoSizeColumnTotal = 0;
            foreach (var gridCell in cellLayout)
            {
                if (gridCell.ResizeType == ResizeType.Fixed)
                    fixedSizeColumns.Add(gridCell.RequestedSize);
                else
                    autoSizeColumns.Add(gridCell.RequestedSize);
            }

            foreach (int varFixedColumn in fixedSizeColumns)
            {
                fixedSizeColumnTotal = fixedSizeColumnTotal + varFixedColumn;
            }

            if (autoSizeColumns.Count > 1)
            {
                for (int i = 0; i < autoSizeColumns.Count; i++)
                {
                    autoSizeColumnTotal = autoSizeColumnTotal + autoSizeColumns[i];
                }
                // Each auto size is rounded on its own, so the sizes can add up to one or two more
                // or less than columnSize.
                double ratio = ((double) (columnSize - fixedSizeColumnTotal)) / autoSizeColumnTotal;
                for (int i = 0; i < autoSizeColumns.Count; i++)
                {
                    int calculatedValue = (int)Math.Round((autoSizeColumns[i] * ratio));
                    calculatedSizeColumns.Add(calculatedValue);
                }
            }
            else if(autoSizeColumns.Count == 1)
            {
                // A single auto cell takes all the remaining space, whatever its requested size.
                calculatedSizeColumns.Add(columnSize - fixedSizeColumnTotal);
            }

            // j1 and j2 step through the fixed list and the computed auto list, so each cell takes
            // the next value of its own kind and the output keeps the order of cellLayout.
            int j1 = 0;
            int j2 = 0;
            for (int i = 0; i < cellLayout.Count; i++)
            {
                if (cellLayout[i].ResizeType == ResizeType.Fixed)
                {
                    requestedColumnSize.Add(fixedSizeColumns[j1]);
                    j1++;
                }
                else
                {
                    requestedColumnSize.Add(calculatedSizeColumns[j2]);
                    j2++;
                }
            }
            return requestedColumnSize;
        }
    }
}
