using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The permissions of a group on a folder; its id is FolderPermissionHelper.MakeFolderAccessRightID(folder, group).
    /// </summary>
    [ORMEntity("group_folder_access_right")]
    [DataContract]
    [Writable]
    public class GroupFolderAccessRight : AbstractFolderAccessRight
    {
        [ORMPrimaryKeyField("group_access_rights_id")]
        private string groupAccessRightsId;

        [WritableValue, ORMField("group_id", typeof(KeyFieldConverter))]
        private string groupId;

        [DataMember]
        public string GroupAccessRightsId
        {
            get { return groupAccessRightsId; }
            set { groupAccessRightsId = value; }
        }

        [DataMember]
        public string GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /// <summary>
        /// The group the right is for, fetched by GroupId; null when the group does not exist.
        /// </summary>
        public Group GroupValue
        {
            get { return string.IsNullOrEmpty(groupId) ? null : new ORM<Group>().Fetch(groupId); }
            set { groupId = value == null ? null : value.GroupId; }
        }
    }
}
