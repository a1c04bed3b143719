/*
 * Caches, per user session, the intersection data behind each cell of a rendered matrix or chart,
 * so a later request for one cell needs no report rebuild. A static time-bound cache is keyed by
 * session key, and each entry maps a report context id to its list of holders. Store and Remove
 * edit that map. GetIntersectionDataHolder reads it and, on a miss, rebuilds and stores the list
 * for matrices or charts before picking the holder whose CellId matches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Decisions.Models;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Utilities.Data;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class IntersectionDataHelper
    {
        /// <summary>
        /// Shared by all requests in the process; both constructor spans are fifteen minutes.
        /// </summary>
        private static readonly TimeBoundCache<string, SyncDictionary<string, List<IntersectionDataHolder>>>
					IntersectionDataHolderDictionary =
						new TimeBoundCache<string, SyncDictionary<string, List<IntersectionDataHolder>>>(
					TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(15));

        public static bool Store(string reportContextId, List<IntersectionDataHolder> intersectionDataHolder)
        {
            try
            {
                var sessionKey = ControlDataCache.GetSessionKey();
                // A null result is taken to mean this session has no dictionary yet.
                var currentSessionITH = IntersectionDataHolderDictionary[sessionKey];
                if (currentSessionITH == null)
                {
                    IntersectionDataHolderDictionary[sessionKey] = new SyncDictionary<string, List<IntersectionDataHolder>>();
                    currentSessionITH = IntersectionDataHolderDictionary[sessionKey];
                }
                // Adding and then assigning lets one call both create and replace an entry, so a
                // second Store for the same id overwrites the earlier list.
                if (!currentSessionITH.ContainsKey(reportContextId))
                    currentSessionITH.Add(reportContextId, null);

                currentSessionITH[reportContextId] = intersectionDataHolder;
                return true;
            }
            catch (Exception)
            {
                // Any exception becomes false, so callers learn only that the write did not
                // happen.
                return false;
            }
        }

        public static bool Remove(string reportContextId)
        {
            try
            {
                var sessionKey = ControlDataCache.GetSessionKey();
                var currentSessionITH = IntersectionDataHolderDictionary[sessionKey];
                // If the session has no dictionary, this dereference throws and the catch below
                // reports false, the same result as an unknown id.
                if (currentSessionITH.ContainsKey(reportContextId))
                {
                    IntersectionDataHolderDictionary[sessionKey].Remove(reportContextId);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Throws BusinessRuleException when no list exists for the report context after any
        /// rebuild. Otherwise it returns the first holder whose CellId equals IntersectCellId, or
        /// null when none matches.
        /// </summary>
        public static IntersectionDataHolder GetIntersectionDataHolder(IntersectionDataHolderGetter intersectionDataHolderGetter)
        {
            var sessionKey = ControlDataCache.GetSessionKey();
            var currentSessionITH = IntersectionDataHolderDictionary[sessionKey];

            // Check if the session key-value is in the cache, if it isn't recalculate it.
            if (currentSessionITH == null || !currentSessionITH.ContainsKey(intersectionDataHolderGetter.ReportContextId))
            {
                // Tile and None rebuild nothing, so an uncached id of those types ends in the
                // BusinessRuleException below; any other value throws ArgumentOutOfRangeException.
                switch (intersectionDataHolderGetter.IntersectionDataParentType)
                {
                    // each time we want to recalculate IntersectionDataHolder generate a new list by calling the function RecomputeIntersectionDataForMatrix
                    case IntersectionDataParentType.Matrix:
                        var matrixHolders = RecomputeIntersectionDataForMatrix(intersectionDataHolderGetter.ReportContextId);
                        // A null list means the rebuild failed, and nothing is stored.
                        if (matrixHolders != null)
                            Store(intersectionDataHolderGetter.ReportContextId, matrixHolders);
                        break;

                    case IntersectionDataParentType.Chart:
                        // The getter must be a ChartIntersectionDataHolderGetter; otherwise the
                        // as-cast passes null and the rebuild throws, uncaught here. As in the
                        // matrix case, Store's result is ignored.
                        Store(intersectionDataHolderGetter.ReportContextId,
                              RecomputeIntersectionForChart(intersectionDataHolderGetter as ChartIntersectionDataHolderGetter));
                        break;

                    case IntersectionDataParentType.Tile:
                        break;

                    case IntersectionDataParentType.None:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("intersectionDataHolderGetter");
                }
            }

            // Only a null reference is fetched again; a non-null one is used as already held.
            if (currentSessionITH == null) // just in case the above recalculation failed, try to bring the updated entry
                IntersectionDataHolderDictionary.TryGetValue( sessionKey ,out currentSessionITH);

            if (currentSessionITH != null && currentSessionITH.ContainsKey(intersectionDataHolderGetter.ReportContextId))
            {
                var iths = currentSessionITH[intersectionDataHolderGetter.ReportContextId];
                return
                    iths.FirstOrDefault(t => t.CellId == intersectionDataHolderGetter.IntersectCellId);
            }
            else
                throw new BusinessRuleException("Intersection Data not found, please refresh the page to rebuild it.");
        }

        /// <summary>
        /// Asks the report view service to compute the matrix for the current user context, lays it
        /// out through MatrixView and makes one holder per cell; any exception yields null.
        /// </summary>
        private static List<IntersectionDataHolder> RecomputeIntersectionDataForMatrix(string reportContextId)
        {
	        var intersectionDataHolders = new List<IntersectionDataHolder>();
	        try
	        {
		        var context = UserContextHolder.GetCurrent();
		        var service = ServiceHolder.ReportViewService;
		        var model = service.ComputeReportViewInfoMatrix(context, reportContextId);

		        var modelForPage = new MatrixView();
		        modelForPage.PrepareData(model);
		        foreach (var cell in modelForPage.MatrixInfo.Cells)
		        {
			        // The id order is row id, column id, column index, row index. Row "r1", column
			        // "c2", column index 3 and row index 0 give "r1_c2_3_0", and a lookup finds
			        // the cell only if IntersectCellId has this same form.
			        var cellIdFixed = string.Format("{0}_{1}_{2}_{3}", cell.OwningRow.Id, cell.OwningColumn.Id, cell.ColumnIndex, cell.RowIndex);
			        intersectionDataHolders.Add(new IntersectionDataHolder()
			        {
				        CellId = cellIdFixed,
				        IntersectionData = cell.IntersectionData,
				        IntersectionDataParentType = IntersectionDataParentType.Matrix
			        });
		        }
	        }
	        catch (Exception)
	        {
		        return null;
	        }
	        return intersectionDataHolders;
        }
        
        /// <summary>
        /// Makes one holder per data row across all series, keyed by
        /// ChartAggregatedItem.GenerateKey. This path has no try, so errors reach the caller. Rows
        /// with the same key all stay in the list, and the lookup returns the first of them.
        /// </summary>
        private static List<IntersectionDataHolder> RecomputeIntersectionForChart
            (ChartIntersectionDataHolderGetter chartIntersectionDataHolderGetter)
        {
            var seriesDictionary = PageController.GetChartSeries(chartIntersectionDataHolderGetter.ChartArrayModel);
            var intersectionDataHolderList = new List<IntersectionDataHolder>();
            foreach (var seriesPair in seriesDictionary)
            {
                foreach (var dataRow in seriesPair.Value)
                {
                    var chartIntersectionCellID = ChartAggregatedItem.GenerateKey(dataRow);
                    intersectionDataHolderList.Add(new IntersectionDataHolder()
                    {
                        CellId = chartIntersectionCellID,
                        IntersectionData = dataRow.Intersection,
                        IntersectionDataParentType = IntersectionDataParentType.Chart
                    });
                }
            }
            return intersectionDataHolderList;
        }
    }
}
