/*
 * Checks that the current-logo display control renders the portal logo and follows its enable and
 * visibility rules on a run-flow form. Setup saves the internal portal settings' logo in a field,
 * downloads a stored document's bytes with an HTTP GET, makes those bytes the portal logo and
 * persists the settings. Each test drives a browser through WebTestRunner and asserts on controls
 * looked up by component ID. TearDown writes the saved logo back and persists again. NUnit runs
 * Setup before and TearDown after each test, so every test starts from the downloaded logo.
 */
using JaltaTec.UnitTests.Tests.Portal;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.IO;
using System.Net;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Display_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form Display Controls")]
    [TestFixture]
    public class CurrentLogoSilverImageTest : BaseUnitTest
    {
        /// <summary>
        /// Logo bytes captured in Setup so TearDown can put them back; null until Setup has run.
        /// </summary>
        private byte[] defaultLogoImage = null;

        [SetUp]
        public void Setup()
        {
            PortalSettings portalSettingsService = PortalSettingsService.GetInternalPortalSettings();
            // The current logo must be read before it is overwritten below, or TearDown would have
            // no original to restore.
            defaultLogoImage = portalSettingsService.Logo;
            byte[] logoImage = CurrentLogoImage();
            portalSettingsService.Logo = logoImage;
            // Persists the modified settings so the new logo is saved before the flow is opened in
            // the browser.
            TorveNor.ServiceLayer.ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "e685bef3-d917-11e8-a386-902b34bb47a3");

                CurrentLogoSilverImage currentLogoControl = page.GetComponentByID<CurrentLogoSilverImage>("4a58401e-0dc9-4c29-9e5d-81e46580988f");

                // Loading alone is checked here; the image content is not compared with the
                // downloaded bytes.
                FrameworkUnitTestAssertion.Assert(currentLogoControl.IsLoaded, "Fail: Current logo is not displayed on form");
                FrameworkUnitTestAssertion.Assert(currentLogoControl.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + currentLogoControl.HelpMessage + "'");
            });
        }

        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                RunFlowPage page = new RunFlowPage(driver, "8ef9a837-d852-11e8-a386-902b34bb47a3");
                CurrentLogoSilverImage initiallyVisibleCurrentLogo = page.GetComponentByID<CurrentLogoSilverImage>("fe0ca3d0-c403-4780-a581-117d03efe0d6");
                CurrentLogoSilverImage initiallyHiddenCurrentLogo = page.GetComponentByID<CurrentLogoSilverImage>("15d4d013-c749-49aa-92e9-d29fbaed6adf");
                CurrentLogoSilverImage visibleHiddenCurrentLogoViaRule = page.GetComponentByID<CurrentLogoSilverImage>("2625fc5b-19b5-4854-a568-69fae07fac7d");
                CurrentLogoSilverImage disableCurrentLogoWithInputTypeAsFlowDataSilverDisplay = page.GetComponentByID<CurrentLogoSilverImage>("27e91ea1-1d78-4a63-a7b8-f48fcad32b97");
                SilverCheckBox showCurrentLogoSilverCheckBoxControl = page.GetComponentByID<SilverCheckBox>("c96afdd4-246d-4fe8-b230-a36fdd0f696b");
                SilverCheckBox hideCurrentLogoSilverCheckBoxControl = page.GetComponentByID<SilverCheckBox>("d6c805ee-7bde-410a-acc3-8a8965140b34");

                //Asset
                FrameworkUnitTestAssertion.Assert(initiallyVisibleCurrentLogo.IsEnabledWithWait(), "Fail: 'Initially Enable And Visible Current Logo' expected to be enable but it is disabled.");
                FrameworkUnitTestAssertion.Assert(initiallyVisibleCurrentLogo.IsVisible(), "Fail: 'Initially Enable And Visible Current Logo' expected to be visible but it is hidden.");

                FrameworkUnitTestAssertion.Assert(initiallyHiddenCurrentLogo.IsDisabled(), "Fail: 'Initially Disable Visible Current Logo' expected to be disable but it is enabled.");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenCurrentLogo.IsVisible(), "Fail: 'Initially Disable Visible Current Logo' expected to be visible but it is hidden.");

                // Ticking the show checkbox is expected to disable the initially enabled logo;
                // clearing it afterwards should enable it again.
                showCurrentLogoSilverCheckBoxControl.Value = true;
                FrameworkUnitTestAssertion.Assert(initiallyVisibleCurrentLogo.IsDisabledWithWait(), "Fail: 'Disable Current Logo By Rule ' expected to be disable but it is enabled.");
                showCurrentLogoSilverCheckBoxControl.Value = false;

                FrameworkUnitTestAssertion.Assert(initiallyVisibleCurrentLogo.IsEnabledWithWait(), "Fail: 'Enable Current Logo By Rule' expected to be enable but it is disabled.");

                // Despite its name, ticking the hide checkbox is expected to make this logo
                // visible, and clearing it to hide it again.
                hideCurrentLogoSilverCheckBoxControl.Value = true;
                FrameworkUnitTestAssertion.Assert(visibleHiddenCurrentLogoViaRule.IsVisibleWithWait(), "Fail: 'Visible Current Logo By Rule ' expected to be Visible but it is hidden.");
                hideCurrentLogoSilverCheckBoxControl.Value = false;

                FrameworkUnitTestAssertion.Assert(visibleHiddenCurrentLogoViaRule.IsHiddenWithWait(), "Fail: 'Hide Current Logo By Rule' expected to be Hidden but it is Visible.");

                // This control is expected to end up disabled through a rule whose input comes
                // from flow data.
                FrameworkUnitTestAssertion.Assert(disableCurrentLogoWithInputTypeAsFlowDataSilverDisplay.IsDisabledWithWait(), "Fail: 'Disable Current Logo By Rule With Input Type as From Flow Data' expected to be disable but it is enabled.");
            });
        }

        /// <summary>
        /// Resolves the data URL of a fixed document for the current user context, asserts the URL
        /// is not empty, fetches it with a GET request and returns the whole response body as
        /// bytes.
        /// </summary>
        private byte[] CurrentLogoImage()
        {
            string documentID = "13fcab49-a6ed-11e4-a691-902b34b80ee3";

            string documentURL = TorveNor.ServiceLayer.Services.Document.DocumentService.Instance.GetDocumentDataURL(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), documentID, null);
            byte[] imageCode = null;

            byte[] buffer = new byte[4097];

            // Checked before any request, so a missing URL fails with the document ID in the
            // message instead of failing inside the web call.
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(documentURL),
                "Fail : DocumentURL is null for documentId '{0}'", documentID);

            using (WebResponse webresource = PortalURLTests.MakeGETWebRequest(documentURL, null))
            {
                // get the response stream
                using (Stream mystream = webresource.GetResponseStream())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        int count = 0;
                        // Read can return fewer bytes than the buffer holds, so only count bytes
                        // are copied each pass; a 10000-byte body might arrive as 4097, 4097 and
                        // 1806 and then 0, and the final empty read ends the loop after writing
                        // nothing.
                        do
                        {
                            count = mystream.Read(buffer, 0, buffer.Length);
                            ms.Write(buffer, 0, count);
                        } while (count != 0);
                        // ToArray returns only the bytes written, not the stream's spare capacity.
                        imageCode = ms.ToArray();
                    }
                }
            }

            return imageCode;
        }

        /// <summary>
        /// Puts back the logo captured in Setup and persists it, so later tests and runs see the
        /// original portal logo.
        /// </summary>
        [TearDown]
        public void TearDown()
        {
            PortalSettings portalSettingsService = PortalSettingsService.GetInternalPortalSettings();
            portalSettingsService.Logo = defaultLogoImage;
            TorveNor.ServiceLayer.ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }
    }
}
