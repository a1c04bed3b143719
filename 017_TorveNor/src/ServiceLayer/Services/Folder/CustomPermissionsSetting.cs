using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The label given to one of the custom folder permissions (CustomPermission1 to 20); a
    /// custom permission without a label is not offered.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    public class CustomPermissionsSetting : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string propertyName;

        [ORMField]
        [WritableValue]
        private string displayName;

        [DataMember]
        public string PropertyName
        {
            get { return propertyName; }
            set { propertyName = value; }
        }

        [DataMember]
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// The label of the custom permission, or defaultValue when it has none.
        /// </summary>
        public static string GetSettingByPropertyName(string propertyName, string defaultValue)
        {
            CustomPermissionsSetting setting = new ORM<CustomPermissionsSetting>().Fetch(propertyName);
            if (setting == null || string.IsNullOrEmpty(setting.DisplayName))
            {
                return defaultValue;
            }
            return setting.DisplayName;
        }

        public static bool GetSettingPresentByPropertyName(string propertyName)
        {
            return GetSettingByPropertyName(propertyName, null) != null;
        }
    }
}
