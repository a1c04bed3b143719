/*
 * Describes registered web services to API clients by reflecting over their .NET types.
 * ServiceInformation scans the interfaces of a service type for operation-contract methods,
 * recording their names, their parameter details through ServiceMethodInformation and
 * ServiceParameterInformation, and the distinct non-simple return types, and it derives its API
 * and WSDL addresses from portal settings. ServiceInformationService fetches ServiceRegistration
 * records through the ORM by service name, resolves the registered implementation or interface
 * type by full name, and builds either a ServiceInformation or name-sorted ServiceMethodInfo
 * entries whose types ConfigurationStorageService describes. It also filters folder entity type
 * names and produces a JSON or XML schema and serialized description for a single type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Web;
using TorveNor.Utilities;

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceInformation
{
    [DataContract]
    public class ServiceInformation
    {
        /// <summary>
        /// Backing fields for the lazily built addresses; a non-empty value from a setter is
        /// returned instead of the built one.
        /// </summary>
        private string url, wsdlUrl;
        private string[] methods;
        private ServiceUsedDataType[] usedDataTypes;
        /// <summary>
        /// Only methods declared on the interfaces the type implements are scanned, not the class's
        /// own members; the local list shadows the usedDataTypes field and reaches it through
        /// UsedDataTypes at the end.
        /// </summary>
        public ServiceInformation(Type serviceType, string serviceName)
        {
            Name = serviceName;
            var usedDataTypes = new List<ServiceUsedDataType>();
            Type[] types = serviceType.GetInterfaces();
            // With no interfaces, Methods and MethodsInformation stay null while UsedDataTypes
            // becomes an empty array.
            if (types != null && types.Length > 0)
            {
                List<MethodInfo> listMethods = new List<MethodInfo>();

                foreach (Type anInterface in types)
                {
                    // GetInterfaces already includes inherited interfaces, so each contract method
                    // is collected from the interface that declares it.
                    listMethods.AddRange(anInterface.GetMethods().Where(method => method.GetCustomAttributes(typeof(OperationContractAttribute), true).Length > 0));
                }
                
                Methods = listMethods.Select(method => method.Name).ToArray();
                MethodsInformation = listMethods.Select(method => new ServiceMethodInformation(method.Name, method.GetParameters())).ToArray();
                
                // An array return type is unwrapped to its element, then a generic one to its
                // first type argument: Foo[] and List<Foo> both become Foo, while
                // Dictionary<string, Foo> becomes string and is then dropped by IsTypeToInclude.
                foreach (var method in listMethods)
                {
                    var methodType = method.ReturnType;
                    if(methodType.IsArray)
                        methodType = methodType.GetElementType();

                    if (methodType.IsGenericType)
                        methodType = methodType.GetGenericArguments()[0];
                    
                    // Duplicates are judged by simple Name, so two types named Foo in different
                    // namespaces yield only the first one met.
                    if (!usedDataTypes.Any(t => t.Name == methodType.Name) && IsTypeToInclude(methodType))
                        usedDataTypes.Add(new ServiceUsedDataType(methodType));
                }
            }    
            UsedDataTypes = usedDataTypes.ToArray();
        }
        /// <summary>
        /// Keeps only reference types other than string and Type, and rejects anything whose simple
        /// name is T; int, enums, structs and nullable values are all rejected as value types.
        /// </summary>
        bool IsTypeToInclude(Type type)
        {
            if(type.IsValueType)
                return false;
            return type != typeof(void) && type != typeof(string) && type != typeof(Type) && type.Name != "T";
        }
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ServiceUsedDataType[] UsedDataTypes { get { return usedDataTypes; } set { usedDataTypes = value; } }

        [DataMember]
        public string[] Methods { get { return methods; } set { methods = value; } }

        [DataMember]
        public string Url
        {
            // Built on first read from the portal base URL without trailing slashes, the app
            // domain name, the API segment and the service name with invalid characters stripped,
            // then cached in url.
            get
            {
                if (string.IsNullOrEmpty(url))
                    url = Settings.GetSettings().PortalBaseUrl.TrimEnd('/') + "/" + Settings.InstanceSettings.AppDomainName + "/API/" + StringUtils.StripInvalidCharactersFromLanguageName(Name);
                return url;
            }
            set { url = value; }
        }

        [DataMember]
        public string WsdlUrl
        {
            get
            {
                // Defaults to Url plus the ?wsdl query, so it also reads portal settings unless
                // set explicitly.
                if (string.IsNullOrEmpty(wsdlUrl))
                    wsdlUrl = Url + "?wsdl";
                return wsdlUrl;
            }
            set { wsdlUrl = value; }
        }

        [DataMember]
        public ServiceMethodInformation[] MethodsInformation { get; set; }
    }

    [DataContract]
    public class ServiceMethodInformation
    {
        public ServiceMethodInformation()
        {

        }
        public ServiceMethodInformation(string name, ParameterInfo[] parameters)
        {
            Name = name;
            // A null parameter array leaves Parameters null, while an empty one gives an empty
            // array.
            if (parameters != null)
                Parameters = parameters.Select(parameter => new ServiceParameterInformation(GetTypeShortName(parameter.ParameterType), GetTypeFullName(parameter.ParameterType), parameter.Name, IsTypeToInclude(parameter.ParameterType))).ToArray();            
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ServiceParameterInformation[] Parameters { get; set; }

        /// <summary>
        /// Nullable value types render as the inner name plus a spaced question mark, so int? shows
        /// as "Int32 ?"; everything else uses Type.Name, e.g. "String" or "List`1".
        /// </summary>
        string GetTypeShortName(Type type)
        {
            if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                var genType = type.GetGenericArguments()[0];
                return string.Format("{0} ?", genType.Name);
            }

            return type.Name;
        }

        /// <summary>
        /// Arrays report their element's full name, so int and int[] both give System.Int32.
        /// </summary>
        string GetTypeFullName(Type type)
        {
            if (type.IsArray)
                type = type.GetElementType();
            return type.FullName;
        }

        /// <summary>
        /// Unlike ServiceInformation's check, this one unwraps arrays and then generics before
        /// testing, so Foo[] and List&lt;Foo&gt; count as included while List&lt;string&gt; does
        /// not.
        /// </summary>
        private bool IsTypeToInclude(Type type)
        {
            if(type.IsArray)
                type = type.GetElementType();

            if (type.IsGenericType)
                type = type.GetGenericArguments()[0];

            if (type.IsValueType)
                return false;
            return type != typeof(string) && type != typeof(Type) && type.Name != "T";
        }
    }

    [DataContract]
    public class ServiceParameterInformation
    {
        public ServiceParameterInformation()
        {

        }
        /// <summary>
        /// isDecisionsType receives the result of ServiceMethodInformation's IsTypeToInclude for
        /// the parameter's type.
        /// </summary>
        public ServiceParameterInformation(string shortTypeName, string fullTypeName, string parameterName, bool isDecisionsType)
        {
            ShortTypeName = shortTypeName;
            FullTypeName = fullTypeName;
            ParameterName = parameterName;
            IsDecisionsType = isDecisionsType;
        }

        [DataMember]
        public string ShortTypeName { get; set; }

        [DataMember]
        public string FullTypeName { get; set; }

        [DataMember]
        public string ParameterName { get; set; }

        [DataMember]
        public bool IsDecisionsType { get; set; }
    }

    /// <summary>
    /// SchemaStructureString stays null when schema generation fails, and both strings stay null
    /// for an unknown type.
    /// </summary>
    [DataContract]
    public class TypeIntegrationStructure
    {
        [DataMember]
        public string SerializedString { get; set; }
        
        [DataMember]
        public string SchemaStructureString { get; set; }
    }

    [AutoRegisterService("ServiceInformationService", typeof(IServiceInformationService))]
    [RegisterUser]
    [LogCallStart]
    [LogCallEnd]
    public class ServiceInformationService : AuthenticatedService, IServiceInformationService
    {
        /// <summary>
        /// Served through ServicesHolder, which is given a factory that constructs a new instance
        /// of this service.
        /// </summary>
        public static IServiceInformationService Instance
        {
            get { return ServicesHolder.GetService<IServiceInformationService>(() => new ServiceInformationService()); }
        }

        /// <summary>
        /// Looks the registration up by name, then reflects over the implementation type; an
        /// unknown name throws, but an unresolvable type returns null instead.
        /// </summary>
        public ServiceInformation GetServiceInformation(AbstractUserContext userContext, string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
                throw new ArgumentNullException("serviceName");

            // This lookup uses its own ORM instance and does not URL-decode the name, unlike
            // GetServiceRegistration.
            ORM<ServiceRegistration> orm = new ORM<ServiceRegistration>();
            ServiceRegistration serviceRegistration = orm.Fetch(serviceName);
            if (serviceRegistration == null)
                throw new LoggedException(serviceName + "not found");
            ServiceInformation information = null;
            var type = TypeUtilities.FindTypeByFullName(serviceRegistration.ServiceImplementationName);
            if (type != null)
                information = new ServiceInformation(type, serviceName);

            return information;
        }

        /// <summary>
        /// An unknown type name gives an empty array; for an abstract type, the result is built
        /// only from what FindAllPublicTypes returns for it.
        /// </summary>
        public ServiceUsedDataType[] GetServiceUsedDataTypes(AbstractUserContext userContext, string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) throw new ArgumentNullException("typeName");
            List<ServiceUsedDataType> usedDataTypes = new List<ServiceUsedDataType>();

            Type type = TypeUtilities.FindTypeByFullName(typeName);
            if (type != null)
            {
                if (type.IsAbstract)
                {
                    var allTypes = TypeUtilities.FindAllPublicTypes(type);
                    foreach (var t in allTypes)
                    {
                        usedDataTypes.Add(new ServiceUsedDataType(t));
                    }
                }
                else
                {
                    usedDataTypes.Add(new ServiceUsedDataType(type));
                }
            }
            
            return usedDataTypes.ToArray();
        }

        public ServiceRegistration GetServiceRegistration(AbstractUserContext userContext, string serviceName)
        {
            // The name is URL-decoded first, so My%20Service fetches the registration named My
            // Service; a missing record throws, so this never returns null.
            ServiceRegistration serviceRegistration = orm.Fetch(HttpUtility.UrlDecode(serviceName));
            if (serviceRegistration == null) throw new LoggedException(String.Format("service not found for name='{0}'", serviceName));
            return serviceRegistration;
        }

        public ServiceRegistration[] GetAllServiceRegistration(AbstractUserContext userContext)
        {
            return null;
        }

        /// <summary>
        /// Method details come from the registered interface type, since GetServiceMethodInfos only
        /// scans interfaces; ServiceFullName still reports the implementation name.
        /// </summary>
        public WelnoNoInfo GetServiceInfo(AbstractUserContext userContext, string serviceName)
        {
            var serviceRegistration = GetServiceRegistration(userContext, serviceName);
            var serviceType = TypeUtilities.FindTypeByFullName(serviceRegistration.ServiceInterfaceName);
            WelnoNoInfo info = new WelnoNoInfo
            {
                ServiceName = serviceRegistration.ServiceName,
                ServiceFullName = serviceRegistration.ServiceImplementationName,
                Methods = GetServiceMethodInfos(serviceType, serviceRegistration)
            };
            return info;
        }

        public ServiceMethodInfo GetMethodInfo(AbstractUserContext userContext, string serviceName, string methodName)
        {
            if (string.IsNullOrWhiteSpace(serviceName))
                throw new ArgumentNullException("serviceName");

            if (string.IsNullOrWhiteSpace(methodName))
                throw new ArgumentNullException("methodName");

            var serviceRegistration = GetServiceRegistration(userContext, serviceName);
            if (serviceRegistration == null)
                throw new LoggedException(String.Format("service not found for name='{0}'", serviceName));

            var serviceType = TypeUtilities.FindTypeByFullName(serviceRegistration.ServiceInterfaceName);
            if (serviceType == null)
                throw new LoggedException(String.Format("Type not found for service Name '{0}'", serviceRegistration.ServiceInterfaceName));
            // Names match case-insensitively; with overloads, the first entry of the name-sorted
            // list wins, which keeps reflection order among equal names because OrderBy is stable.
            var methodInfos = GetServiceMethodInfos(serviceType, serviceRegistration);
            if (methodInfos != null)
            {
                var methodInfo =
                    methodInfos.FirstOrDefault(s => s.MethodName.Equals(methodName, StringComparison.OrdinalIgnoreCase));
                if (methodInfo == null)
                {
                    throw new LoggedException(String.Format("'{0}' Method not found in'{1}'", methodName, serviceRegistration.ServiceInterfaceName));
                }
                return methodInfo;
            }
            throw new LoggedException(String.Format("'{0}' Method not found in'{1}'", methodName, serviceRegistration.ServiceInterfaceName));
        }

        /// <summary>
        /// The return type is described under the name ReturnType and each parameter under its own
        /// name, with Order set from the zero-based reflection position.
        /// </summary>
        private ServiceMethodInfo GetServiceMethodInfo(MethodInfo methodInfo)
        {
            ServiceMethodInfo serviceMethodInfo = new ServiceMethodInfo();
            serviceMethodInfo.MethodName = methodInfo.Name;
            serviceMethodInfo.ReturnType = GetDataDescription(methodInfo.ReturnType,"ReturnType");
            ParameterInfo[] parameterInfos = methodInfo.GetParameters();
            List<MethodParameter> methodParameters = new List<MethodParameter>();
            foreach (ParameterInfo parameterInfo in parameterInfos)
            {
                MethodParameter methodParameter= new MethodParameter();
                methodParameter.TypeInfo = GetDataDescription(parameterInfo.ParameterType, parameterInfo.Name);
                methodParameter.Order = parameterInfo.Position;
                methodParameter.Name = parameterInfo.Name;
                methodParameters.Add(methodParameter);
            }
            serviceMethodInfo.MethodParameters = methodParameters.ToArray();

            return serviceMethodInfo;
        }

        /// <summary>
        /// Pairs the type with a display name and lets ConfigurationStorageService build the
        /// description.
        /// </summary>
        private TypeDescription GetDataDescription(Type type, string name)
        {
            var description = new DataDescription(type, name);
            return ConfigurationStorageService.GetTypeDescription(description);
        }

        /// <summary>
        /// Scans the interface itself plus every interface it inherits, keeping only those marked
        /// ServiceContract and, within them, methods marked OperationContract; a non-interface type
        /// yields an empty array. Results are sorted by method name and stamped with the
        /// registration's names.
        /// </summary>
        private ServiceMethodInfo[] GetServiceMethodInfos(Type type, ServiceRegistration serviceRegistration)
        {
            List<ServiceMethodInfo> allServiceMethodInfos = new List<ServiceMethodInfo>();
            if (type.IsInterface)
            {
                List<Type> interfaces = new List<Type>();
                interfaces.Add(type);
                Type[] allinterfaces = type.GetInterfaces();
                if (allinterfaces != null)
                    interfaces.AddRange(allinterfaces);
                foreach (var t in interfaces)
                {
                    if (t.GetCustomAttribute(typeof (ServiceContractAttribute)) != null)
                    {
                        foreach (MethodInfo methodInfo in t.GetMethods())
                        {
                            if (methodInfo.GetCustomAttribute(typeof (OperationContractAttribute)) != null)
                            {
                                ServiceMethodInfo serviceMethodInfo = GetServiceMethodInfo(methodInfo);
                                serviceMethodInfo.ServiceName = serviceRegistration.ServiceName;
                                serviceMethodInfo.ServiceFullName = serviceRegistration.ServiceImplementationName;
                                allServiceMethodInfos.Add(serviceMethodInfo);
                            }
                        }
                    }
                }
            }
            return allServiceMethodInfos.OrderBy(m => m.MethodName).ToArray();
        }

        /// <summary>
        /// The log records schema failures in GetTypeIntegrationData; the ORM serves
        /// GetServiceRegistration.
        /// </summary>
        private Log log = new Log("ServiceInformationService");
        private ORM<ServiceRegistration> orm = new ORM<ServiceRegistration>();

        /// <summary>
        /// Filters folder entity type names by case-insensitive substring, e.g. order matches
        /// SalesOrder; a positive count caps the result, while zero or less returns every match,
        /// and a null list comes back null.
        /// </summary>
        public string[] SearchTypes(AbstractUserContext userContext, string typeName, int count)
        {
            if (string.IsNullOrEmpty(typeName)) throw new ArgumentNullException("typeName");

            var items = DataStructureService.Instance.GetAllFolderEntityTypes(userContext);

            if (items != null)
                items = items.Where(s => s.IndexOf(typeName, StringComparison.InvariantCultureIgnoreCase) > -1).ToArray();

            if (items != null && count > 0)
                return items.Take(count).ToArray();
            return items;
        }

        public TypeIntegrationStructure GetTypeIntegrationData(AbstractUserContext userContext, string typeName, RestContentType outputType)
        {
            if (string.IsNullOrEmpty(typeName)) throw new ArgumentNullException("typeName");

            var result = new TypeIntegrationStructure();

            Type type = TypeUtilities.FindTypeByFullName(typeName);
            if (type != null)
            {
                // XML output pairs with an XSD schema; every other content type gets a JSON
                // schema.
                var schemaType = IntegrationSchemaType.Json;
                if (outputType == RestContentType.Xml)
                    schemaType = IntegrationSchemaType.Xsd;

                // The single description is named after the lower-cased type name, so Foo becomes
                // foo.
                DataDescription[] descriptions = new DataDescription[] {
                    new DataDescription(type, type.Name.ToLower())
                };

                // Schema failures are only logged, leaving SchemaStructureString null while the
                // serialized description below is still produced.
                try
                {
                    var info = ConfigurationStorageService.GetIntegrationSchemaStructure(schemaType, descriptions);
                    // Only one description was passed in, so the first integration parameter holds
                    // its schema.
                    result.SchemaStructureString = info.IntegrationParameters[0].SchemaString;
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Error getting type integration detail");
                }

                var typeDescription = ConfigurationStorageService.GetTypeDescription(descriptions[0]);
                result.SerializedString = ConfigurationStorageService.GetJsonOrXmlstring(new TypeDescription[] { typeDescription }, outputType);
            }
            

            return result;
        }
    }   
}
