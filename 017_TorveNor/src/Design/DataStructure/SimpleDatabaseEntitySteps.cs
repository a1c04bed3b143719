/*
 * Thin pass-through wrapper that gives instance methods for fetching, counting, checking, saving
 * and deleting entities of type T, each delegating to a single ORM<T>.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.DataStructure
{
    public class SimpleDatabaseEntitySteps<T> where T : BaseORMEntity
    {
        /// <summary>
        /// Static, so every instance with the same T shares this one mapper.
        /// </summary>
        static ORM<T> orm = new ORM<T>();

        public T[] FetchAll()
        {
            return orm.Fetch();
        }

        public T FetchByID(string id)
        {
            return orm.Fetch(id);
        }

        public void Delete(string id)
        {
            orm.Delete(id);
        }

        public void Save(T value)
        {
            orm.Store(value);
        }

        public bool Exists(string id)
        {
            return orm.Exists(id);
        }

        public long GetCount()
        {
            return orm.GetTotalCount(typeof(T));
        }
    }
}
