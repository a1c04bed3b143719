/*
 * Models a horizontal step timeline under a given parent. The constructor locates the .tl_timeline
 * root once, and the readers turn its .tl_step elements and its .tl_active step into trimmed text
 * that AssertStates compares.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class HorizontalFolderTimeline : BaseSubPage
    {
        IWebElement timeline;
        public HorizontalFolderTimeline(BasePage page, IWebElement parentElement) : base(page)
        {
            timeline = FindElementByCss(parentElement, ".tl_timeline", true);
        }

        private IWebElement[] States()
        {
            return timeline.FindElements(By.ClassName("tl_step")).ToArray();
        }

        public string GetActiveState()
        {
            // FindElement throws if no step carries tl_active, so this method does not return null
            // or an empty string for a missing active step.
            return timeline.FindElement(By.ClassName("tl_active")).Text.Trim();
        }

        public int GetNumberOfStates()
        {
            return States().Count();
        }

        public List<string> GetAllStates()
        {
            List<string> result = new List<string>();
            if (States().Length != 0)
            {
                foreach (var state in States())
                {
                    // Each pass rebuilds the whole list from a new States() query, giving the
                    // trimmed text of every step in page order; with no steps, the empty list is
                    // returned.
                    result = States().Select(t => t.Text.Trim()).ToList();
                }
            }

            return result;
        }


        public void AssertStates(string failMessage, params string[] states)
        {
            // The comparison is order-sensitive: the same states in a different order fail. The
            // actual list is read again to build the message.
            if (!GetAllStates().SequenceEqual(states))
                throw new FrameworkAssertion(failMessage + ", Expected : " + String.Join(", ", states) + ", Actual : " + String.Join(", ", GetAllStates()));
        }
    }
}
