using System.IO;
using System.Threading.Tasks;
using RalroRel.Helpers;
using RalroRel.Utilities;
using TorveNor.ServiceLayer.Services.APIService;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;

namespace JalroTia.Middlewares
{
    /// <summary>
    /// Runs a service method, or a flow or rule published as a service, through
    /// .../RunService/{ServiceName}/{MethodName}: the parameters come from the query string (GET) or
    /// the body (POST), the answer is written in the requested output type (?outputtype=, JSON by
    /// default). The caller is found from the authentication parameters of the query string
    /// (AuthID, guest, SessionId, userid and password), else it is the signed-in user.
    /// </summary>
    public class RunServiceMiddleware
    {
        public const string RUN_SERVICE_SEGMENT = "RunService";
        public const string DEFAULT_OUTPUT_TYPE = "JSON";

        RequestDelegate next;
        public RunServiceMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context, RestAPIExecutionService restAPIExecutionService, UserContextUtilities userContextUtilities)
        {
            string urlPath = context.Request.Path.ToString();
            string serviceName = Helpers.GetServiceValueFromUrl(urlPath, RUN_SERVICE_SEGMENT);
            string methodName = Helpers.GetServiceValueFromUrl(urlPath, serviceName);
            if (string.IsNullOrEmpty(serviceName) || string.IsNullOrEmpty(methodName))
            {
                await context.WriteCustomResponse("Service and method name expected: RunService/{ServiceName}/{MethodName}", 400);
                return;
            }

            string body = null;
            if (HttpMethods.IsPost(context.Request.Method) || HttpMethods.IsPut(context.Request.Method))
            {
                using (StreamReader reader = new StreamReader(context.Request.Body))
                {
                    body = await reader.ReadToEndAsync();
                }
            }

            string outputType = context.Request.Query["outputtype"];
            if (string.IsNullOrEmpty(outputType))
            {
                outputType = DEFAULT_OUTPUT_TYPE;
            }

            AbstractUserContext userContext = userContextUtilities.GetUserContext(new AuthParams
            {
                AuthId = context.Request.Query["authid"],
                GuestAccount = context.Request.Query["guest"],
                SessionID = context.Request.Query["SessionId"],
                UserId = context.Request.Query["userid"],
                Password = context.Request.Query["password"]
            });

            string output = restAPIExecutionService.ExecuteServiceMethod(userContext, outputType, serviceName, methodName, body, Helpers.ConvertToDataPair(context.Request.Query).ToArray());
            context.Response.ContentType = "text/" + outputType.ToLowerInvariant();
            await context.WriteCustomResponse(output, 200);
        }
    }
}
