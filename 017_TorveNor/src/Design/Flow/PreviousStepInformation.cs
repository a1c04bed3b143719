/*
 * Serializable record of a prior step: its id, name and outbound path, and whether it has outcome
 * data.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class PreviousStepInformation
    {
        [DataMember]
        public string StepId { get; set; }

        [DataMember]
        public string StepName { get; set; }

        [DataMember]
        public string OutboundPath { get; set; }

        [DataMember]
        public bool HasOutcomeData { get; set; }
    }
}
