/*
 * Models the expanded grid layout of a report component as a Selenium page object. The constructor
 * scopes a ReportViewer to one component by its data-component-id and hands it to GridView.
 * Display column names are turned into internal column ids: spaces are removed, the name is
 * optionally lowercased, and a "_SPLITTER_" suffix with an index is added. Those ids are then
 * placed in CSS attribute selectors to find header cells and per-column action icons. Filtering
 * clicks the grid's filter button and returns a filter layer for the next steps.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public class AdvancedGridView : GridView
    {
        /// <summary>
        /// For componentId "abc" the viewer selector becomes "[data-component-id='abc']
        /// .rvsp-expanded-grid-layout", so every lookup stays inside that one component.
        /// </summary>
        public AdvancedGridView(BasePage page, string componentId) : base(new ReportViewer(page, "[data-component-id='" + componentId + "'] .rvsp-expanded-grid-layout"), "gridView")
        {
        }

        public override bool IsViewLoaded()
        {
            bool isLoaded = false;
            // The check polls for up to 10 seconds. isLoaded is assigned inside the lambda, so the
            // method returns the outcome of the last poll rather than a separate check.
            WaitUntil(() =>
            {
                var gridViewer = ReportView.FindElementSafe(By.ClassName("dp-report-grid-viewer"));
                return isLoaded = ReportView.Displayed && gridViewer != null;
            }, TimeSpan.FromSeconds(10));
            return isLoaded;
        }

        /// <summary>
        /// The button is looked up again on each access, inside the viewer element and not the
        /// whole page.
        /// </summary>
        private IWebElement FilterIcon
        {
            get
            {
                return reportViewer.ReportViewerElement.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction-button"));
            }
        }

        public override GridViewFilterLayer OpenFilter()
        {
            FilterIcon.Click();
            return new GridViewFilterLayer(_driver, false);
        }

        /// <summary>
        /// "No" is returned unchanged. "Due Date" with index 2 becomes "duedate_SPLITTER_2", or
        /// "DueDate_SPLITTER_2" when isFirstLetterCapital is true.
        /// </summary>
        protected override string ConvertDisplayNameToColumnName(string columnName, int index = 0, bool isFirstLetterCapital = false)
        {
            if (columnName == "No") return columnName;

            columnName = columnName.Replace(" ", "");
            if (!isFirstLetterCapital)
                columnName = columnName.ToLower();
            return columnName + "_SPLITTER_" + index;
        }

        protected IWebElement GetGridActionIcon(string displayColumnName, int index, GridViewAction action, bool isFirstLetterCapital = false)
        {
            // Passing true keeps the casing of the display name, so "Due Date" at index 0 becomes
            // "DueDate_SPLITTER_0".
            string columnName = ConvertDisplayNameToColumnName(displayColumnName, index, true);

            string actionId = action.ToString();
            // The enum member's name is used as an element id inside the icon holder whose
            // columnname attribute equals the converted id.
            var element = ReportView.FindElementSafe(By.CssSelector(".icons-holder[columnname='" + columnName + "'] #" + actionId));

            return element;
        }

        protected IWebElement GetHeaderCellByColumnName(string displayColumnName, int index, bool useDisplayName = true, bool isFirstLetterCapital = false)
        {
            string columnName = displayColumnName;
            if (useDisplayName)
                columnName = ConvertDisplayNameToColumnName(displayColumnName, index, true);
            // id*= is a substring match, so any header whose id contains the converted name
            // qualifies. A missing header raises an exception rather than returning null.
            var element = WaitableDriver.GetElementByCssSelector(ReportView, ".ui-jqgrid-htable th[id*='" + columnName + "']", false);
            if (element == null) throw new Exception("Column Header with name '" + columnName + "' is not found");
            return element;
        }

        protected IWebElement GetColumnFilterDialog(string columnName)
        {
            // The two exceptions separate "not in the DOM" from "present but hidden", so a failure
            // message shows which case happened.
            IWebElement filterDialog = WaitableDriver.GetElementByCssSelector(ReportView, ".report-column-filter-dialog", false);
            if (filterDialog == null)
            {
                throw new Exception("Column Filter Dialog not found for column '" + columnName + "', after clicking on filter icon");
            }
            else if (!filterDialog.Displayed)
            {
                throw new Exception("Column Filter Dialog not displayed for column '" + columnName + "', after clicking on filter icon");
            }
            return filterDialog;
        }
    }
}
