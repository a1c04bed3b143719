// Stand-in for Apache.NMS.ActiveMQ (not served): an AMQP session; consumers, producers and browsers are
// AMQP links on it to the queue's address.
using System;

namespace Apache.NMS.ActiveMQ
{
	public class Session : ISession
	{
		internal Amqp.Session AmqpSession { get; private set; }

		internal AcknowledgementMode AcknowledgementMode { get; private set; }

		internal Session(Connection connection, AcknowledgementMode acknowledgementMode)
		{
			AcknowledgementMode = acknowledgementMode;
			try
			{
				AmqpSession = new Amqp.Session(connection.AmqpConnection);
			}
			catch (Exception e)
			{
				throw new NMSConnectionException("Could not open a session: " + e.Message, e);
			}
		}

		internal static string NewLinkName(string kind, string address)
		{
			return kind + "-" + address + "-" + Guid.NewGuid().ToString("N");
		}

		public IQueue GetQueue(string name)
		{
			return new Queue(name);
		}

		public IMessageConsumer CreateConsumer(IDestination destination)
		{
			return new MessageConsumer(this, AddressOf(destination));
		}

		public IMessageProducer CreateProducer(IDestination destination)
		{
			return new MessageProducer(this, AddressOf(destination));
		}

		public IQueueBrowser CreateBrowser(IQueue queue)
		{
			return new QueueBrowser(this, AddressOf(queue));
		}

		public IBytesMessage CreateBytesMessage(byte[] body)
		{
			return new BytesMessage { Content = body };
		}

		public ITextMessage CreateTextMessage(string text)
		{
			return new TextMessage { Text = text };
		}

		private static string AddressOf(IDestination destination)
		{
			IQueue queue = destination as IQueue;
			if (queue == null)
			{
				throw new NMSException("Only queues are supported as destinations.");
			}
			return queue.QueueName;
		}

		/// <summary>
		/// Closing the session detaches its links; messages received but not acknowledged go back to
		/// the queue.
		/// </summary>
		public void Close()
		{
			if (AmqpSession != null && !AmqpSession.IsClosed)
			{
				AmqpSession.Close();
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
