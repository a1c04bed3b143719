/*
 * Builds a database query over client statistic rows for one metric and derives tile figures from
 * the rows it returns. A caller first gets rows from FetchStatistics, then passes that array to
 * the count, percentage, timing and has-data methods, which work on it in memory. GetPercentage is
 * the only one that goes back to the database: it runs a second, broader fetch to get its
 * denominator. One static ORM instance serves the queries of every handler instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    public class ClientStatisticMetricHandler : IMetricDataHandler
    {
        public static string NAME = "Default Metric Handler";
        public string Name { get { return NAME;  } }

        private static ORM<ClientStatistic> orm = new ORM<ClientStatistic>();
        public ClientStatistic[] FetchStatistics(string folderId, ReportDateRange reportDateRange, MetricDefinition metric)
        {
            List<WhereCondition> whereConditions = new List<WhereCondition>();
            whereConditions.Add(new FieldWhereCondition("section_name", QueryMatchType.Equals, metric.CategoryName));
            // An empty or null sub-category matches only rows whose sub_section_name is NULL, not
            // rows with any sub-section.
            if (string.IsNullOrEmpty(metric.SubCategoryName))
            {
                whereConditions.Add(new FieldWhereCondition("sub_section_name", QueryMatchType.IsNull, true));
            }
            else
            {
                whereConditions.Add(new FieldWhereCondition("sub_section_name", QueryMatchType.Equals, metric.SubCategoryName));
            }
            // With no metric name the action filter is dropped, so every action in the section and
            // sub-section is returned. GetPercentage relies on this to fetch its total.
            if (!string.IsNullOrEmpty(metric.MetricName))
            {
                whereConditions.Add(new FieldWhereCondition("action_name", QueryMatchType.Equals, metric.MetricName));
            }
            // Both bounds are strict. With NumberOfDays 7, a row stamped exactly at FromDate or
            // exactly at FromDate plus seven days is left out. A null range applies no date filter
            // at all.
            if (reportDateRange != null)
            {
                whereConditions.Add(new AndWhereSet(new FieldWhereCondition("date_time", QueryMatchType.GreaterThan, reportDateRange.FromDate), 
                                                    new FieldWhereCondition("date_time", QueryMatchType.LessThan, reportDateRange.FromDate.AddDays(reportDateRange.NumberOfDays))));
            }
            
            ClientStatistic[] results = orm.Fetch(whereConditions.ToArray(), false, false);
            return results;
        }

        public int GetCount(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            return statistics.Length;
        }

        public int GetPercentage(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            // The denominator covers the same section, sub-section and date range across all
            // actions, because MetricName is left unset here.
            ClientStatistic[] total = FetchStatistics(folderId, reportDateRange, new MetricDefinition { 
                CategoryName = metric.CategoryName,
                SubCategoryName = metric.SubCategoryName
            });

            // An empty input or an empty total gives 0. This also avoids dividing by zero.
            if (ArrayUtilities.IsEmpty(statistics) || ArrayUtilities.IsEmpty(total))
            {
                return 0;
            }

            // Float division is followed by truncation toward zero, so 3 matching rows out of 8
            // gives 37.5, which is returned as 37.
            return (int)(statistics.Length / (float)total.Length * 100d);
        }

        public int GetCurrentCount(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            // A row with no end time is counted as still in progress.
            return statistics.Count(s => !s.EndDateTime.HasValue);
        }

        public TimeSpan GetMinTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            int[] times = statistics.Select(s => s.TimeTakenInSeconds).ToArray();
            int minTime = 0;
            foreach (int time in times)
            {
                // Zero-second rows are skipped, so this finds the smallest non-zero time. For
                // times 0, 12 and 5 the result is 5; an empty array or all zeros gives zero.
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
            int[] times = statistics.Select(s => s.TimeTakenInSeconds).ToArray();
            int maxTime = 0;
            foreach (int time in times)
            {
                // The maximum starts at zero, so an empty array gives TimeSpan.Zero.
                if (time > maxTime)
                    maxTime = time;
            }
            return TimeSpan.FromSeconds(maxTime);
        }

        public TimeSpan GetAvgTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            int[] times = statistics.Select(s => s.TimeTakenInSeconds).ToArray();
            if (times.Length == 0)
                return TimeSpan.Zero;
            int totalTime = 0;
            // Unlike GetMinTime, zero-second rows count here. The int sum is divided by an int, so
            // 10, 15 and 16 sum to 41 and average to 13 seconds rather than 13.67.
            Array.ForEach<int>(times, t => totalTime += t);
            return TimeSpan.FromSeconds(totalTime / times.Length);
        }

        public bool HasData(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics)
        {
            return statistics.Length != 0;
        }
    }
}
