/*
 * Clicks the name label of a folder tree node that the caller has already located. The lookup,
 * scroll and click run as one action handed to WebTestsHelper.DoSafeFromStaling, together with a
 * waitable driver from WebTestsHelper.GetWaitableDriver.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using SeleniumExtras.PageObjects;

namespace JaltaTec.UnitTests.Web
{
    public class FolderTreeClickCommand : AbstractFolderTreeCommand
    {
        public FolderTreeClickCommand(string folderName, RemoteWebDriver driver) : base(folderName, driver)
        {
        }

        public override void Run(IWebElement element)
        {
            WebTestsHelper.DoSafeFromStaling(WebTestsHelper.GetWaitableDriver(Driver, 60), () => 
            {
                // The search is scoped to the given node element, and FindElement returns the
                // first descendant carrying this class.
                IWebElement clickButton = element.FindElement(By.CssSelector(".dp-folder-tree__name"));
                Driver?.ExecuteScript("arguments[0].scrollIntoView(true);", element);

                FrameworkUnitTestAssertion.AssertNotNull(clickButton, $"Click button for Folder with name = {this.FolderName} not found");

                clickButton.Click();
            });
           
        }
    }
}
