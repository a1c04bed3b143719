/*
 * Starts a flow from an incoming HTTP request and writes the flow's first result value as the
 * response. Invoke picks the flow by id, by an alias resolved to an id, or by folder path and name
 * taken from the route or URL. It packs the client address, host, URL, query, headers and, for
 * POST, the raw body into an HttpPostData and passes it to FlowExecutionService. Only a
 * FlowCompletedInstruction that carries result data produces output.
 */
using RalroRel.Helpers;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Routing;

namespace JalroTia.Middlewares
{
    public class PostDataToFlowMiddleware
    {
        private RequestDelegate _next;
        public PostDataToFlowMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context, ConfigurationStorageService configurationStorageService, FlowExecutionService flowExecutionService)
        {
            // The route value 'symbol' is the default name, and any text after 'PostDataToFlow/'
            // in the path replaces it; this split is case-sensitive. Example:
            // /api/PostDataToFlow/Sales/Orders/Import yields Sales/Orders/Import.
            string nameSpace = context.GetRouteData()?.Values["symbol"]?.ToString() ?? string.Empty;
            var localPath = context.Request.Path.Value.Split("PostDataToFlow/", StringSplitOptions.None);
            if (localPath.Length > 1 && !string.IsNullOrEmpty(localPath[1]))
            {
                nameSpace = localPath[1];
            }

            string folderPath = null;
            string flowName = null;
            string flowId = (string)context.Request.Query["FlowId"];
            string flowAlias = (string)context.Request.Query["FlowAlias"];

            // The name is split at its last '/'. 'Sales/Orders/Import' gives folder 'Sales/Orders'
            // and flow 'Import'. With no slash, LastIndexOf returns -1, so the folder is empty and
            // Substring(0) keeps the whole text as the flow name.
            if (!string.IsNullOrEmpty(nameSpace))
            {
                folderPath = nameSpace.LastIndexOf("/", StringComparison.Ordinal) >= 0 ? nameSpace.Substring(0, nameSpace.LastIndexOf("/", StringComparison.Ordinal)) : string.Empty;
                flowName = nameSpace.Substring(nameSpace.LastIndexOf("/", StringComparison.Ordinal)+1);
            }

            // A non-blank FlowAlias overrides any FlowId, and the alias lookup runs under a
            // SystemUserContext rather than the caller's context.
            if (!string.IsNullOrWhiteSpace(flowAlias))
            {
                flowId = configurationStorageService.GetFlowIdByAlias(new SystemUserContext(), flowAlias);
            }

            HttpPostData hostData = GetHostData(context);
            hostData.QueryString = Helpers.ConvertToDataPair(context.Request.Query)?.ToArray() ?? new DataPair[0];
            hostData.WasPost = context.Request.Method == "POST";

            //Headers
            var headers = new List<DataPair>();
            foreach (var key in context.Request.Headers.Keys)
                headers.Add(new DataPair(key, context.Request.Headers[key]));
            hostData.RequestHeaders = headers.ToArray();

            // Only POST bodies are read, as plain text; for any other method PayloadData stays
            // unset.
            if (hostData.WasPost)
            {
                using (StreamReader reader = new StreamReader(context.Request.Body))
                {
                    hostData.PayloadData = reader.ReadToEnd();
                }
            }


            FlowExecutionStateInstruction result = null;
            // A flow id, whether given directly or resolved from the alias, takes precedence over
            // folder and name.
            if (!string.IsNullOrEmpty(flowId))
                result = flowExecutionService.StartFlowWithIdAndPostData(flowId, hostData);
            else
                result = flowExecutionService.StartFlowWithPostData(folderPath, flowName, hostData);

            if (result is FlowCompletedInstruction)
            {

                var resultConverted = result as FlowCompletedInstruction;
                // Only the first ResultData entry is written. Byte arrays go out unchanged, any
                // other value as its ToString text, and null as an empty string. Other instruction
                // types, or empty result data, leave the body empty.
                if (resultConverted.ResultData != null && resultConverted.ResultData.Length > 0)
                {
                    if (resultConverted.ResultData[0].OutputValue is byte[])
                    {
                        byte[] data = (byte[])resultConverted.ResultData[0].OutputValue;
                        await context.Response.Body.WriteAsync(data, 0, data.Length);
                    }
                    else
                    {
                        await context.Response.WriteAsync((resultConverted.ResultData[0].OutputValue)?.ToString() ?? string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Fills only the parts of HttpPostData that describe the caller; Invoke adds the query,
        /// headers, method flag and payload afterwards.
        /// </summary>
        public HttpPostData GetHostData(HttpContext context)
        {
            return new HttpPostData()
            {
                UserHostAddress = UserContextHolder.GetRemoteIPAddress(context),
                UserHostName = context.Request.Host.Host,
                RawUrl = context.Request.GetDisplayUrl()
            };
        }
    }

}
