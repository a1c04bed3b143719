namespace TorveNor.ServiceLayer.Agent
{
    using System;
    /// <summary>
    /// Provides an interface for an object to specify where an agent should send its results.
    /// </summary>
    public interface IAgentResultsHandler
    {
        /// <summary>
        /// Posts the results contained within the given instructions object.
        /// </summary>
        /// <param name="instructions">The instructions including the results and the destination.</param>
        void PostResult(AgentInstructions instructions, AgentInstructionsResult r);

        /// <summary>
        /// Posts information regarding a timeout for the instructions.
        /// </summary>
        /// <param name="instructions">The instructions that were timed out.</param>
        void PostTimeout(AgentInstructions instructions);

        /// <summary>
        /// Posts information regarding an error that occured while processing the instructions.
        /// </summary>
        /// <param name="instructions">The instructions that were being processed.</param>
        /// <param name="errorDetails">The message / stack trace of the error just encountered.</param>
        void PostError(AgentInstructions instructions, string errorDetails);

        /// <summary>
        /// Posts information regarding the starting of the given instructions.
        /// </summary>
        /// <param name="instructions">The instructions that have just been started processing.</param>
        void PostStart(AgentInstructions instructions);

        /// <summary>
        /// Posts information regarding the ending of the given instructions.
        /// </summary>
        /// <param name="instructions">The instructions that have just finished processing.</param>
        void PostEnd(AgentInstructions instructions);
        
        /// <summary>
        /// Posts status information regarding the given instructions.
        /// </summary>
        /// <param name="instructions">The instructions that are currenlty being processed.</param>
        /// <param name="statusDateTime">A time indicator for the status message.</param>
        /// <param name="statusMessage">The message indicating what is currently occurring.</param>
        void PostStatus(AgentInstructions instructions, DateTime statusDateTime, string statusMessage);
    }
}
