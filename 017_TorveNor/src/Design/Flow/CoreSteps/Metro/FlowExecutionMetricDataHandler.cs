/*
 * Answers metric questions for a flow-tracking folder. FetchStatistics loads the client statistic
 * rows tied to the folder's flow tracking id and filters on nothing else, neither date range nor
 * metric. Each other method first narrows that array in memory to rows whose section, sub-section
 * and action equal the metric's category, sub-category and metric name, then counts or times them.
 * A missing folder id, a missing folder, or extension data of another type yields an empty array
 * rather than an error.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    class FlowExecutionMetricDataHandler : IMetricDataHandler
    {
        public string Name
        {
            get { return "Flow Execution Tile Handler"; }
        }

        public ClientStatistic[] FetchStatistics(string folderId, ReportDateRange reportDateRange, MetricDefinition metric)
        {
            // Each of these three early exits returns a new empty array, so the methods below then
            // see zero rows.
            if (string.IsNullOrEmpty(folderId))
            {
                return new ClientStatistic[] { };
            }

            Folder folder = new ORM<Folder>().Fetch(folderId, false, false);
            if (folder == null)
            {
                return new ClientStatistic[] { };
            }

            // Only extension data of type FlowTrackingFolderData carries a tracking id. Any other
            // type, or none, falls through to the empty result.
            FlowTrackingFolderData folderData = folder.ExtensionData as FlowTrackingFolderData;
            if (folderData == null)
            {
                return new ClientStatistic[] { };
            }

            return new ORM<ClientStatistic>().Fetch(new WhereCondition[] { new FieldWhereCondition("flow_tracking_id", QueryMatchType.Equals, folderData.FlowTrackingId) }, false, false);
        }

        public int GetCount(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            // Matching uses string equality, so a null sub-category matches only rows with a null
            // sub-section, not an empty string.
            return statistics.Where(s => s.SectionName == metric.CategoryName && s.SubSectionName == metric.SubCategoryName && s.ActionName == metric.MetricName).Count();
        }

        public int GetPercentage(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            // Returns 0 for any input.
            return 0;
        }

        public int GetCurrentCount(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            // Counts matching rows that have no end time yet.
            return statistics.Where(s => !s.EndDateTime.HasValue 
                && s.SectionName == metric.CategoryName 
                && s.SubSectionName == metric.SubCategoryName 
                && s.ActionName == metric.MetricName).Count();
        }

        public TimeSpan GetMinTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            int[] times = statistics.Where(s => s.SectionName == metric.CategoryName && s.SubSectionName == metric.SubCategoryName && s.ActionName == metric.MetricName).Select(s => s.TimeTakenInSeconds).ToArray();
            int minTime = 0;
            foreach (int time in times)
            {
                // Zero times are skipped, so matching times 0, 12 and 5 give 5. If every time is
                // zero, or no row matches, the result is zero.
                if (time == 0)
                    continue;
                if (minTime == 0)
                    minTime = time;
                if (time < minTime)
                    minTime = time;
            }
            return TimeSpan.FromSeconds(minTime);
        }

        public TimeSpan GetMaxTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            int[] times = statistics.Where(s => s.SectionName == metric.CategoryName && s.SubSectionName == metric.SubCategoryName && s.ActionName == metric.MetricName).Select(s => s.TimeTakenInSeconds).ToArray();
            int maxTime = 0;
            foreach (int time in times)
            {
                if (time > maxTime)
                    maxTime = time;
            }
            return TimeSpan.FromSeconds(maxTime);
        }

        public TimeSpan GetAvgTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            int[] times = statistics.Where(s => s.SectionName == metric.CategoryName && s.SubSectionName == metric.SubCategoryName && s.ActionName == metric.MetricName).Select(s => s.TimeTakenInSeconds).ToArray();
            if (times.Length == 0)
                return TimeSpan.Zero;
            int totalTime = 0;
            Array.ForEach<int>(times, t => totalTime += t);
            // Integer division truncates: matching times 7 and 8 average to 7 seconds.
            return TimeSpan.FromSeconds(totalTime / times.Length);
        }

        public bool HasData(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            // True when at least one row matches all three of the metric's names.
            return statistics.Where(s => s.SectionName == metric.CategoryName && s.SubSectionName == metric.SubCategoryName && s.ActionName == metric.MetricName).Count() > 0;
        }
    }
}
