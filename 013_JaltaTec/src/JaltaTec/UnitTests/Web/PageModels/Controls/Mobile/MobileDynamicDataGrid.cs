/*
 * Page model for a mobile data grid whose header is a jqThRow element and whose rows are tr.jqgrow
 * elements inside the control layout. Rows are looked up by zero-based position. Both assertions
 * poll through WaitUntil and re-read the page on each attempt, so late rendering can settle before
 * the result is judged.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Mobile
{
    public class MobileDynamicDataGrid : SilverDynamicDataGrid
    {
        public MobileDynamicDataGrid(BasePage page, string componentId) : base(page, componentId)
        {

        }
        protected override IWebElement header
        {
            get => ControlLayoutElement.FindElement(By.ClassName("jqThRow"));
        }

        protected override IWebElement[] GetAllRows()
        {
            return ControlLayoutElement.FindElements(By.CssSelector("tr.jqgrow")).ToArray();
        }
        protected override IWebElement FindRowById(int index)
        {
            // Indexes a freshly found row array, so an index at or beyond the row count throws
            // IndexOutOfRangeException.
            return GetAllRows()[index];
        }
        public void AssertRowValue(int index, String expectedValues, string failMessage, int timeout = 5)
        {
            bool result = false;
            string rowValue = FindRowById(index).Text.Replace("\r\n", " ");
            // Line breaks become spaces, so a row rendered as "Anna\r\n12" matches "Anna 12".
            // rowValue keeps the last text read for the failure message.
            WaitUntil(() => result = (rowValue = FindRowById(index).Text.Replace("\r\n", " ")).Equals(expectedValues), TimeSpan.FromSeconds(timeout));
            if (!result) throw new FrameworkAssertion(failMessage + ", Expected: '" + expectedValues + "', Actual : '" + rowValue + "'.");
        }
        private string[] GetAllColumnNames()
        {
            return header.FindElementsSafe(By.TagName("p")).Select(col => col.Text).ToArray();
        }
        public void AssertColumnNames(string[] columnsNames, string failMessage, int timeout = 5)
        {
            bool result = false;
            // SequenceEqual compares the header paragraph texts in order, so expected names must
            // follow page order. The message below reads the columns again.
            WaitUntil(() => result = GetAllColumnNames().SequenceEqual(columnsNames), TimeSpan.FromSeconds(timeout));
            if (!result) throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", columnsNames) + ", Actual : " + string.Join(", ", GetAllColumnNames()));
        }
    }
}
