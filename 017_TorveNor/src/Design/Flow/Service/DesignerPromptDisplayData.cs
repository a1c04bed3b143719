/*
 * Builds the serializable prompt state the designer shows for a rule, flow, matrix rule or form
 * surface. Each constructor copies input-data flags, the prompt text and the integration type from
 * its source, then calls SetDesignPatternInfo to fill the design-pattern fields. ShowPrompt and
 * ShowInputData are never stored; they are computed from the other flags, so they stay consistent
 * with them.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ComponentData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class DesignerPromptDisplayData
    {
        public DesignerPromptDisplayData()
        {
        }

        /// <summary>
        /// For a rule, integration is shown only when its behavior exists and lists the Integration
        /// feature. The view button without configuring integration is always off.
        /// </summary>
        public DesignerPromptDisplayData(Rule rule)
        {
            CanEditInputData = rule.CanEditInputData;
            HasInputData = rule.HasInputData();
            PromptMessage = rule.GetInputsForPrompt();
            EditInputsType = rule.GetEditInputsType();
            this.SetDesignPatternInfo(rule);
            IntegrationType = rule.IntegrationType;

            var behavior = rule.GetRuleBehavior();
            ShowIntegration = behavior != null && behavior.VisibleDesignerFeatures.Contains(RuleDesignerFeature.Integration);
            ShowViewButtonWithoutConfigureIntegration = false;
        }

        /// <summary>
        /// A flow counts as having input data when InputData is not empty. It can edit inputs when
        /// ShowFlowInputs is set.
        /// </summary>
        public DesignerPromptDisplayData(Flow flow)
        {
            CanEditInputData = flow.ShowFlowInputs;
            HasInputData = !flow.InputData.IsEmpty();
            PromptMessage = flow.GetInputsForPrompt();
            EditInputsType = Properties.EditInputsType.None;
            this.SetDesignPatternInfo(flow);
            IntegrationType = flow.IntegrationType;

            var behavior = flow.GetFlowBehavior();
            ShowIntegration = behavior != null && behavior.VisibleDesignerFeatures.Contains(FlowDesignerFeature.Integration);
            // Only a PostToFlowBehavior turns this on; a null behavior or any other behavior type
            // leaves it false.
            ShowViewButtonWithoutConfigureIntegration = behavior is PostToFlowBehavior;
        }

        /// <summary>
        /// EditInputsType is not assigned here, so it keeps the enum's default value.
        /// </summary>
        public DesignerPromptDisplayData(MatrixRule matrixRule)
        {
            CanEditInputData = matrixRule.CanEditInputData;
            HasInputData = matrixRule.HasInputData();
            PromptMessage = matrixRule.GetInputsForPrompt();
            this.SetDesignPatternInfo(matrixRule);
            IntegrationType = matrixRule.IntegrationType;

            var matrixBehavior = matrixRule.GetBehavior();
            ShowIntegration = matrixBehavior != null && matrixBehavior.VisibleDesignerFeatures.Contains(MatrixRuleDesignerFeature.Integration);
            ShowViewButtonWithoutConfigureIntegration = false;
        }

        /// <summary>
        /// Both the prompt text and HasInputData come from GetDeclaredInputData, which is called
        /// twice. Integration is never shown, and IntegrationType keeps its default.
        /// </summary>
        public DesignerPromptDisplayData(FormSurface formSurface)
        {
            CanEditInputData = formSurface.ShowMultipleInputData;
            HasInputData = !formSurface.GetDeclaredInputData().IsEmpty();
            PromptMessage = formSurface.GetDeclaredInputData().ToDisplayText();
            EditInputsType = Properties.EditInputsType.None;
            this.SetDesignPatternInfo(formSurface);
            ShowIntegration = false;
            ShowViewButtonWithoutConfigureIntegration = false;
        }

        /// <summary>
        /// HasDesignPattern becomes true whenever the entity reports a non-empty pattern id, even
        /// if the id does not resolve to a DeclaredInterface. Example: id "abc" with no matching
        /// DeclaredInterface gives HasDesignPattern true with DesignPatternName and DesignPatternId
        /// both null.
        /// </summary>
        private void SetDesignPatternInfo(Design.DesignPattern.IDesignPatternEntity designPatternEntity)
        {
            this.CanApplyDesignPattern = designPatternEntity.CanApplyDesignPattern();

            var designPatternId = designPatternEntity.GetDesignPatternId();
            if (!string.IsNullOrEmpty(designPatternId))
            {
                this.HasDesignPattern = true;
                // The cast with as yields null for a missing entity or one of another type, and
                // the ?. accesses below then give null instead of throwing.
                var declaredInterface = ServiceLayer.AbstractEntity.GetEntityById(designPatternId) as DeclaredInterface;
                DesignPatternName = declaredInterface?.EntityName;
                DesignPatternId = declaredInterface?.Id;
            }
        }

        /// <summary>
        /// The prompt shows when input data can be shown or when integration is shown. The empty
        /// private setter satisfies the DataContract serializer, which needs a set accessor; a
        /// deserialized value is dropped and the getter recomputes it.
        /// </summary>
        [DataMember]
        public bool ShowPrompt
        {
            get => ShowInputData || ShowIntegration;
            private set { }
        }

        [DataMember]
        public bool ShowInputData
        {
            // Input data is shown when the inputs are editable or a design pattern is attached,
            // whatever HasInputData says.
            get => CanEditInputData || HasDesignPattern;
            private set { }
        }

        [DataMember]
        public string PromptMessage { get; set; }

        [DataMember]
        public bool CanEditInputData { get; set; }

        [DataMember]
        public bool HasInputData { get; set; }

        [DataMember]
        public Properties.EditInputsType EditInputsType { get; set; }

        [DataMember]
        public bool CanApplyDesignPattern { get; set; }

        [DataMember]
        public bool HasDesignPattern { get; set; }

        [DataMember]
        public string DesignPatternId { get; set; }

        [DataMember]
        public string DesignPatternName { get; set; }

        [DataMember]
        public bool ShowIntegration { get; set; }

        [DataMember]
        public IntegrationType IntegrationType { get; set; }

        [DataMember]
        public bool ShowViewButtonWithoutConfigureIntegration { get; set; }
    }
}
