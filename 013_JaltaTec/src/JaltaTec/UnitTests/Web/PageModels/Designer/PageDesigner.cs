/*
 * Reuses the form designer for pages. The only difference is that the designer URL identifies the
 * instance with a "pageId" query parameter instead of "formId".
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Utilities;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using NorbeTix.UI.Forms;

namespace JaltaTec.UnitTests.Web.PageModels.Designer
{
    class PageDesigner : FormDesigner
    {
        public PageDesigner(RemoteWebDriver driver) : base(driver)
        {
        }

        public PageDesigner(RemoteWebDriver driver, string folderId, string id, string userId = "admin@company.example", string password = "admin") : base(driver, folderId, id, "pageId", userId, password)
        {
        }
    }
}
