/*
 * Models one condition or group inside a rule, for both the designer and runtime evaluation. Steps
 * form a tree through ParentGroupId, which holds the Id of the enclosing AnyGroupStep or
 * AllGroupStep step. The InputData getter combines the wrapped step's inputs with the
 * output-override inputs the rule needs. Run resolves every mapped input into a dictionary, calls
 * the wrapped IRuleStep, then applies the truth-table and EvaluateWithNot inversions.
 * InitDisplayData builds the designer text: it takes the wrapped step's verb and value text, lets
 * the rule behavior rewrite it, and caches it per thread under Rule.Id + Id. Rule should be
 * assigned before TrueActions or FalseActions, because each action copies the current Rule when it
 * is added.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace TorveNor.Design.Flow
{
  /// <summary>
  /// A step counts as a group when its wrapped step is AnyGroupStep or AllGroupStep; any other
  /// wrapped step, or none, makes it a plain Step (see StepType).
  /// </summary>
  public sealed class RuleStep : AbstractFlowStep, IObjectEditorSource
  {
    /// <summary>
    /// Subject data the condition tests. Changing it to a different type discards the wrapped step
    /// (see the AnchorData setter).
    /// </summary>
    [WritableValue]
    private DataDescription anchorData;
    /// <summary>
    /// Either null, a SelectValueInputMapping or a RunConverterInputMapping; the AnchorDataMapping
    /// setter rejects any other type.
    /// </summary>
    [WritableValue]
    private IInputMapping anchorDataMapping;
    /// <summary>
    /// Raw user choice. The OverrideOutputValue getter honours it only when CanSetOverride holds,
    /// and truth tables ignore it entirely.
    /// </summary>
    [WritableValue]
    private bool overrideOutputValue;
    /// <summary>
    /// Empty or whitespace means the step sits at the root (see IsRoot).
    /// </summary>
    private string parentGroupId = string.Empty;
    /// <summary>
    /// ThreadStatic, so each thread starts with null here until GetDisplayData(true) creates its
    /// own dictionary. Keys are Rule.Id followed directly by the step Id, and nothing in this class
    /// removes entries.
    /// </summary>
    [ThreadStatic]
    internal static Dictionary<string, RuleStepDisplayData> displayDataCache;
    /// <summary>
    /// Null means no actions; the setter, ReadComplete and InitDisplayData all treat null as an
    /// empty array.
    /// </summary>
    [WritableValue]
    private RuleStep[] trueActions = (RuleStep[]) null;
    [WritableValue]
    private RuleStep[] falseActions = (RuleStep[]) null;
    /// <summary>
    /// When true, Run returns true without calling the wrapped step. In truth tables,
    /// OnPropertyChanged recomputes it from the mappings.
    /// </summary>
    [WritableValue]
    private bool isDisabled = false;
    /// <summary>
    /// Inverts the result as the last step of Run.
    /// </summary>
    [WritableValue]
    private bool evaluateWithNot = false;
    /// <summary>
    /// Name of the boolean input that InputData adds to truth-table steps that have no other
    /// inputs. Run and GetValueInfo read it, and SkipInternalInputMapping leaves it out.
    /// </summary>
    public static string EVALUATES_TRUE = "EvaluatesTrue";
    /// <summary>
    /// Placeholder anchor text used when no anchor mapping is set.
    /// </summary>
    public const string DATA_NOT_SELECTED_TEXT = "[Select Data Element]";
    public const string VERB_NOT_SELECTED_TEXT = "[Pick Verb]";
    public const string VALUE_NOT_SELECTED_TEXT = "[Configure]";
    /// <summary>
    /// Input name for the single outcome override of a DataReturnRule. GetDataDescriptionInfo,
    /// validation and the result helpers look it up by this name.
    /// </summary>
    internal const string TRUE_OVERRIDE_DATA_NAME = "Specified Outcome Data";
    /// <summary>
    /// Turns an output name into its override input name; for example, output "Total" becomes input
    /// "Specified Total".
    /// </summary>
    internal const string TRUE_OVERRIDE_MASK = "Specified {0}";
    public new static Log log = new Log("Rule Engine");
    private Rule rule = (Rule) null;
    /// <summary>
    /// Filled from InputMapping on the first Run and reused afterwards; nothing in this class sets
    /// it back to null.
    /// </summary>
    private IInputMapping[] runtimeInputMappings;
    /// <summary>
    /// Filled from InputData on the first Run, then replaced on each Run by the rule behavior's
    /// processed declaration.
    /// </summary>
    private DataDescription[] runtimeInputData;
    /// <summary>
    /// Null until IsEnumeratorChild first finds a Rule; after that it holds the answer, whether
    /// true or false.
    /// </summary>
    private bool? cachedIsEnumeratorChild;

    public RuleStep()
    {
    }

    /// <summary>
    /// Wraps the given IRuleStep as this step's wrapped step through the base constructor.
    /// </summary>
    public RuleStep(IRuleStep step)
      : base((object) step)
    {
    }

    /// <summary>
    /// Rule steps report no parent flow.
    /// </summary>
    protected override string GetParentFlowId() => string.Empty;

    [PropertyHidden]
    public override DesignerColor OverrideColor
    {
      get => base.OverrideColor;
      set => base.OverrideColor = value;
    }

    [PropertyHidden]
    public Rule Rule
    {
      get => this.rule;
      // Moves the PropertyChanged subscription from the old rule to the new one, so only the
      // current rule can raise CanSetOverride here. The equality check prevents subscribing twice
      // to the same rule.
      set
      {
        if (this.rule == value)
          return;
        if (this.rule != null)
          this.rule.PropertyChanged -= new PropertyChangedEventHandler(this.OnParentRulePropertyChanged);
        this.rule = value;
        if (this.rule == null)
          return;
        this.rule.PropertyChanged += new PropertyChangedEventHandler(this.OnParentRulePropertyChanged);
      }
    }

    private void OnParentRulePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only SetOutputValueForEndSteps matters, because CanSetOverride depends on it. Raising
      // CanSetOverride lets the PropertyHiddenByValue attribute on OverrideOutputValue be checked
      // again.
      if (this.rule != sender || e.PropertyName != "SetOutputValueForEndSteps")
        return;
      this.OnPropertyChanged("CanSetOverride");
    }

    [PropertyHidden]
    public RuleStep[] TrueActions
    {
      get => this.trueActions;
      // Unsubscribes from the old actions, then gives each new action this step's current Rule and
      // subscribes to it. TrueActions is raised even when the same array is assigned again.
      set
      {
        foreach (RuleStep oldAction in this.trueActions ?? new RuleStep[0])
          oldAction.PropertyChanged -= new PropertyChangedEventHandler(this.OnTrueActionPropertyChanged);
        this.trueActions = value;
        foreach (RuleStep trueAction in this.trueActions ?? new RuleStep[0])
        {
          trueAction.Rule = this.Rule;
          trueAction.PropertyChanged += new PropertyChangedEventHandler(this.OnTrueActionPropertyChanged);
        }
        this.OnPropertyChanged(nameof (TrueActions));
      }
    }

    private void OnTrueActionPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // Passes any change in a current true action up as a TrueActions change; senders that are no
      // longer in the array are ignored.
      if (!(sender is RuleStep) || !((IEnumerable<RuleStep>) (this.trueActions ?? new RuleStep[0])).Contains<RuleStep>((RuleStep) sender))
        return;
      this.OnPropertyChanged("TrueActions");
    }

    [PropertyHidden]
    public RuleStep[] FalseActions
    {
      get => this.falseActions;
      // Follows the same detach, assign-Rule and subscribe sequence as TrueActions, using the
      // false-action handler.
      set
      {
        foreach (RuleStep oldAction in this.falseActions ?? new RuleStep[0])
          oldAction.PropertyChanged -= new PropertyChangedEventHandler(this.OnFalseActionPropertyChanged);
        this.falseActions = value;
        foreach (RuleStep falseAction in this.falseActions ?? new RuleStep[0])
        {
          falseAction.Rule = this.Rule;
          falseAction.PropertyChanged += new PropertyChangedEventHandler(this.OnFalseActionPropertyChanged);
        }
        this.OnPropertyChanged(nameof (FalseActions));
      }
    }

    [PropertyHidden]
    public bool IsDisabled
    {
      get => this.isDisabled;
      set
      {
        // Like EvaluateWithNot below, this setter raises a change only when the value actually
        // differs.
        if (this.isDisabled == value)
          return;
        this.isDisabled = value;
        this.OnPropertyChanged(nameof (IsDisabled));
      }
    }

    [PropertyHidden]
    public bool EvaluateWithNot
    {
      get => this.evaluateWithNot;
      set
      {
        if (this.evaluateWithNot == value)
          return;
        this.evaluateWithNot = value;
        this.OnPropertyChanged(nameof (EvaluateWithNot));
      }
    }

    private void OnFalseActionPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // Mirror of OnTrueActionPropertyChanged for the false branch.
      if (!(sender is RuleStep) || !((IEnumerable<RuleStep>) (this.falseActions ?? new RuleStep[0])).Contains<RuleStep>((RuleStep) sender))
        return;
      this.OnPropertyChanged("FalseActions");
    }

    protected override DataDescription[] FlowInputData
    {
      // Without a Rule there are no flow inputs, so this returns null.
      get => this.Rule == null ? (DataDescription[]) null : this.Rule.InputData;
      set
      {
        // A null or empty value leaves the rule's input unchanged, so this setter cannot clear it.
        // Null entries are dropped, and each remaining entry is wrapped by
        // FlowInputDataDescription.Create.
        if (this.Rule == null || ArrayUtilities.IsEmpty<DataDescription>(value))
          return;
        this.Rule.Input = ((IEnumerable<DataDescription>) (value ?? new DataDescription[0])).Where<DataDescription>((Func<DataDescription, bool>) (dd => dd != null)).Select<DataDescription, FlowInputDataDescription>((Func<DataDescription, FlowInputDataDescription>) (dd => FlowInputDataDescription.Create(dd))).ToArray<FlowInputDataDescription>();
      }
    }

    [WritableValue]
    [PropertyHidden]
    public string ParentGroupId
    {
      get => this.parentGroupId;
      set
      {
        // IsRoot is derived from this value, so both change events are raised.
        if (!(this.parentGroupId != value))
          return;
        this.parentGroupId = value;
        this.OnPropertyChanged(nameof (ParentGroupId));
        this.OnPropertyChanged("IsRoot");
      }
    }

    [PropertyHidden]
    public override string Name
    {
      get => base.Name;
      set => base.Name = value;
    }

    [PropertyHidden]
    public override string Description
    {
      get => base.Description;
      set => base.Description = value;
    }

    /// <summary>
    /// Makes sure a list step owns a child AllGroup step, creating and adding one if none exists,
    /// and returns its Id. Group steps get an empty string. A non-list step loses the first
    /// AllGroup child it finds. InitDisplayData calls this, so building display data can add steps
    /// to the rule or remove them. Throws when the step has no Rule.
    /// </summary>
    private string EnsureListGroupId()
    {
      if (this.Rule == null)
        throw new InvalidOperationException("This step must be part of a Rule.");
      if (this.StepType != RuleStepType.Step)
        return string.Empty;
      bool isList = this.WrappedStep != null && this.WrappedStep is IListRuleStep;
      // Only the first AllGroup child with this step as parent is considered.
      RuleStep acceptanceGroup = ((IEnumerable<RuleStep>) this.Rule.GetStepsByParentId(this.Id, new RuleStepType?(RuleStepType.AllGroup))).FirstOrDefault<RuleStep>();
      if (isList)
      {
        if (acceptanceGroup == null)
        {
          acceptanceGroup = new RuleStep((IRuleStep) new AllGroupStep());
          acceptanceGroup.ParentGroupId = this.Id;
          this.Rule.AddStep(acceptanceGroup);
        }
        return acceptanceGroup.Id;
      }
      if (!isList && acceptanceGroup != null)
        this.Rule.RemoveStep(acceptanceGroup);
      return string.Empty;
    }

    /// <summary>
    /// Runs the validation engine on this step, drops null issues and stamps each remaining issue
    /// with this step's Id as its Source, so display data can tie it to the step.
    /// </summary>
    internal ValidationIssue[] ValidationIssues
    {
      get
      {
        ValidationIssue[] issues = ((IEnumerable<ValidationIssue>) (ValidationEngine.RunRulesOnObject((object) this) ?? new ValidationIssue[0])).Where<ValidationIssue>((Func<ValidationIssue, bool>) (i => i != null)).ToArray<ValidationIssue>();
        foreach (ValidationIssue validationIssue in issues)
          validationIssue.Source = this.Id;
        return issues;
      }
    }

    internal string GetVerbInfo()
    {
      // Covers both a missing wrapped step and one that is not an IRuleStep.
      if (!(this.WrappedStep is IRuleStep wrappedStep))
        return "[Pick Verb]";
      return wrappedStep.GetVerbInfo(this.InputMapping);
    }

    internal string GetValueInfo()
    {
      // Checked first, so a disabled step never shows its configured value. This line reads
      // Rule.IsTruthTable directly, so it needs a Rule.
      if (this.isDisabled)
        return this.Rule.IsTruthTable ? "--------------------" : "[do not consider]";
      if (!(this.WrappedStep is IRuleStep wrappedStep))
        return "[Configure]";
      string valueInfo = wrappedStep.GetValueInfo(this.InputMapping);
      // Only the first mapping is inspected for the two special cases below.
      ConstantInputMapping firstConstantMapping = ((IEnumerable<IInputMapping>) this.InputMapping).FirstOrDefault<IInputMapping>() as ConstantInputMapping;
      // A constant empty string is shown as a visible marker instead of blank text.
      if (firstConstantMapping != null && firstConstantMapping.Value is string && (string) firstConstantMapping.Value == "")
        return "[empty string]";
      // Used when the wrapped step gives no text and the first mapping is the internal
      // EVALUATES_TRUE constant. For example, a constant false shows "False", while a non-bool
      // constant shows "True".
      if (valueInfo == null && ArrayUtilities.IsNotEmpty<IInputMapping>(this.InputMapping) && firstConstantMapping != null && firstConstantMapping.InputDataName == RuleStep.EVALUATES_TRUE)
        return firstConstantMapping.Value is bool ? firstConstantMapping.Value.ToString() : "True";
      return valueInfo;
    }

    /// <summary>
    /// Works like GetValueInfo, but first resolves the mappings against the given runtime data, so
    /// the text shows actual values instead of mapping descriptions.
    /// </summary>
    internal string GetMappedValueInfo(TorveNor.Design.Flow.Mapping.FlowStateData data)
    {
      if (this.isDisabled)
        return "[do not consider]";
      if (!(this.WrappedStep is IRuleStep wrappedStep))
        return "[Configure]";
      IRuleStep ruleStep = wrappedStep;
      IInputMapping[] inputMappingArray = this.ConvertToConstantMappings(this.InputMapping, data);
      return ruleStep.GetValueInfo(inputMappingArray);
    }

    /// <summary>
    /// Returns an empty array when the wrapped step is not an IDataConsumer. A mapping is kept only
    /// if its InputDataName matches an input declared by the wrapped step itself, so override
    /// inputs that only this step declares are dropped. Each kept mapping is resolved through
    /// GetInputMappingValue.
    /// </summary>
    private ConstantInputMapping[] ConvertToConstantMappings(
      IInputMapping[] inputMappings,
      TorveNor.Design.Flow.Mapping.FlowStateData data)
    {
      if (!(this.WrappedStep is IDataConsumer wrappedStep))
        return new ConstantInputMapping[0];
      List<ConstantInputMapping> constantInputMappingList = new List<ConstantInputMapping>();
      foreach (IInputMapping mapping1 in inputMappings)
      {
        IInputMapping mapping = mapping1;
        DataDescription dataDescription = ((IEnumerable<DataDescription>) wrappedStep.InputData).FirstOrDefault<DataDescription>((Func<DataDescription, bool>) (dd => mapping.InputDataName == dd.Name));
        if (dataDescription != null)
          constantInputMappingList.Add(new ConstantInputMapping(true)
          {
            InputDataName = mapping.InputDataName,
            InputDataIsList = mapping.InputDataIsList,
            InputDataTypeName = mapping.InputDataTypeName,
            Value = this.GetInputMappingValue(data, (IDataConsumer) wrappedStep, dataDescription, mapping)
          });
      }
      return constantInputMappingList.ToArray();
    }

    /// <summary>
    /// True when the wrapped step has an editable value, or when this step declares any inputs,
    /// including the override and EVALUATES_TRUE inputs added by InputData.
    /// </summary>
    private bool GetHasValue()
    {
      if (!(this.WrappedStep is IRuleStep wrappedStep))
        return false;
      return wrappedStep.HasEditableValue || !ArrayUtilities.IsEmpty<DataDescription>(this.InputData);
    }

    [PropertyHidden]
    internal RuleStepType StepType
    {
      get
      {
        if (this.WrappedStep is AnyGroupStep)
          return RuleStepType.AnyGroup;
        return this.WrappedStep is AllGroupStep ? RuleStepType.AllGroup : RuleStepType.Step;
      }
    }

    [PropertyHidden]
    public DataDescription AnchorData
    {
      get => this.anchorData;
      // An equal value is ignored. Any value passes the check while the current anchor is null,
      // including null itself.
      set
      {
        if (this.anchorData != null && this.anchorData.Equals((object) value))
          return;
        bool? typeChanged;
        if (this.anchorData != null)
        {
          DecisionsType type = this.anchorData.Type;
          // The wrapped step is dropped when the old type is set and the new type differs. For
          // example, an old string anchor and a new int anchor clear it, and so does a null new
          // value, because Equals(null) is false.
          typeChanged = new bool?(type != null && !type.Equals((object) value?.Type));
        }
        else
          typeChanged = new bool?(false);
        if (typeChanged.GetValueOrDefault())
          this.WrappedStep = null;
        this.anchorData = value;
        this.OnPropertyChanged(nameof (AnchorData));
        // Only an IRuleStep receives the anchor. If it rejects the anchor with
        // NotSupportedException, the wrapped step is cleared instead.
        if (!(this.WrappedStep is IRuleStep wrappedStep))
          return;
        try
        {
          wrappedStep.AnchorData = this.anchorData;
        }
        catch (NotSupportedException)
        {
          this.WrappedStep = null;
        }
      }
    }

    [PropertyHidden]
    public IInputMapping AnchorDataMapping
    {
      get => this.anchorDataMapping;
      set
      {
        // Only reference equality is checked, so an equal but distinct mapping still goes through.
        if (this.anchorDataMapping == value)
          return;
        if (value != null && !(value is SelectValueInputMapping) && !(value is RunConverterInputMapping))
          throw new ArgumentOutOfRangeException("Only 'Select Value' and 'Run Converter Flow' input mappings are supported.", nameof (value));
        if (value == null)
        {
          this.anchorDataMapping = (IInputMapping) null;
          this.OnPropertyChanged(nameof (AnchorDataMapping));
        }
        else if (value is SelectValueInputMapping)
        {
          // A select-value mapping is not stored as given: AnchorDataPath builds a new one from
          // its DataPath, named "AnchorData", and resolves AnchorData.
          this.AnchorDataPath = ((SelectValueInputMapping) value).DataPath;
        }
        else
        {
          // A converter mapping is stored as given; AnchorData is left unchanged.
          RunConverterInputMapping converterInputMapping = (RunConverterInputMapping) (this.anchorDataMapping = value);
          this.OnPropertyChanged(nameof (AnchorDataMapping));
        }
      }
    }

    [PropertyHidden]
    public string AnchorDataPath
    {
      // Empty when there is no mapping or when the mapping is a converter.
      get => this.anchorDataMapping == null || !(this.anchorDataMapping is SelectValueInputMapping) ? string.Empty : ((SelectValueInputMapping) this.anchorDataMapping).DataPath;
      set
      {
        // Always replaces the mapping, even when the path is the same.
        this.anchorDataMapping = (IInputMapping) new SelectValueInputMapping()
        {
          DataPath = value,
          InputDataName = "AnchorData"
        };
        this.OnPropertyChanged(nameof (AnchorDataPath));
        this.OnPropertyChanged(nameof (AnchorDataMapping));
        // Without a Rule the anchor cannot be resolved, so AnchorData keeps its old value until
        // UpdateAnchorDataByPath runs.
        if (this.Rule == null)
          return;
        this.AnchorData = DataUtilities.GetDataDescription(RuleEngine.GetRuleStepInputs(this, (string) null), value, DataDescriptionType.Read);
      }
    }

    /// <summary>
    /// Resolves AnchorData again from the stored path against the rule step inputs. Does nothing
    /// when no path is stored, which includes converter mappings.
    /// </summary>
    internal void UpdateAnchorDataByPath()
    {
      if (string.IsNullOrEmpty(this.AnchorDataPath))
        return;
      this.AnchorData = DataUtilities.GetDataDescription(RuleEngine.GetRuleStepInputs(this, (string) null), this.AnchorDataPath, DataDescriptionType.Read);
    }

    protected override void WrappedStepChanged(object oldStep, object newStep)
    {
      // The back-references are set before AddedToRule, so that callback can already use Rule and
      // RuleStep.
      base.WrappedStepChanged(oldStep, newStep);
      if (this.WrappedStep is IRuleAwareStep wrappedStep)
      {
        wrappedStep.Rule = this.Rule;
        wrappedStep.RuleStep = this;
      }
      if (!(this.WrappedStep is IAddedToRule wrappedStep1))
        return;
      wrappedStep1.AddedToRule();
    }

    [PropertyHidden]
    internal bool IsLast => this.IsLastStepInGroup();

    /// <summary>
    /// A root step has no parent group; see ParentGroupId.
    /// </summary>
    [PropertyHidden]
    internal bool IsRoot => string.IsNullOrWhiteSpace(this.parentGroupId);

    /// <summary>
    /// Overrides can be set only on non-truth-table rules that have SetOutputValueForEndSteps
    /// turned on.
    /// </summary>
    [PropertyHidden]
    internal bool CanSetOverride => this.Rule != null && !this.Rule.IsTruthTable && this.Rule.SetOutputValueForEndSteps;

    /// <summary>
    /// The two PropertyHiddenByValue attributes hide this property whenever IsLast or
    /// CanSetOverride is false.
    /// </summary>
    [PropertyClassification(0, "Specify different outcome", new string[] {"Output Overrides"})]
    [PropertyHiddenByValue("IsLast", false, true)]
    [PropertyHiddenByValue("CanSetOverride", false, true)]
    public bool OverrideOutputValue
    {
      // Truth tables always report true. Other rules report the stored flag only while
      // CanSetOverride holds.
      get => this.Rule != null && this.Rule.IsTruthTable || this.CanSetOverride && this.overrideOutputValue;
      set
      {
        // Compares against the raw field, not the getter. InputData is raised too, because the
        // override adds inputs.
        if (this.overrideOutputValue == value)
          return;
        this.overrideOutputValue = value;
        this.OnPropertyChanged(nameof (OverrideOutputValue));
        this.OnPropertyChanged("InputData");
      }
    }

    public EditorInformation[] GetEditors()
    {
      // Without a wrapped step there are no editors at all.
      if (this.WrappedStep == null)
        return new EditorInformation[0];
      List<EditorInformation> editorInformationList = new List<EditorInformation>();
      if (this.WrappedStep is IDataConsumer)
      {
        DataDescription[] inputData = ((IDataConsumer) this.WrappedStep).InputData;
        // Works from the wrapped step's own inputs, not this.InputData, so the added override
        // inputs alone never add the mapping editor. Rule is dereferenced without a check here.
        DataDescription[] dataDescriptionArray = this.Rule.GetRuleBehavior().ProcessStepInputDeclaration(this, inputData);
        if (dataDescriptionArray != null && dataDescriptionArray.Length != 0)
          editorInformationList.Add((EditorInformation) new FlowStepEditorInformation()
          {
            EditorClassName = "Silverdark.Designers.Common.Mapping.Editors.ShowMappingEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
            EditorType = ObjectEditorType.AboveProperties,
            Name = "Show Mapping Editor",
            FlowSessionId = this.rule == null ? string.Empty : this.rule.EditSessionId,
            FlowId = this.rule == null ? string.Empty : this.rule.Id,
            FlowStepId = this.Id,
            IsFlow = false
          });
      }
      // Group steps get no property-grid editor.
      if (this.StepType == RuleStepType.Step)
        editorInformationList.Add(new EditorInformation()
        {
          EditorClassName = "Silverdark.Designers.Rules.Editors.ShowPropertyGridEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
          EditorType = ObjectEditorType.AboveProperties,
          Name = "Edit Properties"
        });
      return editorInformationList.ToArray();
    }

    [PropertyHidden]
    public override DataDescription[] InputData
    {
      get
      {
        // Without a Rule the base declarations are used as they are.
        DataDescription[] dataDescriptionArray = this.Rule != null ? this.Rule.GetRuleBehavior().ProcessStepInputDeclaration(this, base.InputData ?? new DataDescription[0]) : (base.InputData ?? new DataDescription[0]);
        List<DataDescription> dataDescriptionList = new List<DataDescription>((IEnumerable<DataDescription>) dataDescriptionArray);
        // Override inputs are added in two cases. The first is the last plain step of a
        // non-truth-table group whose override is on. The second is an AllGroup in a truth table
        // that sets output values. IsLast is false for groups, so the first case never applies to
        // a group.
        if (this.Rule != null && !this.Rule.IsTruthTable && this.Rule.SetOutputValueForEndSteps && this.IsLast && this.OverrideOutputValue || this.Rule != null && this.Rule.IsTruthTable && this.StepType == RuleStepType.AllGroup && this.Rule.SetOutputValueForEndSteps)
        {
          // A DataReturnRule gets one input of the rule's override type, which is a list when the
          // rule IsList.
          if (this.rule.RuleType == RuleType.DataReturnRule)
          {
            DataDescription dataDescription = new DataDescription(this.Rule.OverrideOutputType, "Specified Outcome Data", this.rule.IsList, true, false);
            // Attaches a custom editor only when the editor type is found among
            // FlowInputDataDescription.editors after InitValues.
            if (this.rule.UseCustomEditor && !string.IsNullOrWhiteSpace(this.rule.CustomEditorType))
            {
              FlowInputDataDescription.InitValues();
              if (FlowInputDataDescription.editors != null && FlowInputDataDescription.editors.ContainsKey(this.rule.CustomEditorType))
                dataDescription.EditorAttribute = (PropertyEditorAttribute) Activator.CreateInstance(FlowInputDataDescription.editors[this.rule.CustomEditorType]);
            }
            dataDescriptionList.Add(dataDescription);
          }
          else if (this.rule.RuleType == RuleType.MultipleDataRule || this.rule.RuleType == RuleType.MultipleDataRuleValueOutput)
          {
            int index = 0;
            foreach (DataDescription outputDataDescription in this.rule.MultipleOutputDataDescriptions ?? new DataDescription[0])
            {
              if (outputDataDescription.IsValid())
              {
                // Works on a clone, so renaming does not change the rule's own output description.
                DataDescription dataDescription = outputDataDescription.CloneData();
                dataDescription.Name = string.Format("Specified {0}", (object) dataDescription.Name);
                dataDescription.DisplayName = StringUtils.SplitCamelCaseString(dataDescription.Name, true);
                dataDescription.Categories = new string[1]
                {
                  "Output Overrides"
                };
                dataDescription.SortIndex = index += 10;
                dataDescriptionList.Add(dataDescription);
              }
            }
          }
        }
        // A truth-table step with no inputs gets a boolean EVALUATES_TRUE input, so its cell has a
        // value to map. Run uses that value to invert the result.
        if (dataDescriptionList.Count == 0 && this.rule != null && this.rule.IsTruthTable)
          dataDescriptionList.Add(new DataDescription(typeof (bool), RuleStep.EVALUATES_TRUE));
        return dataDescriptionList.ToArray();
      }
    }

    private bool IsLastStepInGroup()
    {
      // True only for a plain step with a parent that is the last plain step under that parent, in
      // Rule.Steps order. Group siblings are ignored, and root steps are never last.
      return this.Rule != null && !string.IsNullOrEmpty(this.ParentGroupId) && this.StepType == RuleStepType.Step && this == ((IEnumerable<RuleStep>) this.Rule.Steps).Where<RuleStep>((Func<RuleStep, bool>) (step => step != null && step.StepType == RuleStepType.Step && step.ParentGroupId == this.ParentGroupId)).LastOrDefault<RuleStep>();
    }

    private bool HasEitherBlockSibling()
    {
      // True when a plain step shares its parent with at least one AnyGroup step. InitDisplayData
      // uses it to refuse result overrides for such steps.
      if (this.Rule == null || string.IsNullOrEmpty(this.ParentGroupId) || this.StepType != RuleStepType.Step || !(((IEnumerable<RuleStep>) this.Rule.Steps).FirstOrDefault<RuleStep>((Func<RuleStep, bool>) (step => step != null && step.StepType == RuleStepType.AnyGroup && step.ParentGroupId == this.ParentGroupId)) is RuleStep))
        return false;
      return true;
    }

    public override DataDescriptionInformation GetDataDescriptionInfo(
      DataDescription data)
    {
      // Puts the outcome override into the "Output Overrides" category with index 1; every other
      // input uses the base classification.
      return data.Name == "Specified Outcome Data" ? new DataDescriptionInformation(new string[1]
      {
        "Output Overrides"
      }, 1) : base.GetDataDescriptionInfo(data);
    }

    public override ValidationIssue[] GetValidationIssues()
    {
      List<ValidationIssue> validationIssueList = new List<ValidationIssue>((IEnumerable<ValidationIssue>) (base.GetValidationIssues() ?? new ValidationIssue[0]));
      // A missing wrapped step is fatal. Otherwise the wrapped step's own issues are added.
      if (this.WrappedStep == null)
        validationIssueList.Add(new ValidationIssue((object) this.Id, "No rule step selected", string.Empty, BreakLevel.Fatal));
      else if (this.WrappedStep != null)
        this.AddValidationIssues(validationIssueList, this.WrappedStep);
      if (this.WrappedStep != null && (this.StepType == RuleStepType.AllGroup || this.StepType == RuleStepType.AnyGroup) && this.Rule != null && ((IEnumerable<RuleStep>) (this.Rule.Steps ?? new RuleStep[0])).Where<RuleStep>((Func<RuleStep, bool>) (step => step != null && step.parentGroupId == this.Id)).Count<RuleStep>() == 0)
      {
        // The message uses the first three letters of the type, lowercased. For example, AllGroup
        // gives "An all rule should have at least one sub-rule".
        validationIssueList.Add(new ValidationIssue((object) this, string.Format("An {0} rule should have at least one sub-rule", (object) this.StepType.ToString().Substring(0, 3).ToLower()), string.Empty, BreakLevel.Warning));
      }
      IInputMapping[] inputMappingArray = this.InputMapping;
      if (inputMappingArray != null && inputMappingArray.Length != 0)
      {
        foreach (IInputMapping mapping in inputMappingArray)
          this.AddValidationIssues(validationIssueList, mapping);
      }
      else if (inputMappingArray == null)
        inputMappingArray = new IInputMapping[0];
      // Every declared input without a mapping is a fatal issue. The exception is the single
      // outcome override, which is required only when IsLast and OverrideOutputValue both hold.
      // "Specified ..." inputs for multiple outputs are always required.
      foreach (DataDescription dataDescription in ((IEnumerable<DataDescription>) (this.InputData ?? new DataDescription[0])).Where<DataDescription>((Func<DataDescription, bool>) (dd => FlowUtilities.GetMappingForInput(inputMappingArray, dd.Name) == null)))
      {
        if (this.IsLast && this.OverrideOutputValue || !(dataDescription.Name == "Specified Outcome Data"))
          validationIssueList.Add(new ValidationIssue("No mapping set for {0}.", new string[1]
          {
            dataDescription.Name
          })
          {
            Source = this.Id,
            Level = BreakLevel.Fatal,
            ReferenceProperty = dataDescription.Name
          });
      }
      if (this.Rule == null)
      {
        validationIssueList.Add(new ValidationIssue((object) this, "Rule step is not part of a rule.")
        {
          Level = BreakLevel.Fatal
        });
      }
      // A wrapped IFlowAwareValidationStep receives the collected issues and returns the final
      // list, so it can add issues or remove them.
      return this.WrappedStep == null || !(this.WrappedStep is IFlowAwareValidationStep wrappedStep) ? validationIssueList.ToArray() : wrappedStep.GetValidationIssues(validationIssueList.ToArray());
    }

    /// <summary>
    /// Evaluates one plain step and returns whether it matched. Group steps throw; a disabled step
    /// returns true without running.
    /// </summary>
    public bool Run(
      string ruleId,
      string ruleTrackingId,
      TorveNor.Design.Flow.Mapping.FlowStateData data)
    {
      // This text labels both the log line and the profiler scope. It uses Name, or else the
      // wrapped step's type name.
      string description = this.Name ?? (this.WrappedStep == null ? "Unknown Rule Step" : this.WrappedStep.GetType().Name);
      if (RuleStep.log.IsInfoEnabled)
        RuleStep.log.Info("[Starting Rule Step] " + description);
      // The using block disposes the profile scope even when an exception is thrown.
      using (TorveNor.Utilities.Profiler.ProfilerService.StartProfile(TorveNor.Utilities.Profiler.ProfilerType.RuleStep, description))
      {
        if (this.StepType != RuleStepType.Step)
          throw new InvalidOperationException("You can call this method only for IRuleStep steps.");
        if (this.isDisabled)
          return true;
        try
        {
          IRuleStep wrappedStep = (IRuleStep) this.WrappedStep;
          Dictionary<string, object> stepInputs = new Dictionary<string, object>();
          if (this.anchorDataMapping != null && wrappedStep.AnchorData != null)
          {
            if (stepInputs.ContainsKey(wrappedStep.AnchorData.Name))
              throw new Exception("anchor data has same value as a required input: " + wrappedStep.AnchorData.Name);
            // The anchor value comes from the anchor mapping, described by the wrapped step's
            // AnchorData. A data reference is unwrapped to its value, but no type conversion
            // happens here, unlike GetAnchorValue.
            object inputValue = this.anchorDataMapping.GetInputValue(wrappedStep, data, wrappedStep.AnchorData.Type, wrappedStep.AnchorData.IsList, wrappedStep.AnchorData.Name, (Stack) null);
            if (inputValue is AbstractDataReference)
              inputValue = (inputValue as AbstractDataReference).GetValue();
            stepInputs.Add(wrappedStep.AnchorData.Name, inputValue);
          }
          if (this.runtimeInputMappings == null)
            this.runtimeInputMappings = this.InputMapping;
          if (this.runtimeInputData == null)
            this.runtimeInputData = this.InputData;
          if (ArrayUtilities.IsNotEmpty<DataDescription>(this.runtimeInputData))
          {
            // The rule behavior processes the declaration again, and its result replaces the
            // cached declaration.
            this.runtimeInputData = this.Rule.GetRuleBehavior().ProcessStepInputDeclaration(this, this.runtimeInputData);
            if (this.runtimeInputData != null)
            {
              if (this.runtimeInputData.Length != 0)
              {
                foreach (DataDescription name in this.runtimeInputData)
                {
                  IInputMapping mappingForInput = FlowUtilities.GetMappingForInput(this.runtimeInputMappings, name.Name);
                  // Inputs with no mapping, an IgnoreInputMapping or a NullInputMapping are left
                  // out, so the wrapped step finds no key for them.
                  if (mappingForInput != null && !(mappingForInput is IgnoreInputMapping) && !(mappingForInput is NullInputMapping))
                  {
                    object mappingValue = this.GetInputMappingValue(data, this.WrappedStep as IDataConsumer, name, mappingForInput);
                    // A name that is already present, such as the anchor's name, throws instead of
                    // overwriting the value.
                    if (stepInputs.ContainsKey(name.Name))
                      throw new Exception("anchor data has same value as a required input: " + name.Name);
                    stepInputs.Add(name.Name, mappingValue);
                  }
                }
              }
            }
          }
          RuleStepExecutionData stepExecutionData = new RuleStepExecutionData(ruleId, this.Id, ruleTrackingId, stepInputs);
          stepExecutionData.AllData = data;
          bool result = wrappedStep.Run(stepExecutionData);
          object evaluatesTrue;
          // In a truth table, a cell whose EVALUATES_TRUE input resolves to false inverts the
          // result. For example, if the wrapped step returns true, the step returns false, so the
          // cell means "condition must not hold".
          if (this.rule != null && this.rule.IsTruthTable && stepInputs.TryGetValue(RuleStep.EVALUATES_TRUE, out evaluatesTrue) && evaluatesTrue is bool && !(bool) evaluatesTrue)
            result = !result;
          // EvaluateWithNot is applied after the truth-table flip. If both apply, they cancel out
          // and the wrapped step's result is returned.
          return this.isDisabled || !this.evaluateWithNot ? result : !result;
        }
        catch (Exception)
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Resolves the anchor through GetInputMappingValue, so the value is converted to the native
    /// type. Returns null when the wrapped step, the anchor mapping or the anchor description is
    /// missing. The hard cast throws when a non-IRuleStep is wrapped.
    /// </summary>
    internal object GetAnchorValue(TorveNor.Design.Flow.Mapping.FlowStateData data)
    {
      IRuleStep wrappedStep = (IRuleStep) this.WrappedStep;
      if (wrappedStep != null && this.anchorDataMapping != null && wrappedStep.AnchorData != null)
        return this.GetInputMappingValue(data, (IDataConsumer) wrappedStep, wrappedStep.AnchorData, this.anchorDataMapping);
      return null;
    }

    /// <summary>
    /// Gets the mapped value, unwraps data references and converts the value to the input's native
    /// type when the runtime type differs. A null value is returned without conversion. Run,
    /// GetMappedValueInfo and GetMappedOutputValue all resolve values through this method.
    /// </summary>
    internal object GetInputMappingValue(
      TorveNor.Design.Flow.Mapping.FlowStateData data,
      IDataConsumer consumer,
      DataDescription input,
      IInputMapping mapping)
    {
      if (input == null)
        throw new Exception("Input is null, contact support team.");
      Type nativeType = DataUtilities.GetNativeType(input);
      object inputValue = mapping.GetInputValue(consumer, data, input.Type, input.IsList, input.Name, (Stack) null);
      if (inputValue is AbstractDataReference)
        inputValue = (inputValue as AbstractDataReference).GetValue();
      if (inputValue != null && inputValue.GetType() != nativeType)
      {
        if (nativeType.IsArray)
        {
          ArrayList arrayList = new ArrayList();
          // For an array type, each element is converted to the element type and a typed array is
          // rebuilt. For example, a List<object> of {1L, 2L} for an int[] input becomes int[] {1,
          // 2} through DoConversion. A non-enumerable value yields an empty array.
          foreach (object element in (inputValue as IEnumerable) ?? new object[0])
            arrayList.Add(this.DoConversion(nativeType.GetElementType(), element, input.Name));
          inputValue = (object) arrayList.ToArray(nativeType.GetElementType());
        }
        else
          inputValue = this.DoConversion(nativeType, inputValue, input.Name);
      }
      return inputValue;
    }

    [PropertyHidden]
    public object MappedOutputValue => (object) true;

    internal object GetMappedOutputValue(
      TorveNor.Design.Flow.Mapping.FlowStateData data,
      object defaultResult)
    {
      // Returns the default when the rule exists but does not set output values, or when
      // OverrideOutputValue is false. That covers a missing Rule, because then CanSetOverride is
      // false.
      if (this.Rule != null && !this.Rule.SetOutputValueForEndSteps || !this.OverrideOutputValue)
        return defaultResult;
      IInputMapping inputMapping = (IInputMapping) null;
      RuleStep ruleStep = this;
      DataDescription dataDescription = (DataDescription) null;
      // Truth-table override inputs live on the parent AllGroup (see InputData), so a plain step
      // reads its mappings from the parent. If the parent is not found, no mapping is set and the
      // default is returned.
      if (this.Rule != null && this.Rule.IsTruthTable && this.StepType == RuleStepType.Step)
      {
        RuleStep stepById = this.Rule.GetStepById(this.ParentGroupId);
        if (stepById != null)
        {
          if (this.rule.RuleType == RuleType.MultipleDataRule)
          {
            // For a MultipleDataRule, the result is one composite "Result" value built by a
            // BuildDataInputMapping from the parent's filtered "Specified ..." mappings.
            dataDescription = new DataDescription((DecisionsType) new DecisionsDefinedType()
            {
              DefinitionId = "FlowOutcomes." + this.rule.GetMultipleDataTypeId(),
              Name = "FlowOutcomes." + this.rule.GetMultipleDataTypeId()
            }, "Result", false, false, false);
            ruleStep = stepById;
            inputMapping = (IInputMapping) new BuildDataInputMapping()
            {
              SubMappings = TorveNor.Design.Flow.Rule.DummyDataStep.FilterMappings(this.rule.MultipleOutputDataDescriptions, ruleStep.InputMapping, "Specified {0}", true)
            };
          }
          else
          {
            if (this.rule.RuleType == RuleType.MultipleDataRuleValueOutput)
            {
              // For value output, the method returns name and value pairs instead of one value.
              // Each value is resolved with the parent's "Specified ..." input, matched either by
              // the raw name or by the name with invalid characters stripped.
              List<DataPair> dataPairList = new List<DataPair>();
              ruleStep = stepById;
              foreach (IInputMapping mapping in TorveNor.Design.Flow.Rule.DummyDataStep.FilterMappings(this.Rule.MultipleOutputDataDescriptions, ruleStep.InputMapping, "Specified {0}", false))
                dataPairList.Add(new DataPair(mapping.InputDataName, ruleStep.GetInputMappingValue(data, (IDataConsumer) ruleStep.WrappedStep, ((IEnumerable<DataDescription>) ruleStep.InputData).FirstOrDefault<DataDescription>((Func<DataDescription, bool>) (dd => dd.Name == string.Format("Specified {0}", (object) mapping.InputDataName) || dd.Name == string.Format("Specified {0}", (object) StringUtils.StripInvalidCharactersFromVariableName(mapping.InputDataName)))), mapping)));
              return (object) dataPairList.ToArray();
            }
            // Otherwise the parent's single outcome override mapping is used, if it exists.
            inputMapping = FlowUtilities.GetMappingForInput(stepById.InputMapping ?? new IInputMapping[0], "Specified Outcome Data");
            ruleStep = stepById;
            if (inputMapping != null)
              dataDescription = ruleStep.GetDataDescriptionForMapping(inputMapping);
          }
        }
      }
      else if (this.rule != null && this.rule.RuleType == RuleType.MultipleDataRule)
      {
        dataDescription = new DataDescription((DecisionsType) new DecisionsDefinedType()
        {
          DefinitionId = "FlowOutcomes." + this.rule.GetMultipleDataTypeId(),
          Name = "FlowOutcomes." + this.rule.GetMultipleDataTypeId()
        }, "Result", false, false, false);
        inputMapping = (IInputMapping) new BuildDataInputMapping()
        {
          SubMappings = TorveNor.Design.Flow.Rule.DummyDataStep.FilterMappings(this.rule.MultipleOutputDataDescriptions, this.InputMapping, "Specified {0}", true)
        };
      }
      else
      {
        // Same pair building as the truth-table branch, but here ruleStep is this step itself.
        if (this.rule.RuleType == RuleType.MultipleDataRuleValueOutput)
        {
          List<DataPair> dataPairList = new List<DataPair>();
          foreach (IInputMapping mapping in TorveNor.Design.Flow.Rule.DummyDataStep.FilterMappings(this.Rule.MultipleOutputDataDescriptions, ruleStep.InputMapping, "Specified {0}", false))
          {
            DataDescription dataObject = ((IEnumerable<DataDescription>) ruleStep.InputData).FirstOrDefault<DataDescription>((Func<DataDescription, bool>) (dd => dd.Name == string.Format("Specified {0}", (object) mapping.InputDataName) || dd.Name == string.Format("Specified {0}", (object) StringUtils.StripInvalidCharactersFromVariableName(mapping.InputDataName))));
            object mappingValue = ruleStep.GetInputMappingValue(data, (IDataConsumer) ruleStep.WrappedStep, dataObject, mapping);
            dataPairList.Add(new DataPair(mapping.InputDataName, mappingValue));
          }
          return (object) dataPairList.ToArray();
        }
        inputMapping = FlowUtilities.GetMappingForInput(this.InputMapping ?? new IInputMapping[0], "Specified Outcome Data");
        if (inputMapping != null)
          dataDescription = ruleStep.GetDataDescriptionForMapping(inputMapping);
      }
      // Without a mapping, the caller's default result is returned.
      return inputMapping == null ? defaultResult : ruleStep.GetInputMappingValue(data, (IDataConsumer) ruleStep.WrappedStep, dataDescription, inputMapping);
    }

    public override void ReadComplete()
    {
      // Redoes the wiring that the WrappedStep and action setters perform: wrapped-step
      // back-references, action subscriptions and the action Rule. Handlers are added without
      // removing earlier ones, so this is meant to run once per load.
      base.ReadComplete();
      if (this.WrappedStep is IRuleAwareStep)
      {
        ((IRuleAwareStep) this.WrappedStep).Rule = this.Rule;
        ((IRuleAwareStep) this.WrappedStep).RuleStep = this;
      }
      foreach (RuleStep trueAction in this.trueActions ?? new RuleStep[0])
      {
        trueAction.PropertyChanged += new PropertyChangedEventHandler(this.OnTrueActionPropertyChanged);
        trueAction.Rule = this.Rule;
      }
      foreach (RuleStep falseAction in this.falseActions ?? new RuleStep[0])
      {
        falseAction.PropertyChanged += new PropertyChangedEventHandler(this.OnFalseActionPropertyChanged);
        falseAction.Rule = this.Rule;
      }
    }

    private IInputMapping[] SkipInternalInputMapping()
    {
      // Returns all mappings except the internal EVALUATES_TRUE one.
      return ((IEnumerable<IInputMapping>) (this.InputMapping ?? new IInputMapping[0])).Where<IInputMapping>((Func<IInputMapping, bool>) (im => im.InputDataName != RuleStep.EVALUATES_TRUE)).ToArray<IInputMapping>();
    }

    internal override void OnPropertyChanged(string propertyName)
    {
      base.OnPropertyChanged(propertyName);
      // Only InputMapping changes in truth-table rules trigger the check below. The IsDisabled
      // event raised by it does not match that name, so there is no recursion.
      if (this.rule == null || !this.rule.IsTruthTable || !(propertyName == "InputMapping"))
        return;
      IInputMapping[] inputMappingArray = this.SkipInternalInputMapping();
      // The step is disabled when it has no mappings, or when every remaining mapping is null or
      // an IgnoreInputMapping. For example, [Ignore] disables the step, while a lone
      // EVALUATES_TRUE mapping filters down to nothing and keeps it enabled.
      this.IsDisabled = this.InputMapping == null || this.InputMapping.Length == 0 || inputMappingArray.Length != 0 && ((IEnumerable<IInputMapping>) inputMappingArray).All<IInputMapping>((Func<IInputMapping, bool>) (im => im == null || im is IgnoreInputMapping));
    }

    public bool IsEnumeratorChild
    {
      get
      {
        // Once computed, the answer never changes, even if ParentGroupId or the tree changes
        // later.
        if (this.cachedIsEnumeratorChild.HasValue)
          return this.cachedIsEnumeratorChild.Value;
        // Returns false without caching when there is no Rule, so the answer can still be computed
        // once a Rule is set.
        if (this.Rule == null)
          return false;
        RuleStep stepById = this.Rule.GetStepById(this.ParentGroupId);
        // Walks up the parent chain through GetStepById until an IListRuleStep ancestor is found
        // or the chain ends.
        while (stepById != null)
        {
          if (stepById.WrappedStep is IListRuleStep)
          {
            this.cachedIsEnumeratorChild = new bool?(true);
            return this.cachedIsEnumeratorChild.Value;
          }
          stepById = this.Rule.GetStepById(stepById.ParentGroupId);
        }
        this.cachedIsEnumeratorChild = new bool?(false);
        return this.cachedIsEnumeratorChild.Value;
      }
    }

    internal RuleStepDisplayData GetDisplayData(bool cache = false)
    {
      Dictionary<string, RuleStepDisplayData> stepDisplayDataCache = RuleStep.displayDataCache;
      // The per-thread dictionary is created only when caching is requested.
      if (cache && stepDisplayDataCache == null)
      {
        stepDisplayDataCache = new Dictionary<string, RuleStepDisplayData>();
        RuleStep.displayDataCache = stepDisplayDataCache;
      }
      RuleStepDisplayData ruleStepDisplayData;
      // With cache false, this skips the lookup and builds fresh data each time without storing
      // it.
      if (cache && RuleStep.displayDataCache.TryGetValue(this.Rule.Id + this.Id, out ruleStepDisplayData))
        return ruleStepDisplayData;
      return this.InitDisplayData(stepDisplayDataCache, cache);
    }

    [PropertyHidden]
    internal RuleStepDisplayData DisplayData => this.GetDisplayData();

    /// <summary>
    /// Builds the full designer view of the step. Rule must be set, because several lines,
    /// including EnsureListGroupId, dereference it without checking.
    /// </summary>
    private RuleStepDisplayData InitDisplayData(
      Dictionary<string, RuleStepDisplayData> displayCache,
      bool cache)
    {
      RuleStepDisplayData ruleStepDisplayData = new RuleStepDisplayData();
      ruleStepDisplayData.Id = this.Id;
      ruleStepDisplayData.HasAnchor = this.AnchorData != null;
      ruleStepDisplayData.HasConverterFlow = false;
      ruleStepDisplayData.VerbInfo = this.GetVerbInfo();
      ruleStepDisplayData.HasVerb = this.WrappedStep is IRuleStep;
      ruleStepDisplayData.ValueInfo = this.GetValueInfo();
      ruleStepDisplayData.HasValue = this.GetHasValue();
      // Plain steps can set a result only when they are last in their group, the rule allows
      // overrides, they are not inside a list step, and no AnyGroup sibling exists.
      ruleStepDisplayData.CanSetRuleResultInfo = !this.HasEitherBlockSibling() && this.IsLast && this.CanSetOverride && !this.IsEnumeratorChild;
      // Root steps show the rule-level result info, present for the data-returning rule types.
      // Other steps use GetHasResultInfo and GetResultInfo.
      ruleStepDisplayData.HasRuleResultInfo = this.IsRoot && this.Rule != null ? this.Rule.RuleType == RuleType.DataReturnRule || this.Rule.RuleType == RuleType.MultipleDataRule || this.rule.RuleType == RuleType.MultipleDataRuleValueOutput : this.GetHasResultInfo();
      ruleStepDisplayData.RuleResultInfo = this.IsRoot && this.Rule != null ? this.Rule.GetTrueResultInfo() : this.GetResultInfo();
      ruleStepDisplayData.RuleFalseResultInfo = this.IsRoot && this.Rule != null ? this.Rule.GetFalseResultInfo() : string.Empty;
      ruleStepDisplayData.RuleFalseResult = this.IsRoot && this.Rule != null ? this.Rule.GetResult("{0} [False]") : (RuleResult) null;
      ruleStepDisplayData.RuleTrueResult = this.IsRoot && this.Rule != null ? this.Rule.GetResult("{0} [True]") : (RuleResult) null;
      ruleStepDisplayData.HasMultipleResultData = this.Rule.IsMultiOutcomes;
      ruleStepDisplayData.ParentGroupId = this.ParentGroupId;
      ruleStepDisplayData.StepType = this.StepType;
      ruleStepDisplayData.ValidationIssues = this.ValidationIssues;
      ruleStepDisplayData.IsIgnored = this.IsDisabled;
      ruleStepDisplayData.EvaluateWithNot = this.EvaluateWithNot;
      ruleStepDisplayData.IsListStep = this.WrappedStep is IListRuleStep;
      // This call can add or remove an AllGroup step in the rule (see EnsureListGroupId).
      ruleStepDisplayData.ListAllGroupId = this.EnsureListGroupId();
      ruleStepDisplayData.IsEnumeratorChild = this.IsEnumeratorChild;
      ruleStepDisplayData.RuleType = this.rule.RuleType;
      ruleStepDisplayData.OutputVisibility = this.rule.OutputVisibility;
      RuleStepDisplayData display = ruleStepDisplayData;
      // The editable fields are filled only when GetEditableInputData finds exactly one input with
      // a mapping; otherwise they stay null.
      Tuple<DataDescription, IInputMapping> editableInputData = this.GetEditableInputData();
      display.EditableDataType = (editableInputData != null ? editableInputData.Item1.Let<DataDescription, string>((Func<DataDescription, string>) (x => x.Type?.GetNameForIntersectionEditor(x.IsList))) : (string) null);
      display.EditableMappingType = this.GetEditableInputData()?.Item2?.GetType().Name;
      Tuple<DataDescription, IInputMapping> tuple = this.GetEditableInputData();
      display.EditableDataValue = (tuple != null ? tuple.Let<Tuple<DataDescription, IInputMapping>, string>((Func<Tuple<DataDescription, IInputMapping>, string>) (x => x.Item2?.GetStringValueForIntersectionEditor(x.Item1.Type, x.Item1.IsList))) : (string) null);
      RuleStepDisplayData ruleStepDisplayData1 = display;
      // Anchor text depends on the mapping type: the data path, the converter text, or the
      // placeholder when there is no mapping.
      switch (this.AnchorDataMapping)
      {
        case SelectValueInputMapping _:
          ruleStepDisplayData1.AnchorInfo = this.AnchorDataPath;
          break;
        case RunConverterInputMapping converterInputMapping:
          ruleStepDisplayData1.AnchorInfo = this.GetConverterAnchorInfo(converterInputMapping.ConverterFlowId ?? string.Empty);
          ruleStepDisplayData1.HasConverterFlow = true;
          break;
        default:
          ruleStepDisplayData1.AnchorInfo = "[Select Data Element]";
          break;
      }
      if (this.Rule != null)
      {
        // The rule behavior rewrites the default texts, including placeholders, as its last word
        // on subject, verb and predicate.
        ruleStepDisplayData1.AnchorInfo = this.rule.GetRuleBehavior().RewriteSubject(this.rule, ruleStepDisplayData1.AnchorInfo);
        ruleStepDisplayData1.VerbInfo = this.rule.GetRuleBehavior().RewriteVerb(this.rule, ruleStepDisplayData1.VerbInfo);
        ruleStepDisplayData1.ValueInfo = this.rule.GetRuleBehavior().RewritePredicate(this.rule, this.WrappedStep as IRuleStep, this.AnchorData, this.InputMapping, ruleStepDisplayData1.ValueInfo);
      }
      // Actions are shown for root steps, and for AllGroup columns of truth-table action rules.
      if (this.Rule != null && this.IsRoot || (this.Rule?.IsTruthTable ?? false) && this.StepType == RuleStepType.AllGroup && this.Rule?.RuleType == RuleType.ActionRule)
      {
        ruleStepDisplayData1.HasActions = true;
        ruleStepDisplayData1.TrueActions = ((IEnumerable<RuleStep>) (this.TrueActions ?? new RuleStep[0])).Select<RuleStep, RuleActionDisplayData>((Func<RuleStep, RuleActionDisplayData>) (s => new RuleActionDisplayData(s))).ToArray<RuleActionDisplayData>();
        ruleStepDisplayData1.FalseActions = ((IEnumerable<RuleStep>) (this.FalseActions ?? new RuleStep[0])).Select<RuleStep, RuleActionDisplayData>((Func<RuleStep, RuleActionDisplayData>) (s => new RuleActionDisplayData(s))).ToArray<RuleActionDisplayData>();
      }
      else
      {
        ruleStepDisplayData1.HasActions = false;
        ruleStepDisplayData1.TrueActions = ruleStepDisplayData1.FalseActions = (RuleActionDisplayData[]) null;
      }
      // Step results are listed for root steps, and for truth-table AllGroup steps, in
      // multi-outcome or DataReturnRule rules.
      if ((this.IsRoot || this.StepType == RuleStepType.AllGroup && this.Rule != null && this.Rule.IsTruthTable) && (this.Rule.IsMultiOutcomes || this.Rule.RuleType == RuleType.DataReturnRule))
        ruleStepDisplayData1.StepResults = this.GetStepResults();
      else
        ruleStepDisplayData1.StepResults = (RuleResult[]) null;
      // Stored only when caching was requested; otherwise the passed dictionary may be null.
      if (cache)
        displayCache[this.Rule.Id + this.Id] = ruleStepDisplayData1;
      return ruleStepDisplayData1;
    }

    /// <summary>
    /// Returns the single input and its mapping only when the step is enabled, declares exactly one
    /// input, has at least one mapping and has a mapping for that input. Otherwise it returns null.
    /// </summary>
    private Tuple<DataDescription, IInputMapping> GetEditableInputData()
    {
      Tuple<DataDescription, IInputMapping> editableInputData = null;
      if (!this.IsDisabled)
      {
        int? inputCount = this.InputData?.Length;
        int num = 1;
        int? mappingCount = inputCount.GetValueOrDefault() == num & inputCount.HasValue ? (this.InputMapping != null ? new int?(this.InputMapping.Length) : new int?()) : new int?();
        int length2 = 0;
        if (mappingCount.GetValueOrDefault() > length2 & mappingCount.HasValue)
        {
          IInputMapping mappingForInput = FlowUtilities.GetMappingForInput(this.InputMapping, this.InputData[0]);
          if (mappingForInput != null)
            editableInputData = Tuple.Create<DataDescription, IInputMapping>(this.InputData[0], mappingForInput);
        }
      }
      return editableInputData;
    }

    private bool GetHasResultInfo()
    {
      // True for truth-table AllGroup steps, or for steps with an active override that are not
      // inside a list step.
      return this.Rule.IsTruthTable && this.StepType == RuleStepType.AllGroup || this.CanSetOverride && this.OverrideOutputValue && !this.IsEnumeratorChild;
    }

    private string GetResultInfo()
    {
      // Text exists only for truth-table AllGroup steps, or for last steps outside list steps;
      // everything else gets an empty string.
      if (this.Rule != null && (this.Rule.IsTruthTable && this.StepType == RuleStepType.AllGroup || this.IsLast && !this.IsEnumeratorChild))
      {
        if (this.Rule.RuleType == RuleType.ActionRule)
          return "[not supported]";
        if (this.rule.RuleType == RuleType.LogicalRule)
          return "[true]";
        if (this.rule.RuleType == RuleType.DataReturnRule)
        {
          IInputMapping mappingForInput = FlowUtilities.GetMappingForInput(this.InputMapping ?? new IInputMapping[0], "Specified Outcome Data");
          return this.Rule.GetMappingAlias(mappingForInput);
        }
        // Lists each output with its mapping alias. For example, outputs A and B give "[A] aliasA,
        // [B] aliasB". With no outputs, it gives "[no mappings found]".
        if (this.rule.IsMultiOutcomes)
        {
          StringBuilder result = new StringBuilder();
          foreach (DataDescription outputDataDescription in this.rule.MultipleOutputDataDescriptions ?? new DataDescription[0])
          {
            string name = string.Format("Specified {0}", (object) outputDataDescription.Name);
            IInputMapping mappingForInput = FlowUtilities.GetMappingForInput(this.InputMapping ?? new IInputMapping[0], name);
            if (result.Length > 0)
              result.Append(", ");
            result.AppendFormat("[{0}] {1}", (object) outputDataDescription.Name, (object) this.Rule.GetMappingAlias(mappingForInput));
          }
          if (result.Length == 0)
            result.Append("[no mappings found]");
          return result.ToString();
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// A DataReturnRule yields one entry, and a multi-outcome rule yields one entry per output. An
    /// unmapped output still gets an entry, but with null mapping type and value. Entries use the
    /// plain output name, not the "Specified" input name.
    /// </summary>
    private RuleResult[] GetStepResults()
    {
      List<RuleResult> ruleResultList = new List<RuleResult>();
      if (this.Rule != null)
      {
        if (this.Rule.RuleType == RuleType.DataReturnRule)
        {
          IInputMapping mappingForInput = FlowUtilities.GetMappingForInput(this.InputMapping ?? new IInputMapping[0], "Specified Outcome Data");
          ruleResultList.Add(new RuleResult()
          {
            Name = "Specified Outcome Data",
            DataType = this.Rule.OverrideOutputType?.GetNameForIntersectionEditor(this.Rule.IsList),
            MappingType = mappingForInput?.GetType().Name,
            Value = mappingForInput?.GetStringValueForIntersectionEditor(this.Rule.OverrideOutputType, this.Rule.IsList),
            MappingText = this.Rule.GetMappingAlias(mappingForInput)
          });
        }
        else if (this.Rule.IsMultiOutcomes)
        {
          foreach (DataDescription outputDataDescription in this.rule.MultipleOutputDataDescriptions ?? new DataDescription[0])
          {
            string name = string.Format("Specified {0}", (object) outputDataDescription.Name);
            IInputMapping mappingForInput = FlowUtilities.GetMappingForInput(this.InputMapping ?? new IInputMapping[0], name);
            ruleResultList.Add(new RuleResult()
            {
              Name = outputDataDescription.Name,
              DataType = outputDataDescription.Type?.GetNameForIntersectionEditor(outputDataDescription.IsList),
              MappingType = mappingForInput?.GetType().Name,
              Value = mappingForInput?.GetStringValueForIntersectionEditor(outputDataDescription.Type, outputDataDescription.IsList),
              MappingText = this.Rule.GetMappingAlias(mappingForInput)
            });
          }
        }
      }
      return ruleResultList.ToArray();
    }

    /// <summary>
    /// The id is not used; every converter anchor shows the same fixed text.
    /// </summary>
    public string GetConverterAnchorInfo(string elementRegistrationId) => "[converter flow]";
  }
}
