/*
 * Action control for an image button: the ".event-image-button-container" becomes the actionable
 * element, and its img child serves for source checks, focusing and active-element tests.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.Extensions;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class EventImageButton : BaseActionControl
    {
        private IWebElement imgElement = null;

        public EventImageButton(BasePage page, string componentId) : base(page, componentId)
        {
            // The container is looked up once at construction; the img is found inside it and
            // cached.
            ActionableElement = this.FindElementByCss(ControlLayoutElement, ".event-image-button-container", true);
            imgElement = ActionableElement.FindElementSafe(By.TagName("img"));
        }

        public override bool HasImage(string source, bool relative = false)
        {
            return imgElement.HasSource(source, relative);
        }

        public override BaseActionControl SetFocus()
        {
            imgElement.Focus();
            return this;
        }

        public override bool IsActive()
        {
            // Active means the browser's focused element is the img itself, not its container.
            return _driver.SwitchTo().ActiveElement().Equals(imgElement);
        }
    }
}
