/*
 * Immutable record of a stored file's name, size and last write time.
 */
using System;

namespace NorbeTix.UI.LocalServices
{
    public sealed class IsolatedFileInfo
    {
        public string FileName { get; private set; }
        public long FileSize { get; private set; }
        public DateTime LastWrite { get; private set; }
        public IsolatedFileInfo(string fileName, long fileSize, DateTimeOffset lastWrite)
        {
            FileName = fileName;
            FileSize = fileSize;
            // DateTimeOffset.DateTime drops the offset and keeps the clock time as recorded.
            LastWrite = lastWrite.DateTime;
        }
    }
}
