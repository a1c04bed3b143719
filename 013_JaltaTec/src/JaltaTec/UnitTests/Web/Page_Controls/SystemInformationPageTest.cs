/*
 * Checks that the System page's information panel shows values matching the portal settings, the
 * test base URL and a fixed build string. The fixture reads the settings once in Init. The test
 * then logs in, opens the System folder and waits for the information part.
 * AssertSystemInformation compares single rows, each picked by its zero-based position and matched
 * exactly on the text of its second column. A setting that is blank is expected to show as N/A.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls")]
    public class SystemInformationPageTest : BaseUnitTest
    {
        DecisionsSettingInfo torsanixSettingInfo;
        [OneTimeSetUp]
        public override void Init()
        {
            base.Init();
            // The settings are read once for the whole fixture, using the current user's context,
            // so the expected values reflect the state at setup time rather than when each row is
            // read.
            this.torsanixSettingInfo = PortalSettingsService.Instance.GetDecisionsSettingInfo(UserContextHolder.GetCurrent());
        }

        [Test]
        public void SystemInformationTest()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                FolderTreeCommandHandler folderTreeCommandHandler = new FolderTreeCommandHandler(driver);

                var currentServerold = Helpers.GetBaseUrl();
                var zenriViaNumber = "7.3.0.67667";

                folderTreeCommandHandler.Click("System").Execute();

                WebElementHelper.CheckVisibility(waitableDriver, "div.loading");

                IWebElement sysinformationPart = WebDriverExtender.GetElementByCssSelector(waitableDriver, "#Page-CNT [data-component-name='SystemInformationPart']");
                FrameworkUnitTestAssertion.AssertNotNull(sysinformationPart, "Fail : Unable to find system information page.");

                IWebElement sysInfoDomElement = WebDriverExtender.GetElementByCssSelector(waitableDriver, "div.sysinfo");
                FrameworkUnitTestAssertion.AssertNotNull(sysInfoDomElement, "Fail : system information on system information page.");

                // Index 5 of "7.3.0.67667" is the third dot, so Remove gives "7.3.067667", and the
                // Insert below gives "7.3.0 Revision 67667", which is the text row 0 must show.
                zenriViaNumber = zenriViaNumber.Remove(5, 1);

                string revision = " Revision ";

                zenriViaNumber = zenriViaNumber.Insert(5, revision);

                AssertSystemInformation(waitableDriver, 0, zenriViaNumber);

                AssertSystemInformation(waitableDriver, 1, "5");

                // Rows 2, 5 and 8 are not asserted, and every check names a fixed row position, so
                // reordering the panel's rows breaks these checks.
                AssertSystemInformation(waitableDriver, 3, currentServerold);

                // The boolean becomes the exact strings True or False, because row text is
                // compared case-sensitively.
                string useTimezoneTranslationValue = torsanixSettingInfo.UseTimeZoneTranslation ? "True" : "False";

                AssertSystemInformation(waitableDriver, 4, useTimezoneTranslationValue);

                // A null, empty or whitespace-only setting is expected to show as N/A.
                string ServerName = string.IsNullOrWhiteSpace(torsanixSettingInfo.ServerName) ? "N/A" : torsanixSettingInfo.ServerName;
                AssertSystemInformation(waitableDriver, 6, ServerName);

                string FileStorageLocation = string.IsNullOrWhiteSpace(torsanixSettingInfo.FileStorageLocation) ? "N/A" : torsanixSettingInfo.FileStorageLocation;
                AssertSystemInformation(waitableDriver, 7, FileStorageLocation);

                string CurrentDatabase = string.IsNullOrWhiteSpace(torsanixSettingInfo.CurrentDatabase) ? "N/A" : torsanixSettingInfo.CurrentDatabase;
                AssertSystemInformation(waitableDriver, 9, CurrentDatabase);
            });
        }

        private void AssertSystemInformation(WebDriverWait waitableDriver, int indexValue, string expectedSysInfoValue)
        {
            // :eq(n) counts sysrow elements from zero, so indexValue 3 targets the fourth row.
            IWebElement expectedSysInfoElement = WebDriverExtender.GetElementByCssSelector(waitableDriver, string.Format("div.sysinfo div.sysrow:eq({0}) span.secondcolumn", indexValue));
            FrameworkUnitTestAssertion.AssertNotNull(expectedSysInfoElement, "Fail : Unable to find system information details row.");
            string actualSysInformationValue = expectedSysInfoElement.Text;
            // string.Equals is an exact ordinal comparison with no trimming, so any extra
            // whitespace or different casing in the shown text fails the check.
            FrameworkUnitTestAssertion.Assert(actualSysInformationValue.Equals(expectedSysInfoValue), string.Format("Fail : System information value does not matched. Expected system information is '{0}' and actual is '{1}'.", expectedSysInfoValue, actualSysInformationValue));
        }
    }
}
