/*
 * Static registry of save listeners keyed by entity type and save type. RegisterListenerForType
 * fills it and GetListenersForType reads it.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer
{
    public static class EntitySaveRegistration
    {
        static List<Type> allTypes = new List<Type>();
        private static Dictionary<string, List<IEntitySaveListener>> items = new Dictionary<string, List<IEntitySaveListener>>();

        public static void RegisterListenerForType(Type t, EntitySaveType type, IEntitySaveListener listener)
        {
            if (!allTypes.Contains(t))
                allTypes.Add(t);

            List<IEntitySaveListener> list = null;
            // The key joins the type's full name with the save type's name. Listeners keep their
            // registration order, and registering the same listener twice adds it twice.
            string key = t.FullName + type.ToString();
            if (items.ContainsKey(key))
            {
                list = items[key];
            }
            else
            {
                list = new List<IEntitySaveListener>();
                items[key] = list;
            }
            list.Add(listener);
        }

        public static IEntitySaveListener[] GetListenersForType(Type t, EntitySaveType type)
        {
            // Returns null, not an empty array, when nothing is registered. Otherwise the returned
            // array is a copy of the list.
            if (!allTypes.Contains(t))
                return null;
            string key = t.FullName + type.ToString();
            if (!items.ContainsKey(key))
                return null;
            var list = items[key];
            return list.ToArray();
        }
    }
}
