/*
 * Maps types to registered objects and resolves a requested type by walking from it up its base
 * types. At each level it matches the type itself, or an interface that level adds. Results of
 * single and all lookups are cached per requested type. Each registration or removal clears the
 * caches, so later lookups follow the current map. Registration, removal and lookups run under one
 * lock.
 */
using System;
using System.Collections.Generic;

namespace TorveNor
{
    public class RegistrationBase<T>
    {
        public RegistrationBase()
        {
        }
        /// <summary>
        /// When allowMultiRegistration is false, registering a type replaces its earlier object;
        /// when true, objects accumulate in the order registered.
        /// </summary>
        public RegistrationBase(bool allowMultiRegistration)
        {
            this.allowMultiple = allowMultiRegistration;
        		}

        /// <summary>
        /// Registered objects, keyed by the exact type or interface they were registered under.
        /// </summary>
        private Dictionary<Type, List<T>> map = new Dictionary<Type, List<T>>();
        /// <summary>
        /// Caches for GetObject: the first match found for each requested type, and the requested
        /// types that matched nothing.
        /// </summary>
        private Dictionary<Type, T> hits = new Dictionary<Type, T>();
        private HashSet<Type> misses = new HashSet<Type>();

        /// <summary>
        /// The same two caches for GetAll.
        /// </summary>
        private HashSet<Type> allMisses = new HashSet<Type>();
        private Dictionary<Type, T[]> allhits = new Dictionary<Type, T[]>();

        private bool allowMultiple = false;

        private Object lockobject = new Object();

        /// <summary>
        /// True when GetObject finds a non-null object; it resolves and caches just as GetObject
        /// does.
        /// </summary>
        public bool IsTypeSupported(Type type)
        {
            return this.GetObject(type) != null;
        }

        /// <summary>
        /// Clears all caches, since a new entry can change the answer for any type that inherits
        /// from or implements this one.
        /// </summary>
        public void RegisterObjectForType(Type type, T o)
        {
            lock (lockobject)
            {
                this.hits.Clear();
                this.misses.Clear();
                this.allhits.Clear();
                this.allMisses.Clear();
                if (!this.map.ContainsKey(type)) this.map.Add(type, new List<T>());
                if (!allowMultiple) this.map[type].Clear();
                this.map[type].Add(o);
            }
        }

        /// <summary>
        /// Removes only the entries registered under exactly this type.
        /// </summary>
        public void ClearType(Type t)
        {
            lock (lockobject)
            {
                this.hits.Clear();
                this.misses.Clear();
                this.allhits.Clear();
                this.allMisses.Clear();
                if (this.map.ContainsKey(t))
                {
                    this.map.Remove(t);
                }
            }
        }

        public void Clear()
        {
            lock (lockobject)
            {
                this.map.Clear();
                this.hits.Clear();
                this.allhits.Clear();
                this.misses.Clear();
                this.allMisses.Clear();
            }
        }

        /// <summary>
        /// Shared empty result returned for cached misses.
        /// </summary>
        private T[] EMPTY = new T[0];
        /// <summary>
        /// Collects every match from the requested type up to, but not including, object, nearest
        /// level first. Each level contributes the objects under the type itself and under the
        /// interfaces first added there. Cache hits return a clone, so callers can't change the
        /// cached array. Example: for B : A, with A implementing IX and B adding IY, the walk
        /// checks B and IY, then A and IX.
        /// </summary>
        public T[] GetAll(Type type)
        {
            lock (lockobject)
            {
                if (type == null) throw new Exception("you must send in a type to this method");
                T[] toReturn = null;
                if (this.allhits.TryGetValue(type, out toReturn)) return (T[])toReturn.Clone();
                if (this.allMisses.Contains(type)) return EMPTY;
                Type t = type;
                List<T> typeList = new List<T>();
                // The walk stops before object, so objects registered under object are not
                // returned.
                while(t != typeof(object))
                {
                    Type[] currentInterfaces = t.GetInterfaces();
                    // A level with no interfaces matches only on its exact type.
                    if (currentInterfaces == null || currentInterfaces.Length == 0)
                    {
                        System.Collections.IDictionaryEnumerator enumerator = this.map.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            Type t1 = (Type) enumerator.Key;
                            if (t == t1)
                            {
                                T[] clonedList = this.map[t1].ToArray();
                                typeList.AddRange(clonedList);
                            }
                        }
                        t = t.BaseType;
                        if (t == null)
                        {
                            break;
                        }
                        continue;
                    }
                    // Interfaces the base type also has are dropped, so each interface is checked
                    // once, at the class closest to object in the chain that has it.
                    Type[] previousInterfaces = t.BaseType != null ? t.BaseType.GetInterfaces() : new Type[]{};
                    List<Type> currentInterfacesToCheckFor = new List<Type>();
                    currentInterfacesToCheckFor.AddRange(currentInterfaces);
                    foreach(Type previous in previousInterfaces) currentInterfacesToCheckFor.Remove(previous);
                    System.Collections.IDictionaryEnumerator enumerator2 = this.map.GetEnumerator();
                    while (enumerator2.MoveNext())
                    {
                        Type t2 = (Type) enumerator2.Key;
                        if (t == t2)
                        {
                            typeList.AddRange(this.map[t2].ToArray());
                            continue;
                        }
                        foreach(Type currentInt in currentInterfacesToCheckFor.ToArray())
                        {
                            if (currentInt == t2)
                            {
                                T[] clonedList = this.map[t2].ToArray();
                                typeList.AddRange(clonedList);
                            }
                        }
                    }
                    t = t.BaseType;
                    // An interface has a null BaseType, so a requested interface type is checked
                    // at one level only, against itself and every interface it extends.
                    if (t == null)
                    {
                        break;
                    }
                    continue;
                }
                // Empty results are cached as misses.
                if (typeList.Count == 0) this.allMisses.Add(type);
                else this.allhits[type] = typeList.ToArray();

                return typeList.ToArray();
            }
        }

        private static Object MISS = new Object();

        /// <summary>
        /// Returns the first object registered for the first match the walk meets, walking levels
        /// in the same order as GetAll, so a nearer level wins over a base type. Within a level,
        /// the map's enumeration order decides which matching key wins. Misses return default(T)
        /// and are cached.
        /// </summary>
        public T GetObject(Type type)
        {
            lock (lockobject)
            {
                if (type == null) throw new Exception("you must send in a type to this method");
                T toReturn = default(T);
                if (this.hits.TryGetValue(type, out toReturn)) return toReturn;
                if (this.misses.Contains(type)) return default(T);
                Type t = type;
                while (t != typeof(object))
                {
                    Type[] currentInterfaces = t.GetInterfaces();
                    if (currentInterfaces == null || currentInterfaces.Length == 0)
                    {
                        System.Collections.IDictionaryEnumerator enumerator = this.map.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            Type t1 = (Type)enumerator.Key;
                            if (t == t1)
                            {
                                T rVal = this.map[t1][0];
                                this.hits[type] = rVal;
                                return rVal;
                            }
                        }
                        t = t.BaseType;
                        if (t == null)
                        {
                            break;
                        }
                        continue;
                    }
                    Type[] previousInterfaces = t.BaseType != null ? t.BaseType.GetInterfaces() : new Type[] { };
                    List<Type> currentInterfacesToCheckFor = new List<Type>();
                    currentInterfacesToCheckFor.AddRange(currentInterfaces);
                    foreach (Type i in previousInterfaces) currentInterfacesToCheckFor.Remove(i);
                    System.Collections.IDictionaryEnumerator enumerator2 = this.map.GetEnumerator();
                    while (enumerator2.MoveNext())
                    {
                        Type t2 = (Type) enumerator2.Key;
                        if (t == t2)
                        {
                            this.hits[type] = this.map[t2][0];
                            return this.map[t2][0];
                        }
                        foreach (Type toCheck in currentInterfacesToCheckFor.ToArray())
                        {
                            if (toCheck == t2)
                            {
                                T rVal = this.map[t2][0];
                                this.hits[type] = rVal;
                                return rVal;
                            }
                        }
                    }
                    t = t.BaseType;
                    if (t == null)
                    {
                        break;
                    }
                    continue;
                }
                this.misses.Add(type);
                return default(T);
            }
        }

        /// <summary>
        /// Every object from every registered type, flattened in the map's enumeration order.
        /// </summary>
        public T[] AllRegistrations
        {
            get
            {
                List<T> toReturn = new List<T>();
                foreach (List<T> v in this.map.Values)
                {
                    foreach (T o in v)
                    {
                        toReturn.Add(o);
                    }
                }
                return toReturn.ToArray();
            }
        }
    }
}
