// Stand-in for Apache.NMS.ActiveMQ (not served): a browser is a STOMP subscription with ActiveMQ's
// "browser" header: the broker sends copies of the messages waiting, then a frame marking the end,
// and the messages stay on the queue.
using System;
using System.Collections;
using System.Collections.Concurrent;

namespace Apache.NMS.ActiveMQ
{
	public class QueueBrowser : IQueueBrowser
	{
		/// <summary>
		/// The browse also ends when the broker has sent nothing for this long.
		/// </summary>
		private static readonly TimeSpan BROWSE_WAIT = TimeSpan.FromSeconds(5);

		private readonly Session session;
		private readonly string destination;
		private string subscriptionId;

		internal QueueBrowser(Session session, string destination)
		{
			this.session = session;
			this.destination = destination;
		}

		public IEnumerator GetEnumerator()
		{
			Close();
			StompTransport transport = session.Connection.Transport;
			subscriptionId = "browse-" + transport.NextId();
			BlockingCollection<StompFrame> delivered = transport.Subscribe(subscriptionId);
			StompFrame subscribe = new StompFrame("SUBSCRIBE");
			subscribe.Headers["id"] = subscriptionId;
			subscribe.Headers["destination"] = destination;
			subscribe.Headers["ack"] = "auto";
			subscribe.Headers["browser"] = "true";
			transport.Send(subscribe);
			try
			{
				while (true)
				{
					StompFrame frame = transport.Take(delivered, BROWSE_WAIT);
					if (frame == null || frame.Header("browser") == "end")
					{
						yield break;
					}
					yield return ActiveMQMessage.FromFrame(frame, null);
				}
			}
			finally
			{
				Close();
			}
		}

		public void Close()
		{
			if (subscriptionId == null)
			{
				return;
			}
			StompTransport transport = session.Connection.Transport;
			transport.Unsubscribed(subscriptionId);
			if (!transport.IsClosed)
			{
				StompFrame unsubscribe = new StompFrame("UNSUBSCRIBE");
				unsubscribe.Headers["id"] = subscriptionId;
				transport.Send(unsubscribe);
			}
			subscriptionId = null;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
