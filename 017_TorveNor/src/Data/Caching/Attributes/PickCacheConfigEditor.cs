/*
 * Fills a dropdown editor with the configuration names of every stored cache record. It searches
 * all public types derived from BaseCache, skips abstract ones, fetches the stored records of each
 * concrete type and collects their ConfigurationName values in that order. Names are not
 * deduplicated, so two records with the same name appear twice.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Utilities;


namespace TorveNor.Data.Caching.Attributes
{
    public class PickCacheConfigEditor : SelectStringEditorAttribute
    {
        public PickCacheConfigEditor() : 
            base(SelectStringEditorType.DropdownList)
        {
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            DynamicORM orm = new DynamicORM();
            List<string> outputValues = new List<string>();

            Type[] cacheClasses = TypeUtilities.FindAllPublicTypes(typeof(BaseCache));
            foreach (Type cache in cacheClasses)
            {
                if (cache.IsAbstract) continue;
                BaseCache[] caches = Array.ConvertAll(orm.Fetch(cache, false, false), e => (BaseCache)e);
                foreach (BaseCache item in caches)
                {
                    outputValues.Add(item.ConfigurationName);
                }
            }

            return outputValues.ToArray();
        }
    }
}
