/*
 * Data-contract class with five serializable members that can be set freely. Nothing here
 * validates them or ties MappingType to the MappingTypes list.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class InlineMapping
    {
        /// <summary>
        /// Does nothing, so every member starts as null.
        /// </summary>
        public InlineMapping()
        {

        }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string EditorType { get; set; }

        [DataMember]
        public string MappingText { get; set; }

        [DataMember]
        public string MappingType { get; set; }

        [DataMember]
        public string[] MappingTypes { get; set; }
    }
}
