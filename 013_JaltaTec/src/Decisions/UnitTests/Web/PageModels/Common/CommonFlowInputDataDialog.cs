/*
 * Wraps a flow input-data dialog element supplied by the caller, exposing its run and cancel
 * buttons and a property grid for the inputs inside it.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Common
{
    public class CommonFlowInputDataDialog : BaseSubPage
    {
        IWebElement inputDataContainer;

        public CommonFlowInputDataDialog(BasePage page, IWebElement parentElement) : base(page)
        {
            inputDataContainer = parentElement;
        }

        public void Run()
        {
            // Matches by id prefix, so the button is found whatever suffix follows
            // FlowInputDataDialogRunButton in its id.
            IWebElement runButton = inputDataContainer.FindElementSafe(By.CssSelector("[id^='FlowInputDataDialogRunButton']"));
            runButton.Click();
        }

        public void Cancel()
        {
            IWebElement cancelButton = inputDataContainer.FindElementSafe(By.CssSelector("[id^='FlowInputDataDialogCancelButton']"));
            cancelButton.Click();
        }

        /// <summary>
        /// A new grid wrapper scoped to the same container is built on each access.
        /// </summary>
        public BasePropertyGrid PropertyGrid { get => new BasePropertyGrid(this, inputDataContainer); }
    }
}
