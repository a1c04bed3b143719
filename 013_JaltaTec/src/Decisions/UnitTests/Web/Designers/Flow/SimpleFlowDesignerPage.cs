/*
 * Gives the simple flow tests their own page-model type for the flow designer; it adds no members
 * and passes both ways of opening a designer straight to FlowDesignerPage.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using SeleniumExtras.PageObjects;
using Decisions.UnitTests.Web.PageModels.Action;
using TorveNor;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;

namespace Decisions.UnitTests.Web.Designers.Flow
{
    public class SimpleFlowDesignerPage : FlowDesignerPage
    {
        /// <summary>
        /// Opens the designer for a flow found by folder id and flow id, as the tests do with their
        /// fixed test folder.
        /// </summary>
        public SimpleFlowDesignerPage(RemoteWebDriver driver, string folderId, string flowId)
            : base(driver, folderId, flowId) { }
        /// <summary>
        /// Opens the designer by flow name; order is handed to the base unchanged and defaults to
        /// 0.
        /// </summary>
        public SimpleFlowDesignerPage(RemoteWebDriver driver, string flowName, int order = 0)
            : base(driver, flowName, order) { }
    }
}
