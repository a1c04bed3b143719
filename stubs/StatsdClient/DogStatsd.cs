// Stand-in for StatsdClient (not served): the static DogStatsD client; each call sends one datagram in
// the DogStatsD text format ("name:value|c|@rate|#tag,tag") over UDP to the configured agent.
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace StatsdClient
{
	public static class DogStatsd
	{
		private static readonly object LOCK = new object();
		private static readonly Random RANDOM = new Random();
		private static UdpClient client;
		private static string prefix;

		/// <summary>
		/// Points the client at the agent of config; an empty server name means localhost.
		/// </summary>
		public static void Configure(StatsdConfig config)
		{
			if (config == null)
			{
				throw new ArgumentNullException("config");
			}
			string server = string.IsNullOrEmpty(config.StatsdServerName) ? "localhost" : config.StatsdServerName;
			int port = config.StatsdPort == 0 ? StatsdConfig.DefaultStatsdPort : config.StatsdPort;
			UdpClient newClient = new UdpClient();
			newClient.Connect(server, port);
			lock (LOCK)
			{
				if (client != null)
				{
					client.Dispose();
				}
				client = newClient;
				prefix = string.IsNullOrEmpty(config.Prefix) ? null : config.Prefix + ".";
			}
		}

		public static void Increment(string statName, int value = 1, double sampleRate = 1.0, string[] tags = null)
		{
			Send(statName, value.ToString(CultureInfo.InvariantCulture), "c", sampleRate, tags);
		}

		public static void Decrement(string statName, int value = 1, double sampleRate = 1.0, string[] tags = null)
		{
			Send(statName, (-value).ToString(CultureInfo.InvariantCulture), "c", sampleRate, tags);
		}

		public static void Gauge(string statName, double value, double sampleRate = 1.0, string[] tags = null)
		{
			Send(statName, value.ToString(CultureInfo.InvariantCulture), "g", sampleRate, tags);
		}

		/// <summary>
		/// Sends nothing before Configure, and drops the sample when sampleRate says so; a send that
		/// fails is dropped too, as UDP metrics are.
		/// </summary>
		private static void Send(string statName, string value, string type, double sampleRate, string[] tags)
		{
			UdpClient target;
			string namePrefix;
			lock (LOCK)
			{
				target = client;
				namePrefix = prefix;
				if (target == null || (sampleRate < 1.0 && RANDOM.NextDouble() > sampleRate))
				{
					return;
				}
			}
			StringBuilder datagram = new StringBuilder();
			datagram.Append(namePrefix).Append(Escape(statName)).Append(':').Append(value).Append('|').Append(type);
			if (sampleRate < 1.0)
			{
				datagram.Append("|@").Append(sampleRate.ToString(CultureInfo.InvariantCulture));
			}
			if (tags != null && tags.Length > 0)
			{
				datagram.Append("|#");
				for (int i = 0; i < tags.Length; i++)
				{
					if (i > 0)
					{
						datagram.Append(',');
					}
					datagram.Append(Escape(tags[i]).Replace(",", "_"));
				}
			}
			byte[] bytes = Encoding.UTF8.GetBytes(datagram.ToString());
			try
			{
				target.Send(bytes, bytes.Length);
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// The format's separators may not appear inside a name or tag.
		/// </summary>
		private static string Escape(string text)
		{
			return (text ?? string.Empty).Replace("|", "_").Replace("\n", " ").Replace("\r", " ");
		}
	}
}
