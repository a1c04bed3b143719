// Stand-in server: a small AMQP 1.0 broker with in-memory queues (usage: AmqpBroker [port] [--tls PFX] [--sas KEYNAME KEY] [user password]).
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Amqp;
using Amqp.Framing;
using Amqp.Listener;
using Amqp.Sasl;
using Amqp.Types;

namespace AmqpBroker
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			List<string> rest = new List<string>(args);
			int port = 5672;
			if (rest.Count > 0 && int.TryParse(rest[0], out int given))
			{
				port = given;
				rest.RemoveAt(0);
			}
			X509Certificate2 certificate = null;
			int tls = rest.IndexOf("--tls");
			if (tls >= 0)
			{
				certificate = X509CertificateLoader.LoadPkcs12FromFile(rest[tls + 1], null);
				rest.RemoveRange(tls, 2);
			}
			string sasKeyName = null, sasKey = null;
			int sas = rest.IndexOf("--sas");
			if (sas >= 0)
			{
				sasKeyName = rest[sas + 1];
				sasKey = rest[sas + 2];
				rest.RemoveRange(sas, 3);
			}
			ContainerHost host = new ContainerHost(new Address("127.0.0.1", port, null, null, "/", certificate == null ? "AMQP" : "AMQPS"));
			if (certificate != null)
			{
				host.Listeners[0].SSL.Certificate = certificate;
			}
			host.Listeners[0].SASL.EnableAnonymousMechanism = true;
			// Service Bus clients name their anonymous mechanism MSSBCBS and then send their token
			// to the $cbs node.
			host.Listeners[0].SASL.EnableMechanism(new Symbol("MSSBCBS"), SaslProfile.Anonymous);
			if (rest.Count > 1)
			{
				host.Listeners[0].SASL.EnablePlainMechanism(rest[0], rest[1]);
			}
			host.Listeners[0].HandlerFactory = listener => new LockTokenTags();
			host.RegisterLinkProcessor(new QueueLinkProcessor());
			host.RegisterRequestProcessor("$cbs", new TokenProcessor(sasKeyName, sasKey));
			host.Open();
			Console.WriteLine("AMQP broker listening on " + (certificate == null ? "amqp" : "amqps") + "://127.0.0.1:" + port);
			new ManualResetEvent(false).WaitOne();
		}
	}

	/// <summary>
	/// Tags each delivery with a new GUID, which Service Bus clients read as the message's lock
	/// token when they settle it.
	/// </summary>
	public class LockTokenTags : Amqp.Handler.IHandler
	{
		public bool CanHandle(Amqp.Handler.EventId id) => id == Amqp.Handler.EventId.SendDelivery;

		public void Handle(Amqp.Handler.Event protocolEvent)
		{
			((Amqp.Handler.IDelivery)protocolEvent.Context).Tag = Guid.NewGuid().ToByteArray();
		}
	}

	/// <summary>
	/// The claims-based security node: a shared access signature put for an audience is taken
	/// (status 202) when it is signed with the broker's key and not expired, else refused (401);
	/// a broker without a key takes every token.
	/// </summary>
	public class TokenProcessor : IRequestProcessor
	{
		private readonly string keyName;
		private readonly string key;

		public TokenProcessor(string keyName, string key)
		{
			this.keyName = keyName;
			this.key = key;
		}

		public int Credit => 100;

		public void Process(RequestContext requestContext)
		{
			bool valid = key == null || Valid(requestContext.Message.Body as string);
			Message response = new Message { Properties = new Properties { CorrelationId = requestContext.Message.Properties?.MessageId } };
			response.ApplicationProperties = new ApplicationProperties();
			response.ApplicationProperties["status-code"] = valid ? 202 : 401;
			response.ApplicationProperties["status-description"] = valid ? "Accepted" : "The token is not signed with this broker's key or has expired.";
			requestContext.Complete(response);
		}

		/// <summary>
		/// "SharedAccessSignature sr=RESOURCE&amp;sig=SIGNATURE&amp;se=EXPIRY&amp;skn=KEYNAME": the
		/// signature is the HMAC-SHA256 of "RESOURCE\nEXPIRY" (the resource as sent, URL-encoded)
		/// with the key.
		/// </summary>
		private bool Valid(string token)
		{
			const string PREFIX = "SharedAccessSignature ";
			if (token == null || !token.StartsWith(PREFIX))
				return false;
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in token.Substring(PREFIX.Length).Split('&'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0)
					fields[pair.Substring(0, equals)] = pair.Substring(equals + 1);
			}
			if (!fields.TryGetValue("sr", out string resource) || !fields.TryGetValue("sig", out string signature)
				|| !fields.TryGetValue("se", out string expiry) || !fields.TryGetValue("skn", out string name) || name != keyName)
				return false;
			if (!long.TryParse(expiry, out long seconds) || DateTimeOffset.FromUnixTimeSeconds(seconds) < DateTimeOffset.UtcNow)
				return false;
			using (System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(System.Text.Encoding.UTF8.GetBytes(key)))
			{
				string expected = Convert.ToBase64String(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(resource + "\n" + expiry)));
				return expected == Uri.UnescapeDataString(signature);
			}
		}
	}
}
