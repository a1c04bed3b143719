/*
 * Runs HTTP integration tests against one rule, sending input TestInputData=Decisions and
 * requiring "true" in the reply. Setup logs in and keeps the session context and a base URL ending
 * in "/". It then sends a GET that puts the site into unit-testing mode with a fresh
 * TestContextID. Each test reaches the rule through up to four addressing forms: a query string
 * with RuleId and Action=api, the restapi/api-unit-test/rule/testing path, that path with the
 * input as a trailing segment, and restapi/Rule/<id>. Authentication comes from a session id in
 * the URL, a session id in the body, or a user id and password in the body. Four private helpers
 * send the GET or POST, check the XML or JSON format, and look for "true".
 */
using System;
using System.IO;
using System.Net;

using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Portal
{
    public class RuleAPITest : IUnitTest
    {
        /// <summary>
        /// These fields are set only by Initilialize, and every test builds its URLs from them, so
        /// setup must run before any test.
        /// </summary>
        private SessionUserContext currentContext;
        private string testContextID;
        private string baseurl;

        /// <summary>
        /// The restapi/Rule URLs below repeat this same id as a literal, so changing the constant
        /// alone leaves those URLs on the old id.
        /// </summary>
        private const string TEST_RULE_ID = "ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e";

        #region Inilizer

        [UnitTestSetupMethodAttribute]
        public void Initilialize()
        {
            // A new GUID on each setup gives every run its own test context.
            testContextID = Guid.NewGuid().ToString();
            currentContext = Helpers.LoginAndGetSessionUserContext();
            baseurl = string.Format("{0}/", Helpers.GetBaseUrl());
            string urlToSetAsUnitTesting = string.Format("{0}?UnitTesting=1&TestContextID={1}", baseurl, testContextID);
            // The response is discarded; only the side effect of switching the site into
            // unit-testing mode matters.
            PortalURLTests.ExecuteGetWebRequestWithNoResponse(urlToSetAsUnitTesting, null);
        }

        #endregion

        #region Tests

        /// <summary>
        /// All four URLs ask for XML and carry the session in the query. url3 passes "Decisions" as
        /// a path segment instead of a TestInputData parameter.
        /// </summary>
        public void TestRuleForSimpleInputComplexOutputXmlGet()
        {
            string url1 = string.Format("{0}?sessionid={1}&RuleId={2}&Action=api&outputtype=XML&TestInputData=Decisions", baseurl, currentContext.SessionValue, TEST_RULE_ID);
            AssertSuccessfulXmlGet(url1);

            string url2 = (baseurl + "restapi/api-unit-test/rule/testing?sessionId=" + currentContext.SessionValue + "&outputtype=XML&TestInputData=Decisions");
            AssertSuccessfulXmlGet(url2);

            string url3 = (baseurl + "restapi/api-unit-test/rule/testing/Decisions?sessionId=" + currentContext.SessionValue + "&outputtype=XML");
            AssertSuccessfulXmlGet(url3);

            string url4 = (baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e?sessionId=" + currentContext.SessionValue + "&outputtype=XML&TestInputData=Decisions");
            AssertSuccessfulXmlGet(url4);

        }

        /// <summary>
        /// Any exception from the request or the format check is caught and turned into a failed
        /// assertion that carries the exception text. Contains("true") is a plain substring test
        /// over the whole body, so "true" anywhere in the reply satisfies it.
        /// </summary>
        private void AssertSuccessfulXmlGet(string url)
        {
            try
            {
                string response = PortalURLTests.MakeGetRequestAndGetResponse(url);
                Helpers.ValidateXMLData(response, "result");
                FrameworkUnitTestAssertion.Assert(response.Contains("true"), "Response should contains the value as a 'true' for correct passed data in the TestInputData.");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + e);
            }
        }

        /// <summary>
        /// The input moves into an XML body while the session stays in the query. There is no
        /// path-segment form, because the input is no longer in the URL.
        /// </summary>
        public void TestRuleForSimpleXmlInputAuthParmInUrlComplexXmlOutputPost()
        {
            string url1 = string.Format("{0}?sessionid={1}&RuleId={2}&Action=api&outputtype=XML", baseurl, currentContext.SessionValue, TEST_RULE_ID);
            string inputJson = @"<Parameters>
                                    <TestInputData>Decisions</TestInputData>
                               </Parameters>
                                ";
            AssertSuccessfulXmlPost(url1, inputJson);

            string url2 = (baseurl + "restapi/api-unit-test/rule/testing?sessionId=" + currentContext.SessionValue + "&outputtype=XML");
            AssertSuccessfulXmlPost(url2, inputJson);

            string url3 = (baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e?sessionId=" + currentContext.SessionValue + "&outputtype=XML");
            AssertSuccessfulXmlPost(url3, inputJson);

        }

        /// <summary>
        /// This is the POST counterpart of AssertSuccessfulXmlGet. It passes the format tag "xml"
        /// to PostXMLOrJsonString and applies the same XML check and "true" search.
        /// </summary>
        private void AssertSuccessfulXmlPost(string url, string xmlData)
        {
            try
            {
                string response = Helpers.PostXMLOrJsonString(url, xmlData, "xml");
                Helpers.ValidateXMLData(response, "result");
                FrameworkUnitTestAssertion.Assert(response.Contains("true"), "Response should contains the value as a 'true' for correct passed data in the TestInputData.");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + e);
            }
        }

        /// <summary>
        /// None of the three URLs carries a session, so the calls can pass only if the server reads
        /// the sessionid element from the XML body.
        /// </summary>
        public void TestRuleForSimpleXmlInputSessionIdInBodyComplexXmlOutputPost()
        {
            string url1 = string.Format("{0}?RuleId={1}&Action=api&outputtype=XML", baseurl, TEST_RULE_ID);

            string inputJson = @"<Parameters>
                                <sessionid>" + currentContext.SessionValue + @"</sessionid>
                                <TestInputData>Decisions</TestInputData>
                            </Parameters>
                        ";

            AssertSuccessfulXmlPost(url1, inputJson);

            string url2 = baseurl + "restapi/api-unit-test/rule/testing?outputtype=XML";

            AssertSuccessfulXmlPost(url2, inputJson);

            string url3 = baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e?outputtype=XML";

            AssertSuccessfulXmlPost(url3, inputJson);

        }

        /// <summary>
        /// A user id and password in the body replace the session id. The URLs carry only the rule
        /// address and the output type.
        /// </summary>
        public void TestRuleForSimpleXmlInputUserIdAndPwdInBodyComplexXmlOutputPost()
        {
            string url1 = string.Format("{0}?RuleId={1}&Action=api&outputtype=XML", baseurl, TEST_RULE_ID);
            string inputJson = @"<Parameters>
                            <userid>admin@company.example</userid>
                            <password>YOUR_PASSWORD</password>
                            <TestInputData>Decisions</TestInputData>
                        </Parameters>
                        ";
            AssertSuccessfulXmlPost(url1, inputJson);

            string url2 = baseurl + "restapi/api-unit-test/rule/testing?outputtype=XML";

            AssertSuccessfulXmlPost(url2, inputJson);

            string url3 = baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e?outputtype=XML";

            AssertSuccessfulXmlPost(url3, inputJson);

        }

        /// <summary>
        /// Only url1 states outputtype=JSON. The other URLs give no output type, so they pass
        /// ValidateJSONData only if the server answers in JSON by default.
        /// </summary>
        public void TestRuleForSimpleInputComplexOutputJsonGet()
        {
            string url1 = string.Format("{0}?sessionid={1}&RuleId={2}&Action=api&outputtype=JSON&TestInputData=Decisions", baseurl, currentContext.SessionValue, TEST_RULE_ID);

            AssertSuccessfulJsonGet(url1);

            string url2 = (baseurl + "restapi/api-unit-test/rule/testing?sessionId=" + currentContext.SessionValue + "&TestInputData=Decisions");

            AssertSuccessfulJsonGet(url2);

            string url3 = (baseurl + "restapi/api-unit-test/rule/testing/Decisions?sessionId=" + currentContext.SessionValue);

            AssertSuccessfulJsonGet(url3);

            string url4 = (baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e?sessionId=" + currentContext.SessionValue + "&TestInputData=Decisions");

            AssertSuccessfulJsonGet(url4);
        }

        private void AssertSuccessfulJsonGet(string url)
        {
            try
            {
                string response = PortalURLTests.MakeGetRequestAndGetResponse(url);
                Helpers.ValidateJSONData(response);
                FrameworkUnitTestAssertion.Assert(response.Contains("true"), "Response should contains the value as a 'true' for correct passed data in the TestInputData.");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + e);
            }
        }

        /// <summary>
        /// The JSON body carries only the input, so all three URLs keep the session in the query.
        /// </summary>
        public void TestForSimpleJsonInputAndComplexJsonOutputPost()
        {
            string url1 = string.Format("{0}?sessionid={1}&RuleId={2}&Action=api&outputtype=json", baseurl, currentContext.SessionValue, TEST_RULE_ID);

            string inputJson = "{\"TestInputData\": \"Decisions\"}";

            AssertSuccessfulJsonPost(url1, inputJson);

            string url2 = (baseurl + "restapi/api-unit-test/rule/testing?sessionId=" + currentContext.SessionValue);

            AssertSuccessfulJsonPost(url2, inputJson);

            string url3 = (baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e?sessionId=" + currentContext.SessionValue);

            AssertSuccessfulJsonPost(url3, inputJson);
        }

        private void AssertSuccessfulJsonPost(string url, string jsonData)
        {
            try
            {
                string response = Helpers.PostXMLOrJsonString(url, jsonData, "json");
                Helpers.ValidateJSONData(response);
                FrameworkUnitTestAssertion.Assert(response.Contains("true"), "Response should contains the value as a 'true' for correct passed data in the TestInputData.");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + e);
            }
        }

        /// <summary>
        /// The session is in the JSON body for all three calls; url1 also repeats it in the query,
        /// while url2 and url3 rely on the body alone.
        /// </summary>
        public void TestRuleForSimpleJsonInputSessionIdInBodyAndComplexJsonOutputPost()
        {
            string url1 = string.Format("{0}?sessionid={1}&RuleId={2}&Action=api&outputtype=json", baseurl, currentContext.SessionValue, TEST_RULE_ID);

            string inputJson = "{\"TestInputData\": \"Decisions\",\"sessionid\":\"" + currentContext.SessionValue + "\"}";

            AssertSuccessfulJsonPost(url1, inputJson);

            string url2 = (baseurl + "restapi/api-unit-test/rule/testing");

            AssertSuccessfulJsonPost(url2, inputJson);

            string url3 = (baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e");

            AssertSuccessfulJsonPost(url3, inputJson);
        }

        /// <summary>
        /// The user id and password travel in the JSON body, and no URL carries a session.
        /// </summary>
        public void TestRuleForSimpleJosnInputUserIdAndPwdInBodyComplexJsonOutputPost()
        {
            string url1 = string.Format("{0}?RuleId={1}&Action=api&outputtype=json", baseurl, TEST_RULE_ID);

            string inputJson = "{\"TestInputData\":\"Decisions\",\"userid\":\"admin@company.example\",\"password\":\"YOUR_PASSWORD\"}";

            AssertSuccessfulJsonPost(url1, inputJson);

            string url2 = (baseurl + "restapi/api-unit-test/rule/testing");

            AssertSuccessfulJsonPost(url2, inputJson);

            string url3 = (baseurl + "restapi/Rule/ac3adbb0-ee11-4abe-bcf2-cf0967a52e1e");

            AssertSuccessfulJsonPost(url3, inputJson);
        }

        #region        Invalid tests for invalid input and error message

        /// <summary>
        /// Posts to an unknown rule id, sending outputtype as a form field instead of in the query.
        /// </summary>
        public void TestInvalidRuleIdWithPost()
        {
            string ruleId = "dummyRuleId";
            try
            {
                string url = string.Format("{0}/?RuleId={1}&Action=api&sessionId={2}", baseurl, ruleId, currentContext.SessionValue);
                System.Collections.Generic.Dictionary<string, string> postData = new System.Collections.Generic.Dictionary<string, string>();
                postData.Add("outputtype", "xml");

                PortalURLTests.ExecutePostWebRequestWithNoResponse(url, postData);

            }
            catch (WebException ex)
            {
                // HttpWebRequest signals a 404 by throwing a WebException whose Response is the
                // HttpWebResponse. The test expects NotFound and a body containing "Element
                // Registration dummyRuleId not found", compared without regard to case.
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound, "This should give error as we have not provided input");
                // The error text is read from the failed response's stream, not from the exception
                // message.
                string errorResponse = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(errorResponse.IndexOf("Element Registration " + ruleId + " not found", StringComparison.OrdinalIgnoreCase) > -1, "Expected Error: Element Registration not found. Actual Error: {0}", errorResponse);

            }
        }

        #endregion
        #endregion
    }
}
