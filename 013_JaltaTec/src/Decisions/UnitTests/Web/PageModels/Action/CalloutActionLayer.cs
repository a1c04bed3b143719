/*
 * Adapts the base action layer to callout popups by taking its section, menu-container and action
 * selectors from a CalloutLayer. The section selector picks one callout by position through
 * layerIndex, so several open callouts can be told apart.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using Decisions.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace Decisions.UnitTests.Web.PageModels.Action
{
    public class CalloutActionLayer : BaseActionLayer
    {
        private readonly CalloutLayer calloutLayer;
        private readonly int layerIndex;

        protected override string Selectors 
        {
            get
            {
                // Appends an :eq() filter with layerIndex; with the default CalloutLayer, index 1
                // gives ".dpc-callout:eq(1)".
                return $"{calloutLayer.SectionCssSelector}:eq({layerIndex})";
            }
        }

        protected override string MenuContainerSelector
        {
            get
            {
                return calloutLayer.BodyCssSelector;
            }
        }

        protected override By ActionSelector
        {
            get
            {
                return calloutLayer.ActionSelector;
            }
        }

        public CalloutActionLayer(RemoteWebDriver driver, int layerIndex = 0) : base(driver)
        {
            this.layerIndex = layerIndex;
            calloutLayer = new CalloutLayer();
        }

        /// <summary>
        /// layerIndex is not set here, so it keeps its default of 0 and the first matching section
        /// is used.
        /// </summary>
        public CalloutActionLayer(RemoteWebDriver driver, CalloutLayer callout) : base(driver)
        {
            calloutLayer = callout;
        }

    }
}
