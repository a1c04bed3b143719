/*
 * These tests drive the portal's HTTP entry points for reports, rules, rule view pages and truth
 * tables. Each builds a URL from portalBaseURL, the current session and fixed test ids or paths,
 * sends it through the class's request helpers, and checks status codes, error text, XML shape or
 * HTML markers in the reply. Most rule tests climb the same ladder: a call with no outputtype,
 * then one with outputtype but no TestInputData, then a complete call whose XML must be a single
 * result element holding true, and sometimes a JSON call. Failing steps are checked through the
 * status and body of a caught WebException. Report display checks also read a rewrite path stored
 * under testContextID, and the security tests send three credential styles through one shared
 * assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Xml;
using NUnit.Framework;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Tests.Portal
{
    public partial class PortalURLTests : IUnitTest
    {
        #region Test Run Report Result

        /// <summary>
        /// Sends outputtype=XML as a form field against the H route, addressing the report by path
        /// with Action=api. A successful reply must parse as XML with exactly one top-level node
        /// named Rows.
        /// </summary>
        public void TestRunReportApiAspostByPath()
        {
            string reportPath = MOVIE_REPORT_PATH;
            string reportURL = $"{portalBaseURL}/H?ReportPath={reportPath}&Action=api&sessionId={currentContext.SessionValue}";
            var formValue = new Dictionary<string, string>();
            
            try
            {
                formValue.Add("outputtype", "XML");
                var responseText = PortalURLTests.MakePostRequestAndGetResponseText(reportURL, formValue);

                var xmlElement = new XmlDocument();
                // LoadXml throws XmlException on text that is not XML, such as an HTML page, and
                // that exception type is not handled by the WebException catch below.
                xmlElement.LoadXml(responseText);

                FrameworkUnitTestAssertion.Assert(true);
                // XmlDocument.ChildNodes counts every top-level node. An XML declaration or a
                // top-level comment before the root raises the count to 2, while a bare
                // <Rows>...</Rows> body gives 1.
                FrameworkUnitTestAssertion.Assert(xmlElement.HasChildNodes && xmlElement.ChildNodes.Count == 1,
                    "xml is not valid and may returning something else then what is expected.");

                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes[0].Name == "Rows",
                    "xml is not valid and not returning Rows output path");
            }
            catch (WebException ex)
            {
                /*A WebException will be thrown if the status of the response is not `200 OK` `*/
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                FrameworkUnitTestAssertion.Assert(false, "exception: " +ex);
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" +ex);
            }
        }

        /// <summary>
        /// Requests the same report through three device routes, H, M and T, each with
        /// ForceFormat=1; H and T also pass Chrome=Small. The label passed with each URL decides
        /// which markers and which rewrite flag assertDisplayOfReport expects.
        /// </summary>
        public void TestDisplayFormatOfReport()
        {
            string reportURL = $"{portalBaseURL}/H?ReportId={MOVIE_REPORT_ID}&ForceFormat=1&Chrome=Small&sessionId={currentContext.SessionValue}";
            //Check HTML report rendering
            assertDisplayOfReport(reportURL, "HTML");

            reportURL = $"{portalBaseURL}/M?ReportId={MOVIE_REPORT_ID}&ForceFormat=1&sessionId={currentContext.SessionValue}";
            //Check Mobile report rendering
            assertDisplayOfReport(reportURL, "Mobile");

            reportURL = $"{portalBaseURL}/T?ReportId={MOVIE_REPORT_ID}&ForceFormat=1&Chrome=Small&sessionId={currentContext.SessionValue}";
            //Check Tablet report rendering
            assertDisplayOfReport(reportURL, "Tablet");
        }

        /// <summary>
        /// Fetches the page with GET and checks it in two stages: first the markers in the returned
        /// markup, then the rewrite path that UnitTestController holds for this test context.
        /// </summary>
        private void assertDisplayOfReport(string reportURL, string urlType)
        {
            string responseText = PortalURLTests.MakeGetRequestAndGetResponse(reportURL);
            string reportRewritePathKey = string.Empty;
            string reportRewritePath = string.Empty;
            // Markers are matched as case-insensitive substrings of the raw response. The header
            // and mob needles stop before the closing quote, so they also match longer class or id
            // values that begin with the same text.
            string htmlPage = string.Format(@"id=""handlerHolder""");
            string pageHeader = @"class=""form-host-header-holder";
            string mobPage = string.Format(@"id=""Page-CNT-main-mob");

            // The HTML and Tablet layouts must contain both the form-host-header-holder class and
            // the handlerHolder id, while Mobile needs only the Page-CNT-main-mob id.
            if (urlType == "HTML" || urlType == "Tablet")
            {
                FrameworkUnitTestAssertion.Assert(responseText.IndexOf(pageHeader, StringComparison.OrdinalIgnoreCase) > -1,
                    string.Format("Fail : Page header should be rendered"));
                FrameworkUnitTestAssertion.Assert(responseText.IndexOf(htmlPage, StringComparison.OrdinalIgnoreCase) > -1,
                    string.Format("Fail : Page header should be rendered"));
            }
            else
            {
                FrameworkUnitTestAssertion.Assert(responseText.IndexOf(mobPage, StringComparison.OrdinalIgnoreCase) > -1,
                    string.Format("Fail : respected report should be rendered"));
            }
            
            // The rewrite key is the request URL without its sessionId parameter, followed by
            // _REWRITE_PATH. For HTML it reads
            // {portalBaseURL}/H?ReportId={MOVIE_REPORT_ID}&ForceFormat=1&Chrome=Small_REWRITE_PATH.
            // If the URLs in TestDisplayFormatOfReport change, this key must change with them or
            // it no longer matches the requested URL.
            if (reportURL.Contains("H") && urlType == "HTML")
            {
                reportRewritePathKey = $"{$"{portalBaseURL}/H?ReportId={MOVIE_REPORT_ID}&ForceFormat=1&Chrome=Small"}_REWRITE_PATH";
                reportRewritePath = UnitTestController.GetTokenValue(testContextID, reportRewritePathKey);
                // A null token fails through the null check before Contains is reached, so a
                // missing entry reports the assertion message instead of throwing.
                FrameworkUnitTestAssertion.Assert(reportRewritePath != null && reportRewritePath.Contains("ForceHTML"),
                    $"'{reportRewritePath}', should contain ForceHTML param ");
            }
            else if (reportURL.Contains("M") && urlType == "Mobile")
            {
                // The Mobile key has no Chrome parameter, matching the M URL built by the caller.
                reportRewritePathKey = $"{$"{portalBaseURL}/M?ReportId={MOVIE_REPORT_ID}&ForceFormat=1"}_REWRITE_PATH";
                reportRewritePath = UnitTestController.GetTokenValue(testContextID, reportRewritePathKey);
                FrameworkUnitTestAssertion.Assert(reportRewritePath != null && reportRewritePath.Contains("ForceMobile"),
                    $"'{reportRewritePath}', should contain ForceMobile param ");
            }
            else
            {
                // Any call that is neither the HTML case nor the Mobile case lands here, so this
                // branch expects the ForceTablet flag.
                reportRewritePathKey = $"{$"{portalBaseURL}/T?ReportId={MOVIE_REPORT_ID}&ForceFormat=1&Chrome=Small"}_REWRITE_PATH";
                reportRewritePath = UnitTestController.GetTokenValue(testContextID, reportRewritePathKey);
                FrameworkUnitTestAssertion.Assert(reportRewritePath != null && reportRewritePath.Contains("ForceTablet"),
                    $"'{reportRewritePath}', should contain ForceTablet param ");
            }
        }

        #endregion

        #region Test Rule GET Result

        /// <summary>
        /// Walks the query-string rule API by id in four steps. Without outputtype a 400 with the
        /// outputtype message is expected. With outputtype=XML but no input, a 500 naming
        /// TestInputData is expected. With TestInputData=Decisions the reply must be XML, and a
        /// final call must return JSON.
        /// </summary>
        public void TestRuleByIdAsGet()
        {        
            var ruleURL = $"{portalBaseURL}?RuleId={TEST_RULE_ID}&Action=api&sessionId={currentContext.SessionValue}";
            // The status and message checks sit in the catch, so they run only when the request
            // raises a WebException whose Response is an HttpWebResponse.
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.BadRequest, "This should give error as we have not provided input");
                // The error body is read from the exception's response stream and searched
                // case-insensitively for the server's message.
                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(
                    text.IndexOf("Either outputtype is not specified or incorrect outputtype is specified", StringComparison.OrdinalIgnoreCase) > -1,
                    "outputType is missing, and error is incorrect");
            }

            ruleURL = $"{portalBaseURL}?RuleId={TEST_RULE_ID}&Action=api&sessionId={currentContext.SessionValue}&outputtype=XML";
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");

                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(text.IndexOf("Input parameter \"TestInputData\" is missing", StringComparison.OrdinalIgnoreCase) > -1,
                    "Input parameter TestInputData is missing is not present in the error");
            }

            // The complete request adds a slash before the query string, unlike the two calls
            // above, and its text must parse as XML.
            ruleURL = $"{portalBaseURL}/?RuleId={TEST_RULE_ID}&Action=api&outputtype=XML&TestInputData=Decisions&sessionId={currentContext.SessionValue}";
            string responseText = PortalURLTests.MakeGetRequestAndGetResponse(ruleURL);
            var xmlElement = new XmlDocument();
            try
            {
                xmlElement.LoadXml(responseText);
                // For a body such as <result>true</result>, the document has one child named
                // result and DocumentElement.InnerText is true, so all three checks pass.
                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");

                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes[0].Name == "result", "xml is not valid and not returning result output path");
                FrameworkUnitTestAssertion.Assert(xmlElement.DocumentElement != null && xmlElement.DocumentElement.InnerText == "true",
                    "xml is not valid and returning false value");

            }
            catch (Exception ex)
            {
                // Any exception raised inside the try, including one from LoadXml, is reported
                // here as a failed assertion carrying the exception text.
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }

            // Same complete call with outputtype=Json. The raw text goes to
            // Helpers.ValidateJSONData without any XML parsing.
            ruleURL = $"{portalBaseURL}/?RuleId={TEST_RULE_ID}&Action=api&outputtype=Json&TestInputData=Decisions&sessionId={currentContext.SessionValue}";
            string resultText = MakeGetRequestAndGetResponse(ruleURL);

            Helpers.ValidateJSONData(resultText);            
        }

        /// <summary>
        /// Repeats the ladder against the service-style route restapi/api-unit-test/rule/testing,
        /// passing sessionid in lowercase and outputtype as xml.
        /// </summary>
        public void TestRuleByIdAsGetWithServiceUrl()
        {        
            var ruleURL = $@"{portalBaseURL}/restapi/api-unit-test/rule/testing?sessionid={currentContext.SessionValue}";
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.BadRequest, "This should give error as we have not provided input");
                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(
                    text.IndexOf("Either outputtype is not specified or incorrect outputtype is specified", StringComparison.OrdinalIgnoreCase) > -1,
                    "outputType is missing, and error is incorrect");
            }

            ruleURL = portalBaseURL + $"/restapi/api-unit-test/rule/testing?sessionid={currentContext.SessionValue}&outputtype=xml";
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");

                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(text.IndexOf("Input parameter \"TestInputData\" is missing", StringComparison.OrdinalIgnoreCase) > -1,
                    "Input parameter TestInputData is missing is not present in the error");
            }

            ruleURL = portalBaseURL + $"/restapi/api-unit-test/rule/testing?sessionid={currentContext.SessionValue}&outputtype=xml&TestInputData=Decisions";
            string responseText = PortalURLTests.MakeGetRequestAndGetResponse(ruleURL);

            var xmlElement = new XmlDocument();
            try
            {
                xmlElement.LoadXml(responseText);
                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");

                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes[0].Name == "result", "xml is not valid and not returning result output path");
                FrameworkUnitTestAssertion.Assert(xmlElement.DocumentElement != null && xmlElement.DocumentElement.InnerText == "true",
                    "xml is not valid and returning false value");

            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }

            // This last step omits outputtype but still supplies TestInputData, and its text is
            // handed to ValidateJSONData.
            ruleURL = portalBaseURL + $"/restapi/api-unit-test/rule/testing?sessionid={currentContext.SessionValue}&TestInputData=Decisions";
            string resultText = MakeGetRequestAndGetResponse(ruleURL);
            Helpers.ValidateJSONData(resultText);
        }

        /// <summary>
        /// Runs the ladder against restapi/Rule/{TEST_RULE_ID}, with the rule id in the path
        /// instead of the query string.
        /// </summary>
        public void TestRuleByIdAsGetWithRestApi()
        {       
            var ruleURL = $@"{portalBaseURL}/restapi/Rule/{TEST_RULE_ID}?sessionid={currentContext.SessionValue}";
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                // Unlike the query-string and service routes, this route expects the first call,
                // which has no outputtype, to answer 500 with the missing TestInputData message
                // rather than 400.
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");

                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(text.IndexOf("Input parameter \"TestInputData\" is missing", StringComparison.OrdinalIgnoreCase) > -1,
                    "Input parameter TestInputData is missing is not present in the error");
            }

            ruleURL = portalBaseURL + $"/restapi/Rule/{TEST_RULE_ID}?sessionid={currentContext.SessionValue}&outputtype=xml";
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");

                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(text.IndexOf("Input parameter \"TestInputData\" is missing", StringComparison.OrdinalIgnoreCase) > -1,
                    "Input parameter TestInputData is missing is not present in the error");
            }

            ruleURL = portalBaseURL + $"/restapi/Rule/{TEST_RULE_ID}?sessionid={currentContext.SessionValue}&outputtype=xml&TestInputData=Decisions";
            string responseText = PortalURLTests.MakeGetRequestAndGetResponse(ruleURL);

            var xmlElement = new XmlDocument();
            try
            {
                xmlElement.LoadXml(responseText);
                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");

                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes[0].Name == "result", "xml is not valid and not returning result output path");
                FrameworkUnitTestAssertion.Assert(xmlElement.DocumentElement != null && xmlElement.DocumentElement.InnerText == "true",
                    "xml is not valid and returning false value");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }

            // As on the service route, the JSON step here sends no outputtype.
            ruleURL = portalBaseURL + $"/restapi/Rule/{TEST_RULE_ID}?sessionid={currentContext.SessionValue}&TestInputData=Decisions";
            string resultText = MakeGetRequestAndGetResponse(ruleURL);

            Helpers.ValidateJSONData(resultText);
        }

        /// <summary>
        /// Same ladder addressed by RulePath instead of RuleId. It ends after the XML step and
        /// sends no JSON request.
        /// </summary>
        public void TestRuleByPathAsGet()
        {
            var ruleURL = $"{portalBaseURL}?RulePath={TEST_RULE_PATH}&Action=api&sessionId={currentContext.SessionValue}";
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.BadRequest, "This should give error as we have not provided output type");
                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(
                    text.IndexOf("Either outputtype is not specified or incorrect outputtype is specified", StringComparison.OrdinalIgnoreCase) > -1,
                    "outputType is missing, and error is incorrect");
            }

            ruleURL = $"{portalBaseURL}?RulePath={TEST_RULE_PATH}&Action=api&sessionId={currentContext.SessionValue}&outputtype=XML";
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");

                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(text.IndexOf("Input parameter \"TestInputData\" is missing", StringComparison.OrdinalIgnoreCase) > -1,
                    "Input parameter TestInputData is missing is not present in the error");
            }

            ruleURL = $"{portalBaseURL}/?RulePath={TEST_RULE_PATH}&Action=api&outputtype=XML&TestInputData=Decisions&sessionId={currentContext.SessionValue}";
            string responseText = MakeGetRequestAndGetResponse(ruleURL);
            var xmlElement = new XmlDocument();
            try
            {
                xmlElement.LoadXml(responseText);
                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");

                FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes[0].Name == "result", "xml is not valid and not returning result output path");
                FrameworkUnitTestAssertion.Assert(xmlElement.DocumentElement != null && xmlElement.DocumentElement.InnerText == "true",
                    "xml is not valid and returning false value");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }
        }
        #endregion

        #region Test Rule View API Result

        /// <summary>
        /// The viewapi action, written in lowercase here, returns a page. The test only looks for a
        /// class attribute starting with dp-integration, because the needle stops before the
        /// closing quote.
        /// </summary>
        public void TestRuleViewAPIById()
        {
            var ruleURL = $"{portalBaseURL}/?RuleId={TEST_RULE_ID}&action=viewapi&sessionId={currentContext.SessionValue}";
            var responseText = PortalURLTests.MakeGetRequestAndGetResponse(ruleURL);

            FrameworkUnitTestAssertion.Assert(responseText.IndexOf(@"class=""dp-integration", StringComparison.OrdinalIgnoreCase) > -1,
                string.Format("Fail : View integration wrapper should be rendered"));
        }

        /// <summary>
        /// Path-based twin of TestRuleViewAPIById, with the same marker check.
        /// </summary>
        public void TestRuleViewAPIByPath()
        {
            var ruleURL = $"{portalBaseURL}/?RulePath={TEST_RULE_PATH}&action=viewapi&sessionId={currentContext.SessionValue}";
            var responseText = PortalURLTests.MakeGetRequestAndGetResponse(ruleURL);

            FrameworkUnitTestAssertion.Assert(responseText.IndexOf(@"class=""dp-integration", StringComparison.OrdinalIgnoreCase) > -1,
                string.Format("Fail : View integration wrapper should be rendered"));
        }
        #endregion

        /// <summary>
        /// Sends the same complete rule request three ways, each judged by
        /// AssertSecurityOperationOfRule. The first uses the session, the second uses userid and
        /// password query parameters with no sessionId, and the third uses an authentication id
        /// obtained from AccountService.
        /// </summary>
        public void TestSecurityOptionOfRuleByIdAsGet()
        {
            var ruleURL = $"{portalBaseURL}/?RuleId={TEST_RULE_ID}&Action=api&outputtype=XML&TestInputData=Decisions&sessionId={currentContext.SessionValue}";
            AssertSecurityOperationOfRule(ruleURL, "Login");

            ruleURL = $"{portalBaseURL}/?RuleId={TEST_RULE_ID}&Action=api&userid=admin@sample.example&password=admin&outputtype=XML&TestInputData=Decisions";
            AssertSecurityOperationOfRule(ruleURL, "Username/Password");

            // GetAuthenticationId is called for this.currentContext, the same context whose
            // SessionValue the other URLs carry.
            String authId = TorveNor.ServiceLayer.Services.Accounts.AccountService.Instance.GetAuthenticationId(this.currentContext);

            authId = HttpUtility.UrlEncode(authId); // Encode the "=" in the authid so it does not break the url parameter parsing

            ruleURL = $@"{portalBaseURL}/?RuleId={TEST_RULE_ID}&Action=api&authId={authId}&outputtype=XML&TestInputData=Decisions&sessionId={currentContext.SessionValue}";
            // No securityOption is passed, so only the XML body is checked for this call, which
            // carries both authId and sessionId.
            AssertSecurityOperationOfRule(ruleURL);
        }
        
        /// <summary>
        /// Service-route version of the three security calls, with sessionid in lowercase and
        /// outputtype as xml.
        /// </summary>
        public void TestSecurityOptionOfRuleByIdAsGetWithServiceUrl()
        {
            var ruleURL = portalBaseURL + $"/restapi/api-unit-test/rule/testing?sessionid={currentContext.SessionValue}&outputtype=xml&TestInputData=Decisions";
            AssertSecurityOperationOfRule(ruleURL, "Login");

            ruleURL = portalBaseURL + "/restapi/api-unit-test/rule/testing?userid=admin@sample.example&password=admin&outputtype=xml&TestInputData=Decisions";
            AssertSecurityOperationOfRule(ruleURL, "Username/Password");

            String authId = TorveNor.ServiceLayer.Services.Accounts.AccountService.Instance.GetAuthenticationId(this.currentContext);
            authId = HttpUtility.UrlEncode(authId); // Encode the "=" in the authid so it does not break the url parameter parsing

            ruleURL = portalBaseURL + $@"/restapi/api-unit-test/rule/testing?authId={authId}&sessionid={currentContext.SessionValue}&outputtype=xml&TestInputData=Decisions";
            AssertSecurityOperationOfRule(ruleURL);
        }

        /// <summary>
        /// REST-route version of the three security calls, with the rule id placed in the path.
        /// </summary>
        public void TestSecurityOptionOfRuleIdAsGetWithRestApi()
        {  
            var ruleURL = portalBaseURL + $"/restapi/Rule/{TEST_RULE_ID}?sessionid={currentContext.SessionValue}&outputtype=xml&TestInputData=Decisions";
            AssertSecurityOperationOfRule(ruleURL, "Login");

            ruleURL = portalBaseURL + $"/restapi/Rule/{TEST_RULE_ID}?userid=admin@sample.example&password=admin&outputtype=xml&TestInputData=Decisions";
            AssertSecurityOperationOfRule(ruleURL, "Username/Password");

            String authId = TorveNor.ServiceLayer.Services.Accounts.AccountService.Instance.GetAuthenticationId(this.currentContext);
            authId = HttpUtility.UrlEncode(authId); // Encode the "=" in the authid so it does not break the url parameter parsing

            ruleURL = portalBaseURL + $"/restapi/Rule/{TEST_RULE_ID}?authId={authId}&sessionid={currentContext.SessionValue}&outputtype=xml&TestInputData=Decisions";
            AssertSecurityOperationOfRule(ruleURL);
        }

        /// <summary>
        /// Issues a GET through MakeGETWebRequest and disposes the response through using. A null
        /// securityOption skips the URL checks and leaves only the XML assertions.
        /// </summary>
        private void AssertSecurityOperationOfRule(string ruleURL, string securityOption = null)
        {
            using (var response = MakeGETWebRequest(ruleURL))
            {
                var reader = new StreamReader(response.GetResponseStream());
              
                // ResponseUri is the address that finally answered after any redirect, so these
                // checks require the credential parameters to survive in that address. Matching is
                // case-insensitive, so both sessionId and sessionid pass.
                if (securityOption == "Login")
                {
                    FrameworkUnitTestAssertion.Assert(response.ResponseUri.AbsoluteUri.IndexOf("sessionid", StringComparison.OrdinalIgnoreCase) > -1,
                        "response url should contain sessionID");
                }
                else if (securityOption == "Username/Password")
                {
                    // Both userid and password must appear in the final address; if either is
                    // missing the check fails.
                    FrameworkUnitTestAssertion.Assert(response.ResponseUri.AbsoluteUri.IndexOf("userid", StringComparison.OrdinalIgnoreCase) > -1 &&
                    response.ResponseUri.AbsoluteUri.IndexOf("password", StringComparison.OrdinalIgnoreCase) > -1, "response url should contain userid");
                }
                var xmlElement = new XmlDocument();
                try
                {
                    // The body is read only here, after the URL checks, from the reader opened on
                    // the response stream above.
                    xmlElement.LoadXml(reader.ReadToEnd());
                    FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");

                    FrameworkUnitTestAssertion.Assert(xmlElement.ChildNodes[0].Name == "result", "xml is not valid and not returning result output path");
                    FrameworkUnitTestAssertion.Assert(xmlElement.DocumentElement != null && xmlElement.DocumentElement.InnerText == "true",
                        "xml is not valid and returning false value");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
                }
            }
        }


        /// <summary>
        /// Uses the literal InvalidRule as the RuleId. The expected 404 body must then contain
        /// Element Registration InvalidRule not found, which is built from the same variable.
        /// </summary>
        public void TestInvalidRuleId()
        {
            var ruleURL = "InvalidRule";
            var responseURL = portalBaseURL + "/?RuleId=" + ruleURL + "&Action=api&outputtype=XML&TestInputData=Decisions&sessionId=" + this.currentContext.SessionValue;
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(responseURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.NotFound, "This should give error as we have not provided a correct rule id");

                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(text.IndexOf("Element Registration " + ruleURL + " not found", StringComparison.OrdinalIgnoreCase) > -1,
                    "rule not found for ruleid '" + ruleURL + "' is not present in the error");
            }
        }

        /// <summary>
        /// Fetches a truth table by id over GET, with credentials and Outputtype in the query
        /// string. The body is judged by AssertTruthTable.
        /// </summary>
        public void TestTruthTableAsGetById()
        {
            var truthTableURL = $"{portalBaseURL}/?TruthTableId={TEST_TRUTH_TABLE_ID}&Action=api&Outputtype=xml&PWD=admin&Uname=admin@sample.example&sessionId={currentContext.SessionValue}";
            var responseText = PortalURLTests.MakeGetRequestAndGetResponse(truthTableURL);
            AssertTruthTable(responseText);
        }

        /// <summary>
        /// By-path variant of the GET test. It sends a different Uname than the by-id variant.
        /// </summary>
        public void TestTruthTableAsGetByPath()
        {
            var truthTableURL = $"{portalBaseURL}/?TruthTablePath={TEST_TRUTH_TABLE_PATH}&Action=api&outputtype=XML&PWD=admin&Uname=tester@vendor.example&sessionId={currentContext.SessionValue}";
            var responseText = PortalURLTests.MakeGetRequestAndGetResponse(truthTableURL);
            AssertTruthTable(responseText);
        }

        /// <summary>
        /// POST variant by path. The URL carries only the address and sessionId, and TruthTableTest
        /// supplies the output type and credentials as form fields.
        /// </summary>
        public void TestTruthTableAsPostByPath()
        {
            var truthTableURL = $"{portalBaseURL}/?TruthTablePath={TEST_TRUTH_TABLE_PATH}&Action=api&sessionId={currentContext.SessionValue}";
            TruthTableTest(truthTableURL);
        }

        /// <summary>
        /// POST variant by id, sharing TruthTableTest with the by-path variant.
        /// </summary>
        public void TestTruthTableAsPostById()
        {
            var truthTableURL = $"{portalBaseURL}/?TruthTableId={TEST_TRUTH_TABLE_ID}&Action=api&sessionId={currentContext.SessionValue}";
            TruthTableTest(truthTableURL);
        }

        /// <summary>
        /// Posts outputtype, PWD and Uname as form values and passes the reply to AssertTruthTable.
        /// A WebException is expected to be a 500 whose body names the missing FlowInput parameter.
        /// </summary>
        private void TruthTableTest(string truthTableURL)
        {
            var formValue = new Dictionary<string, string>();
            try
            {
                // The form value uses Xml in mixed case, unlike the XML and xml sent on query
                // strings elsewhere in this class.
                formValue.Add("outputtype", "Xml");
                formValue.Add("PWD", "admin");
                formValue.Add("Uname", "admin@sample.example");
                var responseText = PortalURLTests.MakePostRequestAndGetResponseText(truthTableURL, formValue);

                AssertTruthTable(responseText);

            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse) ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                var reader = new StreamReader(ex.Response.GetResponseStream());
                var text = reader.ReadToEnd();
                FrameworkUnitTestAssertion.Assert(text.IndexOf("Input parameter FlowInput is missing", StringComparison.OrdinalIgnoreCase) > -1,
                    "Input parameter FlowInput is missing is not present in the error");
            }
        }
    }
}
