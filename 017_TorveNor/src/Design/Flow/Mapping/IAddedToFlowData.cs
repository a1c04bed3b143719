using TorveNor.Design.Flow.Interface;

namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// DataDescriptions that are added to flow that need a portion of data
/// </summary>
public interface IAddedToFlowData
{
	/// <summary>
	/// Called after the value has been added to the flow.
	/// </summary>
	void ValueAdded();
}
