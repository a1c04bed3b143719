/*
 * Untyped cache operations by string id, plus the cache name, fill flow, fill processor and stored
 * type.
 */
using System;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.Caching.Interface
{
	public interface ICacheCore 
	{
		string[] ListIds();
		void Remove(string id);
		void RemoveAll();
		long GetCount();
		string CacheFillFlow { get; set; }
		ICacheFillProcessor CacheFillProcessor { get; set; }
		string CacheName { get; set; }

		Type GetCacheType();
	}
}
