using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Flow waypoint types.
    /// </summary>
    [DataContract]
    public enum FlowStepWaypointType
    {
        /// <summary>
        /// The legacy start/stop graphic of the flow - a black circle.
        /// </summary>
        [EnumMember]
        [Description("Start/End Circle")]
        Circle = 0,
        /// <summary>
        /// Used in exception paths.
        /// </summary>
        [EnumMember]
        Exception = 1,
        /// <summary>
        /// Used for other paths.
        /// </summary>
        [EnumMember]
        Path = 2
    }
}
