/*
 * Extends FlowStepEditorInformation with a registration id and a registration type, both strings
 * serialized as data-contract members.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;


namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class ElementRegistrationEditorInformation : FlowStepEditorInformation
    {
        [DataMember]
        public string RegistrationId { get; set; }
        [DataMember]
        public string RegistrationType { get; set; }
    }
}
