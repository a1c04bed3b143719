/*
 * Appends log text to one file through a StreamWriter that is flushed after every write, and reads
 * the file back through a separate stream opened for shared access. Each numbered write returns
 * its character count, which the rolling writer adds to its size total.
 */
using System;
using System.IO;
using System.Text;

namespace TorveNor
{
	/// <summary>
	/// Writes log entries as text to a file.
	/// </summary>
	internal sealed class ToStringWriter : ILogWriter
	{
		/// <summary>
		/// Both fields are static, so all instances share one lock and one entry counter, and entry
		/// numbers continue across files and rollovers.
		/// </summary>
		private static object lockObject = new object();
		private static long currentLogEntryNumber = 0;
		private FileInfo fileInfo;

		public ToStringWriter(string fileName) : this(new FileInfo(fileName))
		{
		}

		private StreamWriter streamWriter = null;

		private StreamReader streamReader = null;

		public ToStringWriter(FileInfo fileInfo)
		{
			Open(fileInfo);
		}

		private void Open(FileInfo fileInfo)
		{
			if (fileInfo != null)
			{
				this.fileInfo = fileInfo;
				streamWriter = fileInfo.AppendText();
				streamWriter.AutoFlush = false;
			}
		}

		public int Write(LogData obj)
		{
			lock (lockObject)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("[Log:{0}] {1}", currentLogEntryNumber++, obj.ToString()).Append(Environment.NewLine);
				streamWriter.Write(sb);
				this.streamWriter.Flush();
                // The returned length includes the trailing newline, whereas Write(string) returns
                // only s.Length.
                return sb.Length;
			}
		}

		public int Write(string s)
		{
			lock (lockObject)
			{
				streamWriter.WriteLine(s);
				this.streamWriter.Flush();
                return s.Length;
			}
		}
		
		void ILogWriter.Write(LogData obj)
		{
			lock (lockObject)
			{
				streamWriter.WriteLine("[Log:{0}] {1}", currentLogEntryNumber++, obj);
				this.streamWriter.Flush();
			}
		}

		private void Close()
		{
			if (this.streamWriter != null)
			{
				this.streamWriter.Close();
				this.streamWriter = null;
				this.fileInfo = null;
			}
		}

		public string Read()
		{
			lock (lockObject)
			{
				// FileShare.ReadWrite lets this open the file while the append writer still holds
				// it open.
				using (var fs = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					streamReader = new StreamReader(fs);
					return streamReader.ReadToEnd();
				}
			}
		}

		public void Dispose()
		{
			this.Close();
		}
	}
}
