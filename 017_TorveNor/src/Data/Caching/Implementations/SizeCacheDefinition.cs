/*
 * Configuration entity for a size-limited pass-through cache. It names the target cache
 * configuration and holds the limit, the eviction policy, the trim percentage and when to check.
 * Create passes these to SizeCacheImpl, always with interval checking on.
 */
using TorveNor.Data.Caching.Attributes;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Data.Caching.Implementations
{
    [ORMEntity("size_cache_definition", OldName = "cache_config_size_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    [Writable]
    [Exportable]
    public class SizeCacheDefinition : BaseCache
    {

        /// <summary>
        /// Allows 1000 items by default; with the 10% default below, a trim brings the count down
        /// to 900.
        /// </summary>
        [ORMField]
        [WritableValue]
        private int maxCount = 1000;
        /// <summary>
        /// Stored through EnumFieldConverter; chooses which item each step of a trim removes.
        /// </summary>
        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue]
        private RemovePolicy policy;
        /// <summary>
        /// When true, any put that pushes the count over maxCount trims straight away, sparing the
        /// item just put.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool checkSizeOnPut = true;
        [ORMField]
        [WritableValue]
        private string targetCacheConfigName;
        [ORMField]
        [WritableValue]
        private TimeSpan checkSizeOnIntervalSpan = new TimeSpan(0, 1, 0);
        /// <summary>
        /// Percentage of maxCount to free once the limit is passed: 10 with 1000 trims to 900, and
        /// 25 with 20 trims to 15.
        /// </summary>
        [ORMField]
        [WritableValue]
        private int freeUpPercenageOnPurge = 10;

        [PickCacheConfigEditor]
        [PropertyClassification(new string[] { "Size Cache Definition Info" }, "Target Cache Config Name", 0)]
        public string TargetCacheConfigName
        {
            get
            {
                return targetCacheConfigName;
            }
            set
            {
                targetCacheConfigName = value;
            }
        }

        [PropertyClassification(new string[] { "Size Cache Definition Info" }, "Free Up Percenage On Purge", 1)]
        public int FreeUpPercenageOnPurge
        {
            get { return freeUpPercenageOnPurge; }
            set { freeUpPercenageOnPurge = value; }
        }
        [PropertyClassification(new string[] { "Size Cache Definition Info" }, "Check Size On Interval Span", 3)]
        public TimeSpan CheckSizeOnIntervalSpan
        {
            get { return checkSizeOnIntervalSpan; }
            set { checkSizeOnIntervalSpan = value; }
        }
        [PropertyClassification(new string[] { "Size Cache Definition Info" }, "Check Size On Put", 4)]
        public bool CheckSizeOnPut
        {
            get { return checkSizeOnPut; }
            set { checkSizeOnPut = value; }
        }
        [PropertyClassification(new string[] { "Size Cache Definition Info" }, "Max Count", 5)]
        public int MaxCount
        {
            get { return maxCount; }
            set { maxCount = value; }
        }
        [PropertyClassification(new string[] { "Size Cache Definition Info" }, "Policy", 6)]
        public RemovePolicy Policy
        {
            get { return policy; }
            set { policy = value; }
        }

        public SizeCacheDefinition()
        {
            
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            // The configName is ignored, and instanceName becomes the target cache's name. Spans
            // under one second are replaced by 30 seconds, so a zero span yields 30 s while the
            // 1-minute default passes through.
            return new SizeCacheImpl<T>(targetCacheConfigName, instanceName, maxCount, policy, checkSizeOnPut, true, checkSizeOnIntervalSpan.TotalSeconds < 1 ? TimeSpan.FromSeconds(30) : checkSizeOnIntervalSpan, freeUpPercenageOnPurge, clusterAware);
        }
    }
}
