/*
 * Page model for a time picker in web UI tests, driven through Selenium from the picker element
 * given to the constructor. The time is read and written in two ways. One is as text in the
 * picker's input box, formatted and parsed with the pattern chosen by the time format. The other
 * is by clicking hour, minute and AM/PM entries in the slider layout, while the region at the end
 * drives a newer editor with separate hour and minute fields and range sliders. Most elements are
 * looked up again from the picker root on each access; only the input box is cached, and it is
 * refreshed when stale or hidden.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using TorveNor.ServiceLayer.Services.Portal;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class TimeControl : BasePage
    {

        /// <summary>
        /// Chooses the pattern that GetTimeFormat returns, which UpdateTime uses to type and
        /// GetTime uses to parse; if it does not match what the page shows, GetTime yields
        /// TimeSpan.MinValue.
        /// </summary>
        private TimeFormats timeFormat;

        //if not provided in constructor use 24hrs format by default
        public TimeControl(RemoteWebDriver driver, IWebElement timepicker) : this(driver, timepicker, TimeFormats.Use24HourFormat)
        {
        }

        /// <summary>
        /// Cached input element; read it through TimeInputBox, which replaces it when needed.
        /// </summary>
        IWebElement timeInput = null;
        IWebElement timeSlider = null;

        /// <summary>
        /// The picker element is the root for every later lookup; the input box found here is only
        /// a first value and is looked up again on demand.
        /// </summary>
        public TimeControl(RemoteWebDriver driver, IWebElement timepicker, TimeFormats timeFormat) : base(driver)
        {
            this.timeSlider = timepicker;
            this.timeInput = timeSlider.FindElementSafe(By.ClassName("slider_head_textbox"));
            this.timeFormat = timeFormat;
        }

        public IWebElement TimeInputBox {
            get {
                // Looks the input up again when it was never found, has gone stale after a
                // re-render, or is hidden, so callers get the current element.
                if (timeInput == null  || timeInput.IsStale() || !timeInput.Displayed)
                    timeInput = timeSlider.FindElementSafe(By.ClassName("slider_head_textbox"));
                return timeInput;
            }
        }

        public string HourText {
            get => timeSlider.FindElementSafe(By.ClassName("slider_label")).Text;
        }

        public string NowText {
            get => timeSlider.FindElementSafe(By.ClassName("timepicker-now-button")).Text;
        }

        public void UpdateTime(TimeSpan time)
        {
            // The span's ticks become a time of day on 1 January of year 1, so only the clock part
            // is formatted: 13:05 gives "13:05" in 24-hour form or "1:05 PM" in 12-hour form, and
            // a span of a day or more drops the day, e.g. 1.02:00 gives "2:00".
            var dt = new DateTime(time.Ticks);
            string formattedDate = dt.ToString(GetTimeFormat(), CultureInfo.InvariantCulture);
            // The old text is backspaced away first, then the new text is typed and Tab moves
            // focus off the box.
            ClearTime(TimeInputBox);
            TimeInputBox.SendKeys(formattedDate);
            TimeInputBox.SendKeys(Keys.Tab);
        }

        public void ClickNow()
        {
            // The value before the click is kept so the wait can tell when the field changed; it
            // succeeds once the parsed time differs from it and is not the MinValue sentinel,
            // giving up after 8 seconds.
            var currentTime = GetTime();
            timeSlider.FindElement(By.ClassName("slider_button")).Click();
            var updatedTime = TimeSpan.MinValue;
            WaitUntil(() =>
            {
                updatedTime = GetTime();
                return TimeSpan.Compare(currentTime, updatedTime) != 0 && updatedTime != TimeSpan.MinValue;
            }, TimeSpan.FromSeconds(8));
        }

        public TimeSpan Time {
            get {
                return GetTime();
            }
            set {
                UpdateTime(value);
            }
        }

        public bool HasTime(TimeSpan time)
        {
            // Only hours and minutes are compared, so seconds in either value are ignored.
            var value = this.Time;
            return value.Hours == time.Hours && value.Minutes == time.Minutes;
        }

        public int Hour {
            get {
                // Reads the highlighted entry in the hour column after scrolling it into view;
                // Convert.ToInt32 turns a null text into 0.
                var elem = GetHourSlider().FindElementSafe(By.ClassName("selected-hour-minute"));
                elem.ScrollTo();
                return Convert.ToInt32(elem?.Text);
            }

            set {
                // Selects the entry whose data-hour attribute equals the value, e.g. 7 matches
                // [data-hour='7'].
                var elem = GetHourSlider().FindElementSafe(By.CssSelector($"[data-hour='{value}']"));
                elem.ScrollTo();
                elem?.Click();
            }
        }

        public int Minute {
            get {
                var elem = GetMinuteSlider().FindElementSafe(By.ClassName("selected-hour-minute"));
                elem.ScrollTo();
                return Convert.ToInt32(elem?.Text);
            }

            set {
                var elem = GetMinuteSlider().FindElementSafe(By.CssSelector($"[data-minute='{value}']"));
                elem.ScrollTo();
                elem?.Click();
            }
        }
        public string Meridiem {
            get {
                // Text of the AM/PM button carrying the active class, or null when none is active.
                return GetAmPmContainer().FindElementSafe(By.ClassName("DTPactive"))?.Text;
            }
            set {
                SelectMeridiem(value);
            }
        }

        public void AssertSliderStyle(string cssProp, string value, string msg)
        {
            AssertCssValue(this.timeSlider?.FindElement(By.ClassName("vertical_slider_container")), cssProp, value, msg);
        }


        /// <summary>
        /// Returns TimeSpan.MinValue as a sentinel when there is no input box, its value is empty,
        /// or its text does not match the current format.
        /// </summary>
        public TimeSpan GetTime()
        {
            if (TimeInputBox != null)
            {
                var val =  TimeInputBox.GetAttribute("value");
                if (!String.IsNullOrEmpty(val))
                {
                    DateTime result;
                    // On failure TryParseExact leaves result at DateTime.MinValue, which the check
                    // below catches; a parsed time alone gets today's date, so a valid midnight
                    // still passes.
                    DateTime.TryParseExact(val, GetTimeFormat(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
                    if (result != DateTime.MinValue)
                        return result.TimeOfDay;
                }
            }
            return TimeSpan.MinValue;
        }

        public string GetTimeFormat() 
        {
            // h is the hour without a leading zero and tt the AM/PM designator, so 13:05 reads
            // "1:05 PM"; H is the 0 to 23 hour.
            if (timeFormat == TimeFormats.Use12HourFormat) return "h:mm tt";
            return "H:mm";
        }

        void ClearTime(IWebElement elem)
        {
            // Sends one Backspace per character of the current value, e.g. five for "13:05".
            var value = elem.GetAttribute("value");
            var clear = "";
            for (var i = 0; i < value.Length; i++)
            {
                clear += Keys.Backspace;
            }
            elem.SendKeys(clear);
        }

        IWebElement GetMinuteSlider()
        {
            return this.timeSlider.FindElement(By.ClassName("minute_slider"));
        }
        private IWebElement GetHourSlider()
        {
            return this.timeSlider.FindElement(By.ClassName("hour_slider"));
        }
        private IWebElement GetAmPmContainer()
        {
            return this.timeSlider.FindElement(By.ClassName("slider_AM_PM_Div"));
        }

        private void SelectMeridiem(string meridiem)
        {
            // The class name is built from the upper-cased text, so "pm" looks for PM_button; if
            // no such button is found nothing is clicked.
            var button = GetAmPmContainer().FindElementSafe(By.ClassName(meridiem.ToUpper() + "_button"));
            if (button != null)
            {
                button.Click();
                // Waits up to 5 seconds for the clicked button to take the active class; if the
                // click re-rendered the container, the stale reference is replaced and polling
                // goes on.
                WaitUntil(() =>
                {
                    try
                    {
                        return button.HasClass("DTPactive");
                    }
                    catch (StaleElementReferenceException)
                    {
                        button = GetAmPmContainer().FindElementSafe(By.ClassName(meridiem.ToUpper() + "_button"));
                        return false;
                    }
                }, TimeSpan.FromSeconds(5));
            }
        }
        #region New Time Editor
        /// <summary>
        /// Found afresh on each access; the first field is taken as hours and the last as minutes,
        /// so with a single field both refer to it.
        /// </summary>
        private IWebElement[] TimeFields => timeSlider.FindElementsSafe(By.ClassName("dpc-time-sliders__field")).ToArray();
        private IWebElement HoursField => TimeFields.FirstOrDefault();
        private IWebElement MinutesField => TimeFields.LastOrDefault();

        public int EditorHour
        {
            get => Convert.ToInt32(HoursField.GetAttribute("value"));
            // Only types the digits without clearing, which is why SetTime empties the fields
            // first.
            set => HoursField.SendKeys(Convert.ToString(value));
        }

        public int EditorMinutes
        {
            get => Convert.ToInt32(MinutesField.GetAttribute("value"));
            set => MinutesField.SendKeys(Convert.ToString(value));
        }

        /// <summary>
        /// Backspaces both fields one character per pass until each reads as zero, then types hours
        /// and minutes; seconds in the span are not set.
        /// </summary>
        public void SetTime(TimeSpan time)
        {
            //clear segments and type new values
            do
            {
                HoursField.SendKeys(Keys.Backspace);
                MinutesField.SendKeys(Keys.Backspace);
            } while (!(EditorHour == 0 && EditorMinutes == 0));

            EditorHour = time.Hours;
            EditorMinutes = time.Minutes;
        }

        public void SetTimeBySlider(TimeSpan time)
        {
            // Both sliders are moved only by mouse clicks at pixel offsets, and the target is
            // compared as text with the value attribute, so hour 7 must read "7".
            var hoursSlider = timeSlider.FindElementSafe(By.ClassName("dpc-time-sliders__hours-slider"));
            var minutesSlider = timeSlider.FindElementSafe(By.ClassName("dpc-time-sliders__minutes-slider"));
            var act = new Actions(_driver);
            
            //HOURS reset position to the beginning
            int pos = 0;

            //by changing element position it triggers segment val change
            do
            {
                //due to css issues with how pip positioning is calculated, move mouse up until it fits x-axis bounds
                var size = hoursSlider.Size;
                // Once pos passes the slider width it is set to width + 1, so the last pass
                // clicks the right edge.
                if (size.Width < pos)
                    pos = pos - (pos - (size.Width + 1));

                act.MoveToElement(hoursSlider, pos, 0).Click().Build().Perform();
                // The click point moves 5 pixels per pass, so only hours that a click lands on can
                // be reached; the loop also ends once the right edge has been clicked.
                pos = pos + 5;
            } while (hoursSlider.GetAttribute("value") != time.Hours.ToString() && pos <= hoursSlider.Size.Width + 5);

            //MINUTES reset position to the beginning
            pos = 0;

            //by changing element position it triggers segment val change
            do
            {
                //due to css issues with how pip positioning is calculated, move mouse up until it fits x-axis bounds
                var size = minutesSlider.Size;
                if (size.Width < pos)
                    pos = pos - (pos - (size.Width + 1));

                act.MoveToElement(minutesSlider, pos, 0).Click().Build().Perform();
                // Same stepping as for hours; for a minute value that no 5 pixel step lands on,
                // the loop ends once the right edge has been clicked.
                pos = pos + 5;
            } while (minutesSlider.GetAttribute("value") != time.Minutes.ToString() && pos <= minutesSlider.Size.Width + 5);
        }

        #endregion
    }
}
