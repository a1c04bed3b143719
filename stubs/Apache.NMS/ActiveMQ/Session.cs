// Stand-in for Apache.NMS.ActiveMQ (not served): a session; its consumers and browsers are STOMP
// subscriptions to the queue ("/queue/NAME"), its producers send to it.
using System;
using System.Collections.Generic;

namespace Apache.NMS.ActiveMQ
{
	public class Session : ISession
	{
		private readonly List<MessageConsumer> consumers = new List<MessageConsumer>();

		internal Session(Connection connection, AcknowledgementMode acknowledgementMode)
		{
			Connection = connection;
			AcknowledgementMode = acknowledgementMode;
		}

		internal Connection Connection { get; private set; }

		internal AcknowledgementMode AcknowledgementMode { get; private set; }

		internal static string DestinationOf(IDestination destination)
		{
			IQueue queue = destination as IQueue;
			if (queue == null)
			{
				throw new NMSException("Only queues are supported as destinations.");
			}
			return "/queue/" + queue.QueueName;
		}

		public IQueue GetQueue(string name)
		{
			return new Queue(name);
		}

		public IMessageConsumer CreateConsumer(IDestination destination)
		{
			MessageConsumer consumer = new MessageConsumer(this, DestinationOf(destination));
			lock (consumers)
			{
				consumers.Add(consumer);
			}
			return consumer;
		}

		public IMessageProducer CreateProducer(IDestination destination)
		{
			return new MessageProducer(this, DestinationOf(destination));
		}

		public IQueueBrowser CreateBrowser(IQueue queue)
		{
			return new QueueBrowser(this, DestinationOf(queue));
		}

		public IBytesMessage CreateBytesMessage(byte[] body)
		{
			return new BytesMessage { Content = body };
		}

		public ITextMessage CreateTextMessage(string text)
		{
			return new TextMessage { Text = text };
		}

		/// <summary>
		/// Closing the session ends its consumers' subscriptions; messages received but not
		/// acknowledged go back to the queue.
		/// </summary>
		public void Close()
		{
			lock (consumers)
			{
				foreach (MessageConsumer consumer in consumers)
				{
					consumer.Close();
				}
				consumers.Clear();
			}
		}

		public void Dispose()
		{
			Close();
		}
	}

	public class Queue : IQueue
	{
		public Queue(string queueName)
		{
			QueueName = queueName;
		}

		public string QueueName { get; private set; }

		public override string ToString()
		{
			return "queue://" + QueueName;
		}

		public void Dispose()
		{
		}
	}
}
