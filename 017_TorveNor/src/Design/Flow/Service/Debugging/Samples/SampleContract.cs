using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using Newtonsoft.Json;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// Contract class used for transferring sample information over the web in user friendly way.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class SampleContract
    {
        /// <summary>
        /// Parameterless constructor for serializers that create the contract before filling its
        /// members.
        /// </summary>
        public SampleContract() { }

        /// <summary>
        /// Constructor for creating the sample contract from the sample.
        /// </summary>
        public SampleContract(Sample sample)
        {
            // The type name is read from the sample type below, so a sample without one is
            // rejected before any field is set.
            if (sample.SampleType == null) throw new Exception("Sample contract can not be created for sample without sample type");

            Id = sample.Id;
            // The sample's entity name is exposed as the contract name.
            Name = sample.EntityName;
            SampleTypeName = sample.SampleType.Name;
            CreatedOnDate = sample.CreatedOnDate;
        }
        
        /// <summary>
        /// Only members marked as data members are serialized with the contract.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Name {get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SampleTypeName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime CreatedOnDate { get; set; }
    }
}
