/*
 * Fluent builder that queues folder-tree steps by folder name and runs them in insertion order
 * with the shared WebDriverWait. For each step, Execute polls a jQuery query built from '#folder
 * div' plus the command's GetContainerQuery until it yields an element. It then asserts the
 * element was found, waits until it is displayed and enabled, and calls Run on it. The last
 * element is returned.
 */
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web
{
	public class MobileFolderTreeCommandHandler
	{
		internal MobileFolderTreeCommandHandler(WebDriverWait waitableDriver)
		{
			Commands = new List<AbstractMobileFolderTreeCommand>();
		    WaitableDriver = waitableDriver;
		}


		public List<AbstractMobileFolderTreeCommand> Commands { get; private set; }
	    public WebDriverWait WaitableDriver { get; set; }


		public MobileFolderTreeCommandHandler Expand(string folderName)
		{
			Commands.Add(new MobileFolderTreeExpandCommand(folderName));
			return this;
		}

		public MobileFolderTreeCommandHandler Click(string folderName)
		{
			Commands.Add(new MobileFolderTreeClickCommand(folderName));
			return this;
		}
		public void ClickOnFolderContainer()
		{
			// Works apart from the queue: it waits until a .ui-icon-dec-folder element is found
			// and clicks it; WebDriverWait retries the not-found exception until it times out.
			var element= WaitableDriver.Until(d => d.FindElement(By.CssSelector(".ui-icon-dec-folder")));
		    element.Click();
		}
		public IWebElement Execute()
		{
			IWebElement element =null;
			foreach (var command in Commands)
			{
				element = WaitableDriver.Until(d =>
				{
					var executor = d as IJavaScriptExecutor;
					if (executor == null)
					{
						return null;
					}

					return executor.ExecuteScript($"return $('#folder div').{command.GetContainerQuery()}[0]") as IWebElement;

				});
				FrameworkUnitTestAssertion.AssertNotNull(element, $"Folder with name = {command.FolderName} not found");
			    // Polls until the found element is displayed and enabled, so Run never acts on a
			    // hidden or disabled node.
			    var elem=WaitableDriver.Until(d =>
			    {
			        if (element.Displayed && element.Enabled)
			        {
			            return  element;
			        }
			        return null;
			    });
				command.Run(element);
			}
			return element;

		}
	}
}
