// Stand-in for IBM.WMQ (not served): a message, its 24-byte message id and its body, written and read
// as bytes.
using System;
using System.IO;

namespace IBM.WMQ
{
	public class MQMessage
	{
		private MemoryStream body = new MemoryStream();

		public MQMessage()
		{
			MessageId = new byte[24];
		}

		public byte[] MessageId { get; set; }

		public int MessageLength
		{
			get { return (int)body.Length; }
		}

		public int DataLength
		{
			get { return (int)(body.Length - body.Position); }
		}

		public void Write(byte[] data)
		{
			body.Seek(0, SeekOrigin.End);
			body.Write(data, 0, data.Length);
		}

		public byte[] ReadBytes(int count)
		{
			byte[] data = new byte[Math.Min(count, DataLength)];
			int read = body.Read(data, 0, data.Length);
			if (read < count)
			{
				throw new EndOfStreamException();
			}
			return data;
		}

		public void ClearMessage()
		{
			body = new MemoryStream();
		}

		internal byte[] GetBody()
		{
			return body.ToArray();
		}

		internal void SetBody(byte[] data)
		{
			body = new MemoryStream();
			body.Write(data, 0, data.Length);
			body.Position = 0;
		}
	}

	public class MQGetMessageOptions
	{
		public int Options { get; set; }

		/// <summary>
		/// Milliseconds to wait for a message when Options holds MQGMO_WAIT; MQWI_UNLIMITED waits
		/// without end.
		/// </summary>
		public int WaitInterval { get; set; }
	}

	public class MQPutMessageOptions
	{
		public int Options { get; set; }
	}
}
