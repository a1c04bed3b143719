/*
 * Builds property-listing facades for types and returns their properties as arrays. A QuameVex
 * whose ToNativeType gives a Type gets a ReflectionObjectFacade; every other case yields null.
 * GetObjectProperties(Type) wraps the Type in a QuameVex and takes the DecisionsType path, which
 * optionally sorts and numbers the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Static class that creates object facades and lists object properties.
    /// </summary>
    public static class ObjectFacadeFactory
    {
        public static IObjectFacade GetFacade(DecisionsType type)
        {
            if (type is QuameVex)
            {
                Type nativeType = ((QuameVex)type).ToNativeType();
                if (nativeType != null)
                    return GetFacade(nativeType);
            }
            else if (type is DecisionsDefinedType)
            {
            }
            // A null facade makes GetObjectProperties return an empty array rather than throw.
            return null;
        }

        public static IObjectFacade GetFacade(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            return new ReflectionObjectFacade(type);
        }

        public static ObjectPropertyInfo[] GetObjectProperties(Type type, bool sort = true, bool respectCutOff = true)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            return GetObjectProperties(new QuameVex(type), sort, respectCutOff);
        }

        public static ObjectPropertyInfo[] GetObjectProperties(DecisionsType type, bool sort = true, bool respectCutOff = true)
        {
            List<ObjectPropertyInfo> ret = new List<ObjectPropertyInfo>();
            IObjectFacade facade = GetFacade(type);
            // A facade returning null properties counts as having none.
            if (facade != null)
                ret.AddRange(facade.GetProperties(respectCutOff) ?? new ObjectPropertyInfo[0]);

            if (sort)
            {
                ret.Sort(new ObjectPropertyInfoComparer());
                // SortIndex follows sorted order, so three properties get 0, 10 and 20; without
                // sort, SortIndex is left unset.
                for (int i = 0; i < ret.Count; i++)
                    ret[i].SortIndex = i * 10; //give it a bit of breathing room
            }

            return ret.ToArray();
        }
    }
}
