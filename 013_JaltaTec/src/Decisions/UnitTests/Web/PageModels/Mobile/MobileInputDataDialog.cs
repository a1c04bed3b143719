/*
 * Wraps the flow input data panel on a mobile page. The panel element is located once, in the
 * constructor. Run, Cancel and PropertyGrid all forward to one CommonFlowInputDataDialog, which is
 * built on first use around that element.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using Decisions.UnitTests.Web.PageModels.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Mobile
{
    public class MobileInputDataDialog : BaseSubPage
    {
        private IWebElement inputDataContainer;
        private Common.CommonFlowInputDataDialog inputDataDialog = null;

        public MobileInputDataDialog(BasePage page) : base(page)
        {
            this.inputDataContainer = FindElementByCss(".flow-input-data-dialog");
        }

        public bool IsDispalayed(int timeout = 5)
        {
            bool result = false;
            // The lambda writes each poll into result, so the last observed state is returned even
            // when the wait runs out, for example after the default 5 seconds. A container not
            // found in the constructor stays null here, so the method then returns false.
            this.WaitUntil(() =>  result = this.inputDataContainer != null && this.inputDataContainer.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        private CommonFlowInputDataDialog InputDataDialog
        {
            get
            {
                // Built on first use and reused after that, so every later call shares the same
                // wrapper over the same panel element.
                if (this.inputDataDialog == null)
                    this.inputDataDialog = new CommonFlowInputDataDialog(this, this.inputDataContainer);

                return this.inputDataDialog;
            }
        }

        public void Run()
        {
            InputDataDialog.Run();
        }

        public void Cancel()
        {
            InputDataDialog.Cancel();
        }
        
        public BasePropertyGrid PropertyGrid
        {
            get => InputDataDialog.PropertyGrid;
        }
    }
}
