/*
 * Reads and writes a text-input property editor; the value is typed and committed with Enter.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class CharArrayEditor : BaseEditor
    {
        public CharArrayEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        private IWebElement Input 
        {
            get
            {
                // Polls the driver for up to 10 seconds until the text input appears in the field.
                // Each access repeats the lookup.
                return _driver.GetWaitableDriver(10).UntilWithoutTimeout(d =>
                {
                    return FieldContainer.FindElementSafe(By.ClassName("dpc-text-input"));
                });
            }
        }

        public string Value
        {
            get => Input.GetAttribute("value");
            set
            {
                // Clears the field first so the new text replaces the old, then sends Enter to
                // commit it.
                Input.Clear();
                Input.SendKeys(value);
                Input.SendKeys(Keys.Enter);
            }
        }
    }
}
