/*
 * Drives a password input in the property grid. Initialize finds the input once, and the Text and
 * Clear members reuse that element.
 */
using OpenQA.Selenium;
namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class PasswordTextModeEditor : BaseEditor
    {
        private IWebElement passwordTextModeEditor;
        public PasswordTextModeEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            passwordTextModeEditor = FieldContainer.FindElement(By.CssSelector("input[type='password']"));
        }

        public string Text
        {
            get => passwordTextModeEditor.GetAttribute("value");
            // Setting appends keystrokes to the current value rather than replacing it.
            set => passwordTextModeEditor.SendKeys(value);
        }

        /// <summary>
        /// Clears by selecting all with Ctrl+A and then pressing Delete.
        /// </summary>
        public void Clear()
        {
            passwordTextModeEditor.SendKeys(Keys.Control + "a");
            passwordTextModeEditor.SendKeys(Keys.Delete);
        }
    }
}
