using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// This step will run a rule table. Users may select a rule to be run when this step is used
    /// In addition users may specify a "pick type" which will determine when
    /// the actual rule table is chosen. 
    /// This step by default represents itself within a flow as a rule, which means 
    /// </summary>
    [Writable]    
    [AutoRegisterStep("[Pick or Create Rule Table]", "Designer Entities", "Rules")]
    [ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
    public class RunRuleTableFlowStep : RunTruthTableFlowStep
    {
        public RunRuleTableFlowStep() : this(string.Empty)
        {
        }

        public RunRuleTableFlowStep(string ruleId) : base(ruleId)
        {
        }

        public RunRuleTableFlowStep(ElementRegistration ruleData) : base(ruleData)
        {
        }

        /// <summary>
        /// The usage role is RuleTable rather than the base truth-table role, so links list this as
        /// a rule table.
        /// </summary>
        public override ElementUsageData[] GetElementUsages()
        {
            return new[]
            {
                new ElementUsageData
                    {Role = ElementUsageRole.RuleTable, ToEntityId = RegistrationId}
            };
        }

        /// <summary>
        /// This name is shown on the step while no rule table is picked.
        /// </summary>
        protected override string UnspecifiedRegistrationName
        {
            get { return "[RuleTable Unspecified]"; }
        }

        protected override string FlowStepNameMask
        {
            // {0} receives the registration name.
            get { return "[RuleTable] {0}"; }
        }

        protected override ElementType EditorRegistrationType
        {
            get { return ElementType.RuleTable; }
        }

        /// <summary>
        /// This is overridden only to attach the rule-table picker and a fatal validation when no
        /// registration is selected.
        /// </summary>
        [PropertyClassification(3, "Target", new[] {"Advanced"})]
        [ElementRegistrationPickerEditor(ElementType.RuleTable)]
        [Utilities.validation.Rules.EmptyStringRule("No registration selected.", BreakLevel.Fatal)]
        public override string RegistrationId
        {
            get
            {
                return base.RegistrationId;
            }
            set
            {
                base.RegistrationId = value;
            }
        }
    }
}
