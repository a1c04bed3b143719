// Stand-in for WindowsAzure.ServiceBus (not served): synchronous sender and receiver over the
// Microsoft.Azure.ServiceBus clients.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Azure.ServiceBus;

namespace Microsoft.ServiceBus.Messaging
{
	public class MessageSender
	{
		private readonly Microsoft.Azure.ServiceBus.Core.MessageSender sender;

		internal MessageSender(Microsoft.Azure.ServiceBus.Core.MessageSender sender)
		{
			this.sender = sender;
		}

		public bool IsClosed
		{
			get { return sender.IsClosedOrClosing; }
		}

		public void Send(BrokeredMessage message)
		{
			sender.SendAsync(message.ToMessage()).GetAwaiter().GetResult();
		}

		public void Close()
		{
			sender.CloseAsync().GetAwaiter().GetResult();
		}
	}

	public class MessageReceiver
	{
		private readonly Microsoft.Azure.ServiceBus.Core.MessageReceiver receiver;

		internal MessageReceiver(Microsoft.Azure.ServiceBus.Core.MessageReceiver receiver)
		{
			this.receiver = receiver;
		}

		public bool IsClosed
		{
			get { return receiver.IsClosedOrClosing; }
		}

		/// <summary>
		/// The next message, or null when none arrives within serverWaitTime.
		/// </summary>
		public BrokeredMessage Receive(TimeSpan serverWaitTime)
		{
			Message message = receiver.ReceiveAsync(serverWaitTime).GetAwaiter().GetResult();
			return message == null ? null : new BrokeredMessage(message, receiver);
		}

		/// <summary>
		/// Up to messageCount messages, or an empty list when none arrives within serverWaitTime.
		/// </summary>
		public IEnumerable<BrokeredMessage> ReceiveBatch(int messageCount, TimeSpan serverWaitTime)
		{
			IList<Message> messages = receiver.ReceiveAsync(messageCount, serverWaitTime).GetAwaiter().GetResult();
			if (messages == null)
			{
				return new List<BrokeredMessage>();
			}
			return messages.Select(m => new BrokeredMessage(m, receiver)).ToList();
		}

		public void CompleteBatch(IEnumerable<Guid> lockTokens)
		{
			List<string> tokens = lockTokens.Select(t => t.ToString()).ToList();
			if (tokens.Count > 0)
			{
				receiver.CompleteAsync(tokens).GetAwaiter().GetResult();
			}
		}

		public void Close()
		{
			receiver.CloseAsync().GetAwaiter().GetResult();
		}
	}
}
