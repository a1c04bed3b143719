using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// One directed edge between two steps of a flow, keyed by UniqueStepIdForConnections rather
    /// than step name, since names can repeat.
    /// </summary>
    [DataContract]
    public class ConvertedConnection
    {
        /// <summary>
        /// Maps to ConvertedStep's UniqueStepIdForConnections property, this identifies which 'node' this connection goes to
        /// </summary>
        [DataMember]
        public string TargetStepId { get; set; }
        /// <summary>
        /// Maps to ConvertedStep's UniqueStepIdForConnections property, this identifies which 'node' this connection comes from
        /// </summary>
        [DataMember]
        public string SourceStepId { get; set; }
        /// <summary>
        /// The outcome path.
        /// </summary>
        [DataMember]
        public string PathName { get; set; }
        /// <summary>
        /// The order of the ports on the step node, needed to help visually recreate the flow diagram -OPTIONAL (will will be ordered based on the way declared in the data)
        /// </summary>
        [DataMember]
        public int SourcePortNumberOnStep { get; set; }
        /// <summary>
        /// The order of the ports on the step node, needed to help visually recreate the flow diagram - OPTIONAL (will will be ordered based on the way declared in the data)
        /// </summary>
        [DataMember]
        public int TargetPortNumberOnStep { get; set; }
    }
}
