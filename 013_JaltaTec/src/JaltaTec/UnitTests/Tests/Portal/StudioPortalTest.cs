/*
 * Loads portal pages over HTTP with a logged-in session and checks the returned HTML for marker
 * strings. Setup matches RuleAPITest: it logs in, builds a base URL ending in "/", and sends a GET
 * with UnitTesting=1 and a fresh TestContextID. Setup must run first, because every test reads
 * baseURL and currentContext.
 */
using System;
using System.Text.RegularExpressions;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Tests.Portal
{
    public class StudioPortalTest : IUnitTest
    {
        private string baseURL;
        private SessionUserContext currentContext;
        private string testContextID;

        #region Inilizer
        [UnitTestSetupMethodAttribute]
        public void Initilialize()
        {
            this.testContextID = Guid.NewGuid().ToString();
            currentContext = Helpers.LoginAndGetSessionUserContext();
            baseURL = string.Format("{0}/", Helpers.GetBaseUrl());
            string urlToSetAsUnitTesting = string.Format("{0}?UnitTesting=1&TestContextID={1}", baseURL, this.testContextID);
            PortalURLTests.ExecuteGetWebRequestWithNoResponse(urlToSetAsUnitTesting, null);
        }
        #endregion

        #region Tests
        /// <summary>
        /// The studio/ page must contain id="Page-CNT" and a list item with the fixed
        /// data-folder-id. The h/ page must contain neither that item nor the text "Unit Tests".
        /// </summary>
        public void StudioTestAccordingToSettings()
        {
            string url = String.Format("{0}studio/?sessionid={1}", baseURL, currentContext.SessionValue);

            string strResultSL = PortalURLTests.MakeGetRequestAndGetResponse(url);
            FrameworkUnitTestAssertion.Assert(strResultSL.IndexOf("id=\"Page-CNT\"", StringComparison.OrdinalIgnoreCase) > -1, "Fail : 'id=Page-CNT' is missing. HTML page is not loaded.");
            // One Regex instance is built once and matched against both responses; its capture
            // group is unused because only Success is read.
            Regex rgx = new Regex("(<li data-folder-id=\"43a5b706-3f49-11e4-bee1-902b3460db21\")");
            var regexMatch = rgx.Match(strResultSL);
            FrameworkUnitTestAssertion.Assert(regexMatch.Success, "Fail : Unit Test folder Is not present in the tree.");

            url = string.Format("{0}h/?sessionid={1}", baseURL, currentContext.SessionId);

            strResultSL = PortalURLTests.MakeGetRequestAndGetResponse(url);
            regexMatch = rgx.Match(strResultSL);
            FrameworkUnitTestAssertion.Assert(!regexMatch.Success, "Fail : HTML is not loaded.");
            FrameworkUnitTestAssertion.Assert(strResultSL.IndexOf("Unit Tests", StringComparison.OrdinalIgnoreCase) == -1, "Fail : 'Unit Tests' should not be presentin H'");
        }

        /// <summary>
        /// The base URL with only a session id must return a body containing "RedirectPortal".
        /// </summary>
        public void LoginWithoutForceFormatUrlTest()
        {

            string url = String.Format("{0}?sessionid={1}", baseURL, currentContext.SessionId);
            string responseString = PortalURLTests.MakeGetRequestAndGetResponse(url);
            FrameworkUnitTestAssertion.Assert(responseString.IndexOf("RedirectPortal", StringComparison.OrdinalIgnoreCase) != -1, "Fail : Redirector page has not been loaded.");
        }

        /// <summary>
        /// The sl/ path must return a body containing "silverlightControlHost".
        /// </summary>
        public void LoginWithSLForceFormatUrlTest()
        {
            string url = String.Format("{0}sl/?sessionid={1}", baseURL, currentContext.SessionId);
            string responseString = PortalURLTests.MakeGetRequestAndGetResponse(url);
            FrameworkUnitTestAssertion.Assert(responseString.IndexOf("silverlightControlHost", StringComparison.OrdinalIgnoreCase) != -1, "Fail : Silverlight is not loaded.");
        }

        public void TestStudioS()
        {
        }

        public void TestStudioH()
        {
        }

        public void TestMobilePortal()
        {
        }

        public void TestMobilePortalWithStudio()
        {
        }

        public void TestTabletPortal()
        {
        }

        public void TestTabletPortalWithStudio()
        {
        }

        #endregion
    }
}
