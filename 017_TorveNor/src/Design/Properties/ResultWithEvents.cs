/*
 * Serializable result value plus accompanying event DataPairs.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties;

[DataContract]
public class ResultWithEvents
{
	[DataMember] 
	public DataPair Value { get; set; }
	[DataMember]
	public DataPair[] Events { get; set; }
	/// <summary>
	/// Null leaves Value null; anything else is wrapped under the "result" key.
	/// </summary>
	public void SetResult(object result)
	{
		Value = result != null ? new DataPair("result", result) : null;
	}
}
