/*
 * Collects error and fatal log entries and sends them in batches through the support service.
 * Write buffers entries under a lock and queues this job once per batch; Run swaps out the buffer,
 * schedules the following run ten minutes ahead and sends the formatted batch. Initialize
 * registers the writer only when an error recipient is configured.
 */
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorveNor.Utilities.Logging
{
    public class LogSendJob : ILogWriter, IThreadJob, IInitializable
    {
        List<LogData> errors = new List<LogData>();
        bool started = false;
        DateTime? nextRunTime = null;
        public void Write(LogData obj)
        {
            if (obj.Level == LogSeverity.Error ||
                obj.Level == LogSeverity.Fatal)
            {
                lock (this)
                {
                    errors.Add(obj);
                    // The started flag stays true until Run begins, so a burst of errors queues
                    // one job. The first batch waits one minute, and later batches wait for the
                    // ten-minute mark that Run sets.
                    if (!started)
                    {
                        started = true;
                        if (nextRunTime.HasValue)
                            ThreadJobService.AddToQueue(nextRunTime.Value, this);
                        else
                            ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(1), this);
                    }
                }
            }
        }

        public string Id => "LOG_SEND_JOB";

        public void Run()
        {
            List<LogData> itemsToSend = null;
            lock (this)
            {
                started = false;
                nextRunTime = DateUtilities.Now().AddMinutes(10);
                // Swapping in a fresh list under the lock lets the send run outside it, so Write
                // is not blocked while sending.
                itemsToSend = errors;
                errors = new List<LogData>();
            }
            TorveNor.ServiceLayer.Services.Support.SupportService.Instance.SendSupportDataWithSpecificInfo(FormatErrors(itemsToSend));
        }

        private string FormatErrors(List<LogData> itemsToSend)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Critical errors found in ")
                .Append(Settings.InstanceSettings.BaseDirectory);
            foreach (var item in itemsToSend)
            {
                // Each entry ends with an HTML line break after the base-directory heading.
                builder.Append(item.FormatForDebug()).Append("<br/>");
            }
            return builder.ToString();
        }

        public void Initialize()
        {
            if (!String.IsNullOrEmpty(Settings.GetSettings().SendErrorsTo))
            {
                Log.AddLogWriter(this);
            }
        }
    }
}
