/*
 * Backs the property-grid pickers and editors, and supplies the date, time and currency formats
 * they use. Picker endpoints query folders, entities, groups, accounts and element registrations
 * through the service layer. They use the current user context, or a SessionUserContext built from
 * a passed session id, and return partial views, JSON or HTML fragments of li items. Editor submit
 * endpoints pass values to the class's SetValue at a path in an editing context. The static format
 * helpers build .NET format strings and separate client-side format strings, from the user culture
 * when one is set, otherwise from portal settings. ParseTextDate relies on them to parse and
 * re-format dates typed into the date picker.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {
        /// <summary>
        /// Logger used by GetRegionInfo when a region cannot be built from a culture.
        /// </summary>
        private static TorveNor.Log log;

        public ActionResult GetMergeRichTextEditor(string contextId, string sessionId, string allowFormating, string id)
        {
            // The editor's identifiers travel to the view through ViewBag, because no model is
            // passed.
            ViewBag.ContextId = contextId;
            ViewBag.SessionId = sessionId;
            ViewBag.AllowFormating = allowFormating;
            ViewBag.Id = id;

            return PartialView("~/Views/Action/PropertyGrid/MergeRichTextEditor.cshtml");
        }

        public ActionResult SubmitMergeTextEditorValue(string editingContextId, string path, string selectedvalue)
        {
            // The value arrives percent-escaped and is unescaped before storing, so "a%20b" is
            // saved as "a b".
            selectedvalue = Uri.UnescapeDataString(selectedvalue);

            SetValue(editingContextId, path, selectedvalue);

            return new EmptyResult();
        }

        public ActionResult GetAssignments(string folderId, string isCurrent, string stateName)
        {
            // Only the exact lowercase text "true" selects current assignments, so "True" counts
            // as false.
            bool current = (isCurrent == "true");
            var assignments = Helpers.AssignmentHelper.GetAssignments(current, folderId, stateName);
            return Json(assignments);
        }

        private ContextProviderNodeModel GetContextProviderNodeModel(string pathString, string editorId)
        {
            // This is the name/value pair of the this editor's dependency property values.
            var path = pathString.Split(',');

            // The comma-separated path limits the snapshot to the dependency properties named
            // along it.
            var cpVals = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editorId, path);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editorId;
            model.ContextProviderNode = cpVals;
            model.Path = path;

            return model;
        }

        public ActionResult LoadFolderPickerContent(string callbackMethod)
        {
            ViewData["CallbackFolderPickerContent"] = callbackMethod;
            var context = ContextHolder.GetCurrentUserContext();
            var folderService = ServiceHolder.FolderService;

            var rootFolders = folderService.GetMyRootFoldersForTree(context);
            FolderForTreeViewModel folderForTree = null;
            List<FolderForTreeViewModel> folderForTreeList = new List<FolderForTreeViewModel>();
            // A null root folder list still renders the view, with an empty list.
            if (rootFolders != null)
            {
                foreach (FolderForTree ft in rootFolders)
                {
                    folderForTree = new FolderForTreeViewModel { FolderForTree = ft };
                    folderForTreeList.Add(folderForTree);
                }
            }
            return PartialView("~/Views/Action/PropertyGrid/FolderPickerContent.cshtml", folderForTreeList);
        }

        public ActionResult GetFolderTreeView(string rootFolderId, string sessionID = null)
        {
            // An empty root id returns null, which MVC sends as an empty response.
            if (string.IsNullOrEmpty(rootFolderId))
                return null;

            var folderService = ServiceHolder.FolderService;
            AbstractUserContext user = ContextHolder.GetCurrentUserContext();
            // A passed session id replaces the current user context, so the lookup runs as that
            // session.
            if (!string.IsNullOrEmpty(sessionID))
            {
                user = new SessionUserContext { SessionValue = sessionID };
            }
            var rootFolder = folderService.GetByID(user, rootFolderId);

            FolderForTreeViewModel folderForTree = null;
            if (rootFolder != null)
            {
                // Folder fields are copied into a tree node, and the session id is carried along
                // so the view can reuse it for deeper loads.
                folderForTree = new FolderForTreeViewModel
                {
                    FolderForTree = new FolderForTree()
                    {
                        FolderID = rootFolder.FolderID,
                        FolderName = rootFolder.EntityName,
                        FolderTypeName = rootFolder.FolderTypeName,
                        CreatedBy = rootFolder.CreatedBy,
                        Hidden = rootFolder.Hidden,
                        FullPath = rootFolder.FullPath,
                        EntityFolderID = rootFolder.EntityFolderID,
                        ShowInTree = rootFolder.ShowInTree,
                        SubMenuBehavior = rootFolder.SubMenuBehavior,
                        SubMenuGroupName = rootFolder.SubMenuGroupName,
                        HasSubFolders = rootFolder.HasSubFolders
                    },
                    SessionID = sessionID
                };
                return PartialView("~/Views/Shared/DisplayTemplates/FolderForTreeViewModel.cshtml", folderForTree);
            }

            // An unknown folder gives an empty response rather than an error.
            return null;
        }

        public ActionResult GetRadioButtonListView(SilverRadioButtonList radioButtonList)
        {
            var componentModel = new TypedSilverlightComponentModel<SilverRadioButtonList>(radioButtonList, null);

            return View("~/Areas/HtmlPage/Views/Page/SilverRadioButtonListView.cshtml", componentModel);
        }

        public ActionResult SubmitRadioListEditorValue(string editingContextId, string path, string selectedValue)
        {
            SetValue(editingContextId, path, selectedValue);

            return new EmptyResult();
        }

        public ActionResult GetSearchFoldersResult(string searchString)
        {
            var folderService = ServiceHolder.FolderService;
            var folders = folderService.Search(ContextHolder.GetCurrentUserContext(), searchString, QueryMatchType.Contains);

            return Json(folders);
        }

        public ActionResult GetSearchEntityResult(EntityPickerContentModel model, string searchString)
        {
            var elementTypes = model.ElementTypes;
            var entityTypeInfos = model.EntityTypeInfos;
            var rootFolderId = model.RootFolderId;

            var commonActionService = ServiceHolder.CommonActionService;
            object[] searchResult = null;
            // Configuration search is used when element types are supplied. Otherwise an entity
            // search runs under the model's root folder and includes subfolders.
            if (elementTypes != null && elementTypes.Length > 0)
            {
                searchResult = commonActionService.SearchConfigurations(ContextHolder.GetCurrentUserContext(), searchString, elementTypes);
            }
            else
            {
                searchResult = commonActionService.SearchEntities(ContextHolder.GetCurrentUserContext(), searchString, entityTypeInfos, true, false, null, null, false, false, null, null, null, rootFolderId, FolderSearchType.IncludeSubFolders);
            }

            if (searchResult != null && searchResult.Length > 0)
            {
                string strHtml = String.Empty;

                // Each result becomes an li whose text is the encoded name and whose data-entityId
                // is the encoded id, concatenated into one HTML fragment.
                foreach (EntityHeaderData header in searchResult as EntityHeaderData[])
                {
                    strHtml += string.Format("<li data-entityId='{1}'>{0}</li>", System.Web.HttpUtility.HtmlEncode(header.EntityName), System.Web.HttpUtility.HtmlEncode(header.Id));
                }
                return Content(strHtml);
            }
            else
                return null;
        }

        public ActionResult PickGroups(string actionUniqueName, string entityId, string getAllListGroups)
        {
            var groupService = ServiceHolder.GroupService;
            List<Group> groups = new List<Group>();
            List<string> ListOfGroups = new List<string>();
            // Names are split on commas without trimming. A null or whitespace list picks no
            // groups, which still calls PickGroups with an empty array.
            if (!string.IsNullOrWhiteSpace(getAllListGroups))
                ListOfGroups = getAllListGroups.Split(',').ToList();
            foreach (string strGroupName in ListOfGroups)
            {
                Group group = groupService.GetByGroupName(ContextHolder.GetCurrentUserContext(), strGroupName);
                groups.Add(group);
            }

            ServiceHolder.CommonActionService.PickGroups(ContextHolder.GetCurrentUserContext(), actionUniqueName, entityId, groups.ToArray());

            return new EmptyResult();
        }

        public ActionResult MultiPickGroups(string entityInfo, string getAllListGroups)
        {
            System.Web.Script.Serialization.JavaScriptSerializer oSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            var groupService = ServiceHolder.GroupService;
            // entityInfo is a JSON array of EntityAction, and every entity in it gets the same set
            // of groups.
            EntityAction[] entityInfolist = oSerializer.Deserialize<EntityAction[]>(entityInfo);
            List<Group> lstGroups = new List<Group>();

            string[] ListOfGroups = string.IsNullOrWhiteSpace(getAllListGroups) ? new string[0] : getAllListGroups.Split(',');
            foreach (string strGroupName in ListOfGroups)
            {
                Group group = groupService.GetByGroupName(ContextHolder.GetCurrentUserContext(), strGroupName);
                lstGroups.Add(group);
            }

            ServiceHolder.CommonActionService.MultiPickGroups(ContextHolder.GetCurrentUserContext(), entityInfolist, lstGroups.ToArray());

            return new EmptyResult();
        }

        public ActionResult PickAccounts(string actionUniqueName, string entityId, string getAllListAccounts)
        {
            var accountService = ServiceHolder.AccountService;
            List<Account> accounts = new List<Account>();
            List<string> ListOfAccounts = new List<string>();
            if (!string.IsNullOrWhiteSpace(getAllListAccounts))
                ListOfAccounts = getAllListAccounts.Split(',').ToList();
            foreach (string strAccountEmail in ListOfAccounts)
            {
                // Accounts are resolved by email, split on commas the same way as group names.
                Account account = accountService.GetByEmail(ContextHolder.GetCurrentUserContext(), strAccountEmail);
                accounts.Add(account);
            }

            ServiceHolder.CommonActionService.PickAccounts(ContextHolder.GetCurrentUserContext(), actionUniqueName, entityId, accounts.ToArray());

            return new EmptyResult();
        }

        public ActionResult LoadEntities(EntityPickerContentModel model, string folderId)
        {
            // An empty folder id falls back to the model's root folder.
            string selectedFolderId = string.IsNullOrEmpty(folderId) ? model.RootFolderId : folderId;

            EntityTypeInfo[] entityTypeInfos = model.EntityTypeInfos;
            ElementType[] filterElementTypes = model.ElementTypes;
            EntitySearchReturn entityReturn = null;

            // The "Favorites" and "Recent" pseudo-folders, and a null id, skip the query.
            // entityReturn stays null, so the response is empty.
            if (selectedFolderId != "Favorites" && selectedFolderId != "Recent" && selectedFolderId != null)
            {
                CommonActionServiceClient service = ServiceHolder.CommonActionService;
                var user = ContextHolder.GetCurrentUserContext();
                if (!string.IsNullOrEmpty(model.SessionID))
                {
                    user = new SessionUserContext { SessionValue = model.SessionID };
                }

                // An element-type filter switches to the element-registration query. Both queries
                // pass 200 to the service.
                if (filterElementTypes != null && filterElementTypes.Length > 0)
                    entityReturn = service.GetElementRegistrationEntitiesForFolder(user, selectedFolderId, entityTypeInfos, filterElementTypes, 200);
                else
                    entityReturn = service.GetEntitiesForFolder(user, selectedFolderId, entityTypeInfos, 200);
            }

            string strHtml = string.Empty;
            if (entityReturn != null)
            {
                // Entities are sorted by name and rendered as the same encoded li fragment used by
                // the search endpoints.
                var sortedItems = entityReturn.EntityIdentifiers.OrderBy(entity => entity.Name);
                foreach (EntityIdentifier entityHeader in sortedItems)
                {
                    strHtml += string.Format("<li data-entityId='{1}'>{0}</li>", System.Web.HttpUtility.HtmlEncode(entityHeader.Name), System.Web.HttpUtility.HtmlEncode(entityHeader.Id));
                }
                return Content(strHtml);
            }
            else
                return null;
        }

        public ActionResult DateAndTimePicker(string name, string id, string timePickerDisplay, string path, string editingContextid, string LoadReportRTEOpenClose, string ShowRTEFilter)
        {
            // LoadReportRTEOpenClose is stored as the model's CallbackFunction.
            DateModel dateModel = new DateModel();
            dateModel.DateAndTimeEditorInstanceId = id;
            dateModel.Name = name;
            dateModel.TimePickerDisplay = timePickerDisplay;
            dateModel.EditingContextId = editingContextid;
            dateModel.CallbackFunction = LoadReportRTEOpenClose;
            dateModel.ShowRTEFilter = ShowRTEFilter;
            dateModel.Path = path;

            return View("~/Views/Action/PropertyGrid/DateAndTimePicker.cshtml", dateModel);
        }

        public static string GetDateTimeFormat()
        {
            // The date part comes from GetDateFormat. Both military options append " H:mm:ss" and
            // Standard appends " h:mm:ss tt". With no portal settings only the date is returned,
            // so for en-US with Standard the result is "M/d/yyyy h:mm:ss tt".
            string dateFormat = GetDateFormat();

            var portalSettings = Helpers.ServerCache.GetPortalSettings();
            if (portalSettings != null)
            {
                switch (portalSettings.TimeFormat)
                {
                    case TorveNor.ServiceLayer.Services.Portal.TimeFormats.FullMilitaryTime:
                        dateFormat += " H:mm:ss";
                        break;
                    case TorveNor.ServiceLayer.Services.Portal.TimeFormats.ShortMilitaryTime:
                        dateFormat += " H:mm:ss";
                        break;
                    case TorveNor.ServiceLayer.Services.Portal.TimeFormats.Standard:
                        dateFormat += " h:mm:ss tt";
                        break;
                }
            }
            return dateFormat;
        }

        public static string GetDateFormat()
        {
            CultureInfo culture =  Helpers.UserSpecificCache.GetUserCulture();
            // A user culture wins outright with its short date pattern. Otherwise the "M/d/yyyy"
            // default is replaced by the portal setting, where LongDateFormat uses the current
            // thread culture's long pattern and unmatched values keep the default.
            string dateFormat = "M/d/yyyy";
            if (culture != null)
            {
                dateFormat = culture.DateTimeFormat.ShortDatePattern;
                return dateFormat;
            }
            else
            {
                var portalSettings = Helpers.ServerCache.GetPortalSettings();
                if (portalSettings != null)
                {
                    switch (portalSettings.DateFormat)
                    {
                        case TorveNor.ServiceLayer.Services.Portal.DateFormats.LongDateFormat:
                            dateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                            break;
                        case TorveNor.ServiceLayer.Services.Portal.DateFormats.YearFormat:
                            dateFormat = "dd-MMMM-yyyy";
                            break;
                        case TorveNor.ServiceLayer.Services.Portal.DateFormats.YearAbbreviatedFormat:
                            dateFormat = "dd-MMM-yyyy";
                            break;
                    }
                }
                return dateFormat;
            }
        }

        public static string GetTimeFormat()
        {
            var portalSettings = Helpers.ServerCache.GetPortalSettings();
            // The time format defaults to 24-hour, and only the Standard setting switches to
            // 12-hour with an AM/PM marker.
            string timeFormat = "H:mm:ss";
            if (portalSettings != null)
            {
                if (portalSettings.TimeFormat == TorveNor.ServiceLayer.Services.Portal.TimeFormats.Standard)
                    timeFormat = "h:mm:ss tt";
            }

            return timeFormat;
        }

        private static System.Globalization.RegionInfo GetRegionInfo(System.Globalization.CultureInfo userCulture)
        {
            System.Globalization.RegionInfo region = null;
            try
            {
                // A culture with an empty name falls back to region "en-US". RegionInfo throws for
                // neutral cultures such as "en", so that error is logged and null is returned.
                if (!string.IsNullOrEmpty(userCulture.Name))
                    region = new System.Globalization.RegionInfo(userCulture.TextInfo.CultureName);
                else
                    region = new System.Globalization.RegionInfo("en-US");
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }

            return region;
        }

        public static string GetCurrencySymbol(System.Globalization.CultureInfo userCulture)
        {
            // When no region can be built, the symbol is an empty string. For en-US this gives
            // "$".
            System.Globalization.RegionInfo region = GetRegionInfo(userCulture);
            if (region != null)
                return region.CurrencySymbol;
            else
                return string.Empty;
        }

        public static string GetISOCurrencySymbol(System.Globalization.CultureInfo userCulture)
        {
            // This returns the three-letter code, for example "USD" for en-US, or an empty string
            // when no region is available.
            System.Globalization.RegionInfo region = GetRegionInfo(userCulture);
            if (region != null)
                return region.ISOCurrencySymbol;
            else
                return string.Empty;
        }

        public static string GetDateTimeFormatForJS()
        {
            string dateFormat = null;

            var settings = Helpers.ServerCache.GetPortalSettings();
            dateFormat = GetDateFormatForJS();
            // Unlike GetDateTimeFormat, FullMilitaryTime here appends the current culture's short
            // time pattern. The other two cases append the same suffixes as GetDateTimeFormat.
            switch (settings.TimeFormat)
            {
                case TorveNor.ServiceLayer.Services.Portal.TimeFormats.FullMilitaryTime:
                    dateFormat = dateFormat + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    break;
                case TorveNor.ServiceLayer.Services.Portal.TimeFormats.ShortMilitaryTime:
                    dateFormat += " H:mm:ss";
                    break;
                case TorveNor.ServiceLayer.Services.Portal.TimeFormats.Standard:
                    dateFormat += " h:mm:ss tt";
                    break;
            }
            return dateFormat;
        }

        public static string GetDateFormatForJS()
        {
            string dateFormat = null;
            var settings = Helpers.ServerCache.GetPortalSettings();
            // "m/d/yy" is the fallback when there is no user culture and the portal date setting
            // matches no case.
            dateFormat = "m/d/yy";

            var culture = UserSpecificCache.GetUserCulture();
            if (culture != null)
            {
                dateFormat = String.Empty;
                // The short pattern is split on the first character of the date separator, each
                // part is cut to at most two letters, and the parts are rejoined and lowercased.
                // en-US "M/d/yyyy" becomes "m/d/yy", and de-DE "dd.MM.yyyy" becomes "dd.mm.yy".
                var shortdateparts = culture.DateTimeFormat.ShortDatePattern.Split(culture.DateTimeFormat.DateSeparator.ToArray()[0]);
                foreach (string part in shortdateparts)
                {
                    if (string.IsNullOrEmpty(dateFormat))
                    {
                        dateFormat += part.Length > 2 ? part.Substring(0, 2) : part;
                    }
                    else
                    {
                        dateFormat = dateFormat + culture.DateTimeFormat.DateSeparator + (part.Length > 2 ? part.Substring(0, 2) : part);
                    }
                }
                return dateFormat.ToLower();
            }
            // Without a culture, the portal date setting picks one of the fixed client-side
            // strings.
            switch (settings.DateFormat)
            {
                case TorveNor.ServiceLayer.Services.Portal.DateFormats.LongDateFormat:
                    dateFormat = "DD, MM dd, yy";
                    break;
                case TorveNor.ServiceLayer.Services.Portal.DateFormats.YearFormat:
                    dateFormat = "dd-MM-yy";
                    break;
                case TorveNor.ServiceLayer.Services.Portal.DateFormats.YearAbbreviatedFormat:
                    dateFormat = "dd-M-yy";
                    break;
            }
            return dateFormat;
        }

        public ActionResult ParseTextDate(string selectedDateTimeValue, string currentText, string dateTimeFormat)
        {
            // A blank format falls back to the server date-time format, and the same format is
            // used both to parse the selected value and to format the result.
            if (string.IsNullOrWhiteSpace(dateTimeFormat))
            {
                dateTimeFormat = GetDateTimeFormat();
            }
            var userCulture = UserSpecificCache.GetUserCulture();
            bool validTime = false;
            Dictionary<string, string> parseResults = new Dictionary<string, string>();
            DateTime? selectedDateTime = null;

            try
            {
                // With no selected value, parsing is relative to the current date and time.
                if (string.IsNullOrEmpty(selectedDateTimeValue))
                {
                    selectedDateTime = DateTime.Parse(DateUtilities.Now().ToString());
                }
                else
                {
                    // The selected value must match the format exactly under the invariant
                    // culture. A mismatch throws, which leaves selectedDateTime null.
                    selectedDateTime = DateTime.ParseExact(selectedDateTimeValue, dateTimeFormat, CultureInfo.InvariantCulture);
                }

                // The typed text is interpreted relative to the selected date, and the result
                // replaces it only when validTime is reported true.
                var resultOfParse = DateUtilities.ParseTextDate(selectedDateTime, currentText, ref validTime, userCulture, dateTimeFormat);
                if (validTime)
                    selectedDateTime = resultOfParse;
            }
            catch (Exception)
            {
                // Don't need to do anything - default variables will remain to return a correct value.
                validTime = false;
            }

            // The JSON always has both keys. If ParseExact fails, the response is ParseDate "" and
            // IsValidInput "false". If only the text is invalid, the selected date comes back
            // formatted with IsValidInput "false".
            if (selectedDateTime.HasValue == true)
            {
                string dateTimeToReturn = string.Empty;

                dateTimeToReturn = selectedDateTime.Value.ToString(dateTimeFormat);
                parseResults.Add("ParseDate", dateTimeToReturn);
            }
            else
                parseResults.Add("ParseDate", "");

            if (validTime == true)
            {
                parseResults.Add("IsValidInput", "true");
            }
            else
                parseResults.Add("IsValidInput", "false");

            return Json(parseResults);
        }

        public ActionResult LoadElementRegistrationPickerTree(string editingContextId, string path)
        {
            // The placeholder node is only used when the tree comes back empty.
            var emptyFolderForTree = new TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementForTree();
            var folderForTreeHash = new List<ElementForTree>();
            var folderforTreeIds = new List<string>();

            var user = ContextHolder.GetCurrentUserContext();

            //This is the name/value pair of the this editor's dependency property values.
            var pathElements = path.Split(',');
            //This is the name value pair for all dependency properties that have already loaded.
            var cpVals = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId, pathElements);

            // This should return a list of all root folders that the user has access to.
            var folders = ServiceHolder.FolderService.GetMyRootFolders(user);
            // The ids of every root folder the user can reach become the roots of the element
            // tree.
            foreach (Folder folder in folders)
            {
                folderforTreeIds.Add(folder.FolderID);
            }

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editingContextId;
            model.ContextProviderNode = cpVals;
            model.Path = pathElements;

            // The editor's configuration values are read by position: index 0 must hold the
            // element-type array and index 1 the registration filter. Any change in their order
            // breaks these casts.
            var folderForTree = ServiceHolder.ConfigurationStorageService.GetElementsForTree(user, folderforTreeIds.ToArray(), false, true, (TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[])model.ContextProviderNode.EditorConfigurationValues[0].OutputValue, model.ContextProviderNode.EditorConfigurationValues[1].OutputValue as TorveNor.ServiceLayer.Services.ConfigurationStorage.BaseElementRegistrationFilter);

            // An empty tree yields one node named "Root". Otherwise only top-level elements with
            // at least one child are shown.
            if (folderForTree.Length == 0)
            {
                emptyFolderForTree.Name = "Root";
                folderForTreeHash.Add(emptyFolderForTree);
            }
            else
            {
                foreach (ElementForTree t in folderForTree)
                {
                    if (t.Children.Length != 0)
                        folderForTreeHash.Add(t);
                }
            }

            return PartialView("~/Views/Action/PropertyGrid/ElementRegistrationPickerContent.cshtml", folderForTreeHash.ToArray());
        }
    }
}
