using System;
using System.Linq;
using TorveNor.Data.Caching.Interface;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Data.Caching
{
    /// <summary>
    /// The in-memory caches of loaded designer elements (flows, rules, matrix rules, text merges,
    /// reports) and of account/folder permission lookups, keyed by element or lookup id. Each one
    /// is a cluster-aware cache of the "Default.MemoryCache" configuration.
    /// </summary>
    public static class LocalCaches
    {
        private const string CACHE_CONFIG_NAME = "Default.MemoryCache";

        public static ICache<Flow> FlowCache
        {
            get { return CacheFactory.Get<Flow>(CACHE_CONFIG_NAME, "LocalCaches.FlowCache"); }
        }

        public static ICache<Rule> RuleCache
        {
            get { return CacheFactory.Get<Rule>(CACHE_CONFIG_NAME, "LocalCaches.RuleCache"); }
        }

        public static ICache<MatrixRule> MatrixRuleCache
        {
            get { return CacheFactory.Get<MatrixRule>(CACHE_CONFIG_NAME, "LocalCaches.MatrixRuleCache"); }
        }

        public static ICache<AbstractTextMerge> TextMergeCache
        {
            get { return CacheFactory.Get<AbstractTextMerge>(CACHE_CONFIG_NAME, "LocalCaches.TextMergeCache"); }
        }

        public static ICache<ReportDefinitionInfo> ReportingCache
        {
            get { return CacheFactory.Get<ReportDefinitionInfo>(CACHE_CONFIG_NAME, "LocalCaches.ReportingCache"); }
        }

        public static ICache<ReportDefinitionInfo> ReportingDesignCache
        {
            get { return CacheFactory.Get<ReportDefinitionInfo>(CACHE_CONFIG_NAME, "LocalCaches.ReportingDesignCache"); }
        }

        public static ICache<AccountFolderXRef> AccountFolderXRefCache
        {
            get { return CacheFactory.Get<AccountFolderXRef>(CACHE_CONFIG_NAME, "LocalCaches.AccountFolderXRefCache"); }
        }

        private static ICacheCore[] ElementCaches
        {
            get
            {
                return new ICacheCore[] { FlowCache, RuleCache, MatrixRuleCache, TextMergeCache, ReportingCache, ReportingDesignCache };
            }
        }

        /// <summary>
        /// Returns the loaded element of the given id from the cache of its element type, or null
        /// when it is not cached.
        /// </summary>
        public static object GetFromCache(string id, ElementType[] elementTypes)
        {
            if (string.IsNullOrEmpty(id) || elementTypes == null)
                return null;

            if (elementTypes.Contains(ElementType.Flow))
                return FlowCache?.Get(id);
            if (elementTypes.Contains(ElementType.Rule))
                return RuleCache?.Get(id);
            if (elementTypes.Contains(ElementType.MatrixRule))
                return MatrixRuleCache?.Get(id);
            if (elementTypes.Contains(ElementType.TextMerge))
                return TextMergeCache?.Get(id);
            return null;
        }

        /// <summary>
        /// Drops the element of the given id from every element cache.
        /// </summary>
        public static void ClearCachesOfId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            foreach (ICacheCore cache in ElementCaches)
            {
                cache?.Remove(id);
            }
        }

        /// <summary>
        /// Empties every cache held here.
        /// </summary>
        public static void ResetCaches()
        {
            foreach (ICacheCore cache in ElementCaches)
            {
                cache?.RemoveAll();
            }
            AccountFolderXRefCache?.RemoveAll();
        }
    }
}
