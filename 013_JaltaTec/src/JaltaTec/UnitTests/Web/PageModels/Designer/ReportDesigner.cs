/*
 * Models the report designer dialog as a page object for browser tests: each region wraps one
 * designer panel (header quick-add views, grid filter action, auto preview, row limit, preview
 * buttons, data sources, filters, data fields, views) and the preview area for each view type.
 * Element lookups are properties that search again on every read, so they always reflect the
 * current page, and most checks poll a condition with WaitUntil and return or assert the value
 * seen on the last poll. Add and remove actions share one sequence: open the panel's add link or
 * hover an item, act through QuickAdd or a confirm dialog, then wait for the spinner to clear.
 * View-specific helper models are built lazily and cached in the private fields, and the grid
 * model is rebuilt when its element goes stale.
 */
using System;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.Designers;

namespace JaltaTec.UnitTests.Web.PageModels.Designer
{
    public class ReportDesigner : BaseDesignerPage
    {
        /// <summary>
        /// Cached helper models for each kind of preview; each stays null until its property is
        /// first read, and later reads reuse the same instance.
        /// </summary>
        private CellsTableLayout CellsTableLayout = null;
        private Report.Common.CommonMatrixView commonMatrixView = null;
        private CommonMergeEditor mergeEditor = null;
        /// <summary>
        /// Element the cached gridView was built against; the GridView property checks it for
        /// staleness to decide when to rebuild.
        /// </summary>
        private IWebElement gridview = null;
        private Report.Views.GridView gridView = null;
        private Report.Views.HierarchicalView hierarchicalView = null;
        private Report.Common.CommonColumnsView commonColumnsView = null;
        private CommonAreaChart commonAreaChart = null;
        private CommonPiesChart commonPieChart = null;
        private CommonBarsChart commonBarsChart = null;
        private CommonColumnsChart commonColumnsChart = null;

        /// <summary>
        /// Set only by the constructor that opens a report by id; the driver-only constructor
        /// leaves it null, so EntityId is null for designers opened that way.
        /// </summary>
        private readonly string reportId;
        public override string EntityId { get => this.reportId; }

        /// <summary>
        /// Navigates to the report in edit mode by building the query string from folderId and
        /// reportId, then waits for the page to reload before locating the dialog whose id starts
        /// with "ReportDesigner"; the lookup must come after the reload wait or it could bind to an
        /// element that is replaced.
        /// </summary>
        public ReportDesigner(RemoteWebDriver driver, string folderId, string reportId) : base(driver, $"?FolderId={folderId}&pageName=List&reportId={reportId}&action=edit", true, "admin@company.example", "<password>")
        {
            DesignerTestHelper.SkipDesignerLock(driver, 0);
            DesignerTestHelper.WaitReloading(driver);
            rootElement = this.GetDesignerDialog(By.CssSelector("[id^='ReportDesigner']"));
            this.reportId = reportId;
        }

        /// <summary>
        /// Attaches to a designer that is already open in the driver, using the same reload wait
        /// and dialog lookup as the other constructor, but does not navigate and does not record a
        /// report id.
        /// </summary>
        public ReportDesigner(RemoteWebDriver driver) : base(driver)
        {
            DesignerTestHelper.SkipDesignerLock(driver, 1);
            DesignerTestHelper.WaitReloading(driver);
            rootElement = this.GetDesignerDialog(By.CssSelector("[id^='ReportDesigner']"));
        }
        #region Designer Header
        IWebElement DesignerContent => rootElement.FindElementSafe(By.CssSelector("[data-xname='designer-content']"));

        IWebElement DesignerPreview => rootElement.FindElementSafe(By.CssSelector("[data-xname='designer-preview']"));

        public void ShowReportSetting() => rootElement.FindElementSafe(By.CssSelector(".rd_head tr")).Click();

        IWebElement[] AllViewsFromDesignerQuickAdd => rootElement.FindElementsSafe(By.CssSelector(".rd_view .rd_item")).ToArray();

        /// <summary>
        /// Matches on the exact visible text and returns the first hit, or null when no quick-add
        /// view has that text; callers that click the result need the view to be present.
        /// </summary>
        IWebElement GetViewFromDesignerQuickAdd(string view) => AllViewsFromDesignerQuickAdd.FirstOrDefault(i => i.Text.Equals(view));

        /// <summary>
        /// Polls until the quick-add views equal the expected list in the same order;
        /// ["Grid","Matrix"] does not match a page showing Matrix before Grid. The message reports
        /// the list read on the last poll.
        /// </summary>
        public void AssertViewUnderDesignerQuickAdd(string[] views, string failMessage, int timeout = 10)
        {
            string[] actualViews = null;
            bool result = false;

            WaitUntil(() =>
            {
                actualViews = AllViewsFromDesignerQuickAdd.Select(i => i.Text).ToArray();

                return result = actualViews.SequenceEqual(views);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected: {string.Join(",", views)}, but getting: {string.Join(",", actualViews)}");
        }

        public bool HasViewUnderDesignerQuickAdd(string view, int timeout = 10)
        {
            bool result = false;
            // The element is looked up twice, once for the null check and once for Displayed, so
            // both reads see the page as it is at that moment.
            WaitUntil(() => result = GetViewFromDesignerQuickAdd(view) is not null && GetViewFromDesignerQuickAdd(view).Displayed, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public void SelectViewFromDesignerQuickAdd(string view) => GetViewFromDesignerQuickAdd(view).Click();

        public bool IsViewSelectedUnderDesignerQuickAdd(string view, int timeout = 10)
        {
            bool result = false;
            // Selection is read from the DesignerQuickAddLinkSelected class rather than from any
            // checked state.
            WaitUntil(() => result = GetViewFromDesignerQuickAdd(view).HasClass("DesignerQuickAddLinkSelected"), TimeSpan.FromSeconds(timeout));

            return result;
        }

        #endregion
        #region Filter Action For Grid View
        IWebElement FilterAction => rootElement.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction"));

        IWebElement FilterActionButton => FilterAction.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction-button"));

        /// <summary>
        /// The button is found inside the filter action container; the result is false when the
        /// button is absent or stays disabled for the whole timeout.
        /// </summary>
        public bool IsFilterActionEnabled(int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = FilterActionButton is not null && FilterActionButton.Enabled, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public bool HasFilterAction(int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = FilterActionButton is not null && FilterActionButton.Displayed, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public void ClickOnFilterAction() => this.FilterActionButton.Click();

        IWebElement FilterActionCount => FilterAction.FindElementSafe(By.ClassName("dp-report-grid-viewer__filteraction-count"));

        public bool IsFilterCountDisplayed(int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = FilterActionCount is not null && FilterActionCount.Displayed, TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Parses the count badge text as an integer on each poll and passes once it equals count;
        /// this poll uses WaitUntil's default timeout, not a caller-supplied one.
        /// </summary>
        public void AssertFilterActionCount(int count, string failMessage)
        {
            int actualCount = 0;
            bool result = false;
            WaitUntil(() =>
            {
                actualCount = Convert.ToInt32(FilterActionCount.Text);
                return result = actualCount == count;
            });

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected counts as: {count}, but getting: {actualCount}");
        }
        #endregion
        #region Auto Preview
        /// <summary>
        /// Checks once with no waiting; the message must be present and its text must equal the
        /// sentence exactly, so any wording change makes this return false.
        /// </summary>
        public bool IsAutoPreviewWarningMessageDisplayed()
        {

            IWebElement message = DesignerContent.FindElementSafe(By.ClassName("hide-preview-msg"));
            string expectedMessage = "'Auto Preview' set to false, please click Refresh Preview button to generate the preview.";

            return message is not null && message.Text == expectedMessage;

        }

        IWebElement AutoPreview => rootElement.FindElementSafe(By.Id("autoPreviewRefresh"));

        /// <summary>
        /// Setting clicks the checkbox only when its current state differs, so assigning the value
        /// it already has leaves the page unchanged.
        /// </summary>
        public bool AutoPreviewValue { get => AutoPreview.Selected; set { if (AutoPreview.Selected != value) AutoPreview.Click(); } }
        #endregion
        #region Limit Row in Preview 
        IWebElement LimitRowsSpanElement => rootElement.FindElementSafe(By.XPath("//span[text()='Limit Rows in Preview']"));

        /// <summary>
        /// Both the checkbox and the number input are located as siblings of the "Limit Rows in
        /// Preview" label span.
        /// </summary>
        IWebElement LimitRowsCheckBoxElement => LimitRowsSpanElement.FindSibling("input[type = checkbox]");

        /// <summary>
        /// Same toggle rule as AutoPreviewValue: a click happens only when the checkbox state
        /// differs from the value assigned.
        /// </summary>
        public bool LimitRowsCheckBoxValue { get => LimitRowsCheckBoxElement.Selected; set { if (LimitRowsCheckBoxElement.Selected != value) LimitRowsCheckBoxElement.Click(); } }

        IWebElement LimitRowsInputElement => LimitRowsSpanElement.FindSibling("input[type = number]");

        /// <summary>
        /// Reading parses the input's value attribute as an integer. Writing selects all existing
        /// text, deletes it, types the new number and then presses Tab to move focus out of the
        /// input; without the clear, typing 50 into a field holding 100 would give 10050.
        /// </summary>
        public int LimitRowsInputValue
        {
            get => Convert.ToInt32(LimitRowsInputElement.GetAttribute("value"));
            set
            {
                LimitRowsInputElement.SendKeys(Keys.Control + "a");
                LimitRowsInputElement.SendKeys(Keys.Delete);
                LimitRowsInputElement.SendKeys(Convert.ToString(value));
                LimitRowsInputElement.SendKeys(Keys.Tab);
            }
        }
        #endregion
        #region View SQL & Refresh Preview buttons
        /// <summary>
        /// Every a.Button inside the dialog; the preview buttons below are picked from this list by
        /// their exact visible text.
        /// </summary>
        IWebElement[] GetAllButtons => rootElement.FindElementsSafe(By.CssSelector("a.Button")).ToArray();

        IWebElement ViewSQLButton => GetAllButtons.FirstOrDefault(i => i.Text == "VIEW SQL");

        public bool IsViewSQLButtonEnabled(int timeout = 10)
        {
            bool result = false;
            // Enabled means the VIEW SQL link does not carry the ButtonDisabled class.
            WaitUntil(() => result = !ViewSQLButton.HasClass("ButtonDisabled"), TimeSpan.FromSeconds(timeout));

            return result;
        }

        public void ViewSQL() => this.ViewSQLButton.Click();

        /// <summary>
        /// Matches the exact text "REFRESH PREVIEW"; if no button has that text, FirstOrDefault
        /// returns null and the click fails.
        /// </summary>
        public void RefreshPreview() => GetAllButtons.FirstOrDefault(i => i.Text == "REFRESH PREVIEW").Click();
        #endregion
        #region Data Source
        /// <summary>
        /// Looked up through the driver, not through rootElement, so it finds the quick-add panel
        /// anywhere on the page.
        /// </summary>
        IWebElement QuickAddPanel => WaitableDriver.GetElementByCssSelector(".DesignerQuickAddPanel");

        public void SelectFromQuickAddPanel(string name) => new TreeView(_driver, QuickAddPanel).Click(name);

        /// <summary>
        /// Waits for the tree to finish loading, then clicks the node directly if it is already
        /// visible; otherwise clears the search box, types the name, submits and clicks the node in
        /// the filtered tree. For example, a field hidden in a collapsed branch is reached through
        /// the search path.
        /// </summary>
        private void QuickAdd(string name)
        {
            SearchBox search = new SearchBox(_driver, QuickAddPanel);
            TreeView treeView = new TreeView(_driver, QuickAddPanel);
            treeView.WaitForTreeLoading();

            if (treeView.IsNodeVisible(name, true, 1, false))
            {
                treeView.Click(name);
            }
            else
            {
                search.Remove();
                search.Text = name;
                search.Submit();
                treeView.Click(name);
            }
        }

        IWebElement DataSource => rootElement.FindElementSafe(By.CssSelector("[data-xname='DesignerDataSources']"));

        /// <summary>
        /// Opens the data source panel's add link, picks the source through QuickAdd and waits for
        /// the spinner so later reads see the updated list.
        /// </summary>
        public void AddDataSource(string name)
        {
            IWebElement add = DataSource.FindElementSafe(By.CssSelector("a.rd_f"));
            add.Click();
            QuickAdd(name);
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Only displayed items count; hidden rd_item elements in the panel are left out of the
        /// count and of name lookups.
        /// </summary>
        IWebElement[] AllAddedDataSource => DataSource.FindElementsSafe(By.ClassName("rd_item")).Where(i => i.Displayed).ToArray();

        public int AddedDataSourceCount => AllAddedDataSource.Count();

        IWebElement GetAddedDataSource(string source) => AllAddedDataSource.FirstOrDefault(i => i.Text == source);

        public bool IsDataSourceAdded(string source, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = this.GetAddedDataSource(source) is not null, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public void SelectDataSource(string source) => GetAddedDataSource(source).Click();

        public bool IsDataSourceSelected(string source, int timeout = 10)
        {
            bool result = false;
            // Selection is shown by the rd_selected class; the source must already be listed,
            // since a missing one gives null here.
            WaitUntil(() => result = this.GetAddedDataSource(source).HasClass("rd_selected"), TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Hovers the listed item and clicks its i element, looking the item up again for each step
        /// inside DoSafeFromStaling. The Warning dialog's message only has to contain the source
        /// name, unlike filters, fields and views, which check the full sentence before clicking
        /// Yes.
        /// </summary>
        public void RemoveDataSource(string source)
        {
            DoSafeFromStaling(() =>
            {
                GetAddedDataSource(source).Hover();
                GetAddedDataSource(source).FindElementSafe(By.TagName("i")).Click();
            });

            ConfirmDialog confirmDialog = new ConfirmDialog(this, "Warning");
            FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Contains(source), $"Fail: Correct warning message is not displayed when removing a data source, expected message contains '{source}' but Getting: '{confirmDialog.GetMessage()}'");
            confirmDialog.ClickYes();
            WaitUntilSpinnerGone();
        }

        #endregion
        #region Filters
        IWebElement Filters => rootElement.FindElementSafe(By.CssSelector("[data-xname='DesignerFilters']"));

        /// <summary>
        /// The add link click and the QuickAdd selection are wrapped together in DoSafeFromStaling,
        /// and the spinner wait runs after the whole block.
        /// </summary>
        public void AddFilter(string filter)
        {
            DoSafeFromStaling(() =>
            {
                IWebElement add = Filters.FindElementSafe(By.CssSelector("a.rd_f"));
                add.Click();
                QuickAdd(filter);
            });

            WaitUntilSpinnerGone();
        }

        IWebElement[] AllAddedFilters => Filters.FindElementsSafe(By.ClassName("rd_item")).Where(i => i.Displayed).ToArray();

        public int AddedFiltersCount => AllAddedFilters.Count();

        IWebElement GetAddedFilter(string filter) => AllAddedFilters.FirstOrDefault(i => i.Text == filter);

        /// <summary>
        /// Order-sensitive comparison of displayed filter texts against filters, repeated until it
        /// matches or the timeout ends.
        /// </summary>
        public void AssertAddedFilters(string[] filters, string failMessage, int timeout = 10)
        {
            string[] actualFilters = null;
            bool result = false;

            WaitUntil(() =>
            {
                actualFilters = AllAddedFilters.Select(i => i.Text).ToArray();

                return result = actualFilters.SequenceEqual(filters);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected: {string.Join(",", filters)}, but getting: {string.Join(",", actualFilters)}");
        }

        public void SelectFilter(string filter) => GetAddedFilter(filter).Click();

        public bool IsFilterSelected(string filter, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = GetAddedFilter(filter).HasClass("rd_selected"), TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Same hover, icon click and confirm sequence as data sources, but the dialog text must
        /// equal the full expected sentence, for example Do you want to drop "Region" filter? for a
        /// filter named Region.
        /// </summary>
        public void RemoveFilter(string filter)
        {
            DoSafeFromStaling(() =>
            {
                GetAddedFilter(filter).Hover();
                GetAddedFilter(filter).FindElementSafe(By.TagName("i")).Click();
            });

            var confirmDialog = new ConfirmDialog(this, "Warning");
            string expectedMessage = $"Do you want to drop \"{filter}\" filter?";
            FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage() == expectedMessage, $"Fail: Correct warning message is not displayed when removing a filter, expected: '{expectedMessage}' but Getting: '{confirmDialog.GetMessage()}'");
            confirmDialog.ClickYes();
            WaitUntilSpinnerGone();
        }

        #endregion
        #region DataField
        IWebElement DataFields => rootElement.FindElementSafe(By.CssSelector("[data-xname='DesignerColumns']"));

        public void OpenDataFieldQuickAddPanel()
        {
            IWebElement add = DataFields.FindElementSafe(By.CssSelector("a.rd_f"));
            add.Click();
        }

        /// <summary>
        /// Asks the quick-add tree whether the node is visible, with the numeric argument set to 5
        /// rather than the 1 that QuickAdd uses.
        /// </summary>
        public bool IsDataFieldPresentUnderQuickAdd(string view) => new TreeView(_driver, QuickAddPanel).IsNodeVisible(view, true, 5, false);

        /// <summary>
        /// Opens the quick-add panel once, picks every name in order through QuickAdd, then clicks
        /// the panel's editor-buttons element; AddDataFields("Name", "Age") adds both before that
        /// single click. The spinner wait follows the whole block.
        /// </summary>
        public void AddDataFields(params string[] columnNames)
        {
            DoSafeFromStaling(() =>
            {
                OpenDataFieldQuickAddPanel();

                Array.ForEach(columnNames, s => QuickAdd(s));

                QuickAddPanel.FindElementSafe(By.ClassName("editor-buttons")).Click();
            });

            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Adds one column through QuickAdd, finding the add link through WaitableDriver inside the
        /// data fields panel instead of FindElementSafe; unlike AddDataFields, no editor-buttons
        /// click follows.
        /// </summary>
        public void AddCalculatedColumn(string columnNames)
        {
            DoSafeFromStaling(() =>
            {
                WaitableDriver.GetElementByCssSelector(DataFields, "a.rd_f").Click();
                QuickAdd(columnNames);
            });

            WaitUntilSpinnerGone();
        }

        IWebElement[] AllAddedDataFields => DataFields.FindElementsSafe(By.ClassName("rd_item")).Where(i => i.Displayed).ToArray();

        public int AddedDataFieldsCount => AllAddedDataFields.Count();

        IWebElement GetAddedDataField(string field) => AllAddedDataFields.FirstOrDefault(i => i.Text == field);

        /// <summary>
        /// Wraps the polling comparison in DoSafeFromStaling, then asserts with the list read on
        /// the last poll; order must match exactly.
        /// </summary>
        public void AssertAddedDataFields(string[] fields, string failMessage, int timeout = 10)
        {
            string[] actualFields = null;
            bool result = false;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    actualFields = AllAddedDataFields.Select(i => i.Text).ToArray();

                    return result = actualFields.SequenceEqual(fields);
                }, TimeSpan.FromSeconds(timeout));
            });

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected: {string.Join(",", fields)}, but getting: {string.Join(",", actualFields)}");
        }

        public void SelectDataField(string field) => GetAddedDataField(field).Click();

        public bool IsDataFieldSelected(string field, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = GetAddedDataField(field).HasClass("rd_selected"), TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Finds the field by its data-fieldname attribute, not by visible text; when no such field
        /// exists nothing is clicked, but the method still builds the confirm dialog and asserts
        /// the message Do you want to delete "name" field?
        /// </summary>
        public void RemoveDataField(string name)
        {
            DoSafeFromStaling(() =>
            {
                IWebElement field = DataFields.FindElementSafe(By.CssSelector($"[data-fieldname='{name}']"));
                if (field is not null)
                {
                    field.Hover();
                    field.FindElementSafe(By.TagName("i")).Click();
                }
            });

            var confirmDialog = new ConfirmDialog(this, "Warning");
            string expectedMessage = $"Do you want to delete \"{name}\" field?";
            FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage() == expectedMessage, $"Fail: Correct warning message is not displayed when removing a data field, expected: '{expectedMessage}' but Getting: '{confirmDialog.GetMessage()}'");
            confirmDialog.ClickYes();
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Checks once without waiting: true only when the field has an invalid-field child whose
        /// computed border-color is exactly rgb(230, 0, 0); a missing child gives false.
        /// </summary>
        public bool IsDataFieldInvalid(string dataField)
        {
            bool result = false;
            IWebElement invalidField = GetAddedDataField(dataField).FindElementSafe(By.ClassName("invalid-field"));
            if (invalidField is not null) { result = invalidField.GetCssValue("border-color") == "rgb(230, 0, 0)"; }

            return result;
        }

        public bool IsRequiredFieldValidationMessageDisplayed()
        {
            // The null-conditional read makes an absent info element give null, so the comparison
            // returns false instead of failing.
            string message = DataFields.FindElementSafe(By.ClassName("field-info-text"))?.Text;
            string expectedMessage = "The following fields are required for this report. To add these fields, add column to report, select the column and change the field title to match required fields";

            return message == expectedMessage;
        }

        /// <summary>
        /// Polls HasRequiredFields with WaitUntil's default timeout; on failure the message lists
        /// the required fields read again at that moment.
        /// </summary>
        public void AssertRequiredFields(string[] expectedFields, string failMessage = null)
        {
            bool result = false;
            WaitUntil(() => result = HasRequiredFields(expectedFields));

            FrameworkUnitTestAssertion.Assert(result, $"Fail:{failMessage} Not getting expected fields as required, expected {string.Join(",", expectedFields)} but getting {string.Join(",", GetRequiredFields().Select(f => f.Text))}");
        }
        #endregion
        #region Views

        IWebElement Views => rootElement.FindElementSafe(By.CssSelector("[data-xname='DesignerViews']"));

        public void OpenViewQuickAddPanel()
        {
            IWebElement add = Views.FindElementSafe(By.CssSelector("a.rd_f"));
            add.Click();
        }

        public bool IsViewPresentUnderQuickAdd(string view) => new TreeView(_driver, QuickAddPanel).IsNodeVisible(view, true, 5, false);

        /// <summary>
        /// Waits for the spinner after opening the panel and again after the selection, so QuickAdd
        /// runs only once the panel has finished updating.
        /// </summary>
        public void AddView(string view)
        {
            DoSafeFromStaling(() =>
            {
                OpenViewQuickAddPanel();
                WaitUntilSpinnerGone();
                QuickAdd(view);
            });
            WaitUntilSpinnerGone();
        }

        IWebElement[] AllAddedViews => Views.FindElementsSafe(By.ClassName("rd_item")).Where(i => i.Displayed).ToArray();

        public int AddedViewsCount => AllAddedViews.Count();

        IWebElement GetAddedView(string view) => AllAddedViews.FirstOrDefault(i => i.Text == view);

        /// <summary>
        /// The assertion sits inside the DoSafeFromStaling block here, unlike the other list
        /// assertions, which assert after it.
        /// </summary>
        public void AssertAddedViews(string[] views, string failMessage, int timeout = 10)
        {
            DoSafeFromStaling(() =>
            {
                string[] actualViews = null;
                bool result = false;

                WaitUntil(() =>
                {
                    actualViews = AllAddedViews.Select(i => i.Text).ToArray();

                    return result = actualViews.SequenceEqual(views);
                }, TimeSpan.FromSeconds(timeout));

                FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected: {string.Join(",", views)}, but getting: {string.Join(",", actualViews)}");
            });
        }

        public void SelectView(string view) => GetAddedView(view).Click();

        public bool IsViewSelected(string view, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = GetAddedView(view).HasClass("rd_selected"), TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Same removal sequence as filters, with the expected text Do you want to delete "view"
        /// view?
        /// </summary>
        public void RemoveView(string view)
        {
            DoSafeFromStaling(() =>
            {
                GetAddedView(view).Hover();
                GetAddedView(view).FindElementSafe(By.TagName("i")).Click();
            });

            var confirmDialog = new ConfirmDialog(this, "Warning");
            string expectedMessage = $"Do you want to delete \"{view}\" view?";
            FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage() == expectedMessage, $"Fail: Correct warning message is not displayed when removing a view, expected: '{expectedMessage}' but Getting: '{confirmDialog.GetMessage()}'");
            confirmDialog.ClickYes();
            WaitUntilSpinnerGone();
        }
        #endregion
        #region Cells View
        /// <summary>
        /// Built on first read against DesignerContent and reused afterwards.
        /// </summary>
        public CellsTableLayout CellsLayout
        {
            get
            {
                if (CellsTableLayout is null)
                    CellsTableLayout = new CellsTableLayout(this, this.DesignerContent);
                return CellsTableLayout;
            }
        }

        IWebElement CellsViewPreviewContainer => DesignerPreview.FindElementSafe(By.ClassName("cellViewTable"));

        /// <summary>
        /// Null when the cells preview container is absent, which the assertion below treats as not
        /// yet rendered.
        /// </summary>
        IWebElement[] AllRowsOfCellsViewPreview => CellsViewPreviewContainer?.FindElementsSafe(By.ClassName("cellViewColumnItem")).ToArray();

        /// <summary>
        /// Polls until each preview row's text, scrolled into view first and with line breaks
        /// replaced by a space, equals rowsText in order; a row showing "Total" and "42" on two
        /// lines compares as "Total 42".
        /// </summary>
        public void AssertRowsDataInCellsViewPreview(params string[] rowsText)
        {
            DoSafeFromStaling(() =>
            {
                string[] allRows = null;
                bool isPresent = false;
                WaitUntil(() => isPresent = (allRows = AllRowsOfCellsViewPreview?.Select(s => s.ScrollTo().Text.Replace("\r\n", " ")).ToArray()) is not null && allRows.SequenceEqual(rowsText));

                FrameworkUnitTestAssertion.Assert(isPresent, $"Added text or data in layout based view does not displayed in its preview, expected data on preview as '{String.Join(", ", rowsText)}', but getting '{String.Join(", ", allRows)}'");
            });
        }

        /// <summary>
        /// Scans every cells preview row, waiting for each row's img element to appear and show,
        /// and stops at the first whose source does not match imageSRC. It returns true only when
        /// every row's image matches; with no rows it returns false.
        /// </summary>
        public bool AddedImageIsDisplayedUnderCellsPreview(string imageSRC)
        {
            bool result = false;
            IWebElement imageElement = null;
            foreach (IWebElement row in AllRowsOfCellsViewPreview)
            {
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() => (imageElement = row.FindElementSafe(By.TagName("img"))) is not null && imageElement.Displayed);
                });

                result = imageElement.HasSource(imageSRC, true);
                if (!result) { break; }
            }
            return result;
        }
        #endregion

        #region Matrix View
        IWebElement MatrixDimensionHolder => DesignerContent.FindElementSafe(By.ClassName("matix-dimensions-holder"));

        public bool IsMatrixDimensionHolderDisplayed()
        {
            bool result = false;
            WaitUntil(() => result = MatrixDimensionHolder is not null && MatrixDimensionHolder.Displayed);
            return result;
        }

        /// <summary>
        /// Clicks the add-column control for Column and the add-row control for any other value.
        /// </summary>
        public void AddDimension(RowOrColumn rowOrColumn)
        {
            if (rowOrColumn == RowOrColumn.Column)
                MatrixDimensionHolder.FindElementSafe(By.ClassName("mtx_add_column")).Click();
            else
                MatrixDimensionHolder.FindElementSafe(By.ClassName("mtx_add_row")).Click();
        }

        /// <summary>
        /// Returns the dimension items under #mtx_Columns for Column and under #mtx_Rows otherwise.
        /// </summary>
        IWebElement[] GetAllDimensions(RowOrColumn rowOrColumn)
        {
            if (rowOrColumn == RowOrColumn.Column)
                return MatrixDimensionHolder.FindElementsSafe(By.CssSelector("#mtx_Columns .mtx_dim")).ToArray();
            else
                return MatrixDimensionHolder.FindElementsSafe(By.CssSelector("#mtx_Rows .mtx_dim")).ToArray();
        }

        public int TotalDimensionsCount(RowOrColumn rowOrColumn) => GetAllDimensions(rowOrColumn).Count();

        /// <summary>
        /// Uses Contains, not equality, so a search for "Sales" also matches "Total Sales"; the
        /// first match in page order wins.
        /// </summary>
        IWebElement GetDimension(RowOrColumn rowOrColumn, string dimensionText) => GetAllDimensions(rowOrColumn).FirstOrDefault(i => i.Text.Contains(dimensionText));

        /// <summary>
        /// Compares the text of each dimension's span, not the whole item text, against
        /// dimensionText in order.
        /// </summary>
        public void AssertAddedDimensions(RowOrColumn rowOrColumn, string[] dimensionText, string failMessage, int timeout = 10)
        {
            string[] actualDimensions = null;
            bool result = false;

            WaitUntil(() =>
            {
                actualDimensions = GetAllDimensions(rowOrColumn).Select(i => i.FindElementSafe(By.TagName("span")).Text).ToArray();

                return result = actualDimensions.SequenceEqual(dimensionText);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected: {string.Join(",", dimensionText)}, but getting: {string.Join(",", actualDimensions)}");
        }

        /// <summary>
        /// The percent control is the dimension's i element, the total control its b element and
        /// the label its span; only the percent and label clicks are wrapped in DoSafeFromStaling.
        /// </summary>
        public void ClickOnDimensionPercentSymbol(RowOrColumn rowOrColumn, string dimensionText) => DoSafeFromStaling(() => GetDimension(rowOrColumn, dimensionText).FindElementSafe(By.TagName("i")).Click());

        public void ClickOnDimensionTotalSymbol(RowOrColumn rowOrColumn, string dimensionText) => GetDimension(rowOrColumn, dimensionText).FindElementSafe(By.TagName("b")).Click();

        public void ClickOnDimension(RowOrColumn rowOrColumn, string dimensionText) => DoSafeFromStaling(() => GetDimension(rowOrColumn, dimensionText).FindElementSafe(By.TagName("span")).Click());

        IWebElement GetDimensionField(RowOrColumn rowOrColumn, string dimensionText, string fieldText) => GetDimension(rowOrColumn, dimensionText).FindElementsSafe(By.ClassName("mtx_percent")).FirstOrDefault(i => i.Text.Equals(fieldText));

        /// <summary>
        /// Defaults to a 60-second wait, longer than the 10 seconds used by most checks here, and
        /// re-resolves the dimension and its field on every poll.
        /// </summary>
        public bool HasDimensionField(RowOrColumn rowOrColumn, string dimensionText, string fieldText, int timeout = 60)
        {
            bool result = false;
            DoSafeFromStaling(() => WaitUntil(() =>
            {
                var c = GetDimensionField(rowOrColumn, dimensionText, fieldText);
                return result = c is not null && c.Displayed;
            }, TimeSpan.FromSeconds(timeout)));

            return result;
        }

        public void ClickOnDimensionField(RowOrColumn rowOrColumn, string dimensionText, string fieldText) => GetDimensionField(rowOrColumn, dimensionText, fieldText).Click();

        /// <summary>
        /// Row clicks mtx_total_rows; any other value clicks mtx_total_columns.
        /// </summary>
        public void ClickOnTotal(RowOrColumn rowOrColumn)
        {
            if (rowOrColumn == RowOrColumn.Row)
                MatrixDimensionHolder.FindElementSafe(By.Id("mtx_total_rows")).Click();
            else
                MatrixDimensionHolder.FindElementSafe(By.Id("mtx_total_columns")).Click();
        }

        public CommonMatrixView MatrixView
        {
            get
            {
                if (commonMatrixView is null) commonMatrixView = new CommonMatrixView(this, DesignerPreview);
                return commonMatrixView;
            }
        }

        #endregion

        protected IWebElement NoDataElement => DesignerPreview.FindElementSafe(By.ClassName("NoDataavailable"));

        /// <summary>
        /// Compares the preview's NoDataavailable text to expectedValue on each poll and reports
        /// the text read on the last poll.
        /// </summary>
        public void AssertMatrixViewNoDataMessage(string expectedValue, string failMessage, int timeOut = 10)
        {
            string actualMessage = null;
            bool result = false;
            WaitUntil(() => result = (actualMessage = NoDataElement.Text) == expectedValue, TimeSpan.FromSeconds(timeOut));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected message as '{expectedValue}' but getting '{actualMessage}'");
        }

        #region Tile View
        IWebElement TileContent => DesignerContent.FindElementSafe(By.ClassName("TileContent"));

        public bool IsTileContentDisplayed()
        {
            bool result = false;
            WaitUntil(() => result = TileContent is not null && TileContent.Displayed);

            return result;
        }

        public void AssertTileCount(string tileCount)
        {
            DoSafeFromStaling(() =>
            {
                string actualCount = null;
                bool result = false;
                // The count is compared as the raw TileCount text, so "1,000" and "1000" are
                // different values.
                WaitUntil(() => result = (actualCount = TileContent.FindElementSafe(By.ClassName("TileCount")).Text) == tileCount);
                FrameworkUnitTestAssertion.Assert(result, $"Not getting expected tile count on tiles view, expected count as '{tileCount}', but getting '{actualCount}'");
            });
        }

        public void AssertTileTitle(string title)
        {
            string actualTitle = null;
            bool result = false;
            // Strips every digit from the tile's whole text and removes line breaks before
            // comparing, so a tile reading "12" above "Orders" compares as "Orders"; digits inside
            // the title itself are removed too.
            WaitUntil(() => result = (actualTitle = System.Text.RegularExpressions.Regex.Replace(TileContent.Text, @"\d", "").Replace("\r\n", "")) == title);
            FrameworkUnitTestAssertion.Assert(result, $" Tile's does not has expected title, expected title as '{title}', but getting as '{actualTitle}'");
        }
        #endregion

        /// <summary>
        /// Polls for up to 10 seconds until MergeTree exists, is not stale and is displayed, and
        /// returns the state from the last poll.
        /// </summary>
        public bool IsMergeEditorLoaded
        {
            get
            {
                bool isLoaded = false;
                WaitUntil(() =>
                {
                    IWebElement mergeTree = DesignerContent.FindElementSafe(By.Id("MergeTree"));
                    return isLoaded = mergeTree is not null && !mergeTree.IsStale() && mergeTree.Displayed;
                }, TimeSpan.FromSeconds(10));
                return isLoaded;
            }
        }

        public CommonMergeEditor MergeEditor
        {
            get
            {
                if (mergeEditor is null)
                    mergeEditor = new CommonMergeEditor(this, DesignerContent);
                return mergeEditor;
            }
        }

        /// <summary>
        /// Rebuilds the grid model when none exists or when the element it was built against has
        /// gone stale; the gridview null case cannot reach IsStale, since gridView is null whenever
        /// gridview has not been set.
        /// </summary>
        public GridView GridView
        {
            get
            {
                if (gridView is null || gridview.IsStale())
                {
                    this.gridview = DesignerContent.FindElementSafe(By.ClassName("gridView"));
                    this.gridView = new GridView(new ReportViewer(this, DesignerContent), "gridView");
                }
                return gridView;
            }
        }

        public HierarchicalView HierarchicalView
        {
            get
            {
                // Cached after the first read like the other views, with no staleness check,
                // unlike GridView.
                if (hierarchicalView is null)
                    hierarchicalView = new HierarchicalView(new ReportViewer(this, DesignerContent), "dp-report-tree-viewer");
                return hierarchicalView;
            }
        }

        public bool IsColumnsViewLoaded
        {
            get
            {
                bool isLoaded = false;
                WaitUntil(() =>
                {
                    IWebElement columnsView = DesignerContent.FindElementSafe(By.ClassName("columnsView"));
                    return isLoaded = columnsView is not null && !columnsView.IsStale() && columnsView.Displayed;
                }, TimeSpan.FromSeconds(10));
                return isLoaded;
            }
        }

        public Report.Common.CommonColumnsView ColumnsView
        {
            get
            {
                if (commonColumnsView is null)
                    commonColumnsView = new Report.Common.CommonColumnsView(this, DesignerContent);
                return commonColumnsView;
            }
        }

        /// <summary>
        /// The chart models take the container first and the page second, the reverse of the
        /// argument order used for the view models above.
        /// </summary>
        public Report.Common.CommonAreaChart AreaChart
        {
            get
            {
                if (commonAreaChart is null)
                    commonAreaChart = new CommonAreaChart(DesignerContent, this);
                return commonAreaChart;
            }
        }

        public Report.Common.CommonPiesChart PieChart
        {
            get
            {
                if (commonPieChart is null)
                    commonPieChart = new CommonPiesChart(DesignerContent, this);
                return commonPieChart;
            }
        }

        public Report.Common.CommonBarsChart BarsChart
        {
            get
            {
                if (commonBarsChart is null)
                    commonBarsChart = new CommonBarsChart(DesignerContent, this);
                return commonBarsChart;
            }
        }

        public Report.Common.CommonColumnsChart ColumnsChart
        {
            get
            {
                if (commonColumnsChart is null)
                    commonColumnsChart = new CommonColumnsChart(DesignerContent, this);
                return commonColumnsChart;
            }
        }

        #region Helper Methods
        /// <summary>
        /// Checks once without waiting for a validation-fatal-icon in the data fields panel that is
        /// present and displayed.
        /// </summary>
        public bool IsValidationDisplayed()
        {
            var invalidField = DataFields.FindElementSafe(By.ClassName("validation-fatal-icon"));
            return invalidField is not null && invalidField.Displayed;
        }

        /// <summary>
        /// Passes when every requested name appears among the required-field markers, in any order;
        /// extra markers are allowed, and an empty request returns true.
        /// </summary>
        public bool HasRequiredFields(params string[] fields)
        {
            var actualFields = GetRequiredFields();
            foreach (var fieldName in fields)
            {
                if (actualFields.FirstOrDefault(s => s.Text.Equals(fieldName)) is null)
                    return false;
            }

            return true;
        }

        IWebElement[] GetRequiredFields() => DataFields.FindElementsSafe(By.ClassName("required_field")).ToArray();

        /// <summary>
        /// Polls for up to 5 seconds until there are no required-field markers and no fatal
        /// validation icon; a true result means the validations are gone.
        /// </summary>
        public bool WaitForAllValidationsGone()
        {
            bool isdisplayed = false;
            WaitUntil(() => isdisplayed = (GetRequiredFields()?.Length == 0 && !IsValidationDisplayed()), TimeSpan.FromSeconds(5));

            return isdisplayed;
        }

        #endregion
    }
}
