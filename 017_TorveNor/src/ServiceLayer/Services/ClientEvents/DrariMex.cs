/*
 * Holds a static map from agent id to SignalR connection id and sends "AgentWakeup" through a
 * stored IHubCallerClients object. Clients must be assigned before any notification goes out;
 * while it is null, both notify methods do nothing. Connections are added, looked up and removed
 * one agent at a time, and Clear resets both the hub reference and the map.
 */
using TorveNor.Utilities.Data;
using Microsoft.AspNetCore.SignalR;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public static class DrariMex
    {
        private static SyncDictionary<string, string> activeAgentConnections = new SyncDictionary<string, string>();

        public static IHubCallerClients Clients { get; set; }

        /// <summary>
        /// SendAsync is not awaited, so this returns before delivery has happened.
        /// </summary>
        public static void NotifyClients()
        {
            if (Clients != null)
            {
                Clients.All.SendAsync("AgentWakeup");
            }
        }
        /// <summary>
        /// An agent with no recorded connection gets an empty id back from the lookup and is
        /// skipped without error.
        /// </summary>
        public static void NotifyClient(string agentId)
        {
            if(Clients != null)
            {
                string connectionID = GetConnectionIdByAgent(agentId);

                if (!string.IsNullOrEmpty(connectionID))
                {
                    Clients.Client(connectionID).SendAsync("AgentWakeup");
                }
            }
        }

        /// <summary>
        /// Each agent keeps at most one connection, and a later registration overwrites the earlier
        /// one.
        /// </summary>
        public static void AddAgentConnection(string agentId, string connectionId)
        {
            if (!activeAgentConnections.ContainsKey(agentId))
            {
                activeAgentConnections.Add(agentId, connectionId);
            }
            else
            {
                activeAgentConnections[agentId] = connectionId;
            }
        }

        /// <summary>
        /// Returns string.Empty rather than null for an unknown agent.
        /// </summary>
        public static string GetConnectionIdByAgent(string agentId)
        {
            string connectionId = string.Empty;

            if (activeAgentConnections.ContainsKey(agentId))
            {
                connectionId = activeAgentConnections.GetValueOrDefault(agentId);
            }

            return connectionId;
        }

        public static void ClearAgentConnections()
        {
            activeAgentConnections.Clear();
        }

        /// <summary>
        /// Finds the agent by reverse lookup on the connection id. Only the first matching entry is
        /// removed.
        /// </summary>
        public static void ClearClient(string connectionId)
        {
            // The pair is a struct wrapped in a nullable, so HasValue is true even when nothing
            // matches. In that case the key is null and the check below skips the removal.
            KeyValuePair<string, string>? agent = activeAgentConnections.FirstOrDefault(t => t.Value == connectionId);
            string agentId = agent.HasValue ? agent.GetValueOrDefault().Key : null;

            if (!string.IsNullOrEmpty(agentId))
            {
                activeAgentConnections.Remove(agentId);
            }
        }

        public static void Clear()
        {
            Clients = null;
            ClearAgentConnections();
        }
    }
}
