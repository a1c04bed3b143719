/*
 * Payload for UpdateDiagram, carrying a new name, list flag and type for an existing diagram.
 */
using TorveNor.Design.Flow.Mapping;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit.InputData.DisplayData
{
    [DataContract]
    public class DiagramUpdateData
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsList { get; set; }
        [DataMember]
        public DecisionsType Type { get; set; }
    }
}
