using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// A name (tag or type name) with the number of tagged objects counted for it
    /// </summary>
    [DataContract]
    public class TagSummary
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Number { get; set; }
    }
}
