/*
 * Models a report's cell view as a Selenium page object for tests. It finds the view's container
 * and reads the text of each td.cellViewColumnItem as one row. It then checks or asserts those row
 * values, usually by polling with WaitUntil and checking once more for the returned result.
 * Cell-level lookups go through GetCellById and the .cellInterSectionLabel elements inside that
 * cell, which feed the style, size, text and display checks. Images are found under the report
 * view, and selection state is read from the element GetRowByID returns.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class CellsView : BaseReportView, IRowsValueProvider
    {
        /// <summary>
        /// Class name the report view must carry for this view to count as loaded; it is also
        /// passed to the base constructor as this view's selector.
        /// </summary>
        private const string CELLS_SELECTOR = "cellview";
        private ReportViewer reportViewer;

        public CellsView(ReportViewer reportViewer) : base(reportViewer, CELLS_SELECTOR)
        {
            this.reportViewer = reportViewer;
        }

        public override bool IsViewLoaded()
        {
            // The wait runs inside DoSafeFromStaling, then the condition is evaluated once more,
            // so the returned value reflects the page after the wait rather than the wait's own
            // outcome.
            DoSafeFromStaling(() => {
                reportViewer.WaitUntil(() => ReportView.Displayed && ReportView.HasClass(CELLS_SELECTOR));
            });
            return ReportView.Displayed && ReportView.HasClass(CELLS_SELECTOR);
        }
        private IWebElement CellsViewContainer()
        {
            IWebElement cellViewContainer = null;

            DoSafeFromStaling(() =>
            {
                cellViewContainer = ReportView.FindElementSafe(By.ClassName("cellViewContainer"));
            });
            return cellViewContainer;
        }
        /// <summary>
        /// Looked up again on every access, so each call reflects the current page; each
        /// td.cellViewColumnItem in the container counts as one row.
        /// </summary>
        private IWebElement[] Rows { get
            {
                IWebElement[] rows = null;
                WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
                {
                    rows = FindElementsByCss(CellsViewContainer(), "td.cellViewColumnItem").ToArray();
                });
                return rows;
            }
        }
        public int NumberOfRows
        {
            get {
                return Rows.Length;
            }
        }

        /// <summary>
        /// Polls for up to 10 seconds, then counts again; an expected count of 3 returns true only
        /// if the recount finds exactly 3 row cells.
        /// </summary>
        public bool NumberOfRowsWithWait(int expectedRowCount)
        {
            WaitUntil(() => NumberOfRows.Equals(expectedRowCount), TimeSpan.FromSeconds(10));
            return NumberOfRows.Equals(expectedRowCount);
        }

        private string[] GetAllRowsValue()
        {
            var rowValues = new List<string>();
            // Clearing at the start of the delegate keeps entries from an earlier run out of the
            // result if the helper runs the delegate more than once.
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                rowValues.Clear();
                // Waits up to 5 seconds for a first row cell to appear before any text is read.
                WaitUntil(() => CellsViewContainer().FindElementSafe(By.CssSelector("td.cellViewColumnItem")) != null, TimeSpan.FromSeconds(5));
                foreach (var rows in Rows)
                {
                    // Text is only trimmed here, unlike GetRowValues, which also turns \r\n into
                    // spaces, so expected values must keep any line breaks.
                    rowValues.Add(rows.Text.Trim());
                }
            });
            return rowValues.ToArray();
        }

        public bool HasExpectedRowsValue(params string[] rowValues)
        {

           // SequenceEqual needs the same values in the same order, so {"A","B"} does not match
           // rows that read B then A.
           WaitUntil(() => rowValues.SequenceEqual(GetAllRowsValue()), TimeSpan.FromSeconds(2));
            return rowValues.SequenceEqual(GetAllRowsValue());
           
        }

        public void AssertExpectedRowValues(string[] rowValues, string failMessage, int timeOut = 2)
        {
            WaitUntil(() =>
            {
                return GetAllRowsValue().SequenceEqual(rowValues);
            }, TimeSpan.FromSeconds(timeOut));
            // The rows are read again for both the check and the message; failMessage "Totals",
            // expected {"1","2"} and a single row "1" give "Totals , Expected : 1, 2, Actual : 1".
            if(!rowValues.SequenceEqual(GetAllRowsValue()))
            {
                throw new FrameworkAssertion(failMessage + " , Expected : " + String.Join(", ", rowValues) + ", Actual : " + string.Join(", ", GetAllRowsValue()));
            }
        }

        public string GetRowValues(int rowIndex)
        {
            string value =string.Empty;
            DoSafeFromStaling(() => {
                // rowIndex is zero-based; a value outside the current rows makes the array index
                // throw IndexOutOfRangeException.
                value = Rows[rowIndex].Text;
            });
            // A two-line cell such as "Total\r\n42" comes back as "Total 42" once the outer
            // whitespace is trimmed.
            return value.Trim().Replace("\r\n", " ");
        }
        public bool RowHasValue(int rowIndex, string rowValue, int timeOut = 2)
        {
            WaitUntil(() => GetRowValues(rowIndex).Equals(rowValue), TimeSpan.FromSeconds(timeOut));
            return GetRowValues(rowIndex).Equals(rowValue);
        }
        private IWebElement GetCellByMatchingText(string cellText, string rowId = "0")
        {
            // Matches label text exactly within the cell whose id is rowId (default "0") and
            // returns the div that FindParent finds from the first match.
            return GetCellById(rowId).FindElements(By.CssSelector(".cellInterSectionLabel")).FirstOrDefault(i => i.Text.Equals(cellText)).FindParent("div");
        }

        private IWebElement CellLabel(string cellText, string rowId = "0")
        {
            return GetCellByMatchingText(cellText, rowId).FindElement(By.ClassName("cellInterSectionLabel"));
        }

        public void AssertCssOfCellValuesByMatchingText(string cellText, string css, string value, string message, string rowId = "0")
        {
            AssertCssValue(CellLabel(cellText, rowId), css, value, message, matchEquals: true);
        }
        public bool HasFontFamilyToCellValuesByMatchingText(string cellText, string value, string rowId = "0")
        {
            return HasFontFamily(CellLabel(cellText, rowId), value);
        }

        public string GetTextOfRowCellByIndex(string rowId, int rowIndex)
        {
            var cellsLabel = GetCellById(rowId).FindElements(By.ClassName("cellInterSectionLabel")).ToArray();
            // rowIndex counts labels within one cell from zero, so 1 picks the second label.
            return cellsLabel[rowIndex].Text.Trim();
        }
        
        public int GetLengthOfTextOfRowCellByIndex(string rowId, int rowIndex)
        {
            return GetTextOfRowCellByIndex(rowId, rowIndex).Length;
        }
        /// <summary>
        /// Every text is checked even after a hidden one is found; the result is true only if all
        /// are displayed, and true for an empty array.
        /// </summary>
        public bool HasTextDisplayed(string[] text)
        {
            var hasTextDisplayed = true;
            for (var i = 0; i < text.Length; i++)
                {
                if (GetCellByMatchingText(text[i]).Displayed == false)
                        {
                          hasTextDisplayed = false;
                    }
              };
            return hasTextDisplayed;

        }
        public bool HasValueOfDataDisplayed(string value, string rowId)
        {
            return GetCellByMatchingText(value, rowId) != null;
        }
        private IWebElement GetImage(string imageId)
        {
           
            // Matches the first img whose src contains "id=" followed by imageId anywhere in the
            // URL.
            return ReportView.FindElement(By.CssSelector(string.Format("img[src*='id={0}'] ",imageId)));
        }

        public bool IsCorrectImageDisplayed(string imageId)
        {
            return GetImage(imageId).Displayed;
        }

        public Size GetImageSize(string imageId)
        {
            return GetImage(imageId).Size;
        }

        public bool HasSpacerDisplayedOnRow(string height, string width, string rowId = "0")
        {
            var spacers = GetCellById(rowId).FindElements(By.TagName("div"));
            // CSS sizes are compared as the strings the browser reports, such as "10px"; First
            // throws InvalidOperationException when no div has both values.
            var selectedSpacer = spacers.First(i => i.GetCssValue("height").Equals(height) && i.GetCssValue("width").Equals(width));
            return selectedSpacer.Displayed;
        }
        public Size GetCellSize(string cellText, string rowId = "0")
        {
            return GetCellByMatchingText(cellText, rowId).Size;
        }

        public bool HasRowSelected(string rowId)
        {
            return GetRowByID(rowId).FindElementSafe(By.ClassName("cellItemSelectedBackground")) != null;
        }

        public bool HasRowSelectedWithWait(string rowId, TimeSpan timeout)
        {
            var isRowSelected = true;
            // isRowSelected stays true, so the wait polls until the row shows the
            // selected-background element, and a fresh check is returned afterwards.
            WaitUntil(() =>
            {
                return isRowSelected == HasRowSelected(rowId);

            }, timeout);
            return HasRowSelected(rowId);
        }
    }
}
