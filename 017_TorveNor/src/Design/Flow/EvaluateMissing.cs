namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This enum describes when missing data should be evaluated
    /// </summary>
    public enum EvaluateMissing
    {
        /// <summary>
        /// Evaluate all rules first
        /// </summary>
        Always,

        /// <summary>
        /// Evaluate only when Missing changes
        /// </summary>
        ChangesRuleOutcome,
    }
}
