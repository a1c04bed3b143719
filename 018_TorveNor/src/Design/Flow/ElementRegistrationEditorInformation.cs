using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Editor information set to the editor for registration of elements to the flow
    /// </summary>
    [DataContract]
    public sealed class ElementRegistrationEditorInformation : FlowStepEditorInformation
    {
        /// <summary>
        /// Element registration ID
        /// </summary>
        [DataMember]
        public string RegistrationId { get; set; }

        /// <summary>
        /// Element registration type
        /// </summary>
        [DataMember]
        public string RegistrationType { get; set; }
    }
}
