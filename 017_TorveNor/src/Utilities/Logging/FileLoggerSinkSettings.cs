/*
 * Settings for the file system sink. It adds a size limit and a backup count for log files, and a
 * file-specific list of category settings that hides the base list.
 */
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.LicenseRequest;
using Serilog.Events;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using Newtonsoft.Json;
using Serilog.Formatting;
using Serilog.Formatting.Compact;
using Serilog.Formatting.Display;

namespace TorveNor.Utilities.Logging
{
    [DataContract()]
    public class FileLoggerSinkSettings : AbstractSinkSetting
    {
        
        /// <summary>
        /// Declared with "new", so this list is separate from the base LogCategorySettings; code
        /// holding the base type reads the base list instead.
        /// </summary>
        [DataMember()]
        [PropertyHiddenByValue("UseGlobalSetting", true, true)]
        [PropertyClassification(2, "Log Categories", new string[] { "[nocategory]" })]
        public new FileLogCategortySetting[] LogCategorySettings { get; set; }
        
        [DataMember]
        [PropertyClassification(3,"Log File Max Size(Bytes)", new string[] {"Advanced"})]
        public long LogFileMaxSize { get; set; }
        [DataMember]
        [PropertyClassification(4,"Log File Backup Limit", new string[] {"Advanced"})]
        public int LogMaxBackups { get; set; }

        [PropertyHidden]
        public override string Name => "File System";
        /// <summary>
        /// Only categories flagged to log to their own file and having at least one level set; a
        /// null or empty list gives an empty array.
        /// </summary>
        public FileLogCategortySetting[] SeparateLogCategories =>
            LogCategorySettings == null || !LogCategorySettings.Any() ? new FileLogCategortySetting[0]:  LogCategorySettings.Where(t => t.LogToOwnFileName && t.CategoryLevels?.Any() == true).ToArray();
        
        /// <summary>
        /// Overridden so duplicate checks run on this sink's own category list rather than the
        /// hidden base list.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            LogCategorySetting[] categorySettings = this.LogCategorySettings;
            return GetValidationsIssues(categorySettings);
        }
    }
}
