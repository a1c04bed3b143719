/*
 * Holds the settings an entity picker receives, and a static registry of default settings keyed by
 * entity type. ToString and ReadFromString convert to and from JSON with Newtonsoft.Json, logging
 * any failure and rethrowing it. MergeWithDefault builds a fresh copy of the registered default by
 * serializing and deserializing it, then overlays the caller's custom values. Registry keys are
 * built from the EntityTypeInfo list in order.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TorveNor.Design.Properties.Attributes
{
    [DataContract]
    public class EntityPickerSettings
    {
        private static Log log = new Log(typeof(EntityPickerSettings));

        /// <summary>
        /// These defaults hold for any new or deserialized instance whose JSON omits the property;
        /// MergeWithDefault tests for the DefaultShow, DefaultExpand and Default values.
        /// </summary>
        private PickerFolders showFolders = PickerFolders.DefaultShow;
        private PickerFolders expandFolders = PickerFolders.DefaultExpand;
        private PickerActions actions = PickerActions.Default;
        private bool hasSearch = true;

        [DataMember]
        public virtual EntityTypeInfo[] Types { get; set; }

        [DataMember]
        public virtual string[] FilterNames { get; set; }

        [DataMember]
        public bool HasSearch { get { return this.hasSearch; } set { this.hasSearch = value; } }

        [DataMember]
        public PickerFolders ShowFolders { get { return this.showFolders; } set { this.showFolders = value; } }

        [DataMember]
        public PickerFolders ExpandFolders { get { return this.expandFolders; } set { this.expandFolders = value; } }

        [DataMember]
        public PickerActions Actions { get { return this.actions; } set { this.actions = value; } }

        [DataMember]
        public string CurrentFolderId { get; set; }

        [DataMember]
        public string RootFolderId { get; set; }

        [DataMember]
        public bool UseSystemFolderAsRoot { get; set; }

        [DataMember]
        public SystemFolder RootSystemFolder { get; set; }

        [DataMember]
        public string Title { get { return this.title; } set { this.title = value; } }

        [DataMember]
        public string CreateEntityFolderId { get; set; }

        [DataMember]
        public string PickedEntityId { get; set; }

        /// <summary>
        /// Controls if the picker is displaying data from account or group system.
        /// </summary>
        [DataMember]
        public PickerEntityVisibility EntityVisibility { get; set; }

        /// <summary>
        /// Controls if the picker is displaying user or group folders.
        /// </summary>
        [DataMember]
        public PickerFolderVisibility FolderVisibility { get; set; }

        private string title;


        /// <summary>
        /// Serializes the public properties; with DataContract present, Newtonsoft.Json writes only
        /// the DataMember ones.
        /// </summary>
        public override string ToString()
        {
            try
            {
                string serialized = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                return serialized;
            }
            catch (Exception e)
            {
                log.Error(e, "Error while serializing Entity Picker Settings");
                throw;
            }
        }

        /// <summary>
        /// The argument is JSON text such as ToString produces, not a registry key.
        /// </summary>
        public static EntityPickerSettings ReadFromString(string settingsKey)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<EntityPickerSettings>(settingsKey);
            }
            catch (Exception e)
            {
                log.LogError(typeof(EntityPickerSettings), e, "Error while deserializing Entity Picker Settings");
                throw;
            }
        }
    }

    public static class EntityPickerSettingsRegistry
    {
        /// <summary>
        /// Filled once in the static constructor; GetDefault hands out the stored instances
        /// themselves.
        /// </summary>
        private static Dictionary<string, EntityPickerSettings> registry;

        static EntityPickerSettingsRegistry()
        {
            registry = new Dictionary<string, EntityPickerSettings>();

            //TYPE NAME, FOLDER ID, TITLE, SHOW FOLDERS, ACTIONS
            registry["TorveNor.ServiceLayer.Services.Accounts.Account"] = new EntityPickerSettings {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root,
                RootFolderId = "ACCOUNTS FOLDER",
                Title = "Pick Account" };

            registry["TorveNor.ServiceLayer.Services.Accounts.Group"] = new EntityPickerSettings {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root,
                RootFolderId = "GROUPS FOLDER",
                Title = "Pick Group" };

            // This entry sets no RootFolderId, so a merge keeps a null root unless custom settings
            // supply one.
            registry["TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration"] = new EntityPickerSettings {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Current | PickerFolders.Shared | PickerFolders.All,
                Title = "Pick Element Registration" };
        }

        /// <summary>
        /// A known key returns the shared registry instance itself, so changes made to it
        /// persist for every later caller of that type. An unknown key gets a new
        /// instance.
        /// </summary>
        public static EntityPickerSettings GetDefault(string typeName)
        {
            if (registry.ContainsKey(typeName))
                return registry[typeName];
            else
                return new EntityPickerSettings();
        }

        /// <summary>
        /// Only exact keys match, and each registered key is a single type name without an
        /// extension, so a list of two types or one with an extension gets a new instance.
        /// </summary>
        public static EntityPickerSettings GetDefault(EntityTypeInfo[] types)
        {
            return GetDefault(BuildRegistryKey(types));
        }

        /// <summary>
        /// Types are joined with ";" and each extension is appended after "|": {A, ext E} then {B}
        /// gives "A|E;B". An empty array gives "". An empty first name means no ";" goes before the
        /// second.
        /// </summary>
        private static string BuildRegistryKey(EntityTypeInfo[] types)
        {
            string key = string.Empty;
            foreach (EntityTypeInfo info in types)
            {
                if (!string.IsNullOrEmpty(key))
                    key += ";";

                key += info.EntityTypeName;
                if(!string.IsNullOrEmpty(info.ExtensionTypeName))
                    key += "|" + info.ExtensionTypeName;
            }

            return key;
        }

        public static EntityPickerSettings MergeWithDefault(string typeName, EntityPickerSettings customSettings)
        {
            return MergeWithDefault(new[] { new EntityTypeInfo { EntityTypeName = typeName } }, customSettings);
        }

        public static EntityPickerSettings MergeWithDefault(EntityTypeInfo[] types, EntityPickerSettings customSettings)
        {
            // Round-tripping through JSON gives an independent copy, so merging never changes the
            // registered instance.
            EntityPickerSettings defaultSettings = EntityPickerSettings.ReadFromString(GetDefault(types).ToString());

            if(customSettings == null)
                return defaultSettings;
            else
            {
                // Strings override the default only when non-empty.
                if(!string.IsNullOrEmpty(customSettings.Title))
                    defaultSettings.Title = customSettings.Title;

                if(!string.IsNullOrEmpty(customSettings.CurrentFolderId))
                    defaultSettings.CurrentFolderId = customSettings.CurrentFolderId;

                if (!string.IsNullOrEmpty(customSettings.RootFolderId))
                    defaultSettings.RootFolderId = customSettings.RootFolderId;

                // The custom flags apply only while the default copy still holds the initial
                // value; a registered non-default ShowFolders, ExpandFolders or Actions wins over
                // the custom one.
                if(defaultSettings.ShowFolders == PickerFolders.DefaultShow)
                    defaultSettings.ShowFolders = customSettings.ShowFolders;

                if(defaultSettings.ExpandFolders == PickerFolders.DefaultExpand)
                    defaultSettings.ExpandFolders = customSettings.ExpandFolders;

                if(defaultSettings.Actions == PickerActions.Default)
                    defaultSettings.Actions = customSettings.Actions;

                // Visibility is always taken from the custom settings, even when they were left at
                // the enum's default.
                defaultSettings.EntityVisibility = customSettings.EntityVisibility;
                defaultSettings.FolderVisibility = customSettings.FolderVisibility;

                return defaultSettings;
            }
        }
    }
}
