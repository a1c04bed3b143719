/*
 * Holds the entity picker configuration that travels between the editor attribute and the picker
 * as JSON, and keeps defaults for known entity types. EntityPickerSettings is a data contract
 * converted to a JSON string by ToString and read back by ReadFromString, which logs a failure and
 * rethrows it. EntityPickerSettingsRegistry maps a type key to default settings, builds that key
 * from an EntityTypeInfo array and merges caller settings over a copy of the default.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Folder;
namespace TorveNor.Design.Properties.Attributes 
{
	/// <summary>
	/// With DataContract applied, Json.NET serialises only the members marked DataMember.
	/// </summary>
	[DataContract]
	public class EntityPickerSettings
	{
        private static Log log = new Log(typeof(EntityPickerSettings));

        [DataMember]
        public virtual EntityTypeInfo[] Types { get; set; }

        [DataMember]
        public virtual string[] FilterNames { get; set; }
        
        /// <summary>
        /// Starts true, so search stays on unless it is switched off.
        /// </summary>
        [DataMember]
        public bool HasSearch { get{return this.hasSearch;} set{this.hasSearch = value;}}

        [DataMember]
        public PickerFolders ShowFolders { get { return this.showFolders; } set { this.showFolders = value; }}

        [DataMember]
        public PickerFolders ExpandFolders { get { return this.expandFolders; } set { this.expandFolders = value; }}
	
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
        private string title;

        [DataMember]
        public string CreateEntityFolderId { get;  set; }

        /// <summary>
        /// Session of the client the picker is shown to, when the editor names one.
        /// </summary>
        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string PickedEntityId { get; set; }

        [DataMember]
        public PickerEntityVisibility EntityVisibility { get; set; }

        [DataMember]
        public PickerFolderVisibility FolderVisibility { get; set; }

        private PickerFolders showFolders = PickerFolders.DefaultShow;
        private PickerFolders expandFolders = PickerFolders.DefaultExpand;
        private PickerActions actions = PickerActions.Default;
        private bool hasSearch = true;
        
        public EntityPickerSettings()
        {
        }

        /// <summary>
        /// Returns the JSON form of the settings; a serialisation failure is logged and rethrown.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return JsonConvert.SerializeObject(this);
            }
            catch(Exception e)
            {
                log.Error(e, "Error while serializing Entity Picker Settings");
                throw;
            }
        }

        /// <summary>
        /// Parses a JSON string made by ToString; bad input is logged and the exception is
        /// rethrown.
        /// </summary>
        public static EntityPickerSettings ReadFromString(string settingsKey)
        {
            try
            {
                return JsonConvert.DeserializeObject<EntityPickerSettings>(settingsKey);
            }
            catch(Exception e)
            {
                log.LogError(typeof(EntityPickerSettings), e,
                            "Error while deserializing Entity Picker Settings");
                throw;
            }
        }
    }

    public static class EntityPickerSettingsRegistry 
    {
        /// <summary>
        /// Filled once in the static constructor; keys are full type names, or the combined form
        /// built by BuildRegistryKey.
        /// </summary>
        private static Dictionary<string, EntityPickerSettings> registry;

        static EntityPickerSettingsRegistry()
        {
            registry = new Dictionary<string, EntityPickerSettings>();

            registry["TorveNor.ServiceLayer.Services.Accounts.Account"] = new EntityPickerSettings() 
            {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root,
                RootFolderId = "ACCOUNTS FOLDER",
                Title = "Pick Account"
            };

            registry["TorveNor.ServiceLayer.Services.Accounts.Group"] = new EntityPickerSettings() 
            {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root,
                RootFolderId = "GROUPS FOLDER",
                Title = "Pick Group"
            };

            registry["TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration"] = new EntityPickerSettings()
            {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Current | PickerFolders.Shared | PickerFolders.All,
                Title = "Pick Element Registration"
            };
        }

        /// <summary>
        /// A registered type gets the shared registry instance itself, and any other key gets new
        /// settings with the class defaults.
        /// </summary>
        public static EntityPickerSettings GetDefault(string typeName)
        {
            if (registry.ContainsKey(typeName))
                return registry[typeName];

            return new EntityPickerSettings();
        }

        public static EntityPickerSettings GetDefault(EntityTypeInfo[] types)
        {
            return GetDefault(BuildRegistryKey(types));
        }

        /// <summary>
        /// Joins entity names with ";" and appends "|extension" where one is set: types A and B,
        /// with B having extension X, give "A;B|X", and an empty array gives an empty key. The
        /// array must not be null.
        /// </summary>
        private static string BuildRegistryKey(EntityTypeInfo[] types)
        {
            string key = string.Empty;
            foreach(EntityTypeInfo info in types)
            {
                if(!string.IsNullOrEmpty(key))
                    key += ";";

                key += info.EntityTypeName;

                if(!string.IsNullOrEmpty(info.ExtensionTypeName))
                    key += "|" + info.ExtensionTypeName;
            }

            return key;
        }

        /// <summary>
        /// Treats a single type name as a one-element type array with no extension.
        /// </summary>
        public static EntityPickerSettings MergeWithDefault(string typeName, EntityPickerSettings customSettings)
        {
            return MergeWithDefault(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeName } }, customSettings);
        }

        public static EntityPickerSettings MergeWithDefault(EntityTypeInfo[] types, EntityPickerSettings customSettings)
        {
            // Merging writes into a copy of the object from GetDefault, so the registry entry
            // itself is left unchanged.
            EntityPickerSettings defaultSettings = EntityPickerSettings.ReadFromString(GetDefault(types).ToString());

            // With no custom settings, the copy of the default is returned as it stands.
            if (customSettings == null)
                return defaultSettings;

            // Text fields are taken from the custom settings only when they are non-empty.
            if (!string.IsNullOrEmpty(customSettings.Title))
                defaultSettings.Title = customSettings.Title;

            if (!string.IsNullOrEmpty(customSettings.CurrentFolderId))
                defaultSettings.CurrentFolderId = customSettings.CurrentFolderId;

            if (!string.IsNullOrEmpty(customSettings.RootFolderId))
                defaultSettings.RootFolderId = customSettings.RootFolderId;

            // The folder masks and actions take the custom value only while the default still has
            // its initial value; a registry entry that set its own mask keeps it.
            if (defaultSettings.ShowFolders == PickerFolders.DefaultShow)
                defaultSettings.ShowFolders = customSettings.ShowFolders;

            if (defaultSettings.ExpandFolders == PickerFolders.DefaultExpand)
                defaultSettings.ExpandFolders = customSettings.ExpandFolders;

            if (defaultSettings.Actions == PickerActions.Default)
                defaultSettings.Actions = customSettings.Actions;

            // Visibility always comes from the custom settings, while fields not named here keep
            // the default's values.
            defaultSettings.EntityVisibility = customSettings.EntityVisibility;
            defaultSettings.FolderVisibility = customSettings.FolderVisibility;

            return defaultSettings;
        }
    }
}
