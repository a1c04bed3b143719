using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// The file a finished print export job produced: where it was written, its name and size,
    /// and its contents when it is fetched for download.
    /// </summary>
    [DataContract]
    public sealed class PrintExportJobResult
    {
        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public FileData FileData { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FileExtension { get; set; }

        [DataMember]
        public long FileSize { get; set; }
    }
}
