/*
 * Models an error page, whose "#errorContainerTable" container is located once in the constructor
 * and kept. The message label and the three buttons are then found by id inside that stored
 * element, so the page should already be showing when the model is built.
 */
using JaltaTec.UnitTests.Web;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels
{
    public class ErrorPage : BasePage
    {
        /// <summary>
        /// This field is assigned only in the constructor, so every member below reads from the
        /// element found at construction time.
        /// </summary>
        private IWebElement errorContainer;

        public ErrorPage(RemoteWebDriver driver) : base(driver)
        {
            errorContainer = FindElementByCss("#errorContainerTable");
        }

        public string ErrorMessage => errorContainer.FindElementSafe(By.Id("Label1")).Text;

        public void ShowDetails()
        {
            errorContainer.FindElementSafe(By.Id("ShowDetailsButton")).Click();
        }

        public void ContactSupport()
        {
            errorContainer.FindElementSafe(By.Id("SupportContactButton")).Click();
        }

        public void OpenPortal()
        {
            errorContainer.FindElementSafe(By.Id("LoginButton")).Click();
        }
    }
}
