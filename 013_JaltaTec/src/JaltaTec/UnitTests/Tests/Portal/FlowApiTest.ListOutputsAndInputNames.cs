/*
 * Exercises the portal's flow API end to end over HTTP, checking that each test flow accepts its
 * inputs and returns the expected outputs as XML and as JSON. Each test method reaches the same
 * flow in up to four ways: the base URL with FlowId and Action=api query parameters, a restapi
 * path built from the flow's name, that name path with the input value appended as a final
 * segment, and restapi/Flow/{id}. All requests share the baseurl field and the session id in
 * currentContext.SessionValue, so currentContext must hold a usable session before any method
 * runs. Responses are checked either through this class's Assert helpers or inline with
 * Helpers.ValidateXMLData/ValidateJSONData and FrameworkUnitTestAssertion.Assert. The methods keep
 * no state of their own between calls.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using JaltaTec.UnitTests.Tests.Utilities;
using System.Xml;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;
namespace JaltaTec.UnitTests.Tests.Portal
{
    public partial class FlowApiTest : IUnitTest
    {
        /// <summary>
        /// Posts two account-shaped inputs, a list and a single account, to a flow with no outputs.
        /// It sends them first as an XML body and then as a JSON body, each to the query-string,
        /// by-name and by-id addresses. Checking is left to AssertXmlPostNoOutput and
        /// AssertJsonPostNoOutput, which receive only the URL and the body text.
        /// </summary>
        public void ComplexListAndComplexInputNoOutputPost()
        {
            #region POST XML
            // Query-string addressing: {0} is the base URL, {1} the session id and {2} the flow's
            // GUID, while Action=api and outputtype=XML select the API call and the response
            // format. The same GUID is repeated in the by-id path below, so both must change
            // together if the flow is replaced.
            string basePath = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=XML", baseurl, currentContext.SessionValue, "a4313b0c-20b2-11e5-8463-902b34bb40db");
            // The Parameters root wraps one child per flow input: accountList holds two Account
            // entries and account holds one, so the flow receives a two-item list and a single
            // object. The child names are what the flow's inputs are matched against, as the
            // missing-input tests further down show.
            string posttextXml = @"<Parameters>
                                  <accountList>
                                    <Account>
                                      <EmailAddress>alice@mail.example</EmailAddress>
                                    </Account>
                                    <Account>
                                      <EmailAddress>admin@mail.example</EmailAddress>
                                    </Account>
                                  </accountList>
                                  <account>
                                    <EmailAddress>Bob@mail.example</EmailAddress>
                                  </account>
                                  </Parameters>";
            AssertXmlPostNoOutput(basePath, posttextXml);
            //by name
            string path2 = baseurl + "restapi/api-unit-test/complex/list/complex/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertXmlPostNoOutput(path2, posttextXml);
            //by id
            string path3 = baseurl + "restapi/Flow/a4313b0c-20b2-11e5-8463-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertXmlPostNoOutput(path3, posttextXml);
            #endregion
            #region POST JSON
            // JSON pass over the same three routes; only this query-string form states
            // outputtype=JSON.
            string basePathJson = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue, "a4313b0c-20b2-11e5-8463-902b34bb40db");
            // Carries the same data as the XML body, but is written with single-quoted strings and
            // an unquoted account key rather than strict JSON.
            string posttextJson = "{'accountList': [{'EmailAddress': 'alice@mail.example'},{ 'EmailAddress': 'admin@mail.example'}], account :{'EmailAddress':'Bob@mail.example'}}";
            AssertJsonPostNoOutput(basePathJson, posttextJson);
            //by name
            string path4 = baseurl + "restapi/api-unit-test/complex/list/complex/input/no/output?sessionid=" + currentContext.SessionValue;
            AssertJsonPostNoOutput(path4, posttextJson);
            //by id 
            string path5 = baseurl + "restapi/Flow/a4313b0c-20b2-11e5-8463-902b34bb40db?sessionid=" + currentContext.SessionValue;
            AssertJsonPostNoOutput(path5, posttextJson);
            #endregion
        }
        /// <summary>
        /// Sends one email address as the InputString input by GET and expects the flow to echo it
        /// back as the only item of OutputStringList. Eight requests are made: four address forms
        /// with XML output, then the same four with JSON output. Each response is parsed and
        /// asserted inline rather than through a helper.
        /// </summary>
        public void SimpleInputSimpleListOutputGet()
        {
            //get the list with a input string
            string basePath = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=XML&InputString=carol.jones@corp.example", baseurl, currentContext.SessionValue, "3f15c882-1ff5-11e5-806f-902b34bb40db");
            // MakeGetRequestAndGetResponse returns the response body as a string; its second
            // argument is null in every call in this class.
            string respone = PortalURLTests.MakeGetRequestAndGetResponse(basePath, null);
            // ValidateXMLData is given the expected root name Done, and the returned document is
            // then queried with the XPath Done/OutputStringList.
            XmlDocument xmlDoc = Helpers.ValidateXMLData(respone, "Done");
            // InnerText joins the text of every descendant, so the equality holds only when the
            // list carries just the one input string; a second item would append its text and
            // fail. If the node is absent, SelectSingleNode returns null and the InnerText access
            // throws instead of producing the assertion message.
            FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("Done/OutputStringList").InnerText == "carol.jones@corp.example", "XML response does not contain valid value");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/simple/input/simple/list/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=carol.jones@corp.example";
            respone = PortalURLTests.MakeGetRequestAndGetResponse(path2, null);
            xmlDoc = Helpers.ValidateXMLData(respone, "Done");
            FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("Done/OutputStringList").InnerText == "carol.jones@corp.example", "XML response does not contain valid value");
            //by name with out sessionId in the filter
            string path3 = baseurl + "restapi/api-unit-test/simple/input/simple/list/output/carol.jones@corp.example?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            respone = PortalURLTests.MakeGetRequestAndGetResponse(path3, null);
            xmlDoc = Helpers.ValidateXMLData(respone, "Done");
            FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("Done/OutputStringList").InnerText == "carol.jones@corp.example", "XML response does not contain valid value");
            //by Id
            string path4 = baseurl + "restapi/Flow/3f15c882-1ff5-11e5-806f-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=carol.jones@corp.example";
            respone = PortalURLTests.MakeGetRequestAndGetResponse(path4, null);
            xmlDoc = Helpers.ValidateXMLData(respone, "Done");
            FrameworkUnitTestAssertion.Assert(xmlDoc.SelectSingleNode("Done/OutputStringList").InnerText == "carol.jones@corp.example", "XML response does not contain valid value");
            #region json
            //get the list with a input string
            string basePathJson = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=JSON&InputString=carol.jones@corp.example", baseurl, currentContext.SessionValue, "3f15c882-1ff5-11e5-806f-902b34bb40db");
            string responeJson = PortalURLTests.MakeGetRequestAndGetResponse(basePathJson, null);
            // ValidateJSONData returns the parsed token, which the next line indexes directly.
            JToken jsonData = Helpers.ValidateJSONData(responeJson);
            // In JSON the list is an array, so only element [0] is read and any extra items go
            // unnoticed. The cast to JValue throws if that element is an object or array rather
            // than a plain value.
            FrameworkUnitTestAssertion.Assert((((JValue)jsonData["Done"]["OutputStringList"][0]).Value).ToString() == "carol.jones@corp.example", "Json response does not contain valid value");
            //by name
            string path5 = baseurl + "restapi/api-unit-test/simple/input/simple/list/output?sessionid=" + currentContext.SessionValue + "&InputString=carol.jones@corp.example";
            // path5 has no outputtype, yet the response is parsed as JSON, so this request expects
            // JSON to be the default format on the restapi routes.
            responeJson = PortalURLTests.MakeGetRequestAndGetResponse(path5, null);
            jsonData = Helpers.ValidateJSONData(responeJson);
            FrameworkUnitTestAssertion.Assert((((JValue)jsonData["Done"]["OutputStringList"][0]).Value).ToString() == "carol.jones@corp.example", "Json response does not contain valid value");
            //by name with out sessionId in the filter
            string path6 = baseurl + "restapi/api-unit-test/simple/input/simple/list/output/carol.jones@corp.example?sessionid=" + currentContext.SessionValue;
            responeJson = PortalURLTests.MakeGetRequestAndGetResponse(path6, null);
            jsonData = Helpers.ValidateJSONData(responeJson);
            FrameworkUnitTestAssertion.Assert((((JValue)jsonData["Done"]["OutputStringList"][0]).Value).ToString() == "carol.jones@corp.example", "Json response does not contain valid value");
            //by Id
            string path7 = baseurl + "restapi/Flow/3f15c882-1ff5-11e5-806f-902b34bb40db?sessionid=" + currentContext.SessionValue + "&InputString=carol.jones@corp.example";
            responeJson = PortalURLTests.MakeGetRequestAndGetResponse(path7, null);
            jsonData = Helpers.ValidateJSONData(responeJson);
            FrameworkUnitTestAssertion.Assert((((JValue)jsonData["Done"]["OutputStringList"][0]).Value).ToString() == "carol.jones@corp.example", "Json response does not contain valid value");
            #endregion
        }
        /// <summary>
        /// POST counterpart of the previous test: the input travels in the request body instead of
        /// the query string. Checking is delegated to AssertSimpleXmlPostListOutput and
        /// AssertSimpleJsonPostListOutput, which receive the URL, the body, the expected value and
        /// the list element name.
        /// </summary>
        public void SimpleInputSimpleListOutputPost()
        {
            #region Post Xml
            string basePath = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=XML", baseurl, currentContext.SessionValue, "3f15c882-1ff5-11e5-806f-902b34bb40db");
            // The single input is wrapped in a Parameters root, in the same shape as the
            // multi-input body used for the complex-list flow.
            string postText = @"<Parameters>
                                 <InputString>carol.jones@corp.example</InputString>
                                 </Parameters>";
            AssertSimpleXmlPostListOutput(basePath, postText, "carol.jones@corp.example", "OutputStringList");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/simple/input/simple/list/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostListOutput(path2, postText, "carol.jones@corp.example", "OutputStringList");
            //by Id
            string path3 = baseurl + "restapi/Flow/3f15c882-1ff5-11e5-806f-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostListOutput(path3, postText, "carol.jones@corp.example", "OutputStringList");
            #endregion
            #region Post Json
            string basePathJ = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue, "3f15c882-1ff5-11e5-806f-902b34bb40db");
            // JSON form of the same body: a single property named after the input.
            string postTextJ = "{'InputString': 'carol.jones@corp.example'}";
            AssertSimpleJsonPostListOutput(basePathJ, postTextJ, "carol.jones@corp.example", "OutputStringList");
            //by name
            string path2J = baseurl + "restapi/api-unit-test/simple/input/simple/list/output?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostListOutput(path2J, postTextJ, "carol.jones@corp.example", "OutputStringList");
            //by Id
            string path3J = baseurl + "restapi/Flow/3f15c882-1ff5-11e5-806f-902b34bb40db?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostListOutput(path3J, postTextJ, "carol.jones@corp.example", "OutputStringList");
            #endregion
        }
        /// <summary>
        /// Uses the same input and address forms as SimpleInputSimpleListOutputGet, but against a
        /// flow whose output, OutputAccountList, is a list of account objects. The helpers take the
        /// expected email and the output's name rather than a node path.
        /// </summary>
        public void SimpleInputComplexListOutputGet()
        {
            // A different flow GUID from the simple-list tests; it is written out again in each
            // by-id path below.
            string basePath = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=XML&InputString=carol.jones@corp.example", baseurl, currentContext.SessionValue, "d07d9333-209b-11e5-8463-902b34bb40db");
            AssertComplexXmlGetOutput(basePath, "carol.jones@corp.example", "OutputAccountList");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/simple/input/complex/list/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=carol.jones@corp.example";
            AssertComplexXmlGetOutput(path2, "carol.jones@corp.example", "OutputAccountList");
            //by name with out sessionId in the filter
            string path3 = baseurl + "restapi/api-unit-test/simple/input/complex/list/output/carol.jones@corp.example?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertComplexXmlGetOutput(path3, "carol.jones@corp.example", "OutputAccountList");
            //by Id
            string path4 = baseurl + "restapi/Flow/d07d9333-209b-11e5-8463-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=carol.jones@corp.example";
            AssertComplexXmlGetOutput(path4, "carol.jones@corp.example", "OutputAccountList");
            #region json
            string basePathJson = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=JSON&InputString=carol.jones@corp.example", baseurl, currentContext.SessionValue, "d07d9333-209b-11e5-8463-902b34bb40db");
            // JSON variant of the same four requests; only this query-string form names
            // outputtype=JSON.
            AssertComplexJsonGetOutput(basePathJson, "carol.jones@corp.example", "OutputAccountList");
            //by name
            string path2Json = baseurl + "restapi/api-unit-test/simple/input/complex/list/output?sessionid=" + currentContext.SessionValue + "&InputString=carol.jones@corp.example";
            AssertComplexJsonGetOutput(path2Json, "carol.jones@corp.example", "OutputAccountList");
            //by name with out sessionId in the filter
            string path3Json = baseurl + "restapi/api-unit-test/simple/input/complex/list/output/carol.jones@corp.example?sessionid=" + currentContext.SessionValue;
            AssertComplexJsonGetOutput(path3Json, "carol.jones@corp.example", "OutputAccountList");
            //by Id
            string path4Json = baseurl + "restapi/Flow/d07d9333-209b-11e5-8463-902b34bb40db?sessionid=" + currentContext.SessionValue + "&InputString=carol.jones@corp.example";
            AssertComplexJsonGetOutput(path4Json, "carol.jones@corp.example", "OutputAccountList");
            #endregion
        }
        /// <summary>
        /// POST variant of the complex-list test. It reuses the Parameters body and the
        /// single-property JSON body from the simple-list POST test, with this flow's GUID and
        /// OutputAccountList.
        /// </summary>
        public void SimpleInputComplexListOutputPost()
        {
            #region Post Xml
            string basePath = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=XML", baseurl, currentContext.SessionValue, "d07d9333-209b-11e5-8463-902b34bb40db");
            string postText = @"<Parameters>
                                 <InputString>carol.jones@corp.example</InputString>
                                 </Parameters>";
            AssertComplexXmlPostOutput(basePath, postText, "carol.jones@corp.example", "OutputAccountList");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/simple/input/complex/list/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertComplexXmlPostOutput(path2, postText, "carol.jones@corp.example", "OutputAccountList");
            //by Id
            string path3 = baseurl + "restapi/Flow/d07d9333-209b-11e5-8463-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertComplexXmlPostOutput(path3, postText, "carol.jones@corp.example", "OutputAccountList");
            #endregion
            #region Post Json
            string basePathJ = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=JSON", baseurl, currentContext.SessionValue, "d07d9333-209b-11e5-8463-902b34bb40db");
            string postTextJson = "{'InputString': 'carol.jones@corp.example'}";
            AssertComplexJsonPostOutput(basePathJ, postTextJson, "carol.jones@corp.example", "OutputAccountList");
            //by name
            string path2J = baseurl + "restapi/api-unit-test/simple/input/complex/list/output?sessionid=" + currentContext.SessionValue;
            AssertComplexJsonPostOutput(path2J, postTextJson, "carol.jones@corp.example", "OutputAccountList");
            //by Id
            string path3J = baseurl + "restapi/Flow/d07d9333-209b-11e5-8463-902b34bb40db?sessionid=" + currentContext.SessionValue;
            AssertComplexJsonPostOutput(path3J, postTextJson, "carol.jones@corp.example", "OutputAccountList");
            #endregion
        }
        /// <summary>
        /// Targets a flow whose input is named with spaces, Number of Final Audit Rejects, and
        /// checks by GET that the value 22 comes back in the NoOfParameters output. The query
        /// parameter is written with the spaces removed, and every address form must still bind it.
        /// </summary>
        public void FlowWithSpacesInInputNamesGet()
        {
            // outputtype is lowercase xml here while the by-name and by-id routes use XML, so the
            // format value is expected to be matched without regard to case.
            string basePath = String.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=xml&NumberofFinalAuditRejects=22", baseurl, currentContext.SessionValue, "5d843b04-1014-11e5-a4f9-88532e0aaabd");
            string response = PortalURLTests.MakeGetRequestAndGetResponse(basePath, null);
            // xmlDoc is not queried afterwards: ValidateXMLData only checks the response against
            // the root Done, and the value check is done on the raw text.
            XmlDocument xmlDoc = Helpers.ValidateXMLData(response, "Done");
            // A plain substring test, so it passes only if the element is written with no
            // attributes, prefixes or whitespace around 22. It also shows that the XML output name
            // has its spaces removed, unlike the JSON key checked further down.
            FrameworkUnitTestAssertion.Assert(response.Contains("<NoOfParameters>22</NoOfParameters>"), "Response should contains <NoOfParameters>22</NoOfParameters>");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/text/inputs/with/space?sessionid=" + currentContext.SessionValue + "&outputtype=XML&NumberofFinalAuditRejects=22";
            response = PortalURLTests.MakeGetRequestAndGetResponse(path2, null);
            xmlDoc = Helpers.ValidateXMLData(response, "Done");
            FrameworkUnitTestAssertion.Assert(response.Contains("<NoOfParameters>22</NoOfParameters>"), "Response should contains <NoOfParameters>22</NoOfParameters>");
            //by name with out sessionId in the filter
            string path3 = baseurl + "restapi/api-unit-test/text/inputs/with/space/22?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            response = PortalURLTests.MakeGetRequestAndGetResponse(path3, null);
            xmlDoc = Helpers.ValidateXMLData(response, "Done");
            FrameworkUnitTestAssertion.Assert(response.Contains("<NoOfParameters>22</NoOfParameters>"), "Response should contains <NoOfParameters>22</NoOfParameters>");
            //by Id
            string path4 = baseurl + "restapi/Flow/5d843b04-1014-11e5-a4f9-88532e0aaabd?sessionid=" + currentContext.SessionValue + "&outputtype=XML&NumberofFinalAuditRejects=22";
            response = PortalURLTests.MakeGetRequestAndGetResponse(path4, null);
            xmlDoc = Helpers.ValidateXMLData(response, "Done");
            FrameworkUnitTestAssertion.Assert(response.Contains("<NoOfParameters>22</NoOfParameters>"), "Response should contains <NoOfParameters>22</NoOfParameters>");
        }
        /// <summary>
        /// POST form of the spaced-name test, with an XML body and XML output on three routes;
        /// there is no path-segment variant for POST.
        /// </summary>
        public void FlowWithSpacesInInputNamesPost()
        {
            string basePath = String.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=xml", baseurl, currentContext.SessionValue, "5d843b04-1014-11e5-a4f9-88532e0aaabd");
            // XML element names cannot contain spaces, so the input is sent as
            // NumberofFinalAuditRejects and the flow is expected to map it onto the spaced name.
            string postText = "<Parameters><NumberofFinalAuditRejects>22</NumberofFinalAuditRejects></Parameters>";
            // Helpers.PostXMLOrJsonString takes the URL, the body text and a format name, xml or
            // json, as its third argument.
            string response = Helpers.PostXMLOrJsonString(basePath, postText, "xml");
            XmlDocument xmlDoc = Helpers.ValidateXMLData(response, "Done");
            FrameworkUnitTestAssertion.Assert(response.Contains("<NoOfParameters>22</NoOfParameters>"), "Response should contains <NoOfParameters>22</NoOfParameters>");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/text/inputs/with/space?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            response = Helpers.PostXMLOrJsonString(path2, postText, "xml");
            xmlDoc = Helpers.ValidateXMLData(response, "Done");
            FrameworkUnitTestAssertion.Assert(response.Contains("<NoOfParameters>22</NoOfParameters>"), "Response should contains <NoOfParameters>22</NoOfParameters>");
            //by Id
            string path4 = baseurl + "restapi/Flow/5d843b04-1014-11e5-a4f9-88532e0aaabd?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            response = Helpers.PostXMLOrJsonString(path4, postText, "xml");
            xmlDoc = Helpers.ValidateXMLData(response, "Done");
            FrameworkUnitTestAssertion.Assert(response.Contains("<NoOfParameters>22</NoOfParameters>"), "Response should contains <NoOfParameters>22</NoOfParameters>");
        }
        /// <summary>
        /// JSON counterpart of the spaced-name tests. Because JSON property names may contain
        /// spaces, the input is sent under its exact spaced name, and the output is read under the
        /// spaced key No Of Parameters rather than NoOfParameters.
        /// </summary>
        public void FlowWithSpacesInInputNamesPostJson()
        {
            string basePath = String.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=json", baseurl, currentContext.SessionValue, "5d843b04-1014-11e5-a4f9-88532e0aaabd");
            string postText = "{\"Number of Final Audit Rejects\": 22 }";
            string response = Helpers.PostXMLOrJsonString(basePath, postText, "json");
            JToken o = Helpers.ValidateJSONData(response);
            // Value<int>() converts the found value to an int before the comparison with 22. If
            // Done or the key is missing, the indexer yields null and the chained access throws
            // rather than reporting through the assertion.
            FrameworkUnitTestAssertion.Assert(o["Done"]["No Of Parameters"].Value<int>() == 22, "Response should contains 22");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/text/inputs/with/space?sessionid=" + currentContext.SessionValue;
            response = Helpers.PostXMLOrJsonString(path2, postText, "xml");
            o = Helpers.ValidateJSONData(response);
            FrameworkUnitTestAssertion.Assert(o["Done"]["No Of Parameters"].Value<int>() == 22, "Response should contains 22");
            //by Id
            string path4 = baseurl + "restapi/Flow/5d843b04-1014-11e5-a4f9-88532e0aaabd?sessionid=" + currentContext.SessionValue;
            response = Helpers.PostXMLOrJsonString(path4, postText, "xml");
            o = Helpers.ValidateJSONData(response);
            FrameworkUnitTestAssertion.Assert(o["Done"]["No Of Parameters"].Value<int>() == 22, "Response should contains 22");
        }
        /// <summary>
        /// Negative case: the JSON body uses the space-free name NumberofFinalAuditRejects, which
        /// the XML and GET tests accept, and each route is expected to report the input as missing.
        /// For JSON bodies, therefore, only the exact spaced name binds.
        /// </summary>
        public void FlowWithMissingInputJSON()
        {
            string basePath = String.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=json", baseurl, currentContext.SessionValue, "5d843b04-1014-11e5-a4f9-88532e0aaabd");
            string postText = "{\"NumberofFinalAuditRejects\": 22 }";
            string response = Helpers.PostXMLOrJsonString(basePath, postText, "json");
            // The expected error text quotes the input's spaced name exactly; the trailing
            // arguments format the failure message so that it shows the full response received.
            FrameworkUnitTestAssertion.Assert(response.Contains("Input parameter \"Number of Final Audit Rejects\" is missing"), "Expected Input Missing Error. Received: {0}", response);
            //by name
            string path2 = baseurl + "restapi/api-unit-test/text/inputs/with/space?sessionid=" + currentContext.SessionValue;
            response = Helpers.PostXMLOrJsonString(path2, postText, "xml");
            FrameworkUnitTestAssertion.Assert(response.Contains("Input parameter \"Number of Final Audit Rejects\" is missing"), "Expected Input Missing Error. Received: {0}", response);
            //by Id
            string path4 = baseurl + "restapi/Flow/5d843b04-1014-11e5-a4f9-88532e0aaabd?sessionid=" + currentContext.SessionValue;
            response = Helpers.PostXMLOrJsonString(path4, postText, "xml");
            FrameworkUnitTestAssertion.Assert(response.Contains("Input parameter \"Number of Final Audit Rejects\" is missing"), "Expected Input Missing Error. Received: {0}", response);
        }
        /// <summary>
        /// Negative XML case: the only element, Number, matches no input, so each of the three
        /// routes must report the spaced input as missing.
        /// </summary>
        public void FlowWithMissingInputXml()
        {
            string basePath = String.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=xml", baseurl, currentContext.SessionValue, "5d843b04-1014-11e5-a4f9-88532e0aaabd");
            string postText = "<Parameters><Number>22</Number></Parameters>";
            string response = Helpers.PostXMLOrJsonString(basePath, postText, "xml");
            FrameworkUnitTestAssertion.Assert(response.Contains("Input parameter \"Number of Final Audit Rejects\" is missing"), "Expected Input Missing Error. Received: {0}", response);
            //by name
            string path2 = baseurl + "restapi/api-unit-test/text/inputs/with/space?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            response = Helpers.PostXMLOrJsonString(path2, postText, "xml");
            FrameworkUnitTestAssertion.Assert(response.Contains("Input parameter \"Number of Final Audit Rejects\" is missing"), "Expected Input Missing Error. Received: {0}", response);
            //by Id
            string path4 = baseurl + "restapi/Flow/5d843b04-1014-11e5-a4f9-88532e0aaabd?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            response = Helpers.PostXMLOrJsonString(path4, postText, "xml");
            FrameworkUnitTestAssertion.Assert(response.Contains("Input parameter \"Number of Final Audit Rejects\" is missing"), "Expected Input Missing Error. Received: {0}", response);
        }
        /// <summary>
        /// Sends the session id inside the JSON body instead of the URL, together with the
        /// EmailAddress input, and expects the email to appear in the response.
        /// </summary>
        public void SimpleJsonInputSessionIdInBodyComplexJsonOutputPost()
        {
            // This first URL carries no sessionid parameter, so it succeeds only if the session is
            // taken from the body. SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID supplies the flow GUID here
            // and in the by-id path.
            string basePath = string.Format("{0}?FlowId={1}&Action=api&outputtype=json", baseurl, SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID);
            // The body is built by concatenation with escaped double quotes, giving strict JSON
            // with two properties, EmailAddress and sessionid.
            string postText = "{\"EmailAddress\": \"dave@corp.example\",\"sessionid\":\"" + currentContext.SessionValue + "\"}";
            string response = Helpers.PostXMLOrJsonString(basePath, postText, "json");
            // Only this first response is passed through ValidateJSONData; the next two are
            // checked by substring alone.
            Helpers.ValidateJSONData(response);
            // Contains matches anywhere in the raw text, so it confirms the email was echoed but
            // not which output field holds it.
            FrameworkUnitTestAssertion.Assert(response.Contains("dave@corp.example"), "Response should contains the email address passed in the input");
            //by name
            string path2 = baseurl + "restapi/api-unit-test/simple/input/complex/output?sessionid=" + currentContext.SessionValue;
            response = Helpers.PostXMLOrJsonString(path2, postText, "json");
            FrameworkUnitTestAssertion.Assert(response.Contains("dave@corp.example"), "Response should contains the email address passed in the input");
            //by Id
            string path4 = baseurl + "restapi/Flow/" + SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID + "?sessionid=" + currentContext.SessionValue;
            response = Helpers.PostXMLOrJsonString(path4, postText, "json");
            FrameworkUnitTestAssertion.Assert(response.Contains("dave@corp.example"), "Response should contains the email address passed in the input");

        }
        /// <summary>
        /// Checks by GET, across four address forms, that a flow with two outputs returns both as
        /// separate properties of the Done object in JSON.
        /// </summary>
        public void FlowWithComplexMultipleOutputsJson()
        {
            // Four format slots: {0} base URL, {1} session id, {2} flow GUID and {3} the
            // EmailAddress input value. outputtype=json appears only on this form; the restapi
            // routes below rely on JSON being returned without it.
            string path = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=json&EmailAddress={3}", baseurl,
                currentContext.SessionValue, "8b76ba2a-4b9f-406d-8fe7-80c662c3b3c9", "admin@mail.example");


            String response = PortalURLTests.MakeGetRequestAndGetResponse(path, null);
            Helpers.ValidateJSONData(response);
            // The response is parsed a second time with JToken.Parse, and the token returned by
            // ValidateJSONData is discarded.
            JToken jObj = JToken.Parse(response);
            // The as cast yields null when Done is missing or is not an object, for instance an
            // array; the Count access on the next line then throws rather than reporting through
            // the assertion.
            JObject jObjData = jObj["Done"] as JObject;
            // Count is the number of direct properties of Done, so exactly two output names must
            // be present. One output more or fewer fails, whatever the outputs contain.
            FrameworkUnitTestAssertion.Assert(jObjData.Count == 2, "Outputs Expected : 2 Actual : {0}", jObjData.Count);
            //by name with filter
            string path2 = baseurl + "restapi/api-unit-test/simple/input/complex/multi/output?sessionid=" + currentContext.SessionValue + "&EmailAddress=admin@mail.example";
            response = PortalURLTests.MakeGetRequestAndGetResponse(path2, null);
            Helpers.ValidateJSONData(response);
            jObj = JToken.Parse(response);
            jObjData = jObj["Done"] as JObject;
            FrameworkUnitTestAssertion.Assert(jObjData.Count == 2, "Outputs Expected : 2 Actual : {0}", jObjData.Count);
            //by name without sessionId in the filter
            string path3 = baseurl + "restapi/api-unit-test/simple/input/complex/multi/output/admin@mail.example?sessionid=" + currentContext.SessionValue;
            response = PortalURLTests.MakeGetRequestAndGetResponse(path3, null);
            Helpers.ValidateJSONData(response);
            jObj = JToken.Parse(response);
            jObjData = jObj["Done"] as JObject;
            FrameworkUnitTestAssertion.Assert(jObjData.Count == 2, "Outputs Expected : 2 Actual : {0}", jObjData.Count);
            //by Id
            string path4 = baseurl + "restapi/Flow/8b76ba2a-4b9f-406d-8fe7-80c662c3b3c9?sessionid=" + currentContext.SessionValue + "&EmailAddress=admin@mail.example";
            response = PortalURLTests.MakeGetRequestAndGetResponse(path4, null);
            Helpers.ValidateJSONData(response);
            jObj = JToken.Parse(response);
            jObjData = jObj["Done"] as JObject;
            FrameworkUnitTestAssertion.Assert(jObjData.Count == 2, "Outputs Expected : 2 Actual : {0}", jObjData.Count);
        }
    }
}
