using System.Collections.Generic;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web
{
    public class BaseUnitTest
    {
        private readonly List<DriverService> driverServices = new List<DriverService>();

        /// <summary>
        /// Runs once per fixture to check Selenium configuration before any browser test.
        /// </summary>
        [OneTimeSetUp]
        public virtual void Init()
        {
            WebTestsHelper.CheckIfSelenimumIsConfigured();
        }

        /// <summary>
        /// The runner's browser opened on the portal, for a test that drives and closes it itself;
        /// the browser's driver service is stopped when the fixture ends.
        /// </summary>
        protected RemoteWebDriver GetDefaultWebDriver()
        {
            RemoteWebDriver driver = WebTestRunner.StartDriver(true, out DriverService service);
            driverServices.Add(service);
            driver.Navigate().GoToUrl(WebTestRunner.PortalUrl(null));
            return driver;
        }

        [OneTimeTearDown]
        public void StopDriverServices()
        {
            driverServices.ForEach(service => service.Dispose());
            driverServices.Clear();
        }
    }
}
