/*
 * Data contract that carries three integer counts for a checkout: resources to update, resources
 * to merge and resources to delete.
 */
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace Decisions.DesignerRepository.Client
{
    [DataContract]
    public class CheckoutResourceCounts
    {
        [DataMember]
        public int ToUpdate { get; set; }
        [DataMember]
        public int ToMerge { get; set; }
        [DataMember]
        public int ToDelete { get; set; }
    }
}
