using System;
using System.Threading;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.PageModels
{
    namespace Tests.Form_Controls.Display_Controls
    {
        /// <summary>
        /// This fixture holds all video control tests. Each test opens its own form by running a
        /// named flow from the same report page.
        /// </summary>
        [FrameworkUnitTestCategory("Form Controls", "Form Display Controls")]
        [TestFixture]
        public class SilverVideoTest : BaseUnitTest
        {
            /// <summary>
            /// This test covers videos whose source is a stored file and a directly passed URL. It
            /// checks their source, duration and that playback starts, then does the same for a
            /// video on the form that follows submit.
            /// </summary>
            [Test]
            public void BasicTest()
            {
                // RunTest supplies the browser driver. Every step of the test runs inside this
                // callback.
                WebTestRunner.RunTest(
                    driver =>
                    {
                        // Arrange required test page.
                        var formDialogPage = OpenFormDialog(driver, "BasicTest");

                        /// Initially Enable And Visible Video Control.
                        SilverVideo initiallyEnableAndVisibleVideoControl = formDialogPage.GetComponentByID<SilverVideo>("5c909360-5809-4144-9bbd-6aaa7d085ca7");

                        /// Initially Enable And Visible Video Control(which file data is directly passed)
                        SilverVideo videoWithDirectlyPassedFileData = formDialogPage.GetComponentByID<SilverVideo>("17b6bc63-1e08-4ebf-91e3-08acc406205d");

                        // Button control to submit a form.
                        var submitButton = formDialogPage.GetComponentByID<SilverButton>("a33a0e8a-935e-43ef-a398-91159d39a817");

                        // Get initial duration of videos.
                        double initialDuration1 = initiallyEnableAndVisibleVideoControl.Video.CurrentTime;
                        // Both start times are read before any wait, so each later check measures
                        // playback from the moment the form was opened, not from the last sleep.
                        double initialDuration2 = videoWithDirectlyPassedFileData.Video.CurrentTime;

                        // Verify intial video source for Initially Enable And Visible Video Control
                        initiallyEnableAndVisibleVideoControl.Video.AssertFileDataVideoSource();

                        // Verify total duration of "Initially Enable And Visible Video Control".
                        var duration = initiallyEnableAndVisibleVideoControl.Video.Duration;
                        // Duration is compared as exact text in hours:minutes:seconds form, so a
                        // 15-second clip must read "00:00:15". A value rounded differently or
                        // without the leading hours would fail.
                        FrameworkUnitTestAssertion.Assert(duration == "00:00:15", $"Fail: Total duration of video does not matched." +
                            $"Expected is '00:00:15' and actual is '{duration}'.");

                        // Wait and verify "Initially Enable And Visible Video Control" control has started after some time
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        // The check uses inequality, not "greater than", so any change in playback
                        // position passes. For example, 0 followed by 1.9 passes, but a paused
                        // video that still reads 0 fails.
                        double updatedDuration1 = initiallyEnableAndVisibleVideoControl.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration1, $"Video has not started yet. Initial time is '{initialDuration1}' and current time is '{updatedDuration1}'");

                        // Verify intial video source for "Initially Enable And Visible Video Control(which file data is directly passed)"
                        string actualVideoURL ="http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ForBiggerBlazes.mp4";
                        videoWithDirectlyPassedFileData.Video.AssertVideoSorurce(actualVideoURL);
                        // Verify total duration of "Initially Enable And Visible Video Control".
                        duration = videoWithDirectlyPassedFileData.Video.Duration;
                        FrameworkUnitTestAssertion.Assert(duration == "00:00:15", $"Fail: Total duration of video does not matched. Expected is '00:00:15' and actual is '{duration}'.");

                        // Wait and verify "Initially Enable And Visible Video Control(which file data is passed directly)" control has started after some time
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        // The variable is reused for the second video, so here it is compared
                        // against initialDuration2 and not initialDuration1.
                        updatedDuration1 = videoWithDirectlyPassedFileData.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration2, $"Video has not started yet. Initial time is '{initialDuration2}' and current time is '{updatedDuration1}'");

                        // Submit the form and wait till next form is loaded
                        submitButton.Click();
                        // The next form's control must be looked up only after the submit wait. A
                        // lookup made before it could find no control, or find one from the
                        // previous form.
                        formDialogPage.WaitForFormSubmit();

                        /// Go to next form to verify video for non-playing video
                        var nextFormVideoControl = formDialogPage.GetComponentByID<SilverVideo>("42a7e4f5-b359-4195-88a0-0b2a3f1ce4b2");

                        // Verify video is loaded
                        FrameworkUnitTestAssertion.Assert(nextFormVideoControl.Video.IsVideoLoaded(timeout: 5), "Fail: Video does not loaded on next form");

                        // Get current time of video
                        double initialDuration = nextFormVideoControl.Video.CurrentTime;

                        // Verify intial video source
                        nextFormVideoControl.Video.AssertFileDataVideoSource();

                        // Verify total duration of "Initially Enable And Visible Video Control".
                        duration = nextFormVideoControl.Video.Duration;
                        // The video on the second form is a different clip from the first form's
                        // videos, so its expected length is 26 seconds rather than 15.
                        FrameworkUnitTestAssertion.Assert(duration == "00:00:26", $"Fail: Total duration of video does not matched. Expected is '00:00:26' and actual is '{duration}'.");
                       
                        // Wait and verify "Initially Enable And Visible Video Control" control has started after some time
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        updatedDuration1 = nextFormVideoControl.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration, $"Video has not started yet. Initial time is '{initialDuration}' and current time is '{updatedDuration1}'");
                    });
            }

            /// <summary>
            /// This test covers videos whose source is set by a startup data flow, by flow input,
            /// by a value-changed flow and by an event button. After each change it checks the
            /// source, the duration and that playback starts.
            /// </summary>
            [Test]
            public void BasicPropertyTest()
            {
                WebTestRunner.RunTest(
                    driver =>
                    {
                        // Arrange test page.
                        var formDialogPage = OpenFormDialog(driver, "BasicPropertyTestFlow");

                        /// Enable And Initially Visible Video Control with properties as default.
                        var initialVisibleVideoWithDefaultProperty = formDialogPage.GetComponentByID<SilverVideo>("f45898d9-13f3-4b56-bee3-38c4ae8b95ec");

                        /// Disable And Initially Visible Video Control with values other than default
                        var initialHideVideoControlWithNonDefaultProperty = formDialogPage.GetComponentByID<SilverVideo>("4961d38c-880c-483b-9bba-2420442c96a1");
                        var initialHideVideoControlWithNonDefaultProperty1 = formDialogPage.GetComponentByID<SilverVideo>("6757fa72-023f-4729-9154-e8cb903edfc6");
                        
                        /* Enable And Initially Visible Video Control with file data as variable(which will be changed by Set Video File Data) */
                        var initialHideVideoWithFileDataAsVariable = formDialogPage.GetComponentByID<SilverVideo>("6c5b453b-cb99-448b-ae5f-ab429222a491");

                        // Textbox control whose value can be set by onValue changed to set video source dynamically
                        var URLInputTextbox = formDialogPage.GetComponentByID<SilverTextBox>("5baf8c4e-ea03-4b78-9db2-255aef3dfc41");

                        // Event button to set file data of video dynamycally
                        var setFileDataButton = formDialogPage.GetComponentByID<SilverEventButton>("2e8526f3-3c48-4183-8ac5-c7e0f0e022b5");

                        /// Verify video control is loaded on form.
                        FrameworkUnitTestAssertion.Assert(initialHideVideoControlWithNonDefaultProperty.Video.IsVideoLoaded(5), "Fail: Vidoe control does not loaded on form");

                        // Wait till video starts.
                        initialHideVideoControlWithNonDefaultProperty.Video.WaitForVideoToStart();

                        // Get initial duration of video.
                        double initialDuration = initialVisibleVideoWithDefaultProperty.Video.CurrentTime;

                        // Get initial duration of video.
                        double initialDuration1 = initialHideVideoControlWithNonDefaultProperty.Video.CurrentTime;

                        // Get initial duration of video.
                        double initialDuration2 = initialHideVideoControlWithNonDefaultProperty1.Video.CurrentTime;

                        // Get initial duration of video.
                        double initialDuration3 = initialHideVideoWithFileDataAsVariable.Video.CurrentTime;

                        // Verify intial video source of inputted control.
                        var actualVideoURL = "http://clips.vorwaerts-gmbh.de/VfE_html5.mp4";
                        // The suffix text is added to the failure message, so a failure can be
                        // told apart from the later source check on the same control.
                        initialHideVideoControlWithNonDefaultProperty.Video.AssertVideoSorurce(actualVideoURL, "when passing video URL from data flow run at startup.");

                        // Wait and verify S control has started after some time
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        double updatedDuration1 = initialHideVideoControlWithNonDefaultProperty.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration1, $"Video whose URL is given from data flow run at startup has not started yet. Initial time is '{initialDuration1}' and current time is '{updatedDuration1}'");

                        // Set value to 'URL Input Textbox' to set new URL  at onValueChange to set video source.
                        actualVideoURL = "http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ForBiggerMeltdowns.mp4";
                        URLInputTextbox.Text = actualVideoURL;
                        // Setting the text fires the value-changed flow that replaces this video's
                        // source. The assertion waits until the textbox really holds the new URL
                        // before the test waits on the video.
                        URLInputTextbox.AssertUntilTextMatch(actualVideoURL, "Fail: Textbox does not has entered URL.");
                        // Wait till spinner disappears
                        initialHideVideoControlWithNonDefaultProperty.WaitUntilSpinnerGone();

                        // Get new control instance to verify chnages maedbyd flow.
                        initialHideVideoControlWithNonDefaultProperty = formDialogPage.GetComponentByID<SilverVideo>("4961d38c-880c-483b-9bba-2420442c96a1");
                        initialHideVideoControlWithNonDefaultProperty.Video.AssertVideoSorurce(actualVideoURL, "when passing video URL from data flow run at value changed.");

                        /// Wait till video loads
                        initialHideVideoControlWithNonDefaultProperty.Video.WaitForVideoToStart();

                        // Get initial time of video
                        initialDuration1 = initialHideVideoControlWithNonDefaultProperty.Video.CurrentTime;

                        // Wait and verify S control has started after some time
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        updatedDuration1 = initialHideVideoControlWithNonDefaultProperty.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration1, $"Video whose URL given from flow input has not started yet. Initial time is '{initialDuration1}' and current time is '{updatedDuration1}'");

                        /// Verify file data passed from dataflow.
                        initialHideVideoWithFileDataAsVariable.Video.AssertFileDataVideoSource("when passing video file data from data flow run at startup.");

                        // Wait and verify S control has started after some time
                        updatedDuration1 = initialHideVideoWithFileDataAsVariable.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration3, $"Video whose file data is given from data flow run at startup has not started yet. Initial time is '{initialDuration3}' and current time is '{updatedDuration1}'");

                        // Verify total duration of "Video Control For Onload Tests".
                        var duration = initialHideVideoWithFileDataAsVariable.Video.Duration;
                        // This value comes from file data set by the startup data flow. It is
                        // checked before the event button replaces that file.
                        FrameworkUnitTestAssertion.Assert(duration == "00:00:16", $"Fail: Total duration of video whose file data given from data flow run at startup does not matched. Expected is '00:00:16' and actual is '{duration}'.");

                        // Click on Set Video File Data button to change the file Video(file was set on load earlier)
                        setFileDataButton.Click();

                        /// Wait till video gets changed
                        initialHideVideoControlWithNonDefaultProperty.WaitUntilSpinnerGone();

                        // Get new control instance to verify chnages by eventbutton.
                        initialHideVideoWithFileDataAsVariable = formDialogPage.GetComponentByID<SilverVideo>("6c5b453b-cb99-448b-ae5f-ab429222a491");

                        // Verify total duration of "Video Control For Onload Tests"
                        duration = initialHideVideoWithFileDataAsVariable.Video.Duration;
                        FrameworkUnitTestAssertion.Assert(duration == "00:00:27", $"Fail: Total duration of video whose file data given from data flow run at event button click does not matched. Expected is '00:00:27' and actual is '{duration}'.");

                        // Get initial time of video
                        initialDuration3 = initialHideVideoWithFileDataAsVariable.Video.CurrentTime;

                        // Wait and verify video control has started after some time
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        updatedDuration1 = initialHideVideoWithFileDataAsVariable.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration3, $"Video whose U file data given from data flow run at event button click has not started yet. Initial time is '{initialDuration3}' and current time is '{updatedDuration1}'");

                        // Verify intial video source of inputted control.
                        actualVideoURL = "http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ElephantsDream.mp4";
                        initialVisibleVideoWithDefaultProperty.Video.AssertVideoSorurce(actualVideoURL, "when passing video URL from flow input.");
                        // Wait and verify video control has started after some time
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        updatedDuration1 = initialVisibleVideoWithDefaultProperty.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration, $"Video whose URL given from flow input has not started yet. Initial time is '{initialDuration}' and current time is '{updatedDuration1}'");

                        // Verify total duration of "Video Control For Onload Tests".
                        duration = initialVisibleVideoWithDefaultProperty.Video.Duration;
                        // The clip given through flow input is much longer: "00:10:53" is 653
                        // seconds.
                        FrameworkUnitTestAssertion.Assert(duration == "00:10:53", $"Fail: Total duration of video whose URL given from flow input does not matched. Expected is '00:10:53' and actual is '{duration}'.");

                        /// Verify file data passed from Flow Inputs.
                        initialHideVideoControlWithNonDefaultProperty1.Video.AssertFileDataVideoSource("when passing video file data from flow input.");

                        // Verify total duration of "Video Control For Onload Tests".
                        duration = initialHideVideoControlWithNonDefaultProperty1.Video.Duration;
                        // This control gets its file data from flow input rather than from a data
                        // flow, and its expected length is 32 seconds.
                        FrameworkUnitTestAssertion.Assert(duration == "00:00:32", $"Fail: Total duration of video whose file data given from flow input does not matched. Expected is '00:00:32' and actual is '{duration}'.");

                        // Wait and verify S control has started after some time
                        updatedDuration1 = initialHideVideoControlWithNonDefaultProperty1.Video.CurrentTime;
                        FrameworkUnitTestAssertion.Assert(updatedDuration1 != initialDuration2, $"Video whose file data given from flow input has not started yet. Initial time is '{initialDuration2}' and current time is '{updatedDuration1}'");
                    });
            }
            
            /// <summary>
            /// This test checks controls disabled or hidden by their properties, by startup rules
            /// and by rules that react to the username textbox. It uses the values "admin" and the
            /// second username value.
            /// </summary>
            [Test]
            public void VisibilityTest()
            {
                WebTestRunner.RunTest(
                    driver =>
                    {
                        // Arrange required test page.
                        var formDialogPage = OpenFormDialog(driver, "VisibilityFlow");

                        // Initially Enable And Visible Video Control.
                        var initiallyEnableAndVisibleVideoControl = formDialogPage.GetComponentByID<SilverVideo>("4c40a6d2-d8ca-4647-b0fb-7dd118248e36");

                        // Initially Disable Visible Video Control.
                        var initiallyDisableVisibleVideoControl = formDialogPage.GetComponentByID<SilverVideo>("143e23a7-594c-430e-b643-7d6bcc37e302");

                        // Make Video Control Enable Disable By Rule (Disable if rule evaluates FALSE)
                        var makeVideoControlEnableDisableByRuleFalse = formDialogPage.GetComponentByID<SilverVideo>("2c9d7de3-b21a-421d-9d08-25b0a8fd6426");

                        // Make Video Control Enable Disable By Rule (Disable if rule evaluates TRUE)
                        var makeVideoControlEnableDisableByRuleTrue = formDialogPage.GetComponentByID<SilverVideo>("581c7f0c-ae7d-48a7-ae81-c1302f2d5449");

                        // Make Video Control Visible Hide By Rule  (Hide if rule evaluates FALSE)
                        var makeVideoControlVisibleHideByRuleFalse = formDialogPage.GetComponentByID<SilverVideo>("c3efcda9-a935-4121-8b12-b19c7013830d");

                        // Make Video Control Visible Hide By Rule  (Hide if rule evaluates TRUE)
                        var makeVideoControlVisibleHideByRuleTrue = formDialogPage.GetComponentByID<SilverVideo>("720d508e-96e3-474b-b99c-c0405c473bb3");

                        // Hide Video Control By Rule Run At Startup
                        var hideVideoControlRunAtStartup = formDialogPage.GetComponentByID<SilverVideo>("df964691-d452-46a0-a92f-fd6473d56d99");

                        // Disable Video Control By Rule Run At Startup
                        var disableVideoControlByRuleRunAtStartup = formDialogPage.GetComponentByID<SilverVideo>("a3214a59-fe80-4e33-b4d8-9796dd244407");

                        // Disable Video Control By Rule With Input Type as Form Input Data
                        var disableVideoControlByRuleWithInputTypeAsFormInputData = formDialogPage.GetComponentByID<SilverVideo>("31dd325a-1ce8-40cd-aed7-a4a9d4a2bb0b");

                        // Hide Video Control By Rule With Input Type as Form Input Data
                        var hideVideoControlByRuleWithInputTypeAsFormInputData = formDialogPage.GetComponentByID<SilverVideo>("59a63910-0be2-4834-813f-50d7f14f06eb");

                        var usernameButton = formDialogPage.GetComponentByID<SilverButton>("f59ddc7a-3aee-46ca-81cf-80bee958dc93");

                        // Username textbox control to set video visiblity and enabled condition and also applicatble for disable and hide on startup.
                        var usernameTextbox = formDialogPage.GetComponentByID<SilverTextBox>("529b6b86-eb68-42c4-891a-c8c389203c7f");

                        // After rendering form Video control should remain initially eanbled and visible because of its preperty.
                        FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleVideoControl.IsEnabledWithWait(), "Fail: 'Initially Enable And Visible Video Control' expected to be enable but it is disabled.");
                        FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleVideoControl.IsVisible(), "Fail: 'Initially Enable And Visible Video Control' expected to be visible but it is hidden.");

                        // After rendering form Video control should remain initially disabled because of its preperty.
                        FrameworkUnitTestAssertion.Assert(initiallyDisableVisibleVideoControl.IsDisabled(), "Fail: 'Initially Disable Visible Video Control' expected to be disable but it is enabled.");
                        FrameworkUnitTestAssertion.Assert(initiallyDisableVisibleVideoControl.IsVisible(), "Fail: 'Initially Disable Visible Video Control' expected to be visible but it is hidden.");

                        // After rendering form Video control should remain initially disabled because of rule.
                        FrameworkUnitTestAssertion.Assert(disableVideoControlByRuleRunAtStartup.IsDisabledWithWait(), "Fail: 'Disable Video Control By Rule Run At Startup' expected to be disable but it is enabled.");
                        // The startup rules run before any user input, so these two controls are
                        // already disabled and hidden when the form first renders.
                        FrameworkUnitTestAssertion.Assert(hideVideoControlRunAtStartup.IsHiddenWithWait(), "Fail: 'Hide Video Control By Rule Run At Startup' expected to be hide but it is visible.");

                        // On valuechanged username control to change certain conditions and properties of video. 
                        usernameTextbox.Text = "admin";

                        // Verify chnages made by rules on Username "admin".
                        // Make Video Control Enable Disable By Rule (Disable if rule evaluates TRUE).
                        FrameworkUnitTestAssertion.Assert(makeVideoControlEnableDisableByRuleTrue.IsDisabledWithWait(), "Fail: 'Make Video Control Enable Disable By Rule (Disable if rule evaluates TRUE)' expected to be disable but it is enabled.");
                        FrameworkUnitTestAssertion.Assert(makeVideoControlVisibleHideByRuleTrue.IsHiddenWithWait(), "Fail: 'Make Video Control Visible Hide By Rule  (Hide if rule evaluates TRUE)' expected to be hide but it is visible.");

                        // Make Video Control Enable Disable By Rule (Disable if rule evaluates FALSE)
                        FrameworkUnitTestAssertion.Assert(makeVideoControlEnableDisableByRuleFalse.IsEnabledWithWait(), "Fail: 'Make Video Control Enable Disable By Rule (Disable if rule evaluates FALSE)' expected to be enable but it is disbaled.");
                        FrameworkUnitTestAssertion.Assert(makeVideoControlVisibleHideByRuleFalse.IsVisibleWithWait(), "Fail: 'Make Video Control Visible Hide By Rule  (Hide if rule evaluates FALSE)' expected to be visible but it is hidden.");

                        // Hide Video Control By Rule Run At Startup
                        FrameworkUnitTestAssertion.Assert(disableVideoControlByRuleRunAtStartup.IsEnabledWithWait(), "Fail: 'Hide Video Control By Rule Run At Startup' expected to be enable but it is disabled.");

                        // Disable Video Control By Rule Run At Startup
                        FrameworkUnitTestAssertion.Assert(hideVideoControlRunAtStartup.IsVisibleWithWait(), "Fail: 'Disable Video Control By Rule Run At Startup' expected to be visible but it is hidden.");

                        // Disable Video Control By Rule With Input Type as Form Input Data
                        FrameworkUnitTestAssertion.Assert(disableVideoControlByRuleWithInputTypeAsFormInputData.IsDisabledWithWait(), "Fail: 'Disable Video Control By Rule With Input Type as Form Input Data' expected to be disable but it is enabled.");

                        // Hide Video Control By Rule With Input Type as Form Input Data
                        FrameworkUnitTestAssertion.Assert(hideVideoControlByRuleWithInputTypeAsFormInputData.IsHiddenWithWait(), "Fail: 'Hide Video Control By Rule With Input Type as Form Input Data' expected to be hide but it is visible.");

                        // On valuechanged username control to change certain conditions and properties of video with another value.
                        usernameTextbox.Text = "Decisions";

                        // Verify chnages made by rules on Username "Decisions".
                        // Make Video Control Enable Disable By Rule (Disable if rule evaluates FALSE).
                        FrameworkUnitTestAssertion.Assert(makeVideoControlEnableDisableByRuleFalse.IsDisabledWithWait(), "Fail: 'Make Video Control Enable Disable By Rule (Disable if rule evaluates FALSE)' expected to be disable but it is enabled.");
                        FrameworkUnitTestAssertion.Assert(makeVideoControlVisibleHideByRuleFalse.IsHiddenWithWait(), "Fail: 'Make Video Control Visible Hide By Rule  (Hide if rule evaluates FALSE)' expected to be hide but it is visible.");

                        // Make Video Control Enable Disable By Rule (Disable if rule evaluates TRUE)
                        FrameworkUnitTestAssertion.Assert(makeVideoControlEnableDisableByRuleTrue.IsEnabledWithWait(), "Fail: 'Make Video Control Enable Disable By Rule (Disable if rule evaluates TRUE)' expected to be enable but it is disbaled.");
                        FrameworkUnitTestAssertion.Assert(makeVideoControlVisibleHideByRuleTrue.IsVisibleWithWait(), "Fail: 'Make Video Control Visible Hide By Rule  (Hide if rule evaluates TRUE)' expected to be visible but it is hidden.");

                        // Disable Video Control By Rule With Input Type as Form Input Data
                        FrameworkUnitTestAssertion.Assert(disableVideoControlByRuleWithInputTypeAsFormInputData.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Fail: 'Disable Video Control By Rule With Input Type as Form Input Data' expected to be disable but it is enabled.");
                    });
            }

            /// <summary>
            /// This test reuses the "BasicTest" form and checks only the computed border styles of
            /// the video that uses directly passed file data.
            /// </summary>
            [Test]
            public void DisplayAttributeTest()
            {
                WebTestRunner.RunTest(
                    driver =>
                    {
                        /// Arrange required test page.
                        var formDialogPage = OpenFormDialog(driver, "BasicTest");

                        /// Initially Enable And Visible Video Control(which file data is directly passed)
                        var videoControl = formDialogPage.GetComponentByID<SilverVideo>("17b6bc63-1e08-4ebf-91e3-08acc406205d");

                        /// Verify style properties set on Designer Settings tab.
                        videoControl.Video.AssertVideoStyle("border-top-color", "rgba(0, 0, 0, 1)");
                        // Colours are compared in rgba form because that is how the browser
                        // reports computed colour values. Each side is checked on its own because
                        // computed styles report each side separately, not as one border
                        // shorthand.
                        videoControl.Video.AssertVideoStyle("border-right-color", "rgba(0, 0, 0, 1)");
                        videoControl.Video.AssertVideoStyle("border-bottom-color", "rgba(0, 0, 0, 1)");
                        videoControl.Video.AssertVideoStyle("border-left-color", "rgba(0, 0, 0, 1)");
                        // Widths are compared as computed pixel strings, so the configured border
                        // must come out as exactly "5px".
                        videoControl.Video.AssertVideoStyle("border-top-width", "5px");
                        videoControl.Video.AssertVideoStyle("border-right-width", "5px");
                        videoControl.Video.AssertVideoStyle("border-bottom-width", "5px");
                        videoControl.Video.AssertVideoStyle("border-left-width", "5px");
                        // A border with no style set would not draw, so the style of each side is
                        // checked along with its colour and width.
                        videoControl.Video.AssertVideoStyle("border-top-style", "solid");
                        videoControl.Video.AssertVideoStyle("border-right-style", "solid");
                        videoControl.Video.AssertVideoStyle("border-bottom-style", "solid");
                        videoControl.Video.AssertVideoStyle("border-left-style", "solid");
                    });
            }

            /// <summary>
            /// This helper opens the home page, shows the report as a grid and runs the named flow
            /// from its row. It returns a dialog wrapper around the home page. The flow's row must
            /// appear within 10 seconds, or the test fails here.
            /// </summary>
            private static FormDialog OpenFormDialog(RemoteWebDriver driver, string flowName)
            {
                var homePage = new HomePage(driver, "42316d70-db4d-11e8-9e8e-902b34b80ee3", "List");
                // The portal spinner must be gone before the report part is looked up, or the part
                // may not be in the page yet.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Rows are found through GridView, so the report is switched to grid mode before
                // any row lookup.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer.WaitUntilSpinnerGone();
                // The folder name is lowercased inside the message, so the failure text reads
                // "designer project".
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(flowName, 10), $"Fail: '{flowName}' flow is not displayed on report viewer of 'SilverVideo' " +
                    $"{"Designer Project".ToLower()}.");
                // Running the flow opens the form in a dialog on the same page, which is why the
                // dialog is built from homePage.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(flowName, "Run Flow");
                
                return new FormDialog(homePage);
            }
        }
    }
}
