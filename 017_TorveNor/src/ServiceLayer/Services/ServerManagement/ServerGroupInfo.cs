using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// What is edited when a server group is created or changed: the name and description of the
    /// group folder and the group's URL.
    /// </summary>
    [DataContract]
    public class ServerGroupInfo
    {
        public ServerGroupInfo()
        {
        }

        /// <summary>
        /// Filled from an existing group folder and its data.
        /// </summary>
        public ServerGroupInfo(Folder.Folder folder)
        {
            FolderId = folder.FolderID;
            Name = folder.EntityName;
            Description = folder.EntityDescription;
            ServerGroupData data = ServerGroupData.GetByFolderId(folder.FolderID);
            Url = data == null ? null : data.Url;
        }

        [DataMember]
        [PropertyHidden]
        public string FolderId { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Server Group" }, "Name", 0)]
        [RequiredProperty("Name is required")]
        public string Name { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Server Group" }, "Description", 1)]
        public string Description { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Server Group" }, "URL", 2)]
        [RequiredProperty("URL is required")]
        public string Url { get; set; }

        /// <summary>
        /// The group data of the edited folder with the new URL; null for a group that has no
        /// folder yet.
        /// </summary>
        public ServerGroupData BuildGroupData()
        {
            if (string.IsNullOrEmpty(FolderId))
                return null;
            ServerGroupData data = ServerGroupData.GetByFolderId(FolderId) ?? new ServerGroupData { EntityId = FolderId };
            data.Url = Url;
            return data;
        }
    }
}
