using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RalroRel.Helpers;
using RalroRel.Security;
using RalroRel.Utilities;
using TorveNor.ServiceLayer.Services.APIService;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace JalroTia.Middlewares
{
    /// <summary>
    /// Serves the portal's integration URLs "?FlowId={id}&amp;Action=api" (or RuleId, TruthTableId;
    /// Action=webhook; or "?FlowAlias={alias}", "?{Flow|Rule|TruthTable}Path={folder full path}/{name}")
    /// and their path forms "restapi/{element type}/{id}" and "restapi/{service url}"
    /// (or "restapi/{service url}/{value of its one input}"):
    /// runs the flow or rule through the FlowRuleExecutionAPIService and writes its
    /// result in the output type asked for (outputtype=, JSON by default). The output type and the
    /// credentials (SessionId, userid and password, AuthID, guest) come from the query string or the
    /// posted JSON or XML; without them the caller is the signed-in user (none: refused).
    /// </summary>
    public class FlowRuleApiMiddleware
    {
        private static readonly string[] idParameters = { "FlowId", "RuleId", "TruthTableId" };
        private static readonly string[] pathParameters = { "FlowPath", "RulePath", "TruthTablePath" };
        private static readonly PathString restApiPath = "/" + ElementRegistration.REST_API_PREFIX.TrimEnd('/');
        private static readonly TorveNor.Log log = new TorveNor.Log("FlowRuleApiMiddleware");

        RequestDelegate next;
        public FlowRuleApiMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        /// <summary>
        /// A request to the portal's root with an element id and Action=api or webhook, or to a path
        /// under "restapi/".
        /// </summary>
        public static bool IsApiRequest(HttpContext context)
        {
            string action = context.Request.Query["Action"];
            return context.Request.Path.StartsWithSegments(restApiPath) || string.IsNullOrEmpty(context.Request.Path.Value?.Trim('/'))
                && (string.Equals(action, "api", StringComparison.OrdinalIgnoreCase) || string.Equals(action, "webhook", StringComparison.OrdinalIgnoreCase))
                && idParameters.Concat(pathParameters).Append("FlowAlias").Any(p => context.Request.Query.ContainsKey(p));
        }

        public async Task Invoke(HttpContext context, FlowRuleExecutionAPIService flowRuleExecutionAPIService, UserContextUtilities userContextUtilities, ConfigurationStorageService configurationStorageService, FolderService folderService)
        {
            string body = null;
            if (!HttpMethods.IsGet(context.Request.Method))
            {
                using (StreamReader reader = new StreamReader(context.Request.Body))
                {
                    body = await reader.ReadToEndAsync();
                }
            }
            JObject json = FlowRuleExecutionAPIService.IsJson(body) ? JToken.Parse(body) as JObject : null;
            XElement xml = FlowRuleExecutionAPIService.IsXML(body) ? XElement.Parse(body) : null;
            Func<string, string> parameter = name => (string)context.Request.Query[name]
                ?? json?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString()
                ?? xml?.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;

            OutputType outputType;
            if (!Enum.TryParse(parameter("outputtype"), true, out outputType))
            {
                outputType = OutputType.Json;
            }
            try
            {
                AuthParams authParams = new AuthParams
                {
                    AuthId = parameter("authid"),
                    GuestAccount = parameter("guest"),
                    SessionID = parameter("SessionId"),
                    UserId = parameter("userid"),
                    Password = parameter("password")
                };
                // Without credentials only the signed-in user runs it, never the context the thread
                // happens to hold.
                bool hasCredentials = !string.IsNullOrEmpty(authParams.AuthId) || !string.IsNullOrEmpty(authParams.GuestAccount) || !string.IsNullOrEmpty(authParams.SessionID)
                    || (!string.IsNullOrEmpty(authParams.UserId) && !string.IsNullOrEmpty(authParams.Password));
                AbstractUserContext userContext = hasCredentials ? userContextUtilities.GetUserContext(authParams) : (context.User?.Identity as DecisionsIdentity)?.UserContext;
                List<DataPair> inputs = Helpers.ConvertToDataPair(context.Request.Query);
                PathString reference;
                string id = context.Request.Path.StartsWithSegments(restApiPath, out reference) ? GetRestApiElementId(reference.Value.Trim('/'), configurationStorageService, userContext, inputs)
                    : idParameters.Select(p => (string)context.Request.Query[p]).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? GetReferredElementId(context.Request.Query, configurationStorageService, folderService, userContext);
                RunApiResult result = flowRuleExecutionAPIService.GetRunApiResultWithMethod(userContext, id, body, inputs.ToArray(), outputType,
                    HttpMethods.IsGet(context.Request.Method) ? RequestType.Get : RequestType.Post, context.Request.QueryString.Value, context.Request.Method);
                context.Response.ContentType = outputType == OutputType.Json || outputType == OutputType.RawJson ? "application/json" : outputType == OutputType.Raw ? "text/plain" : "text/xml";
                await context.WriteCustomResponse(result.OutputDataString ?? string.Empty, 200);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                await context.WriteCustomResponse(ex.Message, 500);
            }
        }

        /// <summary>
        /// The flow "?FlowAlias={alias}" names (resolved as the system user, as PostDataToFlow does), else the
        /// element of that type and name in the folder "?{Flow|Rule|TruthTable}Path={folder full path}/{name}" names.
        /// </summary>
        private static string GetReferredElementId(IQueryCollection query, ConfigurationStorageService configurationStorageService, FolderService folderService, AbstractUserContext userContext)
        {
            string alias = query["FlowAlias"];
            if (!string.IsNullOrEmpty(alias))
            {
                return configurationStorageService.GetFlowIdByAlias(new SystemUserContext(), alias);
            }
            string parameter = pathParameters.FirstOrDefault(p => !string.IsNullOrEmpty(query[p]));
            string path = parameter == null ? null : (string)query[parameter];
            int last = path?.LastIndexOf('/') ?? -1;
            Folder folder = last > 0 ? folderService.GetFolderByPath(userContext, path.Substring(0, last)) : null;
            if (folder == null)
            {
                return null;
            }
            ElementType type = (ElementType)Enum.Parse(typeof(ElementType), parameter.Replace("Path", string.Empty));
            return configurationStorageService.FindConfigurationsInFolderByName(userContext, folder.FolderID, path.Substring(last + 1))
                .FirstOrDefault(e => e.ElementAttribute != null && e.ElementAttribute.Contains(type))?.ComponentRegistrationId;
        }

        /// <summary>
        /// The element the path after "restapi/" names: the one exposed under that service URL, else,
        /// for "{service url}/{value}", the one under the service URL with the value as its one input, else,
        /// for "{Flow|Rule|TruthTable}/{id}", the one of that id.
        /// </summary>
        private static string GetRestApiElementId(string reference, ConfigurationStorageService configurationStorageService, AbstractUserContext userContext, List<DataPair> inputs)
        {
            string[] parts = reference.Split('/');
            int last = reference.LastIndexOf('/');
            string id = configurationStorageService.FindIdByUrl(userContext, reference);
            if (id == null && last > 0 && (id = configurationStorageService.FindIdByUrl(userContext, reference.Substring(0, last))) != null)
            {
                inputs.Insert(0, new DataPair(ElementRegistrationUtils.Fetch(id, false, true).InputData.Single().Name, reference.Substring(last + 1)));
            }
            return id ?? (parts.Length == 2 && idParameters.Contains(parts[0] + "Id", StringComparer.OrdinalIgnoreCase) ? parts[1] : null);
        }
    }
}
