// Stand-in for Apache.NMS.ActiveMQ (not served): messages and their properties, mapped to AMQP 1.0 as
// the broker maps JMS: NMSMessageId to message-id, NMSType to subject, properties to application
// properties, a bytes body to a data section and a text body to an AMQP string value.
using System;
using System.Collections;
using System.Collections.Generic;
using Amqp;
using Amqp.Framing;

namespace Apache.NMS.ActiveMQ
{
	public class ActiveMQMessage : IMessage
	{
		private readonly PrimitiveMap properties = new PrimitiveMap();
		private Message received;
		private ReceiverLink receivedOn;

		public string NMSMessageId { get; set; }

		public string NMSType { get; set; }

		public IPrimitiveMap Properties
		{
			get { return properties; }
		}

		/// <summary>
		/// Settles a received message with the broker, which removes it from the queue. A message that
		/// was created here, or is already settled, is left as it is.
		/// </summary>
		public void Acknowledge()
		{
			if (received != null && receivedOn != null)
			{
				receivedOn.Accept(received);
				received = null;
			}
		}

		protected virtual object Body
		{
			get { return null; }
		}

		internal Message ToAmqp(bool durable)
		{
			Message message;
			object body = Body;
			if (body is byte[])
			{
				message = new Message { BodySection = new Data { Binary = (byte[])body } };
			}
			else
			{
				message = new Message(body);
			}
			message.Header = new Header { Durable = durable };
			message.Properties = new Amqp.Framing.Properties { MessageId = NMSMessageId ?? Guid.NewGuid().ToString(), Subject = NMSType };
			if (properties.Count > 0)
			{
				message.ApplicationProperties = new ApplicationProperties();
				foreach (string key in properties.Keys)
				{
					message.ApplicationProperties[key] = properties[key];
				}
			}
			return message;
		}

		internal static ActiveMQMessage FromAmqp(Message message, ReceiverLink link)
		{
			ActiveMQMessage result;
			object body = message.Body;
			if (body is byte[])
			{
				result = new BytesMessage { Content = (byte[])body };
			}
			else if (body is string)
			{
				result = new TextMessage { Text = (string)body };
			}
			else
			{
				result = new ActiveMQMessage();
			}
			if (message.Properties != null)
			{
				object id = message.Properties.GetMessageId();
				result.NMSMessageId = id == null ? null : id.ToString();
				result.NMSType = message.Properties.Subject;
			}
			if (message.ApplicationProperties != null)
			{
				foreach (KeyValuePair<object, object> entry in message.ApplicationProperties.Map)
				{
					result.properties.SetValue(entry.Key.ToString(), entry.Value);
				}
			}
			result.received = message;
			result.receivedOn = link;
			return result;
		}
	}

	public class BytesMessage : ActiveMQMessage, IBytesMessage
	{
		public byte[] Content { get; set; }

		protected override object Body
		{
			get { return Content; }
		}
	}

	public class TextMessage : ActiveMQMessage, ITextMessage
	{
		public string Text { get; set; }

		protected override object Body
		{
			get { return Text; }
		}
	}

	/// <summary>
	/// Message properties; values that AMQP cannot carry (anything but text, numbers, booleans, dates,
	/// GUIDs and byte arrays) are kept as their text.
	/// </summary>
	public class PrimitiveMap : IPrimitiveMap
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public object this[string key]
		{
			get
			{
				object value;
				return values.TryGetValue(key, out value) ? value : null;
			}
			set { SetValue(key, value); }
		}

		public ICollection Keys
		{
			get { return new List<string>(values.Keys); }
		}

		public int Count
		{
			get { return values.Count; }
		}

		internal void SetValue(string key, object value)
		{
			if (value != null && !(value is string || value is byte[] || value is bool || value is char || value is DateTime || value is Guid || value.GetType().IsPrimitive || value is decimal))
			{
				value = value.ToString();
			}
			values[key] = value;
		}
	}
}
