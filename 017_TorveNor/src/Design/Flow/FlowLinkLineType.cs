using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The flow link line type.
    /// </summary>
    [DataContract]
    public enum FlowLinkLineType
    {
        /// <summary>
        /// Uses the default (global if there is no flow override) setting to determine the link line type.
        /// </summary>
        [EnumMember]
        Default,
        /// <summary>
        /// Sets the link line type to direct.
        /// </summary>
        [EnumMember]
        Direct,
        /// <summary>
        /// Sets the link line type to "corner".
        /// </summary>
        [EnumMember]
        Cornered
    }
}
