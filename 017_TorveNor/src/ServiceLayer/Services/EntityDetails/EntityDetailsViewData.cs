/*
 * Carries the identifier of a custom view. It is returned in place of generic details when an
 * entity provides its own view data.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    [DataContract]
    public class EntityDetailsViewData
    {
        [DataMember]
        public string ViewId { get; set; }
    }
}
