/*
 * Keyed start-of-step data that extends KeyValueDictionary with the flow and step tracking ids it
 * belongs to, both stored as writable values. Four constructors accept the values in different
 * shapes and pass them to the base dictionary. TrackingData and CurrentFlowStateData look up live
 * flow state through FlowEngine on every access, without caching.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow
{
  [Writable]
  public class StepStartData : KeyValueDictionary
  {
    [WritableValue]
    private string flowTrackingID;

    [WritableValue]
    private string stepTrackingID;

    public StepStartData()
    {
    }

    public StepStartData(IDictionary<string, object> values, string flowTrackingId, string stepTrackingId) :
      base(values)
    {
      this.flowTrackingID = flowTrackingId;
      this.stepTrackingID = stepTrackingId;
    }

    public StepStartData(DataPair[] values, string flowTrackingId, string stepTrackingId) :
      base(values)
    {
      this.flowTrackingID = flowTrackingId;
      this.stepTrackingID = stepTrackingId;
    }

    public StepStartData(KeyValuePair<string, object>[] values, string flowTrackingId, string stepTrackingId) :
      base(values)
    {
      this.flowTrackingID = flowTrackingId;
      this.stepTrackingID = stepTrackingId;
    }

    public StepStartData(KeyValuePairDataStructure[] values, string flowTrackingId, string stepTrackingId) :
      base(values)
    {
      this.flowTrackingID = flowTrackingId;
      this.stepTrackingID = stepTrackingId;
    }

    public IDictionary<string, object> Data
    {
      get { return this; }
    }

    /// <summary>
    /// Copies the base entries into a new array on each read. When GetDataValues returns null, the
    /// result is an empty array, never null.
    /// </summary>
    public KeyValuePair<string, object>[] DataValues
    {
      get
      {
        return this.GetDataValues() == null ? new KeyValuePair<string, object>[0] : this.GetDataValues()
          .Select(k => new KeyValuePair<string, object>(k.Key, k.Value)).ToArray();
      }
    }

    public string FlowTrackingID
    {
      get { return flowTrackingID; }
      set { flowTrackingID = value; }
    }

    public string StepTrackingID
    {
      get { return stepTrackingID; }
      set { stepTrackingID = value; }
    }

    /// <summary>
    /// Returns null when there is no flow tracking id, and CurrentFlowStateData is then null as
    /// well.
    /// </summary>
    public AbstractFlowTrackingData TrackingData
    {
      get
      {
        if (FlowTrackingID == null) return null;
        return FlowEngine.GetFlowTrackingData(FlowTrackingID);
      }
    }

    public FlowStateData CurrentFlowStateData => TrackingData?.LastFlowStateData;
  }
}
