// Stand-in for Apache.NMS.ActiveMQ (not served): one STOMP 1.2 connection over TCP to the broker's STOMP
// connector. A reader thread takes the broker's frames: MESSAGE frames go to the subscription they
// belong to, RECEIPT frames release the sender waiting for them, an ERROR frame fails the connection.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Apache.NMS.ActiveMQ
{
	internal class StompFrame
	{
		internal StompFrame(string command)
		{
			Command = command;
			Headers = new Dictionary<string, string>();
		}

		internal string Command { get; private set; }

		internal Dictionary<string, string> Headers { get; private set; }

		internal byte[] Body { get; set; }

		internal string Header(string name)
		{
			string value;
			return Headers.TryGetValue(name, out value) ? value : null;
		}
	}

	internal class StompTransport : IDisposable
	{
		/// <summary>
		/// How long a frame sent with a receipt waits for the broker's answer.
		/// </summary>
		private static readonly TimeSpan RECEIPT_WAIT = TimeSpan.FromSeconds(30);

		private readonly TcpClient client;
		private readonly Stream stream;
		private readonly object writeLock = new object();
		private readonly ConcurrentDictionary<string, BlockingCollection<StompFrame>> subscriptions = new ConcurrentDictionary<string, BlockingCollection<StompFrame>>();
		private readonly ConcurrentDictionary<string, ManualResetEventSlim> receipts = new ConcurrentDictionary<string, ManualResetEventSlim>();
		private int nextId;
		private volatile string failure;

		internal StompTransport(string host, int port, bool secure, string login, string passcode, string clientId)
		{
			client = new TcpClient();
			client.Connect(host, port);
			stream = client.GetStream();
			if (secure)
			{
				SslStream tls = new SslStream(stream);
				tls.AuthenticateAsClient(host);
				stream = tls;
			}
			StompFrame connect = new StompFrame("CONNECT");
			connect.Headers["accept-version"] = "1.2";
			connect.Headers["host"] = host;
			connect.Headers["heart-beat"] = "0,0";
			if (!string.IsNullOrEmpty(login))
			{
				connect.Headers["login"] = login;
				connect.Headers["passcode"] = passcode ?? string.Empty;
			}
			if (!string.IsNullOrEmpty(clientId))
			{
				connect.Headers["client-id"] = clientId;
			}
			Write(connect);
			StompFrame answer = Read();
			if (answer == null || answer.Command != "CONNECTED")
			{
				string message = answer == null ? "connection closed" : answer.Header("message") ?? Encoding.UTF8.GetString(answer.Body ?? new byte[0]);
				client.Dispose();
				throw new NMSConnectionException("The broker refused the connection: " + message);
			}
			Thread reader = new Thread(ReadLoop) { IsBackground = true, Name = "STOMP reader " + host + ":" + port };
			reader.Start();
		}

		internal bool IsClosed
		{
			get { return failure != null; }
		}

		internal string NextId()
		{
			return Interlocked.Increment(ref nextId).ToString();
		}

		/// <summary>
		/// Sends the frame and waits until the broker has taken it (its RECEIPT).
		/// </summary>
		internal void SendWithReceipt(StompFrame frame)
		{
			string receipt = "r-" + NextId();
			ManualResetEventSlim done = new ManualResetEventSlim(false);
			receipts[receipt] = done;
			frame.Headers["receipt"] = receipt;
			try
			{
				Send(frame);
				if (!done.Wait(RECEIPT_WAIT) || failure != null)
				{
					throw new NMSException("The broker did not confirm the " + frame.Command + ": " + (failure ?? "no receipt"));
				}
			}
			finally
			{
				receipts.TryRemove(receipt, out done);
			}
		}

		internal void Send(StompFrame frame)
		{
			if (failure != null)
			{
				throw new NMSConnectionException("The connection is closed: " + failure);
			}
			try
			{
				Write(frame);
			}
			catch (Exception e)
			{
				Fail(e.Message);
				throw new NMSConnectionException("The connection failed: " + e.Message, e);
			}
		}

		internal BlockingCollection<StompFrame> Subscribe(string subscriptionId)
		{
			return subscriptions.GetOrAdd(subscriptionId, id => new BlockingCollection<StompFrame>());
		}

		internal void Unsubscribed(string subscriptionId)
		{
			BlockingCollection<StompFrame> queue;
			subscriptions.TryRemove(subscriptionId, out queue);
		}

		/// <summary>
		/// Takes the next frame of a subscription, or null when none comes within timeout; a failed
		/// connection throws.
		/// </summary>
		internal StompFrame Take(BlockingCollection<StompFrame> queue, TimeSpan timeout)
		{
			StompFrame frame;
			if (queue.TryTake(out frame, timeout))
			{
				return frame;
			}
			if (failure != null)
			{
				throw new NMSConnectionException("The connection is closed: " + failure);
			}
			return null;
		}

		public void Dispose()
		{
			if (failure == null)
			{
				try
				{
					Write(new StompFrame("DISCONNECT"));
				}
				catch (IOException)
				{
				}
				Fail("closed");
			}
			client.Dispose();
		}

		private void Fail(string reason)
		{
			if (failure == null)
			{
				failure = reason;
			}
			foreach (ManualResetEventSlim waiting in receipts.Values)
			{
				waiting.Set();
			}
		}

		private void ReadLoop()
		{
			try
			{
				StompFrame frame;
				while ((frame = Read()) != null)
				{
					if (frame.Command == "MESSAGE")
					{
						BlockingCollection<StompFrame> queue;
						if (subscriptions.TryGetValue(frame.Header("subscription") ?? string.Empty, out queue))
						{
							queue.Add(frame);
						}
					}
					else if (frame.Command == "RECEIPT")
					{
						ManualResetEventSlim waiting;
						if (receipts.TryGetValue(frame.Header("receipt-id") ?? string.Empty, out waiting))
						{
							waiting.Set();
						}
					}
					else if (frame.Command == "ERROR")
					{
						Fail(frame.Header("message") ?? Encoding.UTF8.GetString(frame.Body ?? new byte[0]));
						return;
					}
				}
				Fail("the broker closed the connection");
			}
			catch (Exception e)
			{
				Fail(e.Message);
			}
		}

		private void Write(StompFrame frame)
		{
			bool escape = frame.Command != "CONNECT";
			StringBuilder head = new StringBuilder(frame.Command).Append('\n');
			foreach (KeyValuePair<string, string> header in frame.Headers)
			{
				head.Append(escape ? Escape(header.Key) : header.Key).Append(':').Append(escape ? Escape(header.Value) : header.Value).Append('\n');
			}
			head.Append('\n');
			byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
			lock (writeLock)
			{
				stream.Write(headBytes, 0, headBytes.Length);
				if (frame.Body != null && frame.Body.Length > 0)
				{
					stream.Write(frame.Body, 0, frame.Body.Length);
				}
				stream.WriteByte(0);
				stream.Flush();
			}
		}

		/// <summary>
		/// The next frame, skipping heart-beat newlines; null at the end of the stream.
		/// </summary>
		private StompFrame Read()
		{
			string command;
			do
			{
				command = ReadLine();
				if (command == null)
				{
					return null;
				}
			}
			while (command.Length == 0);
			StompFrame frame = new StompFrame(command);
			string line;
			while (!string.IsNullOrEmpty(line = ReadLine()))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					string name = Unescape(line.Substring(0, colon));
					if (!frame.Headers.ContainsKey(name))
					{
						frame.Headers[name] = Unescape(line.Substring(colon + 1));
					}
				}
			}
			string length = frame.Header("content-length");
			MemoryStream body = new MemoryStream();
			if (length != null)
			{
				int remaining = int.Parse(length);
				byte[] buffer = new byte[8192];
				while (remaining > 0)
				{
					int read = stream.Read(buffer, 0, Math.Min(buffer.Length, remaining));
					if (read <= 0)
					{
						return null;
					}
					body.Write(buffer, 0, read);
					remaining -= read;
				}
				stream.ReadByte();
			}
			else
			{
				int b;
				while ((b = stream.ReadByte()) > 0)
				{
					body.WriteByte((byte)b);
				}
				if (b < 0)
				{
					return null;
				}
			}
			frame.Body = body.ToArray();
			return frame;
		}

		private string ReadLine()
		{
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n')
			{
				line.WriteByte((byte)b);
			}
			if (b < 0 && line.Length == 0)
			{
				return null;
			}
			return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
		}

		private static string Escape(string value)
		{
			return (value ?? string.Empty).Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace(":", "\\c");
		}

		private static string Unescape(string value)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] == '\\' && i + 1 < value.Length)
				{
					i++;
					result.Append(value[i] == 'n' ? '\n' : value[i] == 'r' ? '\r' : value[i] == 'c' ? ':' : value[i]);
				}
				else
				{
					result.Append(value[i]);
				}
			}
			return result.ToString();
		}
	}
}
