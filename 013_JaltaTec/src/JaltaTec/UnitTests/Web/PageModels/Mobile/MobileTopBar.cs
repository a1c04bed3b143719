using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using SeleniumExtras.WaitHelpers;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    public class MobileTopBar : BasePage
    {
        private IWebElement header;
        private IWebElement title;
        private IWebElement folderDec;
        private IWebElement actionDec;

        public MobileTopBar(BasePage page) : base(page)
        {
            // The header is located once; title and both buttons are looked up inside it and kept,
            // so they refer to the header found at construction.
            header = this.FindElementByCss(".ui-header", true);
            title = header.FindElementSafe(By.ClassName("ui-title"));
            folderDec = header.FindElementSafe(By.Id("dec-folder-button"));
            actionDec = header.FindElementSafe(By.Id("dec-actions"));
        }

        /// <summary>
        /// Getting header title
        /// </summary>
        public string HeaderTitle => title.Text;
        /// <summary>
        /// Method to assert header title
        /// </summary>
        /// <param name="expectedTitle">Expective title text</param>
        /// <param name="failMessage">Failure messsage</param>
        /// <param name="timeout">Seconds to wait for title to match to</param>
        public void AssertHeaderTitle(string expectedTitle, String failMessage, int timeout = 5)
        {
            bool result = false;
            // Comparison is exact and case-sensitive.
            WaitUntil(() => result = HeaderTitle.Equals(expectedTitle), TimeSpan.FromSeconds(timeout));
            // The message repeats the title read after the wait, which may differ from the value
            // seen during the last poll.
            if (!result)
                throw new Exception(failMessage + ". Expected title as - " + expectedTitle + ", but getting- " + HeaderTitle);
        }
        /// <summary>
        /// Method to click on Forms button on the top-left corner of screen
        /// </summary>
        public void ClickOnFolderDec()
        {
            // Waits up to five seconds for the button to show, then clicks regardless of whether
            // it appeared.
            WaitUntil(() => {
                    return folderDec.Displayed;
                }, TimeSpan.FromSeconds(5));
            folderDec.Click();
        }
        /// <summary>
        /// Method to click on settings button on the top-left corner of screen
        /// </summary>
        public void ClickOnActionDec()
        {
            actionDec.Click();
        }
    }
}
