/*
 * Holds the persisted settings that a Folder carries as extension data: which rule types are
 * allowed, how outcomes and results are reported, the declared inputs, the sample sets and how the
 * folder is exposed as a service. It also turns those settings into the hidden run flow, an
 * optional compute-scoring flow, a results folder, an intercepted flow and, when needed, a
 * generated run-result type. Setters write to ORM and writable fields and raise PropertyChanged so
 * that dependent, conditionally hidden properties refresh. Inputs live on a lazily created
 * DataDesignerSurface; it is serialized into surfaceData before a write and restored after a read,
 * along with the output type name. SyncAllFlows walks this folder and its nested rule-set folders,
 * updates each rule's stored outputs, resolves the return type and then rebuilds and saves the
 * generated flows. ToRuleSetConfigData packages the same settings for execution.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.DataStructure;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using System.Linq;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Service.Debugging;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Used by the UI to display input, output settings, and by Rule Set code to determine what type of ruleset we are running
    /// </summary>
    [Writable]
    [ExtensionForType(typeof(Folder))]
    [CategoryClassification(0, "Rule Set Data")]
    [CategoryClassification(1, "Setup")]
    [CategoryClassification(2, "Rule Types")]
    [CategoryClassification(3, "Outcome Options")]
    [CategoryClassification(4, "Data Storage")]
    [CategoryClassification(5, "API")]
    [CategoryInDialog(new[] { "Setup", "Advanced" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "API" }, Collapsed = true, InDialog = false)]
    public class FlowSetTemplateFolderData : AbstractEntityExtensionData, INotifyPropertyChanged, IBeforeWrite, IReadComplete, IInputDataProvider, ISampleSetConsumer, IInputDataDesigner, IEntityPathProvider
    {
        // One shared DynamicORM instance for the whole class; SyncAllFlows uses it only for
        // existence checks on the results folder and the intercepted-flow registration.
        static DynamicORM orm = new DynamicORM();

        #region EventData stuff
        // Persisted full name of the return type, defaulting to "System.Boolean".
        // BeforeWriteHandler fills it from outputType and AfterReadHandler turns it back into
        // outputType, because outputType itself carries no storage attributes.
        [WritableValue]
        [ORMField]
        private string _ruleOutputType = typeof(bool).FullName;

        #endregion

        #region RuleSet Data

        // Used to ensure we only create a single result type, and so we can do faster lookups on type names.
        static System.Collections.Concurrent.ConcurrentDictionary<Type, string> mapToOutputTypeNames = new System.Collections.Concurrent.ConcurrentDictionary<Type, string>();

        // Left null unless set explicitly, so the FlowSetTypeName getter can fall back to a name
        // derived from FlowSetType.
        [WritableValue]
        [ORMField]
        private string flowSetTypeName;

        [WritableValue]
        [ORMField]
        private FlowSetTemplateType flowSetType = FlowSetTemplateType.Simple;

        // These five flags, like the other stored flags here, are only stored and exposed through
        // plain properties in this class. They reach execution through the property copy in
        // ToRuleSetConfigData.
        [WritableValue]
        [ORMField]
        private bool outputTrueList;

        [WritableValue]
        [ORMField]
        private bool outputFalseList;

        [WritableValue]
        [ORMField]
        private bool outputErrorList;

        [WritableValue]
        [ORMField]
        private bool outputNoResultList;

        [WritableValue]
        [ORMField]
        private bool outputNotRunList;

        [PropertyClassification(new[] { "Outcome Options", "Lists" }, "Output True List", 100)]
        public bool OutputTrueList
        {
            get { return outputTrueList; }
            set { outputTrueList = value; }
        }

        [PropertyClassification(new[] { "Outcome Options", "Lists" }, "Output False List", 100)]
        public bool OutputFalseList
        {
            get { return outputFalseList; }
            set { outputFalseList = value; }
        }

        [PropertyClassification(new[] { "Outcome Options", "Lists" }, "Output Error List", 100)]
        public bool OutputErrorList
        {
            get { return outputErrorList; }
            set { outputErrorList = value; }
        }
        [PropertyClassification(new[] { "Outcome Options", "Lists" }, "Output No Result List", 100)]
        public bool OutputNoResultList
        {
            get { return outputNoResultList; }
            set { outputNoResultList = value; }
        }

        [PropertyClassification(new[] { "Outcome Options", "Lists" }, "Output Not Run List", 100)]
        public bool OutputNotRunList
        {
            get { return outputNotRunList; }
            set { outputNotRunList = value; }
        }

        [PropertyClassification(new[] { "Outcome Options" }, "Show All True Path", 100)]
        public bool AllTruePath
        {
            get
            {
                return allTruePath;
            }
            set
            {
                allTruePath = value;

            }
        }

        [PropertyClassification(new[] { "Outcome Options" }, "Show All False Path", 101)]
        public bool AllFalsePath
        {
            get { return allFalsePath; }
            set { allFalsePath = value; }
        }

        [WritableValue]
        [ORMField]
        private bool allTruePath;

        [WritableValue]
        [ORMField]
        private bool allFalsePath = false;

        [EntityPickerEditor(new[] { typeof(EntityExtensionDataStructure) }, "Pick Extension Type")]
        [PropertyClassification(new[] { "Data Storage" }, "Result Extension Type", 102)]
        public string ResultExtensionType
        {
            get { return resultExtension; }
            set { resultExtension = value; }
        }

        [PropertyClassification(new[] { "Data Storage" }, "Result Data Storage", 102)]
        public RunResultDetails ResultDetailStorage
        {
            get
            {
                // This getter has a side effect: when interceptor rules are allowed and storage is
                // None, it upgrades the field to Header before returning it. For example, with
                // InterceptorRules=true and storage None, the first read returns Header and leaves
                // Header stored, so SyncAllFlows then creates the results folder.
                if (interceptorRules && resultDetailStorage == RunResultDetails.None)
                {
                    resultDetailStorage = RunResultDetails.Header;
                }
                return resultDetailStorage;
            }
            set { resultDetailStorage = value; }
        }

        [WritableValue]
        [ORMField]
        private bool _stopRuleSetOnException = false;

        [WritableValue]
        [ORMField]
        private bool storeNotRun = false;

        [PropertyClassification(new[] { "Data Storage" }, "Store Not Run", 103)]
        public bool StoreNotRun
        {
            get
            {
                return storeNotRun;
            }
            set
            {
                storeNotRun = value;
            }
        }

        // Besides its own property, this field is read directly by the ResultDetailStorage getter
        // and by SyncAllFlows, where the intercepted flow is created only when both this flag and
        // interceptedFlow are set.
        [WritableValue]
        [ORMField]
        private bool interceptorRules;

        [PropertyClassification(new[] { "Rule Types", "Interceptor Rules" }, "Allow Interceptor Rules", 102)]
        public bool InterceptorRules
        {
            get { return interceptorRules; }
            set
            {
                interceptorRules = value;
                // InterceptedFlow is shown or hidden by a BooleanPropertyHidden attribute that
                // points at this property, so the change is announced for the dependent field to
                // refresh.
                OnPropertyChanged(nameof(InterceptorRules));
            }
        }

        // Only takes effect alongside InterceptorRules. SyncAllFlows checks both fields before
        // creating the "[Intercepted Flow]" registration.
        [BooleanPropertyHidden(nameof(InterceptorRules), false)]
        [PropertyClassification(new[] { "Rule Types", "Interceptor Rules" }, "Intercepted Flow", 104)]
        public bool InterceptedFlow
        {
            get { return interceptedFlow; }
            set { interceptedFlow = value; }
        }

        [WritableValue]
        [ORMField]
        private bool dataChangeFlows;

        [PropertyClassification(new[] { "Rule Types" }, "Flows - Transform Data", 101)]
        public bool DataChangeFlows
        {
            get { return dataChangeFlows; }
            set { dataChangeFlows = value; }
        }

        [WritableValue]
        [ORMField]
        private bool dataAdditionFlows;

        [PropertyClassification(new[] { "Rule Types" }, "Flows - Evaluation/Data Addition", 101)]
        public bool DataAdditionFlows
        {
            get { return dataAdditionFlows; }
            set { dataAdditionFlows = value; }
        }

        [WritableValue]
        [ORMField]
        private bool evaluationFlows;

        [PropertyClassification(new[] { "Rule Types" }, "Flows - Evaluation", 100)]
        public bool EvaluationFlows
        {
            get { return evaluationFlows; }
            set { evaluationFlows = value; }
        }

        [WritableValue]
        [ORMField]
        private bool truthTables;

        [PropertyClassification(new[] { "Rule Types" }, "Truth Tables", 102)]
        public bool TruthTables
        {
            get { return truthTables; }
            set { truthTables = value; }
        }

        [WritableValue]
        [ORMField]
        private bool ruleTables;

        [PropertyClassification(new[] { "Rule Types" }, "Rule Tables", 102)]
        public bool RuleTables
        {
            get { return ruleTables; }
            set { ruleTables = value; }
        }

        [WritableValue]
        [ORMField]
        private bool actionRules;

        [PropertyClassification(new[] { "Rule Types" }, "Action Rules", 102)]
        public bool ActionRules
        {
            get { return actionRules; }
            set { actionRules = value; }
        }

        [WritableValue]
        [ORMField]
        private bool matrixRules;

        [PropertyClassification(new[] { "Rule Types" }, "Matrix Rules", 103)]
        public bool MatrixRules
        {
            get { return matrixRules; }
            set { matrixRules = value; }
        }

        [WritableValue]
        [ORMField]
        private bool treeRules = false;

        [PropertyClassification(new[] { "Rule Types" }, "Tree Rules", 104)]
        public bool TreeRules
        {
            get { return treeRules; }
            set { treeRules = value; }
        }


        // Holds the default value of the NoRulesResult enum until it is set. Execution reads it
        // through ToRuleSetConfigData's property copy, not through anything in this class.
        [WritableValue]
        [ORMField]
        private NoRulesResult noRulesResult;

        [PropertyClassification(new[] { "Outcome Options" }, "Path For No Rule Result", 102)]
        public NoRulesResult NoRulesResult
        {
            get { return noRulesResult; }
            set { noRulesResult = value; }
        }

        // The array is stored as XML through ORMXmlSerializedFieldConverter rather than as a plain
        // column. ClearOutcomePathData treats a null array as "no defined paths" and clears any
        // stored outcome path.
        [WritableValue]
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private string[] definedOutcomePaths;

        [PropertyClassification(new[] { "Outcome Options" }, "Defined Outcome Paths", 103)]
        public string[] DefinedOutcomePaths
        {
            get { return definedOutcomePaths; }
            set { definedOutcomePaths = value; }
        }

        // Defaults to "Done". This is separate from the literal "Done" outcome name that
        // SyncAllFlows wires between the run step and the end step.
        [WritableValue]
        [ORMField]
        private string donePathName = "Done";

        [PropertyClassification(new[] { "Outcome Options" }, "Done Path Name", 104)]
        public string DonePathName
        {
            get { return donePathName; }
            set { donePathName = value; }
        }

        [WritableValue]
        [ORMField]
        private bool interceptedFlow = false;

        [WritableValue]
        [ORMField]
        private string resultExtension;

        // Starts at None. The ResultDetailStorage getter can rewrite it to Header when interceptor
        // rules are on.
        [WritableValue]
        [ORMField]
        private RunResultDetails resultDetailStorage = RunResultDetails.None;

        #endregion

        #region Setup Data

        [BooleanPropertyHidden(nameof(ShowFlowSetTypeName), false)]
        [PropertyClassification(new[] { "Setup", "Advanced" }, "Instance Create Name", 3)]
        public string FlowSetTypeName
        {
            get
            {
                // When no name was set, the value is derived from FlowSetType: Hierarchy gives
                // "Rule Set [Conditional]" and every other type gives "Instance". Both remaining
                // branches of the inner conditional yield the same text.
                return this.flowSetTypeName ?? (this.FlowSetType == FlowSetTemplateType.Hierarchy ? "Rule Set [Conditional]" : this.FlowSetType == FlowSetTemplateType.Simple ? "Instance" : "Instance");
            }
            set
            {
                this.flowSetTypeName = value;
                this.OnPropertyChanged(nameof(FlowSetTypeName));
            }
        }

        [PropertyClassification(new[] { "Setup" }, "Usage", 0)]
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        public FlowSetTemplateUsage UsageType
        {
            get { return usageType; }
            set
            {
                // ShowScoring and ShowRuleOutputType are both computed from UsageType, so they are
                // raised here too. Their hidden-by attributes then re-evaluate when the usage
                // changes.
                usageType = value;

                OnPropertyChanged(nameof(UsageType));
                OnPropertyChanged(nameof(ShowScoring));
                OnPropertyChanged(nameof(ShowRuleOutputType));
            }
        }

        // Hidden when UsageType is Logical. The stored value is still copied into the run flow as
        // a constant input by SyncAllFlows.
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        [PropertyHiddenByValue(nameof(UsageType), FlowSetTemplateUsage.Logical, false)]
        [PropertyClassification(new[] { "Setup" }, "Run Mode", 2)]
        public FlowSetRunMode FlowSetRunMode
        {
            get { return runMode; }
            set
            {
                runMode = value;
                OnPropertyChanged(nameof(FlowSetRunMode));
            }
        }

        [PropertyClassification(new[] { "Setup", "Advanced" }, "Show Messages for Expired or Disabled Items", 3)]
        public bool ShowExpiredAndDisabledMessages
        {
            get { return showMessagesForExpiredOrDisabled; }
            set
            {
                showMessagesForExpiredOrDisabled = value;
                OnPropertyChanged(nameof(ShowExpiredAndDisabledMessages));
            }
        }
        // Maps to the column "show_msg_for_expired" instead of the field name, and defaults to
        // true.
        [WritableValue]
        [ORMField("show_msg_for_expired")]
        private bool showMessagesForExpiredOrDisabled = true;


        [BooleanPropertyHidden(nameof(ShowScoring), false)]
        [PropertyClassification(new[] { "Setup" }, "Scoring Strategy", 1)]
        public FlowSetTemplateScoringStrategy ScoringStrategy
        {
            get { return scoringStrategy; }
            set
            {
                scoringStrategy = value;
                OnPropertyChanged(nameof(ScoringStrategy));
            }
        }

        [PropertyClassification(new[] { "Setup" }, "Rule Set Type", 2)]
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        public FlowSetTemplateType FlowSetType
        {
            get { return flowSetType; }
            set
            {
                // ShowFlowSetTypeName depends on FlowSetType, so it is raised as well. Switching
                // to or from Simple changes whether "Instance Create Name" is visible.
                flowSetType = value;
                OnPropertyChanged(nameof(FlowSetType));
                OnPropertyChanged(nameof(ShowFlowSetTypeName));
            }
        }

        // None of these three setup fields has an initializer, so each one starts at its enum's
        // default value until it is set or read from storage.
        [WritableValue]
        [ORMField]
        private FlowSetTemplateUsage usageType;

        [WritableValue]
        [ORMField]
        private FlowSetRunMode runMode;

        [WritableValue]
        [ORMField]
        private FlowSetTemplateScoringStrategy scoringStrategy;

        #endregion

        #region Inputs/Outputs

        // Backs GenerateService. SyncAllFlows copies it to both the run flow and its registration
        // on every sync.
        [WritableValue]
        [ORMField]
        private bool generateService;

        [WritableValue]
        [ORMField]
        private string generatedServiceName;

        [WritableValue]
        [ORMField]
        private string generatedServiceMethodName;

        [PropertyClassification(new[] { "Setup", "Advanced" }, "Stop Processing On Exception", 101)]
        public bool StopRuleSetOnException
        {
            get
            {
                return _stopRuleSetOnException;
            }
            set
            {
                _stopRuleSetOnException = value;
                OnPropertyChanged(nameof(StopRuleSetOnException));
            }
        }

        // True only for Scoring usage. It drives the visibility of ScoringStrategy and is
        // re-raised by the UsageType setter.
        [PropertyHidden]
        public bool ShowScoring { get { return this.UsageType == FlowSetTemplateUsage.Scoring; } }

        // True for every type other than Simple, so the FlowSetTypeName field appears only for
        // non-Simple rule sets.
        [PropertyHidden]
        public bool ShowFlowSetTypeName { get { return this.FlowSetType != FlowSetTemplateType.Simple; } }

        [PropertyClassification(new string[] { "Rule Set Data" }, "Inputs", 2)]
        [LinkArrayEditor]
        public FlowInputDataDescription[] FlowInputs
        {
            get
            {
                // Nothing is stored for this property. It is rebuilt from the designer surface's
                // diagrams on each read, one FlowInputDataDescription per diagram, so the surface
                // is the single source of the declared inputs.
                return this.GetInputDataDesign().Diagrams.Select(dg => FlowInputDataDescription.Create(dg.DataDescription)).ToArray();
            }
            set
            {
                var surface = this.GetInputDataDesign();
                // A null value is treated as an empty array, which clears every diagram from the
                // surface. Both input-related properties are raised because they read the same
                // surface.
                surface.RefreshDiagrams((value ?? new FlowInputDataDescription[0]).Select(fi => fi.ToDataDescription()).ToArray());
                this.OnPropertyChanged(nameof(FlowInputs));
                this.OnPropertyChanged(nameof(InputDataDefinitions));

            }
        }

        [Obsolete("This property is deprecated and will be removed after 7.3 release")]
        [PropertyHidden]
        public PlaceholderData[] InputDataDefinitions
        {
            get
            {
                // Null descriptions from the surface are filtered out before each one is wrapped
                // in a PlaceholderData.
                return this.GetDeclaredInputData().Where(dd => dd != null).Select((fidd) => PlaceholderData.Create(fidd)).ToArray();
            }
            set
            {
                // Null entries are dropped from the incoming array before conversion, and a null
                // array counts as empty.
                var inputData = (value ?? new PlaceholderData[0]).Where(dd => dd != null).Select(dd => dd.ToDataDescription()).ToArray();
                // The surface is rebuilt only when the new descriptions differ under
                // DataDescription.FullEqual. Setting identical inputs therefore raises no events
                // and does not touch the sample set providers.
                if (!ArrayUtilities.AreEqual(this.GetDeclaredInputData(), inputData, DataDescription.FullEqual))
                {
                    this.GetInputDataDesign().RefreshDiagrams(inputData);
                    this.OnPropertyChanged(nameof(FlowInputs));
                    this.OnPropertyChanged(nameof(InputDataDefinitions));
                    // Sample set providers keep their own copy of the data descriptions, so they
                    // are refreshed from the surface after the change.
                    this.RefreshSampleSetProviders();
                }
            }
        }

        // Both this method and GetProcessedDeclaredInputData return exactly the declared inputs
        // read from the designer surface, with no further processing.
        public DataDescription[] GetAllInputData()
        {
            return this.GetDeclaredInputData();
        }

        public DataDescription[] GetProcessedDeclaredInputData() { return this.GetDeclaredInputData(); }

        // Reads straight from the surface, which GetInputDataDesign creates empty on first use, so
        // a folder with no inputs gets its descriptions from a new, empty surface.
        public DataDescription[] GetDeclaredInputData()
        {
            return this.GetInputDataDesign().GetDataDescriptions();
        }

        public void SetDeclaredInputData(DataDescription[] newInputData)
        {
            // Goes through the FlowInputs setter. A null argument becomes a null array there,
            // which the setter treats as empty, so passing null clears all inputs.
            FlowInputs = newInputData?.Select(FlowInputDataDescription.Create).ToArray();
        }

        #endregion Input/Output

        #region Load Sample Sets from Server

        // In-memory cache of the providers. The persisted form is sampleSetDataProvidersData, and
        // the SampleSetProviders property keeps the two in step.
        private ISampleSetDataProvider[] sampleSetDataProviders;

        [PropertyHidden]
        public SyncSampleDataPolicy SyncSamplePolicy {
            get
            {
                // Always reports AllMatch, and the setter discards any value, so this policy
                // cannot be changed through this property.
                return SyncSampleDataPolicy.AllMatch;
            }
            set
            {
            }
        }

        [WritableValue]
        [ORMField]
        private string sampleSetId;
        [PropertyHidden]
        public string DefaultSampleSetId
        {
            get
            {
                return sampleSetId;
            }
            set
            {
                // Work happens only when the id really changes. Assigning the same id sends no
                // client event.
                if (sampleSetId != value)
                {
                    sampleSetId = value;
                    // The notification carries the category of the provider whose ID matches the
                    // new id, plus the CanLoadSampleSet flag, and is marked as input-data related.
                    var notification = new RulePropertyChangedNotification(this.EntityId)
                    {
                        ChangedPropertyName = nameof(DefaultSampleSetId),
                        SampleDisplayData = new SampleDisplayData() { DefaultSampleCategory = GetDefaultSampleCategory(), CanLoadSampleSet = CanLoadSampleSet },
                        IsInputDataRelated = true
                    };
                    ClientEventsService.SendEvent(this.EntityId, notification);
                }
            }
        }

        public SampleCategory GetDefaultSampleCategory()
        {
            // Picks the first provider whose ID equals the default sample set id, using ordinal
            // string equality. It returns null when no provider matches or when the id is null and
            // no provider has a null ID.
            var provider = this.SampleSetProviders.FirstOrDefault(sp => string.Equals(sp.ID, this.DefaultSampleSetId));
            return provider?.Category;
        }


        // Serialized byte form of the providers, written by the SampleSetProviders setter and read
        // lazily by its getter.
        [WritableValue]
        [ORMField]
        private byte[] sampleSetDataProvidersData;

        [PropertyHidden]
        public ISampleSetDataProvider[] SampleSetProviders
        {
            get
            {
                // The cache is reloaded whenever it is null or empty. With an empty provider list
                // stored, the bytes are therefore deserialized again on each read.
                if (this.sampleSetDataProviders == null || this.sampleSetDataProviders.Length == 0)
                {
                    // Deserializes through the SampleSetDataProvidersValues wrapper using the
                    // ForceUpdate reference policy. With no stored bytes it returns an empty array
                    // instead of null.
                    this.sampleSetDataProviders = this.sampleSetDataProvidersData != null ? ObjectGraphSerializer.Deserialize<SampleSetDataProvidersValues>(this.sampleSetDataProvidersData, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate).Data : new ISampleSetDataProvider[0];
                }
                return this.sampleSetDataProviders;
            }
            set
            {
                this.sampleSetDataProviders = value;
                // The cache and the persisted bytes are updated together, so the next save stores
                // exactly what was assigned.
                this.sampleSetDataProvidersData = ObjectGraphSerializer.Serialize(new SampleSetDataProvidersValues() { Data = value });
            }
        }

        // Wrapper that gives the provider array a single writable property, so the object graph
        // serializer can read and write it as one object.
        [Writable]
        private class SampleSetDataProvidersValues
        {
            [WritableValue]
            public ISampleSetDataProvider[] Data { get; set; }
        }

        public void RefreshSampleSetProviders()
        {
            foreach(var provider in this.SampleSetProviders)
            {
                // Every provider receives the current descriptions from the surface.
                // InputDataDefinitions calls this after it changes the inputs.
                provider.SetDataDescriptions(this.GetInputDataDesign().GetDataDescriptions());
            }
        }

        public bool HasInputData()
        {
            // True when at least one input diagram exists on the designer surface.
            return this.FlowInputs.IsNotEmpty();
        }
        public string GetInputsForPrompt()
        {
            // Converts each input back to a DataDescription and formats the set as display text. A
            // null result becomes an empty string.
            return this.FlowInputs.Select((flowInput) => flowInput.ToDataDescription()).ToDisplayText() ?? "";
        }
        #endregion

        // True only for DataReturn usage. It controls whether the "Return Type" field is shown.
        [PropertyHidden]
        public bool ShowRuleOutputType { get { return this.UsageType == FlowSetTemplateUsage.DataReturn; } }

        [PropertyClassification(new[] { "Rule Set Data" }, "Return Type", 3)]
        [BooleanPropertyHidden(nameof(ShowRuleOutputType), false)]
        public DecisionsType RuleOutputType
        {
            get
            {
                // Logical and Scoring usages ignore any stored output type: Logical always returns
                // a QuameVex built from bool and Scoring one built from decimal. Only DataReturn,
                // or any other usage, uses outputType.
                if (this.UsageType == FlowSetTemplateUsage.Logical)
                {
                    return new QuameVex(typeof(System.Boolean));
                }
                else if (this.UsageType == FlowSetTemplateUsage.Scoring)
                {
                    return new QuameVex(typeof(decimal));
                }

                // If nothing was set or restored, the return type falls back to a QuameVex built
                // from bool.
                return this.outputType ?? new QuameVex(typeof(System.Boolean));

            }
            set
            {
                // The value is kept even when the usage is Logical or Scoring. It is then ignored
                // by the getter but still saved into _ruleOutputType by BeforeWriteHandler.
                this.outputType = value;
                this.OnPropertyChanged(nameof(RuleOutputType));
            }
        }

        // Has no WritableValue or ORMField attribute, so it is saved and restored only through
        // _ruleOutputType.
        DecisionsType outputType;

        #region Service Settings
        // Derived flag: the IntegrationType setter and SyncAllFlows both set it to true exactly
        // when IntegrationType is not None. It is then copied onto the run flow's registration as
        // AllowRESTAPICalls.
        [WritableValue]
        [ORMField]
        private bool allowREST;

        [PropertyClassification(0, "Integration Type", new string[] { "Service Settings" })]
        public IntegrationType IntegrationType
        {
            get 
            { 
                return this.integrationType; 

            }
            set 
            {
                this.integrationType = value; 
                // Keeps allowREST in step with the integration type: None gives false, and any
                // other value gives true.
                this.allowREST = this.integrationType != IntegrationType.None;         
                this.OnPropertyChanged(nameof(IntegrationType));
            }
        }

        [WritableValue]
        [ORMField]
        private IntegrationType integrationType = IntegrationType.None;

        // The data format, reference type and create-service fields are hidden while
        // IntegrationType is None, but their stored values are still copied to the run flow on
        // every sync.
        [PropertyHiddenByValue(nameof(IntegrationType), IntegrationType.None, true)]
        [PropertyClassification(1, "Data Format", new string[] { "Service Settings" })]
        public ServiceDataFormat ServiceDataFormat
        {
            get
            {
                return this.serviceDataFormat;
            }
            set
            {
                this.serviceDataFormat = value;
                this.OnPropertyChanged(nameof(ServiceDataFormat));
            }
        }

        [PropertyHiddenByValue(nameof(IntegrationType), IntegrationType.None, true)]
        [PropertyClassification(2, "Reference Type", new string[] { "Service Settings" })]
        public ServiceReferenceType ServiceReferenceType
        {
            get
            {
                return this.serviceReferenceType;
            }
            set
            {
                this.serviceReferenceType = value;
                this.OnPropertyChanged(nameof(ServiceReferenceType));
            }
        }

        [WritableValue]
        [ORMField]
        private ServiceDataFormat serviceDataFormat = ServiceDataFormat.All;
       
        [WritableValue]
        [ORMField]
        private ServiceReferenceType serviceReferenceType;

        [PropertyClassification(3, "Create Service", new string[] { "Service Settings" })]
        [PropertyHiddenByValue(nameof(IntegrationType), IntegrationType.None, true)]
        public bool GenerateService
        {
            get { return generateService; }
            set
            {
                generateService = value;
                OnPropertyChanged(nameof(GenerateService));
            }
        }

        [PropertyClassification(4, "Service Name", new string[] { "Service Settings" })]
        [PropertyHiddenByValue(nameof(GenerateService), true, false)]
        public string GeneratedServiceName
        {
            get
            {
                // An empty or null name is replaced with "APIService", and that default is written
                // back into the field by this read.
                if (string.IsNullOrEmpty(generatedServiceName))
                {
                    generatedServiceName = "APIService";
                }
                return generatedServiceName;
            }
            set
            {
                generatedServiceName = value;

                // Invalid variable-name characters are stripped before storing. Null or empty
                // values are stored as given, and the getter turns them into "APIService".
                if (!string.IsNullOrEmpty(generatedServiceName))
                {
                    generatedServiceName = StringUtils.StripInvalidCharactersFromVariableName(generatedServiceName);
                }

                OnPropertyChanged(nameof(GeneratedServiceName));
            }
        }

        [PropertyClassification(5, "Method Name", new string[] { "Service Settings" })]
        [PropertyHiddenByValue(nameof(GenerateService), true, false)]
        public string GeneratedServiceMethodName
        {
            get
            {
                if (string.IsNullOrEmpty(generatedServiceMethodName))
                {
                    // With no stored name, the default is recomputed from the folder's current
                    // name, so it follows the folder when it is renamed.
                    return DefaultServiceMethodName;
                }
                return generatedServiceMethodName;
            }
            set
            {
                // Setting the value equal to the current default stores null, so the method name
                // keeps tracking the folder name instead of being frozen. The comparison is made
                // before any characters are stripped.
                if (DefaultServiceMethodName == value)
                {
                    generatedServiceMethodName = null;
                }
                else
                {
                    generatedServiceMethodName = value;
                }

                // Only explicit, non-empty names are stripped and stored. The getter supplies the
                // default in every other case.
                if (!string.IsNullOrEmpty(generatedServiceMethodName))
                {
                    generatedServiceMethodName = StringUtils.StripInvalidCharactersFromVariableName(generatedServiceMethodName);
                }

                OnPropertyChanged(nameof(GeneratedServiceMethodName));
            }
        }

        private string DefaultServiceMethodName
        {
            // "Run" followed by the folder's entity name with invalid variable-name characters
            // stripped. It requires the owning Folder entity to be available.
            get { return "Run" + StringUtils.StripInvalidCharactersFromVariableName(this.GetEntity<Folder>().EntityName); }
        }
        #endregion

        // Marks this extension data as not directly settable by users. The base class decides what
        // that means.
        public override bool IsUserSettable => false;

        #region Data setup/retrieval logic

        #region Temporary Fields For Migration to ExtensionData

        [PropertyHidden]
        public string Id { get; set; }

        [PropertyHidden]
        public string FolderId { get; set; }
        #endregion

        // When this field holds data, AfterReadHandler converts it into the designer surface,
        // rewrites surfaceData from that surface and clears the field, so the conversion runs only
        // once per stored record.
        [Obsolete]
        [WritableValue]
        [ORMField]
        byte[] inputData;

        // Surface has metadata outside the description that needs to be persisted
        [WritableValue]
        [ORMField]
        private byte[] surfaceData;

        public override void BeforeSave()
        {
            // The surface and the output type name are folded into persisted fields before the
            // base class saves.
            this.BeforeWriteHandler();
            base.BeforeSave();
        }
        private void BeforeWriteHandler()
        {
            // The whole designer surface is serialized as a named DataPair. AfterReadHandler reads
            // the same DataPair back from surfaceData.
            this.surfaceData = WritableHelper.Write(new DataPair("surfaceData", this.GetInputDataDesign()));
            if (this.outputType != null)
            {
                // The name is written only when an output type exists. Otherwise _ruleOutputType
                // keeps its previous value, or the default "System.Boolean".
                this._ruleOutputType = this.outputType.GetTypeName();
            }
        }

        public override void AfterRead()
        {
            // The base read runs first so the persisted fields are populated before they are
            // turned back into the surface and the output type.
            base.AfterRead();
            this.AfterReadHandler();

            // Unlike ReadComplete, a read through AfterRead also ensures the compute-scoring flow
            // exists and is current. For a Custom scoring rule set, that can save a flow as a side
            // effect of reading.
            this.SetupCustomScoring();
        }

        private void AfterReadHandler()
        {
            // Resolves the stored name through DataStructureService. An empty name leaves
            // outputType unchanged.
            if (!string.IsNullOrEmpty(this._ruleOutputType))
            {
                this.outputType = DataStructureService.GetDecisionsTypeByFullName(this._ruleOutputType);
            }

            // The inputData field takes priority over surfaceData. When both are present, the
            // surface is rebuilt from inputData and surfaceData is overwritten.
            if (this.inputData != null)
            {
                var inputSurfaceData = WritableHelper.Read<DataPair>(this.inputData, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                if (inputSurfaceData.OutputValue != null)
                {

                    var surface = this.GetInputDataDesign();

                    // The stored value is cast to FlowInputDataDescription[] and converted to
                    // DataDescriptions before the surface diagrams are refreshed, so the inputs
                    // appear on a fresh surface.
                    surface.RefreshDiagrams(((FlowInputDataDescription[])inputSurfaceData.OutputValue ?? new FlowInputDataDescription[0]).Select(fi => fi.ToDataDescription()).ToArray());
                    this.surfaceData = WritableHelper.Write(new DataPair("surfaceData", this.GetInputDataDesign()));
                }
                // Cleared even when the stored pair held no value, so the next read takes the
                // surfaceData branch.
                this.inputData = null;
            }
            else if (this.surfaceData != null)
            {
                // Restores the exact surface object that BeforeWriteHandler serialized, which
                // keeps the surface's extra metadata.
                var inputSurfaceData = WritableHelper.Read<DataPair>(this.surfaceData, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                if (inputSurfaceData.OutputValue != null)
                {
                    // Replacing the field here means GetInputDataDesign returns the restored
                    // surface instead of creating an empty one.
                    this.designerSurface = (DataDesignerSurface)inputSurfaceData.OutputValue;
                }
            }
        }

        // Created on first use by GetInputDataDesign, replaced after a read or by
        // SaveInputDataDesign, and serialized into surfaceData before writes.
        private DataDesignerSurface designerSurface;

        /// <summary>
        /// Removes the outcome path stored on the rule when it is not one of the defined outcome paths
        /// </summary>
        private bool ClearOutcomePathData(IRule rule, string outcomePath)
        {
            var outcomeRemoved = false;
            // Only acts when the rule holds extra data under the given key. A null rule or a
            // missing key returns false without changes.
            if (rule?.GetExtraData(outcomePath) != null)
            {
                // The stored value is read as a string. A non-string value becomes null, which is
                // then cleared unless DefinedOutcomePaths contains null.
                var definedPathData = rule.GetExtraData(outcomePath) as string;
                // For example, with defined paths ["Approve","Deny"], a stored "Review" is cleared
                // and the method returns true, while a stored "Deny" is kept. With no defined
                // paths, any stored value is cleared.
                if (this.DefinedOutcomePaths == null || (this.DefinedOutcomePaths != null && !this.DefinedOutcomePaths.Contains(definedPathData)))
                {
                    rule.SetExtraData(outcomePath, null);
                    outcomeRemoved = true;
                }
            }
            // Reports whether anything changed, so SyncElement saves a rule only when this or
            // another check altered it.
            return outcomeRemoved;
        }

        /// <summary>
        /// This rebuilds our run flow, returns the type for submission to the service as well as syncs all rules in the folder to check for output changes
        /// </summary>
        public void SyncAllFlows()
        {
            // Collects this folder and every nested rule-set folder first, then visits the element
            // registrations in each of them.
            var allFolders = new List<string>();
            this.GetAllFolders(this.EntityId, allFolders);

            foreach (var fid in allFolders)
            {
                var all = Folder.GetEntitiesInFolder<ElementRegistration>(fid);

                foreach (var el in all)
                {
                    this.SyncElement(el);
                }
            }

            // Must resolve before the run flow is rebuilt, because the end step's
            // FlowRuleSetResult output is typed with it. GetReturnTypeInternal itself throws when
            // the output type name cannot be found.
            var returnType = GetReturnType();

            if (returnType == null)
            {
                throw new Exception("return type should have been generated");
            }

            #region Create/Update RunRuleSet Flow
            // The run flow is found by this folder's id. The registration is created only when
            // none exists, with a fresh Guid as its component id.
            var runRuleSetFlowReg = RuleSetUtility.GetRunFlowElementRegistration(this.EntityId);
            
            // Recomputed here as well as in the IntegrationType setter, so a value restored from
            // storage matches the current integration type before it is copied to the
            // registration.
            allowREST = IntegrationType != IntegrationType.None;
           
            Flow runRuleSetFlow = null;
            // A new run flow is kept in memory and is not loaded again below. An existing one is
            // loaded from the flow engine after custom scoring is set up.
            if (runRuleSetFlowReg == null)
            {
                runRuleSetFlow = new Flow();
                runRuleSetFlow.SetFlowBehaviorType(typeof(RunFlowSetFlowBehavior));
                runRuleSetFlowReg = new ElementRegistration();
                runRuleSetFlowReg.ElementAttribute = new ElementType[] { ElementType.Flow };
                runRuleSetFlowReg.EntityFolderID = this.EntityId;
                runRuleSetFlowReg.ComponentRegistrationId = Guid.NewGuid().ToString();
                runRuleSetFlowReg.EntityName = "Run " + this.GetEntity().EntityName;
                // The run flow is registered as hidden, and its name is "Run " plus the folder
                // name.
                runRuleSetFlowReg.Hidden = true;
                runRuleSetFlowReg.AllowRESTAPICalls = allowREST;
                runRuleSetFlowReg.IntegrationType = IntegrationType;
                runRuleSetFlowReg.ServiceDataFormat = ServiceDataFormat;
                runRuleSetFlowReg.ServiceReferenceType = ServiceReferenceType;
                runRuleSetFlowReg.ShouldGenerateService = GenerateService;
                runRuleSetFlowReg.GeneratedServiceName = GeneratedServiceName;
                runRuleSetFlowReg.GeneratedServiceMethod = GeneratedServiceMethodName;

                runRuleSetFlow.IntegrationType = IntegrationType;
                runRuleSetFlow.ServiceDataFormat = ServiceDataFormat;
                runRuleSetFlow.ServiceReferenceType = ServiceReferenceType;
                runRuleSetFlow.GenerateService = GenerateService;
                runRuleSetFlow.GeneratedServiceName = GeneratedServiceName;
                runRuleSetFlow.GeneratedServiceMethodName = GeneratedServiceMethodName;

                // First save of a new registration. The same registration is saved again at the
                // end of this method once the steps, inputs and outputs are built.
                ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), runRuleSetFlowReg, WritableHelper.Write(runRuleSetFlow));
            }



            #region Setup Custom Scoring If Possible
            
            // Runs on every sync, so a Custom scoring rule set gets its compute-scoring flow
            // created or its inputs updated to the current inputs and return type.
            this.SetupCustomScoring();


            #endregion Setup Custom Scoring If Possible

            if (runRuleSetFlow == null)
            {
                runRuleSetFlow = FlowEngine.LoadFlowByID(runRuleSetFlowReg.ComponentRegistrationId, true, true, false);
            }

            // The run flow's inputs are rebuilt from the declared inputs on each sync, each copied
            // field by field. For a Simple rule set with input "Order", the flow gets Order plus a
            // non-null string input "RuleFlowSetId".
            runRuleSetFlow.Input = (this.FlowInputs ?? Array.Empty<FlowInputDataDescription>()).Select(fi => new FlowInputDataDescription(fi.Name, fi.IsList, fi.CanBeNull, fi.Type)).ToArray();
            if (this.FlowSetType == FlowSetTemplateType.Simple)
            {
                runRuleSetFlow.Input = runRuleSetFlow.Input.Concat(new FlowInputDataDescription[] { new FlowInputDataDescription("RuleFlowSetId", false, false, new QuameVex(typeof(string))) }).ToArray();
            }
            // All existing steps are removed, so the run flow is rebuilt from scratch each time.
            // Manual edits to it do not survive a sync.
            foreach (var existingStep in runRuleSetFlow.Steps)
            {
                runRuleSetFlow.RemoveStep(existingStep);
            }

            var runRuleSetStepStartStep = new FlowStep(new StartStep()) { Y = 100, X = 100 };

            // The step is pointed at this folder through its EntityId, with AutoMapData set to
            // true.
            var runRuleSetStep = new RunRuleSetStep();

            runRuleSetStep.TemplateId = this.EntityId;
            runRuleSetStep.AutoMapData = true;
            var step2 = new FlowStep(runRuleSetStep)
            {
                Name = "Run Rule Set",
                Y = 100,
                X = 200,
            };

            var runRuleSetStepEndStep = new FlowStep(new EndStep()) { Y = 100, X = 400 };

            runRuleSetFlow.AddStep(runRuleSetStepStartStep);
            runRuleSetFlow.AddStep(step2);
            runRuleSetFlow.AddStep(runRuleSetStepEndStep);

            // The run mode and the skipped-item message flag are copied in as constants at sync
            // time. Later changes to FlowSetRunMode or ShowExpiredAndDisabledMessages reach the
            // run flow only when it is rebuilt here.
            step2.InputMapping = new IInputMapping[]
            {
                new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() {
                    InputDataName = "Flow and Rule Set Run Mode",
                    Value = this.FlowSetRunMode
                },
                new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() {
                    InputDataName = "Show Messages for Skipped Rules and Flows",
                    Value= this.ShowExpiredAndDisabledMessages
                }
            };

            // Wires start, then the run step, then the end step. The start step's outcome is named
            // "done" and the run step's is named "Done".
            runRuleSetFlow.AddStepConnection(runRuleSetStepStartStep, "done", 1, step2, 3);
            runRuleSetFlow.AddStepConnection(step2, "Done", 1, runRuleSetStepEndStep, 3);

            // Scoring rule sets return a decimal Score as well as the result array. Every other
            // usage returns only the FlowRuleSetResult array typed with the run-result type.
            if (this.UsageType == FlowSetTemplateUsage.Scoring)
            {
                (runRuleSetStepEndStep.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] {
                    new EndStepDataDescription()
                    {
                        Name = "Score",
                        Type = new QuameVex(typeof(decimal)),
                        FlowDataName = "Score"
                    },
                    new EndStepDataDescription()
                    {
                        Name = "FlowRuleSetResult",
                        Type = new QuameVex(this.GetReturnType()),
                        IsArray = true,
                        FlowDataName = "FlowRuleSetResult"
                    }
                };

            }
            else
            {
                (runRuleSetStepEndStep.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] {
                    new EndStepDataDescription()
                    {
                        Name = "FlowRuleSetResult",
                        Type = new QuameVex(this.GetReturnType()),
                        IsArray = true,
                        FlowDataName = "FlowRuleSetResult"
                    }
                };
            }

            runRuleSetFlow.GenerateService = this.GenerateService;
            runRuleSetFlow.GeneratedServiceName = this.GeneratedServiceName;
            runRuleSetFlow.GeneratedServiceMethodName = this.GeneratedServiceMethodName;

            // An existing registration with no element attributes is marked as a Flow again before
            // it is saved.
            if (runRuleSetFlowReg.ElementAttribute == null || runRuleSetFlowReg.ElementAttribute.Length == 0)
            {
                runRuleSetFlowReg.ElementAttribute = new ElementType[] { ElementType.Flow };
            }
            // The registration's input and outcome descriptions are taken from the rebuilt flow,
            // so callers see the current signature.
            runRuleSetFlowReg.InputData = runRuleSetFlow.InputData;
            runRuleSetFlowReg.OutcomeData = runRuleSetFlow.OutcomeScenarios;
            runRuleSetFlowReg.AllowRESTAPICalls = allowREST;
            runRuleSetFlowReg.IntegrationType = IntegrationType;
            runRuleSetFlowReg.ServiceDataFormat = ServiceDataFormat;
            runRuleSetFlowReg.ServiceReferenceType = ServiceReferenceType;
            runRuleSetFlowReg.ShouldGenerateService = GenerateService;
            runRuleSetFlowReg.GeneratedServiceName = GeneratedServiceName;
            runRuleSetFlowReg.GeneratedServiceMethod = GeneratedServiceMethodName;

            runRuleSetFlow.IntegrationType = IntegrationType;
            runRuleSetFlow.ServiceDataFormat = ServiceDataFormat;
            runRuleSetFlow.ServiceReferenceType = ServiceReferenceType;
            runRuleSetFlow.GenerateService = GenerateService;
            runRuleSetFlow.GeneratedServiceName = GeneratedServiceName;
            runRuleSetFlow.GeneratedServiceMethodName = GeneratedServiceMethodName;

            // Saved under a SystemUserContext with the freshly serialized flow. This write is what
            // makes the rebuilt steps, inputs and service settings take effect.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), runRuleSetFlowReg, WritableHelper.Write(runRuleSetFlow));


            // Uses the ResultDetailStorage getter, so allowing interceptor rules with storage None
            // still leads to a results folder, because the getter upgrades None to Header.
            if (this.ResultDetailStorage != RunResultDetails.None)
            {
                // The results folder uses the fixed id EntityId + ".results_folder", so this check
                // finds it on later syncs and it is created only once.
                var resultsFolderExists = orm.Exists(typeof(Folder), this.EntityId + ".results_folder", false, false);

                // Create results folder
                if (!resultsFolderExists)
                {
                    // The folder is created as a subfolder of this folder with the name "Rule Set
                    // Results" and the RuleSetResultsFolder type.
                    FolderService.Instance.CreateSubFolder(new SystemUserContext(), this.EntityId + ".results_folder", "Rule Set Results", typeof(RuleSetResultsFolder).FullName, this.EntityId);
                }
            }

            // The intercepted flow is created only when both interceptor rules and the intercepted
            // flow option are on. Turning either off later does not remove an existing one.
            if (this.interceptorRules && this.interceptedFlow)
            {
                // The fixed id EntityId + ".interceptor_flow" makes this existence check and the
                // registration below refer to the same record.
                var interceptedFlowExists = orm.Exists(typeof(ElementRegistration), this.EntityId + ".interceptor_flow", false, false);

                if (!interceptedFlowExists)
                {
                    var interceptedFlowFlowName = "[Intercepted Flow]";

                    var flow = new Flow(interceptedFlowFlowName);
                    flow.SetFlowBehaviorType(typeof(InterceptedRuleSetFlow));

                    flow.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
                    flow.AddStep(new FlowStep(new EndStep()) { X = 300, Y = 300 });

                    ElementRegistration interceptorFlowRegistration = new ElementRegistration();
                    interceptorFlowRegistration.EntityFolderID = this.EntityId;
                    interceptorFlowRegistration.Name = interceptedFlowFlowName;
                    // Unlike the run flow, this registration is visible, and it is saved under the
                    // current user's context instead of a SystemUserContext.
                    interceptorFlowRegistration.ComponentRegistrationId = this.EntityId + ".interceptor_flow";
                    interceptorFlowRegistration.ElementAttribute = new ElementType[] { ElementType.Flow };
                    interceptorFlowRegistration.Hidden = false;


                    // Serialize and write it back out to the config service
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), interceptorFlowRegistration, WritableHelper.Write(flow));
                }
            }
        }

        // Depth-first collection of folder ids. Only child folders whose behavior is
        // FlowSetFolderBehavior are followed, together with their descendants. For example, folder
        // A with children B (rule set) and C (other), where B holds rule-set folder D, yields [A,
        // B, D].
        public void GetAllFolders(string topId, List<string> folders)
        {
            // topId is added only if it is not already listed. That check also keeps a child added
            // by its parent from being added a second time when the recursion reaches it.
            if (!folders.Contains(topId))
            {
                folders.Add(topId);
            }


            foreach (Folder f in Folder.GetEntitiesInFolder<Folder>(topId))
            {
                // Any other kind of folder is skipped along with everything beneath it.
                if (f.GetFolderBehavior() is FlowSetFolderBehavior)
                {
                    folders.Add(f.FolderID);
                    GetAllFolders(f.FolderID, folders);
                }
            }
        }

        // Brings one element in line with the current settings and saves it back only when
        // something changed. Elements of any other behavior are left alone.
        private void SyncElement(ElementRegistration el)
        {
            if (el == null)
            {
                throw new ArgumentNullException(nameof(el));
            }
            // The behavior is matched by full type name. Passthrough flows are only fetched
            // through FlowEngine.GetFlow, and nothing is saved for them.
            if (el.BehaviorType == typeof(FlowSetPassthroughTemplateFlowBehavior).FullName || el.BehaviorType == typeof(FlowSetPassthroughFlowBehavior).FullName)
            {
                TorveNor.Design.Flow.FlowEngine.GetFlow(el.ComponentRegistrationId);
            }
            else if (el.GetBehaviorType() is FlowSetTemplateLogicalRuleBehavior)
            {

                // The rule is loaded and passed to SyncRuleOutputs, and it is saved only if that
                // method reports a change.
                var rule = el.GetObject<Rule>(true);

                if (FlowSetTemplateLogicalRuleBehavior.SyncRuleOutputs(rule))
                {
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), el, ObjectGraphSerializer.Serialize(rule));
                }
            }
            else if (el.BehaviorType == typeof(FlowSetDataReturnRuleBehavior).FullName)
            {
                // Data-return rules keep true-path and false-path entries in their extra data.
                // These are cleared when they name paths that are not in DefinedOutcomePaths.
                var rule = el.GetObject<Rule>(true);
                if (this.ClearOutcomePathData(rule, OutcomePathData.TRUE_PATH_KEY) || this.ClearOutcomePathData(rule, OutcomePathData.FALSE_PATH_KEY))
                {
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), el, ObjectGraphSerializer.Serialize(rule));
                }
            }
            else if (el.BehaviorType == typeof(FlowSetMatrixRuleBehavior).FullName)
            {
                // Matrix rules get the same outcome-path clearing plus the logical output sync.
                // The rule is saved when a check reports a change.
                var rule = el.GetObject<MatrixRule>(true);
                if (this.ClearOutcomePathData(rule, OutcomePathData.TRUE_PATH_KEY) || this.ClearOutcomePathData(rule, OutcomePathData.FALSE_PATH_KEY) || FlowSetTemplateLogicalRuleBehavior.SyncRuleOutputs(rule))
                {
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), el, ObjectGraphSerializer.Serialize(rule));
                }
            }
        }

        /// <summary>
        /// Sets up the Compute Scoring rule if possible
        /// </summary>
        /// <returns>The element registration to use for the custom scoring flow. This will be null if the element does not exist and we cant create it.</returns>
        private ElementRegistration SetupCustomScoring()
        {
            // Returns null during an import session, for any usage other than Scoring, and for
            // Scoring with a strategy other than Custom. For example, Scoring with a non-Custom
            // strategy does nothing here.
            if (ObjectsImporter.IsInImportSession || this.UsageType != FlowSetTemplateUsage.Scoring || (this.UsageType == FlowSetTemplateUsage.Scoring && this.ScoringStrategy != FlowSetTemplateScoringStrategy.Custom))
            {
                return null;
            }

            Flow scoringFlow = null;
            // Looked up by this folder's id. When none exists, a new registration is created with
            // a Guid id and the name "Compute Scoring " plus the folder name.
            var computeScoringFlowReg = RuleSetUtility.GetComputeScoringFlow(this.EntityId);
            if (computeScoringFlowReg == null)
            {
                scoringFlow = new Flow();
                scoringFlow.SetFlowBehaviorType(typeof(ComputeScoringFlowBehavior));
                computeScoringFlowReg = new ElementRegistration();
                computeScoringFlowReg.ElementAttribute = new ElementType[] { ElementType.Flow };
                computeScoringFlowReg.EntityFolderID = this.EntityId;
                computeScoringFlowReg.ComponentRegistrationId = Guid.NewGuid().ToString();
                computeScoringFlowReg.EntityName = "Compute Scoring " + this.GetEntity().EntityName;

                foreach (var existingStep in scoringFlow.Steps)
                {
                    scoringFlow.RemoveStep(existingStep);
                }

                // A new scoring flow gets only a start step and an end step whose single output is
                // a decimal "Score". The logic in between is left to the flow's editor.
                var startStep = new FlowStep(new StartStep()) { X = 100, Y = 100 };
                var endStep = new FlowStep(new EndStep()) { X = 100, Y = 400 };
                (endStep.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] {
                    new EndStepDataDescription()
                    {
                        Name = "Score",
                        Type = new QuameVex(typeof(decimal)),
                    }
                };
                scoringFlow.AddStep(startStep);
                scoringFlow.AddStep(endStep);

                computeScoringFlowReg.InputData = scoringFlow.InputData;
                computeScoringFlowReg.OutcomeData = scoringFlow.OutcomeScenarios;
                // First save of a new scoring flow. It is saved again below once its inputs are
                // set.
                ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), computeScoringFlowReg, WritableHelper.Write(scoringFlow));
            }

            // Existing scoring flows are loaded from the flow engine. A flow created just above is
            // used as is.
            if (scoringFlow == null)
            {
                scoringFlow = FlowEngine.LoadFlowByID(computeScoringFlowReg.ComponentRegistrationId, true, true, false);
            }


            // Inputs are the declared rule-set inputs plus a list input "ScoringResults" typed
            // with the run-result type. For example, inputs Applicant and Amount give Applicant,
            // Amount, ScoringResults.
            scoringFlow.Input = (this.FlowInputs ?? Array.Empty<FlowInputDataDescription>()).Select(fi => new FlowInputDataDescription(fi.Name, fi.IsList, fi.CanBeNull, fi.Type))
                .Concat(new FlowInputDataDescription[]{
                    new FlowInputDataDescription("ScoringResults", true, false, new QuameVex(this.GetReturnType()))
                }).ToArray();

            computeScoringFlowReg.InputData = scoringFlow.InputData;
            computeScoringFlowReg.OutcomeData = scoringFlow.OutcomeScenarios;
            // Saved on every call, so the scoring flow's signature tracks input and return-type
            // changes.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), computeScoringFlowReg, WritableHelper.Write(scoringFlow));

            return computeScoringFlowReg;
        }

        /// <summary>
        /// Creates the return type that will be used from the UI. Can be called repeatedly to update a return type
        /// </summary>
        private void CreateReturnType()
        {
            // Does nothing unless usage is DataReturn and the output type resolves. In that case
            // GetReturnType's retry finds nothing and returns null.
            if (this.UsageType == FlowSetTemplateUsage.DataReturn && TypeUtilities.FindTypeByFullName(this.RuleOutputType.GetTypeName(), true) != null)
            {

                var da = DataStructureService.GetDataStructureByName(this.RuleOutputType.GetTypeName());
                var returnType = TypeUtilities.FindTypeByFullName(this.RuleOutputType.GetTypeName(), true);
                // C# source for an empty subclass of BaseFlowSetRunResult closed over the output
                // type. For output type Acme.Loan it declares
                // Decisions.FlowSets.Results.LoanRunResult.
                var result = @"
                    using System;
                    using Decisions.FlowSets;
                    using System.Runtime.Serialization;
                    using TorveNor.Design.ConfigurationStorage.Attributes;

                    namespace " + "Decisions.FlowSets.Results" + @"
                    {
                        [Writable]
                        [DataContract]
                        public class " + $"{returnType.Name}" + "RunResult: BaseFlowSetRunResult<" + $"{returnType.FullName}" + @">
                        {
                        }
                    }
                ";
                // Merges a file named "<TypeName>RunResult.cs" into the "FlowSetCode" code bucket,
                // tagged with the data structure's type names when one was found. Repeated calls
                // therefore update the same file.
                CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "FlowSetCode", new TorveNor.Data.DataTypes.FileData[] { new TorveNor.ServiceLayer.Services.CodeBucket.CodeFileData($"{returnType.Name}" + "RunResult.cs", System.Text.Encoding.UTF8.GetBytes(result), da?.GetType().FullName, da?.DataTypeFullName) }, new TorveNor.ServiceLayer.Services.CodeBucket.AbstractAssemblyReference[0], TorveNor.ServiceLayer.Services.CodeBucket.BucketUpdateType.Merge, new string[0], true, false, true);
                // Registers the generated class by its full name, so type lookups can find it when
                // GetReturnType scans again.
                TypeUtilities.RegisterNativeType($"{"Decisions.FlowSets.Results"}.{returnType.Name}" + "RunResult", false);
            }

        }

        /// <summary>
        /// This will return the type to be used for the return type in this ruleset
        /// </summary>
        public Type GetReturnType()
        {
            // The first attempt uses a cached match or a scan of existing subclasses. Code is
            // generated only when that finds nothing.
            var returnType = this.GetReturnTypeInternal();

            if (returnType == null)
            {
                // Generation only succeeds for DataReturn usage. For other usages a missing match
                // still produces null after the retry.
                this.CreateReturnType();
                returnType = this.GetReturnTypeInternal();
            }

            if (returnType == null)
            {
                return null;
            }
            // Returns the run-result subclass itself, not the output type. For a Boolean output
            // this is whichever AbstractFlowSetReturn subclass reports Boolean as its return type.
            return returnType.GetType();
        }

        // Finds the AbstractFlowSetReturn subclass whose GetReturnType equals the rule set's
        // output type and returns a new instance of it, or null. The match is cached per output
        // type across all instances.
        private AbstractFlowSetReturn GetReturnTypeInternal()
        {
            // An unresolvable output type name is an error rather than a null result, so callers
            // such as SyncAllFlows stop here.
            var type = TypeUtilities.FindTypeByFullName(this.RuleOutputType.GetTypeName(), true);

            if (type == null)
            {
                throw new Exception("could not find type " + this.RuleOutputType.GetTypeName());
            }

            // cache the lookup of the proper subclass for output type
            string typeName = null;
            // A cached name that no longer resolves to a type falls through to the full scan,
            // which then overwrites the cache entry.
            if (mapToOutputTypeNames.TryGetValue(type, out typeName))
            {
                var t = TypeUtilities.FindTypeByFullName(typeName, true);
                if (t != null)
                {
                    return Activator.CreateInstance(t) as AbstractFlowSetReturn;
                }
            }

            AbstractFlowSetReturn instance = null;

            // Every public subclass is instantiated once during the scan. This happens only on a
            // cache miss for the output type.
            var allRunResults = TypeUtilities.FindAllPublicTypes(typeof(AbstractFlowSetReturn));

            foreach (var type2 in allRunResults)
            {
                instance = Activator.CreateInstance(type2) as AbstractFlowSetReturn;
                if (instance != null)
                {
                    // The first subclass whose reported return type matches wins, in the order
                    // FindAllPublicTypes yields them. Non-matching instances are discarded.
                    if (type == instance.GetReturnType())
                    {
                        break;
                    }
                    else
                    {
                        instance = null;
                    }
                }
            }
            // No match leaves the cache untouched, so the next call scans again. This lets
            // GetReturnType pick up a newly generated class.
            if (instance == null)
            {
                return null;
            }

            // The concurrent dictionary's indexer stores or replaces the entry without locking,
            // and later lookups for this output type skip the scan.
            mapToOutputTypeNames[type] = instance.GetType().FullName;

            return instance;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null check so that it cannot become null
            // between the check and the call if a subscriber is removed concurrently.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged == null)
                return;
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // The IBeforeWrite and IReadComplete hooks run the same handlers as BeforeSave and
        // AfterRead. ReadComplete does not run SetupCustomScoring.
        public void BeforeWrite() => this.BeforeWriteHandler();

        public void ReadComplete() => this.AfterReadHandler();

        // Builds the execution-time configuration: properties are copied first, then the name,
        // return type, rule-set id, custom scoring flow and root execution unit are filled in.
        public RuleSetConfigurationData ToRuleSetConfigData()
        {
            var data = new RuleSetConfigurationData();

            // Runs first, so the explicit assignments below take precedence over any property that
            // DataUtilities.CopyProperties set on the same members.
            DataUtilities.CopyProperties(this, data);
            data.Name = this.GetEntity().EntityName;
            data.ReturnType = this.GetReturnType();
            // The rule-set id is the owning folder's id. It is used both to find the scoring flow
            // and to gather the initial data.
            data.RuleSetId = this.GetEntity<Folder>().FolderID;

            // Custom scoring needs a compute-scoring flow. An existing one is used; otherwise one
            // is created on demand.
            if (this.UsageType == FlowSetTemplateUsage.Scoring && this.scoringStrategy == FlowSetTemplateScoringStrategy.Custom)
            {
                var computeScoringFlow = RuleSetUtility.GetComputeScoringFlow(data.RuleSetId);
                if (computeScoringFlow == null)
                {
                    // SetupCustomScoring returns null during an import session, which ends here
                    // with a LoggedException instead of a partial configuration.
                    computeScoringFlow = this.SetupCustomScoring();
                    if (computeScoringFlow == null)
                    {
                        throw new LoggedException("Could not find custom calculation rule");
                    }
                }
                data.CustomScoringFlow = computeScoringFlow.ComponentRegistrationId;
            }

            // Gathered last, because it receives the already filled configuration.
            data.RootExecutionUnit = RuleSetUtility.GatherInitialData(data.RuleSetId, data);

            return data;
        }
        #endregion


        // Always true, so the sample display data sent by DefaultSampleSetId always reports that
        // sample sets can be loaded.
        [PropertyHidden]
        public bool CanLoadSampleSet { get { return true; } }

        // Routes through DefaultSampleSetId, so a client event is sent only when the id actually
        // changes.
        public void SetSampleSet(string reportId)
        {
            this.DefaultSampleSetId = reportId;
        }

        #endregion

        #region IDataInputDesigner

        // Creates an empty surface on first use, so callers never get null. Every input-related
        // property reads and writes through this one instance.
        public DataDesignerSurface GetInputDataDesign()
        {
            if (this.designerSurface == null)
            {
                this.designerSurface = new DataDesignerSurface();
            }

            return this.designerSurface;
        }

        // The order matters: the surface is installed first, the inputs are re-declared from it,
        // then this data is stored. SyncAllFlows runs last, so the run flow and scoring flow are
        // rebuilt from the inputs just saved.
        public void SaveInputDataDesign(DataDesignerSurface design)
        {
            this.designerSurface = design;
            // Passes through the FlowInputs setter, which refreshes the surface's diagrams from
            // its own descriptions and raises the input change events.
            this.SetDeclaredInputData(design.GetDataDescriptions());
            this.Store();
            // Every save of the input design triggers a full sync of all nested rule-set folders
            // and their generated flows.
            this.SyncAllFlows();
        }

        // The designer title is the folder's entity name followed by " : Input Data".
        public string GetInputDataDesignerTitle()
        {
            return this.GetEntity().EntityName + " : Input Data";
        }

        // Always reports None, whatever the folder's settings.
        public EditInputsType GetEditInputsType()
        {
            return EditInputsType.None;
        }

        // Splits the folder's full path on '/'. For example, "Rules/Loans/Checks" gives ["Rules",
        // "Loans", "Checks"].
        public string[] GetEntityPath()
        {
            return this.FolderFullPath.Split('/') ?? new string[0];
        }
        #endregion
    }
}
