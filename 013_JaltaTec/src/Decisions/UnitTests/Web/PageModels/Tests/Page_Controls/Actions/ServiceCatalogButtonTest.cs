/*
 * Drives a portal page that holds several service catalog buttons, each set up as a different
 * button type. It checks what each button does when clicked and how its properties render. Both
 * tests start with OpeningThePageAndLocatingControls, which opens the page and hands back five
 * buttons through out parameters. BasicTest clicks each button in turn, closing whatever dialog or
 * window it opens and waiting for the spinner before the next click. BasicPropertyTest only reads
 * state, and adds two more buttons for the hidden and disabled cases.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Page_Controls.Actions
{
    [FrameworkUnitTestCategory("Page Controls", "Page Action Controls")]
    [TestFixture]
    public class ServiceCatalogButtonTest:BaseUnitTest
    {
        #region Basic Test 
        [Test]
        public void BasicTest()
        {
            // The lambda receives the browser driver from the runner, and every page object below
            // is built from it.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage;
                ServiceCatalogButton serviceCatalogAsPrimaryActionButton;
                ServiceCatalogButton serviceCatalogAsImageButton;
                ServiceCatalogButton serviceCatalogAsLink;
                ServiceCatalogButton serviceCatalogAsSecondaryActionButton;
                ServiceCatalogButton serviceCatalogAsButton;
                // Opens the test page and binds the five buttons, each already paired with its
                // button type.
                OpeningThePageAndLocatingControls(driver, out homePage, out serviceCatalogAsPrimaryActionButton, out serviceCatalogAsImageButton, out serviceCatalogAsLink, out serviceCatalogAsSecondaryActionButton, out serviceCatalogAsButton);

                // Test serviceCatalogButtonAsImageButton it will display the labels.
                serviceCatalogAsImageButton.Click();
                // The image button opens a form dialog; the label inside it is found by its
                // component id within that dialog.
                var formDialog = new FormDialog(homePage);
                var labelAsTextBox = formDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                FrameworkUnitTestAssertion.Assert(labelAsTextBox.IsLoaded, "Fail : Label control is not loaded on the form.");
                // Waits until the label shows the expected text rather than reading it once, so
                // slow rendering does not fail the test.
                labelAsTextBox.AssertUntilTextMatch("Selenium Label Test", "Fail : Label control does not loaded with expected text.");
                formDialog.Close();
                // Waits for the spinner after closing, so the next click lands on a settled page.
                homePage.WaitUntilSpinnerGone();

                // Test serviceCatalogButtonAsHyperlink
                serviceCatalogAsLink.Click();
                // The link button opens a report in a dialog, which is located by the report's
                // name.
                var runReportDialog = new RunReportDialog(homePage, "Account Report For View Integration Web Test");
                // Grid view is forced so the grid accessors below can read cells.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail: Report is not loaded in grid view on the run report dialog.");
                // Checks the first row under the Entity Name column against the expected value.
                runReportDialog.ReportViewerPart.GridView.AssertCellValue(0, "Entity Name", 0, "admin@vendor.example", false, 5);
                runReportDialog.Close();
                homePage.WaitUntilSpinnerGone();

                // Test serviceCatalogFlowAsButton
                serviceCatalogAsButton.Click();
                // The plain button starts a flow that asks for input first, so the input dialog
                // must appear before anything else.
                var flowInputDialog = new FlowInputDialog(homePage);
                FrameworkUnitTestAssertion.Assert(flowInputDialog.IsDialogDisplayed(), "Fail: 'Form Input Data' dialog is not displayed.");
                // The flow's Name input is typed as "Automation", and this value is expected to
                // come back in the form that the flow shows next.
                var stringEditor = flowInputDialog.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.StringEditor>("Name");
                stringEditor.Text = "Automation";
                flowInputDialog.Run();
                homePage.WaitUntilSpinnerGone();
                // A new FormDialog is built because the earlier one was closed; it wraps the form
                // the flow opened after running.
                formDialog = new FormDialog(homePage);
                var labelAsTextBox2 = formDialog.GetComponentByID<SilverTextBox>("3d99071c-ec3b-4edd-8b5f-7844c1de738d");
                // Proves the value typed into the input dialog reached the form, so a mismatch
                // means the input was not passed through.
                labelAsTextBox2.AssertUntilTextMatch("Automation", "Fail: Not getting expected value under the textbox.");
                formDialog.Close();
                homePage.WaitUntilSpinnerGone();
                
                // Test serviceCatalogAsSecondaryActionButton 
                serviceCatalogAsSecondaryActionButton.Click();
                // The secondary action button opens a new browser window, and the driver must
                // switch to it before its URL can be read.
                var newWindowPage = serviceCatalogAsSecondaryActionButton.SwitchToNextWindow();
                var url = "https://www.google.com/";
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(url), $"Fail: after clicking on serviceCatalogAsSecondaryActionButton correct URL is not opened in new window, expected URL '{url}' but getting '{newWindowPage.GetCurrentURL()}' .");
                // Close the new window first and only then switch back. Later steps need the
                // driver on the original window, and leaving it on the closed one would break
                // every following call.
                newWindowPage.Close();
                serviceCatalogAsSecondaryActionButton.SwitchBack();
                
                // Test serviceCatalogButtonAsPrimaryActionButton
                serviceCatalogAsPrimaryActionButton.Click();
                // The primary action button navigates the portal itself, so this test runs it
                // last; the breadcrumb check confirms the portal has left the test page.
                homePage.WaitUntilSpinnerGone();
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing>RVSP Testing","Fail: Correct breadcrumb path is not loaded, after clicking on serviceCatalogButtonAsPrimaryActionButton.");
                // Looked up on the page reached through navigation, not on the test page.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1176ab93-9ad1-4345-bbae-a6eb9aa9d3c2");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Fail: report viewer is not loaded in grid view.");
                // Checks the first row under the Account Id column after forcing grid view.
                reportViewerPart.ReportViewer.GridView.AssertCellValue(0, "Account Id", 0, "ADMINISTRATOR ACCOUNT", false, 5);
            });
        }

        #endregion

        #region Basic Property Test
        [Test]
        public void BasicPropertyTest()
        {
            // Reads properties only. Nothing is clicked, so no dialog or window has to be closed.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage;
                ServiceCatalogButton serviceCatalogAsPrimaryActionButton;
                ServiceCatalogButton serviceCatalogAsImageButton;
                ServiceCatalogButton serviceCatalogAsLink;
                ServiceCatalogButton serviceCatalogAsSecondaryActionButton;
                ServiceCatalogButton serviceCatalogAsButton;
                OpeningThePageAndLocatingControls(driver, out homePage, out serviceCatalogAsPrimaryActionButton, out serviceCatalogAsImageButton, out serviceCatalogAsLink, out serviceCatalogAsSecondaryActionButton, out serviceCatalogAsButton);

                // These two buttons exist only for the visibility and enablement checks, so the
                // shared helper does not locate them.
                ServiceCatalogButton serviceCatalogAsHidden = homePage.GetComponentByID<ServiceCatalogButton>("547439ab-2786-4c07-a021-36f4db280dc7");
                ServiceCatalogButton serviceCatalogAsDisable = homePage.GetComponentByID<ServiceCatalogButton>("6fff9644-2bf3-4128-b8c3-ed61ebb5162d");
                // Given a button type like the helpers' buttons before IsEnable is read below.
                serviceCatalogAsDisable.ButtonType = ButtonType.PrimaryActionButton;

                // Button text with special characters
                string expectedText = "Service Catalog Link Button (Run Report) \"`~!@#$%^&*(\")_+=-`{12}][|;:/?.'>,,";
                // Equals is an exact, case-sensitive match, so every quote, backtick and bracket
                // in the configured label must render unchanged.
                FrameworkUnitTestAssertion.Assert(serviceCatalogAsLink.Text.Equals(expectedText), $"Fail: Given button text with special character is not displayed on serviceCatalogButtonAsLink, expected {expectedText}, but getting '{serviceCatalogAsLink.Text}'");
                expectedText = "Service Catalog Button (Run Flow With Input) \"`~!@#$%^&*(\")_+=-`{12}][|;:/?.'>,,";
                FrameworkUnitTestAssertion.Assert(serviceCatalogAsButton.Text.Equals(expectedText), $"Fail: Given button text with special character is not displayed on serviceCatalogAsButton, expected {expectedText}, but getting '{serviceCatalogAsButton.Text}'");

                // Image
                string imagePath = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.flow%20step%20%7Cdecisions_100_100.png&width=48&height=48";
                // The image is matched by the handler path the page renders, which asks for the
                // image at 48 by 48.
                FrameworkUnitTestAssertion.Assert(serviceCatalogAsImageButton.HasImage(imagePath), "Fail:Given image is not displayed on serviceCatalogButtonAsImageButton.");
                // Checks that the image sits in the center of the image button.
                serviceCatalogAsImageButton.AssertImageAlignedToCenter(2);

                // initially visible & initially enable
                FrameworkUnitTestAssertion.Assert(serviceCatalogAsPrimaryActionButton.IsVisible, "Fail: serviceCatalogButtonAsPrimaryActionButton is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!serviceCatalogAsHidden.IsVisible, "Fail: serviceCatalogButtonAsHidden is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(serviceCatalogAsLink.IsEnable, "Fail: serviceCatalogButtonAsLink is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!serviceCatalogAsDisable.IsEnable, "Fail: serviceCatalogButtonAsDisable is enable, even after making its 'Initially Enable' property as false.");

                // Help Message
                FrameworkUnitTestAssertion.Assert(serviceCatalogAsPrimaryActionButton.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on serviceCatalogAsPrimaryActionButton. Expected '{WebTestConstants.HelpMessage}' and actual is '{serviceCatalogAsPrimaryActionButton.HelpMessage}'");
            });
        }

        #endregion
        /// <summary>
        /// Shared setup for both tests. It opens the page, waits for it to load, then finds each
        /// button by component id and sets the ButtonType that its variable name names. A changed
        /// id on the page must keep this pairing, or clicks and reads will target the wrong kind of
        /// button.
        /// </summary>
        private static void OpeningThePageAndLocatingControls(RemoteWebDriver driver, out HomePage homePage, out ServiceCatalogButton serviceCatalogAsPrimaryActionButton, out ServiceCatalogButton serviceCatalogAsImageButton, out ServiceCatalogButton serviceCatalogAsLink, out ServiceCatalogButton serviceCatalogAsSecondaryActionButton, out ServiceCatalogButton serviceCatalogAsButton)
        {
            // Opens the portal page with this id under the given page name.
            homePage = new HomePage(driver, "4e8df670-80a3-11eb-9bb3-0c9d9266b5e4", "BasicPropertyTestPage");
            // The page's controls cannot be located until the portal spinner clears.
            homePage.WaitForPortalSpinner();
            // locating Controls
            serviceCatalogAsPrimaryActionButton =
                homePage.GetComponentByID<ServiceCatalogButton>("9ea76a02-2360-47e4-ac56-fcacb15c6b3e");
            // Each ButtonType set here must match how the control is configured on the page.
            serviceCatalogAsPrimaryActionButton.ButtonType = ButtonType.PrimaryActionButton;
            serviceCatalogAsImageButton =
                homePage.GetComponentByID<ServiceCatalogButton>("0fde50bd-bd03-4991-bc84-5f593a5e47a0");
            serviceCatalogAsImageButton.ButtonType = ButtonType.Image;
            serviceCatalogAsLink = homePage.GetComponentByID<ServiceCatalogButton>("b8a9bab8-f59b-4838-bf0a-b9a40935d0e4");
            serviceCatalogAsLink.ButtonType = ButtonType.Link;
            serviceCatalogAsSecondaryActionButton =
                homePage.GetComponentByID<ServiceCatalogButton>("f4724d70-9057-4ce5-bf10-bbe25d12a024");
            serviceCatalogAsSecondaryActionButton.ButtonType = ButtonType.SecondaryActionButton;
            serviceCatalogAsButton = homePage.GetComponentByID<ServiceCatalogButton>("8ee17d1a-5ab1-473d-a797-ff292d1ceab9");
            serviceCatalogAsButton.ButtonType = ButtonType.Button;
        }
    }
}
