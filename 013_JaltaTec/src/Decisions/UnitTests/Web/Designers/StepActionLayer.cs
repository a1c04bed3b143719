using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace Decisions.UnitTests.Web.Designers
{
    /// <summary>
    /// Class Representing Action Layer of the steps of Flow, Subflow, Business Rule default and composite steps.
    /// Here, actions are at the corner of the step. When a particular step is selected
    /// represting the action which can be performed a particular step.
    /// [ For example  Open SubFlow, Download SubFlow, Unlink ].
    /// </summary>
    public class StepActionLayer
    {
        private readonly IWebElement containerElement;
        private readonly BaseSubPage basePage;

        internal StepActionLayer(IWebElement containerElement, BaseSubPage page)
        {
            basePage = page;
            this.containerElement = containerElement;
        }

        /// <summary>
        /// Searched fresh on each access because the layer is rebuilt whenever the selection
        /// changes.
        /// </summary>
        private IWebElement ActionLayer => containerElement.FindElementSafeWithWait(By.ClassName("dp-selection-layer"));

        private IWebElement[] AllActions => ActionLayer.FindElementsSafe(By.TagName("a")).ToArray();

        /// <summary>
        /// Selects the simple action on a step. ( Example "Open Sub Flow", "Add to Global Variables Sheet", "Expand", "Unlink" )
        /// Note: For the advanced action on step ( Example "Open Sub Flow", "Open Mock Data Sheet " etc.) - those are extended from the simple actions.
        /// So we should not use this method to select advanced action on the step.
        /// </summary>
        /// <param name="actionName"> The name of the action ( Example literal "Open Sub Flow", "Add to Global Variables Sheet", "Expand", "Unlink" ).</param>
        public void SelectActionOnStep(string actionName)
        {
            IWebElement action = null;
            basePage.DoSafeFromStaling(() =>
            {
                basePage.WaitUntil(() =>
                {
                    // Matches by substring, so a short name can hit a longer action that contains
                    // it; the first such action in page order wins.
                    action = AllActions.FirstOrDefault(s => s.Text.Contains(actionName));
                    return action != null;
                });
                // Kept inside the stale-retry block so a layer re-rendered between the find and
                // the click is searched again.
                action.Click();
            });
        }

        /// <summary>
        /// Assert that Step collection has given Actions
        /// </summary>
        public void AssertHasActions(string[] expectedActions)
        {
            // Compares with no wait, in exact page order, count and text.
            var actualActions = AllActions.Select(x => x.Text);
            FrameworkUnitTestAssertion.Assert(actualActions.SequenceEqual(expectedActions), $"Fail: Actions on step selection action layer are not matching, Actual: {string.Join(", ", actualActions)}, Expected: {string.Join(", ", expectedActions)}");
        }
    }
}
