/*
 * Drives a dialog that has a plain text title input and a rich text description, and reads and
 * writes each one through the handler's holder element.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls
{
    public class TitleAndDescriptionHandler : BaseActionHandler
    {
        private IWebElement titleElement = null;
        private RichTextControl richTextControl = null;

        public TitleAndDescriptionHandler(BasePage page, string dialogTitle = "Test Title And Description Action") : base(page, dialogTitle)
        {
            // None
        }

        private IWebElement TitleElement
        {
            get
            {
                // Looks the input up again when it has not been found yet or when the cached
                // element has gone stale, so a re-rendered input is picked up.
                if (titleElement == null || titleElement.IsStale())
                    titleElement = handlerHolder.FindElementSafe(By.XPath(".//*[contains(@class,'inputTitle') and contains(@type,'text')]"));
                return titleElement;
            }
        }
        public string Title
        {
            get
            {
                // Returns null instead of throwing when no title input is available.
                return TitleElement?.GetAttribute("value");
            }
            set
            {
                // Clearing first means the setter replaces the existing title rather than
                // appending to it, and each TitleElement access checks staleness again.
                TitleElement.Clear();
                TitleElement.SendKeys(value);
            }
        }

        public RichTextControl RichTextControl => richTextControl = richTextControl ?? new RichTextControl(_driver, handlerHolder);

        public string Description
        {
            get
            {
                return RichTextControl.GetValue();
            }
            set
            {
                RichTextControl.SetValue(value);
            }
        }
    }
}
