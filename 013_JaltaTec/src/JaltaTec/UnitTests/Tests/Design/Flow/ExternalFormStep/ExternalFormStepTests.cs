/*
 * Tests the external (custom) form flow steps. Two tests start a stored flow, expect a
 * CustomFormInstruction, log in, and return from the form through the portal's
 * ReturnFromCustomForm action. One sends all values in the query string by GET, the other sends
 * them in a form-encoded body by POST, and both expect the response to report a completed flow.
 * Three tests build a TestDefaultCustomFormStep directly and feed it a callback parameter name and
 * a target Url as key/value inputs. They then check the HandlerUrl of the instruction it creates
 * for the parameter name and for URL encoding. One test only checks that a stored flow can be
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using JaltaTec.UnitTests.Tests.Portal;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor;
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Web;

namespace JaltaTec.UnitTests.Tests.Design.Flow.ExternalFormStep
{
    public class ExternalFormStepTests : IUnitTest
    {
        public void ScriptFormStepWithGet()
        {
            // Id of a stored flow that is expected to stop at a custom form step. The POST test
            // below starts the same flow.
            string protoFlowId = "39870418-fadd-11e4-8b15-88532e0aaabd";
            PrimaryFlowTrackingData frm = FlowEngine.Start(FlowEngine.GetFlow(protoFlowId), new FlowStateData(), //Start the flow
            false, SequentialGuid.NewGuid().ToString());
            // The flow waits at the form step, so the current user's instruction should be a
            // CustomFormInstruction that carries the StepTrackingId needed to resume it.
            FlowExecutionStateInstruction instruction = frm.GetInstructionForCurrentUser();
            CustomFormInstruction fi = instruction as CustomFormInstruction;

            FrameworkUnitTestAssertion.AssertNotNull(fi, "Expected Custom Form Instruction. Received: {0}", instruction.GetType());

            var stepTrackingId = fi.StepTrackingId;
            //Make a HTTP request to restart!!
            var session = Helpers.LoginAndGetSessionUserContext();
            // The return request names the flow and step tracking ids, picks the Done outcome,
            // supplies a FirstName value, and authenticates with the logged-in session id.
            string url = string.Format("{0}/nosl/?action=ReturnFromCustomForm&FlowTrackingId={1}&StepTrackingID={2}&OutcomePath=Done&FirstName=Decisions&SessionId={3}",
                Helpers.GetBaseUrl(),
                frm.FullFlowTrackingID,
                stepTrackingId,
                session.SessionId);
            string response = PortalURLTests.MakeGetRequestAndGetResponse(url);
            // A completed flow is recognised by the instruction type name appearing anywhere in
            // the raw response text.
            FrameworkUnitTestAssertion.Assert(response.Contains("FlowCompletedInstruction"),
                "Expected Response: Flow Completed Instruction. Received: {0}", response);

            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("FirstName"), "Decisions");
        }

        public void ScriptFormStepWithPost()
        {
            string protoFlowId = "39870418-fadd-11e4-8b15-88532e0aaabd";
            PrimaryFlowTrackingData frm = FlowEngine.Start(FlowEngine.GetFlow(protoFlowId), new FlowStateData(), //Start the flow
            false, SequentialGuid.NewGuid().ToString());
            FlowExecutionStateInstruction instruction = frm.GetInstructionForCurrentUser();
            CustomFormInstruction fi = instruction as CustomFormInstruction;

            FrameworkUnitTestAssertion.AssertNotNull(fi, "Expected Custom Form Instruction. Received: {0}", instruction.GetType());

            var stepTrackingId = fi.StepTrackingId;
            //Make a HTTP request to restart!!
            var session = Helpers.LoginAndGetSessionUserContext();
            // Only the action and session id go in the query string. The tracking ids, outcome
            // path and FirstName travel in the POST body built below.
            string url = string.Format("{0}/nosl/?action=ReturnFromCustomForm&SessionId={1}",
                Helpers.GetBaseUrl(),
                session.SessionId);


            // everything here on out is a hack because we don't know how to get the NV collection properly 
            Dictionary<string, string> d = new Dictionary<string, string>();
            // These keys are lower- or camel-case versions of the GET parameter names, such as
            // outcomepath for OutcomePath.
            d.Add("flowTrackingId", frm.FullFlowTrackingID);
            d.Add("stepTrackingId", stepTrackingId);
            d.Add("outcomepath", "Done");
            d.Add("FirstName", "Decisions");


            string response = MakeSimplePostRequestAndGetResponse(url, d);


            FrameworkUnitTestAssertion.Assert(response.Contains("FlowCompletedInstruction"),
                "Expected Response: Flow Completed Instruction. Received: {0}", response);

            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("FirstName"), "Decisions");
        }

        /// <summary>
        /// Turns on custom callback parameter naming and URL encoding. It then checks that the part
        /// of HandlerUrl from "testmeparamName=" onward contains no "/", as URL encoding of the
        /// callback would escape each slash.
        /// </summary>
        public void TestReturnURLEncoding()
        {
            TestDefaultCustomFormStep CFormStep = new TestDefaultCustomFormStep();
            CFormStep.SetCustomCallbackParamName = true; // set it manually.. it's normally set via plugin properties
            CFormStep.URLEncodeCallbackURL = true;
            // Inputs are passed as key/value pairs. The assertions below expect the first value to
            // appear in HandlerUrl as a parameter name, and the second is the form's Url.
            KeyValuePairDataStructure[] tmpdata = new KeyValuePairDataStructure[2];

            tmpdata[0] = new KeyValuePairDataStructure();
            tmpdata[0].Key = "Callback URL Parameter Name";
            tmpdata[0].Value = "testmeparamName";


            tmpdata[1] = new KeyValuePairDataStructure();
            tmpdata[1].Key = "Url";
            tmpdata[1].Value = "http://www.testing.com/";


            CustomFormInstruction instruction = CFormStep.CreateInstruction(new StepStartData(tmpdata, null, null));


            if (instruction != null && !string.IsNullOrEmpty(instruction.HandlerUrl))
            {
                // IndexOf returns -1 if the name is missing, and Substring(-1) would then throw
                // ArgumentOutOfRangeException rather than fail the assertion.
                string urlEncodedCallback = instruction.HandlerUrl.Substring(instruction.HandlerUrl.IndexOf("testmeparamName="));

                FrameworkUnitTestAssertion.Assert(!urlEncodedCallback.Contains("/"), "call back url should not have any unsafe characters.");

            }
            else
            {
                // Reached when no instruction, or one with an empty HandlerUrl, comes back;
                // AssertAlways reports this message.
                FrameworkUnitTestAssertion.AssertAlways("External Form should have an instruction with a handler url but none was found.");
            }
        }

        /// <summary>
        /// Uses the same inputs without URL encoding and only checks that the chosen parameter name
        /// appears in HandlerUrl. A null instruction here throws NullReferenceException rather than
        /// failing an assertion.
        /// </summary>
        public void TestOverrideCallbackURLParam()
        {
            TestDefaultCustomFormStep CFormStep = new TestDefaultCustomFormStep();
            CFormStep.SetCustomCallbackParamName = true; // set it manually.. it's normally set via plugin properties
            
            KeyValuePairDataStructure[] tmpdata = new KeyValuePairDataStructure[2];

            tmpdata[0] = new KeyValuePairDataStructure();
            tmpdata[0].Key = "Callback URL Parameter Name";
            tmpdata[0].Value = "testmeparamName";


            tmpdata[1] = new KeyValuePairDataStructure();
            tmpdata[1].Key = "Url";
            tmpdata[1].Value = "http://www.testing.com/";


            CustomFormInstruction instruction = CFormStep.CreateInstruction(new StepStartData(tmpdata, null, null));


            
                FrameworkUnitTestAssertion.Assert(instruction.HandlerUrl.Contains("testmeparamName="), "Override callback url parameter name not working");

        }

        /// <summary>
        /// With URLEncodeCallbackURL not set, the handler URL must still contain "://" in plain
        /// form.
        /// </summary>
        public void TestReturnURLStandard()
        {
            TestDefaultCustomFormStep CFormStep = new TestDefaultCustomFormStep();
            CFormStep.SetCustomCallbackParamName = true; // set it manually.. it's normally set via plugin properties

            KeyValuePairDataStructure[] tmpdata = new KeyValuePairDataStructure[2];

            tmpdata[0] = new KeyValuePairDataStructure();
            tmpdata[0].Key = "Callback URL Parameter Name";
            tmpdata[0].Value = "testmeparamName";


            tmpdata[1] = new KeyValuePairDataStructure();
            tmpdata[1].Key = "Url";
            tmpdata[1].Value = "http://www.testing.com/";


            CustomFormInstruction instruction = CFormStep.CreateInstruction(new StepStartData(tmpdata, null, null));


            FrameworkUnitTestAssertion.Assert(instruction.HandlerUrl.Contains("://"), "call back url should not be url encoded, but appears to be.");


        }

        /// <summary>
        /// Posts the values as an application/x-www-form-urlencoded body and returns the whole
        /// response body as a string.
        /// </summary>
        private static string MakeSimplePostRequestAndGetResponse(String url, Dictionary<string, string> values)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.CreateHttp(url);
            req.AllowAutoRedirect = true;
            
            // Sends an "InSession" cookie scoped to localhost and path "/"; the container is sized
            // for 20 cookies.
            req.CookieContainer = new CookieContainer(20);
            Cookie c = new Cookie("InSession", "InSession", "/");
            c.Domain = "localhost";
            req.CookieContainer.Add(c);
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";


      
            // ParseQueryString(String.Empty) returns the framework's HttpValueCollection, whose
            // ToString() URL-encodes the pairs and joins them as name=value&name=value, which a
            // plain NameValueCollection would not do.
            NameValueCollection outgoingQueryString = HttpUtility.ParseQueryString(String.Empty);
            foreach (KeyValuePair<string, string> kvp in values)
            {
                outgoingQueryString.Add(kvp.Key, kvp.Value);
            }

            // ContentLength must equal the written byte count and be set before the request stream
            // is opened. ASCII suffices because the encoded string holds only ASCII characters.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(outgoingQueryString.ToString());
            req.ContentLength = bytes.Length;
            Stream os = req.GetRequestStream();
            os.Write(bytes, 0, bytes.Length); //Push it out there
            os.Close();

            string resp = null;
            // GetResponse throws WebException for error status codes, so a failed return shows up
            // as an exception rather than as a response string.
            using (WebResponse webResp = req.GetResponse())
            {
                var rdr = new StreamReader(webResp.GetResponseStream());
                resp = rdr.ReadToEnd();
            }
            return resp;
        }

        /// <summary>
        /// Passes when the stored flow with this id can be loaded, meaning GetFlow returns
        /// non-null.
        /// </summary>
        public void ImportingFlowsWithExternalFormsWithGenerateService()
        {
            string protoFlowId = "fbab6503-4279-11e5-80a8-88532e0aaabd";
            TorveNor.Design.Flow.Flow flow = FlowEngine.GetFlow(protoFlowId);

            FrameworkUnitTestAssertion.AssertNotNull(flow, "External Forms flow not imported");
        }
    }

    /// <summary>
    /// Exposes the base GetCallbackUrl through an internal wrapper. The tests use it for
    /// CreateInstruction and for setting the step's callback properties directly.
    /// </summary>
    public class TestDefaultCustomFormStep : DefaultCustomFormStep
    {
        internal string GetCallbackURLForTesting(StepStartData data)
        {
            return base.GetCallbackUrl(data);
        }
    }
}
