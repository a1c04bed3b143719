/*
 * Renders the description and action menu for a single report row's entity. InvokeAsync fills in a
 * missing menu instance id and returns plain text when no entity id is given. Otherwise it calls
 * GetFilterdReportRowDescriptionAndAction, which fetches the entity's MVC actions from
 * FolderService and narrows them in a fixed order: optional category filter, navigation predicate,
 * then mobile or desktop filtering. The result then drives ViewBag and ViewData values and an
 * optional thumbnail before _ActionsAndDescription is rendered.
 */
using JalroTia.Models;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using RalroRel.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace JalroTia.ViewComponents
{
    public class ReportRowDescriptionAndActionViewComponent : ViewComponent
    {
        private readonly FolderService folderService;
        private readonly ContextHolder contextHolder;
        private readonly ImageInfoExtension imageInfoExtension;
        private readonly DeviceUtilities deviceUtilities;

        public ReportRowDescriptionAndActionViewComponent(ContextHolder contextHolder, FolderService folderService, ImageInfoExtension imageInfoExtension, DeviceUtilities deviceUtilities)
        {
            this.folderService = folderService;
            this.contextHolder = contextHolder;
            this.imageInfoExtension = imageInfoExtension;
            this.deviceUtilities = deviceUtilities;
        }

        public async Task<IViewComponentResult> InvokeAsync(ReportRowDescriptionAndActionModel reportRowDescriptionAndActionModel)
        {
            // When the id is blank, a new GUID string passed through
            // StripInvalidCharactersFromVariableName is written back onto the incoming model.
            if (string.IsNullOrWhiteSpace(reportRowDescriptionAndActionModel.MenuInstanceId))
                reportRowDescriptionAndActionModel.MenuInstanceId = Guid.NewGuid().ToString().StripInvalidCharactersFromVariableName();
            // Without an entity id no service call is made: the reply names the entity when
            // ActionEntityName is set, for example "Could not fetch entity [Order]", and otherwise
            // says no actions were provided.
            if (string.IsNullOrWhiteSpace(reportRowDescriptionAndActionModel.ActionEntityID))
            {
                if (!string.IsNullOrWhiteSpace(reportRowDescriptionAndActionModel.ActionEntityName))
                    return Content("Could not fetch entity [" + reportRowDescriptionAndActionModel.ActionEntityName + "]");
                else
                {
                    return Content("no actions provided");
                }
            }
            
            EntityDescriptionAndActions entityDescriptionAndActions = await GetFilterdReportRowDescriptionAndAction(reportRowDescriptionAndActionModel);

            if (!string.IsNullOrEmpty(reportRowDescriptionAndActionModel.CustomDescription))
            {
                // A custom description overrides the service's one after URL decoding, e.g.
                // "Sales%20Q1" becomes "Sales Q1".
                entityDescriptionAndActions.Description = WebUtility.UrlDecode(reportRowDescriptionAndActionModel.CustomDescription); ;
            }

            // This runs on the already filtered list, where default-grid NavigateActionHeaders
            // have been removed by the predicate, so a match here is never a navigate action.
            ActionHeader displayAction = entityDescriptionAndActions.ActionHeaders.FirstOrDefault(t => t.IsDefaultGridAction);
            ViewBag.hasAction = displayAction != null;
            ViewBag.previewShowAction = reportRowDescriptionAndActionModel.PreviewShowActions;
            ViewData["ActionEntityID"] = reportRowDescriptionAndActionModel.ActionEntityID;
            ViewData["ReportInsatnceID"] = reportRowDescriptionAndActionModel.InstanceId;
            ViewData["FolderID"] = reportRowDescriptionAndActionModel.FolderId;
            ViewData["ShowDescription"] = reportRowDescriptionAndActionModel.ShowDescription;
            ViewData["MenuType"] = reportRowDescriptionAndActionModel.MenuType;
            ViewData["MenuInstanceId"] = reportRowDescriptionAndActionModel.MenuInstanceId;
            ViewData["EntityTypeName"] = reportRowDescriptionAndActionModel.ActionEntityName;
            ViewData["displayViewType"] = reportRowDescriptionAndActionModel.DisplayViewType;

            // A thumbnail is fetched only for the "RightSide" display type and only when the
            // entity reports itself as an image provider.
            if (reportRowDescriptionAndActionModel.DisplayViewType == "RightSide" && entityDescriptionAndActions.IsImageProvider)
            {
                try
                {
                    var imageInfo = folderService.GetImageForAnyEntity(contextHolder.GetCurrentUserContext(),
                        reportRowDescriptionAndActionModel.ActionEntityName, reportRowDescriptionAndActionModel.ActionEntityID, TorveNor.ServiceLayer.EntityImageType.Icon);

                    if (imageInfo != null)
                    {
                        // A cache id is built only for RawData images from the entity id and raw
                        // bytes; other image types pass null.
                        ViewData["ThumbnailSource"] = imageInfoExtension.GetImage(imageInfo,
                            imageInfo.ImageType == TorveNor.ServiceLayer.Services.Image.ImageInfoType.RawData ? PageController.CreateEntityImageCacheId(reportRowDescriptionAndActionModel.ActionEntityID, imageInfo.RawData, EntityImageType.Icon) : null);
                    }
                }
                catch (Exception ex)
                {
                    // Image failures are logged under PageController's type and the view still
                    // renders, just without ThumbnailSource.
                    var log = new Log(typeof(PageController));
                    log.Error(ex);
                }
            }
            return View("~/Areas/HtmlPage/Views/Page/_ActionsAndDescription.cshtml", entityDescriptionAndActions);
        }
        public async Task<EntityDescriptionAndActions> GetFilterdReportRowDescriptionAndAction(ReportRowDescriptionAndActionModel reportRowDescriptionAndActionModel)
        {
            var currentContext = contextHolder.GetCurrentUserContext();
            var entityDescriptionAndActions = folderService.GetDescriptionAndActionsForAnyEntity(currentContext, new [] { EntityActionType.Mvc }, reportRowDescriptionAndActionModel.ActionEntityName, reportRowDescriptionAndActionModel.ActionEntityID);
            // Non-navigate actions always pass. A navigate action is dropped when it is a default
            // grid action. It is also dropped when IgnoreNavigateToParent is set and its FolderId
            // equals the model's FolderId. For example, with folder "F1" and the flag set, a
            // navigate to "F1" is dropped and one to "F2" is kept.
            Predicate<ActionHeader> includeitemspredicate = delegate (ActionHeader item)
            {
                return item is NavigateActionHeader ?
                (!reportRowDescriptionAndActionModel.IgnoreNavigateToParent || ((NavigateActionHeader)item).FolderId != reportRowDescriptionAndActionModel.FolderId) && !((NavigateActionHeader)item).IsDefaultGridAction
                : true;
            };
            // Category filtering applies only when requested and a category name is given; it also
            // sorts the matches by Name.
            entityDescriptionAndActions.ActionHeaders = reportRowDescriptionAndActionModel.GetActionsOfSpecificCategory && !string.IsNullOrEmpty(reportRowDescriptionAndActionModel.FilterActionCategoryName) ?
                FilterActionsOfGivenCategory(reportRowDescriptionAndActionModel.FilterActionCategoryName, entityDescriptionAndActions.ActionHeaders) : entityDescriptionAndActions.ActionHeaders;
            entityDescriptionAndActions.ActionHeaders = entityDescriptionAndActions.ActionHeaders.Where(action => includeitemspredicate(action)).ToArray();
            // Mobile devices and tablets use FilterActionsMobile; all other devices use
            // DoActionFiltering, which keeps the incoming order.
            entityDescriptionAndActions.ActionHeaders = deviceUtilities.IsMobileOrMobileTablet() ? FilterActionsMobile(entityDescriptionAndActions.ActionHeaders) : DoActionFiltering(entityDescriptionAndActions.ActionHeaders);

            return entityDescriptionAndActions;
        }
        /// <summary>
        /// Returns null for null input. Otherwise it keeps actions that are neither create-element
        /// nor preview actions, have "M" in HT and allow single actions, and have "1" as the third
        /// character of Flg, sorted by Name. A null Flg yields null, which fails the comparison and
        /// excludes the action.
        /// </summary>
        public ActionHeader[] FilterActionsMobile(System.Collections.Generic.IEnumerable<ActionHeader> filterActions)
        {
            if (filterActions == null)
            {
                return null;
            }

            return filterActions.Where((ActionHeader action) => !action.IsCreateElementAction &&
                !action.IsViewElementPreviewAction && action.HT.Contains("M") && action.AllowSingleActions && action.Flg?.Substring(2, 1) == "1").OrderBy(s => s.Name).ToArray();

        }
        /// <summary>
        /// Keeps actions that allow single actions and have "H" in HT, in their original order; a
        /// null array yields an empty array rather than null.
        /// </summary>
        public static ActionHeader[] DoActionFiltering(ActionHeader[] actions)
        {
#nullable disable
            var filteredActions = new System.Collections.Generic.List<ActionHeader>();

            if (actions != null)
            {
                foreach (ActionHeader action in actions)
                {
                    if (action.AllowSingleActions && action.HT.Contains("H"))
                    {
                        filteredActions.Add(action);
                    }
                }
            }

            return filteredActions.ToArray();
#nullable enable
        }
        /// <summary>
        /// Compares Category with exact ordinal string equality and sorts the survivors by Name.
        /// </summary>
        public ActionHeader[] FilterActionsOfGivenCategory(string actionCategory, System.Collections.Generic.IEnumerable<ActionHeader> filterActions)
        {
            if (filterActions != null && !string.IsNullOrEmpty(actionCategory))
            {
                return filterActions.Where((ActionHeader action) => action.Category == actionCategory).OrderBy(s => s.Name).ToArray();
            }

            // Reached when the action list is null or the category is null or empty.
            return null;
        }
    }
}
