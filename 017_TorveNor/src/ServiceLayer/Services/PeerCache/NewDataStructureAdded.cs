/*
 * Defines two serializable message payloads: one carries which code buckets to skip, a bucket file
 * name and whether to install a new assembly, and the other wraps a newly defined data structure.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// Utility classes for the Peer Cache Services
    /// </summary>

    [DataContract]
    public class RebuildCodeBucketData
    {
        /// <summary>
        /// Parameterless constructors let data-contract serializers create instances before they
        /// fill the DataMember properties.
        /// </summary>
        public RebuildCodeBucketData()
        { }

        /// <summary>
        /// Stores the given array by reference, and a null list is kept as null.
        /// </summary>
        public RebuildCodeBucketData(
            String[] bucketsToNotRebuild,
            String bucketFileName,
            bool installNewCodeBucketAssembly
        )
        {
            this.BucketsToNotRebuild = bucketsToNotRebuild;
            this.BucketFileName = bucketFileName;
            this.InstallNewCodeBucketAssembly = installNewCodeBucketAssembly;
        }

        [DataMember]
        public String[] BucketsToNotRebuild { get; set; }

        [DataMember]
        public String BucketFileName { get; set; }

        [DataMember]
        public bool InstallNewCodeBucketAssembly { get; set; }
    }

    [DataContract]
    public class NewDefinedDataStructureAdded
    {
        public NewDefinedDataStructureAdded()
        { }

        public NewDefinedDataStructureAdded(TorveNor.Design.DataStructure.DefinedDataStructure data)
        {
            this.Data = data;
        }

        [DataMember]
        public TorveNor.Design.DataStructure.DefinedDataStructure Data { get; set; }
    }
}
