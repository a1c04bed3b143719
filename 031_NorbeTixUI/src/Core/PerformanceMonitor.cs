/*
 * Times named activities by pushing each one onto a shared static stack on entry, then popping it
 * on exit, stamping its end time and writing its duration to debug output. Finished records are
 * added to one shared list, but only on the dispatcher thread captured when the class is first
 * used. The list can later be written as indented debug lines or returned as comma-separated text.
 * PerformanceData turns each duration into words such as "1 minute 5 seconds".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Globalization;

namespace NorbeTix.UI.Core
{
    public class PerformanceMonitor
    {
        private static Dispatcher fastDispatcher;
        private static List<PerformanceData> monitorData;
        private static Stack<PerformanceData> stack;

        static PerformanceMonitor()
        {
            stack = new Stack<PerformanceData>();
            // A throwaway UI element supplies the dispatcher of the thread running this static
            // constructor, and that thread alone adds to monitorData.
            fastDispatcher = new System.Windows.Shapes.Rectangle().Dispatcher;
            monitorData = new List<PerformanceData>();
        }

        public static PerformanceData Enter(string activityName)
        {
            PerformanceData data = new PerformanceData(activityName, PerformanceMonitor.GetCurrentTicks());
            // Level is the nesting depth at entry: 0 for an outermost activity, 1 inside one
            // other; LogPerformanceData indents by it.
            data.Level = stack.Count;
            stack.Push(data);

            return data;
        }

        public static void Exit()
        {
            // Each Exit() must follow a matching Enter, since Stack.Pop throws on an empty stack;
            // it closes the most recently entered activity.
            PerformanceData data = stack.Pop();
            if (data != null)
            {
                Exit(data);
            }
        }

        public static void Exit(PerformanceData data)
        {

            // After SetTime, Elapsed holds the end tick, so Elapsed minus Start is the duration in
            // 100 ns ticks.
            data.SetTime(PerformanceMonitor.GetCurrentTicks());
            System.Diagnostics.Debug.WriteLine("{0},{1},{2}", data.ActivityName, data.Elapsed - data.Start, data.ToString());
            if (fastDispatcher.CheckAccess())
            {
                monitorData.Add(data);
            }
            else
            {
                // Off the dispatcher thread the add is queued, so the record may reach the list
                // after this call returns.
                fastDispatcher.BeginInvoke(() => monitorData.Add(data));
            }
        }

        public static void LogPerformanceData()
        {
            PerformanceData data;

            foreach (var record in monitorData.ToArray())
            {
                data = record as PerformanceData;
                // PadLeft on a one-space string gives Level*4 spaces, e.g. 8 for Level 2.
                System.Diagnostics.Debug.WriteLine("{0}{1},{2},{3}", data.Level > 0 ?
                    " ".PadLeft(data.Level * 4) : string.Empty, data.ActivityName, data.Elapsed - data.Start, data.ToString());
            }
        }

        public static string ReadPerformanceData()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            PerformanceData data;

            foreach (var record in monitorData.ToArray())
            {
                data = record as PerformanceData;
                // Start turns negative once TickCount wraps past int.MaxValue; adding 2^32 ms in
                // ticks restores the unsigned count. DateTime ticks start at midnight of year 1,
                // so this shows time since system start modulo a day, e.g. 3,723,004 ms gives
                // 01:02:03.004.
                sb.AppendFormat("{0},{1},{2}", new DateTime(data.Start < 0 ? data.Start + ((long)uint.MaxValue + 1) * TimeSpan.TicksPerMillisecond : data.Start).ToString("HH:mm:ss.fff"), data.ActivityName, data.ToString());
                sb.AppendLine();
            }
            return sb.ToString();
        }

        private static long GetCurrentTicks()
        {
            return (long)(Environment.TickCount * TimeSpan.TicksPerMillisecond);
        }
    }

    public sealed class PerformanceData
    {
        public PerformanceData(string activityName, long start)
        {
            this.ActivityName = activityName;
            this.Start = start;
        }

        public string ActivityName { get; private set; }
        public long Start { get; private set; }
        public long Elapsed { get; private set; }
        public TimeSpan ElapsedTime { get; private set; }
        internal int Level { get; set; }

        public void SetTime(long ticks)
        {
            this.Elapsed = ticks;
            this.ElapsedTime = new TimeSpan(this.Elapsed - this.Start);
        }

        public override string ToString()
        {
            return PerformanceData.ElapsedReadableTime(this.ElapsedTime);
        }

        /// <summary> 
        /// Returns a human readable string such as "4 hours 5 minutes". 
        /// </summary> 
        /// <returns>Human readable string representation of the given TimeSpan.</returns> 
        private static string ElapsedReadableTime(TimeSpan ts)
        {
            var elapsedStr = new List<string>();

            // Milliseconds appear only below one minute and seconds only below one hour: 1,500 ms
            // gives "1 second 500 ms", 65,250 ms gives "1 minute 5 seconds", zero gives "0 ms".
            if (ts.Milliseconds >= 0 && ts.Days == 0 && ts.Hours == 0 && ts.Minutes == 0)
            {
                elapsedStr.Add(ts.Milliseconds.ToString(CultureInfo.CurrentCulture) + " ms");
            }

            if (ts.Seconds > 0 && ts.Days == 0 && ts.Hours == 0)
            {
                elapsedStr.Add(ts.Seconds.ToString(CultureInfo.CurrentCulture) + Plural(" second", ts.Seconds));
            }

            if (ts.Minutes > 0)
            {
                elapsedStr.Add(ts.Minutes.ToString(CultureInfo.CurrentCulture) + Plural(" minute", ts.Minutes));
            }

            if (ts.Hours > 0)
            {
                elapsedStr.Add(ts.Hours.ToString(CultureInfo.CurrentCulture) + Plural(" hour", ts.Hours));
            }

            if (ts.Days > 0)
            {
                elapsedStr.Add(ts.Days.ToString(CultureInfo.CurrentCulture) + Plural(" day", ts.Days));
            }

            // Parts are added smallest unit first, so reversing puts the largest first.
            elapsedStr.Reverse();

            return string.Join(" ", elapsedStr.ToArray());
        }

        private static string Plural(string value, int number)
        {
            return (number != 1) ? value + "s" : value;
        }
    }
}
