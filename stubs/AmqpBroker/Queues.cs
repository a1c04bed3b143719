// Stand-in server: the broker's queues, the links that fill them and the links that take or browse them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Amqp;
using Amqp.Framing;
using Amqp.Listener;
using Amqp.Types;

namespace AmqpBroker
{
	/// <summary>
	/// Attaches every link to the queue its address names (made on first use): a link the client
	/// sends on puts into the queue, a link it receives on takes from it, or only copies the waiting
	/// messages when its source asks for the "copy" distribution mode.
	/// </summary>
	public class QueueLinkProcessor : ILinkProcessor
	{
		private readonly ConcurrentDictionary<string, Queue> queues = new ConcurrentDictionary<string, Queue>();

		public void Process(AttachContext attachContext)
		{
			Attach attach = attachContext.Attach;
			if (attachContext.Link.Role)
			{
				string address = (attach.Target as Target)?.Address;
				if (string.IsNullOrEmpty(address))
				{
					attachContext.Complete(new Error(ErrorCode.InvalidField) { Description = "A target address names the queue." });
					return;
				}
				attachContext.Complete(new PutEndpoint(queues.GetOrAdd(address, a => new Queue())), 100);
			}
			else
			{
				Source source = attach.Source as Source;
				if (string.IsNullOrEmpty(source?.Address))
				{
					attachContext.Complete(new Error(ErrorCode.InvalidField) { Description = "A source address names the queue." });
					return;
				}
				Queue queue = queues.GetOrAdd(source.Address, a => new Queue());
				bool browse = source.DistributionMode != null && source.DistributionMode.Equals(new Symbol("copy"));
				attachContext.Complete(new TakeEndpoint(queue, attachContext.Link, browse), 0);
			}
		}
	}

	/// <summary>
	/// The messages of one queue, kept encoded, and the links waiting to take them.
	/// </summary>
	public class Queue
	{
		private readonly LinkedList<ByteBuffer> messages = new LinkedList<ByteBuffer>();
		private readonly List<TakeEndpoint> takers = new List<TakeEndpoint>();

		public void Put(Message message)
		{
			ByteBuffer encoded = message.Encode();
			lock (this)
			{
				messages.AddLast(encoded);
			}
			Deliver();
		}

		/// <summary>
		/// A message handed back (released, or unsettled on a closed link) goes to the head again.
		/// </summary>
		public void PutBack(ByteBuffer encoded)
		{
			lock (this)
			{
				messages.AddFirst(encoded);
			}
			Deliver();
		}

		public ByteBuffer[] Snapshot()
		{
			lock (this)
			{
				return messages.ToArray();
			}
		}

		public void AddTaker(TakeEndpoint taker)
		{
			lock (this)
			{
				if (!takers.Contains(taker))
					takers.Add(taker);
			}
			Deliver();
		}

		public void RemoveTaker(TakeEndpoint taker)
		{
			lock (this)
			{
				takers.Remove(taker);
			}
		}

		/// <summary>
		/// Hands the head messages to the takers that have credit, in turn.
		/// </summary>
		public void Deliver()
		{
			while (true)
			{
				TakeEndpoint taker;
				ByteBuffer encoded;
				lock (this)
				{
					taker = takers.FirstOrDefault(t => t.Credit > 0);
					if (taker == null || messages.Count == 0)
						return;
					encoded = messages.First.Value;
					messages.RemoveFirst();
					taker.Credit--;
				}
				taker.Send(encoded);
			}
		}

		public static Message Decode(ByteBuffer encoded)
		{
			return Message.Decode(new ByteBuffer(encoded.Buffer, encoded.Offset, encoded.Length, encoded.Buffer.Length));
		}
	}

	/// <summary>
	/// A link the client sends on: each message goes into the queue, then is accepted.
	/// </summary>
	public class PutEndpoint : LinkEndpoint
	{
		private readonly Queue queue;

		public PutEndpoint(Queue queue)
		{
			this.queue = queue;
		}

		public override void OnMessage(MessageContext messageContext)
		{
			queue.Put(messageContext.Message);
			messageContext.Complete();
		}

		public override void OnFlow(FlowContext flowContext)
		{
		}

		public override void OnDisposition(DispositionContext dispositionContext)
		{
			dispositionContext.Complete();
		}
	}

	/// <summary>
	/// A link the client receives on. Taking: each message sent waits unsettled until the client
	/// accepts it (then it is gone) or hands it back (released, modified, or the link closes).
	/// Browsing: the messages waiting when the link attached are sent as settled copies.
	/// </summary>
	public class TakeEndpoint : LinkEndpoint
	{
		private readonly Queue queue;
		private readonly ListenerLink link;
		private readonly bool browse;
		private readonly ConcurrentDictionary<Message, ByteBuffer> unsettled = new ConcurrentDictionary<Message, ByteBuffer>();
		private Queue<ByteBuffer> copies;

		public TakeEndpoint(Queue queue, ListenerLink link, bool browse)
		{
			this.queue = queue;
			this.link = link;
			this.browse = browse;
		}

		public int Credit;

		public override void OnMessage(MessageContext messageContext)
		{
			messageContext.Complete(new Error(ErrorCode.NotAllowed) { Description = "This link only sends." });
		}

		public override void OnFlow(FlowContext flowContext)
		{
			if (browse)
			{
				lock (this)
				{
					if (copies == null)
						copies = new Queue<ByteBuffer>(queue.Snapshot());
					for (int i = 0; i < flowContext.Messages && copies.Count > 0; i++)
					{
						Message copy = Queue.Decode(copies.Dequeue());
						link.SendMessage(copy);
					}
				}
				return;
			}
			Credit = flowContext.Messages;
			queue.AddTaker(this);
		}

		public void Send(ByteBuffer encoded)
		{
			Message message = Queue.Decode(encoded);
			unsettled[message] = encoded;
			link.SendMessage(message);
		}

		public override void OnDisposition(DispositionContext dispositionContext)
		{
			if (unsettled.TryRemove(dispositionContext.Message, out ByteBuffer encoded) && !(dispositionContext.DeliveryState is Accepted))
			{
				queue.PutBack(encoded);
			}
			dispositionContext.Complete();
		}

		public override void OnLinkClosed(ListenerLink closed, Error error)
		{
			queue.RemoveTaker(this);
			foreach (ByteBuffer encoded in unsettled.Values)
			{
				queue.PutBack(encoded);
			}
			unsettled.Clear();
		}
	}
}
