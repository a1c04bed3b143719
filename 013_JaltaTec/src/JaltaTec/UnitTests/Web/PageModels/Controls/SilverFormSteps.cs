using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the form steps display control: a row of step items, one of them selected,
    /// with keyboard focus on the steps container so that key triggers reach it.
    /// </summary>
    public class SilverFormSteps : BaseControl
    {
        public SilverFormSteps(BasePage page, string componentId) : base(page, componentId)
        {
        }

        private IWebElement StepsContainer => ControlLayoutElement.FindElementSafe(By.ClassName("dp-form-steps"));

        /// <summary>
        /// Looked up again on every access, so items bound to data that changes are read fresh.
        /// </summary>
        private IWebElement[] Items => StepsContainer.FindElementsSafe(By.ClassName("dp-form-steps__item")).ToArray();

        /// <summary>
        /// Whether the control shows exactly the given items, in that order.
        /// </summary>
        public bool IsListItemsPresent(string[] items)
        {
            bool result = false;
            DoSafeFromStaling(() => result = Items.Select(i => i.Text.Trim()).SequenceEqual(items));
            return result;
        }

        /// <summary>
        /// Null when no item is selected.
        /// </summary>
        public string SelectedItemText => Items.FirstOrDefault(i => i.HasClass("dp-form-steps__item--selected"))?.Text.Trim();

        public void SetFocusOnFormSteps()
        {
            StepsContainer.Focus();
        }

        public void PerformSendKeys(string key)
        {
            StepsContainer.SendKeys(key);
        }

        public void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(StepsContainer, css, cssValue, message);
        }
    }
}
