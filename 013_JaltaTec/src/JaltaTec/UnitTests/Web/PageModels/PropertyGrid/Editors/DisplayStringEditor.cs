/*
 * Reads a display-only value that sits as bare text after the field label.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class DisplayStringEditor : BaseEditor
    {
        public DisplayStringEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        public string Text
        {
            get
            {
                IWebElement labelElement = FieldContainer.FindElementSafe(By.ClassName("dpc-field-label__text-wrapper"));
                // The text is a sibling node of the label wrapper rather than an element, so it is
                // read with script and trimmed in the browser.
                return (string) _driver.ExecuteScript("return arguments[0].nextSibling.textContent.trim()", labelElement);
            }
        }
    }
}
