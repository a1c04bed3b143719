using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// What the designer shows about an element besides its design: what can be edited in the
    /// session (name, description, owner), and its tags, properties, and the comments and
    /// documents of its history folder.
    /// </summary>
    [DataContract]
    public class DesignerInfo : SessionDesignerInfo
    {
        [DataMember]
        public string EntityDescription { get; set; }

        [DataMember]
        public string[] Tags { get; set; }

        [DataMember]
        public DataPair[] EntityProperties { get; set; }

        [DataMember]
        public Comment[] Comments { get; set; }

        [DataMember]
        public Document[] Documents { get; set; }

        [DataMember]
        public string HistoryFolderId { get; set; }
    }
}
