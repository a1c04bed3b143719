/*
 * Browser tests for the folder data text block control. Each test runs through
 * WebTestRunner.RunTest, which hands a Selenium RemoteWebDriver to a delegate. Each test opens a
 * named page of one fixed folder through HomePage, waits for the portal spinner, looks up controls
 * by fixed component ids and asserts on what the page models read back. BasicPropertyTest starts
 * two flows first and deletes folder records in a finally block. It covers visibility, enabling,
 * text, help message, scrollbar settings, and text that follows the row selected in a report grid.
 * DisplayAttributeTest checks font, colour, border and alignment styles set three different ways.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data_Control
{
    using System;
    using JaltaTec.UnitTests.Web.PageModels.PageControls;
    using JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control;
    using JaltaTec.UnitTests.Web.PageModels.Report;
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium.Remote;
    using Welnotec.Components;
using TorveNor.Design.Properties;

    /// <summary>
    /// FrameworkUnitTestCategory tags the fixture as a page control test, and TestFixture marks it
    /// for NUnit discovery.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class FolderDataTextBlockTest : BaseUnitTest
    {
        /// <summary>
        /// Folder id passed with a page name to HomePage in both tests, so both pages open from the
        /// same folder; every component id looked up below must exist on those pages.
        /// </summary>
        private const string FOLDERID = "51c74364-a9be-11e8-b112-e0d55e9239a6";

        [Test]
        public void BasicPropertyTest()
        {
            // Page inside FOLDERID that holds the controls this test looks up;
            // DisplayAttributeTest uses a separate page of the same folder.
            string pageName = "BasicPropertyTestPage";
            // The delegate runs with the driver the runner provides, and every check reads the
            // page through that browser session.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Arrange
                TorveNor.Design.Flow.Service.Execution.FlowExecutionStateInstruction deleteFlowExecutionStateInstruction = TorveNor.Design.Flow.FlowEngine.Start("081708b2-a9c2-11e8-b112-e0d55e9239a6", (DataPair[])null);
                TorveNor.Design.Flow.Service.Execution.FlowExecutionStateInstruction emailCleaningFlowExecutionStateInstruction = TorveNor.Design.Flow.FlowEngine.Start("916bfd3b-ab59-11e8-b112-e0d55e9239a6", (DataPair[])null);
                // From here on, any failed assertion still reaches the finally block, so the
                // folder records are removed on pass and on failure alike.
                try
                {
                    HomePage hPage = new HomePage(driver, FOLDERID, pageName);
                    // Waits up to five seconds for the portal spinner so the component lookups
                    // below run against a loaded page.
                    hPage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // Each lookup binds a page model to one component id; the variable names, not
                    // the ids, tell which configured property each control is meant to show.
                    FolderDataTextBlock folderDataLabelDefault = hPage.GetComponentByID<FolderDataTextBlock>("a2576585-e7ef-44ea-9892-ebe5298fdd0d");
                    FolderDataTextBlock folderDataLabelNotEnabled = hPage.GetComponentByID<FolderDataTextBlock>("251423a1-dbe4-4d33-a7cc-963c45cbaa61");
                    FolderDataTextBlock folderDataLabelHidden = hPage.GetComponentByID<FolderDataTextBlock>("af789e8c-d647-4dfe-9a9c-7a7c42fc5070");
                    FolderDataTextBlock folderDataLabelWithScrollbarOn = hPage.GetComponentByID<FolderDataTextBlock>("6ba8d020-03b8-449c-af6f-a887f10f17ff");
                    FolderDataTextBlock folderDataLabelWithScrollbarOff = hPage.GetComponentByID<FolderDataTextBlock>("8cdd6201-6645-4e94-81eb-6bf8a32dc807");
                    FolderDataTextBlock folderDataLabelWithScrollbarAuto = hPage.GetComponentByID<FolderDataTextBlock>("22f9c9e3-1dfa-4b9e-b828-33f2ed9fdd8e");
                    FolderDataTextBlock folderDataLabelFromSelector = hPage.GetComponentByID<FolderDataTextBlock>("b93bed25-a83c-4a65-8890-a43026f0f40e");
                    // The report viewer supplies the selection that folderDataLabelDefault takes
                    // its text from, as the two text checks around the row selection show.
                    ReportViewerPart reportViewerPart = hPage.GetComponentByID<ReportViewerPart>("3f40b100-fed7-4d5e-b815-87b65faccaf4");
                    // Grid mode is set before any check so that the grid view exists when a row is
                    // selected by id further down.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Assert
                    FrameworkUnitTestAssertion.Assert(folderDataLabelFromSelector.IsVisible, "Fail: folderDataLabelWithHelpMessage is not visible, even after making its 'initially visible' property as true");
                    // The hidden and not-enabled controls must report the opposite of the visible
                    // and default ones, so each property is checked in both states.
                    FrameworkUnitTestAssertion.Assert(!folderDataLabelHidden.IsVisible, "Fail: folderDataLabelHidden is visible, even after making its 'initially visible' property as false");
                    FrameworkUnitTestAssertion.Assert(!folderDataLabelNotEnabled.IsEnable, "Fail: folderDataLabelNotEnabled is enable, even after making its 'initially enable' property as false");
                    FrameworkUnitTestAssertion.Assert(folderDataLabelDefault.IsEnable, "Fail: folderDataLabelFromSelectionBus is not enable, even after making its 'initially enable' property as true");
                    // The C# escapes mean the expected text holds literal double quotes and single
                    // backslashes; the block must render the whole punctuation run unchanged for
                    // the exact equality to pass.
                    string expectedText = "Text Block Initially Not Enabled \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                    FrameworkUnitTestAssertion.Assert(folderDataLabelNotEnabled.Text == expectedText, "Fail: Given Text with special character on folderDataLabelNotEnabled is not matching to expected text , expected " + expectedText + ", but getting '" + folderDataLabelNotEnabled.Text + "' ");
                    FrameworkUnitTestAssertion.Assert(folderDataLabelFromSelector.Text == "Text Block which updates data from selection bus, using 'Data Name' =>>>", "Fail: Text on folderDataLabelWithHelpMessage is not matching to expected, expected 'Text Block which updates data from selection bus, using 'Data Name' =>>>', but getting '" + folderDataLabelFromSelector.Text + "' ");
                    // Compared with the shared WebTestConstants value, the same one the text box
                    // part test expects.
                    FrameworkUnitTestAssertion.Assert(folderDataLabelFromSelector.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + folderDataLabelFromSelector.HelpMessage + "'");
                    // Before any row is picked, the default block shows the first process view
                    // text; this must be read before the selection below replaces it.
                    FrameworkUnitTestAssertion.Assert(folderDataLabelDefault.Text == "First Process View For Folder Data Text Block", "Fail: folderDataLabelFromSelectionBus does not have expected Text(Text from selection Bus 1st row), Expected 'First Process View For Folder Data Text Block', but getting '" + folderDataLabelDefault.Text + "' .");
                    // 1 + "" turns the number into the string "1", the form SelectRowById takes;
                    // selecting that row is what changes the default block's text.
                    reportViewerPart.ReportViewer.GridView.SelectRowById(1 + "");
                    // The block reloads after the selection, so its text is read only after its
                    // spinner is gone; reading earlier could still return the first row's text.
                    folderDataLabelDefault.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(folderDataLabelDefault.Text == "Second Process View For Folder Data Text Block", "Fail: folderDataLabelFromSelectionBus does not have expected Text(Text from selection Bus 2nd row), Expected 'Second Process View For Folder Data Text Block', but getting '" + folderDataLabelDefault.Text + "' .");
                    // IsScrollBarSettingMatched checks the configured setting by name, while the
                    // checks after it test which scrollbars are actually displayed.
                    FrameworkUnitTestAssertion.Assert(folderDataLabelWithScrollbarOn.IsScrollBarSettingMatched("On"), "Fail:Expected ScrollBar Setting is not applied on folderDataLabelWithScrollbarOn, given ScrollBar Setting as 'On'. ");
                    FrameworkUnitTestAssertion.Assert(folderDataLabelWithScrollbarOff.IsScrollBarSettingMatched("Off"), "Fail:Expected ScrollBar Setting is not applied on folderDataLabelWithScrollbarOff, given ScrollBar Setting as 'Off'. ");
                    FrameworkUnitTestAssertion.Assert(folderDataLabelWithScrollbarAuto.IsScrollBarSettingMatched("Auto"), "Fail:Expected ScrollBar Setting is not applied on folderDataLabelWithScrollbarAuto, given ScrollBar Setting as 'Auto'. ");
                    // Expected results: On and Auto both show a horizontal but no vertical
                    // scrollbar, and Off shows neither, so On and Auto are told apart only by the
                    // setting checks above.
                    FrameworkUnitTestAssertion.Assert(folderDataLabelWithScrollbarOn.IsHorizontalScrollBarDisplayed(), "Fail: Horizontal scrollBar is not displayed on folderDataLabelWithScrollbarOn. ");
                    FrameworkUnitTestAssertion.Assert(!folderDataLabelWithScrollbarOn.IsVerticalScrollBarDisplayed(), "Fail: Vertical scrollBar is displayed on folderDataLabelWithScrollbarOn. ");
                    FrameworkUnitTestAssertion.Assert(!folderDataLabelWithScrollbarOff.IsHorizontalScrollBarDisplayed(), "Fail: Horizontal scrollBar is displayed on folderDataLabelWithScrollbarOff. ");
                    FrameworkUnitTestAssertion.Assert(!folderDataLabelWithScrollbarOff.IsVerticalScrollBarDisplayed(), "Fail: Vertical scrollBar is displayed on folderDataLabelWithScrollbarOff. ");
                    FrameworkUnitTestAssertion.Assert(folderDataLabelWithScrollbarAuto.IsHorizontalScrollBarDisplayed(), "Fail: Horizontal scrollBar is not displayed on folderDataLabelWithScrollbarAuto. ");
                    FrameworkUnitTestAssertion.Assert(!folderDataLabelWithScrollbarAuto.IsVerticalScrollBarDisplayed(), "Fail: Vertical scrollBar is displayed on folderDataLabelWithScrollbarAuto. ");
                }
                finally
                {
                    // Runs whether the assertions passed or not and deletes every folder row whose
                    // entity_folder_id equals the fixed id in the condition; that id differs from
                    // FOLDERID.
                    ORM<Folder> folderOrm = new ORM<Folder>();
                    folderOrm.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "5141ece5-ab5a-11e8-b112-e0d55e9239a6"));
                }
            });
        }

        [Test]
        public void DisplayAttributeTest()
        {
            // Separate page of the same folder, holding three blocks styled by CSS class, by form
            // font and at control level.
            string pageName = "DisplayAttributeTestPage";
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Arrange
                HomePage hPage = new HomePage(driver, FOLDERID, pageName);
                hPage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Each block is styled by a different route, and all three are checked for
                // overlapping properties, so a style leaking from one route to another shows up as
                // a mismatch.
                FolderDataTextBlock folderDataLabelStyleUsingCssClass = hPage.GetComponentByID<FolderDataTextBlock>("e3876f3d-e124-4d0f-910c-8268ab9c7d15");
                FolderDataTextBlock folderDataLabelStyleUsingFormFont = hPage.GetComponentByID<FolderDataTextBlock>("45067cb3-af63-4546-a9a7-8af97ed1d49f");
                FolderDataTextBlock folderDataLabelFromControlLevel = hPage.GetComponentByID<FolderDataTextBlock>("8b0d54d3-7489-423a-b121-3f7bb2060abc");

                // Assert
                FrameworkUnitTestAssertion.Assert(folderDataLabelStyleUsingCssClass.HasFontFamily("serif"), "Fail: Expected font-family is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");
                // AssertCssStyle takes the CSS property, the expected value and the failure
                // message; values are written as px sizes and rgba colours and must match in
                // exactly that form.
                folderDataLabelStyleUsingCssClass.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");
                folderDataLabelStyleUsingCssClass.AssertCssStyle("color", "rgba(165, 42, 42, 1)", "Fail: Expected color is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");
                folderDataLabelStyleUsingCssClass.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");
                folderDataLabelStyleUsingCssClass.AssertCssStyle("border-color", "rgba(0, 0, 255, 255)", "Fail: Expected border-color is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");
                folderDataLabelStyleUsingCssClass.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");
                folderDataLabelStyleUsingCssClass.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");

                // Font family goes through HasFontFamily, while size, style, weight and decoration
                // go through AssertCssStyle.
                FrameworkUnitTestAssertion.Assert(folderDataLabelStyleUsingFormFont.HasFontFamily("Arial"), "Fail: Expected font-family is not applied on DataLabelStyleUsingFormFont, when styled using Form Font");
                folderDataLabelStyleUsingFormFont.AssertCssStyle("font-size", "15px", "Fail: Expected font-size is not applied on DataLabelStyleUsingFormFont, when styled using Form Font");
                folderDataLabelStyleUsingFormFont.AssertCssStyle("font-style", "italic", "Fail: Expected font-style is not applied on DataLabelStyleUsingFormFont, when styled using Form Font");
                // Weight is compared as the numeric string 700, so a value reported as a keyword
                // would not match.
                folderDataLabelStyleUsingFormFont.AssertCssStyle("font-weight", "700", "Fail: Expected font-weight is not applied on DataLabelStyleUsingFormFont, when styled using Form Font");
                folderDataLabelStyleUsingFormFont.AssertCssStyle("text-decoration", "underline", "Fail: Expected text-decoration-line is not applied on DataLabelStyleUsingFormFont, when styled using Form Font");

                FrameworkUnitTestAssertion.Assert(folderDataLabelFromControlLevel.HasFontFamily("Georgia"), "Fail: Expected font-family is not applied on DataLabelStyleFromControlLevel, when styled From Control Level");
                folderDataLabelFromControlLevel.AssertCssStyle("font-size", "15px", "Fail: Expected font-size is not applied on DataLabelStyleFromControlLevel, when styled From Control Level");
                folderDataLabelFromControlLevel.AssertCssStyle("font-style", "italic", "Fail: Expected font-style is not applied on DataLabelStyleFromControlLevel, when styled From Control Level");
                folderDataLabelFromControlLevel.AssertCssStyle("font-weight", "700", "Fail: Expected font-weight is not applied on DataLabelStyleFromControlLevel, when styled From Control Level");
                folderDataLabelFromControlLevel.AssertCssStyle("text-decoration", "underline", "Fail: Expected text-decoration-line is not applied on DataLabelStyleFromControlLevel, when styled From Control Level");
                folderDataLabelFromControlLevel.AssertCssStyle("color", "rgba(171, 116, 213, 1)", "Fail: Expected color is not applied on DataLabelStyleUsingCssClass, when styled using Css Class");

                // Each block has a different horizontal and vertical alignment, so a setting
                // applied to the wrong control, or not applied at all, fails at least one of these
                // six checks.
                folderDataLabelStyleUsingCssClass.AssertHorizontalAlignmet(LabelAlignment.Center);
                folderDataLabelStyleUsingFormFont.AssertHorizontalAlignmet(LabelAlignment.Left);
                folderDataLabelFromControlLevel.AssertHorizontalAlignmet(LabelAlignment.Right);

                folderDataLabelStyleUsingCssClass.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
                folderDataLabelStyleUsingFormFont.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);
                folderDataLabelFromControlLevel.AssertVerticalAlignmet(LabelVerticalAlignment.Top);
            });
        }
    }
}
