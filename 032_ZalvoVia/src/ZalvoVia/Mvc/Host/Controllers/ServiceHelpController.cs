/*
 * MVC controller for web-service help pages that fetches service and method descriptions from the
 * service-information service and passes them, with theme data, to views. MethodInfo also lists
 * the named sessions. ShowServiceMethodOptions copies the posted options into a help model and
 * adds the WSDL URL, a JSON default output type and, for AuthId credentials, the current user's
 * authentication id. The static helpers turn a DataDescription into a tree of TypeDescription
 * nodes by reflecting over the native type's properties.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ServiceInformation;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Controllers
{
    /*
     * Controller to display web services help
     */
    public class ServiceHelpController : DecisionsController
    {
        // GET: ServiceHelp
        public ActionResult Index()
        {
            return null;
        }

        public ActionResult MethodInfos(string serviceName)
        {
            ServiceInformationServiceClient serviceInformationServiceClient = ServiceHolder.ServiceInformationService;
            // The description is read with a LocalMachineUserContext, not the caller's context.
            var serviceInfo = serviceInformationServiceClient.GetServiceInfo(new LocalMachineUserContext(), serviceName);
            ViewData["ThemeFilePath"] = GenerateThemeData(null, null, null);

            return View(serviceInfo);
        }

        public ActionResult MethodInfo(string serviceName, string methodName)
        {
            ServiceMethodHelpModel model = new ServiceMethodHelpModel();

            var sessionNames = ServiceHolder.NamedSessionService.GetAllNamedSession(new LocalMachineUserContext());
            // A null result gives an empty array; each pair holds the session's Id and EntityName.
            model.NamedSessions = (sessionNames ?? new NamedSession[0]).Select(s => new System.Collections.Generic.KeyValuePair<string, string>(s.Id, s.EntityName)).ToArray();

            ServiceInformationServiceClient serviceInformationServiceClient = ServiceHolder.ServiceInformationService;
            var methodInfo = serviceInformationServiceClient.GetMethodInfo(new LocalMachineUserContext(), serviceName, methodName);
            model.ServiceMethodInfo = methodInfo;
            model.ServiceName = serviceName;
            model.MethodName = methodName;
            model.ThemeFilePath = GenerateThemeData(null, null, null);

            return View(model);
        }

        public ActionResult ShowServiceMethodOptions(SelectMethodOptionModel model)
        {
            ServiceInformationServiceClient serviceInformationServiceClient = ServiceHolder.ServiceInformationService;
            // Method info is read with a local-machine context, while the service information and
            // the auth id use the current user's context.
            var methodInfo = serviceInformationServiceClient.GetMethodInfo(new LocalMachineUserContext(), model.ServiceName, model.MethodName);
            ServiceInformation webServiceInfo = serviceInformationServiceClient.GetServiceInformation(ContextHolder.GetCurrentUserContext(), model.ServiceName);
            var helpModel = new ServiceMethodHelpModel();
            helpModel.ServiceMethodInfo = methodInfo;
            helpModel.WsdlUrl = webServiceInfo.WsdlUrl;
            helpModel.ServiceName = model.ServiceName;
            helpModel.MethodName = model.MethodName;
            helpModel.ServiceType = model.ServiceType;
            helpModel.Credential = model.Credential;
            helpModel.UserID = model.UserID;
            helpModel.Password = model.Password;
            helpModel.SessionValue = model.SessionValue;
            helpModel.RestServiceType = model.RestServiceType;
            helpModel.PostAuthInUrl = model.PostAuthInUrl;
            helpModel.OutputType = model.OutputType;
            if (string.IsNullOrEmpty(helpModel.OutputType)) helpModel.OutputType = "JSON";

            if (helpModel.Credential == Credential.AuthId)
            {

                var authId = ServiceHolder.AccountService.GetAuthenticationId(ContextHolder.GetCurrentUserContext());
                // The auth id is URL-encoded before it reaches the view.
                helpModel.AuthID = System.Web.HttpUtility.UrlEncode(authId);
            }

            ViewData["ThemeFilePath"] = GenerateThemeData(null, null, null);

            return View(helpModel);
        }

        /// <summary>
        /// Builds the tree recursively: each node holds the given description and, when a native
        /// type is found, one child for every property that is both readable and writable. Arrays,
        /// strings and other types whose public properties are all read-only get no children. It
        /// also sets IsList on the passed description, which changes the caller's object.
        /// </summary>
        public static TypeDescription GetTypeDescription(DataDescription dataDescription)
        {
            var result = new TypeDescription();
            bool isComplexType = false;
            var dataType = GetTypeFromDataDescription(dataDescription, out isComplexType);
            result.IsComplexType = isComplexType;
            result.NodeInfo = dataDescription;
            if (dataType != null)
            {
                dataDescription.IsList = dataType.IsArray;
                var properties = dataType.GetProperties();
                var childProperties = properties.Where(p => p.CanRead && p.CanWrite).Select(property =>
                    {
                        DataDescription childDescription = new DataDescription(property.PropertyType.GetDecisionsTypeByName(), property.Name);
                        return GetTypeDescription(childDescription);
                    });
                result.ChildNodes = childProperties.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Resolves the native type from a DecisionsDefinedType or a QuameVex; any other type gives
        /// null, which IsComplex reports as not complex.
        /// </summary>
        internal static Type GetTypeFromDataDescription(DataDescription dataDescription, out bool isComplexType)
        {
            Type dataType = null;
            DecisionsType type = dataDescription.Type;
            if (type is DecisionsDefinedType)
            {
                var decisionsDefinedType = (type as DecisionsDefinedType);

                dataType = decisionsDefinedType.GetNativeType();
            }
            else if (type is QuameVex)
            {
                var nativeType = (type as QuameVex);
                dataType = nativeType.ToNativeType();
            }
            isComplexType = IsComplex(dataType);
            return dataType;
        }
        /// <summary>
        /// A type is complex when it is non-null, not primitive and not exactly one of the listed
        /// simple types; for example, int and Guid are not complex, but a class type is.
        /// </summary>
        internal static bool IsComplex(Type type)
        {
            if (type != null && (!type.IsPrimitive && !GetSimpleTypes().Contains(type)))
                return true;
            else
                return false;
        }
        /// <summary>
        /// A new array is built on every call.
        /// </summary>
        internal static Type[] GetSimpleTypes()
        {
            return new Type[] { typeof(string),typeof(DateTime),typeof(Enum),typeof(decimal),typeof(Guid)};
        }
    }
}
