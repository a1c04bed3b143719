/*
 * An MVC controller, open only to authorized users, that builds the integration screens for a
 * registered flow, report or folder and assembles the REST, embed and run URLs that users copy
 * from them. ViewIntegrationDetails fills the page model from an element registration or a folder.
 * DescribeRuleOrFlow renders a partial view describing inputs, outputs and GET/POST URLs, and the
 * Generate*Url actions return one URL string as JSON. All of them share a chain of helpers:
 * SetAuthenticationParam writes an auth query fragment onto the model, GetReferByParam chooses how
 * the element is addressed, and FinalUrl or GetUrlByDataDescriptions prefix
 * GetBaseUriWithInstanceName and append options. SetAuthenticationParam changes the model, so it
 * must run before AuthenticationParam or SessionValue are read.
 */
using RalroRel.Helpers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Aliases;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RalroRel.Models;
using RalroRel.Utilities;
using DisplayType = ZalvoVia.Mvc.Host.Models.DisplayType;
using ChromeSetting = Welnotec.Core.ChromeSetting;

namespace RalroRel.Controllers
{
    [Authorize]
    public class ViewIntegrationController : Controller
    {
        private static TorveNor.Log log = new TorveNor.Log(typeof(ViewIntegrationController));
        private readonly ContextHolder contextHolder;
        private readonly ConfigurationStorageService configurationStorageService;
        private readonly FlowEditService flowEditService;
        private readonly EntityAliasService entityAliasService;
        private readonly NamedSessionService namedSessionService;
        private readonly ReportService reportService;
        private readonly FlowExecutionService flowExecutionService;
        /// <summary>
        /// Resolved once in the constructor from contextHolder and passed to every service call
        /// below; it stays null when contextHolder is null.
        /// </summary>
        private readonly AbstractUserContext userContext;
        private readonly FolderService folderService;
        private readonly DeviceUtilities deviceUtilities;
        private readonly AccountService accountService;
        /// <summary>
        /// SetAuthenticationParam prepends this to the session value for NamedSession credentials,
        /// so "abc" becomes "NS-abc".
        /// </summary>
        private const string NAMED_SESSION_VALUE_PREFIX = "NS-";
        public const string ERROR_KEY = "Error";

        public ViewIntegrationController(ContextHolder contextHolder,
            ConfigurationStorageService configurationStorageService,
            FlowEditService flowEditService,
            EntityAliasService entityAliasService,
            NamedSessionService namedSessionService,
            ReportService reportService,
            FlowExecutionService flowExecutionService,
            FolderService folderService,
            DeviceUtilities deviceUtilities
            , AccountService accountService)
        {
            this.contextHolder = contextHolder;
            this.userContext = contextHolder?.GetCurrentUserContext();
            this.configurationStorageService = configurationStorageService;
            this.flowEditService = flowEditService;
            this.entityAliasService = entityAliasService;
            this.namedSessionService = namedSessionService;
            this.reportService = reportService;
            this.flowExecutionService = flowExecutionService;
            this.folderService = folderService;
            this.deviceUtilities = deviceUtilities;
            this.accountService = accountService;
        }

        /// <summary>
        /// componentRegistrationId takes precedence over folderId. When both are empty the model
        /// carries only the session id, theme path and named sessions. It throws when the
        /// registration or folder id is given but nothing is found.
        /// </summary>
        public IActionResult ViewIntegrationDetails(string componentRegistrationId, string folderId)
        {
            ViewIntegrationDetailsModel model = new ViewIntegrationDetailsModel();

            model.SessionId = userContext.SessionId;
            NamedSession[] namedSessions;
            if (!string.IsNullOrEmpty(componentRegistrationId))
            {
                ElementRegistration element = configurationStorageService.GetByID(userContext, componentRegistrationId);
                if (element == null)
                {
                    throw new Exception("Element registration not found.");
                }

                model.ShouldGenerateService = element.ShouldGenerateService;
                model.AreRestApiCallsAllowed = element.AllowRESTAPICalls;
                model.EntityId = componentRegistrationId;
                model.FolderId = element.EntityFolderID;
                model.ElementName = element.EntityName;
                model.OverrideServiceUrl = element.OverrideServiceUrl;
                model.ServiceUrl = element.ServiceUrl;
                // Compared with true so that a null value counts as not configured. Each Allow
                // flag is a substring test on the stored string, so "GET,POST" sets AllowGet and
                // AllowPost, and a null string leaves every flag false.
                if (element.ConfigureHttpMethods == true)
                {

                    model.AllowGet = element.AllowedHttpMethodsString?.Contains("GET") ?? false;
                    model.AllowPost = element.AllowedHttpMethodsString?.Contains("POST") ?? false;
                    model.AllowPatch = element.AllowedHttpMethodsString?.Contains("PATCH") ?? false;
                    model.AllowPut = element.AllowedHttpMethodsString?.Contains("PUT") ?? false;
                    model.AllowDelete = element.AllowedHttpMethodsString?.Contains("DELETE") ?? false;
                }
                else
                {
                    // Without configured methods, only GET and POST are offered; PATCH, PUT and
                    // DELETE stay false.
                    model.AllowGet = true;
                    model.AllowPost = true;
                }
                model.IntegrationType = element.IntegrationType;
                model.ConfigureHttpMethods = element.ConfigureHttpMethods;
                model.AllowedHttpMethods = element.AllowedHttpMethods;
                model.ServiceDataFormat = element.ServiceDataFormat;
                model.ServiceReferenceType = element.ServiceReferenceType;
                // An overridden service URL always wins. Otherwise DetermineReferBy maps the
                // registration's reference type, and any unmapped value falls back to Id.
                model.ReferBy = element.OverrideServiceUrl ? ReferBy.Url : DetermineReferBy(element.ServiceReferenceType);

                if (element.ElementAttribute != null && element.ElementAttribute.Any())
                {
                    // The first match in this order decides the type. This platform's element
                    // kinds have no connectors, HTTP handlers or id flows.
                    if (element.ElementAttribute.Contains(ElementType.Flow))
                        model.ElementType = ElementType.Flow;
                    else if (element.ElementAttribute.Contains(ElementType.Report))
                        model.ElementType = ElementType.Report;
                }

                // Only flows get an alias (the first one returned) and the external form step
                // list. Reports only set IsReport, and any other element type gets neither.
                if (model.ElementType == ElementType.Flow)
                {
                    string[] aliases = entityAliasService.GetEntityAliases(userContext, componentRegistrationId);
                    if (aliases != null && aliases.Any())
                    {
                        model.Alias = aliases.FirstOrDefault();
                    }

                    StepInfo[] stepInfos = flowEditService.GetAllExternalFormStepInfoForFlow(userContext, componentRegistrationId);
                    model.StepInfos = stepInfos;
                }
                else if (model.ElementType == ElementType.Report)
                {
                    model.IsReport = true;
                }

                // The behavior is matched by its full type name as a string, so the comparison
                // must keep exactly this spelling.
                if (element.BehaviorType == "TorveNor.Design.Flow.PostToFlowBehavior")
                {
                    model.IsPostToFlowBehavior = true;
                    model.PostToFlowUrl = GetPostToFlowUrl(element.EntityFolderID, element.EntityName);
                }
            }
            else if (!string.IsNullOrEmpty(folderId))
            {
                // An empty action-type array is passed, so only the folder's name and pages are
                // used here.
                FolderViewData folderViewData = folderService.GetFolderViewData(userContext, folderId, new EntityActionType[0]);

                if (folderViewData == null)
                {
                    throw new Exception("Folder data could not be found");
                }

                model.IsFolder = true;
                model.EntityId = folderId;
                model.ElementName = folderViewData.FolderName;
                model.IntegrationType = IntegrationType.ExternalService; // called over REST from outside
                model.ServiceReferenceType = ServiceReferenceType.Id;

                if (folderViewData.Pages != null && folderViewData.Pages.Length > 0)
                {
                    // Only pages that are SilverlightPortalPage instances are kept. PagesForFolder
                    // stays unset when the folder has no pages.
                    model.PagesForFolder = folderViewData.Pages.Where(p => p is SilverlightPortalPage).Cast<SilverlightPortalPage>().ToArray();
                }
            }

            model.ThemeFilePath = deviceUtilities.GetStyleSheetPath();
            // Named sessions are listed under a new SystemUserContext, not the caller's
            // userContext. A null result becomes an empty array so the view can always iterate it.
            namedSessions = namedSessionService.GetAllNamedSession(new SystemUserContext());
            model.NamedSessions = namedSessions ?? new NamedSession[0];

            return View(model);
        }

        /// <summary>
        /// Path and Url map directly. Every other value, Id included, yields ReferBy.Id, so
        /// ReferBy.Alias is never produced here.
        /// </summary>
        private ReferBy DetermineReferBy(ServiceReferenceType serviceReferenceType)
        {
            switch (serviceReferenceType)
            {
                case ServiceReferenceType.Path:
                    return ReferBy.Path;
                case ServiceReferenceType.Url:
                    return ReferBy.Url;
                default:
                    return ReferBy.Id;
            }
        }
        /// <summary>
        /// Renders the API description partial for one flow or report. REST display fills the
        /// inputs, sample payload, schema, output description and URLs. Any other display type adds
        /// only a report run-service URL. The shared credential and display fields are echoed at
        /// the end in both cases.
        /// </summary>
        [Route("Action/DescribeRuleOrFlow")]
        [Authorize]
        public IActionResult DescribeRuleOrFlow(ViewIntegrationDetailsModel apiModel)
        {
            if (apiModel == null)
                throw new ArgumentNullException(nameof(apiModel));

            // This runs first so that, for NamedSession, SessionValue already carries the "NS-"
            // prefix when it is copied into the integration request and into
            // ruleOrFlowModel.SessionId.
            this.SetAuthenticationParam(apiModel);

            // Used only for the report run-service URL in the non-REST branch.
            string primaryInstanceName = Helpers.Helpers.GetInstanceNameAsPrimary();
            // Lookup is by EntityId when present. Otherwise it uses folder plus name, which throws
            // if either is blank.
            ElementRegistration elementRegistration = string.IsNullOrWhiteSpace(apiModel.EntityId) ? this.GetElementRegistrationByFolderIdAndElementName(apiModel.FolderId, apiModel.ElementName)
                                                                                                    : configurationStorageService.GetByID(userContext, apiModel.EntityId);
            if (elementRegistration == null)
            {
                throw new Exception("Elementregistration not found.");
            }

            DescribeRuleORFlowModel ruleOrFlowModel = new DescribeRuleORFlowModel() { ElementName = elementRegistration.Name };

            apiModel.OverrideServiceUrl = elementRegistration.OverrideServiceUrl;

            // The posted ReferBy is kept only when the registration is not overridden and
            // references by Id. Otherwise the registration decides.
            if (elementRegistration.OverrideServiceUrl)
            {
                apiModel.ReferBy = ReferBy.Url;
            }
            else if (elementRegistration.ServiceReferenceType != ServiceReferenceType.Id)
            {
                apiModel.ReferBy = DetermineReferBy(elementRegistration.ServiceReferenceType);
            }

            if (elementRegistration.ElementAttribute != null && elementRegistration.ElementAttribute.Any())
            {
                if (elementRegistration.ElementAttribute.Contains(ElementType.Flow))
                    ruleOrFlowModel.ElementType = ElementType.Flow;
                else if (elementRegistration.ElementAttribute.Contains(ElementType.Report))
                    ruleOrFlowModel.ElementType = ElementType.Report;
            }

            if (apiModel.ServiceApiDisplayType == DisplayType.REST)
            {
                // A non-empty validation message skips every REST detail below. The view then gets
                // the message plus the common fields set at the end.
                ruleOrFlowModel.ErrorMessage = configurationStorageService.ValidateElementRegistrationInputs(userContext, elementRegistration.ComponentRegistrationId);
                if (string.IsNullOrEmpty(ruleOrFlowModel.ErrorMessage))
                {
                    ruleOrFlowModel.AllowRestAPICall = elementRegistration.AllowRESTAPICalls;
                    ruleOrFlowModel.ParametersAndTypes = GetParameters(elementRegistration);
                    if (ruleOrFlowModel.ElementType == ElementType.Report)
                    {
                        ruleOrFlowModel.OptionalParameters = reportService.GetReportExampleQueryParameters(userContext, elementRegistration.ComponentRegistrationId);
                    }

                    // Two refer-by fragments are built. The first passes an empty service URL, so
                    // for Url or overridden references it is just "restapi/". The second uses the
                    // registration's ServiceUrl and feeds only the override and single-parameter
                    // URLs.
                    string referByParam = GetReferByParam(apiModel, string.Empty);
                    string urlReferByParam = GetReferByParam(apiModel, elementRegistration.ServiceUrl);

                    ElementInputTypeDescription ruleTypeDescription = configurationStorageService.GetElementInputTypeDescription(userContext, elementRegistration.ComponentRegistrationId);

                    // JSON is the default. Only an explicit XML choice switches the sample payload
                    // and the output description to XML.
                    RestContentType outputType = RestContentType.Json;
                    if (apiModel.ServiceDataFormat == ServiceDataFormat.XML)
                    {
                        outputType = RestContentType.Xml;
                    }

                    ElementRegistrationIntegrationModel where = new ElementRegistrationIntegrationModel();
                    where.ElementRegistrationID = elementRegistration.ComponentRegistrationId;
                    where.AuthParamInUrl = false;
                    // UserId maps to UserIdPwd. Every other Credential is parsed by name, so it
                    // needs a CredentialType member of the same name or Enum.Parse throws
                    // ArgumentException.
                    if (apiModel.Credential == Credential.UserId)
                    {
                        where.CredentialType = CredentialType.UserIdPwd;
                    }
                    else
                    {
                        where.CredentialType = (CredentialType)Enum.Parse(typeof(CredentialType), apiModel.Credential.ToString());
                    }
                    where.NamedSessionId = apiModel.SessionValue;
                    where.OutputType = outputType;
                    where.Password = apiModel.Password;
                    where.UserID = apiModel.UserID;
                    where.SessionId = apiModel.SessionValue;
                    // The service returns a sample serialized input in the chosen format and the
                    // schema structures shown alongside it.
                    ElementRegistrationIntegrationStructure results = configurationStorageService.GetElementRegistrationIntegrationData(userContext, where);
                    ruleOrFlowModel.InputString = results.XmlOrJsonSerializedString;
                    ruleOrFlowModel.IntegrationSchemaStructures = results.SchemaStructure;

                    ruleOrFlowModel.OutputTypeDescriptions = configurationStorageService.GetElementOutputTypeDescriptionString(userContext, elementRegistration.ComponentRegistrationId, outputType);

                    // IsComplex is true when any input type is complex or the first input is a
                    // list, which is the same test GetUrlByDataDescriptions uses to leave out
                    // query parameters.
                    bool isComplex = false;
                    if (ruleTypeDescription != null && ruleTypeDescription.TypeDescription != null)
                    {
                        TypeDescription[] typeDescriptions = ruleTypeDescription.TypeDescription ?? new TypeDescription[0];
                        if (typeDescriptions.Any(s => s.IsComplexType) || ruleTypeDescription.TypeDescription[0].NodeInfo.IsList)
                        {
                            isComplex = true;
                        }
                    }
                    ruleOrFlowModel.IsComplex = isComplex;

                    ruleOrFlowModel.ReferBy = apiModel.ReferBy;
                    ruleOrFlowModel.OverrideServiceUrl = apiModel.OverrideServiceUrl;

                    // Report example query parameters go after any existing query: a URL with "?"
                    // gets "&a=1&b=2" appended, and one without gets "?a=1&b=2".
                    string boxedUrl = GetUrlByDataDescriptions(ruleTypeDescription, referByParam, false, apiModel, false);
                    if (ruleOrFlowModel.ElementType == ElementType.Report && ruleOrFlowModel.OptionalParameters != null && ruleOrFlowModel.OptionalParameters.Length > 0)
                    {
                        boxedUrl += (boxedUrl.Contains("?") ? "&" : "?") + string.Join("&", ruleOrFlowModel.OptionalParameters);
                    }
                    ruleOrFlowModel.GetUrl = boxedUrl;

                    if (elementRegistration.BehaviorType == "TorveNor.Design.Flow.PostToFlowBehavior")
                    {
                        ruleOrFlowModel.IsPostToFlowBehavior = true;
                    }
                    // Post-to-flow elements post to the PostDataToFlow path. Others get the POST
                    // form of the REST URL, which has no default-value parameters and no auth or
                    // outputtype query.
                    ruleOrFlowModel.PostUrl = ruleOrFlowModel.IsPostToFlowBehavior ? GetPostToFlowUrl(elementRegistration.EntityFolderID, elementRegistration.EntityName) : GetUrlByDataDescriptions(ruleTypeDescription, referByParam, true, apiModel, false);

                    // The request model's flags are set here and copied into
                    // ruleOrFlowModel.AllowGet and AllowPost at the end.
                    if (elementRegistration.ConfigureHttpMethods == true)
                    {
                        apiModel.AllowGet = elementRegistration.AllowedHttpMethodsString.Contains("GET");
                        apiModel.AllowPost = elementRegistration.AllowedHttpMethodsString.Contains("POST");
                    }
                    else
                    {
                        apiModel.AllowGet = true;
                        apiModel.AllowPost = true;
                    }

                    // An overridden service URL adds a second GET/POST pair built on the
                    // registration's own ServiceUrl, with the same report-parameter rule as above.
                    if (ruleOrFlowModel.OverrideServiceUrl)
                    {
                        string urlReferByBoxedUrl = GetUrlByDataDescriptions(ruleTypeDescription, urlReferByParam, false, apiModel, false);
                        if (ruleOrFlowModel.ElementType == ElementType.Report && ruleOrFlowModel.OptionalParameters != null && ruleOrFlowModel.OptionalParameters.Length > 0)
                        {
                            urlReferByBoxedUrl += (urlReferByBoxedUrl.Contains("?") ? "&" : "?") + string.Join("&", ruleOrFlowModel.OptionalParameters);
                        }
                        ruleOrFlowModel.GetServiceUrl = urlReferByBoxedUrl;
                        ruleOrFlowModel.PostServiceUrl = GetUrlByDataDescriptions(ruleTypeDescription, urlReferByParam, true, apiModel, false);
                    }

                    // Only an element with exactly one non-list input gets a URL carrying that
                    // input's default value as a path segment instead of a query pair.
                    if (ruleTypeDescription != null && ruleTypeDescription.TypeDescription?.Length == 1 && !ruleTypeDescription.TypeDescription[0].NodeInfo.IsList)
                    {
                        ruleOrFlowModel.GetServiceUrlWithParam = GetUrlByDataDescriptions(ruleTypeDescription, urlReferByParam, false, apiModel, true);
                    }
                }
            }
            else
            {
                if (elementRegistration.ElementAttribute != null &&
                    elementRegistration.ElementAttribute.Contains(ElementType.Report))
                {
                    // Format: virtual path, then the primary instance name, then the generated
                    // service name.
                    ruleOrFlowModel.ReportRunServiceURL = string.Format("{0}/{1}/{2}", HttpContext.Request.GetVirtualPath(), primaryInstanceName, elementRegistration.GeneratedServiceName);
                }
            }

            // The generated service name and method are exposed only when generation is on and a
            // name exists. AllowServiceCall below still reflects the flag alone.
            if (elementRegistration.ShouldGenerateService && !String.IsNullOrEmpty(elementRegistration.GeneratedServiceName))
            {
                ruleOrFlowModel.GeneratedServiceName = elementRegistration.GeneratedServiceName;
                ruleOrFlowModel.GeneratedServiceMethodName = elementRegistration.GeneratedServiceMethod;
            }

            ruleOrFlowModel.AllowServiceCall = elementRegistration.ShouldGenerateService;
            ruleOrFlowModel.DisplayType = apiModel.ServiceApiDisplayType;
            ruleOrFlowModel.ServiceDataFormat = apiModel.ServiceDataFormat;
            ruleOrFlowModel.Credential = apiModel.Credential;
            ruleOrFlowModel.UserId = apiModel.UserID;
            ruleOrFlowModel.Password = apiModel.Password;
            ruleOrFlowModel.SessionId = apiModel.SessionValue;
            ruleOrFlowModel.AuthId = apiModel.AuthId;
            ruleOrFlowModel.AllowGet = apiModel.AllowGet;
            ruleOrFlowModel.AllowPost = apiModel.AllowPost;

            // Rendered as a partial view by explicit path, so the route name does not affect view
            // lookup.
            return PartialView("~/Views/ViewIntegration/DescribeRuleOrFlow.cshtml", ruleOrFlowModel);
        }

        /// <summary>
        /// Returns a run URL for a flow. The element is re-read only to get its override flag and
        /// service URL.
        /// </summary>
        [Route("Action/GenerateRunFlowUrl")]
        [Authorize]
        public JsonResult GenerateRunFlowUrl(CopyUrlModel model)
        {
            ElementRegistration element = configurationStorageService.GetByID(userContext, model.EntityId);
            model.OverrideServiceUrl = element.OverrideServiceUrl;
            model.ServiceUrl = element.ServiceUrl;
            if (model.OverrideServiceUrl)
            {
                model.ReferBy = ReferBy.Url;
            }
            else if (model.ServiceReferenceType != ServiceReferenceType.Id)
            {
                model.ReferBy = DetermineReferBy(model.ServiceReferenceType);
            }

            // GetReferByParam does not read AuthenticationParam, so building this before
            // SetAuthenticationParam does not change its result.
            string raw = GetReferByParam(model, model.ServiceUrl);

            SetAuthenticationParam(model);

            // Order: the refer-by fragment, then auth prefixed with "&" when present, then the
            // common parameters from RunPageActionHandler for the display type and editing
            // context.
            string flowUrl = raw + (string.IsNullOrEmpty(model.AuthenticationParam) ? string.Empty : "&" + model.AuthenticationParam) + RunPageActionHandler.GetCommonParams(model.UrlDisplayType, model.EditingContext);

            string elementRegistrationId = model.EntityId;
            DataDescription[] flowInputs = flowExecutionService.GetFlowInputs(userContext, elementRegistrationId);
            string optionalParams = string.Empty;
            if (flowInputs != null)
            {
                // Each flow input becomes a placeholder pair. An input named Age whose type Name
                // is Int32 adds "&Age=Int32Value".
                foreach (DataDescription description in flowInputs)
                {
                    optionalParams += "&" + description.Name + string.Format("={0}Value", description.Type.Name);
                }
                if (!string.IsNullOrEmpty(optionalParams))
                {
                    flowUrl += optionalParams;
                }
            }
            // AutoRestart goes through FinalUrl's optionalParams, so it lands after the display
            // options. A null value adds nothing.
            string autoRestart = model.AutoRestartOnComplete ? "&AutoRestart=true" : null;
            string finalUrl = FinalUrl(model, flowUrl, autoRestart);

            return Json(finalUrl);
        }

        [Route("Action/GeneratePageUrl")]
        [Authorize]
        public JsonResult GeneratePageUrl(CopyUrlModel model)
        {
            // Same shape as the flow URL but with no editing context and no input placeholders.
            string referByParam = GetReferByParam(model, "");
            this.SetAuthenticationParam(model);

            string pageUrl = referByParam + (string.IsNullOrEmpty(model.AuthenticationParam) ? string.Empty : "&" + model.AuthenticationParam) + RunPageActionHandler.GetCommonParams(model.UrlDisplayType, null);

            string finalUrl = FinalUrl(model, pageUrl);

            return Json(finalUrl);
        }

        [Route("Action/GenerateReportUrl")]
        [Authorize]
        public JsonResult GenerateReportUrl(CopyUrlModel model)
        {
            string referByParam = GetReferByParam(model, "");
            this.SetAuthenticationParam(model);
            string reportUrl = referByParam + (string.IsNullOrEmpty(model.AuthenticationParam) ? string.Empty : "&" + model.AuthenticationParam) + RunPageActionHandler.GetCommonParams(model.UrlDisplayType, null);
            // Example query parameters are joined with "&". FinalUrl adds the leading "&" and
            // skips a null value.
            string[] parameters = this.reportService.GetReportExampleQueryParameters(userContext, model.EntityId);
            string optionalParams = parameters != null && parameters.Length > 0 ? string.Join("&", parameters) : null;
            string finalUrl = this.FinalUrl(model, reportUrl, optionalParams);

            return Json(finalUrl);
        }

        [Route("Action/GenerateFolderUrl")]
        [Authorize]
        public JsonResult GenerateFolderUrl(CopyUrlModel model)
        {
            // The folder's full path is looked up only for Path references. An empty element name
            // makes it end in "/", as in "Root/Sub/".
            bool isReferByPath = model.ReferBy == ReferBy.Path ? true : false;
            string fullPath = string.Empty;
            if (isReferByPath)
            {
                fullPath = GetElementFullPath(model.EntityId, string.Empty);
            }
            this.SetAuthenticationParam(model);
            // Folders skip GetReferByParam. RunPageActionHandler builds the relative part from the
            // model and the path.
            string reportUrl = RunPageActionHandler.GetFolderRelativeUrl(model, isReferByPath, fullPath);
            string finalUrl = FinalUrl(model, reportUrl);

            return Json(finalUrl);
        }

        [Route("Action/DataTypeSerialization")]
        [Authorize]
        public Microsoft.AspNetCore.Mvc.ActionResult DataTypeSerialization(string typename)
        {
            // The view receives the theme path and the requested type name through ViewData, not
            // through a model.
            ViewData["themeFilePath"] = deviceUtilities.GetStyleSheetPath();
            ViewData["typeName"] = typename;
            return View();
        }

        /// <summary>
        /// Returns the part of the URL that identifies the element. Url, or any overridden
        /// reference, gives "restapi/" plus the given service URL. With ElementType Flow and
        /// EntityId "a b", Id gives "?FlowId=a+b&amp;" for a CopyUrlModel and "restapi/Flow/a+b"
        /// for other models. Path gives "?FlowPath=" plus the encoded folder path and name, and
        /// Alias gives "?FlowAlias=" plus the encoded alias.
        /// </summary>
        private string GetReferByParam(BaseIntegrationModel model, string serviceUrlForElement)
        {
            switch (model.ReferBy)
            {
                case ReferBy.Url:
                    return "restapi/" + serviceUrlForElement;
                case ReferBy.Id:
                    if (model.OverrideServiceUrl)
                    {
                        return "restapi/" + serviceUrlForElement;
                    }

                    if (model is CopyUrlModel)
                    {
                        return string.Format("?{0}Id={1}&", model.ElementType, HttpUtility.UrlEncode(model.EntityId));
                    }

                    return string.Format("{0}{1}/{2}", "restapi/", model.ElementType, HttpUtility.UrlEncode(model.EntityId));
                case ReferBy.Path:
                    if (model.OverrideServiceUrl)
                    {
                        return "restapi/" + serviceUrlForElement;
                    }

                    string fullPath = GetElementFullPath(model.FolderId, model.ElementName);
                    return string.Format("?{0}Path={1}", model.ElementType, HttpUtility.UrlEncode(fullPath));
                case ReferBy.Alias:
                    return string.Format("?{0}Alias={1}", model.ElementType, HttpUtility.UrlEncode(model.Alias));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the final copyable URL: base URI, display identifier, relative URL, display
        /// options (skipped for Mobile), optional parameters, and then either an embed tag or size
        /// parameters.
        /// </summary>
        private string FinalUrl(CopyUrlModel model, string relativeUrl, string optionalParams = null)
        {
            string baseUri = GetBaseUriWithInstanceName();
            baseUri += GetUrlIdentifier(model.UrlDisplayType);

            string url = string.Format("{0}/{1}", baseUri, relativeUrl);

            if (model.UrlDisplayType != UrlDisplayType.Mobile)
            {
                if (model.ElementType != ElementType.Report && !model.IsFolder)
                {
                    // Location is added for every type except reports and folders.
                    url = string.Format("{0}&Location={1}", url, model.Location);
                }

                if (model.ElementType == ElementType.Flow || model.ElementType == ElementType.Report)
                {
                    // Flows and reports only choose between the Fixed and Box chrome
                    // settings. Other types pass the model's Chrome value through.
                    url = string.Format("{0}&Chrome={1}", url, model.ShowSmallTopBar ? ChromeSetting.Fixed : ChromeSetting.Box);
                }
                else
                {
                    url = string.Format("{0}&Chrome={1}", url, model.Chrome);
                }

                if (model.Background)
                {
                    // A bool formats as "True", so this appends "&Background=True" and then the
                    // colour.
                    url = string.Format("{0}&Background={1}", url, true);
                    url = string.Format("{0}&BackgroundColor={1}", url, model.BackgroundColor);
                }
                if (model.Border)
                {
                    url = string.Format("{0}&Border={1}", url, true);
                    url = string.Format("{0}&BorderWidth={1}&BorderColor={2}", url, model.BorderWidth, model.BorderColor);
                }
                if (model.Shadow)
                {
                    url = string.Format("{0}&Shadow={1}", url, true);
                    url = string.Format("{0}&BoxShadow={1}", url, model.BoxShadow);
                }
                if (model.Spacings)
                {
                    url = string.Format("{0}&Spacings={1}", url, true);
                    url = string.Format("{0}&OuterMargin={1}&InnerMargin={2}", url, model.OuterMargin, model.InnerMargin);
                }
            }

            if (!string.IsNullOrWhiteSpace(optionalParams))
            {
                // "a=1&b=2" becomes "&a=1&b=2". A value that is only whitespace is ignored.
                if (!optionalParams.StartsWith("&"))
                {
                    optionalParams = "&" + optionalParams;
                }

                url += optionalParams;
            }

            // Website embedding wraps the whole URL in an embed tag and puts the size in CSS.
            // Every other embed type adds SizeX and SizeY to the query instead.
            if (model.EmbedType == "Website")
            {
                string style = string.Empty;
                if (model.UrlDisplayType != UrlDisplayType.Mobile && !model.IsFolder)
                {
                    // With Height 300, Width 400 and Center, the style is "height:300px;
                    // width:400px; position:absolute; top:0px; bottom:0px; right:0px; left:0px;
                    // margin:auto;". TopLeft gets only the size.
                    if (model.SelectedSizeType == "Specify" && model.Location != DisplayLocation.Inline)
                    {
                        style = "height:" + model.Height + "px; width:" + model.Width + "px;";
                        if ((model.Location != DisplayLocation.Inline) &&
                            (model.Location != DisplayLocation.TopLeft))
                        {
                            style = style + GetStyleForLocation(model.Location);
                        }
                    }
                    else if (model.SelectedSizeType == "Maximum" || (model.SelectedSizeType == "Specify" && model.Location == DisplayLocation.Inline))
                    {
                        style = "height:100%; width:100%;";
                    }
                }

                // Folders and reports are always full size, overriding any choice made above.
                if (model.IsFolder || model.ElementType == ElementType.Report)
                {
                    style = "height:100%; width:100%;";
                }

                url = string.Format("<embed src=\"{0}\" style=\"{1}\"></embed>", url, style);
            }
            else
            {
                if (model.UrlDisplayType != UrlDisplayType.Mobile && model.Location != DisplayLocation.Inline)
                {
                    if (model.SelectedSizeType == "Specify")
                    {
                        url = string.Format("{0}&SizeX={1}&SizeY={2}", url, model.Width, model.Height);
                    }
                    else if (model.SelectedSizeType == "Maximum")
                    {
                        // "%25" is an encoded percent sign, so the receiver reads 100%.
                        url += "&SizeX=100%25&SizeY=100%25";
                    }
                }
            }

            return url;
        }

        /// <summary>
        /// The suffix goes right after the instance name, as in ".../instance/H". Display types not
        /// listed add nothing.
        /// </summary>
        private string GetUrlIdentifier(UrlDisplayType displayType)
        {
            switch (displayType)
            {
                case UrlDisplayType.HTML:
                    return "/H";
                case UrlDisplayType.Mobile:
                    return "/M";
                case UrlDisplayType.Tablet:
                    return "/T";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Every location starts as absolute. TopLeft, Inline and any unlisted location get no
        /// offsets, so they sit at the container's top-left.
        /// </summary>
        private string GetStyleForLocation(DisplayLocation location)
        {
            string style = " position:absolute;";

            switch (location)
            {
                case DisplayLocation.TopRight:
                    style = style + " top:0px; right:0px;";
                    break;
                case DisplayLocation.TopCenter:
                    style = style + " top:0px; bottom:0px; right:0px; left:0px; margin:0 auto;";
                    break;
                case DisplayLocation.Center:
                    style = style + " top:0px; bottom:0px; right:0px; left:0px; margin:auto;";
                    break;
                case DisplayLocation.BottomLeft:
                    style = style + " bottom:0px;";
                    break;
                case DisplayLocation.BottomRight:
                    style = style + " bottom:0px; right:0px;";
                    break;
            }
            return style;
        }

        /// <summary>
        /// Maps each input name to a display string: a nullable list of Int32 gives "Int32[] (Can
        /// be Null)". Two inputs with the same name make Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, string> GetParameters(ElementRegistration element, bool showFullTypeName = false)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (DataDescription description in element.InputData)
            {
                string typeName = description.Type.Name;
                // The FullName is used only when showFullTypeName is set and the type is a
                // QuameVex.
                if (showFullTypeName && description.Type is TorveNor.Design.Flow.Mapping.QuameVex)
                {
                    typeName = (description.Type as TorveNor.Design.Flow.Mapping.QuameVex).FullName;
                }
                string value = typeName;
                if (description.IsList)
                {
                    value = typeName + "[]";
                }
                if (description.CanBeNull)
                {
                    value = value + " (Can be Null)";
                }
                parameters.Add(description.Name, value);
            }

            return parameters;
        }

        /// <summary>
        /// Finds a flow or report by folder and name for requests that carry no EntityId.
        /// </summary>
        private ElementRegistration GetElementRegistrationByFolderIdAndElementName(string folderId, string elementName)
        {
            if (string.IsNullOrWhiteSpace(folderId) || string.IsNullOrWhiteSpace(elementName))
            {
                throw new Exception("elementRegistrationId, or folderId and elementName is Required");
            }

            var results = configurationStorageService.FindConfigurationsInFolderByName(userContext, folderId, elementName);
            // Only flows and reports match. The first match is returned, or null if
            // there is none.
            var resultByIntegrationTypes = from s in results
                                           where s.ElementAttribute.Any(p => p == ElementType.Flow || p == ElementType.Report)
                                           select s;
            return resultByIntegrationTypes.FirstOrDefault();
        }

        /// <summary>
        /// Builds a REST GET or POST URL. postFixUrl holds default-value pairs for simple inputs,
        /// only for GET, for non-report elements, and only when no input is complex or a list.
        /// addParam holds the webhook action and, for GET, the auth fragment and outputtype. The
        /// branches below only place "?" and "&amp;" according to which parts exist.
        /// </summary>
        private string GetUrlByDataDescriptions(ElementInputTypeDescription elementInputTypeDescription, 
            string elementParam, bool isPost, ViewIntegrationDetailsModel apiModel, bool includeParamInUrl)
        {
            string postFixUrl = string.Empty;

            if (elementInputTypeDescription is object)
            {
                bool denyPostFixUrl = false;
                if (elementInputTypeDescription.TypeDescription != null)
                {
                    // data is not simple type
                    TypeDescription[] typeDescriptions = elementInputTypeDescription.TypeDescription ?? new TypeDescription[0];
                    // A POST always blocks the default-value pairs. With no type descriptions the
                    // loop below has nothing to add, so POST URLs never carry postFixUrl.
                    if (typeDescriptions.Any(s => s.IsComplexType) || elementInputTypeDescription.TypeDescription[0].NodeInfo.IsList || isPost)
                    {
                        denyPostFixUrl = true;
                    }
                }

                if (!denyPostFixUrl && apiModel.ElementType != ElementType.Report)
                {
                    TypeDescription[] typeDescriptions = elementInputTypeDescription.TypeDescription ?? new TypeDescription[0];
                    foreach (TypeDescription description in typeDescriptions)
                    {
                        if (!description.IsComplexType && !description.NodeInfo.IsList)
                        {
                            // Spaces are removed from the input name, so "Order Id" becomes
                            // "&OrderId=" followed by the value from Helpers.GetDefault.
                            postFixUrl += String.Format("&{0}={1}", description.NodeInfo.Name.Replace(" ", ""), Helpers.Helpers.GetDefault(description.NodeInfo.Type, description.DefaultValue));
                        }
                    }
                }
            }

            // For GET, addParam always ends with outputtype, so it is never empty. For POST it is
            // empty unless the element is a webhook.
            string addParam = apiModel.IntegrationType == IntegrationType.WebHook ? "&Action=webhook" : "";
            if (!isPost)
            {
                if (!string.IsNullOrEmpty(apiModel.AuthenticationParam))
                {
                    addParam += "&" + apiModel.AuthenticationParam;
                }
                // outputtype is added whenever a data format is chosen; this platform's element
                // always has one (JSON by default).
                addParam += String.Format("&outputtype={0}", apiModel.ServiceDataFormat);
            }

            string url = "";
            if (includeParamInUrl)
            {
                // The first input's default value becomes a path segment. This overload is the
                // local GetDefault, which HTML-encodes the value.
                url = GetDefault(elementInputTypeDescription.TypeDescription[0].NodeInfo.Type, elementInputTypeDescription.TypeDescription[0].DefaultValue) ?? ""; 
            }

            if (String.IsNullOrEmpty(addParam) && String.IsNullOrEmpty(postFixUrl))
            {
                return GetBaseUriWithInstanceName() + "/" + elementParam;
            }
            else if (String.IsNullOrEmpty(addParam) && !String.IsNullOrEmpty(postFixUrl))
            {
                // The leading "&" is dropped because postFixUrl starts the query string here.
                postFixUrl = postFixUrl.Substring(1);
                if (!includeParamInUrl)
                {
                    return GetBaseUriWithInstanceName() + "/" + elementParam + "?" + postFixUrl;
                }
                return GetBaseUriWithInstanceName() + "/" + elementParam + "/" + url;
            }
            else if (!String.IsNullOrEmpty(addParam) && String.IsNullOrEmpty(postFixUrl))
            {
                // The leading "&" is dropped only when elementParam has not opened a query yet.
                // "?FlowPath=p" keeps it and gives ".../?FlowPath=p&outputtype=XML".
                if (!elementParam.Contains("?"))
                {
                    addParam = addParam.Substring(1);
                }
                if (!elementParam.Contains("?"))
                {
                    return GetBaseUriWithInstanceName() + "/" + elementParam + "?" + addParam;
                }
                return GetBaseUriWithInstanceName() + "/" + elementParam + addParam;
            }
            else
            {
                // With elementParam "restapi/Flow/abc", auth "sessionid=xyz" and XML, this yields
                // ".../restapi/Flow/abc?sessionid=xyz&outputtype=XML&Count=…", with the
                // default-value pairs last.
                if (!elementParam.Contains("?"))
                {
                    addParam = addParam.Substring(1);
                }
                if (includeParamInUrl)
                {
                    if (!elementParam.Contains("?"))
                    {
                        return GetBaseUriWithInstanceName() + "/" + elementParam + "/" + url + "?" + addParam;
                    }
                    // When elementParam already holds a query, its last character is dropped
                    // before the value is appended.
                    return GetBaseUriWithInstanceName() + "/" + elementParam.Substring(0, elementParam.Length - 1) + url + "?" + addParam;
                }
                if (!elementParam.Contains("?"))
                {
                    return GetBaseUriWithInstanceName() + "/" + elementParam + "?" + addParam + postFixUrl;
                }
                return GetBaseUriWithInstanceName() + "/" + elementParam + addParam + postFixUrl;
            }
        }

        /// <summary>
        /// A supplied data pair's OutputValue wins. Otherwise char gives '0', a non-nullable value
        /// type gives its default instance (0 for int, False for bool), and everything else gives
        /// the string "null".
        /// </summary>
        private static object GetDefault(Type type, DataPair dataPair = null)
        {
            if (dataPair != null)
            {
                return dataPair.OutputValue;
            }

            if (type == typeof(char))
            {
                return '0';
            }

            return type != null && !type.IsNullable() && type.IsValueType ? Activator.CreateInstance(type) : "null";
        }

        /// <summary>
        /// Only QuameVex types are resolved, by full name through TypeUtilities. Any other type
        /// gives "null". The result is HTML-encoded, so a default containing "&lt;" comes back as
        /// "&amp;lt;".
        /// </summary>
        private static string GetDefault(DecisionsType type, DataPair dataPair = null)
        {
            QuameVex nativeType = type as QuameVex;

            return nativeType != null ? HttpUtility.HtmlEncode(GetDefault(TypeUtilities.FindTypeByFullName(nativeType.FullName, true), dataPair)) : "null";
        }

        /// <summary>
        /// Sets AuthenticationParam without a leading "&amp;", so callers add one. UserID "a b"
        /// with password "p&amp;q" gives "userid=a+b&amp;password=p%26q". The NamedSession case
        /// rewrites SessionValue, so each further call on the same model adds another "NS-".
        /// </summary>
        private void SetAuthenticationParam(BaseIntegrationModel model)
        {
            switch (model.Credential)
            {
                case Credential.UserId:
                    model.AuthenticationParam = string.Format("userid={0}&password={1}", HttpUtility.UrlEncode(model.UserID), HttpUtility.UrlEncode(model.Password));
                    break;
                case Credential.NamedSession:
                    model.SessionValue = NAMED_SESSION_VALUE_PREFIX + model.SessionValue;
                    model.AuthenticationParam = string.Format("sessionid={0}", HttpUtility.UrlEncode(model.SessionValue));
                    break;
                case Credential.SessionId:
                    model.AuthenticationParam = string.Format("sessionid={0}", HttpUtility.UrlEncode(model.SessionValue));
                    break;
                case Credential.Guest:
                    model.AuthenticationParam = "Guest=true";
                    break;
                default:
                    model.AuthenticationParam = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Uri.EscapeUriString keeps "/" but escapes spaces, so "Folder A/Flow" becomes
        /// "/PostDataToFlow/Folder%20A/Flow". When the folder is not found, only the element name
        /// is used.
        /// </summary>
        private string GetPostToFlowUrl(string folderId, string elementName)
        {
            string baseUrl = GetBaseUriWithInstanceName();
            string fullPath = GetElementFullPath(folderId, elementName);
            return baseUrl + "/PostDataToFlow/" + (!string.IsNullOrEmpty(fullPath) ? Uri.EscapeUriString(fullPath) : string.Empty);
        }
        /// <summary>
        /// Being public and routed, this is also reachable over HTTP and returns the plain string.
        /// The instance segment is added only when an instance name exists.
        /// </summary>
        [Route("Action/GetBaseUriWithInstanceName")]
        public string GetBaseUriWithInstanceName()
        {
            string virtualPath = this.HttpContext.Request.GetVirtualPath();
            string instanceName = Helpers.Helpers.GetInstanceNameAsPrimary();
            if (!string.IsNullOrEmpty(instanceName))
            {
                virtualPath = virtualPath + "/" + instanceName;
            }

            return virtualPath;
        }

        /// <summary>
        /// Gives "FolderPath/Name". When the folder is missing, only the name is returned, which is
        /// the same as the name alone.
        /// </summary>
        private string GetElementFullPath(string folderId, string elementName)
        {
            var folder = this.folderService.GetByID(userContext, folderId);
            if (folder != null)
            {
                return string.Format("{0}/{1}", folder.FullPath, elementName);
            }

            return elementName;
        }

        [Route("Action/DownloadJmeterScript")]
        [Authorize]
        public FileContentResult DownloadJmeterScript(string componentRegistrationId, string postUrl, string postData)
        {
            // Wraps the returned contents as application/xml. No download file name is set on the
            // result.
            return new FileContentResult(FileReferenceService.Instance.DownloadJmeterScript(userContext, componentRegistrationId, postUrl, postData).Contents, "application/xml");
        }

        [Route("Action/DownloadPostmanCollection")]
        [Authorize]
        public FileContentResult DownloadPostmanCollection(string componentRegistrationId, string postUrl, string postData)
        {
            // Uses the same content type and the same argument shape as the JMeter download.
            return new FileContentResult(FileReferenceService.Instance.DownloadPostmanCollection(userContext, componentRegistrationId, postUrl, postData).Contents, "application/xml");
        }
    }
}
