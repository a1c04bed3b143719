/*
 * Keeps a bounded, in-memory history of report view contexts for the statistics report.
 * ReportViewContextStorage calls Update with Create, Update or Release. Create adds a
 * ReportViewContextInfo snapshot, estimates the serialized size of a row once per report id, and
 * evicts the oldest entries to stay within the limit. Update and Release find the entry by context
 * id and change its counts or mark it released. Released entries stay until they are pushed out,
 * so the history also shows recently finished contexts, and one shared instance is reached through
 * Instance.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using TorveNor;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.Utils
{
    internal class ReportViewContextInfoQueue
    {
        /// <summary>
        /// Average serialized row size per report id, shared across all calls. Only non-negative
        /// measurements are stored, so while a report has an entry its rows are not sampled again.
        /// </summary>
        private static TimeBoundCache<string, long> reportSizeStatistics = new TimeBoundCache<string, long>(TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(30));

        /// <summary>
        /// A <see cref="ConcurrentQueue{T}"/> of the latest reports. Reports are added into it,
        /// and sometimes updated. When the queue reaches a certain size, reports are dequeued from its end.
        /// </summary>
        private ConcurrentQueue<QueueStorage> queue;
        /// <summary>
        /// Represents the queue limit - the maximum count of entries the queue can contain at once.
        /// Defaults to 250.
        /// </summary>
        private int queueLimit;

        #region Singleton pattern

        private static ReportViewContextInfoQueue instance = new ReportViewContextInfoQueue();
        /// <summary>
        /// Gets the singleton instance of <see cref="ReportViewContextInfoQueue"/>
        /// </summary>
        public static ReportViewContextInfoQueue Instance { get { return instance; } }

        private ReportViewContextInfoQueue()
        {
            this.queueLimit = 250;
            this.queue = new ConcurrentQueue<QueueStorage>();
        }

        private class QueueStorage
        {
            public string Id { get; set; }
            public ReportViewContextInfo Data { get; set; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the <see cref="ReportViewContextInfoQueue"/> with a new <see cref="ReportViewContext"/>.
        /// </summary>
        /// <param name="context">The context to process</param>
        /// <param name="operation">The operation that might be applied to the context</param>
        public void Update(ReportViewContext context, ReportViewContextInfoQueueOperation operation)
        {
            // make a create
            ReportViewContextInfo entryForRelease = null;

            if (operation == ReportViewContextInfoQueueOperation.Create)
            {
                var entry = new ReportViewContextInfo(context);
                entryForRelease = entry;

                bool includeRowSize = true;
                long reportItemSize = -1;
                // A cached value suppresses a new measurement; only a miss, or a stored -1, leads
                // to sampling rows.
                if (reportSizeStatistics.TryGetValue(context.ReportId, out reportItemSize))
                {
                    includeRowSize = reportItemSize == -1;
                }

                if (includeRowSize &&
                    context.ReportViewResult != null &&
                    !context.ReportViewResult.Rows.IsEmpty())
                {
                    // At most the first 100 rows are sampled, which bounds the cost of the
                    // estimate.
                    var elements = Math.Min(context.ReportViewResult.Rows.Length, 100);

                    // calculate size of few elements
                    try
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            DataContractSerializer serializer = new DataContractSerializer(typeof(ReportRow));
                            for (int i = 0; i < elements; i++)
                            {
                                serializer.WriteObject(stream, context.ReportViewResult.Rows[i]);
                            }
                            // The stream holds all sampled rows, so integer division gives the
                            // mean size per row. For example, 100 rows taking 25,600 bytes give
                            // 256.
                            reportItemSize = stream.Length / elements;
                        }
                    }
                    catch
                    {
                        // Any serialization failure leaves the size unknown and caches nothing, so
                        // the next Create for that report tries again.
                        reportItemSize = -1;
                    }

                    if (reportItemSize > -1)
                    {
                        reportSizeStatistics[context.ReportId] = reportItemSize;
                    }
                }

                // Only a positive size is formatted; zero, -1 or no measurement at all shows as
                // n/a.
                if (reportItemSize > 0)
                {
                    entry.ReportRowSizeInfo = StringUtils.GetSize(reportItemSize);
                }
                else
                {
                    entry.ReportRowSizeInfo = "n/a";
                }


                // Oldest entries are dropped until there is room, so after the enqueue the count
                // is at most the limit. A failed dequeue ends the loop instead of repeating it.
                while (this.queue.Count >= this.queueLimit)
                {
                    QueueStorage removed;
                    if (!this.queue.TryDequeue(out removed)) break;
                }
                this.queue.Enqueue(new QueueStorage() { Id = entry.ContextId, Data = entry });
                // Switching to Update sends the new entry through the update branch below, which
                // sets the same counts again.
                operation = ReportViewContextInfoQueueOperation.Update;
            }
            else
            {
                // Searches a snapshot of the queue and takes the first, oldest match. If the entry
                // was already evicted, the update or release changes nothing.
                var found = this.queue.ToArray().FirstOrDefault((item) => item.Id == context.ContextId);
                if (found != null)
                {
                    entryForRelease = found.Data;
                }
            }

            var entryForOperation = entryForRelease;
            if (entryForOperation != null)
            {
                if (operation == ReportViewContextInfoQueueOperation.Update)
                {
                    // Min and max only ever widen, while the current counts are overwritten.
                    entryForOperation.MinRows = Math.Min(entryForOperation.MinRows, context.InMemoryRowCount);
                    entryForOperation.MaxRows = Math.Max(entryForOperation.MaxRows, context.InMemoryRowCount);
                    entryForOperation.RowsInMemory = context.InMemoryRowCount;
                    entryForOperation.RowsInStorage = context.DataViewRowCount;
                }
                else if (operation == ReportViewContextInfoQueueOperation.Release)
                {
                    entryForOperation.IsAlive = false;
                    entryForOperation.Released = DateUtilities.Now();
                }
            }
        }

        /// <summary>
        /// Internal method used to retrieve the context storage data.
        /// This is used by <see cref="ReportViewContextStatisticsDataSource"/> to retrieve the
        /// part of data is needs to provide.
        /// </summary>
        /// <returns>The data that is displayed in the report</returns>
        internal ReportViewContextInfo[] GetQueuedValues()
        {
            // Returns a snapshot in queue order, oldest first, so later enqueues or evictions do
            // not change the returned array.
            return this.queue.ToArray().Select((item) => item.Data).ToArray();
        }
        #endregion

        #region Properties
        
        internal int QueueLimit 
        {
            get
            {
                return this.queueLimit;
            }
            set
            {
                if (this.queueLimit != value)
                {
                    // The old limit still applies while the queue is trimmed to the new one.
                    UpdateQueueSize(this.queueLimit, value);
                    this.queueLimit = value;
                }
            }
        }

        #endregion

        #region Private methods

        private void UpdateQueueSize(int oldSize, int newSize)
        {
            if (newSize < oldSize)
            {
                int counter = 0;
                int limitsForClean = 5;
                // Dequeues the oldest entries until the count fits the smaller limit, giving up
                // after five failed dequeues. A larger limit changes nothing here.
                while (this.queue.Count > 0 && this.queue.Count > newSize)
                {
                    QueueStorage removed;
                    if (!this.queue.TryDequeue(out removed))
                    {
                        counter++;
                        if (counter == limitsForClean) break;
                    }
                }
            }
        }
        #endregion
    }
}
