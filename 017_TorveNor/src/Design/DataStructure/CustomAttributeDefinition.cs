using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// An attribute put on a generated member: the attribute's type name and its constructor
    /// arguments as C# source text.
    /// </summary>
    [DataContract]
    [Writable]
    public class CustomAttributeDefinition
    {
        public CustomAttributeDefinition()
        {
        }

        public CustomAttributeDefinition(string attributeTypeName, string[] arguments)
        {
            AttributeTypeName = attributeTypeName;
            Arguments = arguments;
        }

        [DataMember]
        [WritableValue]
        public string AttributeTypeName { get; set; }

        [DataMember]
        [WritableValue]
        public string[] Arguments { get; set; }
    }
}
