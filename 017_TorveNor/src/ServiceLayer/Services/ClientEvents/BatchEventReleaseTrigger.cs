/*
 * Collects, per thread, the client event sessions that received batched events, wakes them when
 * the thread's async context is cleared, and also runs as a scheduled job that wakes every session
 * still holding a pending batch. Initialize stores the one instance in a static field and
 * registers it for resets. AddSessionToRelease schedules that stored instance, so Initialize must
 * run before any batched event arrives.
 */
using TorveNor.Utilities.Threading;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    internal class BatchEventReleaseTrigger : IAsyncResettable, IInitializable, IThreadJob
    {
        /// <summary>
        /// ThreadStatic, so each thread keeps its own list. The field starts null on every new
        /// thread, which is why it is created lazily rather than with an initializer.
        /// </summary>
        [ThreadStatic]
        private static List<ClientEventSession> toRelease;

        /// <summary>
        /// A session's first batched event on a thread only records it here. A repeat on the same
        /// thread schedules this job 0.75 seconds ahead, so Run can wake it later.
        /// </summary>
        internal static void AddSessionToRelease(ClientEventSession session)
        {
            if (toRelease == null)
            {
                toRelease = new List<ClientEventSession>();
            }
            if (!toRelease.Contains(session))
            {
                toRelease.Add(session);
            }
            else
            {
                ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(0.75), instance, "Batch Event Queue", null, false);
            }
        }

        #region IAsyncResettable Members

        public void Reset()
        { }

        public void Clear()
        {
            if (toRelease != null)
            {
                // Each session is woken in a separate call. The list is then dropped, so the next
                // event on this thread starts a new list.
                foreach (var session in toRelease)
                {
                    ClientEventsService.SendWakeup(new ClientEventSession[] { session });
                }
                toRelease = null;
            }
        }

        #endregion

        #region Initializable Members
        static BatchEventReleaseTrigger instance;
        public void Initialize()
        {
            instance = this;
            TorveNor.Utilities.Threading.AsyncLocalManager.RegisterResettable<BatchEventReleaseTrigger>(this);
        }
        #endregion

        #region IJobThread Members

        public string Id
        {
            get
            {
                return "Batch Event Worker";
            }
        }

        /// <summary>
        /// Wakes each session whose batch release time is still set, including sessions with no
        /// waiting request.
        /// </summary>
        public void Run()
        {
            foreach (var session in ClientEventsService.GetClientEventSessions()) 
            {
                session.ReleaseBatchedEvents();
            }
        }

        #endregion
    }

}
