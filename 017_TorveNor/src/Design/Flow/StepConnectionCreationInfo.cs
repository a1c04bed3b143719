using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Extra information sent by the designer when a connection is drawn between two steps.
    /// </summary>
    [DataContract]
    public class StepConnectionCreationInfo
    {
        /// <summary>
        /// The bend points the user placed while drawing the connection.
        /// </summary>
        [DataMember]
        public StepConnectionWaypointData[] Waypoints { get; set; }

        /// <summary>
        /// When set, the designer picks the closest ports instead of the port numbers given.
        /// </summary>
        [DataMember]
        public bool ConnectClosestPorts { get; set; }
    }
}
