/*
 * Wraps a designer's right-hand panel: the property grid, its tab toggler and the quick-add area.
 * The isNewRightPanel flag given to the constructor picks one of two sets of selectors, for the
 * new and the old panel markup. Every lookup is scoped to the panel container, which falls back to
 * the whole designer element when the panel is not found. Element lookups are redone on each
 * property access under waits, while the property-grid and quick-add wrappers are cached in
 * fields.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities;

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class RightSidePanel : BaseSubPage
    {
        #region Declaration of Variable
        private readonly IWebElement designer;
        /// <summary>
        /// Read only by Initialize during construction. Changing this field later does not change
        /// the selectors already chosen.
        /// </summary>
        public bool isNewRightPanel;
        private By rightPanelContainerSelector;
        private string panelTogglerClass; 
        private BasePropertyGrid properties = null;
        private QuickAdd quickAdd = null;
        #endregion

        #region CTOR

        public RightSidePanel(RemoteWebDriver driver, IWebElement parentElement, bool isNewRightPanel = false) :
            base(driver)
        {
            designer = parentElement;
            this.isNewRightPanel = isNewRightPanel;
            Initialize();
        }

        #endregion

        #region Properties

        private IWebElement RightPanelContainer
        {
            get
            {
                // Polls for up to 3 seconds. If the panel never appears, the designer element
                // itself is returned, so later searches cover the whole designer.
                IWebElement rightPanelContainer = null;
                WaitUntil(() =>
                {
                    rightPanelContainer = designer.FindElementSafe(rightPanelContainerSelector);
                    return rightPanelContainer != null;
                }, TimeSpan.FromSeconds(3));

                return rightPanelContainer ?? designer;

            }
        }

        private IWebElement PropertyGridContainerToogler
        {
            get
            {
                // Waits up to 10 seconds inside DoSafeFromStaling. The result stays null if no
                // toggler with the current class appears.
                IWebElement propertyGridContainerToogler = null;
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() =>
                    {
                        propertyGridContainerToogler = RightPanelContainer.FindElementSafe(By.ClassName(panelTogglerClass));
                        return propertyGridContainerToogler != null;
                    }, TimeSpan.FromSeconds(10));
                });

                return propertyGridContainerToogler;
            }
        }

        private IWebElement PropertyGridContainer
        {
            get
            {
                // Looked up again on every access with a 15-second wait, rather than cached, so it
                // reflects the current DOM.
                IWebElement propertyGridContainer = null;
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() =>
                    {
                        propertyGridContainer = RightPanelContainer.FindElementSafe(By.ClassName("dpc-property-grid"));
                        return propertyGridContainer != null;
                    }, TimeSpan.FromSeconds(15));
                });
                return propertyGridContainer;
            }
        }

        public BasePropertyGrid Properties
        {
            get
            {
                // The grid wrapper is rebuilt only when missing or stale, so it survives while its
                // element stays attached.
                if (properties == null || properties.IsStale())
                    properties = new BasePropertyGrid(this, PropertyGridContainer);

                // A hidden grid is made visible by clicking its Properties tab before the wrapper
                // is returned.
                if (!PropertyGridContainer.Displayed)
                    Toggle(PropertyGridToggler.Properties);

                return properties;
            }
        }

        public QuickAdd QuickAdd
        {
            get
            {
                // Created once against the container found at that moment and never refreshed
                // afterwards.
                if (quickAdd == null)
                    quickAdd = new QuickAdd(this, RightPanelContainer);
                return quickAdd;
            }
        }

        #endregion

        #region Helper

        public void Toggle(PropertyGridToggler toggle)
        {
            GetTab(toggle).Click();
        }

        private IWebElement GetTab(PropertyGridToggler tab)
        {
            // The enum value's name is used as tab text. A tab matches when its text contains that
            // name, so the first tab with the name as a substring wins. A null toggler makes the
            // lambda return null, which lets the 15-second wait keep retrying.
            var tabName = EnumUtility.GetName(typeof(PropertyGridToggler), tab);
            return _driver.GetWaitableDriver(15).UntilWithoutTimeout(d =>
            {
                return PropertyGridContainerToogler?.FindElementsSafe(By.TagName("li"))
                    ?.FirstOrDefault(i => i.Text.Contains(tabName));
            });
        }

        /// <summary>
        /// A tab counts as open only while it carries the "active" class.
        /// </summary>
        public bool IsPanelActive(PropertyGridToggler panel) => GetTab(panel).HasClass("active");

        public void WaitForLoading()
        {
            // Each poll waits up to 2 for the loader element. The loop ends only once a poll finds
            // no loader.
            WaitableDriver.UntilWithoutTimeout(d =>
            {
                var loader = d.FindElementSafeWithWait(By.ClassName("dpc-property-grid__loader"), 2);
                return loader == null;
            });
        }

        private void Initialize()
        {
            // The new panel is found by class and the old one by id. Each layout also gets its own
            // toggler class.
            if (isNewRightPanel)
            {
                rightPanelContainerSelector = By.ClassName("dpc-designer-panel--right");
                panelTogglerClass = "dpc-panel-toggler";
            }
            else
            {
                rightPanelContainerSelector = By.Id("dp-right-panels-host");
                panelTogglerClass = "dp-panel-toggler";
                
            }
        }
        #endregion

    }
}
