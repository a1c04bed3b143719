/*
 * Maps client session IDs to SignalR connection IDs in one static dictionary shared by every hub
 * instance, because ASP.NET Core creates a new hub object for each call. Clients call Register
 * after connecting and UnRegister when leaving. SignalRHelper then reads the map through
 * GetClientIDs and GetConnectedClientIDs to decide which connections receive a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using Microsoft.AspNetCore.SignalR;

namespace TorveNor.SignalR
{
    /// <summary>
    /// ASP.NET Core names a hub by the path Startup maps it to (/SignalRListener), so it needs no
    /// HubName.
    /// </summary>
    public class DecisionsSignalRHub : Hub
    {
        /// <summary>
        /// dictionary which stores the sessionid as key and the signalr connection id as value
        /// </summary>
        static SyncDictionary<string, string> signalRContextAndSessionIdMapping = new SyncDictionary<string, string>();

        /// <summary>
        /// Register client with specified sessionID
        /// </summary>
        /// <param name="sessionID"></param>
        public void Register(string sessionID)
        {
            // Registering the same session again overwrites the earlier connection ID, so only the
            // latest connection for a session is addressed.
            signalRContextAndSessionIdMapping[sessionID] = Context.ConnectionId;
        }

        /// <summary>
        /// Unregister client with specified sessionID
        /// </summary>
        /// <param name="sessionID"></param>
        public void UnRegister(string sessionID)
        {
            signalRContextAndSessionIdMapping.Remove(sessionID);
        }

        /// <summary>
        /// Method to get list of clientIDs from the sessionIDs passed
        /// </summary>
        /// <param name="sessionIds"></param>
        /// <returns></returns>
        public static string[] GetClientIDs(string[] sessionIds)
        {

            // Sessions with no registered connection are skipped, so the result can be shorter
            // than the input; with "a" and "b" passed and only "a" registered, one ID comes back.
            IEnumerable<string> clientIds = signalRContextAndSessionIdMapping.Where(x => sessionIds.Contains(x.Key)).Select(x => x.Value);
            return clientIds.ToArray();
        }

        internal static string[] GetConnectedClientIDs()
        {
            // Returns every mapped connection ID; the heartbeat uses this to reach all registered
            // clients.
            return signalRContextAndSessionIdMapping.Values.ToArray();
        }

    }
}
