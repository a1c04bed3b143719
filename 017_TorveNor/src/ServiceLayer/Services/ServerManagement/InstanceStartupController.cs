/*
 * Limits how many instances start or restart at once to a pool of five worker ids. AddToStartQueue
 * and AddToReStartQueue mark the instance as starting, queue it and try to dispatch.
 * GiveThreadsSomeWork pairs free ids with waiting instances and schedules one job per pair.
 * ThreadComplete puts an id back and dispatches again. All queues are shared static state guarded
 * by lockObject.
 */
using System;
using System.Collections.Generic;

using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class InstanceStartupController
    {
        /// <summary>
        /// Static field initializers run before this body, so the loop sees NUMBER_OF_THREADS as 5
        /// and an empty queue, and fills it with ids 0 to 4.
        /// </summary>
        static InstanceStartupController() {
            for (int i = 0; i != NUMBER_OF_THREADS; i++)
            {
                threadsWaitingForWork.Enqueue(i);
            }
        }

        // Number of instances that can work at the same time
        static int NUMBER_OF_THREADS = 5;
        static Queue<int> threadsWaitingForWork = new Queue<int>();
        static Queue<ServerInstance> instancesWaitingToStart = new Queue<ServerInstance>();
        static Queue<ServerInstance> instancesWaitingToReStart = new Queue<ServerInstance>();
        static private Log log = new Log(typeof(InstanceStartupController));
        static object lockObject = new object();

        public static void AddToStartQueue(ServerInstance serverInstance)
        {
            // The status is set outside the lock and before queuing, so the instance shows as
            // starting even while it still waits for a free id.
            serverInstance.SetStatus(InstanceStatus.Starting, true, null);
            // The enqueue happens under lockObject, so it cannot run at the same time as
            // GiveThreadsSomeWork dequeuing under the lock.
            lock (lockObject)
            {
                instancesWaitingToStart.Enqueue(serverInstance);
            }
            GiveThreadsSomeWork();
        }

        public static void AddToReStartQueue(ServerInstance serverInstance)
        {
            serverInstance.SetStatus(InstanceStatus.Starting, true, String.Format("Instance is going to be restarted at '{0}'", serverInstance.Server));
            lock (lockObject)
            {
                instancesWaitingToReStart.Enqueue(serverInstance);
            }
            GiveThreadsSomeWork();
        }

        /// <summary>
        /// This method will pair up idle workers with instances waiting to start to work.
        /// </summary>
        static void GiveThreadsSomeWork()
        {
            lock (lockObject)
            {
                // Pending starts are served before any restart. Example: 5 free ids, 3 starts and
                // 4 restarts waiting give 3 start jobs and 2 restart jobs, leaving 2 restarts
                // queued.
                while (threadsWaitingForWork.Count > 0 && instancesWaitingToStart.Count > 0)
                {
                    int id = threadsWaitingForWork.Dequeue();
                    ServerInstance instanceToStart = instancesWaitingToStart.Dequeue();
                    
                    // give a task after thread wakeup up
                    ThreadJobService.AddToQueue(DateUtilities.Now(), new StartInstanceOnCurrentServerJob(instanceToStart, UserContextHolder.GetCurrent(), id), "InstanceStartupController-" + id.ToString());
                }

                while (threadsWaitingForWork.Count > 0 && instancesWaitingToReStart.Count > 0)
                {
                    int id = threadsWaitingForWork.Dequeue();
                    ServerInstance instanceToStart = instancesWaitingToReStart.Dequeue();

                    // give a task after thread wakeup up
                    ThreadJobService.AddToQueue(DateUtilities.Now(), new RestartInstanceOnCurrentServerJob(instanceToStart, UserContextHolder.GetCurrent(), id), "InstanceStartupController-" + id.ToString());
                }
            }
        }

        /// <summary>
        /// The lock is taken again inside GiveThreadsSomeWork by the same thread, which C# lock
        /// allows.
        /// </summary>
        public static void ThreadComplete(int number)
        {
            lock (lockObject)
            {
                threadsWaitingForWork.Enqueue(number);
                GiveThreadsSomeWork();
            }
        }
    }
}
