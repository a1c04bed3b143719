/*
 * Supplies default entity-picker settings per entity type and merges caller settings over them. A
 * static dictionary, filled once by the static constructor, maps a type key to its defaults.
 * GetDefault returns the entry for a key, or a new empty settings object when none matches; the
 * array overload first joins the type infos into a key. MergeWithDefault copies the defaults into
 * a fresh object before overlaying the custom settings field by field.
 */
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public static class EntityPickerSettingsRegistry
    {
        /// <summary>
        /// Keys are either a type's full name or a composite key built by BuildRegistryKey; only
        /// the static constructor writes to it.
        /// </summary>
        static Dictionary<string, EntityPickerSettings> registry = new Dictionary<string, EntityPickerSettings>();

        static EntityPickerSettingsRegistry() {
            registry[typeof(TorveNor.ServiceLayer.Services.Accounts.Account).FullName] = new EntityPickerSettings() {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root,
                RootFolderId = "ACCOUNTS FOLDER",
                Title = "Pick Account"
            };

            registry[typeof(TorveNor.ServiceLayer.Services.Accounts.Group).FullName] = new EntityPickerSettings() {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root,
                RootFolderId = "GROUPS FOLDER",
                Title = "Pick Group"
            };

            registry[typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName] = new EntityPickerSettings() {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Current | PickerFolders.Shared | PickerFolders.All,
                Title = "Pick Element Registration"
            };

            // Keyed by a literal name rather than typeof, so a lookup hits only when the caller
            // passes exactly this text; its root folder id is the same one the Account entry uses.
            registry["TorveNor.Design.Flow.SystemConstants.SuggestedValueList"] = new EntityPickerSettings()
            {
                ShowFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root,
                RootFolderId = "ACCOUNTS FOLDER",
                Title = "Pick Existing List"
            };
        }

        /// <summary>
        /// Returns the stored entry itself when the key exists, otherwise a new default instance; a
        /// null key makes the Dictionary lookup throw ArgumentNullException.
        /// </summary>
        public static EntityPickerSettings GetDefault(string typeName) {
            if (registry.ContainsKey(typeName))
                return registry[typeName];

            return new EntityPickerSettings();
        }

        public static EntityPickerSettings GetDefault(EntityTypeInfo[] types) {
            return GetDefault(BuildRegistryKey(types));
        }

        /// <summary>
        /// Joins the types in array order with ';' and appends '|extension' where one is set, e.g.
        /// {A, extension X} and {B} give "A|X;B". A single type without extension gives just its
        /// name, matching the full-name keys, and an empty array gives an empty key that matches no
        /// entry.
        /// </summary>
        private static string BuildRegistryKey(EntityTypeInfo[] types) {
            string newKey = string.Empty;

            foreach(EntityTypeInfo type in types) {
                if(!string.IsNullOrEmpty(newKey))
                    newKey += ";";

                newKey += type.EntityTypeName;

                if(!string.IsNullOrEmpty(type.ExtensionTypeName))
                    newKey += "|" + type.ExtensionTypeName;
            }

            return newKey;
        }

        public static EntityPickerSettings MergeWithDefault(string typeName, EntityPickerSettings customSettings) {
            return MergeWithDefault(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeName } }, customSettings);
        }

        public static EntityPickerSettings MergeWithDefault(EntityTypeInfo[] types, EntityPickerSettings customSettings) {
            EntityPickerSettings defaults = GetDefault(types);
            // Copying into a new object keeps the overlay below from altering the registry entry
            // that GetDefault returned.
            EntityPickerSettings result = new EntityPickerSettings() {
                Title = defaults.Title,
                CurrentFolderId = defaults.CurrentFolderId,
                RootFolderId = defaults.RootFolderId,
                ShowFolders = defaults.ShowFolders,
                ExpandFolders = defaults.ExpandFolders,
                Actions = defaults.Actions,
                EntityVisibility = defaults.EntityVisibility,
                FolderVisibility = defaults.FolderVisibility
            };

            if(customSettings == null)
                return result;

            // Strings override only when non-empty, so an empty custom title keeps the default
            // one.
            if(!string.IsNullOrEmpty(customSettings.Title))
                result.Title = customSettings.Title;

            if(!string.IsNullOrEmpty(customSettings.CurrentFolderId))
                result.CurrentFolderId = customSettings.CurrentFolderId;

            if(!string.IsNullOrEmpty(customSettings.RootFolderId))
                result.RootFolderId = customSettings.RootFolderId;

            // Custom flags apply only when the default still holds its Default value; the Account
            // entry, for instance, keeps Recent|Favorites|Root whatever the caller passes.
            if(result.ShowFolders == PickerFolders.DefaultShow)
                result.ShowFolders = customSettings.ShowFolders;

            if(result.ExpandFolders == PickerFolders.DefaultExpand)
                result.ExpandFolders = customSettings.ExpandFolders;

            if(result.Actions == PickerActions.Default)
                result.Actions = customSettings.Actions;

            // Visibility comes from the custom settings unconditionally, replacing the defaults.
            result.EntityVisibility = customSettings.EntityVisibility;
            result.FolderVisibility = customSettings.FolderVisibility;

            return result;
        }
    }
}
