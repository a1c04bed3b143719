/*
 * Stored, exportable definition for caches kept under a base directory. Create passes that
 * directory, the config and instance names, and the last-access posting policy and interval to
 * FileDirectoryCacheImpl, and drops the cluster-aware flag.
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
    [ORMEntity("directory_cache_definition", OldName = "cache_config_file_directory_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    public class FileDirectoryCacheDefinition : BaseCache
    {
        [WritableValue]
        [ORMField]
        private string baseDirectoryToCache = "./Data/cache";

        [PropertyClassification(new[] { "File Directory Cache Definition Info" }, "Base Directory To Cache", 0)]
        public string BaseDirectoryToCache
        {
            get { return this.baseDirectoryToCache; }
            set { this.baseDirectoryToCache = value; }
        }

        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private PostChangesOnAccessedPolicy postChangesOnAccessed;

        [PropertyClassification(new[] { "File Directory Cache Definition Info" }, "Post Changes On Accessed", 1)]
        public PostChangesOnAccessedPolicy PostChangesOnAccessed
        {
            get { return this.postChangesOnAccessed; }
            set { this.postChangesOnAccessed = value; }
        }

        [WritableValue]
        [ORMField("post_changes_on_accessed_span", OldNameWasDefault = true)]
        private TimeSpan postChangesOnAccessedInterval;

        [PropertyClassification(new[] { "File Directory Cache Definition Info" }, "Post Changes On Accessed Interval", 2)]
        public TimeSpan PostChangesOnAccessedInterval
        {
            get { return this.postChangesOnAccessedInterval; }
            set { this.postChangesOnAccessedInterval = value; }
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            // Unlike the single-file definition, no file name is derived here; the config and
            // instance names are passed separately and the item type is not passed at all.
            return new FileDirectoryCacheImpl<T>(this.baseDirectoryToCache, configName, instanceName, this.postChangesOnAccessed, this.postChangesOnAccessedInterval);
        }
    }
}
