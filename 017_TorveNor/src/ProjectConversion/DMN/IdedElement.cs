/*
 * Base for XML-mapped elements that carry an id attribute; ToString shows the id, or an empty
 * string when it is unset.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace TorveNor.ProjectConversion.DMN
{
    public abstract class IdedElement
    {
        [XmlAttribute("id")]
        public string Id { get; set; } = null!;

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return Id ?? "";
        }
    }
}
