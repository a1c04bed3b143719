/*
 * Reads suggestion tooltips on the page through the driver. Each call re-queries the DOM, and only
 * a displayed suggestion layer counts as open. The suggestion text is split into parts, and UI
 * tooltips can be located by their text through an XPath literal that is built to tolerate quotes
 * in the input.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
    public class SuggestionTooltip : BasePage
    {
        public string ToolTipClassSelector = "datepicker-suggestion-layer";
        public string ToolTipTextClassSelector = "message-header";

        public SuggestionTooltip(BasePage basePage) : base(basePage)
        {
        }

        public bool IsToolTipOpened()
        {
            // Each GetToolTip call runs a new query, so the two checks may see different elements.
            return GetToolTip() != null && !GetToolTip().IsStale();
        }

        public void SelectToolTipSuggestion()
        {
            GetToolTip()?.Click();
        }

        public string GetFirstOrDefaultSuggestion()
        {
            return GetSuggestion().FirstOrDefault();
        }

        public string[] GetSuggestion()
        {
            var suggestionText = GetToolTip()?.FindElement(By.ClassName(ToolTipTextClassSelector)).Text;

            if (!string.IsNullOrEmpty(suggestionText) && suggestionText.Split("-").Length > 0)
            {
                // Splits the header text on the "Set To - " marker.
                return suggestionText.Split("Set To - ");
            }

            return new string[] { };

        }

        public IWebElement GetToolTip()
        {
            ReadOnlyCollection<IWebElement> tooltips = _driver.FindElements(By.ClassName(ToolTipClassSelector));
            // Returns the first displayed tooltip, or null when none is visible.
            return tooltips.Where(x => x.Displayed).FirstOrDefault();
        }

        public IWebElement GetUIToolTip(string tooltipText)
        {
            // The text is embedded as an XPath literal so quotes in it don't break the expression.
            return _driver.FindElementSafe(By.XPath("//*[@class='ui-tooltip-content' and contains(text()," + ToXPathLiteral(tooltipText) + ")]"));
        }

        public IWebElement GetUIToolTip()
        {
            return _driver.FindElementSafe(By.ClassName("ui-tooltip-content"));
        }

        /// <summary>
        /// XPath 1.0 strings have no escape character, so a literal uses whichever quote is absent
        /// from the value. When both are present, concat is used: a'b"c becomes concat('a', "'",
        /// 'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            value = value ?? string.Empty;
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

    }
}
