/*
 * Editor information for a flow step that also carries a registration id and type, both serialized
 * as data contract members.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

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
