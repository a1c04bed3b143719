/*
 * Keeps one shared broker connection per queue definition Id, plus a cache of one session per Id
 * on top of it, and builds both lazily on first request. GetQueueAndChannel resolves a name
 * through ActiveMQUtils, then reuses or creates the cached session. GetSession instead opens a
 * fresh session on the shared connection on each call. CloseConnections closes every connection
 * and empties both maps, so later calls build them again from current settings.
 */
using Apache.NMS;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;

namespace Decisions.ActiveMessageQueue
{
    public static class ActiveMQConnectionManager
    {

        /// <summary>
        /// Holds one session per queue Id. GetQueueAndChannel fills it, and only CloseConnections
        /// empties it, which it does while holding the CONNECTIONS lock.
        /// </summary>
        private static Dictionary<string, ISession> CACHE = new Dictionary<string, ISession>();

        private static readonly Dictionary<string, IConnection> CONNECTIONS = new Dictionary<string, IConnection>();

        private static IConnection GetConnection(ActiveMessageQueue queueDef)
        {
            IConnection connection;
            // The lookup and the insert happen under one lock, so two threads asking for the same
            // Id get the same connection rather than each creating one.
            lock (CONNECTIONS)
            {
                if (!CONNECTIONS.TryGetValue(queueDef.Id, out connection))
                {
                    connection = ActiveMQUtils.GetConnectionFromFactory(ActiveMQUtils.GetConnectionFactoryForQueueDef(queueDef), queueDef);
                    CONNECTIONS[queueDef.Id] = connection;
                }
            }
            return connection;
        }

        /// <summary>
        /// Closes the shared connections when the queues stop, so the next call connects with the
        /// current settings.
        /// </summary>
        public static void CloseConnections()
        {
            lock (CONNECTIONS)
            {
                foreach (IConnection connection in CONNECTIONS.Values)
                {
                    connection.Close();
                }
                CONNECTIONS.Clear();
                CACHE.Clear();
            }
        }

        /// <summary>
        /// Returns the cached session for the queue, creating one on a shared connection when none
        /// is cached. It returns null when the queue name does not resolve.
        /// </summary>
        public static Tuple<ActiveMessageQueue, ISession> GetQueueAndChannel(string queueName)
        {
            
            ActiveMessageQueue queueDef = ActiveMQUtils.GetQueueForName(queueName);
            if (queueDef != null)
            {
                if (CACHE == null)
                {
                    CACHE = new Dictionary<string, ISession>();
                }
                ISession session;
                // The cache is keyed by Id, not by name, so a name found through the
                // instance-prefixed fallback shares the entry of the definition it resolved to.
                if (!CACHE.TryGetValue(queueDef.Id, out session))
                {
                    session = GetConnection(queueDef).CreateSession();
                    CACHE[queueDef.Id] = session;
                }
                return new Tuple<ActiveMessageQueue, ISession> (queueDef, session);
            }
            else
            {
                return null;
            }
        }

        public static ISession GetSession(String queueName, bool noAck = false)
        {
            return GetSession(ActiveMQUtils.GetQueueForName(queueName), noAck);
        }

        public static ISession GetSession(ActiveMessageQueue messageQueue, bool noAck = false)
        {
            // Each call creates a new session that is not cached. noAck true selects
            // ClientAcknowledge and false selects AutoAcknowledge.
            return  GetConnection(messageQueue).CreateSession(noAck ? AcknowledgementMode.ClientAcknowledge : AcknowledgementMode.AutoAcknowledge);
        }
    }
}
