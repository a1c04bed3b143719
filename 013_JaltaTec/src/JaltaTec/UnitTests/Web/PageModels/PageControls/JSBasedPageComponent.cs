/*
 * Test page component that reuses the form-data component's behaviour but overrides the selector
 * used to locate its element.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls
{
    public class JSBasedPageComponent : JSBasedFormDataComponent
    {
        public JSBasedPageComponent(BasePage page, string componentId) : base(page, componentId) { }
        /// <summary>
        /// The CSS substring match picks any element whose id contains "jsBasedComp_", wherever it
        /// appears in the id.
        /// </summary>
        public override string JsComponentSelctor => "[id*='jsBasedComp_']";
    }
}
