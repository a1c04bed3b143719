/*
 * Exposes a dialog's checkbox as a bool, clicking it only when the requested state differs.
 */
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls
{
    public class BooleanActionHandler : BaseActionHandler
    {
        private IWebElement checkBox;

        public BooleanActionHandler(BasePage page, string title = "Test Bool Action") : base(page, title)
        {

        }

        /// <summary>
        /// Caches the checkbox and re-queries it under handlerHolder when the cache is null or
        /// IsStale reports true.
        /// </summary>
        private IWebElement CheckBox => (checkBox == null || checkBox.IsStale()) ? (checkBox = handlerHolder.FindElementSafe(By.CssSelector("input[type='checkbox']"))) : checkBox;

        public bool Value
        {
            get => CheckBox.Selected;
            set
            {
                // Reading Value first refreshes the cached field that Click then uses.
                if (!(Value == value)) checkBox.Click();
            }
        }
    }
}
