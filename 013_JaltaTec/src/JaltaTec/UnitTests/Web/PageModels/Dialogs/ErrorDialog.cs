/*
 * Models an error dialog and the visible buttons inside it. Buttons are matched by their caption
 * without regard to case, and are looked up again each time they are used. The message and details
 * text are read from the container on demand.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class ErrorDialog : BaseMessageDialog
    {
        /// <summary>
        /// The titled form targets ".errorDialog". The untitled form falls back to any ".ui-dialog"
        /// container.
        /// </summary>
        public ErrorDialog(BasePage page, string title) : base(page, title, ".errorDialog")
        {
            messageElement = ContainerElement.FindElementSafe(By.ClassName("error-message"));
        }

        public ErrorDialog(BasePage page) : base(page, ".ui-dialog")
        {
            messageElement = ContainerElement.FindElementSafe(By.ClassName("error-message"));
        }


        public string GetErrorMessage()
        {
            // Queries again rather than using messageElement. The null-conditional gives null when
            // the lookup result is null.
            return ContainerElement.FindElementSafe(By.ClassName("error-message"))?.Text;
        }

        /// <summary>
        /// Only displayed ".dp-button" elements count, so hidden buttons can never be clicked or
        /// asserted through the action methods.
        /// </summary>
        private IWebElement[] Actions => ContainerElement
            .FindElementsSafe(By.ClassName("dp-button"))
            .Where(i => i.Displayed)
            .ToArray();

        /// <summary>
        /// Exact match ignoring case: "show details" finds a button captioned "Show Details", but
        /// "Show" does not.
        /// </summary>
        private IWebElement GetAction(string action) => Actions
            .FirstOrDefault(i => i.Text.Equals(action, StringComparison.OrdinalIgnoreCase));

        public bool HasAction(string action) => GetAction(action) != null;

        /// <summary>
        /// Clicking or hovering an action that is not present does nothing.
        /// </summary>
        public void ClickOnAction(string action) => GetAction(action)?.Click();

        public void HoverOnAction(string action) => GetAction(action)?.Hover();

        public void AssertCSSValueOfAction(string action, string CSS, string value, string message, int timeout = 2)
            => AssertCssValue(GetAction(action), CSS, value, message, timeout);

        public string GetErrorDetails()
        {
            // The details text is read only after the "Show Details" action has been clicked, if
            // that action exists.
            ClickOnAction("Show Details");
            return ContainerElement.FindElementSafe(By.ClassName("error-details"))?.Text;
        }
    }
}
