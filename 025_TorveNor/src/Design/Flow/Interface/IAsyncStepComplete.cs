/*
 * Adds a completion callback; params allows zero or more ResultData values.
 */
namespace TorveNor.Design.Flow.Interface
{
    public interface IAsyncStepComplete : IAsyncStep
    {
        void OnComplete( RunningStepData runningStepData, params ResultData[] resultData );
    }
}
