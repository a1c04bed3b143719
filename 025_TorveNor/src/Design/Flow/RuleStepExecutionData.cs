/*
 * Holds the ids of a rule, its step and the tracking run, along with a keyed data dictionary, and
 * gives lookups that tolerate nulls. GetData converts a stored value to the requested type, and
 * for string requests it first unwraps single-value enum objects to their output value.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.ListData;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow
{
  public sealed class RuleStepExecutionData
  {
    public Dictionary<string, object> Data { get; private set; }

    public string RuleId { get; private set; }

    public string RuleStepId { get; private set; }

    public string RuleTrackingId { get; private set; }

    internal RuleStepExecutionData(string ruleId, string ruleStepId, string ruleTrackingId, Dictionary<string, object> data)
    {
      RuleId = ruleId;
      RuleStepId = ruleStepId;
      RuleTrackingId = ruleTrackingId;
      Data = data;
    }

    /// <summary>
    /// Returns default(T) when the dictionary, key or value is missing. Example: with T as string,
    /// a DynamicObject whose Type is a DecisionsEnumType and whose only Data entry is named "Value"
    /// yields that entry's OutputValue. Other string requests fall back to ToString, and any other
    /// mismatch throws InvalidCastException.
    /// </summary>
    public T GetData<T>(string key)
    {
      if (Data == null || !Data.ContainsKey(key) || Data[key] == null)
        return default (T);

      var data = Data[key];

      if (data is Mapping.DynamicObject && typeof(T) == typeof(string))
      {
        var ddata = (Mapping.DynamicObject)data;

        if (ddata.Type != null && (object)ddata.Type is Mapping.DecisionsEnumType && ddata.Data != null && ddata.Data.Length == 1 && ddata.Data[0].Name == "Value")
          data = ddata.Data[0].OutputValue;
      }

      if (data is T)
        return (T)data;
      else if (typeof(T) == typeof(string))
        return (T)(object)data.ToString();

      throw new InvalidCastException(string.Format("Could not cast from '{0}' to '{1}'.", data.GetType().FullName, typeof(T).FullName));
    }

    /// <summary>
    /// A key mapped to null counts the same as an absent key, matching GetData and GetObjectData.
    /// </summary>
    public bool DataExists(string key)
    {
      if (Data == null || !Data.ContainsKey(key) || Data[key] == null)
        return false;
      return true;
    }

    public object GetObjectData(string key)
    {
      if (Data == null || !Data.ContainsKey(key) || Data[key] == null)
        return null;
      return Data[key];
    }
    
    public Mapping.FlowStateData AllData { get; set; }
  }
}
