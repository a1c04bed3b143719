namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The step evaluation instructions for executing the selected steps
    /// </summary>
    public enum EvaluatedStepRunInstructions
    {
        /// <summary>
        /// All of the selected steps will run by themselves
        /// </summary>
        RunStepExclusive,

        /// <summary>
        /// All of the selected steps will run simultaneously
        /// </summary>
        RunStepAlongside
    }
}
