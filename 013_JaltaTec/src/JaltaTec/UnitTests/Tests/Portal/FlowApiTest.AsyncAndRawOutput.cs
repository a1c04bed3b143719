/*
 * Runs portal flow API tests over HTTP. Each test builds request URLs from baseurl and the session
 * value held in currentContext, sends GET or POST requests through PortalURLTests and Helpers, and
 * asserts on the reply parsed as XML, as JSON or as raw text. Most tests repeat one check against
 * three URL shapes: the query form with FlowId and Action=api, a named route under
 * restapi/api-unit-test, and restapi/Flow followed by the flow id. The outputtype value, given in
 * the query string or in the JSON body, selects the reply's encoding, and each test parses the
 * reply to match. The error tests and the RawJson POST test hand their shared request-and-check
 * steps to the private helpers CheckforInternalServerError and
 * AssertFlowApiWithJsonOutputTypeByPost.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Xml;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Xml;

namespace JaltaTec.UnitTests.Tests.Portal
{
    // Class used to Test Flow API end points. 
    public partial class FlowApiTest : IUnitTest
    {
        #region Public Methods

        /// <summary>
        /// Wrote this test to verify that isAsynch option is working when used on a flow running inside an OOB web.
        /// This method was wrote in relation to this bug: FPC-1453.
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.Portal, TestFlag.Jenkins, TestFlag.Api, TestFlag.DR_764, TestFlag.DR_804, TestFlag.DR_FLOW })]
        public void AsyncFlowViaRest()
        {
            // The query string is appended straight to baseurl here, while later lines append
            // "restapi/..." to it, so baseurl must end with a slash for both shapes to form valid
            // URLs. MyChar=A travels as a flow input in the query string.
            string url = String.Format("{0}?sessionid={1}&FlowId=59503281-3a99-11e5-bf07-902b34bb47a3&Action=api&outputtype=XML&MyChar=A", baseurl, currentContext.SessionValue);
            string servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            XmlDocument responseXML = Helpers.ValidateXMLData(servresponse, "flowTrackingId");
            // The XPath "flowTrackingId" is resolved from the document node, so SelectSingleNode
            // finds it only when flowTrackingId is the root element of the reply. The test expects
            // a tracking id to be returned for this flow.
            string flowTrackinId = responseXML.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(flowTrackinId, "GET XML response does not contain value of FlowTrackingid");

            // The same check goes through the named route, whose path takes the place of FlowId
            // and Action. outputtype=XML is still given because the reply is parsed as XML, and
            // the JSON calls below leave it out.
            url = baseurl + "restapi/api-unit-test/async/test/flow?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            responseXML = Helpers.ValidateXMLData(servresponse, "flowTrackingId");
            flowTrackinId = responseXML.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(flowTrackinId, "GET XML response does not contain value of FlowTrackingid");

            // In the third shape the flow id is a path segment after restapi/Flow. It is the same
            // id the FlowId query above names.
            url = baseurl + "restapi/Flow/59503281-3a99-11e5-bf07-902b34bb47a3" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            responseXML = Helpers.ValidateXMLData(servresponse, "flowTrackingId");
            flowTrackinId = responseXML.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(flowTrackinId, "GET XML response does not contain value of FlowTrackingid");

            // The JSON half repeats the three shapes. Here outputtype is written as Json, and the
            // POST lines below write it as JSON, so the test relies on either casing being
            // accepted.
            url = String.Format("{0}?sessionid={1}&FlowId=59503281-3a99-11e5-bf07-902b34bb47a3&Action=api&outputtype=Json&MyChar=A", baseurl, currentContext.SessionValue);
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            JToken jsonResponse = Helpers.ValidateJSONData(servresponse);
            // Indexing the JToken by "flowTrackingId" reads a top-level property, so the id must
            // sit at the root of the JSON object. The JValue cast exposes the raw value, which is
            // turned into text for the null check.
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jsonResponse["flowTrackingId"]).Value.ToString(), "GET Json response does not contain value of FlowTrackingId");

            // No outputtype is given on this route or on the next one, yet the reply is parsed as
            // JSON. These checks therefore rely on JSON being returned when the parameter is
            // absent.
            url = baseurl + "restapi/api-unit-test/async/test/flow?sessionid=" + currentContext.SessionValue;
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            jsonResponse = Helpers.ValidateJSONData(servresponse);
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jsonResponse["flowTrackingId"]).Value.ToString(), "GET Json response does not contain value of FlowTrackingId");

            url = baseurl + "restapi/Flow/59503281-3a99-11e5-bf07-902b34bb47a3" + "?sessionid=" + currentContext.SessionValue;
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            jsonResponse = Helpers.ValidateJSONData(servresponse);
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jsonResponse["flowTrackingId"]).Value.ToString(), "GET Json response does not contain value of FlowTrackingId");

            // The POST half covers the same six combinations. The reply format is still chosen by
            // outputtype in the URL.
            string postUrl = String.Format("{0}?sessionid={1}&FlowId=59503281-3a99-11e5-bf07-902b34bb47a3&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            // A null body is posted, so MyChar, which the GET calls pass in the query string, is
            // not supplied here. The "xml" argument is the helper's format choice and matches
            // outputtype=XML.
            string postResponse = Helpers.PostXMLOrJsonString(postUrl, null, "xml");
            responseXML = Helpers.ValidateXMLData(postResponse, "flowTrackingId");
            flowTrackinId = responseXML.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(flowTrackinId, "POST XML response does not contain value of FlowTrackingId");

            postUrl = baseurl + "restapi/api-unit-test/async/test/flow?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            postResponse = Helpers.PostXMLOrJsonString(postUrl, null, "xml");
            responseXML = Helpers.ValidateXMLData(postResponse, "flowTrackingId");
            flowTrackinId = responseXML.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(flowTrackinId, "POST XML response does not contain value of FlowTrackingId");

            postUrl = baseurl + "restapi/Flow/59503281-3a99-11e5-bf07-902b34bb47a3" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            postResponse = Helpers.PostXMLOrJsonString(postUrl, null, "xml");
            responseXML = Helpers.ValidateXMLData(postResponse, "flowTrackingId");
            flowTrackinId = responseXML.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(flowTrackinId, "POST XML response does not contain value of FlowTrackingId");

            // This URL uses outputtype=JSON in upper case and pairs it with "json" as the helper's
            // format argument.
            postUrl = String.Format("{0}?sessionid={1}&FlowId=59503281-3a99-11e5-bf07-902b34bb47a3&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
            postResponse = Helpers.PostXMLOrJsonString(postUrl, null, "json");
            jsonResponse = Helpers.ValidateJSONData(postResponse);
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jsonResponse["flowTrackingId"]).Value.ToString(), "Post Json response does not contain value of flowTrackingId");

            // As in the GET form of this route, outputtype is left out and the reply is read as
            // JSON.
            postUrl = baseurl + "restapi/api-unit-test/async/test/flow?sessionid=" + currentContext.SessionValue;
            postResponse = Helpers.PostXMLOrJsonString(postUrl, null, "json");
            jsonResponse = Helpers.ValidateJSONData(postResponse);
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jsonResponse["flowTrackingId"]).Value.ToString(), "Post Json response does not contain value of flowTrackingId");

            postUrl = baseurl + "restapi/Flow/59503281-3a99-11e5-bf07-902b34bb47a3" + "?sessionid=" + currentContext.SessionValue;
            postResponse = Helpers.PostXMLOrJsonString(postUrl, null, "json");
            jsonResponse = Helpers.ValidateJSONData(postResponse);
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jsonResponse["flowTrackingId"]).Value.ToString(), "Post Json response does not contain value of flowTrackingId");
        }

        /// <summary>
        /// Wrote this test to verify that optional inputs passed as query parameters are honored when called via rest api.
        /// This method was wrote in relation to this bug: FPC-1453.
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.Portal, TestFlag.Jenkins, TestFlag.Api, TestFlag.DR_764, TestFlag.DR_804, TestFlag.DR_FLOW })]
        public void OptionalInputsViaRest()
        {


            // The first call of each pair gives only FirstName and the second adds LastName. Each
            // call checks that the value it sent comes back in the matching output.
            string url = String.Format("{0}?sessionid={1}&FlowId=4ddf4f13-427d-11e5-80a8-88532e0aaabd&Action=api&outputtype=XML&FirstName=A", baseurl, currentContext.SessionValue);
            string servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            XmlDocument responseXML = Helpers.ValidateXMLData(servresponse, "Done");
            // "Done/FirstNameOutput" is resolved from the document node, so the reply's root
            // element must be Done, with FirstNameOutput as a direct child. A reply with any other
            // root makes SelectSingleNode return null.
            string firstName = responseXML.SelectSingleNode("Done/FirstNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            // This is an exact, case-sensitive match against the "A" sent in the query. The format
            // arguments put the received value into the failure message.
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            url = String.Format("{0}?sessionid={1}&FlowId=4ddf4f13-427d-11e5-80a8-88532e0aaabd&Action=api&outputtype=XML&FirstName=A&LastName=B", baseurl, currentContext.SessionValue);
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            responseXML = Helpers.ValidateXMLData(servresponse, "Done");
            // FirstName stays in this URL alongside the added LastName=B, but only LastNameOutput
            // is checked. FirstNameOutput was already covered by the previous call.
            string lastName = responseXML.SelectSingleNode("Done/LastNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(lastName, "LastNameOutput not received");
            FrameworkUnitTestAssertion.Assert(lastName == "B", "Incorrect value received for Last Name. Expected: 'B', Received: '{0}'", lastName);

            // The named route takes the inputs as plain query parameters after sessionid and
            // outputtype.
            url = baseurl + "restapi/api-unit-test/optional/inputs/flow?sessionid=" + currentContext.SessionValue + "&outputtype=XML&FirstName=A";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            responseXML = Helpers.ValidateXMLData(servresponse, "Done");
            firstName = responseXML.SelectSingleNode("Done/FirstNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            url = baseurl + "restapi/api-unit-test/optional/inputs/flow?sessionid=" + currentContext.SessionValue + "&outputtype=XML&FirstName=A&LastName=B";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            responseXML = Helpers.ValidateXMLData(servresponse, "Done");
            lastName = responseXML.SelectSingleNode("Done/LastNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(lastName, "LastNameOutput not received");
            FrameworkUnitTestAssertion.Assert(lastName == "B", "Incorrect value received for Last Name. Expected: 'B', Received: '{0}'", lastName);

            // Inputs on the restapi/Flow shape are appended after the flow id path in the same
            // way.
            url = baseurl + "restapi/Flow/4ddf4f13-427d-11e5-80a8-88532e0aaabd" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML&FirstName=A";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            responseXML = Helpers.ValidateXMLData(servresponse, "Done");
            firstName = responseXML.SelectSingleNode("Done/FirstNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            url = baseurl + "restapi/Flow/4ddf4f13-427d-11e5-80a8-88532e0aaabd" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML&FirstName=A&LastName=B";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            responseXML = Helpers.ValidateXMLData(servresponse, "Done");
            lastName = responseXML.SelectSingleNode("Done/LastNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(lastName, "LastNameOutput not received");
            FrameworkUnitTestAssertion.Assert(lastName == "B", "Incorrect value received for Last Name. Expected: 'B', Received: '{0}'", lastName);

            // The POST URLs carry only the session, flow and outputtype. The input travels in the
            // body below.
            string postUrl = String.Format("{0}?sessionid={1}&FlowId=4ddf4f13-427d-11e5-80a8-88532e0aaabd&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            string postUrlData = "<Parameters><FirstName>A</FirstName></Parameters>"; // post url does not honor optional inputs passed as query string params, so only honor form data
            // The same XML body is reused for all three POST shapes, and the "xml" argument
            // matches its format.
            string postResponse = Helpers.PostXMLOrJsonString(postUrl, postUrlData, "xml");
            responseXML = Helpers.ValidateXMLData(postResponse, "Done");
            firstName = responseXML.SelectSingleNode("Done/FirstNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            // postUrlData still holds the XML Parameters body, so each shape receives identical
            // input.
            postUrl = baseurl + "restapi/api-unit-test/optional/inputs/flow?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            postResponse = Helpers.PostXMLOrJsonString(postUrl, postUrlData, "xml");
            responseXML = Helpers.ValidateXMLData(postResponse, "Done");
            firstName = responseXML.SelectSingleNode("Done/FirstNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            postUrl = baseurl + "restapi/Flow/4ddf4f13-427d-11e5-80a8-88532e0aaabd" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            postResponse = Helpers.PostXMLOrJsonString(postUrl, postUrlData, "xml");
            responseXML = Helpers.ValidateXMLData(postResponse, "Done");
            firstName = responseXML.SelectSingleNode("Done/FirstNameOutput").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            // For JSON the body becomes a flat object whose property names are the input names.
            // The XML form wraps the same input in a Parameters element.
            postUrl = String.Format("{0}?sessionid={1}&FlowId=4ddf4f13-427d-11e5-80a8-88532e0aaabd&Action=api&outputtype=Json", baseurl, currentContext.SessionValue);
            postUrlData = "{\"FirstName\": \"A\"}"; // post does not honor optional inputs passed as query string params, so only honor form data
            postResponse = Helpers.PostXMLOrJsonString(postUrl, postUrlData, "json");
            JToken jsonResponse = Helpers.ValidateJSONData(postResponse);
            // Newtonsoft's indexers walk from the root, so the reply must hold a Done object with
            // a FirstNameOutput property. Value<string>() then converts that token to text.
            firstName = jsonResponse["Done"]["FirstNameOutput"].Value<string>();
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            // postUrlData still holds the JSON body set above, so this call and the next one post
            // JSON as well.
            postUrl = baseurl + "restapi/api-unit-test/optional/inputs/flow?sessionid=" + currentContext.SessionValue;
            postResponse = Helpers.PostXMLOrJsonString(postUrl, postUrlData, "json");
            jsonResponse = Helpers.ValidateJSONData(postResponse);
            firstName = jsonResponse["Done"]["FirstNameOutput"].Value<string>();
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

            postUrl = baseurl + "restapi/Flow/4ddf4f13-427d-11e5-80a8-88532e0aaabd" + "?sessionid=" + currentContext.SessionValue;
            postResponse = Helpers.PostXMLOrJsonString(postUrl, postUrlData, "json");
            jsonResponse = Helpers.ValidateJSONData(postResponse);
            firstName = jsonResponse["Done"]["FirstNameOutput"].Value<string>();
            FrameworkUnitTestAssertion.AssertNotNull(firstName, "First Name not received");
            FrameworkUnitTestAssertion.Assert(firstName == "A", "Incorrect value received for First Name. Expected: 'A', Received: '{0}'", firstName);

        }


        [DecisionsTest(Flags = new[] { TestFlag.Portal, TestFlag.Jenkins, TestFlag.Api, TestFlag.DR_764, TestFlag.DR_804, TestFlag.DR_FLOW })]
        public void OutputOfBranchingFlowsViaREST()
        {
            string url = String.Format("{0}?sessionid={1}&FlowId=00a9a95b-4d97-11e5-a200-88532e0aaabd&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
            string servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            JToken jsonResponse = Helpers.ValidateJSONData(servresponse);
            // The outer key selects the Done object at the root, and the inner key selects the
            // property of the same name inside it.
            string StepOutput = jsonResponse["Done"]["Done"].Value<string>();
            // The empty check comes first, so a missing value fails with its own message before
            // the exact comparison runs.
            FrameworkUnitTestAssertion.Assert(!String.IsNullOrEmpty(StepOutput), "No response received from API");
            FrameworkUnitTestAssertion.Assert(StepOutput == "I am done", "Expected: I am done Received: {0}", StepOutput);

            url = baseurl + "restapi/api-unit-test/branching/via/api" + "?sessionid=" + currentContext.SessionValue;
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            jsonResponse = Helpers.ValidateJSONData(servresponse);
            StepOutput = jsonResponse["Done"]["Done"].Value<string>();
            FrameworkUnitTestAssertion.Assert(!String.IsNullOrEmpty(StepOutput), "No response received from API");
            FrameworkUnitTestAssertion.Assert(StepOutput == "I am done", "Expected: I am done Received: {0}", StepOutput);

            url = baseurl + "restapi/Flow/00a9a95b-4d97-11e5-a200-88532e0aaabd" + "?sessionid=" + currentContext.SessionValue;
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            jsonResponse = Helpers.ValidateJSONData(servresponse);
            StepOutput = jsonResponse["Done"]["Done"].Value<string>();
            FrameworkUnitTestAssertion.Assert(!String.IsNullOrEmpty(StepOutput), "No response received from API");
            FrameworkUnitTestAssertion.Assert(StepOutput == "I am done", "Expected: I am done Received: {0}", StepOutput);
        }

        /// <summary>
        /// Wrote this method to verify that rest Api is responsible to return error when flow throws an unhandled exception.
        /// This method was wrote in relation to this bug: BA-170
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.E2EPortal, TestFlag.Api, TestFlag.Jenkins, TestFlag.GroundControl, TestFlag.ExpectError, TestFlag.DR_764, TestFlag.DR_804 }, ExpectedExceptionOccurs = true, ExpectedExceptionString = "Request failed with status code 500", ExpectedExceptionIsSubstring = true)]
        public void FlowAPIWithExceptionJson()
        {
            // Every URL shape goes through CheckforInternalServerError, which fails unless the
            // server answers with status 500 and the expected text in the body.
            string url = String.Format("{0}?sessionid={1}&FlowId=98f0e4bb-8c4d-11e5-85ca-88532e0aaabd&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
            CheckforInternalServerError(url);

            // The named route and the restapi/Flow shape carry no outputtype in this JSON variant.
            url = baseurl + "restapi/api-unit-test/throw/exception/flow" + "?sessionid=" + currentContext.SessionValue;
            CheckforInternalServerError(url);

            url = baseurl + "restapi/Flow/98f0e4bb-8c4d-11e5-85ca-88532e0aaabd" + "?sessionid=" + currentContext.SessionValue;
            CheckforInternalServerError(url);
        }

        /// <summary>
        /// Wrote this method to verify that rest Api is responsible to return error when flow throws an unhandled exception.
        /// This method was wrote in relation to this bug: BA-170
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.E2EPortal, TestFlag.Api, TestFlag.Jenkins, TestFlag.GroundControl, TestFlag.ExpectError, TestFlag.DR_764, TestFlag.DR_804 }, ExpectedExceptionOccurs = true, ExpectedExceptionString = "Request failed with status code 500", ExpectedExceptionIsSubstring = true)]
        public void FlowAPIWithExceptionXML()
        {
            // In the XML variant every shape carries outputtype=XML. The helper's substring check
            // works whatever format the error body uses.
            string url = String.Format("{0}?sessionid={1}&FlowId=98f0e4bb-8c4d-11e5-85ca-88532e0aaabd&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            CheckforInternalServerError(url);

            url = baseurl + "restapi/api-unit-test/throw/exception/flow" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            CheckforInternalServerError(url);

            url = baseurl + "restapi/Flow/98f0e4bb-8c4d-11e5-85ca-88532e0aaabd" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            CheckforInternalServerError(url);
        }

        /// <summary>
        /// Test on Flow api.
        /// </summary>
        private void CheckforInternalServerError(string url)
        {
            // The GET is expected to throw, so the real checks live in the catch block.
            try
            {
                WebResponse webResponse = PortalURLTests.MakeGETWebRequest(url);
                // Reaching this line means the request returned without an error status, which the
                // test treats as a failure.
                FrameworkUnitTestAssertion.AssertAlways("Request should have thrown an exception");
            }
            catch (WebException e)
            {
                // WebRequest throws WebException for HTTP error statuses and keeps the server's
                // reply in e.Response. The cast to HttpWebResponse gives access to StatusCode.
                HttpWebResponse errorResponse = e.Response as HttpWebResponse;
                // Only 500 passes. Any other error status, such as 404 for a wrong route, fails
                // with the received code in the message.
                FrameworkUnitTestAssertion.Assert(errorResponse.StatusCode == HttpStatusCode.InternalServerError, "Expected Internal Server Error, Received: {0}", errorResponse.StatusCode);
                // The error body is read to the end as text so the flow's exception message can be
                // searched.
                StreamReader sr = new StreamReader(errorResponse.GetResponseStream());
                string result = sr.ReadToEnd();
                // Contains is a case-sensitive substring test. The body may wrap the message in
                // any framing, as long as "This is a BRE Exception" appears exactly as written.
                FrameworkUnitTestAssertion.Assert(result.Contains("This is a BRE Exception"), "Expected: [BusinessRule] This is a BRE Exception. Received: {0}", result);
            }
        }

        /// <summary>
        /// All three URL shapes must return XML that passes ValidateXMLData with the name
        /// MyEndStep, written without spaces. No node values are read.
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.Portal, TestFlag.Jenkins, TestFlag.DR_764, TestFlag.DR_804, TestFlag.DR_FLOW})]
        public void EndStepWithSpaces()
        {
            string url = String.Format("{0}?sessionid={1}&FlowId=79a51420-ad55-11e5-b07e-e28363c435e5&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            string servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            Helpers.ValidateXMLData(servresponse, "MyEndStep");

            // The named route's path, "space/in/end/step/name", differs from the other tests, but
            // the check is the same.
            url = baseurl + "restapi/api-unit-test/space/in/end/step/name" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            Helpers.ValidateXMLData(servresponse, "MyEndStep");

            url = baseurl + "restapi/Flow/79a51420-ad55-11e5-b07e-e28363c435e5" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            Helpers.ValidateXMLData(servresponse, "MyEndStep");

        }


        /// <summary>
        /// Wrote this method to verify that Flow Api supports the "Raw" output type 
        /// Related Jira Item For the change. BA-402.
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.E2EPortal, TestFlag.Api, TestFlag.Jenkins }, ExpectedExceptionOccurs = false, ExpectedExceptionString = "", ExpectedExceptionIsSubstring = false)]
        public void FlowAPIWithRawOutputType()
        {
            // Flow with All Inputs passed via Get Method

            string url = String.Format("{0}?sessionid={1}&FlowId=a4e27826-3956-11e6-9bf4-f4f26d081be3&Action=api&outputtype=Raw", baseurl, currentContext.SessionValue);
            // With outputtype=Raw the body is taken as the whole answer and compared directly as a
            // string, with no XML or JSON parsing.
            string servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            // This is exact equality, so any wrapping quotes, markup or trailing newline around
            // "YES !!" would fail the test.
            FrameworkUnitTestAssertion.Assert(servresponse == "YES !!", "Expected output 'YES !!'. Received: {0}", servresponse);

            // The named route and the restapi/Flow shape below must produce the same unwrapped
            // body.
            url = baseurl + "restapi/api-unit-test/raw/output/flow" + "?sessionid=" + currentContext.SessionValue + "&outputtype=Raw";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            FrameworkUnitTestAssertion.Assert(servresponse == "YES !!", "Expected output 'YES !!'. Received: {0}", servresponse);

            url = baseurl + "restapi/Flow/a4e27826-3956-11e6-9bf4-f4f26d081be3" + "?sessionid=" + currentContext.SessionValue + "&outputtype=Raw";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            FrameworkUnitTestAssertion.Assert(servresponse == "YES !!", "Expected output 'YES !!'. Received: {0}", servresponse);
        }

        /// <summary>
        /// Wrote this method to verify that Flow Api supports the "RawJson" output type when passed input in query string.
        /// Related Jira Item For the change. BA-1311.
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.Portal, TestFlag.Jenkins }, ExpectedExceptionOccurs = false, ExpectedExceptionString = "", ExpectedExceptionIsSubstring = false)]
        public void FlowAPIWithRawJsonOutputTypeByGet()
        {
            // Flow with "RawJson" Output Type passed via Get Method
            string url = String.Format("{0}?sessionid={1}&FlowId=6dcdb559-e77a-11e4-939c-902b34b816c8&Action=api&outputtype=RawJson&EmailAddress=admin@sample.example", baseurl, currentContext.SessionValue);
            // The same flow id and EmailAddress input serve the RawJson and RawXML tests, so only
            // outputtype differs between them. AssertRawJsonOutputTypeResult does the content
            // checks.
            string servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertRawJsonOutputTypeResult(servresponse);

            // On the named route EmailAddress and outputtype stay in the query string, and only
            // the flow selector changes.
            url = baseurl + "restapi/api-unit-test/simple/input/complex/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=RawJson&EmailAddress=admin@sample.example";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertRawJsonOutputTypeResult(servresponse);

            url = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8" + "?sessionid=" + currentContext.SessionValue + "&outputtype=RawJson&EmailAddress=admin@sample.example";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertRawJsonOutputTypeResult(servresponse);
        }

        /// <summary>
        /// Wrote this method to verify that Flow Api supports the "RawXML" output type when passed input in query string.
        /// Related Jira Item For the change. BA-1311.
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.Portal, TestFlag.Jenkins }, ExpectedExceptionOccurs = false, ExpectedExceptionString = "", ExpectedExceptionIsSubstring = false)]
        public void FlowAPIWithRawXMLOutputTypeByGet()
        {
            // Flow with "RawXML" Output Type passed via Get Method
            string url = String.Format("{0}?sessionid={1}&FlowId=6dcdb559-e77a-11e4-939c-902b34b816c8&Action=api&outputtype=RawXML&EmailAddress=admin@sample.example", baseurl, currentContext.SessionValue);
            // AssertRawXmlOutputTypeResult does the content checks for RawXML, so the three URL
            // shapes are held to one expectation.
            string servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertRawXmlOutputTypeResult(servresponse);

            url = baseurl + "restapi/api-unit-test/simple/input/complex/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=RawXML&EmailAddress=admin@sample.example";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertRawXmlOutputTypeResult(servresponse);

            url = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8" + "?sessionid=" + currentContext.SessionValue + "&outputtype=RawXML&EmailAddress=admin@sample.example";
            servresponse = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertRawXmlOutputTypeResult(servresponse);
        }

        /// <summary>
        /// Wrote this method to verify that Flow Api supports the "RawJson" output type when passed input in payload.
        /// Related Jira Item For the change. BA-1311.
        /// </summary>
        [DecisionsTest(Flags = new[] { TestFlag.Portal, TestFlag.Jenkins }, ExpectedExceptionOccurs = false, ExpectedExceptionString = "", ExpectedExceptionIsSubstring = false)]
        public void FlowAPIWithRawJsonOutputTypeByPost()
        {
            // Flow with "RawJson" Output Type passed via Post Method
            string url = String.Format("{0}?sessionid={1}&FlowId=6dcdb559-e77a-11e4-939c-902b34b816c8&Action=api", baseurl, currentContext.SessionValue);
            // String.Format with no arguments still turns the doubled braces into single ones, so
            // postData becomes a JSON object that holds outputtype and EmailAddress. The verbatim
            // string keeps its line breaks and indentation, which JSON parsing ignores.
            string postData = String.Format(@"{{
                                    ""outputtype"":""RawJson"",
                                    ""EmailAddress"":""admin@sample.example""
                                }}");
            // The query form carries neither outputtype nor EmailAddress, so both are supplied
            // only through the posted body.
            AssertFlowApiWithJsonOutputTypeByPost(url, postData);

            // The same body is reused on the named route, and EmailAddress is also placed in the
            // query string, so that input is sent both ways.
            url = baseurl + "restapi/api-unit-test/simple/input/complex/output" + "?sessionid=" + currentContext.SessionValue + "&EmailAddress=admin@sample.example";
            AssertFlowApiWithJsonOutputTypeByPost(url, postData);

            // The restapi/Flow shape repeats the named route's mix: EmailAddress in the query and
            // the same JSON body posted.
            url = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8" + "?sessionid=" + currentContext.SessionValue + "&EmailAddress=admin@sample.example";
            AssertFlowApiWithJsonOutputTypeByPost(url, postData);
        }

        #endregion

        /// <summary>
        /// Assert for FlowAPIWithRawJsonOutputTypeByPost test.
        /// </summary>
        private void AssertFlowApiWithJsonOutputTypeByPost(string url, string jsonInput)
        {
            // MakePostRequestRaw hands back the WebResponse itself, so the body is read here. The
            // using block disposes the response once the check finishes, including when an
            // assertion throws.
            using (WebResponse response = PortalURLTests.MakePostRequestRaw(url, jsonInput))
            {
                StreamReader sr = new StreamReader(response.GetResponseStream());
                // The whole body is read as one string and passed to the same RawJson check that
                // the GET test uses.
                string servresponse = sr.ReadToEnd();
                AssertRawJsonOutputTypeResult(servresponse);
            }
        }
    }
}
