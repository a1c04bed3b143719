/*
 * Runs the integration-credential scenarios from RunEntitiesViaDifferentIntegrationCredentialsTest
 * against mobile pages instead of the desktop ones. It overrides the run-flow page factory and
 * several scenario methods so that flows, reports and pages open through MobileRunFlowPage and
 * MobileHomePage. Guest scenarios enable a guest account around the browser run and undo it in a
 * finally block. Named-session scenarios create or reuse "TEST_NAMED_SESSION" and delete it
 * afterwards. Two private helpers check what a loaded report or page shows.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    [FrameworkUnitTestCategoryAttribute("Mobile Portal", "Integration Credentials")]
    [TestFixture]
    public class RunEntitiesViaDifferentIntegrationCredentialsOnMobileTest : RunEntitiesViaDifferentIntegrationCredentialsTest
    {
        /// <summary>
        /// Any base-class code that calls RunFlow through virtual dispatch gets the mobile run-flow
        /// page for the given entity and session IDs.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, string id, string sessionId)
        {
            return new MobileRunFlowPage(driver, id, sessionId);
        }

        public override void RunFlowUsingGuest()
        {
            Group group;
            // The guest account setup gives back a Group through the out parameter. The same group
            // is handed to the cleanup call in finally.
            EnablingAndActivatingGuestAccount(out group, "1f76f6b6-44a0-11e8-9be9-902b34b816c8");
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    // The flow page is opened directly by entity ID with the boolean overload, not
                    // by navigating the portal.
                    MobileRunFlowPage flowPage = new MobileRunFlowPage(driver, "e2a3b0b3-c336-11e8-9be7-001fd0e6e669", true);
                    AssertFlowExecution(flowPage);
                });
            }
            finally
            {
                // Runs even when the browser run fails, so the guest setup does not carry over to
                // other tests.
                DeletingGroupAndSettingInitialValues(group);
            }
        }

        [Test]
        public override void RunReportUsingGuest()
        {
            Group group;
            EnablingAndActivatingGuestAccount(out group, "39305ddc-e3dc-11e7-b04a-902b34bb47a3");
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    // The guest overload takes the entity ID, a flag and the name of the query key
                    // ("reportId"). Page navigation uses the same shape with "PageId".
                    MobileHomePage mobileHomePage = new MobileHomePage(driver, "805c8a27-ea36-11e7-b04a-902b34bb47a3",
                        true, "reportId");
                    mobileHomePage.WaitUntilSpinnerGone();
                    AssertReportExecution(mobileHomePage);
                });
            }
            finally
            {
                DeletingGroupAndSettingInitialValues(group);
            }
        }

        [Test]
        public override void RunReportUsingNamedSessionId()
        {
            // The session is fetched or created by name, and its ID is read outside the browser
            // run so the finally block can delete the session by name.
            NamedSession testNamedSession = WebTestsHelper.GetOrCreateTestNamedSession("TEST_NAMED_SESSION");
            string namedSessionWithId = testNamedSession.GetSessionId();
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    // This overload takes the key name first, then the entity ID, then the session
                    // ID. That order differs from the guest overload above.
                    MobileHomePage mobileHomePage = new MobileHomePage(driver, "reportId",
                        "805c8a27-ea36-11e7-b04a-902b34bb47a3", namedSessionWithId);
                    mobileHomePage.WaitUntilSpinnerGone();
                    AssertReportExecution(mobileHomePage);
                });
            }
            finally
            {
                WebTestsHelper.DeleteTestNamedSession("TEST_NAMED_SESSION");
            }
        }

        [Test]
        public override void NavigateToPageUsingGuest()
        {
            Group group;
            EnablingAndActivatingGuestAccount(out group, "39305ddc-e3dc-11e7-b04a-902b34bb47a3");
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    MobileHomePage mobileHomePage = new MobileHomePage(driver, "f28fcbcc-ea36-11e7-b04a-902b34bb47a3", true, "PageId");
                    mobileHomePage.WaitUntilSpinnerGone();
                    AssertPageExecution(mobileHomePage);
                });
            }
            finally
            {
                DeletingGroupAndSettingInitialValues(group);
            }
        }

        public override void NavigateToPageUsingNamedSessionId()
        {
            NamedSession testNamedSession = WebTestsHelper.GetOrCreateTestNamedSession("TEST_NAMED_SESSION");
            string namedSessionWithId = testNamedSession.GetSessionId();
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    MobileHomePage mobileHomePage = new MobileHomePage(driver, "PageId",
                        "f28fcbcc-ea36-11e7-b04a-902b34bb47a3", namedSessionWithId);
                    mobileHomePage.WaitUntilSpinnerGone();
                    AssertPageExecution(mobileHomePage);
                });
            }
            finally
            {
                WebTestsHelper.DeleteTestNamedSession("TEST_NAMED_SESSION");
            }
        }

        #region Helper Methods
        private static void AssertPageExecution(MobileHomePage homePage)
        {
            // The report viewer part on the opened page is found by its component ID. It is
            // switched to text view so the row count can be read from TextView.
            MobileReportViewerPart reportViewer = homePage.GetComponentByID<MobileReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
            reportViewer.ReportViewer.ReportViewMode = MobileReportViewMode.Text;
            FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.TextView.IsLoaded(), "Fail: report viewer is not loaded with default text view.");
            // Five rows are expected, the same count AssertReportExecution expects for the report.
            reportViewer.ReportViewer.TextView.AssertRowsCount(5, "Fail: Not getting expected rows count on text view.");
        }

        private static void AssertReportExecution(MobileHomePage homePage)
        {
            MobileRunReportPage runReport = new MobileRunReportPage(homePage);
            runReport.ReportViewer.ReportViewMode = MobileReportViewMode.Text;
            // The title is compared for exact equality here, unlike the MatchTitle call used in
            // the catalog tests.
            FrameworkUnitTestAssertion.Assert(runReport.Title == "ReportWithCustomDataType", $"Fail: Header title is not matching, expected header title as 'ReportWithCustomDataType' but getting '{runReport.Title}'.");
            runReport.ReportViewer.TextView.AssertRowsCount(5, "Fail: Expected number of rows are not present on the report loaded.");
        }
        #endregion
    }
}
