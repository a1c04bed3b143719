namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a step that cannot be exposed as a rule, whatever its outcomes.
    /// </summary>
    public interface INotRuleStep
    {
    }
}
