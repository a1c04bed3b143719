/*
 * A page model for an app details screen in browser UI tests. Back and Install resolve components
 * by fixed IDs. AssertTitle and HasDescription poll the page through WaitUntil and keep the last
 * value they saw, so they can report it after the wait ends.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class AppDetailsPage : BaseSubPage
    {
        public AppDetailsPage(BasePage page) : base(page) { }


        /// <summary>
        /// Switches the component's ButtonType to Link before clicking, so the click goes through
        /// that button mode.
        /// </summary>
        public void Back()
        {
            RunFlow back = GetComponentByID<RunFlow>("32b4fccb-e654-44d5-915c-c74bcb314796");
            back.ButtonType = ButtonType.Link;
            back.Click();
        }

        public SilverSubDataFlowButton Install =>
            GetComponentByID<SilverSubDataFlowButton>("dcf808be-ae9e-4f2b-80a6-bdcd449b2a54");

        public void AssertTitle(string expectedTitle, string failMessage, int timeout = 5)
        {
            // Declared outside the lambda so the failure message shows the last title read, not
            // the expected one.
            string actualTitle = null!;
            var result = false;
            WaitUntil(() =>
            {
                actualTitle = GetElementByCss(".app-details-header h1").Text;
                // The assignment records each poll's outcome, and the assertion reads it after the
                // wait. A timeout therefore fails with the last mismatching title rather than
                // passing silently.
                return result = actualTitle == expectedTitle;
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, failMessage + $", expected '{expectedTitle}' but getting '{actualTitle}'.");
        }

        public bool HasDescription(int timeout = 5)
        {
            var result = false;
            WaitUntil(() =>
            {
                IWebElement? element = GetElementByCss(".app-description");
                return result = element is not null && element.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            // Returns the last polled state. False means the description never showed as displayed
            // within the timeout.
            return result;
        }
    }
}
