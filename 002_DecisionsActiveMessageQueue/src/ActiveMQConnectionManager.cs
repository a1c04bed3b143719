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
        /// The last session is stored per queue definition. The dictionary is not synchronized, so
        /// concurrent callers can race on it.
        /// </summary>
        private static Dictionary<ActiveMessageQueue, ISession> CACHE = new Dictionary<ActiveMessageQueue, ISession>();

        /// <summary>
        /// Opens a new connection and session on every call, replacing any earlier cache entry. It
        /// returns null when the queue name does not resolve.
        /// </summary>
        public static Tuple<ActiveMessageQueue, ISession> GetQueueAndChannel(string queueName)
        {
            
            ActiveMessageQueue queueDef = ActiveMQUtils.GetQueueForName(queueName);
            if (queueDef != null)
            {
                if (CACHE == null)
                {
                    CACHE = new Dictionary<ActiveMessageQueue, ISession>();
                }
                var session = ActiveMQUtils.GetConnectionFromFactory(ActiveMQUtils.GetConnectionFactoryForQueueDef(queueDef), queueDef).CreateSession();
                CACHE[queueDef] = session;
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

        /// <summary>
        /// A true noAck selects ClientAcknowledge, so the caller must acknowledge each message. The
        /// connection behind the session is never disposed here.
        /// </summary>
        public static ISession GetSession(ActiveMessageQueue messageQueue, bool noAck = false)
        {
            return  ActiveMQUtils.GetConnectionFromFactory(ActiveMQUtils.GetConnectionFactoryForQueueDef(messageQueue), messageQueue).CreateSession(noAck ? AcknowledgementMode.ClientAcknowledge : AcknowledgementMode.AutoAcknowledge);
        }
    }
}
