using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Flow behavior to support template modification of Rule Set data
    /// </summary>
    public class FlowSetTemplateChangeDataFlowBehavior : FlowSetTemplateFlowBehavior
    { }
}
