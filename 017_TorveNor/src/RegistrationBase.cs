/*
 * Maps types to registered objects and answers lookups by walking a requested type's class chain
 * and the interfaces introduced at each level of it. Registration writes into map and empties the
 * lookup caches, so later answers reflect the change. GetObject returns the first match and caches
 * it in hits or misses, while GetAll gathers matches from every level and caches them in allhits
 * or allMisses. GetObject, GetAll and the three mutating methods all take the same lock.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using TorveNor;

namespace TorveNor
{
    /// <summary>
    /// This is a class that can be shared between an object registry service and any registration
    /// classes that need to register types with weights against that object registry.  We can have many objects
    /// registered for the same type.  
    /// </summary>
	/// @MethodIgnoreForLoopback
    public class RegistrationBase<T>
    {
        /// <summary>
        /// False unless set by the second constructor. When false, a new registration replaces the
        /// earlier ones under that exact type.
        /// </summary>
        private bool allowMultiple;
        /// <summary>
        /// Each list holds at least one object, because a list is created only immediately before
        /// an object is added to it.
        /// </summary>
        private Dictionary<Type, List<T>> map = new Dictionary<Type, List<T>>();
        /// <summary>
        /// Caches keyed by the requested type: hits and misses serve GetObject, while allhits and
        /// allMisses serve GetAll.
        /// </summary>
        private Dictionary<Type, T> hits = new Dictionary<Type, T>();
        private HashSet<Type> misses = new HashSet<Type>();
        private HashSet<Type> allMisses = new HashSet<Type>();
        private Dictionary<Type, T[]> allhits = new Dictionary<Type, T[]>();
        private static object MISS = new object();
        private object lockobject = new object();
        /// <summary>
        /// Shared empty result returned for cached GetAll misses.
        /// </summary>
        private T[] EMPTY = new T[0];
        
        public RegistrationBase()
        {
        }

        public RegistrationBase(bool allowMultiRegistration)
        {
            allowMultiple = allowMultiRegistration;
        }

        public bool IsTypeSupported(Type type)
        {
            // True when GetObject finds a match, so it fills the same caches that GetObject uses.
            return GetObject(type) != null;
        }

        public void RegisterObjectForType(Type type, T o)
        {
            lock (this.lockobject) // NOTE: I'm worrying about speed over paralellism 
            {
                // Any registration can change the answer for many requested types, such as
                // subclasses of the key, so every cache is emptied.
                this.hits.Clear();
                this.misses.Clear();
                this.allhits.Clear();
                this.allMisses.Clear();
                if (!this.map.ContainsKey(type))
                {
                    this.map.Add(type, new List<T>());
                }

                if (!this.allowMultiple)
                {
                    // Replacing clears the list for this exact key only; registrations under base
                    // types or interfaces stay in place.
                    this.map[type].Clear();
                }
                this.map[type].Add(o);
            }
        }

        public Type[] RegisteredTypes 
        {
            get { return map.Keys.ToArray(); }
        }

        public void ClearType(Type t)
        {
            lock (this.lockobject) // NOTE: I'm worrying about speed over paralellism 
            {
                // Removes the entry for t and empties the hits and allhits caches.
                this.hits.Clear();
                this.allhits.Clear();
                if (this.map.ContainsKey(t)) this.map.Remove(t);
            }
        }

        public void Clear()
        {
            lock (this.lockobject)
            {
                this.map.Clear();
                this.hits.Clear();
                this.allhits.Clear();
                this.misses.Clear();
                this.allMisses.Clear();
            }
        }

        /// <summary>
        /// Can match an interface (or a class) to many objects
        /// </summary>
        /// <param name="type"></param>
        /// <returns>an array of all registered objects for a given type if there are any (0 if none)</returns>
        public T[] GetAll(Type type)
        {
            lock (this.lockobject) // NOTE: I'm worrying about speed over paralellism 
            {
                if (type == null)
                {
                    throw new LoggedException("you must send in a type to this method");
                }

                T[] hit = null;
                if (this.allhits.TryGetValue(type, out hit))
                {
                    // A copy is returned, so callers cannot change the cached array.
                    return (T[])hit.Clone();
                }
                else if (this.allMisses.Contains(type))
                {
                    return this.EMPTY;
                }

                // The walk starts at the requested type and climbs BaseType until it reaches
                // object or null. Matches are gathered level by level, so those for the type
                // itself come before those for its base classes.
                Type interfaceOwner = type;

                List<T> ret = new List<T>();

                while (interfaceOwner != typeof(object))
                {
                    IEnumerable<Type> implementedInterfaces = interfaceOwner.GetInterfaces();
                    // A level with no interfaces at all matches only a key equal to the class
                    // itself.
                    if (implementedInterfaces == null || implementedInterfaces.Count() == 0)
                    {
                        IDictionaryEnumerator en = this.map.GetEnumerator();
                        while (en.MoveNext())
                        {
                            Type key = (Type)en.Key;
                            if (interfaceOwner == key)
                            {
                                T[] objects = this.map[key].ToArray();
                                ret.AddRange(objects);
                            }
                        }

                        interfaceOwner = interfaceOwner.BaseType;
                        if (interfaceOwner == null) 
                        {
                            break;
                        }
                        continue;
                    }

                    // Interfaces reported by the base class are removed, which leaves those first
                    // introduced at this level. For example, with class B : A, IFoo and A : IBar,
                    // level B checks B and IFoo, and level A checks A and IBar.
                    Type[] inheritedInterfaces;
                    if (interfaceOwner.BaseType != null)
                    {
                        inheritedInterfaces = interfaceOwner.BaseType.GetInterfaces();
                    }
                    else
                    {
                        // An interface type has no BaseType, so every interface it extends counts
                        // as introduced here and the walk ends after this level.
                        inheritedInterfaces = new Type[0];
                    }
                    
                    List<Type> trueInterfaces = new List<Type>();
                    trueInterfaces.AddRange(implementedInterfaces);
                    foreach (Type inheritedInterface in inheritedInterfaces)
                    {
                        trueInterfaces.Remove(inheritedInterface);
                    }

                    // Within a level, matches are added in the dictionary's enumeration order.
                    IDictionaryEnumerator en2 = this.map.GetEnumerator();
                    while (en2.MoveNext())
                    {
                        Type key = (Type)en2.Key;
                        if (interfaceOwner == key)
                        {
                            ret.AddRange(this.map[key].ToArray());
                            continue;
                        }
                        else
                        {
                            foreach (Type inter in trueInterfaces.ToArray())
                            {
                                if (inter == key)
                                {
                                    T[] objects = this.map[key].ToArray();
                                    ret.AddRange(objects);
                                }
                            }
                        }
                    }
                    interfaceOwner = interfaceOwner.BaseType;
                    if (interfaceOwner == null)
                    {
                        break;
                    }
                }

                // An empty result is cached as a miss and answered with the shared EMPTY array. A
                // hit caches the array, and later callers get a copy of it.
                if (ret.Count == 0)
                {
                    this.allMisses.Add(type);
                }
                else
                {
                    this.allhits[type] = ret.ToArray();
                }

                return ret.ToArray();
            }
        }


        /// <summary>
        /// This is the primary method of registry lookup.  This is a one to one mapping between inerfaces
        /// and objects, so if you register more than one object for a given interface you'll only get hte first one.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>null if there are no matches or the object registered to the given type</returns>
        public T GetObject(Type type)
        {
            lock (this.lockobject) // NOTE: I'm worrying about speed over paralellism 
            {
                if (type == null)
                {
                    throw new LoggedException("you must send in a type to this method");
                }

                T hit = default(T);
                if (this.hits.TryGetValue(type, out hit))
                {
                    return hit;
                }
                else if (this.misses.Contains(type))
                {
                    return default(T);
                }

                Type interfaceOwner = type;

                // Uses the same walk as GetAll, but stops at the first key that equals the current
                // class or one of its newly introduced interfaces. It returns that key's first
                // registration, so with allowMultiple the earliest object added wins.
                while (interfaceOwner != typeof(object))
                {
                    Type[] implementedInterfaces = interfaceOwner.GetInterfaces();
                    if (implementedInterfaces == null || implementedInterfaces.Length == 0)
                    {
                        IDictionaryEnumerator en = this.map.GetEnumerator();
                        while (en.MoveNext())
                        {
                            Type key = (Type)en.Key;
                            if (interfaceOwner == key)
                            {
                                T o = this.map[key][0];
                                this.hits[type] = o;
                                return o;
                            }
                        }

                        interfaceOwner = interfaceOwner.BaseType;
                        if (interfaceOwner == null)
                        {
                            break;
                        }
                        continue;
                    }

                    Type[] inheritedInterfaces;
                    if (interfaceOwner.BaseType != null)
                    {
                        inheritedInterfaces = interfaceOwner.BaseType.GetInterfaces();
                    }
                    else
                    {
                        inheritedInterfaces = new Type[0];
                    }

                    List<Type> trueInterfaces = new List<Type>();
                    trueInterfaces.AddRange(implementedInterfaces);
                    foreach (Type inheritedInterface in inheritedInterfaces)
                    {
                        trueInterfaces.Remove(inheritedInterface);
                    }

                    IDictionaryEnumerator en2 = this.map.GetEnumerator();
                    while (en2.MoveNext())
                    {
                        Type key = (Type)en2.Key;
                        if (interfaceOwner == key)
                        {
                            this.hits[type] = this.map[key][0];
                            return this.map[key][0];
                        }
                        else
                        {
                            foreach (Type inter in trueInterfaces.ToArray())
                            {
                                if (inter == key)
                                {
                                    T o = this.map[key][0];
                                    this.hits[type] = o;
                                    return o;
                                }
                            }
                        }
                    }
                    interfaceOwner = interfaceOwner.BaseType;
                    if (interfaceOwner == null)
                    {
                        break;
                    }
                }

                // Misses are cached as well, so a repeat lookup for the same type skips the walk
                // until a registration or Clear empties the cache.
                this.misses.Add(type);
                return default(T);
            }
        }


        /// <summary>
        /// Flattens every list in map's enumeration order, keeping each type's objects in the order
        /// they were added.
        /// </summary>
        public T[] AllRegistrations
        {
            get
            {
                List<T> retList = new List<T>();

                foreach (List<T> regs in this.map.Values)
                {
                    foreach (T o in regs)
                    {
                        retList.Add(o);
                    }
                }

                return retList.ToArray();
            }
        }
    }
}
