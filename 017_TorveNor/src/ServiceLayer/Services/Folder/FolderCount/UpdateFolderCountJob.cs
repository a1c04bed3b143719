/*
 * Background job that keeps maintained folder counts current and reschedules itself one minute
 * after each run. Each pass removes sessions no longer registered with ClientEventsService and
 * drops folders left with no sessions. It recalculates the remaining folders either when a folder
 * change was flagged or when the folder's configured interval has passed since it was last
 * requested.
 */
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder.FolderCount
{
    public class UpdateFolderCountJob : IThreadJob, IInitializable
    {
        public string Id
        {
            get
            {
                return "Update Folder Count";
            }
        }

        public void Run()
        {
            try
            {
                // Snapshots are iterated so that entries can be removed from the concurrent
                // dictionaries during the loop.
                foreach (FolderCountsToMaintain fc in FolderCountsToMaintain.maintainedFolders.Values.ToArray())
                {
                    // Make sure the user session for each folder is still active
                    foreach (FolderCountUserData sc in fc.ClientEventSessions.Values.ToArray())
                    {
                        TorveNor.ServiceLayer.Services.ClientEvents.ClientEventSession session = null;
                        if (!TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService.registeredSessions.TryGetValue(sc.ClientSessionId, out session))
                        {
                            FolderCountUserData data = null;
                            fc.ClientEventSessions.TryRemove(sc.ClientSessionId, out data);
                        }
                    }
                    
                    
                    // Remove it if nothing is registered.
                    if (fc.ClientEventSessions.Count == 0)
                    {
                        // Folders requested only by callers without a client-event session never
                        // gain sessions, so they are dropped on the first pass after being added.
                        FolderCountsToMaintain f = null;
                        FolderCountsToMaintain.maintainedFolders.TryRemove(fc.FolderId, out f);
                        continue;
                    }
                    if (fc.FolderCountData.ChangeType == FolderChangeType.OnFolderChange)
                    {
                        if (fc.HasFolderChange)
                        {
                            FolderCountsToMaintain.CalculateFolderCount(fc, false, true);
                        }
                    }
                    else
                    {
                        // ChangeTime is subtracted from now, so the count reruns once more than
                        // ChangeTime has passed since UpdateWhen. With a five-minute ChangeTime
                        // and UpdateWhen at 10:00, the 10:06 run compares 10:01 > 10:00 and
                        // recalculates. UpdateWhen moves only when GetResultsForFolder is called,
                        // so later runs keep recalculating until the folder is requested again.
                        if ((DateTime.Now.Subtract(fc.FolderCountData.ChangeTime) > fc.UpdateWhen))
                        {
                            FolderCountsToMaintain.CalculateFolderCount(fc, false, false);
                        }

                    }
                   


                }
            }
            finally
            {
                // Rescheduling in finally keeps the job running every minute even when a pass
                // throws.
                ThreadJobService.AddToQueue(DateTime.Now.AddMinutes(1), this);
            }
        }

        /// <summary>
        /// Queues the first run; each run then queues the next one.
        /// </summary>
        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateTime.Now.AddMinutes(1), this);
        }
    }
}
