/*
 * Drives an HTML display part that shows content either behind a dialog link or inline, picking
 * the element to act on from the current DisplayType. SetDisplayType returns the part so it can be
 * chained before HasSource, OpenURL or IsTitleMatch, and each of these looks the element up again
 * through DisplayMode.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using Welnotec.Components;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class DisplayHTMLSilverpart : BaseSilverPart
    {
        public DisplayType DisplayType { get; set; } = DisplayType.Dialog;

        public DisplayHTMLSilverpart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        /// <summary>
        /// Dialog resolves the hyperlink button and Inline the iframe; any other value resolves an
        /// element with the display-html-inline class.
        /// </summary>
        private IWebElement DisplayMode()
        {
            switch (DisplayType)
            {
                case DisplayType.Dialog:
                    return this.SilverPartLayoutElement.FindElement(By.CssSelector(".SilverHyperlinkButton.display-html-dialog"));

                case DisplayType.Inline:
                    return this.SilverPartLayoutElement.FindElement(By.TagName("iframe"));

                default:
                    return this.SilverPartLayoutElement.FindElement(By.ClassName("display-html-inline"));
            }
        }
        public DisplayHTMLSilverpart SetDisplayType(DisplayType displayType)
        {
            DisplayType = displayType;
            return this;
        }
        public bool HasSource(string src)
        {
            return this.DisplayMode().HasSource(src);
        }
        public void OpenURL()
        {
            DoSafeFromStaling(() => this.DisplayMode().Click());

        }
        public bool IsTitleMatch(string expectedTitle)
        {
            bool isMatched = false;
            // isMatched holds the outcome of the last poll in the 15 second wait and is what the
            // method returns.
            this.WaitUntil(() =>
            {
                var titleElement = this.DisplayMode().FindElementSafe(By.TagName("title"));
                var title = titleElement?.GetAttribute("innerHTML").Trim();
                return isMatched = title.Equals(expectedTitle);

            }, TimeSpan.FromSeconds(15));
            return isMatched;
        }


    }
}
