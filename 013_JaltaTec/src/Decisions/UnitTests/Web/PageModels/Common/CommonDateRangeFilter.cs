using System;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Common
{
    /// <summary>
    /// Drives the picker layer of a date range filter; the layer element is captured once in the
    /// constructor.
    /// </summary>
    public class CommonDateRangeFilter : BasePage
    {
        private IWebElement filterOptionLayer;

        /// <summary>
        /// The default selector matches any filter layer; DateRangeFilter passes a narrower one
        /// under the callout body.
        /// </summary>
        public CommonDateRangeFilter(BasePage page, string filterlayerSelector = ".dpc-date-filter-layer") : base(page)
        {
            filterOptionLayer = WebTestsHelper.GetWaitableDriver(this._driver, 5).GetElementByCssSelector(filterlayerSelector, false);
        }

        #region Properties

        public bool IsStale { get => filterOptionLayer.IsStale(); }

        public bool IsDisplayed(int timeout = 5)
        {
            bool result = false;
            // A null layer counts as not displayed instead of throwing inside the wait.
            this.WaitUntil(() => result = filterOptionLayer != null && filterOptionLayer.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        #endregion

        #region Elements

        IWebElement TodayButton { get => filterOptionLayer.FindElementSafe(By.ClassName("dpc-date-filter-layer__icon--today")); }
        IWebElement ThisWeekButton { get => filterOptionLayer.FindElementSafe(By.ClassName("dpc-date-filter-layer__icon--week")); }
        IWebElement ThisMonthButton { get => filterOptionLayer.FindElementSafe(By.ClassName("dpc-date-filter-layer__icon--month")); }
        IWebElement OtherButton { get => filterOptionLayer.FindElementSafe(By.ClassName("dpc-date-filter-layer__icon--other")); }

        #endregion

        #region Actions

        /// <summary>
        /// Today, this week and this month have their own buttons; every other range goes through
        /// the "Other" menu. Custom does nothing here, see SelectCustomDateRange.
        /// </summary>
        public void SelectDateRange(DateRangeTypes rangeTypes)
        {
            switch (rangeTypes)
            {
                case DateRangeTypes.Custom:
                    break;
                case DateRangeTypes.Today:
                    TodayButton.Click();
                    break;
                case DateRangeTypes.ThisWeek:
                    this.ThisWeekButton.Click();
                    break;
                case DateRangeTypes.LastWeek:
                    this.SelectRange(DateRangeOtherOptions.Previous, DateRangeDefinedTypes.Week);
                    break;
                case DateRangeTypes.NextWeek:
                    this.SelectRange(DateRangeOtherOptions.Future, DateRangeDefinedTypes.Week);
                    break;
                case DateRangeTypes.ThisMonth:
                    ThisMonthButton.Click();
                    break;
                case DateRangeTypes.LastMonth:
                    this.SelectRange(DateRangeOtherOptions.Previous, DateRangeDefinedTypes.Month);
                    break;
                case DateRangeTypes.NextMonth:
                    this.SelectRange(DateRangeOtherOptions.Future, DateRangeDefinedTypes.Month);
                    break;
                case DateRangeTypes.ThisQuarter:
                    this.SelectRange(DateRangeOtherOptions.Current, DateRangeDefinedTypes.Quarter);
                    break;
                case DateRangeTypes.LastQuarter:
                    this.SelectRange(DateRangeOtherOptions.Previous, DateRangeDefinedTypes.Quarter);
                    break;
                case DateRangeTypes.NextQuarter:
                    this.SelectRange(DateRangeOtherOptions.Future, DateRangeDefinedTypes.Quarter);
                    break;
                case DateRangeTypes.LastYear:
                    this.SelectRange(DateRangeOtherOptions.Previous, DateRangeDefinedTypes.Year);
                    break;
                case DateRangeTypes.ThisYear:
                    this.SelectRange(DateRangeOtherOptions.Current, DateRangeDefinedTypes.Year);
                    break;
                case DateRangeTypes.NextYear:
                    this.SelectRange(DateRangeOtherOptions.Future, DateRangeDefinedTypes.Year);
                    break;
            }
        }

        /// <summary>
        /// Active choice buttons come first and the active type last, joined with " : ", so the
        /// expected array must use that order, for example {"Previous", "Week"} gives "Previous :
        /// Week".
        /// </summary>
        public void AssertSelectedDateRangeOptions(string[] selecteOptions)
        {
            var choicebtns = filterOptionLayer.FindElementsSafe(By.ClassName("dpc-date-filter-layer__choice-button--active"));
            var dateType = filterOptionLayer.FindElementSafe(By.ClassName("dpc-date-filter-layer__selection-type--active"));

            var rangeFromUi = choicebtns.Select(x => x.Text).ToList();
            if (dateType != null) rangeFromUi.Add(dateType.Text);

            var actual = string.Join(" : ", rangeFromUi);
            var expected = string.Join(" : ", selecteOptions);

            FrameworkUnitTestAssertion.Assert(actual.Equals(expected), $"Fail: Selected options does not matched, Expected: '{expected}'. Actual: '{actual}'");
        }

        #endregion

        #region Sub Methods

        /// <summary>
        /// The "Other" menu has to be opened and Custom chosen before the start and end pickers
        /// exist.
        /// </summary>
        public void SelectCustomDateRange(DateTime fromDate, DateTime toDate)
        {
            OtherButton.Click();
            this.SelectOtherOption(DateRangeOtherOptions.Custom);

            // Select From Date
            this.FromDatePicker.OpenCalendarAndSelectDate(fromDate, true, true);

            //Select To Date
            this.ToDatePicker.OpenCalendarAndSelectDate(toDate, true, true);
        }

        /// <summary>
        /// The range type is matched by exact text against the enum name, so the label must read
        /// exactly "Week", "Month", "Quarter" or "Year"; if nothing matches, no click happens.
        /// </summary>
        private void SelectRange(DateRangeOtherOptions otherOptions, DateRangeDefinedTypes dateRangeType)
        {
            OtherButton.Click();
            var submenu = this.SelectOtherOption(otherOptions);
            var typeIndicators = WebTestsHelper.GetWaitableDriver(this._driver, 5).GetElementByCssSelector(submenu, ".dpc-date-filter-layer__date-type", false);
            var week = typeIndicators.FindElementsSafe(By.ClassName("dpc-date-filter-layer__selection-type")).FirstOrDefault(x => x.Text == dateRangeType.ToString());
            week?.Click();
        }

        /// <summary>
        /// Clicks the secondary choice whose text equals the enum name, then returns the custom
        /// section so the caller can search inside it.
        /// </summary>
        private IWebElement SelectOtherOption(DateRangeOtherOptions otherOptions)
        {
            var otherOptionElements = WebTestsHelper.GetWaitableDriver(this._driver, 5).GetElementByCssSelector(this.filterOptionLayer, ".dpc-date-filter-layer__custom", false);
            otherOptionElements.FindElementsSafe(By.ClassName("dpc-date-filter-layer__choice-button--secondary")).FirstOrDefault(x => x.Text == otherOptions.ToString())?.Click();
            return otherOptionElements;
        }

        /// <summary>
        /// Each access builds a new DateControl, so the picker is looked up again every time.
        /// </summary>
        DateControl FromDatePicker { get => GetDateControl(".dpc-date-filter-layer__date-picker--start-date"); }
        DateControl ToDatePicker { get => GetDateControl(".dpc-date-filter-layer__date-picker--end-date"); }

        private DateControl GetDateControl(string cssSelector)
        {
            var bodyCalendarControl = WebTestsHelper.GetWaitableDriver(this._driver, 5).GetElementByCssSelector(filterOptionLayer, cssSelector, true);
            // The ":visible" pseudo-selector is handed to the helper as written, so that helper
            // has to support jQuery-style selectors.
            var inputCalendarControl = WebTestsHelper.GetWaitableDriver(this._driver, 5).GetElementByCssSelector(bodyCalendarControl, ".dpc-datetime-picker__input:visible", true);
            var dateControl = new DateControl(this, inputCalendarControl, bodyCalendarControl);
            dateControl.datePickerIconClassSelector = "dpc-datetime-picker__date-icon";
            dateControl.calendarClassSelector = "dpc-calendar";
            dateControl.editor = true;
            return dateControl;
        }

        #endregion

    }
}
