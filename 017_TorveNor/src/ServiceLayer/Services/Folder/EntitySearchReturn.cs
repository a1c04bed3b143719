using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// One page of a folder's entities: how many match in all, and the identifiers of those
    /// returned.
    /// </summary>
    [DataContract]
    public class EntitySearchReturn
    {
        [DataMember]
        public long TotalCountAvailable { get; set; }
        [DataMember]
        public EntityIdentifier[] EntityIdentifiers { get; set; }
    }
}
