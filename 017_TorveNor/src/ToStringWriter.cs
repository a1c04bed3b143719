/*
 * Log writer that appends entries to a text file and can read the whole file back. All instances
 * share one lock and one entry counter, so numbering continues across writers in the process.
 */
using System;
using System.Text;
using System.IO;

namespace TorveNor
{
    internal sealed class ToStringWriter : ILogWriter
    {
        private static object lockObject = new object();
        private static long currentLogEntryNumber = 0;
        private FileInfo fileInfo = null;
        private StreamWriter streamWriter = null;
        private StreamReader streamReader = null;

        /// <summary>
        /// Written on its own line before each JSON entry when Log.WRITE_LOG_FILE_DELIMITER is set.
        /// </summary>
        public const string LogDelimiter = "--!!-- LOG ENTRY --!!--";

        public ToStringWriter(string fileName)
            : this(new FileInfo(fileName))
        { }

        public ToStringWriter(FileInfo fileInfo)
        {
            this.Open(fileInfo);
        }

        void Open(FileInfo fileInfo)
        {
            if (fileInfo != null)
            {
                this.fileInfo = fileInfo;
                this.streamWriter = fileInfo.AppendText();
                // AutoFlush is off; each write method flushes once its whole entry is written.
                this.streamWriter.AutoFlush = false;
            }
        }

        /// <summary>
        /// Returns the characters written, delimiter included; the counter is post-incremented, so
        /// the first entry is numbered 0.
        /// </summary>
        public int Write(LogData obj)
        {
            lock (lockObject)
            {

                StringBuilder sb = new StringBuilder();

                if (Log.WRITE_LOG_FILE_DELIMITER)
                {
                    sb.AppendLine(LogDelimiter);
                }

                sb.AppendLine(obj.ToJsonString(currentLogEntryNumber++, Log.WRITE_JSON_WITH_INDENTS));

                streamWriter.Write(sb);
                streamWriter.Flush();
                return sb.Length;
            }
        }

        public int Write(String s)
        {
            lock (lockObject)
            {
                streamWriter.WriteLine(s);
                streamWriter.Flush();
                return s.Length;
            }
        }

        /// <summary>
        /// Calls made through ILogWriter land here and write a plain [Log:n] line from the object's
        /// ToString, not the JSON form of the public overload.
        /// </summary>
        void ILogWriter.Write(LogData obj)
        {
            lock (lockObject)
            {
                streamWriter.WriteLine("[Log:{0}] {1}", currentLogEntryNumber++, obj);

                streamWriter.Flush();
            }
        }

        void Close()
        {
            if (streamWriter != null)
            {
                streamWriter.Close();
                streamWriter = null;
                fileInfo = null;
            }
        }

        public String Read()
        {
            lock (lockObject)
            {
                // FileShare.ReadWrite lets the file open while this writer still holds it for
                // appending.
                using (FileStream fs = new FileStream(this.fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    this.streamReader = new StreamReader(fs);
                    return streamReader.ReadToEnd();
                }
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
