/*
 * Page model for a slider control. The constructor finds the container, then the bar inside it,
 * then the draggable handle inside the bar, and keeps all three for later calls. The handle's
 * current value is read from a tooltip element located by the component id. Tick marks are labels
 * on the bar, matched by their exact text. Position checks poll with WaitUntil, comparing either
 * the tooltip text or the horizontal pixel positions of the handle and a tick mark.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverSlider : BaseDataControl
    {
        IWebElement sliderContainer;
        IWebElement sliderBar;
        IWebElement slider;
        public SilverSlider(BasePage page, string componentId) : base(page, componentId)
        {
            sliderContainer = ControlLayoutElement.FindElementSafe(By.ClassName("silver-slider-container"));
            sliderBar = sliderContainer.FindElementSafe(By.ClassName("silver-slider"));
            slider = sliderBar.FindElementSafe(By.ClassName("ui-slider-handle"));
        }

        public string SliderAtPosition()
        {
            // The tooltip is found by id SliderToolTip_ followed by the component id, and its
            // innerText is taken as the current position.
            IWebElement el = FindElementByCss("#SliderToolTip_" + ComponentId);
            return el.GetAttribute("innerText");
        }

        /// <summary>
        /// Waits until timeout to match the SliderAtPosition with setSliderText
        /// </summary>
        /// <param name="sliderText"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool MatchSliderPosition(string sliderText, int timeout = 5)
        {
            // timeout is in seconds. result holds the outcome of the last poll and is returned to
            // the caller instead of being asserted.
            bool result = false;
            WaitUntil(() =>
            {
                result = (SliderAtPosition().Equals(sliderText));
                return result;
            }, timeout: TimeSpan.FromSeconds(timeout));
            return result;
        }

        public override bool IsActive()
        {
            return IsElementActiveWithWait(slider);
        }
        private IWebElement[] GetTickMarks() => sliderBar.FindElementsSafe(By.ClassName("slider-tick-mark-main-text")).ToArray();

        /// <summary>
        /// True only when the container has the scale-container class and at least one tick label
        /// exists.
        /// </summary>
        public bool HasScale() => sliderContainer.HasClass("scale-container") && GetTickMarks().Length > 0;

        /// <summary>
        /// Returns the first label whose text equals tickMarkText exactly, or null when none does.
        /// </summary>
        private IWebElement GetTickMark(string tickMarkText) => GetTickMarks().FirstOrDefault(i => i.Text == tickMarkText);

        public void ClickOnTickMark(string tickMarkText)
        {
            GetTickMark(tickMarkText).Click();
        }

        public void AssertTickMarks(string[] expectedTickMarks,string failMessage)
        {
            var actualTickMark = new List<string>();
            foreach (var mark in GetTickMarks())
            {
                actualTickMark.Add(mark.Text);
            }
            // Compares both text and order, so the same labels in a different order fail.
            if (!actualTickMark.SequenceEqual(expectedTickMarks))
                throw new FrameworkAssertion($"{failMessage}, Expected Tick Marks : {string.Join(", ", expectedTickMarks)}, Actual Tick Marks : {string.Join(", ", actualTickMark)}");
        }

        /// <summary>
        /// Assert the slider position at the tickmark.
        /// slider location & tickmark locations are slightly differ. need to tolreate 12px difference
        /// </summary>
        public void SliderIsAtTickMark(string tickMarkText, string failMessage, int timeout = 5)
        {
            bool result = false;
            double sliderLocation = 0;
            double tickMarkLocation = 0;
            WaitUntil(() =>
            {
                // Both positions are read again on every poll, because the handle may still be
                // moving.
                sliderLocation = slider.Location.X;
                // Measures the tick-mark sibling of the label, not the label itself.
                tickMarkLocation = GetTickMark(tickMarkText).FindSibling(".dp-slider__tickmark").Location.X;
                double differenceInLocation = tickMarkLocation - sliderLocation;
                // Passes when the tick lies from 0 up to but not including 12 pixels to the right
                // of the handle's left edge. Tick X 200 with handle X 195 gives 5 and passes;
                // handle X 205 gives -5 and fails; handle X 188 gives 12 and fails.
                result = differenceInLocation < 12 && differenceInLocation >= 0;
                return result;
            }, timeout: TimeSpan.FromSeconds(timeout));
            // The exception reports the last positions read during the wait.
            if (!result)
                throw new FrameworkAssertion($"{failMessage}, slider's 'X' location is '{sliderLocation}' and TickMark's 'X' location is '{tickMarkLocation}'.");
        }

        public void AssertSliderBarCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(sliderBar, css, cssValue, message, includeTolorableMargin: true);
        }

        public bool HasFontFamily(string value) => HasFontFamily(sliderBar, value);

        public void AssertSliderCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(slider, css, cssValue, message, includeTolorableMargin: true);
        }
    }
}
