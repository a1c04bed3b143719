/*
 * Keeps drill-down info per report context id in one process-wide ConcurrentDictionary. Lookups
 * return null for unknown ids, and Add keeps an existing entry. AddOrUpdate swaps only the entry
 * it just read, and Remove returns what it took out.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using TorveNor.Design.Report.DrillDown;

namespace TorveNor.Design.Report.Service.Utils
{
    public class ReportDrillDownData
    {
        static ConcurrentDictionary<string, BaseDrillDownInfo> drillDownInfo = new ConcurrentDictionary<string, BaseDrillDownInfo>();

        public static BaseDrillDownInfo GetByContextId(string contextId)
        {
            if (drillDownInfo.ContainsKey(contextId))
            {
                return drillDownInfo[contextId];
            }
            return null;
        }

        public static void Add(string contextId, BaseDrillDownInfo data)
        {
            drillDownInfo.TryAdd(contextId, data);
        }

        public static void AddOrUpdate(string contextId, BaseDrillDownInfo data)
        {
            BaseDrillDownInfo originalData = GetByContextId(contextId);
            if (originalData != null)
            {
                drillDownInfo.TryUpdate(contextId, data, originalData);
            }
            else
            {
                Add(contextId, data);
            }
        }

        /// <summary>
        /// Null when nothing was stored under the id.
        /// </summary>
        public static BaseDrillDownInfo Remove(string contextId)
        {
            BaseDrillDownInfo deletedData;
            drillDownInfo.TryRemove(contextId, out deletedData);
            return deletedData;
        }
    }
}
