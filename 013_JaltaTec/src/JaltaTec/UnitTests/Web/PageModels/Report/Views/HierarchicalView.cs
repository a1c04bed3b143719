/*
 * Page model for a hierarchical report grid in Selenium tests. It finds a row through the base
 * grid view, then finds that row's group header icon button by class name. From that button it
 * reports whether the icon is present, clicks it, and reads whether the row is expanded. A row
 * counts as expanded when an expand icon inside the button is displayed. The assertion methods
 * check that state over arrays of row indexes.
 */
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class HierarchicalView : GridView
    {

        /// <summary>
        /// Passes the selector "hierarchical-view" to the base grid view; the second constructor
        /// lets a caller supply a different selector.
        /// </summary>
        public HierarchicalView(ReportViewer reportViewer) : base(
            reportViewer, 
            "hierarchical-view")
        {

        }

        public HierarchicalView(ReportViewer reportViewer, string classNameSelector) : base(reportViewer, classNameSelector)
        {
        }

        /// <summary>
        /// Returns whatever FindElementSafe gives for the row's icon button;
        /// HasExpandCollapseIconOnRow treats a null result as no icon.
        /// </summary>
        private IWebElement GetExpandCollapseIconOfRow(int rowIndex)
        {
            var rowElement = GetRowByIndex(rowIndex);
            return rowElement.FindElementSafe(By.ClassName("dp-report-grid-viewer__groupheader-iconbutton"));
        }

        public bool HasExpandCollapseIconOnRow(int rowIndex)
        {
            // The icon is looked up twice, and the null check keeps the Displayed read from
            // running on a missing element.
            var IsExpandCollapseIconffExists = GetExpandCollapseIconOfRow(rowIndex) != null &&
                GetExpandCollapseIconOfRow(rowIndex).Displayed;
            return IsExpandCollapseIconffExists;
        }

        public void ClickOnExpandCollapseIconOfRow(int rowIndex)
        {
            // Both the presence check and the click run inside the DoSafeFromStaling delegate; a
            // missing or hidden icon throws instead of clicking.
            DoSafeFromStaling(() =>
            {
                if (!HasExpandCollapseIconOnRow(rowIndex))
                {
                    throw new Exception(string.Format($"Fail: Expand Collapse icon is not present on row with rowIndex: {rowIndex}."));
                }
                GetExpandCollapseIconOfRow(rowIndex).Click();
            });
        }

        public bool IsRowExpanded(int rowIndex)
        {
            // A row counts as expanded only when the expand icon inside the button is found and
            // displayed, polled for up to five seconds.
            bool result = false;
            // The expand icon is looked up again on each poll, so an icon that is redrawn or
            // appears later is seen.
            WaitUntil(() => result = GetExpandCollapseIconOfRow(rowIndex)
                .FindElementSafe(By.ClassName("dp-report-grid-viewer__groupheader-expandicon"))?.Displayed == true, TimeSpan.FromSeconds(5));
            return result;
        }

        /// <summary>
        /// Stops at the first row that is not expanded and names its index after failMessage; an
        /// empty array passes.
        /// </summary>
        public void AssertRowsExpanded(int[] rowIndex, string failMessage)
        {
            for (int count = 0; count < rowIndex.Count(); count++)
            {
                if (!IsRowExpanded(rowIndex[count]))
                {
                    throw new Exception($"{failMessage}. " +
                        $"Row having Index - {rowIndex[count]} is not expanded.");
                }
            }
        }

        /// <summary>
        /// Fails on the first row that IsRowExpanded reports as expanded.
        /// </summary>
        public void AssertRowsCollapse(int[] rowIndex, string failMessage)
        {
            for (int count = 0; count < rowIndex.Count(); count++)
            {
                if (IsRowExpanded(rowIndex[count]))
                {
                    throw new Exception($"{failMessage}. " +
                        $"Row having Index - {rowIndex[count]} is not collapsed.");
                }
            }
        }

        /// <summary>
        /// Finds the row by ID rather than by index, then clicks the data cell that GetDataCell
        /// selects.
        /// </summary>
        public void SelectDataCell(string rowId, string columnName, int columnIndex, bool isFirstLetterCapital = false)
        {
            GetDataCell(GetRowByID(rowId), columnName, columnIndex, isFirstLetterCapital).Click();
        }
    }
}
