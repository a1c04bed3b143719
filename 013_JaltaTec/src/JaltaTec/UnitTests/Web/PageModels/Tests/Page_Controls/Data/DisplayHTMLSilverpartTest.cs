/*
 * Selenium browser tests that check the HTML display parts of a portal page in dialog, inline and
 * inline-embed modes. Each test opens its own named page in one shared folder and waits for the
 * portal spinner. It then looks up parts by ID and checks one of three things: the address of the
 * window a dialog opens, the source of an inline part, or the title of an embedded page. The first
 * test feeds addresses into text boxes and runs a flow with a button. It then refreshes the
 * browser and repeats every check without entering the values again. The second test takes its
 * address from a selected report grid row. The third combines an address supplied by a flow with
 * fixed ones. Every dialog check calls SwitchToNextWindow before it asserts and SwitchBack
 * afterwards, so that later lookups run against the portal window again.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class DisplayHTMLSilverpartTest : BaseUnitTest
    {
        /// <summary>
        /// Folder shared by all three tests; each test picks its page inside this folder by passing
        /// its own page name to HomePage.
        /// </summary>
        private const string DISPLAY_HTML_SILVERPART_FOLDER_ID = "f6a1cffc-a6af-11e8-9e88-902b34b80ee3";

        /// <summary>
        /// Address typed into the dialog part's text box; it is checked against the opened window
        /// with IsURLContains, not by equality.
        /// </summary>
        private const string URL_FOR_DIALOG = "http://www.leeds.ac.uk/educol/documents/000000001.htm";
        /// <summary>
        /// Address for the inline part; it is checked through the part's source with HasSource,
        /// with no window switch.
        /// </summary>
        private const string URL_FOR_INLINE = "http://www.leeds.ac.uk/educol/documents/000000002.htm";
        /// <summary>
        /// Address for the inline-embed part; it is checked through the embedded page's title, so
        /// the title literals in the tests must match the page at this address.
        /// </summary>
        private const string URL_FOR_INLINE_EMBED = "http://www.leeds.ac.uk/educol/documents/000000003.htm";
        /// <summary>
        /// Relative value with no scheme or host, only a query string; it shows that a dialog part
        /// can open a relative address, and the containment check lets the host part of the real
        /// URL vary.
        /// </summary>
        private const string URL_FOR_DIALOG_RELATIVE = "?FolderId=43a5b706-3f49-11e4-bee1-902b3460db21";

        [Test]
        public void SourceTypeFromUrlParameter()
        {
            var pageName = "SourceTypeFromUrlParameter";

            // RunTest supplies the remote driver, and every page model in the lambda is built on
            // that driver.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, DISPLAY_HTML_SILVERPART_FOLDER_ID, pageName);
                // The page must finish loading before GetComponentByID is called, or the lookups
                // can run before the parts exist.
                homePage.WaitForPortalSpinner();


                // We are getting all required UI controls in case of fail this will flag that page is not loaded properly
                var silverpart = homePage.GetComponentByID<FlowRunSilverPart>("da5617aa-cd94-4adf-b56c-cfd664a5eadc");

                // These lookups go through the flow part instead of homePage, so the text boxes
                // and button are found inside that part only.
                var inlineTextbox = silverpart.GetComponentByID<SilverTextBox>("7b438127-5282-49c8-87ee-e64b5ad0d057");
                var inlineEmbedTextbox = silverpart.GetComponentByID<SilverTextBox>("53cd2688-1388-48ad-b1f6-724a5f905933");
                var dialogTextbox = silverpart.GetComponentByID<SilverTextBox>("5821e329-90ea-49cb-930d-0af11f52f569");
                var dialogWithRelativeUrlTextbox = silverpart.GetComponentByID<SilverTextBox>("e23861d7-a1a0-48d9-aef4-e12af25092bd");
                var goButton = silverpart.GetComponentByID<SilverButton>("6aeeec1e-9ec3-4623-a61c-48635b6ea46a");

                // Load is asserted before any text is entered, so a page that failed to load is
                // reported by control name rather than by a failed typing step.
                FrameworkUnitTestAssertion.Assert(inlineTextbox.IsLoaded, "Text Box as 'inlineTextbox' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(inlineEmbedTextbox.IsLoaded, "Text Box as 'inlineEmbedTextbox' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(dialogTextbox.IsLoaded, "Text Box as 'dialogTextbox' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(dialogWithRelativeUrlTextbox.IsLoaded, "Text Box as 'dialogWithRelativeUrlTextbox' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(goButton.IsLoaded, "SilverButton as 'goButton' not loaded on the form");
                // Set value of url in the flow call component according the url in the url display component
                inlineTextbox.Text = URL_FOR_INLINE;
                // Each text box feeds the display part of the same mode, which is how the expected
                // constants later line up with each part.
                inlineEmbedTextbox.Text = URL_FOR_INLINE_EMBED;
                dialogTextbox.Text = URL_FOR_DIALOG;
                dialogWithRelativeUrlTextbox.Text = URL_FOR_DIALOG_RELATIVE;
                // Clicking runs the flow with the four values; both waits must end before the
                // display parts are read, or they may still show old addresses.
                goButton.Click();
                goButton.WaitForPortalSpinner();
                silverpart.WaitUntilSpinnerGone();

                // SetDisplayType returns the part, so the lookup and the mode assignment fit in
                // one expression; the mode chosen here decides which kind of check is applied
                // below.
                var dialogDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("f18628ba-10ee-4ac8-97ea-e2237d9b4d9b")
                                                .SetDisplayType(DisplayType.Dialog);

                var inlineDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("3caac4eb-9ac1-42e7-b54c-2e7ff479ed7c")
                                                .SetDisplayType(DisplayType.Inline);

                var inlineEmbedDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("bbe26e67-3d2e-482e-b1cb-a612c5a7eb1e")
                                                .SetDisplayType(DisplayType.InlineEmbed);

                // The relative-address part is also a dialog, so it is checked the same way as the
                // absolute dialog, through a new window.
                var dialogWithRelativeUrlDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("93fb750f-50da-4ad1-b4fe-0c3976f50791")
                                                .SetDisplayType(DisplayType.Dialog);

                FrameworkUnitTestAssertion.Assert(dialogDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'dialogDisplayHTMLSilverpart' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(inlineDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'inlineDisplayHTMLSilverpart' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(inlineEmbedDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'inlineEmbedDisplayHTMLSilverpart' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(dialogWithRelativeUrlDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'dialogWithRelativeUrlDisplayHTMLSilverpart' not loaded on the form");

                // Opening the URL and waiting for the spinner comes before SwitchToNextWindow, so
                // the new window exists when the switch happens.
                dialogDisplayHTMLSilverpart.OpenURL();
                dialogDisplayHTMLSilverpart.WaitUntilSpinnerGone();

                // SwitchToNextWindow returns a page model for the opened window, and its current
                // URL is what the assertion inspects; GetCurrentURL is called only to build the
                // failure message.
                var newWindowPage = dialogDisplayHTMLSilverpart.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(URL_FOR_DIALOG),
                        $"Url does not matched. Expected URL - '{URL_FOR_DIALOG}', Received URL - '{newWindowPage.GetCurrentURL()}'");

                // The dialog window is closed and control returned to the portal before the inline
                // checks, because those checks read parts on the portal page.
                newWindowPage.Close();
                dialogDisplayHTMLSilverpart.SwitchBack();

                // Inline mode is checked on the portal page itself, by comparing the part's source
                // with the address typed earlier.
                FrameworkUnitTestAssertion.Assert(inlineDisplayHTMLSilverpart.HasSource(URL_FOR_INLINE),
                    $"Fail: Url source does not matched for inline mode. Expected is '{URL_FOR_INLINE}'");

                // Expected title of the page at URL_FOR_INLINE_EMBED; IsTitleMatch compares it
                // with the title shown by the embedded part.
                var actualInlineEmbedTitle = "Changes in British university adult education";

                FrameworkUnitTestAssertion.Assert(inlineEmbedDisplayHTMLSilverpart.IsTitleMatch(actualInlineEmbedTitle),
                    $"Fail: Title of url does not matched for the inline embed mode. Expected is '{actualInlineEmbedTitle}'");

                // The second dialog repeats the open, wait and switch sequence for the relative
                // address.
                dialogWithRelativeUrlDisplayHTMLSilverpart.OpenURL();
                dialogWithRelativeUrlDisplayHTMLSilverpart.WaitUntilSpinnerGone();

                newWindowPage = dialogWithRelativeUrlDisplayHTMLSilverpart.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(URL_FOR_DIALOG_RELATIVE),
                    $"Expected URL of 'Dialog'  doesn't match, Expected :'{URL_FOR_DIALOG_RELATIVE}' , found: '{newWindowPage.GetCurrentURL()}' url.");
                newWindowPage.Close();
                dialogDisplayHTMLSilverpart.SwitchBack();

                // RefreshBrowser & check for Url now
                homePage.RefreshBrowser();
                // After a refresh the old page models refer to the page before reload, so a new
                // HomePage is built on the current page from the driver alone, with no folder or
                // page name.
                homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner();

                homePage.WaitForPortalSpinner();

                // Get again
                dialogDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("f18628ba-10ee-4ac8-97ea-e2237d9b4d9b")
                                                .SetDisplayType(DisplayType.Dialog);

                // Every part is looked up again, with its mode set again, because the objects from
                // before the refresh are not reused.
                inlineDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("3caac4eb-9ac1-42e7-b54c-2e7ff479ed7c")
                                                .SetDisplayType(DisplayType.Inline);

                inlineEmbedDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("bbe26e67-3d2e-482e-b1cb-a612c5a7eb1e")
                                                .SetDisplayType(DisplayType.InlineEmbed);

                dialogWithRelativeUrlDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("93fb750f-50da-4ad1-b4fe-0c3976f50791")
                                                .SetDisplayType(DisplayType.Dialog);

                // Load is asserted again after the reload so that a part missing after the refresh
                // fails here with its name.
                FrameworkUnitTestAssertion.Assert(dialogDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'dialogDisplayHTMLSilverpart' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(inlineDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'inlineDisplayHTMLSilverpart' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(inlineEmbedDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'inlineEmbedDisplayHTMLSilverpart' not loaded on the form");
                FrameworkUnitTestAssertion.Assert(dialogWithRelativeUrlDisplayHTMLSilverpart.IsLoaded, $"DisplayHTMLSilverpart as 'dialogWithRelativeUrlDisplayHTMLSilverpart' not loaded on the form");

                // The checks from here to the end repeat the pre-refresh ones, but no text is
                // entered again, so they pass only if the part values carry over the browser
                // refresh.
                dialogDisplayHTMLSilverpart.OpenURL();

                newWindowPage = dialogDisplayHTMLSilverpart.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(URL_FOR_DIALOG),
                        $"Url does not matched. Expected URL - '{URL_FOR_DIALOG}', Received URL - '{newWindowPage.GetCurrentURL()}'");

                newWindowPage.Close();
                dialogDisplayHTMLSilverpart.SwitchBack();

                // The same inline address as before the refresh is expected, taken from the same
                // constant.
                FrameworkUnitTestAssertion.Assert(inlineDisplayHTMLSilverpart.HasSource(URL_FOR_INLINE),
                    $"Fail: Url source does not matched for inline mode. Expected is '{URL_FOR_INLINE}'");

                actualInlineEmbedTitle = "Changes in British university adult education";

                FrameworkUnitTestAssertion.Assert(inlineEmbedDisplayHTMLSilverpart.IsTitleMatch(actualInlineEmbedTitle),
                    $"Fail: Title of url does not matched for the inline embed mode. Expected is '{actualInlineEmbedTitle}'");

                // The relative-address dialog is the last check of this test, against the same
                // query string as before the refresh.
                dialogWithRelativeUrlDisplayHTMLSilverpart.OpenURL();

                newWindowPage = dialogWithRelativeUrlDisplayHTMLSilverpart.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(URL_FOR_DIALOG_RELATIVE),
                    $"Expected URL of 'Dialog'  doesn't match, Expected :'{URL_FOR_DIALOG_RELATIVE}' , found: '{newWindowPage.GetCurrentURL()}' url.");
            });
        }

        [Test]
        public void SourceTypeFromSelectionBus()
        {
            var pageName = "SourceTypeFromSelectionBus";

            // The address here comes from a report row sent over the selection bus, not from text
            // boxes or a flow.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, DISPLAY_HTML_SILVERPART_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();

                // The report viewer is switched to grid mode and allowed to finish loading,
                // because rows are selected through GridView.
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("c9d687ba-e8b7-484c-9f50-2bfb31b5e661");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();

                // Both the viewer and its grid data are asserted as loaded, so that SelectRowById
                // below has rows to act on.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                // Select Row 
                reportViewerPart.ReportViewer.GridView.SelectRowById("0");

                // The display part is looked up only after the row is selected, and its mode is
                // set through the DisplayType property rather than SetDisplayType.
                var displayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("032becc3-39db-4c0f-99ee-8126b0214871");
                displayHTMLSilverpart.DisplayType = DisplayType.Dialog;
                displayHTMLSilverpart.OpenURL();

                var newWindowPage = displayHTMLSilverpart.SwitchToNextWindow();
                // Expected address that the selected row "0" must deliver to the display part; it
                // is matched with IsURLContains.
                var expectedURL = "https://www.google.co.in/";
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(expectedURL),
                        $"Link to open decisions website : Expected URL - '{expectedURL}', Received URL - '{newWindowPage.GetCurrentURL()}'");
            });
        }

        [Test]
        public void SourceTypeFromURLFromFlowAndSpecify()
        {
            var pageName = "SourceTypeFromURLFromFlowAndSpecify";

            // This test checks one dialog part that gets its address from a flow and two
            // inline-embed parts with fixed addresses, all on one page.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, DISPLAY_HTML_SILVERPART_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();

                // We are getting all required UI controls in case of fail this will flag that page is not loaded properly
                var urlFromFlowDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("d3619df5-44db-435e-88ad-aa1fc33443c3");
                // Modes are set on all three parts before the single page-wide spinner wait, so
                // the wait covers all three.
                urlFromFlowDisplayHTMLSilverpart.DisplayType = DisplayType.Dialog;

                var urlSpecifyDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("4ce6e580-91a7-461d-8f2a-be6939843a44");
                urlSpecifyDisplayHTMLSilverpart.DisplayType = DisplayType.InlineEmbed;

                var anotherUrlSpecifyFDisplayHTMLSilverpart = homePage.GetComponentByID<DisplayHTMLSilverpart>("475570cd-edd3-4fbc-963b-5add280f2208");
                anotherUrlSpecifyFDisplayHTMLSilverpart.DisplayType = DisplayType.InlineEmbed;

                // Waiting for the page spinner here keeps the flow-driven address from being read
                // before it arrives.
                homePage.WaitUntilSpinnerGone();

                // URL From Flow
                urlFromFlowDisplayHTMLSilverpart.OpenURL();
                // The flow part is a dialog, so its address is checked in the window it opens.
                var newWindowPage = urlFromFlowDisplayHTMLSilverpart.SwitchToNextWindow();
                var expectedDecisionUrl = "https://www.google.co.in/";
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(expectedDecisionUrl),
                        $"Link to open decisions website : Expected URL - '{expectedDecisionUrl}', Received URL - '{newWindowPage.GetCurrentURL()}'");

                // Control returns to the portal window so that the two title checks below read
                // parts on the portal page.
                urlFromFlowDisplayHTMLSilverpart.SwitchBack();

                // Both fixed-address parts are expected to show this same title, so the one
                // literal serves both assertions.
                var expectedInlineEmbedTitle = "Adult learning, cultural diversity and ethnoknowledge";

                FrameworkUnitTestAssertion.Assert(urlSpecifyDisplayHTMLSilverpart.IsTitleMatch(expectedInlineEmbedTitle),
                    $"Fail: Title of url does not matched for the inline embed mode. Expected is '{expectedInlineEmbedTitle}'");

                // The second fixed-address part is checked against the same expected title as the
                // first.
                FrameworkUnitTestAssertion.Assert(anotherUrlSpecifyFDisplayHTMLSilverpart.IsTitleMatch(expectedInlineEmbedTitle),
                    $"Fail: Title of url does not matched for the inline embed mode. Expected is '{expectedInlineEmbedTitle}'");
            });
        }
    }
}
