// Stand-in for WindowsAzure.ServiceBus (not served): a message whose body is an object written with the
// data contract binary serializer (as the original does) or a stream taken as it is; a received
// message is settled through the receiver it came from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Microsoft.Azure.ServiceBus;

namespace Microsoft.ServiceBus.Messaging
{
	public class BrokeredMessage
	{
		private readonly byte[] body;
		private readonly Message received;
		private readonly Microsoft.Azure.ServiceBus.Core.MessageReceiver receivedBy;

		public BrokeredMessage()
		{
			body = new byte[0];
			Properties = new Dictionary<string, object>();
		}

		public BrokeredMessage(object serializableObject) : this()
		{
			if (serializableObject is Stream)
			{
				using (MemoryStream copy = new MemoryStream())
				{
					((Stream)serializableObject).CopyTo(copy);
					body = copy.ToArray();
				}
			}
			else if (serializableObject != null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
					{
						new DataContractSerializer(serializableObject.GetType()).WriteObject(writer, serializableObject);
					}
					body = stream.ToArray();
				}
			}
		}

		internal BrokeredMessage(Message message, Microsoft.Azure.ServiceBus.Core.MessageReceiver receiver)
		{
			received = message;
			receivedBy = receiver;
			body = message.Body ?? new byte[0];
			MessageId = message.MessageId;
			Properties = message.UserProperties;
		}

		private BrokeredMessage(BrokeredMessage original)
		{
			body = original.body;
			MessageId = original.MessageId;
			Properties = new Dictionary<string, object>(original.Properties);
		}

		public string MessageId { get; set; }

		public IDictionary<string, object> Properties { get; private set; }

		public Guid LockToken
		{
			get
			{
				if (received == null || !received.SystemProperties.IsLockTokenSet)
				{
					return Guid.Empty;
				}
				return Guid.Parse(received.SystemProperties.LockToken);
			}
		}

		/// <summary>
		/// A copy to read the body again; it is not settled with the broker.
		/// </summary>
		public BrokeredMessage Clone()
		{
			return new BrokeredMessage(this);
		}

		/// <summary>
		/// The body as a stream of its bytes, or read back as the object of type T that the sender
		/// wrote (a body of another type throws SerializationException).
		/// </summary>
		public T GetBody<T>()
		{
			if (typeof(T) == typeof(Stream))
			{
				return (T)(object)new MemoryStream(body, false);
			}
			using (XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(body, XmlDictionaryReaderQuotas.Max))
			{
				return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
			}
		}

		public void Complete()
		{
			Receiver().CompleteAsync(received.SystemProperties.LockToken).GetAwaiter().GetResult();
		}

		public void Abandon()
		{
			Receiver().AbandonAsync(received.SystemProperties.LockToken).GetAwaiter().GetResult();
		}

		private Microsoft.Azure.ServiceBus.Core.MessageReceiver Receiver()
		{
			if (receivedBy == null || !received.SystemProperties.IsLockTokenSet)
			{
				throw new InvalidOperationException("Only a message received in PeekLock mode can be settled.");
			}
			return receivedBy;
		}

		internal Message ToMessage()
		{
			Message message = new Message(body) { MessageId = MessageId ?? Guid.NewGuid().ToString("N") };
			foreach (KeyValuePair<string, object> property in Properties)
			{
				message.UserProperties[property.Key] = property.Value;
			}
			return message;
		}
	}
}
