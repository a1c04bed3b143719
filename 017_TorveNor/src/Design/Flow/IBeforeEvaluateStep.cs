namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that is notified before it is evaluated.
    /// </summary>
    internal interface IBeforeEvaluateStep
    {
        /// <summary>
        /// Called before the step is evaluated.
        /// </summary>
        void BeforeEvaluate();
    }
}
