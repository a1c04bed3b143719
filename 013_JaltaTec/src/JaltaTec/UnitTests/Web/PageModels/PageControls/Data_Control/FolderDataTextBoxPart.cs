/*
 * Models a single-line text box part, caching at construction the input in the part's section
 * whose id contains TextBox_. The value, read-only state, focus and the active-element check all
 * work on that input or its section.
 */
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control
{
    public class FolderDataTextBoxPart: BaseSilverPart
    {
        private IWebElement textBox;
        public FolderDataTextBoxPart(BasePage page, string componentId) : base(page, componentId)
        {
            this.textBox = this.silverPartSection.FindElementSafe(By.CssSelector("input[id*='TextBox_']"));
        }
        public new string Text
        {
            get
            {
                return this.textBox.GetAttribute("value");
            }
            set
            {
                textBox.SendKeys(value);
            }
        }
        /// <summary>
        /// Counts as read-only when any element in the section carries readonly='readonly', which
        /// need not be the input itself.
        /// </summary>
        public bool IsReadOnly => this.silverPartSection.FindElementSafe(By.CssSelector("[readonly='readonly']")) != null;
        public void SetFocus()
        {
            this.textBox.Focus();
        }
        public bool IsActiveWithWait()
        {
            bool isActive = false;
            // Polls for up to 5 seconds whether the browser's focused element is the cached input;
            // isActive keeps the last result.
            WaitUntil(()=>isActive=this._driver.SwitchTo().ActiveElement().Equals(this.textBox), TimeSpan.FromSeconds(5));
            return isActive;
        }
    }

}
