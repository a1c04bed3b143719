/*
 * Entity cache with lookup by id, per-item updates and a full Refresh.
 */
using System;

namespace TorveNor.Data.ORMapper 
{
	public interface IEntityCache 
	{
		IORMEntity GetFromCache( string id );
		Type GetCacheType();
		void UpdateCacheForItem(Type type, string id, UpdateType updateType, IORMEntity entity);
        void Refresh();
    }
}
