using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.DataAccess.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Model_Binders;
using ZalvoVia.Mvc.Host.Properties;
using ZalvoVia.Security;
using ZalvoVia.Utilities;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.MembershipAndSecurity;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Report;
using TorveNor.ServiceLayer.Services.Chat;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage.Reporting;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Membership;
using TorveNor.ServiceLayer.Services.Validation;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {

        /// <summary>
        /// This method will add comment to any entity
        /// </summary>
        /// <param name="document">File of the document to be attached</param>
        /// <param name="folderId">FolderID of the entity to comment on</param>
        /// <param name="title">Title for the comment</param>
        /// <param name="description">Description for the comment</param>
        [HttpPost]
        public ActionResult AddComment(string document, string folderId, string title, string description, string commentType)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(folderId))
                {
                    throw new ArgumentNullException(folderId, "FolderID is has not been provided");
                }

                // A title is required for every comment type except QuickComment.
                // QuickCommentFromFolderActivityPart and AllowAddDoc also need a title, even
                // though the text they post is in the description or the document.
                if (commentType != "QuickComment")
                {
                    if (String.IsNullOrWhiteSpace(title))
                    {
                        throw new ArgumentNullException(title, "Please Enter The Title");
                    }
                }

                AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
                TorveNor.ServiceLayer.Services.Comment.CommentServiceClient service = ServiceHolder.CommentService;

                TorveNor.ServiceLayer.Services.Comment.Comment newComment = new TorveNor.ServiceLayer.Services.Comment.Comment();
                newComment.CommentName = title;
                newComment.EntityFolderID = folderId;
                newComment.CommentDescription = description;

                // A commentType that matches no case falls through without saving anything. The
                // request still returns as if it had succeeded.
                switch (commentType)
                {
                    case "DefaultComment":
                        {
                            service.AddComment(userContext, folderId, newComment);
                        }
                        break;
                    case "QuickComment":
                        {
                            if (String.IsNullOrWhiteSpace(description))
                                throw new ArgumentNullException(description, "Enter the comment description");

                            service.AddQuickComment(userContext, folderId, description);
                        }
                        break;
                    case "QuickCommentFromFolderActivityPart":
                        {
                            if (String.IsNullOrWhiteSpace(description))
                            {
                                throw new ArgumentNullException(description, "Enter the comment description");
                            }
                            else
                            {
                                // The folder activity part posts its text URL-encoded, so it is
                                // decoded first. It is then HTML-encoded before being wrapped, so
                                // any markup the user typed shows as literal text inside the fixed
                                // Arial 12px body.
                                description = HttpUtility.UrlDecode(description);
                                description = String.Format("<html><head></head><body style=\"font-family: 'Arial'; font-size: 12px\">{0}</body></html>", HttpUtility.HtmlEncode(description));
                                service.AddQuickComment(userContext, folderId, description);
                            }
                        }
                        break;
                    case "AllowAddDoc":
                        {
                            if (String.IsNullOrWhiteSpace(document))
                            {
                                throw new ArgumentNullException(document, "Attach the document");
                            }
                            // The document arrives as "fileName,base64Contents". Only the first
                            // two pieces are read, so a file name that contains a comma moves part
                            // of the name into the contents slot and makes the Base64 decode fail.
                            // A value with no comma fails at index 1.
                            string[] documentArray = document.Split(',');
                            TorveNor.Data.DataTypes.FileData fileData = new TorveNor.Data.DataTypes.FileData();
                            fileData.FileName = documentArray[0];
                            fileData.Contents = Convert.FromBase64String(documentArray[1]);
                            service.AddDocumentComment(userContext, folderId, newComment, fileData);
                        }
                        break;

                }
            }
            catch (Exception exception)
            {
                // The inner exception's text is passed back, as the response status
                // description. An exception raised directly in this block, such as a missing
                // folder ID or title, has no inner exception, so its own message is used.
                Response.StatusDescription = exception.InnerException != null ? exception.InnerException.ToString() : exception.Message;
            }

            // Success and failure both return null. The caller can only tell them apart through
            // the status description set in the catch block.
            return null;
        }

        /// <summary>
        /// This method will remove the report from the favorites
        /// </summary>
        /// <param name="reportId">ReportID of the report to remove from the favorites</param>
        public void RemoveReportFromFavorites(string reportId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            ReportViewServiceClient service = ServiceHolder.ReportViewService;
            service.RemoveReportFromFavorites(userContext, reportId);
        }

        public JsonResult SaveDataElement(string folderId, [ModelBinder(typeof(DynamicParameterModelBinder))] object newValue, string dataName)
        {
            bool success = false;

            //Fix values that might have been encoded over get
            if (newValue is string)
            {
                newValue = HttpUtility.UrlDecode(newValue.ToString());
            }

            // When no data name is given, nothing is saved and false is returned. The client gets
            // the same result as a failed save.
            if (!String.IsNullOrEmpty(dataName))
            {
                DataPair pair = new DataPair
                {
                    Name = dataName,
                    OutputValue = newValue
                };

                success = FolderDataHelper.SaveDataElement(folderId, pair);
            }

            return Json(success);
        }


        /// <summary>
        /// This method will return the incremental search results for Entities
        /// </summary>
        /// <param name="str">Search Text entered in the UI</param>
        /// <param name="SearchAllTypes">To search in All Entity Types or selected entity types</param>
        /// <param name="Description">To search in description or not</param>
        /// <param name="componentId">ComponentId for the search text</param>
        /// <param name="type">EntityTypes selected by the user to search</param>
        public ActionResult IncrementalSearch(string str, bool SearchAllTypes, bool Description, string componentId, string type)
        {
            AbstractUserContext context = ContextHolder.GetCurrentUserContext();
            FolderServiceClient service = ServiceHolder.FolderService;
            DataStructureServiceClient dataservice = ServiceHolder.DataStructureService;
            string[] alltypes = dataservice.GetAllFolderEntityTypes(context);

            // The entity type list is built in either branch. When SearchAllTypes is false, type
            // is a list of names separated by '*'.
            EntityTypeInfo[] entityTypes;
            if (SearchAllTypes)
            {
                entityTypes = alltypes.Select(t => new EntityTypeInfo { EntityTypeName = t }).ToArray();
            }
            else
            {
                string[] types = type.Split('*');
                entityTypes = types.Select(t => new EntityTypeInfo { EntityTypeName = t }).ToArray();
            }
            // The search is asked for 10 results starting at offset 0. The Take(10) below caps the
            // array again at the same size.
            PlatformEntityData[] result = service.SearchPlatformEntity(context, str, null, true, true, null, null, false, false, null, null, null, null, null, 10, 0);

            ViewData["componentId"] = componentId;
            ViewData["checkDescription"] = Description;
            ViewData["searchText"] = str;
            //To restrict the no of results(Top 10)
            PlatformEntityData[] FinalResult = result.Take(10).ToArray();
            return PartialView("~/Areas/HtmlPage/Views/Page/_IncrementalSearchPart.cshtml", FinalResult);
        }

        /// <summary>
        /// This method will return participants in a chat folder
        /// </summary>
        /// <param name="componentId">componentId for the search text</param>
        /// <param name="folderId">Id of the chat folder</param>
        public PartialViewResult refreshChatParticipantsView(string componentId, string folderId)
        {
            var userContext = ContextHolder.GetCurrentUserContext();

            ChatParticipant[] participants = ServiceHolder.ChatService.CurrentParticipants(userContext, folderId);

            ViewData["componentId"] = componentId;
            ViewData["folderId"] = folderId;
            return PartialView("~/Areas/HtmlPage/Views/Page/_ChatPartParticipantsView.cshtml", participants);
        }

        public PartialViewResult ChatMessageRefresh(string days, string chatID, string component, string userEmailIdd)
        {
            var userContext = ContextHolder.GetCurrentUserContext();

            int messageHistoryDaysInt = Convert.ToInt32(days);
            // The oldest date counts back whole days from midnight today, not from the current
            // time. For example, days = 3 requested on the 10th gives midnight on the 7th.
            DateTime oldestMessageDate = DateTime.Today.Subtract(TimeSpan.FromDays(messageHistoryDaysInt));

            ChatMessage[] chatMessages = null;

            // A positive day count loads only the recent window. Zero or a negative value loads
            // the whole history. A non-numeric value makes Convert.ToInt32 throw, and null
            // converts to 0.
            if (messageHistoryDaysInt > 0)
            {
                chatMessages = ServiceHolder.ChatService.GetMessageHistory(userContext, chatID, oldestMessageDate, DateUtilities.Now());
            }
            else
            {
                chatMessages = ServiceHolder.ChatService.GetMessageHistoryFromBeginning(userContext, chatID, DateUtilities.Now());
            }
            // The history flag is set only for exactly zero. A negative count loads the full
            // history without setting it.
            if (messageHistoryDaysInt == 0)
            {
                ViewData["IsHistoryAvailable"] = "none";
            }
            ViewData["oldestRequestedMessageDate"] = oldestMessageDate;
            ViewData["componentId"] = component;
            ViewData["folderId"] = chatID;
            ViewData["userEmailId"] = userEmailIdd;
            return PartialView("~/Areas/HtmlPage/Views/Page/_ChatPartMessageView.cshtml", chatMessages);
        }

        public ActionResult GetChatAction(string instanceID, string folderID, string actionEntityName, string actionEntityID, string ActionType, bool ShowDescription = false)
        {

            // An empty entity ID answers with a JSON string instead of the view. The client has to
            // handle both response shapes.
            if (String.IsNullOrWhiteSpace(actionEntityID))
                return Json("no actions provided", JsonRequestBehavior.AllowGet);

            var userContext = ContextHolder.GetCurrentUserContext();
            FolderServiceClient service = ServiceHolder.FolderService;
            EntityDescriptionAndActions descriptionAndActionsForAnyEntity;
            EntityDescriptionAndActions toReturn = new EntityDescriptionAndActions();
            List<ActionHeader> filteredActions = new List<ActionHeader>();

            // Actions are fetched only for the "Invite" type. For any other type the view gets an
            // empty action list and no description.
            if (ActionType == "Invite")
            {
                descriptionAndActionsForAnyEntity = service.GetDescriptionAndActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.ExecuteAction, EntityActionType.Invite }, actionEntityName, actionEntityID);

                // The service is asked for both execute and invite actions. Only headers whose Ca
                // equals the requested ActionType are kept.
                var InviteActions = descriptionAndActionsForAnyEntity.ActionHeaders.Where(s => s.Ca == ActionType);

                if (InviteActions.Any())
                {
                    filteredActions.AddRange(InviteActions.ToArray());
                }

                toReturn.Description = descriptionAndActionsForAnyEntity.Description;
            }

            toReturn.ActionHeaders = DoActionFiltering(filteredActions.ToArray());

            ViewData["MenuInstanceID"] = instanceID;
            ViewData["ActionEntityID"] = actionEntityID;
            ViewData["EntityTypeName"] = actionEntityName;
            ViewData["ReportInsatnceID"] = instanceID;
            ViewData["FolderID"] = folderID;
            ViewData["ShowDescription"] = ShowDescription;

            return View("~/Areas/HtmlPage/Views/Page/_ActionsAndDescription.cshtml", toReturn);
        }

        public void ChatDocumentDownload(string documentId)
        {
            FileData document = ServiceHolder.DocumentService.GetDocumentData(ContextHolder.GetCurrentUserContext(), documentId);
            var documentData = document.Contents;
            Response.ContentType = document.FileType;
            Response.AppendHeader("Content-Length", document.Length.ToString());
            // The file name is placed into the header without quotes. A name with spaces or
            // semicolons may be cut short by the browser.
            Response.AppendHeader("Content-Disposition", string.Format("attachment; filename={0}", document.FileName));
            Response.OutputStream.Write(documentData, 0, documentData.Length);
            Response.Flush();
        }

        public ActionResult GetReportRowDescriptionAndAction(string instanceID, string actionEntityName, string actionEntityID, string folderId, bool previewShowActions = true, string menuInstanceId = null, bool ShowDescription = true, bool ignoreNavigateToParent = true, string menuType = null, bool getActionsOfSpecificCategory = false, string filterActionCategoryName = null, string displayViewType = null)
        {
            // The generated ID has characters stripped that are invalid in a variable name, so the
            // view can use it as an identifier.
            if (string.IsNullOrWhiteSpace(menuInstanceId))
            {
                menuInstanceId = StringUtils.StripInvalidCharactersFromVariableName(Guid.NewGuid().ToString());
            }
            // An entity name with no ID means the entity could not be resolved, so the caller gets
            // a more specific message than when both are missing.
            if (String.IsNullOrWhiteSpace(actionEntityID))
            {
                if (!string.IsNullOrWhiteSpace(actionEntityName))
                {
                    return Json(string.Format("Could not fetch entity [{0}]", actionEntityName), JsonRequestBehavior.AllowGet);

                }
                else
                    return Json("no actions provided", JsonRequestBehavior.AllowGet);

            }

            // The value passed for ignoreNavigateToParent is always true here. The request
            // parameter of the same name is not forwarded.
            var actionsAndDescription = GetFilterdReportRowDescriptionAndAction(actionEntityName, actionEntityID, folderId, true, getActionsOfSpecificCategory, filterActionCategoryName);
            // A default grid action is looked for after filtering. The filter step removes
            // navigate headers marked as default grid actions, so only headers of other types can
            // still match.
            var hasDefaultAction = actionsAndDescription.ActionHeaders.FirstOrDefault(t => t.IsDefaultGridAction);
            ViewBag.hasAction = hasDefaultAction != null;
            ViewBag.previewShowAction = previewShowActions;
            ViewData["ActionEntityID"] = actionEntityID;
            ViewData["ReportInsatnceID"] = instanceID;
            ViewData["FolderID"] = folderId;
            ViewData["ShowDescription"] = ShowDescription;
            ViewData["MenuType"] = menuType;
            ViewData["MenuInstanceId"] = menuInstanceId;
            ViewData["EntityTypeName"] = actionEntityName;
            ViewData["displayViewType"] = displayViewType;

            if (displayViewType == "RightSide")
            {
                if (actionsAndDescription.IsImageProvider)
                {
                    try
                    {
                        var image = ServiceHolder.FolderService.GetImageForAnyEntity(ContextHolder.GetCurrentUserContext(), actionEntityName, actionEntityID, EntityImageType.ListView);
                        if (image != null)
                        {
                            // Only SVG images get a cache ID. Other image types are passed null.
                            ViewData["ThumbnailSource"] = image.GetImage(image.ImageType == ImageInfoType.SVG ? CreateEntityImageCacheId(actionEntityID, image.RawData, EntityImageType.ListView) : null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log log = new Log(typeof(PageController));
                        log.Error(ex);
                    }
                }
            }

            return View("~/Areas/HtmlPage/Views/Page/_ActionsAndDescription.cshtml", actionsAndDescription);
        }
        /// <summary>
        /// For example, ListView, entity "abc" and 512 bytes give "ListView-abc-512". A change in
        /// content size produces a new ID, but an edit that keeps the same size does not.
        /// </summary>
        private static string CreateEntityImageCacheId(string entityId, byte[] imageContent, EntityImageType imageType)
        {
            return string.Format("{0}-{1}-{2}", imageType, entityId, imageContent != null ? imageContent.Length : 0);
        }

        /// <summary>
        /// This method will reurn the Actions of the givenCategory
        /// </summary>
        /// <param name="actionCategory">This stands for entity action category provided</param>
        /// <param name="filterActions">This will filters the given actions and returns the actions of given category</param>
        /// <returns>Collecrion of ActionHeader</returns>
        private static ActionHeader[] FilterActionsOfGivenCategory(string actionCategory, IEnumerable<ActionHeader> filterActions)
        {
            // This returns null, not an empty array, when the category or the list is missing. The
            // caller only passes a non-empty category, but a null header list would then fail in
            // the Where that follows.
            if (filterActions != null && !string.IsNullOrEmpty(actionCategory))
            {
                // Matching is exact and case-sensitive. The results are sorted by name.
                return filterActions.Where(action => action.Category == actionCategory).OrderBy(s => s.Name).ToArray();
            }
            return null;
        }
        /// <summary>
        /// This method will return actios based on filteration. Ignors the Actions that has Default-Grid procesess.
        /// </summary>
        /// <param name="actionEntityName">This will be the entity name of the action</param>
        /// <param name="actionEntityID">This will be entityId of the action.</param>
        /// <param name="folderId">This will be parent folderId of the action</param>
        /// <param name="ignoreNavigateToParent">This will be used to ignore the Navigation process</param>
        /// <param name="getActionsOfSpecificCategory">This will be used to instuct whether to get Entity Action processes or GlobalActions</param>
        /// <param name="filterActionCategoryName">This will be the name of Global Action Category needs to be filterd</param>
        /// <returns>EntityDescriptionAndActions</returns>
        public EntityDescriptionAndActions GetFilterdReportRowDescriptionAndAction(string actionEntityName, string actionEntityID, string folderId, bool ignoreNavigateToParent = true, bool getActionsOfSpecificCategory = false, string filterActionCategoryName = null)
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            FolderServiceClient service = ServiceHolder.FolderService;

            //filter the Default grid Action
            EntityDescriptionAndActions descriptionAndActionsForAnyEntity = service.GetDescriptionAndActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.ExecuteAction }, actionEntityName, actionEntityID);
            // Every header that is not a navigate action is kept. A navigate action is dropped if
            // it points back to the parent folder, when that option is on, or if it is the default
            // grid action.
            Predicate<ActionHeader> includeitemspredicate = (item => {
                if (!(item is NavigateActionHeader))
                    return true;

                if (ignoreNavigateToParent)
                {
                    if (((NavigateActionHeader)item).FolderId == folderId)
                        return false;
                }

                return !item.IsDefaultGridAction;
            });

            // The category filter runs first, so the navigate filter and the client filtering only
            // see actions from that category.
            descriptionAndActionsForAnyEntity.ActionHeaders = getActionsOfSpecificCategory && !string.IsNullOrEmpty(filterActionCategoryName) ? FilterActionsOfGivenCategory(filterActionCategoryName, descriptionAndActionsForAnyEntity.ActionHeaders) : descriptionAndActionsForAnyEntity.ActionHeaders;
            descriptionAndActionsForAnyEntity.ActionHeaders = descriptionAndActionsForAnyEntity.ActionHeaders.Where(action => includeitemspredicate(action)).ToArray();
            // Mobile requests get their own filtering in place of the standard one.
            descriptionAndActionsForAnyEntity.ActionHeaders = IsMobileRequest ? FilterActionsMobile(descriptionAndActionsForAnyEntity.ActionHeaders) : DoActionFiltering(descriptionAndActionsForAnyEntity.ActionHeaders);

            return descriptionAndActionsForAnyEntity;
        }
        /// <summary>
        /// This method returns the filtered description and actions of the given entity for mobile clients.
        /// </summary>
        /// <param name="actionEntityName">This will be the entity name of the action</param>
        /// <param name="actionEntityID">This will be entityId of the action</param>
        /// <param name="folderId">This will be parent folderId of the action</param>
        /// <param name="ignoreNavigateToParent">This will be used to ignore the Navigation process</param>
        /// <returns>EntityDescriptionAndActions in JSON format.</returns>
        public ActionResult GetFilterdReportRowDescriptionAndActionForMobile(string actionEntityName, string actionEntityID, string folderId, bool ignoreNavigateToParent = true)
        {
            // ignoreNavigateToParent is accepted but not passed on, so the default of true always
            // applies.
            return Json(GetFilterdReportRowDescriptionAndAction(actionEntityName, actionEntityID, folderId), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This method will return all the Actinos tha finds in Actions json path
        /// </summary>
        /// <param name="instanceID">This will be report/process page instance id</param>
        /// <param name="actionEntityName">This will be entity name of the action</param>
        /// <param name="actionEntityID">This will be id of the entity</param>
        /// <param name="menuInstanceId">This will be instance id of Menu</param>
        /// <param name="ShowDescription">This will suggest us whether to show description or not</param>
        /// <param name="ignoreNavigateToParent">This will suggest to ignore Navigation processes back to parent</param>
        /// <param name="menuType">This will suggest us what menu should be displayed</param>
        /// <param name="previewShowActions">This will suggest us whether to show actions in preview or not</param>
        /// <returns> EntityDescriptionAndActions as JSONResult</returns>
        public ActionResult GetAllReportRowDescriptionAndAction(string instanceID, string actionEntityName, string actionEntityID, string menuInstanceId = null, bool ShowDescription = true, bool ignoreNavigateToParent = true, string menuType = null, bool previewShowActions = true)
        {
            if (string.IsNullOrWhiteSpace(menuInstanceId))
            {
                menuInstanceId = Guid.NewGuid().ToString();
                // A GUID string from ToString() has no braces, so only the hyphens are actually
                // removed. This gives a 32-character hex ID.
                menuInstanceId = menuInstanceId.Replace("{", "").Replace("}", "").Replace("-", "");
            }

            if (String.IsNullOrWhiteSpace(actionEntityID))
                return Json("no actions provided", JsonRequestBehavior.AllowGet);

            var userContext = ContextHolder.GetCurrentUserContext();
            FolderServiceClient service = ServiceHolder.FolderService;
            EntityDescriptionAndActions descriptionAndActionsForAnyEntity = null;

            try
            {
                //filter the Default grid Action
                descriptionAndActionsForAnyEntity = service.GetDescriptionAndActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.ExecuteAction }, actionEntityName, actionEntityID);
            }
            catch (Exception)
            {
                //This is a stop gap measure to prevent the error from breaking the menu completely.
            }

            if (descriptionAndActionsForAnyEntity != null)
                descriptionAndActionsForAnyEntity.ActionHeaders = DoActionFiltering(descriptionAndActionsForAnyEntity.ActionHeaders);
            ViewBag.previewShowAction = previewShowActions;
            ViewData["ActionEntityID"] = actionEntityID;
            ViewData["ReportInsatnceID"] = instanceID;
            ViewData["ShowDescription"] = ShowDescription;
            ViewData["MenuType"] = menuType;
            ViewData["MenuInstanceId"] = menuInstanceId;
            ViewData["EntityTypeName"] = actionEntityName;
            return View("~/Areas/HtmlPage/Views/Page/_ActionsAndDescription.cshtml", descriptionAndActionsForAnyEntity);
        }
    }
}
