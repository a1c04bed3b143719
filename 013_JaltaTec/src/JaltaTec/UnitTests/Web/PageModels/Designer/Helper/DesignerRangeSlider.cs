/*
 * Page model for the designer's range slider, which the failure message calls the canvas scale.
 * The slider container is found once, with a wait, under the element given at construction. The
 * minus, plus and input elements are looked up inside it on each use: the buttons are clicked a
 * given number of times, and the input's value attribute is checked against an expected number.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;

#nullable enable
namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class DesignerRangeSlider : BaseSubPage
    {
        private IWebElement? sliderContainer = null;

        public DesignerRangeSlider(BasePage page, IWebElement designerRoot) : base(page)
        {
            // Found once here; the button and input lookups below all search inside this
            // container.
            sliderContainer = designerRoot.FindElementSafeWithWait(By.ClassName("dp-designer-range-slider"));
        }

        private IWebElement? MinusButton =>
            sliderContainer.FindElementSafeWithWait(By.ClassName("dp-designer-range-slider__button--minus"));

        private IWebElement? PlusButton =>
            sliderContainer.FindElementSafeWithWait(By.ClassName("dp-designer-range-slider__button--plus"));

        private IWebElement? SliderInput =>
            sliderContainer.FindElementSafeWithWait(By.ClassName("dp-designer-range-slider__input"));

        /// <summary>
        /// Finds the minus button once and clicks it the requested number of times, so
        /// ClickMinus(3) clicks three times and zero or a negative count clicks nothing.
        /// </summary>
        public void ClickMinus(int times = 1)
        {
            var target = MinusButton;

            for (int i = 0; i < times; i++)
            {
                target.Click();
            }
        }

        /// <summary>
        /// Same pattern as ClickMinus, using the plus button.
        /// </summary>
        public void ClickPlus(int times = 1)
        {
            var target = PlusButton;

            for (int i = 0; i < times; i++)
            {
                target.Click();
            }
        }

        public void AssertSliderValue(double expectedScale)
        {
            // The value attribute is converted to a double and compared exactly, so an expected
            // 1.5 passes only when the parsed value is exactly 1.5.
            var sliderValue = Convert.ToDouble(SliderInput.GetAttribute("value"));

            FrameworkUnitTestAssertion.Assert(sliderValue.Equals(expectedScale), string.Format("Fail: Canvas Scale not matching, Expected: {0}, Actual: {1}", expectedScale, sliderValue));
        }
    }
}
