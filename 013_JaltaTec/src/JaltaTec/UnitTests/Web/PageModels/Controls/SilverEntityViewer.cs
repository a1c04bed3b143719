using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Action;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Form control that shows one entity: its description preview and the entity's actions.
    /// </summary>
    public class SilverEntityViewer : BaseControl
    {
        public SilverEntityViewer(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// The actions menu of the entity shown; a new wrapper is built on every access.
        /// </summary>
        public EntityPreviewAction EntityAction => new EntityPreviewAction(_driver, componentId);

        /// <summary>
        /// Whether the entity's description contains the given text within the timeout.
        /// </summary>
        public bool HasDescription(string text, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                IWebElement description = ControlLayoutElement.FindElementSafe(By.ClassName("reportDescriptionPreview"));
                return result = description != null && description.Text.Contains(text);
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }
    }
}
