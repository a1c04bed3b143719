/*
 * Drives a time-picker control in browser tests: it types into the control's text input, picks
 * from its drop-down list, reads tooltip suggestions and checks styles and classes. The arrow and
 * clock elements are cached, and each one is looked up again inside the control layout whenever it
 * is missing or stale. Every read of TimePickerLayer clicks the clock before it searches the page
 * for the first displayed list, so every method that reads the list opens it as a side effect.
 * List text is matched through GetFormattedTime, while parsed input and suggestion text is
 * compared through IsTimeEqual.
 */
using System;
using System.Linq;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverTimePicker : BaseTextInputControl
    {
        /// <summary>
        /// Cached handles, each filled on first use by its property below and replaced when IsStale
        /// reports true.
        /// </summary>
        private IWebElement _upArrow;
        private IWebElement _downArrow;
        private IWebElement _clock;
        protected SilverTimePicker(BasePage page) : base(page)
        {
        }

        /// <summary>
        /// Only the public constructor builds the tooltip model; the protected constructor leaves
        /// this null.
        /// </summary>
        public SuggestionTooltip SuggestionTooltip { get; }

        public SilverTimePicker(BasePage page, string componentId) : base(page, componentId)
        {
            SuggestionTooltip = new SuggestionTooltip(page);
        }

        public override string CssSelector => ".ui-timepicker-input";

        /// <summary>
        /// Looks the element up again under the control layout when the cached handle is null or
        /// stale, so a re-rendered control does not leave a dead reference; DownArrow and Clock
        /// follow the same pattern.
        /// </summary>
        protected IWebElement UpArrow
        {
            get
            {
                if (_upArrow == null || _upArrow.IsStale())
                {
                    _upArrow = ControlLayoutElement.FindElement(By.ClassName("arrowt-up"));
                }
                return _upArrow;
            }
        }

        protected IWebElement DownArrow
        {
            get
            {
                if (_downArrow == null || _downArrow.IsStale())
                {
                    _downArrow = ControlLayoutElement.FindElement(By.ClassName("arrowt-down"));
                }
                return _downArrow;
            }
        }

        protected IWebElement Clock
        {
            get
            {
                if (_clock == null || _clock.IsStale())
                {
                    _clock = ControlLayoutElement.FindElement(By.ClassName("time-picker-image-parent"));
                }
                return _clock;
            }
        }


        public void SelectTime(TimeSpan time)
        {
            // Opens the list, then reads the visible list directly so the clock is not clicked
            // a second time.
            Clock.Click();
            // The search covers the whole page, not just this control, and takes the first list
            // that is displayed.
            var timePickerList = _driver.FindElementsByClassName("ui-timepicker-list").FirstOrDefault(i => i.Displayed);
            // Matches an li whose text contains the formatted time, so 14:30 is looked for as
            // "02:30:00 PM"; the null-conditional calls skip the click when no displayed list is
            // found or the lookup yields null.
            timePickerList?.FindElementSafe(By.XPath("li[contains(text(), '" + GetFormattedTime(time) + "')]"))?.Click();
        }

        /// <summary>
        /// Each access clicks the clock first, so reading this twice in one method clicks the clock
        /// twice.
        /// </summary>
        private IWebElement TimePickerLayer
        {
            get
            {
                Clock.Click();
                return _driver.FindElementsByClassName("ui-timepicker-list").FirstOrDefault(i => i.Displayed);
            }
        }

        public string GetSelectedTimeFromList()
        {
            return TimePickerLayer?.FindElement(By.ClassName("ui-timepicker-selected"))?.Text;
        }

        public void AssertSelectedTime(TimeSpan time, string message)
        {
            AssertUntilTextMatch(GetFormattedTime(time), message);
        }

        private string GetFormattedTime(TimeSpan time)
        {
            // Adding the span to DateTime.MinValue turns it into a time of day the custom format
            // can render, so 9:05:00 gives "09:05:00 AM". A negative span throws
            // ArgumentOutOfRangeException, and a span of a day or more rolls into the next date,
            // so only its time-of-day part is shown.
            return DateTime.MinValue.Add(time).ToString("hh:mm:ss tt");
        }

        public override void SendKey(string keys)
        {
            // Focus comes first so the keys reach the text box rather than whichever element had
            // focus.
            SetFocus();
            TxtBox.SendKeys(keys);
        }

        public void AssertListItemStyle(string css, string value, string message)
        {
            // Only the first li in the list is checked.
            var timepikerlistitem = TimePickerLayer?.FindElement(By.TagName("li"));
            AssertCssValue(timepikerlistitem, css, value, message);
        }

        public void AssertCssValue(IWebElement element, string css, string value, string message)
        {
            // font-family is tested with HasFontFamily instead of the base comparison; every other
            // property goes to the base method.
            if (css == "font-family")
            {
                if(!HasFontFamily(element, value))
                {
                    throw new FrameworkAssertion("Message:"+message + ", Expected Css Value '" + value + "'" );
                }
            }
            else
            {
                base.AssertCssValue(element, css, value, message);
            }
        }

        public void AssertClockStyle(string css, string value, string message)
        {
            AssertCssValue(Clock, css, value, message);
        }

        public void AssertListStyle(string css, string value, string message)
        {
            // The style is read from the nearest ancestor that matches the wrapper selector, not
            // from the list itself.
            var listWrapper = TimePickerLayer.FindParent(".ui-timepicker-wrapper");
            AssertCssValue(listWrapper, css, value, message);
        }

        public void AssertLayoutStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message);
        }
    
        public bool ClockHasClass(string className)
        {
            // The class is read from the span inside the clock element, not from the clock
            // container.
            return Clock.FindElement(By.TagName("span")).HasClass(className);
        }

        public bool UpArrowHasClass(string className)
        {
            return UpArrow.HasClass(className);
        }

        public bool DownArrowHasClass(string className)
        {
            return DownArrow.HasClass(className);
        }

        public bool ListHasClass(string className)
        {
            return TimePickerLayer.HasClass(className);
        }

        public bool TextBoxHasClass(string className)
        {
            return TxtBox.HasClass(className);
        }

        public void SetCursorPosition(int position)
        {
            // Runs jQuery in the page to find the input inside the control layout. It collapses
            // the selection to one index so the caret sits there, and position 3 puts the caret
            // after the third character. It then clicks the input.
            _driver.ExecuteScript(
                $"var input = $(arguments[0]).find(\"{CssSelector}\"); input[0].setSelectionRange({position},{position}); input.click();",
                ControlLayoutElement);
        }

        public void ClickUpArrow()
        {
            UpArrow.Click();
        }

        public void ClickDownArrow()
        {
            DownArrow.Click();
        }

        public void OpenToolTipForText(string text)
        {
            // Setting Text types the value, and the wait then gives the tooltip up to 5 seconds to
            // appear.
            Text = text;
            WaitUntil(() => SuggestionTooltip.GetToolTip() != null, TimeSpan.FromSeconds(5));
        }

        public bool ToolTipHasSuggestion(TimeSpan expectedtimeSpan)
        {
            string[] suggestions = SuggestionTooltip.GetSuggestion();
            if (suggestions.Length > 0)
            {
                // Parses the whole text, AM/PM included, so afternoon times keep their 24-hour hour.
                // A failed parse leaves TimeSpan.Zero, which is then compared as if it were the
                // suggestion.
                DateTime.TryParse(suggestions[0], out DateTime suggestedDateTime);
                return IsTimeEqual(expectedtimeSpan, suggestedDateTime.TimeOfDay);
            }
            return false;
        }

        /// <summary>
        /// True when the hours match and the first span's minutes minus the second's is below 2;
        /// 10:05 against 10:04 gives 1 and matches, and seconds are ignored.
        /// </summary>
        private bool IsTimeEqual(TimeSpan time1, TimeSpan time2)
        {
            return time1.Hours == time2.Hours && time1.Minutes-time2.Minutes<2;
        }
        public bool HasTimeSpanValue(TimeSpan expectedTime)
        {
            // A failed parse leaves DateTime.MinValue, so the time compared becomes midnight.
            DateTime.TryParse(Text, out DateTime actualDateTime);
            return IsTimeEqual(expectedTime, actualDateTime.TimeOfDay);
        }

        public TimeSpan GetSuggestedTime()
        {
            // Reads only the first suggestion and parses it the same way as ToolTipHasSuggestion
            // does.
            DateTime.TryParse(SuggestionTooltip.GetSuggestion()[0], out DateTime suggestedDateTime);
            return suggestedDateTime.TimeOfDay;
        }
    }
}
