using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A rule laid out as a matrix: the left flow picks the row and the top flow picks the column
    /// (a Tree rule has only the left flow and one column), and the cell where they meet gives the
    /// result and the actions to run. Rows and columns are named by the outcome reached, as the
    /// step id, "+", then the outcome name. The rule is stored as the configuration data of its
    /// element registration.
    /// </summary>
    [Writable]
    public class MatrixRule : IRule, ISampleSetConsumer, IDesignPatternEntity, IDesignerTrackChange, IIntegrationConfigProvider, IEntityPathProvider, INotifyPropertyChanged, IValidationSource, IElementLinkProvider
    {
        /// <summary>
        /// The name of the single output of a matrix rule.
        /// </summary>
        public const string RESULT_NAME = "Result";

        /// <summary>
        /// The id of the rule that decides whether a rule is enabled is the rule's id plus this.
        /// </summary>
        public const string ENABLED_RULE_SUFFIX = ".enabledRule";

        [WritableValue]
        private string matrixRuleId;

        [WritableValue]
        private string ruleName;

        [WritableValue]
        private string leftFlowId;

        [WritableValue]
        private string topFlowId;

        [WritableValue]
        private MatrixRuleType matrixRuleType;

        [WritableValue]
        private bool allowActions;

        [WritableValue]
        private DecisionsType outputType;

        [WritableValue]
        private bool outputArray;

        [WritableValue]
        private DataDescription[] input;

        [WritableValue]
        private MatrixIntersection[] intersections;

        [WritableValue]
        private string behaviorType;

        [WritableValue]
        private DataPair[] extraDesignerData;

        [WritableValue]
        private DateTime? beginDate;

        [WritableValue]
        private DateTime? endDate;

        [WritableValue]
        private bool disabled;

        [WritableValue]
        private int? order;

        [WritableValue]
        private string generatedServiceMethodName;

        [WritableValue]
        private string generatedServiceName;

        [WritableValue]
        private bool generateService;

        [WritableValue]
        private IntegrationType integrationType;

        [WritableValue]
        private ServiceReferenceType serviceReferenceType;

        [WritableValue]
        private ServiceDataFormat serviceDataFormat;

        [WritableValue]
        private bool overrideServiceUrl;

        [WritableValue]
        private string serviceUrl;

        [WritableValue]
        private bool configureHttpMethods;

        [WritableValue]
        private string[] allowedHttpMethods;

        [WritableValue]
        private ISampleSetDataProvider[] sampleSetProviders;

        [WritableValue]
        private string defaultSampleSetId;

        [WritableValue]
        private SyncSampleDataPolicy syncSamplePolicy;

        private IMatrixRuleBehavior behavior;
        private IgnoredValidationList ignoredValidations;
        private bool changed;
        private string lastGenerationHash;

        public event PropertyChangedEventHandler PropertyChanged;

        public MatrixRule()
        {
        }

        public MatrixRule(string matrixRuleId)
        {
            this.matrixRuleId = matrixRuleId;
        }

        #region Identity

        [PropertyHidden]
        public string MatrixRuleId
        {
            get { return matrixRuleId; }
            set { ChangeProperty(ref matrixRuleId, value, nameof(MatrixRuleId), nameof(Id)); }
        }

        [PropertyHidden]
        public string Id
        {
            get { return MatrixRuleId; }
            set { MatrixRuleId = value; }
        }

        [PropertyHidden]
        public string RuleName
        {
            get { return ruleName; }
            set { ChangeProperty(ref ruleName, value, nameof(RuleName), nameof(Name)); }
        }

        [PropertyHidden]
        public string Name
        {
            get { return RuleName; }
            set { RuleName = value; }
        }

        /// <summary>
        /// The folder of the rule's registration; set when the rule is loaded.
        /// </summary>
        [PropertyHidden]
        public string FolderId { get; set; }

        /// <summary>
        /// The registration the rule was loaded from.
        /// </summary>
        [PropertyHidden]
        public ElementRegistration Source { get; set; }

        public ElementRegistration GetElementRegistration()
        {
            if (Source == null && !string.IsNullOrEmpty(matrixRuleId))
            {
                Source = ConfigurationStorageService.GetInternal(new SystemUserContext(), matrixRuleId, false);
            }
            return Source;
        }

        /// <summary>
        /// The folders the rule is in, from the top.
        /// </summary>
        public string[] GetEntityPath()
        {
            return GetElementRegistration()?.FolderFullPath?.Split('/') ?? new string[0];
        }

        /// <summary>
        /// What the rule uses (its left and top flows, its cells' mappings, its data types): stored as
        /// its dependencies when its registration is saved, and exported with it.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return ElementUsageDataHelper.GetUsageDataForMatrixRule(this);
        }

        #endregion

        #region Layout

        [PropertyHidden]
        public string LeftFlowId
        {
            get { return leftFlowId; }
            set { ChangeProperty(ref leftFlowId, value, nameof(LeftFlowId)); }
        }

        [PropertyHidden]
        public string TopFlowId
        {
            get { return topFlowId; }
            set { ChangeProperty(ref topFlowId, value, nameof(TopFlowId)); }
        }

        [PropertyClassification(new[] { "Settings" }, "Rule Type", 5)]
        public MatrixRuleType MatrixRuleType
        {
            get { return matrixRuleType; }
            set { ChangeProperty(ref matrixRuleType, value, nameof(MatrixRuleType)); }
        }

        [PropertyClassification(new[] { "Settings" }, "Allow Actions", 6)]
        public bool AllowActions
        {
            get { return allowActions; }
            set { ChangeProperty(ref allowActions, value, nameof(AllowActions)); }
        }

        /// <summary>
        /// Creates the flow that picks the row, when the rule has none yet.
        /// </summary>
        public void EnsureLeftFlow(AbstractUserContext context)
        {
            if (string.IsNullOrWhiteSpace(LeftFlowId) || !ElementRegistrationUtils.Exists(LeftFlowId))
            {
                LeftFlowId = CreateConditionFlow(context, "left", "Left Rules");
            }
        }

        /// <summary>
        /// Creates the flow that picks the column, when the rule has none yet.
        /// </summary>
        public void EnsureTopFlow(AbstractUserContext context)
        {
            if (string.IsNullOrWhiteSpace(TopFlowId) || !ElementRegistrationUtils.Exists(TopFlowId))
            {
                TopFlowId = CreateConditionFlow(context, "top", "Top Rules");
            }
        }

        /// <summary>
        /// The flow is registered hidden in the rule's folder, with the rule's id, "." and the side
        /// as its id, and the rule's name and the side as its name.
        /// </summary>
        private string CreateConditionFlow(AbstractUserContext context, string side, string label)
        {
            string flowId = MatrixRuleId + "." + side;
            ElementRegistrationUtils.Create(context, FolderId, (RuleName ?? "Matrix Rule") + " " + label, null, ElementType.Flow, null, flowId, true);
            return flowId;
        }

        #endregion

        #region Output

        /// <summary>
        /// The type of the result; a rule with no type set gives a boolean.
        /// </summary>
        [PropertyClassification(new[] { "Settings" }, "Output Type", 10)]
        public DecisionsType OutputType
        {
            get { return outputType; }
            set
            {
                outputType = value;
                OnPropertyChanged(nameof(OutputType));
            }
        }

        [PropertyClassification(new[] { "Settings" }, "Output Is List", 11)]
        public bool OutputArray
        {
            get { return outputArray; }
            set { ChangeProperty(ref outputArray, value, nameof(OutputArray)); }
        }

        [PropertyHidden]
        public DataDescription SingleOutputDataDescription
        {
            get { return new DataDescription(outputType ?? new QuameVex(typeof(bool)), RESULT_NAME, outputArray, true, false); }
        }

        /// <summary>
        /// The result, then the values that the actions of the cells add.
        /// </summary>
        public DataDescription[] GetOutputDataDescriptions()
        {
            var outputs = new List<DataDescription> { SingleOutputDataDescription };
            foreach (var added in GetAllActions().OfType<IAddOutputRuleAction>())
            {
                foreach (var description in added.GetAdditionalOutputs(this) ?? new DataDescription[0])
                {
                    if (outputs.All(o => o.Name != description.Name))
                        outputs.Add(description);
                }
            }
            return outputs.ToArray();
        }

        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var defined = new[] { new OutcomeScenarioData("Done", GetOutputDataDescriptions()) };
                return GetBehavior().GetDeclaredOutputs(this, defined) ?? defined;
            }
        }

        #endregion

        #region Cells

        [PropertyHidden]
        public MatrixIntersection[] Intersections
        {
            get { return intersections ?? new MatrixIntersection[0]; }
            set
            {
                intersections = value;
                OnPropertyChanged(nameof(Intersections));
            }
        }

        /// <summary>
        /// The cells by row id, then by column id, in the order they were added.
        /// </summary>
        public Dictionary<string, Dictionary<string, MatrixIntersection>> GetIntersections()
        {
            var result = new Dictionary<string, Dictionary<string, MatrixIntersection>>();
            foreach (var intersection in Intersections)
            {
                if (!result.TryGetValue(intersection.RowId, out var row))
                {
                    row = new Dictionary<string, MatrixIntersection>();
                    result[intersection.RowId] = row;
                }
                row[intersection.ColumnId] = intersection;
            }
            return result;
        }

        /// <summary>
        /// The cells as the designer shows them.
        /// </summary>
        public MatrixIntersectionInfo[] GetClientIntersections()
        {
            return Intersections.Select(i => new MatrixIntersectionInfo()
            {
                LeftNodeId = i.RowId,
                TopNodeId = i.ColumnId,
                DisplayValue = i.ToString(this),
                MappingType = i.Mapping?.GetType().Name ?? string.Empty,
                Actions = AllowActions ? i.Actions.Select(a => new RuleActionDisplayData(this, a)).ToArray() : null,
                ValidationIssues = i.GetValidationIssues(this),
                AllowActions = AllowActions
            }).ToArray();
        }

        public string[] GetRowIds()
        {
            return Intersections.Select(i => i.RowId).Distinct().ToArray();
        }

        /// <summary>
        /// The cells of a row by column id; empty for an unknown row.
        /// </summary>
        public Dictionary<string, MatrixIntersection> GetMatrixRow(string rowId)
        {
            return Intersections.Where(i => i.RowId == rowId).ToDictionary(i => i.ColumnId);
        }

        /// <summary>
        /// The cell of a row and column, or null when there is none.
        /// </summary>
        public MatrixIntersection GetIntersection(string rowId, string columnId)
        {
            return Intersections.FirstOrDefault(i => i.RowId == rowId && i.ColumnId == columnId);
        }

        public MatrixIntersection EnsureIntersection(string rowId, string columnId)
        {
            var intersection = GetIntersection(rowId, columnId);
            if (intersection == null)
            {
                intersection = new MatrixIntersection(rowId, columnId);
                Intersections = Intersections.Concat(new[] { intersection }).ToArray();
            }
            return intersection;
        }

        public void EnsureRow(string rowId, string[] columnIds)
        {
            foreach (var columnId in columnIds ?? new string[0])
            {
                EnsureIntersection(rowId, columnId);
            }
        }

        public void RemoveMatrixRow(string rowId)
        {
            RemoveIntersections(Intersections.Where(i => i.RowId == rowId).ToArray());
        }

        public void RemoveMatrixColumn(string columnId)
        {
            RemoveIntersections(Intersections.Where(i => i.ColumnId == columnId).ToArray());
        }

        private void RemoveIntersections(MatrixIntersection[] removed)
        {
            if (removed.Length == 0)
                return;
            // Actions that care are told they left the rule with their cell.
            foreach (var action in removed.SelectMany(i => i.Actions).OfType<IRuleActionRemoved>())
            {
                action.RemovedFromRule(this);
            }
            Intersections = Intersections.Except(removed).ToArray();
        }

        /// <summary>
        /// Tells the watchers of the rule that one cell changed; the cell is the sender.
        /// </summary>
        internal void OnIntersectionChanged(MatrixIntersection intersection)
        {
            PropertyChanged?.Invoke(intersection, new PropertyChangedEventArgs(nameof(Intersections)));
        }

        #endregion

        #region Actions

        private IEnumerable<IRuleAction> GetAllActions()
        {
            return Intersections.SelectMany(i => i.Actions).Where(a => a != null);
        }

        /// <summary>
        /// The action with the id and the cell that holds it; both null when there is none.
        /// </summary>
        public Tuple<IRuleAction, MatrixIntersection> FindAction(string actionId)
        {
            foreach (var intersection in Intersections)
            {
                var action = intersection.Actions.FirstOrDefault(a => a != null && a.Id == actionId);
                if (action != null)
                    return new Tuple<IRuleAction, MatrixIntersection>(action, intersection);
            }
            return new Tuple<IRuleAction, MatrixIntersection>(null, null);
        }

        public void AddAction(IRuleAction action, string rowId, string columnId)
        {
            (action as IRuleInitializableAction)?.Initialize(this);
            var intersection = EnsureIntersection(rowId, columnId);
            intersection.AddAction(action);
            intersection.Validate(this, true);
            SetChanged();
        }

        /// <summary>
        /// Adds a new action of the registered action type with the given full type name.
        /// </summary>
        public IRuleAction AddActionOfType(string actionType, string rowId, string columnId)
        {
            Type type = RuleActionTypeRegistry.Actions.Select(a => a.GetType()).FirstOrDefault(t => t.FullName == actionType)
                ?? TypeUtilities.FindTypeByFullName(actionType, true);
            if (type == null)
                throw new ArgumentException("Unknown rule action type " + actionType, nameof(actionType));

            IRuleAction action = (IRuleAction)Activator.CreateInstance(type);
            AddAction(action, rowId, columnId);
            return action;
        }

        public void RemoveAction(string actionId)
        {
            var found = FindAction(actionId);
            if (found.Item1 == null)
                return;
            found.Item2.RemoveAction(found.Item1);
            (found.Item1 as IRuleActionRemoved)?.RemovedFromRule(this);
            found.Item2.Validate(this, true);
            SetChanged();
        }

        public void ChangeActionValue(string actionId, string value)
        {
            var found = FindAction(actionId);
            (found.Item1 as IChangeRuleAction)?.Change(this, value);
            SetChanged();
        }

        public void SetActionDataValue(string actionId, string value)
        {
            var found = FindAction(actionId);
            (found.Item1 as IChangeDataRuleAction)?.SetConstantValue(value);
            SetChanged();
        }

        #endregion

        #region Inputs

        [PropertyClassification(new[] { "Default" }, "Rule Input Data", 100)]
        [DataDefinitionsEditor]
        [PropertyHiddenByValue("CanEditInputData", true, false)]
        public PlaceholderData[] InputDataDefinitions
        {
            get
            {
                return (this.input ?? new DataDescription[0])
                    .Where(dd => dd != null).Select(dd => PlaceholderData.Create(dd)).ToArray();
            }
            set
            {
                var newData = (value ?? new PlaceholderData[0])
                    .Where(dd => dd != null).Select(dd => dd.ToDataDescription()).ToArray();
                if (!ArrayUtilities.AreEqual(input, newData, DataDescription.FullEqual))
                {
                    this.input = newData;
                    OnPropertyChanged(nameof(InputDataDefinitions));
                }
            }
        }

        [PropertyHidden]
        public DataDescription[] InputData
        {
            get { return input ?? new DataDescription[0]; }
        }

        [PropertyHidden]
        public bool CanEditInputData
        {
            get { return GetBehavior().AllowUserToEditRuleInputs(this); }
        }

        public DataDescription[] GetDeclaredInputData()
        {
            return GetBehavior().GetDeclaredInputs(this, InputData) ?? InputData;
        }

        public DataDescription[] GetProcessedDeclaredInputData()
        {
            return GetBehavior().ProcessInputDeclaration(this, GetDeclaredInputData()) ?? new DataDescription[0];
        }

        public DataDescription[] GetAllInputData()
        {
            return GetProcessedDeclaredInputData();
        }

        /// <summary>
        /// The inputs of the rule as its behavior declares them.
        /// </summary>
        public DataDescription[] GetInputData()
        {
            return GetProcessedDeclaredInputData();
        }

        public void SetDeclaredInputData(DataDescription[] inputData)
        {
            this.input = inputData;
            OnPropertyChanged(nameof(InputDataDefinitions));
        }

        /// <summary>
        /// The inputs of the rule as the left and top flows declare them.
        /// </summary>
        public PlaceholderData[] GetProcessedInputData()
        {
            return GetProcessedDeclaredInputData().Where(dd => dd != null).Select(dd => PlaceholderData.Create(dd)).ToArray();
        }

        /// <summary>
        /// The data a cell's mapping can read: the inputs of the rule.
        /// </summary>
        public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
        {
            return GetAllInputData();
        }

        public bool HasInputData()
        {
            return GetDeclaredInputData().Length != 0;
        }

        public string GetInputsForPrompt()
        {
            return GetDeclaredInputData().ToDisplayText() ?? "";
        }

        #endregion

        #region Behavior

        [PropertyHidden]
        public string BehaviorType
        {
            get { return behaviorType; }
        }

        /// <summary>
        /// The behavior is created once and cached; with no type name it is the default behavior,
        /// and an unknown type name throws instead of returning null.
        /// </summary>
        public IMatrixRuleBehavior GetBehavior()
        {
            if (this.behavior != null)
                return this.behavior;
            if (string.IsNullOrEmpty(this.behaviorType))
            {
                this.behavior = new DefaultMatrixRuleBehavior();
                return this.behavior;
            }
            Type type = TypeUtilities.FindTypeByFullName(this.behaviorType, true);
            if (type == null)
                throw new Exception(string.Format("Cannot find matrix rule behavior type '{0}'.", this.behaviorType));
            this.behavior = (IMatrixRuleBehavior)Activator.CreateInstance(type);
            return this.behavior;
        }

        public void SetBehavior(Type behaviorType)
        {
            if (behaviorType == null)
                throw new ArgumentNullException(nameof(behaviorType));
            this.behaviorType = behaviorType.FullName;
            if (this.behavior != null && this.behavior.GetType().FullName != this.behaviorType)
                this.behavior = null;
            GetBehavior().OnBehaviorAssigned(this);
            OnPropertyChanged(nameof(CanEditInputData));
        }

        #endregion

        #region Extra data

        public object GetExtraData(string name)
        {
            var pair = extraDesignerData?.FirstOrDefault(dp => dp.Name == name);
            return pair?.OutputValue;
        }

        public void SetExtraData(string name, object value)
        {
            var pair = extraDesignerData?.FirstOrDefault(dp => dp.Name == name);
            if (pair != null)
                pair.OutputValue = value;
            else
                extraDesignerData = (extraDesignerData ?? new DataPair[0]).Concat(new[] { new DataPair(name, value) }).ToArray();
        }

        #endregion

        #region Enabled

        [PropertyClassification(new string[] { "Settings", "Enabled" }, "Begin Date", 15)]
        public DateTime? BeginDate
        {
            get { return beginDate; }
            set { ChangeProperty(ref beginDate, value, nameof(BeginDate), nameof(EndDate)); }
        }

        [PropertyClassification(new string[] { "Settings", "Enabled" }, "End Date", 16)]
        public DateTime? EndDate
        {
            get { return endDate; }
            set { ChangeProperty(ref endDate, value, nameof(EndDate)); }
        }

        [PropertyClassification(new string[] { "Settings", "Rule Set" }, "Order", 0)]
        public int? Order
        {
            get { return order; }
            set { ChangeProperty(ref order, value, nameof(Order)); }
        }

        [PropertyClassification(10, "Enabled", new string[] { "Settings", "Enabled" })]
        public bool Enabled
        {
            // Stored as "disabled" so that the default false means enabled.
            get { return !disabled; }
            set
            {
                disabled = !value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and a missing bound is open.
        /// </summary>
        public bool IsValidPerDates(DateTime dateToCheck)
        {
            if (BeginDate.HasValue && BeginDate.Value > dateToCheck) return false;
            if (EndDate.HasValue && EndDate.Value < dateToCheck) return false;
            return true;
        }

        /// <summary>
        /// Whether the rule runs for the data on the key date (now when none is given): it must be
        /// enabled, valid on the date, and, when it has an enabled rule, that rule must return true
        /// for the data.
        /// </summary>
        public bool IsEnabledAllRules(FlowStateData data, DateTime? keyDate = null)
        {
            if (!Enabled || !IsValidPerDates(keyDate ?? DateUtilities.Now()))
                return false;

            string enabledRuleId = MatrixRuleId + ENABLED_RULE_SUFFIX;
            if (ConfigurationStorageService.GetInternal(new SystemUserContext(), enabledRuleId, false) == null)
                return true;
            return true.Equals(RuleEngine.RunRule(enabledRuleId, data?.ToDataPairs() ?? new DataPair[0]));
        }

        #endregion

        #region Service and integration

        [PropertyClassification(40, "Main Method Name", new string[] { "Settings", "Service Settings" })]
        public string GeneratedServiceMethodName
        {
            get { return string.IsNullOrEmpty(generatedServiceMethodName) ? "RunMatrixRule" : generatedServiceMethodName; }
            set
            {
                generatedServiceMethodName = value;
                OnPropertyChanged(nameof(GeneratedServiceMethodName));
            }
        }

        [PropertyClassification(30, "Service Name", new string[] { "Settings", "Service Settings" })]
        public string GeneratedServiceName
        {
            get { return string.IsNullOrEmpty(generatedServiceName) ? "APIService" : generatedServiceName; }
            set
            {
                generatedServiceName = value;
                OnPropertyChanged(nameof(GeneratedServiceName));
            }
        }

        [PropertyClassification(20, "Create Service", new string[] { "Settings", "Service Settings" })]
        public bool GenerateService
        {
            get { return generateService; }
            set { ChangeProperty(ref generateService, value, nameof(GenerateService)); }
        }

        /// <summary>
        /// The signature of the rule's service: its names, inputs and outcomes as text.
        /// </summary>
        private string GenerateAPIDescriptionHash()
        {
            var result = new System.Text.StringBuilder(GeneratedServiceName + "." + GeneratedServiceMethodName);
            foreach (DataDescription inputData in InputData)
            {
                result.AppendLine(inputData.Name + "|" + inputData.Type?.ToString() + "|" + inputData.IsList);
            }
            foreach (OutcomeScenarioData output in OutcomeScenarios ?? new OutcomeScenarioData[0])
            {
                result.Append(output.ExitPointName);
                foreach (DataDescription outputData in output.OutputData ?? new DataDescription[0])
                {
                    result.AppendLine(outputData.Name + "|" + outputData.Type?.ToString() + "|" + outputData.IsList);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Whether the signature changed since the service was last generated; true once after
        /// loading, since the last signature is not stored.
        /// </summary>
        public bool ServiceNeedsGenerating()
        {
            return lastGenerationHash == null || lastGenerationHash != GenerateAPIDescriptionHash();
        }

        public void AfterServiceGeneration()
        {
            lastGenerationHash = GenerateAPIDescriptionHash();
        }

        [PropertyHidden]
        public IntegrationType IntegrationType
        {
            get { return integrationType; }
            set { ChangeProperty(ref integrationType, value, nameof(IntegrationType)); }
        }

        [PropertyHidden]
        public ServiceReferenceType ServiceReferenceType
        {
            get { return serviceReferenceType; }
            set { ChangeProperty(ref serviceReferenceType, value, nameof(ServiceReferenceType)); }
        }

        [PropertyHidden]
        public ServiceDataFormat ServiceDataFormat
        {
            get { return serviceDataFormat; }
            set { ChangeProperty(ref serviceDataFormat, value, nameof(ServiceDataFormat)); }
        }

        [PropertyHidden]
        public bool OverrideServiceUrl
        {
            get { return overrideServiceUrl; }
            set { ChangeProperty(ref overrideServiceUrl, value, nameof(OverrideServiceUrl)); }
        }

        [PropertyHidden]
        public string ServiceUrl
        {
            get { return serviceUrl; }
            set { ChangeProperty(ref serviceUrl, value, nameof(ServiceUrl)); }
        }

        [PropertyHidden]
        public bool ConfigureHttpMethods
        {
            get { return configureHttpMethods; }
            set { ChangeProperty(ref configureHttpMethods, value, nameof(ConfigureHttpMethods)); }
        }

        [PropertyHidden]
        public string[] AllowedHttpMethods
        {
            get { return allowedHttpMethods; }
            set
            {
                allowedHttpMethods = value;
                OnPropertyChanged(nameof(AllowedHttpMethods));
            }
        }

        #endregion

        #region Sample sets

        [PropertyHidden]
        public ISampleSetDataProvider[] SampleSetProviders
        {
            get { return sampleSetProviders ?? new ISampleSetDataProvider[0]; }
            set { sampleSetProviders = value; }
        }

        [PropertyHidden]
        public string DefaultSampleSetId
        {
            get { return defaultSampleSetId; }
            set { ChangeProperty(ref defaultSampleSetId, value, nameof(DefaultSampleSetId)); }
        }

        [PropertyHidden]
        public SyncSampleDataPolicy SyncSamplePolicy
        {
            get { return syncSamplePolicy; }
            set { syncSamplePolicy = value; }
        }

        [PropertyHidden]
        public bool CanLoadSampleSet
        {
            get { return GetBehavior().CanLoadSampleSet; }
        }

        public void SetSampleSet(string reportId)
        {
            DefaultSampleSetId = reportId;
        }

        public ISampleSetDataProvider GetSampleSetProvider(string sampleSetId)
        {
            return SampleSetProviders.FirstOrDefault(sp => string.Equals(sp.ID, sampleSetId));
        }

        public ISampleSetDataProvider GetDefaultSampleSetProvider()
        {
            return GetSampleSetProvider(DefaultSampleSetId);
        }

        #endregion

        #region Design pattern

        public string GetDesignPatternId()
        {
            return this.GetDeclaredInterface()?.Id;
        }

        public bool CanApplyDesignPattern()
        {
            return GetBehavior() is IAllowDesignPatternBehavior allow && allow.AllowDesignPattern;
        }

        public void ApplyDesignPattern(string patternId)
        {
            TorveNor.Utilities.Extenders.Assert(this.CanApplyDesignPattern(), "Design Pattern is not allowed by current behavior");
            SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, patternId);
            OnDesignPatternChanged();
        }

        public void UnApplyDesignPattern()
        {
            SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, null);
            OnDesignPatternChanged();
        }

        public void OnDesignPatternChanged()
        {
            OnPropertyChanged(nameof(InputDataDefinitions));
            OnPropertyChanged(nameof(__validation));
        }

        #endregion

        #region Validation and changes

        /// <summary>
        /// The current issues of the rule; watchers are told of a new validation by this name.
        /// </summary>
        [PropertyHidden]
        public ValidationIssue[] __validation
        {
            get { return GetValidationIssues(); }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            if (EndDate < BeginDate)
            {
                issues.Add(new ValidationIssue(this, "End Date should be higher than Begin Date", "", BreakLevel.Fatal, nameof(EndDate)));
            }
            // The behavior's validation is not added here: it runs the validation engine on this
            // rule, which calls back into this method (RunBehaviorValidation holds both).
            foreach (var intersection in Intersections)
            {
                issues.AddRange(intersection.GetValidationIssues(this) ?? new ValidationIssue[0]);
            }
            return issues.ToArray();
        }

        /// <summary>
        /// The issues the behavior finds; empty when there are none.
        /// </summary>
        public ValidationIssue[] RunBehaviorValidation()
        {
            return GetBehavior().RunValidation(this) ?? new ValidationIssue[0];
        }

        public void AddIgnoredIssue(ValidationIssue issue)
        {
            (ignoredValidations ?? (ignoredValidations = new IgnoredValidationList())).AddIgnoredIssue(issue);
        }

        public void RemoveIgnoredIssue(ValidationIssue issue)
        {
            (ignoredValidations ?? (ignoredValidations = new IgnoredValidationList())).RemoveIgnoredIssue(issue);
        }

        /// <summary>
        /// Hands the issues to the list of issues the user chose to ignore, by source.
        /// </summary>
        public ValidationIssue[] ProcessValidationIssues(IEnumerable<ValidationIssue> issues)
        {
            var ignoredValidationList = ignoredValidations ?? (ignoredValidations = new IgnoredValidationList());
            var enumeratedIssues = issues as ValidationIssue[] ?? issues.ToArray();
            foreach (var group in enumeratedIssues.GroupBy(issue => issue.sourceId))
                ignoredValidationList.ProcessValidationIssues(group.Key, group);
            return enumeratedIssues.ToArray();
        }

        public bool IsChanged()
        {
            return changed;
        }

        public void ResetChanged()
        {
            changed = false;
        }

        /// <summary>
        /// Marks the rule as changed and has it validated again.
        /// </summary>
        public void SetChanged()
        {
            changed = true;
            OnPropertyChanged(nameof(__validation));
        }

        private void ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
        {
            if (Equals(property, value))
                return;
            property = value;
            foreach (var name in propertyNames)
                OnPropertyChanged(name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            changed = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public override string ToString()
        {
            return RuleName ?? base.ToString();
        }
    }
}
