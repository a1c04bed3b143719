/*
 * Builds NMS connection factories and connections from the module's ActiveMQ settings or from one
 * queue's own server details. Queue lookups match a name against each configured queue's full name
 * and return null when none matches. Connecting takes two steps: GetConnectionFactoryForQueueDef
 * picks the broker URL and GetConnectionFromFactory picks the credentials. Both switch on the
 * queue's OverrideServerInfo flag.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Data.Common;
using System.Linq;
using System.Collections.Concurrent;
using TorveNor;
using Apache.NMS;
using Apache.NMS.ActiveMQ;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow;

namespace Decisions.ActiveMessageQueue
{
    public class ActiveMQUtils
    {
        internal static IConnectionFactory GetConnectionFactoryForQueueName(string name) {
            // Takes the first configured queue whose full name equals the argument.
            var queue = TorveNor.ServiceLayer.ModuleSettingsAccessor<ActiveMQSettings>.Instance.Queues.FirstOrDefault(x => x.GetFullQueueName() == name);
            if (queue != null)
                return GetConnectionFactoryForQueueDef(queue);

            return null;
        }

        internal static ActiveMessageQueue GetQueueForName(string queueName) {
            var queue = TorveNor.ServiceLayer.ModuleSettingsAccessor<ActiveMQSettings>.Instance.Queues.FirstOrDefault(x => x.GetFullQueueName() == queueName);
            if (queue != null)
                return queue;

            return null;
        }

        internal static IConnectionFactory GetConnectionFactoryForQueueDef(ActiveMessageQueue queueDefinition) {
            ActiveMQSettings settings = ModuleSettingsAccessor<ActiveMQSettings>.Instance;
            // 61616 applies unless UseDefaultPort is off, in which case PortNumber is used; the
            // same port serves the failover and override hosts.
            int portNum = 61616;

            if (!settings.UseDefaultPort)
                portNum = settings.PortNumber;

            Uri connectionUrl;

            if (!queueDefinition.OverrideServerInfo) {
                if (settings.UseFailover)
                    connectionUrl = new Uri(string.Format("failover:(tcp://{0}:{1},tcp://{2}:{3})", settings.Server, portNum, settings.FailoverServer, portNum));
                else
                    connectionUrl = new Uri(string.Format("activemq:tcp://{0}:{1}", settings.Server, portNum));

            }
            else {
                // An overriding queue connects to its own Server only, with no failover, but still
                // takes its port from the module settings.
                connectionUrl = new Uri(string.Format("activemq:tcp://{0}:{1}", queueDefinition.Server, portNum));
            }
            IConnectionFactory factory = new Apache.NMS.ActiveMQ.ConnectionFactory(connectionUrl);
            return factory;
        }

        public static IConnection GetConnectionFromFactory(IConnectionFactory cf, ActiveMessageQueue messageQueue) {
            string username = null;
            string password = null;
            // Credentials follow the same OverrideServerInfo switch as the URL, so an overriding
            // queue's server gets that queue's user name and password.
            if (messageQueue.OverrideServerInfo) {
                username = messageQueue.UserName;
                password = messageQueue.Password;
            }
            else {
                username = ModuleSettingsAccessor<ActiveMQSettings>.Instance.DefaultUserName;
                password = ModuleSettingsAccessor<ActiveMQSettings>.Instance.DefaultPassword;
            }

            // Start is not called here; StartConnection in ActiveMQThreadJob starts the connection
            // after creating its consumer.
            var connection = cf.CreateConnection(username, password);

            return connection;
        }


    }

}
