using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// The short form of an element registration: its id, name, path, service url and types.
    /// </summary>
    [DataContract]
    public class ElementRegistrationInfo
    {
        [DataMember]
        public string ComponentRegistrationId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string FolderId { get; set; }
        [DataMember]
        public string BehaviorType { get; set; }
        [DataMember]
        public string ServiceUrl { get; set; }
        [DataMember]
        public ElementType[] ElementAttribute { get; set; }
    }
}
