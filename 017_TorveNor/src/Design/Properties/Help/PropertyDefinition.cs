/*
 * One input or output as sent to clients: type name, property name, and whether it is an array or
 * list.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties.Help
{
    [DataContract]
    public class PropertyDefinition
    {
        [DataMember] public string PropertyType { get; set; }
        [DataMember] public string PropertyName { get; set; }
        [DataMember] public bool IsArray { get; set; }
    }
}
