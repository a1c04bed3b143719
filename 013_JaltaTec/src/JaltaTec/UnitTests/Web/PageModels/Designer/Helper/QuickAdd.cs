/*
 * Page helper for the quick-add templates gallery in a designer's right-side container. The
 * gallery and its steps are looked up fresh on every access, so stale elements are not reused.
 * Selection waits for a step whose caption contains the name. EnsureHasStep checks once for an
 * exact full-text match, and AssertIsDisplayed waits for any visible gallery.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class QuickAdd
    {
        private readonly IWebElement rightSideContainer;
        private readonly BaseSubPage baseSubPage;
        private SearchBox searchBox = null;

        public QuickAdd(BaseSubPage baseSubPage, IWebElement rightSideContainer)
        {
            this.baseSubPage = baseSubPage;
            this.rightSideContainer = rightSideContainer;
        }

        // if gallery element is staled then poduce new one
        private IWebElement QuickAddGallery
        {
            // Returns the first displayed templates grid, or null when none is visible.
            get
            {
                return this.rightSideContainer.FindElementsSafe(By.ClassName("dp-templates-grid")).FirstOrDefault(s => s.Displayed);
            }
        }

        private IWebElement[] GetAllSteps
        {
            get
            {
                // This is null while no gallery is displayed, which callers must allow for.
                return QuickAddGallery?.FindElements(By.ClassName("dp-selectable-item")).ToArray();
            }
        }

        /// <summary>
        /// The search box is created once, on first use, from the gallery visible at that moment,
        /// and is then reused.
        /// </summary>
        public SearchBox SearchBox => searchBox ??= new SearchBox(this.baseSubPage.GetDriver(), QuickAddGallery);

        public void SelectStep(string stepName)
        {
            // Each poll re-reads the steps and picks the first caption that contains stepName,
            // ignoring case, so "email" matches "Send Email". A null result fails the assertion
            // below before Click is reached.
            var step = this.baseSubPage.GetDriver().GetWaitableDriver(5).UntilWithoutTimeout(d => GetAllSteps?.FirstOrDefault(s => s.FindElementSafe(By.ClassName("caption-label")).Text.Contains(stepName, StringComparison.OrdinalIgnoreCase)));
            FrameworkUnitTestAssertion.AssertNotNull(step, $"Step with name {stepName} is not present in QuickAddGallery");
            step.Click();
        }

        public void EnsureHasStep(string stepName)
        {
            // Unlike SelectStep, this makes a single pass, compares the whole trimmed item text
            // exactly (ignoring case), and needs the gallery to be displayed.
            var hasStep = GetAllSteps.FirstOrDefault(s => s.Text.Trim().Equals(stepName, StringComparison.OrdinalIgnoreCase)) != null;
            FrameworkUnitTestAssertion.Assert(hasStep, $"{stepName} step is not displaying in quick add gallery");
        }

        // asserts is quick add gallery is displayed
        public void AssertIsDisplayed()
        {
            // Waits with the same waitable driver setup as SelectStep until a displayed gallery
            // exists.
            var loaded = this.baseSubPage.GetDriver().GetWaitableDriver(5).UntilWithoutTimeout(d => { return QuickAddGallery != null; });
            FrameworkUnitTestAssertion.Assert(loaded, $"Quick add gallery is not displyed after clicking quick add icon + ");
        }

    }

}
