using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.RuleAction;

public interface IContextEditorRuleAction : IEditRuleAction
{
    /// <summary>
    /// Gets the context provider for this action that is used when editing the context.
    /// </summary>
    /// <param name="rule"></param>
    /// <returns></returns>
    IContextProvider GetContextProvider(IRule rule);

    /// <summary>
    /// Optional - Describes the editable context of the action. The data descriptions
    /// here are shown by name in the data.  
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    DataDescription[] GetDataDescriptionsForEditContext(IRule rule, string path);
}
