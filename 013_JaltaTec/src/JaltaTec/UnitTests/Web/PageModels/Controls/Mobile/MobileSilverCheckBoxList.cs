/*
 * Page model for a mobile checkbox list drawn as flip-switch togglers, each identified by the text
 * of its inner label. Only displayed toggle-btn elements count, and a toggler is treated as
 * selected when it contains a ui-flipswitch-active element. Lookups run through DoSafeFromStaling
 * and are repeated on every check. The assertions poll WaitUntil, then read the page again to
 * decide and report.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json.Linq;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Mobile
{
    public class MobileSilverCheckBoxList : BaseDataControl
    {
        public MobileSilverCheckBoxList(BasePage page, string componentId) : base(page, componentId) { }

        private IWebElement[] GetAllTogglers()
        {
            IWebElement[] toggler = null;
            DoSafeFromStaling(() =>
            {
                toggler = ControlLayoutElement.FindElementsSafe
                    (By.ClassName("toggle-btn"))
                    .Where(i => i.Displayed).ToArray();
            });
            return toggler;

        }
        private IWebElement GetToggler(string label)
        {
            // Matches the label exactly. With no match the result is null, so ClickOnToggler needs
            // a visible toggler with that label.
            return GetAllTogglers().FirstOrDefault(i => i.FindElementSafe(By.TagName("label")).Text.Equals(label));
        }
        private string[] GetAllTogglerLabel()
        {
            return GetAllTogglers().Select(i => i.FindElementSafe(By.TagName("label")).Text).ToArray();
        }
        public void AssertHasTogglers(string[] labels, string failMessage, int timeOut = 5)
        {
            DoSafeFromStaling(
            () =>
            {
                // SequenceEqual compares in page order, so expected labels must follow the visible
                // order, and duplicates must appear as often as on the page.
                WaitUntil(() => GetAllTogglerLabel().SequenceEqual(labels), TimeSpan.FromSeconds(timeOut));
                // The final check reads the labels again instead of using the poll's outcome, so
                // the verdict reflects the page after waiting.
                if (!GetAllTogglerLabel().SequenceEqual(labels))
                    throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", labels)
                        + ", Actual : " + string.Join(", ", GetAllTogglerLabel()));
            });
        }
        public void ClickOnToggler(string label)
        {
            GetToggler(label).Click();
        }
        private IWebElement[] GetAllSelectedToggler()
        {
            IWebElement[] selectedToggler = null;
            DoSafeFromStaling(() =>
            {
                selectedToggler = GetAllTogglers().Where(i =>
               i.FindElementSafe(By.ClassName("ui-flipswitch-active")) != null).ToArray();
            });
            return selectedToggler;
        }
        public void AssertSelectedTogglerCount(int expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            // The optional wait is passed on unchanged, leaving WaitUntil's handling of null to
            // decide the timeout.
            WaitUntil(() => GetAllSelectedToggler().Count() == expectedValue, wait);
            if (!(GetAllSelectedToggler().Count() == expectedValue))
                throw new FrameworkAssertion(
                        $"Error: {errorMessage} Expected: {expectedValue} and Actual:{GetAllSelectedToggler().Count()}"
                    );

        }
        public void AssertSelectedTogglers(string[] selectedLabels, string failMessage, int timeOut = 5)
        {
            bool result = false;
            string[] actualSelectedLabels = GetAllTogglers().Where(i =>
                         i.FindElementSafe(By.ClassName("ui-flipswitch-active")) != null)
                         .Select(i => i.FindElementSafe(By.TagName("label")).Text).ToArray();
            // Each attempt rebuilds the selected labels in page order and stores them, so the
            // failure message shows the last list compared. For example, expecting ["A","B"] fails
            // while only "A" is active.
            WaitUntil(() => result = (actualSelectedLabels = GetAllTogglers().Where(i =>
                         i.FindElementSafe(By.ClassName("ui-flipswitch-active")) != null)
                         .Select(i => i.FindElementSafe(By.TagName("label")).Text).ToArray()).SequenceEqual(selectedLabels), TimeSpan.FromSeconds(timeOut));
            if (!result) throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", selectedLabels)
                                                    + ", Actual : " + string.Join(", ", actualSelectedLabels));
        }
    }
}
