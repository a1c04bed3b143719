/*
 * Serves an entity's action menu and the data behind report charts on an HTML page.
 * GetFilteredActions fetches the visible actions for an entity, narrows them by category and by
 * name, and renders them in a partial view. GetChartArray and GetChartArrayWithOthers take either
 * live series from GetChartSeries or design-time sample series and wrap each item as a
 * ChartAggregatedItem. They record each item's intersection under the report context id through
 * IntersectionDataHelper, removing the old entry first, and return JSON. GetChartSeries writes the
 * context id it resolves back into the model, so callers must read ReportContextId only after
 * calling it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Decisions.Common.ThemeManager;
using Decisions.FlowChart;
using Decisions.FlowChart.Design;
using Decisions.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Configuration;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Cache;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Interaction;
using NorbeTix.UI;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Utilities;
using Color = NorbeTix.UI.Utilities.Color;
using FontFamily = NorbeTix.UI.FontFamily;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {


        public ActionResult GetFilteredActions(string instanceID, string actionEntityName, string actionEntityID, string folderId, bool previewShowActions = true, string menuInstanceId = null, string actionCategoriesToFilter = null, string actionNamesToFilter = null, bool ShowDescription = true, bool ignoreNavigateToParent = true, string menuType = null, bool filterByCategories = false, bool filterByName = false)
        {
            var js = new JavaScriptSerializer();

            // Both filter lists arrive as JSON arrays of strings, for example
            // ["General","Export"]; a null argument leaves the matching array null.
            string[] actionCategories = null;
            if (actionCategoriesToFilter != null)
            {
                actionCategories = js.Deserialize<string[]>(actionCategoriesToFilter);
            }
            string[] actionNames = null;
            if (actionNamesToFilter != null)
            {
                actionNames = js.Deserialize<string[]>(actionNamesToFilter);
            }

            // This check runs before the actionEntityID check, so a blank folder id throws even
            // when there are no actions to show.
            if (string.IsNullOrWhiteSpace(folderId))
            {
                throw new Exception("folderID can not be empty or null");
            }

            if (string.IsNullOrWhiteSpace(menuInstanceId))
            {
                // The default Guid format has hyphens and no braces, so after the replacements the
                // id is 32 hex characters, which keeps it usable as a plain identifier in the
                // view.
                menuInstanceId = Guid.NewGuid().ToString();
                menuInstanceId = menuInstanceId.Replace("{", "").Replace("}", "").Replace("-", "");
            }

            if (string.IsNullOrWhiteSpace(actionEntityID))
                return Json("no actions provided", JsonRequestBehavior.AllowGet);

            var userCtx = ContextHolder.GetCurrentUserContext();
            var FolderService = ServiceHolder.FolderService;
            // Only actions of type Visible are requested for the entity named by actionEntityName
            // and actionEntityID.
            var actions = FolderService.GetDescriptionAndActionsForAnyEntity(userCtx, new[] { EntityActionType.Visible }, actionEntityName, actionEntityID);


            if (actions.Actions != null)
            {
                // When filterByCategories is set but no categories were passed, the list stays
                // empty and every action is removed, not kept. The category and name filters both
                // apply when both flags are set, so an action must pass both.
                if (filterByCategories)
                {
                    List<string> categories = new List<string>();
                    if (actionCategories != null && actionCategories.Length > 0)
                        categories.AddRange(actionCategories);
                    // Each action is cast to ActionHeader, so an entry of any other type throws
                    // InvalidCastException here.
                    actions.Actions = (actions.Actions ?? new BaseActionType[] { }).Where((action) => categories.Contains(((ActionHeader)action).Category)).ToArray();
                }
                if (filterByName)
                {
                    List<string> names = new List<string>();
                    if (actionNames != null && actionNames.Length > 0)
                        names.AddRange(actionNames);
                    actions.Actions = (actions.Actions ?? new BaseActionType[] { }).Where((action) => names.Contains(((ActionHeader)action).Name)).ToArray();
                }

                // DoActionFiltering runs only on Actions, after the category and name filters, and
                // is not applied to ActionHeaders below.
                actions.Actions = DoActionFiltering(actions.Actions);

            }
            // ActionHeaders gets the same category and name filtering as Actions, so the two lists
            // stay consistent for the view.
            if (actions.ActionHeaders != null)
            {
                if (filterByCategories)
                {
                    List<string> categories = new List<string>();
                    if (actionCategories != null && actionCategories.Length > 0)
                        categories.AddRange(actionCategories);
                    actions.ActionHeaders = (actions.ActionHeaders ?? new ActionHeader[] { }).Where((action) => categories.Contains(action.Category)).ToArray();
                }
                if (filterByName)
                {
                    List<string> names = new List<string>();
                    if (actionNames != null && actionNames.Length > 0)
                        names.AddRange(actionNames);
                    actions.ActionHeaders = (actions.ActionHeaders ?? new ActionHeader[] { }).Where((action) => names.Contains(action.Name)).ToArray();
                }
            }

            ViewBag.previewShowAction = previewShowActions;

            ViewData["ActionEntityID"] = actionEntityID;
            // The key keeps its spelling "ReportInsatnceID", and the view must read exactly this
            // key.
            ViewData["ReportInsatnceID"] = instanceID;
            ViewData["ShowDescription"] = ShowDescription;
            ViewData["MenuType"] = menuType;
            ViewData["MenuInstanceId"] = menuInstanceId;
            ViewData["EntityTypeName"] = actionEntityName;
            return View("~/Areas/HtmlPage/Views/Page/_ActionsAndDescription.cshtml", actions);
        }
        /// <summary>
        /// Recursive method to get the parent's name
        /// </summary>
        /// <param name="dataDimension"></param>
        /// <param name="atLevel"></param>
        /// <param name="dName"></param>
        /// <param name="maxlevel"></param>
        /// <returns></returns>
        private string GetName(DataDimension dataDimension, ref int atLevel, string dName = "", int maxlevel = -1)
        {
            // The walk up the Parent chain stops at the root, when atLevel reaches a maxlevel
            // other than -1, or when the current name equals a non-empty dName. Each step up adds
            // one to atLevel, so the caller learns how far it climbed. Example: C under B under A,
            // atLevel starting at 1 and no dName gives C, then B (2), then A (3), and returns "A"
            // with atLevel 3.
            if (dataDimension.Parent == null || (maxlevel != -1 && maxlevel == atLevel))
                return dataDimension.Name;

            if (dName != "" && dataDimension.Name == dName)
                return dataDimension.Name;

            atLevel++;

            string val;

            var type = dataDimension.GetType();
            // The parent is read by reflection on the runtime type, taking the first public
            // property named "Parent".
            var properties = type.GetProperties().Where(p => p.Name == "Parent");
            val = GetName(properties.FirstOrDefault().GetValue(dataDimension, null) as DataDimension, ref atLevel, dName, maxlevel);

            return val;

        }

        /// <summary>
        /// Get the collection of rows with duplicate values
        /// </summary>
        /// <param name="datas">IntersectionData[]</param>
        /// <param name="name">Name of duplicate row</param>
        /// <param name="maxlevel">Level of duplicate row</param>
        /// <returns></returns>
        private IntersectionData[] GetDuplicateRows(IntersectionData[] datas, string name, int maxlevel)
        {
            List<IntersectionData> list = new List<IntersectionData>();
            foreach (IntersectionData iData in datas)
            {
                // Each row starts its climb at level 1, so a row whose own name matches gives
                // atLevel 1.
                int atLevel = 1;
                string clmName = GetName(iData.Row, ref atLevel, name);
                // A row is kept only when the climb ended on a dimension called name and that
                // dimension sat exactly maxlevel - 1 steps above the row.
                if (clmName.Equals(name) && atLevel == maxlevel)
                {
                    list.Add(iData);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Checks if chart supports multiple series data
        /// </summary>
        /// <param name="chartType"></param>
        /// <returns></returns>
        private bool IsMultiseriesChart(ChartType chartType)
        {
            // These seven types send every series to the client; any other type, such as a
            // single-series chart, gets only the first series.
            return chartType == ChartType.Stacked || chartType == ChartType.GroupedBar || chartType == ChartType.SideBySide || chartType == ChartType.Line || chartType == ChartType.MultipleLine || chartType == ChartType.BarLine || chartType == ChartType.HorizontalStacked;
        }


        /// <summary>
        /// Generate chart ajax call
        /// </summary>
        /// <param name="chartArrayModel"></param>
        /// <param name="groupOverX"></param>
        /// <param name="shortenLabelsAt"></param>
        /// <returns></returns>
        public JsonResult GetChartArrayWithOthers(ChartArrayModel chartArrayModel, int groupOverX, int shortenLabelsAt)
        {
            // Live data is used unless the chart is in design mode with no report context yet;
            // only then does it get sample data. GetChartSeries also sets
            // chartArrayModel.ReportContextId, which the following lines depend on.
            var dictionaryData = !chartArrayModel.IsInDesignMode || chartArrayModel.ReportContextId != null ? GetChartSeries(chartArrayModel) : GetDesigntimeChartSeries(chartArrayModel);

            var intersectionDataHolder = new List<IntersectionDataHolder>();

            var dataSource = BuildInternalDataSource(dictionaryData, groupOverX, shortenLabelsAt, ref intersectionDataHolder);

            // Removing before storing replaces this context's intersection map with the one just
            // built, so stale cell ids from an earlier render do not linger.
            IntersectionDataHelper.Remove(chartArrayModel.ReportContextId);
            IntersectionDataHelper.Store(chartArrayModel.ReportContextId, intersectionDataHolder);
            if (IsMultiseriesChart(chartArrayModel.ChartType) && dataSource != null && dataSource.Count > 0)
            {
                // Multiseries charts get every series as key/value pairs, each pair holding a
                // series name and its items.
                var res = new DataPair(chartArrayModel.ReportContextId, dataSource.ToArray());
                return new DecisionsJsonResult()
                {
                    Data = res,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
            if (dataSource != null && dataSource.Count > 0)
            {
                // Single-series charts get only the items of the first series in the dictionary's
                // enumeration order.
                var res = new DataPair(chartArrayModel.ReportContextId, dataSource.First().Value);
                return new DecisionsJsonResult
                {
                    Data = res,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
            return Json(string.Empty);
        }
        /// <summary>
        /// Helper method for Sorting a dictionry of aggregated items.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        private static Dictionary<string, AggregatedDataItem> FindNMaxElements(IList<AggregatedDataItem> source, int n)
        {
            // The dictionary is keyed by label, ignoring case, so two items whose labels differ
            // only by case make Add throw.
            Dictionary<string, AggregatedDataItem> result = new Dictionary<string, AggregatedDataItem>(StringComparer.OrdinalIgnoreCase);
            // When n is at least the item count, every item is returned and nothing is dropped.
            if (source.Count <= n)
            {
                // nothing to frag
                foreach (var item in source)
                {
                    result.Add(item.Label, item);
                }
                return result;
            }
            // The first n items are taken as the starting set while their smallest value and label
            // are tracked. The first item of source is always in that set, so it is a valid start
            // value.
            string currentMinLabel = source.First().Label;
            double currentMinValue = Convert.ToDouble(source.First().Value);
            foreach (var item in source.Take(n))
            {
                result.Add(item.Label, item);
                var value = Convert.ToDouble(item.Value);
                if (value < currentMinValue)
                {
                    currentMinValue = value;
                    currentMinLabel = item.Label;
                }
            }
            // compare the N max elements, to the rest of the source
            foreach (var item in source.Skip(n))
            {
                var compareValue = Convert.ToDouble(item.Value);
                if (compareValue > currentMinValue)
                {
                    result.Remove(currentMinLabel);
                    result.Add(item.Label, item);
                    var newMinItem = result.Values.Aggregate((currentMin, next) => currentMin == null || Convert.ToDouble(next.Value) < Convert.ToDouble(currentMin.Value) ? next : currentMin);
                    currentMinValue = Convert.ToDouble(newMinItem.Value);
                    currentMinLabel = newMinItem.Label;
                }
            }

            return result;
        }

        /// <summary>
        /// Utility to calculate the aggregate data items for a specific chart
        /// </summary>
        /// <param name="source">Matrix user aggregated data converted by framework to <see cref="AggregatedDataItem"/> items</param>
        /// <param name="groupOverX">X size for groupar</param>
        /// <param name="shortenLabelsAt">Shorten charts labels</param>
        /// <returns>Agregated data</returns>
        private static Dictionary<string, ChartAggregatedItem[]> BuildInternalDataSource(Dictionary<string, List<AggregatedDataItem>> source, int groupOverX, int shortenLabelsAt, ref List<IntersectionDataHolder> intersectionDataHolder)
        {
            Dictionary<string, ChartAggregatedItem[]> result = new Dictionary<string, ChartAggregatedItem[]>();
            foreach (var pair in source)
            {
                Dictionary<string, AggregatedDataItem> max = null;
                DesignerColor aggregationColor = null;
                //Only Take If Need
                if (groupOverX > 0 && groupOverX < pair.Value.Count)
                {
                    max = FindNMaxElements(pair.Value, groupOverX);
                }
                // Apply the changes
                var dataItems = new List<ChartAggregatedItem>();
                double otherSum = 0;
                foreach (var item in pair.Value)
                {
                    // Items outside the top set are added into the Other total; kept items keep
                    // their original order. Example: 5, 1, 7, 3 with groupOverX 2 keeps 5 and 7 in
                    // that order and adds an Other of 4.
                    if (max != null && !max.ContainsKey(item.Label))
                    {
                        otherSum += Convert.ToDouble(item.Value);
                    }
                    else
                    {
                        var chartItem = new AggregatedDataItem(item.Intersection, item.Label, item.Value, item.Format, item.Navigable)
                        {
                            Color = aggregationColor == null ? (aggregationColor = item.Color) : item.Color
                        };

                        // The second argument is the length at which the label is shortened.
                        var chartAggregatedItem = new ChartAggregatedItem(chartItem, shortenLabelsAt); //Calculate the lable


                        dataItems.Add(chartAggregatedItem);
                        // Only kept items get intersection entries; the Other item has none, so
                        // there is no drill-down data for it.
                        intersectionDataHolder.Add(new IntersectionDataHolder()
                        {
                            CellId = chartAggregatedItem.IntersectionDataKey,
                            IntersectionData = item.Intersection,
                            IntersectionDataParentType = IntersectionDataParentType.Chart
                        });
                    }
                }
                // Other is added only when the dropped values add up to more than zero, so a zero
                // or negative total leaves it out.
                if (otherSum > 0)
                    //Do the Other Item
                    dataItems.Add(new ChartAggregatedItem(new AggregatedDataItem("Other", otherSum, false) { Color = aggregationColor }, 0));

                result[pair.Key] = dataItems.ToArray();
            }

            return result;
        }


        /// <summary>
        /// Generate chart ajax call
        /// </summary>
        /// <param name="chartArrayModel"></param>
        /// <returns></returns>
        public JsonResult GetChartArray(ChartArrayModel chartArrayModel)
        {
            var dictionaryData = !chartArrayModel.IsInDesignMode ||
                                 chartArrayModel.ReportContextId != null
                ? GetChartSeries(chartArrayModel)
                : GetDesigntimeChartSeries(chartArrayModel);

            var intersectionDataHolder = new List<IntersectionDataHolder>();

            // The multiseries path converts every series without grouping or label shortening.
            if (IsMultiseriesChart(chartArrayModel.ChartType))
            {
                var result = new Dictionary<string, List<ChartAggregatedItem>>();

                foreach (var pair in dictionaryData)
                {
                    result.Add(pair.Key, GetChartAggregatedItems(pair.Value, ref intersectionDataHolder));
                }

                IntersectionDataHelper.Remove(chartArrayModel.ReportContextId);
                IntersectionDataHelper.Store(chartArrayModel.ReportContextId, intersectionDataHolder);

                var res = new DataPair(chartArrayModel.ReportContextId, result.ToArray());

                return new DecisionsJsonResult
                {
                    Data = res,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
            // Non-multiseries charts use only the first key. When there is none, nothing is stored
            // in IntersectionDataHelper and an empty JSON string is returned.
            var seriesKey = dictionaryData.Keys.FirstOrDefault();
            if (seriesKey != null)
            {
                var pair = dictionaryData[seriesKey];
                var result = GetChartAggregatedItems(pair, ref intersectionDataHolder);
                var res = new DataPair(chartArrayModel.ReportContextId, result.ToArray());


                IntersectionDataHelper.Remove(chartArrayModel.ReportContextId);
                IntersectionDataHelper.Store(chartArrayModel.ReportContextId, intersectionDataHolder);

                return new DecisionsJsonResult
                {
                    Data = res,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
            else
            {
                return Json(string.Empty);
            }
        }


        /// <summary>
        /// Builds the sample chart series used at design time
        /// </summary>
        /// <param name="chartArrayModel"></param>
        /// <returns></returns>
        public static Dictionary<string, List<AggregatedDataItem>> GetDesigntimeChartSeries(ChartArrayModel chartArrayModel)
        {
            var res = new Dictionary<string, List<AggregatedDataItem>>();
            // Design mode gets a single series named "Design data" filled with the sample items
            // from GetChartSampleData.
            res.Add("Design data", new List<AggregatedDataItem>(GetChartSampleData()));
            return res;
        }


        /// <summary>
        /// Gets the datasource using HTML modle
        /// </summary>
        /// <param name="chartArrayModel"></param>
        /// <returns></returns>
        public static Dictionary<string, List<AggregatedDataItem>> GetChartSeries(ChartArrayModel chartArrayModel)
        {
            // The configuration carries the user's culture and a single chart built from the
            // requested fields and chart type.
            ReportViewConfiguration config = new ReportViewConfiguration()
            {
                CultureName = UserSpecificCache.GetUserCulture().Name,
            };
            var stack = chartArrayModel.ChartType;
            var charts = new[]
            {
                new ChartInfo {FieldsDefinition = chartArrayModel.FieldsDefinition, ChartType = stack}
            };
            config.UserCharts = charts;
            var context = ContextHolder.GetCurrentUserContext();

            // Grouping fields are applied only when at least one is given; otherwise config.Groups
            // keeps its default.
            if (chartArrayModel.GroupingField != null && chartArrayModel.GroupingField.Count > 0)
            {
                config.Groups = chartArrayModel.GroupingField.ToArray();
            }

            ReportViewContext contextResult;
            // With a context id, a cached context is reused as it stands and the config built
            // above is not applied to it. Only when the cache misses is the service asked to
            // update that context with the config.
            if (!string.IsNullOrWhiteSpace(chartArrayModel.ReportContextId))
            {
                var data = ControlDataCache.GetControlData(chartArrayModel.ReportContextId);
                if (data != null)
                {
                    // The cached model must be a ReportContextInfo, or this cast throws.
                    var model = (ReportContextInfo)data.Model;
                    contextResult = model.ReportViewContext;
                }
                else
                {
                    contextResult = ServiceHolder.ReportViewService.UpdateReportViewInfo(context, chartArrayModel.ReportContextId, config, 0, ReportTextOutputType.Xml);
                }
            }
            else
            {
                // Without a context id, a new report view is built and cached under its new
                // context id, so the next call with that id takes the cache path.
                contextResult = ServiceHolder.ReportViewService.BuildReportViewInfo(context, chartArrayModel.ReportId, chartArrayModel.FolderId, chartArrayModel.OldContextId, "", config, 0, ReportTextOutputType.Xml);
                var controlData = new ControlDataModel
                {
                    Model = new ReportContextInfo(contextResult),
                    FolderId = chartArrayModel.FolderId
                };
                ControlDataCache.Store(contextResult.ContextId, controlData);
            }
            if (contextResult == null) return null;
            // The matrix path asks the service to compute the matrix for the context; otherwise
            // the context's own aggregation data is used.
            var userAggregationData = chartArrayModel.UseMatrixAssource ?
                ServiceHolder.ReportViewService.ComputeReportViewInfoMatrix(context, contextResult.ContextId) :
                contextResult.ReportAggregationData;

            // Writing the resolved id back into the model is how callers learn which context to
            // key intersection data on.
            chartArrayModel.ReportContextId = contextResult.ContextId;
            ChartSource src = null;
            if (!chartArrayModel.UseMatrixAssource)
            {
                src = new ChartSource(userAggregationData);
            }
            else
            {
                // The matrix source is built from the first field definition only. It takes the
                // dimension id of the first row or the first column, depending on where that field
                // comes from, and leaves the id null when the matching list is empty. Without any
                // field definitions src stays null and an empty dictionary is returned.
                if (chartArrayModel.FieldsDefinition != null && chartArrayModel.FieldsDefinition.Length > 0)
                {
                    string dimenstionId = null;
                    string outputName = chartArrayModel.FieldsDefinition[0].OutputName;
                    bool isFromRow = chartArrayModel.FieldsDefinition[0].IsFromRowDimension;
                    if (isFromRow)
                    {
                        if (userAggregationData.Rows.Length > 0)
                        {
                            dimenstionId = userAggregationData.Rows[0].DimensionId;
                        }
                    }
                    else
                    {
                        if (userAggregationData.Columns.Length > 0)
                        {
                            dimenstionId = userAggregationData.Columns[0].DimensionId;
                        }
                    }
                    src = new ChartSource(userAggregationData.IntersectionData, outputName, isFromRow, dimenstionId);

                }
            }
            var fields = chartArrayModel.GetSeries();
            // Series names are joined by "|~|"; for example "Sales|~|Cost" becomes ["Sales",
            // "Cost"], and empty pieces are dropped.
            var seriesNames = !string.IsNullOrWhiteSpace(chartArrayModel.SeriesName) ? chartArrayModel.SeriesName.Split(new[] { "|~|" }, StringSplitOptions.RemoveEmptyEntries) : null;
            if (src == null) return new Dictionary<string, List<AggregatedDataItem>>();
            // Missing series names or fields are passed as empty arrays rather than null.
            return src.GetItems(seriesNames ?? new string[] { }, fields ?? new string[] { });
        }

        private List<ChartAggregatedItem> GetChartAggregatedItems(IEnumerable<AggregatedDataItem> source, ref List<IntersectionDataHolder> intersectionDataHolder)
        {
            // A null source gives null, not an empty list, so callers receive null for that
            // series.
            if (source == null)
            {
                return null;
            }
            var result = new List<ChartAggregatedItem>();
            foreach (var item in source)
            {
                // Items are wrapped with a label length of 0, and each wrapped item's key is
                // paired with its intersection so the cell can be resolved later.
                var chartItem = new ChartAggregatedItem(item, 0);
                result.Add(chartItem);
                intersectionDataHolder.Add(new IntersectionDataHolder()
                {
                    CellId = chartItem.IntersectionDataKey,
                    IntersectionData = item.Intersection,
                    IntersectionDataParentType = IntersectionDataParentType.Chart
                });
            }
            return result;
        }

        /// <summary>
        /// Load intersection data asynchronously by passing the same configuration but changing the intersection
        /// </summary>
        /// <param name="intersection">
        /// The intersection.
        /// </param>
        /// <param name="contextId"></param>
        /// <param name="textOutputType"></param>
        /// <param name="pageIndex"></param>
        /// <param name="useMatrix"></param>
        /// <returns>
        /// The <see cref="ReportViewContext"/>.
        /// </returns>
        public ReportViewContext LoadReportIntesectionDataAsync(IntersectionData intersection, string contextId, ReportTextOutputType textOutputType, int pageIndex = 0, bool useMatrix = false)
        {
            if (!string.IsNullOrEmpty(contextId))
            {
                // The page index is treated as 1-based and turned into 0-based, with a floor of
                // zero: 1 and 0 both become 0, and 3 becomes 2. An empty context id returns null
                // without calling the service.
                return ServiceHolder.ReportViewService.LoadReportIntersectionData(ContextHolder.GetCurrentUserContext(), contextId, Math.Max(0, pageIndex - 1), textOutputType, intersection, useMatrix);
            }
            return null;
        }

        public ReportViewContext RefreshReportAsync(string contextId, int pageIndex = 0, ReportTextOutputType textOutputType = ReportTextOutputType.Text, ReportViewConfiguration configuration = null)
        {
            if (!string.IsNullOrEmpty(contextId))
            {
                // A null configuration is replaced by a default ReportViewConfiguration. The page
                // index is converted the same way as above, and an empty context id again returns
                // null.
                return ServiceHolder.ReportViewService.RefreshReportData(ContextHolder.GetCurrentUserContext(), contextId, configuration ?? new ReportViewConfiguration(), Math.Max(0, pageIndex - 1), textOutputType);
            }
            return null;
        }
    }
}
