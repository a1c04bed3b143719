/*
 * Uses BaseActionLayer's defaults unchanged: the visible menu container, its holder and its list
 * items.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Action
{
    public class ContextMenu : BaseActionLayer
    {

        #region Constructor

        public ContextMenu(RemoteWebDriver driver) : base(driver) { }

        #endregion
    }
}
