/*
 * Named element with an optional typeRef attribute; ToString renders "name:type (id)" and omits
 * ":type" when the type is blank.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace TorveNor.ProjectConversion.DMN
{
    public class Variable : NamedElement
    {
        [XmlAttribute("typeRef")]
        public string? TypeRef { get; set; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return Name + (string.IsNullOrWhiteSpace(TypeRef) ? "" : ":" + TypeRef) + " (" + Id + ")";
        }
    }
}
