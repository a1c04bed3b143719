/*
 * Makes blocking JSON POST calls over HTTP. Post builds one JSON object with a property for each
 * RestParameter, sends it, and returns the body text or throws on a non-success status. Call<T>
 * deserializes that text with default settings, while the plain Call discards it.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.Utilities.RESTServices.JSONConverters;

namespace TorveNor.Utilities.RESTServices
{
    /// <summary>
    /// Posts the named parameters of a call as one JSON object to a "/API/&lt;Service&gt;/JS/&lt;Method&gt;"
    /// url and reads the JSON answer back. Objects are tagged with their "__type" (see TaldeZo) so
    /// the server can bind abstract parameters such as the user context.
    /// </summary>
    public static class RestServiceHelper
    {
        /// <summary>
        /// A single HttpClient is shared by every call on every thread instead of being created for
        /// each request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Only outgoing values go through TaldeZo. Call&lt;T&gt; reads answers without it.
        /// </summary>
        private static readonly JsonSerializerSettings requestSettings = new JsonSerializerSettings
        {
            Converters = { new TaldeZo() }
        };

        public static T Call<T>(string url, params RestParameter[] parameters)
        {
            string responseText = Post(url, parameters);
            // An empty or whitespace body yields default(T), for example null for a class or 0 for
            // int, instead of a parse error.
            if (string.IsNullOrWhiteSpace(responseText))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(responseText);
        }

        public static void Call(string url, params RestParameter[] parameters)
        {
            Post(url, parameters);
        }

        private static string Post(string url, RestParameter[] parameters)
        {
            JObject body = new JObject();
            JsonSerializer serializer = JsonSerializer.Create(requestSettings);
            if (parameters != null)
            {
                foreach (RestParameter parameter in parameters)
                {
                    // A later parameter with the same name overwrites the earlier one. Null values
                    // are sent as JSON null rather than left out.
                    body[parameter.Name] = parameter.Value == null ? JValue.CreateNull() : JToken.FromObject(parameter.Value, serializer);
                }
            }

            using (StringContent content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = client.PostAsync(url, content).GetAwaiter().GetResult())
            {
                string responseText = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    // The body is read before the status is checked so it can go into the message,
                    // for example "Call to 'x' failed with 500 Internal Server Error: ...".
                    throw new InvalidOperationException(string.Format("Call to '{0}' failed with {1} {2}: {3}", url, (int)response.StatusCode, response.ReasonPhrase, responseText));
                }
                return responseText;
            }
        }
    }
}
