/*
 * Turns a rule action, or a rule step, into a serializable record for the designer client. The
 * action constructor tests which interfaces the action implements and fills only the matching
 * parts: a UI handler, client data pairs, validation issues, and edit and change flags. The step
 * constructor fills a smaller set straight from a RuleStep.
 */
using System.Linq;

using DataDescription = TorveNor.Design.Flow.Mapping.DataDescription;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleAction.Actions;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.CoreRuleSteps;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public sealed class RuleActionDisplayData
    {
        public RuleActionDisplayData()
        {
        }

        public RuleActionDisplayData(IRule rule, IRuleAction action)
        {
            this.DisplayName = action.GetName(rule);
            this.RuleActionId = action.Id;
            this.ActionTypeName = action.GetType().FullName;

            // An action that names its own custom UI handler takes precedence over the handler
            // registry lookup.
            if (action is ICustomUIHandlerRuleAction customAction)
            {
                this.HandlerName = customAction.GetCustomUIHandler();
            }
            else
            {
                this.HandlerName = RuleActionHandlerRegistry.GetActionHander(action);
            }

            if (action is IClientDataProviderAction dataAction)
            {
                this.ClientData = dataAction.GetClientData(rule);
            }
            // The entity picker pair is appended to any client data already set by
            // IClientDataProviderAction. When there was none, it starts from an empty array, so
            // ClientData then holds just this one pair.
            if (action is IChangeEntityRuleAction entityAction && entityAction.GetEntityPickerSettings(rule.Id) != null)
            {
                this.ClientData = this.ClientData ?? new DataPair[0];
                this.ClientData = this.ClientData.Concat(new DataPair[] { new DataPair("EntityPickerSettings", entityAction.GetEntityPickerSettings(rule.Id)) }).ToArray();
            }
            // Runs after ClientData is built. This order does not affect the result, because
            // validation writes only ValidationIssues.
            this.InitValidationIssues(rule, action);
            if (action is IEditRuleAction editAction)
            {
                this.CanEdit = editAction.CanEdit();
            }
            // CanChange is true only for IChangeRuleAction. CanEdit stays false unless the action
            // implements IEditRuleAction.
            this.CanChange = (action is IChangeRuleAction);
        }

        /// <summary>
        /// Mapping actions report their own issues and are given the rule. Every other action goes
        /// through the generic ValidationEngine, which sees the action object alone.
        /// </summary>
        private void InitValidationIssues(IRule rule, IRuleAction action)
        {
            if (action is BaseChangeMappingRuleAction mappingAction)
            {
                this.ValidationIssues = mappingAction.GetValidationIssues(rule);
            }
            else
            {
                this.ValidationIssues = ValidationEngine.RunRulesOnObject(action);
            }
        }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string RuleActionId { get; set; }

        [DataMember]
        public string RuleStepId { get; private set; }

        [DataMember]
        public string HandlerName { get; set; }

        [DataMember]
        public string ActionTypeName { get; set; }
        
        [DataMember]
        public ValidationIssue[] ValidationIssues { get; set; }

        [DataMember]
        public bool CanChange { get; set; }
        
        [DataMember]
        public bool CanEdit { get; set; }

        [DataMember]
        public DataPair[] ClientData { get; set; }

        /// <summary>
        /// The step constructor leaves HandlerName, ActionTypeName and ClientData null and both
        /// flags false. HasFlow is true only when the wrapped step is a RuleActionStep.
        /// </summary>
        public RuleActionDisplayData(RuleStep step)
        {
          this.DisplayName = step.Name;
          this.RuleActionId = step.Id;
          this.HasFlow = step.WrappedStep is RuleActionStep;
          this.ValidationIssues = step.ValidationIssues;
        }

        [DataMember]
        public bool HasFlow { get; set; }
    }
}
