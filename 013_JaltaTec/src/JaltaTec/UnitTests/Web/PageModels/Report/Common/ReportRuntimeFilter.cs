/*
 * Models the runtime filter panel inside a report viewer for UI tests. The constructor finds the
 * panel once under the viewer's root element, and every later query (links, filter values,
 * empty-state text, filter holder) searches inside that captured element. The viewer is kept as
 * the page for opening the edit dialog and for tooltip-aware clicks.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class ReportRuntimeFilter : BaseSubPage
    {
        /// <summary>
        /// Captured once in the constructor. IsLoaded checks it for null, while IsDisplayed and the
        /// lookup methods use it directly, so call IsLoaded first when the panel may be absent.
        /// </summary>
        private IWebElement filterPanel { get; set; }
        private PropertyGridDialog editRuntimeFilterDialog;
        private readonly BasePage page;

        public ReportRuntimeFilter(ReportViewer reportViewer) : base(reportViewer)
        {
            this.page = reportViewer;
            filterPanel = reportViewer.ReportViewerElement.FindElementSafe(By.ClassName("runtime-filters-container"));
        }

        public bool IsDisplayed()
        {
            return filterPanel.Displayed;
        }

        public bool IsLoaded()
        {
            return filterPanel != null;
        }

        public PropertyGridDialog GetEditFiltersDialog(string dialogTitle = "Runtime Editable Filters")
        {
            // Each call builds a new dialog and overwrites the field, so only the most recently
            // requested dialog is kept.
            editRuntimeFilterDialog = new PropertyGridDialog(page, dialogTitle);
            editRuntimeFilterDialog.IsColumnPropertyEditorDialog = true;
            return editRuntimeFilterDialog;
        }

        private IWebElement GetEditLink()
        {
            return filterPanel.FindElementSafe(By.ClassName("edit-runtime-filters"));
        }

        public bool IsEditLinkDisplayed()
        {
            // The wait's own result is not used. The link is looked up again after the wait, so
            // the return value reflects the state once the wait ends.
            this.WaitUntil(() => GetEditLink().Displayed, TimeSpan.FromSeconds(5));
            return GetEditLink().Displayed;
        }

        public void ClickOnEditLink()
        {
            HideToolTipAndClick(GetEditLink(), page, "Edit Filters");
        }

        private IWebElement GetResetLink()
        {
            return filterPanel.FindElementSafe(By.ClassName("reset-runtime-filters"));
        }

        public bool IsResetLinkDisplayed()
        {
            this.WaitUntil(() => GetResetLink().Displayed, TimeSpan.FromSeconds(5));
            return GetResetLink().Displayed;
        }

        public void ClickOnResetLink()
        {
            HideToolTipAndClick(GetResetLink(), page, "Edit Filters");
        }

        public string GetFilterValue(string filterName)
        {
            // Matches an element whose class is exactly 'filter-name' and whose text contains
            // filterName. The first match wins, so "Date" can also pick up "Start Date".
            var filter = filterPanel.FindElementSafe(By.XPath(".//*[@class='filter-name' and contains(text(),'" + filterName + "')]"));
            // Takes the sibling after the name whose class contains 'filter-value'. The text is
            // null when no such sibling is found.
            var filterValue = filter.FindElementSafe(By.XPath(".//following-sibling::*[contains(@class,'filter-value')]"));
            return filterValue?.Text;
        }

        public bool HasNoFilterApplied()
        {
            var emptyPanel = filterPanel.FindElementSafe(By.ClassName("empty-runtime-filters"));
            // The text must match exactly, including case, or the panel counts as having filters.
            return emptyPanel != null && emptyPanel.Text.Equals("No Filter Is Applied On Report");
        }

        private IWebElement GetFilterHolder()
        {
            return filterPanel.FindElementSafe(By.ClassName("filter-holder"));
        }

        public bool IsFilterHolderDisplayed()
        {
            // Checks only that the holder exists, not that it is visible.
            return GetFilterHolder() != null;
        }

    }
}
