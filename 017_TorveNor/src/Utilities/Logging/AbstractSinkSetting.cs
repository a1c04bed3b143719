/*
 * Base for a logging sink's settings, shown and edited as a platform entity. It holds whether to
 * use the global settings, which levels to log and per-category settings. Editing works on a
 * cloned copy, and saving hands that copy to LogSettings to replace the stored sink. Validation
 * reports duplicate category names as a fatal issue.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.LicenseRequest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Serilog.Events;
using Serilog.Formatting.Compact;

namespace TorveNor.Utilities.Logging
{
    [DataContract]
    [CategoryInDialog(new []{"Advanced"}, Collapsed = true, InDialog = false)]
    public abstract class AbstractSinkSetting : IPlatformEntity,IValidationSource
    {
        protected const string SETTINGS_CATEGORY_NAME = "Settings";
        
        private LogEventLevel[] levels;
        private LogCategorySetting[] logCategorySettings;
        
        
        // When true, the level and category properties are hidden in the editor.
        [PropertyClassification(0, "Use Global Settings", new string[] {"[nocategory]"})]
        [DataMember]
        public virtual bool UseGlobalSetting { get; set; }
        [PropertyHiddenByValue("UseGlobalSetting", true, true)]
        [TorveNor.Design.Properties.Attributes.EnumList(typeof(LogEventLevel),false)]
        [PropertyClassification(1, "Levels", new string[] {"[nocategory]"})]
        [DataMember]
        public LogEventLevel[] Levels
        {
            get => levels;
            set => levels = value;
        }
        [PropertyHiddenByValue("UseGlobalSetting", true, true)]
        [PropertyClassification(2, "Log Categories", new string[] {"[nocategory]"})]
        [DataMember]
        public LogCategorySetting[] LogCategorySettings
        {
            get => logCategorySettings;
            set => logCategorySettings = value;
        }

        public abstract string Name { get; }

        // Offers a single Edit action, the grid default. The editor gets a serialised clone, so
        // changes touch the live setting only once SaveSetting passes the edited copy on.
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new EditObjectAction(this.GetType(), "Edit", "Edit Setting", this.Name, ()=> ObjectGraphSerializer.Clone<AbstractSinkSetting>(this),SaveSetting){

                        IsDefaultGridAction = true
                    }
                
            };
        }

        public string GetEntityDescription()
        {
            return this.Name;
        }

        public string GetEntityShortName()
        {
            return this.Name;
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            return GetValidationsIssues(LogCategorySettings);
        }

        // The "as" cast gives null for any object that is not a sink setting, and that null is
        // passed on unchecked.
        public void SaveSetting(AbstractUserContext userContext, object obj)
        {
            var setting = obj as AbstractSinkSetting;
            
            
            LogSettings.UpdateSinkSetting(setting);
        }

        // Groups settings by category name and reports every name used more than once in one fatal
        // issue on LogCategorySettings. For example names A, B, A give "Log Categories with name A
        // already exists". Null or empty input gives no issues.
        protected ValidationIssue[] GetValidationsIssues(LogCategorySetting[] LogCategorySettings)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (LogCategorySettings != null && LogCategorySettings.Any())
            {
                string[] duplicateKeys = LogCategorySettings.GroupBy(t => t.CategoryName)?.Where(t => t.Count() > 1)?.Select(t => t.Key)?.ToArray();
                if (duplicateKeys != null && duplicateKeys.Length > 0)
                {
                    issues.Add(new ValidationIssue(this,"Log Categories with name " + string.Join(", ",duplicateKeys)+ " already exists","",BreakLevel.Fatal,"LogCategorySettings"));
                }
            }
            return issues.ToArray();
        }
        
        
    }
}
