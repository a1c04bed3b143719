/*
 * Data-contract row for one user-defined color, shown as Name then Color under "User Defined
 * Color"; UserDefinedColorsEditorAttribute.Convert maps each DataPair to one of these.
 */
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties.Attributes
{
    [DataContractAttribute]
    public class UserDefinedColorsEditorFacade
    {
        [DataMember]
        [PropertyClassification(1, "Name", new string[] { "User Defined Color" })]
        public string Name { get; set; }

        [DataMember]
        [PropertyClassification(2, "Color", new string[] { "User Defined Color" })]
        public DesignerColor Color { get; set; }
    }
}
