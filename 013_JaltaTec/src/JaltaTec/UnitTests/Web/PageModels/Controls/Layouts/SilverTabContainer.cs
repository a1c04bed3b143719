/*
 * Page-object for a tab container layout. It passes tab-level work to a TabControl built around
 * the current ".dp-tabs" element. It also drops a dragged item onto the visible tab panel and
 * fetches a component inside a named tab.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.Events;
using System.Drawing;
using static JaltaTec.UnitTests.Web.Extenders.WebDriverExtender;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverTabContainer : BaseLayout
    {
        TabControl tabControl = null;
        public SilverTabContainer(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// Finds the element again on every access rather than holding a reference.
        /// </summary>
        private IWebElement TabContainer => FindElementByCss(ControlLayoutElement, ".dp-tabs", true);

        /// <summary>
        /// The TabControl is created on each access, holding the container element
        /// found at that moment.
        /// </summary>
        public TabControl TabControl
        {
            get
            {
                tabControl = new TabControl(_driver, TabContainer);
                return tabControl;
            }
        }

        public override void PerformDrop(Actions action, Point cordinate)
        {
            IWebElement target = null;

            // First waits until a visible tab panel is found and displayed, then moves the drag
            // onto it and releases. After that it waits until a freshly found container is no
            // longer stale.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() => 
                {
                    target = WaitableDriver.GetElementByCssSelector(TabContainer, ".ui-tabs-panel:visible");
                    return target != null && target.Displayed;
                });
                action.MoveToElement(target).Release().Build().Perform();
            });
            WaitUntil(() => !TabContainer.IsStale());
        }

        public T GetControlInTab<T>(string tabName, string componentId) where T : BaseControl
        {
            return this.TabControl.GetControlInTab<T>(tabName, (IWebElement tabArea) =>
            {
                // The tab area element passed in is not used; the component is looked up by id
                // through this layout.
                var component = this.GetComponentByID<T>(componentId);
                return component;
            });
        }
    }
}
