/*
 * Presents any object implementing ICache<X> as an ICache<object>, by finding X through its
 * interfaces and calling the wrapped object's public instance methods by name through reflection.
 * Put checks the value against X before forwarding and reports unloaded assemblies separately,
 * while GetAll copies the typed array it gets back into an object array. The fill-flow and
 * fill-processor properties and GetCacheType go to the wrapped object's ICacheCore implementation,
 * whereas CacheName is kept on the wrapper itself.
 */
using System;
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Data.Caching.Interface
{
    /// <summary>
    /// Wrapper for caches that allows us to cast between these...
    /// Because we can't cast them even if they go to the same types...
    /// </summary>
    internal class CacheWrapper:ICache<object>,ICacheCore
    {
        private readonly object cache;
        private readonly Type cacheType;
        /// <summary>
        /// Holds the item type X found by GetCacheItemType; every Put check and error message uses
        /// it.
        /// </summary>
        private readonly Type T;
        private const BindingFlags INVOKE_FLAGS = BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance;

        public CacheWrapper(object cache)
        {
            if (cache == null)
                throw new ArgumentNullException("cache");
            this.cacheType = cache.GetType();
            this.T = GetCacheItemType(cacheType);
            if (T == null)
                throw new ArgumentException("cache doesn't have a valid type", "cache");
            this.cache = cache;
        }

        /// <summary>
        /// Returns the generic argument of the first ICache&lt;&gt; interface found on the type, or
        /// null, which the constructor turns into an ArgumentException.
        /// </summary>
        private Type GetCacheItemType(Type type)
        {
            foreach (var iface in type.GetInterfaces())
            {
                if (iface.IsGenericType &&
                    iface.GetGenericTypeDefinition() == typeof(ICache<>))
                {
                    return iface.GetGenericArguments()[0];
                }
            }

            return null;
        }
        


        public object Get(string id)
        {
            // Methods are looked up by name at call time, so a mismatch shows up as a reflection
            // exception from InvokeMember rather than at compile time.
            return cacheType.InvokeMember("Get",INVOKE_FLAGS, null, this.cache, new object[] {id});
        }

        public string Put(string id, object val)
        {

            // Null passes only when X is not a value type, so nullable value types are rejected
            // too.
            if (val == null)
            {
                if (T.IsValueType)
                    throw new ArgumentException("val cannot be null as the cache type is a value type : " + T.FullName, "val");
            }
            else if (!T.IsAssignableFrom(val.GetType()))
            {
                // A mismatched value is first checked for unloaded assemblies on either side, and
                // only then reported as a plain type error.
                if (TypeUtilities.IsUnloadedAssembly(T.Assembly))
                    throw new LoggedException("Cache was not reloaded when type was replaced. " + T.FullName);
                if (TypeUtilities.IsUnloadedAssembly(val.GetType().Assembly))
                    throw new LoggedException("Value from an uploaded assembly is being put into cache. " + val.GetType().FullName);
                
                throw new ArgumentException("type of val '" + val.GetType().FullName + "' is not valid. cache type is : " + T.FullName, "val");
            }

            // The two-argument call selects the wrapped cache's Put overload that takes an id and
            // a value.
            return (string)cacheType.InvokeMember("Put",INVOKE_FLAGS, null, this.cache, new[] {id, val});
        }

        public string Put(object val)
        {
            // The one-argument Put applies the same null and type checks but skips the
            // unloaded-assembly checks.
            if (val == null)
            {
                if (T.IsValueType)
                    throw new ArgumentException("val cannot be null as the cache type is a value type : " + T.FullName, "val");
            }
            else if (!T.IsAssignableFrom(val.GetType()))
            {
                throw new ArgumentException("type of val '" + val.GetType().FullName + "' is not valid. cache type is : " + T.FullName, "val");
            }
            return (string)cacheType.InvokeMember("Put",INVOKE_FLAGS, null, this.cache, new[] {val});
        }

        public object[] GetAll()
        {
            // The result is a typed array such as X[], which cannot be cast to object[] when X is
            // a value type; copying through GetValue boxes each element instead.
            Array a = (Array)cacheType.InvokeMember("GetAll", INVOKE_FLAGS, null, this.cache, new object[0]);
            if (a == null)
                return null;
            object[] o = new object[a.Length];
            for (int i = 0; i < a.Length; i++)
                o[i] = a.GetValue(i);

            return o;
        }

        public object[] GetAllRaw()
        {
            return GetAll();
        }

        public string[] ListIds()
        {
            return (string[])cacheType.InvokeMember("ListIds",INVOKE_FLAGS, null, this.cache, new object[0]);
        }

        public void Remove(string id)
        {
            cacheType.InvokeMember("Remove", INVOKE_FLAGS, null, this.cache, new object[] {id});
        }

        public void RemoveAll()
        {
            cacheType.InvokeMember("RemoveAll", INVOKE_FLAGS, null, this.cache, new object[0]);
        }

        public long GetCount()
        {
            // Convert.ChangeType turns a count of another numeric type, such as int, into a long,
            // which a direct unboxing cast would reject.
            return (long)Convert.ChangeType(cacheType.InvokeMember("GetCount", INVOKE_FLAGS, null, this.cache, new object[0]), typeof(long));
        }

        public string CacheFillFlow
        {
            // The as cast yields null when the wrapped object lacks ICacheCore; these accessors
            // would then throw, whereas GetCacheType returns null.
            get { return (cache as ICacheCore).CacheFillFlow; }
            set { (cache as ICacheCore).CacheFillFlow = value; }
        }

        public ICacheFillProcessor CacheFillProcessor
        {
            get { return (cache as ICacheCore).CacheFillProcessor; }
            set { (cache as ICacheCore).CacheFillProcessor = value; }
        }

        /// <summary>
        /// An auto-property on the wrapper, not forwarded to the wrapped cache.
        /// </summary>
        public string CacheName { get; set; }

        public Type GetCacheType()
        {
            return (cache as ICacheCore)?.GetCacheType();
        }

        public override string ToString()
        {
            return "Wrapper of (" + cache.ToString() + ")";
        }
    }
}
