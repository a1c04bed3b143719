/*
 * Renders report output for the HTML page area. It covers drill-down views reached from matrices,
 * tiles, charts and calendars, compact text-mode report partials, a month calendar grid, a report
 * viewer part rebuilt from posted initial data, and a single tile view. Most actions take the
 * current user context, ask ServiceHolder.ReportViewService to build, update or load report data,
 * and pass a model to a Razor view. Drill-down and calendar work is keyed on a report context id.
 * ControlDataCache maps that id to the cached model of the control that produced it, and
 * IntersectionDataHelper keeps intersection data per context id, which
 * ClearServerIntersectionCache drops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Torsanix.Model;
using Torsanix.Models;
using NorbeTix.UI.Controls;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Security;
using Newtonsoft.Json;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Controls.ReportDesigner;
using DataPair = TorveNor.ServiceLayer.Services.ContextData.DataPair;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : TorsanixController
    {
        /// <summary>
        /// Builds a grid-style viewer for a drill-down. It takes the originating context from
        /// ControlDataCache and loads the drilled data by source type (matrix cell, tile, chart or
        /// calendar range). It caches the new context under its own id and renders the common
        /// report viewer, which later posts the serialized drill model to ReportLoad.
        /// </summary>
        public ActionResult RenderDrillDownReport(ReportDrillDownModel drillModel, string reportContextId)
        {
            // Keeps a posted instance id; otherwise it makes a fresh GUID string with its dashes
            // (and any braces) removed, giving 32 hex digits.
            drillModel.InstanceId = drillModel.InstanceId != null ? drillModel.InstanceId : Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");

            var reportService = ServiceHolder.ReportViewService;

            ReportContextInfo context = null;
            ReportViewContext reportViewContext = null;

            // The cached model may be the ReportContextInfo itself or a MatrixOutputHost that
            // wraps one. A cache miss or any other model type leaves context null, which later
            // decides where reportViewContext comes from.
            var controldata = ControlDataCache.GetControlData(reportContextId);
            if (controldata != null)
            {
                if (controldata.Model is ReportContextInfo)
                {
                    context = (ReportContextInfo)(controldata.Model);
                }
                else if (controldata.Model is MatrixOutputHost)
                {
                    context = ((MatrixOutputHost)(controldata.Model)).ReportContextInfo;
                }
            }

            // Stays NONE when DrillDownMode matches none of the cases below, and NONE is then
            // passed to the service unchanged.
            var outputType = ReportTextOutputType.NONE;

            var part = new ReportViewerPart();
            part.SilverPartType = SilverPartType.Grid;
            part.AllowReportSelection = false;
            part.SaveSelectedReportMode = SettingsSaveMode.Global; // Save so that drilldown will preserve its settings.
            part.SaveGridSettingsMode = SettingsSaveMode.Global;
            part.ShowReportSaveButton = OptionShowMode.Off;
            part.ShowRTEButton = OptionShowMode.Off;
            // All four views are enabled, while navigation, filters, report selection and the save
            // and rich-text buttons are switched off, so the drill-down is read-only in that
            // respect.
            part.ReportViews = (Views)(Views.GridMode | Views.RichTextMode | Views.TextMode | Views.LayoutMode);
            part.GridModeNavigateBehavior = NavigateBehavior.Off;
            part.ShowFiltersMode = ShowFiltersMode.Off;
            part.DefaultViewName = drillModel.DrillDownMode;
            part.PreviewDisplayMode = PreviewDisplayMode.Embed;

            var model = new ReportViewCommonModel(part);
            model.ReportContextInfo = new ReportContextInfo(part);

            DesignerSettings designerSettings = ServiceHolder.PortalSettingsService.GetDesignerSettings(ContextHolder.GetCurrentUserContext()); 
            model.DesignerSettings = designerSettings;
            model.ReportViewerModel.InstanceId = drillModel.InstanceId;
            model.ReportViewerModel.DefaultMode = drillModel.DrillDownMode;

            // Exact, case-sensitive match on the mode name: "Data" and "Grid" both give GRID_XML,
            // and "Layout Based View" gives RTE_HTML_SPORTABLE.
            switch (drillModel.DrillDownMode)
            {
                case "Data":
                case "Grid":
                    outputType = ReportTextOutputType.GRID_XML;
                    break;

                case "Text List":
                    outputType = ReportTextOutputType.TEXT;
                    break;

                case "Rich Text":
                    outputType = ReportTextOutputType.RTE_XML;
                    break;

                case "Layout Based View":
                    outputType = ReportTextOutputType.RTE_HTML_SPORTABLE;
                    break;
            }

            model.ReportViewerModel.SelectedReportViews = new[] { "Data", "Text List", "Rich Text", "Layout Based View" };
            model.ReportViewerModel.IsDrillDown = true;
            // An unrecognised source leaves ReportViewContext null, which raises the idle-page
            // exception further down.
            switch (drillModel.DrillDownFrom)
            {
                case "Matrix":
                    var list = new List<IntersectionDataHolder>();
                    // The entry held for this context is dropped first, so the holder for the
                    // clicked cell is requested with no prior entry for reportContextId.
                    IntersectionDataHelper.Remove(reportContextId);

                    var holder = IntersectionDataHelper.GetIntersectionDataHolder(
                                                                                      new IntersectionDataHolderGetter(
                                                                                                                            reportContextId,
                                                                                                                            drillModel.MatrixCellId,
                                                                                                                            IntersectionDataParentType.Matrix));
                    // A missing holder sends null intersection data to the service.
                    var data = holder != null ? holder.IntersectionData : null;
                    // Page index 0; the final true fills the same flag that the chart case takes
                    // from UseMatrixAsSource.
                    model.ReportContextInfo.ReportViewContext = reportService.LoadReportIntersectionData(
                        ContextHolder.GetCurrentUserContext(),
                        reportContextId,
                        0,
                        outputType,
                        data,
                        true);

                    break;

                case "Tiles":
                    model.ReportContextInfo.ReportViewContext = reportService.LoadReportTileData(
                        ContextHolder.GetCurrentUserContext(),
                        reportContextId,
                        0,
                        outputType,
                        drillModel.TileId,
                        drillModel.TileName != null ? drillModel.TileName : string.Empty);
                    break;

                case "Charts":
                    // With no chart id, no intersection is used and the whole report is loaded.
                    // With no context id it goes through LoadReportViewInfoAsync; otherwise it
                    // builds fresh view info, reusing the cached context's configuration when one
                    // exists.
                    if (string.IsNullOrWhiteSpace(drillModel.ChartId))
                    {
                        if (string.IsNullOrWhiteSpace(reportContextId))
                        {
                            // The output type here comes from DefaultMode, which equals
                            // DrillDownMode, through ReportHeaderModel rather than from the switch
                            // above. Context id and snapshot name are empty because there is no
                            // existing context.
                            var loadreport = new LoadReportModel { FolderId = drillModel.FolderId, ReportId = drillModel.ReportId, ReportContextId = "", ReportOutputType = ReportHeaderModel.GetReportTextOutputType(model.ReportViewerModel.DefaultMode), SnapShotName = "", Configuration = model.ReportContextInfo.Configuration, PageIndex = 0 };
                            model.ReportContextInfo.ReportViewContext = this.LoadReportViewInfoAsync(loadreport);
                        }
                        else
                        {
                            model.ReportContextInfo.ReportViewContext = reportService.BuildReportViewInfo(
                                ContextHolder.GetCurrentUserContext(),
                                drillModel.ReportId,
                                drillModel.FolderId,
                                null,
                                null,
                                context != null && context.ReportViewContext != null ? context.ReportViewContext.Configuration : model.ReportContextInfo.Configuration,
                                0,
                                outputType);
                        }

                        break;
                    }

                    // The chart's series names, chart type and matrix-source flag go to the getter
                    // so that it can find the data behind the clicked chart point.
                    var chartArrayModel = new ChartArrayModel
                        {
                            AvailabelSeriesName = drillModel.ChartAvailableSeriesNames,
                            UseMatrixAssource = drillModel.UseMatrixAsSource,
                            ReportContextId = reportContextId,
                            ChartType = drillModel.ChartType,
                            SeriesName = drillModel.SeriesNames,
                        };

                    var intersectionDataHolderGetter = new ChartIntersectionDataHolderGetter(reportContextId, drillModel.ChartId, chartArrayModel);
                    var chartdata = IntersectionDataHelper.GetIntersectionDataHolder(intersectionDataHolderGetter).IntersectionData;

                    model.ReportContextInfo.ReportViewContext = reportService.LoadReportIntersectionData(
                        ContextHolder.GetCurrentUserContext(),
                        reportContextId,
                        0,
                        outputType,
                        chartdata,
                        drillModel.UseMatrixAsSource);

                    break;

                case "Calendar":
                    // Both dates must be non-empty. Otherwise nothing is loaded and the null check
                    // below throws. ParseExact needs the exact format from
                    // ActionController.GetDateTimeFormat and throws FormatException on any
                    // mismatch.
                    if (!(string.IsNullOrEmpty(drillModel.CalendarStartDate)) && !(string.IsNullOrEmpty(drillModel.CalendarEndDate)))
                    {
                        var timeConverter = new DateTimeConverter();
                        var start = DateTime.ParseExact(drillModel.CalendarStartDate, ActionController.GetDateTimeFormat(), CultureInfo.InvariantCulture);
                        var end = DateTime.ParseExact(drillModel.CalendarEndDate, ActionController.GetDateTimeFormat(), CultureInfo.InvariantCulture);
                        model.ReportContextInfo.ReportViewContext = reportService.DrillCalendar(ContextHolder.GetCurrentUserContext(), reportContextId, start, end, outputType);
                    }

                    break;
            }

            // The cached context's view context wins whenever a cached context was found. Only on
            // a cache miss is the freshly loaded view used.
            if (context == null && model.ReportContextInfo.ReportViewContext != null)
            {
                reportViewContext = model.ReportContextInfo.ReportViewContext;
            }
            else if (context != null)
            {
                reportViewContext = context.ReportViewContext;
            }

            // Null when the source or mode was unrecognised, when calendar dates were missing, or
            // when the service returned nothing.
            if (model.ReportContextInfo.ReportViewContext == null)
            {
                throw new BusinessRuleException("Page was idle for long time, we re-created the data, please click the chart again.");
            }

            // The viewer takes its folder, report and context ids from the loaded view, not from
            // the posted drill model.
            model.ReportViewerModel.FolderId = model.ReportContextInfo.ReportViewContext.FolderId;
            model.ReportViewerModel.ReportId = model.ReportContextInfo.ReportViewContext.ReportId;
            model.ReportViewerModel.ReportContextId = model.ReportContextInfo.ReportViewContext.ContextId;

            // When the service produced a new context id, the new ReportContextInfo is stored
            // under it. A further drill-down from this view then passes that id and finds the
            // context through ControlDataCache.GetControlData above.
            if (reportContextId != model.ReportViewerModel.ReportContextId)
            {
                ControlDataCache.Store(
                                            model.ReportViewerModel.ReportContextId,
                                            new ControlDataModel()
                                            {
                                                Model = model.ReportContextInfo,
                                                FolderId = model.ReportViewerModel.FolderId,
                                            });
            }

            // A loaded view exists by now (checked above), so this is null only when the cached
            // context holds no view context, as happens after the cached data has expired.
            if (reportViewContext == null)
            {
                throw new BusinessRuleException("Page was idle for long time, we re-created the data, please click the chart again.");
            }

            // The whole drill model is posted back as a single "json" field to the ReportLoad
            // action.
            var json = JsonConvert.SerializeObject(drillModel);
            model.ReportViewerModel.ReportDataUrl = Url.Action("ReportLoad");
            model.ReportViewerModel.PostData = new { json };

            var reportGridSettings = new ReportGridSettings(model);
            model.ReportGridSettings = reportGridSettings;
            // A null or empty key clears the text filter; otherwise the key is URL-decoded, so
            // "a%20b" or "a+b" both become "a b".
            model.ReportContextInfo.Configuration.TextFilter = string.IsNullOrEmpty(drillModel.ReportSearchKey) ? null : HttpUtility.UrlDecode(drillModel.ReportSearchKey);

            return View("_ReportViewerCommonView", model);
        }

        /// <summary>
        /// Drops the intersection data held for the given context id.
        /// </summary>
        public void ClearServerIntersectionCache(string reportContextId)
        {
            IntersectionDataHelper.Remove(reportContextId);
        }

        /// <summary>
        /// Sets up a text-only compact viewer for a tile drill-down. No report data is loaded here;
        /// the model carries only the default report and folder ids and the tile drill-down.
        /// </summary>
        public ActionResult RenderReportForTileMobile(TileDrillDownModel tileDrillDownModel)
        {
            var part = new ReportViewerPart()
                {
                    DefaultReportID = tileDrillDownModel.ReportId,
                    DefaultFolderID = tileDrillDownModel.FolderId
                };

            var model = new ReportViewerPartCompactModel(part)
                            {
                                Mode = "Text",
                                SupportedModes = new[] { "Text" },
                                TileDrillDownModel = tileDrillDownModel
                            };

            return View("~/Areas/HtmlPage/Views/Page/_ReportViewerPartial.cshtml", model);
        }

        /// <summary>
        /// Gets a view context in priority order: an existing ContextId is updated, otherwise
        /// ReportId is built, otherwise the part's DefaultReportID is built. If none applies, the
        /// partial renders without report data.
        /// </summary>
        public ActionResult RenderReportPartial(ReportViewerPartCompactModel reportViewerPartCompact)
        {
            var reportViewConfiguration = new ReportViewConfiguration();

            // Paging comes from the part when it sets it, and is on by default when there is no
            // part or the value is unset. Page size is fixed at 50 rows.
            if (reportViewerPartCompact.ReportViewerPart != null && reportViewerPartCompact.ReportViewerPart.UsePaging != null)
            {
                reportViewConfiguration.UsePaging = reportViewerPartCompact.ReportViewerPart.UsePaging;
            }
            else
            {
                reportViewConfiguration.UsePaging = true;
            }

            reportViewConfiguration.RowsPerPage = 50;
            ReportViewContext viewContext;

            // The filters arrive as a JSON array of DataPair; JavaScriptSerializer throws on
            // malformed input.
            if (reportViewerPartCompact.SerializedFilters != null)
            {
                var serializer = new JavaScriptSerializer();
                reportViewConfiguration.FilterValues = serializer.Deserialize<DataPair[]>(reportViewerPartCompact.SerializedFilters);
            }

            viewContext = null;
            var reportService = ServiceHolder.ReportViewService;

            if (!string.IsNullOrEmpty(reportViewerPartCompact.ContextId))
            {
                viewContext = reportService.UpdateReportViewInfo(
                                                                    ContextHolder.GetCurrentUserContext(),
                                                                    reportViewerPartCompact.ContextId,
                                                                    reportViewConfiguration,
                                                                    0,
                                                                    ReportTextOutputType.TEXT);
            }
            else
            {
                if (!string.IsNullOrEmpty(reportViewerPartCompact.ReportId))
                {
                    viewContext = reportService.BuildReportViewInfo(ContextHolder.GetCurrentUserContext(), reportViewerPartCompact.ReportId, reportViewerPartCompact.FolderId, null, null, reportViewConfiguration, 0, ReportTextOutputType.TEXT);
                }
                else
                {
                    if (reportViewerPartCompact.ReportViewerPart != null)
                    {
                        var reportId = reportViewerPartCompact.ReportViewerPart.DefaultReportID;
                        if (!string.IsNullOrEmpty(reportId))
                        {
                            // The folder comes from the compact model, not from the part's
                            // DefaultFolderID.
                            viewContext = reportService.BuildReportViewInfo(ContextHolder.GetCurrentUserContext(), reportId, reportViewerPartCompact.FolderId, null, null, reportViewConfiguration, 0, ReportTextOutputType.TEXT);
                        }
                    }
                }
            }

            // False when no view context was obtained.
            reportViewerPartCompact.HasRuntimeFilters = viewContext != null && viewContext.HasRuntimeFilters;

            if (viewContext != null)
            {
                reportViewerPartCompact.ReportName = viewContext.ReportName;
                reportViewerPartCompact.ContextId = viewContext.ContextId;

                // Tiles and Calendar are removed when the part disables them or the report lacks
                // them; with no part, only the report's flags decide. For example, a report
                // without tiles loses "Tiles" even if the part enables tile view.
                var supportedViews = reportViewerPartCompact.DefaultSupportedViews.ToList();

                if ((reportViewerPartCompact.ReportViewerPart != null && !reportViewerPartCompact.ReportViewerPart.IsTileViewEnabled) || !viewContext.HasTiles)
                {
                    supportedViews.Remove("Tiles");
                }

                if ((reportViewerPartCompact.ReportViewerPart != null && !reportViewerPartCompact.ReportViewerPart.IsCalendarViewEnabled) || !viewContext.HasCalendar)
                {
                    supportedViews.Remove("Calendar");
                }

                reportViewerPartCompact.SupportedModes = supportedViews.ToArray();
                reportViewerPartCompact.ReportViewContext = viewContext;

                // A requested mode that is no longer supported falls back to "Text". For example,
                // "Calendar" on a report without a calendar becomes "Text".
                if (!reportViewerPartCompact.SupportedModes.Contains(reportViewerPartCompact.Mode))
                {
                    reportViewerPartCompact.Mode = "Text";
                }
            }

            return View("~/Areas/HtmlPage/Views/Page/_ReportViewerPartial.cshtml", reportViewerPartCompact);
        }

        /// <summary>
        /// Builds a six-week month grid. Cells 0 to 6 are weekday titles and cells 7 to 48 are the
        /// 42 day cells, filled from the month's calendar items for the given context.
        /// </summary>
        public ActionResult RenderCalanderView(string reportContextId, string instanceId, DateTime? date = null)
        {
            DateTime currDate;
            var model = date.HasValue ?
                                        new CalenderModel(date.Value) : new CalenderModel(null);
            var monthStartDay = model.FirstDateOfMonth();
            // The grid starts this many days before the first of the month, so leading cells show
            // the end of the previous month. For the month of DateTime.MinValue the step back is
            // skipped, since it would go below the earliest representable date.
            var currDayOfWeek = model.PreviousMonthDays(monthStartDay);
            if (DateTimeUtilities.CompareYearMonth(monthStartDay, DateTime.MinValue) > 0)
            {
                currDate = model.Calendar.AddDays(monthStartDay, -currDayOfWeek);
            }
            else
            {
                currDate = monthStartDay;
            }
            for (var i = 0; i < 7; i++)
            {
                var dayName = DateTimeUtilities.GetShortestDayName(i).ToUpper();
                var dayTitle = new CalenderDayTitleModel(dayName, i);
                model.CalenderDayTitles.Add(dayTitle);
            }

            var startDate = model.FirstDateOfMonth();
            var endDate = model.LastDateOfMonth();
            // Items are requested only for the first through last date of the month, even though
            // the grid also shows days from the adjacent months.
            var calanderitems = ServiceHolder.ReportViewService.GetCalendarForCalendarSummary(ContextHolder.GetCurrentUserContext(), reportContextId, startDate, endDate, null);
            for (int i = 7; i < 49; i++)
            {
                var day = new CalanderDayModel(currDate, i, model, calanderitems);
                model.CalanderDays.Add(day);
                // Advances one day per cell but stops at the date of DateTime.MaxValue. Near the
                // end of the range, later cells repeat that date instead of overflowing.
                var dateTemp = DateTimeUtilities.DiscardTime(DateTime.MaxValue);
                if (dateTemp != null && DateTime.Compare(dateTemp.Value, currDate) > 0)
                {
                    currDate = model.Calendar.AddDays(currDate, 1);
                }
            }

            model.InstanceId = instanceId;
            model.ContextId = reportContextId;
            return View("~/Areas/HtmlPage/Views/Page/Calander.Mobile.cshtml", model);
        }

        /// <summary>
        /// Rebuilds the ReportViewerPart from the model's posted initial data. The report, folder,
        /// instance and component ids go into ViewBag for the view.
        /// </summary>
        public ActionResult RenderReport(ReportViewModel model)
        {
            var part = model.DesirializeFromIntialData();

            ViewBag.ReportID = model.ReportID;
            ViewBag.FolderId = model.FolderId;
            ViewBag.InstanceId = model.InstanceID;
            ViewBag.ComponentId = model.ComponentId;

            var part2 = new TypedSilverlightComponentModel<ReportViewerPart>(part, null);
            return View("~/Areas/HtmlPage/Views/Page/ReportViewerPartView.cshtml", part2);
        }

        /// <summary>
        /// Picks the first tile whose Name exactly equals TileType. If no tile matches, a null
        /// model goes to the view. Every parameter, including the default "NoSort" sort style, is
        /// passed through ViewData.
        /// </summary>
        public ActionResult RenderTileReportView(string TileType, string ReportId, string FolderId, string reportContextId,
               string componentId, string SortStyle = "NoSort") 
        {

            var userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportViewService;

            Tile[] reportTiles = reportService.GetTiles(userContext, reportContextId);

            Tile selectedReportTile = null;

            selectedReportTile = reportTiles.FirstOrDefault(tilee => tilee.Name == TileType);

            ViewData["TileType"] = TileType;
            ViewData["SortStyle"] = SortStyle;
            ViewData["ReportId"] = ReportId;
            ViewData["FolderId"] = FolderId;
            ViewData["reportContextId"] = reportContextId;
            ViewData["componentId"] = componentId;
                        
            return View("~/Areas/HtmlPage/Views/Page/_PartialTileReportViewer.cshtml", selectedReportTile);
        }
    }
}
