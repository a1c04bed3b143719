/*
 * Drives a report viewer's header in browser tests. It finds the header under the viewer's root
 * element and offers checks and actions for the header icons (refresh, search, filter,
 * multi-select, configuration) and for the configuration dialog. That dialog is found page-wide by
 * an id built from the header's instanceid attribute. In Grid and Hierarchical view modes, search,
 * reset and selection go through the grid filter layer that ClickOnGridFilter opens; other modes
 * use the header and dialog controls. Most elements are looked up again on each access, while
 * refreshIcon and chartType are cached after first use; dialog actions expect the dialog to be
 * open, usually through ClickOnConfigurationIcon.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    using TorveNor.Utilities.FrameworkUnitTests;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Interactions;
    using System;
    using System.Drawing;
    using System.Linq;
    using JaltaTec.UnitTests.Web.Extenders;
    using JaltaTec.UnitTests.Web.PageModels.Controls;
    using JaltaTec.UnitTests.Web.PageModels.Report.Views;

    /// <summary>
    /// Page object for one viewer's header; the viewer passed in is both the base sub-page parent
    /// and the source of the root element and the current view mode.
    /// </summary>
    public class ReportHeader : BaseSubPage
    {
        /// <summary>
        /// Set by RefreshIcon on the first lookup that finds the link and reused after that; while
        /// the lookup returns null it is retried on every access.
        /// </summary>
        IWebElement refreshIcon;
        private readonly ReportViewer ReportViewer;
        /// <summary>
        /// Added to the measured height by GetSize; e.g. a header measuring 1000x40 is reported as
        /// 1000x46.
        /// </summary>
        private const int REPORT_HEADER_BOTTOM_MARGIN = 6;
        /// <summary>
        /// Set by callers. When true, SearchBoxControl searches the right-side options container
        /// and EnterValueOnSearchBox skips clicking the search icon first.
        /// </summary>
        public bool IsRightSideHeader { get; set; }
        public ReportHeader(ReportViewer reportViewer) : base(reportViewer)
        {
            ReportViewer = reportViewer;
        }
        /// <summary>
        /// Evaluated on every access, so each member looks the header up afresh under the viewer's
        /// root element; the third argument is passed through to FindElementByCss unchanged.
        /// </summary>
        IWebElement reportHeader => FindElementByCss(ReportViewer.ReportViewerElement, ".reportHeader", true);

        /// <summary>
        /// Instead of Click() method, ClickOnElement gives better solution where we can solve the issue which was due to Reload() and clicksonElement combination
        /// Method Click() is in general used to avoid the "element not intractable" but if the page is frequently reloaded, that can give worng results
        /// Hence, ClickOnElement will be more reliable
        /// </summary>
        /// <param name="element">Element to Click</param>
        private void ClickOnElement(IWebElement element)
        {
            // Builds a one-step Actions chain and performs it at once, sending the click through
            // the driver's input actions rather than IWebElement.Click.
            Actions action = new Actions(_driver);
            action.Click(element).Build().Perform();
        }

        /// <summary>
        /// Read on each use; it keys both the dialog id in GetReportHeaderDialog and the left-side
        /// search box id in SearchBoxControl.
        /// </summary>
        string ReportHeaderInstanceId => reportHeader.GetAttribute("instanceid");

        public bool IsReportHeaderLoaded()
        {
            return reportHeader != null;
        }

        public bool IsReportHeaderVisible(bool condition)
        {
            // Compares the expected state with Displayed, so passing false checks that the header
            // is hidden; e.g. condition false and Displayed false gives true.
            return condition == reportHeader.Displayed;
        }

        public Size GetSize()
        {
            return new Size(reportHeader.Size.Width, reportHeader.Size.Height + REPORT_HEADER_BOTTOM_MARGIN);
        }

        public string ReportHeaderTitle
        {
            get
            {
                // The null-conditional yields null instead of throwing when the title element is
                // absent; otherwise the text is trimmed.
                return reportHeader.FindElementSafe(By.ClassName("report-title"))?.Text.Trim();
            }
        }

        IWebElement RefreshIcon
        {
            get
            {
                if (refreshIcon == null)
                {
                    refreshIcon = reportHeader.FindElementSafe(By.CssSelector("a[aktion='refresh']"));
                }
                return refreshIcon;
            }
        }

        public bool CheckReportViewerTitle(string title)
        {
            // Trims the displayed text and then compares it exactly, case included, with the given
            // title.
            IWebElement reportTitle = reportHeader.FindElementSafe(By.ClassName("report-title"));
            if (title == reportTitle.Text.Trim())
            {

                return true;
            }
            return false;
        }

        public void Refresh()
        {
            // Throws rather than doing nothing when the header has no refresh link.
            if (RefreshIcon == null)
                throw new Exception("Refresh Icon not found on report header");
            RefreshIcon.Click();
        }

        public bool HasRefreshIcon()
        {
            return RefreshIcon != null;
        }

        /// <summary>
        /// Get the edit filter action button on report header.
        /// </summary>
        /// <returns></returns>
        private IWebElement GetRunTimeEditFilterIcon()
        {
            // The attribute value must match 'Edit' exactly, case included; a null result means
            // the header has no edit-filter link.
            return reportHeader.FindElementSafe(By.CssSelector("a[aktion='Edit']"));

        }

        /// <summary>
        /// Check if the edit filter button is displayed on report header.
        /// </summary>
        /// <returns></returns>
        public bool HasRunTimeEditFilterIcon()
        {
            return GetRunTimeEditFilterIcon() != null;
        }

        /// <summary>
        /// Invoke click event on edit filter button displayed on report header.
        /// </summary>
        public void ClickOnRunTimeEditFilterIcon()
        {
            GetRunTimeEditFilterIcon().SafeClick();
        }

        IWebElement GetConfigurationIcon()
        {
            return reportHeader.FindElementSafe(By.CssSelector("a[aktion='rvspConfiguration']"));
        }

        /// <summary>
        /// With count 0 the badge element must be absent altogether; for any other count its
        /// trimmed text is parsed and compared, so an expected 3 against a badge reading " 3 "
        /// passes.
        /// </summary>
        public void AssertAppliedFilterCount(int count)
        {
            var appliedCounts = reportHeader.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction-count"));
            if (count == 0)
            {
                FrameworkUnitTestAssertion.Assert(appliedCounts == null, "Count icon is shown even when 0 number (no filter) of filters are applied");
            }
            else
            {
                // Convert.ToInt32 throws a FormatException if the badge text is not a whole
                // number.
                int actual = Convert.ToInt32(appliedCounts.Text.Trim());
                FrameworkUnitTestAssertion.Assert(actual == count, $"Filter count not matched, Actual: {actual}, Expected: {count}");
            }
        }

        public bool HasConfigurationIcon()
        {
            bool result = false;
            // Runs the check inside DoSafeFromStaling and retries for up to 5 seconds; result
            // keeps the last poll, so the method returns false if the icon never shows within that
            // time.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Looks the icon up twice, once for the null check and once for Displayed, so
                    // each read sees the current page.
                    result = (GetConfigurationIcon() != null && GetConfigurationIcon().Displayed);
                    return result;
                }, timeout: TimeSpan.FromSeconds(5));
            });
            return result;
        }

        /// <summary>
        /// Returns this so that a dialog action can be chained, as CheckReportHeaderDialogAndReset
        /// does with ClickOnConfigurationIcon().Reset().
        /// </summary>
        public ReportHeader ClickOnConfigurationIcon()
        {
            ClickOnElement(GetConfigurationIcon());
            return this;
        }

        IWebElement GetReportHeaderDialog()
        {
            // Searched from the whole driver, not under the header, with a fixed prefix plus the
            // instanceid; e.g. instanceid 42 gives the id reportHeaderContainer_42.
            return _driver.FindElementSafe(By.Id($"reportHeaderContainer_{this.ReportHeaderInstanceId}"));
        }

        /// <summary>
        /// Determine whether the report header dialog is displayed.
        /// </summary>
        /// <returns></returns>
        public bool IsReportHeaderDialogDisplayed()
        {
            IWebElement dialog = GetReportHeaderDialog();
            // The result is used directly, so this expects the dialog element to be in the page
            // even when it is hidden.
            return dialog.Displayed;
        }


        /// <summary>
        /// Waits up to 5 seconds for Displayed to match the expected state; pass false to wait for
        /// the dialog to close. It returns the last comparison, so a timeout yields false.
        /// </summary>
        public bool IsReportHeaderDialogDisplayedWithWait(bool isDialogVisible = true)
        {
            bool isMatch = false;
            WaitUntil(() =>
            {
                return isMatch = (isDialogVisible == GetReportHeaderDialog().Displayed);
            }, timeout: TimeSpan.FromSeconds(5));
            return isMatch;
        }

        /// <summary>
        /// Reset the grid filter on report header dialog
        /// </summary>
        public void Reset()
        {
            // Searches inside the dialog, so the dialog must already be open; the click happens
            // only when IsClickable reports true, otherwise the method returns without acting.
            IWebElement resetIcon = GetReportHeaderDialog().FindElementSafe(By.CssSelector("a[aktion='clear']"));
            if (resetIcon.IsClickable())
                ClickOnElement(resetIcon);
        }

        /// <summary>
        /// Click on report header setting icon and Reset the grid if RVSP report is in Grid Mode. 
        /// Click on report header setting icon and then click on header setting dialog's Clear icon for other view modes
        /// </summary>
        public void CheckReportHeaderDialogAndReset()
        {
            // Grid and Hierarchical reset through the grid filter layer. Other modes use the
            // dialog's clear link and first open the dialog through the configuration icon, but
            // only when it is not already shown.
            if (ReportViewer.ReportViewMode == ReportViewMode.Grid || ReportViewer.ReportViewMode == ReportViewMode.Hierarchical)
            {
                ResetReport();
            }
            else
            {
                if (IsReportHeaderDialogDisplayed())
                {
                    Reset();
                }
                else
                {
                    ClickOnConfigurationIcon().Reset();
                }
            }
        }

        public void SaveReport()
        {
            // The save control is found inside the dialog, so the dialog has to be open before
            // this is called.
            IWebElement saveIcon = GetReportHeaderDialog().FindElementSafe(By.ClassName("gridSaveReport"));
            ClickOnElement(saveIcon);
        }

        public void ResetReport()
        {
            // Opens the filter layer only when IsFilterLayerDisplayed, given 10, reports it is not
            // already shown; ClickOnGridFilter is reached through the viewer's ReportHeader.
            if(!new GridViewFilterLayer(_driver).IsFilterLayerDisplayed(10))
            {
                ReportViewer.ReportHeader.ClickOnGridFilter();
            }
            // The reset control is found by id through the page's own lookup, not under the
            // header. When it is missing nothing is clicked; otherwise the click goes through
            // WebElementHelper.ExecuteClickEvent with the driver.
            IWebElement clearFilterLayerElement = FindElementByCss("#gridFilterLayerReset");
            if(clearFilterLayerElement!=null)
                WebElementHelper.ExecuteClickEvent(clearFilterLayerElement, _driver);
        }

        /// <summary>
        /// A property despite its method-like name: each read finds the link inside the dialog
        /// again, so IsEditReportIconPresent looks it up twice.
        /// </summary>
        IWebElement GetEditReportIcon => GetReportHeaderDialog().FindElementSafe(By.CssSelector("a[aktion='EditReport']"));

        public bool IsEditReportIconPresent()
        {
            if (GetEditReportIcon == null)
                return false;
            return GetEditReportIcon.Displayed;
        }

        /// <summary>
        /// The class name passed in comes from GetViewModeButtonClassName; the search is scoped to
        /// the dialog.
        /// </summary>
        private IWebElement GetViewModeButton(string viewMode) => GetReportHeaderDialog().FindElementSafe(By.ClassName(viewMode));
        
        public bool HasViewModeButtonPresent(ReportViewMode viewMode) 
        {
            var viewModeButton = GetViewModeButton(GetViewModeButtonClassName(viewMode));
            return viewModeButton != null && viewModeButton.Displayed;
        }

        /// <summary>
        /// Maps each view mode to the CSS class of its button in the dialog; Grid and any mode
        /// without a branch keep the default gridButton. E.g. Calendar gives calendarButton and
        /// Hierarchical gives hierarchical-view-mode-btn.
        /// </summary>
        string GetViewModeButtonClassName(ReportViewMode viewMode)
        {
            string classname = "gridButton";
            if (viewMode == ReportViewMode.Matrix)
            {
                classname = "matrixButton";
            }
            else if (viewMode == ReportViewMode.Blurb)
            {
                classname = "blurbButton";
            }
            else if (viewMode == ReportViewMode.Calendar)
            {
                classname = "calendarButton";
            }
            else if (viewMode == ReportViewMode.Cells)
            {
                classname = "cellButton";
            }
            else if (viewMode == ReportViewMode.Charts)
            {
                classname = "chartButton";
            }
            else if (viewMode == ReportViewMode.Text)
            {
                classname = "textButton";
            }
            else if (viewMode == ReportViewMode.Tiles)
            {
                classname = "tileButton";
            }
            else if (viewMode == ReportViewMode.Hierarchical)
            {
                classname = "hierarchical-view-mode-btn";
            }
            else if (viewMode == ReportViewMode.Columns)
            {
                classname = "columns-view-button";
            }
            return classname;
        }
        /// <summary>
        /// A button counts as enabled when it carries the enable class; the lookup result is used
        /// directly, so the button is expected to exist.
        /// </summary>
        public bool IsViewModeButtonEnabled(ReportViewMode viewMode) => GetViewModeButton(GetViewModeButtonClassName(viewMode)).HasClass("enable");
        public void LoadView(ReportViewMode viewMode)
        {
            // Clicks only a button that is present and displayed; otherwise it raises
            // FrameworkAssertion, so a test fails at once when the dialog does not offer the mode.
            IWebElement reportViewMode = GetViewModeButton(GetViewModeButtonClassName(viewMode));
            if (reportViewMode != null && reportViewMode.Displayed)
                ClickOnElement(reportViewMode);
            else throw new FrameworkAssertion("Expected view mode button is not present under configuration dialog.");
        }

        /// <summary>
        /// The class searched for is the enum member's name in lower case; e.g. a member named Week
        /// would be looked up by the class week.
        /// </summary>
        IWebElement GetCalendarTypeButton(CalendarView.CalendarType calendarType) => GetReportHeaderDialog().FindElementSafe(By.ClassName(calendarType.ToString().ToLower()));

        public bool IsCalendarTypeEnabled(CalendarView.CalendarType calendarType)
        {
            var result = false;
            // Polls for up to 5 seconds until the button carries the enable class and returns the
            // last poll's result.
            WaitUntil(()=>
            {
                result = GetCalendarTypeButton(calendarType).HasClass("enable");
                return result;
            }, timeout: TimeSpan.FromSeconds(5));
            return result;
        }

        public void LoadCalenderViewMode(CalendarView.CalendarType calendarType)
        {
            // Uses a plain Click, unlike the Actions-based ClickOnElement used for the view mode
            // buttons.
            GetCalendarTypeButton(calendarType).Click();
        }

        /// <summary>
        /// Container of the chart-type combo box, found inside the dialog on every read.
        /// </summary>
        IWebElement ChartMode => GetReportHeaderDialog().FindElementSafe(By.ClassName("chart-modes-content"));
        public bool HasChartTypeContent => ChartMode != null && ChartMode.Displayed;

        ComboBoxPageElement chartType = null;
        public ComboBoxPageElement ChartsType
        {
            get
            {
                // Built once from the container found on first access and reused afterwards, so it
                // keeps that element even if the dialog is rendered again later.
                if (chartType == null)
                    chartType = new ComboBoxPageElement(this, ChartMode);
                return chartType;
            }
        }

        public void SelectChart(string name)
        {
            // The list has to be opened with the arrow button before an item can be picked from
            // it.
            ChartsType.ClickOnArrowButton();
            ChartsType.SelectItemFromOpenedList(name);
        }

        IWebElement AddChart => GetReportHeaderDialog().FindElementSafe(By.CssSelector("a[aktion='Addchart']"));

        public bool IsAddChartButtonDisplayed(int timeout = 5)
        {
            bool result = false;
            // The assignment inside the lambda records each poll; timeout is in seconds, 5 by
            // default, and a timeout leaves result false.
            WaitUntil(() => result = AddChart != null && AddChart.Displayed, timeout: TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Expects the button to exist; IsAddChartButtonDisplayed can confirm that first.
        /// </summary>
        public void ClickOnAddChartButton() => AddChart.Click();

        IWebElement RemoveChart => GetReportHeaderDialog().FindElementSafe(By.CssSelector("a[aktion='Removechart']"));

        public bool IsRemoveChartButtonDisplayed(int timeout = 5)
        {
            bool result = false;
            // Same pattern as IsAddChartButtonDisplayed: polls for timeout seconds and returns the
            // last result.
            WaitUntil(() => result = RemoveChart != null && RemoveChart.Displayed, timeout: TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void ClickOnRemoveChartButton() => RemoveChart.Click();

        /// <summary>
        /// Unlike HasSearchIconPresent, which answers false, this throws when the search link is
        /// missing.
        /// </summary>
        IWebElement GetSearchIcon()
        {
            IWebElement searchIcon = reportHeader.FindElementSafe(By.CssSelector("a[aktion='search']"));
            if (searchIcon == null)
                throw new Exception("Search Icon not found on report header");
            return searchIcon;
        }

        /// <summary>
        /// Get search box container - right side header / left side header
        /// </summary>
        /// <returns></returns>
        IWebElement SearchBoxControl()
        {
            // Get search box control from right side header Scenario
            if (IsRightSideHeader)
            {
                // Right-side headers keep the box in the options container, and
                // GetRightSideHeaderOptions throws if that container is absent.
                IWebElement searchControl = GetRightSideHeaderOptions().FindElement(By.ClassName("report-search-box-container"));
                return searchControl;
            }

            // Get search box from left side header Scenario
            IWebElement searchBoxControl = _driver.FindElementById($"reportSearch_{this.ReportHeaderInstanceId}");
            return searchBoxControl;
        }

        IWebElement GetSearchInputBox()
        {
            // Scoped to the container that SearchBoxControl picks, so it follows
            // IsRightSideHeader.
            IWebElement searchBox = SearchBoxControl().FindElement(By.ClassName("dp-searchbox__input"));
            if (searchBox == null)
                throw new Exception("Search Input Box not found on report header");
            return searchBox;
        }

        IWebElement GetSearchButton()
        {
            var searchButton = SearchBoxControl().FindElement(By.ClassName("dp-searchbox__submit"));
            if (searchButton == null)
                throw new Exception("Search button not found on search box");
            return searchButton;
        }

        /// <summary>
        /// Check is the search box is shown on the report header.
        /// This method supports both side report header, it could be either right or left.
        /// </summary>
        /// <returns></returns>
        public bool IsSearchBoxDisplayed()
        {
            // Works for either header side because it searches within SearchBoxControl; it returns
            // true only when the box exists and is displayed.
            var searchBox = SearchBoxControl().FindElementSafe(By.ClassName("dp-searchbox"));
            return searchBox != null && searchBox.Displayed;
        }

        public bool HasSearchIconPresent()
        {
            IWebElement searchIcon = reportHeader.FindElementSafe(By.CssSelector("a[aktion='search']"));

            if (searchIcon == null)
                return false;
            else if (searchIcon.Displayed)
                return true;
            return false;
        }

        public void ClickOnSeachIcon() => GetSearchIcon().Click();

        public bool IsSearchBoxActive()
        {
            // The input is found again before IsElementActive from the base page checks it.
            return IsElementActive(GetSearchInputBox());
        }

        public bool IsSearchPanelVisible(bool condition)
        {
            // Same expected-state comparison as IsReportHeaderVisible, applied to the search
            // input.
            return condition == GetSearchInputBox().Displayed;
        }

        public void EnterValueOnSearchBox(string searchValue)
        {
            // Left-side headers need the search icon clicked before the input is used; right-side
            // headers go straight to the input.
            if (!IsRightSideHeader)
            {
                GetSearchIcon().SafeClick();
            }
            var searchBox = GetSearchInputBox();
            // Fails early if the input exists but is still hidden after the icon click.
            if (!searchBox.Displayed) throw new Exception("Search Box is found but not displayed");
            // Selenium's SendKeys adds to any text already in the box; nothing clears it first.
            searchBox.SendKeys(searchValue);
        }

        public string GetSearchBoxValue()
        {
            // Reads the value attribute, which holds the text currently in the input.
            return GetSearchInputBox().GetAttribute("value");
        }

        /// <summary>
        /// Clear / Reset search box on report header.
        /// NOTE: Grid and hierarchical view modes clear the search on the filter layer.
        /// </summary>
        public void ClearSearch()
        {
            // Grid and Hierarchical clear through the filter layer. Other modes wait up to 5
            // seconds for the box's remove button to show, then hover over it and click.
            if (ReportViewer.ReportViewMode == ReportViewMode.Grid || ReportViewer.ReportViewMode == ReportViewMode.Hierarchical)
            {
                ClearSearchFilter();
            }
            else
            {
                IWebElement clearButton = SearchBoxControl().FindElement(By.ClassName("dp-searchbox__remove"));
                if (clearButton == null) throw new Exception("Search Box reset icon not found on report header, can't reset search box");

                WaitUntil(() =>
                {
                    return clearButton.Displayed;
                }, timeout: TimeSpan.FromSeconds(5));
                clearButton.Hover().Click();
            }
        }

        /// <summary>
        /// Search and enter search string
        /// NOTE: In Report header search scenario, returns value on change event of search box, so
        /// connect with enter button to provide search value.
        /// </summary>
        /// <param name="searchValue"></param>
        public void SearchAndEnter(string searchValue)
        {
            if (ReportViewer.ReportViewMode == ReportViewMode.Grid || ReportViewer.ReportViewMode == ReportViewMode.Hierarchical)
            {
                SearchAndApply(searchValue);
            }
            else
            {
                EnterValueOnSearchBox(searchValue);
                // After EnterValueOnSearchBox has typed the text, Enter goes through the base
                // page's SendKey rather than to the input element directly.
                SendKey(Keys.Enter);
            }
        }

        /// <summary>
        /// Search on search box and click on search button. USe in report header search scenario.
        /// </summary>
        /// <param name="searchValue"></param>
        public void SearchAndSubmit(string searchValue)
        {
            if (ReportViewer.ReportViewMode == ReportViewMode.Grid || ReportViewer.ReportViewMode == ReportViewMode.Hierarchical)
            {
                SearchAndApply(searchValue);
            }
            else
            {
                // The button is found before the text is typed; EnterValueOnSearchBox may click
                // the search icon in between.
                IWebElement searchButton = GetSearchButton();
                EnterValueOnSearchBox(searchValue);
                searchButton.SafeClick();
            }
        }

        /// <summary>
        /// Search on filter level Search-box of grid.
        /// </summary>
        /// <param name="search"></param>
        public void SearchAndApply(string search)
        {
            // Opens the filter layer through the viewer's header and passes null as the second
            // argument to Search.
            ReportViewer.ReportHeader.ClickOnGridFilter().Search(search, null);
        }

        /// <summary>
        /// Removed the applied search on filter level using search box
        /// </summary>
        public void ClearSearchFilter()
        {
            // Opens the filter layer the same way and removes the filtering there.
            ReportViewer.ReportHeader.ClickOnGridFilter().RemoveFiltering();
        }

        IWebElement SelectionIcon => reportHeader.FindElementSafe(By.CssSelector("a[aktion='multiselect']"));

        public bool IsSelectionIconPresent()
        {
            if (SelectionIcon == null)
                return false;
            return SelectionIcon.Displayed;
        }
        /// <summary>
        /// Class that returns the filter layer Object and from their it verifies the Tags "Single select" and "Multi select"
        /// </summary>
        /// <returns></returns>
        public bool HasMultiSelectOption()
        {         
            // Opens the grid filter layer as a side effect before asking it about the option.
            return ClickOnGridFilter().HasMultiSelectOption();            
        }

        /// <summary>
        /// Enable grid single select option on report header
        /// </summary>
        public void EnableSingleSelectMode()
        {
            // Requires multi-select to be on. Grid and Hierarchical then change it in the filter
            // layer and apply; other modes click the header's multiselect link.
            if (!IsMultiSelectModeEnabled)
                throw new Exception("Trying to enable SingleSelect Mode, but it is already enabled.");

            if (ReportViewer.ReportViewMode == ReportViewMode.Grid || ReportViewer.ReportViewMode == ReportViewMode.Hierarchical)
            {
                ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();
            }
            else
            {
                GetMultiSelectIcon()?.Click();
            }
        }

        IWebElement GetMultiSelectIcon()
        {
            var multiSelectIcon = SelectionIcon;
            if(multiSelectIcon == null)
                throw new Exception("Multi select icon is not found on report header.");
            return multiSelectIcon;
        }

        /// <summary>
        /// Enable grid multi select option on report header
        /// </summary>
        public void EnableMultiSelectMode()
        {
            // Only the non-grid path checks the current state before clicking; the grid path goes
            // straight to ToggleMultiSelect and Apply on the filter layer.
            if (ReportViewer.ReportViewMode == ReportViewMode.Grid || ReportViewer.ReportViewMode == ReportViewMode.Hierarchical)
            {
                ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();
            }
            else
            {
                if (IsMultiSelectModeEnabled)
                    throw new Exception("Trying to enable MultiSelect Mode, but it is already enabled.");
                GetMultiSelectIcon()?.Click();
            }
        }

        /// <summary>
        /// returns true if MultiSelect has been enabled
        /// </summary>
        public bool IsMultiSelectModeEnabled
        {
            get
            {
                // In non-grid modes, multi-select counts as on when the multiselect link carries
                // the singleSelect class; GetMultiSelectIcon throws if the link is missing.
                if (ReportViewer.ReportViewMode == ReportViewMode.Grid || ReportViewer.ReportViewMode == ReportViewMode.Hierarchical)
                {
                    return IsGridMultiSelectEnabled();
                }
                return GetMultiSelectIcon().HasClass("singleSelect");
            }
        }

        bool IsGridMultiSelectEnabled()
        {
            // Waits up to 5 seconds for the active filter-action class to appear, then looks again
            // and also requires it to be displayed, so the result is false if it never appears.
            WaitUntil(() =>
            {
                return reportHeader.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction--active")) != null;
            }, timeout: TimeSpan.FromSeconds(5));
            IWebElement gridSelectAction = reportHeader.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction--active"));
            return gridSelectAction != null && gridSelectAction.Displayed;  
        }

        public bool IsResetSettingEnabled()
        {
            // Reset counts as enabled when the clear link carries gridClearEnable; the link is
            // found inside the dialog, so the dialog must be open.
            return GetReportHeaderDialog().FindElementSafe(By.CssSelector("a[aktion='clear']")).HasClass("gridClearEnable");
        }

        public void ToggleExpandCollapseNode()
        {
            // Throws with a clear message if the dialog has no expand/collapse link.
            IWebElement toggleNode = GetReportHeaderDialog().FindElementSafe(By.CssSelector("a[aktion='expandCollapseNode']"));
            if (toggleNode == null)
                throw new Exception("Expand/Collapse Node Icon On report header dialog not found.");
            toggleNode.Click();
        }

        public bool IsCollapsAllGroupingEnable()
        {
            IWebElement collapseIcon = GetReportHeaderDialog().FindElementSafe(By.ClassName("gridcollapse"));

            // True only when the gridcollapse control exists and is displayed.
            if (collapseIcon != null && collapseIcon.Displayed)
                return true;
            return false;
        }

        public void CollapseAllGroupings()
        {
            // Throws when the control is absent instead of doing nothing.
            IWebElement collapseIcon = GetReportHeaderDialog().FindElementSafe(By.ClassName("gridcollapse"));
            if (collapseIcon == null)
                throw new Exception("Collapse Icon On report header dialog not found or Grid may be already collapsed");
            collapseIcon.Click();
        }

        public void ExpandAllGroupings()
        {
            IWebElement expandIcon = GetReportHeaderDialog().FindElementSafe(By.ClassName("gridexpand"));
            if (expandIcon == null)
                throw new Exception("Expand Icon On report header dialog not found or Grid may be already expanded");
            expandIcon.Click();
        }

        public bool ShowReportSelection()
        {
            IWebElement changeReportHeader = null;
            IWebElement changeReportContainer = null;
            // Polls for up to 5 seconds until both the change-report header and container exist;
            // the last poll's elements decide the result, and visibility is not checked.
            WaitUntil(() =>
            {
                
                changeReportHeader = GetReportHeaderDialog().FindElementSafe(By.ClassName("change-report-header"));
                changeReportContainer = GetReportHeaderDialog().FindElementSafe(By.ClassName("change-report-container"));
                return changeReportHeader!=null && changeReportContainer!=null;
            }, timeout: TimeSpan.FromSeconds(5));
            return changeReportHeader != null && changeReportContainer != null;
        }

        public void ClickChangeReportLink()
        {
            IWebElement changeReportLink = GetReportHeaderDialog().FindElementSafe(By.ClassName("change-report-link"));
            if (changeReportLink == null)
                throw new Exception("Change report link is not found");
            changeReportLink.Click();
        }

        #region change report
        /// <summary>
        /// Found by its title through WebElementHelper with the waitable driver, and looked up
        /// again on every read.
        /// </summary>
        IWebElement ChangeReportDialog => WebElementHelper.GetDialogByTitle(WaitableDriver, "Change Report", true);

        public TreeView ChangeReport()
        {
            IWebElement treeElement = ChangeReportDialog.FindElementSafe(By.ClassName("HeaderReportPicker"));
            // Wraps the picker tree inside the dialog; the two boolean flags are passed to
            // TreeView unchanged.
            return new TreeView(_driver, treeElement, false, true);
        }

        public void SubmitChangeReportDialog()
        {
            ChangeReportDialog.FindElementSafe(By.Id("btnOk")).Click();
        }

        public void SelectReportFromDialogAndClickOk(string reportId)
        {
            // Takes the first ui-dialog on the page rather than ChangeReportDialog. The option is
            // matched by its reportid attribute and its tree anchor clicked; e.g. reportId 17
            // gives the selector .ui-dialog [reportid='17'] .jstree-anchor.
            IWebElement dialog = _driver.FindElementByClassName("ui-dialog");
            IWebElement optionForReportId = dialog.FindElementSafe(By.CssSelector($".ui-dialog [reportid='{reportId}'] .jstree-anchor"));
            if (optionForReportId == null) throw new Exception($"Report with ID:{reportId} not found on report selection list");
            optionForReportId.Click();
            dialog.FindElementSafe(By.Id("btnOk")).Click();
        }

        public bool HasCurrentReportByName(string reportName)
        {
            // Compares the trimmed text of the change-report container with the given name,
            // exactly and case-sensitively.
            return GetReportHeaderDialog().FindElementSafe(By.ClassName("change-report-container")).Text.Trim() == reportName;
        }
        #endregion

        IWebElement GetRightSideHeaderOptions()
        {
            // Throws instead of returning null, so IsRightSideHeaderOptionsDisplayed and the
            // right-side search path fail when the container is missing.
            IWebElement rightSideHeaderIcons = reportHeader.FindElementSafe(By.ClassName("right-side-header-options"));
            if (rightSideHeaderIcons == null)
            {
                throw new Exception("Right side header options not found on this RVSP");
            }
            return rightSideHeaderIcons;
        }

        public bool IsRightSideHeaderOptionsDisplayed()
        {
            return GetRightSideHeaderOptions().Displayed;
        }

        IWebElement GetHeaderDialogActionButton(string aktion) => GetReportHeaderDialog().FindElementSafe(By.CssSelector($"a[aktion='{aktion}']"));
        bool IsDialogActionButtonDisplayed(IWebElement icon) => icon != null && icon.Displayed;
        
        /// <summary>
        /// Each enum value maps to one aktion attribute in the dialog; a value without a branch
        /// leaves result false. E.g. Print looks for a[aktion='print'] and is true only if that
        /// link is displayed.
        /// </summary>
        public bool HasActionButtonsPresent(HeaderDialogActions actions)
        {
            bool result = false;

            if (actions == HeaderDialogActions.ExpandCollapse)
                result = IsDialogActionButtonDisplayed(GetHeaderDialogActionButton("gridExpnadColapse"));

            if (actions == HeaderDialogActions.Save)
                result = IsDialogActionButtonDisplayed(GetHeaderDialogActionButton("save"));

            if (actions == HeaderDialogActions.EditReport)
                result = IsDialogActionButtonDisplayed(GetHeaderDialogActionButton("EditReport"));

            if (actions == HeaderDialogActions.Print)
                result = IsDialogActionButtonDisplayed(GetHeaderDialogActionButton("print"));

            if (actions == HeaderDialogActions.AddChart)
                result = IsDialogActionButtonDisplayed(GetHeaderDialogActionButton("Addchart"));

            return result;
        }
        IWebElement GetGroupOptionContainer()
        {
            return GetReportHeaderDialog().FindElementSafe(By.ClassName("group-options-container"));
        }

        public bool IsGroupOptionDisplayed()
        {
            var isDisplayed = false;
            // Polls inside DoSafeFromStaling for up to 10 seconds, longer than the other checks
            // here, and returns the last poll's result.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    return isDisplayed = (GetGroupOptionContainer() != null && GetGroupOptionContainer().Displayed);
                }, timeout: TimeSpan.FromSeconds(10));
            });
            return isDisplayed;
        }

        IWebElement GetGroupOptionDropdownElement()
        {
            return GetGroupOptionContainer().FindElementSafe(By.ClassName("dp-combobox"));
        }

        /// <summary>
        /// Chained lookups: the group container, then its combobox, then the input; each step
        /// queries again on every read.
        /// </summary>
        IWebElement GroupOptionDropdownTextbox => GetGroupOptionDropdownElement().FindElementSafe(By.CssSelector(".dp-combobox input"));

        IWebElement GetDropDownArrowButton() => GetGroupOptionDropdownElement().FindElementSafe(By.CssSelector(".arrow-down"));

        public void ClickOnGroupOptionDropdownArrow()
        {
            GetDropDownArrowButton().Click();
        }

        IWebElement GetLayer() {
            // When the popup layer is not already open, the arrow is clicked again on each poll
            // for up to 5 seconds until the layer appears; after a timeout the layer can still be
            // null.
            IWebElement layer = _driver.FindElementSafe(By.ClassName("dp-popup-layer__combobox"));
            if (layer == null)
            {
                WaitUntil(() =>
                {
                    ClickOnGroupOptionDropdownArrow(); //Required due to dynamics page reloads which occasionally cut off the initial click and prevent the layer from opening.
                    layer = _driver.FindElementSafe(By.ClassName("dp-popup-layer__combobox"));
                    return layer != null;
                }, timeout: TimeSpan.FromSeconds(5));
            }
            return layer;
        }

        public bool IsLayerDisplayed()
        {
            return GetLayer().Displayed;
        }

        public void SelectGroupByField(string text)
        {
            // Takes the first item whose text equals the given text exactly (ordinal,
            // case-sensitive); FirstOrDefault yields null when no item matches.
            var groupByField = GetLayer().FindElementsSafe(By.ClassName("dp-combobox-item")).FirstOrDefault(s => s.Text.Equals(text));
            groupByField.Click();
        }

        /// <summary>
        /// Reads the value attribute of the group-by input.
        /// </summary>
        public string GetSelectedGroupByField() => GroupOptionDropdownTextbox.GetAttribute("value");

        /// <summary>
        /// Passes true as the third argument, as the header lookup does, and searches inside the
        /// dialog.
        /// </summary>
        IWebElement GetSortingOptionContainer() => FindElementByCss(GetReportHeaderDialog(), ".sorting-options-content", true);

        public bool IsSortingOptionDisplayed()
        {
            // Waits up to 5 seconds, then reads Displayed again for the returned value.
            WaitUntil(() => GetSortingOptionContainer().Displayed, timeout: TimeSpan.FromSeconds(5));
            return GetSortingOptionContainer().Displayed;
        }

        /// <summary>
        /// Makes a new combo box wrapper on every read, parented to the viewer rather than this
        /// header, unlike the cached ChartsType.
        /// </summary>
        public ComboBoxPageElement SortingOption => new(ReportViewer, GetSortingOptionContainer());

        /// <summary>
        /// Filter button on the header itself, not in the dialog; ClickOnGridFilter and ForceReset
        /// use it.
        /// </summary>
        IWebElement FilterIcon => reportHeader.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction-button"));

        public GridViewFilterLayer ClickOnGridFilter()
        {
            // Clicks with ActionClick once the button is displayed, using WaitUntil's default
            // timeout; a new filter layer wrapper on the driver is returned whether or not the
            // button appeared.
            WaitUntil(() =>
            {
                if(FilterIcon!=null && FilterIcon.Displayed)
                {
                    FilterIcon.ActionClick();
                    return true;
                }
                return false;
            });
            return new GridViewFilterLayer(_driver);
        }

        public void ForceReset()
        {
            // Clicks the filter button without the display wait that ClickOnGridFilter uses, then
            // resets through a fresh GridViewFilterLayer.
            FilterIcon.SafeClick();
            new GridViewFilterLayer(_driver).Reset();
        }
    }
}
