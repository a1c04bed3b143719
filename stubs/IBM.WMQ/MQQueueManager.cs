// Stand-in for IBM.WMQ (not served): a client connection to a queue manager, made over AMQP 1.0 to the
// host and port of the connection properties; connections with the same endpoint and credentials share
// one AMQP connection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using Amqp;
using Amqp.Framing;
using Amqp.Sasl;

namespace IBM.WMQ
{
	public class MQQueueManager
	{
		private static readonly ConcurrentDictionary<string, Connection> CONNECTIONS = new ConcurrentDictionary<string, Connection>();
		private static readonly object CONNECT_LOCK = new object();

		private readonly string key;
		private readonly Address address;

		public MQQueueManager(string queueManagerName, Hashtable properties)
		{
			// The queue manager name and channel are only stored and play no part in connecting.
			// IBM MQ fails a connect whose queue manager name does not match, with
			// MQRC_Q_MGR_NAME_ERROR.
			Name = queueManagerName;
			string host = properties[MQC.HOST_NAME_PROPERTY] as string ?? "localhost";
			int port = properties[MQC.PORT_PROPERTY] == null ? 1414 : Convert.ToInt32(properties[MQC.PORT_PROPERTY]);
			string user = properties[MQC.USER_ID_PROPERTY] as string;
			string password = properties[MQC.PASSWORD_PROPERTY] as string;
			ChannelName = properties[MQC.CHANNEL_PROPERTY] as string;
			address = new Address(host, port, string.IsNullOrEmpty(user) ? null : user, string.IsNullOrEmpty(user) ? null : password, "/", "AMQP");
			key = string.Format("{0}:{1}:{2}:{3}", host, port, user, password == null ? 0 : password.GetHashCode());
			GetConnection();
			IsConnected = true;
		}

		public string Name { get; private set; }

		public string ChannelName { get; private set; }

		public bool IsConnected { get; private set; }

		public MQQueue AccessQueue(string queueName, int openOptions)
		{
			if (!IsConnected)
			{
				throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_CONNECTION_BROKEN);
			}
			return new MQQueue(this, queueName, openOptions);
		}

		public void Disconnect()
		{
			// Only the flag changes; the shared AMQP connection stays open. IBM MQ's Disconnect
			// ends the connection.
			IsConnected = false;
		}

		/// <summary>
		/// A new AMQP session on the shared connection, reconnecting when the connection was closed.
		/// </summary>
		internal Session OpenSession()
		{
			try
			{
				return new Session(GetConnection());
			}
			catch (AmqpException e)
			{
				throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_CONNECTION_BROKEN, e);
			}
		}

		private Connection GetConnection()
		{
			Connection connection;
			if (CONNECTIONS.TryGetValue(key, out connection) && !connection.IsClosed)
			{
				return connection;
			}
			lock (CONNECT_LOCK)
			{
				if (CONNECTIONS.TryGetValue(key, out connection) && !connection.IsClosed)
				{
					return connection;
				}
				try
				{
					Open open = new Open { ContainerId = Guid.NewGuid().ToString(), HostName = address.Host };
					connection = address.User == null
						? new Connection(address, SaslProfile.Anonymous, open, null)
						: new Connection(address, null, open, null);
				}
				catch (AmqpException e)
				{
					bool refused = e.Error != null && e.Error.Condition != null && e.Error.Condition.ToString() == ErrorCode.UnauthorizedAccess;
					throw new MQException(MQC.MQCC_FAILED, refused ? MQC.MQRC_NOT_AUTHORIZED : MQC.MQRC_HOST_NOT_AVAILABLE, e);
				}
				catch (Exception e)
				{
					throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_HOST_NOT_AVAILABLE, e);
				}
				CONNECTIONS[key] = connection;
				return connection;
			}
		}
	}
}
