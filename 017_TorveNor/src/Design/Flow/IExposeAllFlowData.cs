namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An interaface for flow steps to specify if all of the "flow-wide" data should be exposed to them.
    /// </summary>
    internal interface IExposeAllFlowData
    {
        /// <summary>
        /// If the step supports global flow data (i.e. all of "self", "parent", etc.), this should return true.
        /// </summary>
        bool ExposeAllFlowData { get; set; }
    }
}
