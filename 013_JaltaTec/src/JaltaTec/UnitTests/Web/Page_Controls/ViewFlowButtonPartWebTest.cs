/*
 * Exercises a View Flow button on a process view page reached from a report grid. The test opens a
 * list page, switches its report to grid mode and runs the Run Flow action on one row. It checks
 * that the resulting form dialog holds a loaded button, then closes it. A second row's default
 * action opens the process view page. Clicking View Flow there must open an Element Preview dialog
 * whose image src carries a given registration id. A finally block deletes folder records tied to
 * the page id, whether or not the steps succeed.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.ServiceLayer.Services.Folder;
using System;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class ViewFlowButtonPartWebTest : BaseUnitTest
    {
        [Test]
        public void ViewFlowButtonPartControlTest()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
                                          {
                                              WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                                              // The try covers every UI step, so the cleanup in
                                              // finally still runs when an assertion throws.
                                              try
                                              {
                                                  HomePage homePage = new HomePage(driver, "cd7acd51-2c9b-11e6-bb8d-005056c00008", "List");
                                                  homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                                                  ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                                                  // Grid mode is set before any row action, because
                                                  // both ExecuteActionForRow and
                                                  // RunDefaultActionByName work through GridView.
                                                  reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                                                  homePage.WaitUntilSpinnerGone();

                                                  // Runs the Run Flow action for the
                                                  // ProcessViewPageFromFlow row, and the spinner wait
                                                  // that follows gives the form dialog time to appear.
                                                  reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ProcessViewPageFromFlow", "Run Flow");

                                                  homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                                                  // The FormDialog is built on homePage after that
                                                  // wait, so the button below is looked up inside the
                                                  // dialog opened by the flow.
                                                  FormDialog startProcessView_FormDialog = new FormDialog(homePage);

                                                  //Check whether button control is loaded on the form or not
                                                  PageModels.Controls.SilverButton silverButton = startProcessView_FormDialog.GetComponentByID<PageModels.Controls.SilverButton>("280a17c4-7276-4f2d-a5d0-080354aa95b9");

                                                  FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: Button control is not loaded on form.");

                                                  //Close form dialog
                                                  startProcessView_FormDialog.CloseFormDialog();
                                                  // Closing is asserted before returning to the grid,
                                                  // because the next action reuses the report part
                                                  // obtained before the dialog opened.
                                                  FrameworkUnitTestAssertion.Assert(startProcessView_FormDialog.IsDialogClosed(), "Fail: Run Form dialog does not get closed after clicking on its cross icon.");
                                                  homePage.WaitUntilSpinnerGone();

                                                  //Run Flow from process view page
                                                  reportViewerPart.ReportViewer.GridView.RunDefaultActionByName("CustomProcessViewPage");
                                                  homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                                                  //Verify whether process view page gets opened after running flow
                                                  WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='29c60ed4-25ff-4519-97ee-adf1b300b18a']:visible", "Process view page is not displayed after clicking on the created process view entity");

                                                  //Click On View Flow button control
                                                  WebElementHelper.CheckElementAndExecuteClickEvent(waitableDriver, driver, ".ViewFlowButtonStyle:visible", "Unable to find view flow button on the process view page.");

                                                  //Check whether View Flow dialog is displayed or not
                                                  WebElementHelper.GetDialogByTitle(waitableDriver, "Element Preview");

                                                  // [src*=...] matches any img whose src contains this
                                                  // registration id, so other query parameters in the
                                                  // URL don't affect the match.
                                                  WebElementHelper.AssertIfElementIsPresent(driver, "img[src*='elementRegistrationID=a27debbb-2caa-11e6-bb8d-005056c00008']", "Image of the flow is not displayed after clicking on the View Flow button");
                                              }
                                              finally
                                              {
                                                  var orm = new ORM<Folder>();
                                                  // Folder rows whose entity_folder_id equals the page
                                                  // id opened at the start are deleted even when the
                                                  // test fails, so a later run begins without them.
                                                  orm.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "cd7acd51-2c9b-11e6-bb8d-005056c00008"));
                                              }
                                          });
        }
    }
}
