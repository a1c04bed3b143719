using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.RuleAction;

public interface IChangeDataRuleAction : IChangeRuleAction
{
    /// <summary>
    /// Lets the rule step configure the action to have a constant value provided by the user.  This is used for SetValue only
    /// </summary>
    /// <param name="value"></param>
    void SetConstantValue(string value);

    /// <summary>
    /// Gets the data description for the action that can have its value changed.  This is required for SetValue rule steps, optional for GenericFlowInvocation
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    DataDescription[] GetDataDescriptionsToChange(IRule rule, string path);
}
