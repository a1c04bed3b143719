using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The serializable data of a connection between two steps, passed between the server and the
    /// Flow UI: which outcome of which step leads to which step, through which ports and bend
    /// points, and how the line is drawn.
    /// </summary>
    [DataContract]
    public class StepConnectionData
    {
        public StepConnectionData()
        {
        }

        internal StepConnectionData(StepConnection connection)
            : this()
        {
            this.Id = connection.Id;
            this.FromStepId = connection.FromStepId;
            this.FromOutcomeName = connection.FromOutcomeName;
            this.ToStepId = connection.ToStepId;
            this.FromPortNumber = connection.FromPortNumber;
            this.ToPortNumber = connection.ToPortNumber;
            this.ConnectClosestPorts = connection.ConnectClosestPorts;
            this.OverrideWidth = connection.OverrideWidth;
            this.StrokeWidth = connection.StrokeWidth;
            this.StrokeDashArray = connection.StrokeDashArray;
            // A connection without bend points gives an empty list rather than null.
            this.Waypoints = (connection.Waypoints ?? new StepConnectionWaypoint[0])
                .Select(w => new StepConnectionWaypointData() { X = w.X, Y = w.Y })
                .ToArray();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string FromStepId { get; set; }

        [DataMember]
        public string FromOutcomeName { get; set; }

        [DataMember]
        public string ToStepId { get; set; }

        [DataMember]
        public int FromPortNumber { get; set; }

        [DataMember]
        public int ToPortNumber { get; set; }

        [DataMember]
        public bool ConnectClosestPorts { get; set; }

        [DataMember]
        public bool OverrideWidth { get; set; }

        [DataMember]
        public int StrokeWidth { get; set; }

        [DataMember]
        public int[] StrokeDashArray { get; set; }

        [DataMember]
        public StepConnectionWaypointData[] Waypoints { get; set; }
    }
}
