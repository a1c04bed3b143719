/*
 * Builds dashboard tile data from metric statistics, through a metric data handler that is chosen
 * by name or taken as the default. GetTileDataForMetrics calls GetTileData once per metric id and
 * flattens the results. GetTileData looks the metric up in the entity cache, fetches its
 * statistics from the handler and turns them into one shape tile with six display values.
 * GetTileDataForBusinessFlow instead sets the handler, folder and date range as static fields on
 * BusinessMetricService, runs a synchronous flow, collects the tiles it returns and clears those
 * fields afterwards. Handlers come from GetHandlers, which combines two built-in handlers with
 * types found by reflection and removes duplicate names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    [RegisterUser()]
    [AutoRegisterService("TileReturnService", typeof(ITileReturnService))]
    [System.ServiceModel.ServiceKnownType(typeof(TorveNor.ServiceLayer.Services.Statistics.MetricDefinition))]
    public class TileReturnService : ITileReturnService
    {
        /// <summary>
        /// Passes ServicesHolder a factory that builds a new TileReturnService when one is needed.
        /// </summary>
        public static ITileReturnService Instance
        {
            get
            {
                return ServicesHolder.GetService<ITileReturnService>(
                    () => {
                        return new TileReturnService();
                    });
            }
        }

        public AbstractTileReturn[] GetTileDataForMetrics(AbstractUserContext userContext, string[] metrics, string folderId, ReportDateRange reportDateRange, string overrideTileHandlerName)
        {
            // A null metrics array gives an empty result. Tiles keep the order of the metric ids,
            // and any unknown id throws from GetTileData, which aborts the whole call.
            return (metrics ?? new string[0])
                .SelectMany(metricId => GetTileData(userContext, metricId, folderId, reportDateRange, overrideTileHandlerName))
                .ToArray();
        }

        /// <summary>
        /// Runs the tile flow with the folder as its input while the metric handler, folder and
        /// date range are set for the business metric values it reads; every tile the flow returns
        /// (a single Tile or a list of Tiles) is given back.
        /// </summary>
        public TileReturn[] GetTileDataForBusinessFlow(AbstractUserContext userContext, string folderId, ReportDateRange reportDateRange, string businessFlowId, string overrideTileHandlerName)
        {
            // Both null and empty ids throw ArgumentNullException.
            if (string.IsNullOrEmpty(businessFlowId))
                throw new ArgumentNullException(nameof(businessFlowId));

            IMetricDataHandler handler = GetHandler(overrideTileHandlerName);
            // These are assigned before the flow starts and reset in the finally block, so they
            // hold only for the length of the synchronous run, even when the flow throws.
            BusinessMetricService.folderId = folderId;
            BusinessMetricService.dateRange = reportDateRange;
            BusinessMetricService._handler = handler;
            try
            {
                // Only the folder id is given; page name and page context id are passed as null.
                var result = TorveNor.Design.Flow.FlowEngine.StartSyncFlow(businessFlowId, new DataPair[]
                {
                    new DataPair(TileReturnFlowBehavior.INPUT_FOLDER_ID, folderId),
                    new DataPair(TileReturnFlowBehavior.INPUT_PAGE_NAME, null),
                    new DataPair(TileReturnFlowBehavior.INPUT_PAGE_CONTEXT_ID, null)
                });

                List<TileReturn> tiles = new List<TileReturn>();
                // A null result or null ResultData gives an empty array. Outputs of any other type
                // are ignored, a null OutputValue matches neither pattern, and null items inside a
                // list are dropped.
                foreach (DataPair pair in result?.ResultData ?? new DataPair[0])
                {
                    if (pair.OutputValue is TileReturn tile)
                        tiles.Add(tile);
                    else if (pair.OutputValue is IEnumerable<TileReturn> list)
                        tiles.AddRange(list.Where(t => t != null));
                }
                return tiles.ToArray();
            }
            finally
            {
                // Thread statics must not outlive the call on a pooled thread.
                BusinessMetricService._handler = null;
                BusinessMetricService.dateRange = null;
                BusinessMetricService.folderId = null;
            }
        }

        /// <summary>
        /// One shape tile for the metric, holding every display value the handler computes from
        /// the statistics of the folder and date range; the tile is highlighted when there is data.
        /// </summary>
        public AbstractTileReturn[] GetTileData(AbstractUserContext userContext, string metricId, string folderId, ReportDateRange reportDateRange, string overrideTileHandlerName)
        {
            // A linear search over every cached metric, using an exact, case-sensitive Id match.
            MetricDefinition metric = EntityCache<MetricDefinition>.GetCache().AllEntities.FirstOrDefault(m => m.Id == metricId);
            if (metric == null)
                throw new LoggedException("Metric Not Found " + metricId);

            IMetricDataHandler handler = GetHandler(overrideTileHandlerName);
            // A null result from the handler becomes an empty array, so every handler call below
            // receives a non-null statistics array.
            ClientStatistic[] statistics = handler.FetchStatistics(folderId, reportDateRange, metric) ?? new ClientStatistic[0];
            // Falls back to the current culture when there is no user context or it yields no
            // culture.
            CultureInfo culture = userContext?.GetUserCulture() ?? CultureInfo.CurrentCulture;

            return new AbstractTileReturn[]
            {
                new TileShapeReturn
                {
                    MetricId = metric.Id,
                    TileName = metric.EntityName ?? metric.MetricName,
                    Highlighted = handler.HasData(folderId, reportDateRange, metric, statistics),
                    Indicator = IndicatorType.None,
                    Metrics = new[]
                    {
                        new TileMetricReturn { MetricName = MetricDisplayType.Count, MetricValue = handler.GetCount(folderId, reportDateRange, metric, statistics).ToString(culture) },
                        new TileMetricReturn { MetricName = MetricDisplayType.Percentage, MetricValue = handler.GetPercentage(folderId, reportDateRange, metric, statistics).ToString(culture) },
                        new TileMetricReturn { MetricName = MetricDisplayType.AvgTime, MetricValue = handler.GetAvgTime(folderId, reportDateRange, metric, statistics).ToString() },
                        new TileMetricReturn { MetricName = MetricDisplayType.MaxTime, MetricValue = handler.GetMaxTime(folderId, reportDateRange, metric, statistics).ToString() },
                        new TileMetricReturn { MetricName = MetricDisplayType.MinTime, MetricValue = handler.GetMinTime(folderId, reportDateRange, metric, statistics).ToString() },
                        new TileMetricReturn { MetricName = MetricDisplayType.CurrentCount, MetricValue = handler.GetCurrentCount(folderId, reportDateRange, metric, statistics).ToString(culture) },
                    }
                }
            };
        }

        public string[] GetTileHandlerNames(AbstractUserContext userContext)
        {
            // The names come from the list with duplicates removed, so each name appears once.
            return GetHandlers().Select(h => h.Name).ToArray();
        }

        /// <summary>
        /// The built-in handlers and every other public handler type found in the loaded
        /// assemblies, one per name.
        /// </summary>
        private static IMetricDataHandler[] GetHandlers()
        {
            // The built-in handlers are placed first so that they win any name clash in the
            // GroupBy below.
            List<IMetricDataHandler> handlers = new List<IMetricDataHandler> { new ClientStatisticMetricHandler(), new FlowExecutionMetricDataHandler() };
            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(IMetricDataHandler), true))
            {
                // Skips interfaces, types already in the list (the built-ins) and types without a
                // public parameterless constructor. Every call to this method creates a fresh
                // instance of each handler.
                if (type.IsInterface || handlers.Any(h => h.GetType() == type) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                handlers.Add((IMetricDataHandler)Activator.CreateInstance(type));
            }
            // GroupBy keeps groups in order of first appearance, so the first handler with each
            // name survives. For example, a discovered type reporting the same Name as a built-in
            // is dropped.
            return handlers.GroupBy(h => h.Name).Select(g => g.First()).ToArray();
        }

        /// <summary>
        /// No name gives the default handler; a name that no handler has is an error.
        /// </summary>
        private static IMetricDataHandler GetHandler(string handlerName)
        {
            // A null or empty name takes BusinessMetricService.Handler instead of searching the
            // list.
            if (string.IsNullOrEmpty(handlerName))
                return BusinessMetricService.Handler;
            // Rebuilds the whole handler list by reflection on every lookup, and the name match is
            // exact.
            IMetricDataHandler handler = GetHandlers().FirstOrDefault(h => h.Name == handlerName);
            if (handler == null)
                throw new LoggedException("Tile handler not found: " + handlerName);
            return handler;
        }
    }
}
