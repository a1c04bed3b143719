/*
 * Keeps a process-wide, in-memory queue of recent Error and Fatal log entries. Initialize stores
 * the instance and registers it as a log writer, Write adds clipped copies and prunes the queue,
 * and GetLogData returns a snapshot array.
 */
namespace TorveNor.Utilities.Profiler.Control
{
    using TorveNor.ServiceLayer;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CatchExceptionEvents : ILogWriter, IInitializable
    {
        static object instance;
        /// <summary>
        /// Static, so it is shared by all instances; after each Write it holds at most 500 entries,
        /// oldest first.
        /// </summary>
        static Queue<LogData> items = new Queue<LogData>();
        DateTime nextCheckTime = DateUtilities.FastNow();

        public static LogData[] GetLogData()
        {
            lock(instance)
            {
                return items.ToArray();
            }
        }

        public void Write(LogData obj)
        {
            if (obj.Level == LogSeverity.Error || obj.Level == LogSeverity.Fatal)
            {
                string message = obj.Message ?? "";
                if (message.Length > 1000) //avoid recording 1..n MB exceptions
                    message = message.Substring(0, 1000);

                lock (this)
                {
                    // When a write makes the count 501, the oldest 301 are dropped, leaving the
                    // newest 200.
                    items.Enqueue(new LogData(obj.Level, obj.Category, message, new object[] { }));
                    //clip the queue down to 200 items when it goes over 500 items
                    if (items.Count > 500)
                        while (items.Count > 200)
                            items.Dequeue();

                    //remove items older than 30 minutes
                    if (nextCheckTime < DateUtilities.FastNow())
                    {
                        // Sweeps run at most once per 30 minutes and only during a Write, stopping
                        // at the first unexpired or null entry.
                        nextCheckTime = DateUtilities.FastNow().AddMinutes(30);
                        DateTime expiredTime = DateUtilities.FastNow().Subtract(TimeSpan.FromMinutes(30));
                        while (items.Count > 0 && items.Peek() != null && items.Peek().TimeStamp < expiredTime)
                            items.Dequeue();
                    }
                }
            }
        }

        public void Initialize()
        {
            instance = this;
            Log.AddLogWriter(this);
        }
    }
}
