/*
 * Drives a form data picker field. Text replaces the input value and commits it with Enter, and
 * the pick-from-data button is found through a waitable driver.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class FormDataPickerEditor : BaseEditor
    {
        public FormDataPickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        private IWebElement Input => FieldContainer.FindElementSafe(By.ClassName("dpc-text-input"));
        public string Text
        {
            get { return Input.GetAttribute("value"); }
            set { Input.Clear(); Input.SendKeys(value); Input.SendKeys(Keys.Enter); }
        }

        /// <summary>
        /// Evaluated on every access, so each use by HasPickFromData or ClickOnPickFromData runs a
        /// fresh lookup with a 10-second waitable driver.
        /// </summary>
        private IWebElement PickFromData => WebTestsHelper
            .GetWaitableDriver(_driver, 10)
            .UntilWithoutTimeout(d => 
                FieldContainer.FindElementSafe(By.ClassName("dpc-editor-config-button")));

        public bool HasPickFromData => PickFromData != null && PickFromData.Displayed;

        public void ClickOnPickFromData()
        {
            PickFromData.Click();
        }
    }	
}
