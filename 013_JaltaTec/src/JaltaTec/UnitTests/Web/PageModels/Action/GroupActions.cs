/*
 * Points the action layer at the groupActions element. The container and list-item queries are
 * inherited from BaseActionLayer.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Action
{
    public class GroupActions : BaseActionLayer
    {

        #region Properties and Variables

        protected override string Selectors { get { return ".groupActions"; } }

        #endregion

        #region Constructor

        public GroupActions(RemoteWebDriver driver) : base(driver) { }

        #endregion
    }
}
