/*
 * SignalR hub that maps each connection id to the client events session id passed in the
 * "clientEventSessionId" query value, and registers each connection with ClientEventsService.
 * Subscription calls from clients are forwarded under the mapped session id. The static SendEvent
 * methods push "publishEvents" messages to every connection mapped to a session, using the Clients
 * object saved at the latest connect or disconnect.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using Microsoft.AspNetCore.Http;

namespace TorveNor.Hubs
{
    public class ClientEventsHub : Hub
    {
        /// <summary>
        /// Stays null until the first connection. Until then, the ?. calls skip every send.
        /// </summary>
        private static IHubCallerClients ClientsInternal;
        /// <summary>
        /// Several connections can map to the same session id. Entries are removed on disconnect.
        /// </summary>
        private static ConcurrentDictionary<string, string> sessionIdsDict = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Holds the ids of sessions whose send is currently pending, so repeated calls for the
        /// same session do not overlap.
        /// </summary>
        private static SyncList<string> list = new SyncList<string>();
        private static Log log = new Log("ClientEventsHub");

        public override Task OnConnectedAsync()
        {
            var clientEventsSessionId = Context.GetHttpContext().Request.Query["clientEventSessionId"];
            // TryAdd keeps the existing mapping if this connection id is already present.
            sessionIdsDict.TryAdd(Context.ConnectionId, clientEventsSessionId);
            ClientsInternal = Clients;
            ClientEventsService.Instance.RegisterSession(UserContextHolder.GetCurrent(), Context.ConnectionId);
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            ClientsInternal = Clients;
            sessionIdsDict.TryRemove(Context.ConnectionId, out _);
            ClientEventsService.Instance.UnRegisterSession(UserContextHolder.GetCurrent(), Context.ConnectionId);
            return base.OnDisconnectedAsync(exception);
        }

        #region Called from Client 

        /// <summary>
        /// A connection without a mapping is ignored. Errors are logged and rethrown to the caller.
        /// </summary>
        public void RegisterEvent(string eventId)
        {
            try
            {
                if (sessionIdsDict.ContainsKey(Context.ConnectionId))
                {
                    ClientEventsService.Instance.RegisterForEvent(UserContextHolder.GetCurrent(), sessionIdsDict[Context.ConnectionId], eventId);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }

        public void RegisterEvents(string[] eventIds)
        {
            try
            {
                if (sessionIdsDict.ContainsKey(Context.ConnectionId))
                {
                    ClientEventsService.Instance.RegisterForEvents(UserContextHolder.GetCurrent(), sessionIdsDict[Context.ConnectionId], eventIds);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }

        public void UnRegisterEvent(string eventId)
        {
            try
            {
                if (sessionIdsDict.ContainsKey(Context.ConnectionId))
                {

                    ClientEventsService.Instance.UnRegisterForEvent(UserContextHolder.GetCurrent(), sessionIdsDict[Context.ConnectionId], eventId);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }

        public void UpdateUserFolders(string[] folderIds)
        {
            try
            {
                if (sessionIdsDict.TryGetValue(Context.ConnectionId, out var clientEventsSessionId))
                {
                    ClientEventsService.PingWithFoldersInternal(UserContextHolder.GetCurrent(), clientEventsSessionId, folderIds, null);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }

        }
        #endregion



        private static void SendEvent(IEnumerable<string> clientEventSessionIds, string eventId, object data)
        {
            try
            {
                // Picks every connection whose mapped session id is in the given set, then sends
                // the event id and the data as two arguments.
                var connectionIds = sessionIdsDict.Where(item => clientEventSessionIds.Contains(item.Value)).Select(item => item.Key).ToArray();
                ClientsInternal?.Clients(connectionIds).SendAsync("publishEvents", eventId, data);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// If a send for this session is already pending, the call returns without sending.
        /// Otherwise it waits 100 ms and then sends everything the session holds at that moment in
        /// one message. The finally block clears the pending mark even when the send throws, so
        /// later sends for that session are not blocked.
        /// </summary>
        public static async Task SendEvent(ClientEventSession clientEventSession)
        {
            try
            {
                if (!list.Contains(clientEventSession.ClientEventsSessionId))
                {
                    try
                    {
                        list.Add(clientEventSession.ClientEventsSessionId);
                        await Task.Delay(100);
                        // Every matching connection gets the events. With no match, the check
                        // below skips the send.
                        var connectionIds = sessionIdsDict.Where(item => item.Value == clientEventSession.ClientEventsSessionId).Select(item => item.Key).ToArray();
                        if (clientEventSession.HasEvents() && connectionIds.Length > 0)
                        {
                            ClientsInternal?.Clients(connectionIds).SendAsync("publishEvents", clientEventSession.GetAllEvents());
                        }
                    }
                    finally
                    {
                        list.Remove(clientEventSession.ClientEventsSessionId);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }
    }
}
