using TorveNor.ServiceLayer.Actions.Common;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction
{
    /// <seealso cref="JaltaTec.UnitTests.Web.PageModels.BaseSubPage" />
    public class StringActionType : BaseSubPage
    {
        /// <summary>
        /// Fixed at construction, so each read and write looks for the same kind of input.
        /// </summary>
        private GetTextType type;
        protected IWebElement handlerHolder = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringActionType"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="parentElement">The parent element.</param>
        /// <param name="type">The type.</param>
        public StringActionType(BasePage page, IWebElement parentElement,GetTextType type) : base(page)
        {
            handlerHolder = parentElement;
            this.type = type;
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public virtual string Text
        {
            get
            {
                // Returns null for rich text and for any type without an input mapped below.
                var stringElement = GetStringTypeElement(type);
                return stringElement?.GetAttribute("value");
            }
            set
            {
                // Throws on Clear if the type has no input mapped, so only the mapped types can be
                // written.
                IWebElement element = GetStringTypeElement(type);
                element.Clear();
                // Clear runs first so SendKeys replaces the text instead of appending to it.
                element.SendKeys(value);
            }
        }

        #region private methods

        /// <summary>
        /// Gets the type of the string type element.
        /// </summary>
        /// <param name="textType">Type of the text.</param>
        /// <returns></returns>
        private IWebElement GetStringTypeElement(GetTextType textType)
        {
            // Password and multi-line text each have their own element.
            switch (textType)
            {
                case GetTextType.ShortText:
                    return handlerHolder.FindElementSafe(By.XPath(".//*[contains(@class,'common-input') and contains(@type,'text')]"));
                case GetTextType.Password:
                    return handlerHolder.FindElementSafe(By.XPath(".//input[@type='password']"));
                case GetTextType.LongText:
                    return handlerHolder.FindElementSafe(By.TagName("textarea"));
                // Rich text is handled by RichStringActionType, which overrides Text and never
                // calls this.
                default:
                    return null;
            }
        }


        #endregion

    }
}
