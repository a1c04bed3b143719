namespace TorveNor.Utilities.FrameworkUnitTests
{
    /// <summary>
    /// Switches that turn off parts of the runtime during unit tests.
    /// </summary>
    public enum UnitTestBehavior
    {
        /// <summary>
        /// Instructs the Unit Tests to not have instructions on command items, thus they never keep going.
        /// </summary>
        NoFormInstructions,
        /// <summary>
        /// Instructs the Unit Tests to not have any Form Instance events
        /// </summary>
        NoClientEvents,
        /// <summary>
        /// Instructs the Unit Tests to not process the work queue
        /// </summary>
        DoNotProcessWorkQueue
    }
}
