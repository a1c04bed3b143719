/*
 * Page model for a duration editor with separate days, hours, minutes and seconds inputs, found
 * inside the holder element given to the constructor. Each field is looked up anew on every
 * access, trying the id of the newer layout first and falling back to the older display id, so one
 * model serves both. Setting a field clicks, clears, types and then tabs away. AssertSelectedTime
 * polls the summary text and fails the test when it never matches.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class TimeSpanEditorElement : BasePage
    {
        /// <summary>
        /// Root for all lookups; only this element is kept, never the fields inside it.
        /// </summary>
        private readonly IWebElement holder;

        public TimeSpanEditorElement(BasePage parentPage, IWebElement parentElement) : base(parentPage)
        {
            holder = parentElement;
        }

        private IWebElement SecondsElement
        {
            get {
                // The ?? fallback relies on FindElementSafe giving null for a missing id, e.g.
                // with no seconds-field the disp_seconds input is used.
                return holder.FindElementSafe(By.Id("seconds-field")) ?? holder.FindElementSafe(By.Id("disp_seconds"));
            }
        }

        private IWebElement MinutesElement
        {
            get
            {
                return holder.FindElementSafe(By.Id("minutes-field")) ?? holder.FindElementSafe(By.Id("disp_minutes"));
            }
        }

        private IWebElement HoursElement
        {
            get
            {
                return holder.FindElementSafe(By.Id("hours-field")) ?? holder.FindElementSafe(By.Id("disp_hours"));
            }
        }

        private IWebElement DaysElement
        {
            get
            {
                return holder.FindElementSafe(By.Id("days-field")) ?? holder.FindElementSafe(By.Id("disp_days"));
            }
        }

        public int Seconds
        {
            get
            {
                return Convert.ToInt32(SecondsElement.GetAttribute("value"));
            }
            set
            {
                SetValue(SecondsElement, value.ToString());
            }
        }

        public int Minutes
        {
            get
            {
                return Convert.ToInt32(MinutesElement.GetAttribute("value"));
            }
            set
            {
                SetValue(MinutesElement, value.ToString());
            }
        }

        public int Hours
        {
            get
            {
                return Convert.ToInt32(HoursElement.GetAttribute("value"));
            }
            set
            {
                SetValue(HoursElement, value.ToString());
            }
        }

        public int Days
        {
            get
            {
                return Convert.ToInt32(DaysElement.GetAttribute("value"));
            }
            set
            {
                SetValue(DaysElement, value.ToString());
            }
        }
        
        
        private void SetValue(IWebElement element, string value)
        {
            // Clicking focuses the field before it is cleared; the value arrives as decimal text,
            // e.g. 5 becomes "5", and Tabout runs last to leave the field.
            element.Click();
            element.ClearValue();
            element.SendKeys(value);
            Tabout();
        }

        public void AssertSelectedTime(string time, string failMesage, int timeout = 5)
        {
            string selectedTime = null;
            var result = false;
            // Polls until the text equals the expected string exactly or timeout seconds pass;
            // result and selectedTime keep the last poll, so the failure message shows the text
            // last seen.
            WaitUntil(() =>
            {
                //material support, with Fallback
                selectedTime = (holder.FindElementSafe(By.ClassName("dpc-time-span-editor__selected-time")) 
                        ?? holder.FindElementSafe(By.ClassName("selected-time")))
                    .Text;
                return result = selectedTime.Equals(time);
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMesage}, expected selected time as '{time}' but getting '{selectedTime}'");
        }
    }
}
