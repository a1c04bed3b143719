/*
 * Serializable pair of display text and id, both exposed as data-contract members.
 */
using System.Runtime.Serialization;
using System.Security.Policy;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    [DataContract]
    public class SearchResultItem
    {
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string Id { get; set; }
    }
}
