// Stand-in for Apache.NMS.ActiveMQ (not served): a browser is an AMQP receiver link with the "copy"
// distribution mode, so the messages it reads stay on the queue.
using System;
using System.Collections;
using Amqp;
using Amqp.Framing;
using Amqp.Types;

namespace Apache.NMS.ActiveMQ
{
	public class QueueBrowser : IQueueBrowser
	{
		/// <summary>
		/// The browse ends when the broker has sent nothing more for this long.
		/// </summary>
		private static readonly TimeSpan BROWSE_WAIT = TimeSpan.FromSeconds(1);

		private readonly Session session;
		private readonly string address;
		private ReceiverLink link;

		internal QueueBrowser(Session session, string address)
		{
			this.session = session;
			this.address = address;
		}

		public IEnumerator GetEnumerator()
		{
			Close();
			Source source = new Source { Address = address, DistributionMode = new Symbol("copy") };
			link = new ReceiverLink(session.AmqpSession, Session.NewLinkName("browser", address), source, null);
			link.SetCredit(100, true);
			while (true)
			{
				Message received = link.Receive(BROWSE_WAIT);
				if (received == null)
				{
					yield break;
				}
				link.Accept(received);
				yield return ActiveMQMessage.FromAmqp(received, null);
			}
		}

		public void Close()
		{
			if (link != null && !link.IsClosed)
			{
				link.Close();
			}
			link = null;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
