using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.PeerCache;
using DocumentType = TorveNor.ServiceLayer.Services.Document.Document;

namespace TorveNor.ServiceLayer.Services.StyleSheet
{
    /// <summary>
    /// Tells the other servers that a style document changed, so each writes its own copy of the
    /// css (and less) file again from the stored document.
    /// </summary>
    [Writable]
    [DataContract]
    public class SyncCssDocument : NotifyServerEvent
    {
        public SyncCssDocument()
        {
        }

        public SyncCssDocument(string documentId)
        {
            this.DocumentId = documentId;
        }

        [WritableValue]
        [DataMember]
        public string DocumentId { get; set; }

        public override void Apply( string sourceIp )
        {
            DocumentType document = new ORM<DocumentType>().Fetch(this.DocumentId, false, false);
            if (document != null)
            {
                // notifyCluster false: the file is written here only, not announced again.
                CssService.WriteFile(document, false, false);
            }
        }

        public override string ToString()
        {
            return "Sync Css Document - " + this.DocumentId;
        }
    }
}
