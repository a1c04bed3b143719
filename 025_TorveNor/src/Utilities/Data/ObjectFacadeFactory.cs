/*
 * Builds IObjectFacade instances and property lists for types. A QuameVex is turned into its
 * native Type and wrapped in a ReflectionObjectFacade. Any other DecisionsType, including a
 * DecisionsDefinedType, yields null. GetObjectProperties reads the properties through that facade
 * and can sort and number them.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
     /// <summary>
    /// Factory for getting object facades
    /// </summary>
    public static class ObjectFacadeFactory
    {
        /// <summary>
        /// Returns null rather than throwing when the argument is null, is not a QuameVex, or has
        /// no native type.
        /// </summary>
        public static IObjectFacade GetFacade(DecisionsType type)
        {
            if (type is QuameVex)
            {
                Type t = ((QuameVex) type).ToNativeType();
                if (t != null)
                    return GetFacade(t);
            }
            else if (type is DecisionsDefinedType)
            {
            }

            return null;
        }

        public static IObjectFacade GetFacade(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            return new ReflectionObjectFacade(type);
        }

        public static ObjectPropertyInfo[] GetObjectProperties(Type type, bool sort = true, bool respectCutOff = true)
        {
            if (type == null) throw new ArgumentNullException("type");
            // The Type is wrapped in a QuameVex and unwrapped again by GetFacade, so both
            // overloads share one path.
            return GetObjectProperties(new QuameVex(type), sort, respectCutOff);
        }

        public static ObjectPropertyInfo[] GetObjectProperties(DecisionsType type, bool sort = true, bool respectCutOff = true)
        {
            List<ObjectPropertyInfo> result = new List<ObjectPropertyInfo>();

            IObjectFacade facade = GetFacade(type);
            // A null facade or a null property array both end as an empty result.
            if (facade != null) result.AddRange(facade.GetProperties(respectCutOff) ?? new ObjectPropertyInfo[0]);

            if (sort)
            {
                result.Sort(new ObjectPropertyInfoComparer());
                // After sorting, SortIndex is set in steps of 10: 0, 10, 20 and so on.
                for (int i = 0; i < result.Count; i++) result[i].SortIndex = i*10;
            }

            return result.ToArray();
        }
    }
}
