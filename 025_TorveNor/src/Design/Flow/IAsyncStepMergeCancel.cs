/*
 * Adds a Cancel overload with an isGlobal flag to the cancellable async step.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	public interface IAsyncStepMergeCancel : IAsyncStepCancel
	{
		void Cancel(RunningStepData runningStepData, string reason, bool isGlobal);
	}
}
