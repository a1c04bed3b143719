/*
 * XML-bound expression element with an id, an optional language attribute, an optional typeRef
 * attribute and a text child; ToString gives the text, or an empty string when none was read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace TorveNor.ProjectConversion.DMN
{
    public class Expression : IdedElement
    {
        [XmlAttribute("expressionLanguage")]
        [ExcludeFromCodeCoverage]
        public string? Language { get; set; }

        [XmlElement("text")]
        public string Text { get; set; } = null!;

        [XmlAttribute("typeRef")]
        public string? TypeRef { get; set; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return Text ?? "";
        }
    }
}
