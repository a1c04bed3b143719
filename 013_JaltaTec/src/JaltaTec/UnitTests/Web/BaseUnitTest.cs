using NUnit.Framework;

namespace JaltaTec.UnitTests.Web
{
    public class BaseUnitTest
    {
        /// <summary>
        /// Runs once per fixture to check Selenium configuration before any browser test.
        /// </summary>
        [OneTimeSetUp]
        public virtual void Init()
        {
            WebTestsHelper.CheckIfSelenimumIsConfigured();
        }
    }
}
