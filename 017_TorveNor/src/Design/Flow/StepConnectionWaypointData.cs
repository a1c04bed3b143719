/*
 * A data-contract point with integer X and Y, both serialized members.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class StepConnectionWaypointData
    {
        [DataMember]
        public int X { get; set; }

        [DataMember]
        public int Y { get; set; }
    }
}
