using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// A hosting server of a multi-tenant installation, kept in the folder of its server group.
    /// The server name is the key; DefaultAddress is where the other servers reach it.
    /// </summary>
    [DataContract]
    [ORMEntity("hosting_server")]
    [Writable]
    [Exportable]
    public class Server : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string serverName;

        [ORMField]
        [WritableValue]
        private string defaultAddress;

        [ORMField]
        [WritableValue]
        private string machineName;

        [ORMField]
        [WritableValue]
        private string version;

        [ORMField]
        [WritableValue]
        private int processorCount;

        private bool pickGroup;
        private string groupName;

        public Server()
        {
        }

        [DataMember]
        [PropertyClassification(new string[] { "Server" }, "Server Name", 0)]
        [RequiredProperty("Server Name is required")]
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Server" }, "Default Address", 1)]
        [RequiredProperty("Default Address is required")]
        public string DefaultAddress
        {
            get { return defaultAddress; }
            set { defaultAddress = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Server Info" }, "Machine Name", 0)]
        [ReadonlyEditor]
        public string MachineName
        {
            get { return machineName; }
            set { machineName = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Server Info" }, "Version", 1)]
        [ReadonlyEditor]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Server Info" }, "Processor Count", 2)]
        [ReadonlyEditor]
        public int ProcessorCount
        {
            get { return processorCount; }
            set { processorCount = value; }
        }

        /// <summary>
        /// Set on a server being registered outside a group folder: the group is then picked by
        /// GroupName.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool PickGroup
        {
            get { return pickGroup; }
            set { pickGroup = value; }
        }

        /// <summary>
        /// The name of the server group the server belongs to; when not set, the name of the
        /// group folder the server is in.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Server" }, "Group", 2)]
        [SelectStringEditor("AllGroupNames", SelectStringEditorType.DropdownList, true)]
        [BooleanPropertyHidden("PickGroup", false)]
        public string GroupName
        {
            get
            {
                if (groupName == null && !string.IsNullOrEmpty(EntityFolderID))
                {
                    Folder.Folder folder = new ORM<Folder.Folder>().Fetch(EntityFolderID, false, false);
                    return folder == null ? null : folder.EntityName;
                }
                return groupName;
            }
            set { groupName = value; }
        }

        [PropertyHidden]
        [ExcludeInDescription]
        public string[] AllGroupNames
        {
            get { return ServerGroupData.GetAllGroupNames(); }
        }

        /// <summary>
        /// The URL of the server's group, under which the instances are served.
        /// </summary>
        [ExcludeInDescription]
        public string GroupUrl
        {
            get
            {
                ServerGroupData data = ServerGroupData.GetByFolderId(EntityFolderID);
                return data == null ? null : data.Url;
            }
        }

        /// <summary>
        /// True when the server has the given name (case ignored).
        /// </summary>
        public bool IsMe(string serverName)
        {
            return string.Equals(ServerName, serverName, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsCurrent()
        {
            return string.Equals(ServerName, Settings.GetSettings().ServerName, StringComparison.OrdinalIgnoreCase);
        }

        public override void BeforeSave()
        {
            if (!Deleted && string.IsNullOrEmpty(EntityName))
            {
                EntityName = ServerName;
            }
            base.BeforeSave();
        }

        public override string ToString()
        {
            return ServerName;
        }
    }
}
