using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// This class exists to support the use case of a basic run of a 
    /// single assignment from an email.
    /// </summary>
    public class RunAssingment : BasePage
    {
        /// <summary>
        /// Opens the given address directly without logging in; a login is left to the Login page
        /// object.
        /// </summary>
        public RunAssingment(RemoteWebDriver driver, string Url) : base(driver)
        {            
            NavigateToURL(Url);
        }

        public LoginPage Login
        {
            get => new LoginPage(this);
        }

           
    }
}
