/*
 * Typed cache over ICacheCore; both Put overloads return a string id, and one takes no id.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.Caching.Implementations;

namespace TorveNor.Data.Caching.Interface
{
	public interface ICache<T>: ICacheCore
	{
		T Get(string id);
		string Put(string id, T val);
		string Put(T val);
		T[] GetAll();
		T[] GetAllRaw();
	}
}
