namespace TorveNor.Design
{
    using System.ComponentModel;

    /// <summary>
    /// Defines how to reference a specific service called via
    /// a Service or Service RESTful Step.
    /// </summary>
    /// <remarks>
    /// Do not remove or reorder options without taking the likely
    /// impact to coded steps into account;
    /// Getting the wrong type of handling could come from either enum
    /// value lineup changes, or even logic pathway changes.
    /// Consider if it breaks down by value or pathway.
    /// </remarks>
    public enum ServiceReferenceType
    {
        // the first one being zero and therefore default helps quite a bit with front end usage
        // where not specifing anything doesn't default it to IdorPath (the one that works with both), it'll default it to Id!

        /// <summary>
        /// Specify a service by numeric Id or full path (includes namespace + name).
        /// </summary>
        [Description("Id or Path")]
        IdOrPath = 0,

        /// <summary>
        /// Specify a service by numeric Id
        /// </summary>
        [Description("Id")]
        Id = 1,

        /// <summary>
        /// Specify a service by full path (includes namespace + name)
        /// </summary>
        [Description("Path")]
        Path = 2,

        /// <summary>
        /// Specify URL to service
        /// </summary>
        [Description("Url")]
        Url = 3
    }
}
