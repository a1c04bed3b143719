namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// Allows RuleSteps to get a little insight into when they are added to a rule
/// </summary>
public interface IAddedToRule
{
    void AddedToRule();
}
