/*
 * Turns a profiling session's CPU samples and timed profile results into JavaScript array-literal
 * strings for a chart and a tree grid, keeping only data inside a start/end window with both ends
 * inclusive. ProcessorChartHelper holds one ProfileSession that all its methods read.
 * GetCpuValuesAsJson emits [time, value] pairs. GetParentResults emits one row per root entry, and
 * GetChildResults one row per direct child of a given id. Each row sums the entry's in-range
 * milliseconds and calls the recursive CalculateChildTimes to total the in-range times of leaf
 * descendants. DateTimeDisplayFormat picks a strftime-style axis format from the window length,
 * and ToJsDateTime produces the argument list for a JavaScript Date constructor.
 */
using TorveNor.Design.Report;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static RalroRel.Areas.Profile.Models.ProcessorModel;
using System.Web;

namespace RalroRel.Areas.Profile.Models
{
    public static class Helpers
    {
        /// <summary>
        /// Produces year, month, day, hour, minute and second separated by commas. The month is
        /// lowered by one because JavaScript Date months are zero-based, so March is written as 2.
        /// </summary>
        public static string ToJsDateTime(this DateTimeOffset datetime)
        {
            return $"{datetime.Year},{datetime.Month - 1},{datetime.Day},{datetime.Hour},{datetime.Minute},{datetime.Second}";
        }
    }

    public class ProcessorChartHelper 
    {
        /// <summary>
        /// Session whose Processor samples and Results every instance method reads.
        /// </summary>
        private ProfileSession ProfileSession { get; set; }

        public ProcessorChartHelper(ProfileSession profileSession)
        {
            ProfileSession = profileSession;
        }

        /// <summary>
        /// Returns a literal such as [['&lt;When&gt;',12.5],['&lt;When&gt;',3]]. An empty or null
        /// sample list gives "[]".
        /// </summary>
        public string GetCpuValuesAsJson(DateTimeOffset startDateTime, DateTimeOffset endDateTime)
        {
            StringBuilder json = new StringBuilder();
            bool first = true;
            json.Append("[");
            foreach (var item in ProfileSession.Processor ?? new List<ProcessorUsage>())
            {
                // The DateTime is converted implicitly to DateTimeOffset for the comparison with
                // the bounds.
                DateTime date = item.When;
                if (startDateTime <= date && date <= endDateTime)
                {
                    double cpuValue = item.Value;
                    if (!first)
                    {
                        json.Append(",");
                    }
                    else
                    {
                        first = false;
                    }
                    json.Append("[");
                    json.Append("'");
                    // The timestamp is written with the current culture's default DateTime format.
                    // The value below uses the invariant culture, so its decimal separator is
                    // always a dot.
                    json.Append(item.When);
                    json.Append("',");
                    json.Append(cpuValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    json.Append("]");
                }
            }  
            json.Append("]");
            return json.ToString();
        }

        /// <summary>
        /// Each row has the form ['id',"name",'type','childTime','0 or 1','callCount','time']. Only
        /// entries with no parent that have at least one time inside the window appear.
        /// </summary>
        public string GetParentResults(DateTimeOffset startDateTime, DateTimeOffset endDateTime)
        {
            //Get the full list of entries with no parent, then get and add all of the children of those entries to the list of entries to be compiled, and then use that list as the data.
            ProfileResult[] allProfileEntriesByReference = ProfileSession.Results;

            StringBuilder json = new StringBuilder();
            bool first = true;
            json.Append("[");
            foreach (var entry in ProfileSession.Results)
            {
                if (string.IsNullOrEmpty(entry.ParentId))
                {
                    double time = 0;
                    double childTime = 0;
                    int callCount = 0;
                    bool hasChild = false;
                    bool hasTimeInRange = false;
                    foreach (var item in entry.Times)
                    {
                        DateTime date = item.When;
                        if (startDateTime <= date && date <= endDateTime)
                        {
                            time += item.Milliseconds;
                            hasTimeInRange = true;
                        }
                    }

                    // A root whose own times all fall outside the window is left out, even if its
                    // descendants have in-range times.
                    if (hasTimeInRange)
                    {
                        string id = entry.Id;
                        string name = entry.ProfileName?.Replace("\\", "\\\\").Replace("\"", "\\\"");
                        ProfilerType type = entry.Type;
                        if (!first)
                        {
                            json.Append(",");
                        }
                        else
                        {
                            first = false;
                        }
                        // For an entry with no children, CalculateChildTimes counts the entry
                        // itself, giving callCount 1 and childTime equal to its own in-range time.
                        CalculateChildTimes(id, allProfileEntriesByReference, entry, ref childTime, ref hasChild, ref callCount, startDateTime, endDateTime);

                        json.Append("[");
                        json.Append("'");
                        json.Append(id);
                        json.Append("',\"");
                        // The name is placed inside double quotes, with its quotes and backslashes
                        // escaped.
                        json.Append(name);
                        json.Append("\",'");
                        json.Append(type);
                        json.Append("',");
                        json.Append("'");
                        // Formats with the current culture and then turns a comma decimal
                        // separator into a dot, so 12,500 in a comma culture becomes 12.500.
                        json.Append($"{childTime:0.000}".Replace(",", "."));
                        json.Append("','");
                        // The flag is 1 when any descendant exists at any depth, whether or not
                        // its times fall inside the window.
                        int numchild = hasChild ? 1 : 0;
                        json.Append(numchild);
                        json.Append("','");
                        json.Append(callCount);
                        json.Append("','");
                        json.Append($"{time:0.000}".Replace(",", "."));
                        json.Append("']");
                    }
                }
            }
            json.Append("]");
            return json.ToString();
        }

        public string GetChildResults(string parentId, DateTimeOffset startDateTime, DateTimeOffset endDateTime)
        {
            // Children are matched by exact string equality of ParentId with the given id.
            var entries = ProfileSession.Results.Where(p => p.ParentId == parentId);
            StringBuilder json = new StringBuilder();
            bool first = true;
            json.Append("[");
            foreach (var entry in entries)
            {
                double time = 0;
                double childTime = 0;
                int callCount = 0;
                bool hasChild = false;
                bool hasTimeInRange = false;
                foreach (var item in entry.Times)
                {
                    DateTime date = item.When;
                    if (startDateTime <= date && date <= endDateTime)
                    {
                        time += item.Milliseconds;
                        hasTimeInRange = true;
                    }
                }

                if (hasTimeInRange)
                {
                    string id = entry.Id;
                    // Unlike parent rows, the child name is URL-decoded before its backslashes and
                    // quotes are escaped.
                    var name = System.Net.WebUtility.UrlDecode( entry.ProfileName)?.Replace("\\", "\\\\").Replace("\"", "\\\"");
                    var type = entry.Type;

                    CalculateChildTimes(id, ProfileSession.Results, entry, ref childTime, ref hasChild, ref callCount, startDateTime, endDateTime);

                    if (!first)
                    {
                        json.Append(",");
                    }
                    else
                    {
                        first = false;
                    }

                    json.Append("['");
                    json.Append(id);
                    json.Append("',\"");
                    json.Append(name);
                    json.Append("\",'");
                    json.Append(type);
                    json.Append("','");
                    json.Append($"{childTime:0.000}".Replace(",", "."));
                    json.Append("','");
                    int numchild = hasChild ? 1 : 0;
                    json.Append(numchild);
                    json.Append("','");
                    json.Append(callCount);
                    json.Append("','");
                    json.Append($"{time:0.000}".Replace(",", "."));
                    json.Append("']");
                }
            }
            json.Append("]");
            return json.ToString();
        }


        /// <summary>
        /// Thresholds: under 5 minutes shows seconds, under 5 days shows minutes, under 60 days
        /// shows the day with an abbreviated month, under 360 days shows year and month, and
        /// anything longer shows the year only. For example, a 3-hour window gives
        /// "%y-%m-%d.%H:%M". A window whose end is before its start has a negative interval and so
        /// gets the seconds format.
        /// </summary>
        public static string DateTimeDisplayFormat(DateTimeOffset start, DateTimeOffset end)
        {
            TimeSpan interval = end.Subtract(start);
            if (interval.TotalMinutes < 5)
            {
                return @"%y-%m-%d.%H:%M:%S";
            }
            if (interval.TotalDays < 5)
            {
                return @"%y-%m-%d.%H:%M";
            }
            if (interval.TotalDays < 60)
            {
                return @"%y-%b-%d";
            }
            if (interval.TotalDays < 360)
            {
                return @"%Y-%b";
            }
            return @"%Y";
        }

        /// <summary>
        /// Walks the descendants of id depth-first. Only entries with no children of their own
        /// (leaves) add to processcount and add their in-range milliseconds to expectedTime. For
        /// example, for a root A with leaf child B (in-range times 5 and 7) and child C whose leaf
        /// child D has 3, the result is expectedTime 15, processcount 2 and hasChild true.
        /// </summary>
        private void CalculateChildTimes(string id, ProfileResult[] context, ProfileResult currelement, ref double expectedTime, ref bool hasChild, ref int processcount, DateTimeOffset start, DateTimeOffset end)
        {
            bool hasDirectChild = false;

            // A null context is treated as empty. Entries with an empty Id are never treated as
            // children.
            foreach (var element in (context ?? new ProfileResult[0]).Where(p => !(string.IsNullOrEmpty(p.Id)) && p.ParentId == id).ToList())
            {
                hasDirectChild = true;
                if (!hasChild)
                {
                    hasChild = true;
                }
                CalculateChildTimes(element.Id, context, element, ref expectedTime, ref hasChild, ref processcount, start, end);
            }

            //if there are no child times -> show the value (if it were called in this session)
            if (!hasDirectChild)
            {
                // hasDirectChild is local to this call, while hasChild is shared through ref. The
                // leaf test therefore applies to this element alone.
                processcount++;
                foreach (var item in currelement.Times)
                {
                    DateTime date = item.When;
                    if (start <= date && date <= end)
                    {
                        expectedTime += item.Milliseconds;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Carries the chart data, grid data, window bounds as strings and the chosen display format to
    /// the view.
    /// </summary>
    public class ProcessorModel
    {
        public object CpuData { get; set; }
        public object GridData { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string DisplayFormat { get; set; }
    }
}
