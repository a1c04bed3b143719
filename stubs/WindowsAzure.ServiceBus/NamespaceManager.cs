// Stand-in for WindowsAzure.ServiceBus (not served): reads queue and subscription descriptions (their
// message counts) through the Service Bus management client.
using Microsoft.Azure.ServiceBus.Management;

namespace Microsoft.ServiceBus
{
	public class NamespaceManager
	{
		private readonly ManagementClient client;

		private NamespaceManager(string connectionString)
		{
			client = new ManagementClient(connectionString);
		}

		public static NamespaceManager CreateFromConnectionString(string connectionString)
		{
			return new NamespaceManager(connectionString);
		}

		/// <summary>
		/// Only the path and message count are filled in, whereas the WindowsAzure.ServiceBus
		/// description also carries the queue's settings and MessageCountDetails.
		/// </summary>
		public Messaging.QueueDescription GetQueue(string path)
		{
			QueueRuntimeInfo info = client.GetQueueRuntimeInfoAsync(path).GetAwaiter().GetResult();
			return new Messaging.QueueDescription(path, info.MessageCount);
		}

		public Messaging.SubscriptionDescription GetSubscription(string topicPath, string name)
		{
			SubscriptionRuntimeInfo info = client.GetSubscriptionRuntimeInfoAsync(topicPath, name).GetAwaiter().GetResult();
			return new Messaging.SubscriptionDescription(topicPath, name, info.MessageCount);
		}
	}
}

namespace Microsoft.ServiceBus.Messaging
{
	public class QueueDescription
	{
		internal QueueDescription(string path, long messageCount)
		{
			Path = path;
			MessageCount = messageCount;
		}

		public string Path { get; private set; }

		public long MessageCount { get; private set; }
	}

	public class SubscriptionDescription
	{
		internal SubscriptionDescription(string topicPath, string name, long messageCount)
		{
			TopicPath = topicPath;
			Name = name;
			MessageCount = messageCount;
		}

		public string TopicPath { get; private set; }

		public string Name { get; private set; }

		public long MessageCount { get; private set; }
	}
}
