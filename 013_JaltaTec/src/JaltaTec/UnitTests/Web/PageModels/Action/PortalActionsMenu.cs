/*
 * Adapts the action layer to the portal actions menu, whose actions are buttons inside its own
 * actions container. It also reads the user name shown in a span in the menu's user-info area.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Action
{
    public class PortalActionsMenu : BaseActionLayer
    {

        #region Properties and Variables

        protected override string Selectors { get { return ".dpc-portal-actions-menu:visible"; } }
        protected override string MenuContainerSelector { get { return ".dpc-portal-actions-menu__actions"; } }
        protected override By ActionSelector { get { return By.TagName("button"); } }

        #endregion

        #region Constructor

        public PortalActionsMenu(RemoteWebDriver driver) : base(driver) { }

        #endregion

        #region User Info

        /// <summary>
        /// Looked up again through Dialog on every read, so it follows a menu that was rendered
        /// again.
        /// </summary>
        private IWebElement UserInfoContainer => this.FindElementByCss(this.Dialog, ".dpc-portal-actions-menu__user-info span");

        public string UserName => this.UserInfoContainer.Text;

        #endregion
    }
}
