using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Data container class for recording outcomes from running a Rule Set with a series of inputs/samples
    /// </summary>
    [DataContract]
    public class RuleSetRunSampleHistory
    {
        /// <summary>
        /// Name of the sample used to run the Rule Set
        /// </summary>
        [DataMember]
        public string SampleName { get; set; }
        /// <summary>
        /// Id of the sample used to run the Rule Set
        /// </summary>
        [DataMember]
        public string SampleId { get; set; }
        /// <summary>
        /// Time measure of how long it took the Rule Data Element to execute the sample input  
        /// </summary>
        [DataMember]
        public TimeSpan Duration { get; set; }
    }

    /// <summary>
    /// Data container class for aggregating the results from running the individual rules of a Rule Set with a series of inputs/samples
    /// </summary>
    public class RuleSetRunSampleResultsAggregation
    {
        /// <summary>
        /// Time measure of how long it took a Rule Data Element to execute a sample input
        /// </summary>
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// The result value returned from a rule set individual rule element from executing a sample input
        /// </summary>
        public List<string> Values { get; set; }
    }
    
    /// <summary>
    /// Data container to Aggregate results from executing sample inputs
    /// </summary>
    [DataContract]
    public class RuleSetSampleResult
    {
        /// <summary>
        /// Rule Set Id
        /// </summary>
        [DataMember]
        public string EntityId { get; set; }
        /// <summary>
        /// Name of the Rule Set
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Type of Rule Set
        /// </summary>
        [DataMember]
        public RulesSetRuleType RuleType { get; set; }
        /// <summary>
        /// Total count of sample inputs used when executing the rule set
        /// </summary>
        [DataMember]
        public int ExecutionCount 
        {
            // Derived from Result on each read: two outcome keys holding 3 and 2 histories give 5.
            // Result must be non-null.
            get {
                int returnCount = 0;
                foreach (KeyValuePair<string, List<RuleSetRunSampleHistory>> pair  in this.Result)
                {
                    returnCount += pair.Value.Count;
                }

                return returnCount;
            }
            // The setter is empty so the data contract can carry the value while deserializing,
            // yet it never overrides the computed count.
            set { }
        }
        /// <summary>
        /// Keyed collection of outcomes/results from running the rule set per each sample input
        /// </summary>
        [DataMember]
        public Dictionary<string, List<RuleSetRunSampleHistory>> Result { get; set; }
    }
}
