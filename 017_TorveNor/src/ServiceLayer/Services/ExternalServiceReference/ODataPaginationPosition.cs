/*
 * Stores the state passed between paginated calls of the get-all step: the next URL to request,
 * the item counts since the last generated $skip and overall, and the base query URI used to build
 * $skip pages.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    [DataContract]
    public class ODataPaginationPosition
    {
        [WritableValue]
        [DataMember]
        public string PagingInfo { get; set; }
        
        [WritableValue]
        [DataMember]
        public int ResultsSinceLastSkip { get; set; }

        [WritableValue]
        [DataMember]
        public int TotalResults { get; set; } 

        [WritableValue]
        [DataMember]
        public string BaseQueryUri { get; set; }
    }
}
