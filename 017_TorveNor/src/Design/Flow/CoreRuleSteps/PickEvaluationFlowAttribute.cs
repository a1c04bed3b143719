/*
 * An editor attribute that lets users pick a Flow or Sync element registration, using
 * EvaluateRuleFlowBehavior and all picker actions; EvaluateRuleStep applies it to FlowId.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public class PickEvaluationFlowAttribute: ElementRegistrationPickerEditor 
    {
        public PickEvaluationFlowAttribute() : base(new ElementType[] { ElementType.Flow, ElementType.Sync }, typeof(EvaluateRuleFlowBehavior), PickerActions.All) 
        {
        }
    }
}
