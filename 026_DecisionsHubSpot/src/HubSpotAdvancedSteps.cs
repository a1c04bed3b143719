/*
 * Static HubSpot REST helpers, registered as flow steps under Integration/HubSpot/Advanced. Each
 * public method loads an OAuth token through GetTokenById, forms the request URL by appending the
 * given path to the token's InstanceUrl, sends it through OAuth2Utility, and reads the reply body
 * with GetStringFromResponse. The two query methods then parse that JSON with
 * JavaScriptSerializer: the single-result form flattens one object into a DynamicDataRow, and the
 * multi-result form wraps a records array plus paging fields in a HubSpotQueryResult.
 */
using TorveNor.Data.ORMapper;
using Decisions.OAuth;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.OAuth.OAuth2;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using TorveNor;
using TorveNor.Design.Flow.Mapping;

namespace Decisions.HubSpot
{
    [AutoRegisterMethodsOnClass(true, "Integration/HubSpot/Advanced")]
    public class HubSpotAdvancedSteps
    {

        public static DynamicDataRow RunHubSpotQuerySingleResult(
            [TokenPicker] string tokenId,
            string serviceUrlAfterInstance,
            string queryStringParameters
            )
        {
            OAuthToken token = GetTokenById(tokenId);

            String serviceUrl = token.InstanceUrl + serviceUrlAfterInstance;
            if (!string.IsNullOrEmpty(queryStringParameters))
                serviceUrl += "?" + queryStringParameters;

            var webResponse = OAuth2Utility.HttpGet(serviceUrl, null, token);
            string stringResponse = GetStringFromResponse(webResponse);

            // Parse Json into a JavaScript Dynamic Object
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            dynamic results = serializer.Deserialize<dynamic>(stringResponse);

            List<DataPair> data = new List<DataPair>();

            // Only the top-level keys become pairs; nested JSON objects and arrays stay as
            // dictionary or array values inside each pair.
            foreach (String key in results.Keys)
            {
                data.Add(new DataPair(key, results[key]));
            }

            return new DynamicDataRow(data.ToArray());
        }

        public static HubSpotQueryResult RunHubSpotQueryMultiResult(
            [TokenPicker] string tokenId,
            string serviceUrlAfterInstance,
            string queryStringParameters,
            string recordsField,
            string offsetField = "offset",
            string hasMoreField = "hasMore"
            )
        {
            OAuthToken token = GetTokenById(tokenId);

            String serviceUrl = token.InstanceUrl + serviceUrlAfterInstance;
            if (!string.IsNullOrEmpty(queryStringParameters))
                serviceUrl += "?" + queryStringParameters;

            var webResponse = OAuth2Utility.HttpGet(serviceUrl, null, token);
            string stringResponse = GetStringFromResponse(webResponse);

            // Parse Json into a JavaScript Dynamic Object
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            dynamic results = serializer.Deserialize<dynamic>(stringResponse);

            String lastOffset = string.Empty;
            // With no offset field name, LastOffset stays empty; the hasMore and records fields
            // are read unconditionally, so the response must contain them, with records as an
            // array of objects.
            if (!string.IsNullOrEmpty(offsetField))
                lastOffset = results[offsetField].ToString();
            return new HubSpotQueryResult(lastOffset, results[hasMoreField], results[recordsField]);
        }

        /// <summary>
        /// Returns the raw response text unparsed, leaving interpretation to the flow.
        /// </summary>
        public static String RunHubSpotQueryGetJson(
            [TokenPicker] string tokenId,
            string serviceUrlAfterInstance,
            string queryStringParameters)
        {
            OAuthToken token = GetTokenById(tokenId);

            String serviceUrl = token.InstanceUrl + serviceUrlAfterInstance;
            if (!string.IsNullOrEmpty(queryStringParameters))
                serviceUrl += "?" + queryStringParameters;

            var webResponse = OAuth2Utility.HttpGet(serviceUrl, null, token);
            string stringResponse = GetStringFromResponse(webResponse);

            return stringResponse;
        }

        public static String HubSpotInsertData(
            [TokenPicker] string tokenId,
            string serviceUrlAfterInstance,
            string data
            )
        {
            OAuthToken token = GetTokenById(tokenId);

            // No query string is added here; the data string is sent as the request body.
            var webResponse = OAuth2Utility.HttpPost(token.InstanceUrl + serviceUrlAfterInstance, data, token);

            string stringResponse = GetStringFromResponse(webResponse);


            return stringResponse;
        }

        public static String HubSpotUpdateData(
            [TokenPicker] string tokenId,
            string serviceUrlAfterInstance, 
            string data, 
            string HttpMethod="POST"
            )
        {
            OAuthToken token = GetTokenById(tokenId);

            // The same helper as the insert call, but with a chosen HTTP method; for example, the
            // timeline event step passes "PUT".
            var webResponse = OAuth2Utility.HttpPost(token.InstanceUrl + serviceUrlAfterInstance, data, token, HttpMethod);

            string stringResponse = GetStringFromResponse(webResponse);


            return stringResponse;
        }

        private static OAuthToken GetTokenById(String tokenId)
        {
            var orm = new ORM<OAuthToken>();
            var token = orm.Fetch(tokenId); //send the object ID of the token
            // A stored token without a base URL is given the public HubSpot API host and saved, so
            // later fetches of the same token already carry it.
            if (token != null && string.IsNullOrEmpty(token.InstanceUrl))
            {
                token.InstanceUrl = "https://api.hubapi.com";
                orm.Store(token);
            }
            return token;
        }

        // This function extracts the stream reader response from the webresponse into a string
        private static string GetStringFromResponse(WebResponse response)
        {
            // The body is decoded as UTF-8, which is what the API returns.
            Encoding encoding = Encoding.UTF8;
            // A null response yields null rather than an empty string; otherwise both the reader
            // and the response are closed after reading.
            if (response != null)
            {
                StreamReader streamReader = new StreamReader(response.GetResponseStream(), encoding);

                string responseString = string.Empty;
                responseString = streamReader.ReadToEnd();
                streamReader.Close();
                response.Close();
                return responseString;
            }
            return null;
        }

    }
}
