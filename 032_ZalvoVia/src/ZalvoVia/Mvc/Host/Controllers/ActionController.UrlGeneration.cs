/*
 * Builds shareable URLs and embed snippets for reports, folders and other elements, and renders
 * sample API parameters as HTML-wrapped pseudo-JSON for integration help pages. GenerateReportUrl
 * and GenerateFolderUrl first have SetAuthenticationParam write credential query text onto the
 * model, then build a relative query and pass it to FinalUrl. FinalUrl prefixes the base URI,
 * instance name and display-type segment, then appends display options or wraps the URL in an
 * embed tag. The JSON helpers walk TypeDescription trees, emit entries with default values and
 * type hints, and strip the trailing comma afterwards. The last actions create and register
 * dynamic-object context providers for the property grid editor.
 */
using System.Linq;
using System.Web.Mvc;
using System.Collections.Generic;
using System;
using ZalvoVia.Mvc.Host.Models;
using System.Text;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Utilities;
using System.Web.Hosting;
using Welnotec.Core;
using ZalvoVia.Security.ServerConfiguration;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using Welnotec.Data.PropertyGrid;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor;
using TorveNor.Design.Configuration;
using TorveNor.Utilities.Logging;


namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : TorsanixController
    {
        [Authorize]
        public JsonResult GenerateReportUrl(CopyUrlModel model)
        {
            // The refer-by segment supplies the leading "?" so later pieces can be joined with
            // "&". For a ReferBy value outside Id, Path and Alias it is empty.
            var referBy = GetReferByParam(model);

            // This must run before the concatenation below because it writes
            // model.AuthenticationParam, which is read there.
            SetAuthenticationParam(Security.ContextHolder.GetCurrentUserContext(), model);

            // Example: ReferBy.Id, element type Report, EntityId "42" and Credential.Guest give
            // "?ReportId=42&Guest=true", followed by the common params. When AuthenticationParam
            // is empty, no stray "&" is added.
            string finalAuthenticationParam = referBy + (
                    string.IsNullOrEmpty(model.AuthenticationParam)
                            ? string.Empty
                            : "&" + model.AuthenticationParam) +
                    RunPageActionHandler.GetCommonParams(model.UrlDisplayType, null);

            // The report's example parameters are joined with "&". A null or empty array is passed
            // as null, so FinalUrl appends nothing for them.
            var exampleQuery = ServiceHolder.ReportService.GetReportExampleQueryParameters(Security.ContextHolder.GetCurrentUserContext(), model.EntityId);

            string finalUrl = FinalUrl(model, finalAuthenticationParam, exampleQuery == null || exampleQuery.Length == 0 ? null : string.Join("&", exampleQuery));

            return Json(finalUrl, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public JsonResult GenerateFolderUrl(CopyUrlModel model)
        {
            // Only in Path mode is the folder looked up. With an empty element name the result is
            // the folder's full path plus "/", or "" if the folder is not found.
            var referByPath = model.ReferBy == ReferBy.Path;
            var fullPath = String.Empty;
            if (referByPath)
            {
                fullPath = GetElementFullPath(model.EntityId, String.Empty);
            }

            // The model is filled here before GetFolderRelativeUrl receives it.
            SetAuthenticationParam(Security.ContextHolder.GetCurrentUserContext(), model);

            string finalAuthenticationParam = RunPageActionHandler.GetFolderRelativeUrl(model, referByPath, fullPath);

            // Folder URLs get no optional parameters.
            string finalUrl = FinalUrl(model, finalAuthenticationParam);

            return Json(finalUrl, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Works by side effect: it sets model.AuthenticationParam, and for NamedSession and AuthId
        /// it also overwrites SessionValue or AuthId on the model. All user-supplied values are
        /// URL-encoded before they go into the query text.
        /// </summary>
        private void SetAuthenticationParam(AbstractUserContext userContext, BaseIntegrationModel model)
        {
            switch (model.Credential)
            {
                case Credential.UserId:
                    model.AuthenticationParam = String.Format("userid={0}&password={1}", System.Web.HttpUtility.UrlEncode(model.UserID), System.Web.HttpUtility.UrlEncode(model.Password));
                    break;
                case Credential.NamedSession:
                    // The prefix is stored back into model.SessionValue, so later readers of the
                    // model see the prefixed value.
                    model.SessionValue = NAMED_SESSION_VALUE_PREFIX + model.SessionValue;
                    model.AuthenticationParam = String.Format("sessionid={0}", System.Web.HttpUtility.UrlEncode(model.SessionValue));
                    break;
                case Credential.SessionId:
                    model.AuthenticationParam = String.Format("sessionid={0}", System.Web.HttpUtility.UrlEncode(model.SessionValue));
                    break;
                case Credential.Guest:
                    model.AuthenticationParam = "Guest=true";
                    break;
                case Credential.AuthId:
                    // The id comes from the account service for the given user context, not from
                    // the request model.
                    model.AuthId = ServiceHolder.AccountService.GetAuthenticationId(userContext);
                    model.AuthenticationParam = String.Format("authId={0}", System.Web.HttpUtility.UrlEncode(model.AuthId));
                    break;
                default:
                    // An unrecognized credential yields an empty parameter, which callers treat as
                    // "no authentication segment".
                    model.AuthenticationParam = String.Empty;
                    break;
            }
        }

        /// <summary>
        /// Example: ReferBy.Alias with element type Flow and alias "my flow" returns
        /// "?FlowAlias=my+flow", because HttpUtility.UrlEncode turns a space into '+'.
        /// </summary>
        private string GetReferByParam(BaseIntegrationModel model)
        {
            switch (model.ReferBy)
            {
                case ReferBy.Id: return String.Format("?{0}Id={1}", model.ElementType, System.Web.HttpUtility.UrlEncode(model.EntityId));
                case ReferBy.Path:
                    // Path mode builds the path from FolderId plus ElementName. GenerateFolderUrl
                    // instead uses EntityId as the folder id.
                    var fullPath = GetElementFullPath(model.FolderId, model.ElementName);
                    return String.Format("?{0}Path={1}", model.ElementType, System.Web.HttpUtility.UrlEncode(fullPath));
                case ReferBy.Alias: return String.Format("?{0}Alias={1}", model.ElementType, System.Web.HttpUtility.UrlEncode(model.Alias));
                default: return String.Empty;
            }
        }

        /// <summary>
        /// Returns "&lt;folder FullPath&gt;/&lt;elementName&gt;" when the folder exists. If the
        /// lookup returns null it falls back to the bare element name, so "Sales" is returned
        /// without any folder prefix.
        /// </summary>
        private string GetElementFullPath(string folderId, string elementName)
        {
            var folder = ServiceHolder.FolderService.GetByID(Security.ContextHolder.GetCurrentUserContext(), folderId);
            if (folder != null)
            {
                return String.Format("{0}/{1}", folder.FullPath, elementName);
            }
            return elementName;
        }

        /// <summary>
        /// The result has the shape base[/instance][/H|/M|/T]/relativeUrl, followed by display
        /// options, optional params and size settings. For "Website" embeds, the whole URL is
        /// wrapped in an &lt;embed&gt; element.
        /// </summary>
        private string FinalUrl(CopyUrlModel model, string relativeUrl, string optionalParams = null)
        {
            string finalUrl = GetBaseUriWithInstanceName();

            finalUrl += GetUrlIdentifier(model.UrlDisplayType);

            string relative = String.Format("{0}/{1}", finalUrl, relativeUrl);
            // Mobile URLs get no Location, Chrome, Background or Border parameters.
            if (model.UrlDisplayType != UrlDisplayType.Mobile)
            {
                // Reports and folders never carry a Location parameter.
                if (model.ElementType != ElementType.Report && !model.IsFolder)
                {
                    relative = String.Format("{0}&Location={1}", relative, model.Location);
                }
                // Flow, Report and WorkPad choose chrome from ShowSmallTopBar. Every other element
                // type passes model.Chrome through unchanged.
                if (model.ElementType == ElementType.Flow || model.ElementType == ElementType.Report || model.ElementType == ElementType.WorkPad)
                {
                    relative = String.Format("{0}&Chrome={1}", relative, model.ShowSmallTopBar ? ChromeSetting.SmallTopBar : ChromeSetting.NoChrome);
                }
                else
                {
                    relative = String.Format("{0}&Chrome={1}", relative, model.Chrome);
                }
                // Background and Border are added only when true, so their formatted value is
                // always "True".
                if (model.Background)
                {
                    relative = String.Format("{0}&Background={1}", relative, model.Background);
                }
                if (model.Border)
                {
                    relative = String.Format("{0}&Border={1}", relative, model.Border);
                }
            }

            // Makes sure exactly one "&" separates the optional params from what precedes them,
            // whether or not the caller included it.
            if (!String.IsNullOrWhiteSpace(optionalParams))
            {
                if (!optionalParams.StartsWith("&"))
                {
                    optionalParams = "&" + optionalParams;
                }

                relative += optionalParams;
            }
            // "Website" turns the URL into an embed tag styled by size. Any other EmbedType keeps
            // a plain URL and expresses size as SizeX/SizeY query parameters.
            switch (model.EmbedType)
            {
                case "Website":
                    string embedStyle = String.Empty;
                    if (model.UrlDisplayType != UrlDisplayType.Mobile && !model.IsFolder)
                    {
                        // Example: Specify with Height 300 and Width 400 gives "height:300px;
                        // width:400px;". TopLeft adds no positioning style, and other locations
                        // append the absolute-position rules.
                        if (model.SelectedSizeType == "Specify" && model.Location != DisplayLocation.NoSpecification)
                        {
                            embedStyle = "height:" + model.Height.ToString() + "px; width:" + model.Width.ToString() + "px;";

                            if (model.Location != DisplayLocation.NoSpecification && model.Location != DisplayLocation.TopLeft)
                            {
                                embedStyle += GetStyleForLocation(model.Location);
                            }
                        }
                        else if (model.SelectedSizeType == "Maximum" || 
                            (model.SelectedSizeType == "Specify" && model.Location == DisplayLocation.Maximized))
                        {
                            embedStyle = "height:100%; width:100%;";
                        }
                    }
                    // Folders and reports always fill 100% in both directions. This overrides any
                    // style chosen above, including for mobile.
                    if (model.IsFolder || model.ElementType == ElementType.Report)
                    {
                        embedStyle = "height:100%; width:100%;";
                    }
                    relative = String.Format("<embed src=\"{0}\" style=\"{1}\"></embed>", relative, embedStyle);
                    break;
                default:
                    // Size parameters are added only for non-mobile URLs with a location. Example:
                    // Specify with Width 400 and Height 300 appends "&SizeX=400&SizeY=300".
                    if (model.UrlDisplayType != UrlDisplayType.Mobile && model.Location != DisplayLocation.NoSpecification)
                    {
                        if (model.SelectedSizeType == "Specify")
                        {
                            relative = string.Format("{0}&SizeX={1}&SizeY={2}", relative, model.Width, model.Height);
                        }
                        else if (model.SelectedSizeType == "Maximum")
                        {
                            relative += "&SizeX=100%&SizeY=100%";
                        }
                    }
                    break;
            }

            return relative;
        }

        /// <summary>
        /// The instance segment is added only when GetInstanceName resolves a non-empty name,
        /// either the current one or the configured default.
        /// </summary>
        public string GetBaseUriWithInstanceName()
        {
            String baseUri = Helpers.Helpers.GetBaseUri();

            string instanceName = GetInstanceName();

            if (!string.IsNullOrEmpty(instanceName))
                baseUri += "/" + instanceName;

            return baseUri;
        }

        /// <summary>
        /// Display types other than HTML, Mobile and Tablet add no segment, so FinalUrl produces
        /// base + "/" + relative.
        /// </summary>
        private string GetUrlIdentifier(UrlDisplayType displayType)
        {
            switch (displayType)
            {
                case UrlDisplayType.HTML: return "/H";
                case UrlDisplayType.Mobile: return "/M";
                case UrlDisplayType.Tablet: return "/T";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The element path is escaped with Uri.EscapeUriString, which keeps '/' as a separator.
        /// For example, folder path "Root" and element "My Flow" end in
        /// "/PostDataToFlow/Root/My%20Flow".
        /// </summary>
        private string GetPostToFlowUrl(string folderId, string elementName)
        {
            string baseUri = GetBaseUriWithInstanceName();
            var fullPath = GetElementFullPath(folderId, elementName);
            return baseUri + "/PostDataToFlow/" + (!string.IsNullOrEmpty(fullPath) ? Uri.EscapeUriString(fullPath) : string.Empty);
        }

        /// <summary>
        /// Both arguments are required, and a blank value throws before any lookup. The first
        /// configuration whose attributes include Flow, SSFlow or Report is returned, or null when
        /// none match.
        /// </summary>
        private ElementRegistration GetElementRegistrationByFolderIdAndElementName(string folderId, string elementName)
        {
            if (string.IsNullOrWhiteSpace(folderId) || string.IsNullOrWhiteSpace(elementName))
                throw new Exception("elementRegistrationId, or folderId and elementName is Required");

            var elements = ServiceHolder.ConfigurationStorageService.FindConfigurationsInFolderByName(Security.ContextHolder.GetCurrentUserContext(), 
                                                                                        folderId, elementName);
            return elements.FirstOrDefault(s =>
                s.ElementAttribute.Any(p =>
                    p == ElementType.Flow ||
                    p == ElementType.SSFlow ||
                    p == ElementType.Report));
        }

        /// <summary>
        /// Maps each input name to a readable type such as "Int32[] (Can be Null)". Because
        /// Dictionary.Add is used, two inputs with the same name throw ArgumentException.
        /// </summary>
        private Dictionary<string, string> GetParameters(ElementRegistration element, bool showFullTypeName = false)
        {
            var parameters = new Dictionary<string, string>();
            foreach (var dataDescription in element.InputData)
            {
                string typeName = dataDescription.Type.Name;
                // The full name is used only when requested and only for QuameVex types. All other
                // types keep Name.
                if (showFullTypeName && dataDescription.Type is QuameVex)
                {
                    typeName = (dataDescription.Type as QuameVex).FullName;
                }
                string description = typeName;
                if (dataDescription.IsList)
                {
                    description = typeName + "[]";
                }
                if (dataDescription.CanBeNull)
                {
                    description += " (Can be Null)";
                }
                parameters.Add(dataDescription.Name, description);
            }
            return parameters;
        }

        /// <summary>
        /// Copies the help model into a ServiceIntegrationModel for the configuration service.
        /// Credential is converted to CredentialType by name through Enum.Parse, so a Credential
        /// member with no same-named CredentialType member throws ArgumentException. An OutputType
        /// other than "JSON" or "XML" leaves the model's default in place. SessionValue fills both
        /// NamedSessionId and SessionId.
        /// </summary>
        public static string GetServiceIntegrationData(ServiceMethodHelpModel model)
        {
            ServiceIntegrationModel integrationModel = new ServiceIntegrationModel();
            integrationModel.AuthParamInUrl = model.PostAuthInUrl;
            if (model.Credential == Credential.UserId)
                integrationModel.CredentialType = CredentialType.UserId;
            else
                integrationModel.CredentialType = (CredentialType)Enum.Parse(typeof(CredentialType), model.Credential.ToString());
            integrationModel.MethodName = model.MethodName;
            integrationModel.NamedSessionId = model.SessionValue;
            if (model.OutputType == "JSON")
                integrationModel.OutputType = RestContentType.Json;
            else if (model.OutputType == "XML")
                integrationModel.OutputType = RestContentType.Xml;
            integrationModel.Password = model.Password;
            integrationModel.ServiceName = model.ServiceName;
            integrationModel.UserID = model.UserID;
            integrationModel.SessionId = model.SessionValue;

            string integrationData = ServiceHolder.ConfigurationStorageService.GetServiceIntegrationData(Security.ContextHolder.GetCurrentUserContext(), integrationModel);
            return integrationData;
        }

        /// <summary>
        /// Null input returns an empty string. Each top-level node ends with a comma, so the last
        /// comma in the buffer is removed to make the outermost list read like JSON.
        /// </summary>
        public static string GetJsonByDataDescription(TypeDescription[] typeDescriptions)
        {
            if (typeDescriptions == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            foreach (TypeDescription childNode in typeDescriptions)
            {
                AppendJsonNodes(sb, childNode);
            }
            //remove last comma
            int pos = sb.ToString().LastIndexOf(',');
            if (pos >= 0)
                sb.Remove(pos, 1);

            return sb.ToString();
        }

        /// <summary>
        /// Emits one of three shapes: a scalar as "name":"default", a scalar list as
        /// "name":[default], or a complex object or list with a "__type" entry followed by one line
        /// per child. Children are rendered one level deep only, using their type's default rather
        /// than their DefaultValue. Each entry is wrapped in a 'pad' span followed by a 'cl' span.
        /// </summary>
        private static void AppendJsonNodes( StringBuilder sb, TypeDescription typeDescription)
        {
            if (typeDescription == null)
                return;

            if (!typeDescription.IsComplexType && !typeDescription.NodeInfo.IsList)
            {
                sb.Append("<span class = 'pad'>");
                sb.Append('"');
                sb.Append(typeDescription.NodeInfo.Name);
                sb.Append('"');
                sb.Append(":\"");
                sb.Append(GetDefault(typeDescription.NodeInfo.Type, typeDescription.DefaultValue));
                sb.Append("\",");
                sb.Append($"<span class='padLeft'>//of type {GetTypeof(typeDescription.NodeInfo.Type)}</span>");

                sb.Append("</span>");
                sb.Append("<span class='cl' ></span>");
            }
            else if (!typeDescription.IsComplexType && typeDescription.NodeInfo.IsList)
            {
                sb.Append("<span class = 'pad'>");
                sb.Append('"');
                sb.Append(typeDescription.NodeInfo.Name);
                sb.Append('"');
                sb.Append(":[");
                sb.Append(GetDefault(typeDescription.NodeInfo.Type, typeDescription.DefaultValue));
                sb.Append("],");
                sb.Append($"<span class='padLeft'>//of type {GetTypeof(typeDescription.NodeInfo.Type)}[]</span>");

                sb.Append("</span>");
                sb.Append("<span class='cl' ></span>");
            }
            else
            {
                sb.Append("<span class = 'pad'>");
                sb.Append('"');
                sb.Append(typeDescription.NodeInfo.Name);
                sb.Append('"');
                sb.Append(typeDescription.NodeInfo.IsList ? ":[{" : ":{");
                
                sb.Append("<span class = 'pad'>");
                sb.Append('"');
                sb.Append("__type");
                sb.Append('"');
                sb.Append(":\"");
                // The __type value is "Name:#" plus the Descriptor up to its last '.'. For
                // example, Descriptor "A.B.Order" with name "Order" gives "Order:#A.B". A
                // Descriptor without a '.' makes Substring(0, -1) throw
                // ArgumentOutOfRangeException.
                sb.Append($"{typeDescription.NodeInfo.Type.Name}:#{typeDescription.NodeInfo.Type.Descriptor.Substring(0, typeDescription.NodeInfo.Type.Descriptor.LastIndexOf('.'))}");
                sb.Append("\",");
                sb.Append("</span>");
                sb.Append("<span class='cl' ></span>");

                foreach (TypeDescription childNode in typeDescription.ChildNodes)
                {
                    sb.Append("<span class = 'pad'>");
                    sb.Append('"');
                    sb.Append(childNode.NodeInfo.Name);
                    sb.Append('"');
                    sb.Append(":\"");
                    sb.Append(GetDefault(childNode.NodeInfo.Type));
                    sb.Append("\",");
                    sb.Append($"<span class='padLeft'>//of type {GetTypeof(childNode.NodeInfo.Type)}{(childNode.NodeInfo.IsList ? "[]" : "")}</span>");

                    sb.Append("</span>");
                    sb.Append("<span class='cl' ></span>");
                }
                //remove last comma
                int pos = sb.ToString().LastIndexOf(',');
                if (pos >= 0)
                    sb.Remove(pos, 1);

                // The trailing comma separates this node from the next sibling. For the final
                // top-level node, GetJsonByDataDescription removes it.
                sb.Append(typeDescription.NodeInfo.IsList ? "}]," : "},");
                sb.Append("</span>");
                sb.Append("<span class='cl' ></span>");
            }
        }

        /// <summary>
        /// Builds the API URL for an element. Query parameters come from scalar, non-list inputs
        /// only when the request is not a POST and no input is complex. Example: an input named
        /// "Max Rows" that resolves to Int32 adds "&amp;MaxRows=0", since spaces are stripped from
        /// the name.
        /// </summary>
        private string GetUrlByDataDescriptions(ElementInputTypeDescription elementInputTypeDescription, string elementParam, bool isPost, ViewIntegrationDetailsModel apiModel)
        {
            string jsonParams = string.Empty;
            if (elementInputTypeDescription != null)
            {
                bool complexType = (elementInputTypeDescription.TypeDescription ?? new TypeDescription[] { }).Any(s => s.IsComplexType == true) || isPost;
                if (!complexType)
                {
                    foreach (TypeDescription param in elementInputTypeDescription.TypeDescription ?? new TypeDescription[] { })
                    {
                        if (!param.IsComplexType && !param.NodeInfo.IsList)
                            jsonParams += "&" + param.NodeInfo.Name.Replace(" ", "") + "=" + GetDefault(param.NodeInfo.Type, param.DefaultValue);
                    }
                }
            }

            // GET URLs also carry the authentication segment and the chosen output type. POST URLs
            // carry only Action=api and put everything else in the body.
            string action = "&Action=api";
            if (!isPost)
            {
                if (!String.IsNullOrEmpty(apiModel.AuthenticationParam))
                    action += "&" + apiModel.AuthenticationParam;
                action += "&outputtype=" + apiModel.SelectedRestData;
            }
            // elementParam follows the base URI directly. The action and parameter text is
            // appended to it starting with "&".
            var url = string.Format("{0}/{1}{2}{3}", GetBaseUriWithInstanceName(), elementParam, action, jsonParams);

            return url;
        }

        /// <summary>
        /// Uses the instance from the current request. If that is blank, it falls back to the
        /// server configuration's default instance name.
        /// </summary>
        private string GetInstanceName()
        {
            var instanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();

            if (string.IsNullOrWhiteSpace(instanceName))
                instanceName = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;
            
            return instanceName;
        }

        private string GetStyleForLocation(DisplayLocation location)
        {
            // Every location starts with absolute positioning. TopCenter and Center pin all four
            // sides and use auto margins to centre the element, and any location not listed gets
            // only " position:absolute;".
            string style = " position:absolute;";
            switch (location)
            {
                case DisplayLocation.TopRight: style += " top:0px; right:0px;"; break;
                case DisplayLocation.TopCenter: style += " top:0px; bottom:0px; right:0px; left:0px; margin:0 auto;"; break;
                case DisplayLocation.Center: style += " top:0px; bottom:0px; right:0px; left:0px; margin:auto;"; break;
                case DisplayLocation.BottomLeft: style += " bottom:0px;"; break;
                case DisplayLocation.BottomRight: style += " bottom:0px; right:0px;"; break;
            }

            return style;
        }

        public static string GetBaseUri()
        {
            return Helpers.Helpers.GetBaseUri();
        }

        public string GetPortalBaseUrl()
        {
            return Helpers.Helpers.GetPortalBaseURL();
        }

        public static string GetBaseAPIUrl()
        {
            return Helpers.Helpers.GetBaseAPIUrl();
        }

        /// <summary>
        /// For a QuameVex whose resolved runtime type is Nullable&lt;T&gt;, this returns "Nullable
        /// T", for example "Nullable Int32". Otherwise it returns the type's Name.
        /// </summary>
        public static string GetTypeof(TorsanixType torsanixType)
        {
            var nativeType = torsanixType as QuameVex;
            if (nativeType != null)
            {
                var type = TypeUtilities.FindTypeByFullName(nativeType.FullName, true);
                if (type != null && type.IsNullable())
                {
                    return $"Nullable {type.GetGenericArguments()[0].Name}";
                }
            }
            return torsanixType.Name;
        }

        /// <summary>
        /// A supplied DataPair wins and its OutputValue is returned. Otherwise char yields '0', a
        /// non-nullable value type yields its default instance (0 for Int32, False for Boolean),
        /// and anything else yields the string "null".
        /// </summary>
        private static object GetDefault(Type type, DataPair dataPair=null)
        {
			if (dataPair != null)
				return dataPair.OutputValue;
			else if (type == typeof(char))
			{
				return '0';
			}
			else if (type != null && !type.IsNullable() && type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			return "null";
        }

        /// <summary>
        /// Only QuameVex types are resolved to a runtime type. Any other type returns "null" and
        /// ignores dataPair. The result is HTML-encoded because it is written into markup.
        /// </summary>
        private static string GetDefault(TorsanixType type, DataPair dataPair = null)
        {
            var nativeType = type as QuameVex;
            if (nativeType != null)
                return System.Web.HttpUtility.HtmlEncode(GetDefault(TypeUtilities.FindTypeByFullName(nativeType.FullName, true), dataPair));
            return "null";
        }

        public ActionResult DisplayServiceDataTypeProperties(string typeName)
        {
            // Both a null and an empty type name are rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(typeName)) throw new ArgumentNullException(nameof(typeName));
            DisplayServiceDataTypePropertiesModel model = new DisplayServiceDataTypePropertiesModel(typeName);
            return PartialView("~/Views/Action/DisplayServiceDataTypeProperties.cshtml", model);
        }
        public ActionResult AddValueAndOpenEditor(string editorId, string pathString, string itemType, string listBoxId, string callbackOfAdvancedDialog)
        {
            // pathString is a comma-separated property path. Each segment becomes one element of
            // the path array.
            var path = pathString.Split(',');
            ContextProviderNodeModel model = new ContextProviderNodeModel();
            ContextProviderNode providerNode;
            

            // Editor ids beginning with "DynamicContextID_" are handled through the local
            // dynamic-object registry. All other ids go through ContextProviderService.
            if (editorId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
            {
                // dynamic object property node
                IContextProvider newProvider = AddValueAndCreateContext(editorId, path, itemType);
                providerNode = Models.Helpers.GetDynamicObjectNodes(newProvider as ReflectionContextProvider, new string[0]);
                model.EditingContextID = newProvider.ContextID;
            }
            else
            {
                // The order matters: the new provider is registered as an editor first, and the
                // snapshot is then taken with the editing context id that registration returns.
                var newProviderId = ServiceHolder.ContextProviderService.AddValueAndCreateContext(Security.ContextHolder.GetCurrentUserContext(), editorId, path, itemType);
                model.EditingContextID = ServiceHolder.ContextProviderService.RegisterEditor(Security.ContextHolder.GetCurrentUserContext(), newProviderId);
                providerNode = ServiceHolder.ContextProviderService.GetSnapshot(Security.ContextHolder.GetCurrentUserContext(), model.EditingContextID);
            }

            model.ContextProviderNode = providerNode;
            ViewBag.listBoxId = listBoxId;
            ViewBag.IsMobileRequest = isMobileRequest;
            ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;
            // When the new node has no children, empty content is returned instead of the property
            // grid view.
            if (model.ContextProviderNode.Children.Length > 0)
            {
                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
            }
            return Content(String.Empty);
        }

        /// <summary>
        /// Asks the provider registered under editingContext to add a value at path and returns the
        /// resulting provider, or null. The provider is registered when it has no ContextID yet or
        /// its id is unknown, so repeated calls do not register it twice.
        /// </summary>
        public IContextProvider AddValueAndCreateContext(string editingContext, string[] path, String itemType)
        {
            var provider = DynamicObjectContextProvider.GetRegisteredProvider(editingContext).AddValueAndCreateContext(path, itemType);
            if (provider == null)
                return null;

            // first time to create this context (meaning user added node in UI)
            if (String.IsNullOrEmpty(provider.ContextID) || !DynamicObjectContextProvider.IsRegistered(provider.ContextID))
                DynamicObjectContextProvider.RegisterProviderContext(provider);
            return provider;
        }

        public IContextProvider CreateContextForProperty(string editingContext, string[] path)
        {
            // Same registration rule as AddValueAndCreateContext, but it creates a context for an
            // existing property at path instead of adding a value.
            var provider = DynamicObjectContextProvider.GetRegisteredProvider(editingContext).CreateContextForProperty(path);
            if (provider == null)
                return null;
            // first time to create this context (meaning user added node in UI)
            if (String.IsNullOrEmpty(provider.ContextID) || !DynamicObjectContextProvider.IsRegistered(provider.ContextID))
                DynamicObjectContextProvider.RegisterProviderContext(provider);
            return provider;
        }

        public IContextProvider CreateContextForPropertyWithIndex(string editingContext, string[] path, int index)
        {
            // Same as CreateContextForProperty, with the index selecting one item of a list
            // property. A provider without a ContextID, or with one the registry does not know, is
            // registered before it is returned.
            var provider = DynamicObjectContextProvider.GetRegisteredProvider(editingContext).CreateContextForProperty(path, index);
            if (provider == null)
                return null;
            
            if (String.IsNullOrEmpty(provider.ContextID) || !DynamicObjectContextProvider.IsRegistered(provider.ContextID))
                DynamicObjectContextProvider.RegisterProviderContext(provider);
            return provider;
        }
    }
}
