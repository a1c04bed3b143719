/*
 * Builds the key-to-entity dictionaries for lookup lists over types implementing
 * IExternalPlatformEntity, fetching every entity through the fetcher that PlatformEntityFetcher
 * returns for the requested type. Initialize registers this provider for that interface.
 * GetLookupListValues lists the public types that carry LookupListAttribute and implement it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.ToolboxFilter
{
    public class ExternalEntityLookupProvider : ILookupListProvider, IInitializable
    {
        public Dictionary<string, object> GetLookupItems(Type t)
        {
            IExternalPlatformEntity[] fetched = ((PlatformEntityFetcher.Instance.GetObject(t) as BaseExternalPlatformEntityFetcher).FetchAll(t, false));
            Dictionary<string, object> ret = new Dictionary<string, object>();
            // The first data member marked with LookupListKeyFieldAttribute supplies each
            // dictionary key; if the class has no such member, each entity's ToString() text is
            // the key instead.
            DataMemberAccessor dataMemberAccessor = DataUtilities.GetDataMemberAccessorsForClass(t).FirstOrDefault(dma => dma.Target.GetCustomAttribute<LookupListKeyFieldAttribute>() != null);
            if (dataMemberAccessor != null)
            {
                foreach (var item in fetched)
                {
                    object key = dataMemberAccessor.GetValue(item);
                    if (key != null)
                    {
                        // The indexer is used rather than Add, so of two entities with the same
                        // key text only the later one stays, and entities whose key member is null
                        // are left out.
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
                .Where(t => typeof(IExternalPlatformEntity).IsAssignableFrom(t))
                .Select(t => (ILookupListValue)new LookupListValue(t.Name, t.FullName))
                .ToList();
        }

        public void Initialize()
        {
            LookupListRegistration.Instance.RegisterObjectForType(typeof(IExternalPlatformEntity), this);
        }
    }
}
