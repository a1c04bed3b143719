/*
 * Flow state data tagged with a result path name. Values go to the FlowStateData base through the
 * overload that matches their form: a dictionary, a DataPair array or key-value pairs.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;

namespace TorveNor.Design.Flow
{
  [Writable]
  public class ResultData : FlowStateData
  {
    /// <summary>
    /// Marked WritableValue so it is included when instances are written. It stays null when the
    /// parameterless constructor is used, and it has no setter.
    /// </summary>
    [WritableValue]
    private string resultPath;

    public ResultData()
    {
    }

    public ResultData(string resultPathName)
    {
      this.resultPath = resultPathName;
    }

    public ResultData(string resultPath, IDictionary<string, object> values) : base(values)
    {
      this.resultPath = resultPath;
    }

    public ResultData(string resultPath, DataPair[] values) : base(values)
    {
      this.resultPath = resultPath;
    }

    /// <summary>
    /// With params, a call with only a path also binds to this overload and passes an empty array
    /// to the base.
    /// </summary>
    public ResultData(string resultPath, params KeyValuePair<string, object>[] values) : base(values)
    {
      this.resultPath = resultPath;
    }

    public string ResultPath
    {
      get
      {
        return resultPath;
      }
    }

  }
}
