/*
 * Base for the events that PeerCacheService.ServerEvent receives and runs through Apply.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [KnownType("GetKnownTypes")]
    [DataContract]
    public abstract class NotifyServerEvent : IPeerUpdateEvent
    {
        public abstract void Apply(string sourceIp);
        /// <summary>
        /// Named by the KnownType attribute, so the data contract serializer can accept these types
        /// as subclasses when it deserializes a NotifyServerEvent.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            return TorveNor.Utilities.TypeUtilities.FindAllPublicTypes(typeof(NotifyServerEvent));
        }
    }
}
