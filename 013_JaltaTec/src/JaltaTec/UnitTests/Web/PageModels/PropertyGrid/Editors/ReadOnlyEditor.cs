/*
 * Reads a read-only property value by running script that returns the trimmed text content of the
 * node right after the field label. Because it uses nextSibling, this also reads a bare text node
 * that sits next to the label.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class ReadOnlyEditor : BaseEditor
    {
        public ReadOnlyEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        public string Value
        {
            get
            {
                var label = FieldContainer.FindElementSafe(By.ClassName("dpc-field-label__text-wrapper"));
                return (string)((IJavaScriptExecutor)_driver).ExecuteScript("return arguments[0].nextSibling.textContent.trim()", label);
            }
        }
    }
}
