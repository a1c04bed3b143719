/*
 * Designer model for simple forms: one constructor checks that the header shows the given form
 * name, the other passes folder and form ids plus fixed literal arguments to FormDesigner.
 */
#nullable enable

using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Designer
{
    public class SimpleFormDesigner : FormDesigner
    {
        public SimpleFormDesigner(RemoteWebDriver driver, string formName) : base(driver, 0)
        {
            Header.AssertEntityName(formName, "Fail: Not getting expected simple form name on the designer header.");
        }

        public SimpleFormDesigner(RemoteWebDriver driver, string folderId, string formId) : base(driver, folderId, formId, "formId", "admin@vendor.example", "admin")
        {
        }
    }
}
