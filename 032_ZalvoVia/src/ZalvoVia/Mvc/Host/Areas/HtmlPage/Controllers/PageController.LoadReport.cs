/*
 * Builds the server side of a report viewer. LoadReport turns a posted ReportCompactModel into a
 * ReportViewCommonModel and asks the report view service for a report context. UpdateReport and
 * UpdateReportGridView instead rebuild that model against a report context id the client already
 * holds. Posted JSON sort and group lists are folded into a ReportViewConfiguration, through
 * BuildReportConfiguration when column info is present and directly otherwise. Each built
 * ReportContextInfo is stored in ControlDataCache under its context id, and the later data calls
 * read it back from there, so a load or update has to come first. Page indexes are lowered by one
 * and clamped at zero before every service call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Welnotec.Components.Page.ReportViewer;
using System.Web.Script.Serialization;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.Design.Report;
using ZalvoVia.Security;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        #region LoadReport
        /// <summary>
        /// Main load action. It builds the viewer model from the posted part and request fields,
        /// loads a report context from the service and caches it. It then renders one of three
        /// views: the header view when no report id is set, the common viewer view otherwise, or
        /// the error view when any step throws.
        /// </summary>
        public ActionResult LoadReport(ReportCompactModel rcm)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var reportViewer = rcm.ReportViewerPart;
            ReportViewCommonModel model = new ReportViewCommonModel(reportViewer);

            try
            {
                // A null SortBy leaves sorts null here, but the loop below always turns sorts into
                // an array, empty when nothing was sent, so the Length checks further down never
                // see null.
                string[] sorts = rcm.SortBy != null ? serializer.Deserialize<string[]>(rcm.SortBy) : null;
                List<string> transformedSorts = new List<string>();
                if (sorts is not null)
                {
                    foreach (string sortColm in sorts)
                    {
                        transformedSorts.Add(GetActualFieldname(sortColm));
                    }
                }
                //transforming friendly name to field name
                sorts = transformedSorts.ToArray();


                // As with sorts, groups ends up an empty array rather than null when GroupBy is
                // missing.
                string[] groups = rcm.GroupBy != null ? serializer.Deserialize<string[]>(rcm.GroupBy) : null;
                List<string> transformedGroups = new List<string>();
                if (groups is not null)
                {
                    foreach (string groupCol in groups)
                    {
                        transformedGroups.Add(GetActualFieldname(groupCol));
                    }
                }
                //transforming friendly name to field name
                groups = transformedGroups.ToArray();


                // Designer settings are fetched for the current user context on every load.
                TorveNor.Design.DesignerSettings designerSettings = ServiceHolder.PortalSettingsService.GetDesignerSettings(ContextHolder.GetCurrentUserContext());
                model.DesignerSettings = designerSettings;
                // The ReportContextInfo is built from the part first, so its Configuration can be
                // read and filled in below before the service load.
                model.ReportContextInfo = new ReportContextInfo(reportViewer);
                model.ReportViewerModel.ComponentId = rcm.ComponentId;
                model.ReportContextInfo.ReportViewContext.FolderId = rcm.FolderId;
                model.ReportViewerModel.InstanceId = rcm.InstanceId;
                model.ReportViewerModel.FolderId = rcm.FolderId;
                model.ReportViewerModel.ReportId = rcm.ReportId;
                string[] vals = { "Data", "Rich Text", "Text List", "Matrix", "Layout Based View", "Calendar", "Tiles", "Charts" };
                // Keeps each selected view whose name contains one of the labels above, ordered by
                // the label list rather than by the selection; for example, selected views
                // ["Charts","Data"] give ["Data","Charts"].
                var res = vals.SelectMany(a2 => reportViewer.SelectedReportViews, (a2, a1) => new { a1, a2 }).Where(a => a.a1.Contains(a.a2)).Select(a => a.a1).ToList();
                // The requested output type is turned into a display name, which must equal one of
                // the kept views exactly; otherwise the mode falls back to "Data", so a Calendar
                // request on a viewer without Calendar selected opens in Data.
                model.ReportViewerModel.DefaultMode = res.FirstOrDefault(s => s.Equals(ReportHeaderModel.GetReportDisplayMode(rcm.ReportTextOutputType))) ?? "Data";
                
                model.ReportViewerModel.SelectedReportViews = reportViewer.SelectedReportViews;
                model.ReportViewerModel.IsDrillDown = false;
                model.ReportViewerModel.ShouldLoadTree = rcm.ShouldLoadTree;
                if (!String.IsNullOrWhiteSpace(rcm.Columns))
                {
                    // Client-sent columns replace the configuration's columns, and
                    // BuildReportConfiguration then writes sort directions onto them.
                    model.ReportContextInfo.Configuration.Columns = serializer.Deserialize<ReportColumnInfo[]>(rcm.Columns);
                }
                //We use the columns that the ReportViewer has, either from the Update View Config menu or the Developer settings.
                //From either way we want the GetReport to use these configurations.
                //This will be used later from the LoadReportData Request to load the right footer aggregator information for this.
                if (model.ReportContextInfo.Configuration != null)
                {
                    if (model.ReportContextInfo.Configuration.Columns != null)
                    {
                        // BuildReportConfiguration returns the same configuration instance it was
                        // given, so afterwards the view context and ReportContextInfo share one
                        // configuration object.
                        model.ReportContextInfo.ReportViewContext.Configuration = BuildReportConfiguration(model.ReportContextInfo.Configuration, groups, sorts);
                    }
                    else
                    {
                        if (groups.Length > 0)
                        {
                            //there was no configuration so we need to set the group by. but we also want to set the sorting direction of the groups.
                            var sortResults = groups.SelectMany(a2 => sorts, (a2, a1) => new { a1, a2 }).Where(a => a.a1.Contains(a.a2)).Select(a => a.a1);
                            // Grouped sort entries come first, then the rest, with duplicates
                            // dropped: groups ["Region"] and sorts ["Amount@desc","Region@asc"]
                            // give ["Region@asc","Amount@desc"]. The match is by substring, so a
                            // group name found inside another field's entry also pulls that entry
                            // forward.
                            model.ReportContextInfo.Configuration.Sorts = groups.Length == 0 ? sorts : sortResults!.Union(sorts!).ToArray();
                            // An empty sort list is stored as null rather than as an empty array,
                            // the same rule BuildReportConfiguration keeps.
                            if (model.ReportContextInfo.Configuration.Sorts is not null && model.ReportContextInfo.Configuration.Sorts.Length == 0) model.ReportContextInfo.Configuration.Sorts = null;
                            model.ReportContextInfo.Configuration.Groups = groups.Length == 0 ? null : groups.ToArray();
                        }
                        else if (sorts.Length > 0)
                        {
                            //sort parameter sent, overwrite anything else with sort
                            model.ReportContextInfo.Configuration.Sorts = sorts;
                        }
                    }
                    // A null filter string keeps whatever filter values the configuration already
                    // had.
                    if (rcm.SerializedFilters is not null) model.ReportContextInfo.Configuration.FilterValues = rcm.SerializedFilters;

                    //We think this is here basically for the cases that you have a dashboard with a report contained so that whenever you move a row you also want to 
                    //move the rest of the reports at least the ones that are relevant and in this case we want to save the grid settings if save settings are setted as Save for page context.
                    //Other cases we avoid not saving to save grid settings.
                    model.ReportContextInfo.Configuration.PageContextId = rcm.PageContextId;
                    // Any save mode other than DoNotSave turns grid saving on; only SaveAlways
                    // also sets the any-folder flag.
                    model.ReportContextInfo.Configuration.SaveGridSettings = reportViewer.SaveGridSettingsMode != SettingsSaveMode.DoNotSave;
                    model.ReportContextInfo.Configuration.SaveGridSettingsForAnyFolder = reportViewer.SaveGridSettingsMode == SettingsSaveMode.SaveAlways;
                    // The configuration takes the part's ComponentId, while ReportViewerModel
                    // keeps the ComponentId from the request.
                    model.ReportContextInfo.Configuration.ComponentId = reportViewer.ComponentId.ToString();
                    model.ReportContextInfo.Configuration.TextFilter = rcm.TextFilter;
                }

                // ReportContextId and SnapShotName are empty and PageIndex is 0, so the service is
                // asked with no existing context id for page 0 (0 - 1 clamped to 0).
                LoadReportModel loadReportModel = new LoadReportModel
                {
                    FolderId = rcm.FolderId,
                    ReportId = rcm.ReportId,
                    ReportContextId = "",
                    ReportOutputType = ReportHeaderModel.GetReportTextOutputType(model.ReportViewerModel.DefaultMode),
                    SnapShotName = "",
                    Configuration = model.ReportContextInfo.Configuration,
                    PageIndex = 0
                                
                };

                // Never null: LoadReportViewInfoAsync returns an empty ReportViewContext when
                // ReportId is null or the service gives nothing, so the DefaultView and ContextId
                // reads below are reached with an object.
                model.ReportContextInfo.ReportViewContext = LoadReportViewInfoAsync(loadReportModel);
                // The designer's default view replaces the mode only when all three hold: the part
                // defers to designer settings, the loaded report names a default view, and the
                // request asked for the Default output type. The context is then loaded a second
                // time because the first load used the old output type.
                if (model.ReportViewerPart.DefaultViewName == "Use Designer Settings" && model.ReportContextInfo.ReportViewContext.DefaultView != ReportView.None && rcm.ReportTextOutputType == ReportViews.Default)
                {
                    string newDefViewString = ReportHeaderModel.GetReportDisplayMode(model.ReportContextInfo.ReportViewContext.DefaultView);
                    model.ReportViewerPart.DefaultViewName = newDefViewString;
                    model.ReportViewerModel.DefaultMode = newDefViewString;
                    loadReportModel.ReportOutputType = ReportHeaderModel.GetReportTextOutputType(model.ReportViewerModel.DefaultMode);
                    model.ReportContextInfo.ReportViewContext = LoadReportViewInfoAsync(loadReportModel);
                }
                //Default view should be presented based on availability not setting
                //Default view setting pick first available view in order of Data => Rich Text => Text List => Matrix => Layout Based View => Calendar => Tiles => Charts
                if (reportViewer.DefaultView != Views.None)
                {
                    // When the part's configured default view can't be shown for this report, the
                    // mode drops to "Data"; both the model and the part are changed so later views
                    // read the same name.
                    var isModePresent = IsModePresentInContext(model.ReportContextInfo.ReportViewContext, model.ReportViewerPart, reportViewer.DefaultView);
                    if (!isModePresent)
                    {
                        model.ReportViewerModel.DefaultMode = "Data";
                        model.ReportViewerPart.DefaultViewName = "Data";
                    }
                }

                // Caches the context info and folder under the context id the service returned;
                // LoadReportdata and LoadReportWithIntersectionData look it up by that id.
                ControlDataCache.Store(model.ReportContextInfo.ReportViewContext.ContextId, new ControlDataModel
                {
                    Model = model.ReportContextInfo,
                    FolderId = loadReportModel.FolderId
                });
                // Runs only after the service loads and the Store call above have used the filter
                // values.
                if(model.ReportContextInfo.Configuration is not null) model.ReportContextInfo.Configuration.FilterValues = null;
                // Null report and folder ids reach the client as empty strings; RowsPerPage comes
                // from the loaded context info.
                model.ReportViewerModel.PostData = new { ReportId = rcm.ReportId ?? "", FolderId = rcm.FolderId ?? "", RowsPerPage = model.ReportContextInfo.RowsPerPage, InstanceId = rcm.InstanceId };
                // With a null or empty report id only the header view is rendered, built from the
                // viewer fields set so far, and no grid settings are built.
                if (String.IsNullOrEmpty(rcm.ReportId))
                {
                    ReportHeaderModel rhModel = new ReportHeaderModel();
                    rhModel.InstanceId = model.ReportViewerModel.InstanceId;
                    rhModel.IsDrillDown = model.ReportViewerModel.IsDrillDown;
                    rhModel.DefaultMode = model.ReportViewerModel.DefaultMode;

                    rhModel.ReportDataUrl = model.ReportViewerModel.ReportDataUrl;
                    rhModel.ComponentId = model.ReportViewerModel.ComponentId;
                    rhModel.ReportViewerPart = model.ReportViewerPart;
                    rhModel.IsNewGridStyle = false;
                    rhModel.FolderId = model.ReportViewerModel.FolderId;
                    rhModel.DefaultFolderId = model.ReportViewerPart.DefaultFolderID;

                    return View("_ReportHeaderView", rhModel);
                }

                // ReportGridSettings is built from the finished model, so it has to come after the
                // mode, configuration and context are final.
                ReportGridSettings rgSettings = new ReportGridSettings(model);
                model.ReportGridSettings = rgSettings;

                return View("_ReportViewerCommonView", model);
            }
            catch (Exception)
            {
                //run time errors

                model.ErrorMessage = "Error Loading Report.";
                // Any exception ends here, for example malformed JSON in SortBy, GroupBy or
                // Columns, or a sort item without '@'. The model keeps whatever fields were set
                // before the failure.
                return View("_ReportViewerErrorDetails", model);
            }
        }
        
        #endregion

        #region supporting methods
        /// <summary>
        /// Tells whether a default view can be shown. The part must enable that view, and for
        /// Tiles, Calendar, Cells, Matrix and Charts the loaded context must also have that
        /// content; Blurbs and Text need only the part flag. Any other view value returns false,
        /// which makes LoadReport fall back to Data.
        /// </summary>
        public bool IsModePresentInContext(ReportViewContext reportViewContext, ReportViewerPart reportViewerPart, Views defaultMode)
        {
            switch (defaultMode)
            {
                case Views.Tiles:
                    if (reportViewerPart.IsTileViewEnabled && reportViewContext.HasTiles) return true;
                    break;
                case Views.Calendar:
                    if (reportViewerPart.IsCalendarViewEnabled && reportViewContext.HasCalendar) return true;
                    break;
                case Views.Blurbs:
                    if (reportViewerPart.IsBlurbViewEnabled) return true;
                    break;
                case Views.Cells:
                    if (reportViewerPart.IsCellsViewEnabled && reportViewContext.ShowCellsTemplate) return true;
                    break;
                case Views.Matrix:
                    if (reportViewerPart.IsMatrixViewEnabled && reportViewContext.HasMatrix) return true;
                    break;
                case Views.Charts:
                    if (reportViewerPart.IsChartViewEnabled && reportViewContext.HasCharts) return true;
                    break;
                case Views.Text:
                    if (reportViewerPart.IsTextViewEnabled) return true;
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Refreshes only the grid partial; when the request has no context id the model is null
        /// and the view is rendered with a null model.
        /// </summary>
        public ActionResult UpdateReportGridView(ReportCompactModel rcm)
        {
            ReportViewCommonModel model = GetReportviewCommonModel(rcm);
            if (model is not null) model.ReportViewConfigurationModel = new ReportViewConfigurationModel(model);

            return View("_ReportGridView", model);
        }

        /// <summary>
        /// Rebuilds the viewer model against an existing report context. Unlike LoadReport, it
        /// calls UpdateReportViewInfo with the posted ReportContextId instead of building a
        /// context, and it uses the posted group and sort names without GetActualFieldname. Returns
        /// null when no context id was posted.
        /// </summary>
        private ReportViewCommonModel GetReportviewCommonModel(ReportCompactModel rcm)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            if (String.IsNullOrEmpty(rcm.ReportContextId))
            {
                return null;
            }

            var reportViewer = rcm.ReportViewerPart;
            ReportViewCommonModel model = new ReportViewCommonModel(reportViewer);


            //we need a new report context info for this, because the given: rcm.ReportContextInfo might be mutated in context ids and reportview configuration.
            model.ReportContextInfo = new ReportContextInfo(reportViewer);

            model.ReportViewerModel.ComponentId = rcm.ComponentId;
            model.ReportContextInfo.ReportViewContext.FolderId = rcm.FolderId;
            model.ReportViewerModel.InstanceId = rcm.InstanceId;
            model.ReportViewerModel.FolderId = rcm.FolderId;
            model.ReportViewerModel.ReportId = rcm.ReportId;
            TorveNor.Design.DesignerSettings designerSettings = ServiceHolder.PortalSettingsService.GetDesignerSettings(ContextHolder.GetCurrentUserContext());
            model.DesignerSettings = designerSettings;
            string[] vals2 = { "Data", "Rich Text", "Text List", "Matrix", "Layout Based View", "Calendar", "Tiles", "Charts" };
            var res2 = vals2.SelectMany(a2 => reportViewer.SelectedReportViews, (a2, a1) => new { a1, a2 }).Where(a => a.a1.Contains(a.a2)).Select(a => a.a1).ToList();
            // Same mode choice as LoadReport: the requested output type must match a selected view
            // exactly, else "Data".
            model.ReportViewerModel.DefaultMode = res2.FirstOrDefault(s => s.Equals(ReportHeaderModel.GetReportDisplayMode(rcm.ReportTextOutputType))) ?? "Data";
            model.ReportViewerModel.SelectedReportViews = reportViewer.SelectedReportViews;
            model.ReportViewerModel.IsDrillDown = false;
            model.ReportViewerModel.ShouldLoadTree = rcm.ShouldLoadTree;


            //This is a new for configuration
            if (!rcm.ResetConfiguration)
            {
                // Here groups and sorts stay null when not posted, so the checks below test for
                // null rather than for length.
                string[] groups = rcm.GroupBy != null ? serializer.Deserialize<string[]>(rcm.GroupBy) : null;
                string[] sorts = rcm.SortBy != null ? serializer.Deserialize<string[]>(rcm.SortBy) : null;
                if (!String.IsNullOrWhiteSpace(rcm.Columns))
                {
                    model.ReportContextInfo.Configuration.Columns = serializer.Deserialize<ReportColumnInfo[]>(rcm.Columns);
                }
                if (model.ReportContextInfo.Configuration is not null && model.ReportContextInfo.Configuration.Columns != null)
                {
                    model.ReportContextInfo.ReportViewContext.Configuration = BuildReportConfiguration(model.ReportContextInfo.Configuration, groups, sorts);
                }
                else
                {
                    if (groups is not null)
                    {
                        //there was no configuration so we need to set the group by. but we also want to set the sorting direction of the groups.
                        var sortResults = groups.SelectMany(a2 => sorts, (a2, a1) => new { a1, a2 }).Where(a => a.a1.Contains(a.a2)).Select(a => a.a1);
                        // The union query is lazy, so when sorts is null this returns sorts before
                        // the query is enumerated. An empty sort list is kept as an empty array
                        // here, not turned into null as in LoadReport.
                        model.ReportContextInfo.Configuration.Sorts = groups.Length == 0 || sorts is null ? sorts : sortResults!.Union(sorts!).ToArray();
                        model.ReportContextInfo.Configuration.Groups = groups.ToArray();
                    }
                    else
                    {
                        if (sorts is not null)
                        {
                            //sort parameter sent, overwrite anything else with sort
                            model.ReportContextInfo.Configuration.Sorts = sorts;
                        }
                    }
                }
            }
            else
            {
                // A reset clears columns to an empty array and drops groups and sorts, so the
                // service gets a configuration with no client layout; ComponentId comes from the
                // request here rather than from the part.
                model.ReportContextInfo.Configuration.Columns = new ReportColumnInfo[0];
                model.ReportContextInfo.Configuration.Groups = null;
                model.ReportContextInfo.Configuration.Sorts = null;
                model.ReportContextInfo.Configuration.TextFilter = rcm.TextFilter;
                model.ReportContextInfo.Configuration.SaveGridSettings = reportViewer.SaveGridSettingsMode != SettingsSaveMode.DoNotSave;
                model.ReportContextInfo.Configuration.ComponentId = rcm.ComponentId;
                model.ReportContextInfo.Configuration.SaveGridSettingsForAnyFolder = reportViewer.SaveGridSettingsMode == SettingsSaveMode.SaveAlways;
            }

            //End of the new for configuration

            LoadReportModel loadReportModel = new LoadReportModel
            {
                FolderId = rcm.FolderId,
                ReportId = rcm.ReportId,
                ReportContextId = "",
                ReportOutputType = ReportHeaderModel.GetReportTextOutputType(model.ReportViewerModel.DefaultMode),
                SnapShotName = "",
                Configuration = model.ReportContextInfo.Configuration,
                PageIndex = 0
            };
            var rs = ServiceHolder.ReportViewService;

            ReportTextOutputType outType = ReportHeaderModel.GetReportTextOutputType(model.ReportViewerModel.DefaultMode);

            // rcm.PageIndex is lowered by one and clamped at zero: 3 becomes 2, while 0 and 1 both
            // become 0. The result is wrapped in a ReportContextInfo to read its ReportViewContext
            // and, below, its RowsPerPage.
            ReportContextInfo updatedContextInfo = new ReportContextInfo(rs.UpdateReportViewInfo(ContextHolder.GetCurrentUserContext(),
                                                                               rcm.ReportContextId,
                                                                               model.ReportContextInfo.Configuration,
                                                                               Math.Max(rcm.PageIndex - 1, 0),
                                                                               outType));
            model.ReportContextInfo.ReportViewContext = updatedContextInfo.ReportViewContext;
            // If Charts was chosen but the context's chart list and the user chart list are both
            // empty, the mode moves to the report's default view when it is among the selected
            // views, else to Data. A null array makes ?.Length == 0 false, so the switch doesn't
            // happen in that case.
            if (model.ReportViewerModel.DefaultMode == "Charts" && model.ReportContextInfo.Charts?.Length == 0 && model.ReportContextInfo.Configuration.UserCharts?.Length == 0)
            {
                model.ReportViewerModel.DefaultMode = res2.FirstOrDefault(s => s.Equals(ReportHeaderModel.GetReportDisplayMode(model.ReportContextInfo.ReportViewContext.DefaultView))) ?? "Data";
            }
            // Stores the rebuilt context info under the context id the update returned, so later
            // data lookups by that id find this version.
            ControlDataCache.Store(model.ReportContextInfo.ReportViewContext.ContextId, new ControlDataModel
            {
                Model = model.ReportContextInfo,
                FolderId = loadReportModel.FolderId
            });

            // RowsPerPage is read from the updated context info here, not from
            // model.ReportContextInfo as in LoadReport.
            model.ReportViewerModel.PostData = new { ReportId = rcm.ReportId ?? "", FolderId = rcm.FolderId ?? "", RowsPerPage = updatedContextInfo.RowsPerPage, InstanceId = rcm.InstanceId };

            ReportGridSettings rgSettings = new ReportGridSettings(model);
            model.ReportGridSettings = rgSettings;

            return model;
        }

        /// <summary>
        /// Same rebuild as UpdateReportGridView but renders the full viewer; a missing context id
        /// gives the view a null model.
        /// </summary>
        public ActionResult UpdateReport(ReportCompactModel rcm)
        {

			ReportViewCommonModel model = GetReportviewCommonModel(rcm);

            return View("_ReportViewerCommonView", model);
        }

       
        /// <summary>
        /// Folds sort and group lists into the configuration and returns that same instance. Sort
        /// items are "field@direction": Sorts keeps only the field names, while each direction goes
        /// onto the matching column's SortingOrder.
        /// </summary>
        public ReportViewConfiguration BuildReportConfiguration(ReportViewConfiguration configuration, string[] groups, string[] sorts, string[] filters = null)
        {
            List<string> groupingInfos = groups is not null ? groups.ToList() : new List<string>();
            List<string> sortingInfos = new List<string>();
            Dictionary<string, string> cache = new Dictionary<string, string>();

            
            if (sorts != null)
            {
                foreach (var item in sorts)
                {
                    // Each sort item needs an '@', since curItem[1] is read; parts after a second
                    // '@' are ignored, so "a@b@c" gives field "a" and direction "b".
                    string[] curItem = item.Split('@');
                    // The first entry for a field wins; later entries for the same field with
                    // another direction are skipped.
                    if (!cache.ContainsKey(curItem[0]))
                    {
                        sortingInfos.Add(curItem[0]);
                        cache.Add(curItem[0], curItem[1]);
                    }
                }
            }

            if(configuration is not null)
                if (configuration.Columns != null)
                {
                    //there are client side columns you need to parse them
                    foreach (ReportColumnInfo col in configuration.Columns)
                    {
                        // A field with no sort entry gets a default pair whose Value is null, so
                        // neither branch runs and the column keeps its SortingOrder; directions
                        // other than exactly "asc" or "desc" are ignored the same way.
                        var res2 = cache.FirstOrDefault(a => a.Key == col.FieldName);
                        if (res2.Value == "asc")
                        {
                            col.SortingOrder = TorveNor.Design.Report.SortOrder.Ascending;
                        }
                        else if(res2.Value == "desc")
                        {
                            col.SortingOrder = TorveNor.Design.Report.SortOrder.Descending;
                        }
                    }
                }
            // Pairs every group with every sort field and keeps the sort fields that contain a
            // group name as a substring. For example, groups ["Region"] and sorts
            // ["Amount@desc","Region@asc"] give sortingInfos ["Amount","Region"] and c2
            // ["Region"], so Sorts becomes ["Region","Amount"].
            var c2 = groupingInfos.SelectMany(a2 => sortingInfos, (a2, a1) => new { a1, a2 }).Where(a => a.a1.Contains(a.a2)).Select(a => a.a1);
            if(groupingInfos.Count == 0)
            {
                configuration.Sorts = sortingInfos.Count == 0 ? null : sortingInfos.ToArray();
            }
            else
            {
                configuration.Sorts = c2.Union(sortingInfos).ToArray();
            }
            
            // Empty group and sort lists are stored as null, never as empty arrays.
            configuration.Groups = groupingInfos.Count == 0 ? null : groupingInfos.ToArray();
            
            if (configuration.Sorts is not null && configuration.Sorts.Length == 0) configuration.Sorts = null;
            return configuration;
        }

        #endregion

        #region Service Calls
        /// <summary>
        /// Loads the ReportViewInfo frm the service.
        /// </summary>
        /// <returns>the report view context, or an empty one when nothing was loaded</returns>
        public ReportViewContext LoadReportViewInfoAsync(LoadReportModel loadReportModel)
        {
            ReportViewContext result = null;
            // With a null ReportId the service isn't called and an empty context is returned.
            if (loadReportModel.ReportId is not null)
            {
                // PageIndex is lowered by one and clamped at zero, so 0 and 1 both ask for page 0.
                result = ServiceHolder.ReportViewService.BuildReportViewInfo(ContextHolder.GetCurrentUserContext(),
                                                                             loadReportModel.ReportId,
                                                                             loadReportModel.FolderId,
                                                                             loadReportModel.ReportContextId,
                                                                             loadReportModel.SnapShotName,
                                                                             loadReportModel.Configuration,
                                                                             Math.Max(0, loadReportModel.PageIndex - 1),
                                                                             loadReportModel.ReportOutputType);
            }
            if (result is not null) return result;
            else return new ReportViewContext();
        }

        /// <summary>
        /// Parses the output type name into the enum and returns what LoadReportDataAsync gives for
        /// that context id and page; pageIndex is passed on unchanged.
        /// </summary>
        public ReportViewResult LoadReportData(string reportContextId, string reportOutputType, int pageIndex = 0)
        {
            ReportViewResult data = null;
            ReportTextOutputType type = ReportTextOutputType.Text;
            Enum.TryParse(reportOutputType, out type);

            data = LoadReportDataAsync(pageIndex, reportContextId, type);
            
            return data;
        }

        /// <summary>
        /// Returns the cached ReportContextInfo for the context id with its ReportViewContext
        /// replaced by a refresh from the service, or null when nothing is cached under that id.
        /// </summary>
        public ReportContextInfo LoadReportWithIntersectionData(int pageIndex, string reportContextId, ReportTextOutputType type, ReportViewConfiguration reportViewConfiguration)
        {
            ControlDataModel controlData = ControlDataCache.GetControlData(reportContextId);
            ReportContextInfo model = null;

            if (controlData != null)
            {
                model = (ReportContextInfo)controlData.Model;
            }

            if (model != null)
            {
                model.ReportViewContext = RefreshReportData(pageIndex, reportContextId, reportViewConfiguration, type);
            }
            return model;
        }
        /// <summary>
        /// pageIndex is lowered by one and clamped at zero, as in the other service calls.
        /// </summary>
        public ReportViewContext RefreshReportData(int pageIndex, string reportContextId, ReportViewConfiguration configuration, ReportTextOutputType type)
        {
            var context = ContextHolder.GetCurrentUserContext();
            var rs = ServiceHolder.ReportViewService;
            return rs.RefreshReportData(context, reportContextId, configuration, Math.Max(0, pageIndex - 1), type);
        }

        /// <summary>
        /// Loads a page of data into a context info and never returns null. It uses the cached info
        /// for the context id when there is one, and otherwise a new one wrapping a fresh
        /// ReportViewContext.
        /// </summary>
        public ReportContextInfo LoadReportdata(LoadReportDataModel model)
        {
            ReportViewContext reportViewContext = new ReportViewContext();
            ControlDataModel controlData = ControlDataCache.GetControlData(model.ReportContextId);
            ReportContextInfo reportContextInfo = null;

            if (controlData != null)
            {
                reportContextInfo = (ReportContextInfo)controlData.Model;
            }
            
            // The configuration goes onto the local context, which is only used when nothing was
            // cached; with a cached entry the data below goes into the cached info's own
            // ReportViewContext.
            if (reportContextInfo != null && reportContextInfo.ReportViewContext.Configuration != null)
                reportViewContext.Configuration = reportContextInfo.ReportViewContext.Configuration;
            else
                reportViewContext.Configuration = new ReportViewConfiguration();

            if (reportContextInfo == null)
            {
                reportContextInfo = new ReportContextInfo(reportViewContext);
            }
            ReportTextOutputType type = ReportTextOutputType.Text;
            Enum.TryParse(model.ReportOutputType, out type);
            reportContextInfo.ReportViewContext.ReportViewResult = LoadReportDataAsync(model.PageIndex, model.ReportContextId, type);
            // FolderId always comes from the request, replacing any folder the cached context
            // held.
            reportContextInfo.ReportViewContext.FolderId = model.FolderId;
            return reportContextInfo;
        }

        #endregion
    }
}
