/*
 * Wraps a runnable step object in a flow and holds its designer state (position, size, shape,
 * colour), simulation, caching, trigger and metric settings, and the output mappings that copy its
 * results into flow data. Start runs the step. It queues a metric statistic, runs the optional
 * unit test rule, fires before-triggers, builds inputs from the input mappings, and then either
 * produces a simulated outcome or calls RunStepInternal. RunStepInternal checks and fills the
 * result cache and hands the result to the flow engine, or starts an async step. OutcomeScenarios
 * builds the exit paths from the wrapped step plus optional extra paths. CheckMapping reconciles
 * stored output mappings against those paths and keeps dropped mappings in oldMappings so they can
 * be recovered later. Several derived values are cached in ScopedVariableContext under string keys
 * or in instance fields; ClearCaches and ClearCachedOutputMapping reset them.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Profiler.Heartbeat;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TorveNor.Design.Flow
{
  /// <summary>
  /// The category attributes group the step's properties in the editor and set their sort order by
  /// the leading number; the CategoryInDialog entries mark the Step Information, Outcomes, Testing
  /// and Simulation, Triggers and Business Metrics groups as collapsed and not shown in the dialog.
  /// </summary>
  [DoNotRegisterNativeType]
  [CategoryClassification(-11, new string[] { "Common Properties" })]
  [CategoryClassification(-10, new string[] { "Step Information" })]
  [CategoryClassification(1000, new string[] { "Advanced", "Business Metrics" })]
  [CategoryClassification(1000, new string[] { "Testing and Simulation" })]
  [CategoryClassification(1000, new string[] { "Outcomes" })]
  [CategoryInDialog(new string[] { "Step Information" }, InDialog = false, Collapsed = true)]
  [CategoryInDialog(new string[] { "Outcomes" }, InDialog = false, Collapsed = true)]
  [CategoryInDialog(new string[] { "Testing and Simulation" }, InDialog = false, Collapsed = true)]
  [CategoryInDialog(new string[] { "Testing and Simulation", "Triggers" }, InDialog = false, Collapsed = true)]
  [CategoryInDialog(new string[] { "Business Metrics" }, InDialog = false, Collapsed = true)]
  public sealed class FlowStep : AbstractFlowStep, IObjectEditorSource, IStep, IDataProducer, IFlowEntity, IObjectComparisonEquals, IExportable
  {
    private static Log log = new Log("FlowStep");
    // Backing field for MetricMetricDefinition; the getter may replace this object with the stored
    // copy fetched by its primary key, so it is not always the instance that was assigned.
    [WritableValue]
    private MetricDefinition metric;
    // Shared by every FlowStep to re-fetch metric definitions by primary key whenever
    // MetricMetricDefinition is read.
    internal static ORM<MetricDefinition> metricStatORM = new ORM<MetricDefinition>();
    // Used by StepError to delete the client statistic queued for a step that failed, matched by
    // its alternate id.
    private static ORM<ClientStatistic> clientStatOrm = new ORM<ClientStatistic>();

    // Exit path name added by OutcomeScenarios when both AllowPathNoDataAsOutcome and
    // AddPathForNoData are true.
    internal static string NO_DATA_PATH_NAME = "No Data Result";
    // Extra exit path for a step exposed as a rule whose single output may be null, so a null
    // return can take its own path.
    internal static string NO_DATA_ON_RULE_RETURN_PATH = "Not Specified";
    // Exit path added when AddPathForException is set; it carries the exception message, stack,
    // type and full trace as four string outputs.
    internal static string PATH_ON_EXCEPTION = "On Exception";
    // Name of the string output added to every scenario when OutputOutcomeName is set, so the
    // chosen path name is available as data.
    public static string OUTCOME_NAME = "OutcomePathName";
    // Shared empty seed list; Start copies it into a new list, so the shared instance itself is
    // not filled with data there.
    private static List<KeyValuePairDataStructure> EMPTYDATA = new List<KeyValuePairDataStructure>();

    // Leaves WrappedStep unset; members such as FlowStepType, ShapeType and GetEditors then return
    // their no-step placeholders.
    public FlowStep()
    {
    }

    // Wraps the given step, refusing any object that cannot be run or shown by a flow.
    public FlowStep(IStep step) : base(step)
    {
      // Each typeof(...).IsAssignableFrom(step.GetType()) test is the same as "step is ..."; the
      // step is accepted if it matches any one of the six interfaces, so a plain IStep that
      // implements none of them throws.
      if (!typeof(ISyncStep).IsAssignableFrom(step.GetType())
          && !typeof(IAsyncStep).IsAssignableFrom(step.GetType())
          && !typeof(IEvaluatedStep).IsAssignableFrom(step.GetType())
          && !typeof(ICatchOutcomeStep).IsAssignableFrom(step.GetType())
          && !typeof(IExceptionEvaluatedStep).IsAssignableFrom(step.GetType())
          && !typeof(IAnnotationStep).IsAssignableFrom(step.GetType()))
      {
        throw new ArgumentException("Step is not runnable.", "step");
      }
    }
    
    [WritableValue]
    internal string AttachedImageReferenceId { get; set; }

    // The getter keeps the metric in step with storage: a metric with a primary key is replaced by
    // its stored copy, or saved if it is not stored yet and passes validation.
    [PropertyClassification(0, "Metric Data", new string[] { "Advanced", "Business Metrics" })]
    public MetricDefinition MetricMetricDefinition
    {
      get
      {
        // A metric without a primary key is returned untouched, with no fetch or store.
        if (metric != null && metric.GetPrimaryKeyValue(false) != null)
        {
          // Fetching on every read means changes saved elsewhere to the same metric definition are
          // picked up by the step.
          MetricDefinition existingMetric = metricStatORM.Fetch(metric.GetPrimaryKeyValue(false), false, false);
          if (existingMetric != null)
          {
            metric = existingMetric;
          }
          else if (ValidationEngine.IsValid(metric))
          {
            metric.Store();
          }
        }
        return metric;
      }
      set
      {
        // Assigning a valid metric stores it at once; null or invalid values are kept in the field
        // only.
        metric = value;
        if (metric != null && ValidationEngine.IsValid(metric))
        {
          metric.Store();
        }
        OnPropertyChanged("MetricMetricDefinition");
      }
    }

    /// <summary>
    /// Get the editor(s) for this object.
    /// </summary>
    /// <returns>Array of editors.</returns>
    public EditorInformation[] GetEditors()
    {
      // With no wrapped step no editors are returned at all, not even Cut, Copy or Delete.
      if (WrappedStep == null)
      {
        return new EditorInformation[] { };
      }

      List<EditorInformation> editors = new List<EditorInformation>();

      // Whether mapping editors are offered depends on the wrapped step's own declarations, not on
      // this step's InputData, which adds simulation and cache key inputs.
      bool hasInputsOrOutputs = false;
      if (WrappedStep is IDataConsumer)
      {
        DataDescription[] inputs = ((IDataConsumer)WrappedStep).InputData;
        if (inputs != null && inputs.Length > 0)
        {
          hasInputsOrOutputs = true;
        }
      }

      // Outputs are only looked at when inputs did not already decide the question.
      if (!hasInputsOrOutputs)
      {
        if (WrappedStep is IDataProducer)
        {
          OutcomeScenarioData[] outputs = ((IDataProducer)WrappedStep).OutcomeScenarios;
          if (outputs != null && outputs.Length > 0)
          {
            hasInputsOrOutputs = true;
          }
        }
      }

      // The mapping editors appear only for steps that consume or produce data.
      if (hasInputsOrOutputs)
      {
        // Each editor carries the flow's edit session id, the flow id and this step's id; without
        // a flow the first two are empty strings.
        editors.Add(new FlowStepEditorInformation()
        {
          EditorClassName = "Silverdark.Designers.Common.Mapping.Editors.ShowMappingEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
          EditorType = ObjectEditorType.AboveProperties,
          Name = "Show Mapping Editor",
          FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
          FlowId = flow == null ? string.Empty : flow.Id,
          FlowStepId = this.Id,
        });

        // This uses the step's full InputData, so simulation inputs and the CacheKey input are
        // counted; for example two wrapped inputs plus a custom cache key give 3.
        DataDescription[] inp = this.InputData;
        if (ArrayUtilities.IsNotEmpty(inp))
        {
          editors.Add(new FlowStepMappingEditorInformation()
          {
            ShowInPropertyGrid = true,
            MvcEditorClassName = "$DP.Common.ShowMappingEditor",
            MvcEditorGroupName = "Primary",
            EditorType = ObjectEditorType.AboveProperties,
            Name = "Edit Input Mapping" + (inp.Length == 1 ? " (1)" : string.Format("s ({0})", inp.Length)),
            FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
            FlowId = flow == null ? string.Empty : flow.Id,
            FlowStepId = this.Id,
            FlowStepName = Name,
            ForInput = true,
          });
        }

        // Flattens the output data of every outcome scenario into one array; for example scenarios
        // with 2 and 1 outputs give 3. Extra paths added by OutcomeScenarios, such as the
        // exception path's four strings, are counted too.
        DataDescription[] outp = (OutcomeScenarios ?? new OutcomeScenarioData[0]).Select(o => o.OutputData ?? new DataDescription[0]).ExpandLists().ToArray();
        if (ArrayUtilities.IsNotEmpty(outp))
        {
          editors.Add(new FlowStepMappingEditorInformation()
          {
            ShowInPropertyGrid = true,
            MvcEditorClassName = "$DP.Common.ShowMappingEditor",
            MvcEditorGroupName = "Primary",
            EditorType = ObjectEditorType.AboveProperties,
            Name = "Edit Output Mapping" + (outp.Length == 1 ? " (1)" : string.Format("s ({0})", outp.Length)),
            FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
            FlowId = flow == null ? string.Empty : flow.Id,
            FlowStepId = this.Id,
            FlowStepName = Name,
            ForInput = false,
          });
        }
      }

      // The component editor is added for every wrapped step, whether or not it has data.
      editors.Add(new FlowStepEditorInformation()
      {
        EditorClassName = "Silverdark.Designers.Flows.Editors.ComponentEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
        MvcEditorClassName = "$DP.Designers.Flows.Editors.ComponentEditor",
        MvcEditorGroupName = "Secondary",
        EditorType = ObjectEditorType.BelowProperties,
        Name = "Edit Flow Step",
        FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
        FlowId = flow == null ? string.Empty : flow.Id,
        FlowStepId = this.Id
      });

      // The flow data viewer is only offered when at least one connection leads into this step, so
      // there is upstream data to show.
      if (flow != null && !ArrayUtilities.IsEmpty(flow.GetInboundConnectionsFromStep(this)))
      {
        editors.Add(new FlowStepEditorInformation()
        {
          EditorClassName = "Silverdark.Designers.Flows.Editors.FlowStepDataViewer, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
          MvcEditorClassName = "$DP.Designers.Flows.Editors.FlowStepDataViewer",
          MvcEditorGroupName = "Primary",
          EditorType = ObjectEditorType.AboveProperties,
          Name = "View Flow Data",
          FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
          FlowId = flow == null ? string.Empty : flow.Id,
          FlowStepId = this.Id,
          ShowInPropertyGrid = true
        });
      }

      // Saving the step as a template is offered for every wrapped step.
      editors.Add(new FlowStepEditorInformation()
      {
        EditorClassName = "Silverdark.Designers.Flows.Editors.CreateFlowStepTemplateEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
        EditorType = ObjectEditorType.BelowProperties,
        Name = "Save as Template",
        FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
        FlowId = flow == null ? string.Empty : flow.Id,
        FlowStepId = this.Id
      });

      //Start New Editor Buttons
      editors.Add(new FlowStepEditorInformation()
      {
        EditorClassName = "",
        MvcEditorClassName = "$DP.Designers.Flows.Editors.CutStep",
        MvcEditorGroupName = "Secondary",
        EditorType = ObjectEditorType.BelowProperties,
        Name = "Cut",
        FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
        FlowId = flow == null ? string.Empty : flow.Id,
        FlowStepId = this.Id
      });

      editors.Add(new FlowStepEditorInformation()
      {
        EditorClassName = "",
        MvcEditorClassName = "$DP.Designers.Flows.Editors.CopyStep",
        MvcEditorGroupName = "Secondary",
        EditorType = ObjectEditorType.BelowProperties,
        Name = "Copy",
        FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
        FlowId = flow == null ? string.Empty : flow.Id,
        FlowStepId = this.Id
      });

      editors.Add(new FlowStepEditorInformation()
      {
        EditorClassName = "",
        MvcEditorClassName = "$DP.Designers.Flows.Editors.DeleteStep",
        MvcEditorGroupName = "Secondary",
        EditorType = ObjectEditorType.BelowProperties,
        Name = "Delete",
        FlowSessionId = flow == null ? string.Empty : flow.EditSessionId,
        FlowId = flow == null ? string.Empty : flow.Id,
        FlowStepId = this.Id
      });

      // Show Help is not tied to a session, flow or step, so it carries no ids.
      editors.Add(new FlowStepEditorInformation()
      {
        EditorClassName = "",
        MvcEditorClassName = "$DP.Designers.Flows.Editors.ShowHelpStep",
        MvcEditorGroupName = "Secondary",
        EditorType = ObjectEditorType.BelowProperties,
        Name = "Show Help",
      });

      // End New Editor Buttons

      return editors.ToArray();
    }

    // Account id of the root user context; RunStepInternal appends it to the cache key for PerUser
    // caching, so each user gets separate cached results.
    public string GetUserId()
    {
      return UserContextHolder.GetRootUserContext().GetAccount().AccountID;
    }

    // Builds the result cache named after the flow id plus the step id, passing CacheTimeSpan for
    // both time arguments. It needs a non-null Flow. RunStepInternal calls it lazily under a lock.
    public void CreateCache()
    {
      FlowResultCache = new TimeBoundCache<string, Tuple<ResultData, DateTime>>(CacheTimeSpan, CacheTimeSpan, this.Flow.Id + this.Id);
    }

    // The type tests run in order and the first match wins, so a step matching several tests takes
    // the earliest shape in the list.
    [PropertyHidden]
    public StepShapeType ShapeType
    {
      get
      {
        if (WrappedStep == null)
        {
          return StepShapeType.Action;
        }

        if (WrappedStep is BranchStep || WrappedStep is BranchForEachStep)
        {
          return StepShapeType.Branch;
        }

        if (WrappedStep is MergeStep)
        {
          return StepShapeType.Merge;
        }

        if (WrappedStep is BaseAssignmentStep || WrappedStep is EndFormWrapperStep)
        {
          return StepShapeType.Form;
        }

        if (WrappedStep is LinkedFlowStep || WrappedStep is FireAndForgetLinkedFlowStep)
        {
          return StepShapeType.LinkedFlow;
        }

        if (WrappedStep is IAsyncStep)
        {
          return StepShapeType.Composite;
        }

        if (WrappedStep is StartStep || WrappedStep is ICatchOutcomeStep || WrappedStep is IEvaluatedStep || WrappedStep is IExceptionEvaluatedStep)
        {
          return StepShapeType.Start;
        }

        if (WrappedStep is EndStep)
        {
          return StepShapeType.End;
        }

        if (WrappedStep is SwimLaneStep)
        {
          return StepShapeType.Action;
        }

        // Code below executed for Silverlight designer only
        if (UserContextHolder.GetRootUserContext().DisplayType == ServiceLayer.Services.Folder.DisplayType.Silverlight)
        {
          // This branch is taken only for the display type checked above. A step with no scenarios
          // or exactly one is drawn as an action, and so is a step whose second path is just the
          // exception path. Anything else, such as a step with True and False paths, is drawn as a
          // decision.
          if (OutcomeScenarios == null || OutcomeScenarios.Length == 1)
          {
            return StepShapeType.Action;
          }

          if ((OutcomeScenarios.Length == 2) && AddPathForException)
          {
            return StepShapeType.Action;
          }

          return StepShapeType.Decision;
        }

        return StepShapeType.Action;
      }
    }

    // Default designer size of 80 by 40; Width and Height expose these, and they are the last
    // fallback for WidthProxy and HeightProxy.
    [WritableValue]
    private int width = 80;

    [WritableValue]
    private int height = 40;

    // Result cache lifetime, five minutes by default; used by CreateCache and for each cached
    // entry's expiry.
    [WritableValue]
    private TimeSpan _cacheTimeSpan = TimeSpan.FromMinutes(5);
    // Chooses the shape settings in priority order: stored settings, then the wrapped step's own
    // defaults, then defaults built from its attribute.
    [ComplexTypeEditor(ObjectSelectionOptions.Define, true)]
    [PropertyClassification(1, "Shape Settings", new string[] { "Step Information" })]
    public FlowStepShapeSettings ShapeSettings
    {
      get
      {
        // The wrapped step's defaults are used only while nothing has been assigned; once
        // ShapeSettings is set, the stored object wins.
        if (shapeSettings == null &&
            WrappedStep is IStepWithDefaultShapeSettings)
        {
          IStepWithDefaultShapeSettings step = (IStepWithDefaultShapeSettings)WrappedStep;

          return step.DefaultShapeSettings;
        }
        else if (shapeSettings != null)
        {
          return shapeSettings;
        }
        else
        {
          // Defaults are rebuilt on every read and not kept, so changes made to the returned
          // object are lost unless it is assigned back through the setter.
          FlowStepShapeSettings defaultSettings = GetDefaultShapeSettings();
          
          defaultSettings.CheckDefaultShape();

          return defaultSettings;
        }
      }
      set
      {
        this.shapeSettings = value;

        OnPropertyChanged("ShapeSettings");
      }
    }

    // Reads the wrapped step type's ShapeImageAndColorProviderAttribute; when the type has none, a
    // general image with no background colour is used.
    private FlowStepShapeSettings GetDefaultShapeSettings()
    {
      if (WrappedStep != null)
      {
        var attr = WrappedStep.GetType().GetCustomAttributes(true).OfType<Design.Flow.StepImplementations.ShapeImageAndColorProviderAttribute>().FirstOrDefault() ?? new Design.Flow.StepImplementations.ShapeImageAndColorProviderAttribute(backgroundColor: null, imageId: "flow step images|general.svg");


        FlowStepShapeSettings stepShapeSettings = new FlowStepShapeSettings(this);

        // A step image is shown at 24 by 24 pixels with opacity 60.
        if (attr.Image != null)
        {
          stepShapeSettings.HasImage = true;
          stepShapeSettings.Image = attr.Image;
          stepShapeSettings.ImageHeight = 24;
          stepShapeSettings.ImageWidth = 24;
          stepShapeSettings.ImageOpacity = 60d;
        }

        // A background colour from the attribute overrides the colour of the default shape.
        if (attr.BackgroundColor != null)
        {
          stepShapeSettings.ShapeSettings.BackgroundColor = attr.BackgroundColor;
        }

        return stepShapeSettings;
      }

      // With no wrapped step there is no attribute to read, so plain settings bound to this step
      // are returned.
      return new FlowStepShapeSettings(this);
    }

    // Null until assigned; while null the ShapeSettings getter falls back to computed defaults.
    [WritableValue]
    private FlowStepShapeSettings shapeSettings;

    // Effective width in priority order: explicit override, then the shape settings' width, then
    // the Width field. For example, with no override and a shape width of 120 it returns 120.
    [PropertyClassification(30, "Width", new string[] { "Step Information", "Designer Position" })]
    public int WidthProxy
    {
      get
      {
        if (hWidth.HasValue)
        {
          return hWidth.Value;
        }

        if (ShapeSettings?.Width is {} width)
        {
          return width;
        }

        return this.Width;
      }
      set
      {
        // The setter compares with the effective value, so re-entering the width already shown
        // does not create an override.
        if(this.WidthProxy == value)
        {
          return;
        }

        // Once set, the override pins the width even if the shape settings change later.
        hWidth = value;

        OnPropertyChanged("WidthProxy");
        OnPropertyChanged("ShapeSettings");
        OnPropertyChanged("Width");
      }
    }
    // Persisted width override; null means the width comes from the shape settings or the Width
    // field.
    [WritableValue]
    private Nullable<int> hWidth;

    // Effective height, resolved like WidthProxy: override, then shape settings, then the Height
    // field.
    [PropertyClassification(40, "Height", new string[] { "Step Information", "Designer Position" })]
    public int HeightProxy
    {
      get
      {
        if (hHeight.HasValue)
        {
          return hHeight.Value;
        }

        if (this.ShapeSettings?.Height is { } height)
        {
          return height;
        }

        return this.Height;
      }
      set
      {
        // Re-entering the height already shown does not create an override.
        if(this.HeightProxy == value)
        {
          return;
        }

        this.hHeight = value;

        OnPropertyChanged("HeightProxy");
        OnPropertyChanged("ShapeSettings");
        OnPropertyChanged("Height");
      }
    }
    // Persisted height override; null means the height comes from the shape settings or the Height
    // field.
    [WritableValue]
    private Nullable<int> hHeight;

    // Copies the Width and Height fields into the overrides, so from then on the proxies ignore
    // the shape settings.
    internal void SetHSize()
    {
      SetHSize(this.Width, this.Height);
    }

    // Sets both overrides at once; only the proxy properties are announced as changed, not Width
    // or Height.
    internal void SetHSize(int width, int height)
    {
      this.hWidth = width;
      this.hHeight = height;

      OnPropertyChanged("WidthProxy");
      OnPropertyChanged("HeightProxy");
    }

    // Runs before the step from Start, outside its error handling, so a failure here leaves Start
    // directly instead of going through StepError and the engine's error path.
    public void RunStepUnitTests(AbstractFlowTrackingData data)
    {
      if (RunUnitTestRule)
      {
        Rule rule = null;
        try
        {
          // Load failures are rethrown as LoggedException naming the step.
          rule = RuleEngine.LoadRuleByID(this.RunUnitTestRuleId, false, true, false);
        }
        catch (Exception e)
        {
          throw new LoggedException("Could not load unit test rule for step " + Name, e);
        }

        // The rule sees the last flow state as data pairs and gets a fresh GUID string on each
        // run.
        object result = RuleEngine.RunRule(rule, data.LastFlowStateData.ToDataPairs(), Guid.NewGuid().ToString());

        // Only a boolean false fails the test; a null or non-boolean result counts as a pass.
        if (result != null && result is bool && !( (bool)result ))
        {
          // A NonCatchableFlowException is used so catch handling in Start passes it through
          // unchanged; an unnamed step is reported by its wrapped type name.
          throw new NonCatchableFlowException("Unit Test For Step Failed - [Step] " + (string.IsNullOrEmpty(this.Name) ? this.WrappedStep.GetType().Name : this.Name) + "   [Flow] " + this.Flow.Name);
        }
      }
    }
    // Persisted switch for the unit test rule; when false, RunUnitTestRuleId returns null.
    [WritableValue]
    private bool runUnitTestRule = false;
    [PropertyClassification(20, "Run Unit Test Rule", new string[] { "Testing and Simulation" })]
    public bool RunUnitTestRule
    {
      get { return this.runUnitTestRule; }
      set
      {
        this.runUnitTestRule = value;
        this.OnPropertyChanged("RunUnitTestRule");
      }
    }

    // Persisted id of the hidden unit test rule registration; RunUnitTestRuleId recomputes it on
    // each read while the test is enabled.
    [WritableValue]
    private string runUnitTestRuleId;
    // The rule picker is hidden unless RunUnitTestRule is true.
    [Design.Properties.Attributes.ElementRegistrationPickerEditor(new ElementType[] { ElementType.Rule }, typeof(UnitTestRuleBehavior), PickerActions.Edit)]
    [BooleanPropertyHidden("RunUnitTestRule", false)]
    [PropertyClassification(21, "Unit Test Rule (Runs before Step)", new string[] { "Testing and Simulation" })]
    public string RunUnitTestRuleId
    {
      // Reading this has side effects: when the test is enabled it makes sure a hidden rule
      // registration exists and returns its id. It needs Flow to be set.
      get
      {
        if (!this.runUnitTestRule)
        {
          return null;
        }

        // The id is derived from the flow and step ids, for example "F1.S7.unit_test_rule", so
        // each step in each flow gets its own rule.
        string id = this.Flow.Id + "." + this.Id + ".unit_test_rule";
        if (new ORM<ElementRegistration>().Exists(id, false, false))
        {
          this.runUnitTestRuleId = id;
        }
        else
        {
          // The rule is named after the step, or after the wrapped type when the step has no name.
          string name = (string.IsNullOrEmpty(Name) ? WrappedStep.GetType().Name : Name) + " Unit Test Rule";

          Rule rule = new Rule();
          rule.Name = name;
          rule.SetRuleBehaviorType(typeof(UnitTestRuleBehavior));

          // The registration is hidden, placed in the flow's folder, and saved together with the
          // serialised new rule.
          ElementRegistration reg = new ElementRegistration();
          reg.EntityFolderID = this.Flow.FolderId;
          reg.Name = name;
          reg.ComponentRegistrationId = id;
          reg.ElementAttribute = new ElementType[] { ElementType.Rule };
          reg.Hidden = true;
          ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), reg, WritableHelper.Write(rule));

          this.runUnitTestRuleId = id;
        }

        return this.runUnitTestRuleId;
      }
      // An assigned id is kept in the field, but the getter rebuilds it from the flow and step ids
      // on the next read while the test is enabled.
      set
      {
        this.runUnitTestRuleId = value;
        this.OnPropertyChanged("RunUnitTestRuleId");
      }
    }

    // Collects the hidden registrations this step depends on, the unit test rule and the
    // simulation path flow, so they can be exported along with it; the entities argument is not
    // used.
    public IORMEntity[] GetExportEntities(IORMEntity[] entities)
    {
      List<IORMEntity> result = new List<IORMEntity>();

      if (RunUnitTestRule)
      {
        ORM<ElementRegistration> ruleRegOrm = new ORM<ElementRegistration>();
        // Reading RunUnitTestRuleId first creates the hidden rule if it is missing, so the fetch
        // normally finds it.
        ElementRegistration ruleReg = ruleRegOrm.Fetch(RunUnitTestRuleId, false, false);
        if (ruleReg != null)
        {
          result.Add(ruleReg);
        }
      }

      // The path provider flow is exported only in FromFlow simulation mode; its id comes from the
      // backing field, which is filled when SimulationPathProviderFlowId is read or assigned.
      if (this.SimulationOutcomePathType == SimulationOutcomePathType.FromFlow)
      {
        ORM<ElementRegistration> flowRegOrm = new ORM<ElementRegistration>();
        ElementRegistration flowReg = flowRegOrm.Fetch(pathProviderFlowid, false, false);
        if (flowReg != null)
        {
          result.Add(flowReg);
        }
      }

      return result.ToArray();
    }

    // Resolves the colour name in priority order: OverrideColor (which itself falls back to the
    // swim lane and step defaults), then the shape's background colour, then "ghost". Names that
    // are empty or whitespace count as missing.
    internal string GetBackgroundColorName()
    {
      string colorName = null;
      if (OverrideColor != null)
      {
        colorName = OverrideColor.ColorName;
      }
      else
      {
        FlowStepShapeSettings settings = ShapeSettings;
        if (settings != null && settings.ShapeSettings != null && settings.ShapeSettings.BackgroundColor != null)
        {
          colorName = settings.ShapeSettings.BackgroundColor.ColorName;
        }
      }

      if (!string.IsNullOrWhiteSpace(colorName))
      {
        return colorName;
      }

      return "ghost";
    }

    // Deletes the hidden simulation path provider flow registration when one is recorded and still
    // exists.
    public void BeforeRemoveFlowStep()
    {
      if (!string.IsNullOrEmpty(pathProviderFlowid))
      {
        ORM<ElementRegistration> regOrm = new ORM<ElementRegistration>();
        if (regOrm.Exists(pathProviderFlowid, false, false))
        {
          regOrm.Delete(pathProviderFlowid);
        }
      }
    }

    // Fires the before-run triggers configured on the step and on its flow. Both settings are read
    // from the running step data rather than from this instance.
    public void BeginRunStep(RunningStepData data, string flowTrackingID, string stepTrackingID, FlowStateData flowStateData)
    {
      // Nothing is created when neither the step nor the flow has a before trigger.
      if (data.GetFlowStep(false).BeforeTriggerType != FlowStepTriggerBehavior.None ||
          data.GetFlow().BeforeTriggerType != FlowStepTriggerBehavior.None)
      {
        // One StepResultStorage built from the running data is shared by every trigger added in
        // this call.
        StepResultStorage storage = new StepResultStorage(data);

        bool storeResults = false;

        // Store at both levels adds a single trigger with no flow id; RunFlow at each level adds
        // one trigger for its flow. For example, step Store plus flow RunFlow "X" gives two
        // triggers: one with no flow and one for "X".
        if (data.GetFlowStep(false).BeforeTriggerType == FlowStepTriggerBehavior.Store)
        {
          storeResults = true;

          StepResultStorage.AddTrigger(storage, null);
        }
        else if (data.GetFlowStep(false).BeforeTriggerType == FlowStepTriggerBehavior.RunFlow && !string.IsNullOrEmpty(data.GetFlowStep(false).BeforeStepTrigger))
        {
          StepResultStorage.AddTrigger(storage, data.GetFlowStep(false).BeforeStepTrigger);
        }


        if (data.GetFlow().BeforeTriggerType == FlowStepTriggerBehavior.Store)
        {
          if (!storeResults)
          {
            StepResultStorage.AddTrigger(storage, null);
          }
        }
        else if (data.GetFlow().BeforeTriggerType == FlowStepTriggerBehavior.RunFlow && !string.IsNullOrEmpty(data.GetFlow().BeforeStepTrigger))
        {
          StepResultStorage.AddTrigger(storage, data.GetFlow().BeforeStepTrigger);
        }
      }
    }

    // Lets the base class finish first, then fires after-triggers and queues the completion
    // statistic for the metric.
    public override void OnComplete(RunningStepData data, params ResultData[] resultData)
    {
      base.OnComplete(data, resultData);
      if (data.GetFlowStep(false).AfterTriggerType != FlowStepTriggerBehavior.None ||
          data.GetFlow().AfterTriggerType != FlowStepTriggerBehavior.None)
      {
        // Triggers are evaluated separately for each result, each with a storage that includes
        // that result; a null result array fires none.
        foreach (ResultData resultDatum in resultData ?? new ResultData[0])
        {
          StepResultStorage storage = new StepResultStorage(data, resultDatum);

          bool storeResults = false;

          // Same combining rules as BeginRunStep: Store at both levels adds one trigger with no
          // flow id, and each RunFlow level adds a trigger for its own flow.
          if (data.GetFlowStep(false).AfterTriggerType == FlowStepTriggerBehavior.Store)
          {
            storeResults = true;

            StepResultStorage.AddTrigger(storage, null);
          }
          else if (data.GetFlowStep(false).AfterTriggerType == FlowStepTriggerBehavior.RunFlow && !string.IsNullOrEmpty(data.GetFlowStep(false).AfterStepTrigger))
          {
            StepResultStorage.AddTrigger(storage, data.GetFlowStep(false).AfterStepTrigger);
          }


          if (data.GetFlow().AfterTriggerType == FlowStepTriggerBehavior.Store)
          {
            if (!storeResults)
            {
              StepResultStorage.AddTrigger(storage, null);
            }
          }
          else if (data.GetFlow().AfterTriggerType == FlowStepTriggerBehavior.RunFlow && !string.IsNullOrEmpty(data.GetFlow().AfterStepTrigger))
          {
            StepResultStorage.AddTrigger(storage, data.GetFlow().AfterStepTrigger);
          }
        }
      }

      //STATISTICS--If step is tied to a Metric, log metric stat
      MetricDefinition metricData = this.MetricMetricDefinition;
      // Metrics marked OnlyComputedMetric are not logged per run.
      if (metricData != null && !metricData.OnlyComputedMetric)
      {
        // The alternate id joins the step and flow tracking ids, for example "step:abc|flow:def",
        // so StepError can later find and delete this statistic.
        string alternateId = "step:" + data.StepTrackingId + "|flow:" + data.FlowTrackingId;
        if (alternateId.Length > 250)
          alternateId.Substring(0, 250);

        // Unlike OnStepStart, this statistic also records EndDateTime. FlowTrackingId and
        // ApplicationName come from the top flow, so nested flows are reported under the outermost
        // one.
        ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(),
          new ClientStatistic
          {
            AlternateId = alternateId,
            SectionName = metricData.CategoryName,
            SubSectionName = metricData.SubCategoryName,
            ActionName = metricData.MetricName,
            DateTime = data.StartDateTime,
            EndDateTime = DateUtilities.Now(),
            EmailAddress = UserContextHolder.GetRootUserContext() == null ? null : UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
            SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
            UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
            FlowTrackingId = FlowEngine.GetTopFlowTrackingId(data.FlowTrackingId),
            ApplicationName = FlowEngine.GetTopFlowTrackingData(data.FlowTrackingId).GetFlow().Name
          }
        );
      }
    }

    // Called from Start's catch. It withdraws the metric statistic for the failed run and then
    // fires the error triggers.
    public void StepError(RunningStepData data, string flowTrackingID, string stepTrackingID, FlowStateData flowStateData, Exception ex)
    {
      MetricDefinition metricData = this.MetricMetricDefinition;
      if (metricData != null && !metricData.OnlyComputedMetric)
      {
        // The alternate id is built as in OnStepStart and cut to 250 characters before it is
        // matched.
        string alternateId = "step:" + data.StepTrackingId + "|flow:" + data.FlowTrackingId;
        if (alternateId.Length > 250)
        {
          alternateId = alternateId.Substring(0, 250);
        }

        // Deletes every statistic whose alternate id equals this run's id.
        clientStatOrm.Delete(

          new FieldWhereCondition("alternate_id", QueryMatchType.Equals, alternateId) { FieldConverter = new KeyFieldConverter() }
        );
      }

      // Error triggers follow the same Store and RunFlow combining rules as the before and after
      // triggers.
      if (data.GetFlowStep(false).ErrorTriggerType != FlowStepTriggerBehavior.None ||
          data.GetFlow().ErrorTriggerType != FlowStepTriggerBehavior.None)
      {
        StepResultStorage storage = new StepResultStorage(data);

        bool storeResults = false;
        if (data.GetFlowStep(false).ErrorTriggerType == FlowStepTriggerBehavior.Store)
        {
          storeResults = true;

          StepResultStorage.AddTrigger(storage, null);
        }
        else if (data.GetFlowStep(false).ErrorTriggerType == FlowStepTriggerBehavior.RunFlow && !string.IsNullOrEmpty(data.GetFlowStep(false).ErrorStepTrigger))
        {
          StepResultStorage.AddTrigger(storage, data.GetFlowStep(false).ErrorStepTrigger);
        }

        if (data.GetFlow().ErrorTriggerType == FlowStepTriggerBehavior.Store)
        {
          if (!storeResults)
          {
            StepResultStorage.AddTrigger(storage, null);
          }
        }
        else if (data.GetFlow().ErrorTriggerType == FlowStepTriggerBehavior.RunFlow && !string.IsNullOrEmpty(data.GetFlow().ErrorStepTrigger))
        {
          StepResultStorage.AddTrigger(storage, data.GetFlow().ErrorStepTrigger);
        }
      }
    }

    // Identity is by Id only: two FlowStep instances with the same Id count as the same object
    // even when their other settings differ.
    public bool IsSameObject(object o)
    {
      if (o is FlowStep && ((FlowStep)o).Id == this.Id)
      {
        return true;
      }

      return false;
    }

    // Each trigger type selects the behaviour for its phase. None does nothing; Store adds a
    // trigger with no flow id; RunFlow adds a trigger for the id in the matching Before, After or
    // Error trigger property.
    [PropertyClassification(0, "Before Trigger Type", new string[] { "Testing and Simulation", "Triggers" })]
    public FlowStepTriggerBehavior BeforeTriggerType
    {
      get { return beforeTriggerType; }
      set
      {
        this.beforeTriggerType = value;
        this.OnPropertyChanged("BeforeTriggerType");
      }
    }
    [WritableValue]
    private FlowStepTriggerBehavior beforeTriggerType;

    [PropertyClassification(2, "After Trigger Type", new string[] { "Testing and Simulation", "Triggers" })]
    public FlowStepTriggerBehavior AfterTriggerType
    {
      get { return afterTriggerType; }
      set
      {
        this.afterTriggerType = value;
        this.OnPropertyChanged("AfterTriggerType");
      }
    }
    [WritableValue]
    private FlowStepTriggerBehavior afterTriggerType;

    [PropertyClassification(4, "Error Trigger Type", new string[] { "Testing and Simulation", "Triggers" })]
    public FlowStepTriggerBehavior ErrorTriggerType
    {
      get { return errorTriggerType; }
      set
      {
        this.errorTriggerType = value;
        this.OnPropertyChanged("ErrorTriggerType");
      }
    }
    [WritableValue]
    private FlowStepTriggerBehavior errorTriggerType;

    // The trigger flow picker is visible only when the matching trigger type is RunFlow; an empty
    // id means no flow trigger is added even in RunFlow mode.
    [PropertyHiddenByValue("BeforeTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
    [PropertyClassification(1, "Before Trigger Flow", new string[] { "Testing and Simulation", "Triggers" })]
    [Design.Properties.Attributes.ElementRegistrationPickerEditor(ElementType.Flow, "Pick Trigger Flow",
      BehaviorTypeName = "TorveNor.Design.Flow.BeforeStepTriggerBehavior")]
    public string BeforeStepTrigger
    {
      get { return this.beforeStepTrigger; }
      set
      {
        this.beforeStepTrigger = value;
        this.OnPropertyChanged("BeforeStepTrigger");
      }
    }
    [WritableValue]
    private string beforeStepTrigger;
    
    [PropertyHiddenByValue("AfterTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
    [PropertyClassification(3, "After Trigger Flow", new string[] { "Testing and Simulation", "Triggers" })]
    [Design.Properties.Attributes.ElementRegistrationPickerEditor(ElementType.Flow, "Pick Trigger Flow",
      BehaviorTypeName = "TorveNor.Design.Flow.AfterStepTriggerBehavior")]
    public string AfterStepTrigger
    {
      get { return this.afterStepTrigger; }
      set
      {
        this.afterStepTrigger = value;
        this.OnPropertyChanged("AfterStepTrigger");
      }
    }
    [WritableValue]
    private string afterStepTrigger;

    [PropertyHiddenByValue("ErrorTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
    [PropertyClassification(5, "Error Trigger Flow", new string[] { "Testing and Simulation", "Triggers" })]
    [Design.Properties.Attributes.ElementRegistrationPickerEditor(ElementType.Flow, "Pick Trigger Flow",
      BehaviorTypeName = "TorveNor.Design.Flow.ErrorTriggerBehavior")]
    public string ErrorStepTrigger
    {
      get { return this.errorStepTrigger; }
      set
      {
        this.errorStepTrigger = value;
        this.OnPropertyChanged("ErrorStepTrigger");
      }
    }
    [WritableValue]
    private string errorStepTrigger;

    // Hidden group id set through ChangeProperty; the visible Group Id and Group Order follow
    // below.
    [PropertyHidden]
    public string StepGroupId
    {
      get { return stepGroupId; }
      set { this.ChangeProperty(ref this.stepGroupId, value, "StepGroupId"); }
    }
    [WritableValue]
    private string stepGroupId;

    // Free-form grouping id and order shown under Step Information, Grouping.
    [PropertyClassification(0, "Group Id", new string[] { "Step Information", "Grouping" })]
    public string GroupId
    {
      get { return groupId; }
      set
      {
        groupId = value;
        OnPropertyChanged("GroupId");
      }
    }
    [WritableValue]
    private string groupId;

    [PropertyClassification(1, "Group Order", new string[] { "Step Information", "Grouping" })]
    public int GroupOrder
    {
      get { return groupOrder; }
      set
      {
        groupOrder = value;
        OnPropertyChanged("GroupOrder");
      }
    }
    [WritableValue]
    private int groupOrder = 0;
    // Backing field for SimulationOutcomePathType; defaults to Fixed, which uses the path chosen
    // in DemoSelectedPath.
    [WritableValue]
    private SimulationOutcomePathType outcomePathType = SimulationOutcomePathType.Fixed;

    // Attaches the step to a flow and keeps a flow-aware wrapped step in sync. No property change
    // is raised for this assignment.
    [SkipInComparison]
    [PropertyHidden]
    public Flow Flow
    {
      get { return this.flow; }
      set
      {
        // Re-assigning the same flow does nothing; because the check needs a current flow,
        // assigning null while already detached still reaches the wrapped step.
        if (this.flow != null && (object)this.flow == (object)value)
        {
          return;
        }

        this.flow = value;
        // Only IFlowAwareStep wrapped steps get the flow and this FlowStep; IAddedToFlow is
        // notified only when the step is also flow-aware.
        if (WrappedStep is IFlowAwareStep)
        {
          ((IFlowAwareStep)WrappedStep).Flow = value;
          ((IFlowAwareStep)WrappedStep).FlowStep = this;
          // A non-null flow calls AddedToFlow and null calls RemovedFromFlow; moving straight from
          // one flow to another calls only AddedToFlow.
          if (WrappedStep is IAddedToFlow)
          {
            if (value != null)
            {
              ((IAddedToFlow)WrappedStep).AddedToFlow();
            }
            else
            {
              ((IAddedToFlow)WrappedStep).RemovedFromFlow();
            }
          }
        }
      }
    }

    private string swimlaneId;
    /// <summary>
    /// Gets or sets the swim lane Id of this step
    /// </summary>
    [WritableValue, PropertyHidden]
    public string SwimlaneId
    {
      get
      {
        return this.swimlaneId;
      }

      set
      {
        this.ChangeProperty(ref this.swimlaneId, value, "SwimlaneId");
      }
    }

    // The owning flow; set through Flow and read directly by many members, which treat null as a
    // detached step.
    private Flow flow;
    
    // Always includes simulation inputs; call GetStepInputs(false) to leave them out.
    public override DataDescription[] InputData
    {
      get { return GetStepInputs(true); }
    }

    // Combines the wrapped step's inputs, preserved upgraded inputs, simulation inputs and the
    // CacheKey input. Results with simulation or cache key inputs are cached per scoped context
    // under "FID: <flow id> <step id>".
    internal DataDescription[] GetStepInputs(bool includeSimulationInputs = true)
    {
      ScopedVariableContext ctx = ScopedVariableContext.GetContext();
      if (ctx != null)
      {
        object cached = ctx.GetValue("FID: " + this.Flow?.Id + " " + this.Id);
        if (cached != null)
        {
          return (DataDescription[])cached;
        }
      }

      // The base class supplies the inputs declared by the wrapped step.
      DataDescription[] dataDescriptions = base.InputData;

      List<DataDescription> inputs = new List<DataDescription>();      
      if (dataDescriptions != null && dataDescriptions.Length != 0)
      {
        inputs.AddRange(dataDescriptions);
      }

      // An IPreserveUpgradedInputs step may add inputs from an older version of itself, chosen
      // from the existing raw input mappings.
      if (WrappedStep is IPreserveUpgradedInputs)
      {
        IEnumerable<DataDescription> preserved =
          ((IPreserveUpgradedInputs) WrappedStep).GetPreserveUpgradedDataDescriptionsForInputs(GetInputMappingsWithoutProcessing(), dataDescriptions)?.ToList();

        if (preserved != null && preserved.Any())
        {
          inputs.AddRange(preserved);
        }
      }


      // With no simulation behaviour and no custom cache key, the list is returned early and is
      // not stored in the scoped cache.
      if ((this.SimulatedOutputBehavior == null || this.SimulatedOutputBehavior.Length == 0) && !this.CustomCacheKey)
      {
        return inputs.ToArray();
      }

      // Simulation inputs need a selected path; the DemoSelectedPath getter picks the first path
      // when none is valid.
      if (this.SimulatedOutputBehavior != null && this.SimulatedOutputBehavior.Length != 0 && !string.IsNullOrEmpty(this.DemoSelectedPath))
      {
        if (includeSimulationInputs)
        {
          // Throws if the selected path is not one of the step's scenarios.
          OutcomeScenarioData outcome = GetOutcomeScenarioByName(this.DemoSelectedPath);

          DataDescription[] currentOutput = null;
          // Fixed mode mirrors the chosen outcome's output data; FromFlow mode uses the inputs of
          // the path provider flow, which reading SimulationPathProviderFlowId creates if needed.
          if (this.SimulationOutcomePathType == SimulationOutcomePathType.Fixed)
          {
            if (outcome.OutputData != null && outcome.OutputData.Length != 0)
            {
              currentOutput = outcome.OutputData;
            }
          }
          else if (this.SimulationOutcomePathType == SimulationOutcomePathType.FromFlow)
          {
            if (!string.IsNullOrEmpty(this.SimulationPathProviderFlowId))
            {
              currentOutput = FlowDebugService.Instance.GetFlowInputsOnly(new SystemUserContext(), this.SimulationPathProviderFlowId);
            }
          }

          // Each value becomes a "Simulation-" input in the simulation category: for example
          // output "Total" becomes input "Simulation-Total". Start looks mappings up by the same
          // prefix to build the simulated result.
          foreach (DataDescription currentInput in currentOutput ?? new DataDescription[0])
          {
            DataDescription newInput = currentInput.CloneData();
            newInput.DisplayName = "Simulation-" + newInput.DisplayName;
            newInput.Name = "Simulation-" + newInput.Name;
            newInput.Categories = new string[] { "Testing and Simulation", "Simulation Data" };
            newInput.SortIndex = 20;
            inputs.Add(newInput);
          }
        }
      }

      if (this.CustomCacheKey)
      {
        // The CacheKey input is mapped like any other input; Start evaluates its mapping as a
        // string and RunStepInternal uses it as the cache key.
        inputs.Add(new DataDescription(typeof(string), "CacheKey") { Categories = new string[] { "Outcomes" } });
      }

      DataDescription[] result = inputs.ToArray();

      // The full result, simulation inputs included, is cached for the rest of the scoped context.
      if (ctx != null)
      {
        ctx.SetValue("FID: " + this.Flow?.Id + " " + this.Id, result);
      }

      return result;
    }

    // Not marked as a writable value, so it is not persisted with the step.
    [PropertyHidden]
    public bool? ShouldStore
    {
      get { return this.shouldStore; }
      set { this.shouldStore = value; }
    }
    private bool? shouldStore = null;

    // Read-only display of the step kind: the method name for InvokeMethodStep, otherwise the
    // wrapped type name. The empty setter lets the property grid bind to it.
    [PropertyClassification(-3, "Flow Step Type", new string[] { "Step Information" }), ReadonlyEditor]
    public string FlowStepType
    {
      get
      {
        if (WrappedStep == null)
        {
          return "[no step]";
        }

        if (WrappedStep is InvokeMethodStep)
        {
          return (WrappedStep as InvokeMethodStep).MethodName;
        }

        return this.WrappedStep.GetType().Name;
      }

      set { }
    }

    // Category path shown in the grid, joined with "/": for example categories {"Data", "Text"}
    // give "Data/Text".
    [PropertyClassification(-2, "Flow Step Category", new string[] { "Step Information" }), ReadonlyEditor]
    public string FlowStepCategory
    {
      get
      {
        if (WrappedStep == null)
        {
          return "[no step]";
        }

        // For InvokeMethodStep the method's own attribute wins, then the declaring class's
        // attribute; an empty string means neither gave a category.
        if (WrappedStep is InvokeMethodStep)
        {
          var method = (WrappedStep as InvokeMethodStep).GetMethodInfo();
          if (method != null)
          {
            AutoRegisterMethodAttribute methodAttr = method.GetCustomAttribute<AutoRegisterMethodAttribute>(true);
            if (methodAttr != null && ArrayUtilities.IsNotEmpty(methodAttr.Category))
            {
              return string.Join("/", methodAttr.Category);
            }

            AutoRegisterMethodsOnClassAttribute attribute = method.DeclaringType.GetCustomAttribute<AutoRegisterMethodsOnClassAttribute>(true);
            if (attribute != null && ArrayUtilities.IsNotEmpty(attribute.Categories))
            {
              return string.Join("/", attribute.Categories);
            }
          }
        }
        else
        {
          // Other steps take the category from their AutoRegisterStepAttribute, if any.
          AutoRegisterStepAttribute stepAttr = WrappedStep.GetType().GetCustomAttribute<AutoRegisterStepAttribute>(true);
          if (stepAttr != null && ArrayUtilities.IsNotEmpty(stepAttr.Category))
          {
            return string.Join("/", stepAttr.Category);
          }
        }

        return "";
      }

      set
      {
      }
    }

    // Toolbox name: the registration attribute's Name if set, else the method name or wrapped type
    // name. An empty string is returned only when an InvokeMethodStep's method cannot be resolved.
    [PropertyClassification(-1, "Flow Step Toolbox Name", new string[] { "Step Information" }), ReadonlyEditor]
    public string FlowStepToolboxName
    {
      get
      {
        if (WrappedStep == null)
        {
          return "[no step]";
        }

        if (WrappedStep is InvokeMethodStep)
        {
          var method = (WrappedStep as InvokeMethodStep).GetMethodInfo();
          if (method != null)
          {
            AutoRegisterMethodAttribute attribute = method.GetCustomAttribute<AutoRegisterMethodAttribute>(true);
            if (attribute != null && attribute.Name != null)
            {
              return attribute.Name;
            }
            return method.Name;
          }
        }
        else
        {
          AutoRegisterStepAttribute attribute = WrappedStep.GetType().GetCustomAttribute<AutoRegisterStepAttribute>(true);
          if (attribute != null && attribute.Name != null)
          {
            return attribute.Name;
          }

          return this.WrappedStep.GetType().Name;
        }

        return "";
      }

      set
      {
      }
    }

    // Shows the step's Id, or a placeholder when no step is wrapped.
    [PropertyClassification(1, "Flow Step Id", new string[] { "Step Information" }), ReadonlyEditor]
    public string FlowStepId
    {
      get
      {
        if (WrappedStep != null)
        {
          return Id;
        }

        return "[no wrapped step]";
      }

      set
      {
      }
    }

    // Changing the mode raises change events for the inputs, flow inputs and scenarios because the
    // simulation inputs depend on it.
    [PropertyClassification(11, "Simulation Selected Path", new string[] { "Testing and Simulation" })]
    public SimulationOutcomePathType SimulationOutcomePathType
    {
      get { return outcomePathType; }
      set
      {
        this.outcomePathType = value;
        OnPropertyChanged("SimulationOutcomePathType");
        OnPropertyChanged("InputData");
        OnPropertyChanged("FlowInputData");
        OnPropertyChanged("OutcomeScenarios");
      }
    }

    // Returns null without a flow or in Fixed mode. Otherwise it makes sure the hidden provider
    // flow exists under "<flow id>.<step id>.simulation_path_flow" and returns that id, replacing
    // any assigned value.
    [PropertyClassification(11, "Path Provider Flow", new string[] { "Testing and Simulation" })]
    [PropertyHiddenByValue("SimulationOutcomePathType", SimulationOutcomePathType.FromFlow, false)]
    public string SimulationPathProviderFlowId
    {
      get
      {
        if (this.Flow == null)
        {
          return null;
        }

        if (this.outcomePathType == SimulationOutcomePathType.Fixed)
        {
          return null;
        }
        else
        {
          string id = this.Flow.Id + "." + this.Id + ".simulation_path_flow";
          MakeSureSimulationPathProviderFlow(id);
          return this.pathProviderFlowid;
        }
      }
      set
      {
        pathProviderFlowid = value;
        OnPropertyChanged("RunUnitTestRuleId");
      }
    }

    // Records the id when the registration already exists; otherwise it builds a new flow named
    // after the step, with the simulation path provider behaviour and one start step at (100,
    // 100). It saves that flow as a hidden registration in the owning flow's folder.
    private void MakeSureSimulationPathProviderFlow(string id)
    {
      ORM<ElementRegistration> regStatORM = new ORM<ElementRegistration>();

      if (regStatORM.Exists(id, false, false))
      {
        this.pathProviderFlowid = id;
        return;
      }

      string name = (string.IsNullOrEmpty(Name) ? WrappedStep.GetType().Name : Name) + " Simulation Path Flow";

      Flow result = new Flow();
      result.Name = name;
      result.SetFlowBehaviorType(typeof(StepSimulationPathProviderFlowBehavior));
      result.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });

      ElementRegistration reg = new ElementRegistration();
      reg.EntityFolderID = this.Flow.FolderId;
      reg.Name = name;
      reg.ComponentRegistrationId = id;
      reg.ElementAttribute = new ElementType[] { ElementType.Flow };
      reg.Hidden = true;
      ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), reg, WritableHelper.Write(result));

      this.pathProviderFlowid = id;
    }

    // Backing field for SimulatedOutputBehavior. ShouldUseSimulatedPath reads it directly and so
    // skips the legacy demoMode migration done in the getter.
    [WritableValue]
    private OutputPathBehavior[] simluatedOutputPaths = new OutputPathBehavior[0];
    // Id of the hidden simulation path provider flow; used by export and removal and refreshed by
    // SimulationPathProviderFlowId.
    [WritableValue]
    private string pathProviderFlowid;

    // Passes the owning flow's inputs through.
    protected override DataDescription[] FlowInputData
    {
      get
      {
        if (this.flow != null)
        {
          return this.flow.InputData;
        }

        return null;
      }
      set
      {
        // The setter does nothing without a flow or for an empty value, so it cannot clear the
        // flow's inputs.
        if (this.flow == null)
        {
          return;
        }

        if (ArrayUtilities.IsEmpty(value))
        {
          return;
        }

        // Replaces the flow's inputs with FlowInputDataDescription wrappers and drops null
        // entries.
        this.flow.Input = (value ?? new DataDescription[0])
          .Where(dd => dd != null)
          .Select(dd => FlowInputDataDescription.Create(dd)).ToArray();
      }
    }

    // Collects issues from the base class, the name, the wrapped step, mappings, declared inputs
    // and outputs, unmapped inputs, connections, self-linking, sync-only flows, production
    // simulation and clashing output types. A flow-aware wrapped step may then rewrite the final
    // list. Annotation steps skip the name, mapping and connection checks.
    public override ValidationIssue[] GetValidationIssues()
    {
      List<ValidationIssue> list = new List<ValidationIssue>();

      if (base.GetValidationIssues() != null)
      {
        list.AddRange(base.GetValidationIssues());
      }

      // A name is required for every step except annotations.
      if (!(WrappedStep is IAnnotationStep) && string.IsNullOrEmpty(Name))
      {
        list.Add(new ValidationIssue(this, NAME_VALIDATION_REASON) { ReferenceProperty = "Name" });
      }

      if (WrappedStep != null)
      {
        AddValidationIssues(list, WrappedStep);
      }
      else
      {
        // A missing wrapped step is a fatal, breaking issue.
        list.Add(new ValidationIssue(this.Id, "Internal step not set.", String.Empty, BreakLevel.Fatal, "Step") { IsBreakingIssue = true });
      }

      if (!(WrappedStep is IAnnotationStep))
      {
        IInputMapping[] mappings = InputMapping;
        if (mappings != null && mappings.Length > 0)
        {
          foreach (var mapping in mappings)
          {
            AddValidationIssues(list, mapping);
          }
        }
        else if (mappings == null)
        {
          mappings = new IInputMapping[0];
        }

        foreach (var input in this.InputData ?? new DataDescription[0])
        {
          var vi = input.GetValidationIssues();
          if (ArrayUtilities.IsNotEmpty(vi))
          {
            list.AddRange(vi);
          }
        }

        // Failing to compute the outcome scenarios becomes a breaking issue instead of an
        // exception; output checks are then skipped.
        OutcomeScenarioData[] outputs = null;
        try
        {
          outputs = this.OutcomeScenarios;
        }
        catch (Exception)
        {
          list.Add(new ValidationIssue(this, "Could not load outcome scenarios for step") { IsBreakingIssue = true });
        }

        if (outputs != null)
        {
          foreach (var output in outputs)
          {
            if (ArrayUtilities.IsNotEmpty(output.OutputData))
            {
              foreach (var outputData in output.OutputData)
              {
                ValidationIssue[] vi = outputData.GetValidationIssues();
                if (vi != null)
                {
                  list.AddRange(vi);
                }
              }
            }
          }
        }

        // Inputs with no mapping: an input that can be null gives a warning, any other input a
        // fatal issue. For example an optional "Limit" input left unmapped only warns.
        var noMapping = from dd in this.InputData ?? new DataDescription[0] where FlowUtilities.GetMappingForInput(InputMapping, dd.Name) == null select dd;

        foreach (DataDescription dd in noMapping)
        {
          if (dd.CanBeNull)
          {
            list.Add(new ValidationIssue("No mapping set for {0}.", dd.Name) { Source = this, Level = BreakLevel.Warning, ReferenceProperty = dd.Name });
          }
          else
          {
            list.Add(new ValidationIssue("No mapping set for {0}.", dd.Name) { Source = this, Level = BreakLevel.Fatal, ReferenceProperty = dd.Name });
          }
        }

        var outputMappings = OutputMapping;
        if (outputMappings != null && outputMappings.Length > 0)
        {
          foreach (var mapping in outputMappings)
          {
            AddValidationIssues(list, mapping);
          }
        }
      }

      if (flow == null)
      {
        list.Add(new ValidationIssue(this, "Flow step is not part of a flow.") { Level = BreakLevel.Fatal });
      }
      else if (!(WrappedStep is IAnnotationStep))
      {
        // Catch steps in the flow can absorb unconnected outcomes; an empty result is turned into
        // null so the lookup is skipped.
        FlowStep[] catchSteps = flow.GetStepsOfType(typeof(CatchOutcomeStep));
        if (ArrayUtilities.IsEmpty(catchSteps))
        {
          catchSteps = null;
        }
        StepConnection[] outbound = flow.GetOutboundConnectionsFromStep(this);
        foreach (var scenario in this.OutcomeScenarios)
        {
          // These two exit names are exempt from the connection count.
          if (!string.IsNullOrEmpty(scenario.ExitPointName) && (string.Equals(scenario.ExitPointName, "Loop Back to Form") || string.Equals(scenario.ExitPointName, "GO_TO_PRIOR_STEP")))
          {
            // ignore these they get special treatment
          }
          else
          {
            // Every other exit path needs exactly one outbound connection. Zero connections are
            // accepted only if some catch step handles that outcome, and catch steps cannot cover
            // themselves; two or more connections are always fatal.
            int count = outbound.Count(sc => sc.FromOutcomeName == scenario.ExitPointName);

            if (count != 1)
            {
              if (count == 0)
              {
                bool handled = false;
                if (catchSteps != null && !(WrappedStep is CatchOutcomeStep))
                {
                  foreach (FlowStep catchStep in catchSteps)
                  {
                    if ((catchStep.WrappedStep as CatchOutcomeStep).HandlesOutcome(catchStep, scenario.ExitPointName, scenario.OutputData))
                    {
                      handled = true;
                    }
                  }
                }
                if (!handled)
                {
                  list.Add(new ValidationIssue(this, string.Format("Outcome scenario '{0}' is not connected.", scenario.ExitPointName), string.Empty) { Level = BreakLevel.Fatal });
                }
              }
              else
              {
                list.Add(new ValidationIssue(this, string.Format("Outcome scenario '{0}' has more than one connection.", scenario.ExitPointName), string.Empty) { Level = BreakLevel.Fatal });
              }
            }
          }
        }

        // A step with no inbound connection gets a fatal issue.
        StepConnection[] inbound = flow.GetInboundConnectionsFromStep(this);
        if (inbound == null || inbound.Length == 0)
        {
          list.Add(new ValidationIssue(this, NO_INPUT_VALIDATION_REASON) { Level = BreakLevel.Fatal });
        }
        if (WrappedStep is LinkedFlowStep)
        {
          // A linked flow step whose registration id equals its own flow's id calls itself as a
          // subflow, which gives a warning.
          var linked = ((LinkedFlowStep)WrappedStep).RegistrationId;
          if (this.Flow != null && this.Flow.Id.Equals(linked))
          {
            list.Add(new ValidationIssue(this, "Warning: Flow calling itself as a subflow.") { Level = BreakLevel.Warning });
          }
        }

        // Flows whose behaviour allows only synchronous steps reject async wrapped steps.
        if (this.Flow.GetFlowBehavior().OnlySyncSteps && this.WrappedStep is IAsyncStep)
        {
          list.Add(new ValidationIssue(this, "This flow only allows synchronous steps. This type of step is not allowed."));
        }
      }

      // "In Production" simulation means the step is replaced by its simulated path in deployed
      // runs, so it is reported as fatal.
      if (this.SimulatedOutputBehavior.Contains(OutputPathBehavior.InProduction))
      {
        list.Add(new ValidationIssue(this, "'In Production' Simulation Behavior is active", "This step is using In Production simulation behavior so it will NOT be run when this flow is deployed.", BreakLevel.Fatal, "SimulatedOutputBehavior"));
      }

      // Make sure this does not clash with a step output that is declared as a different type
      List<DataDescription> flowInputDumpings = new List<DataDescription>();
      // Gathers every data name the flow knows: its inputs plus the outputs of every step's output
      // mappings, this step's own included.
      foreach (var fdd in this.Flow?.Input ?? new FlowInputDataDescription[0])
      {
        var x = fdd.ToDataDescription() ?? new DataDescription();
        flowInputDumpings.Add(x);
      }
      foreach (FlowStep otherStep in (IEnumerable<FlowStep>)this.Flow?.Steps ?? new FlowStep[0])
      {
        foreach (IOutputMapping m in otherStep.OutputMapping ?? new IOutputMapping[0])
        {
          flowInputDumpings.AddRange(m.GetDataDescriptionForOutput() ?? new DataDescription[0]);
        }
      }
      // Each output name of this step is checked once. It is flagged when any entry with the same
      // name has a different type name or list flag; for example, another step outputting "Count"
      // as a list while this step outputs a single "Count" is reported.
      List<string> outputsWeFound = new List<string>();
      foreach (IOutputMapping m in this.OutputMapping ?? new IOutputMapping[0])
      {
        foreach (DataDescription d in m.GetDataDescriptionForOutput() ?? new DataDescription[0])
        {
          if (!outputsWeFound.Contains(d.Name))
          {
            outputsWeFound.Add(d.Name);
            if (flowInputDumpings.FirstOrDefault(x => x.Name == d.Name && (x.Type?.GetTypeName() != d.Type?.GetTypeName() || x.IsList != d.IsList)) != null)
            {
              list.Add(new ValidationIssue(this, "Another step outputs '" + d.Name + "' but has declared it as a different type"));
            }
          }
        }
      }


      // A flow-aware validation step receives the full list and returns the final issues, so it
      // can add to them or filter them.
      if (this.WrappedStep != null)
      {
        if (this.WrappedStep is IFlowAwareValidationStep)
        {
          return ((IFlowAwareValidationStep)this.WrappedStep).GetValidationIssues(list.ToArray());
        }
        else
        {
          return list.ToArray();
        }
      }
      else
      {
        return list.ToArray();
      }
    }

    // Returns an empty string for a step that is not in a flow.
    protected override string GetParentFlowId()
    {
      if (this.flow == null)
      {
        return string.Empty;
      }

      return this.flow.Id;
    }

    // Finishes loading: re-attaches a flow-aware wrapped step, upgrades legacy array output
    // mappings and fills in missing type details on output mappings.
    public override void ReadComplete()
    {
      if (this.WrappedStep == null)
      {
        return;
      }

      if (this.WrappedStep is IFlowAwareStep)
      {
        ((IFlowAwareStep)this.WrappedStep).Flow = this.flow;
        ((IFlowAwareStep)this.WrappedStep).FlowStep = this;
      }

      if (outputMappings != null && outputMappings.Length != 0)
      {
        for (int i = 0; i < outputMappings.Length; i++)
        {
          IOutputMapping om = outputMappings[i];
          if (om != null)
          {
            // Each ArrayOutputMapping is replaced by an ArrayFirstItemOutputMapping with the same
            // output details and only its first sub-mapping.
            if (om is ArrayOutputMapping)
            {
              ArrayOutputMapping aom = (ArrayOutputMapping)om;

              var replacement = new ArrayFirstItemOutputMapping()
              {
                OutputDataName = aom.OutputDataName,
                OutputDataIsList = aom.OutputDataIsList,
                OutputDataTypeName = aom.OutputDataTypeName,
                OutputScenarioName = aom.OutputScenarioName,
                SubMapping = aom.SubMappings?.FirstOrDefault()
              };

              // Written back into the array so the replacement is kept and saved.
              om = outputMappings[i] = replacement;
            }

            // Mappings stored without a type name take the type name and list flag of the matching
            // scenario output; when no scenario or output matches they stay blank.
            if (string.IsNullOrWhiteSpace(om.OutputDataTypeName))
            {
              OutcomeScenarioData matchingScenario = (OutcomeScenarios ?? new OutcomeScenarioData[0]).FirstOrDefault(os => os.ExitPointName == om.OutputScenarioName);
              if (matchingScenario != null)
              {
                DataDescription dd = (matchingScenario.OutputData ?? new DataDescription[0]).FirstOrDefault(d => d.Name == om.OutputDataName);
                if (dd != null)
                {
                  // A null type is recorded as an empty type name.
                  om.OutputDataTypeName = dd.Type == null ? string.Empty : dd.Type.Name;
                  om.OutputDataIsList = dd.IsList;
                }
              }
            }
          }
        }
      }
    }

    // When set, every outcome gets an extra list of DataPair named "StepOutputDataList".
    [WritableValue]
    private bool outputAllValuesAsDataPairArray;
    [PropertyClassification(2000, "Output Step Data As List", new string[] { "Outcomes" })]
    public bool OutputAllValuesAsDataPairArray
    {
      get { return outputAllValuesAsDataPairArray; }
      // Raises change events for the scenarios, outputs and mappings, since all of them depend on
      // the extra output.
      set
      {
        outputAllValuesAsDataPairArray = value;
        OnPropertyChanged("OutputAllValuesAsDataPairArray");
        OnPropertyChanged("OutcomeScenarios");
        OnPropertyChanged("OutputData");
        OnPropertyChanged("OutputMapping");
        OnPropertyChanged("HasOutcomes");
      }
    }

    [WritableValue]
    private bool addPathForException = false;
    // When set, OutcomeScenarios adds the exception path; setting the same value again raises no
    // events.
    [PropertyClassification(1, "Add Outcome for Exception", new string[] { "Outcomes" })]
    public bool AddPathForException
    {
      get { return addPathForException; }
      set
      {
        if (addPathForException == value)
        {
          return;
        }

        addPathForException = value;
        OnPropertyChanged("AddPathForException");
        OnPropertyChanged("OutcomeScenarios");
        OnPropertyChanged("OutputData");
        OnPropertyChanged("OutputMapping");
        OnPropertyChanged("HasOutcomes");
      }
    }

    // Backing field for OutputOutcomeName, which adds OUTCOME_NAME to each scenario; the property
    // is hidden when the step has no outcomes.
    [WritableValue]
    private bool outputPathNameAsValue = false;
    [PropertyClassification(3, "Output Outcome Name", new string[] { "Outcomes" })]
    [PropertyHiddenByValue("HasOutcomes", false, true)]
    public bool OutputOutcomeName
    {
      get { return outputPathNameAsValue; }
      set
      {
        outputPathNameAsValue = value;

        OnPropertyChanged("OutputOutcomeName");
        OnPropertyChanged("OutputData");
        OnPropertyChanged("OutputMapping");
      }
    }

    // True when OutcomeScenarios has at least one path.
    [PropertyHidden]
    public bool HasOutcomes
    {
      get { return !ArrayUtilities.IsEmpty(this.OutcomeScenarios); }
    }

    // Asks FlowUtilities, without creating mappings, which data this step adds on the given path;
    // true when there is any.
    public bool HasOutcomeData(string outcomePath)
    {
      Dictionary<string, DataDescription> result = new Dictionary<string, DataDescription>();
      FlowUtilities.AddDataForStep(false, result, new FlowStepPathData(this, outcomePath));
      return result.Count > 0;
    }

    // Cached answer for AllowPathExposeAsRule; ClearCaches resets it when the wrapped step
    // changes.
    private bool? allowExposedAsRule;
    /// <summary>
    /// Gets a status to see if we should show the expose rule option or not
    /// </summary>
    [PropertyHidden]
    private bool AllowPathExposeAsRule
    {
      // True only when the wrapped producer has exactly one scenario with exactly one non-list
      // output whose QuameVex native type is bool or an enum. For example a single "Approved" bool
      // output allows it; two outputs do not.
      get
      {
        try
        {
          // Both answers are cached after the first computation; an exception is logged and
          // returns false without caching.
          if (this.allowExposedAsRule.HasValue)
          {
            return this.allowExposedAsRule.Value;
          }

          if ((this.WrappedStep == null || !(this.WrappedStep is IDataProducer)))
          {
            return false;
          }

          OutcomeScenarioData[] scenarios = ((IDataProducer)this.WrappedStep).OutcomeScenarios;
          if (scenarios != null && scenarios.Length == 1)
          {
            if (scenarios[0].OutputData != null && scenarios[0].OutputData.Length == 1)
            {
              if (!scenarios[0].OutputData[0].IsList)
              {
                if (scenarios[0].OutputData[0].Type is QuameVex)
                {
                  Type niType = ((QuameVex)scenarios[0].OutputData[0].Type).GetNativeType();
                  if (niType == typeof(bool) || niType.IsEnum)
                  {
                    this.allowExposedAsRule = true;
                    return true;
                  }
                }
              }
            }
          }

          this.allowExposedAsRule = false;
          return false;
        }
        catch (Exception ex)
        {
          // because we need to protect against somebody adding an outcome literal that we later cannot convert automagically.
          log.Debug(ex, "Error processing outcome values on step " + this.Name);
          return false;
        }
      }
    }

    // When set, RunStepInternal snapshots the flow state before the run and OutcomeScenarios adds
    // a "StepDataChanges" list to every path. The setter raises no change event.
    [WritableValue]
    private bool outputDataChanges = false;
    [PropertyClassification(2, "Output Data Changes", new string[] { "Outcomes" })]
    public bool OutputDataChanges
    {
      get { return outputDataChanges; }
      set { outputDataChanges = value; }
    }

    [WritableValue]
    private bool exposeAsRule = false;
    // Hidden unless the step qualifies as a rule.
    [PropertyHiddenByValue("AllowPathExposeAsRule", false, true)]
    [PropertyClassification(2, "Expose Step as a Rule", new string[] { "Outcomes" })]
    public bool ShowAsRule
    {
      get
      {
        // While the step does not qualify, this reads false even if the stored flag is true; the
        // stored value is kept for when it qualifies again.
        if (this.AllowPathExposeAsRule == false)
        {
          return false;
        }

        return this.exposeAsRule;
      }
      set
      {
        if (exposeAsRule == value)
        {
          return;
        }

        // Raises events for every property that depends on the rule view: paths, the no-data
        // option, the selected demo path and the inputs.
        this.exposeAsRule = value;
        this.OnPropertyChanged("ShowAsRule");
        this.OnPropertyChanged("OutcomeScenarios");
        this.OnPropertyChanged("AllowPathNoDataAsOutcome");
        this.OnPropertyChanged("AllPaths");
        this.OnPropertyChanged("DemoSelectedPath");
        this.OnPropertyChanged("InputData");
        this.OnPropertyChanged("FlowInputData");
      }
    }

    // Backing field for AddPathForNoData; it only takes effect while AllowPathNoDataAsOutcome is
    // true.
    [WritableValue]
    private bool addPathForNoData = false;
    [PropertyHiddenByValue("AllowPathNoDataAsOutcome", false, true)]
    [PropertyClassification(2, "Show No Data as Path", new string[] { "Outcomes" })]
    public bool AddPathForNoData
    {
      get { return addPathForNoData; }
      set
      {
        addPathForNoData = value;
        OnPropertyChanged("AddPathForNoData");
        OnPropertyChanged("OutcomeScenarios");
      }
    }

    // The no-data path is offered only when the step is not shown as a rule and its producer has
    // exactly one scenario with at least one output.
    [PropertyHidden]
    public bool AllowPathNoDataAsOutcome
    {
      get
      {
        if (this.ShowAsRule)
        {
          return false;
        }

        if ((this.WrappedStep == null || !(this.WrappedStep is IDataProducer)))
        {
          return false;
        }

        OutcomeScenarioData[] scenarios = ((IDataProducer)this.WrappedStep).OutcomeScenarios;
        if (scenarios != null && scenarios.Length == 1)
        {
          if (scenarios[0].OutputData != null && scenarios[0].OutputData.Length > 0)
          {
            return true;
          }
        }

        return false;
      }
    }

    // Caching is off by default; Global and PerUser enable the result cache in RunStepInternal.
    [WritableValue]
    private CachingType cacheType = CachingType.None;
    [PropertyClassification(5, "Cache Outcomes", new string[] { "Outcomes" })]
    public CachingType CacheType
    {
      get { return cacheType; }
      set
      {
        this.cacheType = value;
        OnPropertyChanged("CacheType");
        OnPropertyChanged("ShowCacheTimeSpan");
      }
    }

    // When set, the step gains a "CacheKey" input whose mapped value replaces the computed cache
    // key; it is shown only while caching is enabled.
    [WritableValue]
    private bool customCacheKey = false;
    [PropertyClassification(6, "Use Custom Cache Key", new string[] { "Outcomes" })]
    [PropertyHiddenByValue("ShowCacheTimeSpan", false, true)]
    public bool CustomCacheKey
    {
      get { return customCacheKey; }
      set
      {
        this.customCacheKey = value;
        OnPropertyChanged("CustomCacheKey");
        OnPropertyChanged("InputData");
      }
    }

    // Drives the hidden-by-value attributes of the cache options.
    public bool ShowCacheTimeSpan
    {
      get { return this.CacheType != CachingType.None; }
    }

    // Sets how long each cached result stays valid after it is stored. The cache object takes its
    // own time arguments only once, when CreateCache first builds it.
    [PropertyClassification(6, "Cache Timespan", new string[] { "Outcomes" })]
    [PropertyHiddenByValue("ShowCacheTimeSpan", false, true)]
    public TimeSpan CacheTimeSpan
    {
      get { return this._cacheTimeSpan; }
      set { this._cacheTimeSpan = value; }
    }
    // Obsolete SVG image settings, kept as hidden persisted values; shape settings replace them.
    [WritableValue]
    private bool hasOverrideSVGImage = false;
    [PropertyClassification(10, "Has SVG Image", new string[] { "Display", "SVG Image" })]
    [PropertyHidden]
    [Obsolete("Use Shape Settings")]
    public bool HasOverrideSVGImage
    {
      get { return hasOverrideSVGImage; }
      set { this.ChangeProperty(ref this.hasOverrideSVGImage, value, "HasOverrideSVGImage"); }
    }
    [WritableValue]
    private string overrideSVGImage = string.Empty;
    [PropertyClassification(20, "SVG Image", new string[] { "Display", "SVG Image" })]
    [PropertyHidden]
    [Obsolete("Use Shape Settings")]
    public string OverrideSVGImage
    {
      get { return this.overrideSVGImage; }
      set { this.ChangeProperty(ref this.overrideSVGImage, value, "OverrideSVGImage"); }
    }
    // Persisted SVG image size values that this class does not otherwise read.
    [WritableValue]
    private int svgImageWidth = 48;
    [WritableValue]
    private int svgImageHeight = 48;
    [PropertyClassification(200, "Only Show Links On Hover", new string[] { "Step Information" })]
    public bool OnlyShowLinksOnHover
    {
      get { return this.onlyShowLinksOnHover; }
      set { this.ChangeProperty(ref this.onlyShowLinksOnHover, value, "OnlyShowLinksOnHover"); }
    }
    [WritableValue]
    private bool onlyShowLinksOnHover;

    // Selects when the simulated path replaces a real run; ShouldUseSimulatedPath checks the
    // InProduction, InDebugger and InUnitTests values.
    [Design.Properties.Attributes.EnumList(typeof(OutputPathBehavior))]
    [PropertyClassification(9, "Use Simulation Behavior", new string[] { "Testing and Simulation" })]
    public OutputPathBehavior[] SimulatedOutputBehavior
    {
      get
      {
        // Reading with no behaviour set migrates the legacy demoMode flag: true becomes
        // InDesigner, anything else an empty array. demoMode is then cleared, so the migration
        // happens once.
        if (this.simluatedOutputPaths == null || this.simluatedOutputPaths.Length == 0)
        {
          if (this.demoMode.HasValue && this.demoMode.Value == true)
          {
            this.simluatedOutputPaths = new OutputPathBehavior[] { OutputPathBehavior.InDesigner };
          }
          else
          {
            this.simluatedOutputPaths = new OutputPathBehavior[0];
          }

          this.demoMode = null;
        }
        return this.simluatedOutputPaths;
      }
      set
      {
        // Raises events for the inputs and scenarios because simulation inputs depend on the
        // behaviour.
        this.simluatedOutputPaths = value;
        this.OnPropertyChanged("SimulatedOutputBehavior");
        this.OnPropertyChanged("Inputs");
        this.OnPropertyChanged("InputData");
        this.OnPropertyChanged("FlowInputData");
        this.OnPropertyChanged("OutcomeScenarios");
      }
    }

    // Exit path names, the choices offered by the DemoSelectedPath dropdown.
    [PropertyHidden(true)]
    public string[] AllPaths
    {
      get
      {
        return this.OutcomeScenarios.Select(oc => oc.ExitPointName).ToArray();
      }
    }

    // Backing field for DemoSelectedPath; the getter may overwrite it.
    [WritableValue]
    private string demoSelectedPath;
    [PropertyHiddenByValue("SimulationOutcomePathType", SimulationOutcomePathType.Fixed, false)]
    [SkipInComparison]
    [PropertyClassification(11, "Simulation Selected Path", new string[] { "Testing and Simulation" })]
    [SelectStringEditor("AllPaths", SelectStringEditorType.DropdownList, true)]
    public string DemoSelectedPath
    {
      // Reading corrects the selection: a missing or stale path is replaced by the first path. For
      // example paths {"Done", "Failed"} with stored "Old" give "Done"; no paths give null.
      get
      {
        if (this.AllPaths != null && this.AllPaths.Length > 0)
        {
          if (this.demoSelectedPath == null || !this.AllPaths.Contains(this.demoSelectedPath))
          {
            this.demoSelectedPath = this.AllPaths[0];
          }
        }
        else
        {
          this.demoSelectedPath = null;
        }

        return this.demoSelectedPath;
      }
      set
      {
        // Raises events for the inputs, since in Fixed mode the simulation inputs mirror the
        // selected path's outputs.
        this.demoSelectedPath = value;
        this.OnPropertyChanged("DemoSelectedPath");
        this.OnPropertyChanged("Inputs");
        this.OnPropertyChanged("InputData");
        this.OnPropertyChanged("FlowInputData");
      }
    }

    // Filled only while an engine is running and there is no edit session; ClearCaches resets it.
    private OutcomeScenarioData[] outcomeScenariosCache;
    [PropertyHidden]
    public OutcomeScenarioData[] OutcomeScenarios
    {
      // Builds the paths in order: base paths from rule mode or the producer, then optional
      // no-data, exception, outcome-name, StepOutputDataList and StepDataChanges additions.
      get
      {
        if (this.outcomeScenariosCache != null)
        {
          return this.outcomeScenariosCache;
        }

        List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();

        // Rule mode replaces the producer's paths with one path per possible value of its single
        // output.
        if (this.AllowPathExposeAsRule && this.ShowAsRule && this.WrappedStep is IDataProducer)
        {
          OutcomeScenarioData[] datas = ((IDataProducer)this.WrappedStep).OutcomeScenarios;

          // The output's native type decides the paths; with no output type bool is assumed.
          Type nativeTypeOfRuleOutcome = datas?.FirstOrDefault()?.OutputData?.FirstOrDefault()?.Type?.GetNativeType();
          if (nativeTypeOfRuleOutcome == null)
          {
            nativeTypeOfRuleOutcome = typeof(bool);
          }

          // A bool output gives "True" and "False", plus "Not Specified" when the output can be
          // null.
          if (nativeTypeOfRuleOutcome == typeof(bool))
          {
            scenarios.Add(new OutcomeScenarioData("True"));
            scenarios.Add(new OutcomeScenarioData("False"));

            if (datas?.Length != 0 && datas?[0]?.OutputData?[0]?.CanBeNull == true)
            {
              scenarios.Add(new OutcomeScenarioData(FlowStep.NO_DATA_ON_RULE_RETURN_PATH));
            }
          }
          else
          {
            // enum
            foreach (string v in Enum.GetNames(nativeTypeOfRuleOutcome))
            {
              // An enum output gives one path per name; for example Status {Open, Closed} that can
              // be null gives Open, Closed and Not Specified.
              scenarios.Add(new OutcomeScenarioData(v));
            }

            if (datas?.Length != 0 && datas?[0]?.OutputData?[0]?.CanBeNull == true)
            {
              scenarios.Add(new OutcomeScenarioData(FlowStep.NO_DATA_ON_RULE_RETURN_PATH));
            }
          }
        }
        else
        {
          if (this.WrappedStep is IDataProducer idp)
          {
            // An IPreserveUpgradedScenarios producer's preserved paths take precedence when it
            // returns any; otherwise the producer's own scenarios are used.
            OutcomeScenarioData[] datas = (idp as IPreserveUpgradedScenarios)?.GetPreserveUpgradedScenarios()?.ToArray() ?? (idp.OutcomeScenarios);
            if (datas != null && datas.Length != 0)
            {
              // Cloned because OUTCOME_NAME is later added to each scenario in place; without the
              // copy the producer's own scenario objects would be changed.
              if (this.OutputOutcomeName)
              {
                scenarios.AddRange(datas.Select((OutcomeScenarioData s) =>
                {
                  return (OutcomeScenarioData)s.CloneData();
                }));
              }
              else
              {
                scenarios.AddRange(datas);
              }
            }
          }
        }

        // The no-data path carries no output data.
        if (this.AllowPathNoDataAsOutcome && this.AddPathForNoData)
        {
          scenarios.Add(new OutcomeScenarioData(NO_DATA_PATH_NAME));
        }

        if (this.AddPathForException)
        {
          scenarios.Add(new OutcomeScenarioData(PATH_ON_EXCEPTION, new DataDescription(typeof(string), CatchExceptionStep.EXCEPTION_MESSAGE_NAME), new DataDescription(typeof(string), CatchExceptionStep.EXCEPTION_STACK_NAME), new DataDescription(typeof(string), CatchExceptionStep.EXCEPTION_TYPE_NAME), new DataDescription(typeof(string), CatchExceptionStep.EXCEPTION_FULL_TRACE)));
        }

        // OUTCOME_NAME is added only where it is missing, so repeated reads do not duplicate it.
        if (OutputOutcomeName)
        {
          foreach (var oc in scenarios)
          {
            if (!(oc.OutputData ?? new DataDescription[0]).Any(d => d.Name == OUTCOME_NAME))
            {
              oc.AddOutputData(new DataDescription(new QuameVex(typeof(string)), OUTCOME_NAME));
            }
          }
        }

        // New scenario objects with the same exit name and outputs are created, each adding the
        // list of DataPair "StepOutputDataList".
        if (this.outputAllValuesAsDataPairArray)
        {
          List<OutcomeScenarioData> paths = new List<OutcomeScenarioData>();
          foreach (OutcomeScenarioData oc in scenarios)
          {
            OutcomeScenarioData myNewOutcome = new OutcomeScenarioData(oc.ExitPointName, oc.OutputData);
            myNewOutcome.AddOutputData(new DataDescription(typeof(DataPair), "StepOutputDataList", true));
            paths.Add(myNewOutcome);
          }

          scenarios = paths;
        }

        // In the same way, each path gets a "StepDataChanges" list of ValueComparisonResult;
        // MapResultData maps it last, after the change comparison.
        if (this.outputDataChanges)
        {
          List<OutcomeScenarioData> paths = new List<OutcomeScenarioData>();
          foreach (OutcomeScenarioData oc in scenarios)
          {
            OutcomeScenarioData myNewOutcome = new OutcomeScenarioData(oc.ExitPointName, oc.OutputData);
            myNewOutcome.AddOutputData(new DataDescription(typeof(ValueComparisonResult), "StepDataChanges", true));
            paths.Add(myNewOutcome);
          }

          scenarios = paths;
        }

        // Caching is limited to engine runs outside an edit session, so paths computed at design
        // time still follow edits.
        if (string.IsNullOrWhiteSpace(this.flow?.EditSessionId) && FlowEngine.GetCurrentEngine(false) != null)
        {
          //Don't change the outcomeScenarios during simulations or designing because 
          //then people will wonder why their outcomes don't change
          this.outcomeScenariosCache = scenarios.ToArray();
        }

        return scenarios.ToArray();
      }
    }

    // Queues the start statistic for the step's metric with the run's start time. OnComplete
    // queues a second one with an end time, and StepError deletes statistics by the same alternate
    // id.
    private void OnStepStart(string flowTrackingID, string stepTrackingID, FlowStateData data, AbstractFlowTrackingData trackingData, RunningStepData currentStepData)
    {
      //STATISTICS--If step is tied to a Metric, log metric stat
      MetricDefinition metricData = this.MetricMetricDefinition;
      if (metricData != null && !metricData.OnlyComputedMetric)
      {
        //We need to make the stepTrackingID and flowTrackingId into a single id so we can find where much later.
        string alternateId = "step:" + currentStepData.StepTrackingId + "|flow:" + currentStepData.FlowTrackingId;
        if(alternateId.Length > 250)
          alternateId.Substring(0, 250);

        ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(),
          new ClientStatistic
          {         
            AlternateId = alternateId,
            SectionName = metricData.CategoryName, 
            SubSectionName = metricData.SubCategoryName,
            ActionName = metricData.MetricName, 
            DateTime = currentStepData.StartDateTime,
            EmailAddress = UserContextHolder.GetRootUserContext()== null ? null : UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
            SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
            UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
            FlowTrackingId = FlowEngine.GetTopFlowTrackingId(currentStepData.FlowTrackingId),
            ApplicationName = FlowEngine.GetTopFlowTrackingData(currentStepData.FlowTrackingId).GetFlow().Name
          }
        );
      }
    }

    // Profiler label, built once on first run; later renames do not change it.
    private string profileName;

    // Runs the step in order: metric statistic, unit test rule, heartbeat count and profile,
    // before triggers, conditional pre-run, input mapping, and then a simulated or real run.
    // Errors other than non-catchable ones go to StepError and the engine.
    public void Start(string flowTrackingID, string stepTrackingID, FlowStateData data, AbstractFlowTrackingData trackingData, RunningStepData currentStepData)
    {
      OnStepStart(flowTrackingID, stepTrackingID, data, trackingData, currentStepData);

      this.RunStepUnitTests(trackingData);

      DateTime startDate = DateUtilities.Now();

      HeartbeatData hData = CaptureHeartbeat.CurrentCaptureData;
      // Counts every execution in the current heartbeat data.
      hData.NumberOfFlowStepExecutions++;

      if (this.profileName == null)
      {
        this.profileName = this.Name ?? "";
        if (WrappedStep != null)
        {
          // The label is the step name plus the method (for InvokeMethodStep) or the wrapped type;
          // for example "Lookup [BranchStep]".
          if (this.WrappedStep.GetType().Name.Contains("InvokeMethodStep"))
            this.profileName += " [" + this.WrappedStep.ToString() + "]";
          else
            this.profileName += " [" + this.WrappedStep.GetType().Name + "]";
        }
      }

      using (ProfilerService.StartProfile(ProfilerType.FlowStep, this.profileName ?? "Not Known", null))
      {
        // Before triggers fire inside the profile, ahead of any input mapping.
        this.BeginRunStep(currentStepData, flowTrackingID, stepTrackingID, data);

        // Conditional Run stuff
        if (this.WrappedStep is IConditionalRunStep)
        {
          // A non-null pre-run result short-circuits the step. The debug event is sent and the
          // result handed to the engine without input mapping, simulation or caching.
          ResultData res = (this.WrappedStep as IConditionalRunStep).PreRun(data);
          if (res != null)
          {
            // The engine of the current context is preferred; otherwise it is looked up by flow
            // tracking id.
            FlowEngine engine = FlowEngine.GetCurrentEngine(false);
            if (engine == null)
            {
              engine = FlowEngine.GetEngine(flowTrackingID, true);
            }

            this.SendDebugEvent(flowTrackingID, trackingData, new StepStartData(data, flowTrackingID, stepTrackingID));
            engine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, res);
            return;
          }
        }

        try
        {
          // Starts as a copy of the shared empty list, so adding the CacheKey value below never
          // touches EMPTYDATA.
          List<KeyValuePairDataStructure> inputdata = new List<KeyValuePairDataStructure>(EMPTYDATA);

          IInputMapping[] mappings = this.InputMapping;
          // Only data consumers get mapped input values; other steps keep the empty list.
          if (this.WrappedStep is IDataConsumer)
          {
            // Only data consumers get mapped input values. Other steps get a new empty list.
            inputdata = this.BuildMappingData(data);
          }

          // add cache key
          if (this.CustomCacheKey)
          {
            // The custom cache key is read as a string through its mapping and passed like an
            // input; RunStepInternal then reads it as stepData["CacheKey"].
            IInputMapping ckm = FlowUtilities.GetMappingForInput(this.InputMapping, "CacheKey");
            if (ckm != null)
            {
              inputdata.Add(new KeyValuePairDataStructure("CacheKey", ckm.GetInputValue(null, data, new QuameVex(typeof(string)), false, "CacheKey", null)));
            }
          }

          //Switch for unit testing functionality
          if (this.ShouldUseSimulatedPath(trackingData.GetTopTrackingData()))
          {
            // Simulation mode is decided from the top-level tracking data, so a nested flow
            // follows the debug or unit test state of its outermost run.
            ResultData resultData = null;

            if (this.SimulationOutcomePathType == SimulationOutcomePathType.Fixed)
            {
              //In this case, the user selects a path and then it just returns that path.
              if (string.IsNullOrEmpty(this.DemoSelectedPath))
              {
                // Fixed mode needs a selected path; an empty one is a business rule error for this
                // step.
                throw new BusinessRuleException(this.Name + ", Demo Selected Path in simulation mode cannot be empty.");
              }

              // The result takes the selected path's name, and each output value comes from the
              // matching "Simulation-" input mapping. Outputs without a mapping or with an ignore
              // mapping are left out.
              OutcomeScenarioData outcome = this.GetOutcomeScenarioByName(this.DemoSelectedPath);
              resultData = new ResultData(this.DemoSelectedPath);
              if (outcome.OutputData != null)
              {
                if (outcome.OutputData.Length > 0)
                {
                  foreach (DataDescription description in outcome.OutputData)
                  {
                    IInputMapping mapping = FlowUtilities.GetMappingForInput(this.InputMapping, "Simulation-" + description.Name);
                    if (mapping != null && !(mapping is IgnoreInputMapping))
                    {
                      resultData[description.Name] = mapping.GetInputValue(null, data, description.Type, description.IsList, description.Name, null);
                    }
                  }
                }
              }
            }
            else if (this.SimulationOutcomePathType == SimulationOutcomePathType.FromFlow)
            {
              //Let's get the path as an input based on a special Step Path Provider Flow (which is the one attached to this step).
              DataDescription[] flowInputs = FlowDebugService.Instance.GetFlowInputsOnly(new SystemUserContext(), this.SimulationPathProviderFlowId);
              // FromFlow mode passes the step's mapped inputs plus the "Simulation-" values to the
              // provider flow.
              List<DataPair> inputs = new List<DataPair>(inputdata.Select(s => new DataPair(s.Key, s.Value)));
              if (flowInputs == null)
              {
                flowInputs = new DataDescription[0];
              }

              foreach (DataDescription description in flowInputs)
              {
                IInputMapping mapping = FlowUtilities.GetMappingForInput(this.InputMapping, "Simulation-" + description.Name);
                if (mapping != null && !(mapping is IgnoreInputMapping))
                {
                  inputs.Add(new DataPair(description.Name, mapping.GetInputValue(null, data, description.Type, description.IsList, description.Name, null)));
                }
              }

              // The provider flow runs synchronously inside a debug context for this flow run; its
              // result name becomes the chosen path and its data the outputs.
              using (DebugFlowContext.CreateDebugContext(flowTrackingID, false))
              {
                FlowCompletedInstruction intermediateResults = FlowEngine.StartSyncFlow(this.SimulationPathProviderFlowId, inputs?.ToArray());

                resultData = new ResultData(intermediateResults.ResultName, intermediateResults.ResultData);
              }
            }

            FlowEngine engine = FlowEngine.GetCurrentEngine(false);
            if (engine == null)
            {
              engine = FlowEngine.GetEngine(flowTrackingID, true);
            }

            // The debug event shows the step's real inputs, and the simulated result is handed to
            // the engine like a real one.
            StepStartData s = new StepStartData(inputdata.ToArray(), flowTrackingID, stepTrackingID);

            this.SendDebugEvent(flowTrackingID, trackingData, s);
            engine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, resultData);
          }
          else
          {
            // Runs the real step. The slow-step warning measures from before the triggers and
            // mapping, and is issued only when the threshold is above zero and the flow tracking
            // id is set.
            RunStepInternal(flowTrackingID, stepTrackingID, inputdata.ToArray(), trackingData);

            if (!string.IsNullOrEmpty(flowTrackingID))
            {
              double totalMilliseconds = DateUtilities.Now().Subtract(startDate).TotalMilliseconds;

              if (this.GetLogThreshold() > 0 && totalMilliseconds > this.GetLogThreshold())
              {
                log.Warn(string.Format("Step {0}/{1} in Flow {2} took {3} milliseconds to execute", Name, this.WrappedStep == null ? "No Step" : this.WrappedStep.GetType().Name, Flow.Name, totalMilliseconds));
              }
            }
          }
        }
        catch (Exception ex)
        {
          // A non-catchable exception found in the error is rethrown as is, so it bypasses
          // StepError and flow error handling.
          NonCatchableFlowException noCatchException = ExceptionUtilities.GetNonCatchableException(ex);
          if (noCatchException != null)
          {
            throw noCatchException;
          }

          // Reflection wrapper exceptions are peeled off so the real cause is logged and reported.
          ex = ExceptionUtilities.GetFirstNonReflectionException(ex);
          log.Debug("Exception running step " + ex.Message + Environment.NewLine + ex.ToString());

          // The metric statistic is withdrawn and the error triggers fire before the engine is
          // told.
          this.StepError(currentStepData, flowTrackingID, stepTrackingID, data, ex);

          string wrappedStepName = this.WrappedStep == null ? "No Step" : this.WrappedStep.GetType().Name;
          if (WrappedStep is InvokeMethodStep)
          {
            wrappedStepName = (WrappedStep as InvokeMethodStep).MethodName;
          }

          FlowEngine engine = FlowEngine.GetCurrentEngine(false);
          if (engine == null)
          {
            engine = FlowEngine.GetEngine(flowTrackingID, true);
          }

          // BusinessRuleException and APIException reach the engine unchanged; everything else is
          // wrapped with the step, flow and method or type names, for example "Error running step
          // Lookup[GetCustomer] in flow [Orders]: timeout".
          engine.Error(flowTrackingID, stepTrackingID, //backward compat for unit tests - NonCatchableFlowException or APIException do not get wrapped
            ex is BusinessRuleException || ex is APIException ? ex : new ErrorRunningFlowStep(string.Format("Error running step {0}[{3}] in flow [{1}]: {2}", Name, Flow.Name, ex.Message, wrappedStepName), ex, stepTrackingID, flowTrackingID, ex.Message),
              this.Name, this.Flow.Name, this.WrappedStep == null ? "No Step" : this.WrappedStep.GetType().Name, this, currentStepData);
        }
      }
    }

    // Evaluates each mapped input of the wrapped data consumer and converts the value to the
    // input's native type. Inputs without a mapping or with an ignore mapping are left out rather
    // than passed as null. The wrapped step must be an IDataConsumer.
    internal List<KeyValuePairDataStructure> BuildMappingData(FlowStateData data)
    {
      List<KeyValuePairDataStructure> results = new List<KeyValuePairDataStructure>();

      IDataConsumer consumer = (IDataConsumer)WrappedStep;


      List<DataDescription> descriptions = consumer.InputData?.ToList();
      // Preserved upgraded inputs are evaluated along with the declared ones.
      if (consumer is IPreserveUpgradedInputs p)
      {
        IEnumerable<DataDescription> preserved = p.GetPreserveUpgradedDataDescriptionsForInputs(GetInputMappingsWithoutProcessing(), descriptions.ToArray()); 
        if (preserved != null && preserved.Any())
        {
          descriptions.AddRange(preserved);
        }
      }

      if (descriptions != null && descriptions.Any())
      {
        foreach (DataDescription input in descriptions)
        {
          IInputMapping mapping = FlowUtilities.GetMappingForInput(InputMapping, input.Name);
          if (mapping != null && !(mapping is IgnoreInputMapping))
          {

            Type nativeTypeOfInput = DataUtilities.GetNativeType(input);
            object val = mapping.GetInputValue(consumer, data, input.Type, input.IsList, input.Name, null);

            // Conversion happens only when the value cannot already be assigned to the input's
            // type.
            if (val != null && !nativeTypeOfInput.IsAssignableFrom(val.GetType()))
            {
              if (nativeTypeOfInput.IsArray)
              {
                var elType = nativeTypeOfInput.GetElementType();
                var actualElType = val.GetType().GetElementType();

                // Element types are compared with Nullable removed, so int and int? count as the
                // same element type and need no conversion.
                if (elType.IsNullable())
                {
                  elType = Nullable.GetUnderlyingType(elType);
                }

                if (actualElType.IsNullable())
                {
                  actualElType = Nullable.GetUnderlyingType(actualElType);
                }

                // Each element is converted to the declared element type.
                if (elType != actualElType)
                {
                  ArrayList list = new ArrayList();
                  foreach (var item in (Array)val)
                  {
                    list.Add(MappingUtility.DoConversion(nativeTypeOfInput.GetElementType(), item, input.Name));
                  }

                  // If any converted element of a value-type array is null, the array is built as
                  // Nullable<T>[]; for example an int[] input fed {"1", null} becomes an int?[]
                  // holding {1, null}.
                  if (elType.IsValueType)
                  {
                    if (list.ToArray().Any(v => v == null))
                    {
                      elType = typeof(Nullable<>).MakeGenericType(elType);
                    }
                  }

                  val = list.ToArray(elType);
                }
              }
              else
              {
                // Non-array values are converted as a whole.
                val = MappingUtility.DoConversion(nativeTypeOfInput, val, input.Name);
              }
            }

            results.Add(new KeyValuePairDataStructure(input.Name, val));
          }
        }
      }

      return results;
    }

    private void SendDebugEvent(string flowTrackingID, AbstractFlowTrackingData trackingData, StepStartData stepStartData)
    {
      // Debug events are sent only for debugged runs with a flow tracking id.
      if (trackingData != null && trackingData.DebugFlow && !string.IsNullOrEmpty(flowTrackingID))
      {
        trackingData.SendDebugStartRunningEventProxy(this.Id, this.Name, this.FlowStepType, stepStartData, false);
      }
    }

    // Gives other classes access to the private debug event sender.
    internal void SendDebugEventProxy(string flowTrackingID, AbstractFlowTrackingData trackingData, StepStartData stepStartData)
    {
      this.SendDebugEvent(flowTrackingID, trackingData, stepStartData);
    }

    // Decides whether this run uses the simulated path. Example: with {InProduction, InDebugger},
    // a debugged run matches through InDebugger and a plain deployed run through InProduction;
    // InDesigner is not checked here.
    private bool ShouldUseSimulatedPath(AbstractFlowTrackingData data)
    {
      if (this.simluatedOutputPaths == null || this.simluatedOutputPaths.Length == 0)
      {
        return false;
      }

      bool debug = data.DebugFlow;
      bool unitTest = data.GetTopTrackingData().UnitTesting;
      // InProduction applies only when the run is neither debugged nor a unit test.
      if (this.simluatedOutputPaths.Contains(OutputPathBehavior.InProduction) && !debug && !unitTest)
      {
        // Will not use debug IF not debugging nor unit testing.
        return true;
      }

      if ((this.simluatedOutputPaths.Contains(OutputPathBehavior.InDebugger) && debug))
      {
        return true;
      }

      if ((this.simluatedOutputPaths.Contains(OutputPathBehavior.InUnitTests) && unitTest))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Method added to allow unit testing without engine. This method actually
    /// runs the step. The other Start method call this after creating data.
    /// </summary>
    /// <param name="flowTrackingID"></param>
    /// <param name="stepTrackingID"></param>
    /// <param name="stepRunDataValues"></param>
    /// <param name="trackingData"></param>
    /// <returns></returns>
    internal ResultData RunStepInternal(string flowTrackingID, string stepTrackingID, KeyValuePairDataStructure[] stepRunDataValues, AbstractFlowTrackingData trackingData)
    {
      // Without tracking data but with a flow tracking id, the tracking data is looked up from the
      // engine.
      if (trackingData == null && flowTrackingID != null)
      {
        trackingData = FlowEngine.GetFlowTrackingData(flowTrackingID);
      }
      StepStartData stepData = new StepStartData(stepRunDataValues.ToArray(), flowTrackingID, stepTrackingID);

      // The serialised flow state before the run is stored under "BEFORE_STATE_DATA";
      // HandleDataChangeCalculation reads it back to compute StepDataChanges.
      if (this.outputDataChanges)
      {
        stepData["BEFORE_STATE_DATA"] = WritableHelper.Write(trackingData.LastFlowStateData);
      }

      ResultData result = null;

      string key = null;
      // A key is built only for Global and PerUser caching; with no key the cache is neither read
      // nor written.
      if (this.CacheType == CachingType.Global || CacheType == CachingType.PerUser)
      {
        if (this.CustomCacheKey)
        {
          // With a custom key the mapped CacheKey input is used as is; a missing or non-string
          // value leaves the key null and disables caching for this run.
          key = stepData["CacheKey"] as string;
        }
        else
        {
          // The default key is "<flow id>|<step id>" followed by name=value for each input with no
          // separator between pairs; for example inputs A=1 and B=null give "F|SA=1B=novalue".
          StringBuilder b = new StringBuilder();
          b.Append(this.Flow.Id).Append("|").Append(this.Id);

          if (stepRunDataValues.Length != 0)
          {
            foreach (KeyValuePairDataStructure dataKVP in stepRunDataValues)
            {
              b.Append(dataKVP.Key).Append("=");
              if (dataKVP.Value == null)
              {
                b.Append("novalue");
              }
              else if (dataKVP.Value is IFlowEngineCacheKeyObjectAttributes)
              {
                try
                {
                  // Objects that opt in contribute only members marked with
                  // FlowEngineCacheKeyAttribute, each followed by "-", with "__" for null.
                  IEnumerable<DataMemberAccessor> accessors = DataUtilities.GetDataMemberAccessorsForClass(dataKVP.Value.GetType());
                  foreach (DataMemberAccessor accessor in accessors)
                  {
                    FlowEngineCacheKeyAttribute attr = accessor.GetCustomAttribute<FlowEngineCacheKeyAttribute>(true);
                    if (attr != null)
                    {
                      object val = accessor.GetValue(dataKVP.Value);
                      if (val != null)
                      {
                        b.Append(val);
                      }
                      else
                      {
                        b.Append("__");
                      }

                      b.Append("-");
                    }
                  }
                }
                catch (Exception ex)
                {
                  // If those members cannot be read, the whole object's ToString is used instead.
                  log.Info("Could not compute cache key for {0} in step {1}. {2}", dataKVP.Value?.GetType(), this.Name, ex.ToString());
                  b.Append(dataKVP.Value.ToString());
                }
              }
              else
              {
                b.Append(dataKVP.Value ?? "novalue");
              }
            }
          }

          if (this.CacheType == CachingType.PerUser)
          {
            // PerUser appends the account id, so equal inputs from different users do not share an
            // entry.
            b.Append(GetUserId());
          }

          key = b.ToString();
        }
      }

      if (key != null)
      {
        // The cache is created once, under a lock on this step, with a second check inside the
        // lock.
        if (FlowResultCache == null)
        {
          //Not sure threading is a problem here but let's be safe anyway.
          lock (this)
          {
            if (FlowResultCache == null)
            {
              CreateCache();
            }
          }
        }
        // An entry counts only if its stored expiry is still in the future.
        Tuple<ResultData, DateTime> cached = FlowResultCache[key];
        if (cached != null && cached.Item2 > DateUtilities.FastNow())
        {
          // A cache hit skips the step: the run is excluded from history, the debug event is sent
          // and the cached result is reported as done. Without a flow tracking id the result is
          // just returned.
          RunningStepData rundata = trackingData.GetFlowStepRunData(stepTrackingID);
          if (rundata != null)
          {
            rundata.excludeFromHistory = true;
          }

          if (!string.IsNullOrEmpty(flowTrackingID))
          {
            this.SendDebugEvent(flowTrackingID, trackingData, stepData);
            FlowEngine engine = FlowEngine.GetCurrentEngine(false);
            if (engine == null)
            {
              engine = FlowEngine.GetEngine(flowTrackingID, true);
            }

            engine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, cached.Item1);
          }

          return cached.Item1;
        }
      }

      // The debug event for a real run is sent before the wrapped step runs.
      this.SendDebugEvent(flowTrackingID, trackingData, stepData);

      if (this.WrappedStep is ISyncStep)
      {
        if (this.WrappedStep is EndStep)
        {
          // An end step's result is cached and then ends the flow through FlowDone instead of
          // Done.
          result = ((ISyncStep)this.WrappedStep).Run(stepData);
          if (key != null)
          {
            FlowResultCache[key] = new Tuple<ResultData, DateTime>(result, DateUtilities.FastNow().Add(this.CacheTimeSpan));
          }
          if (!string.IsNullOrEmpty(flowTrackingID))
          {
            FlowEngine.CurrentEngine.FlowDone(flowTrackingID, stepTrackingID, result);
          }
        }
        else
        {
          result = ((ISyncStep)this.WrappedStep).Run(stepData);

          // When reference output mappings exist, the step's unprocessed input values are kept on
          // its run data.
          if (!string.IsNullOrEmpty(stepData.FlowTrackingID))
          {
            var mappings = this.outputMappings;
            IOutputMapping[] refMap = mappings == null ? new IOutputMapping[0] : mappings.OfType<ReferenceOutputMapping>().ToArray();
            if (refMap.Length > 0)
            {
              trackingData.GetFlowStepRunData(stepData.StepTrackingID, false).StepStartData = stepData.GetDataValues() == null ? new DataPair[0] : stepData.GetDataValues().Select(p => new DataPair(p.Key, p.GetValueWithoutPreprocessing())).ToArray();
            }
          }

          // The result is cached with an expiry of now plus CacheTimeSpan before the engine is
          // told.
          if (key != null)
          {
            FlowResultCache[key] = new Tuple<ResultData, DateTime>(result, DateUtilities.FastNow().Add(this.CacheTimeSpan));
          }

          if (!string.IsNullOrEmpty(flowTrackingID))
          {
            FlowEngine engine = FlowEngine.GetCurrentEngine(false);
            if (engine == null)
            {
              engine = FlowEngine.GetEngine(flowTrackingID, true);
            }

            engine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, result);
          }
        }
      }
      else if (this.WrappedStep is IAsyncStep)
      {
        if (key != null)
        {
          // Async steps receive the cache key in their start data under FLOW_STEP_CACHE_NAME; no
          // result is cached here.
          stepData.Data[FLOW_STEP_CACHE_NAME] = key;
        }

        // The input values are recorded on the run data before the async step starts; the returned
        // result stays null on this path.
        trackingData.GetFlowStepRunData(stepData.StepTrackingID, false).StepStartData = stepData.GetDataValues() == null ? new DataPair[0] : stepData.GetDataValues().Select(p => new DataPair(p.Key, p.GetValueWithoutPreprocessing())).ToArray();
        ((IAsyncStep)this.WrappedStep).Start(stepData);
      }
      else
      {
        // Wrapped steps that are neither sync nor async, which the constructor still accepts, end
        // here with an exception.
        throw new LoggedException("unknown step type");
      }

      return result;
    }

    /// <summary>
    /// Used for caching function FlowResultCache
    /// </summary>
    public const string FLOW_STEP_CACHE_NAME = "flow step cache data key name";

    // Changing X also announces OverrideColor, because swim lane membership and so the lane colour
    // depend on the horizontal position.
    [PropertyClassification(10, "Left", new string[] { "Step Information", "Designer Position" }), SecondaryComparison]
    public int X
    {
      get
      {
        return this.x;
      }
      set
      {
        if (this.x == value)
        {
          return;
        }

        this.x = value;
        this.OnPropertyChanged("X");
        this.OnPropertyChanged("OverrideColor");
      }
    }

    [WritableValue]
    private int x;

    [PropertyClassification(20, "Top", new string[] { "Step Information", "Designer Position" }), SecondaryComparison]
    public int Y
    {
      get
      {
        return this.y;
      }
      set
      {
        if (this.y == value)
        {
          return;
        }

        this.y = value;
        this.OnPropertyChanged("Y");
      }
    }

    [WritableValue]
    private int y;
    // Drawing order persisted with the step; ZOrder exposes it.
    [WritableValue]
    private int zorder = 0;

    // Finds the swim lane containing this step by X alone: the first lane whose span from X to X
    // plus Width includes it, both ends inclusive. For a lane at 0 with width 300, a step at 300
    // is in it and one at 301 is not.
    public SwimLaneStep GetSwimLane()
    {
      if (flow != null)
      {
        FlowStep[] swims = this.flow.GetStepsOfType(typeof(SwimLaneStep));

        if (swims == null || swims.Length == 0)
        {
          return null;
        }

        FlowStep swim = swims.FirstOrDefault((FlowStep s) => X >= s.X && !(X > s.X + s.Width));

        if (swim != null)
        {
          return swim.WrappedStep as SwimLaneStep;
        }
      }

      return null;
    }

    // Colour in priority order: an explicit base colour, then the lane colour if the lane colours
    // its steps (lanes themselves excluded), then the wrapped step's default colour, otherwise
    // null.
    [PropertyClassification(2, "Override Color", new string[] { "Common Properties" })]
    [PropertyHidden]
    public override NorbeTix.UI.Utilities.DesignerColor OverrideColor
    {
      get
      {
        NorbeTix.UI.Utilities.DesignerColor clr = base.OverrideColor;

        if (clr != null)
        {
          return clr;
        }


        SwimLaneStep swimLaneStep = GetSwimLane();

        if (swimLaneStep != null && (object)swimLaneStep != WrappedStep && !(WrappedStep is SwimLaneStep))
        {
          if (swimLaneStep.ColorStepsInLane)
          {
            return swimLaneStep.SwimlaneColor;
          }
        }

        if (WrappedStep is IStepWithDefaultBackgroundColor)
        {
          return ((IStepWithDefaultBackgroundColor)WrappedStep).GetDefaultColor();
        }



        return clr;
      }
      set
      {
        base.OverrideColor = value;
      }
    }

    // Raw persisted width; WidthProxy is the visible, effective width.
    [PropertyClassification(30, "Width", new string[] { "Step Information", "Designer Position" }), SecondaryComparison, PropertyHidden]
    public int Width
    {
      get
      {
        return this.width;
      }
      set
      {
        if (this.width == value)
        {
          return;
        }

        this.width = value;
        this.OnPropertyChanged("Width");
      }
    }

    [PropertyClassification(40, "Height", new string[] { "Step Information", "Designer Position" }), SecondaryComparison, PropertyHidden]
    public int Height
    {
      get
      {
        return this.height;
      }
      set
      {
        if (this.height == value)
        {
          return;
        }

        this.height = value;
        this.OnPropertyChanged("Height");
      }
    }

    [PropertyClassification(44, "Angle", new string[] { "Step Information", "Designer Position" })]
    [SecondaryComparison]
    [PropertyHidden]
    public double Angle
    {
      get { return this.angle; }
      set { this.ChangeProperty(ref this.angle, value, "Angle"); }
    }
    [WritableValue]
    private double angle;

    [PropertyClassification(45, "Z-Order", new string[] { "Step Information", "Designer Position" })]
    [SecondaryComparison]
    public int ZOrder
    {
      get { return this.zorder; }
      set
      {
        if (this.zorder == value)
        {
          return;
        }

        this.zorder = value;
        this.OnPropertyChanged("ZOrder");
      }
    }


    // Returns the stored mappings when present; otherwise falls back to OutputMapping, which may
    // reconcile them.
    public IOutputMapping[] GetMappingsWithoutProcessing()
    {
      if (this.outputMappings == null)
      {
        return this.OutputMapping;
      }

      return this.outputMappings;
    }

    // Raw stored output mappings, set directly by Read, ReadComplete and CheckMapping without
    // reconciliation.
    internal IOutputMapping[] outputMappings;
    // While an engine runs, stored mappings are returned as is. Otherwise the result is taken from
    // the scoped cache key "OUTM <step id>", or reconciled by CheckMapping and then cached.
    [PropertyHidden]
    public IOutputMapping[] OutputMapping
    {
      get
      {
        if (this.outputMappings != null && FlowEngine.GetCurrentEngine(false) != null)
        {
          return this.outputMappings;
        }

        // Check the cache for a change...
        if (ScopedVariableContext.GetContext() != null)
        {
          object v = ScopedVariableContext.GetContext().GetValue("OUTM " + this.Id);
          if (v != null)
          {
            return (IOutputMapping[])v;
          }
        }

        this.CheckMapping();

        // Stick it in the cache.
        if (ScopedVariableContext.GetContext() != null)
        {
          ScopedVariableContext.GetContext().SetValue("OUTM " + this.Id, this.outputMappings);
        }

        return this.outputMappings;
      }
      // Replacing the mappings refreshes cached lookups but does not reconcile them; the next
      // design-time read does.
      set
      {
        log.Debug("Setting new mappings...");
        foreach (IOutputMapping om in this.outputMappings ?? new IOutputMapping[0])
        {
          log.Debug("New mapping: {0}:{1} - {2}", om.OutputScenarioName, om.OutputDataName, om.GetType().Name);
        }
        log.Debug(".. new mappings set");

        outputMappings = value;

        FlowUtilities.RefreshCachedLookups(this);

        OnPropertyChanged("OutputMapping");
      }
    }
    // Persisted store of mappings dropped by CheckMapping, so a path or output that comes back can
    // recover its earlier mapping.
    [WritableValue]
    private IOutputMapping[] oldMappings;

    // Calls ClearContext on the scoped variable context as a whole instead of removing only this
    // step's "OUTM" key.
    internal void ClearCachedOutputMapping()
    {
      ScopedVariableContext.ClearContext();
    }

    internal IOutputMapping[] GetMappingsWithoutCheck()
    {
      return outputMappings;
    }

    // Reconciles the stored output mappings with the declared outputs. Missing mappings are
    // created or recovered and mismatched ones are replaced. Mappings with no declared output are
    // removed, and everything dropped is kept in oldMappings.
    internal void CheckMapping()
    {
      MappingDataList dataList = new MappingDataList(outputMappings);

      // build a lookup dictionary for output data declared by this step
      Dictionary<string, DecisionsType> dataTypes = new Dictionary<string, DecisionsType>();

      foreach (OutcomeScenarioData scenario in this.OutcomeScenarios)
      {
        // skip exit paths that have no outputs
        if (scenario.OutputData == null || scenario.OutputData.Length == 0)
        {
          continue;
        }

        // A step that supplies default output mappings is asked before a generic mapping is
        // created.
        IDefaultOutputMappingStep defaultOutputs = this.WrappedStep as IDefaultOutputMappingStep;

        // Each named output is recorded under a key of path, data name, type name and list flag;
        // the pruning pass below keeps only mappings with a matching key.
        foreach (DataDescription data in scenario.OutputData)
        {
          // skip unnamed outputs
          if (string.IsNullOrEmpty(data.Name))
          {
            continue;
          }

          // save pertinent declaration information to our lookup
          dataTypes[String.Format("{0}.{1}.{2}.{3}", scenario.ExitPointName, data.Name, data.Type == null ? string.Empty : data.Type.Name, data.IsList)] = data.Type;

          // look for a pre-existing mapping
          IOutputMapping mapping = dataList.GetMapping(scenario.ExitPointName, data.Name);

          // validate pre-existing output mapping declaration (sync with step where required)
          var exactMapping = mapping;
          // A stored mapping with no type name takes the output's type name and list flag; a
          // mapping whose path, name, type name or list flag still differs is treated as missing.
          if (mapping != null)
          {
            if (string.IsNullOrEmpty(exactMapping.OutputDataTypeName))
            {
              exactMapping.OutputDataTypeName = data.Type == null ? null : data.Type.Name;
              exactMapping.OutputDataIsList = data.IsList;
            }

            if (!(exactMapping.OutputScenarioName == scenario.ExitPointName && exactMapping.OutputDataName == data.Name && exactMapping.OutputDataTypeName == (data.Type?.Name ?? string.Empty) && exactMapping.OutputDataIsList == data.IsList))
            {
              // We found a mapping with the right name... but for a different type... that causes major breaks with flows so we are going to delete it.
              mapping = null;
            }
          }

          // no pre-existing mapping found
          if (mapping == null)
          {
            // This try and get exact match variant if it exists (ie. this would happen if we have reset off the flow to it's original state and the user updates a step again).
            IOutputMapping inMapping = dataList.GetMapping(scenario.ExitPointName, data.Name);

            if (inMapping != null && inMapping.OutputDataTypeName == (data.Type?.Name ?? string.Empty) && inMapping.OutputDataIsList == data.IsList)
            {
              mapping = inMapping;
              continue;
            }

            // no existing mapping found... create new one
            log.Debug("Creating default mapping: {0}:{1}", scenario.ExitPointName, data.Name);

            // A missing mapping is filled from, in order: an old mapping with the same path, name,
            // type and list flag, then the step's default mapping, then a generic rename or ignore
            // mapping.
            IOutputMapping defaultOutput = null;

            // see if we have an old mapping we can use instead of creating a new one
            if (this.oldMappings != null)
            {
              defaultOutput = this.oldMappings.FirstOrDefault(m => m.OutputScenarioName == scenario.ExitPointName && m.OutputDataIsList == data.IsList && m.OutputDataName == data.Name && m.OutputDataTypeName == (data.Type == null ? string.Empty : data.Type.Name));

              if (defaultOutput != null)
              {
                new Log("Flow Engine").Warn("** Output Mapping Recovered ** {0} -- {1}/{2}", data.Name, this.Name, scenario.ExitPointName, data.Name);
              }
            }

            // see if the step creates a default mapping
            if (defaultOutput == null && defaultOutputs != null)
            {
              // A default mapping from the step that lacks a type name gets the output's type name
              // and list flag.
              defaultOutput = defaultOutputs.GetOutputMapping(scenario, data);
              if (defaultOutput != null && string.IsNullOrWhiteSpace(defaultOutput.OutputDataTypeName))
              {
                defaultOutput.OutputDataIsList = data.IsList;
                defaultOutput.OutputDataTypeName = data.Type == null ? string.Empty : data.Type.Name;
              }
            }

            // still no luck... create new default mapping
            if (defaultOutput == null)
            {
              // The generic data name comes from GetDefaultOutputName: output "Total" stays
              // "Total", while "Output" on step "Get Customer" becomes the cleaned step name plus
              // "_Output".
              string name = this.Name != null ? this.GetDefaultOutputName(this.Name, data.Name) : (data.Name ?? "output");
              // intiially ingnoring any outputs dumpings with dot which means compound object.
              if (data.Name.Contains("."))
              {
                // Output names containing a dot get an ignore mapping instead of a rename.
                defaultOutput = new IgnoreOutputMapping()
                {
                  OutputScenarioName = scenario.ExitPointName,
                  OutputDataName = data.Name,
                  OutputDataTypeName = (data.Type == null ? string.Empty : data.Type.Name),
                  OutputDataIsList = data.IsList
                };
              }
              else
              {
                defaultOutput = new RenameOutputMapping(data)
                {
                  OutputScenarioName = scenario.ExitPointName,
                  OutputDataName = data.Name,
                  DataName = name,
                  OutputDataTypeName = (data.Type == null ? string.Empty : data.Type.Name),
                  OutputDataIsList = data.IsList
                };
              }
            }

            // In dictionary mode this replaces any entry for the same path and name and records
            // the replaced entry as removed.
            dataList.AddMapping(defaultOutput);

            log.Debug("Default mapping created: {0}:{1} - {2}", scenario.ExitPointName, data.Name, defaultOutput.GetType().Name);
          }
          else
          {
            // An existing rename mapping with a blank data name gets the default name.
            if (mapping is RenameOutputMapping && string.IsNullOrWhiteSpace((mapping as RenameOutputMapping).DataName))
            {
              string n = this.Name != null ? this.GetDefaultOutputName(this.Name, data.Name) : (data.Name ?? "output");
              (mapping as RenameOutputMapping).DataName = n;
            }
          }
        }
      }

      // AllMappings returns a copy, so removing mappings inside this loop is allowed.
      foreach (IOutputMapping mapping in dataList.AllMappings)
      {
        bool remove = false;

        // Same key format as above, for example "Done.Total.Int32.False"; a mapping whose key was
        // not declared is removed.
        string findKey = String.Format("{0}.{1}.{2}.{3}", mapping.OutputScenarioName, mapping.OutputDataName, mapping.OutputDataTypeName, mapping.OutputDataIsList);

        // no declared data was found for mapping
        if (!dataTypes.ContainsKey(findKey))
        {
          remove = true;
        }

        // declared data was found, but the type didn't match
        else if (mapping is IgnoreOutputMapping || mapping is RenameOutputMapping || mapping is PassThroughOutputMapping)
        {
          // Ignore, rename and pass-through mappings are also removed when the type they describe
          // is not the declared type object.
          DataDescription[] dd = mapping.GetDataDescriptionForOutput();

          if (!ArrayUtilities.IsEmpty(dd) && !object.Equals(dd[0].Type, dataTypes[findKey]))
          {
            remove = true;
          }
        }

        if (remove)
        {
          log.Debug("Removing unlinked mapping: {0}:{1}", mapping.OutputScenarioName, mapping.OutputDataName);

          dataList.RemoveMapping(mapping);
        }
      }

      // Newly removed mappings go first in oldMappings; older entries with the same path and data
      // name are dropped, so only the latest removal for each name is kept.
      IOutputMapping[] removed = dataList.GetRemovedMappings();

      if (removed.Length > 0)
      {
        // store off removed mappings in case they leave a scenario and come back,
        // we can restore them (unless they are replaced by another one in the
        // interimsituation)
        List<IOutputMapping> oldMappingsList = new List<IOutputMapping>();
        oldMappingsList.AddRange(removed);
        oldMappingsList.AddRange(oldMappings == null ? new IOutputMapping[0] : oldMappings.Where(om => oldMappingsList.FirstOrDefault(nom => nom.OutputDataName == om.OutputDataName && nom.OutputScenarioName == om.OutputScenarioName) == null));
        oldMappings = oldMappingsList.ToArray();
      }

      // The reconciled list replaces the stored mappings and the scoped caches are cleared so
      // stale lookups are not reused.
      this.outputMappings = dataList.AllMappings;
      ClearCachedOutputMapping();
    }

    // Resets the per-name output mapping cache, the cached paths and the cached rule check; called
    // when the wrapped step changes.
    internal void ClearCaches()
    {
      outputMappingsByName = new System.Collections.Concurrent.ConcurrentDictionary<string, IOutputMapping>();
      outcomeScenariosCache = null;
      allowExposedAsRule = null;
    }

    // Working set for CheckMapping: the mappings list, an optional path-to-name-to-mapping
    // dictionary for fast lookup, and the mappings dropped along the way.
    internal class MappingDataList
    {
      private Dictionary<string, Dictionary<string, IOutputMapping>> mappingDict;
      private List<IOutputMapping> mappings = new List<IOutputMapping>();
      private List<IOutputMapping> removedMappings = new List<IOutputMapping>();
      /// <summary>
      /// Shared empty result for GetRemovedMappings when nothing was removed.
      /// </summary>
      private static IOutputMapping[] removed = new IOutputMapping[0];

      internal MappingDataList(IOutputMapping[] allMappings)
      {
        if (allMappings != null)
        {
          // The dictionary is built only for more than 15 mappings; 15 or fewer use a linear
          // search.
          if (allMappings.Length > 15)
          {
            mappingDict = new Dictionary<string, Dictionary<string, IOutputMapping>>();
          }

          foreach (IOutputMapping mapping in allMappings)
          {
            // Mappings missing a path or data name are dropped when the list is built.
            if (mapping.OutputDataName != null && mapping.OutputScenarioName != null)
            {
              mappings.Add(mapping);
              if (mappingDict != null)
              {
                Dictionary<string, IOutputMapping> byData = null;
                if (!mappingDict.TryGetValue(mapping.OutputScenarioName, out byData))
                {
                  byData = new Dictionary<string, IOutputMapping>();
                  mappingDict[mapping.OutputScenarioName] = byData;
                }
                // In the dictionary a later mapping with the same path and name wins, while the
                // list keeps both.
                byData[mapping.OutputDataName] = mapping;
              }
            }
          }
        }
      }

      /// <summary>
      /// Appends the mapping; the dictionary, when present, points the path and name at it.
      /// </summary>
      internal void AddMapping(IOutputMapping mapping)
      {
        mappings.Add(mapping);
        if (mappingDict != null)
        {
          Dictionary<string, IOutputMapping> byData = null;
          if (!mappingDict.TryGetValue(mapping.OutputScenarioName, out byData))
          {
            byData = new Dictionary<string, IOutputMapping>();
            mappingDict[mapping.OutputScenarioName] = byData;
          }

          IOutputMapping existing = null;
          byData.TryGetValue(mapping.OutputDataName, out existing);
          if (existing != null)
          {
            if (removedMappings == null && (object)mapping != (object)existing)
            {
              removedMappings = new List<IOutputMapping>();
            }
            removedMappings.Add(existing);
          }
          byData[mapping.OutputDataName] = mapping;
        }
      }

      /// <summary>
      /// Records the mapping as removed and takes it out of both the list and the dictionary.
      /// </summary>
      internal void RemoveMapping(IOutputMapping mapping)
      {
        if (removedMappings == null)
        {
          removedMappings = new List<IOutputMapping>();
        }
        removedMappings.Add(mapping);
        mappings.Remove(mapping);
        if (mappingDict != null)
        {
          Dictionary<string, IOutputMapping> byData = null;
          if (mappingDict.TryGetValue(mapping.OutputScenarioName, out byData))
          {
            byData.Remove(mapping.OutputDataName);
          }
        }
      }

      /// <summary>
      /// In dictionary mode returns the single entry for the path and name; otherwise the first
      /// matching mapping in the list.
      /// </summary>
      internal IOutputMapping GetMapping(string scenarioName, string dataName)
      {
        if (mappingDict != null)
        {
          Dictionary<string, IOutputMapping> byData = null;
          if (mappingDict.TryGetValue(scenarioName, out byData))
          {
            IOutputMapping found = null;
            byData.TryGetValue(dataName, out found);
            return found;
          }
          return null;
        }

        return mappings.FirstOrDefault(m => m.OutputScenarioName == scenarioName && m.OutputDataName == dataName);
      }

      /// <summary>
      /// Returns a copy, so callers can remove mappings while looping over it.
      /// </summary>
      internal IOutputMapping[] AllMappings
      {
        get { return mappings.ToArray(); }
      }

      internal IOutputMapping[] GetRemovedMappings()
      {
        return removedMappings?.ToArray() ?? removed;
      }
    }

    // A step paired with one of its exit path names; GetStepsBeforeStep collects these, and value
    // equality lets Distinct drop duplicates.
    internal class FlowStepPathData
    {
      private FlowStep step;
      public FlowStep Step
      {
        get { return this.step; }
        set { this.step = value; }
      }

      private string _outcomeName;
      public string OutcomeName
      {
        get { return this._outcomeName; }
        set { this._outcomeName = value; }
      }

      public FlowStepPathData(FlowStep step, string path)
      {
        this.step = step;
        this._outcomeName = path;
      }

      public bool Equals(FlowStep.FlowStepPathData other)
      {
        if ((object)other == null)
        {
          return false;
        }

        if ((object)this == (object)other)
        {
          return true;
        }

        return object.Equals(other.step, this.step) && object.Equals(other._outcomeName, this._outcomeName);
      }

      public override bool Equals(object obj)
      {
        if ((object)obj == null)
        {
          return false;
        }

        if ((object)this == (object)obj)
        {
          return true;
        }

        if (obj.GetType() != typeof(FlowStep.FlowStepPathData))
        {
          return false;
        }

        return this.Equals((FlowStep.FlowStepPathData)obj);
      }

      public override int GetHashCode()
      {
        // Combines the step's and the path name's hash codes, with 397 as the multiplier and zero
        // for null parts.
        return ((this.step != null ? this.step.GetHashCode() : 0) * 397) ^ (this._outcomeName != null ? this._outcomeName.GetHashCode() : 0);
      }
    }
    // The wrapped step typed as IStep.
    public IStep Step
    {
      get { return (IStep)base.WrappedStep; }
    }

    /// <summary>
    /// Gets the default output name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="dataName">Name of the data.</param>
    /// <returns></returns>
    private string GetDefaultOutputName(string name, string dataName)
    {
      // Any data name other than "Output" (case-insensitive) is used unchanged; "Output" becomes
      // the cleaned step name plus "_" plus the data name.
      if ((dataName != null && !dataName.Equals("Output", StringComparison.InvariantCultureIgnoreCase)))
      {
        return dataName;
      }
      else
      {
        return StringUtils.StripInvalidCharactersFromLanguageName(name) + "_" + StringUtils.StripInvalidCharactersFromLanguageName(dataName);
      }
    }

    // Renames only the rename mappings whose data name still equals the default built from the old
    // step name, so custom names stay. For example "Lookup_Output" becomes "Find_Output" when
    // "Lookup" is renamed "Find". Reading OutputMapping first may reconcile and fill the stored
    // mappings.
    protected override void NameChanging(string oldName, string newName)
    {
      // spin through all output mappings we know about renaming transitively asscociated ones.
      if (this.OutputMapping != null)
      {
        foreach (RenameOutputMapping mapping in outputMappings.OfType<RenameOutputMapping>())
        {
          if (mapping.OutputDataName != null)
          {
            // if old mapping name was same as defualt, we can go ahead and rename, otherwise we leave the custom
            // mapping alone
            if (this.GetDefaultOutputName(oldName, mapping.OutputDataName) == mapping.DataName)
            {
              mapping.DataName = this.GetDefaultOutputName(newName, mapping.OutputDataName);
            }
          }
        }
      }
    }

    // Detaches the old wrapped step, attaches the new one when the flow is known, clears cached
    // paths and rule data, and resets ShowAsRule.
    protected override void WrappedStepChanged(object oldStep, object newStep)
    {
      // The old step is told it left the flow whenever it implements IAddedToFlow, even if it is
      // not flow-aware.
      if (oldStep is IAddedToFlow)
      {
        ((IAddedToFlow)oldStep).RemovedFromFlow();
      }

      base.WrappedStepChanged(oldStep, newStep);

      if (newStep is IFlowAwareStep && this.Flow != null)
      {
        ((IFlowAwareStep)newStep).Flow = this.Flow;
        ((IFlowAwareStep)newStep).FlowStep = this;
        if (newStep is IAddedToFlow && this.Flow != null)
        {
          ((IAddedToFlow)newStep).AddedToFlow();
        }
      }

      this.WrappedStepChangedCore(oldStep, newStep);

      // Caches are cleared before the rule check below so it is computed for the new step.
      this.ClearCaches();
      OnPropertyChanged("OutcomeScenarios");

      // A new step is shown as a rule by default when it qualifies, unless it is marked
      // INotRuleStep.
      this.ShowAsRule = !(newStep is INotRuleStep) && this.AllowPathExposeAsRule;
    }

    private void WrappedStepChangedCore(object oldStep, object newStep)
    {
      if (this.WrappedStep is IStepWithDefaultShapeSettings)
      {
        IStepWithDefaultShapeSettings stepWithShape = (IStepWithDefaultShapeSettings)this.WrappedStep;
      }
    }

    // Reads output mappings as "outputs_count" plus "outputs_<i>" entries, the format written by
    // Save; a missing count gives an empty array.
    public override void Read(ReadStream stream)
    {
      base.Read(stream);

      int iLength = stream.GetValue<int>("outputs_count", 0);

      if (iLength == 0)
      {
        this.outputMappings = new IOutputMapping[0];
      }
      else
      {
        this.outputMappings = new IOutputMapping[iLength];

        for (int i = 0; i < iLength; i++)
        {
          this.outputMappings[i] = stream.GetValue<IOutputMapping>(string.Format("outputs_{0}", i));
        }
      }
    }

    // Saves output mappings through OutputMapping, so at design time they are reconciled before
    // they are written.
    public override void Save(WriteStream stream)
    {
      base.Save(stream);

      IOutputMapping[] mappings = this.OutputMapping;

      if (mappings == null || mappings.Length == 0)
      {
        stream.Add("outputs_count", 0);
      }
      else
      {
        stream.Add("outputs_count", mappings.Length);

        for (int i = 0; i < mappings.Length; i++)
        {
          IOutputMapping dm = mappings[i];

          stream.Add(string.Format("outputs_{0}", i), dm);
        }
      }
    }

    // Throws when no path has the given name.
    internal OutcomeScenarioData GetOutcomeScenarioByName(string name)
    {
      return this.GetOutcomeScenarioByName(name, true);
    }

    // Returns the first path with the name; when not found it throws or returns null depending on
    // the flag.
    internal OutcomeScenarioData GetOutcomeScenarioByName(string name, bool throwExceptionOnNotFound)
    {
      foreach (OutcomeScenarioData scenario in this.OutcomeScenarios)
      {
        if (scenario.ExitPointName == name)
        {
          return scenario;
        }
      }

      if (throwExceptionOnNotFound)
      {
        throw new LoggedException("could not find outcome scenario " + name);
      }

      return null;
    }

    // Runtime lookup cache keyed "<path>|<data name>"; ClearCaches replaces it.
    private ConcurrentDictionary<string, IOutputMapping> outputMappingsByName = new ConcurrentDictionary<string, IOutputMapping>();

    // Finds the mapping for a path and output whose type name and list flag match; a mapping with
    // the right name but the wrong type is ignored. Hits are cached only while an engine runs;
    // misses are not cached.
    private IOutputMapping GetOutputMappingByName(string scenarioName, DataDescription dd)
    {
      string key = scenarioName + "|" + dd.Name;
      IOutputMapping result = null;
      if (this.outputMappingsByName.TryGetValue(key, out result))
      {
        return result;
      }

      foreach (IOutputMapping mapping in this.OutputMapping)
      {
        if (mapping.OutputScenarioName == scenarioName && mapping.OutputDataName == dd.Name)
        {
          if (mapping.OutputDataTypeName == (dd.Type == null ? string.Empty : dd.Type.Name) && mapping.OutputDataIsList == dd.IsList)
          {
            if (FlowEngine.GetCurrentEngine(false) != null)
            {
              this.outputMappingsByName[key] = mapping;
            }
            return mapping;
          }
        }
      }

      return null;
    }

    // Maps a step result into the flow state: converts every declared output value to its native
    // type, applies each output's mapping, and handles StepDataChanges last.
    public void MapResultData(FlowStateData with, ResultData data, string flowId, string stepId, DataPair[] stepData, RunningStepData runningStepData = null)
    {
      // Throws if the result's path is not one of the step's paths.
      OutcomeScenarioData scenario = this.GetOutcomeScenarioByName(data.ResultPath);
      ResultData sanitized = new ResultData(data.ResultPath);
      DataDescription stepChangesData = null;
      if (scenario.OutputData != null)
      {
        // All outputs are converted before any mapping runs, because each mapping receives the
        // whole converted result.
        foreach (DataDescription outputData in scenario.OutputData)
        {
          object value = data[outputData.Name];

          object big = MappingUtility.DoConversion(DataUtilities.GetNativeType(outputData), value, outputData.Name);

          sanitized[outputData.Name] = big;
        }

        foreach (DataDescription outputData in scenario.OutputData)
        {
          // StepDataChanges is deferred because the change comparison must see the state after all
          // other mappings have run.
          if (outputData.Name == "StepDataChanges")
          {
            stepChangesData = outputData;
            continue;
          }

          IOutputMapping mapping = this.GetOutputMappingByName(scenario.ExitPointName, outputData);
          if (mapping != null)
          {
            mapping.DoMapping(outputData.Name, with, sanitized, flowId, stepId, stepData);
          }
        }
      }

      // The changes mapping gets the original result object, into which
      // HandleDataChangeCalculation has written StepDataChanges, and the step data with the
      // changes appended.
      if (stepChangesData != null)
      {
        DataChangeData comparisonData = new DataChangeData() { runningStepData = runningStepData, stepData = stepData, with = with, resultData = data };

        this.HandleDataChangeCalculation(comparisonData);

        stepData = comparisonData.stepData;

        IOutputMapping mapping = this.GetOutputMappingByName(scenario.ExitPointName, stepChangesData);
        if (mapping != null)
        {
          mapping.DoMapping(stepChangesData.Name, with, data, flowId, stepId, stepData);
        }
      }
    }

    // Carries the comparison inputs into HandleDataChangeCalculation; its stepData field is
    // replaced with the extended array.
    internal class DataChangeData
    {
      internal FlowStateData with;
      internal DataPair[] stepData;
      internal RunningStepData runningStepData;
      internal ResultData resultData;
    }

    // Compares the flow state saved before the run with the current state, records added, removed
    // and changed values, and writes them to the step data, the result and the step's recorded run
    // result.
    private void HandleDataChangeCalculation(DataChangeData mappingData)
    {
      if (mappingData.runningStepData != null && this.OutputDataChanges)
      {
        DataPair[] pairedVals = mappingData.runningStepData.StepStartData;

        // The snapshot is the serialised "BEFORE_STATE_DATA" value stored by RunStepInternal;
        // without it nothing is computed.
        object before = pairedVals?.FirstOrDefault(d => d.Name == "BEFORE_STATE_DATA")?.OutputValue;

        if (before is byte[] beforeRaw)
        {
          FlowStateData beforeData = WritableHelper.Read(beforeRaw) as FlowStateData;

          if (beforeData != null && mappingData.with != null)
          {
            // Every name present before or after is compared once; constant names are skipped.
            string[] names = mappingData.with.DataNames.Concat(beforeData.DataNames).Distinct().ToArray();

            List<ValueComparisonResult> vals = new List<ValueComparisonResult>();

            foreach (string name in names)
            {
              if (Flow.IsConstantName(name))
              {
                continue;
              }

              object before2 = beforeData[name];
              object after = mappingData.with[name];
              // Example: before {A=1, B=2} and after {A=1, C=3} give B as ValueRemove and C as
              // ValueAdded; A is compared in depth and left out because it is unchanged.
              if (before2 == null && after == null)
              {
              }
              else if (before2 != null && after == null)
              {
                vals.Add(new ValueComparisonResult() { Name = name, Differences = ValueCompareDifferences.ValueRemove });
              }
              else if (before2 == null && after != null)
              {
                vals.Add(new ValueComparisonResult() { Name = name, Differences = ValueCompareDifferences.ValueAdded });
              }
              else
              {
                ValueComparisonResult item = (new ObjectNodeService()).GetComparisonResult(name, before2, after);

                if (item.Differences != ValueCompareDifferences.None)
                {
                  vals.Add(item);
                }
              }
            }

            // The changes are appended to the step data as a "StepDataChanges" pair.
            mappingData.stepData = (mappingData.stepData ?? new DataPair[0])
                .Concat(
                new DataPair[]
                {
                  new DataPair("StepDataChanges"
                  , vals.ToArray())
                }
                ).ToArray();

            mappingData.resultData["StepDataChanges"] = vals.ToArray();

            // The step's recorded run result is replaced so the stored history contains the
            // changes too.
            FlowEngine.GetFlowTrackingData(mappingData.runningStepData.FlowTrackingId).SetStepRunResult(mappingData.runningStepData.StepTrackingId, new ResultData[] { mappingData.resultData });
          }
        }
      }
    }

    // For an output mapping, returns the declared output it points at, or null when its path or
    // output no longer exists; other mapping objects go to the base class.
    internal override DataDescription GetDataDescriptionForMapping(object mappingObject)
    {
      if (mappingObject is IOutputMapping)
      {
        IOutputMapping mapping = (IOutputMapping)mappingObject;

        OutcomeScenarioData scenario = (this.OutcomeScenarios ?? new OutcomeScenarioData[0]).FirstOrDefault(s => s != null && s.ExitPointName == mapping.OutputScenarioName);
        if (scenario == null)
        {
          return null;
        }

        return (scenario.OutputData ?? new DataDescription[0]).FirstOrDefault(m => m != null && m.Name == mapping.OutputDataName);
      }

      return base.GetDataDescriptionForMapping(mappingObject);
    }


    // Collects (step, path) pairs for every step upstream of this one by walking inbound
    // connections, stopping at steps already visited so loops end. Results of other steps already
    // cached on the flow are reused, and the final set is deduplicated and cached for this step.
    // For A→B→C, C gets the pairs for B and A.
    internal FlowStepPathData[] GetStepsBeforeStep()
    {
      Flow currentFlow = this.Flow;
      if (currentFlow == null)
      {
        return new FlowStepPathData[0];
      }

      // check for a cached value on the calling thread for the requested
      // step
      FlowStepPathData[] cachedData = currentFlow.GetCachedStepsBefore(this);

      // cache hit... use cached value
      if (cachedData != null)
      {
        return cachedData;
      }

      List<FlowStepPathData> result = new List<FlowStepPathData>();

      HashSet<FlowStep> toTest = new HashSet<FlowStep>();
      HashSet<FlowStep> tested = new HashSet<FlowStep>();

      toTest.Add(this);

      while (toTest.Count > 0)
      {
        // The visiting order does not matter because the result is deduplicated at the end.
        FlowStep current = toTest.First();
        toTest.Remove(current);
        tested.Add(current);

        // get steps before from cache
        FlowStepPathData[] steps = currentFlow.GetCachedStepsBefore(current);

        // hit
        if (steps != null)
        {
          // A cached upstream set is already complete, so its steps are marked visited and not
          // expanded again.
          result.AddRange(steps);
          foreach (FlowStepPathData stepData in steps)
          {
            tested.Add(stepData.Step);
            if (toTest.Contains(stepData.Step))
            {
              toTest.Remove(stepData.Step);
            }
          }
        }

        // cache miss
        else
        {
          // On a cache miss every inbound connection adds its source step and path, and unseen
          // source steps are queued.
          StepConnection[] connections = currentFlow.GetInboundConnectionsFromStep(current);

          // have a connection so add it
          if (connections != null && connections.Length > 0)
          {
            foreach (StepConnection connection in connections)
            {
              FlowStepPathData fd = new FlowStepPathData(connection.FromStep, connection.FromOutcomeName);
              result.Add(fd);

              FlowStep n = connection.FromStep;

              // add prior step to the "to test" set if we haven't already seen it
              if (n != null && !toTest.Contains(n) && !tested.Contains(n))
              {
                toTest.Add(n);
              }
            }
          }
        }
      }
      // no results
      FlowStepPathData[] finalStepData = null;
      if (result.Count == 0)
      {
        finalStepData = new FlowStepPathData[0];
      }

      // distinct results back
      else
      {
        finalStepData = result.ToArray().Distinct().ToArray();
      }

      // Empty results are cached as well.
      currentFlow.SetCachedStepsBefore(this, finalStepData);

      return finalStepData;
    }

    // A change to the wrapped step's paths refreshes cached lookups before the event is passed on.
    protected override void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "OutcomeScenarios")
      {
        FlowUtilities.RefreshCachedLookups(this);
      }

      base.OnStepPropertyChanged(sender, e);
    }

    ///<summary>
    ///This recursive method gets the data descriptions for each inbound flow step recusively. It aggregates them as it returns up the recurive stack to form
    ///the entire flow step data.
    ///</summary>
    public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType descriptionType, bool createMappings = true, bool enforceReadOnly = true, bool includeFlowInputs = true)
    {
      // if we have a cached value, return it:
      if (ScopedVariableContext.GetContext() != null)
      {
        // Cached per scoped context under "DD <step id> <description type>".
        object v = ScopedVariableContext.GetContext().GetValue(string.Format("DD {0} {1}", this.Id, descriptionType));
        if (v != null)
        {
          return (DataDescription[])v;
        }
      }

      FlowStepPathData[] datas = this.GetStepsBeforeStep();
      Dictionary<string, DataDescription> result = new Dictionary<string, DataDescription>();

      // NOTE: Flow inputs have to be evaluated BEFORE any possible step outputs in order for proper step upgrading.
      // This is not necessary if there are no FlowStepPathData in the flow.
      if (includeFlowInputs)
      {
        // Flow inputs go in first; the result is keyed by name, so later entries with the same
        // name can replace them.
        DataDescription[] inputs = this.Flow?.GetFlowInputs();
        if (inputs != null)
        {
          foreach (DataDescription dataDescription in inputs)
          {
            if (!string.IsNullOrWhiteSpace(dataDescription?.Name))
            {
              result[dataDescription.Name] = dataDescription;
            }
          }
        }
      }

      foreach (FlowStepPathData data in datas)
      {
        FlowUtilities.AddDataForStep(createMappings, result, data);
      }

      // Merge data supplied by the step overrides any upstream entry with the same name.
      if (this.Step is IMergeDataProviderStep p)
      {
        foreach (DataDescription dd in p.GetMergeData() ?? new DataDescription[0])
        {
          if (dd != null && dd.Name != null)
          {
            result[dd.Name] = dd;
          }
        }
      }

      List<DataDescription> resultList = new List<DataDescription>(result.Values);

      // For Write descriptions with read-only checking on, read-only entries and null entries are
      // dropped.
      IEnumerable<DataDescription> flowResults = enforceReadOnly && descriptionType == DataDescriptionType.Write
        ? (resultList
          .Where(dd => dd?.IsReadOnly == false))
        : result.Values;

      DataDescription[] toReturn = flowResults
        .ToArray();

      if (ScopedVariableContext.GetContext() != null)
      {
        ScopedVariableContext.GetContext().SetValue(string.Format("DD {0} {1}", this.Id, descriptionType), toReturn);
      }

      return toReturn;
    }

    // Breakpoints are not supported here; this returns false.
    public bool HasBreakpoint()
    {
      return false;
    }

    // Result cache created lazily by RunStepInternal; each entry stores the result with its expiry
    // time.
    [PropertyHidden]
    public TimeBoundCache<string, Tuple<ResultData, DateTime>> FlowResultCache;

    // Legacy demo flag, read once by SimulatedOutputBehavior and then cleared.
    [WritableValue]
    private bool? demoMode;

    // Read from settings on first use and kept for the life of the process, so later setting
    // changes are not picked up.
    private static long? logThreshold = null;
    public double GetLogThreshold()
    {
      if (logThreshold != null)
        return logThreshold.Value;

      logThreshold = ServiceLayer.Settings.GetSettings().LogFlowStepsTakingMoreThanMilliseconds;

      return logThreshold.Value;
    }
    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }
    // Hashes by Id when it is set, so steps with the same Id hash alike; equality itself is left
    // to the base class.
    public override int GetHashCode()
    {
      return Id != null ? Id.GetHashCode() : base.GetHashCode();
    }

    // Direct cast; throws InvalidCastException if the wrapped step is not a T.
    internal T GetWrappedStep<T>()
    {
      return (T)WrappedStep;
    }
  }
}
