namespace Decisions.FlowSets
{
    /// <summary>
    /// Rules Sets contain Entries and Rules (callable flows are considered an abstraction).  This enum 
    /// handles that distinction.
    /// </summary>
    public enum RulesSetRuleType
    {
        /// <summary>
        /// TruthTable is 3 here and 6 in SetElementType, so convert between them by name, not by
        /// cast.
        /// </summary>
        EvaluationRule = 0,
        ActionRule = 1,
        InterceptRule = 2,
        TruthTable = 3,
		EvaluationFlow = 4,
		ChangeDataFlow = 5,
		PassThroughFlow = 6,
        MatrixRule = 7
    }
}
