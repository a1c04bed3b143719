namespace TorveNor.Design.Flow
{
    /// <summary>
    /// How a rule or rule step came out when it was evaluated, as reported to the debugger and
    /// to rule audits.
    /// </summary>
    public enum RuleExecutionResult
    {
        True,
        False,
        MissingData,
    }
}
