using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TorveNor.ProjectConversion.DMN
{
    /// <summary>
    /// A decision's requirement of another decision or of an input, read from its
    /// requiredDecision or requiredInput element; Item holds the href of the required element.
    /// </summary>
    public class InformationRequirement : IXmlSerializable
    {
        public InformationRequirementType Type { get; set; }

        public InformationRequirementItem Item { get; set; }

        /// <summary>
        /// The required element, referenced by href ("#id").
        /// </summary>
        public class InformationRequirementItem
        {
            [XmlAttribute("href")]
            public string? Href { get; set; }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            var serializer = new XmlSerializer(typeof(InformationRequirementSerializable), new XmlRootAttribute(reader.LocalName) { Namespace = reader.NamespaceURI });
            var read = (InformationRequirementSerializable)serializer.Deserialize(reader);
            Type = read.RequiredDecision != null ? InformationRequirementType.Decision : InformationRequirementType.Input;
            Item = read.RequiredDecision ?? read.RequiredInput;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(Type == InformationRequirementType.Decision ? "requiredDecision" : "requiredInput");
            writer.WriteAttributeString("href", Item?.Href);
            writer.WriteEndElement();
        }
    }
}
