using TorveNor.ServiceLayer.Actions.Common;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction
{
    /// <seealso cref="JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction.StringActionType" />
    public class RichStringActionType : StringActionType
    {
        private RichTextControl richTextControl = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RichStringActionType"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="parentElement">The parent element.</param>
        /// <param name="type">The type.</param>
        public RichStringActionType(BasePage page, IWebElement parentElement, GetTextType type) : base(page, parentElement, type)
        {
        }

        /// <summary>
        /// Created on first use and then reused.
        /// </summary>
        public RichTextControl RichTextControl => richTextControl = richTextControl ?? new RichTextControl(_driver, handlerHolder);

        /// <summary>
        /// Overrides Text so reads and writes go to the rich-text editor, not to an input value
        /// attribute.
        /// </summary>
        public override string Text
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
