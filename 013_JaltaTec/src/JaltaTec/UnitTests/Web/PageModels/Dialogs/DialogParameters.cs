/*
 * Carries the settings a Dialog constructor uses to locate itself. These are an optional driver
 * that overrides BasePage's, a title or selectors, and the title bar's maximize and minimize
 * capabilities.
 */
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class DialogParameters
    {
        public RemoteWebDriver Driver { get; set; }
        public BasePage BasePage { get; set; }
        public string DialogTitle { get; set; }
        public string ContainerCssSelector { get; set; }
        public string BodyCssSelector { get; set; }
        public bool CanMaximize { get; set; }
        public bool CanMinimize { get; set; }
    }
}
