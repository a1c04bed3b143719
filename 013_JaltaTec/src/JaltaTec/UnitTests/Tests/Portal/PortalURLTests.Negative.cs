/*
 * Negative tests for the portal's rule and truth-table URL API, run against portalBaseURL with the
 * session in currentContext. Each test builds GET or POST requests with special-character rule or
 * truth-table paths and ids, a missing output type, missing inputs, a dummy session or the literal
 * id "null". A failing call surfaces as a WebException, and the test checks its HTTP status code
 * and the text of the response body. A call that returns is parsed as XML and checked against the
 * expected result. TearDown switches the unit-testing flag off for the session, logs out and
 * restores the guest settings.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace JaltaTec.UnitTests.Tests.Portal
{
    /// <summary>
    /// This test use to test URL kind of thing, like Truth Table or Rule from Portal
    /// </summary>
    public partial class PortalURLTests : IUnitTest
    {
        private string defaultInstanceName = "";

        /// <summary>
        /// Sends the UnitTesting=0 request before Logout, because the URL carries
        /// currentContext.SessionValue and that session is still live at that point. It then writes
        /// isGuestEnabled and isGuestActive back to the portal settings and the guest account.
        /// </summary>
        [UnitTestTeardownMethod]
        public void TearDown()
        {
            string removeUnitTestingSessionURL = $"{portalBaseURL}/?UnitTesting=0&sessionID={currentContext.SessionValue}";
            ExecuteGetWebRequestWithNoResponse(removeUnitTestingSessionURL);
            AccountService.Instance.Logout(currentContext);
            SavePortalSettingsForGuestAccount(isGuestEnabled);
            guestAccount.IsActive = isGuestActive;
        }

        /// <summary>
        /// When the the given rule name has special character in it, 
        /// user needs to URL encode it. It might return false result
        /// or an error if have not done it properly, this test assert those
        /// things.
        /// </summary>
        public void NegativeTestRulePathBySpecialSymbol()
        {
            // First call leaves out outputtype, so a WebException here is expected to carry 400
            // Bad Request and a message about the output type.
            string ruleURL = $"{portalBaseURL}?RulePath={SPECIAL_CHARACTER_RULE_PATH}&Action=api&sessionId={currentContext.SessionValue}";
            string responseText;
            try
            {
                ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                // The cast to HttpWebResponse reads the status code, and the body stream of the
                // same response is then read in full to match the error text with a
                // case-insensitive search.
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.BadRequest, "This should give error as we have not provided input");
                string errorText = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(errorText.IndexOf("Either outputtype is not specified or incorrect outputtype is specified", StringComparison.OrdinalIgnoreCase) > -1, "outputType is missing, and error is incorrect");
            }

            // Second call adds outputtype=XML but still sends no inputs, so the expected error is
            // a 500 naming a missing input.
            ruleURL = $"{portalBaseURL}?RulePath={SPECIAL_CHARACTER_RULE_PATH}&Action=api&sessionId={currentContext.SessionValue}&outputtype=XML";
            try
            {
                ExecuteGetWebRequestWithNoResponse(ruleURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                string errorText = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                // Either input name is accepted, since the message may report only one of the two
                // missing parameters.
                FrameworkUnitTestAssertion.Assert(errorText.IndexOf("Input parameter \"Uname\" is missing", StringComparison.OrdinalIgnoreCase) > -1
                    || errorText.IndexOf("Input parameter \"PWD\" is missing", StringComparison.OrdinalIgnoreCase) > -1, "Fail : '{0}'", errorText);
            }

            // Third call sends both inputs, so the rule is expected to run and return XML rather
            // than throw.
            ruleURL = $"{portalBaseURL}/?RulePath={SPECIAL_CHARACTER_RULE_PATH}&Action=api&outputtype=XML&PWD=admin&Uname=admin@mail.example&sessionId={currentContext.SessionValue}";
            responseText = MakeGetRequestAndGetResponse(ruleURL);
            System.Xml.XmlDocument result = new System.Xml.XmlDocument();
            try
            {
                result.LoadXml(responseText);
                // XmlDocument.ChildNodes counts an XML declaration or comment as a top-level node,
                // so this requires the response to hold only the one root element.
                FrameworkUnitTestAssertion.Assert(result.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");
                FrameworkUnitTestAssertion.Assert(result.ChildNodes[0].Name == "result", "xml is not valid and not returning result output path");
                FrameworkUnitTestAssertion.Assert(result.DocumentElement != null && result.DocumentElement.InnerText == "true", "xml is not valid and returning false value");
            }
            catch (Exception ex)
            {
                // Any exception from loading or checking the XML, including a parse failure, is
                // turned into a failed assertion that carries the exception text.
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex?.ToString());
            }
        }


        /// <summary>
        /// When user provides invalid session to get the rule output, this 
        /// test would be asserting the error
        /// </summary>
        public void NegativeTestRuleByInvalidSession()
        {
            // Test rule session is invalid assert
            string ruleURL = $"{portalBaseURL}/?RuleId={SPECIAL_CHARACTER_RULE_ID}&Action=api&outputtype=XML&Username=admin@mail.example&Password=admin&sessionId=DummySession";
            // Same dummy session checked twice, first addressing the rule by id and then by path.
            NegativeAssertRuleAndTruthTableForInvalidSession(ruleURL);

            ruleURL = $"{portalBaseURL}/?RulePath={SPECIAL_CHARACTER_RULE_PATH}&Action=api&outputtype=XML&Username=admin@mail.example&Password=admin&sessionId=DummySession";
            NegativeAssertRuleAndTruthTableForInvalidSession(ruleURL);
        }

        /// <summary>
        /// Shared by the rule and truth-table invalid-session tests: a failure is expected as a
        /// WebException with status 500 Internal Server Error.
        /// </summary>
        private void NegativeAssertRuleAndTruthTableForInvalidSession(string ruleURL)
        {
            string responseText = string.Empty;
            try
            {
                responseText = MakeGetRequestAndGetResponse(ruleURL);
            }
            catch (WebException ex)
            {
                string errorText = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.InternalServerError, "Error: '{0}'", ex.Message);
            }
        }
        
        /// <summary>
        /// Testing special symbol with Truth table, assert the truth table result
        /// and Post method need to be checked as well so POST method test would be 
        /// performed individually
        /// </summary>
        public void NegativeTestingTruthTableAsGetWithSpecialSymbol()
        {
            //by id 
            string truthTableURL = $"{portalBaseURL}/?TruthTableId={SPECIAL_CHARACTER_TRUTH_TABLE_ID}&Action=api&Outputtype=xml&InputUName=admin@mail.example&InputPWD=admin&sessionId={currentContext.SessionValue}";
            // By-id variant, with the output type and both inputs sent in the query string of a
            // GET.
            string responseText = MakeGetRequestAndGetResponse(truthTableURL);
            NegativeAssertTruthTable(responseText);
            

            // by path
            truthTableURL = $"{portalBaseURL}/?TruthTablePath={SPECIAL_CHARACTER_TRUTH_TABLE_PATH}&Action=api&Outputtype=xml&InputUName=admin@mail.example&InputPWD=admin&sessionId={currentContext.SessionValue}";
            responseText = MakeGetRequestAndGetResponse(truthTableURL);
            NegativeAssertTruthTable(responseText);

            // Invalid id passing
            try
            {
                // The id is the literal text "null", so the server is expected to fail the
                // registration lookup with a 500 and "Element Registration not found".
                truthTableURL = $"{portalBaseURL}/?TruthTableId=null&Action=api&Outputtype=xml&InputPWD=admin@mail.example&InputPWD=admin&sessionId={currentContext.SessionValue}";
                responseText = MakeGetRequestAndGetResponse(truthTableURL);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                string errorText = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(errorText.IndexOf("Element Registration not found", StringComparison.OrdinalIgnoreCase) > -1, "Error : {0}", ex.Message);
            }
        }

        /// <summary>
        /// Assert the truth table 
        /// </summary>
        /// <param name="responseText">xml output</param>
        private void NegativeAssertTruthTable(string responseText)
        {
            // Unlike the rule check, this allows more than one top-level node, but the first node
            // must be the result element, so a leading XML declaration would fail the name check.
            System.Xml.XmlDocument result = new System.Xml.XmlDocument();
            try
            {
                result.LoadXml(responseText);
                FrameworkUnitTestAssertion.Assert(result.ChildNodes.Count >= 1, "xml is not valid and may returning something else then what is expected.");
                FrameworkUnitTestAssertion.Assert(result.ChildNodes[0].Name == "result", "xml is not valid and not returning Done output path");
                // InnerText joins the text of all descendant nodes with no separator, so "Output
                // 0Passed" is compared against that joined string.
                FrameworkUnitTestAssertion.Assert(result.DocumentElement != null && result.DocumentElement.InnerText == "Output 0Passed", "xml is not valid and returning non-expected value");
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail : Error : {0}", ex.Message);
            }
        }

        /// <summary>
        /// Testing special symbol with Truth table, assert the truth table result
        /// </summary>
        public void NegativeTestingTruthTableAsPostWithSpecialSymbol()
        {
            // by path
            string truthTableURL = $"{portalBaseURL}/?TruthTablePath={SPECIAL_CHARACTER_TRUTH_TABLE_PATH}&Action=api&sessionId={currentContext.SessionValue}";
            // POST variants: the query string carries only the path or id, the action and the
            // session, and the helper posts the output type and inputs as form parameters.
            NegativeTruthTableTest(truthTableURL);

            // by id
            truthTableURL = $"{portalBaseURL}/?TruthTableId={SPECIAL_CHARACTER_TRUTH_TABLE_ID}&Action=api&sessionId={currentContext.SessionValue}";
            NegativeTruthTableTest(truthTableURL);

            //Test when TruthTableId null is passed in URL
            string _TruthTableId = "null";
            truthTableURL = $"{portalBaseURL}/?TruthTableId={_TruthTableId}&Action=api&sessionId={currentContext.SessionValue}";
            // The "null" id is passed on so the helper can expect that value inside the not-found
            // message.
            NegativeTruthTableTest(truthTableURL, _TruthTableId);
        }

        /// <summary>
        /// Posts outputtype, InputUName and InputPWD to the given URL and checks the XML result,
        /// or, on a WebException, expects 404 Not Found with "Element Registration {id} not found".
        /// </summary>
        private void NegativeTruthTableTest(string truthTableURL, string truthTableId = null)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            try
            {
                parameters.Add("outputtype", "Xml");
                parameters.Add("InputUName", "admin@mail.example");
                parameters.Add("InputPWD", "admin");
                string responseText = MakePostRequestAndGetResponseText(truthTableURL, parameters);
                NegativeAssertTruthTable(responseText);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound, "This should give error as we have not provided input");
                string errorText = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                // With truthTableId left at its default null, the interpolation gives "Element
                // Registration  not found" with two spaces. With "null" it gives "Element
                // Registration null not found".
                FrameworkUnitTestAssertion.Assert(errorText.IndexOf($"Element Registration {truthTableId} not found", StringComparison.OrdinalIgnoreCase) > -1, "Error : {0}", ex.Message);
            }
        }

        /// <summary>
        /// User can provide invalid session while calling the truth table, this test case would 
        /// assert this unexpected error
        /// </summary>
        public void NegativeTestingTruthTableByInvalidSession()
        {
            // Test truth table session is invalid assert
            string TruthTableURL = $"{portalBaseURL}/?TruthTableId={SPECIAL_CHARACTER_TRUTH_TABLE_ID}&Action=api&outputtype=XML&InputUName=admin@mail.example&InputPWD=admin&sessionId=DummySession";
            // Dummy session with the truth table addressed by id, then by path, both checked by
            // the shared invalid-session helper.
            NegativeAssertRuleAndTruthTableForInvalidSession(TruthTableURL);

            TruthTableURL = $"{portalBaseURL}/?TruthTablePath={SPECIAL_CHARACTER_TRUTH_TABLE_PATH}&Action=api&outputtype=XML&InputUName=admin@mail.example&InputPWD=admin&sessionId=DummySession";
            NegativeAssertRuleAndTruthTableForInvalidSession(TruthTableURL);
        }
    }
}
