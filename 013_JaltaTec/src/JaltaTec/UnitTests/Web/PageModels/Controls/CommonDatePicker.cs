/*
 * Page model for a date-picker text input. When built with a component id, it records the
 * background and border CSS of its validation holder, and AssertValidationStylesHasGone later
 * compares the current styles against that record. Calendar and tooltip work is passed on to a
 * DateControl. The style assertions can target the text box, the calendar, the validation holder
 * or the layout element. With the constructor that takes only a page, DateControl stays null and
 * the recorded style set stays empty.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class CommonDatePicker : BaseTextInputControl
    {
        private IWebElement validationHolder;
        public DateControl DateControl { get; }

        private Dictionary<string, string> validationHolderOriginalStyle = new Dictionary<string, string>();

        public CommonDatePicker(BasePage page) : base(page)
        {
        }

        public CommonDatePicker(BasePage page, string componentId) : base(page, componentId)
        {
            var el = ControlLayoutElement.FindElementSafe(By.ClassName("validation-Holder"));
            // If there is no "validation-Holder" child, the layout element itself is used as the
            // validation holder.
            validationHolder = el ?? ControlLayoutElement;
            // The styles are recorded at construction, so AssertValidationStylesHasGone compares
            // against whatever styles were showing when the page model was created.
            foreach (var cssProp in CssProperties())
            {
                validationHolderOriginalStyle.Add(cssProp, validationHolder.GetCssValue(cssProp));
            }

            this.DateControl = new DateControl(page, TxtBox, ControlLayoutElement);
        }

        public void AssertValidationStylesHasGone(string msg)
        {
            foreach (var pair in validationHolderOriginalStyle)
            {
                AssertStyle(pair.Key, pair.Value, msg, validationHolder);
            }
        }

        public bool HasValidationWithMsg(string msg)
        {
            var hasValidation = false;
            // Each outer poll can spend up to 5 seconds in HasValidationWithMessage, inside an
            // outer limit of 10 seconds.
            WaitUntil(() =>
            {
                hasValidation = HasValidationWithMessage(msg, TimeSpan.FromSeconds(5));
                return hasValidation;
            }, TimeSpan.FromSeconds(10));
            return hasValidation;
        }

        public virtual bool ToolTipHasInvalidDateFormatSuggestion()
        {
            return DateControl.ToolTipHasInvalidDateFormatSuggestion();
        }

        public void AssertStyle(string cssProp, string value, string msg, IWebElement element = null)
        {
            // A null element falls back to the layout element; AssertCalendarStyle passes null
            // when OpenAndFetchCalendar returns null, so in that case the layout element is
            // checked instead.
            if (element != null)
            {
                AssertCssValue(element, cssProp, value, msg);
            }
            else
            {
                AssertCssValue(ControlLayoutElement, cssProp, value, msg);
            }
        }

        public void AssertTextBoxStyle(string cssProp, string value, string msg)
        {
            AssertStyle(cssProp, value, msg, TxtBox);
        }

        public void AssertCalendarStyle(string cssProp, string value, string msg)
        {
            var calendar = DateControl.OpenAndFetchCalendar()?.FindElement(By.ClassName("ui-datepicker"));
            AssertStyle(cssProp, value, msg, calendar);
        }

        public void AssertCustomValidationSyle(string cssProp, string value, string msg)
        {
            AssertStyle(cssProp, value, msg, validationHolder);
        }

        public string GetTextBoxStyle(string cssProp)
        {
            return TxtBox.GetCssValue(cssProp);
        }

        /// <summary>
        /// Thirteen longhand properties: the background color plus the color, style and width of
        /// each of the four borders.
        /// </summary>
        private string[] CssProperties()
        {
            return new[]
            {
                "background-color",
                "border-top-color", "border-right-color", "border-bottom-color", "border-left-color",
                "border-top-style", "border-right-style", "border-bottom-style", "border-left-style",
                "border-top-width", "border-right-width", "border-bottom-width", "border-left-width"
            };
        }
    }
}
