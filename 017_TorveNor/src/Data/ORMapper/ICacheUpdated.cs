/*
 * Notified with a type, an id and an UpdateType when cached entities change.
 */
using System;

namespace TorveNor.Data.ORMapper 
{
	public interface ICacheUpdated
    {
        void CacheUpdates(Type t, string id, UpdateType updateType);
    }
}
