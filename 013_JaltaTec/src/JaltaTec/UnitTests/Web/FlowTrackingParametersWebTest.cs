/*
 * Runs a flow in the browser and checks its tracking ids in the URL. The first test saves the URL
 * of the first form and completes the flow through the Next and Close buttons and the Flow
 * Completed dialog. It then returns to the portal, reopens the saved URL and expects an error page
 * rather than a restarted flow. The second test runs the same flow under a named session and also
 * requires a SessionId parameter, deleting the session afterwards.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Threading;
using JaltaTec.UnitTests.Web;

namespace JaltaTec.UnitTests.Web
{
    [FrameworkUnitTestCategory("Smoke Test", "Flow", "Flow Tracking Parameter","Step Tracking Ids In Url")]
    [TestFixture]
    class FlowTrackingParametersWebTest : BaseUnitTest
    {
        [Test]
        public void CheckForFlowTrackingParameters()
        {
            WebTestRunner.RunTest(driver =>
            {
                var flowPage = new RunFlowPage(driver, "3d1b5174-f31f-11e4-890c-005056c00008");
                flowPage.WaitUntilSpinnerGone();

                // This URL holds the tracking ids of the first step, and it is reopened unchanged
                // after the flow has completed.
                var url = flowPage.GetCurrentURL();

                FrameworkUnitTestAssertion.Assert(WebTestsHelper.UrlHasParameter(url, "FlowTrackingId"), "FlowTracking Id is not present in url");
                FrameworkUnitTestAssertion.Assert(WebTestsHelper.UrlHasParameter(url, "StepTrackingId"), "StepTracking Id is not present in url");
                
                var nextSilverButton = flowPage.GetComponentByID<SilverButton>("8c18d1bd-88a9-47dc-99bd-a885b0ec18b3");
                FrameworkUnitTestAssertion.Assert(nextSilverButton.IsLoaded, "Next button is not loaded on the form");
                nextSilverButton.Click();
                flowPage.WaitUntilSpinnerGone();

                var silverButton = flowPage.GetComponentByID<SilverButton>("450b208c-2d30-41e1-80e1-4d1f7036d8d1");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Close silver button is not loaded on the form");
                silverButton.Click();
                flowPage.WaitUntilSpinnerGone();
                var flowCompleteDialog = new FlowCompleteDialog(flowPage);
                // The message must equal 'Flow Completed' exactly, so any other text or casing
                // fails.
                FrameworkUnitTestAssertion.Assert(flowCompleteDialog.Message == "Flow Completed", "Fail: Flow Complete dialog message does not match");
                flowCompleteDialog.ClickOpenPortalButton();

                var homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner();
                
                // A fixed 10-second pause that blocks the test thread without waiting on any page
                // condition before the saved URL is reopened.
                Thread.Sleep(10000);
                // go back to the form using the old flow tracking ID.
                flowPage.NavigateToURL(url);
                
                flowPage.WaitUntilSpinnerGone();
                // the flow should not be restarted
                // it should display an error saying that it could not find the flow
                var errorPage = new ErrorPage(driver);
                var errorMessage = errorPage.ErrorMessage;
                // Either message is accepted. Contains is case-sensitive, so lower-case forms of
                // these texts would not match.
                FrameworkUnitTestAssertion.Assert(errorMessage.Contains("COULD NOT FIND FLOW") || errorMessage.Contains("FORM SESSION NOT FOUND"), $"Fail: Expected error message is not displayed after using an Old FlowTrackingId in URL, getting message as {errorMessage}");
            }, isPageErrorAssert:false);
        }
        
        [Test]
        public void CheckForFlowTrackingAndStepTrackingIdsInUrlWithNamedSession()
        {
            NamedSession namedsession = WebTestsHelper.GetOrCreateTestNamedSession("ADMIN_NAMED_SESSION_FOR_TEST");
            // The flow runs under a session name built from the prefix NS- and the entity name, so
            // entity name Admin gives NS-Admin.
            string namedSessionWithName = "NS-" + namedsession.EntityName;
            try
            {

                WebTestRunner.RunTest(driver =>
                {
                    var flowPage = new RunFlowPage(driver, "3d1b5174-f31f-11e4-890c-005056c00008", namedSessionWithName);
                    var silverCalendar = flowPage.GetComponentByID<SilverCalendar>("a71203eb-18a8-406a-a233-683aafbb6c51");
                    var silverButton = flowPage.GetComponentByID<SilverButton>("8c18d1bd-88a9-47dc-99bd-a885b0ec18b3");
                    FrameworkUnitTestAssertion.Assert(silverCalendar.IsLoaded, "Fail: Calendar is not loaded on the form.");
                    FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: Button is not loaded on the form.");

                    var url = flowPage.GetCurrentURL();
                    // Each message calls GetCurrentURL again when it is built, so it shows the URL
                    // at the time of that check rather than the saved url.
                    FrameworkUnitTestAssertion.Assert(WebTestsHelper.UrlHasParameter(url, "FlowTrackingId"), $"FlowTrackingId is not present in url. Received URL - '{flowPage.GetCurrentURL()}'");
                    FrameworkUnitTestAssertion.Assert(WebTestsHelper.UrlHasParameter(url, "StepTrackingId"), $"StepTrackingId is not present in url. Received URL - '{flowPage.GetCurrentURL()}'");
                    FrameworkUnitTestAssertion.Assert(WebTestsHelper.UrlHasParameter(url, "SessionId"), $"SessionId is not present in url. Received URL - '{flowPage.GetCurrentURL()}'");

                }, isPageErrorAssert: false);
            }
            finally
            {
                // Runs in finally, so the named session is deleted by the same literal name even
                // when the browser test throws.
                WebTestsHelper.DeleteTestNamedSession("ADMIN_NAMED_SESSION_FOR_TEST");
            }
        }
    }
}
