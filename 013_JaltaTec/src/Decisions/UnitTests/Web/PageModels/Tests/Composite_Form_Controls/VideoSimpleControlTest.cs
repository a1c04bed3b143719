/*
 * Browser-driven UI tests for the video form control, each run inside WebTestRunner.RunTest, which
 * hands the test a web driver. A test opens the portal home page, launches a named flow from the
 * list grid with its "Run Flow" action, and then finds controls on the form slider by fixed
 * component IDs. The shared RunFlow helper does the launching for most tests, while
 * TranslationTest repeats those steps inline because it builds HomePage with extra account
 * arguments. The tests cover label text, video source, autoplay state, manual play, help message,
 * visibility and enable rules, and label translation. After any button moves to the next form, the
 * test waits for the spinner and looks up every control again rather than reusing references from
 * the earlier form.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// Puts the fixture under the "Simple Form Controls" category, and BaseUnitTest is the base
    /// class for every test here.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class VideoSimpleControlTest : BaseUnitTest
    {
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The flow name must match a row in the list grid, since RunFlow asserts the row
                // is present before running it.
                var slider = RunFlow(driver, "BasicPropertyTestFlow");
                // These IDs are component identifiers in the flow's form definitions, so renaming
                // or recreating the controls in the designer means updating them here.
                var videoStaticURl = slider.GetComponentByID<VideoSimpleControl>("63d0a011-949a-43b0-83de-3de286c2c030");
                var videoFileData = slider.GetComponentByID<VideoSimpleControl>("4a4c652e-c088-483d-a912-6defed5fe357");
                var openNextFormButton = slider.GetComponentByID<ButtonCompositeControl>("a69923ac-e7ce-4b39-beae-bb400adf447e");

                // Only the static-URL control's IsLoaded is asserted before its label and source
                // are read.
                FrameworkUnitTestAssertion.Assert(videoStaticURl.IsLoaded, "Fail: Video Control is not loaded on the form.");                    

                videoStaticURl.AssertLabelText("Video With Static URL, Label, Auto Play as False", "given as static");
                videoFileData.AssertLabelText("Video With Static File Data, Label From Data Name, Help Message and Auto Play as True.", "given via data name");

                // The static-URL control is checked against this exact address, while the
                // file-data control is only checked for having a file-data source, not a specific
                // value.
                var url = "http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ForBiggerBlazes.mp4";

                videoStaticURl.Video.AssertVideoSorurce(url);
                videoFileData.Video.AssertFileDataVideoSource();

                // CurrentTime must still be exactly zero, showing no playback with AutoPlay off;
                // this has to run before the Play call below, or the check would fail.
                FrameworkUnitTestAssertion.Assert(videoStaticURl.Video.CurrentTime == 0, "Fail: Video gets started even when its 'AutoPlay' property is set to false.");
                FrameworkUnitTestAssertion.Assert(videoFileData.Video.IsVideoStarted(), "Fail: Video not get started when its 'AutoPlay' property is set to true.");

                videoStaticURl.Video.Play();
                FrameworkUnitTestAssertion.Assert(videoStaticURl.Video.IsVideoStarted(), "Fail: Video does not get started after playing it when its 'AutoPlay' property is set to false.");

                // The help message on the file-data control is compared with the shared
                // WebTestConstants.HelpMessage, so changing that constant changes what this flow
                // must show.
                var helpMessage = videoFileData.HelpMessage;
                FrameworkUnitTestAssertion.Assert(helpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{helpMessage}'");

                openNextFormButton.Click();
                // Waiting for the spinner after the click keeps the lookups below from running
                // against the form that is closing.
                slider.WaitUntilSpinnerGone();

                // The next form's button has a new ID, but both videos keep their IDs, so they are
                // fetched again to bind to the new form's elements.
                openNextFormButton = slider.GetComponentByID<ButtonCompositeControl>("1dd9e91d-da8b-43db-8ce4-5e447d3cf94f");
                videoStaticURl = slider.GetComponentByID<VideoSimpleControl>("63d0a011-949a-43b0-83de-3de286c2c030");
                videoFileData = slider.GetComponentByID<VideoSimpleControl>("4a4c652e-c088-483d-a912-6defed5fe357");

                FrameworkUnitTestAssertion.Assert(videoStaticURl.IsLoaded, "Fail: Video Control is not loaded on the next form.");


                var urlWithWebMFormat = "https://file-examples-com.github.io/uploads/2020/03/file_example_WEBM_480_900KB.webm";

                // On the second form the static URL is a .webm file and, per the messages, the
                // file-data video is .ogv, so these checks cover formats other than .mp4.
                videoStaticURl.Video.AssertVideoSorurce(urlWithWebMFormat, "Fail: Given URL of video with .webm format is not loaded.");
                videoFileData.Video.AssertFileDataVideoSource("Fail: Given video file with .ogv format is not loaded.");


                // Both videos on the second form are expected to be running without any Play call.
                FrameworkUnitTestAssertion.Assert(videoStaticURl.Video.IsVideoStarted(), "Fail: Video with .webm format is not running.");
                FrameworkUnitTestAssertion.Assert(videoFileData.Video.IsVideoStarted(), "Fail: Video with .ogv format is not running.");
            });
        }

        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var slider = RunFlow(driver, "DataFlowTestFlow");
                // Per the failure messages below, this control gets its URL only when the text box
                // value changes, while the next two receive theirs from the flow at startup.
                var videoFileDataFromStart = slider.GetComponentByID<VideoSimpleControl>("4aa9f254-54cb-45c8-a5fb-4b657c295fdd");
                var videoUrlFromStart = slider.GetComponentByID<VideoSimpleControl>("353ad5a9-44b7-42ba-bc24-e938a95aa5c2");
                var videoUrlFileDataFromStart = slider.GetComponentByID<VideoSimpleControl>("51887efe-9186-4af4-b394-473892a82fa9");
                var textBoxWithUrl = slider.GetComponentByID<TextBoxCompositeControl>("b676261b-a354-4d98-9520-963c0ea0c63c");

                FrameworkUnitTestAssertion.Assert(videoUrlFromStart.IsLoaded, "Fail: Video Control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(videoUrlFileDataFromStart.IsLoaded, "Fail: Video Control is not loaded on the form.");

                var url = "http://clips.vorwaerts-gmbh.de/VfE_html5.mp4";

                videoUrlFromStart.Video.AssertVideoSorurce(url, "Fail: Video control does not video URL from data flow at startup.");
                videoUrlFileDataFromStart.Video.AssertFileDataVideoSource("Fail: Video control does not video file from data flow at startup.");

                FrameworkUnitTestAssertion.Assert(videoUrlFromStart.Video.IsVideoStarted(), "Fail: Video getting URL from data flow at startup is not running.");
                FrameworkUnitTestAssertion.Assert(videoUrlFileDataFromStart.Video.IsVideoStarted(), "Fail: Video getting file from data flow at startup is not running.");

                // Before the text box is changed, this control must report no video loaded; the
                // call passes 1 here and 5 in the later positive checks.
                FrameworkUnitTestAssertion.Assert(!videoFileDataFromStart.Video.IsVideoLoaded(1), "Fail: Video is loaded on the video control which gets value from data flow at value change.");

                var urlToUpdate = "https://file-examples-com.github.io/uploads/2020/03/file_example_WEBM_480_900KB.webm";

                // Setting Text and then AssertUntilTextMatch with 10 confirms the box holds the
                // new URL before the video is checked for the change.
                textBoxWithUrl.Text = urlToUpdate;
                textBoxWithUrl.AssertUntilTextMatch(urlToUpdate, 10);

                // After the text box change, the control must report a loaded video, then a
                // matching source, then playback, in that order.
                FrameworkUnitTestAssertion.Assert(videoFileDataFromStart.Video.IsVideoLoaded(5), "Fail: Video is not loaded on the video control which gets value from data flow at value change.");

                videoFileDataFromStart.Video.AssertVideoSorurce(urlToUpdate, "Fail: Video control does not video URL from data flow at value change.");

                FrameworkUnitTestAssertion.Assert(videoFileDataFromStart.Video.IsVideoStarted(), "Fail: Video getting URL from data flow at value change is not running.");

                // A second, different URL checks that the control follows repeated changes and not
                // just the first one.
                urlToUpdate = "http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ForBiggerBlazes.mp4";

                textBoxWithUrl.Text = urlToUpdate;
                textBoxWithUrl.AssertUntilTextMatch(urlToUpdate, 10);

                FrameworkUnitTestAssertion.Assert(videoFileDataFromStart.Video.IsVideoLoaded(5), "Fail: Video is not loaded on the video control which gets value from data flow at value change.");

                videoFileDataFromStart.Video.AssertVideoSorurce(urlToUpdate, "Fail: Video control does not video URL from data flow at value change.");

                FrameworkUnitTestAssertion.Assert(videoFileDataFromStart.Video.IsVideoStarted(), "Fail: Video getting URL from data flow at value change is not running.");
            });
        }

        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var slider = RunFlow(driver, "VisibilityRuleTestFlow");

                // The two text boxes drive the rules: typing "show" makes the video visible and
                // "enable" enables it.
                var showTextBox = slider.GetComponentByID<TextBoxCompositeControl>("e0d78901-0c8e-4402-9f9e-17ea2ddb975f");
                var enableTextBox = slider.GetComponentByID<TextBoxCompositeControl>("5173314f-4a11-4c3a-a3d6-7ab7e5a4ef35");
                var videoFilteData = slider.GetComponentByID<VideoSimpleControl>("0d874f4e-c84d-49a2-9164-b2576ececc70");
                var gotoNextFormButton = slider.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");

                // The initial state is read with IsVisible, and the WithWait variants are used
                // after each input change.
                FrameworkUnitTestAssertion.Assert(!videoFilteData.IsVisible(), "Fail: video control is still visible when InitiallyVisible is set to false.");

                showTextBox.Text = "show";

                FrameworkUnitTestAssertion.Assert(videoFilteData.IsVisibleWithWait(),
                    $"Fail: video control is not visible via visibility rule, after entering 'show' text into {nameof(showTextBox)}. ");

                // Making the control visible must leave it disabled, so the two rules are checked
                // as independent.
                FrameworkUnitTestAssertion.Assert(videoFilteData.IsDisabled(), "Fail: video control gets enabled after making it visible.");

                enableTextBox.Text = "enable";

                FrameworkUnitTestAssertion.Assert(videoFilteData.IsEnabledWithWait(),
                    $"Fail: video control is not enable via visibility rule, after entering 'enable' text into {nameof(enableTextBox)}.");

                // Once visible and enabled, the video is expected to be playing.
                FrameworkUnitTestAssertion.Assert(videoFilteData.Video.IsVideoStarted(), "Fail: Video not get started when making it enable and visible.");

                gotoNextFormButton.Click();
                slider.WaitUntilSpinnerGone();

                // On this form one control starts hidden and the other starts disabled, both from
                // their initial settings.
                var videoWithStaticUrl = slider.GetComponentByID<VideoSimpleControl>("71b51b11-2c45-401d-a015-b2ed9e7cdd80");
                var videoWithUrlFromDataFlow = slider.GetComponentByID<VideoSimpleControl>("e50c2c45-894b-4291-9688-1331c10d9f6d");
                var gotoNextFormButton2 = slider.GetComponentByID<ButtonCompositeControl>("0105ce5b-fff8-4fcc-957f-adcbdda696b0");

                FrameworkUnitTestAssertion.Assert(!videoWithStaticUrl.IsVisible(), "Fail: video control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(videoWithUrlFromDataFlow.IsDisabled(), "Fail: video control is still enabled when InitiallyEnable is set to false.");

                gotoNextFormButton2.Click();
                slider.WaitUntilSpinnerGone();

                var initiallyVisibleCheckBox = slider.GetComponentByID<CheckBoxCompositeControl>("16283f05-3d4f-4120-a7a1-66325ad20c29");
                var initiallyEnabledCheckBox = slider.GetComponentByID<CheckBoxCompositeControl>("ebcc850b-28f9-4da4-a399-bb5d051af119");
                // This button reuses the first form's button ID but is looked up afresh on the
                // current form.
                gotoNextFormButton = slider.GetComponentByID<ButtonCompositeControl>("05a8885c-4801-4769-8154-1b46a760c935");

                // Both check boxes are set to true before the click, so the next form receives
                // true for its Visible and Enable flow data.
                initiallyVisibleCheckBox.Value = true;
                initiallyEnabledCheckBox.Value = true;
                gotoNextFormButton.Click();
                slider.WaitUntilSpinnerGone();

                // The same IDs are fetched again on the new form, where the formerly hidden and
                // disabled controls must now be visible and enabled.
                videoWithStaticUrl = slider.GetComponentByID<VideoSimpleControl>("71b51b11-2c45-401d-a015-b2ed9e7cdd80");
                videoWithUrlFromDataFlow = slider.GetComponentByID<VideoSimpleControl>("e50c2c45-894b-4291-9688-1331c10d9f6d");

                FrameworkUnitTestAssertion.Assert(videoWithStaticUrl.IsVisibleWithWait(), "Fail: video control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(videoWithUrlFromDataFlow.IsEnabledWithWait(), "Fail: video control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }

        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Passing account arguments here, unlike RunFlow, opens the portal under the
                // account whose labels are checked for translation; the remaining launch steps
                // mirror RunFlow.
                var homePage = new HomePage(driver, "88c3a45a-acc5-11eb-9c4b-0c9d9266b5e4", 
                    "List", "TRANSLATION ACCOUNT", "<password>");

                homePage.WaitForPortalSpinner();

                FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("TranslationTestFlow"), "Fail: 'TranslationTestFlow' is not present on the 'Video' designer folder.");

                homePage.ListPageGridView.ExecuteActionForRow("TranslationTestFlow", "Run Flow");

                var slider = new Slider(homePage);
                slider.AssertSliderDisplayed(true, "Fail: Form slider is not displayed after executing 'Run Flow' action.");

                var VideoFileData = slider.GetComponentByID<VideoSimpleControl>("48ce67bb-47ba-43e0-96b0-1ec6a9354e1a");
                var videoUrlViaData = slider.GetComponentByID<VideoSimpleControl>("3f91a9ef-948c-485e-9e8a-152f4c5398ba");

                // The control with 'Translate Text' off must keep "Translation", while the one
                // with it on must show "Perevod".
                videoUrlViaData.AssertLabelText("Translation", "Fail: Not getting expected label text when 'Translate Text' property is set to false.");
                VideoFileData.AssertLabelText("Perevod", "Fail: Not getting expected label text when 'Translate Text' property is set to true.");
            });
        }

        /// <summary>
        /// Opens the home page, waits for the portal spinner, checks that the flow row exists, runs
        /// its "Run Flow" action and asserts the form slider appears, returning that slider for
        /// component lookups; the row check comes first so a missing flow is reported by name
        /// before any action is tried.
        /// </summary>
        private static Slider RunFlow(OpenQA.Selenium.Remote.RemoteWebDriver driver, string flowName)
        {
            var homePage = new HomePage(driver, "88c3a45a-acc5-11eb-9c4b-0c9d9266b5e4", "List");
            homePage.WaitForPortalSpinner();

            FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(flowName), 
                $"Fail: '{flowName}' flow is not present on the 'Video' designer folder.");

            homePage.ListPageGridView.ExecuteActionForRow(flowName, "Run Flow");

            var slider = new Slider(homePage);
            slider.AssertSliderDisplayed(true, "Fail: Form slider is not displayed after executing 'Run Flow' action.");

            return slider;
        }
    }
}
