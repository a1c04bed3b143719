/*
 * Models the entity details area inside a slider, bound to the container element it is given. It
 * checks the title and exposes an action bar, an action menu and header panels found by title. The
 * validations and properties panels are cached, but a new instance is built whenever the cached
 * one reports that it is no longer loaded.
 */
using OpenQA.Selenium;

using OpenQA.Selenium.Support.UI;

using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PageControls;

namespace JaltaTec.UnitTests.Web.PageModels.Sliders
{
    public class EntityDetailsPanel : BasePage
    {
        private ValidationsPanel validationsPanel;
        private PropertiesPanel propertiesPanel;

        public EntityDetailsPanel(BasePage page, IWebElement container) : base(page)
        {
            EntityDetailsContainer = container;
        }

        public IWebElement EntityDetailsContainer { get; private set; }

        public EntityDetailsPanel AssertEntityTitle(string expectedTitle)
        {
            IWebElement titleHolder = null;
            // Polls for up to 10 seconds because the title may appear after the container itself.
            WaitUntil(() =>
            {
                titleHolder = EntityDetailsContainer.FindElementSafe(By.ClassName("dp-entitydetails__title"));
                return titleHolder != null;
            }, TimeSpan.FromSeconds(10));

            string actualTitle = titleHolder.Text.Trim();
            // The title is trimmed and compared case-insensitively, so "Order" matches "ORDER ".
            FrameworkUnitTestAssertion.Assert(expectedTitle.Equals(actualTitle, StringComparison.OrdinalIgnoreCase), "Fail: Entity title does not match on report slider(Big Details Layer), " +
                "Expected: " + expectedTitle + ", Actual: " + actualTitle);

            return this;
        }

        public BaseActionBar ActionBar
        {
            // A new action bar is created on each access, using the action bar element found
            // inside this container.
            get => new BaseActionBar(this, EntityDetailsContainer.FindElementSafe(By.ClassName("dpc-action-bar")));
        }

        public EntityDetailsActionsMenu ActionMenu
        {
            // The menu is built from the driver and not from this container.
            get => new EntityDetailsActionsMenu(_driver);
        }

        public HeaderPanel GetHeaderPanelByName(string name)
        {
            return new HeaderPanel(this, name);
        }

        public ValidationsPanel ValidationsPanel
        {
            get
            {
                // Rebuilding runs the title lookup again, so a panel that is no longer displayed
                // is found afresh instead of being reused.
                if (validationsPanel == null || !validationsPanel.IsPanelLoaded)
                {
                    validationsPanel = new ValidationsPanel(this);
                }
                return validationsPanel;
            }
        }

        public PropertiesPanel PropertiesPanel
        {
            get
            {
                if (propertiesPanel == null || !propertiesPanel.IsPanelLoaded)
                {
                    propertiesPanel = new PropertiesPanel(this);
                }
                return propertiesPanel;
            }
        }
    }
}
