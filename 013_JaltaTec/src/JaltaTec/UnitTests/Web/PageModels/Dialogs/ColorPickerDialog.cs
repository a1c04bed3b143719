/*
 * Page model for a colour picker: common swatches, the current and recent colour panels, and an
 * Advanced section with opacity, red, green and blue boxes plus RGBA and hex read-outs. The panel
 * elements are found once in the constructor, but the fields inside Advanced are searched again on
 * each property access. Numeric setters clear the box, type the number and press Tab. The tab
 * control and name combo box wrappers are created on first use and cached.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class ColorPickerDialog : Dialog
    {
        private TabControl tabControl = null;
        private ComboBoxPageElement name = null;
        private IWebElement commonColorView;
        private IWebElement currentColor;
        private IWebElement recentColor;
        private IWebElement advanceView;

        public ColorPickerDialog(BasePage page, string dialogName = "Pick Color") : base(page, dialogName, ".ui-dialog-content", true, true)
        {
            commonColorView = DialogBodyElement.FindElementSafe(By.ClassName("CommonColorView"));
            currentColor = DialogBodyElement.FindElementSafe(By.ClassName("CurrentColor"));
            recentColor = DialogBodyElement.FindElementSafe(By.ClassName("RecentColor"));
            advanceView = DialogBodyElement.FindElementSafe(By.ClassName("AdvanceView"));
        }

        public TabControl TabControl
        {
            get
            {
                // Built on first access and reused afterwards.
                if (tabControl == null) tabControl = new TabControl(_driver, DialogBodyElement);
                return tabControl;
            }
        }

        public void Pick()
        {
            ContainerElement.FindElementSafe(By.Id("btnOk")).Click();
        }

        public void Clear()
        {
            ContainerElement.FindElementSafe(By.Id("btnClear")).Click();
        }
		
		public void PickColor(string colorHexValue, int timeout = 10)
        {
            IWebElement color = null;
            bool result = false;
            // Polls for up to timeout seconds until a swatch whose color-name attribute equals
            // colorHexValue exists and is displayed. result keeps the outcome of the last poll for
            // the assertion below.
            WaitUntil(() =>
            {
                color = commonColorView.FindElementSafe(By.CssSelector("div[color-name='" + colorHexValue + "']"));
                return result = color != null && color.Displayed;
            }, TimeSpan.FromSeconds(timeout));

            // If the last poll did not succeed, this fails with a message naming the colour, so
            // the click below runs only on the swatch found by the successful poll.
            FrameworkUnitTestAssertion.Assert(result, $"Fail: {colorHexValue} color is not present on the color picker dialog.");
            color.Click();
        }

        public void AssertCurrentColor(string backgroundColor)
        {
            var currentColorElement = currentColor.FindElementSafe(By.ClassName("ViewChildColor"));
            // Checks the inner ViewChildColor swatch's background-color CSS value, not the outer
            // CurrentColor panel.
            AssertCssValue(currentColorElement, "background-color", backgroundColor, "Current color is not same as selected/given color.");
        }

        /// <summary>
        /// Returns whether the 'Advanced' category is expanded or not
        /// </summary>
        /// <param name="timeout">Seconds to wait for the expanded state</param>
        public bool IsAdvancedCategoryExpanded(int timeout = 5)
        {
            bool result = false;
            // The expanded state is detected by an element with class arrow-s. When it is absent,
            // the full timeout elapses before false is returned.
            WaitUntil(() => result = advanceView.FindElementSafe(By.ClassName("arrow-s")) != null, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Expands the 'Advanced' category of the color-picker
        /// </summary>
        public void ExpandAdvancedCategory()
        {
            // When collapsed, this first waits the default 5 seconds in
            // IsAdvancedCategoryExpanded, then clicks the arrow-e element to expand.
            if(!IsAdvancedCategoryExpanded())
                advanceView.FindElementSafe(By.ClassName("arrow-e")).Click();
        }

        private IWebElement OpacityElement => advanceView.FindElementSafe(By.CssSelector(".ColorPanelSliderOpacityTextBox input"));

        public int Opacity
        {
            // Convert.ToInt32 throws FormatException for non-numeric text, and a null attribute
            // yields 0.
            get { return Convert.ToInt32(OpacityElement.GetAttribute("value")); }
            set
            {
                // Only opacity waits for its input to be clickable before typing; the red, green
                // and blue setters type at once.
                WaitUntil(() => OpacityElement.IsClickable());
                SetValue(OpacityElement, value);
            }
        }

        private IWebElement RedElement => advanceView.FindElementSafe(By.CssSelector(".ColorPanelSliderRedTextBox input"));

        public int Red
        {
            get { return Convert.ToInt32(RedElement.GetAttribute("value")); }
            set { SetValue(RedElement, value); }
        }

        private IWebElement GreenElement => advanceView.FindElementSafe(By.CssSelector(".ColorPanelSliderGreenTextBox input"));

        public int Green
        {
            get { return Convert.ToInt32(GreenElement.GetAttribute("value")); }
            set { SetValue(GreenElement, value); }
        }

        private IWebElement BlueElement => advanceView.FindElementSafe(By.CssSelector(".ColorPanelSliderBlueTextBox input"));

        public int Blue
        {
            get { return Convert.ToInt32(BlueElement.GetAttribute("value")); }
            set { SetValue(BlueElement, value); }
        }

        private void SetValue(IWebElement element, int value)
        {
            // For Red = 128 this clears the box, types "128", then sends Tab so the field loses
            // focus.
            element.ClearValue();
            element.SendKeys(value.ToString());
            element.SendKeys(Keys.Tab);
        }

        private IWebElement RGBAElement => advanceView.FindElementSafe(By.ClassName("DisplayRGB"));

        public string RGBa => RGBAElement.GetAttribute("value");

        private IWebElement HEXElement => advanceView.FindElementSafe(By.ClassName("DisplayHEX"));

        public string HEX => HEXElement.GetAttribute("value");

        public ComboBoxPageElement Name
        {
            get
            {
                if (name == null) name = new ComboBoxPageElement(this, advanceView);
                return name;
            }
        }

        /// <summary>
        /// Searched again on every access. GetGradientColorTextbox indexes the result from zero, so
        /// an index at or past the row count throws IndexOutOfRangeException.
        /// </summary>
        private IWebElement[] AllGradientColor => DialogBodyElement.FindElementsSafe(By.ClassName("GradientColorSliderRow")).ToArray();

        private IWebElement GetGradientColorTextbox(int index)
        {
            return AllGradientColor[index].FindElementSafe(By.CssSelector(".input-td input"));
        }

        /// <summary>
        /// Assigns the given 'value' to the specific gradient color only when the value is not null
        /// </summary>
        /// <param name="colorIndex">Index of the gradient color</param>
        /// <param name="value">Gradient value that needs to be assigned</param>
        public void SetGradientColorValue(int colorIndex, int value)
        {
            // The row list is fetched twice, once to clear and once to type. A value of 40 is
            // typed as "40%".
            GetGradientColorTextbox(colorIndex).Clear();
            GetGradientColorTextbox(colorIndex).SendKeys(string.Format("{0}%", Convert.ToInt32(value)));
        }

        public void AssertGradientColorValue(int colorIndex, int expectedValue, string failMessage, int timeout = 10)
        {
            var expectedColorValue = string.Format("{0}%", Convert.ToInt32(expectedValue));
            string actualColorValue = null;
            var result = false;
            // Polls until the box reads exactly the expected text, for example "40%" for 40.
            // actualColorValue holds the last value read, for the failure message.
            WaitUntil(() => result = (actualColorValue = GetGradientColorTextbox(colorIndex).GetAttribute("value")) == expectedColorValue, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result ,$"{failMessage}, expected '{expectedValue}' but getting '{actualColorValue}'.");
        }
    }
}
