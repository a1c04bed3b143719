/*
 * Batches wakeup ids and hands them to the socket server through one shared scheduled job.
 * QueueWakeup appends ids to the shared list under lockObj and schedules the job 100 ms ahead,
 * unless lastSendTime is within the last 0.75 s. Run swaps out the list, drops duplicates and
 * sends the ids, one-way or not depending on settings. It then reschedules itself. Once a run
 * finds nothing to send, it reschedules only if ids arrived in the meantime; otherwise it stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using System.Collections;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;

using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    internal class QueueEventWakeup : IThreadJob
    {
        #region Fields

        static Log log = new Log("ClientEvents");
        internal static object lockObj = new object();
        internal static List<string> toSend = new List<string>();
        static DateTime? lastSendTime;
        private string id;

        #endregion
        #region Constructors

        internal QueueEventWakeup(string id)
        {
            this.id = id;
        }

        #endregion

        #region Properties

        public string Id
        {
            get
            {
                return id;
            }
        }

        #endregion

        #region Methods

        static QueueEventWakeup wakeupJob = new QueueEventWakeup("SendJob");
        internal static void QueueWakeup(IEnumerable<string> ids)
        {
            lock (lockObj)
            {
                toSend.AddRange(ids);
                // Example: a call 0.5 s after the last stamp only adds ids, which the running job
                // picks up; a call 1 s after schedules a new run.
                if (!lastSendTime.HasValue || DateTime.UtcNow > lastSendTime.Value.AddSeconds(.75))
                {
                    lastSendTime = DateTime.UtcNow;
                    ThreadJobService.AddToQueue(DateUtilities.Now().AddMilliseconds(100), wakeupJob, "WakeupQueue");
                }
            }
        }

        public void Run()
        {
            // Stamping at the start keeps QueueWakeup from queuing extra runs while this job is
            // active or repeating.
            lastSendTime = DateTime.UtcNow;
            List<string> idsToSend;
            lock (lockObj)
            {
                // Swapping in a fresh list under the lock lets the send run outside it, so callers
                // of QueueWakeup are not held up by the send.
                idsToSend = toSend;
                toSend = new List<string>();
            }
            idsToSend = new List<string>(idsToSend.Distinct());
            if (idsToSend.Count > 0)
            {
                log.Debug("sending wakeups to socket manager :" + String.Join(", ", idsToSend));

                if (Settings.GetSettings().SendWakeUpUsingOneWayCall)
                {
                    ServerSocketManager.GetServer().SendWakeupOneWay(idsToSend.ToArray());
                }
                else
                {
                    ServerSocketManager.GetServer().SendWakeup(idsToSend.ToArray());
                }
                
                // rerun in 100 ms just as a losse end
                ThreadJobService.AddToQueue(DateUtilities.Now().AddMilliseconds(100), wakeupJob, "WakeupQueue");
                
            }
            else
            {
                lock (lockObj)
                {
                    if (toSend.Count > 0)
                    {
                        ThreadJobService.AddToQueue(DateUtilities.Now().AddMilliseconds(100), wakeupJob, "WakeupQueue");
                    }
                    else
                    {
                        // Clearing the stamp lets the next QueueWakeup schedule a run at once
                        // instead of waiting out the 0.75 s window.
                        lastSendTime = null;
                    }
                }
                log.Debug("nothing to send, shutting job down");
            }

        }

        #endregion
    }

}
