/*
 * Answers REST calls whose path names a service and a method, looked up relative to the "Rest"
 * segment. Auth values are taken from the query string and may be overridden by a POST body, which
 * is XML under a "Parameters" root or a JSON object. When no user context can be built, a method
 * whose first parameter is not a user context type runs as SystemUserContext, and any other method
 * gets a 403. OPTIONS requests get 204 with an Allow header, and everything else goes to
 * RestAPIExecutionService; its text result is written with status 200. Any exception is logged and
 * turned into a 500 carrying the message, and the next middleware runs only if nothing has been
 * written yet.
 */
using TorveNor.ServiceLayer.Utilities;

using TorveNor.ServiceLayer.Services.APIService;
using TorveNor.ServiceLayer.Services.ServiceInformation;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

using Newtonsoft.Json.Linq;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RalroRel.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Xml;

namespace JalroTia.Middlewares
{
    public class RestHandlerMiddleware
    {
        /// <summary>
        /// The next pipeline delegate; Invoke calls it only while the response has not started.
        /// </summary>
        private readonly RequestDelegate _next;

        private RestAPIExecutionService restAPIExecutionService;
        private ServiceInformationService serviceInformationService;
        private ContextHolder contextHolder;
        /// <summary>
        /// A single static logger shared by every instance, used only for exceptions caught in
        /// Invoke.
        /// </summary>
        private static readonly TorveNor.Log log = new TorveNor.Log("RestHandlerMiddleware");
        private readonly UserContextUtilities userContextUtilities;

        public RestHandlerMiddleware(RequestDelegate next, ContextHolder contextHolder,RestAPIExecutionService resetAPIExecutionService, ServiceInformationService serviceInformationService, UserContextUtilities userContextUtilities)
        {
            _next = next;
            this.restAPIExecutionService = resetAPIExecutionService;
            this.serviceInformationService = serviceInformationService;
            this.contextHolder = contextHolder;
            this.userContextUtilities = userContextUtilities;
        }
        /// <summary>
        /// A ThreadAbortException is swallowed without logging or a response. Any other exception
        /// from ProcessRequest becomes the 500 reply below.
        /// </summary>
        public async Task Invoke(HttpContext context)
        {
            try
            {
                await ProcessRequest(context);
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                log.Error(ex);
                context.Response.Clear();
                // A service method's own fault reaches here wrapped by the reflective call.
                await context.WriteCustomResponse((ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message, 500);
            }

            // Later middleware runs only when this one wrote nothing, so handled REST calls end
            // the pipeline here.
            if (!context.Response.HasStarted)
            {
                await _next(context);
            }
        }
        private async Task ProcessRequest(HttpContext httpContext)
        {
            PathString path = httpContext.Request.Path;
            string urlPath = path.ToString();
            string serviceName = Helpers.GetServiceValueFromUrl(urlPath, "Rest");
            // The method name is looked up relative to the service name just found, so it depends
            // on the service segment being present in the path.
            string methodName = Helpers.GetServiceValueFromUrl(urlPath, serviceName);

            string body = null;
            object deserializedObject = null;

            // Query values are only defaults, and matching body fields overwrite them. Casting
            // StringValues gives null for a missing key and joins repeated keys with commas, e.g.
            // "?userid=a&userid=b" gives "a,b".
            string sessionID = (string)httpContext.Request.Query["SessionId"];
            string userId = (string)httpContext.Request.Query["userid"];
            string password = (string)httpContext.Request.Query["password"];
            string outputType = (string)httpContext.Request.Query["outputtype"];
            string authid = (string)httpContext.Request.Query["authid"];
            string guestAccount = (string)httpContext.Request.Query["guest"];
            // Only POST bodies are read. For any other method body stays null, both parse branches
            // are skipped and only the query values count.
            if (httpContext.Request.Method == "POST")
            {
                // Disposing the reader also disposes the request stream, so nothing later in the
                // pipeline can read the body again.
                using (var reader = new StreamReader(httpContext.Request.Body))
                {
                    var reqstreamReadertext = reader.ReadToEnd();
                    // The content type must match exactly: "application/x-www-form-urlencoded;
                    // charset=utf-8" is not decoded and is passed on as raw text.
                    if (httpContext.Request.ContentType == "application/x-www-form-urlencoded")
                    {
                        //Decode the x-www-form-urlencoded request before passing to the function.
                        body = System.Net.WebUtility.UrlDecode(reqstreamReadertext);
                    }
                    else
                    {
                        //for xml,json requests
                        body = reqstreamReadertext;
                    }
                }
            }
            // Any non-empty body that IsJson rejects is treated as XML, whatever its content type.
            if (!string.IsNullOrEmpty(body) && !IsJson(body))
            {
                //body is xml format
                var xRoot = new System.Xml.Serialization.XmlRootAttribute();
                // The root element must be named Parameters. Deserializing as object leaves its
                // children as XML nodes, which the loop below walks.
                xRoot.ElementName = "Parameters";
                xRoot.IsNullable = true;

                //We need to deserialize the input params.
                System.Xml.Serialization.XmlSerializer deserializer = TorveNor.XmlSerializerFactory.GetSerializerForTypeWithRoot(typeof(object), xRoot);


                // Only Environment.NewLine is stripped, which is "\n" on Linux and "\r\n" on
                // Windows, before the XML is parsed.
                using (System.IO.TextReader textReader = new System.IO.StringReader(body.Replace(Environment.NewLine, "")))
                {
                    deserializedObject = deserializer.Deserialize(textReader);
                }

                foreach (object item in (System.Collections.IEnumerable)deserializedObject)
                {

                    System.Xml.XmlNode xno = item as System.Xml.XmlNode;
                    // Element names match without regard to case, so <UserId> and <USERID> both
                    // set userId. If a name repeats, the last element wins, and unknown elements
                    // are ignored.
                    switch (xno.Name.ToUpper())
                    {
                        case "USERID":
                            userId = xno.InnerText;
                            break;
                        case "PASSWORD":
                            password = xno.InnerText;
                            break;
                        case "OUTPUTTYPE":
                            outputType = xno.InnerText;
                            break;
                        case "SESSIONID":
                            sessionID = xno.InnerText;
                            break;
                        case "AUTHID":
                            authid = xno.InnerText;
                            break;
                        case "GUEST":
                            guestAccount = xno.InnerText;
                            break;

                        default:
                            break;
                    }

                }

            }
            else if (!string.IsNullOrEmpty(body) && IsJson(body))
            {
                //body is json format
                deserializedObject = JObject.Parse(System.Net.WebUtility.HtmlDecode(body));

                // JObject.Parse accepts only an object, so a body in square brackets passes
                // IsJson, throws here, and ends in the 500 reply. Only the parsed copy was
                // HTML-decoded, and the body later passed to the service stays as received.
                JObject jObj = deserializedObject as JObject;
                JToken userIdToken;
                // A key missing in any letter case leaves the token null, so the query value is
                // kept.
                jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "userid"), out userIdToken);
                if (userIdToken != null)
                {
                    // Appending "" turns the token into text: a JSON string yields its raw value
                    // without quotes, and {"userid": 42} yields "42".
                    userId = userIdToken + "";
                }

                JToken passwordToken;
                jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "password"), out passwordToken);
                if (passwordToken != null)
                {
                    password = passwordToken + "";
                }

                JToken outputTypeToken;
                jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "outputtype"), out outputTypeToken);
                if (outputTypeToken != null)
                {
                    outputType = outputTypeToken + "";
                }

                JToken sessionToken;
                jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "sessionid"), out sessionToken);
                if (sessionToken != null)
                {
                    sessionID = sessionToken + "";
                }

                JToken authidToken;
                jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "authid"), out authidToken);
                if (authidToken != null)
                {
                    authid = authidToken + "";
                }

                JToken guestToken;
                jObj.TryGetValue(GetJTokenKeyFromJObject(jObj, "guest"), out guestToken);
                if (guestToken != null)
                {
                    guestAccount = guestToken + "";
                }
            }

            AuthParams authParams = new AuthParams()
            {
                GuestAccount = guestAccount,
                SessionID = sessionID,
                UserId = userId,
                Password = password,
                AuthId = authid
            };

            // A null result is treated below as "no authentication parameters supplied".
            AbstractUserContext userContext = userContextUtilities.GetUserContext(authParams);

            //check if authentication parameters are not passed and whether the service method accepts AbstractUserContext.
            if (userContext == null)
            {
                // The method is looked up with the holder's current context, not with the context
                // that was just resolved.
                var ServiceMethodInfo = serviceInformationService.GetMethodInfo(contextHolder.GetCurrentUserContext(), serviceName, methodName);
                // If the method or its parameter list is unknown, userContext stays null and
                // execution goes on with a null context.
                if (ServiceMethodInfo != null && ServiceMethodInfo.MethodParameters != null)
                {
                    List<string> validAbstractUserContextNames = new List<string>();
                    validAbstractUserContextNames.Add(typeof(AbstractUserContext).FullName);
                    // Matching is by full type name: AbstractUserContext itself plus every
                    // concrete subclass in its own assembly. Subclasses defined in other
                    // assemblies are not included.
                    var allAbstractUserContextNames = Assembly.GetAssembly(typeof(AbstractUserContext)).GetTypes()
                    .Where(myType => myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(typeof(AbstractUserContext)));
                    foreach (var context in allAbstractUserContextNames)
                    {
                        validAbstractUserContextNames.Add(context.FullName);
                    }
                    var firstMethodParameter = ServiceMethodInfo.MethodParameters.FirstOrDefault();
                    // For example, Get(string id) without credentials runs as SystemUserContext,
                    // while Get(AbstractUserContext ctx, string id) gets the 403.
                    if (firstMethodParameter == null || !validAbstractUserContextNames.Contains(firstMethodParameter.TypeInfo.NodeInfo.FullTypeName))
                    {
                        userContext = new SystemUserContext();
                    }
                    else
                    {
                        await httpContext.WriteCustomResponse("Authentication parameter not passed for this service method.", 403);
                        return;
                    }
                }
            }
            //check if request is options
            if (httpContext.Request.Method == HttpMethods.Options)
            {
                // This check comes after authentication, so an OPTIONS request to a method that
                // needs a context, sent without credentials, already received the 403.
                httpContext.Response.Headers.Add("Allow", "OPTIONS, GET, POST, PUT");
                await httpContext.WriteCustomResponse(string.Empty, 204);
                return;
            }

            // The service receives the body as text (URL-decoded for form posts, untouched
            // otherwise) and every query pair, including the auth ones.
            string output = restAPIExecutionService.ExecuteServiceMethod(userContext, outputType, serviceName, methodName, body, GetDataPairFromQueryString(httpContext));
            // The service wrote its answer itself (a stream).
            if (httpContext.Response.HasStarted)
                return;
            // outputType comes straight from the request, so "json" gives "text/json" and a
            // missing value gives just "text/".
            httpContext.Response.ContentType = "text/" + outputType;
            // The length in bytes of the UTF-8 text that WriteCustomResponse writes.
            httpContext.Response.ContentLength = output == null ? (long?)null : System.Text.Encoding.UTF8.GetByteCount(output);
            await httpContext.WriteCustomResponse(output, 200);
            
        }


        /// <summary>
        /// Each query key appears once, with repeated values joined by commas. An empty query gives
        /// an empty array.
        /// </summary>
        internal DataPair[] GetDataPairFromQueryString(HttpContext context) {

            List<DataPair> pairs = new List<DataPair>();
            foreach (string key in context.Request.Query.Keys)
            {
                string value = (string)context.Request.Query[key];
                pairs.Add(new DataPair(key, value));
            }
            return pairs.ToArray();
        }
        /// <summary>
        /// Only the first and last non-blank characters are checked, with no parsing. For example,
        /// "{abc}" counts as JSON and then fails in JObject.Parse.
        /// </summary>
        private bool IsJson(string input)
        {
            input = input.Trim();
            return (input.StartsWith("{") && input.EndsWith("}")) || (input.StartsWith("[") && input.EndsWith("]"));
        }

        /// <summary>
        /// Returns the stored spelling of the first property that matches without regard to case,
        /// e.g. "UserID" for "userid". With no match it returns keyName unchanged, so the caller's
        /// TryGetValue misses and leaves the token null.
        /// </summary>
        private string GetJTokenKeyFromJObject(JObject jObj, string keyName)
        {
            IList<string> filteredKeys = jObj.Properties().Select(p => p.Name)
            .Where(s => s.Equals(keyName, StringComparison.OrdinalIgnoreCase))
            .ToList();
            if (filteredKeys.Any())
            {
                return filteredKeys.FirstOrDefault();
            }
            return keyName;
        }
       
    }


    #region Extension
    public static class RestHandlerMiddlewareExtensions
    {
        /// <summary>
        /// Order matters here: UseMiddleware constructs RestHandlerMiddleware with its services
        /// from dependency injection, and it only sees requests that reach this point in the
        /// pipeline.
        /// </summary>
        public static IApplicationBuilder UseRestHandlerMiddleware(this IApplicationBuilder builder)
        {
            //Call the middleware class
            return builder.UseMiddleware<RestHandlerMiddleware>();
        }

    }
    #endregion
}
