/*
 * Models the date-range filter control. It finds the control's container when constructed, opens
 * its layer, reads the selected filter label and applies the choice. The layer is exposed as a
 * CommonDateRangeFilter located inside the callout body, cached, and rebuilt when missing or
 * stale. A typical sequence is OpenLayer, then working in DateRangeFilterLayer, then Apply.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Common
{
    public class DateRangeFilter : BasePage
    {
        private CommonDateRangeFilter dateRange;
        private IWebElement containerDiv = null;

        public DateRangeFilter(BasePage page) : base(page) 
        {
            containerDiv = WebTestsHelper.GetWaitableDriver(this._driver, 5).GetElementByCssSelector(".dpc-date-range-filter", false);
        }

        #region Elements

        IWebElement OpenLayerButton { get => containerDiv.FindElementSafe(By.ClassName("dpc-date-range-filter__open-btn")); }

        #endregion

        #region Actions

        public void OpenLayer() => OpenLayerButton.Click();

        #endregion

        #region Sub Controls

        public CommonDateRangeFilter DateRangeFilterLayer
        {
            get
            {
                // Rebuilds the layer wrapper when it was never created or its element has gone
                // stale, for example after the layer closed and reopened.
                if (dateRange == null || dateRange.IsStale)
                    dateRange = new CommonDateRangeFilter(this, new CalloutLayer().BodyCssSelector + " .dpc-date-filter-layer");

                return dateRange;
            }
        }

        #endregion

        #region Asserts

        public string SelectedFilter { get => OpenLayerButton.Text; }

        public bool IsCorrectFilterSelected(string filterText, int timeout = 10)
        {
            bool result = false;
            // Compares ignoring case and polls for up to timeout seconds, which is 10 by default.
            WaitUntil(() => result = this.SelectedFilter.Equals(filterText, System.StringComparison.OrdinalIgnoreCase), TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void Apply()
        {
            // Looks the button up across the whole page on each call rather than inside
            // containerDiv.
            WebTestsHelper.GetWaitableDriver(this._driver, 5).GetElementByCssSelector(".dpc-date-range-filter__button", false).Click();
        }

        #endregion

    }
}
