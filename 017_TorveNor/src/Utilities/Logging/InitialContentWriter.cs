/*
 * Serilog file hook that writes a fixed text, encoded with the file's encoding, at the start of a
 * log file only when the opened stream is empty, so a file that is appended to does not get it
 * again.
 */
using System.IO;
using System.Text;

namespace TorveNor.Utilities.Logging
{
    public class InitialContentWriter : Serilog.Sinks.File.FileLifecycleHooks
    {
        private string initialContent;

        public InitialContentWriter(string content)
        {
            this.initialContent = content;
        }

        public override Stream OnFileOpened(Stream underlyingStream, Encoding encoding)
        {
            if (underlyingStream != null && underlyingStream.Length == 0 && !string.IsNullOrEmpty(this.initialContent))
            {
                var bytes = encoding.GetBytes(this.initialContent);

                underlyingStream.Write(bytes, 0, bytes.Length);
            }

            return base.OnFileOpened(underlyingStream, encoding);
        }
    }
}
