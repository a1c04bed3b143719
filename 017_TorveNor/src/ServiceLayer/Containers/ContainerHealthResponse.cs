/*
 * Carries the single answer sent back to a container after a health check-in.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Containers
{
    [DataContract]
    public sealed class ContainerHealthResponse
    {
        [DataMember]
        public bool CanRun;
    }
}
