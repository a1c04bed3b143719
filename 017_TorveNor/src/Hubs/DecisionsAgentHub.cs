/*
 * SignalR hub that hands agent ids and connection ids to DrariMex. It saves the current Clients
 * object there on every connection, logs every disconnect at error level (with the exception when
 * one is given), and clears the closed connection.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace TorveNor.Hubs
{
    public class DecisionsAgentHub : Hub
    {
        static Log log = new Log("DecisionsAgentHub");
        public void AddAgentConnection(string agentId)
        {
            DrariMex.AddAgentConnection(agentId, Context.ConnectionId);
        }

        public override Task OnConnectedAsync()
        {
            DrariMex.Clients = Clients;
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            if (exception != null)
                log.Error(exception, "DecisionsAgentHub get disconnected");
            else
                log.Error("DecisionsAgentHub get disconnected");

            DrariMex.ClearClient(Context.ConnectionId);
            return base.OnDisconnectedAsync(exception);
        }
    }
}
