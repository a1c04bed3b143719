/*
 * Stored, exportable definition for database-backed caches. It holds the last-access posting
 * policy and interval, and Create builds a DatabaseCacheImpl for the given config and instance
 * using those two settings.
 */
using System;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Caching.Implementations
{
    [Exportable]
    [Writable]
    [ORMEntity("database_cache_definition", OldName = "cache_config_database_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    public class DatabaseCacheDefinition : BaseCache
    {
        /// <summary>
        /// Stored through EnumFieldConverter. DatabaseCacheImpl returns early on Never, always
        /// writes on Always, and for any other value writes only when the item's last access is
        /// older than the interval.
        /// </summary>
        [WritableValue]
        [ORMField(typeof (EnumFieldConverter))]
        private PostChangesOnAccessedPolicy postChangesOnAccessed;

        [PropertyClassification(new[] { "Database Cache Definition Info" }, "Post Changes On Accessed", 0)]
        public PostChangesOnAccessedPolicy PostChangesOnAccessed
        {
            get { return this.postChangesOnAccessed; }
            set { this.postChangesOnAccessed = value; }
        }

        /// <summary>
        /// Mapped to the column post_changes_on_accessed_span, and consulted only when the policy
        /// is neither Never nor Always.
        /// </summary>
        [WritableValue]
        [ORMField("post_changes_on_accessed_span", OldNameWasDefault = true)]
        private TimeSpan postChangesOnAccessedInterval;

        [PropertyClassification(new[] { "Database Cache Definition Info" }, "Post Changes On Accessed Inteval", 1)]
        public TimeSpan PostChangesOnAccessedInterval
        {
            get { return this.postChangesOnAccessedInterval; }
            set { this.postChangesOnAccessedInterval = value; }
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            // clusterAware is not forwarded, so the database cache is built the same way whatever
            // that flag says.
            return new DatabaseCacheImpl<T>(configName, instanceName, this.postChangesOnAccessed, this.postChangesOnAccessedInterval);
        }
    }
}
