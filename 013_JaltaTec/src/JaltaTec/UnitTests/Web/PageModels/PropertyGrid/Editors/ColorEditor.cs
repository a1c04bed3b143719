/*
 * Clicks the pick and clear buttons of a colour editor field and asserts the computed CSS of its
 * preview swatch, re-reading the swatch inside a five-second wait and asserting on the last value
 * read.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class ColorEditor : BaseEditor
    {
        IWebElement pickBtn;
        IWebElement removeBtn;

        public ColorEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        /// <summary>
        /// Both buttons are found once here and cached; when FieldContainer is null they stay null.
        /// </summary>
        protected override void Initialize()
        {
            pickBtn = FieldContainer?.FindElementSafe(By.ClassName("dpc-popup-buttons__open"));
            removeBtn = FieldContainer?.FindElementSafe(By.ClassName("dpc-popup-buttons__clear"));
        }

        public void Pick()
        {
            pickBtn.Click();
        }

        public void Clear()
        {
            removeBtn.Click();
        }

        /// <summary>
        /// Looked up again on every access, so each read inside the waits sees the current swatch
        /// element.
        /// </summary>
        IWebElement PreviewColor => FieldContainer.FindElementSafe(By.ClassName("dp-color-swatch__fill"));

        /// <summary>
        /// Uses exact string equality on the computed value, so the expected text must match the
        /// browser's formatting exactly, spaces included.
        /// </summary>
        public void AssertSolidColorPreview(string backgroundColor, string faillMessage = null)
        {
            string actualColor = null;
            bool isEqual = false;
            WaitUntil(() =>
            {
                actualColor = PreviewColor.GetCssValue("background-color");
                return isEqual = actualColor.Equals(backgroundColor);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(isEqual, "Message:" + faillMessage + ", Expected Css Value '" + backgroundColor + "', Found Css Value: '" + actualColor + "'");
        }
        /// <summary>
        /// Only the two stop percentages vary; the gradient is always black to white running
        /// upward. For 20 and 80 the expected value is "linear-gradient(to top, rgb(0, 0, 0) 20%,
        /// rgb(255, 255, 255) 80%)".
        /// </summary>
        public void AssertGradientColorPreview(int firstColorValue, int secondColorValue, string faillMessage = null)
        {
            var actualValue = default(string);
            var isEqual = false;
            var expectedValue = String.Format("linear-gradient(to top, rgb(0, 0, 0) {0}%, rgb(255, 255, 255) {1}%)", firstColorValue, secondColorValue);
            WaitUntil(() =>
            {
                actualValue = PreviewColor.GetCssValue("background-image");
                return isEqual = actualValue.Equals(expectedValue);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(isEqual, "Message:" + faillMessage + ", Expected Css Value '" + expectedValue
            + "', Found Css Value: '" + actualValue + "'");
        }
    }
}
