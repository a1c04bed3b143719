using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// This category groups the test with the other simple form control tests.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class SimpleFormActionTest : BaseUnitTest
    {
        [Test]
        public void FormActionTest()
        {
            // All steps share one driver session, and each dialog check relies on the previous
            // dialog having closed first.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                //1. Perform log in and navigate to Designer > Forms.
                HomePage homePage = new HomePage(driver, "c786d937-3ec3-11eb-9cfd-902b34b3f4ae", "List");
                // The grid search below only starts after the portal spinner is gone, and then
                // still allows 60 for the row to appear.
                homePage.WaitForPortalSpinner();

                //2. Verify the 'BasicTestForm' form is present under designer.
                FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("BasicTestForm", 60),
                    "Fail: Form with name as 'BasicTestForm' is not present on the designer folder.");

                //3. Click on 'Preview Runtime Form' form action under 'BasicTestForm' form.
                homePage.ListPageGridView.ExecuteActionForRow("BasicTestForm", "Preview Runtime Form");
                // Waiting here keeps the dialog lookup from running while the portal is still
                // loading after the row action.
                homePage.WaitForPortalSpinner();

                // The dialog object is created right after the spinner wait and before any check,
                // so the display assertion runs against the dialog opened by 'Preview Runtime
                // Form'.
                PreviewDialog previewDialog = new PreviewDialog(homePage, "Preview");

                //4. Verify Preview dialog is displayed.
                FrameworkUnitTestAssertion.Assert(previewDialog.IsDialogDisplayed(), "Fail: Preview dialog is not displayed.");

                //5.Verify the dialog title to be 'Preview'.
                FrameworkUnitTestAssertion.Assert(previewDialog.AssertTitleWithWait("Preview"),
                    "Fail: Title does not match. Expected: 'Preview' and Actual: '" +
                    previewDialog.GetTitle() + "'.");

                //6. Verify 'Next' composite control is loaded.
                Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.ButtonCompositeControl nextCompositeButton =
                    previewDialog.GetComponentByID<
                        Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.
                        ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                // The 'Next' button is found by its component ID rather than its caption, so a
                // form change that gives the button a new ID fails this check.
                FrameworkUnitTestAssertion.Assert(nextCompositeButton.IsLoaded,
                    "Fail: ButtonCompositeControl as 'Next' is not loaded on the preview dialog form");

                //7. Close the 'Preview' dialog.
                previewDialog.Close();

                //8. Verify if the dialog is closed after pressing on the cross icon.
                FrameworkUnitTestAssertion.Assert(previewDialog.IsDialogClosed(),
                    "Fail: Preview Form dialog does not get closed after clicking on cross icon.");

                //9. Click on 'Run Form' form action under 'BasicTestForm' form.
                homePage.ListPageGridView.ExecuteActionForRow("BasicTestForm", "Run Form");
                // The portal spinner must clear before the Form dialog is looked up, since the row
                // action loads the dialog after a delay.
                homePage.WaitForPortalSpinner();

                // The FormDialog is created only after the spinner wait, so its display and
                // maximize checks start once 'Run Form' has finished loading.
                FormDialog formDialog = new FormDialog(homePage as BasePage);

                //10. Verify Form dialog is displayed after clicking on 'Run Form' action.
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(),
                    "Fail: Form dialog is not displayed when clicked on the 'Run Form' action.");

                //11. Verify the form content is displayed dialog is maximized to 100%.
                FrameworkUnitTestAssertion.Assert(formDialog.IsMaximized(),
                    "Fail: Form dialog is not loaded as maximized.");

                //12. Verify 'Next' composite control is loaded.
                nextCompositeButton = previewDialog.GetComponentByID<
                    Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.
                    ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                // Clicking 'Next' is only meaningful once the button is loaded; the later close
                // check depends on this click.
                FrameworkUnitTestAssertion.Assert(nextCompositeButton.IsLoaded,
                    "Fail: ButtonCompositeControl as 'Next' is not loaded on the form dialog when opening form via " +
                    "'Run Form' action.");

                //13. Click on the 'Next' composite control button.
                nextCompositeButton.Click();

                //14. Verify the dialog is closed after submitting the form which has a flow connected to 'End' step.
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(),
                    "Fail: Form dialog is not closed when clicked on the composite control button which is connected " +
                    "to the end step.");

                //15. Click on the 'Show Preview' form action under 'BasicTestForm' form.
                homePage.ListPageGridView.ExecuteActionForRow("BasicTestForm", "Show Preview");
                // Same wait as after the other row actions, so the next dialog is found only after
                // the portal has stopped loading.
                homePage.WaitForPortalSpinner();

                // A new FormDialog is built for the 'Show Preview' action, so the title and close
                // checks that follow apply to the dialog this action opened, not to the one closed
                // after 'Next'.
                formDialog = new FormDialog(homePage as BasePage);

                //16. Verify the Form dialog is displayed after clicking on 'Show Preview' action.
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(),
                    "Fail: Form dialog is not displayed when clicked on the 'Show Preview' action.");

                //17. Assert if the title is displayed as 'Show Preview'.
                FrameworkUnitTestAssertion.Assert(formDialog.AssertTitleWithWait("Show Preview"),
                    "Fail: Title does not match. Expected: 'Show Preview' and Actual: '" + formDialog.GetTitle() + "'.");

                //18. Close the 'Show Preview' form dialog by clicking on the cross icon.
                formDialog.Close();

                //19. Verify if the dialog is closed after pressing on the cross icon.
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Show Preview dialog does not get " +
                                                                               "closed after clicking on cross icon.");


            });


        }
    }
}
