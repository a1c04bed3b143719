using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// Defines how the create element rule step interacts to list rule steps
/// </summary>
public interface IListRuleStep : IRuleStep
{
    /// <summary>
    /// Describes a single element of the list this rule step works on.
    /// </summary>
    DataDescription ElementData { get; }
}
