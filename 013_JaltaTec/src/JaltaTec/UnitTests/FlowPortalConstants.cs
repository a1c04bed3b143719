namespace JaltaTec.UnitTests
{
    /// <summary>
    /// Waits of the browser tests' page models.
    /// </summary>
    public static class FlowPortalConstants
    {
        /// <summary>
        /// Seconds a page model waits for a condition of the portal beyond its usual short wait.
        /// </summary>
        public const int ADDITIONAL_WAIT_FOR_CONDITION = 5;
    }
}
