/*
 * Models a data repeater for UI tests. Its rows are the items GetAllItems returns, and a row's
 * selection shows as the background colour of its line indicator. Row checks and clicks re-read
 * the items on each poll and run inside DoSafeFromStaling, so a list re-rendered during the wait
 * is read afresh. The alignment checks read the text span of the first row's line indicator.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Utils;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.UserControls
{
    public class DataRepeater : AbstractUserControl
    {
        /// <summary>
        /// Only the constructor that takes a componentId sets this.
        /// </summary>
        private BasePage page;

        public DataRepeater(BasePage page) : base(page)
        {
        }

        public DataRepeater(BasePage page, string componentId) : base(page, componentId) => this.page = page;

        protected override bool CanOverflow => true;

        public override string ItemHolderClass => "itemHolder";

        /// <summary>
        /// Polls for up to 10 seconds until the row's selected state equals expected, then returns
        /// whether it does. The colour is compared as an exact string with the computed
        /// background-color, so selectedBgColor must be written in the same form as
        /// DEFAULT_SELECTED_ROW_COLOR.
        /// </summary>
        public bool IsRowSelected(string selectedBgColor, int rowIndex, bool expected = true)
        {
            bool isRowSelected = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var lineIndicatorElement = GetAllItems()[rowIndex].FindElement(By.CssSelector("div[id^='lineindicator'"));
                    isRowSelected = CssHelper.GetCssValue(_driver, lineIndicatorElement, "background-color").Equals(selectedBgColor);
                    return (isRowSelected.Equals(expected));
                }, timeout: TimeSpan.FromSeconds(10));
            });
            return isRowSelected.Equals(expected);
        }

        /// <summary>
        /// The line indicator's colour of a selected row when the repeater sets no other.
        /// </summary>
        public const string DEFAULT_SELECTED_ROW_COLOR = "rgba(219, 241, 255, 1)";

        /// <summary>
        /// Asks each row in turn whether it has left the selected colour. The first row that still
        /// shows that colour makes the method return true, but only after that row's 10-second wait
        /// has run out. With no rows, it returns false.
        /// </summary>
        public bool IsAnyRowSelected(string selectedBgColor = DEFAULT_SELECTED_ROW_COLOR)
        {
            var items = GetAllItems();
            for (int i = 0; i < items.Length; i++)
            {
                if (!IsRowSelected(selectedBgColor, i, expected: false))
                {
                    return true;
                }
            }
            return false;
        }

        public void SelectRow(int rowIndex)
        {
            DoSafeFromStaling(() =>
            {
                IWebElement row = null;
                // Waits up to 10 seconds for the row at rowIndex; if none is found, the assertion
                // fails before any click.
                WaitUntil(() =>
                {
                    row = GetAllItems()[rowIndex];
                    return row != null;
                }, timeout: TimeSpan.FromSeconds(10));

                if (row == null) FrameworkUnitTestAssertion.AssertAlways($"Row with rowIndex: {rowIndex} does not exist in data repeater");

                row.Click();
            });
        }

        private IWebElement LineIndicator(int rowIndex)
        {
            return this.GetAllItems()[rowIndex].FindElementSafeWithWait(By.CssSelector("[id^='lineindicator']"), 10);
        }

        public void AssertVerticalAlignment(string expectedAlignmentValue)
        {
            string actualAlignmentValue = LineIndicator(0).FindElementSafeWithWait(By.TagName("span"), 10).GetCssValue("vertical-align");
            // The comparison ignores case, so "Middle" and "middle" match.
            FrameworkUnitTestAssertion.Assert(actualAlignmentValue.ToLower().Equals(expectedAlignmentValue.ToLower()), "Text on line indicator is not vertically aligned as per the given alignment. Expected: '" + expectedAlignmentValue + "' and Actual: '" + actualAlignmentValue + "'");
        }

        public void AssertHorizontalAlignment(string expectedAlignmentValue)
        {
            string actualAlignmentValue = LineIndicator(0).FindElementSafeWithWait(By.TagName("span"), 10).GetCssValue("text-align");            
            FrameworkUnitTestAssertion.Assert(actualAlignmentValue.ToLower().Equals(expectedAlignmentValue.ToLower()), "Text on line indicator is not horizontally aligned as per the given alignment. Expected: '" + expectedAlignmentValue + "' and Actual: '" + actualAlignmentValue + "'");
        }
    }
}
