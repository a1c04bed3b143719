/*
 * Flow step that calls one REST method. InputData and OutcomeScenarios describe the step's inputs
 * and outputs from the method's settings and its service's settings. Run rebuilds the same names
 * to read the values and build the request. Run resolves the auth settings and the OAuth token,
 * builds the URL, sets up a handler for certificates and credentials, adds headers, Authorization
 * and body, sends the request synchronously, and turns the response into "Result". Failures return
 * the "Error" path with the text in "Full Error". The one exception is a missing method, which
 * throws out of Run. The loaded RESTMethod is kept on the instance after its first fetch.
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    using TorveNor.Data.DataTypes;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.CoreSteps;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.Utilities;
    using Decisions.OAuth;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Xml.Serialization;

    /// <summary>
    /// Flow step that calls one RESTMethod: the URL, headers and body are built from the method and
    /// its RESTService, the {} variables come from the step inputs, and the response comes back as
    /// "Result" on the "Done" path. Any failure, including a non-success status code, takes the
    /// "Error" path with the details in "Full Error".
    /// </summary>
    [Writable]
    public class RestServiceMethodStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        /// <summary>
        /// These names are both the names shown in InputData and OutcomeScenarios and the keys Run
        /// reads from StepStartData.Data, so both sides must use the same names.
        /// </summary>
        private const string PATH_DONE = "Done";
        private const string PATH_ERROR = "Error";
        private const string RESULT_OUTPUT = "Result";
        private const string FULL_ERROR_OUTPUT = "Full Error";

        private const string BASE_URL_INPUT = "Base URL";
        private const string REQUEST_BODY_INPUT = "Request Body";
        private const string BINARY_DATA_INPUT = "Binary Data";
        private const string MULTIPART_INPUT = "Multipart Form Data";
        private const string USERNAME_INPUT = "Username";
        private const string PASSWORD_INPUT = "Password";
        private const string OAUTH_TOKEN_INPUT = "OAuth Token";

        /// <summary>
        /// Matches one level of braces with at least one character inside. "{a}{b}" gives a and b,
        /// "{}" gives nothing, and in "{{x}}" only the inner "{x}" matches.
        /// </summary>
        private static readonly Regex braceVariables = new Regex(@"\{([^{}]+)\}");

        [WritableValue]
        private string restMethodId;

        /// <summary>
        /// The default is 100 seconds.
        /// </summary>
        [WritableValue]
        private int requestTimeoutMs = 100000;

        /// <summary>
        /// A cache filled by GetRestServiceMethod; it is not stored with the step.
        /// </summary>
        private RESTMethod restMethod;

        public RestServiceMethodStep()
        {
        }

        public RestServiceMethodStep(string restMethodId)
        {
            this.restMethodId = restMethodId;
        }

        [PropertyHidden]
        public string RestMethodId
        {
            get { return this.restMethodId; }
        }

        /// <summary>
        /// How long the request may take, in milliseconds.
        /// </summary>
        [PropertyClassification(0, "Request Timeout (ms)", new[] { "Settings" })]
        public int RequestTimeoutMs
        {
            get { return this.requestTimeoutMs; }
            set
            {
                this.requestTimeoutMs = value;
                this.OnPropertyChanged(nameof(RequestTimeoutMs));
            }
        }

        /// <summary>
        /// The names between {} in the text, each once, in the order they first appear; empty for
        /// null or empty text.
        /// </summary>
        public static List<string> GetVarNamesFromBraces(string text)
        {
            List<string> names = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return names;
            }

            // For example, "a/{id}/b/{id}/{name}" gives ["id", "name"].
            foreach (Match match in braceVariables.Matches(text))
            {
                string name = match.Groups[1].Value;
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }
            return names;
        }

        /// <summary>
        /// The method this step calls, loaded once per step instance. When it is missing, throws if
        /// throwIfMissing is set, else returns null.
        /// </summary>
        public RESTMethod GetRestServiceMethod(bool throwIfMissing)
        {
            // While the method cannot be found, restMethod stays null and every call fetches
            // again. Once found, it is never reloaded for this instance.
            if (this.restMethod == null && !string.IsNullOrEmpty(this.restMethodId))
            {
                this.restMethod = new ORM<RESTMethod>().Fetch(this.restMethodId);
            }
            if (this.restMethod == null && throwIfMissing)
            {
                throw new LoggedException("REST method " + this.restMethodId + " not found");
            }
            return this.restMethod;
        }

        public DataDescription[] InputData
        {
            get
            {
                RESTMethod method = this.GetRestServiceMethod(false);
                if (method == null)
                {
                    return new DataDescription[0];
                }

                RESTService service = method.GetService();
                // The method's own auth settings apply when OverrideAuthentication is set;
                // otherwise the service's settings apply.
                IRestServiceAuthConfig authConfig = method.OverrideAuthentication ? method : (IRestServiceAuthConfig)service;
                List<DataDescription> inputs = new List<DataDescription>();

                // A FromFlow override asks for one "Base URL" input. A Static override, or no
                // override, asks for that URL's brace variables. A FromToken override asks for
                // nothing, because the base URL comes from the token.
                if (method.OverrideBaseUrl && method.BaseUrlSource == RestMethodBaseUrlOverride.FromFlow)
                {
                    inputs.Add(new DataDescription(typeof(string), BASE_URL_INPUT));
                }
                else if (!method.OverrideBaseUrl || method.BaseUrlSource == RestMethodBaseUrlOverride.Static)
                {
                    AddStringInputs(inputs, GetVarNamesFromBraces(method.OverrideBaseUrl ? method.StaticBaseUrl : service.RestServiceUrl));
                }
                AddStringInputs(inputs, GetVarNamesFromBraces(method.UrlSegment));
                // Each header without a constant value becomes a string input named after its
                // VariableName. AddStringInputs drops any name already present.
                AddStringInputs(inputs, method.GetHeaders().Where(h => !h.UseConstantValue).Select(h => h.VariableName));

                // Only non-GET methods get body inputs. A GET can only take an object that is
                // serialized into the query string.
                if (method.Method != RestInputMethod2.Get)
                {
                    if (method.ContentType == RestContentType2.MultipartFormData)
                    {
                        inputs.Add(new DataDescription(typeof(MultiPartFormDataPart), MULTIPART_INPUT, true));
                    }
                    else if (method.RequestBodyFormat == RestRequestBodyFormat.FromFlowString)
                    {
                        AddStringInputs(inputs, new[] { REQUEST_BODY_INPUT });
                    }
                    else if (method.RequestBodyFormat == RestRequestBodyFormat.Binary)
                    {
                        inputs.Add(new DataDescription(typeof(byte[]), BINARY_DATA_INPUT));
                    }
                    else if (method.RequestBodyFormat == RestRequestBodyFormat.FromStatic)
                    {
                        AddStringInputs(inputs, GetVarNamesFromBraces(method.RequestBody));
                    }
                    else if (method.RequestBodyFormat == RestRequestBodyFormat.FromDataType)
                    {
                        Type inputType = method.GetInputDataType();
                        if (method.InputIsArrayIsVisible && method.InputIsArray)
                        {
                            // GetContent looks up the same "List of " name, so the two must stay
                            // in step.
                            inputs.Add(new DataDescription(inputType, "List of " + inputType.Name, true));
                        }
                        else
                        {
                            inputs.Add(new DataDescription(inputType, inputType.Name));
                        }
                    }
                }
                else if (method.SerializeToQueryString)
                {
                    Type queryType = TypeUtilities.FindTypeByFullName(method.QueryStringSerializeType, true);
                    inputs.Add(new DataDescription(queryType, queryType.Name));
                }

                // Credential and token inputs appear only when the values are not static. Signed
                // OAuth 1 needs no token input.
                if (authConfig.AuthType == RestServiceAuthType.Basic && !authConfig.UseStaticBasicCreds)
                {
                    AddStringInputs(inputs, new[] { USERNAME_INPUT, PASSWORD_INPUT });
                }
                else if (authConfig.AuthType == RestServiceAuthType.OAuth && !authConfig.UseStaticTokenId && !authConfig.UseSignedOAuth1)
                {
                    AddStringInputs(inputs, new[] { OAUTH_TOKEN_INPUT });
                }

                return inputs.ToArray();
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<DataDescription> outputs = new List<DataDescription>();
                RESTMethod method = this.GetRestServiceMethod(false);
                if (method != null)
                {
                    // Other output types give a "Done" path with no outputs.
                    switch (method.OutputType)
                    {
                        case RestOutputType2.RawValue:
                            outputs.Add(new DataDescription(typeof(string), RESULT_OUTPUT));
                            break;
                        case RestOutputType2.Binary:
                            outputs.Add(new DataDescription(typeof(FileData), RESULT_OUTPUT));
                            break;
                        case RestOutputType2.SelectType:
                            outputs.Add(new DataDescription(method.GetResultDataType(), RESULT_OUTPUT, method.ResultIsArray));
                            break;
                    }
                }

                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_DONE, outputs.ToArray()),
                    new OutcomeScenarioData(PATH_ERROR, new DataDescription(typeof(string), FULL_ERROR_OUTPUT))
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // This call is outside the try, so a missing method throws from Run instead of taking
            // the "Error" path.
            RESTMethod method = this.GetRestServiceMethod(true);
            try
            {
                RESTService service = method.GetService();
                IRestServiceAuthConfig authConfig = method.OverrideAuthentication ? method : (IRestServiceAuthConfig)service;

                OAuthToken token = null;
                // A token is needed for every OAuth mode except signed OAuth 1. It is fetched
                // before the URL is built because the FromToken base URL reads it.
                if (authConfig.AuthType == RestServiceAuthType.OAuth && !authConfig.UseSignedOAuth1)
                {
                    string tokenId = authConfig.UseStaticTokenId ? authConfig.TokenId : GetInput(data, OAUTH_TOKEN_INPUT) as string;
                    token = new ORM<OAuthToken>().Fetch(tokenId);
                    if (token == null)
                    {
                        throw new LoggedException("OAuth token " + tokenId + " not found");
                    }
                }

                string url = this.GetUrl(method, service, token, data);

                // The handler, client and request are disposed together when the call ends.
                using (HttpClientHandler handler = CreateHandler(authConfig, data))
                using (HttpClient client = new HttpClient(handler))
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method.GetHttpMethod()), url))
                {
                    // The timeout is set before the only send on this client.
                    client.Timeout = TimeSpan.FromMilliseconds(this.RequestTimeoutMs);
                    request.Headers.ExpectContinue = method.Expect100Continue;

                    if (!string.IsNullOrEmpty(method.Accept))
                    {
                        request.Headers.TryAddWithoutValidation("Accept", method.Accept);
                    }

                    foreach (RestHttpHeader header in method.GetHeaders())
                    {
                        // A missing header input becomes an empty string through Convert.ToString.
                        string value = header.UseConstantValue ? header.ConstantValue : Convert.ToString(GetInput(data, header.VariableName));
                        // TryAddWithoutValidation returns false for content headers such as
                        // Content-Type on request headers, so such a header entry is skipped
                        // without an error.
                        request.Headers.TryAddWithoutValidation(header.Key, value);
                    }

                    // Authorization is added after the custom headers.
                    this.AddAuthorization(request, authConfig, token, data);

                    if (method.Method != RestInputMethod2.Get)
                    {
                        request.Content = this.GetContent(method, data);
                    }

                    using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
                    {
                        // The body is read before the status check so that error results can
                        // include it.
                        byte[] responseBytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode)
                        {
                            // For example: "404 Not Found: <response text>".
                            return ErrorResult(string.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, GetResponseText(response, responseBytes)));
                        }

                        DataPair[] outputs = this.GetOutputs(method, response, responseBytes);
                        return new ResultData(PATH_DONE, outputs);
                    }
                }
            }
            catch (Exception ex)
            {
                // ex.ToString includes the exception type, message and stack trace.
                return ErrorResult(ex.ToString());
            }
        }

        private static ResultData ErrorResult(string fullError)
        {
            return new ResultData(PATH_ERROR, new DataPair[] { new DataPair(FULL_ERROR_OUTPUT, fullError) });
        }

        private static void AddStringInputs(List<DataDescription> inputs, IEnumerable<string> names)
        {
            // A name used in several places is asked for once; the same value fills all of them.
            foreach (string name in names)
            {
                if (!string.IsNullOrEmpty(name) && !inputs.Any(i => i.Name == name))
                {
                    inputs.Add(new DataDescription(typeof(string), name));
                }
            }
        }

        private static object GetInput(StepStartData data, string name)
        {
            object value;
            // A missing input reads as null.
            return data.Data.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Base URL (the service's, the static override, a flow input or the token's instance URL)
        /// joined to the segment with one slash, {} variables filled in and encoded, and the query
        /// string object appended for a GET.
        /// </summary>
        private string GetUrl(RESTMethod method, RESTService service, OAuthToken token, StepStartData data)
        {
            // The service URL is filled with the service's encoding. A Static override is filled
            // with the method's encoding. A FromFlow or FromToken base URL is used as it is, with
            // no variables filled in.
            string baseUrl = FillVariables(service.RestServiceUrl, data, service.TokenEncodingType);
            if (method.OverrideBaseUrl)
            {
                switch (method.BaseUrlSource)
                {
                    case RestMethodBaseUrlOverride.Static:
                        baseUrl = FillVariables(method.StaticBaseUrl, data, method.TokenEncodingType);
                        break;
                    case RestMethodBaseUrlOverride.FromFlow:
                        baseUrl = GetInput(data, BASE_URL_INPUT) as string;
                        break;
                    case RestMethodBaseUrlOverride.FromToken:
                        if (token == null)
                        {
                            throw new LoggedException("No OAuth token to take the base URL from");
                        }
                        baseUrl = token.InstanceUrl;
                        break;
                }
            }

            string segment = FillVariables(method.UrlSegment, data, method.TokenEncodingType);
            string url = baseUrl ?? string.Empty;
            if (!string.IsNullOrEmpty(segment))
            {
                // For example, base "svc/api/" with segment "/users/{id}" and id 7 gives
                // "svc/api/users/7". An empty segment leaves the base unchanged.
                url = url.TrimEnd('/') + "/" + segment.TrimStart('/');
            }

            if (method.Method == RestInputMethod2.Get && method.SerializeToQueryString)
            {
                Type queryType = TypeUtilities.FindTypeByFullName(method.QueryStringSerializeType, true);
                // The query object is read under its type's short name, as declared in InputData.
                // It is appended with "&" when the URL already has a "?".
                string query = ToFormUrlEncoded(GetInput(data, queryType.Name));
                if (!string.IsNullOrEmpty(query))
                {
                    url += (url.Contains("?") ? "&" : "?") + query;
                }
            }
            return url;
        }

        private static string FillVariables(string text, StepStartData data, TokenEncodingType encoding)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return braceVariables.Replace(text, match =>
            {
                // A missing variable becomes empty. For "a b", URLEncoded gives "a+b", URLEscaped
                // gives "a%20b", and any other setting leaves it as is.
                string value = Convert.ToString(GetInput(data, match.Groups[1].Value)) ?? string.Empty;
                switch (encoding)
                {
                    case TokenEncodingType.URLEncoded:
                        return HttpUtility.UrlEncode(value);
                    case TokenEncodingType.URLEscaped:
                        return Uri.EscapeDataString(value);
                    default:
                        return value;
                }
            });
        }

        private static HttpClientHandler CreateHandler(IRestServiceAuthConfig authConfig, StepStartData data)
        {
            HttpClientHandler handler = new HttpClientHandler();

            if (authConfig.IgnoreCertificateErrors)
            {
                // With this setting on, any server certificate is accepted.
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
            }

            if (authConfig.SslMutualAuthentication && authConfig.PfxCertificate != null && authConfig.PfxCertificate.Contents != null)
            {
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                // The client certificate is loaded from the stored PFX bytes with the mutual-auth
                // password, and only when mutual authentication is on and bytes exist.
                handler.ClientCertificates.Add(new X509Certificate2(authConfig.PfxCertificate.Contents, authConfig.MutualAuthPfxPassword));
            }

            if (authConfig.AuthType == RestServiceAuthType.Windows)
            {
                // Windows auth sends the credentials of the process the flow runs under.
                handler.UseDefaultCredentials = true;
            }
            else if (authConfig.AuthType == RestServiceAuthType.Basic && !authConfig.PreAuthenticateRequest)
            {
                // Without pre-authentication the credentials are sent only when the server asks.
                GetBasicCredentials(authConfig, data, out string userName, out string password);
                handler.Credentials = new NetworkCredential(userName, password);
            }
            return handler;
        }

        private static void GetBasicCredentials(IRestServiceAuthConfig authConfig, StepStartData data, out string userName, out string password)
        {
            if (authConfig.UseStaticBasicCreds)
            {
                userName = authConfig.Username;
                password = authConfig.Password;
            }
            else
            {
                userName = GetInput(data, USERNAME_INPUT) as string;
                password = GetInput(data, PASSWORD_INPUT) as string;
            }
        }

        private void AddAuthorization(HttpRequestMessage request, IRestServiceAuthConfig authConfig, OAuthToken token, StepStartData data)
        {
            if (authConfig.AuthType == RestServiceAuthType.Basic && authConfig.PreAuthenticateRequest)
            {
                GetBasicCredentials(authConfig, data, out string userName, out string password);
                // For example, user "u" and password "p" give "u:p", which encodes to "dTpw".
                string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            }
            else if (authConfig.AuthType == RestServiceAuthType.OAuth)
            {
                if (authConfig.UseSignedOAuth1)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("OAuth", GetSignedOAuth1Parameters(request, authConfig));
                }
                else
                {
                    // Run has already thrown when no token was found, so token is set here. An
                    // empty custom tag sends the token data with no prefix.
                    string tag = authConfig.UseCustomTagInAuthorizationHeader ? authConfig.CustomTagForAuthorizationHeader : "Bearer";
                    request.Headers.TryAddWithoutValidation("Authorization", string.IsNullOrEmpty(tag) ? token.TokenData : tag + " " + token.TokenData);
                }
            }
        }

        /// <summary>
        /// Two-legged OAuth 1.0a: the consumer key, nonce and timestamp signed with RSA-SHA1 by the
        /// private key of the PFX file, over the method, the URL and its query parameters.
        /// </summary>
        private static string GetSignedOAuth1Parameters(HttpRequestMessage request, IRestServiceAuthConfig authConfig)
        {
            // The ordinal SortedDictionary keeps the parameters ordered by name. The signature,
            // added later, is sorted in among them as well.
            SortedDictionary<string, string> oauthParameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", authConfig.ConsumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "RSA-SHA1" },
                { "oauth_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() },
                { "oauth_version", "1.0" }
            };

            Uri uri = request.RequestUri;
            // Keys and values are escaped before sorting, as OAuth 1.0a normalization requires.
            // The URL's query parameters are signed too, but body parameters are not.
            List<KeyValuePair<string, string>> signedParameters = oauthParameters.Select(p => new KeyValuePair<string, string>(Uri.EscapeDataString(p.Key), Uri.EscapeDataString(p.Value ?? string.Empty))).ToList();
            var query = HttpUtility.ParseQueryString(uri.Query);
            // ParseQueryString decodes the values, which are escaped again below. Items without a
            // name, such as "?flag", have a null key and are left out.
            foreach (string key in query.AllKeys.Where(k => k != null))
            {
                foreach (string value in query.GetValues(key))
                {
                    signedParameters.Add(new KeyValuePair<string, string>(Uri.EscapeDataString(key), Uri.EscapeDataString(value)));
                }
            }

            string normalizedParameters = string.Join("&", signedParameters
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            // GetLeftPart keeps the scheme, host, any non-default port and the path, and drops the
            // query.
            string baseUrl = uri.GetLeftPart(UriPartial.Path);
            // The base string is the upper-case method, the escaped URL and the escaped
            // parameters, joined by "&".
            string signatureBase = request.Method.Method.ToUpperInvariant() + "&" + Uri.EscapeDataString(baseUrl) + "&" + Uri.EscapeDataString(normalizedParameters);

            // Here the PFX is read from a file name with its own password, unlike the mutual-auth
            // certificate, which comes from stored bytes.
            using (X509Certificate2 certificate = new X509Certificate2(authConfig.PfxFilename, authConfig.PfxPassword))
            using (RSA rsa = certificate.GetRSAPrivateKey())
            {
                if (rsa == null)
                {
                    throw new LoggedException("Certificate " + authConfig.PfxFilename + " has no RSA private key");
                }
                byte[] signature = rsa.SignData(Encoding.ASCII.GetBytes(signatureBase), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                oauthParameters.Add("oauth_signature", Convert.ToBase64String(signature));
            }

            // Yields pairs such as oauth_consumer_key="k", separated by ", ".
            return string.Join(", ", oauthParameters.Select(p => Uri.EscapeDataString(p.Key) + "=\"" + Uri.EscapeDataString(p.Value ?? string.Empty) + "\""));
        }

        private HttpContent GetContent(RESTMethod method, StepStartData data)
        {
            string contentType = method.GetContentType();
            HttpContent content;

            if (method.ContentType == RestContentType2.MultipartFormData)
            {
                // A new boundary is made for each request and also placed in the Content-Type.
                string boundary = "----" + Guid.NewGuid().ToString("N");
                // A missing input sends an empty multipart body. The method's content type is not
                // applied here, because this branch returns first.
                MultiPartFormDataPart[] parts = GetInput(data, MULTIPART_INPUT) as MultiPartFormDataPart[] ?? new MultiPartFormDataPart[0];
                content = new ByteArrayContent(MultiPartFormDataPart.GetRequestBodyFromParts(parts, boundary));
                content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                return content;
            }

            switch (method.RequestBodyFormat)
            {
                case RestRequestBodyFormat.Binary:
                    content = new ByteArrayContent(GetInput(data, BINARY_DATA_INPUT) as byte[] ?? new byte[0]);
                    break;
                case RestRequestBodyFormat.FromStatic:
                    // Static body variables are filled without encoding.
                    content = new StringContent(FillVariables(method.RequestBody, data, TokenEncodingType.None) ?? string.Empty, Encoding.UTF8);
                    break;
                case RestRequestBodyFormat.FromDataType:
                    Type inputType = method.GetInputDataType();
                    bool inputIsArray = method.InputIsArrayIsVisible && method.InputIsArray;
                    // The input name matches the one InputData declares for this case.
                    object body = GetInput(data, inputIsArray ? "List of " + inputType.Name : inputType.Name);
                    content = new StringContent(Serialize(body, inputIsArray ? inputType.MakeArrayType() : inputType, method.GetSerializationFormat()), Encoding.UTF8);
                    break;
                default:
                    content = new StringContent(GetInput(data, REQUEST_BODY_INPUT) as string ?? string.Empty, Encoding.UTF8);
                    break;
            }

            // Removing first means the method's content type replaces the default that
            // StringContent sets, instead of being added next to it.
            if (!string.IsNullOrEmpty(contentType))
            {
                content.Headers.Remove("Content-Type");
                content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            return content;
        }

        private static string Serialize(object body, Type bodyType, RestSerializationFormat format)
        {
            if (body == null)
            {
                // A null body is sent as an empty string.
                return string.Empty;
            }

            switch (format)
            {
                case RestSerializationFormat.Xml:
                    using (StringWriter writer = new StringWriter())
                    {
                        // The XML serializer uses the body's runtime type.
                        new XmlSerializer(body.GetType()).Serialize(writer, body);
                        return writer.ToString();
                    }
                case RestSerializationFormat.FormUrlEncoded:
                    return ToFormUrlEncoded(body);
                default:
                    return JsonConvert.SerializeObject(body);
            }
        }

        /// <summary>
        /// The public readable properties of the object as name=value pairs; a list value repeats
        /// its name for each item.
        /// </summary>
        private static string ToFormUrlEncoded(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            List<string> pairs = new List<string>();
            // Only public, readable instance properties without index parameters are used, in the
            // order reflection returns them. For example, Id=7 and Tags=["a","b"] give
            // "Id=7&Tags=a&Tags=b". Null values are left out.
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                object value = property.GetValue(obj);
                if (value == null)
                {
                    continue;
                }

                if (value is IEnumerable && !(value is string))
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        pairs.Add(HttpUtility.UrlEncode(property.Name) + "=" + HttpUtility.UrlEncode(Convert.ToString(item)));
                    }
                }
                else
                {
                    pairs.Add(HttpUtility.UrlEncode(property.Name) + "=" + HttpUtility.UrlEncode(Convert.ToString(value)));
                }
            }
            return string.Join("&", pairs);
        }

        private static string GetResponseText(HttpResponseMessage response, byte[] responseBytes)
        {
            string charset = response.Content.Headers.ContentType?.CharSet;
            Encoding encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(charset))
            {
                try
                {
                    // Quotes around the charset are trimmed. An unknown name throws
                    // ArgumentException, and UTF-8 is kept.
                    encoding = Encoding.GetEncoding(charset.Trim('"'));
                }
                catch (ArgumentException)
                {
                    // Unknown charset: read as UTF-8.
                }
            }
            return encoding.GetString(responseBytes);
        }

        private DataPair[] GetOutputs(RESTMethod method, HttpResponseMessage response, byte[] responseBytes)
        {
            switch (method.OutputType)
            {
                case RestOutputType2.RawValue:
                    return new DataPair[] { new DataPair(RESULT_OUTPUT, GetResponseText(response, responseBytes)) };
                case RestOutputType2.Binary:
                    // The file name comes from the method's OutputFilename.
                    return new DataPair[] { new DataPair(RESULT_OUTPUT, new FileData(method.OutputFilename, responseBytes)) };
                case RestOutputType2.SelectType:
                    Type resultType = method.GetResultDataType();
                    if (method.ResultIsArray)
                    {
                        // This matches the array flag declared in OutcomeScenarios.
                        resultType = resultType.MakeArrayType();
                    }
                    string responseText = GetResponseText(response, responseBytes);
                    object result;
                    if (method.ResultDeserializationFormat == RestDeserializationFormat.Xml)
                    {
                        using (StringReader reader = new StringReader(responseText))
                        {
                            result = new XmlSerializer(resultType).Deserialize(reader);
                        }
                    }
                    else
                    {
                        // Every format other than Xml is read as JSON.
                        result = JsonConvert.DeserializeObject(responseText, resultType);
                    }
                    return new DataPair[] { new DataPair(RESULT_OUTPUT, result) };
                default:
                    return new DataPair[0];
            }
        }
    }
}
