using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Folders
{
    /// <summary>
    /// The portal's compact tag editor inside a container (a form control, the designer's info
    /// panel or the Manage Tags dialog).
    /// </summary>
    public class CompactTagControl
    {
        private readonly RemoteWebDriver driver;
        private readonly IWebElement container;

        public CompactTagControl(RemoteWebDriver driver, IWebElement container)
        {
            this.driver = driver;
            this.container = container;
        }
    }
}
