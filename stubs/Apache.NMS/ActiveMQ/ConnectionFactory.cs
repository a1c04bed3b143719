// Stand-in for Apache.NMS.ActiveMQ (not served): the connection factory of a broker URI such as
// "activemq:tcp://host:61613" or "failover:(tcp://a:61613,tcp://b:61613)"; it connects with STOMP to
// the broker's STOMP connector on the hosts and ports named, the first that answers.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Apache.NMS.ActiveMQ
{
	public class ConnectionFactory : IConnectionFactory
	{
		private static readonly Regex ENDPOINT = new Regex(@"(tcp|stomp|ssl)://([^:/,()\s]+):(\d+)", RegexOptions.IgnoreCase);

		private readonly List<Endpoint> endpoints = new List<Endpoint>();

		public ConnectionFactory(Uri brokerUri) : this(brokerUri.OriginalString)
		{
		}

		public ConnectionFactory(string brokerUri)
		{
			BrokerUri = brokerUri;
			foreach (Match m in ENDPOINT.Matches(brokerUri ?? string.Empty))
			{
				string scheme = m.Groups[1].Value.ToLowerInvariant();
				endpoints.Add(new Endpoint(m.Groups[2].Value, int.Parse(m.Groups[3].Value), scheme == "ssl"));
			}
			if (endpoints.Count == 0)
			{
				throw new NMSException(string.Format("The broker URI '{0}' names no host and port.", brokerUri));
			}
		}

		public string BrokerUri { get; private set; }

		public string ClientId { get; set; }

		public IConnection CreateConnection()
		{
			return CreateConnection(null, null);
		}

		public IConnection CreateConnection(string userName, string password)
		{
			return new Connection(endpoints, userName, password, ClientId);
		}

		internal class Endpoint
		{
			internal Endpoint(string host, int port, bool secure)
			{
				Host = host;
				Port = port;
				Secure = secure;
			}

			internal string Host { get; private set; }
			internal int Port { get; private set; }
			internal bool Secure { get; private set; }
		}
	}
}
