using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Editor information set to the editor for mappings for a given flow step on the flow
    /// </summary>
    [DataContract]
    public class FlowStepMappingEditorInformation : FlowStepEditorInformation
    {
        /// <summary>
        /// The name of the flow step
        /// </summary>
        [DataMember]
        public string FlowStepName { get; set; }

        /// <summary>
        /// Whether or not the information is for input mappings
        /// </summary>
        [DataMember]
        public bool ForInput { get; set; }
    }
}
