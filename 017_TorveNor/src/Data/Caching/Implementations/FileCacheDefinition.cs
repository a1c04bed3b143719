/*
 * Stored, exportable definition for file-backed caches. It holds the directory, the reindex
 * thresholds, the index location and the auto-reindex mode, plus the last-access posting policy
 * and interval. Create derives one file per config, instance and item type under the directory,
 * and hands every setting to FileCacheImpl, which passes the reindex settings on to
 * ObjectFileStorage.
 */
using System;
using System.IO;
using TorveNor.Utilities.Data;
using TorveNor.Data.Caching.Attributes;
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
    [ORMEntity("file_cache_definition", OldName = "cache_config_file_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    public class FileCacheDefinition : BaseCache
    {
        [WritableValue]
        [ORMField]
        private string directoryForFiles = "./Data/FileCache/";

        [PropertyClassification(new[] { "File Cache Definition Info" }, "Reindex Percent Threshold", 0)]
        public int ReindexPercentThreshold
        {
            get { return this.reindexPercentThreshold; }
            set { this.reindexPercentThreshold = value; }
        }

        /// <summary>
        /// Defaults to 30. It becomes FileCacheImpl's percent threshold and goes on to
        /// ObjectFileStorage, which decides how it is applied.
        /// </summary>
        [WritableValue]
        [ORMField]
        private int reindexPercentThreshold = 30;

        [PropertyClassification(new[] { "File Cache Definition Info" }, "Reindex Count Threshold", 1)]
        public int ReindexCountThreshold
        {
            get { return this.reindexCountThreshold; }
            set { this.reindexCountThreshold = value; }
        }

        /// <summary>
        /// Defaults to 100, and is passed on as FileCacheImpl's unindexed count.
        /// </summary>
        [WritableValue]
        [ORMField]
        private int reindexCountThreshold = 100;

        [PropertyClassification(new[] { "File Cache Definition Info" }, "Index Type", 2)]
        public IndexLocationTypes IndexType
        {
            get { return this.indexType; }
            set { this.indexType = value; }
        }

        /// <summary>
        /// Has no initializer, so it holds the enum's zero value until it is set.
        /// </summary>
        [WritableValue]
        [ORMField]
        private IndexLocationTypes indexType;

        [PropertyClassification(new[] { "File Cache Definition Info" }, "Auto Reindex Type", 3)]
        public AutoReindexTypes AutoReindexType
        {
            get { return this.autoReindexType; }
            set { this.autoReindexType = value; }
        }

        /// <summary>
        /// Has no initializer, so it also starts at the enum's zero value.
        /// </summary>
        [WritableValue]
        [ORMField]
        private AutoReindexTypes autoReindexType;

        [PropertyClassification(new[] { "File Cache Definition Info" }, "Directory For Files", 4)]
        public string DirectoryForFiles
        {
            get { return this.directoryForFiles; }
            set { this.directoryForFiles = value; }
        }

        /// <summary>
        /// Stored through EnumFieldConverter; FileCacheImpl skips last-access writes on Never,
        /// always writes on Always, and otherwise compares against the interval.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private PostChangesOnAccessedPolicy postChangesOnAccessed;

        [PropertyClassification(new[] { "File Cache Definition Info" }, "Post Changes On Accessed", 5)]
        public PostChangesOnAccessedPolicy PostChangesOnAccessed
        {
            get { return this.postChangesOnAccessed; }
            set { this.postChangesOnAccessed = value; }
        }

        [WritableValue]
        [ORMField("post_changes_on_accessed_span", OldNameWasDefault = true)]
        private TimeSpan postChangesOnAccessedInterval;

        [PropertyClassification(new[] { "File Cache Definition Info" }, "Post Changes On Accessed Interval", 6)]
        public TimeSpan PostChangesOnAccessedInterval
        {
            get { return this.postChangesOnAccessedInterval; }
            set { this.postChangesOnAccessedInterval = value; }
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            // Example: directory "./Data/FileCache/", config "users", instance "main" and T named
            // Customer give "./Data/FileCache/users__main__Customer.cache"; only the short type
            // name, without its namespace, is used.
            String filename = Path.Combine(directoryForFiles, configName + "__" + instanceName + "__" + typeof(T).Name + ".cache");
            // clusterAware is not forwarded to the file cache.
            return new FileCacheImpl<T>(filename, indexType, autoReindexType, reindexPercentThreshold, reindexCountThreshold, this.postChangesOnAccessed, this.postChangesOnAccessedInterval);
        }
    }
}
