/*
 * Chooses how report data is loaded for grid and tile views, saves report definitions and
 * snapshots through the report view service, and filters action lists for the page. Report state
 * is shared through ControlDataCache, keyed by the report context id, whose entries hold a
 * ReportContextInfo with the current ReportViewContext and its configuration. Every service call
 * takes the current user context from ContextHolder. Saving runs first, then view info is rebuilt
 * from the saved configuration, then the report is loaded again. That order is what lets the
 * reloaded page show the saved state.
 */
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Report;
using TorveNor.ServiceLayer.Services.Report.Settings;
using TorveNor.ServiceLayer.Services.User;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Helpers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        /// <summary>
        /// The entry point controller method for any grid cell
        /// </summary>
        [CompressContent]
        public ActionResult RenderCellsView(LoadReportDataModel model)
        {
            // Initialize cells view model
            ReportContextInfo contextInfo = null;

            // Check if it is update report
            if (model.IsUpdateReport)
            {
                // The branches are checked in a fixed priority: update, then refresh, then drill
                // down, and only otherwise a plain load. A model with several flags set is
                // therefore handled as the first one that matches.
                contextInfo = this.UpdateReportData(model, ReportTextOutputType.HtmlGrid);
            }
            else
            {
                // Check if it a data refresh
                if (model.IsRefresh)
                {
                    contextInfo = this.RefreshReportData(model, ReportTextOutputType.HtmlGrid);
                }
                else
                {
                    // Check if it is a drill down
                    if (model.IsDrillDown)
                    {
                        // A drill down reloads through the intersection loader, using the existing
                        // context id, the requested page and the client's configuration rather
                        // than the report id.
                        contextInfo = this.LoadReportWithIntersectionData(model.PageIndex, model.ReportContextId, ReportTextOutputType.HtmlGrid, model.Configuration);
                    }
                    else
                    {
                        // Load the report
                        contextInfo = this.LoadReportdata(model);
                    }
                }
            }

            // A loader may return null or a context without a view context. The page index is then
            // not copied, and the view is still rendered with whatever model came back.
            if (contextInfo != null && contextInfo.ReportViewContext != null)
            {
                // The requested page is stamped onto the view context so the grid view renders the
                // page the client asked for. This holds even when a loader produced the context
                // for another page.
                contextInfo.ReportViewContext.PageIndex = model.PageIndex;
            }

            #region used by PAD
            ViewBag.InstanceId = model.InstanceId;
            // An empty or null message falls back to the fixed text, so the view always has
            // something to show when there are no rows.
            ViewBag.NoDataMessage = !string.IsNullOrEmpty(model.NoDataMessage) ? model.NoDataMessage : "No data to display";
            ViewBag.NoDataMessageClass = model.NoDataMessageCssClass;
            ViewBag.ShowActionBar = model.ShowActionBar;
            #endregion

            return View("~/Areas/HtmlPage/Views/Page/_ReportCellsView.cshtml", contextInfo);
        }

        /// <summary>
        /// Entry point controller method to open "Save Report" dialog
        /// </summary>
        /// <returns></returns>
        public ActionResult OpenSaveReportDefinitionDialog(string instanceId, string reportName, string reportContextId)
        {
            ViewData["InstanceId"] = instanceId;
            ViewData["ReportName"] = reportName;
            ViewData["ReportContextId"] = reportContextId;

            return View("~/Areas/HtmlPage/Views/Page/_SaveReportDialog.cshtml");
        }


        /// <summary>
        /// A action called from "Save Report" dialog to save the changes made to the report.
        /// After the report updates it loads the report again with the saved report.
        /// </summary>
        /// <returns></returns>
        public ActionResult OnSaveReport(ReportViewModel model, string ReportName, string saveReportMode, string ReportContextId)
        {
            // Blank or whitespace ids fall back to the defaults carried on the model. For example,
            // ReportID " " with DefaultReportID "r1" gives "r1".
            var reportId = !string.IsNullOrWhiteSpace(model.ReportID) ? model.ReportID : model.DefaultReportID;
            var folderId = !string.IsNullOrWhiteSpace(model.FolderId) ? model.FolderId : model.DefaultFolderID;
            var ctx = ContextHolder.GetCurrentUserContext();

            // Enum.Parse needs an exact, case-sensitive member name of SaveReportMode and throws
            // on any other text, before anything is saved.
            var selectedMode = (SaveReportMode)Enum.Parse(typeof(SaveReportMode), saveReportMode);

            ReportViewContext reportViewContext = null;

            // The cached entry, when present, holds the configuration the user has changed on the
            // page, so that configuration is what gets saved.
            ControlDataModel controlDataModel = ControlDataCache.GetControlData(ReportContextId);

            if (controlDataModel != null)
            {
                ReportContextInfo reportContextInfo = null;

                reportContextInfo = (ReportContextInfo) controlDataModel.Model;

                reportViewContext = reportContextInfo.ReportViewContext;
            }
            else
            {
                // With no cache entry, only the context id is known. Configuration stays null, so
                // the rebuild below is skipped and the report reloads by its ids alone.
                reportViewContext = new ReportViewContext();
                reportViewContext.ContextId = ReportContextId;
            }
            ReportViewContext updateViewInfo = null;
            // A mode outside the three cases saves nothing and leaves updateViewInfo null, so the
            // reload uses the original ids.
            switch (selectedMode)
            {
                // Overwriting returns no context, so the report and folder ids stay as they were.
                case SaveReportMode.OverrideCurrentReport:
                    SaveReportDefinition(reportViewContext);
                    break;
                case SaveReportMode.SaveAsInSharedFolder:
                    updateViewInfo = this.SaveAsReportDefinition(reportViewContext, ReportName, true);
                    break;
                case SaveReportMode.SaveAsMyCopy:
                    updateViewInfo = this.SaveAsReportDefinition(reportViewContext, ReportName, false);
                    break;
            }
            // Only a save-as yields a new report; its id replaces the current one so the reload
            // shows the copy. The folder id is replaced too, since the copy may land in another
            // folder.
            if (updateViewInfo != null && updateViewInfo.ReportId != null && updateViewInfo.FolderId != null)
            {
                reportId = updateViewInfo.ReportId;
                folderId = updateViewInfo.FolderId;
            }

            // Rebuilding the view info from the saved configuration puts the model's ids, paging
            // and configuration in line with what was just stored.
            if (reportViewContext.Configuration != null)
            {
                // Page 0 is requested, so after a save the report always starts again at its first
                // page.
                updateViewInfo = ServiceHolder.ReportViewService.BuildReportViewInfo(ctx,
                                     reportId,
                                     folderId,
                                     null, // This should NOT include the instance id, because these pages "share" ability to open reports
                                     null,
                                     reportViewContext.Configuration,
                                     0,
                                     ReportTextOutputType.EnumReader);

                if (updateViewInfo != null)
                {
                    model.ReportID = updateViewInfo.ReportId;
                    model.FolderId = updateViewInfo.FolderId;
                    model.IsGridViewEnabled = true;
                    model.ReportViewContext = updateViewInfo;
                    model.ReportViewConfiguration = updateViewInfo.Configuration;
                    // Rows per page is copied only when the configuration sets it; otherwise the
                    // model keeps its current value.
                    if (updateViewInfo.Configuration.RowsPerPage.HasValue)
                        model.NumberOfRowsPerPage = updateViewInfo.Configuration.RowsPerPage.Value;
                }
            }

            // The compact model carries the possibly replaced ids into LoadReport, which renders
            // the saved or copied report with the default view.
            var report = new ReportCompactModel
            {
                ReportId = reportId, 
                ReportTextOutputType = ReportViews.Default,
                ReportViewerPart = model.InitialData,
                FolderId = folderId,
                InstanceId = model.InstanceID
            };

            return LoadReport(report);
        }

        /// <summary>
        /// Writes the context's current configuration over the report the context was opened from,
        /// identified by the context id.
        /// </summary>
        public void SaveReportDefinition(ReportViewContext reportViewContext)
        {
            ReportViewServiceClient service = ServiceHolder.ReportViewService;
            AbstractUserContext ctx = ContextHolder.GetCurrentUserContext();
            service.SaveReport(ctx, reportViewContext.ContextId, reportViewContext.Configuration);
        }


        /// <summary>
        /// Stores the configuration as a new report under the given name. The shared flag selects
        /// the shared folder rather than a personal copy, and the returned context carries the new
        /// report and folder ids.
        /// </summary>
        public ReportViewContext SaveAsReportDefinition(ReportViewContext reportViewContext, string name, bool shared)
        {
            ReportViewServiceClient service = ServiceHolder.ReportViewService;
            AbstractUserContext ctx = ContextHolder.GetCurrentUserContext();
            return service.SaveReportAs(ctx, reportViewContext.ContextId, name, reportViewContext.Configuration, shared);
        }

        public void SaveReportSnapshot(string reportContextId, string snapShotName)
        {
            try
            {
                ReportViewServiceClient service = ServiceHolder.ReportViewService;
                // A snapshot name already used for this report context is rejected by throwing, so
                // an existing snapshot is never overwritten.
                Boolean isExist = service.ReportViewSnapshotExists(ContextHolder.GetCurrentUserContext(), reportContextId, snapShotName);
                if (isExist)
                    throw new Exception(string.Format("Report have the snapshot with name {0}", snapShotName));
                service.SaveReportViewSnapshot(ContextHolder.GetCurrentUserContext(), reportContextId, snapShotName);
            }
            catch (Exception)
            {
                throw new Exception(string.Format("Report have the snapshot with name {0}", snapShotName));
            }
        }


        /// <summary>
        /// The argument is a JSON array of action objects. JavaScriptSerializer turns it into
        /// BaseActionType instances before filtering.
        /// </summary>
        public BaseActionType[] GetFilteredAction(string action)
        {

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            BaseActionType[] actions = serializer.Deserialize<BaseActionType[]>(action);

            // The BaseActionType[] argument binds to the instance overload, which filters on
            // MvcActionHandler, not on the ActionHeader fields.
            actions = DoActionFiltering(actions);

            return actions;

        }

        /// <summary>
        /// Builds a new array and leaves the input untouched. An action is kept only when both
        /// conditions below hold.
        /// </summary>
        public static ActionHeader[] DoActionFiltering(ActionHeader[] actions)
        {
            bool isMobile = Helpers.Helpers.IsMobileOrMobileTablet();
            List<ActionHeader> list = new List<ActionHeader>();
            // A null input gives an empty array rather than null, so callers can enumerate the
            // result directly.
            if (actions != null)
            {
                foreach (ActionHeader a in actions)
                {
                    // AllowSingleActions must be true and HT must contain an upper-case "H". For
                    // example, an action with HT "HT" and AllowSingleActions true is kept, while
                    // HT "T" is dropped.
                    if (a.AllowSingleActions)
                    {
                        if (a.HT.Contains("H"))
                        {
                            list.Add(a);
                        }
                    }
                }
            }
            return list.ToArray();
        }


        /// <summary>
        /// The "MvcActionHandler" check is not shared with the ActionHeader filter above, because
        /// the BaseActionType has the MvcActionHandler for the custom action (which this queries against), but the ActionHeader doesn't.
        /// The ActionHeader also doesn't expose several of the getters the filter requires, and the two types
        /// cannot be cast to each other, so the filtering is kept as two almost identical methods.
        /// </summary>
        /// <param name="actions"></param>
        /// <returns></returns>
        public BaseActionType[] DoActionFiltering(BaseActionType[] actions)
        {
            List<BaseActionType> list = new List<BaseActionType>();
            bool isMobile = IsMobileRequest;
            // The input must not be null here, because foreach over a null array throws. Order is
            // preserved and only actions that have an MvcActionHandler remain.
            foreach (var a in actions)
            {
                if (a.MvcActionHandler != null)
                {
                    list.Add(a);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Reads a single position in the Flg string and treats the character '1' there as true.
        /// </summary>
        public static bool IsCreateElementAction(ActionHeader action)
        {
            // The length check needs at least nine characters, so index 8 exists. For example,
            // "000000001" returns true, while "00000001" (eight characters) returns false without
            // indexing.
            if (!string.IsNullOrEmpty(action.Flg) && action.Flg.Length > 8)
            {
                return action.Flg.ElementAt(8) == '1';
            }
            return false;
        }

        private static object CloneObject(object o, bool appendSl = true)
        {
            Type t = o.GetType();

            PropertyInfo[] props = t.GetProperties();

            Object p = t.InvokeMember("", System.Reflection.BindingFlags.CreateInstance, null, o, null);
            foreach (PropertyInfo pi in props)
            {
                if (pi.CanWrite)
                {
                    if (appendSl && (pi.Name == "Nm" || pi.Name == "Name" || pi.Name == "ActionGroupName"))
                        pi.SetValue(p, pi.GetValue(o, null) + " [SL]", null);
                    else
                        pi.SetValue(p, pi.GetValue(o, null), null);
                }
            }

            return p;

        }



        /// <summary>
        /// The entry point controller for rendering the reports that have the View Style set as Tile.
        /// </summary>
        public ActionResult RenderTilesView(LoadReportDataModel model)
        {
            AbstractUserContext ctx = ContextHolder.GetCurrentUserContext();
            ReportViewServiceClient service = ServiceHolder.ReportViewService;
            TorveNor.Design.Report.Tiles.Tile[] tiles = null;

            // Each path below must assign contextInfo, because its ReportViewContext receives the
            // tiles after the branches.
            ReportContextInfo contextInfo;
            // Check if it is update report
            if (model.IsUpdateReport)
            {
                contextInfo = this.UpdateReportData(model, ReportTextOutputType.HtmlTileView);
            }
            else
            {
                // With a known context id, the cached context is reused. Otherwise the service
                // rebuilds view info for that id with an empty configuration at page 0.
                if (!string.IsNullOrEmpty(model.ReportContextId))
                {
                    ControlDataModel controlDataModel = ControlDataCache.GetControlData(model.ReportContextId);

                    if (controlDataModel != null)
                    {
                        ReportContextInfo reportContextInfo = null;

                        reportContextInfo = (ReportContextInfo)ControlDataCache.GetControlData(model.ReportContextId).Model;
                        contextInfo = reportContextInfo;
                        tiles = reportContextInfo.ReportViewContext.Tiles;
                    }
                    else
                    {
                        ReportViewConfiguration config = new ReportViewConfiguration();
                        ReportViewContext info = service.UpdateReportViewInfo(ctx, model.ReportContextId, config, 0, ReportTextOutputType.EnumReader);
                        contextInfo = new ReportContextInfo(info);
                    }
                }
                else
                {
                    ReportViewConfiguration config = new ReportViewConfiguration();
                    // Without a context id, a new report view is built from the report and folder
                    // ids with an empty configuration.
                    ReportViewContext configuration = service.BuildReportViewInfo(ctx, model.ReportId, model.FolderId, null, null, config, 0, ReportTextOutputType.EnumReader);
                    // The new context id is written back onto the model so the tile fetch and the
                    // ViewData values below refer to this new context.
                    model.ReportContextId = configuration.ContextId;

                    contextInfo = new ReportContextInfo(configuration);
                }
            }

            // Tiles are always fetched fresh from the service for the context id, replacing any
            // tiles read from the cache. They are also stored on the context so it holds the same
            // array.
            tiles = service.GetTiles(ctx, model.ReportContextId);
            contextInfo.ReportViewContext.Tiles = tiles;
            ViewData["TileType"] = "Entity Type Short Name";
            ViewData["ReportId"] = model.ReportId;
            ViewData["FolderId"] = model.FolderId;
            ViewData["reportContextId"] = model.ReportContextId;
            ViewData["instanceId"] = model.InstanceId;

            // The view gets the tile array itself as its model. Report, folder, context and
            // instance ids reach it through ViewData.
            return View("~/Areas/HtmlPage/Views/Page/_TileReportViewerView.cshtml", tiles);
        }
        /// <summary>
        /// The entry point controller for rendering the reports that have the View Style set as Tile for Mobile.
        /// </summary>
        public ActionResult RenderTilesViewForMobile(ReportViewerPartCompactModel model)
        {
            AbstractUserContext ctx = ContextHolder.GetCurrentUserContext();

            // The mobile path does no loading or caching. It reads tiles for the given context id
            // and wraps them with the "NoSort" setting for the compact mobile view.
            var tiles = ServiceHolder.ReportViewService.GetTiles(ctx, model.ContextId);
            var compactTilesViewModel = new Models.CompactTileViewModel(tiles, "NoSort", model);

            return View("~/Areas/HtmlPage/Views/Page/_TileReportViewerView.mobile.cshtml", compactTilesViewModel);
        }

        public ActionResult RenderCompactTagsView(string entityId, string entityTypeName, string shortTypeName)
        {
            // The entity values travel to the view only through ViewData, together with the render
            // type that selects the manage-tags action handler.
            ViewData["EntityId"] = entityId;
            ViewData["EntityTypeName"] = entityTypeName;
            ViewData["ShortTypeName"] = shortTypeName;
            ViewData["CompactTagRenderType"] = CompactTagRenderType.ManageTagsActionHandler;

            return View("~/Areas/HtmlPage/Views/Page/_CompactTagsView.cshtml");
        }
    }
}
