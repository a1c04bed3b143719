/*
 * Extends the step editor information with the step's name and a ForInput flag.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class FlowStepMappingEditorInformation : FlowStepEditorInformation
    {
        [DataMember]
        public string FlowStepName { get; set; }

        [DataMember]
        public bool ForInput { get; set; }
    }
}
