// Stand-in for Apache.NMS.ActiveMQ (not served): a consumer is a STOMP subscription with a prefetch of
// one message, so several consumers on a queue share its messages; the producer sends and waits for
// the broker's receipt.
using System;
using System.Collections.Concurrent;

namespace Apache.NMS.ActiveMQ
{
	public class MessageConsumer : IMessageConsumer
	{
		/// <summary>
		/// The broker pushes messages to the subscription, so ReceiveNoWait waits this long for one
		/// that is on its way.
		/// </summary>
		private static readonly TimeSpan NO_WAIT_GRACE = TimeSpan.FromMilliseconds(500);

		private readonly Session session;
		private readonly string subscriptionId;
		private readonly BlockingCollection<StompFrame> delivered;
		private bool closed;

		internal MessageConsumer(Session session, string destination)
		{
			this.session = session;
			StompTransport transport = session.Connection.Transport;
			subscriptionId = "sub-" + transport.NextId();
			delivered = transport.Subscribe(subscriptionId);
			StompFrame subscribe = new StompFrame("SUBSCRIBE");
			subscribe.Headers["id"] = subscriptionId;
			subscribe.Headers["destination"] = destination;
			subscribe.Headers["ack"] = session.AcknowledgementMode == AcknowledgementMode.AutoAcknowledge ? "auto" : "client-individual";
			subscribe.Headers["activemq.prefetchSize"] = "1";
			transport.SendWithReceipt(subscribe);
		}

		public IMessage Receive(TimeSpan timeout)
		{
			StompFrame frame = session.Connection.Transport.Take(delivered, timeout);
			if (frame == null)
			{
				return null;
			}
			return ActiveMQMessage.FromFrame(frame, session.AcknowledgementMode == AcknowledgementMode.AutoAcknowledge ? null : session.Connection.Transport);
		}

		public IMessage ReceiveNoWait()
		{
			return Receive(NO_WAIT_GRACE);
		}

		public void Close()
		{
			if (closed)
			{
				return;
			}
			closed = true;
			StompTransport transport = session.Connection.Transport;
			transport.Unsubscribed(subscriptionId);
			if (!transport.IsClosed)
			{
				StompFrame unsubscribe = new StompFrame("UNSUBSCRIBE");
				unsubscribe.Headers["id"] = subscriptionId;
				transport.Send(unsubscribe);
			}
		}

		public void Dispose()
		{
			Close();
		}
	}

	public class MessageProducer : IMessageProducer
	{
		private readonly Session session;
		private readonly string destination;

		internal MessageProducer(Session session, string destination)
		{
			this.session = session;
			this.destination = destination;
			DeliveryMode = MsgDeliveryMode.Persistent;
		}

		public MsgDeliveryMode DeliveryMode { get; set; }

		/// <summary>
		/// Returns once the broker has taken the message.
		/// </summary>
		public void Send(IMessage message)
		{
			ActiveMQMessage nmsMessage = message as ActiveMQMessage;
			if (nmsMessage == null)
			{
				throw new NMSException("Only messages created by a session can be sent.");
			}
			session.Connection.Transport.SendWithReceipt(nmsMessage.ToFrame(destination, DeliveryMode == MsgDeliveryMode.Persistent));
		}

		public void Close()
		{
		}

		public void Dispose()
		{
			Close();
		}
	}
}
