using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This will decide if Flow Execution data is stored in FlowStats, which is used for SLA's and stat measurement
    /// of step/flow execution time.
    /// </summary>
    [DataContract]
    public enum StoreFlowStats
    {
        /// <summary>
        /// Sampling stores stats for only some executions.
        /// </summary>
        [EnumMember]
        Sampling,
        [EnumMember]
        Always,
        [EnumMember]
        Never
    }
}
