/*
 * Serializable record naming a component, the surface it sits on, and the ID of its component
 * provider.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class SurfaceComponentInfo
    {
        [DataMember]
        public string ComponentId { get; set; }

        [DataMember]
        public string SurfaceId { get; set; }

        [DataMember]
        public string ComponentProviderId { get; set; }
    }
}
