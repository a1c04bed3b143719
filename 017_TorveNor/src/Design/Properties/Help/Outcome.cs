/*
 * A named exit point and its output definitions, serialized as a data contract.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties.Help
{
    [DataContract]
    public class Outcome
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public PropertyDefinition[] Outputs { get; set; }
    }
}
