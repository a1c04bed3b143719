using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// A node of the element tree: a folder (with its subfolders and elements as Children) or an
    /// element registration (IsElement).
    /// </summary>
    [DataContract]
    public class ElementForTree
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsElement { get; set; }

        [DataMember]
        public ElementForTree[] Children { get; set; } = new ElementForTree[0];
    }
}
