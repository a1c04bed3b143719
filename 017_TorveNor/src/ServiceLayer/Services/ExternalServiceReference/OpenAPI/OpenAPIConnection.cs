/*
 * Holds the base URL and credentials of an OpenAPI connection as data-contract members and builds
 * an HttpClient from the URL.
 */
using System;
using System.Runtime.Serialization;
using System.Net.Http;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    /// <summary>
    /// Storage class to store connection values in.
    /// </summary>
    [DataContract]
    public class OpenAPIConnection
    {
        [DataMember]
        public string BaseURL { get; set; }
        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Each call creates a new client, and a null or malformed BaseURL makes the Uri
        /// constructor throw.
        /// </summary>
        public HttpClient GetHttpClient()
        {
            return new HttpClient() { BaseAddress = new Uri(BaseURL) };
        }
    }
}
