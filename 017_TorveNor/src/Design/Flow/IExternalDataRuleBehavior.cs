namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a rule behavior whose rows are read from an external data source (the rule's
    /// ExternalDataSourceId) instead of being stored in the rule.
    /// </summary>
    public interface IExternalDataRuleBehavior : IRuleBehavior
    {
    }
}
