// Stand-in for Apache.NMS.ActiveMQ (not served): a connection to the first broker endpoint that
// answers (failover on connect), speaking STOMP; its sessions share it.
using System;
using System.Collections.Generic;

namespace Apache.NMS.ActiveMQ
{
	public class Connection : IConnection
	{
		internal StompTransport Transport { get; private set; }

		private bool started;

		internal Connection(IList<ConnectionFactory.Endpoint> endpoints, string userName, string password, string clientId)
		{
			Exception last = null;
			foreach (ConnectionFactory.Endpoint endpoint in endpoints)
			{
				try
				{
					Transport = new StompTransport(endpoint.Host, endpoint.Port, endpoint.Secure, userName, password, clientId);
					return;
				}
				catch (NMSConnectionException)
				{
					throw;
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
			if (Transport.IsClosed)
			{
				throw new NMSConnectionException("The connection is closed.");
			}
			return new Session(this, acknowledgementMode);
		}

		/// <summary>
		/// Consumers take their messages with Receive; Start only marks the connection as delivering.
		/// </summary>
		public void Start()
		{
			started = true;
		}

		public void Close()
		{
			started = false;
			Transport.Dispose();
		}

		public void Dispose()
		{
			Close();
		}
	}
}
