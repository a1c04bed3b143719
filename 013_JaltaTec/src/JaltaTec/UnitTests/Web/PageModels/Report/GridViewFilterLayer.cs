/*
 * Drives the report grid viewer's filter layer from Selenium tests. It covers sorting, grouping,
 * search and column filters, runtime filters and column edits, which are handed to ColumnEditor.
 * Every lookup goes through Layer, then Content, then a section container found by CSS class. The
 * Layer element is cached until it goes stale, while Content and the containers are looked up
 * again on each access. Individual sort and group combos are found by an id that contains the
 * converted column name. Builder methods return this so calls can be chained. The footer buttons
 * end a session, and many query methods close the layer by default, so callers must reopen it
 * before further use.
 */
using System;
using System.Linq;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public class GridViewFilterLayer : BaseSubPage, IDisposable
    {
        /// <summary>
        /// Option text that is both selected in and compared against the sorting-type combo;
        /// GetSortingByString maps it back to SortingOrder.
        /// </summary>
        private const string ASCENDING = "ASC";
        private const string DESCENDING = "DESC";
        /// <summary>
        /// Created on first use from the container present at that moment and then kept for the
        /// lifetime of this object.
        /// </summary>
        private FilterLayerTextBox searchTextBox;
        private FilterLayerCombo columnFilterCombo;
        private ColumnEditor columnEditor;

        /// <summary>
        /// Defaults to true, so spaces in display names become underscores in
        /// ConvertDisplayNameToColumnName; false removes them instead.
        /// </summary>
        private bool columnNameHasSeparator = true;
        /// <summary>
        /// Cached root element of the layer, read only through the Layer property.
        /// </summary>
        private IWebElement layer = null;

        public GridViewFilterLayer(RemoteWebDriver driver)
            : base(driver)
        {
        }

        /// <summary>
        /// Use this overload when the page's element ids join words without a separator, for
        /// example "duedate" instead of "due_date".
        /// </summary>
        public GridViewFilterLayer(RemoteWebDriver driver, bool columnNameHasSeparator)
            : base(driver)
        {
            this.columnNameHasSeparator = columnNameHasSeparator;
        }

        private IWebElement Layer
        {
            get
            {
                // Looks the element up again when nothing is cached or the cached element has been
                // detached from the DOM, so callers can keep using Layer after the grid
                // re-renders.
                if (layer == null || layer.IsStale())
                    layer = WebDriverExtender.GetElementByCssSelector(_driver.GetWaitableDriver(), ".dp-report-grid-viewer__filterlayer", false);

                return layer;
            }
        }

        public bool IsFilterLayerDisplayed(int timeout = 10)
        {
            bool hasDisplayed = false;
            // The lambda both records and returns the check, so after WaitUntil stops,
            // hasDisplayed holds the last polled result. Each Content() call can itself wait up to
            // its own timeout.
            WaitUntil(() => hasDisplayed = Content() != null && Content().Displayed, TimeSpan.FromSeconds(timeout));

            return hasDisplayed;
        }

        /// <summary>
        /// Returns null when the layer is missing; otherwise waits up to 10 seconds for the footer
        /// inside it.
        /// </summary>
        private IWebElement Footer { get => Layer?.FindElementSafeWithWait(By.ClassName("dp-report-grid-viewer__filterlayer-footer"), 10); }

        /// <summary>
        /// Polls until the content element exists or the timeout passes, and returns null on
        /// timeout. WaitForLayerClose relies on that null to detect that the layer has gone.
        /// </summary>
        private IWebElement Content(int timeout = 15)
        {
            IWebElement content = null;
            WaitUntil(() =>
            {
                DoSafeFromStaling(() =>
                {
                    // Re-checks staleness here because Layer may have been replaced between polls.
                    if (Layer != null && !Layer.IsStale())
                        content = Layer.FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-content"));
                });

                return content != null;
            }, TimeSpan.FromSeconds(timeout)); 
            return content;
        }

        private IWebElement MultiSelectButton { get => Content().FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-multi-selection")); }
        private IWebElement SortingColumnsContainer { get => Content().FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-sorting-columns")); }
        private IWebElement SortingTypeContainer { get => Content().FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-sorting-type")); }
        private IWebElement GroupingContainer { get => Content().FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-grouping")); }
        private IWebElement FilteringContainer { get => Content().FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-filtering-columns")); }
        /// <summary>
        /// Unlike the other containers, this one waits up to 10 seconds for the search box to
        /// appear before giving up with null.
        /// </summary>
        private IWebElement SearchContainer
        {
            get
            {
                IWebElement container = null;
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() =>
                    {
                        container = Content()?.FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-filtering-searchbox"));
                        return container != null;
                    }, TimeSpan.FromSeconds(10));
                });

                return container;
            }
        }

        private IWebElement RuntimeFilterContainer { get => Content()?.FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-runtime-filters")); }
        /// <summary>
        /// Later calls reuse the same instance even if the layer has been reopened, since the field
        /// is never reset.
        /// </summary>
        private FilterLayerTextBox SearchTextBox
        {
            get
            {
                if (searchTextBox == null)
                {
                    searchTextBox = new FilterLayerTextBox(SearchContainer);
                }

                return searchTextBox;
            }
        }
        private FilterLayerCombo ColumnFilterCombo
        {
            get
            {
                if (columnFilterCombo == null)
                {
                    columnFilterCombo = new FilterLayerCombo(FilteringContainer);
                }

                return columnFilterCombo;
            }
        }
        /// <summary>
        /// ColumnEditor is built from the driver rather than from a layer element, so it does not
        /// depend on Content being present when created.
        /// </summary>
        public ColumnEditor ColumnEditor
        {
            get
            {
                if (columnEditor == null)
                {
                    columnEditor = new ColumnEditor(_driver);
                }

                return columnEditor;
            }
        }

        public void Apply()
        {
            // Throws if Footer is null, because FindElementSafe is called on it directly.
            var applyBtn = Footer.FindElementSafe(By.Id("gridFilterLayerApply"));
            if (applyBtn != null)
            {
                // Scrolls the button into view before clicking it through an Actions sequence.
                applyBtn.ScrollIntoView();
                new Actions(_driver).Click(applyBtn).Perform();
            }
            
            // Waits for the layer to close whether or not the apply button was found.
            WaitForLayerClose();
        }

        public void Reset()
        {
            DoSafeFromStaling(() =>
            {
                Footer.FindElementSafe(By.Id("gridFilterLayerReset"))?.Click();
                WaitForLayerClose();
            });
        }

        /// <summary>
        /// Only clicks cancel and does not wait for the layer to close, unlike Apply and Reset.
        /// </summary>
        public void CloseLayer()
        {
            DoSafeFromStaling(() =>
            {
                Footer.FindElementSafe(By.Id("gridFilterLayerCancel"))?.Click();
            });
        }

        private void WaitForLayerClose()
        {
            // Each poll gives Content only 1 second, so the whole check ends within about 2
            // seconds and simply returns if the layer is still open.
            WaitUntil(() => Content(1) == null, TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Builds the id fragment used in the sorting and grouping selectors. For "Due Date": with
        /// a separator it gives "due_date_SPLITTER_", without one "duedate_SPLITTER_", and with
        /// isFirstLetterCapital it gives "Due_Date_SPLITTER_". The selectors add the CSS " i" flag,
        /// which makes the id match ignore case anyway.
        /// </summary>
        protected virtual string ConvertDisplayNameToColumnName(string columnName, bool isFirstLetterCapital = false)
        {
            columnName = columnName.Replace(" ", this.columnNameHasSeparator ? "_" : "");
            if (!isFirstLetterCapital)
            {
                columnName = columnName.ToLower();
            }

            return columnName + "_SPLITTER_";
        }

        /// <summary>
        /// Dispose clicks cancel instead of Apply, so wrapping the layer in a using block ends it
        /// through the cancel control.
        /// </summary>
        public void Dispose()
        {
            CloseLayer();
        }

        #region Multi Selection

        public GridViewFilterLayer ToggleMultiSelect()
        {
            DoSafeFromStaling(() =>
            {
                // Uses FindElement, which throws when the toggle button is missing; a null
                // MultiSelectButton also throws here.
                MultiSelectButton.FindElement(By.ClassName("dp-report-grid-viewer__toggle-button"))?.Click();
            });

            return this;
        }

        #endregion

        #region Sorting

        /// <summary>
        /// The result is computed before the finally block runs, so the layer is closed even when
        /// the lookup throws.
        /// </summary>
        public bool HasMultiSelectOption()
        {
            try
            {
                return MultiSelectButton != null && MultiSelectButton.Displayed;
            }
            finally
            {
                CloseLayer();
            }
        }

        /// <summary>
        /// Points at the placeholder sort combo ("#placeholderSort"), where a new sort column is
        /// chosen.
        /// </summary>
        public FilterLayerCombo EmptySortingCombo { get => GetSortingColumnCombo(); }
        public FilterLayerCombo GetSortingTypeCombo(string column)
        {
            // Matches any element whose id contains the converted name, case-insensitively. If
            // nothing matches, a null container is wrapped, and callers read that through
            // IsLoaded.
            var selector = $"[id*='{ConvertDisplayNameToColumnName(column)}' i]";
            var container = SortingTypeContainer.FindElementSafe(By.CssSelector(selector));
            return new FilterLayerCombo(container);
        }

        public GridViewFilterLayer AddSorting(string column, SortingOrder sorting, bool isEditing = false)
        {
            // When editing, uses the combo that already holds this column; otherwise uses the
            // empty placeholder combo.
            var columnCombo = isEditing ? GetSortingColumnCombo(column) : EmptySortingCombo;
            // Skips reselecting when the combo already shows the column or holds the literal "Yes
            // Or No Inline Field".
            if (columnCombo.Value != column && columnCombo.Value != "Yes Or No Inline Field")
            {
                columnCombo
                .ClickOnDropDownArrow()
                .SelectOption(column);
            }

            DoSortingOrderToColumn(column, sorting, columnCombo);

            return this;
        }

        /// <summary>
        /// Types partialColName into the empty combo and tabs out so the combo can resolve it. The
        /// sort direction is then set on the type combo found by the full columnName, so columnName
        /// must be the name the combo resolves to.
        /// </summary>
        public GridViewFilterLayer AddSortingBySearch(string partialColName, string columnName, SortingOrder sorting)
        {
            var sortColumnCombo = EmptySortingCombo;
            
            sortColumnCombo.Value = partialColName;

            Tabout();

            DoSortingOrderToColumn(columnName, sorting, sortColumnCombo);

            return this;
        }

        /// <summary>
        /// Changes the direction only when the type combo shows something different, which avoids
        /// reopening the dropdown needlessly. Any other SortingOrder, such as None, clears the
        /// column combo instead, which removes that sort.
        /// </summary>
        private void DoSortingOrderToColumn(string column, SortingOrder sorting, FilterLayerCombo sortColumnCombo)
        {
            var sortingCombo = GetSortingTypeCombo(column);
            switch (sorting)
            {
                case SortingOrder.Ascending:
                    if (sortingCombo.Value != ASCENDING)
                    {
                        sortingCombo
                        .ClickOnDropDownArrow()
                        .SelectOption(ASCENDING);
                    }
                    break;
                case SortingOrder.Descending:
                    if (sortingCombo.Value != DESCENDING)
                    {
                        sortingCombo
                        .ClickOnDropDownArrow()
                        .SelectOption(DESCENDING);
                    }
                    break;
                default:
                    sortColumnCombo.ClearValue();
                    break;
            }
        }

        /// <summary>
        /// With no column this returns the placeholder combo; otherwise it returns the combo whose
        /// id contains the converted column name.
        /// </summary>
        private FilterLayerCombo GetSortingColumnCombo(string column = null)
        {
            var selector = column != null ? $"[id*='{ConvertDisplayNameToColumnName(column)}' i]" : "#placeholderSort";
            var container = SortingColumnsContainer.FindElementSafe(By.CssSelector(selector));
            return new FilterLayerCombo(container);
        }

        /// <summary>
        /// Changes only the column and leaves the sort direction as the app sets it; the overload
        /// below also sets a direction for the new column.
        /// </summary>
        public GridViewFilterLayer ReplaceSorting(string fromColumn, string toColumn)
        {
            GetSortingColumnCombo(fromColumn)
                .ClickOnDropDownArrow()
                .SelectOption(toColumn);

            return this;
        }

        public GridViewFilterLayer ReplaceSorting(string fromColumn, string toColumn, SortingOrder sorting)
        {
            var sortColumnCombo = GetSortingColumnCombo(fromColumn);

            sortColumnCombo
                .ClickOnDropDownArrow()
                .SelectOption(toColumn);

            // The type combo is looked up by toColumn, because after the swap its id carries the
            // new column name.
            DoSortingOrderToColumn(toColumn, sorting, sortColumnCombo);
            
            return this;
        }

        public GridViewFilterLayer RemoveSorting(string fromColumn)
        {
            GetSortingColumnCombo(fromColumn)
                .ClearValue();

            return this;
        }

        /// <summary>
        /// Anything other than "ASC", including empty or null, maps to Descending; None is never
        /// returned.
        /// </summary>
        private SortingOrder GetSortingByString(string value)
        {
            if (value == ASCENDING)
            {
                return SortingOrder.Ascending;
            }

            return SortingOrder.Descending;
        }

        /// <summary>
        /// Outcomes: if the column has no sort combo, only None counts as a match. If both the
        /// column combo and its type combo load, the type value is compared. Asking for None on a
        /// sorted column is false, because GetSortingByString never yields None. A loaded column
        /// combo without a type combo also gives false.
        /// </summary>
        public bool CheckHasSortingOrder(string column, SortingOrder sorting)
        {
            bool hasExpectedSorting = false;
            DoSafeFromStaling(() =>
            {
                var colCombo = GetSortingColumnCombo(column);
                if (colCombo.IsLoaded)
                {
                    var sortTypeCombo = GetSortingTypeCombo(column);
                    if (sortTypeCombo.IsLoaded)
                    {
                        hasExpectedSorting = GetSortingByString(sortTypeCombo.Value) == sorting;
                    }
                }
                else
                {
                    // When there is no sorting for that column
                    if (sorting == SortingOrder.None)
                    {
                        hasExpectedSorting = true;
                    }
                }
            });

            return hasExpectedSorting;
        }

        public void AssertSortingComboSelectedValue(string column)
        {
            var colCombo = GetSortingColumnCombo(column);
            // Compares the combo text to the column name exactly and ordinally, so the case must
            // match.
            FrameworkUnitTestAssertion.Assert(colCombo.Value.Equals(column), $"Fail: Sorting combo selected value not matched, Expected: '{column}', Actual: '{colCombo.Value}'");
        }

        public bool HasAnySorting()
        {
            try
            {
                // The count must exceed one, so a container holding a single combo list is
                // reported as having no sorting.
                return SortingColumnsContainer.FindElementsSafe(By.ClassName("dp-report-grid-viewer__filterlayer-combo-list")).Count > 1;
            }
            finally
            {
                CloseLayer();
            }
        }

        public bool IsColumnSortable(string column, bool closeFilterLayer = true)
        {
            var emptySort = EmptySortingCombo;
            // Opens the placeholder dropdown to read its options.
            var isSortable = emptySort.ClickOnDropDownArrow().HasOption(column);
            // Clicks the arrow again to fold the dropdown before the layer may be closed.
            emptySort.DropDownArrow.ActionClick();

            if (closeFilterLayer) CloseLayer();
            
            return isSortable;
        }

        public bool HasSortingSectionDisplayed()
        {
            return SortingColumnsContainer != null && SortingColumnsContainer.Displayed;
        }

        #endregion

        #region Grouping

        public bool HasGroupingEnabled()
        {
            return GroupingContainer != null && GroupingContainer.Displayed;
        }

        /// <summary>
        /// Chooses from the placeholder group combo ("#placeholderGroup") through its dropdown;
        /// AddGroupingBySearch below types the name and tabs out instead.
        /// </summary>
        public GridViewFilterLayer AddGrouping(string column)
        {
            EmptyGroupingCombo.ClickOnDropDownArrow().SelectOption(column);
            return this;
        }

        public GridViewFilterLayer AddGroupingBySearch(string column)
        {
            EmptyGroupingCombo.Value = column;
            Tabout();

            return this;
        }

        public GridViewFilterLayer RemoveGrouping(string column)
        {
            var groupCombo = GetGroupingCombo(column);
            groupCombo.ClearValue();

            return this;
        }

        public GridViewFilterLayer ReplaceGrouping(string toReplace, string replaceWith)
        {
            var groupCombo = GetGroupingCombo(toReplace);
            groupCombo.ClickOnDropDownArrow().SelectOption(replaceWith);

            return this;
        }

        public bool HasGrouping(string column, bool closeFilterLayer = true)
        {
            var groupCombo = GetGroupingCombo(column);
            // IsLoaded is false when no element's id contains the converted column name, which is
            // how "not grouped" is detected.
            var hasGrouping = groupCombo.IsLoaded;
            if (closeFilterLayer) CloseLayer();

            return hasGrouping;
        }

        public FilterLayerCombo EmptyGroupingCombo { get => GetGroupingCombo(); }
        public FilterLayerCombo GetGroupingCombo(string column = null)
        {
            var selector = column != null ? $"[id*='{ConvertDisplayNameToColumnName(column)}' i]" : "#placeholderGroup";
            var container = GroupingContainer.FindElementSafe(By.CssSelector(selector));
            return new FilterLayerCombo(container);
        }

        public bool IsColumnGroupable(string column, bool closeFilterLayer = true)
        {
            var emptyGrouping = EmptyGroupingCombo;
            var isGroupable = emptyGrouping.ClickOnDropDownArrow().HasOption(column);
            emptyGrouping.DropDownArrow.ActionClick();

            if (closeFilterLayer) CloseLayer();

            return isGroupable;
        }

        #endregion

        #region Filtering

        /// <summary>
        /// When wait is null, WaitUntil's own default applies. The failure message reads
        /// SearchTextBox.Text again, so it shows the text at the moment of failure.
        /// </summary>
        public void AssertSearchText(string expectedSearchText, string errorMessage, TimeSpan? wait = null)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() => result = SearchTextBox.Text == expectedSearchText, wait);
                if (!result) throw new FrameworkAssertion($"Error: {errorMessage} Expected: {expectedSearchText} and Actual:{SearchTextBox.Text}");
            });
        }

        public void Search(string searchTerm, string column = null)
        {
            // Clears first so the new term replaces, rather than adds to, any existing text; Tab
            // then commits the entry before the column check.
            SearchTextBox.Clear();
            SearchTextBox.Text = searchTerm;

            SendKey(Keys.Tab);

            WaitUntil(() => SearchTextBox.Text == searchTerm);
            
            if (column != null)
            {
                // A fresh combo is built here instead of using the cached ColumnFilterCombo field,
                // so it wraps the filtering container as it is now.
                var columnFilterCombo = new FilterLayerCombo(FilteringContainer);

                WaitUntil(() =>
                {
                    // This step to check column match or not, because there are cases kendo replace the column value after search, eventhough we set it before search
                    // Moved after search after search because observed that kendo modify column after search on some cases  
                    if (columnFilterCombo.Value != column)
                    {
                        columnFilterCombo.ClickOnDropDownArrow().SelectOption(column);
                    }

                    bool hasOption = false;
                    DoSafeFromStaling(() =>
                    {
                        hasOption = columnFilterCombo.ClickOnDropDownArrow().HasOption(column);
                        columnFilterCombo.DropDownArrow.ActionClick();
                    });

                    // Success requires the combo to show the column and the opened dropdown to no
                    // longer list it. The loop stops after 5 seconds either way, and Apply runs
                    // regardless.
                    return columnFilterCombo.Value == column && !hasOption;
                }, TimeSpan.FromSeconds(5));
            }

            Apply();
        }

        /// <summary>
        /// Only the main search box is checked; any non-empty text within 2 seconds counts as a
        /// filter.
        /// </summary>
        public bool CheckAnyFilterPresent(bool closeFilterLayer = true)
        {
            // Wait if the search textbox gets updated for combo changes
            bool hasPresent = false;
            WaitUntil(() =>
            {
                hasPresent = SearchTextBox.Text != string.Empty;
                return hasPresent;
            }, TimeSpan.FromSeconds(2));
            if (closeFilterLayer) CloseLayer();

            return hasPresent;
        }

        public bool IsColumnFilterable(string column, bool closeFilterLayer = true)
        {
            var firstFilter = ColumnFilterCombo;
            var isFilterable = firstFilter.ClickOnDropDownArrow().HasOption(column);
            firstFilter.DropDownArrow.ActionClick();

            if (closeFilterLayer) CloseLayer();

            return isFilterable;
        }

        public bool HasColumnFiltering(string column, string searchedTerm, bool closeFilterLayer = true)
        {
            // The section is chosen once before polling. If none matches, the loop runs its full 2
            // seconds and returns false; otherwise its text and column are read again on each
            // poll.
            var filterToCheck = GetAllColumnFilterSections().FirstOrDefault(x => x.ColumnFilterCombo.Value == column);

            bool hasFiltering = false;
            WaitUntil(() =>
            {
                if (filterToCheck != null && filterToCheck.SearchTextBox.Text == searchedTerm &&
                filterToCheck.ColumnFilterCombo.Value == column)
                {
                    hasFiltering = true;
                }

                return hasFiltering;
            }, TimeSpan.FromSeconds(2));

            if (closeFilterLayer) CloseLayer();

            return hasFiltering;
        }

        public void ClearSearchBox()
        {
            SearchTextBox.Clear();
        }

        /// <summary>
        /// Clears only the main search box, not the per-column sections, before applying.
        /// </summary>
        public void RemoveFiltering()
        {
            ClearSearchBox();
            Apply();
        }

        /// <summary>
        /// Builds one ColumnFilterSection per filtering-content element, in page order, and returns
        /// a new array on every call.
        /// </summary>
        public ColumnFilterSection[] GetAllColumnFilterSections()
        {
            return Content().FindElementsSafe(By.ClassName("dp-report-grid-viewer__filterlayer-filtering-content"))
                            .Select(x => new ColumnFilterSection(x)).ToArray();
        }

        public void AssertColumnFilterSectionsCount(int expectedCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            int actualCount = 0;
            // actualCount keeps the last polled count so the failure message can report it.
            WaitUntil(() => result = (actualCount = GetAllColumnFilterSections().Count()) == expectedCount, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{expectedCount}' but getting '{actualCount}'.");
        }

        /// <summary>
        /// Null when there are no sections.
        /// </summary>
        public ColumnFilterSection LastFilterSection { get => GetAllColumnFilterSections().LastOrDefault(); }
        public ColumnFilterSection GetFilterSectionByColumnName(string columnName)
        {
            
            return GetAllColumnFilterSections().FirstOrDefault(x => x.ColumnFilterCombo.Value == columnName);
        }

        /// <summary>
        /// The original count is taken first so the end of the method can tell when the layer has
        /// grown by a section.
        /// </summary>
        public GridViewFilterLayer AddColumnFilter(string columnName, string searchTerm)
        {
            var originalSectionsList = GetAllColumnFilterSections();
            int originalCount = originalSectionsList.Count();

            // Use the filter for that column, else the first empty search filter
            var existingFilter = GetAllColumnFilterSections().FirstOrDefault(x => x.ColumnFilterCombo.Value == columnName);
            if (existingFilter == null)
            {
                // Falls back to the first section with empty text and selects the column in it, so
                // such a section has to exist when no section already holds the column.
                existingFilter = originalSectionsList.FirstOrDefault(x => x.SearchTextBox.Text == string.Empty);
                existingFilter.ColumnFilterCombo.SelectOption(columnName);
            }
            existingFilter.SearchTextBox.Clear();
            existingFilter.SearchTextBox.Text = searchTerm;

            WaitUntil(() => SearchTextBox.Text == searchTerm, TimeSpan.FromSeconds(2));
            
            // Tabs out on every poll until the layer shows more sections than at the start, for at
            // most 5 seconds.
            WaitUntil(() =>
            {
                existingFilter.SearchTextBox.TabOut();
                return GetAllColumnFilterSections().Count() > originalCount;
            }, TimeSpan.FromSeconds(5));

            return this;
        }

        public GridViewFilterLayer ReplaceColumnFilter(string columnName, string searchTerm)
        {
            // Asserts that a section for the column exists before changing its text; the new text
            // is not tabbed out here.
            var filter = GetAllColumnFilterSections().FirstOrDefault(x => x.ColumnFilterCombo.Value == columnName);
            FrameworkUnitTestAssertion.AssertNotNull(filter, $"Fail: No existing column filter with column name '{columnName}' is found");

            filter.SearchTextBox.Clear();
            filter.SearchTextBox.Text = searchTerm;
            WaitUntil(() => SearchTextBox.Text == searchTerm, TimeSpan.FromSeconds(2));
            return this;
        }

        public GridViewFilterLayer RemoveColumnFilter(string columnName)
        {
            // Clears the column of the first section showing columnName, so the section must
            // exist.
            var filter = GetAllColumnFilterSections().FirstOrDefault(x => x.ColumnFilterCombo.Value == columnName);
            filter.ColumnFilterCombo.ClearValue();
            return this;
        }


        #endregion

        #region Columns

        /// <summary>
        /// Move, resize and delete are applied straight away, which closes the layer; AddColumn and
        /// ClickOnEditColumn leave it open.
        /// </summary>
        public void MoveColumnLeft(string column, int times = 1)
        {
            this.ColumnEditor.MoveColumnLeft(column, times);
            Apply();
        }

        public void MoveColumnRight(string column, int times = 1)
        {
            this.ColumnEditor.MoveColumnRight(column, times);

            Apply();
        }

        public void ResizeColumn(string column, int sizeInPx)
        {
            this.ColumnEditor.ResizeColumn(column, sizeInPx);
            Apply();
        }

        public GridViewFilterLayer AssertColumnCurrentSetSize(string column, double sizeInPx, bool autoClose = false)
        {
            this.ColumnEditor.AssertColumnCurrentSetSize(column, sizeInPx);
            if (autoClose)
            {
                CloseLayer();
            }

            return this;
        }

        public void AddColumn(string column)
        {
            this.ColumnEditor
                    .ClickOnAddColumn()
                    .ToggleColumnSelection(column)
                    .Add();
        }

        /// <summary>
        /// The grouping and sorting checks use the layer combos with their default close, and other
        /// actions ask ColumnEditor and then close, so the layer ends up closed on every path.
        /// </summary>
        public bool HasColumnActionIconPresent(string column, GridViewAction gridViewAction)
        {
            bool hasIcon = false;

            if (gridViewAction == GridViewAction.grouping)
            {
                hasIcon = IsColumnGroupable(column);
            }
            else if (gridViewAction == GridViewAction.sorting)
            {
                hasIcon = IsColumnSortable(column);
            }
            else
            {
                hasIcon = this.ColumnEditor.HasColumnActionIconPresent(column, gridViewAction);
                CloseLayer();
            }

            return hasIcon;
        }

        public void ClickOnEditColumn(string column)
        {
            this.ColumnEditor.EditColumn(column);
        }

        public void ClickOnDeleteColumn(string column)
        {
            this.ColumnEditor.RemoveColumn(column);

            Apply();
        }

        public bool IsColumnEditable(string column)
        {
            return this.ColumnEditor.ColumnHasEditIcon(column);
        }

        public bool HasAddColumnLink(int timeout = 10)
        {
            bool result = false;
            // The assignment inside the lambda keeps the last polled answer as the result.
            WaitUntil(() => result = this.ColumnEditor.HasAddColumnLink(), TimeSpan.FromSeconds(timeout));

            return result;
        }

        #endregion

        #region RunTimeFilter

        /// <summary>
        /// Waits up to 5 seconds and then queries again, so it can still return null if the
        /// container disappears in between.
        /// </summary>
        private IWebElement GetRuntimeFilterContainer()
        {
            WaitUntil(() => RuntimeFilterContainer != null, TimeSpan.FromSeconds(5));
            return RuntimeFilterContainer;
        }

        public void ResetRunTimeFilters()
        {
            // Uses the first "dp-link" in the container as the reset link.
            var resetLink = GetRuntimeFilterContainer().FindElementSafe(By.ClassName("dp-link"));

            FrameworkUnitTestAssertion.Assert(resetLink != null, "Runtime filter reset link not found");

            resetLink.Click();
            WaitForLayerClose();
        }

        public void ClearRunTimeFilters()
        {
            // Of all "dp-link" elements, picks the one whose text is exactly "Clear".
            var clearLink = (GetRuntimeFilterContainer() as ISearchContext).FindElements(By.ClassName("dp-link"))
                .FirstOrDefault(s => s.Text.Equals("Clear"));

            FrameworkUnitTestAssertion.AssertNotNull(clearLink, "Runtime filter clear link not found");
            clearLink.Click();

            WaitForLayerClose();
        }

        /// <summary>
        /// Each access builds a new BasePropertyGrid scoped to the runtime filter container.
        /// </summary>
        public BasePropertyGrid PropertyGrid => new BasePropertyGrid(_driver, GetRuntimeFilterContainer());
        /// <summary>
        /// Dispatches on TEditor, and any type other than the three handled does nothing. Digits: a
        /// decimal goes to ValueAsDecimal, and anything else goes through Convert.ToInt32, which
        /// rounds half to even, so 12.5 (double) becomes 12 and 13.5 becomes 14. Dates are parsed
        /// by Convert.ToDateTime using the current culture for strings, and booleans by
        /// Convert.ToBoolean.
        /// </summary>
        public GridViewFilterLayer SetRuntimeFilter<TEditor>(string filterName, object value)
        {
            var type = typeof(TEditor);
            if (type == typeof(DigitsEditor))
            {
                var editor = PropertyGrid.GetEditorByDataLabel<DigitsEditor>(filterName);
                editor.Clear();
                if (value is decimal)
                {
                    editor.ValueAsDecimal = Convert.ToDecimal(value);
                }
                else
                {
                    editor.ValueAsInt = Convert.ToInt32(value);
                }
            }
            else if (type == typeof(DateAndTimeEditor))
            {
                var editor = PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>(filterName);
                editor.SelectDateTimeFromCalendar(Convert.ToDateTime(value), true);
            }
            else if (type == typeof(BoolEditor))
            {
                var editor = PropertyGrid.GetEditorByDataLabel<BoolEditor>(filterName);
                editor.Value = Convert.ToBoolean(value);
            }

            return this;
        }

        #endregion

        public GridViewFilterLayer AssertRowsCount(int count)
        {
            // The count is read from the layer content, and the text must be exactly "Rows: " plus
            // the number, for example "Rows: 25" for 25.
            var rowCount = Content().FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-row-count"));
            FrameworkUnitTestAssertion.Assert(rowCount != null && rowCount.Displayed, "Fail: Count element not displyed");
            FrameworkUnitTestAssertion.Assert(rowCount.Text.Equals($"Rows: {count}"), "Fail: Row count is not matched");

            return this;
        }
    }
}
