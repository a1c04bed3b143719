/*
 * Expands a folder tree node by clicking its chevron, found by class name inside the given node
 * element. The lookup, scroll and click are wrapped as one action for
 * WebTestsHelper.DoSafeFromStaling.
 */
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using SeleniumExtras.PageObjects;

namespace JaltaTec.UnitTests.Web
{
    public class FolderTreeExpandCommand : AbstractFolderTreeCommand
    {
        public FolderTreeExpandCommand(string folderName, RemoteWebDriver driver) : base(folderName, driver)
        {
        }

        public override void Run(IWebElement element)
        {
            WebTestsHelper.DoSafeFromStaling(WebTestsHelper.GetWaitableDriver(Driver, 60), () =>
            {
                IWebElement expandButton = element.FindElement(By.ClassName("dpc-tree-node__chevron"));
                // Scrolls the node itself, not the chevron, to the top of the view; the
                // null-conditional call skips scrolling when Driver is null.
                Driver?.ExecuteScript("arguments[0].scrollIntoView(true);", element);

                FrameworkUnitTestAssertion.AssertNotNull(expandButton, $"Expand button for Folder with name = {this.FolderName} not found");
               
                expandButton.Click();
            });

           
        }
    }
}
