using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// An Extension of IAsyncStep this interface provides all the asynchronous functionality but provides a simplified callback that only calls
/// the owning step.
/// </summary>
public interface IAsyncStepComplete : IAsyncStep
{
    /// <summary>
    /// Hides the IAsyncStep OnComplete with a simpler version; implementers must provide this one.
    /// </summary>
    new void OnComplete(RunningStepData runningStepData, params ResultData[] resultData);
}
