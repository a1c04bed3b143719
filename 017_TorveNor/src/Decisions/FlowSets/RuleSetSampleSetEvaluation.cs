using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service.Debugging.Samples;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Data container class for aggregated rule set execution evaluations using sample data
    /// </summary>
    [DataContract]
    public class RuleSetSampleSetEvaluation : SampleSetStatistics
    {
        /// <summary>
        /// Id of the Rule Set used in run samples evaluation
        /// </summary>
        [DataMember]
        public string RuleSetId { get; set; }
        /// <summary>
        /// Id of the Run Flow for the Rule Set used in run samples evaluation
        /// </summary>
        [DataMember]
        public string RuleFlowSetId { get; set; }
        /// <summary>
        /// Colleciton of results keyed by rule entity Ids 
        /// </summary>
        [DataMember]
        public Dictionary<string,RuleSetSampleResult> Result { get; set; }
    }
}
