// Stand-in for IBM.WMQ (not served): a queue opened on a queue manager; get, put and the queue depth,
// each on its own AMQP session and link to the queue's address.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Amqp;
using Amqp.Framing;
using Amqp.Types;

namespace IBM.WMQ
{
	public class MQQueue
	{
		/// <summary>
		/// A get without MQGMO_WAIT still needs one round trip to the broker to learn that nothing is
		/// waiting.
		/// </summary>
		private const int NO_WAIT_GRACE_MS = 500;

		/// <summary>
		/// Counting the depth takes the waiting messages without settling them until the broker has
		/// sent nothing more for this long; closing the session then hands them all back.
		/// </summary>
		private static readonly TimeSpan BROWSE_WAIT = TimeSpan.FromSeconds(1);

		/// <summary>
		/// The most messages a depth count looks at.
		/// </summary>
		private const int MAX_DEPTH_COUNT = 10000;

		private readonly MQQueueManager queueManager;
		private readonly int openOptions;

		internal MQQueue(MQQueueManager queueManager, string name, int openOptions)
		{
			this.queueManager = queueManager;
			this.openOptions = openOptions;
			Name = name;
		}

		public string Name { get; private set; }

		/// <summary>
		/// The number of messages on the queue (at most MAX_DEPTH_COUNT), counted by browsing it: a
		/// broker that browses with the "copy" distribution mode sends copies, any other lends the
		/// messages, which go back to the queue unsettled when the session closes.
		/// </summary>
		public int CurrentDepth
		{
			get
			{
				Require(MQC.MQOO_INQUIRE, MQC.MQRC_NOT_OPEN_FOR_INQUIRE);
				Session session = queueManager.OpenSession();
				try
				{
					Source source = new Source { Address = Name, DistributionMode = new Symbol("copy") };
					ReceiverLink link = new ReceiverLink(session, "browse-" + Guid.NewGuid().ToString("N"), source, null);
					link.SetCredit(MAX_DEPTH_COUNT, false);
					int count = 0;
					while (count < MAX_DEPTH_COUNT && link.Receive(BROWSE_WAIT) != null)
					{
						count++;
					}
					return count;
				}
				finally
				{
					session.Close();
				}
			}
		}

		/// <summary>
		/// Takes the next message off the queue into message; with no message in the wait interval it
		/// throws MQException with reason MQRC_NO_MSG_AVAILABLE (2033).
		/// </summary>
		public void Get(MQMessage message, MQGetMessageOptions getMessageOptions)
		{
			Require(MQC.MQOO_INPUT_AS_Q_DEF, MQC.MQRC_NOT_OPEN_FOR_INPUT);
			TimeSpan wait = TimeSpan.FromMilliseconds(NO_WAIT_GRACE_MS);
			if ((getMessageOptions.Options & MQC.MQGMO_WAIT) != 0)
			{
				wait = getMessageOptions.WaitInterval == MQC.MQWI_UNLIMITED ? Timeout.InfiniteTimeSpan : TimeSpan.FromMilliseconds(Math.Max(getMessageOptions.WaitInterval, NO_WAIT_GRACE_MS));
			}
			Session session = queueManager.OpenSession();
			try
			{
				ReceiverLink link = new ReceiverLink(session, "get-" + Guid.NewGuid().ToString("N"), Name);
				link.SetCredit(1, false);
				Message received = link.Receive(wait);
				if (received == null)
				{
					throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_NO_MSG_AVAILABLE);
				}
				link.Accept(received);
				message.SetBody(BodyOf(received));
				message.MessageId = IdOf(received);
			}
			catch (AmqpException e)
			{
				throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_CONNECTION_BROKEN, e);
			}
			finally
			{
				// Closing the session hands back a message that arrived after the wait ran out.
				session.Close();
			}
		}

		/// <summary>
		/// Puts message on the queue; a message without id (all zeros) gets a new unique one, as the
		/// queue manager gives it.
		/// </summary>
		public void Put(MQMessage message)
		{
			Require(MQC.MQOO_OUTPUT, MQC.MQRC_NOT_OPEN_FOR_OUTPUT);
			if (message.MessageId == null || Array.TrueForAll(message.MessageId, b => b == 0))
			{
				message.MessageId = RandomNumberGenerator.GetBytes(24);
			}
			Session session = queueManager.OpenSession();
			try
			{
				SenderLink link = new SenderLink(session, "put-" + Guid.NewGuid().ToString("N"), Name);
				Message amqpMessage = new Message { BodySection = new Data { Binary = message.GetBody() } };
				amqpMessage.Header = new Header { Durable = true };
				amqpMessage.Properties = new Properties();
				amqpMessage.Properties.SetMessageId(message.MessageId);
				link.Send(amqpMessage);
			}
			catch (AmqpException e)
			{
				throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_CONNECTION_BROKEN, e);
			}
			finally
			{
				session.Close();
			}
		}

		public void Put(MQMessage message, MQPutMessageOptions putMessageOptions)
		{
			Put(message);
		}

		public void Close()
		{
		}

		private void Require(int option, int reasonWhenMissing)
		{
			if ((openOptions & option) == 0)
			{
				throw new MQException(MQC.MQCC_FAILED, reasonWhenMissing);
			}
		}

		private static byte[] BodyOf(Message message)
		{
			object body = message.Body;
			if (body is byte[])
			{
				return (byte[])body;
			}
			if (body is string)
			{
				return Encoding.UTF8.GetBytes((string)body);
			}
			return new byte[0];
		}

		private static byte[] IdOf(Message message)
		{
			object id = message.Properties == null ? null : message.Properties.GetMessageId();
			if (id is byte[])
			{
				return (byte[])id;
			}
			if (id != null)
			{
				return Encoding.UTF8.GetBytes(id.ToString());
			}
			return new byte[24];
		}
	}
}
