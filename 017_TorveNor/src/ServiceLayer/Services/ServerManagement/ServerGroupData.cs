using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Data of a server group folder: the URL under which the group's servers serve the
    /// instances. The group's name is the folder's name.
    /// </summary>
    [DataContract]
    [ORMEntity("server_group_data")]
    [ExtensionForType(typeof(Folder.Folder))]
    [Writable]
    [Exportable]
    public class ServerGroupData : AbstractEntityExtensionData
    {
        /// <summary>
        /// Folder id of the group that servers belong to unless they are put elsewhere.
        /// </summary>
        public const string DEFAULT_GROUP_FOLDER_ID = "DEFAULT SERVER GROUP";

        private static ORM<ServerGroupData> orm = new ORM<ServerGroupData>();

        [WritableValue]
        [ORMField]
        private string url;

        public override bool IsUserSettable => false;

        [DataMember]
        [PropertyClassification(new string[] { "Server Group" }, "URL", 0)]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public static ServerGroupData GetByFolderId(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
                return null;
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_id", QueryMatchType.Equals, folderId) }).FirstOrDefault();
        }

        /// <summary>
        /// The group whose folder has the given name; null when there is none.
        /// </summary>
        public static ServerGroupData GetByName(string groupName)
        {
            return orm.Fetch().FirstOrDefault(d => d.GetEntity() != null && d.GetEntity().EntityName == groupName);
        }

        public static string[] GetAllGroupNames()
        {
            return orm.Fetch().Select(d => d.GetEntity()).Where(f => f != null).Select(f => f.EntityName).OrderBy(n => n).ToArray();
        }

        public static string GetDefaultGroupName()
        {
            Folder.Folder folder = new ORM<Folder.Folder>().Fetch(DEFAULT_GROUP_FOLDER_ID, false, false);
            return folder == null ? null : folder.EntityName;
        }
    }
}
