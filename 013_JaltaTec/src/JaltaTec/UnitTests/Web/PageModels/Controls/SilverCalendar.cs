using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    /// <summary>
    /// Inline calendar control; its value and navigation go through the wrapped Calendar.
    /// </summary>
    internal class SilverCalendar : BaseDataControl {
        /// <summary>
        /// Defines the calendar.
        /// </summary>
        private Calendar calendar;

        /// <summary>
        /// Defines the calendarElemnet.
        /// </summary>
        private IWebElement calendarElemnet;

        public SilverCalendar(BasePage page) : base(page) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverCalendar"/> class.
        /// </summary>
        /// <param name="page">The page<see cref="BasePage"/>.</param>
        /// <param name="componentId">The componentId<see cref="string"/>.</param>
        public SilverCalendar(BasePage page, string componentId) : base(page, componentId) {
            // The page-only constructor leaves calendarElemnet and calendar null, so every member
            // here needs the component-id constructor.
            calendarElemnet = ControlLayoutElement.FindElement(By.ClassName("calendar"));

            calendar = new Calendar(_driver, calendarElemnet);
        }

        /// <summary>
        /// Defines a value that specifies if this control can overflow the space it is placed on
        /// </summary>
        protected override bool CanOverflow => true;

        /// <summary>
        /// The Tabout.
        /// </summary>
        public override void Tabout() {
            calendarElemnet.SendKeys(Keys.Tab);
        }

        /// <summary>
        /// The IsActive.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsActive() {
            return IsElementActive(calendarElemnet);
        }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public DateTime Value {
            get {
                // The time part is dropped, so comparisons are by date only.
                return new DateTime(calendar.Value.Year, calendar.Value.Month, calendar.Value.Day);
            }
            set {
                calendar.Value = value;
            }
        }

        /// <summary>
        /// The HasDate.
        /// </summary>
        /// <param name="expectedDate">The expectedDate<see cref="DateTime"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool HasDate(DateTime expectedDate) {
            var hasDate = false;
            // Retries if the calendar re-renders during the check. The time part of expectedDate
            // is dropped to match Value; this waits up to 15 seconds.
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () => {
                WaitUntil(() => {
                    expectedDate = new DateTime(expectedDate.Year, expectedDate.Month, expectedDate.Day);
                    hasDate = expectedDate == this.Value;
                    return hasDate;
                },
             TimeSpan.FromSeconds(15));
            });
            return hasDate;
        }

        /// <summary>
        /// The Isloaded.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool Isloaded() {
            var isLoaded = false;
            WaitUntil(() => {
                // The calendar counts as loaded once the jQuery UI datepicker title is displayed.
                var calendarTitle = calendarElemnet.FindElementSafe(By.ClassName("ui-datepicker-title"));
                isLoaded = calendarTitle != null && calendarTitle.Displayed;
                return isLoaded;
            },
            TimeSpan.FromSeconds(5));
            return isLoaded;
        }

        /// <summary>
        /// The SendKey.
        /// </summary>
        /// <param name="key">The key<see cref="string"/>.</param>
        public override void SendKey(string key) {
            calendarElemnet.SendKeys(key);
        }

        /// <summary>
        /// The AssertCalendarStyle.
        /// </summary>
        /// <param name="css">The css<see cref="string"/>.</param>
        /// <param name="value">The value<see cref="string"/>.</param>
        /// <param name="message">The message<see cref="string"/>.</param>
        public void AssertCalendarStyle(string css,string value,string message) {
             AssertCssValue(calendarElemnet,css,value,message);
        }

        /// <summary>
        /// Gets the CurrentMonth.
        /// </summary>
        public string CurrentMonth => calendar.CurrentMonth;

        public string GetShortDayName(int dayIndex) => calendar.GetShortDayName(dayIndex);

        public string GetDayTitle(int dayIndex) => calendar.GetDayTitle(dayIndex);

        public string GetShortMonthName(int monthNumber) => calendar.GetShortMonthName(monthNumber);
    }
}
