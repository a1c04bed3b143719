/*
 * Wraps one FileData so callers can read its id, name and bytes through IFileDataProvider. A null
 * FileData gives null for all of them.
 */
using System.IO;
using TorveNor.Data.DataTypes;

namespace Welnotec.Components
{
    /// <summary>
    /// A file given as file data.
    /// </summary>
    public class FileDataDataProvider : IFileDataProvider
    {
        private readonly FileData fileData;

        public FileDataDataProvider(FileData fileData)
        {
            this.fileData = fileData;
        }

        public string Id => fileData?.Id;

        public string FileName => fileData?.FileName;

        public object Data => fileData;

        public Stream GetFile()
        {
            // Returns a new stream on each call. Null contents give null rather than an empty
            // stream.
            return fileData?.Contents == null ? null : new MemoryStream(fileData.Contents);
        }
    }
}
