/*
 * Locates a collapsible header panel in the details slider from its title text. Panel, header,
 * body and toggle button are found again from the title element on every access, so they always
 * reflect the current DOM. A panel counts as expanded when its body has a nonzero height and as
 * collapsed when the height is zero. ValidationsPanel and PropertiesPanel fix the title and add
 * lookups on the panel body. PropertiesPanel reads its property titles once, when it is
 * constructed.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Sliders
{
    public class HeaderPanel : BaseSubPage
    {
        /// <summary>
        /// The null-conditional returns null when no title was found, and IsPanelLoaded then
        /// reports false. The other element properties read Panel directly.
        /// </summary>
        private IWebElement Panel
        {
            get => panelbyTitle?.FindParent(".dp-header-panel");
        }

        private IWebElement HeaderContainer
        {
            get => Panel.FindElementSafe(By.ClassName("dp-header-panel__header"));
        }
        protected IWebElement BodyContainer
        {
            get => Panel.FindElementSafe(By.ClassName("dp-header-panel__body"));
        }
        private IWebElement ExpandCollapseButton
        {
            get => HeaderContainer.FindElementSafe(By.ClassName("dp-header-panel__action"));
        }

        string panelName = string.Empty;

        private IWebElement panelbyTitle;

        public HeaderPanel(BasePage page, string name) : base(page)
        {
            // Waits up to 5 seconds. For the name "Validation" the selector is
            // ".dp-header-panel__title:contains('Validation')".
            panelbyTitle = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(_driver, 5), ".dp-header-panel__title:contains('" + name + "')", false);
            panelName = name;
        }

        public HeaderPanel AssertPanelLoaded()
        {
            FrameworkUnitTestAssertion.Assert(IsPanelLoaded, "'" + panelName + "' panel is not loaded on report slider(Big Details Layer).");
            return this;
        }

        public bool IsPanelLoaded
        {
            get => Panel != null && Panel.Displayed;
        }

        public HeaderPanel AssertBodyText(string text)
        {
            string bodyText = BodyContainer.Text;
            // This is a substring check, so the body only has to include the expected text.
            FrameworkUnitTestAssertion.Assert(bodyText.Contains(text), " Correct text is not displayed under " + panelName + " panel on report slider(Big Details Layer), expected text contains '" + text + "' but Text is '" + bodyText + "'.");
            return this;
        }

        public HeaderPanel ToggleExpandCollapse()
        {
            // The button is looked up again on each poll, and it must be visible before the click.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() => ExpandCollapseButton != null && ExpandCollapseButton.Displayed, TimeSpan.FromSeconds(10));
                ExpandCollapseButton.Click();
            });
            return this;
        }

        public HeaderPanel AssertPanelExpanded()
        {
            bool isExpanded = false;
            this.WaitUntil(() => {
                // The check polls for up to 5 seconds, and the value from the last poll is
                // asserted. A body with any height above zero counts as expanded.
                isExpanded = BodyContainer.Size.Height > 0;
                return isExpanded;
            }, TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.Assert(isExpanded, " " + panelName + " Panel is not expanded on report slider(Big Details Layer).");
            return this;
        }

        public HeaderPanel AssertPanelCollapsed()
        {
            bool isCollapsed = false;
            this.WaitUntil(() =>
            {
                // The panel counts as collapsed only when the body height is exactly zero.
                isCollapsed = BodyContainer.Size.Height == 0;
                return isCollapsed;
            }, TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.Assert(isCollapsed, " " + panelName + " Panel is not collapsed on report slider(Big Details Layer).");
            return this;
        }
    }

    public class ValidationsPanel : HeaderPanel
    {
        public ValidationsPanel(BasePage page) : base(page, "Validation")
        {

        }

        /// <summary>
        /// The validation entries are queried again on each access, so the result reflects the
        /// current DOM.
        /// </summary>
        public IWebElement[] AllValidations => BodyContainer.FindElementsSafe(By.ClassName("dp-entitydetails-validation")).ToArray();

        public void AssertValidationByType(Welnotec.Components.ValidationIssueType validationType, string validationMsg)
        {
            // The message must match the element's trimmed text exactly.
            IWebElement validationElement = AllValidations.FirstOrDefault((x) => x.Text.Trim() == validationMsg);
            FrameworkUnitTestAssertion.AssertNotNull(validationElement, "Fail: No validation found having message: '" + validationMsg + "'");
            IWebElement icon = validationElement.FindElementSafe(By.ClassName("dp-entitydetails-validation__icon"));
            // Error expects the fatal icon class and Warning expects the warning class. Any other
            // type is checked only for the message being present.
            if (validationType == Welnotec.Components.ValidationIssueType.Error)
                FrameworkUnitTestAssertion.Assert(icon.HasClass("dp-entitydetails-validation__icon--fatal"), "Fail:'" + validationMsg + "' is expected to be Fatal type");
            else if (validationType == Welnotec.Components.ValidationIssueType.Warning)
                FrameworkUnitTestAssertion.Assert(icon.HasClass("dp-entitydetails-validation__icon--warning"), "Fail:'" + validationMsg + "' is expected to be Warning type");
        }
    }

    public class PropertiesPanel : HeaderPanel
    {
        /// <summary>
        /// This is a snapshot taken in the constructor, so properties rendered later are not seen
        /// until a new instance is built.
        /// </summary>
        IWebElement[] propertyNames;
        public PropertiesPanel(BasePage page) : base(page, "Properties")
        {
            propertyNames = BodyContainer.FindElementsSafe(By.ClassName("dpc-properties-panel__title")).ToArray();
        }

        public bool HasProperty(string propertyName)
        {
            // The match uses the element's title attribute exactly, not its visible text.
            return propertyNames.FirstOrDefault((x) => x.GetAttribute("title") == propertyName) != null;
        }

        public void AssertPropertyValue(string propName, string propValue)
        {
            IWebElement propNameElement = propertyNames.FirstOrDefault((x) => x.GetAttribute("title") == propName);

            // The value is read from the sibling of the matched title element, trimmed, and
            // compared exactly.
            IWebElement propValueElement = propNameElement.FindSibling(".dpc-properties-panel__value");
            string actualValue = propValueElement.Text.Trim();
            FrameworkUnitTestAssertion.Assert(actualValue == propValue, "Fail: Property '" + propName + "' does not have expected value, "+
                "Expected: " + propValue + ", Actual: " + actualValue);

        }

    }
}
