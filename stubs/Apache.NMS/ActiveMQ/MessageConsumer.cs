// Stand-in for Apache.NMS.ActiveMQ (not served): a consumer is an AMQP receiver link with one message
// of credit, so several consumers on a queue share its messages.
using System;
using Amqp;

namespace Apache.NMS.ActiveMQ
{
	public class MessageConsumer : IMessageConsumer
	{
		/// <summary>
		/// AMQP has no local prefetch to look into without asking the broker, so ReceiveNoWait waits
		/// this long for the broker's answer.
		/// </summary>
		private static readonly TimeSpan NO_WAIT_GRACE = TimeSpan.FromMilliseconds(500);

		private readonly Session session;
		private readonly ReceiverLink link;

		internal MessageConsumer(Session session, string address)
		{
			this.session = session;
			link = new ReceiverLink(session.AmqpSession, Session.NewLinkName("consumer", address), address);
			link.SetCredit(1, true);
		}

		public IMessage Receive(TimeSpan timeout)
		{
			Message received;
			try
			{
				received = link.Receive(timeout);
			}
			catch (AmqpException e)
			{
				throw new NMSConnectionException("The consumer was closed: " + e.Message, e);
			}
			if (received == null)
			{
				return null;
			}
			ActiveMQMessage message = ActiveMQMessage.FromAmqp(received, link);
			if (session.AcknowledgementMode == AcknowledgementMode.AutoAcknowledge)
			{
				message.Acknowledge();
			}
			return message;
		}

		public IMessage ReceiveNoWait()
		{
			return Receive(NO_WAIT_GRACE);
		}

		public void Close()
		{
			if (!link.IsClosed)
			{
				link.Close();
			}
		}

		public void Dispose()
		{
			Close();
		}
	}

	public class MessageProducer : IMessageProducer
	{
		private readonly SenderLink link;

		internal MessageProducer(Session session, string address)
		{
			link = new SenderLink(session.AmqpSession, Session.NewLinkName("producer", address), address);
			DeliveryMode = MsgDeliveryMode.Persistent;
		}

		public MsgDeliveryMode DeliveryMode { get; set; }

		/// <summary>
		/// Returns once the broker has accepted the message.
		/// </summary>
		public void Send(IMessage message)
		{
			ActiveMQMessage nmsMessage = message as ActiveMQMessage;
			if (nmsMessage == null)
			{
				throw new NMSException("Only messages created by a session can be sent.");
			}
			try
			{
				link.Send(nmsMessage.ToAmqp(DeliveryMode == MsgDeliveryMode.Persistent));
			}
			catch (AmqpException e)
			{
				throw new NMSException("The broker refused the message: " + e.Message, e);
			}
		}

		public void Close()
		{
			if (!link.IsClosed)
			{
				link.Close();
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
