/*
 * Data-contract types for group search results: a total count and an array of name and id pairs,
 * with each member marked DataMember so the contract serializer includes it.
 */
using System.Security.Principal;
using System.ServiceModel;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer.Services.Groups
{
    [DataContract]
    public class GroupSearchReturn
    {
        [DataMember]
        public long TotalCountAvailable { get; set; }
        [DataMember]
        public GroupIdentifier[] GroupIdentifiers { get; set; }
    }
    [DataContract]
    public class GroupIdentifier
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Id { get; set; }
    }
}
