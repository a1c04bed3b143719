using System.IO;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.FileReference;

namespace Welnotec.Components
{
    /// <summary>
    /// A file given as a file reference; its contents are read through the reference.
    /// </summary>
    public class FileReferenceDataProvider : IFileDataProvider
    {
        private readonly FileReference fileReference;

        public FileReferenceDataProvider(FileReference fileReference)
        {
            this.fileReference = fileReference;
        }

        public string Id => fileReference?.Id;

        public string FileName => fileReference?.FileName;

        public object Data => fileReference;

        public Stream GetFile()
        {
            FileData data = fileReference?.Data;
            return data?.Contents == null ? null : new MemoryStream(data.Contents);
        }
    }
}
