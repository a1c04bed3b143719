using TorveNor.ServiceLayer.Actions.Common;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction
{
    /// <summary>
    /// Page model for a text-entry dialog; the kind of input is chosen once, when the handler is
    /// built.
    /// </summary>
    public class StringActionHandler : BaseActionHandler
    {
        private StringActionType actionType = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringActionHandler"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="type">The type.</param>
        /// <param name="title">The title.</param>
        public StringActionHandler(BasePage page, GetTextType type, string title = "String Action Handler") : base(page, title)
        {
            // Must run in the constructor, because Text uses actionType and throws while it is
            // still null.
            SetActionType(page, type);
        }

        private void SetActionType(BasePage page, GetTextType type)
        {
            // Only rich text needs the editor control; every other type uses a plain input.
            if (type != GetTextType.HTMLText)
            {
                actionType = new StringActionType(page, handlerHolder, type);
            }
            else
            {
                actionType = new RichStringActionType(page, handlerHolder, type);
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get
            {
                return actionType.Text;
            }
            set
            {
                actionType.Text = value;
            }
        }

        /// <summary>
        /// Gets the CSS selector for Ok button.
        /// </summary>
        protected override string OKButtonCssSelector => "button[id^=btOK]";
    }
}
