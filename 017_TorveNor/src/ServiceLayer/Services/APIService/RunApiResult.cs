/*
 * Runs a registered service method, flow or rule for a REST API call and turns its result into an
 * XML or JSON string. ExecuteServiceMethod first resolves a parameter list and an invoker
 * delegate. These come either from a ServiceRegistration's interface method or, failing that, from
 * a cached ElementRegistration that generates a service for a flow or rule. It then detects
 * whether the posted body is JSON or XML, binds each parameter from the body, the query string or
 * null, and calls the invoker with that list. A Stream result goes straight to the HTTP response;
 * anything else is wrapped in a "<method>Result" XML element or JSON property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Page;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorveNor.ServiceLayer.Services.APIService
{
    /// <summary>
    /// API response to be used when we execute
    /// a flow with a print job.
    /// </summary>
    [DataContract]
    public class RunApiResult
    {
        /// <summary>
        /// This is the result of executing the flow.
        /// </summary>
        [DataMember]
        public string OutputDataString { get; set; }

        /// <summary>
        /// This is the result of executing the PrintJob.
        /// It may be <see langword="null"/>, if no printing
        /// occurred during the flow.
        /// </summary>
        [DataMember]
        public PrintExportJobResult PrintJobResult { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public RunApiResult()
        {

        }
    }
    /// <summary>
    /// Holds no per-call state apart from the log; each request is handled entirely inside
    /// ExecuteServiceMethod.
    /// </summary>
    [RegisterUser]
    [AutoRegisterService("RestAPIExecutionService", typeof(IRestAPIExecutionService), StartPolicy.OnInitialization)]
    public class RestAPIExecutionService : IRestAPIExecutionService
    {
        private Log log = new Log("ServiceInformationService");

        #region Helpers

        /// <summary>
        /// Executes a flow/rule/formrule API
        /// Assumes flows/rule/formrule/has the serviceAPI config set
        /// </summary>
        /// <param name="userContext">secured session context for the logged in user</param>
        /// <param name="contentType">contentType requested by API client</param>
        /// <param name="serviceName">The flow/rule's GeneratedServiceName.</param>
        /// <param name="methodName">The flow/rule's GeneratedServiceMethod.</param>
        /// <param name="postData">If flow/rule has POST or PUT methods enabled, this is the data passed from the request.</param>
        /// <param name="queryStringData">If flow/rule has GET or DELETE, these are the query parameters that are passed in the query string part of the url.</param>
        /// <returns>The string data returned from the Flow execution.</returns>
        [IgnoreAccessRestrictions]
        public string ExecuteServiceMethod(AbstractUserContext userContext,  string contentType, string serviceName, string methodName, string postData, DataPair[] queryStringData)
        {
            #region determine parameters to call the service method with
            // One of the resolution paths below fills these two together. The invoker receives
            // name/value pairs in the same order as serviceParameters and returns the raw result.
            IEnumerable<Tuple<string,Type>> serviceParameters = null;
            Func<IEnumerable<Tuple<string,object>>,Object> invoker = null;

            // strictMatching is fixed to false, so a missing registration or method does not throw
            // here. Control instead falls through to the element-registration lookup.
            bool strictMatching = false;
            ORM<ServiceRegistration> serregORM = new ORM<ServiceRegistration>();
            // The service name is the key for the ServiceRegistration lookup; a null result sends
            // control to the flow/rule path.
            ServiceRegistration serviceRegistration = serregORM.Fetch(serviceName);
            if (serviceRegistration == null && strictMatching)
            {
                throw new LoggedException(serviceName + "not found");
            }
            if (serviceRegistration != null)
            {
                Type implementationClass = TypeUtilities.FindTypeByFullName(serviceRegistration.ServiceImplementationName);
                
                Type interfaceClass = TypeUtilities.FindTypeByFullName(serviceRegistration.ServiceInterfaceName);

                //just use implementation class since methods are currently held in abstract classes that are not accessible to these generated services
                MethodInfo implementationMethodInfo = implementationClass.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
                // The interface method supplies the parameter list, but the implementation's
                // public instance method of the same name is what gets invoked. If the registered
                // interface lacks the method, every interface of the implementation is searched
                // and the first match wins.
                MethodInfo methodInfo = interfaceClass.GetMethod(methodName);
                if (methodInfo == null)
                {
                    foreach (Type interf in implementationClass.GetInterfaces())
                    {
                        methodInfo = interf.GetMethod(methodName);
                        if (methodInfo != null)
                        {
                            break;
                        }
                    }
                    if (methodInfo == null && strictMatching)
                    {
                        throw new LoggedException(String.Format("{0}.{1} method not found", serviceName, methodName));
                    }
                }

                
                if (methodInfo != null)
                {
                    // Select is lazy, so the tuples are only built when the binding loop
                    // enumerates them.
                    serviceParameters = methodInfo.GetParameters().Select(p => new Tuple<string, Type>(p.Name, p.ParameterType)); 
                    invoker = delegate(IEnumerable<Tuple<string,object>> invokeParameters)
                    {
                        // A new implementation instance is created for every call. Arguments are
                        // passed by position with their names dropped, so the bound order must
                        // match the method signature. A missing implementation method makes the
                        // result null.
                        object serviceObject = Activator.CreateInstance(implementationClass);
                        
                        return implementationMethodInfo?.Invoke(serviceObject, invokeParameters.Select(p => p.Item2).ToArray());
                    };
                }
            } 

            // Also reached when a registration exists but none of its interfaces declares the
            // method.
            if (serviceParameters == null || invoker == null)
            {
                //look for the flow/rule/formrule service that is interfacing.
                ElementRegistration thing = EntityCache<ElementRegistration>.GetCache().AllEntities.FirstOrDefault(e => e.ShouldGenerateService && e.GeneratedServiceName == serviceName && e.GeneratedServiceMethod == methodName);
                if (thing == null)
                {
                    throw new LoggedException("Service method " + serviceName + "::" + methodName + " not found.");
                }

                var paramList = new List<Tuple<string, Type>>();

                //always add the context
                paramList.Add(new Tuple<string, Type>("__context", typeof(AbstractUserContext)));
                // Each declared input of the element becomes a parameter with its design name and
                // the .NET type from DataUtilities.GetNativeType, so the binding loop can convert
                // posted values to that type.
                foreach (DataDescription parameter in thing.InputData)
                {
                    paramList.Add(new Tuple<string, Type>(parameter.Name, DataUtilities.GetNativeType(parameter)));
                }
                serviceParameters = paramList.ToArray();
                invoker = delegate(IEnumerable<Tuple<string,object>> serviceInputs)
                {

                    // The context is read back from the bound parameters rather than captured, and
                    // the flow or rule runs under it.
                    AbstractUserContext serviceContext = serviceInputs.FirstOrDefault(i => i.Item1 == "__context")?.Item2 as AbstractUserContext;
                    if (userContext == null)
                    {
                        throw new BusinessRuleException("No valid user context found for executing the flow or rule.");
                    } 
                    
                    // Every input except the context is passed on as a DataPair, keeping the names
                    // the element declared.
                    DataPair[] mappedInputData = serviceInputs.Where(i => i.Item1 != "__context").Select(i => new DataPair(i.Item1, i.Item2)).ToArray();

                    DataPair[] results = null;
                    // Flow is checked before Rule, so an element carrying both attributes runs as
                    // a flow. A null attribute list counts as empty and ends in the
                    // InvalidOperationException.
                    if ((thing.ElementAttribute ?? new ElementType[] { }).Contains(ElementType.Flow))
                    {
                        //start the flow.
                        String mappedInputMetaData = Guid.NewGuid().ToString();
                        // Each start gets a new GUID string as its mapped-input metadata.
                        FlowExecutionStateInstruction flowResult = FlowExecutionService.StartFlowWithData(serviceContext, thing.ComponentRegistrationId, mappedInputData, mappedInputMetaData, false);
                        // A completed flow yields its result data, and an exception result is
                        // rethrown wrapped in a LoggedException. Any other instruction is returned
                        // as a single pair named "instruction".
                        if (flowResult is FlowCompletedInstruction)
                        {
                            results = ((FlowCompletedInstruction)flowResult).ResultData;
                        }
                        else if (flowResult is ExceptionResultInstruction)
                        {
                            var exception = flowResult as ExceptionResultInstruction;
                            throw new LoggedException("Exception executing flow", exception.ExceptionValue);
                        }
                        else
                        {
                            results = new DataPair[] { new DataPair("instruction", flowResult) };
                        }
                    } 
                    else if ((thing.ElementAttribute ?? new ElementType[]{}).Contains(ElementType.Rule))
                    {
 
                        // A rule produces one DataPair, which becomes the only entry of the
                        // result.
                        DataPair resultPair = RuleExecutionService.Instance.RunRuleWithData(serviceContext, thing.ComponentRegistrationId, mappedInputData);
                        
                        results = new DataPair[] { resultPair };
                    } else   {
                        throw new InvalidOperationException("Unknown element registration type.");
                    }
                    // Null results are replaced by an empty array before conversion, so the
                    // conversion never receives null.
                    return (results ?? new DataPair[] { } ).ToDictionary();
                };
            }
            #endregion

            #region determine input type
            Object inputData = null;
            // Plain stays in force when there is no body or the body is neither JSON nor XML;
            // every parameter then comes from the query string.
            InputType inputType = InputType.Plain;
            if (!String.IsNullOrEmpty(postData))
            {
                if (FlowRuleExecutionAPIService.IsJson(postData))
                {
                    inputType = InputType.Json;
                    // The body is HTML-decoded before parsing, so entity-encoded JSON is accepted.
                    // A JSON body with no content type also makes the response JSON.
                    inputData = JObject.Parse(HttpUtility.HtmlDecode(postData));
                    if (String.IsNullOrEmpty(contentType))
                    {
                        contentType = "JSON";
                    }
                } 
 else if (FlowRuleExecutionAPIService.IsXML(postData))
                        {
                            inputType = InputType.Xml;

                            // The whole body is first read as object under a root named
                            // Parameters, so its children come back as XML nodes. Those nodes are
                            // matched to parameters one by one below.
                            var result = new XmlRootAttribute();
                            result.ElementName = "Parameters";
                            result.IsNullable = true;
                            XmlSerializer ser = XmlSerializerFactory.GetSerializerForTypeWithRoot(typeof(Object), result);

                            // Environment.NewLine sequences are removed from the body before it is
                            // deserialized, including any inside element values.
                            using (TextReader reader = new StringReader(postData.Replace(Environment.NewLine, "")))
                            {
                                inputData = ser.Deserialize(reader);
                            }
                            if (String.IsNullOrEmpty(contentType))
                            {
                                // An XML body with no requested content type makes the response
                                // XML as well.
                                contentType = "XML";
                            }
                        }
            }
            #endregion
            
            #region build method params from post.
            // Entries are added in parameter order, with null for a parameter found nowhere, so
            // positions line up with the invoked method.
            List<Tuple<String, Object>> methodParameters = new List<Tuple<string, object>>();
            foreach (Tuple<String,Type> parameterDesc in serviceParameters ?? new Tuple<string, Type>[] { })
            {
                Type type = parameterDesc.Item2;
                string parameterName = parameterDesc.Item1;
                // Any parameter of type AbstractUserContext, including the __context of the
                // flow/rule path, gets the caller's context and is never read from the request.
                if (type == typeof(AbstractUserContext))
                {
                    methodParameters.Add(new Tuple<string,Object>(parameterName, userContext));
                }
                else
                {
                    var wasSet = false;
                    // Complex types are deserialized from the token's text with type-name handling
                    // off, so a $type property in the body cannot choose the created type. Other
                    // types are converted with ToObject.
                    var isComplex = ConfigurationStorageService.IsComplex(type);
                    switch (inputType)
                    {
                        case InputType.Xml:
                            //desearialize it                            
                            if (inputData != null)
                            {
                                foreach (var node in (IEnumerable)inputData)
                                {
                                    var childNode = node as XmlNode;
                                    // Element names match parameter names ignoring case; for
                                    // example, <CustomerId> binds a parameter named customerId.
                                    if (childNode != null && childNode.Name.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // A serializer is built for the parameter's own type with
                                        // the node's name as its root, so the node's outer XML
                                        // deserializes straight to that type. IsNullable follows
                                        // whether the type accepts null.
                                        var result = new XmlRootAttribute();
                                        result.ElementName = childNode.Name;
                                        result.IsNullable = FlowRuleExecutionAPIService.IsNullable(type);
                                        var ser = XmlSerializerFactory.GetSerializerForTypeWithRoot(type, result);
                                        //now that we have a proper serializer, lets deserialize the xml string into the
                                        //correct data type
                                        using (TextReader reader = new StringReader(childNode.OuterXml))
                                        {
                                            var deserializedObject = ser.Deserialize(reader);
                                            methodParameters.Add(new Tuple<string,Object>(parameterName, deserializedObject));
                                            wasSet = true;
                                        }
                                    }
                                }
                            }
                            break;
                        case InputType.Json:
                            // The JSON lookup is case-sensitive, unlike the XML and query-string
                            // matches; a missing property leaves wasSet false.
                            var jsonToken = (inputData as JObject)[parameterName];
                            if (jsonToken != null)
                            {
                                object jsonParameter = !isComplex ? jsonToken.ToObject(type) : 
                                    JsonConvert.DeserializeObject(jsonToken.ToString(), type, new JsonSerializerSettings()
                                    {
                                        TypeNameHandling = TypeNameHandling.None
                                    });
                                methodParameters.Add(new Tuple<String, Object>(parameterName, jsonParameter));
                                wasSet = true;
                            }
                            break;
                    }
                    // The query string is the fallback for both body kinds and the only source for
                    // plain input; a value found in the body is never overridden.
                    if (!wasSet)
                    {
                        var queryParamPair = queryStringData.FirstOrDefault(dp => dp.Name.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase));
                        if (queryParamPair != null)
                        {
                            object value = null;
                            if (type == typeof(DateTime))
                            {
                                // DateTime values are parsed with the invariant culture, so the
                                // query value must be a string in a culture-neutral form.
                                value = DateTime.Parse(queryParamPair.OutputValue as string, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // Nullable types convert to their underlying type; for example,
                                // int? with "5" becomes 5 through Convert.ChangeType. Enums are
                                // parsed from their name or number.
                                Type targetType = Nullable.GetUnderlyingType(type) ?? type;
                                value = targetType.IsEnum
                                    ? Enum.Parse(targetType, Convert.ToString(queryParamPair.OutputValue, CultureInfo.InvariantCulture))
                                    : Convert.ChangeType(queryParamPair.OutputValue, targetType);
                            }
                            methodParameters.Add(new Tuple<String, Object>(parameterName, value));
                        }
                        else
                        {
                            // An absent parameter is passed as null. For a value-type method
                            // parameter, MethodInfo.Invoke then uses the type's default.
                            methodParameters.Add(new Tuple<String, Object>(parameterName, null));
                        }
                        
                    }
                }
            }
            #endregion


            object invokeResult = invoker(methodParameters);

            // A stream answer (a file download) is the response body itself.
            Stream streamResult = invokeResult as Stream;
            // A Stream result is copied to the current response body and disposed, and null is
            // returned so nothing else is written. Without an HTTP context the stream falls
            // through to normal serialization.
            if (streamResult != null && TorveNor.CoreUtilities.HttpContextProxy.Context != null)
            {
                using (streamResult)
                    streamResult.CopyTo(TorveNor.CoreUtilities.HttpContextProxy.Context.Response.Body);
                return null;
            }

            if (!String.IsNullOrEmpty(contentType))
            {
                // Upper-casing makes the switch case-insensitive, so "xml" or "Xml" selects XML.
                // Anything else, including "JSON", empty or null, produces JSON.
                contentType = contentType.ToUpper();
            }
            switch (contentType)
            {
                case "XML":
                    var xmlSettings = new XmlWriterSettings();
                    xmlSettings.Indent = true;
                    var xml = new StringBuilder();
                    using (var writer = XmlWriter.Create(xml, xmlSettings))
                    {
                        writer.WriteStartDocument();
                        // The root element is the method name plus "Result", so GetOrders gives
                        // <GetOrdersResult>. The result is serialized inside it with a serializer
                        // for its run-time type, and a null result leaves the element empty.
                        writer.WriteStartElement(String.Format("{0}Result", methodName));
                        if (invokeResult != null)
                        {
                            var serializer = XmlSerializerFactory.GetSerializerForType(invokeResult.GetType());
                            serializer.Serialize(writer, invokeResult);
                        }
                        writer.WriteEndElement();
                    }
                    return xml.ToString();
                default:
                    // JSON wraps the result under the key methodName + "Result", for example
                    // {"GetOrdersResult": ...}. Reference loops are skipped rather than causing a
                    // failure.
                    var result = JsonConvert.SerializeObject(new Dictionary<string, object>{{methodName + "Result", invokeResult}}, 
                        new JsonSerializerSettings()
                        {
                            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                        });
                        return result;
            }
        }
        #endregion
    } 

}
