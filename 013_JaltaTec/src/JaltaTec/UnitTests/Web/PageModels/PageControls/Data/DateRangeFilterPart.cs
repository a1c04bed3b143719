/*
 * A page model for a date range filter. It exposes the filter's date layer as a
 * CommonDateRangeFilter and forwards its period assertions to DateRangeHelper. Text values shown
 * in the filter are parsed with the part's Culture, and the results are passed to those
 * assertions.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class DateRangeFilterPart : BaseSilverPart
    {
        /// <summary>
        /// Built in the constructor on the ".dpc-date-filter-layer" element of this part.
        /// </summary>
        public CommonDateRangeFilter DateRangeControl { get; set; }

        /// <summary>
        /// Virtual so a subclass can parse dates in another culture. StringToDateTime passes this
        /// value on to DateRangeHelper.
        /// </summary>
        public virtual string Culture => "en-US";
        protected override string MainContainerSelector => ".dp-daterange-filter";

        public DateRangeFilterPart(BasePage page, string componentId) : base(page, componentId)
        {
            DateRangeControl = new CommonDateRangeFilter(this, ".dpc-date-filter-layer");         
        }
        public void AssertDatesInThisWeek(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDatesInThisWeek(dateTime);
        }
        public void AssertDatesInLastWeek(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDatesInLastWeek(dateTime);
        }

        public void AssertDatesInThisQuarter(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDatesInThisQuarter(dateTime);
        }
        /// <summary>
        /// The singular name is kept to match DateRangeHelper.AssertDateInLastQuarter.
        /// </summary>
        public void AssertDateInLastQuarter(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDateInLastQuarter(dateTime);
        }
        public void AssertDatesInThisYear(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDatesInThisYear(dateTime);
        }
        public void AssertDatesInLastYear(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDatesInLastYear(dateTime);
        }
        public void AssertDatesInThisMonth(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDatesInThisMonth(dateTime);
        }
        public void AssertDatesInLastMonth(DateTime[] dateTime)
        {
            DateRangeHelper.AssertDatesInLastMonth(dateTime);
        }
        /// <summary>
        /// A string that fails to parse becomes default(DateTime), not an error. See
        /// DateRangeHelper.StringToDateTime.
        /// </summary>
        public DateTime[] StringToDateTime(string[] datetime)
        {
            return DateRangeHelper.StringToDateTime(datetime, Culture);
        }
        /// <summary>
        /// Checks a CSS property on the filter's outer ".dp-daterange-filter" container.
        /// </summary>
        public void AssertContainerStyle(string css, string cssValue, string message)
        {
            AssertCssValue(MainContainer, css, cssValue, message);
        }
    }
}
