/*
 * Drives a query editor dialog located by its container class. It has a searchable table tree,
 * run, clear and save buttons, and a results area with statistics. Most methods return a
 * DBQueryDialog so test steps can be chained. The tree and the buttons are looked up from the page
 * again on each call, so no element reference is kept between steps.
 */
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class DBQueryDialog : Dialog
    {
        /// <summary>
        /// AssertResultsPlaceHolderMessage checks that the results text contains this string, so
        /// the wording must match exactly.
        /// </summary>
        private const string RESULTS_PLACEHOLDER_MESSAGE = "Results will show here after you add a query and select 'RUN'";
        /// <summary>
        /// Has the same value as QueryStatisticLocator. It is used as a prefix when building the
        /// indexed statistic and download-link selectors.
        /// </summary>
        private const string QUERY_STATIC_SELECTOR = ".query-statistic";

        private readonly By SeachTableLocator = By.CssSelector(".tables-tree input");
        private readonly By QueryStatisticLocator = By.CssSelector(".query-statistic");
        private readonly By RunQueryButtonLocator = By.CssSelector(".btn-run");
        private readonly By ClearQueryButtonLocator = By.CssSelector(".btn-clear");
        private readonly By SaveQueryButtonLocator = By.CssSelector(".btn-save");

        /// <summary>
        /// Uses the container-selector constructor of Dialog, so the body is the
        /// ".ui-dialog-content" inside ".dp-query-editor-dialog".
        /// </summary>
        public DBQueryDialog(BasePage basePage) : base(basePage, ".dp-query-editor-dialog", true, true)
        {
        }

        public DBQueryDialog Search(string text)
        {
            // Fixed one-second pauses separate the typing, the Enter key and the return. Nothing
            // checks that the tree has actually changed.
            var input = _waitableDriver.Until(d => d.FindElement(SeachTableLocator));
            input.SendKeys(text);

            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));

            input.SendKeys(Keys.Enter);

            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));

            return this;
        }

        public bool TreeHasRootNode(string nodeName) => GetTree().HasRootNode(nodeName);

        public DBQueryDialog AssertTreeHasRootNode(string nodeName)
        {
            return this.Also(dialog => FrameworkUnitTestAssertion.Assert(GetTree().HasRootNode(nodeName), $"Tree doesn't contain root node: {nodeName}"));
        }

        public bool HasTable(string tableName) => GetTree().IsNodeVisible(tableName);

        public DBQueryDialog AssertHasTable(string tableName)
        {
            FrameworkUnitTestAssertion.Assert(HasTable(tableName), $"Tree doesn't contain table: \"{tableName}\"");

            return this;
        }

        public DBQueryDialog GenerateSelectScriptForTable(string tableName)
        {
            // Opens the context menu on the named tree node. The action label must match exactly,
            // including its embedded quotes.
            GetTree().ContextClick(tableName).ClickOnAction("Generate \"Select\" Query");

            return this;
        }

        public DBQueryDialog WaitUntilRunQueryBecomeEnabled()
        {
            // Polls until the Run button no longer carries the ui-button-disabled class.
            _waitableDriver.UntilWithoutTimeout((driver) => !GetRunQueryButton().HasClass("ui-button-disabled"));

            return this;
        }

        public DBQueryDialog ClickRunQuery() => this.Also(dialog => GetRunQueryButton().Click());

        public DBQueryDialog ClickClear() => this.Also(dialog => GetClearButton().Click());

        public DBQueryDialog ClickSave() => this.Also(dialog => GetSaveButton().Click());

        public DBQueryDialog SaveQuery(string queryName)
        {
            ClickSave();

            // The Save Query prompt is a separate dialog, found by its title across the whole page
            // rather than inside this dialog.
            var saveQueryDialog = WebElementHelper.GetDialogByTitle(this.WaitableDriver, "Save Query");

            saveQueryDialog.FindElement(By.ClassName("dp-input-dialog__textbox")).SendKeys(queryName);
            // FindElement returns the first match, so this clicks the first dp-button in the
            // prompt.
            saveQueryDialog.FindElement(By.ClassName("dp-button")).Click();

            return this;
        }

        public DBQueryDialog AssertStatistic(int statisticIndex, string statisticText)
        {
            // nth-child is 1-based. For example, statisticIndex 2 selects the second div under
            // ".query-statistic" inside this dialog.
            var statisticElement = _waitableDriver.GetElementByCssSelector(ContainerElement, $"{QUERY_STATIC_SELECTOR} div:nth-child({statisticIndex})");

            var text = statisticElement.Text;
            FrameworkUnitTestAssertion.AssertEqual(text, statisticText);

            return this;
        }

        public DBQueryDialog AssertDownloadAsCsvVisible()
        {
            var downloadLink = _waitableDriver.GetElementByCssSelector(ContainerElement, $"{QUERY_STATIC_SELECTOR} .dp-link");
            var text = downloadLink.Text;

            FrameworkUnitTestAssertion.AssertEqual(text, "Download as CSV");

            return this;
        }

        public DBQueryDialog AssertResultsPlaceHolderMessage()
        {
            // This lookup has no wait, so Selenium throws NoSuchElementException if the results
            // area is not present yet.
            var resultsElement = ContainerElement.FindElement(By.CssSelector(".results"));
            var text = resultsElement.Text;
            FrameworkUnitTestAssertion.Assert(text.Contains(RESULTS_PLACEHOLDER_MESSAGE), "Results placeholder message is not displayed");

            return this;
        }

        public DBQueryDialog AssertTitle(string expectedTitle) => this.Also(dialog => FrameworkUnitTestAssertion.AssertEqual(this.GetTitle(), expectedTitle));

        /// <summary>
        /// The tree is searched across the whole page, not inside ContainerElement, and a new
        /// TreeView is built on every call.
        /// </summary>
        private TreeView GetTree() => new TreeView(_driver, _driver.FindElementByCssSelector(".tables-tree"), false, true);

        private IWebElement GetRunQueryButton() => ContainerElement.FindElement(RunQueryButtonLocator);
        private IWebElement GetClearButton() => ContainerElement.FindElement(ClearQueryButtonLocator);
        private IWebElement GetSaveButton() => ContainerElement.FindElement(SaveQueryButtonLocator);
    }
}
