/*
 * An async step that can also be cancelled for a running step, with a reason.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	public interface IAsyncStepCancel : IAsyncStep
	{
		void Cancel(RunningStepData runningStepData, string reason);
	}
}
