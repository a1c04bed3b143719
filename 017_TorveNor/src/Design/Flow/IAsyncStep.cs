namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that is started and completes asynchronously.
    /// </summary>
    public interface IAsyncStep : IStep
    {
        /// <summary>
        /// Starts the step.
        /// </summary>
        /// <param name="data">The start data of the step.</param>
        void Start(StepStartData data);
    }

    /// <summary>
    /// An async step that can decide whether it runs asynchronously.
    /// </summary>
    public interface IAsyncStepEx : IAsyncStep
    {
        /// <summary>
        /// Whether the step runs asynchronously.
        /// </summary>
        bool IsAsync();
    }

    /// <summary>
    /// An async step that can be waited on.
    /// </summary>
    public interface IAsyncStepWait
    {
        /// <summary>
        /// Whether to wait for the step to complete.
        /// </summary>
        bool WaitForCompletion();
    }
}
