/*
 * Describes one sample category for the debugging UI: its id, its title, the actions it allows,
 * and its settings.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [DataContract]
    public class SampleCategory
    {
        public SampleCategory()
        {
        }
        public SampleCategory(string name)
        {
            // This constructor uses the name as both Id and Title.
            Id = name;
            Title = name;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public bool CanBeEdit { get; set; }
        /// <summary>
        /// Edit has no DataMember attribute, so the delegate is not serialized and exists only in
        /// memory.
        /// </summary>
        public Action Edit { get; set; }
        [DataMember]
        public bool CanBeRemoved { get; set; }
        [DataMember]
        public bool CanBeExecuted { get; set; }
        [DataMember]
        public int LimitNodesCount { get; set; } = -1;
        [DataMember]
        public DataPair[] Settings { get; set; }
    }
}
