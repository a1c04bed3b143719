/*
 * Declares a WCF operation that profiles a flow from a single FlowProfileParameters object and
 * returns a string.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Execution
{
	[ServiceContract()]
	public interface IFlowProfileService
	{
		[OperationContract()]
		string ProfileFlowWithDataAndTrackingId(AbstractUserContext userContext, FlowProfileParameters profileParameters);
	}
}
