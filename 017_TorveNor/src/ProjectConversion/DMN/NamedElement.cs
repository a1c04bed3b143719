/*
 * Adds an optional name attribute to the id; ToString renders "name (id)", with the name part
 * blank when it is null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace TorveNor.ProjectConversion.DMN
{
    public abstract class NamedElement : IdedElement
    {
        [XmlAttribute("name")]
        public string? Name { get; set; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return Name + " (" + Id + ")";
        }
    }
}
