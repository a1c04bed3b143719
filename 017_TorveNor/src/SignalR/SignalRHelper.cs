/*
 * Pushes client messages through the hub context that SignalR.Initialize stores. SendWakeUp sends
 * "WakeUp" to the connections of chosen sessions. A timer sends "HeartBeat" every twenty seconds
 * to all registered connections. Both paths look up connection IDs in DecisionsSignalRHub's static
 * map and send nothing when no IDs match or no context exists. SendAsync is not awaited, so
 * delivery failures never reach the caller.
 */
using Microsoft.AspNetCore.SignalR;
using System;
using System.Threading;

namespace TorveNor.SignalR
{
    public class SignalRHelper
    {
        static Log log = new Log(typeof(SignalRHelper));

        /// <summary>
        /// The static reference keeps the timer reachable; an unreferenced System.Threading.Timer
        /// can be collected and stop firing.
        /// </summary>
        private static Timer hearbeatTimer;

        /// <summary>
        /// Context of the hub that SignalR.Initialize started; null until then, and nothing is sent.
        /// </summary>
        internal static IHubContext<DecisionsSignalRHub> HubContext { get; set; }

        /// <summary>
        /// This method sends a wake up signal to the clients specified by the <paramref name="clientSessionIDs"/>
        /// if there is a corresponding clientId in the signalr hub.
        /// </summary>
        /// <param name="clientSessionIDs"></param>
        public static void SendWakeUp(string[] clientSessionIDs)
        {
            // If none of the given sessions has a connection, the array is empty and no message
            // goes out.
            string[] clientIDs = DecisionsSignalRHub.GetClientIDs(clientSessionIDs);
            if (clientIDs != null && clientIDs.Length > 0 && HubContext != null)
            {
                var context = HubContext;

                // Invoke a method on the connected clients
                context.Clients.Clients(clientIDs).SendAsync("WakeUp"); 
            }
        }


        public static void StartHeartBeat()
        {
            // The first tick comes after 20 seconds and then every 20 seconds, each on a
            // thread-pool thread.
            hearbeatTimer = new Timer(DoProcess, null, 20000, 20000);
        }

        private static void DoProcess(object state)
        {
            try
            {
                string[] clientIDs = DecisionsSignalRHub.GetConnectedClientIDs();
                if (clientIDs != null && clientIDs.Length > 0 && HubContext != null)
                {
                    var context = HubContext;
                
                    // Invoke a method on the connected clients
                    context.Clients.Clients(clientIDs).SendAsync("HeartBeat"); 
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps an exception in the timer callback from escaping on the
                // thread pool, where it would end the process.
                log.LogError(null, ex);
            }
        }
    }
}
