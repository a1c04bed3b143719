/*
 * Records one executing flow step: its tracking ids, sequence number, start time, flow state at
 * start, result and per-step custom data, with fields marked for writing to storage. The owning
 * Flow and FlowStep are cached lazily. Both are dropped whenever DataCaches.UnloadedAssemblyCount
 * differs from the generation stamped when they were cached, and are then looked up again through
 * FlowEngine. Custom data is saved with its type's full name so Read can rebuild it. Instances
 * order by sequence id and are equal by step tracking id.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
  [ReflectionSize]
  [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
  public class RunningStepData : IWritable, IComparable<RunningStepData>, IReadComplete
  {
    [WritableValue]
    private DateTime startDateTime = DateUtilities.Now();
    [WritableValue]
    internal bool sortBySequence;
    [WritableValue]
    private string flowTrackingID;
    [WritableValue]
    private string stepTrackingID;
    [WritableValue]
    private string flowStepID;
    [WritableValue]
    private FlowStateData flowDataAtStepStart;
    [WritableValue]
    private AbstractResultState result;
    [WritableValue]
    private DataPair[] stepStartData;
    [WritableValue]
    private object stepCustomData;
    [WritableValue]
    private long stepSequenceId;
    [WritableValue]
    private FlowExecutionStateInstruction instructions;
    [WritableValue]
    private ViewOnlyFormInstruction viewInstructions;

    /// <summary>
    /// Value of DataCaches.UnloadedAssemblyCount when _flow and _step were last cached. A mismatch
    /// makes GetFlow and GetFlowStep discard both.
    /// </summary>
    private int generation;

    [ExcludeFromSizing]
    private Flow _flow;

    [ExcludeFromSizing]
    private FlowStep _step;

    internal bool excludeFromHistory = false;
    /// <summary>
    /// Set to true by both Read and Save.
    /// </summary>
    internal bool wasReadIn = false;

    public RunningStepData()
    {
    }

    /// <summary>
    /// Stamps the current generation so the passed flow and step count as validly cached. If
    /// trackingData is null, TrackingData looks it up by flowTrackingID on first access.
    /// </summary>
    public RunningStepData(Flow flow, FlowStep flowStep, string flowTrackingID, string stepTrackingId, string flowStepId, FlowStateData startData, long sequence, AbstractFlowTrackingData trackingData = null) :
      this()
    {
      _flow = flow;
      _step = flowStep;
      generation = DataCaches.UnloadedAssemblyCount;
      this.flowTrackingID = flowTrackingID;
      stepTrackingID = stepTrackingId;
      flowStepID = flowStepId;
      flowDataAtStepStart = startData;
      stepSequenceId = sequence;
      sortBySequence = true;
      _trackingData = trackingData;
    }

    /// <summary>
    /// Loads the flow through the tracking data's FlowId when nothing is cached or the generation
    /// is stale, then restamps the generation. _step is cleared too, so a step from an old
    /// generation cannot survive next to a reloaded flow.
    /// </summary>
    public Flow GetFlow()
    {
      if (generation != DataCaches.UnloadedAssemblyCount)
      {
        _step = null;
        _flow = null;
      }
      
      if (_flow == null)
      {
        _flow = FlowEngine.GetFlow(FlowEngine.GetFlowTrackingData(flowTrackingID).FlowId);
        generation = DataCaches.UnloadedAssemblyCount;
      }

      return _flow;
    }

    /// <summary>
    /// With onlyIfCached true, returns null instead of loading when no valid step is cached.
    /// Otherwise the step is found by flowStepID in the flow from GetFlow, which may reload the
    /// flow first.
    /// </summary>
    public FlowStep GetFlowStep(bool onlyIfCached = false)
    {
      if (generation != DataCaches.UnloadedAssemblyCount)
      {
        _step = null;
        _flow = null;
      }

      if (_step != null)
        return _step;
      if (onlyIfCached)
        return null;

      _step = GetFlow().GetStepById(flowStepID);
      generation = DataCaches.UnloadedAssemblyCount;

      return _step;
    }

    public string StepTrackingId => stepTrackingID;

    public string FlowTrackingId
    {
      get { return flowTrackingID; }
      set { flowTrackingID = value; }
    }

    public string FlowStepId => flowStepID;

    public DateTime StartDateTime => startDateTime;

    /// <summary>
    /// Null until a result with a date is set; StepRunTime is null in the same case.
    /// </summary>
    public DateTime? EndDateTime => result?.ResultDate;

    public long StepSequenceId
    {
      get { return stepSequenceId; }
      set { stepSequenceId = value; }
    }

    public TimeSpan? StepRunTime => EndDateTime?.Subtract(StartDateTime);

    public FlowStateData FlowDataAtStepStart
    {
      get { return flowDataAtStepStart; }
      internal set { this.flowDataAtStepStart = value; }
    }

    public AbstractResultState Result
    {
      get
      {
        return result;
      }
      // Setting a result resolves the step if needed and releases the start-of-step flow state,
      // unless the wrapped step implements IKeepStartData. If the step or its wrapped step cannot
      // be found, the start data is kept.
      set
      {
        FlowStep step = GetFlowStep(false);
        if (step != null && step.WrappedStep != null)
        {
          if (step.WrappedStep is IKeepStartData)
          {
            //Wait until the stuff is done to clear it out.
            // We need it for Step Logic in case there's a JumpTo
          }
          else
          {
            // Clean it up, we don't need it
            this.flowDataAtStepStart = null;
          }
        }
        result = value;
      }
    }

    bool freshCheckNeeded = false;

    public DataPair[] StepStartData
    {
      get
      {
        if (stepStartData != null && freshCheckNeeded)
        {
          freshCheckNeeded = false;
          
          foreach (var data in stepStartData)
          {
            if (data.OutputValue == null)
              continue;
          }
        }
        return stepStartData;
      }
      set { this.stepStartData = value; }
    }

    /// <summary>
    /// Stores the object, then adds this whole running step as an AddRunningStepData delta on the
    /// top-level tracking data for FlowTrackingId.
    /// </summary>
    public void SetStepCustomData<T>(T data) where T : new()
    {
      this.stepCustomData = data;
      FlowEngine.GetTopFlowTrackingData(FlowTrackingId).AddDeltaObject(new AddRunningStepData
      {
        ActionFlowTrackingId = flowTrackingID,
        Data = this
      });
    }

    /// <summary>
    /// Casts the stored object directly, so a stored value of another type makes the cast throw.
    /// </summary>
    public T GetStepCustomData<T>() where T : new()
    {
      return (T)this.stepCustomData;
    }

    public object GetStepCustomDataObject()
    {
      return stepCustomData;
    }

    public FlowExecutionStateInstruction Instructions
    {
      get { return instructions; }
      set { this.instructions = value; }
    }

    public ViewOnlyFormInstruction ViewInstructions
    {
      get { return viewInstructions; }
      set { this.viewInstructions = value; }
    }

    [ExcludeFromSizing]
    private AbstractFlowTrackingData _trackingData;

    /// <summary>
    /// Fetched by flowTrackingID on first use and cached; stays null when no flow tracking id is
    /// set.
    /// </summary>
    public AbstractFlowTrackingData TrackingData
    {
      get
      {
        if (_trackingData == null && flowTrackingID != null)
        {
          _trackingData = FlowEngine.GetFlowTrackingData(flowTrackingID);
        }
        return _trackingData;
      }
      set
      {
        _trackingData = value;
      }
    }

    /// <summary>
    /// Restores only the custom data, resolving its type by the full name that Save wrote. An empty
    /// name or an unknown type throws. If either stored value is absent, stepCustomData is left
    /// unchanged.
    /// </summary>
    public void Read(ReadStream stream)
    {
      if (stream.ContainsValue("stepCustomDataType") && stream.ContainsValue("stepCustomData"))
      {
        string stepCustomDataType = stream.GetValue<string>("stepCustomDataType");
        if (string.IsNullOrEmpty(stepCustomDataType))
          throw new Exception("stepCustomDataType value cannot be null nor empty");

        Type type = TypeUtilities.FindTypeByFullName(stepCustomDataType, true);

        if (type == null)
          throw new Exception(string.Format("step custom data type not found '{0}'", stepCustomDataType));

        stepCustomData = stream.GetValue("stepCustomData", type);
      }

      wasReadIn = true;
    }

    /// <summary>
    /// Writes the custom data together with its runtime type's full name, which Read needs to
    /// rebuild it. Null custom data writes neither value.
    /// </summary>
    public void Save(WriteStream stream)
    {
      if (stepCustomData != null)
      {
        stream.Add("stepCustomDataType", stepCustomData.GetType().FullName);
        stream.Add("stepCustomData", stepCustomData);
      }

      wasReadIn = true;
    }

    /// <summary>
    /// Any failure while resolving the flow or step, or reading their names, falls back to the
    /// default type name.
    /// </summary>
    public override string ToString()
    {
      try
      {
        return StepSequenceId + " " + GetFlow().Name + " : " + GetFlowStep().Name + "[" + GetFlowStep().WrappedStep.ToString() + "]";
      }
      catch
      {
        return base.ToString();
      }
    }

    /// <summary>
    /// Orders by StepSequenceId alone; other must not be null.
    /// </summary>
    public int CompareTo(RunningStepData other)
    {
      return this.StepSequenceId.CompareTo(other.StepSequenceId);
    }

    /// <summary>
    /// Instances with the same stepTrackingID are equal, including when both ids are null;
    /// otherwise reference equality decides.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is RunningStepData && ((obj as RunningStepData).stepTrackingID == this.stepTrackingID))
        return true;

      return base.Equals(obj);
    }

    /// <summary>
    /// Hashes by stepTrackingID so that instances Equals matches by id share a hash. With no id it
    /// falls back to the identity hash.
    /// </summary>
    public override int GetHashCode()
    {
      if (string.IsNullOrEmpty(stepTrackingID))
      {
        return base.GetHashCode();
      }

      return stepTrackingID.GetHashCode();
    }

    /// <summary>
    /// Sets the flag that the StepStartData getter clears on its next read.
    /// </summary>
    public void ReadComplete()
    {
      freshCheckNeeded = true;
    }
  }
}
