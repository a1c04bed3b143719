/*
 * Renders help pages for services: one page for a service's method infos and a detail page for a
 * single method. The detail page combines the method info with all named sessions and the theme
 * path. It also checks whether the method's parameters are simple enough to set the CanUseGet
 * flag. Both actions use the user context read once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServiceInformation;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using RalroRel.Models;
using RalroRel.Helpers;
using RalroRel.Utilities;

namespace RalroRel.Controllers
{
    [Authorize]
    public class ServiceHelpController : Controller
    {
        private readonly ServiceInformationService serviceInformationService;
        private readonly AbstractUserContext userContext;
        private readonly DeviceUtilities deviceUtilities;

        public ServiceHelpController(ContextHolder contextHolder, ServiceInformationService serviceInformationService, DeviceUtilities deviceUtilities)
        {
            this.serviceInformationService = serviceInformationService;
            this.userContext = contextHolder.GetCurrentUserContext();
            this.deviceUtilities = deviceUtilities;
        }

        public async Task<IActionResult> MethodInfos(string serviceName)
        {
            var info = this.serviceInformationService.GetServiceInfo(this.userContext, serviceName);

            ViewData["ThemeFilePath"] = this.deviceUtilities.GetStyleSheetPath();

            return this.View(info);
        }

        public async Task<IActionResult> MethodInfo([FromServices] NamedSessionService namedSessionService, string serviceName, string methodName)
        {
            var serviceMethodHelpModel = new ServiceMethodHelpModel();

            var namedSessions = namedSessionService.GetAllNamedSession(this.userContext);
            serviceMethodHelpModel.NamedSessions = namedSessions;

            var serviceUserContext = this.userContext;
            var info = serviceInformationService.GetMethodInfo(serviceUserContext, serviceName, methodName);

            serviceMethodHelpModel.ServiceMethodInfo = info;
            serviceMethodHelpModel.ServiceName = serviceName;
            serviceMethodHelpModel.MethodName = methodName;
            serviceMethodHelpModel.ThemeFilePath = this.deviceUtilities.GetStyleSheetPath();

            // The list holds the full type names of AbstractUserContext and of each concrete
            // subclass declared in its assembly, so user-context parameters can be told apart from
            // ordinary complex parameters.
            List<string> abstractUserContextTypes = new List<string>();
            abstractUserContextTypes.Add(typeof(AbstractUserContext).FullName);
            foreach (Type type in from myType in Assembly.GetAssembly(typeof(AbstractUserContext)).GetTypes()
                                  where myType.IsClass && !myType.IsAbstract && myType.IsSubclassOf(typeof(AbstractUserContext))
                                  select myType)
            {
                abstractUserContextTypes.Add(type.FullName);
            }

            // Parameters are matched by comparing their descriptor string with those full names.
            // Any complex parameter whose descriptor is not in the list blocks CanUseGet, and so
            // does any list parameter.
            var nonSimpleServiceMethodParameters = info.MethodParameters.FirstOrDefault(s => !abstractUserContextTypes.Contains(s.TypeInfo.NodeInfo.Type.Descriptor) && s.TypeInfo.IsComplexType);
            bool listServiceMethodParameters = info.MethodParameters.Any(s => s.TypeInfo.NodeInfo.IsList);

            // For example, a method taking a concrete user context and one parameter that is
            // neither complex nor a list gives null and false, so CanUseGet is true. Adding one
            // list parameter makes it false.
            bool canUseGet = nonSimpleServiceMethodParameters == null && !listServiceMethodParameters;
            serviceMethodHelpModel.CanUseGet = canUseGet;

            return this.View(serviceMethodHelpModel);
        }
    }
}
