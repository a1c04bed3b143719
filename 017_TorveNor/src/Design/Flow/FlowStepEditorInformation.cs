/*
 * Carries the identifiers an editor needs to locate a flow, a session and a step. The KnownType
 * attributes let the data contract serializer read the listed subclasses wherever this type is
 * declared.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service.Edit;

namespace TorveNor.Design.Flow
{
    [DataContract]
    [KnownType(typeof(ElementRegistrationEditorInformation))]
    [KnownType(typeof(OpenUrlEditorInformation))]
    [KnownType(typeof(FlowStepMappingEditorInformation))]
    public class FlowStepEditorInformation : EditorInformation
    {
        [DataMember]
        public string FlowSessionId { get; set; }
        
        [DataMember]
        public string FlowId { get; set; }

        [DataMember]
        public string FlowStepId { get; set; }
        
        [DataMember]
        public bool IsFlow { get; set; }

        /// <summary>
        /// IsFlow defaults to true for objects built in code. The data contract serializer does not
        /// run constructors, so deserialised objects take IsFlow from the data.
        /// </summary>
        public FlowStepEditorInformation() : base()
        {
            this.IsFlow = true;
        }
    }
}
