using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// When editing tags of an object, encapsulates the Tags with the entity we have requested to edit
    /// </summary>
    [DataContract]
    public class TagDataWrapper
    {
        /// <summary>
        /// ID of the object we're tagging
        /// </summary>
        [DataMember]
        public string EntityId { get; set; }

        /// <summary>
        /// Array representing all the tags of the entity
        /// </summary>
        [DataMember]
        public TagData[] TagDatas { get; set; }
    }
}
