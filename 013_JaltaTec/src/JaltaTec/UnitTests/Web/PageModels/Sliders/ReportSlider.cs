/*
 * Report-specific slider that adds an entity details panel bound to the slider container. It can
 * close the slider by clicking the overlay outside it, or open the entity in a new window. Closing
 * is confirmed by waiting until the slider container element goes stale.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Sliders
{
    public class ReportSlider: Slider
    {
        private EntityDetailsPanel entityDetails;
        public ReportSlider(BasePage page) : base(page)
        {
        }

        public EntityDetailsPanel EntityDetails {
            get
            {
                // The panel is created once and then reused for the lifetime of this slider
                // instance.
                if(entityDetails == null)
                {
                    entityDetails = new EntityDetailsPanel(this, SliderContainer);
                }
                return entityDetails;
            }
        }

        public void CloseSliderByOutSideClick()
        {
            Actions actions = new Actions(_driver);
            // The pointer moves to the overlay element and clicks there, outside the slider
            // content.
            actions.MoveToElement(WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(_driver, 5), "#ENTITY_DETAILS_ID__overlay", false), 0, 0)
                .Click()
                .Build()
                .Perform();

            this.WaitUntil(() => SliderContainer.IsStale(), null);
        }

        public void OpenInNewWindow()
        {
            IWebElement openInNewWindowElement = null;
            // Waits up to 10 seconds for the button to be displayed. After the click the method
            // blocks until the spinner is gone.
            WaitUntil(() =>
            {
                openInNewWindowElement = SliderContainer.FindElementSafe(By.ClassName("dpc-portal-slider__open-new-window"));
                return openInNewWindowElement != null && openInNewWindowElement.Displayed;
            }, TimeSpan.FromSeconds(10));
            openInNewWindowElement.Click();
            WaitUntilSpinnerGone();
        }
    }
}
