/*
 * Settings bag that describes how a rule set is configured and run. It covers return type, root
 * execution unit, which result lists to output, which rule kinds are allowed, outcome paths,
 * scoring, integration and service generation, and sample data. All members are plain settable
 * properties with no logic between them. Unset auto-properties stay at their defaults (false, null
 * or the enum's zero value). The exceptions are IntegrationType and ServiceDataFormat, whose
 * backing fields start at None and All.
 */
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using System;

namespace Decisions.FlowSets
{
    public class RuleSetConfigurationData
    {
        /// <summary>
        /// Parameterless Constructor for serialization
        /// </summary>
        public RuleSetConfigurationData() { }

        public string Name { get; set; }

        public Type ReturnType { get; set; }

        /// <summary>
        /// The top-level subset of the rule set to execute.
        /// </summary>
        public RuleSetSubsetData RootExecutionUnit { get; set; }

        public string CustomScoringFlow { get; set; }

        /// <summary>
        /// The Output* flags each choose whether one category of rule outcome (true, false, error,
        /// no result, not run) is emitted as its own list.
        /// </summary>
        public bool OutputTrueList { get; set; }

        public bool OutputFalseList { get; set; }

        public bool OutputErrorList { get; set; }

        public bool OutputNoResultList { get; set; }

        public bool OutputNotRunList { get; set; }

        public bool AllTruePath { get; set; }

        public bool AllFalsePath { get; set; }

        public string ResultExtensionType { get; set; }

        public RunResultDetails ResultDetailStorage { get; set; }

        public bool StoreNotRun { get; set; }

        /// <summary>
        /// The flags from here down to TreeRules switch individual rule and flow kinds on or off
        /// for the rule set.
        /// </summary>
        public bool InterceptorRules { get; set; }

        public bool InterceptedFlow { get; set; }

        public bool DataChangeFlows { get; set; }

        public bool DataAdditionFlows { get; set; }

        public bool EvaluationFlows { get; set; }

        public bool TruthTables { get; set; }

        public bool ActionRules { get; set; }

        public bool MatrixRules { get; set; }

        public bool TreeRules { get; set; }

        public NoRulesResult NoRulesResult { get; set; }

        /// <summary>
        /// Names of the outcome paths the rule set can exit through. RuleSetResultData turns each
        /// one into an action that resumes an intercepted flow down that path.
        /// </summary>
        public string[] DefinedOutcomePaths { get; set; }

        public string DonePathName { get; set; }

        public string FlowSetTypeName { get; set; }

        public FlowSetTemplateUsage UsageType { get; set; }

        public FlowSetRunMode FlowSetRunMode { get; set; }

        public bool ShowExpiredAndDisabledMessages { get; set; }

        public FlowSetTemplateScoringStrategy ScoringStrategy { get; set; }

        public FlowSetTemplateType FlowSetType { get; set; }

        /// <summary>
        /// Starts at None, so a fresh instance reports no integration until one is set.
        /// </summary>
        private IntegrationType integrationType = IntegrationType.None;
        public IntegrationType IntegrationType
        {
            get => integrationType;
            set => integrationType = value;
        }

        /// <summary>
        /// Starts at All, unlike an auto-property, which would start at the enum's zero value.
        /// </summary>
        private ServiceDataFormat serviceDataFormat = ServiceDataFormat.All;
        public ServiceDataFormat ServiceDataFormat 
        { 
            get => serviceDataFormat;
            set => serviceDataFormat = value;
        }

        public bool StopRuleSetOnException { get; set; }

        public FlowInputDataDescription[] FlowInputs { get; set; }

        /// <summary>
        /// Virtual, like the two sample properties below, so a subclass can override where the data
        /// definitions come from.
        /// </summary>
        public virtual PlaceholderData[] InputDataDefinitions { get; set; }

        public virtual SyncSampleDataPolicy SyncSamplePolicy { get; set; }

        public virtual string DefaultSampleSetId { get; set; }

        public ISampleSetDataProvider[] SampleSetProviders { get; set; }

        public DecisionsType RuleOutputType { get; set; }

        public ServiceReferenceType ServiceReferenceType 
        {
            get => serviceReferenceType;
            set => serviceReferenceType = value;
        }

        /// <summary>
        /// No initializer, so this starts at the enum's zero value.
        /// </summary>
        private ServiceReferenceType serviceReferenceType;
        public bool GenerateService { get; set; }

        public string GeneratedServiceName { get; set; }

        public string GeneratedServiceMethodName { get; set; }

        public string RuleSetId { get; set; }
    }
}
