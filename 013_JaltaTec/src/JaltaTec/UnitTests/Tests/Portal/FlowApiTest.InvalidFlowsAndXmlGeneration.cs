/*
 * Tests the portal's flow API over HTTP and the XML input descriptions it generates. The request
 * tests send one body to up to three addressings of a flow: a query string with FlowId or FlowPath
 * plus Action=api, a registered path under restapi, and restapi/Flow/{id}. Each then checks the
 * reply text or the HTTP error. The invalid-flow tests read the status code and error body from
 * the WebException that the rejected call raises. The XML-generation tests ask
 * ConfigurationStorageService for the XML description of a registration's inputs, then deserialize
 * nodes under its Parameters root back into typed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Portal
{
    public partial class FlowApiTest : IUnitTest
    {
        /// <summary>
        /// Posts a JSON body that carries its own userid and password fields, so the first address
        /// sends no sessionid while the two later addresses add it. Each route must echo the input
        /// email address back in its reply.
        /// </summary>
        public void SimpleJsonInputUserIdAndPwdInBodyComplexJsonOutputPost()
        {
            //Using FlowID
            string url = string.Format("{0}?FlowId={1}&Action=api&outputtype=json", baseurl, FlowApiTest.SIMPLE_INPUT_COMPLEX_OUTPUT_FLOWID);
            // The body has a plain EmailAddress field next to the credentials. The same string is
            // posted to all three routes, so one content check fits every reply.
            string expectedInput = "{\"EmailAddress\": \"jane.doe@example.com\",\"userid\":\"admin@example.com\",\"password\":\"<password>\"}";
            // The third argument names the body format. Only this first reply goes through
            // ValidateJSONData; the later routes are checked by content alone.
            string actualResult = Helpers.PostXMLOrJsonString(url, expectedInput, "json");
            Helpers.ValidateJSONData(actualResult);

            // String.Contains is ordinal and case-sensitive, so the address must come back exactly
            // as sent.
            FrameworkUnitTestAssertion.Assert(actualResult.Contains("jane.doe@example.com"), "Response should contains the email address passed in the input");

            //Using ElementRegistration
            url = baseurl + "restapi/api-unit-test/simple/input/complex/output" + "?sessionid=" + currentContext.SessionValue;
            // The registered path under restapi/api-unit-test reaches a flow without any FlowId,
            // and carries the session id in the query.
            actualResult = Helpers.PostXMLOrJsonString(url, expectedInput, "json");
            FrameworkUnitTestAssertion.Assert(actualResult.Contains("jane.doe@example.com"), "Response should contains the email address passed in the input");

            //Using FlowAction
            url = baseurl + "restapi/Flow/" + "6dcdb559-e77a-11e4-939c-902b34b816c8" + "?sessionid=" + currentContext.SessionValue;
            // restapi/Flow/ takes the flow id as a path segment. Here the id is written literally
            // rather than taken from the constant used in the first URL.
            actualResult = Helpers.PostXMLOrJsonString(url, expectedInput, "json");
            FrameworkUnitTestAssertion.Assert(actualResult.Contains("jane.doe@example.com"), "Response should contains the email address passed in the input");
        }

        public void DefinedTypeInputSimpleOutputPOST()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void DefinedTypeArrayInputSimpleOutputPOST()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }
        /// <summary>
        /// Requests a flow id that matches no registration through the query-string route and then
        /// through restapi/Flow/. The assertions sit in the catch blocks and read the error reply
        /// carried by the WebException.
        /// </summary>
        public void TestInvalidFlowIdWithGet()
        {
            string invalidFlowId = "dummyFlowId";
            try
            {
                // The placeholders are filled by position, not in order of appearance: {0} takes
                // the base url, {1} the session id and {2} the flow id. With dummyFlowId the query
                // reads FlowId=dummyFlowId&Action=api&sessionId=<session>&outputtype=xml.
                string url1 = string.Format("{0}/?FlowId={2}&Action=api&sessionId={1}&outputtype=xml", Helpers.GetBaseUrl(), this.currentContext.SessionValue, invalidFlowId);
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(url1, null);
            }
            catch (WebException ex)
            {
                // An unknown FlowId is reported as 404 Not Found. Compare the FlowPath tests
                // below, where an unknown path comes back as 500.
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound, "This should give error as we have not provided input");
                // Reading the error body from the response stream lets the test check the message
                // text as well as the status.
                string result = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                // IndexOf with OrdinalIgnoreCase returns the match position or -1, so any casing
                // passes, for example element registration DUMMYFLOWID NOT FOUND. The expected
                // message embeds the requested id.
                FrameworkUnitTestAssertion.Assert(result.IndexOf("Element Registration " + invalidFlowId + " not found", StringComparison.OrdinalIgnoreCase) > -1, "Element Registration not found");
            }
            try
            {
                // The path route passes the id as a segment and asks for XML in upper case. Only
                // the 404 status is checked here, not the body.
                string url = baseurl + "restapi/Flow/" + invalidFlowId + "?sessionid=" + this.currentContext.SessionValue + "&outputtype=XML";
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(url, null);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound, "This should give error as we have not provided input");
            }
        }

        /// <summary>
        /// Uses the same two routes as the GET test, but as POSTs. outputtype goes into the
        /// parameter dictionary handed to the POST helper instead of into the query string.
        /// </summary>
        public void InvalidFlowIdWithPost()
        {
            string invalidFlowId = "dummyFlowId";
            try
            {
                // This format string leaves out outputtype because it travels in paramsDict. {1}
                // is the session id and {2} the flow id, as in the GET test.
                string url1 = string.Format("{0}/?FlowId={2}&Action=api&sessionId={1}", Helpers.GetBaseUrl(), this.currentContext.SessionValue, invalidFlowId);
                Dictionary<string, string> paramsDict = new Dictionary<string, string>();
                paramsDict.Add("outputtype", "xml");
                PortalURLTests.ExecutePostWebRequestWithNoResponse(url1, paramsDict);
            }
            catch (WebException ex)
            {
                // A POST to an unknown id must also yield 404, and its body must name the id in
                // the same not-found message as the GET case.
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound, "This should give error as we have not provided the correct element registration id");
                string result = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(result.IndexOf("Element Registration " + invalidFlowId + " not found", StringComparison.OrdinalIgnoreCase) > -1, "Element Registration not found");
            }
            try
            {
                // On the restapi/Flow/ route the POST again carries outputtype in paramsDict, and
                // only the status is asserted.
                string url = baseurl + "restapi/Flow/" + invalidFlowId + "?sessionid=" + this.currentContext.SessionValue;
                Dictionary<string, string> paramsDict = new Dictionary<string, string>();
                paramsDict.Add("outputtype", "xml");
                PortalURLTests.ExecutePostWebRequestWithNoResponse(url, paramsDict);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound, "This should give error as we have not provided the correct element registration id");
            }
        }

        /// <summary>
        /// An unknown FlowPath is reported differently from an unknown FlowId. The server answers
        /// 500 Internal Server Error and quotes the path in single quotes in the message.
        /// </summary>
        public void InvalidFlowPathWithPost()
        {
            try
            {
                // The base url is followed by /? here but by ? alone in the GET variant below.
                // Both are sent to the query-string route with FlowPath in place of FlowId.
                string url1 = string.Format("{0}/?FlowPath=dummyFlowPath&Action=api&sessionId={1}", Helpers.GetBaseUrl(), this.currentContext.SessionValue);
                Dictionary<string, string> paramsDict = new Dictionary<string, string>();
                paramsDict.Add("outputtype", "xml");
                PortalURLTests.ExecutePostWebRequestWithNoResponse(url1, paramsDict);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                string result = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                // The expected text reproduces the message with the quotes around dummyFlowPath;
                // the match ignores case.
                FrameworkUnitTestAssertion.Assert(result.IndexOf("flow not found with flowPath 'dummyFlowPath'", StringComparison.OrdinalIgnoreCase) > -1, "flow not found with flowPath 'dummyFlowPath' is not present in the error");
            }
        }
        /// <summary>
        /// GET counterpart of InvalidFlowPathWithPost. It sends no body and no extra parameters,
        /// and expects the same 500 status and message.
        /// </summary>
        public void InvalidFlowPathWithGet()
        {
            try
            {
                string url1 = string.Format("{0}?FlowPath=dummyFlowPath&Action=api&sessionId={1}", Helpers.GetBaseUrl(), this.currentContext.SessionValue);
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(url1, null);
            }
            catch (WebException ex)
            {
                FrameworkUnitTestAssertion.Assert(((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                string result = new System.IO.StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                FrameworkUnitTestAssertion.Assert(result.IndexOf("flow not found with flowPath 'dummyFlowPath'", StringComparison.OrdinalIgnoreCase) > -1, "flow not found with flowPath 'dummyFlowPath' is not present in the error");
            }
        }

        /// <summary>
        /// Builds the XML input description for one element registration. It then checks that an
        /// Account can be deserialized from the account node under the Parameters root.
        /// </summary>
        public void XMLGenerationForComplexInputFlow()
        {
            // The registration must already exist in the configuration store, and the description
            // is produced for the current user context.
            string elementRigistrationId = "6e978a28-1f2b-11e5-aa9a-902b34bb40db";
            //Get xml format from ConfigurationStorageService
            var accountInputXml = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            Account account = Helpers.DeserializeXmlObject<Account>(accountInputXml, "account", "Parameters/account");
            //Validate the returned account object
            FrameworkUnitTestAssertion.AssertNotNull(account,"Account object is missing from the xml");
        }

        /// <summary>
        /// Uses the same source, but the account node must deserialize to an Account array of
        /// exactly two entries, so the generated list sample must hold two items.
        /// </summary>
        public void XMLGenerationForComplexListInputFlow()
        {
            string elementRigistrationId = "4ee7b932-1fe6-11e5-806f-902b34bb40db";
            // RestContentType.Xml selects the XML form of the description. The helper's second and
            // third arguments give the element name and its path below Parameters.
            var accountInputXml = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            Account[] account = Helpers.DeserializeXmlObject<Account[]>(accountInputXml, "account", "Parameters/account");
            //Validate the returned account array object
            FrameworkUnitTestAssertion.Assert(account.Length==2,"Account list object does not return correct xml");
        }
        /// <summary>
        /// For a single string input the InputString node must exist. Only non-null is asserted, so
        /// an empty generated value still passes.
        /// </summary>
        public void XMLGenerationForSimpleInputFlow()
        {
            string elementRigistrationId = "5cda4ba6-1e6d-11e5-804d-902b34bb40db";
            //Get xml format from ConfigurationStorageService
            var inputString = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            string outputString = Helpers.DeserializeXmlObject<string>(inputString, "InputString", "Parameters/InputString");
            //Validate the returned object
            FrameworkUnitTestAssertion.AssertNotNull(outputString, "InputString node is missing from the xml ");
        }

        /// <summary>
        /// A string-list input is read as string[] from the StringList node, and the array only has
        /// to be non-null.
        /// </summary>
        public void XMLGenerationForSimpleListInputFlow()
        {
            string elementRigistrationId = "399708a6-1f34-11e5-aa9a-902b34bb40db";
            //Get xml format from ConfigurationStorageService
            var inputString = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            string[] outputString = Helpers.DeserializeXmlObject<string[]>(inputString, "StringList", "Parameters/StringList");
            //Validate the returned object
            FrameworkUnitTestAssertion.AssertNotNull(outputString, "StringList node is missing from the xml ");
        }

        /// <summary>
        /// Two string inputs appear as sibling nodes under Parameters, and each is deserialized
        /// separately from the same XML text.
        /// </summary>
        public void XMLGenerationForMultipleSimpleInputsFlow()
        {
            string elementRigistrationId = "96f0fc7c-1fe9-11e5-806f-902b34bb40db";
            //Get xml format from ConfigurationStorageService
            var inputString = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            string customerId = Helpers.DeserializeXmlObject<string>(inputString, "FirstStringInput", "Parameters/FirstStringInput");
            //Validate the returned object
            FrameworkUnitTestAssertion.AssertNotNull(customerId, "FirstStringInput node is missing from the xml");
            // This second read does not depend on the first, so a missing SecondStringInput fails
            // its own assertion even when the first one passed.
            string branchId = Helpers.DeserializeXmlObject<string>(inputString, "SecondStringInput", "Parameters/SecondStringInput");
            //Validate the returned object
            FrameworkUnitTestAssertion.AssertNotNull(branchId, "SecondStringInput node is missing from the xml");
        }
        /// <summary>
        /// Mixes a simple and a complex input in one description. The InputString node and the
        /// account node are read from the same XML, and each must be present.
        /// </summary>
        public void XMLGenerationForSimpleAndComplexInputFlow()
        {
            string elementRigistrationId = "ed8bc76f-1ff1-11e5-806f-902b34bb40db";
            //Get xml format from ConfigurationStorageService
            var inputString = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            string outputString = Helpers.DeserializeXmlObject<string>(inputString, "InputString", "Parameters/InputString");
            //Validate the returned object
            FrameworkUnitTestAssertion.AssertNotNull(outputString, "InputString node is missing from the xml");
            //Deserialize the returned xml
            Account account = Helpers.DeserializeXmlObject<Account>(inputString, "account", "Parameters/account");
            //Validate the returned account object
            FrameworkUnitTestAssertion.AssertNotNull(account, "Account object is missing from the xml");
        }

        /// <summary>
        /// Here the string list is checked by value: its first element must equal the literal
        /// StringValue, as the generated sample is expected to contain it.
        /// </summary>
        public void XMLGenerationForSimpleListAndComplexInputFlow()
        {
            string elementRigistrationId = "b7f43910-1fe3-11e5-806f-902b34bb40db";
            //Get xml format from ConfigurationStorageService
            var inputString = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            string[] outputString = Helpers.DeserializeXmlObject<string[]>(inputString, "StringList", "Parameters/StringList");
            //Validate the returned object
            FrameworkUnitTestAssertion.Assert(outputString[0]=="StringValue","Response does not contain valid string value");
            //Deserialize the returned xml
            Account account = Helpers.DeserializeXmlObject<Account>(inputString, "account", "Parameters/account");
            //Validate the returned account object
            FrameworkUnitTestAssertion.AssertNotNull(account, "Account object is missing from the xml");
        }

        /// <summary>
        /// The list input is named accountList and the single input account. Both Account shapes
        /// can therefore sit under Parameters and be read by their own node names, and the list
        /// must hold two entries.
        /// </summary>
        public void XMLGenerationForComplexListAndComplexInputFlow()
        {
            string elementRigistrationId = "a4313b0c-20b2-11e5-8463-902b34bb40db";
            //Get xml format from ConfigurationStorageService
            var inputString = ConfigurationStorageService.Instance.GetElementInputTypeDescriptionString(UserContextHolder.GetCurrent(), elementRigistrationId, RestContentType.Xml);
            //Deserialize the returned xml
            Account[] account1 = Helpers.DeserializeXmlObject<Account[]>(inputString, "accountList", "Parameters/accountList");
            //Validate the returned account array object
            FrameworkUnitTestAssertion.Assert(account1.Length == 2, "Account list object does not return correct xml");
            //Deserialize the returned xml
            Account account = Helpers.DeserializeXmlObject<Account>(inputString, "account", "Parameters/account");
            //Validate the returned account object
            FrameworkUnitTestAssertion.AssertNotNull(account, "Account object is missing from the xml");
        }

        /// <summary>
        /// Posts binary data as XML, with the bytes base64-encoded inside the fileBytes element, to
        /// three routes. It expects each reply to validate against the value Done.
        /// </summary>
        public void SendBytesViaFlowAPI()
        {
            // Here sessionid is {1} and comes first in the query, and the flow id is the literal
            // third argument; {0} is baseurl.
            string url = string.Format("{0}?sessionid={1}&FlowId={2}&Action=api&outputtype=xml", baseurl, currentContext.SessionValue, "9b9c72fc-3116-11e5-89c9-902b34bb47a3");
            // The body is a Parameters root with one fileBytes child. Its text is base64, the
            // usual XML form of a byte array.
            string expectedInput = @"<Parameters><fileBytes>iVBORw0KGgoAAAANSUhEUgAAARUAAAAnCAYAAAAhK9zwAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAB7RJREFUeNrsXeFt6zgMZoMu4BvBHcEdwR0hGcEZwRkhGSEeoRkhHqEeIR7heYPrxYCI0/kaR5RI0UojQOj7kSdL/MhPFEVJL39/f8OziJbsWoenGJ44/JbyciWVygjcp3STf3OCFtIvCBhP66mw5bUWppY3fteb2praEb6B7XOPobDazm98A7Ftrb/9Avo+N57SjCf/4TeD+RbWUwRdHb/ZeLYvIT853K+kcr7Wb6b6x7RXX2sxekEBlbNfrrUm9nEc49GM2+d7F/PNzOFbNfMYqmv9CpDVl2LfpzUz//cSoLcjjrmwrlae7XPKTxz3lYCLObLf/lq/rvVyrbWCxyFdRmb/NGMM8ahyI6uLaSdGKUy/j46z31w7Y9//mLY0MM6Mfl1MX/KAdirTzjGgnXtlHyjzJHBfRTC+vUUuj1AqA86a2TiOhqgy4b6fBRS7UsAYjWTPLLPKmiwkSFCDgKPivoo0qMzyXoqECeUorBRrA75E+6Vw3xHjcwSjQcPPBceCWEuQ4TGizkbHfRXZKAshxoxFKFVEGWXMwH9GlNUgTCixjLISkts6klengvtKwTizBIklFqFIEQv3EmFOqbYPQig2AUh8cw+3dwkhZdxXSkaaErFUkQnFJpaSSdax+j8qVi8oj6OiDkh4FpIxNDXcXxWNFdet7wsmFAw0xy7I/CeGtigB5d58s7cwsnNw5krD1N8luPG3Zn1qbpHr5CphA2q4U0il+WEWyuDf5BmfoFlhZoBDgPB2jEBPx+ezHd4bWXVWv1BGawfvozOEwjUmV29w/N7HTDwE+1/9gHVvcJAqtYd+IQ5TIkAPsPJoc29kxO2B7QXkp4c7IXGnvJNUk3smgv25kUjD1S/fmgslz5UzyUfHmaQi3wSos0Di2XqSaFYKJm/lgkmMtYe+lkKJmhWz/NRw54yp9GaG/SDOsjHXftTZkbJc+XD0uFrz2+YHj2sLeudTKB7Z6O6+mT7vIDy1/l48g7psdPV8D3dm6VC9oHpBxSPgLhGo7TyIZb1AUqH0iWpYdsykN2vqg/J4fQLShwj9rog4NB76uiH8vgSZ/BjNxDhW3KV2fwbiDFCAXCKTL6G4gtuC/0GxrSGUTnAsA1GpMUNyCTtzJQGHUwAOLTGmITUJcu5wqeH+KqzMB3DfPSk9laJg6mvn2eYhAvChniPFCOwdr8EKdHKcIJbENtRjasA9MC9JuJgYd0gVd+kt5YZAKr5uH8eWL8Y5qErTKxgatZwCZJQZxVxPlK017UqTYkkwoFBvbzBjqpRJBXU6lMTVcJdOfhsIgikXZIg5AbilF07iQ2VDd1nyRC8FB67xdcz9CimhiXFquK8iKXVqxVVpUrlJTGJXyb4uQCodPDYOvUDffCchTIxLDvcnqfyO0gN965RSxhiA5gn0TkFXfUilAVrcsAhc3qvgvnra268pPlv9VK9C6zxXtrB25go1A7yGsN2m6LjHIJXiac+LIpZ3kDv4h9uTS12ucpKKb7xi8FiWFCnhviRS6RZmfI9MmKMLPmZGboA/2FwAX4Z0bByKiPq1fVTcpbeUKUltQwBAA7PyuraHyVmpPv1wspRrDf+9YT2kVOCfiDaNCRQRcXDdgWyZZH8AnWtWRXGXJhXKjOULlMTZk9ZRwXCrrYH0i61o9rH3tcfygmvGd03g4sAhB1peDEfZAd+9OYvBXXL5UxJIZVjY8odCUiGvBUhcHclRMBFsZ9zldw+DLSPjELqtTYkFcerqZkGeLgvuUqQyGgvlUp2lzfQduAe0cvALTmJwazS+C8Q5VOl7YTTGALYKOHQEefpe5FQTSHBgjkfgObmHwV3i3R/cu84SJhVqn6j3mBaGSIqJQUjeKYq3quPTFrWwTDRwKD10rwZaLojEqewO5C65io77iolI8AGxC9CTdRpYZoJcQ3RLcTYo73g1c6Rbg0yux9RzzMDvETPKTMeFKfWMERpP5WBsZ6K+hjxd6kJWzSPgTgnUngUEOTAw/5rRCG2loZ6ytmMkeO7CvvPTNSCHRrFjmhXRC8pmlm57Y7x4aGy48dtPghx7Rkx2RE8Qx1XD/9//db179ZbhS8Y/MHBbpIy75sXXKMRQ5eO8NW56N0oDfneZ5gz9wqVQqFt8dug/nueoJrKwx5MT5cjtNbrc7yuBg71Ekb6QChPjOIL3arhrkgr1HIRGGUHeGM9B49uhAcGQd3PLQGy5y8a47ZmiHsQoGBz9TBV3rbM/DehkFIaAHLuE3qi/Bp27f1uQuWOGepsg93djxv1OAR6qOu4apLJLiFC0SJDjzZ+TgpwHkH2q495zElKEopFDdfAkZ3XcY5IKHsM+QJoFiWWIoMQNY5/fIxrFNsK3ukiG3isSir3k61PDPQapIIu9wfKvXnQB60NoHK1RhFbACCVPqCLG7xDvJrxOeII6RDbKObluUsNdklTQDfsrYe9kTqG5wLLfS5JctzeWknXM7b4pGCBOVpxkhsS+g+WkzofG9KLj/soEbmf97YDn5HAKXgtuOY8Rc2qaPeYHNJENEfuNeTNYqYqOB9H6BRjdOJvj9jH1IBy+I7zUJEyw8KpSwP1lfKbwWdgKJlVhstt0FkRglrgMdHkTO5UJI5+MJ78xCbbwvO6UHfd/BBgA+xwP5QOWPDQAAAAASUVORK5CYII=</fileBytes></Parameters>";
            string result = Helpers.PostXMLOrJsonString(url, expectedInput, "xml");
            // ValidateXMLData receives the expected value Done, and the same check is repeated
            // after each route.
            Helpers.ValidateXMLData(result, "Done");

            // The registered path gives outputtype in upper case, while the first address sent it
            // in lower case.
            url = baseurl + "restapi/api-unit-test/byte/upload/flow/api?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            result = Helpers.PostXMLOrJsonString(url, expectedInput, "xml");
            Helpers.ValidateXMLData(result, "Done");

            // The first and third calls use the same flow id, once as a FlowId query value and
            // once as a path segment.
            url = baseurl + "restapi/Flow/" + "9b9c72fc-3116-11e5-89c9-902b34bb47a3" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            result = Helpers.PostXMLOrJsonString(url, expectedInput, "xml");
            Helpers.ValidateXMLData(result, "Done");
        }
        /// <summary>
        /// Sends an InputString holding XML entities through three routes to a flow that returns no
        /// output. AssertXmlPostNoOutput does the posting and the check each time.
        /// </summary>
        public void InputWithSpecialCharacters()
        {
            //Using FlowID
            string url = string.Format("{0}?sessionid={1}&FlowId=3b0d39ee-1e68-11e5-804d-902b34bb40db&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            // &amp; and &lt; are escaped so the body stays well-formed XML. A parser reads the
            // value as Testing & < with its trailing space, so the flow receives the raw
            // characters.
            string expectedInput = @"<Parameters>
                                 <InputString>Testing &amp; &lt; </InputString>
                                 </Parameters>";

            // First route: FlowId and Action=api in the query, with the session id and XML output
            // requested there too.
            this.AssertXmlPostNoOutput(url, expectedInput);

            //Using ElementRegistration
            url = baseurl + "restapi/api-unit-test/simple/input/no/output" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            // The registered path reaches the no-output flow without naming its id.
            this.AssertXmlPostNoOutput(url, expectedInput);

            //Using FlowAction
            url = baseurl + "restapi/Flow/" + "3b0d39ee-1e68-11e5-804d-902b34bb40db" + "?sessionid=" + currentContext.SessionValue + "&outputtype=XML";
            // The last route passes the flow id in the path, and the same body string is reused
            // unchanged for all three calls.
            this.AssertXmlPostNoOutput(url, expectedInput);

        }

    }
}
