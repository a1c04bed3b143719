using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Flow behavior to support modification of Rule Set data
    /// </summary>
    public class FlowSetChangeDataFlowBehavior : FlowSetFlowBehavior
    { }
}
