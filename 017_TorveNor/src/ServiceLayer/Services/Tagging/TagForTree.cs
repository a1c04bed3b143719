using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// A node of the tags tree: either a category, holding its tags as children, or a tag
    /// </summary>
    [DataContract]
    public class TagForTree
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// False for a category node
        /// </summary>
        [DataMember]
        public bool IsTag { get; set; }

        [DataMember]
        public TagForTree[] Children { get; set; }
    }
}
