/*
 * Action layer for the entity details panel. It inherits its behaviour from BaseActionLayer and
 * only supplies the CSS selector for its container.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Sliders
{
    public class EntityDetailsActionsMenu : BaseActionLayer
    {
        protected override string Selectors
        {
            get => ".dp-entitydetails-actions";
        }
        public EntityDetailsActionsMenu(RemoteWebDriver driver) : base(driver)
        {
        }
    }
}
