
namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This step interface extends AsyncStep by adding the ability to cancel a async task.  This is useful in the case of IFormStep instances
    /// that are disposed (or say times out).
    /// Any async step that needs to be cancellable should implement this interface.
    /// </summary>
    public interface IAsyncStepCancel : IAsyncStep
    {
        /// <summary>
        /// This method will be called for all async running steps when a flow sever object is disposed (may happen when the user logs out).
        /// </summary>
        /// <param name="runningStepData">The tracking data for the running step.</param>
        /// <param name="reason">A string noting why the process is being canceled, i.e. the session expired.</param>
        void Cancel(RunningStepData runningStepData, string reason);
    }

    /// <summary>
    /// This step interface extends IAsyncStepCancel by adding the ability to mark a specific step for cancelation and to cancel all steps.  This is useful in the
    /// case of IFormStep instances that are disposed (or say times out).
    /// Any async step that needs to be cancellable should consider implementing this interface to make canceling globally or on the complete removal of a thread
    /// occur.
    /// </summary>
    public interface IAsyncStepMergeCancel : IAsyncStepCancel
    {
        /// <summary>
        /// This method is called when any async step in the flow is the destination of a link and the link's trigger key flags were set to remove
        /// any async task on the thread to make way for a new one.  It cancels all running async steps.
        /// </summary>
        /// <param name="runningStepData">the step data</param>
        /// <param name="reason">why it is being callled</param>
        /// <param name="isGlobal">is this step on a global thread</param> 
        void Cancel(RunningStepData runningStepData, string reason, bool isGlobal);
    }
}
