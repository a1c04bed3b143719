using System;
using System.IO;
using System.Net;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using Newtonsoft.Json.Linq;
using System.Xml;

namespace JaltaTec.UnitTests.Tests.Portal
{
    public partial class FlowApiTest : IUnitTest
    {
        /// <summary>
        /// RallyDE2573
        /// Expecting Raw Xml output type for flow by passing Parameters. Using POST
        /// </summary>
        public void FlowAPIWithRawXmlOutputTypeByPost()
        {
            string url = string.Format("{0}?sessionid={1}&FlowId=6dcdb559-e77a-11e4-939c-902b34b816c8&Action=api", baseurl, currentContext.SessionValue);
            // The output type is given inside the posted XML, not in the query string. That is
            // what this test exercises.
            string xmlParams = "<Parameters>\r\n" +
                                "                                <outputtype>RawXml</outputtype>\r\n" +
                                "                                <EmailAddress>admin@vendor.example</EmailAddress>\r\n" +
                                "                                </Parameters>";

            // The same parameter body is posted to all three URL styles: the FlowId query, the
            // named restapi endpoint, and restapi/Flow/{id}.
            AssertFlowApiWithXmlOutputTypeByPost(url, xmlParams);

            // RallyDE2573
            url = baseurl + "restapi/api-unit-test/simple/input/complex/output" + "?sessionid=" + currentContext.SessionValue +"&EmailAddress=admin@vendor.example";
            // The named endpoint also gets the email address in the query string, as well as in
            // the posted body.
            AssertFlowApiWithXmlOutputTypeByPost(url, xmlParams);

            // This is the id-based REST route for the same flow id that the first URL uses.
            url = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?sessionid=" + currentContext.SessionValue + "&EmailAddress=admin@vendor.example";
            AssertFlowApiWithXmlOutputTypeByPost(url, xmlParams);

        }

        /// <summary>
        /// Assert that  output type : raw xml is used to make api call for flow
        /// </summary>
        /// <param name="url"></param>
        private void AssertFlowApiWithXmlOutputTypeByPost(string url, string xmlInput)
        {
            // The response is read raw, without JSON or XML wrapping by the helper, because the
            // RawXml output type in the posted parameters decides the body format.
            using (WebResponse webResponse = PortalURLTests.MakePostRequestRaw(url, xmlInput, null))
            {
                // The StreamReader is never disposed on its own. The using block on webResponse is
                // what releases the connection.
                StreamReader streamReader = new StreamReader(webResponse.GetResponseStream());
                string responseText = streamReader.ReadToEnd();


                // Only two things are checked: the body must be well-formed XML, and it must
                // contain the email address that was sent in.
                AssertRawXmlOutputTypeResult(responseText);
            }
        }

        /// <summary>
        /// Assert that response is raw json.
        /// </summary>
        /// <param name="responseText"></param>
        private void AssertRawJsonOutputTypeResult(string responseText)
        {
            // Only the returned JToken is ignored here. The helper itself is called to validate
            // the JSON.
            Helpers.ValidateJSONData(responseText);
            // The same substring rule as the raw XML check applies: the address may appear
            // anywhere in the text.
            FrameworkUnitTestAssertion.Assert(responseText.Contains("admin@vendor.example"), string.Format("Fail : Invalid Response: {0}. Response should contain", responseText));

        }

        /// <summary>
        /// Assert that response is raw xml.
        /// </summary>
        /// <param name="responseText"></param>
        private void AssertRawXmlOutputTypeResult(string responseText)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // LoadXml throws on malformed text. The catch turns that into a failed assertion
                // that includes the response text.
                xmlDoc.LoadXml(responseText);

            }
            catch (Exception e)
            {
                // AssertAlways is reached only when parsing fails. The Contains check below still
                // runs on the same text afterwards.
                FrameworkUnitTestAssertion.AssertAlways(string.Format("Invalid XML Return: {0} Exception: {1}", responseText, e.Message));
            }
            // The check is a plain substring match, so the address may appear anywhere in the
            // body, not in one particular element.
            FrameworkUnitTestAssertion.Assert(responseText.Contains("admin@vendor.example"), string.Format("Fail : Invalid Response: {0}. Response should contain", responseText));
        }
        /// <summary>
        /// Verifies "Flow Api : Flow Output for Async Flow
        /// RallyUS3190 : Flow Api to supply FlowOutput
        /// This unit test case verifies Flow Api Execution for Async Flow with only Flow Outputs and no normal outputs
        /// Output Type is invalid.
        /// And Output Type is not provided. Default type is Json.
        /// </summary>
        public void AsyncFlowWithFlowOutputGet()
        {
          
            // The first call of each group uses the query-string form, with FlowId and Action=api,
            // against baseurl.
            string url = string.Format("{0}?sessionid={1}&FlowId=4d5c8784-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);

            AssertAsyncFlowWithFlowOutputXmlGet(url);

            // Flow ApiEndPoint
            url = baseurl + "restapi/api-unit-test/async/flow/with/flow/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertAsyncFlowWithFlowOutputXmlGet(url);

            // Validating Get Request. No Parameters
            url = baseurl + "restapi/Flow/4d5c8784-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue + "&outputtype=XML";

            AssertAsyncFlowWithFlowOutputXmlGet(url);

            // Output Type is JSON
            url = string.Format("{0}?sessionid={1}&FlowId=4d5c8784-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);

            // The JSON group repeats the three URL forms with the same flow id.
            AssertAsyncFlowWithFlowOutputJsonGet(url);

            // Output Type is JSON, FlowApi End Point
            url = baseurl + "restapi/api-unit-test/async/flow/with/flow/output" + "?sessionid=" + currentContext.SessionValue;

            // No outputtype is given on the next two URLs, so they rely on the API's default
            // output type, which these assertions expect to be JSON.
            AssertAsyncFlowWithFlowOutputJsonGet(url);

            // Validating JSON GET Request : No Parameters
            url = baseurl + "restapi/Flow/4d5c8784-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue;

            AssertAsyncFlowWithFlowOutputJsonGet(url);
        }

        /// <summary>
        /// Assert that For Xml output type, flow api : Get : Async Flow with flow outputs only(No normal Output)
        /// executes flow and show the flow output.
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithFlowOutputXmlGet(string url)
        {

            string responseTextForXML = PortalURLTests.MakeGetRequestAndGetResponse(url);

            // Verifying FlowExecutionData node of return XML
            XmlDocument xmlDoc = Helpers.ValidateXMLData(responseTextForXML, "FlowExecutionData");
            // SelectSingleNode returns null when the node is absent. Reading InnerText would then
            // throw before AssertNotNull can report the problem.
            string value = xmlDoc.SelectSingleNode("FlowExecutionData/flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(value, "GET XML response does not contain value of FlowTrackingid");
            // This verifies if the Xml padding is correct
            FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("FlowExecutionData/FlowOutputs/Name").InnerText == "Flow Output Value 1", "XML response does not contain valid value");


        }


        /// <summary>
        /// Assert that FlowAPI is working when Output Type is JSON
        /// Should Return FlowOutputs
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithFlowOutputJsonGet(string url)
        {
            string responseTextForJson = PortalURLTests.MakeGetRequestAndGetResponse(url);
            // We'll verify our result after any errors our returned;

            JToken jToken = Helpers.ValidateJSONData(responseTextForJson);
            // The JValue cast and .Value read will throw if flowTrackingId is missing, so this
            // assert only reports a null string value.
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jToken[@"flowTrackingId"]).Value.ToString(), "GET Json response does not contain  value of FlowTrackingId");
            // In JSON, FlowOutputs is reached from the root, not nested under a FlowExecutionData
            // wrapper as it is in the XML reply.
            FrameworkUnitTestAssertion.Assert((((JValue)jToken[@"FlowOutputs"][@"Name"]).Value).ToString() == "Flow Output Value 1", "Json response does not contain valid value");
        }

        /// <summary>
        /// Verifies "Flow Api : Flow Output for Async Flow. : POST
        /// RallyUS3190 : Flow Api to supply FlowOutput
        /// This unit test case verifies Flow API execution for Async Flow with only Flow Outputs and no normal outputs
        /// </summary>
        public void AsyncFlowWithFlowOutputPost()
        {
          
            string url = string.Format("{0}?sessionid={1}&FlowId=4d5c8784-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            // A null body is allowed. The flow has no required inputs, so the request still runs
            // the flow.
            string xmlToPost = null;
            AssertAsyncFlowWithFlowOutputXmlPost(url, xmlToPost);

            // Flow ApiEndPoint
            url = baseurl + "restapi/api-unit-test/async/flow/with/flow/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertAsyncFlowWithFlowOutputXmlPost(url, xmlToPost);


            // FlowApi Request (no params)
            url = baseurl + "restapi/Flow/4d5c8784-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertAsyncFlowWithFlowOutputXmlPost(url, xmlToPost);


            // Output Type is JSON
            url = string.Format("{0}?sessionid={1}&FlowId=4d5c8784-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
            // A null body is allowed here too, on the same grounds.
            string jsonToPost = null; // parameter is not required
            AssertAsyncFlowWithFlowOutputJsonPost(url, jsonToPost);


            // Output Type is JSON : EndPoint
            url = baseurl + "restapi/api-unit-test/async/flow/with/flow/output" + "?sessionid=" + currentContext.SessionValue;

            AssertAsyncFlowWithFlowOutputJsonPost(url, jsonToPost);

            // FlowApi : REQUEST (No Params)
            url = baseurl + "restapi/Flow/4d5c8784-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue;
            AssertAsyncFlowWithFlowOutputJsonPost(url, jsonToPost);

        }

        /// <summary>
        /// Assert that Flow Api Post request with Flow Output Type as XML for an Async Flow with flow outputs
        /// show only flow outputs.
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithFlowOutputXmlPost(string url, string xmlToPost)
        {
            // XML to be post, can be null
            string responseTextForXML = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");

            // For an async flow with flow outputs, the XML root is FlowExecutionData.
            XmlDocument xmlDocDone = Helpers.ValidateXMLData(responseTextForXML, "FlowExecutionData");

            // We'll verify our result after any errors our returned;
            string value = xmlDocDone.SelectSingleNode("FlowExecutionData/flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(value, "Post XML response does not contain value of FlowTrackingid");
            // This verifies if the Xml padding is correct
            FrameworkUnitTestAssertion.Assert(xmlDocDone.SelectSingleNode("FlowExecutionData/FlowOutputs/Name").InnerText == "Flow Output Value 1", "XML response does not contain valid value");

        }

        /// <summary>
        /// Assert that FlowApi is working Requst Json when FlowExecutionData contain Async Flow with FlowOutput
        /// also(not with normal Outputs)
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithFlowOutputJsonPost(string url, string jsonToPost)
        {
            // JSON to be post, could be null
            string responseTextForJson = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");
            // We'll verify our result after any errors our returned;

            JToken jToken = Helpers.ValidateJSONData(responseTextForJson);

            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jToken[@"flowTrackingId"]).Value.ToString(), "Post Json response does not contain  value of FlowTrackingId");

            // The value must match "Flow Output Value 1" exactly. The comparison is case-sensitive
            // string equality.
            FrameworkUnitTestAssertion.Assert((((JValue)jToken[@"FlowOutputs"][@"Name"]).Value).ToString() == "Flow Output Value 1", "Json response does not contain valid value");


        }

        /// <summary>
        /// Verifies "Flow Api :  Flow Outputs and Normal Outputs"
        /// RallyUS3196 : Flow Api to supply both FlowOutput and Normal Output
        /// </summary>
        public void FlowWithFlowOutputAndNormalOutputGet()
        {
          
            // This flow returns both a normal output and flow outputs, so the XML root changes to
            // the path name "Done".
            string url = string.Format("{0}?sessionid={1}&FlowId=4ba76f3b-712a-11e7-b701-9cb6d0e06c46&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);

            string responseTextForXML = PortalURLTests.MakeGetRequestAndGetResponse(url);

            AssertFlowWithFlowOutputAndNormalForXml(responseTextForXML);

            // Flow Api Endpoint
            url = baseurl + "restapi/api-unit-test/normal/flow/with/flow/output/normal/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            responseTextForXML = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertFlowWithFlowOutputAndNormalForXml(responseTextForXML);

            // Flow API : GET Request : (No Params)
            url = baseurl + "restapi/Flow/4ba76f3b-712a-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            responseTextForXML = PortalURLTests.MakeGetRequestAndGetResponse(url);
            AssertFlowWithFlowOutputAndNormalForXml(responseTextForXML);

            // Output Type is JSON
            url = string.Format("{0}?sessionid={1}&FlowId=4ba76f3b-712a-11e7-b701-9cb6d0e06c46&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
            // The JSON half repeats the same three URL forms without outputtype=XML, except the
            // query form, which states JSON explicitly.
            string responseTextForJson = PortalURLTests.MakeGetRequestAndGetResponse(url);
            // We'll verify our result after any errors our returned;

            AssertFlowWithFlowOutputAndNormalForJson(responseTextForJson);

            // Flow Api End point
            url = baseurl + "restapi/api-unit-test/normal/flow/with/flow/output/normal/output" + "?sessionid=" + currentContext.SessionValue;
            responseTextForJson = PortalURLTests.MakeGetRequestAndGetResponse(url);

            AssertFlowWithFlowOutputAndNormalForJson(responseTextForJson);

            // GET REQUEST (No Params)
            url = baseurl + "restapi/Flow/4ba76f3b-712a-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue;
            responseTextForJson = PortalURLTests.MakeGetRequestAndGetResponse(url);

            AssertFlowWithFlowOutputAndNormalForJson(responseTextForJson);

        }

        /// <summary>
        /// Verifies "Flow Api :  Flow Outputs and Normal Outputs"
        /// RallyUS3196 : Flow Api to supply both FlowOutput and Normal Output
        /// </summary>
        public void FlowWithFlowOutputAndNormalOutputPost()
        {
            string url = string.Format("{0}?sessionid={1}&FlowId=4ba76f3b-712a-11e7-b701-9cb6d0e06c46&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);

            // XML to be post, can be null
            string xmlPost = null;
            // POST with a null body must return the same shape as the GET calls, so the same
            // assertion helpers are reused.
            string responseTextForXML = Helpers.PostXMLOrJsonString(url, xmlPost, "xml");

            AssertFlowWithFlowOutputAndNormalForXml(responseTextForXML);

            // Flow End Point
            url = baseurl + "restapi/api-unit-test/normal/flow/with/flow/output/normal/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            responseTextForXML = Helpers.PostXMLOrJsonString(url, xmlPost, "xml");
            AssertFlowWithFlowOutputAndNormalForXml(responseTextForXML);

            // Flow API : Request (No Params)
            url = baseurl + "restapi/Flow/4ba76f3b-712a-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            responseTextForXML = Helpers.PostXMLOrJsonString(url, xmlPost, "xml");
            AssertFlowWithFlowOutputAndNormalForXml(responseTextForXML);

            // Output Type is JSON
            url = string.Format("{0}?sessionid={1}&FlowId=4ba76f3b-712a-11e7-b701-9cb6d0e06c46&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
            string jsonToPost = null;
            string responseTextForJson = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");

            AssertFlowWithFlowOutputAndNormalForJson(responseTextForJson);

            // Flow Api End Point
            url = baseurl + "restapi/api-unit-test/normal/flow/with/flow/output/normal/output" + "?sessionid=" + currentContext.SessionValue;
            responseTextForJson = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");

            AssertFlowWithFlowOutputAndNormalForJson(responseTextForJson);

            // Flow API REQUEST (No Params)
            url = baseurl + "restapi/Flow/4ba76f3b-712a-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue;
            responseTextForJson = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");

            AssertFlowWithFlowOutputAndNormalForJson(responseTextForJson);

        }

        /// <summary>
        /// Assert that flow api returns both Flow and Normal Output.
        /// for xml format.
        /// </summary>
        /// <param name="responseTextForXML"></param>
        private void AssertFlowWithFlowOutputAndNormalForXml(string responseTextForXML)
        {

            // Normal outputs sit under the root element named after the flow's outcome path,
            // "Done". Flow outputs sit beside them under Done/FlowOutputs.
            XmlDocument xmlDocDone = Helpers.ValidateXMLData(responseTextForXML, "Done");
            // Element names have no spaces here, for example FinalOutputName, while the JSON keys
            // keep them, for example "Final Output Name".
            string Value = xmlDocDone.SelectSingleNode("Done/FinalOutputName").InnerText;
            FrameworkUnitTestAssertion.Assert(Value == "Final Output Value", string.Format("XML response does not contain valid value. Expected Value : Final OutputValue and Getting : {0}", Value));
            Value = xmlDocDone.SelectSingleNode("Done/FlowOutputs/FlowOutputName").InnerText;
            FrameworkUnitTestAssertion.Assert(Value == "From Flow Output", string.Format("XML response does not contain valid value. Expected Value : From Flow Output and Getting : {0}", Value));

        }

        /// <summary>
        /// Assert that Flow with FLow Output and normal Output is valid.
        /// in Json format
        /// </summary>
        /// <param name="responseTextForJson"></param>
        private void AssertFlowWithFlowOutputAndNormalForJson(string responseTextForJson)
        {
            JToken jToken = Helpers.ValidateJSONData(responseTextForJson);
            // In JSON, "Done" and "FlowOutputs" are sibling keys at the root. The XML form instead
            // nests FlowOutputs inside Done.
            string value = ((JValue)jToken[@"Done"][@"Final Output Name"]).Value.ToString();
            FrameworkUnitTestAssertion.Assert(value == "Final Output Value", string.Format("Json reponse does not contain valid value. Expected : Final Output Value and Getting : {0}", value));
            // The key "Flow Output Name" keeps its spaces, unlike the XML element FlowOutputName.
            value = ((JValue)jToken[@"FlowOutputs"][@"Flow Output Name"]).Value.ToString();
            FrameworkUnitTestAssertion.Assert(value == "From Flow Output", string.Format("Json reponse does not contain valid value. Expected : From Flow Output and Getting : {0}", value));
        }

        /// <summary>
        /// The GET and POST variants share one set of helpers through the isGet flag. Both create
        /// process folders that the helpers delete afterwards.
        /// </summary>
        public void ProcessFolderWithFlowOutputsGet()
        {
            // XML runs before JSON. Each helper deletes its own folders, so the order does not
            // matter for cleanup.
            AssertProcessFolderWithFlowOutputsForXml(true);

            AssertProcessFolderWithFlowOutputsForJson(true);
        }

        /// <summary>
        /// POST sends a null body with the content type set in the helper, so the flow runs with no
        /// input parameters.
        /// </summary>
        public void ProcessFolderWithFlowOutputsPost()
        {
            AssertProcessFolderWithFlowOutputsForXml(false);

            AssertProcessFolderWithFlowOutputsForJson(false);
        }
        /// <summary>
        /// This verifies that if the Output Type from Api Call is Xml
        /// then, response will also have flow outputs
        /// </summary>
        private void AssertProcessFolderWithFlowOutputsForXml(bool isGet)
        {
            string folderId = null;
            try
            {
                string url = string.Format("{0}?sessionid={1}&FlowId=6d8d1fcf-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
                string xmlToPost = null;
                string responseText = null;
                if (isGet)
                    responseText = PortalURLTests.MakeGetRequestAndGetResponse(url);
                else
                    responseText = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");

                XmlDocument xmlDoc = Helpers.ValidateXMLData(responseText, "FlowExecutionData");
                // The id is captured before the assertion on the next line, so the finally block
                // can delete the folder even when the FlowRunId check fails.
                folderId = xmlDoc.SelectSingleNode("FlowExecutionData/FlowOutputs/FolderProcessId").InnerText;
                // The check only requires that the run id contains "WF". It does not compare the
                // full run id.
                FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("FlowExecutionData/FlowOutputs/FlowRunId").InnerText.Contains("WF"), "XML reponse does not contain valid value");

            }
            finally
            {
                // folderId stays null when the request or parsing fails before the FolderProcessId
                // read, so cleanup runs only for a folder the flow reported. Deleting it here,
                // inside finally, keeps a failed FlowRunId assertion from leaving the folder
                // behind.
                if (folderId != null)
                {
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderOrm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    // The second argument is passed as true on every cleanup in this file. The
                    // folder id comes straight from the flow output, so this removes the folder
                    // that this call created.
                    folderOrm.Delete(folderId, true);
                }

            }

            // Each of the three calls gets its own try/finally so each created folder is removed
            // before the next call runs. folderId is reused and is only overwritten when a later
            // call gets as far as reading a new id.
            try
            {
                string url = baseurl + "restapi/api-unit-test/async/flow/with/process/folder" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
                string xmlToPost = null;
                string responseText = null;
                if (isGet)
                    responseText = PortalURLTests.MakeGetRequestAndGetResponse(url);
                else
                    responseText = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");

                XmlDocument xmlDoc = Helpers.ValidateXMLData(responseText, "FlowExecutionData");
                folderId = xmlDoc.SelectSingleNode("FlowExecutionData/FlowOutputs/FolderProcessId").InnerText;
                FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("FlowExecutionData/FlowOutputs/FlowRunId").InnerText.Contains("WF"), "XML reponse does not contain valid value");

            }
            finally
            {
                // If this call fails before it reads a new id, folderId still holds the id from
                // the previous block, so the same id is deleted a second time.
                if (folderId != null)
                {
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderOrm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    folderOrm.Delete(folderId, true);
                }

            }

            try
            {
                string url = baseurl + "restapi/Flow/6d8d1fcf-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
                string xmlToPost = null;
                string responseText = null;
                if (isGet)
                    responseText = PortalURLTests.MakeGetRequestAndGetResponse(url);
                else
                    responseText = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");

                XmlDocument xmlDoc = Helpers.ValidateXMLData(responseText, "FlowExecutionData");
                folderId = xmlDoc.SelectSingleNode("FlowExecutionData/FlowOutputs/FolderProcessId").InnerText;
                FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("FlowExecutionData/FlowOutputs/FlowRunId").InnerText.Contains("WF"), "XML reponse does not contain valid value");

            }
            finally
            {
                // This is the same reuse rule as the earlier blocks. A failure before the id is
                // read repeats the delete for the id left over from an earlier call.
                if (folderId != null)
                {
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderOrm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    folderOrm.Delete(folderId, true);
                }

            }
        }

        /// <summary>
        /// Similar to above but for Json Output Type.
        /// </summary>
        private void AssertProcessFolderWithFlowOutputsForJson(bool isGet)
        {
            string folderId = null;
            try
            {
                string url = string.Format("{0}?sessionid={1}&FlowId=6d8d1fcf-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
                string responseText = null;
                if (isGet)
                    responseText = PortalURLTests.MakeGetRequestAndGetResponse(url);
                else
                    responseText = Helpers.PostXMLOrJsonString(url, null, "json");

                JToken jToken = Helpers.ValidateJSONData(responseText);
                // Value.ToString() is read before the FlowRunId check on the next line, so the
                // folder is still cleaned up if that check fails.
                folderId = ((JValue)jToken[@"FlowOutputs"][@"FolderProcessId"]).Value.ToString();
                FrameworkUnitTestAssertion.Assert(((JValue)jToken[@"FlowOutputs"][@"FlowRunId"]).Value.ToString().Contains("WF"), "Json reponse does not contain valid value");

            }
            finally
            {
                // The JSON path follows the same cleanup rule as the XML path. folderId is set
                // only after ValidateJSONData succeeds and the FolderProcessId value can be read.
                if (folderId != null)
                {
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderOrm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    folderOrm.Delete(folderId, true);
                }

            }

            try
            {
                string url = baseurl + "restapi/api-unit-test/async/flow/with/process/folder" + "?sessionid=" + currentContext.SessionValue;
                string responseText = null;
                if (isGet)
                    responseText = PortalURLTests.MakeGetRequestAndGetResponse(url);
                else
                    responseText = Helpers.PostXMLOrJsonString(url, null, "json");

                JToken jToken = Helpers.ValidateJSONData(responseText);
                folderId = ((JValue)jToken[@"FlowOutputs"][@"FolderProcessId"]).Value.ToString();
                FrameworkUnitTestAssertion.Assert(((JValue)jToken[@"FlowOutputs"][@"FlowRunId"]).Value.ToString().Contains("WF"), "Json reponse does not contain valid value");

            }
            finally
            {
                if (folderId != null)
                {
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderOrm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    folderOrm.Delete(folderId, true);
                }

            }

            try
            {
                string url = baseurl + "restapi/Flow/6d8d1fcf-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue;

                string responseText = null;
                if (isGet)
                    responseText = PortalURLTests.MakeGetRequestAndGetResponse(url);
                else
                    responseText = Helpers.PostXMLOrJsonString(url, null, "json");

                JToken jToken = Helpers.ValidateJSONData(responseText);
                folderId = ((JValue)jToken[@"FlowOutputs"][@"FolderProcessId"]).Value.ToString();
                FrameworkUnitTestAssertion.Assert(((JValue)jToken[@"FlowOutputs"][@"FlowRunId"]).Value.ToString().Contains("WF"), "Json reponse does not contain valid value");

            }
            finally
            {
                if (folderId != null)
                {
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderOrm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    folderOrm.Delete(folderId, true);
                }

            }
        }

        /// <summary>
        /// Verifies "Flow Api : Flow Output for Async Flow
        /// RallyUS3190 : Flow Api to supply FlowOutput
        /// This unit test case verifies Flow API Execution for Async Flow with no Flow Outputs and no normal outputs
        /// Output Type is invalid.
        /// And Output Type is not provided. Default type is Json.
        /// </summary>
        public void AsyncFlowWithoutFlowOutputGet()
        {
          
            // When this flow has no flow outputs, the XML reply is just a flowTrackingId root
            // element with no FlowExecutionData wrapper.
            string url = string.Format("{0}?sessionid={1}&FlowId=344a61dd-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);

            AssertAsyncFlowWithoutFlowOutputXmlGet(url);

            // Flow ApiEndPoint
            url = baseurl + "restapi/api-unit-test/async/flow/without/flow/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertAsyncFlowWithoutFlowOutputXmlGet(url);

            // Validating Get Request. No Parameters
            url = baseurl + "restapi/Flow/344a61dd-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue + "&outputtype=XML";

            AssertAsyncFlowWithoutFlowOutputXmlGet(url);

            // Output Type is JSON
            url = string.Format("{0}?sessionid={1}&FlowId=344a61dd-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);

            AssertAsyncFlowWithoutFlowOutputJsonGet(url);

            // Output Type is JSON, FlowApi End Point
            url = baseurl + "restapi/api-unit-test/async/flow/without/flow/output" + "?sessionid=" + currentContext.SessionValue;

            AssertAsyncFlowWithoutFlowOutputJsonGet(url);

            // Validating JSON GET Request : No Parameters
            url = baseurl + "restapi/Flow/344a61dd-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue;

            AssertAsyncFlowWithoutFlowOutputJsonGet(url);
        }

        /// <summary>
        /// Assert that For Xml output type, flow api : Normal Get : Async Flow with No flow outputs (No normal Output)
        /// executes flow and just return the flowTrackingId of the executed flow
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithoutFlowOutputXmlGet(string url)
        {

          
            string responseTextForXML = PortalURLTests.MakeGetRequestAndGetResponse(url);

            // Verifying flowTrackingId node of return XML
            XmlDocument xmlDoc = Helpers.ValidateXMLData(responseTextForXML, "flowTrackingId");
            // The root node itself is selected, so its InnerText is the tracking id.
            string value = xmlDoc.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(value, "GET XML response does not contain value of FlowTrackingid");
            // Absence is checked on the raw text, so any occurrence of "FlowOutputs" anywhere in
            // the body fails the test.
            FrameworkUnitTestAssertion.Assert(!responseTextForXML.Contains("FlowOutputs"), "XML response does not contain valid value");


        }


        /// <summary>
        /// Assert that FlowAPIure is working when Output Type is JSON and Normal Get Request
        /// Should Return FlowTrackingId  and no FlowOutputs
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithoutFlowOutputJsonGet(string url)
        {
          

            string responseTextForJson = PortalURLTests.MakeGetRequestAndGetResponse(url);
            // We'll verify our result after any errors our returned;

            JToken jToken = Helpers.ValidateJSONData(responseTextForJson);
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jToken[@"flowTrackingId"]).Value.ToString(), "GET Json response does not contain  value of FlowTrackingId");
            // The JSON check is also a substring check on the raw text, not a key lookup.
            FrameworkUnitTestAssertion.Assert(!responseTextForJson.Contains("FlowOutputs"), "Json response does not contain valid value");
        }

        /// <summary>
        /// Verifies "Flow Api : Flow Output for Async Flow. : POST
        /// RallyUS3190 : Flow Api to supply FlowOutput
        /// This unit test case verifies Flow API execution for Async Flow with No Flow Outputs and no normal outputs
        /// </summary>
        public void AsyncFlowWithoutFlowOutputPost()
        {
            // This mirrors the "with flow output" POST test, using a different flow id and the
            // "without" endpoint.
            string url = string.Format("{0}?sessionid={1}&FlowId=344a61dd-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            string xmlToPost = null;
            AssertAsyncFlowWithoutFlowOutputXmlPost(url, xmlToPost);

            // Flow ApiEndPoint
            url = baseurl + "restapi/api-unit-test/async/flow/without/flow/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertAsyncFlowWithoutFlowOutputXmlPost(url, xmlToPost);


            // FlowApi Request (no params)
            url = baseurl + "restapi/Flow/344a61dd-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertAsyncFlowWithoutFlowOutputXmlPost(url, xmlToPost);


            // Output Type is JSON
            url = string.Format("{0}?sessionid={1}&FlowId=344a61dd-7129-11e7-b701-9cb6d0e06c46&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue);
            string jsonToPost = null; // parameter is not required
            AssertAsyncFlowWithoutFlowOutputJsonPost(url, jsonToPost);


            // Output Type is JSON : EndPoint
            url = baseurl + "restapi/api-unit-test/async/flow/without/flow/output" + "?sessionid=" + currentContext.SessionValue;

            AssertAsyncFlowWithoutFlowOutputJsonPost(url, jsonToPost);

            // FlowApi : REQUEST (No Params)
            url = baseurl + "restapi/Flow/344a61dd-7129-11e7-b701-9cb6d0e06c46?sessionid=" + currentContext.SessionValue;
            AssertAsyncFlowWithoutFlowOutputJsonPost(url, jsonToPost);

        }

        /// <summary>
        /// Assert that Flow Api Post request with Flow Output Type as XML for an Async Flow without flow outputs
        /// show only flowTrackingId of the async flow.
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithoutFlowOutputXmlPost(string url, string xmlToPost)
        {

            // XML to be post, can be null
            string responseTextForXML = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");

            // The POST reply has the same bare flowTrackingId root as the GET reply for this flow.
            XmlDocument xmlDocDone = Helpers.ValidateXMLData(responseTextForXML, "flowTrackingId");

            // We'll verify our result after any errors our returned;
            string value = xmlDocDone.SelectSingleNode("flowTrackingId").InnerText;
            FrameworkUnitTestAssertion.AssertNotNull(value, "GET XML response does not contain value of FlowTrackingid");
            // A null body must not produce flow outputs either. The check uses a raw text search,
            // as in the GET variant.
            FrameworkUnitTestAssertion.Assert(!responseTextForXML.Contains("FlowOutputs"), "XML response does not contain valid value");

        }

        /// <summary>
        /// Assert that FlowApi is working Requst Json when FlowExecutionData contain Async Flow with No FlowOutput
        /// </summary>
        /// <param name="url"></param>
        private void AssertAsyncFlowWithoutFlowOutputJsonPost(string url, string jsonToPost)
        {

            // JSON to be post, could be null
            string responseTextForJson = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");
            // We'll verify our result after any errors our returned;

            JToken jToken = Helpers.ValidateJSONData(responseTextForJson);
            // A missing flowTrackingId key throws on the cast before this assertion can report its
            // message.
            FrameworkUnitTestAssertion.AssertNotNull(((JValue)jToken[@"flowTrackingId"]).Value.ToString(), "GET Json response does not contain  value of FlowTrackingId");
            FrameworkUnitTestAssertion.Assert(!responseTextForJson.Contains("FlowOutputs"), "Json response does not contain valid value");

        }
    }
}
