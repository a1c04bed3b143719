/*
 * Middleware that answers one configured path and passes every other request to the next
 * component. For that path it builds the document on each request. It reads all
 * ServiceRegistration rows through ORM and asks ServiceInformationService for each service's
 * methods, using the current user context or a SystemUserContext when there is none. It maps each
 * method's parameters through GetSchema and writes the indented JSON with status 200. Nothing is
 * cached, so each request reads the registrations again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RalroRel.Helpers;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ServiceInformation;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalroRel.Middlewares
{
    /// <summary>
    /// Answers the documentation path (/apidoc) with an OpenAPI 3 document of the platform's REST
    /// services: one POST operation /REST/{Service}/{Method} for each operation of each registered
    /// service, its body the method's parameters by name. A user context parameter is not part of the
    /// body: the REST handler builds it from the authentication parameters (SessionId, userid and
    /// password, AuthID, guest) given in the query string or the body.
    /// </summary>
    public class OpenApiMiddleware
    {
        /// <summary>
        /// Written as the document's "openapi" field.
        /// </summary>
        public const string OPEN_API_VERSION = "3.0.1";

        private static readonly Log log = new Log("OpenApiMiddleware");

        private readonly RequestDelegate _next;
        private readonly PathString documentPath;

        /// <summary>
        /// documentPath is given when the middleware is registered; PathString throws unless a
        /// non-empty value starts with "/".
        /// </summary>
        public OpenApiMiddleware(RequestDelegate next, string documentPath)
        {
            _next = next;
            this.documentPath = new PathString(documentPath);
        }

        /// <summary>
        /// The two services are resolved per request because Invoke lists them as parameters.
        /// </summary>
        public async Task Invoke(HttpContext context, ServiceInformationService serviceInformationService, ContextHolder contextHolder)
        {
            // The comparison ignores case but needs the exact path, so "/APIDOC" matches "/apidoc"
            // while "/apidoc/" is passed on.
            if (!context.Request.Path.Equals(documentPath, StringComparison.OrdinalIgnoreCase))
            {
                await _next(context);
                return;
            }

            // The whole document is assembled in memory and written in one piece after every
            // service has been read.
            JObject document = new JObject
            {
                ["openapi"] = OPEN_API_VERSION,
                ["info"] = new JObject
                {
                    ["title"] = Startup.APPLICATIONNAME + " REST services",
                    ["version"] = typeof(Startup).Assembly.GetName().Version?.ToString() ?? "1.0"
                },
                ["servers"] = new JArray(new JObject { ["url"] = context.Request.GetPortalBaseUrlWithInstanceName() }),
                ["paths"] = GetPaths(serviceInformationService, contextHolder.GetCurrentUserContext() ?? new SystemUserContext())
            };

            context.Response.ContentType = "application/json";
            await context.WriteCustomResponse(document.ToString(Formatting.Indented), 200);
        }

        private static JObject GetPaths(ServiceInformationService serviceInformationService, AbstractUserContext userContext)
        {
            JObject paths = new JObject();
            // Sorting by ServiceName keeps the document's order the same between requests.
            foreach (ServiceRegistration registration in new ORM<ServiceRegistration>().Fetch().OrderBy(r => r.ServiceName))
            {
                ServiceInformation information;
                try
                {
                    // The catch covers only this lookup; an error while reading the registrations
                    // is not caught here.
                    information = serviceInformationService.GetServiceInformation(userContext, registration.ServiceName);
                }
                catch (Exception ex)
                {
                    // A service whose type cannot be loaded is left out of the document.
                    log.Warn(ex, "Service " + registration.ServiceName + " left out of the API document");
                    continue;
                }

                // A null information object or method list adds no paths for that service.
                foreach (ServiceMethodInformation method in information?.MethodsInformation ?? new ServiceMethodInformation[0])
                {
                    JObject properties = new JObject();
                    foreach (ServiceParameterInformation parameter in method.Parameters ?? new ServiceParameterInformation[0])
                    {
                        // A type that cannot be resolved gives null and is kept in the body; only
                        // parameters whose type is a user context are dropped.
                        Type parameterType = TypeUtilities.FindTypeByFullName(parameter.FullTypeName);
                        if (parameterType != null && typeof(AbstractUserContext).IsAssignableFrom(parameterType))
                            continue;
                        // Two parameters with the same name keep the last one's schema.
                        properties[parameter.ParameterName] = GetSchema(parameter);
                    }

                    // Methods are keyed only by name, so overloads share one path and the last one
                    // seen replaces the others.
                    paths["/REST/" + registration.ServiceName + "/" + method.Name] = new JObject
                    {
                        ["post"] = new JObject
                        {
                            ["tags"] = new JArray(registration.ServiceName),
                            ["operationId"] = registration.ServiceName + "_" + method.Name,
                            ["parameters"] = new JArray(
                                GetQueryParameter("SessionId", "Session of the caller"),
                                GetQueryParameter("outputtype", "JSON or XML")),
                            ["requestBody"] = new JObject
                            {
                                ["content"] = new JObject
                                {
                                    ["application/json"] = new JObject
                                    {
                                        ["schema"] = new JObject { ["type"] = "object", ["properties"] = properties }
                                    }
                                }
                            },
                            ["responses"] = new JObject
                            {
                                ["200"] = new JObject { ["description"] = "The method's result in the output type" }
                            }
                        }
                    };
                }
            }
            return paths;
        }

        private static JObject GetQueryParameter(string name, string description)
        {
            // Shared shape of the optional string query parameters added to every operation.
            return new JObject
            {
                ["name"] = name,
                ["in"] = "query",
                ["required"] = false,
                ["description"] = description,
                ["schema"] = new JObject { ["type"] = "string" }
            };
        }

        /// <summary>
        /// The JSON schema of a parameter's type: strings, numbers, booleans and dates by name, lists
        /// as arrays of their element, everything else an object of that type.
        /// </summary>
        private static JObject GetSchema(ServiceParameterInformation parameter)
        {
            JObject schema;
            // Matching is on the exact full name, so an unlisted type such as System.Byte falls to
            // the default and becomes an object described by its full name.
            switch (parameter.FullTypeName)
            {
                case "System.String":
                case "System.Guid":
                    schema = new JObject { ["type"] = "string" };
                    break;
                case "System.Boolean":
                    schema = new JObject { ["type"] = "boolean" };
                    break;
                case "System.Int16":
                case "System.Int32":
                case "System.Int64":
                    schema = new JObject { ["type"] = "integer" };
                    break;
                case "System.Single":
                case "System.Double":
                case "System.Decimal":
                    schema = new JObject { ["type"] = "number" };
                    break;
                case "System.DateTime":
                case "System.DateTimeOffset":
                    schema = new JObject { ["type"] = "string", ["format"] = "date-time" };
                    break;
                default:
                    schema = new JObject { ["type"] = "object", ["description"] = parameter.FullTypeName };
                    break;
            }

            // Arrays report their element's full name; the short name keeps the brackets.
            if (parameter.ShortTypeName != null && parameter.ShortTypeName.EndsWith("[]", StringComparison.Ordinal))
            {
                schema = new JObject { ["type"] = "array", ["items"] = schema };
            }
            return schema;
        }
    }
}
