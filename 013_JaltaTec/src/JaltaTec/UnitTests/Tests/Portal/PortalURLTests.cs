/*
 * Exercises the portal's flow-running endpoints over HTTP and checks the status codes, error texts
 * and XML that come back. The same test flow is reached in three URL forms: a query string with
 * FlowId and Action=api, a named path under /restapi, and /restapi/Flow followed by an id. Most
 * tests go from too few parameters to a complete request, which shows the order in which the
 * server validates a request. Expected failures are read from the WebException's response (status
 * code plus a substring of the body). Successful runs are parsed as XML that must hold only a Done
 * root. Every URL is built from portalBaseURL, and most carry currentContext.SessionValue. The
 * permission tests create throwaway accounts through AccountService and delete them in finally
 * blocks. The alias test checks a token stored by UnitTestController under testContextID.
 */
using System.Collections.Generic;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

using NUnit.Framework;

using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml;
using System.Web;

namespace JaltaTec.UnitTests.Tests.Portal
{
	public partial class PortalURLTests : IUnitTest
    {

        /// <summary>
        /// Runs the input-only flow twice, authenticating by authid instead of a session: first as
        /// a POST to Account/DefaultPage with authid in the form body, then as a GET to the portal
        /// root with authid in the query. Each run must return XML whose single top-level node is
        /// Done.
        /// </summary>
        void RunFlowWithAuthID(string authid)
        {
            // The URL carries only the flow id and the api action; the output type, the input and
            // the credentials all travel in the POST body built below.
            string url = string.Format("{0}/Account/DefaultPage?FlowId={1}&Action=api", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID);
            // The outer try turns any request failure, such as a non-success status thrown by the
            // helper, into a failed assertion that carries the exception text; the inner try
            // covers only parsing and the shape checks.
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("OutPutType", "XML");
                dict.Add("FlowInput", "testing");
                dict.Add("authid", authid);

                // The three keys are posted as form fields. OutPutType is sent in mixed case here,
                // while the GET URLs use outputtype and outputType, so several casings of this key
                // are exercised.
                string responsetext = MakePostRequestAndGetResponseText(url, dict);
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(responsetext);
                    // Reaching this line means LoadXml accepted the text; the assertion itself
                    // always passes and only marks that point.
                    FrameworkUnitTestAssertion.Assert(true, "");
                    // ChildNodes counts every top-level node, not just elements. A response that
                    // begins with an XML declaration or a comment gives a count of 2 and fails
                    // here, even when its root element is Done.
                    FrameworkUnitTestAssertion.Assert(doc.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");
                    FrameworkUnitTestAssertion.Assert(doc.ChildNodes[0].Name == "Done", "xml is not valid and not returning Done output path");

                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
                }
            }
            catch(Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "exception: " + ex);                
            }

            // The GET variant puts every parameter in the query string. The authid value is
            // inserted as given, so it must already be URL-safe when it is passed in.
            url = String.Format("{0}/?FlowId={1}&Action=api&authid={2}&outputtype=XML&FlowInput=testing", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID, authid);
            // This request sits outside any try, so an HTTP error here propagates out of the
            // method instead of becoming an assertion message.
            string output = MakeGetRequestAndGetResponse(url, null);              
            XmlDocument doc2 = new XmlDocument();
            try
            {
                doc2.LoadXml(output);
                FrameworkUnitTestAssertion.Assert(true, "");
                FrameworkUnitTestAssertion.Assert(doc2.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");
                FrameworkUnitTestAssertion.Assert(doc2.ChildNodes[0].Name == "Done", "xml is not valid and not returning Done output path");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }

        }       
        
        
        /// <summary>
        /// This test, will test post api.
        /// 
        /// Steps:
        /// 1. try running flow as Post without specifying any input parameters. This should give an error, as we have not provided mandatory URL FlowInput parameter value
        /// 2. Run flow as post with correct parameters, this should run flow properly and return xml response.
        /// Flow: A flow which have only URL Input and no Outputs, URL: /restapi/portal-url-tests/with/only/input/no/output
        /// </summary>
        public void TestRunFlowAsPost()
        {
            // This dictionary is built up across the steps: it first holds only the output type,
            // which should be rejected, and then gets FlowInput for the final successful run.
            // Dictionary.Add throws on a duplicate key, so each key can be added only once and the
            // steps must stay in this order.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // The session id is passed in the query string while the flow parameters go in the
            // body, so the POST runs under the current test session.
            string url = string.Format("{0}/Account/DefaultPage?FlowId={1}&Action=api&sessionId={2}", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID, currentContext.SessionValue);
            try
            {                
                Dictionary<string, string> dict2 = new Dictionary<string, string>();
                dict2.Add("OutPutType", "XML");
                dict2.Add("FlowInput", "testing");
                // The first post is complete (output type plus input), so any exception from it
                // fails the test.
                ExecutePostWebRequestWithNoResponse(url, dict2);                
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "exception: " + ex);
            }

            url = string.Format("{0}/Account/DefaultPage?FlowId={1}&Action=api&sessionId={2}", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID, currentContext.SessionValue);
            try
            {                
                // Only the output type is posted, so the flow's required FlowInput is missing.
                dict.Add("outputtype", "XML");
                ExecutePostWebRequestWithNoResponse(url, dict);                
            }
#pragma warning disable
            catch (WebException ex)
            {
                // A missing flow input is reported as 500 rather than 400, with the parameter
                // named in quotes in the body, as checked on the next lines.
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                var resStream = ex.Response.GetResponseStream();
#pragma warning restore
                string res = new StreamReader(resStream).ReadToEnd();
                // The check looks for a case-insensitive substring, so surrounding markup or extra
                // wording in the error page does not matter.
                FrameworkUnitTestAssertion.Assert(res.IndexOf("Input parameter \"FlowInput\" is missing", StringComparison.OrdinalIgnoreCase) > -1, "Input parameter FlowInput is missing is not present in the error");
            }

            // Adding FlowInput to the same dictionary makes this post identical to the rejected
            // one plus the input; url still holds the session-bearing DefaultPage address.
            dict.Add("FlowInput", "testing");            
            string responsetext = MakePostRequestAndGetResponseText(url, dict);            
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(responsetext);
                FrameworkUnitTestAssertion.Assert(true, "");
                FrameworkUnitTestAssertion.Assert(doc.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");
                FrameworkUnitTestAssertion.Assert(doc.ChildNodes[0].Name == "Done", "xml is not valid and not returning Done output path");

            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }
            
        }

        /// <summary>
        /// This test will test get api call
        /// Steps:
        /// 1. Call flow in get api, without specifying any input parameters, this should give error.
        /// 2. Call flow specifying outputtype parameter. This should give error as we have not specified FlowInput parameter which is required parameter
        /// 3. Run flow as get, loaded with proper parameters. this should execute flow and return proper xml output
        /// 
        /// Flow: A flow which have only URL Input and no Outputs, URL: /restapi/portal-url-tests/with/only/input/no/output
        /// </summary>
        public void TestRunFlowAsGet()
        {
            // There is no outputtype and no input. This URL appends the query directly to
            // portalBaseURL with no slash, while the later steps use "/?".
            string url = string.Format("{0}?FlowId={1}&Action=api&sessionId={2}", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID, currentContext.SessionValue);            
#pragma warning disable
            try
            {
                // The request is expected to fail; reading ex.Response inside the catch assumes
                // the server sent an HTTP error response.
                ExecuteGetWebRequestWithNoResponse(url, null);
            }
            catch (WebException ex)
            {
                var respStream = ex.Response.GetResponseStream();                
#pragma warning restore
                string output = new StreamReader(respStream).ReadToEnd();
                // The helper's result is used as the failure message when it is not null;
                // otherwise the fixed text after ?? is shown.
                string TokenValueErrorFile = Tests.Utilities.Helpers.CheckErrorPageAndGetErrorDetails(output);
                // A missing output type gives 400, while a missing flow input gives 500 in the
                // next step. Together they show that the output type is checked before the flow
                // inputs on this route.
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.BadRequest, TokenValueErrorFile ?? "This should give error as we have not provided input");
                FrameworkUnitTestAssertion.Assert(output.IndexOf("Either outputtype is not specified or incorrect outputtype is specified", StringComparison.OrdinalIgnoreCase) > -1, TokenValueErrorFile ?? "outputType is missing, and error is incorrect");
            }

            // The output type is now present, so validation moves on to the flow inputs and fails
            // on the absent FlowInput.
            url = String.Format("{0}/?FlowId={1}&Action=api&sessionId={2}&outputtype=XML", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID, currentContext.SessionValue);
            try
            {
                ExecuteGetWebRequestWithNoResponse(url, null);
            }
#pragma warning disable
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                var respStream = ex.Response.GetResponseStream();
#pragma warning restore
                string output = new StreamReader(respStream).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(output.IndexOf("Input parameter \"FlowInput\" is missing", StringComparison.OrdinalIgnoreCase) > -1, "Input parameter FlowInput is missing is not present in the error");
            }

            // Both parameters are now supplied, so the flow runs and the response is parsed as
            // XML.
            url = String.Format("{0}/?FlowId={1}&Action=api&sessionId={2}&outputtype=XML&FlowInput=testing", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID, currentContext.SessionValue);
            string responseText = MakeGetRequestAndGetResponse(url, null);            
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(responseText);
                FrameworkUnitTestAssertion.Assert(true, "");
                FrameworkUnitTestAssertion.Assert(doc.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");
                FrameworkUnitTestAssertion.Assert(doc.ChildNodes[0].Name == "Done", "xml is not valid and not returning Done output path");

            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }
        }
        
        /// <summary>
        /// This test will verify flow by sending request using /restapi/serviceurl
        /// 
        /// Steps: 
        /// 1. Try sending flow without specifying input parameter, this should give error
        /// 2. try sending flow with input parameter, should give output. This should work with parameter only and rapi should return output as plain text 
        /// (was in case of /restapi/flow/serviceurl). 
        /// 
        /// Flow: A flow which have only URL Input and no Outputs, URL: /restapi/portal-url-tests/with/only/input/no/output
        /// </summary>
        public void TestRunFlowAsGetWithServiceUrl()
        {            
            // Addresses the flow through its named service path instead of a FlowId. The query key
            // here is sessionid in lower case.
            string url = portalBaseURL + "/restapi/portal-url-tests/with/only/input/no/output?sessionid=" + currentContext.SessionValue;
            try
            {
                ExecuteGetWebRequestWithNoResponse(url, null);
            }
#pragma warning disable
            catch (WebException ex)
            {
                var respStream = ex.Response.GetResponseStream();
#pragma warning restore
                string output = new StreamReader(respStream).ReadToEnd();
                string TokenValueErrorFile = Tests.Utilities.Helpers.CheckErrorPageAndGetErrorDetails(output);
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.BadRequest, TokenValueErrorFile ?? "This should give error as we have not provided input");
                // Same expectation as the query-string route: without outputtype the request is a
                // 400 naming the output type.
                FrameworkUnitTestAssertion.Assert(output.IndexOf("Either outputtype is not specified or incorrect outputtype is specified", StringComparison.OrdinalIgnoreCase) > -1, TokenValueErrorFile ?? "outputType is missing, and error is incorrect");
            }

            // The value is xml in lower case, while the FlowId routes send XML.
            url = portalBaseURL + "/restapi/portal-url-tests/with/only/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=xml";
            try
            {
                ExecuteGetWebRequestWithNoResponse(url, null);
            }
            catch (WebException ex)
            {
                // Here too a missing FlowInput gives 500 once the output type is present.
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                var respStream = ex.Response.GetResponseStream();
#pragma warning restore
                string output = new StreamReader(respStream).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(output.IndexOf("Input parameter \"FlowInput\" is missing", StringComparison.OrdinalIgnoreCase) > -1, "Input parameter FlowInput is missing is not present in the error");
            }

            // Adding FlowInput completes the request; the body must parse to a single Done node.
            url = portalBaseURL + "/restapi/portal-url-tests/with/only/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=xml&FlowInput=testing";
            string output2 = MakeGetRequestAndGetResponse(url, null);            
            XmlDocument doc2 = new XmlDocument();
            try
            {
                doc2.LoadXml(output2);
                FrameworkUnitTestAssertion.Assert(true, "");
                FrameworkUnitTestAssertion.Assert(doc2.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");
                FrameworkUnitTestAssertion.Assert(doc2.ChildNodes[0].Name == "Done", "xml is not valid and not returning Done output path");

            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }
        }

        /// <summary>
        /// Runs the same three-step sequence against the /restapi/Flow route, which takes a flow id
        /// in the path. Unlike the other two routes, its first request without outputtype is
        /// expected to give 500 with the missing-FlowInput message, not 400 about the output type.
        /// </summary>
        public void TestRunFlowAsGetWithRestApi()
        {
            // The id in the path is used as given and is matched by the server route; the session
            // id follows as a query parameter.
            string url = portalBaseURL + "/restapi/Flow/cbb9ecd1-603b-11e4-843d-902b34b816c8?sessionid=" + currentContext.SessionValue;
            try
            {
                ExecuteGetWebRequestWithNoResponse(url, null);
            }
#pragma warning disable
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                var respStream = ex.Response.GetResponseStream();
#pragma warning restore
                string output = new StreamReader(respStream).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(output.IndexOf("Input parameter \"FlowInput\" is missing", StringComparison.OrdinalIgnoreCase) > -1, "Input parameter FlowInput is missing is not present in the error");
            }

            // The second step only adds outputtype and expects the same missing-input error as the
            // first step.
            url = portalBaseURL + "/restapi/Flow/cbb9ecd1-603b-11e4-843d-902b34b816c8?sessionid=" + currentContext.SessionValue + "&outputtype=xml";
            try
            {
                ExecuteGetWebRequestWithNoResponse(url, null);
            }
#pragma warning disable
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                var respStream = ex.Response.GetResponseStream();
#pragma warning restore
                string output = new StreamReader(respStream).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(output.IndexOf("Input parameter \"FlowInput\" is missing", StringComparison.OrdinalIgnoreCase) > -1, "Input parameter FlowInput is missing is not present in the error");
            }

            // With both parameters present, the flow runs and its XML output is checked like the
            // other routes.
            url = portalBaseURL + "/restapi/Flow/cbb9ecd1-603b-11e4-843d-902b34b816c8?sessionid=" + currentContext.SessionValue + "&outputtype=xml&FlowInput=testing";
            string output2 = MakeGetRequestAndGetResponse(url, null);            
            XmlDocument doc2 = new XmlDocument();
            try
            {
                doc2.LoadXml(output2);
                FrameworkUnitTestAssertion.Assert(true, "");
                FrameworkUnitTestAssertion.Assert(doc2.ChildNodes.Count == 1, "xml is not valid and may returning something else then what is expected.");
                FrameworkUnitTestAssertion.Assert(doc2.ChildNodes[0].Name == "Done", "xml is not valid and not returning Done output path");

            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, "output is not the valid xml, exception:" + ex);
            }
        }

        
        /// <summary>
        /// This test will test different things in post api call
        /// </summary>
        public void TestRunFlowAsPostInvalidDataTypeParameters()
        {
        }

        /// <summary>
        /// This test will run some basic things with get apis
        /// </summary>
        public void TestRunFlowAsGetThatShouldOnlyBeRunAsPost()
        {
        }

        /// <summary>
        /// This test will execute post api with invalid flowid.
        /// </summary>
        public void TestRunFlowAsPostInvalidFlowId()
        {            
        }

        /// <summary>
        /// This test will execute post api with valid user which do not have permissions to execute flow.
        /// </summary>
        public void TestRunFlowAsPostNoPermissions()
        {
            // Each of the three route forms is posted with a freshly created account's
            // credentials. The output type rides in the query string, so the only failure the
            // server can report is the missing permission.
            string url = string.Format("{0}/?FlowId={1}&Action=api&outputType=XML", portalBaseURL, TEST_CATCH_OUTCOME_FLOWID);
            // The helper creates and deletes its own account, so each of the three calls uses a
            // different user.
            AssertPostFlowWithNoPermissions(url);    

            url = portalBaseURL + "/restapi/portal-url-tests/with/only/input/no/output?outputtype=xml";
            AssertPostFlowWithNoPermissions(url);

            url = portalBaseURL + "/restapi/Flow/c678a616-586e-11e4-82c0-14feb59fb140?outputtype=xml";
            AssertPostFlowWithNoPermissions(url);  
        }

        /// <summary>
        /// Creates a throwaway account, posts its email and password as form fields to the given
        /// URL, and expects a 500 whose body mentions the missing 'Can Use' permission.
        /// </summary>
        private void AssertPostFlowWithNoPermissions(string url)
        {
            Account account = GetNewAccount();
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("userid", account.EmailAddress);
                // This password literal must match the one GetNewAccount passes to AddNewAccount,
                // or the request would fail on login instead of on permission.
                dict.Add("password", "decisions");

#pragma warning disable
                // The inner try catches only WebException; other exceptions pass through the
                // finally and out of the method.
                try
                {
                    ExecutePostWebRequestWithNoResponse(url, dict);
                }
                catch (WebException ex)
                {
                    FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                    var respStream = ex.Response.GetResponseStream();
#pragma warning restore
                    string res = new StreamReader(respStream).ReadToEnd();
                    FrameworkUnitTestAssertion.Assert(res.IndexOf("Must have 'Can Use' permission", StringComparison.OrdinalIgnoreCase) > -1, "Invalid User able to execute flow without permission");
                }
            }
            finally
            {
                // Runs whether or not the request or the assertions throw, so an account is never
                // left behind by a failed check. The deletion uses a SystemUserContext, not the
                // test session.
                AccountService.Instance.Delete(new SystemUserContext(), account.AccountID);
            }

        }

        /// <summary>
        /// Builds a new account with a random GUID id and an email address derived from that id, so
        /// repeated calls never collide on email. CanUsePortal is set so the account can sign in to
        /// the portal, while it holds no permission on the test flows.
        /// </summary>
        private Account GetNewAccount()
        {
            Account account = new Account();
            account.AccountID = Guid.NewGuid().ToString();
            account.EmailAddress = account.AccountID + "@portal-tests.example";
            account.EntityFolderID = "ACCOUNTS FOLDER";
            account.CanUsePortal = true;
            account.AuthenticationType = UserAuthenticationType.DecisionsNative;

            // The account is saved under a system context with the same password literal the
            // permission tests send.
            AccountService.Instance.AddNewAccount(new SystemUserContext(), account, null, "decisions");
            return account;
        }
        
        /// <summary>
        /// This test will execute get api with valid user which do not have permissions to execute flow.
        /// </summary>
        public void TestRunFlowAsGetNoPermissions()
        {
            // One account is shared by all three GET requests and deleted in the finally block,
            // even when an assertion fails partway.
            Account account = GetNewAccount();
            try
            {
                // The array overload of String.Format is used for the four arguments. The
                // credentials go in the query string, so the email must need no URL escaping,
                // which holds for the GUID-based address.
                string url = String.Format("{0}/?FlowId={1}&Action=api&userid={2}&password={3}&outputType=XML", new object[]{portalBaseURL, TEST_CATCH_OUTCOME_FLOWID, account.EmailAddress, "decisions"});
                AssertGetFlowWithNoPermissions(url);            

                // This URL carries the test session id together with the new user's credentials,
                // and the test still expects the permission error for the new user.
                url = portalBaseURL + "/restapi/portal-url-tests/with/only/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=xml&userid=" + account.EmailAddress + "&password=decisions";
                AssertGetFlowWithNoPermissions(url);

                url = portalBaseURL + "/restapi/Flow/c678a616-586e-11e4-82c0-14feb59fb140?sessionid=" + currentContext.SessionValue + "&outputtype=xml&userid=" + account.EmailAddress + "&password=decisions";
                AssertGetFlowWithNoPermissions(url);
                
            }
            finally
            {
                AccountService.Instance.Delete(new SystemUserContext(), account.AccountID);
            }
        }

        /// <summary>
        /// Issues the GET and, when it fails, expects a 500 whose body names the missing 'Can Use'
        /// permission.
        /// </summary>
        private void AssertGetFlowWithNoPermissions(string url)
        {            
            try
            {
                ExecuteGetWebRequestWithNoResponse(url, null);
            }
#pragma warning disable
            catch (WebException ex)
            {                
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                var respStream = ex.Response.GetResponseStream();
#pragma warning restore
                string res = new StreamReader(respStream).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(res.IndexOf("Must have 'Can Use' permission", StringComparison.OrdinalIgnoreCase) > -1, "Invalid User able to execute flow without permission");
            }
        }

        
        /// <summary>
        /// This test will test flow post api with flow error on different outcomes of start step
        /// </summary>
        public void TestRunFlowAsPostWithFlowErrors()
        {            
        }

        /// <summary>
        /// This test will call get api with invalid action parameter, and the test should test if proper response returned.        
        /// </summary>
        public void TestRunFlowWithInvalidAction()
        {
            // TESTING is not a known action, and the helper here is expected to return the body
            // normally; the error text must appear in that body.
            string flowurl = string.Format("{0}/?FlowId={1}&Action=TESTING&sessionId={2}", portalBaseURL, WITH_ONLY_INPUT_NO_OUTPUT_FLOWID, currentContext.SessionValue);
            string s = MakeGetRequestAndGetResponse(flowurl, null);
            // The comparison below ignores case, so this upper-case literal also matches the
            // message in any other casing.
            string message = "\"TESTING\" IS NOT A VALID ACTION FOR THE FLOW";
            FrameworkUnitTestAssertion.Assert(s.IndexOf(message, StringComparison.OrdinalIgnoreCase) > -1, "Fail : Error message should be rendered");
            
            // The same invalid action is tried on the named service route, passed as an extra
            // query parameter.
            flowurl = portalBaseURL + "/restapi/portal-url-tests/with/only/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=xml&Action=TESTING";
            s = MakeGetRequestAndGetResponse(flowurl, null);
            FrameworkUnitTestAssertion.Assert(s.IndexOf(message, StringComparison.OrdinalIgnoreCase) > -1, "Fail : Error message should be rendered");

            // And once more on the /restapi/Flow route, with the same expected message.
            flowurl = portalBaseURL + "/restapi/Flow/cbb9ecd1-603b-11e4-843d-902b34b816c8?sessionid=" + currentContext.SessionValue + "&outputtype=xml&Action=TESTING";

            s = MakeGetRequestAndGetResponse(flowurl, null);
            FrameworkUnitTestAssertion.Assert(s.IndexOf(message, StringComparison.OrdinalIgnoreCase) > -1, "Fail : Error message should be rendered");
        }

        /// <summary>
        /// This test will run flow as get with flow error in outcome path, (Incorrect Flow)
        /// </summary>
        public void TestRunFlowAsGetWithFlowErrors()
        {
            // Calling FlowURL name should show error.
            string flowurl = string.Format("{0}/H/?FlowId={1}&sessionId={2}", portalBaseURL, INCORRECT_FLOW, currentContext.SessionValue);
            // The same flow is opened under the H, M and T path prefixes, and each must show the
            // same start-step error.
            AssertFlowError(flowurl);
            flowurl = string.Format("{0}/M/?FlowId={1}&sessionId={2}", portalBaseURL, INCORRECT_FLOW, currentContext.SessionValue);
            AssertFlowError(flowurl);
            flowurl = string.Format("{0}/T/?FlowId={1}&sessionId={2}", portalBaseURL, INCORRECT_FLOW, currentContext.SessionValue);
            AssertFlowError(flowurl);
        }

        /// <summary>
        /// Fetches the page and checks, ignoring case, that it names the start step, the flow and
        /// the unhandled done outcome.
        /// </summary>
        private void AssertFlowError(string flowURL)
        {
            string s = MakeGetRequestAndGetResponse(flowURL, null);
            // string.Format is given no arguments, so the literal is used unchanged; the square
            // brackets are plain text and not format placeholders.
            string expMessage = string.Format("Error running step [StartStep] in flow [Incorrect Flow]: No result path defined for outcome [done] in [Start Step]");
            FrameworkUnitTestAssertion.Assert(s.IndexOf(expMessage, StringComparison.OrdinalIgnoreCase) > -1, "Fail : Error message should be rendered");
        }

        /// <summary>
        /// This test will run flow url explicitly with action "viewapi"
        /// </summary>
        public void TestViewFlowApiById()
        {            
            // The action value viewapi is lower case here, while the run tests use Action=api.
            string flowurl = string.Format("{0}/H/?FlowId={1}&action=viewapi&sessionId={2}", portalBaseURL, TEST_CATCH_OUTCOME_FLOWID, currentContext.SessionValue);
            string output = MakeGetRequestAndGetResponse(flowurl, null);
            // The match is a prefix of the class attribute, so any class value that begins with
            // dp-integration satisfies it.
            FrameworkUnitTestAssertion.Assert(output.IndexOf(String.Format("class=\"dp-integration"), StringComparison.OrdinalIgnoreCase) > -1, "Fail : View integration wrapper should be rendered");            
        }

        /// <summary>
        /// This test will run the flow url explicitly with action "viewapi", with flowpath.
        /// Note Encoder using url encoding function with "+" character, all encoders should encode them using %2b
        /// </summary>
        public void TestViewFlowApiByPath()
        {            
            // The path is form-encoded: + stands for a space and %2f for a slash, so the server
            // sees "Unit Tests/Flow Testing/Test Catch Outcomes".
            string flowPath = "Unit+Tests%2fFlow+Testing%2fTest+Catch+Outcomes";
            // Unlike the id-based test, the query follows /H directly with no slash.
            string flowurl = string.Format("{0}/H?FlowPath={1}&action=viewapi&sessionId={2}", portalBaseURL, flowPath, currentContext.SessionValue);
            string output = MakeGetRequestAndGetResponse(flowurl, null);
            FrameworkUnitTestAssertion.Assert(output.IndexOf(String.Format("class=\"dp-integration"), StringComparison.OrdinalIgnoreCase) > -1, "Fail : View integration wrapper should be rendered");            
        }

        /// <summary>
        /// Test the functioning of Flow run URL using alias, 
        /// should handle explicit extensions (i.e. "/H") as well as automatically 
        /// finding rendered version.
        /// </summary>
        public void TestRunFlowByAlias()
        {
            string aliasURLPath = "Test%2bBy%2bAlias";			// '%2 is 2 encoded which matches the flow. This is what we should be using during the test.
            string flowurl = string.Format("{0}/H?FlowAlias={1}&sessionId={2}", portalBaseURL, aliasURLPath, currentContext.SessionValue);
            // The raw WebResponse is used so the body can be read directly.
            WebResponse response = MakeGETWebRequest(flowurl, null);
            StreamReader responseStream = new StreamReader(response.GetResponseStream());
            string responseText = responseStream.ReadToEnd();

            // The token key is the request URL without its sessionId plus a suffix: for the H
            // request it is the base URL followed by
            // "/H?FlowAlias=Test%2bBy%2bAlias_REWRITE_PATH". It has to match, character for
            // character, the key under which the stored value is looked up.
            string rewritePathToken =  string.Format("{0}_REWRITE_PATH", string.Format("{0}/H?FlowAlias={1}", portalBaseURL, aliasURLPath));
            string failMessage = "'{0}', should contain ForceHTML param ";

            // The H prefix must lead to a stored value containing ForceHTML; the M and T requests
            // below expect ForceMobile and ForceTablet.
            AssertFlowByAlias(responseText, rewritePathToken, "ForceHTML", failMessage);

            flowurl = string.Format("{0}/M?FlowAlias={1}&sessionId={2}", portalBaseURL, aliasURLPath, currentContext.SessionValue);
            response = MakeGETWebRequest(flowurl, null);
            responseStream = new StreamReader(response.GetResponseStream());
            responseText = responseStream.ReadToEnd();

            rewritePathToken = string.Format("{0}_REWRITE_PATH", string.Format("{0}/M?FlowAlias={1}", portalBaseURL, aliasURLPath));
            failMessage = "'{0}', should contain ForceMobile param ";
            
            AssertFlowByAlias(responseText, rewritePathToken, "ForceMobile", failMessage);

            flowurl = string.Format("{0}/T?FlowAlias={1}&sessionId={2}", portalBaseURL, aliasURLPath, currentContext.SessionValue);
            response = MakeGETWebRequest(flowurl, null);
            responseStream = new StreamReader(response.GetResponseStream());
            responseText = responseStream.ReadToEnd();

            rewritePathToken = string.Format("{0}_REWRITE_PATH", string.Format("{0}/T?FlowAlias={1}", portalBaseURL, aliasURLPath));
            failMessage = "'{0}', should contain ForceTablet param ";

            AssertFlowByAlias(responseText, rewritePathToken, "ForceTablet", failMessage);
        }

        /// <summary>
        /// First checks that the page holds a formSurface_ div, which shows a flow form was
        /// rendered. It then reads the stored token for this test context and requires it to
        /// contain the expected Force parameter. failMessage holds a {0} slot that is filled with
        /// the stored value.
        /// </summary>
        private void AssertFlowByAlias(string responseStream, string token, string forceParam, string failMessage)
        {
            // The C# literal yields the pattern div id=\"formSurface_ and the escaped quote
            // matches a plain double quote, so the pattern finds the literal text div
            // id="formSurface_ anywhere in the page.
            Regex reg = new Regex("div id=\\\"formSurface_");
            Match m = reg.Match(responseStream);
            // Groups[0] is the whole match; when nothing matched it yields an empty string, which
            // makes the next assertion fail.
            var val = m.Groups[0].ToString();

            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(val), "Fail : Respected flowID page should rendered.");

            string context = UnitTestController.GetTokenValue(testContextID, token);

            FrameworkUnitTestAssertion.Assert(context.Contains(forceParam), string.Format(failMessage, context));
        }
       
        /// <summary>
        /// This test will verify based on browser type flow invocation.
        /// </summary>
        public void TestSecurityOptionForHtml()
        {
            // The authentication id of the current session is URL-encoded because it is placed in
            // a query string; the encoded form is also what the assertion receives.
            string authentiactionID = AccountService.Instance.GetAuthenticationId(currentContext);
            authentiactionID = HttpUtility.UrlEncode(authentiactionID);
            // HTML matches the /H prefix used in all three URLs below.
            string expectedPortalType = "HTML";

            string flowurl3 = string.Format("{0}/H?FlowId={1}&sessionId={2}", portalBaseURL, TEST_CATCH_OUTCOME_FLOWID, currentContext.SessionValue);
            // The three calls cover no credentials beyond the session, explicit user id and
            // password, and an authentication id; the fourth argument labels which method is being
            // checked.
            AssertSecurityAssertion(flowurl3, TEST_CATCH_OUTCOME_FLOWID, expectedPortalType, "Login", null);

            flowurl3 = string.Format("{0}/H?FlowId={1}&userID=admin@portal-tests.example&password=admin&sessionId={2}", portalBaseURL, TEST_CATCH_OUTCOME_FLOWID, currentContext.SessionValue);
            AssertSecurityAssertion(flowurl3, TEST_CATCH_OUTCOME_FLOWID, expectedPortalType, "UserId/Password", null);

            flowurl3 = string.Format("{0}/H?FlowId={1}&authId={2}&sessionId={3}", portalBaseURL, TEST_CATCH_OUTCOME_FLOWID, authentiactionID, currentContext.SessionValue);
            AssertSecurityAssertion(flowurl3, TEST_CATCH_OUTCOME_FLOWID, expectedPortalType, "authId", authentiactionID);
        }       
    }
}
