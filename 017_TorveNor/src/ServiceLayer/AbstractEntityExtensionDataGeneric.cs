/*
 * Typed extension data whose OwningEntity casts the cached owner with as, giving null when it is
 * missing or not a T.
 */
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer
{
    [DataContract]
    public abstract class AbstractEntityExtensionDataGeneric<T> : AbstractEntityExtensionData where T : AbstractEntity
    {
        public T OwningEntity
        {
            get {
                return GetEntity() as T;
            }
        }
    }
}
