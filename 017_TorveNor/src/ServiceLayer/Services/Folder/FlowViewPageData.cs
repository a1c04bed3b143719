/*
 * A view page data contract that also carries a flow id.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class FlowViewPageData : ViewPageData
    {
        [DataMember]
        public string FlowId { get; set; }
    }
}
