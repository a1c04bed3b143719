/*
 * Builds broker connections for a queue definition. It picks a connection factory from the module
 * settings or from the queue's own server override, and opens a connection with decrypted
 * credentials when both are set. It also resolves a queue name to its stored definition, falling
 * back to an instance-prefixed name.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using System;
using Apache.NMS.ActiveMQ;
using Apache.NMS;


using DranoFen.Cluster;

namespace Decisions.ActiveMessageQueue
{
    public static class ActiveMQUtils
    {

        public static IConnection GetConnectionFromFactory(IConnectionFactory factory, ActiveMessageQueue queueDef)
        {
            IConnection conn = null;

            // Credentials are used only when both the username and the stored password are
            // non-empty; if either is missing, the connection is opened without any.
            if (!string.IsNullOrEmpty(queueDef.Username) && !string.IsNullOrEmpty(queueDef.PasswordSecureData))
            {
                conn = factory.CreateConnection(queueDef.Username, EncryptionHelper.Decrypt(queueDef.PasswordSecureData));
            }
            else
            {
                conn = factory.CreateConnection();
            }
            return conn;
        }

        public static IConnectionFactory GetConnectionFactoryForQueueDef(ActiveMessageQueue queueDefinition) {

            IConnectionFactory cf;

            String proto = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Protocol;
            String server = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Server;
            String port = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Port.ToString();

            // The match is exact and case-sensitive. This branch uses only the global server and
            // port, so OverrideServerInfo and ClientId have no effect on mqtt.
            if (proto == "mqtt")
            {

                cf = new Apache.NMS.ActiveMQ.Transport.Mqtt.MqttConnectionFactory("mqtt://" + server + ":" + port);
                return cf;


            }
            else {
                /*
                * Example connection strings:
                *   activemq:tcp://activemqhost:61616
                *   stomp:tcp://activemqhost:61613
                *   ems:tcp://tibcohost:7222
                *   msmq://localhost
                */

                String connectionUri = String.Format("{0}:{1}://{2}:{3}", ModuleSettingsAccessor<ActiveMQSettings>.Instance.Protocol, "tcp", ModuleSettingsAccessor<ActiveMQSettings>.Instance.Server, ModuleSettingsAccessor<ActiveMQSettings>.Instance.Port);

                if (queueDefinition.OverrideServerInfo) {
                    connectionUri = String.Format("{0}:{1}://{2}:{3}", queueDefinition.Protocol, "tcp", queueDefinition.Server, queueDefinition.Port);
                }

                cf = new ConnectionFactory(connectionUri);

                if (!string.IsNullOrEmpty(queueDefinition.ClientId))
                {
                    ((ConnectionFactory)cf).ClientId = queueDefinition.ClientId;
                }
                return cf;
            }

            
        }

        public static ActiveMessageQueue GetQueueForName(string queueName) {
            var queueDef = new Decisions.ActiveMessageQueue.ActiveMessageQueueWithRoles(null).FetchByQueueNameWithFlows(queueName);
            // A miss on the plain name retries with the instance name as a prefix, so "orders" on
            // instance "node1" is looked up as "node1.orders". Null comes back when both lookups
            // miss or there is no instance name.
            if (queueDef == null)
            {
                var instanceName = ActiveMessagingUtils.GetInstanceName();
                if (instanceName != null)
                {
                    queueDef = new Decisions.ActiveMessageQueue.ActiveMessageQueueWithRoles(null).FetchByQueueNameWithFlows(instanceName + "." + queueName);
                }
            }
            return queueDef;
        }
    }
}
