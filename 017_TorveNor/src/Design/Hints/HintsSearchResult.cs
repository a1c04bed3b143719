using System.Runtime.Serialization;

namespace TorveNor.Design.Hints
{
    /// <summary>
    /// A class which is returned when retrieving hint data
    /// </summary>
    [DataContract]
    public sealed class HintsSearchResult
    {
        /// <summary>
        /// Are there more hints to be had?
        /// </summary>
        [DataMember]
        public bool HasMoreHints { get; set; }

        /// <summary>
        /// The hints to return
        /// </summary>
        [DataMember]
        public AbstractHintData[] Hints { get; set; }
    }
}
