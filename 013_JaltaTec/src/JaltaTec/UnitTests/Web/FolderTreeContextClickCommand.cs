/*
 * Opens the context menu of a folder tree node by right-clicking its content area. As in the other
 * folder tree commands, the lookup, scroll and click are wrapped as one action for
 * WebTestsHelper.DoSafeFromStaling.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using SeleniumExtras.PageObjects;

namespace JaltaTec.UnitTests.Web
{
    public class FolderTreeContextClickCommand : AbstractFolderTreeCommand
    {
        public FolderTreeContextClickCommand(string folderName, RemoteWebDriver driver) : base(folderName, driver)
        {
        }

        public override void Run(IWebElement element)
        {
            WebTestsHelper.DoSafeFromStaling(WebTestsHelper.GetWaitableDriver(Driver, 60), () =>
            {
                IWebElement clickButton = element.FindElement(By.CssSelector(".dp-folder-tree__node-content"));
                Driver?.ExecuteScript("arguments[0].scrollIntoView(true);", element);

                FrameworkUnitTestAssertion.AssertNotNull(clickButton, $"Click button for Folder with name = {this.FolderName} not found");

                // Actions builds an input sequence on the same driver, and Perform sends the
                // right-click, which IWebElement.Click cannot do because it only sends a left
                // click.
                Actions actions = new Actions(Driver);
                actions.ContextClick(clickButton).Perform();
            });
        }
    }
}
