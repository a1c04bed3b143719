/*
 * Data contract that reports the result of a checkin: the revision identifier, checkin info for
 * each resource, and any error messages.
 */
using System.Runtime.Serialization;

using TorveNor;
using TorveNor.ServiceLayer;

namespace Decisions.DesignerRepository.Client
{
    [DataContract]
    public class CheckinResult
    {
        [DataMember]
        public string RevisionId { get; set; }

        [DataMember]
        public ResourceCheckinInfo[] Resources { get; set; }

        [DataMember]
        public string[] Errors { get; set; }
    }
}
