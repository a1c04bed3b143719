/*
 * Test fixture that wraps its tests in a login. Setup logs in, then switches unit-testing mode on
 * for that session with a fresh context id through a portal GET; teardown switches it off and logs
 * out. currentContext carries the session from setup to teardown. ValidateXML is a static helper
 * that fetches a URL and fails unless the body parses as XML.
 */
using System;
using System.Xml;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Portal
{
	public class HandlersUrlTest : IUnitTest
    {      
        private SessionUserContext currentContext;  
        private static string getFileHandlerURL = Helpers.GetBaseUrl() + "/Handlers/GetFile.ashx";
        private static Log LOG = new Log(typeof(HandlersUrlTest));

        [UnitTestSetupMethod]
		public void Initilialize()
        {
            string testContextID = Guid.NewGuid().ToString();
            currentContext = Helpers.LoginAndGetSessionUserContext(); ;
            // The mode flag, the session and the new context id all travel as query parameters on
            // the base URL.
            string baseurl = string.Format("{0}/?UnitTesting=1&sessionID={1}&TestContextID={2}", Helpers.GetBaseUrl(), currentContext.SessionValue, testContextID );
            
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(baseurl);
            
        }
        [UnitTestTeardownMethod]
        public void TearDown()
        {
            // This runs before Logout because the request still needs the live session.
            string baseurl = string.Format("{0}/?UnitTesting=0&sessionID={1}", Helpers.GetBaseUrl(), currentContext.SessionValue);
            PortalURLTests.ExecuteGetWebRequestWithNoResponse(baseurl);
            AccountService.Instance.Logout(currentContext);
        }

        // Validates if the url has a valid xml as output
        public static void ValidateXML (string url)
        {
            
            string output = PortalURLTests.MakeGetRequestAndGetResponse(url);
            
            XmlDocument outputdoc = new XmlDocument();
            try
            { //only returns completed without any error for valid xml
                // LoadXml throws on malformed markup and on an empty body, so either one lands in
                // the catch as a failure.
                outputdoc.LoadXml(output);
                FrameworkUnitTestAssertion.Assert(true,"");
            }
            catch(Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false,"output is not the valid xml, exception:"+e);

            }
            
        }
        
    }
}
