/*
 * Models a folder actions component for Selenium tests, finding buttons by their visible text and
 * exposing checks for presence, button or link styling, the empty-list message and CSS values.
 * Each member queries the live DOM again through GetAllActions, so no element is cached between
 * calls.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class FolderActions : BaseSilverPart
    {
        public FolderActions(BasePage page, string componentId) : base(page, componentId)
        {

        }

        private IWebElement[] GetAllActions()
        {
            // The substring selector matches both the button and link variants, whose class names
            // share this prefix.
            return silverPartSection.FindElementsSafe(By.CssSelector("[class*='folder-action-botton-type-']")).ToArray();
        }

        private IWebElement GetActions(string name)
        {
            // The match is case-insensitive on the whole text, and the first hit wins; null comes
            // back when no action has that text.
            return GetAllActions().FirstOrDefault(i => i.Text.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public int ActionCount 
        {
            get => GetAllActions().Count();
        }
        
        public bool HasAction(string name, int timeout = 5)
        {
            bool result = false;
            // The flag is assigned inside the condition, so the method returns the last value the
            // check computed rather than depending on WaitUntil's result.
            WaitUntil(() => result = (GetActions(name) != null && GetActions(name).Displayed),TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasType(ButtonType type, string name)
        {
            // The two checks differ only in the class suffix; any other ButtonType gives false
            // without touching the page.
            switch (type)
            {
                case ButtonType.Button:
                    return GetActions(name).HasClass("folder-action-botton-type-button");
                case ButtonType.Link:
                    return GetActions(name).HasClass("folder-action-botton-type-link");
                default:
                    return false;
            }
        }

        public void ClickOnAction(string name)
        {
            GetActions(name).Click();
        }

        public bool IsNoActionFoundMessageDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var bodyContainer = silverPartSection.FindElementSafe(By.ClassName("body-container"));
                // The comparison is exact and case-sensitive, so extra whitespace or different
                // wording in the container reads as false.
                return result = (bodyContainer.Text == "No actions found");
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }
        public void AssertCssStyle(string actionName, string css, string cssValue, string message)
        {
            AssertCssValue(GetActions(actionName), css, cssValue, message, 2, true);
        }
    }
}
