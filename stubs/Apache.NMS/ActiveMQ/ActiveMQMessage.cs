// Stand-in for Apache.NMS.ActiveMQ (not served): messages and their properties, carried as ActiveMQ maps
// JMS to STOMP: a bytes message has a content-length header, a text message none; NMSType is the
// "type" header, properties are the other headers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Apache.NMS.ActiveMQ
{
	public class ActiveMQMessage : IMessage
	{
		/// <summary>
		/// Headers of the protocol itself; every other header of a received frame is a property.
		/// </summary>
		private static readonly HashSet<string> FRAME_HEADERS = new HashSet<string>
		{
			"destination", "message-id", "subscription", "ack", "content-length", "content-type", "type",
			"persistent", "priority", "expires", "timestamp", "redelivered", "correlation-id", "reply-to",
			"receipt", "transformation", "browser"
		};

		private readonly PrimitiveMap properties = new PrimitiveMap();
		private string ackId;
		private StompTransport ackTransport;

		public string NMSMessageId { get; set; }

		public string NMSType { get; set; }

		public IPrimitiveMap Properties
		{
			get { return properties; }
		}

		/// <summary>
		/// Settles a message received in a client-acknowledge session with the broker, which removes
		/// it from the queue; otherwise nothing is left to settle.
		/// </summary>
		public void Acknowledge()
		{
			if (ackId != null && ackTransport != null)
			{
				StompFrame ack = new StompFrame("ACK");
				ack.Headers["id"] = ackId;
				ackTransport.Send(ack);
				ackId = null;
			}
		}

		protected virtual byte[] BodyBytes
		{
			get { return null; }
		}

		protected virtual bool IsBytes
		{
			get { return false; }
		}

		internal StompFrame ToFrame(string destination, bool persistent)
		{
			StompFrame frame = new StompFrame("SEND");
			frame.Headers["destination"] = destination;
			frame.Headers["persistent"] = persistent ? "true" : "false";
			if (!string.IsNullOrEmpty(NMSType))
			{
				frame.Headers["type"] = NMSType;
			}
			foreach (string key in properties.Keys)
			{
				object value = properties[key];
				if (value != null)
				{
					frame.Headers[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			frame.Body = BodyBytes ?? new byte[0];
			if (IsBytes)
			{
				frame.Headers["content-length"] = frame.Body.Length.ToString();
			}
			return frame;
		}

		internal static ActiveMQMessage FromFrame(StompFrame frame, StompTransport acknowledgeOn)
		{
			ActiveMQMessage result;
			if (frame.Header("content-length") != null)
			{
				result = new BytesMessage { Content = frame.Body };
			}
			else
			{
				result = new TextMessage { Text = Encoding.UTF8.GetString(frame.Body ?? new byte[0]) };
			}
			result.NMSMessageId = frame.Header("message-id");
			result.NMSType = frame.Header("type");
			foreach (KeyValuePair<string, string> header in frame.Headers)
			{
				if (!FRAME_HEADERS.Contains(header.Key))
				{
					result.properties[header.Key] = header.Value;
				}
			}
			if (acknowledgeOn != null)
			{
				result.ackId = frame.Header("ack") ?? frame.Header("message-id");
				result.ackTransport = acknowledgeOn;
			}
			return result;
		}
	}

	public class BytesMessage : ActiveMQMessage, IBytesMessage
	{
		public byte[] Content { get; set; }

		protected override byte[] BodyBytes
		{
			get { return Content; }
		}

		protected override bool IsBytes
		{
			get { return true; }
		}
	}

	public class TextMessage : ActiveMQMessage, ITextMessage
	{
		public string Text { get; set; }

		protected override byte[] BodyBytes
		{
			get { return Text == null ? null : Encoding.UTF8.GetBytes(Text); }
		}
	}

	/// <summary>
	/// Message properties; they travel as text, so a received value is a string.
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
			set { values[key] = value; }
		}

		public ICollection Keys
		{
			get { return new List<string>(values.Keys); }
		}

		public int Count
		{
			get { return values.Count; }
		}
	}
}
