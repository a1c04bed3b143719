/*
 * Builds key-to-entity dictionaries for lookup lists over ORM entity types, loading the requested
 * type's entities through one DynamicORM shared by every instance. Initialize registers this
 * provider for BaseORMEntity. GetLookupListValues lists the public types that carry
 * LookupListAttribute and derive from BaseORMEntity.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.ToolboxFilter
{
    public class ORMLookupProvider : ILookupListProvider, IInitializable
    {
        private static DynamicORM orm = new DynamicORM();

        public Dictionary<string, object> GetLookupItems(Type t)
        {
            IORMEntity[] fetched = orm.Fetch(t, false, false);
            Dictionary<string, object> ret = new Dictionary<string, object>();
            // The key comes from the first member marked with LookupListKeyFieldAttribute; without
            // one, the entity's ToString() text is used.
            DataMemberAccessor dataMemberAccessor = DataUtilities.GetDataMemberAccessorsForClass(t).FirstOrDefault(dma => dma.Target.GetCustomAttribute<LookupListKeyFieldAttribute>() != null);
            if(dataMemberAccessor != null)
            {
                foreach (var item in fetched)
                {
                    object key = dataMemberAccessor.GetValue(item);
                    if(key != null)
                    {
                        // Entities with the same key overwrite each other, so the last one fetched
                        // is kept; a null key skips the entity rather than adding an entry.
                        ret[key.ToString()] = item;
                    }
                }
            }
            else foreach (var item in fetched) ret[item.ToString()] = item;
            return ret;
        }

        /// <summary>
        /// The lookup list types this provider serves: the short type name with the full name as
        /// value.
        /// </summary>
        public ICollection<ILookupListValue> GetLookupListValues()
        {
            return TypeUtilities.FindAllPublicTypeWithAttribute(typeof(LookupListAttribute))
                .Where(t => typeof(BaseORMEntity).IsAssignableFrom(t))
                .Select(t => (ILookupListValue)new LookupListValue(t.Name, t.FullName))
                .ToList();
        }

        public void Initialize()
        {
            // Registration happens only here, so LookupListRegistration does not know this
            // provider until Initialize is called.
            LookupListRegistration.Instance.RegisterObjectForType(typeof(BaseORMEntity), this);
        }
    }
}
