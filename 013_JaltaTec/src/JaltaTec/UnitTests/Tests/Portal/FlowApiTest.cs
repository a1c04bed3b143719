/*
 * Runs a portal's flow web API over HTTP and checks the results. Each flow is reached through
 * several URL shapes: the root URL with FlowId and Action=api query parameters, a named
 * restapi/api-unit-test route, that route with the input as an extra path segment, and
 * restapi/Flow/{id}. Each is tried with XML and JSON, and with GET or POST. The setup method logs
 * in, builds the base URL and sends a request carrying a fresh TestContextID. Every test method
 * then reads the resulting currentContext and baseurl. Tests only assemble URLs and bodies and
 * pass them to private assert helpers, which send the request, validate the reply and, for flows
 * with output, compare one value under the "Done" root.
 */
using System;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Portal
{
    public partial class FlowApiTest : IUnitTest
    {
        #region Variables
        /// <summary>
        /// Flow id used by the query-string URLs of the complex-output tests. The restapi/Flow/{id}
        /// URLs in those tests write the same id as a literal, so changing one without the other
        /// makes the URL variants run different flows.
        /// </summary>
        const string SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID = "6dcdb559-e77a-11e4-939c-902b34b816c8";
        /// <summary>
        /// Holds the logged-in session. Its SessionValue becomes the sessionid query parameter or,
        /// in one XML test, a body element. It stays null until the setup method runs, so calling a
        /// test without setup throws when SessionValue is read.
        /// </summary>
        SessionUserContext currentContext;
        /// <summary>
        /// A new GUID per setup run. The setup request sends it to the server; no test reads it
        /// afterwards.
        /// </summary>
        string testContextID;
        /// <summary>
        /// Always ends with a slash, so "restapi/..." appends as a path and "{baseurl}?..." puts
        /// the query string directly after the root.
        /// </summary>
        string baseurl;
        #endregion
        #region SetUp
        /// <summary>
        /// Must run before any test method, because every test reads currentContext and baseurl,
        /// which only this method assigns.
        /// </summary>
        [UnitTestSetupMethod]
        public void Initilialize()
        {
            //Set up a unique TestContext id so that all add, update and delete calls in parallel tests
            //create unique records.
            this.testContextID = Guid.NewGuid().ToString();
            // Login comes before the setup request and all test URLs, since nearly every URL in
            // the class needs SessionValue.
            this.currentContext = Helpers.LoginAndGetSessionUserContext();
            // Helpers.GetBaseUrl is wrapped with a trailing slash here, so test URLs never add one
            // themselves.
            this.baseurl = string.Format("{0}/", Helpers.GetBaseUrl());

            // The UnitTesting=1 and TestContextID query parameters go to the site root. Each setup
            // run sends a distinct id, which the comment above ties to keeping records apart
            // across parallel tests.
            string url = string.Format("{0}?UnitTesting=1&TestContextID={1}", baseurl, this.testContextID);
            // Only the request is sent; no response body is read or checked here.
            PortalURLTests.ExecuteGetWebRequestWithNoResponse(url, null);
        }
        #endregion
        #region AssertFunctions
        /// <summary>
        /// GETs the URL, validates the body as JSON, then reads Done.{outputVariableName} as a
        /// scalar and compares its string form to the expected value. The comparison uses
        /// Value.ToString(), so a JSON true would have to be expected as "True" and a number as its
        /// .NET formatting. In a JObject, a missing Done or field gives null, and the chain then
        /// throws before the assertion runs.
        /// </summary>
        private void AssertSimpleJsonGetOutput(string url, string outputString, string outputVariableName)
        {
            // The second argument is passed as null for every GET in this class.
            string jsonResponse = PortalURLTests.MakeGetRequestAndGetResponse(url, null);
            JToken jsonContent = Helpers.ValidateJSONData(jsonResponse);
            FrameworkUnitTestAssertion.Assert(((JValue)jsonContent["Done"][outputVariableName]).Value.ToString() == outputString, "Json response does not contain valid value");
        }
        /// <summary>
        /// JSON POST variant for list outputs. It reads only element [0] of the array at
        /// Done.{outputVariableName}. For a reply list ["FirstTestString","SecondTestString"], only
        /// "FirstTestString" has to match, and later items are not checked.
        /// </summary>
        private void AssertSimpleJsonPostListOutput(string url, string jsonToPost, string outputString, string outputVariableName)
        {
            // The "json" format argument tells PostXMLOrJsonString how to send the body; the XML
            // helpers pass "xml" instead.
            string jsonResponse = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");
            JToken jsonContent = Helpers.ValidateJSONData(jsonResponse);
            FrameworkUnitTestAssertion.Assert(((JValue)jsonContent["Done"][outputVariableName][0]).Value.ToString() == outputString, "Json response does not contain valid value");
        }
        /// <summary>
        /// JSON POST with a scalar output. The body is sent as given, and the response must hold
        /// Done.{outputVariableName} as a single value, as in AssertSimpleJsonGetOutput.
        /// </summary>
        private void AssertSimpleJsonPostOutput(string url, string jsonToPost, string outputString, string outputVariableName)
        {
            string jsonResponse = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");
            JToken jsonContent = Helpers.ValidateJSONData(jsonResponse);
            FrameworkUnitTestAssertion.Assert(((JValue)jsonContent["Done"][outputVariableName]).Value.ToString() == outputString, "Json response does not contain valid value");
        }
        /// <summary>
        /// For complex outputs, the named output variable must be an object with an EmailAddress
        /// property. Only that one property is compared, and any other members of the object are
        /// ignored.
        /// </summary>
        private void AssertComplexJsonGetOutput(string url, string outputString, string outputVariableName)
        {
            string jsonResponse = PortalURLTests.MakeGetRequestAndGetResponse(url, null);
            JToken jsonContent = Helpers.ValidateJSONData(jsonResponse);
            FrameworkUnitTestAssertion.Assert(((JValue)jsonContent["Done"][outputVariableName]["EmailAddress"]).Value.ToString() == outputString, "Json response does not contain valid value");
        }
        /// <summary>
        /// POST counterpart of AssertComplexJsonGetOutput. It compares the same
        /// Done.{outputVariableName}.EmailAddress path after sending jsonToPost as the body.
        /// </summary>
        private void AssertComplexJsonPostOutput(string url, string jsonToPost, string outputString, string outputVariableName)
        {
            string jsonResponse = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");
            JToken jsonContent = Helpers.ValidateJSONData(jsonResponse);
            FrameworkUnitTestAssertion.Assert(((JValue)jsonContent["Done"][outputVariableName]["EmailAddress"]).Value.ToString() == outputString, "Json response does not contain valid value");
        }
        /// <summary>
        /// Used for flows with no output. The only check is that ValidateJSONData accepts the
        /// reply; no value is compared.
        /// </summary>
        private void AssertJsonGetNoOutput(string url)
        {
            string jsonResponse = PortalURLTests.MakeGetRequestAndGetResponse(url, null);
            Helpers.ValidateJSONData(jsonResponse);
        }
        /// <summary>
        /// POST form of the no-output check. Any request body is accepted as long as the reply
        /// passes ValidateJSONData.
        /// </summary>
        private void AssertJsonPostNoOutput(string url, string jsonToPost)
        {
            string jsonResponse = Helpers.PostXMLOrJsonString(url, jsonToPost, "json");
            Helpers.ValidateJSONData(jsonResponse);
        }
        /// <summary>
        /// XML GET with a scalar output. "Done" is passed to ValidateXMLData as the expected root.
        /// The XPath "Done/{name}" is evaluated from the document node, so Done must be the
        /// document element. A missing node makes SelectSingleNode return null, and reading
        /// InnerText then throws instead of failing the assertion.
        /// </summary>
        private void AssertSimpleXmlGetOutput(string url, string outputString, string outputVariableName)
        {
            string xmlResponse = PortalURLTests.MakeGetRequestAndGetResponse(url, null);
            System.Xml.XmlDocument xmlDocument = Helpers.ValidateXMLData(xmlResponse, "Done");
            // The name is pasted into an XPath step, so it must be a valid XML element name. This
            // is why XML tests use "OutChar" where the JSON tests use "Out Char".
            FrameworkUnitTestAssertion.Assert(xmlDocument.SelectSingleNode("Done/" + outputVariableName).InnerText == outputString
                , "XML response does not contain valid value");
        }
        /// <summary>
        /// Unlike its JSON counterpart, this takes no list index. InnerText of the selected element
        /// joins the text of all its descendants, so for a list element the expected string must
        /// cover every item, not only the first.
        /// </summary>
        private void AssertSimpleXmlPostListOutput(string url, string xmlToPost, string outputString, string outputVariableName)
        {
            string xmlResponse = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");
            System.Xml.XmlDocument xmlDocument = Helpers.ValidateXMLData(xmlResponse, "Done");
            FrameworkUnitTestAssertion.Assert(xmlDocument.SelectSingleNode("Done/" + outputVariableName).InnerText == outputString
                , "XML response does not contain valid value");
        }
        /// <summary>
        /// XML POST with a scalar output. The body is sent as "xml", and the reply's Done/{name}
        /// text must equal outputString exactly, whitespace included.
        /// </summary>
        private void AssertSimpleXmlPostOutput(string url, string xmlToPost, string outputString, string outputVariableName)
        {
            string xmlResponse = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");
            System.Xml.XmlDocument xmlDocument = Helpers.ValidateXMLData(xmlResponse, "Done");
            FrameworkUnitTestAssertion.Assert(xmlDocument.SelectSingleNode("Done/" + outputVariableName).InnerText == outputString
                , "XML response does not contain valid value");
        }
        /// <summary>
        /// The XPath reaches one level deeper, to Done/{name}/EmailAddress, so the complex output
        /// must be serialised as a child element named EmailAddress.
        /// </summary>
        private void AssertComplexXmlGetOutput(string url, string outputString, string outputVariableName)
        {
            string xmlResponse = PortalURLTests.MakeGetRequestAndGetResponse(url, null);
            System.Xml.XmlDocument xmlDocument = Helpers.ValidateXMLData(xmlResponse, "Done");
            FrameworkUnitTestAssertion.Assert(xmlDocument.SelectSingleNode("Done/" + outputVariableName + "/EmailAddress").InnerText == outputString
                , "XML response does not contain valid value");
        }
        /// <summary>
        /// POST form of AssertComplexXmlGetOutput, with the same Done/{name}/EmailAddress path.
        /// </summary>
        private void AssertComplexXmlPostOutput(string url, string xmlToPost, string outputString, string outputVariableName)
        {
            string xmlResponse = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");
            System.Xml.XmlDocument xmlDocument = Helpers.ValidateXMLData(xmlResponse, "Done");
            FrameworkUnitTestAssertion.Assert(xmlDocument.SelectSingleNode("Done/" + outputVariableName + "/EmailAddress").InnerText == outputString
                , "XML response does not contain valid value");
        }
        /// <summary>
        /// XML no-output check. The reply only needs to pass ValidateXMLData with "Done" as the
        /// root.
        /// </summary>
        private void AssertXmlGetNoOutput(string url)
        {
            string xmlResponse = PortalURLTests.MakeGetRequestAndGetResponse(url, null);
            Helpers.ValidateXMLData(xmlResponse, "Done");
        }
        /// <summary>
        /// POST form of the XML no-output check. Nothing beyond ValidateXMLData is asserted.
        /// </summary>
        private void AssertXmlPostNoOutput(string url, string xmlToPost)
        {
            string xmlResponse = Helpers.PostXMLOrJsonString(url, xmlToPost, "xml");
            Helpers.ValidateXMLData(xmlResponse, "Done");
        }
        #endregion
        #region Flow With Simple List As Input
        /// <summary>
        /// JSON and XML Post
        /// Flow With Simple List As Input And Simple Output
        /// FlowId = firstFlowId, ActionName= Pass, ApiType = api, OutputType = JSON||XML, InputWebServiceFlowArguments
        /// Action=api&outputtype=json&InputWebServiceFlowArguments
        ///      { 
        ///         "StringList" :
        ///             [ "FirstTestString", "SecondTestString"]
        ///      }
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        ///     <Parameters>
        ///         <StringList>
        ///             <string>FirstTestString</string>
        ///             <string>SecondTestString</string>
        ///         </StringList>
        ///     </Parameters>
        /// </summary>
        public void SimpleListInputAndSimpleOutputAsPost()
        {
            //Arrange
            string jsonToPost = "{\"StringList\": [\"FirstTestString\",\"SecondTestString\"]}";
            // Root-URL form: the flow is chosen by the FlowId query parameter, and Action=api
            // selects API execution. The outputtype values across this class come in several
            // spellings (json, JSON, Json, XML), and the tests expect each to be accepted.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=1759eea3-1e34-11e5-a262-902b34b816c8&Action=api&outputtype=json";
            // The list input goes in, and the flow is expected to return the first list item under
            // OutString.
            AssertSimpleJsonPostOutput(url1, jsonToPost, "FirstTestString", "OutString");

            // Named-route form with no outputtype. The reply is still validated as JSON, so the
            // test expects JSON when outputtype is absent.
            string url2 = baseurl + "restapi/api-unit-test/simple/list/input/no/output?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostOutput(url2, jsonToPost, "FirstTestString", "OutString");

            // Same flow id as the FlowId parameter of url1, reached through restapi/Flow/{id}.
            string url3 = baseurl + "restapi/Flow/1759eea3-1e34-11e5-a262-902b34b816c8?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostOutput(url3, jsonToPost, "FirstTestString", "OutString");

            // XML list input: each item is a <string> element under the argument's element, inside
            // a <Parameters> root.
            string xmlToPost = @"<Parameters>
                                  <StringList>
                                    <string>FirstTestString</string>
                                    <string>SecondTestString</string>
                                  </StringList>
                                </Parameters>";

            // Same flow as url1, but outputtype=XML switches both the request body format and the
            // reply check to XML.
            string url1x = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=1759eea3-1e34-11e5-a262-902b34b816c8&Action=api&outputtype=XML";
            AssertSimpleXmlPostOutput(url1x, xmlToPost, "FirstTestString", "OutString");

            // Unlike the JSON route URLs, the XML route URLs add outputtype=XML explicitly.
            string url2x = baseurl + "restapi/api-unit-test/simple/list/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostOutput(url2x, xmlToPost, "FirstTestString", "OutString");

            // Flow-id route in XML form, posting the same xmlToPost body as the two URLs above.
            string url3x = baseurl + "restapi/Flow/1759eea3-1e34-11e5-a262-902b34b816c8?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostOutput(url3x, xmlToPost, "FirstTestString", "OutString");
        }
        #endregion
        #region Flow With Simple Input And Complex Output
        #region Flow With Complex Output With XML
        /// <summary>
        /// GET XML
        /// Flow With Simple Input And Complex Output
        /// FlowId = simpleInputcomplexObjectOutputFlowId, ActionName= SimpleInput_ComplexObjectOutput_Flow, apiType= api, outputType= XML
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// sessionid, EmailAddress
        /// </summary>
        public void SimpleInputComplexOutputXMLGET()
        {
            // For GET, the flow's input argument goes in the query string by name, next to
            // sessionid. The flow is expected to echo the email value back as
            // MyAccount.EmailAddress.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId={SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID}&Action=api&outputtype=XML&EmailAddress=first.tester@mail.example";
            AssertComplexXmlGetOutput(url1, "first.tester@mail.example", "MyAccount");

            // Named route with EmailAddress still as a query parameter.
            string url2 = baseurl + "restapi/api-unit-test/simple/input/complex/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML&EmailAddress=first.tester@mail.example";
            AssertComplexXmlGetOutput(url2, "first.tester@mail.example", "MyAccount");

            // Here the email value is a path segment after the route rather than a named query
            // parameter, and the same output is expected.
            string url3 = baseurl + "restapi/api-unit-test/simple/input/complex/output/first.tester@mail.example?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertComplexXmlGetOutput(url3, "first.tester@mail.example", "MyAccount");

            // Literal flow id equal to SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID.
            string url4 = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?sessionid=" + currentContext.SessionValue + "&outputtype=XML&EmailAddress=first.tester@mail.example";
            AssertComplexXmlGetOutput(url4, "first.tester@mail.example", "MyAccount");
        }

        /// <summary>
        /// POST XML
        /// Flow With Simple Input And Complex Output
        /// FlowId = simpleInputcomplexObjectOutputFlowId, ActionName= SimpleInput_ComplexObjectOutput_Flow, apiType= api, outputType= XML
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments in the body
        /// <Parameters>
        ///     <EmailAddress>first.tester@mail.example</EmailAddress>
        /// </Parameters>
        /// </summary>
        public void SimpleXmlInputAuthParmInUrlComplexXmlOutputPost()
        {
            //Arrange
            string xmlToPost = @"<Parameters>
                                    <EmailAddress>first.tester@mail.example</EmailAddress>
                               </Parameters>
                                ";

            //Act and Assert
            string url = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId={SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID}&Action=api&outputtype=XML";
            // Session is in the URL, and the body holds only the flow argument.
            AssertComplexXmlPostOutput(url, xmlToPost, "first.tester@mail.example", "MyAccount");

            //Alternate URL
            string url2 = baseurl + "restapi/api-unit-test/simple/input/complex/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            // Same body against the named route. This is the only XML POST variant here that
            // relies on the route, not an id, to choose the flow.
            AssertComplexXmlPostOutput(url2, xmlToPost, "first.tester@mail.example", "MyAccount");

            //Alternate URL
            string url3 = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            // Same body against restapi/Flow/{id}, completing the three URL shapes for this case.
            AssertComplexXmlPostOutput(url3, xmlToPost, "first.tester@mail.example", "MyAccount");
        }
        /// <summary>
        /// POST XML
        /// Flow With Simple Input And Complex Output
        /// FlowId = simpleInputcomplexObjectOutputFlowId, ActionName= SimpleInput_ComplexObjectOutput_Flow, apiType= api, outputType= XML
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments in the body
        /// <Parameters>
        ///     <sessionid>currentContext.SessionValue</sessionid>
        ///     <EmailAddress>first.tester@mail.example</EmailAddress>
        /// </Parameters>
        /// </summary>
        public void SimpleXmlInputSessionIdInBodyComplexXmlOutputPost()
        {
            //Arrange
            string url = $"{baseurl}?FlowId={SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID}&Action=api&outputtype=XML";

            // The session id is sent as a body element instead of a query parameter. None of the
            // three URLs in this test carries sessionid, so the body is the only place it is
            // supplied.
            string xmlToPost = @"<Parameters>
                                <sessionid>" + currentContext.SessionValue + @"</sessionid>
                                <EmailAddress>first.tester@mail.example</EmailAddress>
                            </Parameters>
                        ";

            //Act and Assert
            AssertComplexXmlPostOutput(url, xmlToPost, "first.tester@mail.example", "MyAccount");

            //Alternate URL
            string url2 = baseurl + "restapi/api-unit-test/simple/input/complex/output?outputtype=XML";
            // The route URL keeps only outputtype in its query, relying on the body for both the
            // session and the argument.
            AssertComplexXmlPostOutput(url2, xmlToPost, "first.tester@mail.example", "MyAccount");

            //Alternate URL
            string url3 = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?outputtype=XML";
            // The flow-id URL likewise carries no sessionid.
            AssertComplexXmlPostOutput(url3, xmlToPost, "first.tester@mail.example", "MyAccount");
        }
        /// <summary>
        /// POST XML
        /// Flow With Simple Input And Complex Output
        /// FlowId = simpleInputcomplexObjectOutputFlowId, ActionName= SimpleInput_ComplexObjectOutput_Flow, apiType= api, outputType= XML
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments in the body
        /// <Parameters>
        ///     <userid>user id</userid>
        ///     <password>password</password>
        ///     <EmailAddress>first.tester@mail.example</EmailAddress>
        /// </Parameters>
        /// </summary>
        public void SimpleXmlInputUserIdAndPwdInBodyComplexXmlOutputPost()
        {
            //Arrange
            string url = $"{baseurl}?FlowId={SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID}&Action=api&outputtype=XML";

            // Credentials in the body replace the session. None of these URLs carries sessionid,
            // so the request depends on the body userid and password.
            string xmlToPost = @"<Parameters>
                            <userid>admin@portal.example</userid>
                            <password>PASSWORD_PLACEHOLDER</password>
                            <EmailAddress>first.tester@mail.example</EmailAddress>
                        </Parameters>
                        ";

            //Act and Assert
            AssertComplexXmlPostOutput(url, xmlToPost, "first.tester@mail.example", "MyAccount");

            //Alternate URL
            string url2 = baseurl + "restapi/api-unit-test/simple/input/complex/output?outputtype=XML";
            // Named route, same credential-bearing body.
            AssertComplexXmlPostOutput(url2, xmlToPost, "first.tester@mail.example", "MyAccount");

            //Alternate URL
            string url3 = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?outputtype=XML";
            // Flow-id route, same credential-bearing body.
            AssertComplexXmlPostOutput(url3, xmlToPost, "first.tester@mail.example", "MyAccount");
        }
        #endregion
        #region Flow With Complex Output With Json

        /// <summary>
        /// GET JSON
        /// Flow With Simple Input And Complex Output
        /// FlowId = simpleInputcomplexObjectOutputFlowId, ActionName= SimpleInput_ComplexObjectOutput_Flow, apiType= api, outputType= Json
        /// action=api&outputtype=JSON&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments --> sessionid, EmailAddress at the root level.
        /// </summary>
        public void SimpleInputComplexOutputJsonGET()
        {
            // JSON counterpart of SimpleInputComplexOutputXMLGET, using the same flow and
            // expecting the same MyAccount.EmailAddress echo.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId={SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID}&Action=api&outputtype=JSON&EmailAddress=first.tester@mail.example";
            AssertComplexJsonGetOutput(url1, "first.tester@mail.example", "MyAccount");

            // No outputtype is given, so this and the later JSON route URLs expect a JSON reply by
            // default.
            string url2 = baseurl + "restapi/api-unit-test/simple/input/complex/output?sessionid=" + currentContext.SessionValue + "&EmailAddress=first.tester@mail.example";
            AssertComplexJsonGetOutput(url2, "first.tester@mail.example", "MyAccount");

            // Path-segment form of the email input.
            string url3 = baseurl + "restapi/api-unit-test/simple/input/complex/output/first.tester@mail.example?sessionid=" + currentContext.SessionValue;
            AssertComplexJsonGetOutput(url3, "first.tester@mail.example", "MyAccount");

            // Flow-id route with EmailAddress as a query parameter.
            string url4 = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?sessionid=" + currentContext.SessionValue + "&EmailAddress=first.tester@mail.example";
            AssertComplexJsonGetOutput(url4, "first.tester@mail.example", "MyAccount");
        }

        /// <summary>
        /// POST JSON
        /// Flow With Simple Input And Complex Output
        /// FlowId = simpleInputcomplexObjectOutputFlowId, ActionName= SimpleInput_ComplexObjectOutput_Flow, apiType= api, outputType= JSON
        /// action=api&outputtype=json&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments --> sessionid at the root level.
        /// InputWebServiceFlowArguments in the body
        /// { "EmailAddress":   "first.tester@mail.example" }
        /// </summary>
        public void SimpleJsonInputSessionIdInUrlComplexJsonOutputPost()
        {
            // The session is in the URL, and the JSON body carries only EmailAddress.
            string url = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId={SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID}&Action=api&outputtype=json";
            string jsonToPost = "{\"EmailAddress\": \"first.tester@mail.example\"}";
            AssertComplexJsonPostOutput(url, jsonToPost, "first.tester@mail.example", "MyAccount");

            // Named route with the same body.
            string url2 = baseurl + "restapi/api-unit-test/simple/input/complex/output?sessionid=" + currentContext.SessionValue;
            AssertComplexJsonPostOutput(url2, jsonToPost, "first.tester@mail.example", "MyAccount");

            // Flow-id route with the same body.
            string url3 = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?sessionid=" + currentContext.SessionValue;
            AssertComplexJsonPostOutput(url3, jsonToPost, "first.tester@mail.example", "MyAccount");
        }
        #endregion
        #endregion
        #region Flow With Simple Input and No Output
        /// <summary>
        /// GET XML & JSON
        /// Flow With Simple Input And No Output
        /// FlowId = inputNoOutputFlowId, ActionName= ApiInputNoOutputVoid, apiType= api, outputType= XML||JSON
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments -->InputString, sessionid at the root level.
        /// </summary>
        public void SimpleInputNoOutputGet()
        {
            #region XML
            // InputString is passed as a query parameter. The flow returns nothing to compare, so
            // only the reply's validity as XML with a Done root is checked.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3b0d39ee-1e68-11e5-804d-902b34bb40db&Action=api&outputtype=XML&InputString=second.tester@mail.example";
            AssertXmlGetNoOutput(url1);

            // Named route, outputtype=XML added explicitly.
            string url2 = baseurl + "restapi/api-unit-test/simple/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=second.tester@mail.example";
            AssertXmlGetNoOutput(url2);

            // Input as a path segment; the string concatenation continues onto the next line.
            string url3 = baseurl + "restapi/api-unit-test/simple/input/no/output/second.tester@mail.example?sessionid=" +
                            currentContext.SessionValue + "&outputtype=XML";
            AssertXmlGetNoOutput(url3);

            // Flow-id route in XML.
            string url5 = baseurl + "restapi/Flow/3b0d39ee-1e68-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=second.tester@mail.example";
            AssertXmlGetNoOutput(url5);
            #endregion
            #region JSON
            // JSON form of the same four URL shapes.
            string url1j = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3b0d39ee-1e68-11e5-804d-902b34bb40db&Action=api&outputtype=JSON&InputString=second.tester@mail.example";
            AssertJsonGetNoOutput(url1j);

            // No outputtype, so a JSON reply is expected.
            string url2j = baseurl + "restapi/api-unit-test/simple/input/no/output?sessionid=" + currentContext.SessionValue + "&InputString=second.tester@mail.example";
            AssertJsonGetNoOutput(url2j);

            // Path-segment form in JSON.
            string url3j = baseurl + "restapi/api-unit-test/simple/input/no/output/second.tester@mail.example?sessionid=" +
                            currentContext.SessionValue + "";
            AssertJsonGetNoOutput(url3j);

            // Flow-id route in JSON.
            string url5j = baseurl + "restapi/Flow/3b0d39ee-1e68-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue + "&InputString=second.tester@mail.example";
            AssertJsonGetNoOutput(url5j);
            #endregion
        }

        /// <summary>
        /// POST XML & JSON
        /// Flow With Simple Input And No Output
        /// FlowId = inputNoOutputFlowId, ActionName= ApiInputNoOutputVoid, apiType= api, outputType= XML||JSON
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments -->sessionid at the root level, InputString in the body
        /// <Parameters>
        ///     <InputString>second.tester@mail.example</InputString>
        /// </Parameters>
        /// </summary>
        public void SimpleInputNoOutputPost()
        {
            #region XML
            #region IDs
            // POST with sessionid in the URL and InputString in the XML body.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3b0d39ee-1e68-11e5-804d-902b34bb40db&Action=api&outputtype=XML";

            // The body root is <Parameters>, and each flow argument is a child element named after
            // it.
            string xmlToPost = @"<Parameters>
                                 <InputString>second.tester@mail.example</InputString>
                                 </Parameters>";
            // No output, so only validation is checked.
            AssertXmlPostNoOutput(url1, xmlToPost);

            // Named route with the same body.
            string url2 = baseurl + "restapi/api-unit-test/simple/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertXmlPostNoOutput(url2, xmlToPost);

            // Flow-id route with the same body.
            string url3 = baseurl + "restapi/Flow/3b0d39ee-1e68-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertXmlPostNoOutput(url3, xmlToPost);
            #endregion
            #endregion
            #region JSON
            // JSON POST form of the no-output flow.
            string url1j = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3b0d39ee-1e68-11e5-804d-902b34bb40db&Action=api&outputtype=JSON";
            // Single-quoted JSON, unlike the double-quoted bodies in earlier tests, so this test
            // expects the endpoint to accept that form too.
            string jsonToPost = "{'InputString': 'second.tester@mail.example'}";
            // Only reply validity is checked.
            AssertJsonPostNoOutput(url1j, jsonToPost);

            // Named route with no outputtype; a JSON reply is expected.
            string url2j = baseurl + "restapi/api-unit-test/simple/input/no/output?sessionid=" + currentContext.SessionValue;
            AssertJsonPostNoOutput(url2j, jsonToPost);

            // Flow-id route with the same body.
            string url3j = baseurl + "restapi/Flow/3b0d39ee-1e68-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue;
            AssertJsonPostNoOutput(url3j, jsonToPost);
            #endregion
        }
        #endregion
        #region Flow With Simple Input And Simple Output
        /// <summary>
        /// GET XML & JSON
        /// Flow With Simple Input And Simple Output
        /// FlowId = simpleInputSimpleOutputFlowId, ActionName= SimpleInput_SimpleOutput_Flow, apiType= api, outputType= XML||JSON
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments -->InputString, sessionid at the root level.
        /// </summary>
        public void SimpleInputSimpleOutputGet()
        {
            #region XML
            #region IDs
            // The flow is expected to return its InputString unchanged as OutputString.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=5cda4ba6-1e6d-11e5-804d-902b34bb40db&Action=api&outputtype=XML&InputString=first.tester@mail.example";
            AssertSimpleXmlGetOutput(url1, "first.tester@mail.example", "OutputString");

            // Named route, explicit outputtype=XML.
            string url2 = baseurl + "restapi/api-unit-test/simple/input/simple/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=first.tester@mail.example";
            AssertSimpleXmlGetOutput(url2, "first.tester@mail.example", "OutputString");

            // Path-segment form of the input.
            string url3 = baseurl + "restapi/api-unit-test/simple/input/simple/output/first.tester@mail.example?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlGetOutput(url3, "first.tester@mail.example", "OutputString");

            // Flow-id route with InputString as a query parameter.
            string url5 = baseurl + "restapi/Flow/5cda4ba6-1e6d-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML&InputString=first.tester@mail.example";
            AssertSimpleXmlGetOutput(url5, "first.tester@mail.example", "OutputString");
            #endregion
            #endregion
            #region JSON
            // JSON form of the same four URL shapes and expected echo.
            string url1j = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=5cda4ba6-1e6d-11e5-804d-902b34bb40db&Action=api&outputtype=JSON&InputString=first.tester@mail.example";
            AssertSimpleJsonGetOutput(url1j, "first.tester@mail.example", "OutputString");

            // No outputtype, so a JSON reply is expected.
            string url2j = baseurl + "restapi/api-unit-test/simple/input/simple/output?sessionid=" + currentContext.SessionValue + "&InputString=first.tester@mail.example";
            AssertSimpleJsonGetOutput(url2j, "first.tester@mail.example", "OutputString");

            // Path-segment form in JSON.
            string url3j = baseurl + "restapi/api-unit-test/simple/input/simple/output/first.tester@mail.example?sessionid=" +
                            currentContext.SessionValue + "";
            AssertSimpleJsonGetOutput(url3j, "first.tester@mail.example", "OutputString");

            // Flow-id route in JSON.
            string url5j = baseurl + "restapi/Flow/5cda4ba6-1e6d-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue + "&InputString=first.tester@mail.example";
            AssertSimpleJsonGetOutput(url5j, "first.tester@mail.example", "OutputString");
            #endregion
        }

        /// <summary>
        /// POST counterpart of SimpleInputSimpleOutputGet. The input travels in the body, so there
        /// is no path-segment variant, and each format uses three URL shapes.
        /// </summary>
        public void SimpleInputSimpleOutputPost()
        {
            #region XML
            #region IDs
            // The session is in the URL and InputString is in the XML body.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=5cda4ba6-1e6d-11e5-804d-902b34bb40db&Action=api&outputtype=XML";

            string xmlToPost = @"<Parameters>
                                 <InputString>first.tester@mail.example</InputString>
                                 </Parameters>";
            // The echo is expected in OutputString.
            AssertSimpleXmlPostOutput(url1, xmlToPost, "first.tester@mail.example", "OutputString");

            // Named route with explicit outputtype=XML.
            string url2 = baseurl + "restapi/api-unit-test/simple/input/simple/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostOutput(url2, xmlToPost, "first.tester@mail.example", "OutputString");


            // Flow-id route with the same body.
            string url5 = baseurl + "restapi/Flow/5cda4ba6-1e6d-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostOutput(url5, xmlToPost, "first.tester@mail.example", "OutputString");
            #endregion
            #endregion
            #region JSON
            // JSON form with the same flow.
            string url1j = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=5cda4ba6-1e6d-11e5-804d-902b34bb40db&Action=api&outputtype=JSON";
            // Single-quoted JSON body, as in SimpleInputNoOutputPost.
            string jsonToPost = "{'InputString': 'first.tester@mail.example'}";
            AssertSimpleJsonPostOutput(url1j, jsonToPost, "first.tester@mail.example", "OutputString");

            // Named route with no outputtype; a JSON reply is expected.
            string url2j = baseurl + "restapi/api-unit-test/simple/input/simple/output?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostOutput(url2j, jsonToPost, "first.tester@mail.example", "OutputString");

            // Flow-id route with the same body.
            string url5j = baseurl + "restapi/Flow/5cda4ba6-1e6d-11e5-804d-902b34bb40db?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostOutput(url5j, jsonToPost, "first.tester@mail.example", "OutputString");
            #endregion
        }
        #endregion
        #region Flow With Special Char As Input
        /// <summary>
        /// XML JSON GET & POST
        /// Flow With Simple Char As Input And Simple Char Output
        /// FlowId = SimpleCharInputSimpleCharOutputFlowId, ActionName= ApiInputSimpleCharOutputSimpleChar, apiType= api, outputType= XML||JSON
        /// action=api&outputtype=XML&InputWebServiceFlowArguments
        /// InputWebServiceFlowArguments -->sessionid and MyChar at the root level.
        /// </summary>
        public void SimpleCharInputSimpleCharOutput()
        {
            #region GET
            #region XML
            // MyChar=A is sent, and the XML reply is expected to hold "65" under OutChar. The JSON
            // checks below expect "A" for the same input, so the expected text depends on the
            // output format.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3e0ec8f3-39ca-11e5-8266-902b34bb47a3&Action=api&outputtype=XML&MyChar=A";
            AssertSimpleXmlGetOutput(url1, "65", "OutChar");

            // Named route with MyChar as a query parameter.
            string url2 = baseurl + "restapi/api-unit-test/flow/with/char/as/input?sessionid=" + currentContext.SessionValue + "&outputtype=XML&MyChar=A";
            AssertSimpleXmlGetOutput(url2, "65", "OutChar");

            // The character is passed as a path segment.
            string url3 = baseurl + "restapi/api-unit-test/flow/with/char/as/input/A?sessionid=" + currentContext.SessionValue +
                            "&outputtype=XML";
            AssertSimpleXmlGetOutput(url3, "65", "OutChar");

            // Flow-id route with MyChar in the query.
            string url5 = baseurl + "restapi/Flow/3e0ec8f3-39ca-11e5-8266-902b34bb47a3?sessionid=" + currentContext.SessionValue + "&outputtype=XML&MyChar=A";
            AssertSimpleXmlGetOutput(url5, "65", "OutChar");
            #endregion
            #region JSON
            // JSON reads the output under "Out Char", with a space. A JSON key is read verbatim,
            // unlike the XPath used for XML.
            string url1j = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3e0ec8f3-39ca-11e5-8266-902b34bb47a3&Action=api&outputtype=Json&MyChar=A";
            AssertSimpleJsonGetOutput(url1j, "A", "Out Char");

            // No outputtype, so a JSON reply is expected.
            string url2j = baseurl + "restapi/api-unit-test/flow/with/char/as/input?sessionid=" + currentContext.SessionValue + "&MyChar=A";
            AssertSimpleJsonGetOutput(url2j, "A", "Out Char");

            // Path-segment form in JSON.
            string url3j = baseurl + "restapi/api-unit-test/flow/with/char/as/input/A?sessionid=" +
                            currentContext.SessionValue + "";
            AssertSimpleJsonGetOutput(url3j, "A", "Out Char");

            // Flow-id route in JSON.
            string url5j = baseurl + "restapi/Flow/3e0ec8f3-39ca-11e5-8266-902b34bb47a3?sessionid=" + currentContext.SessionValue + "&MyChar=A";
            AssertSimpleJsonGetOutput(url5j, "A", "Out Char");
            #endregion
            #endregion
            #region POST
            #region XML
            // XML POST form of the char flow.
            string url1Post = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3e0ec8f3-39ca-11e5-8266-902b34bb47a3&Action=api&outputtype=XML";

            // The XML body sends "65" as MyChar, not "A", and the reply must hold "65" under
            // OutChar.
            string xmlToPost = @"<Parameters>
                                     <MyChar>65</MyChar>
                                </Parameters>";
            AssertSimpleXmlPostOutput(url1Post, xmlToPost, "65", "OutChar");

            // Named route with the same body.
            string url2Post = baseurl + "restapi/api-unit-test/flow/with/char/as/input?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostOutput(url2Post, xmlToPost, "65", "OutChar");

            // Flow-id route with the same body.
            string url5Post = baseurl + "restapi/Flow/3e0ec8f3-39ca-11e5-8266-902b34bb47a3?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertSimpleXmlPostOutput(url5Post, xmlToPost, "65", "OutChar");
            #endregion
            #region JSON
            // JSON POST form of the char flow.
            string url1jPost = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=3e0ec8f3-39ca-11e5-8266-902b34bb47a3&Action=api&outputtype=JSON";
            // The body key is "My Char", with a space, and the expected output key is "Out Char".
            // These differ from the XML names MyChar and OutChar.
            string jsonToPost = "{'My Char': 'A'}";
            AssertSimpleJsonPostOutput(url1jPost, jsonToPost, "A", "Out Char");

            // Named route with no outputtype.
            string url2jPost = baseurl + "restapi/api-unit-test/flow/with/char/as/input?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostOutput(url2jPost, jsonToPost, "A", "Out Char");

            // Flow-id route with the same body.
            string url5jPost = baseurl + "restapi/Flow/3e0ec8f3-39ca-11e5-8266-902b34bb47a3?sessionid=" + currentContext.SessionValue;
            AssertSimpleJsonPostOutput(url5jPost, jsonToPost, "A", "Out Char");
            #endregion
            #endregion
        }

        #endregion
        #region Flow With No Input and No Output
        /// <summary>
        /// GET XML &JSON
        /// FlowId = noInputNoOutputFlowId, ActionName= noInputNoOutputFlowActionName, apiType= api, outputType= XML||JSON
        /// action=api&outputtype=XML 
        /// InputWebServiceFlowArguments --> sessionid at the root level.
        /// </summary>
        public void NoInputNoOutputGet()
        {
            #region XML
            // No flow arguments: the URL carries only the session, flow id, action and output
            // type, and only reply validity is checked.
            string url1 = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML";
            AssertXmlGetNoOutput(url1);

            // Named route. There is no path-segment variant, since there is no input to place in
            // the path.
            string url2 = baseurl + "restapi/api-unit-test/no/input/no/output?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertXmlGetNoOutput(url2);

            // Flow-id route in XML.
            string url5 = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            AssertXmlGetNoOutput(url5);
            #endregion
            #region JSON
            // JSON form with the same flow.
            string url1j = $"{baseurl}?sessionid={currentContext.SessionValue}&FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON";
            AssertJsonGetNoOutput(url1j);

            // No outputtype, so a JSON reply is expected.
            string url2j = baseurl + "restapi/api-unit-test/no/input/no/output?sessionid=" + currentContext.SessionValue;
            AssertJsonGetNoOutput(url2j);

            // Flow-id route in JSON.
            string url5j = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db?sessionid=" + currentContext.SessionValue + "";
            AssertJsonGetNoOutput(url5j);
            #endregion
        }
        #endregion
    }
}
