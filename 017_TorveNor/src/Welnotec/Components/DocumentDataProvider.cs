using System.IO;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;

namespace Welnotec.Components
{
    /// <summary>
    /// A file given as a document, or as the id of one, which is then fetched for the current
    /// user.
    /// </summary>
    public class DocumentDataProvider : IFileDataProvider
    {
        private readonly Document document;

        public DocumentDataProvider(Document document)
        {
            this.document = document;
        }

        public DocumentDataProvider(string documentId)
            : this(DocumentService.Instance.GetByID(UserContextHolder.GetCurrent(), documentId))
        {
        }

        public string Id => document?.DocumentID;

        public string FileName => document?.Data?.GetFileData()?.FileName ?? document?.DocumentName;

        public object Data => document;

        public Stream GetFile()
        {
            FileData data = document?.Data?.GetFileData();
            return data?.Contents == null ? null : new MemoryStream(data.Contents);
        }
    }
}
