// Stand-in for WindowsAzure.ServiceBus (not served): creates senders and receivers for the entities of
// one Service Bus namespace, given by its connection string.
using System;

namespace Microsoft.ServiceBus.Messaging
{
	public class MessagingFactory
	{
		private readonly string connectionString;

		private MessagingFactory(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public static MessagingFactory CreateFromConnectionString(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
			{
				throw new ArgumentNullException("connectionString");
			}
			return new MessagingFactory(connectionString);
		}

		public MessageSender CreateMessageSender(string entityPath)
		{
			// Each sender and receiver built from the connection string opens its own connection,
			// whereas those of one WindowsAzure.ServiceBus MessagingFactory share the factory's
			// connection.
			return new MessageSender(new Microsoft.Azure.ServiceBus.Core.MessageSender(connectionString, entityPath));
		}

		public MessageReceiver CreateMessageReceiver(string entityPath)
		{
			return CreateMessageReceiver(entityPath, ReceiveMode.PeekLock);
		}

		public MessageReceiver CreateMessageReceiver(string entityPath, ReceiveMode receiveMode)
		{
			return new MessageReceiver(new Microsoft.Azure.ServiceBus.Core.MessageReceiver(connectionString, entityPath,
				receiveMode == ReceiveMode.ReceiveAndDelete ? Microsoft.Azure.ServiceBus.ReceiveMode.ReceiveAndDelete : Microsoft.Azure.ServiceBus.ReceiveMode.PeekLock));
		}
	}

	public enum ReceiveMode
	{
		PeekLock,
		ReceiveAndDelete
	}
}
