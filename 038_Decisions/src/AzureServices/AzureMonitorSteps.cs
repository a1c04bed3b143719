/*
 * Sends custom JSON log records to an Azure Monitor Log Analytics workspace, signing each request
 * with a shared key. SendMonitorData builds the string to sign from the method, the body byte
 * length, the content type, the date header and the resource path. BuildSignature hashes that
 * string with HMAC-SHA256 using the decoded key. PostData sends the JSON with the matching headers
 * and returns the response body text.
 */
using TorveNor.Design.Flow;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Decisions.AzureServices
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Azure Monitor")]
    public class AzureMonitorSteps
    {
        public AzureMonitorSteps()
        {
        }

        /// <summary>
        /// Send a request to the POST API endpoint
        /// </summary>
        public string SendMonitorData(string CustomerId, string Base64SharedKey, string LogName, string JsonLogData, string TimeStampField = "")
        {
           
            // The RFC 1123 date is computed once and used both in the signed string and in the
            // x-ms-date header, which must match for the signature to verify.
            string dateString = DateTime.UtcNow.ToString("r");
            // The signed length is the UTF-8 byte count, not the character count (é adds 2),
            // matching the UTF-8 body PostData sends.
            byte[] bytes = Encoding.UTF8.GetBytes(JsonLogData);
            string stringToHash = "POST\n" + bytes.Length.ToString() + "\napplication/json\n" + "x-ms-date:" + dateString + "\n/api/logs";
            string hashedString = BuildSignature(stringToHash, Base64SharedKey);
            string signature = "SharedKey " + CustomerId + ":" + hashedString;
            return PostData(CustomerId, LogName, signature, dateString, JsonLogData, TimeStampField);
        }

        // Build the API signature
        internal static string BuildSignature(string message, string secret)
        {
            var encoding = new ASCIIEncoding();
            // The shared key must be valid Base64, or Convert.FromBase64String throws a
            // FormatException.
            byte[] keyByte = Convert.FromBase64String(secret);
            byte[] messageBytes = encoding.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hash = hmacsha256.ComputeHash(messageBytes);
                return Convert.ToBase64String(hash);
            }
        }

        // Send a request to the POST API endpoint
        internal static string PostData(string customerId, string LogName, string signature, string date, string json, string TimeStampField)
        {
            string url = "https://" + customerId + ".ods.opinsights.azure.com/api/logs?api-version=2016-04-01";
            using (HttpClient client = new System.Net.Http.HttpClient())
            {
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                client.DefaultRequestHeaders.Add("Log-Type", LogName); 
                client.DefaultRequestHeaders.Add("Authorization", signature);
                client.DefaultRequestHeaders.Add("x-ms-date", date);
                // This header is sent on every request, empty when TimeStampField is left at its
                // default.
                client.DefaultRequestHeaders.Add("time-generated-field", TimeStampField);

                using (HttpContent httpContent = new StringContent(json, Encoding.UTF8))
                {
                    httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    Uri tmp = new Uri(url);
                    // Blocks on the POST and then on reading the body; the response text is
                    // returned for any status code.
                    Task<HttpResponseMessage> response = client.PostAsync(tmp, httpContent);
                    using (HttpResponseMessage responseMessage = response.Result)
                    {
                        HttpContent responseContent = responseMessage.Content;

                        string result = responseContent.ReadAsStringAsync().Result;

                        return result;
                    }
                }
            }
        }

    }
}
