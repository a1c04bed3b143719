using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// This class is used to handler selenium inputs for interacting 
    /// with the FolderTree component. E.g. FolderTree context menu (Right-click event)
    /// </summary>
    public class FolderTreeCommandHandler
    {
        readonly RemoteWebDriver _driver;
        readonly List<AbstractFolderTreeCommand> _commands;
        private IWebElement _contextElement;

        /// <summary>
        /// Defaults to a 60 second wait when no WebDriverWait is given.
        /// </summary>
        internal FolderTreeCommandHandler(RemoteWebDriver driver)
            : this(new WebDriverWait(driver, TimeSpan.FromSeconds(60)),
                    driver)
        {
        }

        internal FolderTreeCommandHandler(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            _driver = driver;
            _commands = new List<AbstractFolderTreeCommand>();
            WaitableDriver = waitableDriver;
        }

        public WebDriverWait WaitableDriver { get; set; }

        public RemoteWebDriver  Driver => _driver;


        /// <summary>
        /// Click on the Expander (arrow) associated  with the FolderName 
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public FolderTreeCommandHandler Expand(string folderName)
        {
            _commands.Add(new FolderTreeExpandCommand(folderName, _driver));
            return this;
        }

        /// <summary>
        /// Click on the Folder's TextLabel  with the FolderName 
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public FolderTreeCommandHandler Click(string folderName)
        {
            _commands.Add(new FolderTreeClickCommand(folderName, _driver));
            return this;
        }

        /// <summary>
        /// Right click/Context menu open on the Folder's TextLabel  with the FolderName 
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public FolderTreeCommandHandler ContextClick(string folderName)
        {
            _commands.Add(new FolderTreeContextClickCommand(folderName, _driver));
            return this;
        }

        /// <summary>
        /// Remove any existing commands
        /// </summary>
        /// <returns></returns>
        public FolderTreeCommandHandler Clear()
        {
            _commands.Clear();
            return this;
        }

        /// <summary>
        /// Accepts any command type, so custom queries or actions can be added alongside Expand,
        /// Click and ContextClick.
        /// </summary>
        public FolderTreeCommandHandler Add<T>(T command)
            where T : AbstractFolderTreeCommand
        {
            _commands.Add(command);
            return this;
        }

        /// <summary>
        /// The context element is only the starting value Execute returns when no commands are
        /// queued; each command does its own search.
        /// </summary>
        public FolderTreeCommandHandler SetContext(IWebElement element)
        {
            _contextElement = element;
            return this;
        }

        public FolderTreeCommandHandler UnSetContext()
        {
            _contextElement = null;
            return this;
        }

        /// <summary>
        /// Run the commands in the sequence they were added
        /// </summary>
        /// <returns></returns>
        public IWebElement Execute()
        {
            // With no commands this returns the context element, which may be null.
            IWebElement lastResult = _contextElement;

            // Commands run in the order added and stay queued after Execute, so calling it again
            // repeats them unless Clear is called.
            foreach (var command in _commands)
            {
                // Every command searches the whole #FoldersTree again, not inside the previous
                // result, so it needs the previous command's effect to be visible.
                lastResult = WaitableDriver
                        .UntilWithoutTimeout(d => (d as IJavaScriptExecutor)?.
                            ExecuteScript(
                            $"return $('#FoldersTree .dp-folder-tree__name')" +
                            $".{command.GetContainerQuery()}[0]") as IWebElement);
                // A folder missing from the tree fails here, before its command runs.
                FrameworkUnitTestAssertion.AssertNotNull(lastResult, $"Folder with name = {command.FolderName} not found");

                command.Run(lastResult);
            }

            return lastResult;
        }
    }




    public abstract class AbstractFolderTreeCommand
    {
        protected readonly RemoteWebDriver Driver;

        public abstract void Run(IWebElement element);

        public string FolderName { get; set; }

        protected AbstractFolderTreeCommand(string folderName, RemoteWebDriver driver)
        {
            Driver = driver;
            FolderName = folderName;
        }

        /// <summary>
        /// Selects the li around the name whose trimmed HTML equals FolderName exactly; the name is
        /// placed inside single quotes in the script, so a quote in it breaks the query.
        /// </summary>
        public virtual string GetContainerQuery()
        {
            return $"filter(function(){{return $.trim($(this).html())=='{FolderName}'}})" +
                   ".closest('li')";
        }
    }
}
