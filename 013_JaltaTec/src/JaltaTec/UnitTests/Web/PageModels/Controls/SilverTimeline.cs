/*
 * Reads and checks a timeline control made of state items under the ".silver-timeline" element.
 * The constructor finds that element once and reuses it. Each query calls States() again, so the
 * results match the page at the time of the call. States are matched by their exact visible text.
 */
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using System.Linq;
using OpenQA.Selenium.Support.PageObjects;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverTimeline : BaseDataControl
    {
        private IWebElement timeline;
        public SilverTimeline(BasePage page, string componentId) : base(page, componentId)
        {
            timeline = FindElementByCss(ControlLayoutElement, ".silver-timeline");
        }

        IWebElement[] States()
        {
            return timeline.FindElements(By.ClassName("radioboxTimeLine")).ToArray();
        }
        IWebElement GetState(string state)
        {
            // Returns null when no item's text equals the given state exactly.
            return States().FirstOrDefault(i => i.Text == state);
        }
        public string GetActiveState()
        {
            // An item counts as active when it contains an element carrying both the active and
            // orange classes.
            return States().FirstOrDefault(i => i.FindElementSafe(By.CssSelector(".active.orange")) != null).Text;
        }
        public int GetNumberOfStates()
        {
            return States().Count();
        }

        public List<string> GetAllStates()
        {
            List<string> states = new List<string>();
            if (States().Length != 0)
            {
                foreach (IWebElement element in States())
                {
                    states = States().Select(t => t.Text).ToList();
                }
            }
            return states;
        }
        public void AssertStates(string failMessage,params string[] states)
        {
            // SequenceEqual compares order as well as content, so the same states in another order
            // fail.
            bool checkState = GetAllStates().SequenceEqual(states);
            if (!checkState)
                throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", states) + ", Actual : " + string.Join(", ", GetAllStates()));
        }
        IWebElement GetStateLabel(string state)
        {
            // Style checks go to the label inside the matching state item rather than to the item
            // itself.
            return GetState(state).FindElementSafe(By.TagName("label"));
        }
        public bool HasFontFamily(string state,string value)
        {
            return HasFontFamily(GetStateLabel(state), value);
        }
        public void AssertStatesStyle(string state, string css, string cssValue, string message)
        {
            AssertCssValue(GetStateLabel(state), css, cssValue, message);
        }
        public void AssertStateContainerStyle(string css, string cssValue, string message)
        {
            AssertCssValue(timeline, css, cssValue, message);
        }

    }
}
