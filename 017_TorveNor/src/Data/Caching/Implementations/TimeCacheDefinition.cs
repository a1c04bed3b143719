/*
 * Configuration entity for a time-expiring pass-through cache. It names the target cache
 * configuration, the expiry policy, the expiry interval and how often to check. Its setters raise
 * property-change notifications, and Create hands the values to TimeCacheImpl. Validation reports
 * a fatal issue when the configuration names itself as its own target.
 */
using TorveNor.Data.Caching.Attributes;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.Data.Caching.Implementations
{
    [ORMEntity("time_cache_definition", OldName = "cache_config_time_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    [Writable]
    [Exportable]
    public class TimeCacheDefinition : BaseCache, IValidationSource
    {
        [WritableValue]
        [ORMField]
        private string targetCacheConfigName;
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private TimeCachePolicy policy;
        [WritableValue]
        [ORMField]
        private TimeSpan checkOnIntervalSpan = new TimeSpan(0, 10, 0);
        [WritableValue]
        [ORMField]
        private TimeSpan interval;

        [PickCacheConfigEditor]
        [PropertyClassification(new string[] { "Time Cache Definition Info" }, "Target Cache Config Name", 0)]
        public string TargetCacheConfigName
        {
            get
            {
                return targetCacheConfigName;
            }
            set
            {
                targetCacheConfigName = value;
                OnPropertyChanged("TargetCacheConfigName");
            }
        }

        [PropertyClassification(new string[] { "Time Cache Definition Info" }, "Policy", 1)]
        public TimeCachePolicy Policy
        {
            get
            {
                return policy;
            }
            set
            {
                policy = value;
                OnPropertyChanged("Policy");
            }
        }
        [PropertyClassification(new string[] { "Time Cache Definition Info" }, "Check On Interval Span", 3)]
        public TimeSpan CheckOnIntervalSpan
        {
            get { return checkOnIntervalSpan; }
            set
            {
                checkOnIntervalSpan = value;
                OnPropertyChanged("CheckOnIntervalSpan");
            }
        }
        [PropertyClassification(new string[] { "Time Cache Definition Info" }, "Interval", 4)]
        public TimeSpan Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                OnPropertyChanged("Interval");
            }
        }

        public TimeCacheDefinition()
        {

        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            // The configName is ignored, and instanceName names the target cache. Interval
            // checking is always on, so a 0.5 s check span becomes 30 s.
            return new TimeCacheImpl<T>(targetCacheConfigName, instanceName, true, checkOnIntervalSpan.TotalSeconds < 1 ? TimeSpan.FromSeconds(30) : checkOnIntervalSpan, policy, interval, clusterAware);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // The null check keeps an unnamed configuration from matching an unset target.
            if (ConfigurationName != null && ConfigurationName == TargetCacheConfigName)
            {
                // Reported against TargetCacheConfigName at fatal level; an empty list means no
                // issues.
                issues.Add(new ValidationIssue(this, "The cache configuration cannot target itself.", string.Empty, BreakLevel.Fatal, nameof(TargetCacheConfigName)));
            }
            return issues.ToArray();
        }
    }
}
