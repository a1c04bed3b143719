using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// The relation kinds found by a search, at most the count asked for, and how many matched in
    /// all.
    /// </summary>
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public class RelationSearchReturn
    {
        [DataMember]
        public RelationInfo[] Relations { get; set; }

        [DataMember]
        public int TotalCount { get; set; }
    }
}
