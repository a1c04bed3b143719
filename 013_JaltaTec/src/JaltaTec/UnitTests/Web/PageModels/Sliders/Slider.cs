/*
 * Base page object for the portal slider. The constructor finds the slider container once, waiting
 * up to 10 seconds, and every other member works inside that element. Closing is detected by the
 * container going stale, meaning the element has been removed from the DOM. The class also builds
 * a property grid scoped to the slider on first use and clicks the flow input dialog's Run and
 * Cancel buttons.
 */
using OpenQA.Selenium;

using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;

namespace JaltaTec.UnitTests.Web.PageModels.Sliders
{
    public class Slider : BaseSubPage
    {
        // main element on layer of modal
        public IWebElement SliderContainer { get; set; }
        private BasePropertyGrid propertyGrid = null;

        public Slider(BasePage page) : base(page)
        {
            // The container can be null when no slider appears within the wait, and
            // AssertSliderDisplayed treats null as not displayed.
            SliderContainer = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(_driver, timeoutSeconds: 10), ".dpc-portal-slider", false);
        }

        public Slider AssertSliderDisplayed(bool condition = true, string failMessage = null)
        {
            // Verification of slider load
            WaitUntilSpinnerGone();
            bool result = false;
            // With condition false the assertion passes when the container is null or hidden, so
            // the same method can check that a slider is absent.
            WaitUntil(() => (result = (SliderContainer != null && SliderContainer.Displayed) == condition));
            FrameworkUnitTestAssertion.Assert(result, $"Fail:{failMessage} Portal slider is loaded = {condition}");
            return this;
        }

        public Slider CloseSlider()
        {
            WaitUntilSpinnerGone();
            var closeIcon = SliderContainer.FindElementSafe(By.ClassName("dpc-portal-slider__close"));
            closeIcon.Click();

            // The wait confirms that the slider was removed after the close click.
            this.WaitUntil(() => SliderContainer.IsStale(), null);

            return this;
        }

        public void AssertSliderClosed(string failMessage = null, int timeout = 5)
        {
            bool result = false;
            // timeout is in seconds. result holds the outcome of the last staleness check.
            this.WaitUntil(() => (result = SliderContainer.IsStale()), TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"Fail:{failMessage} Slider is expected to closed");
        }

        public BasePropertyGrid PropertyGrid
        {
            get
            {
                // The grid is created on first access, scoped to the slider container, and reused
                // after that.
                if (propertyGrid == null)
                    propertyGrid = new BasePropertyGrid(this, SliderContainer);
                return propertyGrid;
            }
        }

        public void Run()
        {
            // ^= matches ids that begin with the prefix, so a button whose id has extra text after
            // the prefix is still found.
            IWebElement run = SliderContainer.FindElementSafe(By.CssSelector("[id^='FlowInputDataDialogRunButton']"));
            run.Click();
        }

        public void Cancel()
        {
            IWebElement cancel = SliderContainer.FindElementSafe(By.CssSelector("[id^='FlowInputDataDialogCancelButton']"));
            cancel.Click();
        }
    }
}
