/*
 * Typed cache over ICacheCore: get or store values by string id, and list every value.
 */
namespace TorveNor.Data.Caching.Interface
{
    public interface ICache<T> : ICacheCore
    {
        T Get(string id);
        string Put(string id, T val);

        string Put(T val);

        T[] GetAll();
        T[] GetAllRaw();
    }
}
