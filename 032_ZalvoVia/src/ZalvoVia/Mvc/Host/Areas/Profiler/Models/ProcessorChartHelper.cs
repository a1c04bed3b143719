/*
 * Turns a profiling session's processor samples and timing results into array-literal strings for
 * charts, keeping only entries whose time falls inside an inclusive start-to-end window.
 * GetCpuValuesAsJson emits one [time, value] pair per processor sample. GetParentResults emits one
 * row per top-level result, and GetChildResults emits one row per result under a given parent.
 * Both row builders sum each result's own in-window milliseconds and skip results that have none.
 * They then call CalculateChildTimes, which walks the descendants through ParentId links to total
 * the leaf time and count the leaves. Strings in the output are single-quoted, except the profile
 * name, which is double-quoted.
 */
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace ZalvoVia.Mvc.Host.Areas.Profiler.Models
{
    public class ProcessorChartHelper
    {

        ProfileSession ProfileSession;

        public ProcessorChartHelper(ProfileSession profileSession)
        {
            this.ProfileSession = profileSession;
        }

        public string GetCpuValuesAsJson(DateTimeOffset startDateTime, DateTimeOffset endDateTime)
        {
            StringBuilder jsonString = new StringBuilder();
            bool isFirst = true;
            jsonString.Append("[");


            // A null Processor list is treated as empty, so the result is then "[]".
            foreach (var p in this.ProfileSession.Processor ?? new List<ProcessorUsage>())
            {
                DateTime when = p.When;
                // When is a DateTime and is converted implicitly to DateTimeOffset for the
                // comparison; both bounds are inclusive.
                if (startDateTime <= when && when <= endDateTime)
                {
                    var value = p.Value;
                    if (isFirst) isFirst = false; else jsonString.Append(",");

                    jsonString.Append("[");
                    jsonString.Append("'");
                    // The time and the value are written with their default ToString, so their
                    // text follows the current culture.
                    jsonString.Append(p.When);
                    jsonString.Append("',");
                    jsonString.Append(value);
                    jsonString.Append("]");
                }

            }
            jsonString.Append("]");
            return jsonString.ToString();
        }


        public string GetParentResults(DateTimeOffset startDateTime, DateTimeOffset endDateTime)
        {
            var ProfileResults = ProfileSession.Results;
            StringBuilder jsonString = new StringBuilder();
            bool isFirst = true;
            jsonString.Append("[");
            foreach (var p in this.ProfileSession.Results)
            {

                // Only results with a null or empty ParentId become rows here.
                if (string.IsNullOrEmpty(p.ParentId))
                {

                    // Both seconds and expectedTime accumulate Milliseconds values, not seconds.
                    double seconds = 0;
                    double expectedTime = 0;
                    int processcount = 0;
                    bool hasChild = false;
                    var hasTimes = false;
                    foreach (var t in p.Times)
                    {

                        DateTime when = t.When;
                        if (startDateTime <= when && when <= endDateTime)
                        {
                            seconds += t.Milliseconds;
                            hasTimes = true;
                        }
                    }
                    // A result with no time in the window adds neither a row nor a comma.
                    if (!hasTimes)
                    {
                        continue;
                    }
                    String id = p.Id;
                    String profileName = p.ProfileName;
                    ProfilerType type = p.Type;

                    if (isFirst) isFirst = false; else jsonString.Append(",");

                    // Fills expectedTime, hasChild and processcount from the descendants. For
                    // example, a parent whose two leaf children have 10 and 5 in-window
                    // milliseconds gets expectedTime 15, hasChild true and processcount 2. A
                    // result with no children gets processcount 1 and its own in-window total.
                    CalculateChildTimes(id, ProfileResults, p, ref expectedTime, ref hasChild, ref processcount, startDateTime, endDateTime);

                    // Row layout is id, name, type, leaf total, has-children flag 0 or 1, leaf
                    // count, own total; every field after the name is written as a quoted string.
                    jsonString.Append("[");
                    jsonString.Append("'");
                    jsonString.Append(id);
                    jsonString.Append("',\"");
                    jsonString.Append(profileName);
                    jsonString.Append("\",'");
                    jsonString.Append(type);
                    jsonString.Append("',");
                    jsonString.Append("'");
                    // Uses three decimals, and any comma is turned into a dot so cultures with a
                    // comma decimal separator give the same text; for example, 12.5 becomes
                    // 12.500.
                    jsonString.Append(string.Format("{0:0.000}", expectedTime).Replace(",", "."));
                    jsonString.Append("','");
                    jsonString.Append(hasChild ? 1 : 0);
                    jsonString.Append("','");
                    jsonString.Append(processcount);
                    jsonString.Append("','");

                    jsonString.Append(string.Format("{0:0.000}", seconds).Replace(",", "."));
                    jsonString.Append("']");
                }
            }
            jsonString.Append("]");
            return jsonString.ToString();
        }

        public string GetChildResults(string parentId, DateTimeOffset startDateTime, DateTimeOffset endDateTime)
        {
            // Uses plain string equality, so a null parentId matches results whose ParentId is
            // null but not those whose ParentId is empty.
            var items = this.ProfileSession.Results.Where(p => p.ParentId == parentId);
            StringBuilder jsonString = new StringBuilder();

            bool isFirst = true;
            jsonString.Append("[");

            foreach (var p in items)
            {
                double seconds = 0;
                double expectedTime = 0;
                int processcount = 0;
                bool hasChild = false;
                var hasTimes = false;
                foreach (var t in p.Times)
                {

                    DateTime when = t.When;
                    if (startDateTime <= when && when <= endDateTime)
                    {
                        seconds += t.Milliseconds;
                        hasTimes = true;

                    }
                }
                if (!hasTimes)
                {

                    continue;
                }

                String id = p.Id;
                // Names are URL-encoded here; this needs HttpContext.Current, which is set only
                // while a request is being handled.
                String profileName = HttpContext.Current.Server.UrlEncode(p.ProfileName);
                ProfilerType type = p.Type;

                CalculateChildTimes(id, ProfileSession.Results, p, ref expectedTime, ref hasChild, ref processcount, startDateTime, endDateTime);

                if (isFirst) isFirst = false; else jsonString.Append(",");
                jsonString.Append("['");
                jsonString.Append(id);
                jsonString.Append("',\"");
                jsonString.Append(profileName);
                jsonString.Append("\",'");
                jsonString.Append(type);
                jsonString.Append("','");
                jsonString.Append(string.Format("{0:0.000}", expectedTime).Replace(",", "."));
                jsonString.Append("','");
                jsonString.Append(hasChild ? 1 : 0);
                jsonString.Append("','");
                jsonString.Append(processcount);
                jsonString.Append("','");

                jsonString.Append(string.Format("{0:0.000}", seconds).Replace(",", "."));
                jsonString.Append("']");

            }
            jsonString.Append("]");
            return jsonString.ToString();
        }

        /// <summary>
        /// Picks a strftime-style pattern from the length of the span: under 5 minutes shows
        /// seconds, under 5 days shows minutes, under 60 days shows day and month name, under 360
        /// days shows year and month, and anything longer shows the year. A 3-hour span is 180
        /// minutes and 0.125 days, so it gets "%y-%m-%d.%H:%M".
        /// </summary>
        public static string DateTimeDisplayFormat(DateTimeOffset start, DateTimeOffset end)
        {
            var duration = end.Subtract(start);
            if (duration.TotalMinutes < 5) return "%y-%m-%d.%H:%M:%S";
            if (duration.TotalDays < 5) return "%y-%m-%d.%H:%M";

            if (duration.TotalDays < 60) return "%y-%b-%d";

            if (duration.TotalDays < 360) return "%Y-%b";

            return "%Y";
        }


        /// <summary>
        /// Cuts text longer than maxlength and appends an ellipsis, so "abcdef" with 3 gives
        /// "abc...". Null, empty or short text comes back unchanged.
        /// </summary>
        private static string ToShortText(string text, int maxlength)
        {
            if (!String.IsNullOrEmpty(text))
            {
                if (text.Length > maxlength)
                {
                    return String.Format("{0}...", text.Substring(0, maxlength));
                }
            }
            return text;
        }

        /// <summary>
        /// Walks context depth-first and recurses into each direct child, meaning each item with a
        /// non-empty Id whose ParentId equals id. A node with no children is a leaf: it adds 1 to
        /// processcount and its in-window milliseconds to expectedTime. Time on nodes that have
        /// children is never added. The ref values accumulate across the whole walk, so callers
        /// start them at zero, and the walk ends only if the ParentId links contain no cycle.
        /// </summary>
        private void CalculateChildTimes(string id, ProfileResult[] context, ProfileResult currelement, ref double expectedTime, ref bool hasChild, ref int processcount, DateTimeOffset start, DateTimeOffset end)
        {
            var hasChildItems = false;
            // A null context is treated as empty, which makes the starting node a leaf.
            var childItems = (context ?? new ProfileResult[] { }).Where(p => !string.IsNullOrEmpty(p.Id) && p.ParentId == id).ToList();
            foreach (var c in childItems)
            {
                hasChildItems = true;
                if (!hasChild) hasChild = true;
                CalculateChildTimes(c.Id, context, c, ref expectedTime, ref hasChild, ref processcount, start, end);
            }
            if (!hasChildItems)
            {
                processcount = processcount + 1;

                foreach (var t in currelement.Times)
                {
                    DateTime when = t.When;
                    if (start <= when && when <= end)
                    {
                        expectedTime += t.Milliseconds;
                    }
                }
            }
        }



    }
}
