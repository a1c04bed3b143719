/*
 * Exercises the portal's flow API over HTTP: a missing output type, missing credentials, four ways
 * of authenticating, errors raised by flows, post-to-flow behaviour, null inputs, compressed raw
 * JSON output and the switch that turns off REST calls for a flow. Most public tests build the
 * same call in up to three URL forms: the query-string endpoint with Action=api, a restapi route
 * path, and restapi/Flow/{id}. Each form goes to one private helper that sends the request and
 * asserts on the reply. The tests read baseurl, currentContext and testContextID from elsewhere in
 * the partial class, so those must be set before any test here runs.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Portal
{
    public partial class FlowApiTest : IUnitTest
    {
        /// <summary>
        /// Sends a GET with a valid session in the query but no outputType parameter, and expects
        /// the server to reject it with 400.
        /// </summary>
        public void OutputTypeNotSpecifiedBadRequest()
        {
            string url = string.Format("{0}?sessionid={1}&FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api", baseurl, currentContext.SessionValue);
            // HttpWebRequest raises WebException for error status codes, so only a rejected
            // request reaches the catch; a request that returns normally hits AssertAlways and
            // counts as a failure.
            try
            {
                PortalURLTests.MakeGETWebRequest(url);
                FrameworkUnitTestAssertion.AssertAlways("Request should have thrown an exception");
            }
            catch (WebException e)
            {
                // The status is read from the response attached to the exception; if the call
                // failed before any HTTP reply, e.Response is null and the cast gives null.
                var response = e.Response as HttpWebResponse;
                FrameworkUnitTestAssertion.Assert(response.StatusCode == HttpStatusCode.BadRequest, "Expected Bad Request, Received: {0}",response.StatusCode);
            }
        }
        /// <summary>
        /// Checks that all three URL forms, sent with no session in the query and no auth header,
        /// are refused with 403 Forbidden rather than run.
        /// </summary>
        public void NoCredentialsProvided()
        {
            // The format string uses only {0}, so no session ID ends up in this URL, and that is
            // what makes the call credential-less.
            string url = string.Format("{0}?FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputType=xml", baseurl, currentContext.SessionValue);
            AssertNoCredentialsProvided(url);
            url = baseurl + "restapi/api-unit-test/no/input/no/output?outputtype=XML";
            AssertNoCredentialsProvided(url);
            url = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db?outputtype=XML";
            AssertNoCredentialsProvided(url);
            
        }

        /// <summary>
        /// Shared by the three URL forms: a normal return fails through AssertAlways, and a
        /// WebException must carry status 403.
        /// </summary>
        private void AssertNoCredentialsProvided(string url)
        {
            try
            {  
                PortalURLTests.MakeGETWebRequest(url);
                FrameworkUnitTestAssertion.AssertAlways("Request should have thrown an exception");
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                FrameworkUnitTestAssertion.Assert(response.StatusCode == HttpStatusCode.Forbidden, "Expected Forbidden, Received: {0}",response.StatusCode);
            }
        }
        
        /// <summary>
        /// Authenticates with a sessionid request header instead of a query parameter. None of
        /// these URLs carries a session, so the header alone must admit the call.
        /// </summary>
        public void AuthenticationViaHeaderSessionID()
        {
            string url = string.Format("{0}?FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", baseurl);
            ValidateAuthViaHeaderSessionId(url);
            // The restapi forms pass no outputtype, yet the helper validates JSON, so these routes
            // are expected to answer in JSON by default.
            url = baseurl + "restapi/api-unit-test/no/input/no/output";
            ValidateAuthViaHeaderSessionId(url);
            url = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db";
            ValidateAuthViaHeaderSessionId(url);
        }

        /// <summary>
        /// The four auth helpers build their requests in the same way and differ only in the header
        /// that carries the credentials.
        /// </summary>
        private void ValidateAuthViaHeaderSessionId(string url)
        {
            var request = WebRequest.CreateHttp(url);
            request.AllowAutoRedirect = true;
            // A CookieContainer is needed before any cookie can be attached; 20 is only its
            // capacity.
            request.CookieContainer = new CookieContainer(20);

            // The InSession cookie is scoped to domain localhost and path /, so the container
            // sends it only when baseurl points at localhost.
            Cookie cookie = new Cookie("InSession", "InSession", "/");
            cookie.Domain = "localhost";
            request.CookieContainer.Add(cookie);
            request.Headers["sessionid"] = currentContext.SessionValue; //or directlly in header
            // GetResponse throws WebException on an error status, so a rejected login ends the
            // test with that exception rather than with a failed assertion.
            var response = request.GetResponse();
            var readerStream = new StreamReader(response.GetResponseStream());
            string output = readerStream.ReadToEnd();
            // The body is read as text and must parse as JSON for the call to count as
            // authenticated and successful.
            Helpers.ValidateJSONData(output);
            
        }

        /// <summary>
        /// Authenticates the three URL forms with HTTP Basic credentials in the Authorization
        /// header instead of a session.
        /// </summary>
        public void AuthenticationViaHeaderBasic()
        {
            string url = string.Format("{0}?FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", baseurl);
            ValidateAuthViaHeaderBasic(url);
            url = baseurl + "restapi/api-unit-test/no/input/no/output";
            ValidateAuthViaHeaderBasic(url);
              url = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db" ;
                ValidateAuthViaHeaderBasic(url);
        }

        private void ValidateAuthViaHeaderBasic(string url)
        {
            var request = WebRequest.CreateHttp(url);
            request.AllowAutoRedirect = true;
            request.CookieContainer = new CookieContainer(20);

            Cookie cookie = new Cookie("InSession", "InSession", "/");
            cookie.Domain = "localhost";
            request.CookieContainer.Add(cookie);
            // The Basic scheme sends "user:password" as ASCII bytes encoded to Base64 after the
            // word Basic, as HTTP Basic authentication defines.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("admin@portal.example:admin")); //string encoded
            var response = request.GetResponse();
            var readerStream = new StreamReader(response.GetResponseStream());
            string output = readerStream.ReadToEnd();
            Helpers.ValidateJSONData(output);
        }
        
        /// <summary>
        /// Authenticates with the custom Authorization scheme "Session" followed by the current
        /// session value, across the three URL forms.
        /// </summary>
        public void AuthenticationViaHeaderAuthorizationSessionId()
        {
            string url = string.Format("{0}?FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", baseurl);
            ValidateAuthViaHeaderAuthSessionId(url);
            url = baseurl + "restapi/api-unit-test/no/input/no/output";
            ValidateAuthViaHeaderAuthSessionId(url);
            url = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db" ;
            ValidateAuthViaHeaderAuthSessionId(url);
        }
        private void ValidateAuthViaHeaderAuthSessionId(string url)
        {
            var request = WebRequest.CreateHttp(url);
            request.AllowAutoRedirect = true;
            request.CookieContainer = new CookieContainer(20);

            Cookie cookie = new Cookie("InSession", "InSession", "/");
            cookie.Domain = "localhost";
            request.CookieContainer.Add(cookie);
            // The header value is the word Session, a space and the raw session value, with no
            // encoding.
            request.Headers["Authorization"] = "Session " + currentContext.SessionValue; //Authorization Session
            var response = request.GetResponse();
            var readerStream = new StreamReader(response.GetResponseStream());
            string output = readerStream.ReadToEnd();
            Helpers.ValidateJSONData(output);
        }

        /// <summary>
        /// Authenticates the three URL forms with a JWT sent as a Bearer token.
        /// </summary>
        public void AuthenticationViaHeaderAuthorizationJWT()
        {
            string url = string.Format("{0}?FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", baseurl);
            ValidateAuthViaHeaderAuthJwt(url);
            url = baseurl + "restapi/api-unit-test/no/input/no/output";
            ValidateAuthViaHeaderAuthJwt(url);
              url = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db" ;
            ValidateAuthViaHeaderAuthJwt(url);

        }

        private void ValidateAuthViaHeaderAuthJwt(string url)
        {
            // The token comes from an in-process login through the account service, not from an
            // HTTP call, and a new token is fetched for each of the three URLs.
            var jwt = AccountService.Instance.LoginAndGetJWTToken("admin@portal.example", "admin");
            var request = WebRequest.CreateHttp(url);
            request.AllowAutoRedirect = true;
            request.CookieContainer = new CookieContainer(20);

            Cookie cookie = new Cookie("InSession", "InSession", "/");
            cookie.Domain = "localhost";
            request.CookieContainer.Add(cookie);
            // The value follows the standard Bearer form: the word Bearer, one space, then the
            // token.
            request.Headers["Authorization"] = "Bearer "+jwt; //bearer
            var response = request.GetResponse() ;
            var readerStream = new StreamReader(response.GetResponseStream());
            string output = readerStream.ReadToEnd();
            Helpers.ValidateJSONData(output);
        }

        /// <summary>
        /// Runs a flow that throws an HTTP error and checks that each URL form reports it as 404
        /// with an API Exception message in the body.
        /// </summary>
        public void TestAPIException()
        {
            // This form is built from Helpers.GetBaseUrl() plus "/" rather than from baseurl, and
            // it passes the session as sessionId in the query.
            string url = string.Format("{0}/?FlowId=8a769149-9efd-11e8-b810-d481d7c6cd8e&Action=api&sessionId={1}&outputtype=xml", Helpers.GetBaseUrl(), currentContext.SessionValue);
            AssertTestApiException(url);
            
            url = baseurl + "restapi/api-unit-test/throw/http/error/flow?sessionId=" + currentContext.SessionValue + "&outputtype=XML";
            AssertTestApiException(url);
            
            url = baseurl + "restapi/Flow/8a769149-9efd-11e8-b810-d481d7c6cd8e?sessionId=" + currentContext.SessionValue + "&outputtype=XML";
            AssertTestApiException(url);
            
        }

        /// <summary>
        /// A normal return fails through AssertAlways; the caught WebException must carry status
        /// 404 and a body that explains the error.
        /// </summary>
        private void AssertTestApiException(string url)
        {
            try
            {
                PortalURLTests.ExecuteGetWebRequestWithNoResponse(url);
                FrameworkUnitTestAssertion.AssertAlways("This method should have ended in an exception");
            }
            catch (WebException e)
            {
                // The flow sets 404 on purpose, so any other status, including 500, means the
                // error did not pass through as thrown.
                FrameworkUnitTestAssertion.Assert((e.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound, "This should give error as we are throwing an error from the flow");
                var readerStream = new StreamReader(e.Response.GetResponseStream());
                string output = readerStream.ReadToEnd();
                // The match on "API Exception" ignores case and may sit anywhere in the body, so
                // any wrapping of the message is accepted.
                FrameworkUnitTestAssertion.Assert(output.IndexOf("API Exception", StringComparison.OrdinalIgnoreCase) > -1,"API Exception"); 
            }
        }
        
        /// <summary>
        /// Posts an XML Parameters document whose Name is nonAdmin; the flow rejects it, and each
        /// URL form must return exactly the custom error text.
        /// </summary>
        public void TestNonCatchableExceptionTest()
        {
            string url = string.Format("{0}?sessionid={1}&FlowId=5ede3105-100c-11e9-a390-902b34bb47a3&Action=api&outputtype=XML", baseurl, currentContext.SessionValue);
            // The string holds CR/LF and spaces only between elements, so the document the flow
            // parses is just a Name element set to nonAdmin.
            string parameters = "<Parameters>                              \r\n" +
                                "                                    <Name>nonAdmin</Name>                                \r\n" +
                                "                                </Parameters>";
            var output = Helpers.PostXMLOrJsonString(url, parameters, "xml");
            // The check uses string equality, not Contains, so any extra wrapping, quoting or
            // whitespace around the message fails the test.
            FrameworkUnitTestAssertion.Assert( output == "Name should be admin","Fail : Custom error message does not contain 'Name should be admin'");
            
            url = baseurl + "restapi/api-unit-test/non/catchable/exception/test/flow?sessionId=" + currentContext.SessionValue + "&outputtype=XML";
            output = Helpers.PostXMLOrJsonString(url, parameters, "xml");
            FrameworkUnitTestAssertion.Assert( output == "Name should be admin","Fail : Custom error message does not contain 'Name should be admin'");
            
            url = baseurl + "restapi/Flow/5ede3105-100c-11e9-a390-902b34bb47a3?sessionId=" + currentContext.SessionValue + "&outputtype=XML";
            output = Helpers.PostXMLOrJsonString(url, parameters, "xml");
            FrameworkUnitTestAssertion.Assert( output == "Name should be admin","Fail : Custom error message does not contain 'Name should be admin'");
            
        }
        
        /// <summary>
        /// Posts to a flow addressed by FlowId; the flow is expected to write the FlowId it ran
        /// under to a token keyed by testContextID.
        /// </summary>
        public void PostToFlowBehaviorTestByFlowIdUsingAccount()
        {
            string flowDecisionId = "355ded6c-1593-11e9-a392-902b34bb47a3";
            string url = baseurl + "Primary/PostDataToFlow/?FlowId=" + flowDecisionId + "&compName=examplecorp";
            PostToFlowBehaviorTest(url);
            // A matching FlowId token proves the FlowId query parameter picked this flow, not
            // another one.
            string flowId  = UnitTestController.GetTokenValue(testContextID, "FlowId");
            FrameworkUnitTestAssertion.Assert(flowId == flowDecisionId, "flowid does not match, should be '" + flowDecisionId + "', getting value from token '" + flowId +
                                                                        "'");
        }
        
        /// <summary>
        /// Same check as the account variant, but for a flow set up to run under a named session.
        /// </summary>
        public void PostToFlowBehaviourByFlowIdUsingNamedSession()
        {
            string flowDecisionId = "6b6d6120-17f2-11e9-a392-902b34bb47a3";
            string url = baseurl + "Primary/PostDataToFlow/?FlowId=" + flowDecisionId + "&compName=examplecorp";
            PostToFlowBehaviorTest(url);
            string flowId  = UnitTestController.GetTokenValue(testContextID, "FlowId");
            FrameworkUnitTestAssertion.Assert(flowId == flowDecisionId, "flowId does not match, should be '" + flowDecisionId + "', geting value from token '" + flowId +
                                                                        "'");
        }
        
        /// <summary>
        /// Addresses the flow by its folder path, with each space encoded as %20, instead of by id
        /// or alias; only the shared checks apply here.
        /// </summary>
        public void PostToFlowBehaviorTestByFlowPathUsingAccount()
        {
            string url = baseurl +
                         "Primary/PostDataToFlow/Unit%20Tests/Flow%20Testing/API%20Test/PostFlowBehaviourUsingAccountTestFlow?compName=examplecorp";
            PostToFlowBehaviorTest(url);
        }
        
        public void PostToFlowBehaviorTestByFlowPathUsingNamedSession()
        {
            string url = baseurl +
                         "Primary/PostDataToFlow/Unit%20Tests/Flow%20Testing/API%20Test/PostToFlowBehaviourUsingNamedSessionTestFlow?compName=examplecorp";
            PostToFlowBehaviorTest(url);
        }

        /// <summary>
        /// Addresses the flow by FlowAlias in the query string; the alias equals the name of the
        /// last segment of the path test's flow.
        /// </summary>
        public void PostToFlowBehaviorTestByFlowAliasUsingAccount()
        {
            string url = baseurl + "Primary/PostDataToFlow/?FlowAlias=PostFlowBehaviourUsingAccountTestFlow&compName=examplecorp";
            PostToFlowBehaviorTest(url);
        }
        
        public void PostToFlowBehaviorTestByFlowAliasUsingNamedSession()
        {
            string url = baseurl + "Primary/PostDataToFlow/?FlowAlias=PostToFlowBehaviourUsingNamedSessionTestFlow&compName=examplecorp";
            PostToFlowBehaviorTest(url);
        }

        /// <summary>
        /// Posts the form field department=testing, then reads back tokens the flow wrote under
        /// testContextID to confirm it received both the query and the body.
        /// </summary>
        private void PostToFlowBehaviorTest(string url)
        { 
            var parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("department","testing");
            // The testContextID is added only when it is absent, so the tokens land under this
            // test's context. The leading '&' needs a query string already there, and every URL
            // passed in has one.
            if (!url.Contains("testContextID"))
            {
                url = url + "&testContextID=" + testContextID;
            }
            // Only the tokens are checked; the response text itself is not asserted on.
            string output = PortalURLTests.MakePostRequestAndGetResponseText(url, parameters);
           // compName is taken from the query string, so reading it back as examplecorp shows the
           // query reached the flow.
           var compName = UnitTestController.GetTokenValue(testContextID, "compName");
            FrameworkUnitTestAssertion.Assert(compName=="examplecorp", "CompName does not match, should be 'examplecorp', getting value from token '"+compName+"'");
            // The form post is expected to reach the flow as an XML payload, so the field must
            // show up as a department element with the value testing.
            var payload = UnitTestController.GetTokenValue(testContextID, "payloadData");
            FrameworkUnitTestAssertion.Assert(payload.Contains("<department>testing</department>"), "department node is not present");        
        }
        
        /// <summary>
        /// Posts JSON whose inputs a to d are all null and expects each URL form to finish the flow
        /// and report Done, so null inputs are accepted.
        /// </summary>
        public void FlowWithInputCanBeNull()
        {
            string url = baseurl + "?FlowId=fd231d03-980d-11e9-8f7a-080027d39f56&Action=api&outputtype=json";
            // The credentials travel as userid and password fields in the body, so none of the
            // three URLs needs a session.
            string data = "{\"userid\":\"admin@portal.example\",\"password\":\"admin\",\"a\":null,\"b\":null,\"c\":null,\"d\":null}";
            string output = Helpers.PostXMLOrJsonString(url, data, "json");
            Helpers.ValidateJSONData(output);
            FrameworkUnitTestAssertion.Assert(output.Contains("Done"), "Flow should have completed successfully");
            
            // The restapi forms omit outputtype, yet JSON is still expected, because the body is
            // JSON.
            url = baseurl + "restapi/api-unit-test/flow/with/can/be/null/inputs";
            output = Helpers.PostXMLOrJsonString(url, data, "json");
            Helpers.ValidateJSONData(output);
            FrameworkUnitTestAssertion.Assert(output.Contains("Done"), "Flow should have completed successfully");
            
            url = baseurl + "restapi/Flow/fd231d03-980d-11e9-8f7a-080027d39f56";
            output = Helpers.PostXMLOrJsonString(url, data, "json");
            Helpers.ValidateJSONData(output);
            FrameworkUnitTestAssertion.Assert(output.Contains("Done"), "Flow should have completed successfully");
        }

        /// <summary>
        /// Requests the raw JSON output with gzip or deflate allowed, through all three URL forms,
        /// each authenticated by a sessionid query parameter.
        /// </summary>
        public void FlowAPIWithRawJsonOutputTypeByPostGzip()
        {
            //portal
            string url = string.Format("{0}?sessionid={1}&FlowId=6dcdb559-e77a-11e4-939c-902b34b816c8&Action=api", baseurl, currentContext.SessionValue);
            AssertFlowApiWithRawJsonPostGzip(url);
            
            //restapi
            url = baseurl + "restapi/api-unit-test/simple/input/complex/output?sessionid=" + currentContext.SessionValue;
            AssertFlowApiWithRawJsonPostGzip(url);
            
            //restapi backward compatibility
            url = baseurl + "restapi/Flow/6dcdb559-e77a-11e4-939c-902b34b816c8?sessionid=" + currentContext.SessionValue;
            AssertFlowApiWithRawJsonPostGzip(url);
        }

        /// <summary>
        /// Posts a body that sets outputtype to RawJson, decompresses the reply by hand according
        /// to Content-Encoding, and passes the text to AssertRawJsonOutputTypeResult.
        /// </summary>
        private void AssertFlowApiWithRawJsonPostGzip(string url)
        {
            // The output type travels in the JSON body instead of the URL, so the server must read
            // outputtype from the posted data.
            string data = "{\r\n" +
                          "                                    \"outputtype\":\"RawJson\",\r\n" +
                          "                                    \"EmailAddress\":\"admin@portal.example\"\r\n" +
                          "                                }";
            // The lambda is handed the request so the Accept-Encoding header can be added; the
            // using disposes the response and its stream.
            using(HttpWebResponse response = PortalURLTests.MakePostRequestRaw(url, data, request => { request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate"); }) as HttpWebResponse)
            {
                // The stream from GetResponseStream is used as-is unless the encoding header says
                // it is compressed, and then it is wrapped in a decompressing stream.
                Stream responseStream = response.GetResponseStream();
                // ZalvoViaServices will gzip the response by default so we need to ungzip it
                if (response.ContentEncoding.ToLower().Contains("gzip"))
                    responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
                else if (response.ContentEncoding.ToLower().Contains("deflate"))
                    responseStream = new System.IO.Compression.DeflateStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
                else
                    FrameworkUnitTestAssertion.AssertAlways("Response ContentEncoding was not gzip or deflate");

                // Reading to the end through the wrapper yields the decompressed JSON text.
                StreamReader reader = new StreamReader(responseStream);
                string output = reader.ReadToEnd();
                AssertRawJsonOutputTypeResult(output);
            }
        }
        
        /// <summary>
        /// Calls a flow whose Allow REST API Calls property is off and expects the exact
        /// business-rule message naming that flow instead of a result.
        /// </summary>
        public void AllowRestApiCallsPropertyTest()
        {
            var errorMsg = "[BusinessRule] REST API calls have been disabled for this Flow : AllowRestApiCallsPropertyTest";
            // There is no outputtype or session in the URL; both the output type and the
            // credentials travel in the JSON body.
            var url = string.Format("{0}?FlowId=05563447-b207-11ea-aa33-408d5c973c5c&Action=api", baseurl);
            string data = "{\r\n" +
                          "                                    \"outputtype\":\"Json\",\r\n" +
                          "                                    \"userid\":\"admin@portal.example\",\r\n" +
                          "                                     \"password\":\"admin\"\r\n" +
                          "                                }";
            var output = Helpers.PostXMLOrJsonString(url, data, "json");
            // Exact equality is required, so the reply must be the bare message with nothing
            // around it.
            FrameworkUnitTestAssertion.Assert(output.Equals(errorMsg), "REST call on flow works when even after 'Allow REST API Calls' property set as false");      
        }

        /// <summary>
        /// XML account record with group memberships and a password, for posting to flows that take
        /// an account. Empty elements leave fields unset, and 0001-01-01T00:00:00 is the minimum
        /// DateTime value.
        /// </summary>
        private string ComplexXmlDataToPost = @"<Parameters>
                    <authid>AUTH_ID_PLACEHOLDER</authid>
                    <account>
                    <LanguageName></LanguageName>
                    <FirstName>XML</FirstName>
                    <MiddleInitial></MiddleInitial>
                    <LastName>Account</LastName>
                    <NickName></NickName>
                    <UserCulture></UserCulture>
                    <JobTitle></JobTitle>
                    <SecurityQuestion></SecurityQuestion>
                    <SecurityAnswer></SecurityAnswer>
                    <SecurityQuestion2></SecurityQuestion2>
                    <SecurityAnswer2></SecurityAnswer2>
                    <SecurityQuestion3></SecurityQuestion3>
                    <SecurityAnswer3></SecurityAnswer3>
                    <TimezoneName></TimezoneName>
                    <AccountType>Person</AccountType>
                    <AccountPictureID></AccountPictureID>
                    <AllowedImpersonations></AllowedImpersonations>
                    <NumberOfAttempts>0</NumberOfAttempts>
                    <LastPasswordResetDate>0001-01-01T00:00:00</LastPasswordResetDate>
                    <AccountID></AccountID>
                    <EmployeeID></EmployeeID>
                    <Department></Department>
                    <Company></Company>
                    <IsActive>true</IsActive>
                    <IsConfirmed>false</IsConfirmed>
                    <NeverExpires>false</NeverExpires>
                    <CanUsePortal>false</CanUsePortal>
                    <EmailAddress>test.user@portal.example</EmailAddress>
                    <UserType>Machine</UserType>
                    <AuthenticationType>ActiveDirectory</AuthenticationType>
                    <DefaultFolderId></DefaultFolderId>
                    <HomeFolderID></HomeFolderID>
                    <LastUSN>0</LastUSN>
                    <UserIdentifier></UserIdentifier>
                    <PermittedIPAddresses></PermittedIPAddresses>
                    <LocationId></LocationId>
                    <Rights></Rights>
                    <MustChangePasswordOnNextLogin>false</MustChangePasswordOnNextLogin>
                    <Theme></Theme>
                    <Hidden>false</Hidden>
                    <AdministratorViewOnly>false</AdministratorViewOnly>
                    <EntityFolderID></EntityFolderID>
                    <HistoryFolderID></HistoryFolderID>
                    <AllTagsData></AllTagsData>
                    <EntityName></EntityName>
                    <EntityDescription></EntityDescription>
                    <State></State>
                    <CreatedOnDate>0001-01-01T00:00:00</CreatedOnDate>
                    <ModifiedDate>0001-01-01T00:00:00</ModifiedDate>
                    <CreatedBy></CreatedBy>
                    <ModifiedBy></ModifiedBy>
                    <Archived>false</Archived>
                    <ArchivedBy></ArchivedBy>
                    <ArchivedDate>0001-01-01T00:00:00</ArchivedDate>
                    <Deleted>false</Deleted>
                    <DeletedBy></DeletedBy>
                    <DeletedOn>0001-01-01T00:00:00</DeletedOn>
                    <CustomLongDescription></CustomLongDescription>
                    <CustomShortDescription></CustomShortDescription>
                    </account>
                    <ArrayOfmemberOf>
                    <memberOf>ADMINISTRATORS GROUP</memberOf>
                    <memberOf>DESIGNERS GROUP</memberOf>
                    </ArrayOfmemberOf>
                    <password>admin</password>
                    </Parameters>";

        /// <summary>
        /// JSON counterpart of the XML record, with unset fields as null and dates as "1/1/0001
        /// 12:00:00 AM". It differs in FirstName (Rest), IsConfirmed and CanUsePortal (true), has
        /// LastLoginDate, FirstLoginDate and ExtensionData, and has no memberOf list.
        /// </summary>
        private string ComplexJsonDataToPost = @"{
            ""authid"":""AUTH_ID_PLACEHOLDER"",
            ""account"":{
            ""LanguageName"":null,
            ""FirstName"":""Rest"",
            ""MiddleInitial"":null,
            ""LastName"":""Account"",
            ""NickName"":null,
            ""UserCulture"":null,
            ""JobTitle"":null,
            ""SecurityQuestion"":null,
            ""SecurityAnswer"":null,
            ""SecurityQuestion2"":null,
            ""SecurityAnswer2"":null,
            ""SecurityQuestion3"":null,
            ""SecurityAnswer3"":null,
            ""TimezoneName"":null,
            ""AccountType"":""Person"",
            ""AccountPictureID"":null,
            ""AllowedImpersonations"":null,
            ""NumberOfAttempts"":0,
            ""LastPasswordResetDate"":""1/1/0001 12:00:00 AM"",
            ""AccountID"":null,
            ""EmployeeID"":null,
            ""Department"":null,
            ""Company"":null,
            ""IsActive"":true,
            ""IsConfirmed"":true,
            ""NeverExpires"":false,
            ""CanUsePortal"":true,
            ""EmailAddress"":""test.user@portal.example"",
            ""UserType"":""Machine"",
            ""AuthenticationType"":""ActiveDirectory"",
            ""DefaultFolderId"":null,
            ""HomeFolderID"":null,
            ""LastUSN"":0,
            ""UserIdentifier"":null,
            ""PermittedIPAddresses"":null,
            ""LocationId"":null,
            ""Rights"":null,
            ""MustChangePasswordOnNextLogin"":false,
            ""Theme"":null,
            ""LastLoginDate"":null,
            ""FirstLoginDate"":null,
            ""Hidden"":false,
            ""AdministratorViewOnly"":false,
            ""EntityFolderID"":null,
            ""HistoryFolderID"":null,
            ""AllTagsData"":null,
            ""EntityName"":null,
            ""EntityDescription"":null,
            ""State"":null,
            ""CreatedOnDate"":""1/1/0001 12:00:00 AM"",
            ""ModifiedDate"":""1/1/0001 12:00:00 AM"",
            ""CreatedBy"":null,
            ""ModifiedBy"":null,
            ""Archived"":false,
            ""ArchivedBy"":null,
            ""ArchivedDate"":""1/1/0001 12:00:00 AM"",
            ""ExtensionData"":null,
            ""Deleted"":false,
            ""DeletedBy"":null,
            ""DeletedOn"":""1/1/0001 12:00:00 AM"",
            ""CustomLongDescription"":null,
            ""CustomShortDescription"":null
            },
            ""password"":""admin""
            }";
    }
}
