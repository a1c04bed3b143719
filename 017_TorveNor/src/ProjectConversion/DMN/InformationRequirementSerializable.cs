/*
 * XML shape of a requirement with optional requiredDecision and requiredInput children, each left
 * null when its element is absent.
 */
using System.Xml.Serialization;

namespace TorveNor.ProjectConversion.DMN
{
    public class InformationRequirementSerializable
    {
        [XmlElement("requiredDecision")] public InformationRequirement.InformationRequirementItem? RequiredDecision { get; set; }

        [XmlElement("requiredInput")] public InformationRequirement.InformationRequirementItem? RequiredInput { get; set; }
    }
}
