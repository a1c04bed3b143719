/*
 * Subclasses ToolBox without adding members; its constructor only forwards the designer page and
 * parent element to the base constructor.
 */
using JaltaTec.UnitTests.Web.Designers;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class Explorer : ToolBox
    {
        public Explorer(BaseDesignerPage designerPage, IWebElement parentElement) : base(designerPage, parentElement)
        {
        }
    }
}
