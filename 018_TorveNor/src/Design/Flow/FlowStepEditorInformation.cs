using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service.Edit;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Editor information set to the editor for a given flow step on the flow
    /// </summary>
    [DataContract]
    [KnownType(typeof(ElementRegistrationEditorInformation))]
    [KnownType(typeof(OpenUrlEditorInformation))]
    [KnownType(typeof(FlowStepMappingEditorInformation))]
    public class FlowStepEditorInformation : TorveNor.Design.Properties.EditorInformation
    {
        /// <summary>
        /// The Flow Session ID
        /// </summary>
        [DataMember]
        public string FlowSessionId { get; set; }

        /// <summary>
        /// The Flow ID
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }

        /// <summary>
        /// The Flow Step ID
        /// </summary>
        [DataMember]
        public string FlowStepId { get; set; }

        /// <summary>
        /// Whether this is a flow
        /// </summary>
        [DataMember]
        public bool IsFlow { get; set; }

        /// <summary>
        /// Initializes a new instance of the FlowStepEditorInformation class.
        /// </summary>
        public FlowStepEditorInformation()
        {
            // A new instance describes a flow by default. Callers must set false on purpose.
            this.IsFlow = true;
        }
    }
}
