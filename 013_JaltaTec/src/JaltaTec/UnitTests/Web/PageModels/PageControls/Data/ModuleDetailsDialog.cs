/*
 * A dialog model for a module's details, opened with ".dp-module-details" as its selector and
 * titled by moduleName. It reads the description, version and install button inside the dialog
 * body. HasDescription polls, while the other members query once per access.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class ModuleDetailsDialog : Dialog
    {
        public ModuleDetailsDialog(BasePage page, string moduleName) :
            base(page, moduleName, ".dp-module-details")
        {
        }

        public bool HasDescription(int timeout = 5)
        {
            var result = false;
            WaitUntil(() =>
            {
                // The null-conditional lets polling continue while the dialog body has not
                // appeared yet.
                IWebElement? description = DialogBodyElement?.FindElementSafe(By.ClassName("dp-module-details__description"));
                return result = description is not null && description.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public string Version => DialogBodyElement.FindElementSafe(By.ClassName("dp-module-details__version")).Text;

        /// <summary>
        /// Each access queries the DOM again, so IsInstallButtonDisplayed runs two lookups and
        /// Install runs one fresh lookup before clicking.
        /// </summary>
        private IWebElement? InstallButton => DialogBodyElement.FindElementSafe(By.ClassName("dp-module-details__install-button"));

        public bool IsInstallButtonDisplayed => InstallButton is not null && InstallButton.Displayed;

        public void Install()
        {
            InstallButton.Click();
        }
    }
}
