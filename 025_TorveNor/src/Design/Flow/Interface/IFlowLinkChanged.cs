using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface
{
	/// <summary>
	/// A step can implement this interface to 
	/// receive notification that same link was added/removed from incoming or outbound collection 
	/// of that step.
	/// </summary>
	public interface IFlowLinkChanged : IAddedToFlow
	{
		/// <summary>
		/// An indicator that a new inbound link was added or existing one was deleted
		/// </summary>
		void InboundLinkChanged();

		/// <summary>
		/// An indicator that a new outbound link was added or existing one was deleted
		/// </summary>
		void OutboundLinkChanged();
	}
}
