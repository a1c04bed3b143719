/*
 * Serves controller actions for a designer's integration and property-grid screens.
 * GetDefaultAction filters an entity's client-app actions by JSON lists of categories or names and
 * returns the default grid action as JSON. OpenGridPopupEditor and OpenEntityBuilder render
 * property-grid partial views. ViewIntegrationDetails builds a page model from an element
 * registration or a cached folder, and DescribeRuleOrFlow turns a posted form into REST or service
 * call descriptions with sample inputs and URLs. GenerateRunFlowUrl and GeneratePageUrl join
 * GetReferByParam, the model's AuthenticationParam and RunPageActionHandler common parameters into
 * a URL that FinalUrl completes.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.ProviderFramework;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.LogicService;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Cryptography;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace ZalvoVia.Mvc.Host.Controllers {

  public partial class ActionController : DecisionsController {

    /// <summary>
    /// Both filters take JSON arrays of strings; when a filter flag is true but its list is null,
    /// "[]" or empty, the Where keeps no headers, so no default action can be found.
    /// </summary>
    public ActionResult GetDefaultAction(string entityId, string entityTypeName, bool filterByCategories = false, bool filterByName = false, string actionCategoriesToFilter = null, string actionNamesToFilter = null) {
      AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
      FolderServiceClient serviceClient = ServiceHolder.FolderService;
      // Both identifiers arrive URL-encoded and are decoded before the folder service lookup.
      entityId = HttpUtility.UrlDecode(entityId);
      entityTypeName = HttpUtility.UrlDecode(entityTypeName);
      var entDescriptionActions = serviceClient.GetDescriptionAndActionsForAnyEntity(userContext, new[] { EntityActionType.ClientApp }, entityTypeName, entityId);

      var js = new JavaScriptSerializer();

      // if we're getting a filter, see if we need to filter
      if (filterByCategories) {
        string[] categoriesToFilter = null;
        if (actionCategoriesToFilter != null)
          categoriesToFilter = js.Deserialize<string[]>(actionCategoriesToFilter);
        List<string> categories = new List<string>();
        if (categoriesToFilter != null && categoriesToFilter.Length > 0) categories.AddRange(categoriesToFilter);
        // List.Contains uses ordinary string equality, so matching is exact and case-sensitive;
        // for example "[\"Edit\"]" keeps only headers whose Category is "Edit".
        entDescriptionActions.ActionHeaders = (entDescriptionActions.ActionHeaders ?? new ActionHeader[] { }).Where(action => categories.Contains(action.Category)).ToArray();
      }
      // Runs on the category filter's output, so with both flags set a header must match on
      // category and on name.
      if (filterByName) {
        string[] namesToFilter = null;
        if (actionNamesToFilter != null)
          namesToFilter = js.Deserialize<string[]>(actionNamesToFilter);
        List<string> names = new List<string>();
        if (namesToFilter != null && namesToFilter.Length > 0) names.AddRange(namesToFilter);
        entDescriptionActions.ActionHeaders = (entDescriptionActions.ActionHeaders ?? new ActionHeader[] { }).Where(action => names.Contains(action.Name)).ToArray();
      }

      // A null ActionHeaders is treated as an empty array here, as the filters also do.
      var defaultAction = (entDescriptionActions.ActionHeaders ?? new ActionHeader[] { }).FirstOrDefault(t => t.IsDefaultGridAction);
      // MVC turns a null ActionResult into an empty response, so the client gets no JSON body when
      // no header is marked IsDefaultGridAction.
      if (defaultAction == null) {
        return null;
      }

      return Json(defaultAction);
    }

    /// <summary>
    /// The decoded path is split on commas, so "a,b" becomes the segments "a" and "b".
    /// </summary>
    public ActionResult OpenGridPopupEditor(string editorId, string pathString, string callbackOfAdvancedDialog) {
      pathString = HttpUtility.UrlDecode(pathString);
      string[] pathStringArr = pathString.Split(new char[] { ',' });
      string editingContextID;
      ContextProviderNode contextProviderNode;
      // An editorId starting with "DynamicContextID_" builds its context through the controller's
      // CreateContextForProperty; any other id goes through the context-provider service.
      if (editorId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0) {
        IContextProvider contextProvider = CreateContextForProperty(editorId, pathStringArr);
        ContextProviderNode providerNode = Models.Helpers.GetContextProviderNode(contextProvider);
        contextProviderNode = providerNode;
        editingContextID = contextProvider.ContextID;
      } else {
        var contextID = ServiceHolder.ContextProviderService.CreateContextForProperty(ContextHolder.GetCurrentUserContext(), editorId, pathStringArr);
        // The snapshot is taken with the id returned by RegisterEditor, not with the created
        // context id, so registration must come first.
        editingContextID = ServiceHolder.ContextProviderService.RegisterEditor(ContextHolder.GetCurrentUserContext(), contextID);
        // then get the first context node
        contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(), editingContextID);
      }
      var model = new ContextProviderNodeModel();
      model.EditingContextID = editingContextID;
      model.ContextProviderNode = contextProviderNode;
      // The callback name reaches the view through ViewData so the advanced dialog can call back
      // into the page.
      ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;
      ViewBag.IsMobileRequest = isMobileRequest;
      return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
    }

    public ActionResult OpenEntityBuilder(string editorId, string pathString, string typeName) {
      // Empty strings are rejected as well as null, all with ArgumentNullException.
      if (String.IsNullOrEmpty(editorId)) throw new ArgumentNullException(nameof(editorId));
      if (String.IsNullOrEmpty(pathString)) throw new ArgumentNullException(nameof(pathString));
      if (String.IsNullOrEmpty(typeName)) throw new ArgumentNullException(nameof(typeName));
      ViewBag.IsMobileRequest = isMobileRequest;
      // Only pathString is URL-decoded; editorId and typeName are passed on as received.
      EntityBuilderModel model = new EntityBuilderModel(editorId, HttpUtility.UrlDecode(pathString), typeName);
      return PartialView("~/Views/Action/PropertyGrid/EntityBuilder.cshtml", model);
    }

    /// <summary>
    /// A registration id takes precedence over folderId; when both are empty the model carries only
    /// the theme path and named sessions.
    /// </summary>
    [Authorize]
    public ActionResult ViewIntegrationDetails(string componentRegistrationId, string folderId) {
      AbstractUserContext context = ContextHolder.GetCurrentUserContext();
      ViewIntegrationDetailsModel model = new ViewIntegrationDetailsModel();
      if (!string.IsNullOrEmpty(componentRegistrationId)) {
        ElementRegistration reg = ServiceHolder.ConfigurationStorageService.GetByID(context, componentRegistrationId);
        if (reg == null) throw new Exception("Elementregistration not found.");
        model.ShouldGenerateService = reg.ShouldGenerateService;
        model.AreRestApiCallsAllowed = reg.AllowRESTAPICalls;
        model.EntityId = componentRegistrationId;
        model.FolderId = reg.EntityFolderID;
        model.ElementName = reg.EntityName;
        // The first kind found wins, in the order Flow, Report, Rule, ActiveFlow, BusinessProcess;
        // an EmbeddedFlow is shown as BusinessProcess, and with no match ElementType keeps its
        // default.
        if (reg.ElementAttribute != null && reg.ElementAttribute.Any()) {
          if (reg.ElementAttribute.Contains(ElementType.Flow))
            model.ElementType = ElementType.Flow;
          else if (reg.ElementAttribute.Contains(ElementType.Report))
            model.ElementType = ElementType.Report;
          else if (reg.ElementAttribute.Contains(ElementType.Rule))
            model.ElementType = ElementType.Rule;
          else if (reg.ElementAttribute.Contains(ElementType.ActiveFlow))
            model.ElementType = ElementType.ActiveFlow;
          else if (reg.ElementAttribute.Contains(ElementType.BusinessProcess))
            model.ElementType = ElementType.BusinessProcess;
          else if (reg.ElementAttribute.Contains(ElementType.EmbeddedFlow))
            model.ElementType = ElementType.BusinessProcess;
        }
        // Only flows get an alias and external form step infos; with several aliases the first is
        // shown.
        if (model.ElementType == ElementType.Flow) {
          var aliases = ServiceHolder.AliasService.GetEntityAliases(context, componentRegistrationId);
          if (aliases != null && aliases.Any()) model.Alias = aliases.FirstOrDefault();
          var stepInfos = ServiceHolder.FlowEditService.GetAllExternalFormStepInfoForFlow(context, componentRegistrationId);
          model.StepInfos = stepInfos;
        } else if (model.ElementType == ElementType.Report) {
          model.IsReport = true;
        }

        // The behavior is recognised by comparing its full type name as a string.
        if (reg.BehaviorType == "TorveNor.Design.Flow.PostToFlowBehavior") {
          model.IsPostToFlowBehavior = true;
          model.PostToFlowUrl = GetPostToFlowUrl(reg.EntityFolderID, reg.EntityName);
        }
      } else if (!string.IsNullOrEmpty(folderId)) {
        // Folder data comes from the session-specific cache, so a folder not cached for this
        // session throws.
        var folderData = SessionSpecificCache.GetFolderViewData(folderId);
        if (folderData == null)
          throw new Exception("Folder data could not be found");
        model.IsFolder = true;
        model.EntityId = folderId;
        model.ElementName = folderData.FolderName;
        if (folderData.Pages != null && folderData.Pages.Length > 0) {
          // Only SilverlightPortalPage entries are kept; with no pages PagesForFolder stays unset.
          model.PagesForFolder = folderData.Pages.Where(p => p is SilverlightPortalPage).Cast<SilverlightPortalPage>().ToArray();
        }
      }
      model.ThemeFilePath = GenerateThemeData();
      var sessions = ServiceHolder.NamedSessionService.GetAllNamedSession(new LocalMachineUserContext());
      // Sessions are read under a LocalMachineUserContext, and a null result becomes an empty
      // array so the view can enumerate it.
      model.NamedSessions = sessions ?? new NamedSession[0];
      return View(model);
    }

    [Authorize]
    public ActionResult DescribeRuleOrFlow(ViewIntegrationDetailsModel apiModel) {
      if (apiModel == null) throw new ArgumentNullException("apiModel");
      var context = ContextHolder.GetCurrentUserContext();
      SetAuthenticationParam(context, apiModel);
      var instanceName = GetInstanceName();
      ConfigurationStorageServiceClient client = ServiceHolder.ConfigurationStorageService;
      // A blank EntityId falls back to a lookup by folder id and element name.
      ElementRegistration reg = string.IsNullOrWhiteSpace(apiModel.EntityId) ? GetElementRegistrationByFolderIdAndElementName(apiModel.FolderId, apiModel.ElementName) : client.GetByID(context, apiModel.EntityId);
      if (reg == null) throw new Exception("Elementregistration not found.");

      DescribeRuleORFlowModel model = new DescribeRuleORFlowModel() {
        ElementName = reg.Name
      };

      // Same precedence as in ViewIntegrationDetails, but Rule is not checked here.
      if (reg.ElementAttribute != null && reg.ElementAttribute.Any()) {
        if (reg.ElementAttribute.Contains(ElementType.Flow))
          model.ElementType = ElementType.Flow;
        else if (reg.ElementAttribute.Contains(ElementType.Report))
          model.ElementType = ElementType.Report;
        else if (reg.ElementAttribute.Contains(ElementType.ActiveFlow))
          model.ElementType = ElementType.ActiveFlow;
        else if (reg.ElementAttribute.Contains(ElementType.BusinessProcess))
          model.ElementType = ElementType.BusinessProcess;
        else if (reg.ElementAttribute.Contains(ElementType.EmbeddedFlow))
          model.ElementType = ElementType.BusinessProcess;
      }

      if (apiModel.ServiceApiDisplayType == DisplayType.REST) {
        // Details are filled only when validation returns a null or empty message; otherwise the
        // view gets just the error and the common fields set below.
        model.ErrorMessage = client.ValidateElementRegistrationInputs(context, reg.ComponentRegistrationId);
        if (String.IsNullOrEmpty(model.ErrorMessage)) {
          model.AllowRestAPICall = reg.AllowRESTAPICalls;
          model.ParametersAndTypes = GetParameters(reg);
          if (model.ElementType == ElementType.Report) {
            model.OptionalParameters = ServiceHolder.ReportService.GetReportExampleQueryParameters(context, reg.ComponentRegistrationId);
          }

          var reference = GetReferByParam(apiModel);

          var des = client.GetElementInputTypeDescription(context, reg.ComponentRegistrationId);

          RestContentType outputType = RestContentType.Json;
          // Any option other than XML, RawXml, RawJson or Raw keeps the JSON default.
          if (apiModel.SelectedRestData == RestDataOption.XML)
            outputType = RestContentType.Xml;
          else if (apiModel.SelectedRestData == RestDataOption.RawXml)
            outputType = RestContentType.RawXml;
          else if (apiModel.SelectedRestData == RestDataOption.RawJson)
            outputType = RestContentType.RawJson;
          else if (apiModel.SelectedRestData == RestDataOption.Raw)
            outputType = RestContentType.Raw;
          var txIntA = new ElementRegistrationIntegrationModel {
            ElementRegistrationID = reg.ComponentRegistrationId,
            AuthParamInUrl = false,
            CredentialType = apiModel.Credential == Credential.UserId ? CredentialType.UserId : (CredentialType)Enum.Parse(typeof(CredentialType), apiModel.Credential.ToString()),
            NamedSessionId = apiModel.SessionValue,
            OutputType = outputType,
            Password = apiModel.Password,
            UserID = apiModel.UserID,
            SessionId = apiModel.SessionValue
          };

          // For Raw the same model is fetched twice, first as Xml and then as Json, by changing
          // OutputType in between; IntegrationSchemaStructures is not set in this branch.
          if (txIntA.OutputType == RestContentType.Raw) {
            txIntA.OutputType = RestContentType.Xml;
            var element = client.GetElementRegistrationIntegrationData(context, txIntA);
            model.XmlInputString = element.XmlOrJsonSerializedString;
            txIntA.OutputType = RestContentType.Json;
            var element2 = client.GetElementRegistrationIntegrationData(context, txIntA);
            model.JsonInputString = element2.XmlOrJsonSerializedString;
          }
          else {
            var element = client.GetElementRegistrationIntegrationData(context, txIntA);
            model.InputString = element.XmlOrJsonSerializedString;
            model.IntegrationSchemaStructures = element.SchemaStructure;
          }

          // The local outputType still holds Raw here, even though txIntA was switched to Xml and
          // Json.
          model.OutputTypeDescriptions = client.GetElementOutputTypeDescriptionString(context, reg.ComponentRegistrationId, outputType); ;
          // A null description is replaced by an empty one so URL building still runs; IsComplex
          // is true when any input type is complex.
          des = des ?? new ElementInputTypeDescription();
          if (des.TypeDescription != null)
            model.IsComplex = des.TypeDescription.Any(s => s.IsComplexType);
          var url = GetUrlByDataDescriptions(des, reference, false, apiModel);
          if (model.ElementType == ElementType.Report) {
            if (model.OptionalParameters != null && model.OptionalParameters.Length > 0) {
              // Report example parameters are appended as query pairs, so ["a=1","b=2"] adds
              // "&a=1&b=2".
              url += "&" + string.Join("&", model.OptionalParameters);
            }
          }
          // The same GET URL lands in AuthUrl for AuthId credentials and in GetUrl otherwise;
          // PostUrl is built separately with the post flag set.
          if (apiModel.Credential != Credential.AuthId) {
            model.GetUrl = url;
          }
          else {
            model.AuthUrl = url;
          }
          model.PostUrl = GetUrlByDataDescriptions(des, reference, true, apiModel);
        }
      }
      else {
        if (reg.ElementAttribute != null && reg.ElementAttribute.Contains(ElementType.Report)) {
          // Outside REST mode a report gets a run URL of base URI, instance name and generated
          // service name joined by slashes.
          model.ReportRunServiceURL = $"{GetBaseUri()}/{instanceName}/{reg.GeneratedServiceName}";
        }
      }
      // The service name and method are copied only when generation is on and a name exists, while
      // AllowServiceCall mirrors the flag on its own.
      if (reg.ShouldGenerateService && !string.IsNullOrEmpty(reg.GeneratedServiceName)) {
        model.GeneratedServiceName = reg.GeneratedServiceName;
        model.GeneratedServiceMethodName = reg.GeneratedServiceMethod;
      }
      model.AllowServiceCall = reg.ShouldGenerateService;
      model.DisplayType = apiModel.ServiceApiDisplayType;
      model.SelectedRestData = apiModel.SelectedRestData;
      model.Credential = apiModel.Credential;

      // The request's credential fields are copied onto the view model unchanged.
      model.UserId = apiModel.UserID;
      model.Password = apiModel.Password;
      model.SessionId = apiModel.SessionValue;
      model.AuthId = apiModel.AuthId;
      return PartialView("~/Views/Action/DescribeRuleOrFlow.cshtml", model);
    }

    [Authorize]
    public ActionResult DataTypeSerialization(string typename) {

      // The view receives the theme path and the requested type name through ViewData and has no
      // model.
      ViewData["themeFilePath"] = GenerateThemeData();
      ViewData["typeName"] = typename;
      return View();
    }

    [Authorize]
    public JsonResult GenerateRunFlowUrl(CopyUrlModel model) {
      string reference = GetReferByParam(model);
      SetAuthenticationParam(ContextHolder.GetCurrentUserContext(), model);
      // AuthenticationParam is read after SetAuthenticationParam has run on the model, and when it
      // is non-empty it is prefixed with '&'.
      string url = reference + (string.IsNullOrEmpty(model.AuthenticationParam) ? string.Empty : '&' + model.AuthenticationParam) + RunPageActionHandler.GetCommonParams(model.UrlDisplayType, model.EditingContext);
      var entityId = model.EntityId;
      var userContext = ContextHolder.GetCurrentUserContext();
      var flowInputs = ServiceHolder.FlowExecutionService.GetFlowInputs(userContext, entityId);
      string parameters = string.Empty;
      if (flowInputs != null) {
        foreach (var dataDescription in flowInputs) {
          // Each flow input adds a placeholder pair, so an input Amount of type Decimal adds
          // "&Amount=DecimalValue".
          parameters += "&" + dataDescription.Name + $"={dataDescription.Type.Name}Value";
        }

        if (!string.IsNullOrEmpty(parameters)) {
          url += parameters;
        }
      }
      // The AutoRestart suffix is handed to FinalUrl only when AutoRestartOnComplete is set;
      // otherwise null is passed.
      string result = FinalUrl(model, url, model.AutoRestartOnComplete ? "&AutoRestart=true" : null);
      // AllowGet lets the URL be fetched with an HTTP GET.
      return Json(result, JsonRequestBehavior.AllowGet);
    }

    [Authorize]
    public JsonResult GeneratePageUrl(CopyUrlModel model) {
      string reference = GetReferByParam(model);
      SetAuthenticationParam(ContextHolder.GetCurrentUserContext(), model);
      // Built like GenerateRunFlowUrl, but without the editing context or flow input placeholders.
      string url = reference + (string.IsNullOrEmpty(model.AuthenticationParam) ? string.Empty : '&' + model.AuthenticationParam) + RunPageActionHandler.GetCommonParams(model.UrlDisplayType);
      string result = FinalUrl(model, url);
      return Json(result, JsonRequestBehavior.AllowGet);
    }
  }
}
