// Stand-in for Apache.NMS.ActiveMQ (not served): one AMQP 1.0 connection to the first broker endpoint
// that answers (failover on connect); sessions are AMQP sessions on it.
using System;
using System.Collections.Generic;
using Amqp;
using Amqp.Framing;
using Amqp.Sasl;

namespace Apache.NMS.ActiveMQ
{
	public class Connection : IConnection
	{
		internal Amqp.Connection AmqpConnection { get; private set; }

		private bool started;

		internal Connection(IList<ConnectionFactory.Endpoint> endpoints, string userName, string password, string clientId)
		{
			Exception last = null;
			foreach (ConnectionFactory.Endpoint endpoint in endpoints)
			{
				try
				{
					bool anonymous = string.IsNullOrEmpty(userName);
					Address address = new Address(endpoint.Host, endpoint.Port, anonymous ? null : userName, anonymous ? null : password, "/", endpoint.Secure ? "AMQPS" : "AMQP");
					Open open = new Open { ContainerId = string.IsNullOrEmpty(clientId) ? Guid.NewGuid().ToString() : clientId, HostName = endpoint.Host };
					AmqpConnection = anonymous
						? new Amqp.Connection(address, SaslProfile.Anonymous, open, null)
						: new Amqp.Connection(address, null, open, null);
					return;
				}
				catch (Exception e)
				{
					last = e;
				}
			}
			throw new NMSConnectionException("Could not connect to the message broker: " + (last == null ? "no endpoint" : last.Message), last);
		}

		public bool IsStarted
		{
			get { return started; }
		}

		public ISession CreateSession()
		{
			return CreateSession(AcknowledgementMode.AutoAcknowledge);
		}

		public ISession CreateSession(AcknowledgementMode acknowledgementMode)
		{
			if (AmqpConnection == null || AmqpConnection.IsClosed)
			{
				throw new NMSConnectionException("The connection is closed.");
			}
			return new Session(this, acknowledgementMode);
		}

		/// <summary>
		/// Consumers take messages with Receive, which asks the broker for them itself; Start only marks
		/// the connection as delivering.
		/// </summary>
		public void Start()
		{
			started = true;
		}

		public void Close()
		{
			started = false;
			if (AmqpConnection != null && !AmqpConnection.IsClosed)
			{
				AmqpConnection.Close();
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
