/*
 * Models a registration picker with All, Recent and Project tabs. Each matching property switches
 * to its tab on every access, then returns a section object that is built the first time it is
 * needed and reused afterwards. Tab state is read from the page each time, through the
 * current-button class on a tab's button.
 */
namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    using System;
    using System.Linq;
    using TorveNor.Utilities.FrameworkUnitTests;
    using OpenQA.Selenium;
    using JaltaTec.UnitTests.Web;
    using JaltaTec.UnitTests.Web.Extenders;
    using JaltaTec.UnitTests.Web.PageModels.Dialogs;

    public class PickElementRegistrationDialog : Dialog
    {
        /// <summary>
        /// Section objects built once per dialog and reused; each is handed the registration
        /// container as found when it is first created.
        /// </summary>
        private All all = null;
        private Recent recent = null;
        private Project project = null;

        public PickElementRegistrationDialog(BasePage page, string dialogTitle)
            : base(page, dialogTitle, ".ui-dialog-content", true, true)
        {
        }

        /// <summary>
        /// Waits with 10 on every access, because the picker content may load after the dialog
        /// appears.
        /// </summary>
        private IWebElement PickRegistrationContainer => this.ContainerElement.FindElementSafeWithWait(By.ClassName("dp-pick-registration"), 10);

        private IWebElement BottomContainer => this.ContainerElement.FindElementSafe(By.ClassName("ui-dialog-buttonpane"));

        private IWebElement[] GetallTabs()
        {
            return PickRegistrationContainer.FindElementsSafe(By.ClassName("dpc-tabs__tab")).ToArray();
        }

        private IWebElement GetTab(Tabs tabName)
        {
            // Tabs are matched by comparing their text with the enum name while ignoring case, so
            // Tabs.All matches a tab labelled "ALL".
            IWebElement tab = this.GetallTabs().FirstOrDefault(s => s.Text.Equals(tabName.ToString(), StringComparison.OrdinalIgnoreCase));
            return tab.FindElementSafe(By.ClassName("dp-pick-registration__tab-button"));
        }

        /// <summary>
        /// The tab whose button carries the current class; its text is lowercased before it is
        /// returned.
        /// </summary>
        public string SelectedTab => this.GetallTabs().FirstOrDefault(s => s.FindElementSafe(By.ClassName("dp-pick-registration__tab-button--current")) != null).Text.ToLower();

        public void SelectTab(Tabs tabName)
        {
            // Clicks only when another tab is current, which skips both the click and the spinner
            // wait when already on the right tab.
            if (!this.SelectedTab.Equals(tabName.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                this.GetTab(tabName).Click();
                this.WaitUntilSpinnerGone();
            }
        }

        public void AssertSelectTab(Tabs tabName)
        {
            FrameworkUnitTestAssertion.Assert(this.GetTab(tabName).HasClass("dp-pick-registration__tab-button--current"), $"{tabName} tab is not selected");
        }

        public void Pick()
        {
            // Clicks the first dp-button found in the dialog's button pane.
            var pickButton = this.BottomContainer.FindElementSafe(By.ClassName("dp-button"));
            pickButton.Click();
        }

        public All All
        {
            get
            {
                // The tab is switched on every access, even when the section object is already
                // cached.
                this.SelectTab(Tabs.All);
                if (this.all == null) this.all = new All(this, this.PickRegistrationContainer);
                return this.all;
            }
        }

        public Recent Recent
        {
            get
            {
                this.SelectTab(Tabs.Recent);
                if (this.recent == null) this.recent = new Recent(this, this.PickRegistrationContainer);
                return this.recent;
            }
        }

        public Project Project
        {
            get
            {
                this.SelectTab(Tabs.Project);
                if (this.project == null) this.project = new Project(this, this.PickRegistrationContainer);
                return this.project;
            }
        }

        public void WaitForLoading()
        {
            this.DoSafeFromStaling(() =>
            {
                this.WaitUntil(() =>
                {
                    var loadingMessageBox = this.PickRegistrationContainer.FindElementSafe(By.ClassName("dp-pick-registration-message-box__loading-text"));
                    // Done when the loading text is absent or is present but hidden.
                    return loadingMessageBox == null || !loadingMessageBox.Displayed;
                });
            });
        }
    }
}
