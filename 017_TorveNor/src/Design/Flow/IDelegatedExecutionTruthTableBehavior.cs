using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface marks the contract of a truth table rules behaviors that allows a rule to delegate out its functionality for the purposes of additional caching and other behaviors.
    /// </summary>
    public interface IDelegatedExecutionTruthTableBehavior
    {
        /// <summary>
        /// This method is called when a rule gets executed. 
        /// Note that the rule and all its metadata might be loaded into memory through other means and as such it is the responsibility of the implementor to check for rule changes / cache invalidation.
        /// </summary>
        /// <param name="rule">the definition of the rule containing the metadata of the rule to be worked on</param>
        /// <param name="data">the mapped data inputs into the rule</param>
        /// <param name="ruleTrackingId">a unique identifier to use in logging so that events are tracked together</param>
        /// <returns>a RuleEngine enginge that describes all of the outputs of the rule execution - including all of the actions that need to be performed</returns>
        TruthTableResult[] Execute(Rule rule, FlowStateData data, string ruleTrackingId);
    }
}
