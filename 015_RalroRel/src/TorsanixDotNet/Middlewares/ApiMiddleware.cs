/*
 * Turns matching HTTP requests into reflective calls on registered services. Invoke recognises the
 * API/{Service}/JS/{Method} path and reads the whole body as a JSON object. It hands that object,
 * with the caller's user context, to Execute. Execute looks up the service registration, finds the
 * public instance method, binds its parameters by name and invokes it on a fresh instance, reading
 * abstract parameter types through TypeTagConverter. A result goes back as JSON with status 200
 * and any failure as its message in plain text with status 500; requests with other paths pass to
 * the next middleware untouched.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.RESTServices.JSONConverters;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalroRel.Helpers;

namespace TorsanixDotNet.Middlewares
{
    /// <summary>
    /// Answers the JSON API of the platform's services: a POST to .../API/{Service}/JS/{Method} whose
    /// body is one JSON object holding the method's parameters by name (as RestServiceHelper sends
    /// them) calls that method of the registered service and writes its result back as JSON.
    /// Objects of abstract parameter types carry their "__type" tag ("Name:#Namespace", see TaldeZo).
    /// A user context parameter the body leaves out is the caller's own context.
    /// </summary>
    public class ApiMiddleware
    {
        public const string JSON_MIME_TYPE = "application/json";
        public const string TYPE_TAG = "__type";

        private static readonly Log log = new Log("ApiMiddleware");

        private readonly RequestDelegate _next;

        public ApiMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context, ContextHolder contextHolder)
        {
            // Empty segments are dropped, so doubled or trailing slashes do not shift positions.
            // Example: /app/API/Orders/JS/GetOrder gives [app, API, Orders, JS, GetOrder].
            string[] segments = context.Request.Path.Value.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first API segment counts, matched ignoring case; in the example apiIndex is
            // 1.
            int apiIndex = Array.FindIndex(segments, s => s.Equals("API", StringComparison.OrdinalIgnoreCase));
            // Three segments must follow API, the middle one being JS: the example has 5 segments,
            // at least 1 + 4, so service Orders and method GetOrder are taken; segments after the
            // method are ignored.
            if (apiIndex < 0 || segments.Length < apiIndex + 4 || !segments[apiIndex + 2].Equals("JS", StringComparison.OrdinalIgnoreCase))
            {
                await _next(context);
                return;
            }
            string serviceName = segments[apiIndex + 1];
            string methodName = segments[apiIndex + 3];

            string body;
            // The body is read in full before any lookup, so a body that is not JSON only fails
            // later, inside the try.
            using (StreamReader reader = new StreamReader(context.Request.Body))
            {
                body = await reader.ReadToEndAsync();
            }

            string output;
            try
            {
                // An empty or whitespace body is an empty object, so every parameter then gets its
                // fallback value in Execute.
                JObject parameters = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                object result = Execute(contextHolder.GetCurrentUserContext(), serviceName, methodName, parameters);
                // A void method gives a null result, which serializes as the JSON literal null.
                output = JsonConvert.SerializeObject(result, new TaldeZo());
            }
            catch (Exception ex)
            {
                // methodInfo.Invoke wraps exceptions thrown by the service method in
                // TargetInvocationException; unwrapping reports the service's own message instead
                // of the reflection wrapper's.
                Exception error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                log.Error(error);
                context.Response.ContentType = "text/plain";
                await context.WriteCustomResponse(error.Message, 500);
                return;
            }

            context.Response.ContentType = JSON_MIME_TYPE;
            await context.WriteCustomResponse(output, 200);
        }

        /// <summary>
        /// The service name is the registration key; its ServiceImplementationName must be a type
        /// name TypeUtilities can resolve, and that type needs a public parameterless constructor.
        /// </summary>
        private static object Execute(AbstractUserContext callerContext, string serviceName, string methodName, JObject parameters)
        {
            ServiceRegistration serviceRegistration = new ORM<ServiceRegistration>().Fetch(serviceName);
            if (serviceRegistration == null)
            {
                throw new LoggedException(serviceName + " not found");
            }

            Type implementationClass = TypeUtilities.FindTypeByFullName(serviceRegistration.ServiceImplementationName);
            // Methods match by name ignoring case among public instance methods; an unresolved
            // type also gives null here, so both cases end in the same not found error.
            MethodInfo methodInfo = implementationClass?.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (methodInfo == null)
            {
                throw new LoggedException(String.Format("{0}.{1} method not found", serviceName, methodName));
            }

            // A fresh serializer per call carries only TypeTagConverter, so abstract parameters
            // and abstract members nested inside them are both resolved by their tag.
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new TypeTagConverter() } });
            object[] arguments = methodInfo.GetParameters().Select(p =>
            {
                // Body properties match parameter names ignoring case; if the body repeats a name
                // in another case, the first one wins.
                JProperty property = parameters.Properties().FirstOrDefault(jp => jp.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
                if (property == null || property.Value.Type == JTokenType.Null)
                {
                    // A missing or null user context parameter becomes the session's context,
                    // which may itself be null; other parameters take their declared default, else
                    // default(T) for value types and null otherwise. Example: for
                    // Get(AbstractUserContext ctx, int id, bool all = true) and the body {"id":5},
                    // the arguments are the caller's context, 5 and true.
                    if (typeof(AbstractUserContext).IsAssignableFrom(p.ParameterType))
                        return callerContext;
                    return p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
                }
                return property.Value.ToObject(p.ParameterType, serializer);
            }).ToArray();

            // A new service object is made for every request, so no instance state carries over
            // between calls.
            object serviceObject = Activator.CreateInstance(implementationClass);
            // A caller known only by the user context in the body (a service client) is the current
            // user for the call, as a caller known by its session is.
            AbstractUserContext bodyContext = callerContext == null ? arguments.OfType<AbstractUserContext>().FirstOrDefault() : null;
            // With a session context, or with no context in the arguments either, the call runs
            // without registering anything.
            if (bodyContext == null)
                return methodInfo.Invoke(serviceObject, arguments);
            // Disposing the registration ends it as soon as the call returns or throws, so the
            // body's context is current only for this one invocation.
            using (UserContextHolder.Register(bodyContext))
            {
                return methodInfo.Invoke(serviceObject, arguments);
            }
        }

        /// <summary>
        /// Reads objects of abstract types and interfaces as the type their "__type" tag names.
        /// </summary>
        private class TypeTagConverter : JsonConverter
        {
            /// <summary>
            /// Writing is left to the serializer's normal handling, so WriteJson is never reached.
            /// </summary>
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType)
            {
                // Only abstract classes and interfaces are taken; object and array types are left
                // to the default handling.
                return (objectType.IsAbstract || objectType.IsInterface) && !objectType.IsArray && objectType != typeof(object);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null for an abstract parameter or member stays null without needing a
                // tag.
                if (reader.TokenType == JsonToken.Null)
                    return null;

                // Loading the whole object first lets the tag be read wherever it sits among the
                // properties.
                JObject data = JObject.Load(reader);
                string tag = (string)data[TYPE_TAG];
                if (string.IsNullOrEmpty(tag))
                {
                    throw new JsonSerializationException(string.Format("No {0} given for an object of the abstract type {1}", TYPE_TAG, objectType.FullName));
                }

                // "Name:#Namespace"
                string[] parts = tag.Split(new[] { ":#" }, StringSplitOptions.None);
                // Example: "Order:#Shop.Model" splits into [Order, Shop.Model] and gives
                // Shop.Model.Order; a tag without :# is used as the full name as it stands.
                string fullName = parts.Length == 2 ? parts[1] + "." + parts[0] : tag;
                Type concreteType = TypeUtilities.FindTypeByFullName(fullName);
                // The named type must exist and fit the declared type, so a tag cannot put an
                // unrelated class in its place.
                if (concreteType == null || !objectType.IsAssignableFrom(concreteType))
                {
                    throw new JsonSerializationException(string.Format("Type {0} is not a {1}", fullName, objectType.FullName));
                }

                // The concrete type needs a public parameterless constructor; Populate then fills
                // its members from the loaded object and passes on the same serializer, so nested
                // abstract members come through this converter again.
                object value = Activator.CreateInstance(concreteType);
                using (JsonReader objectReader = data.CreateReader())
                {
                    serializer.Populate(objectReader, value);
                }
                return value;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
