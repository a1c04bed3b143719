using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Sync
{
    /// <summary>
    /// Sent to other instances, so all four properties are data members.
    /// </summary>
    [DataContract]
    /// <summary>
    /// The options to control the sync
    /// </summary>
    public class SyncOptions
    {
        string id;
        string type;
        SyncType syncType;
        string initiatedByInstanceId;

        public SyncOptions()
        {
        }

        /// <summary>
        /// initiatedByInstance is optional and stays null when omitted.
        /// </summary>
        public SyncOptions(string id, string type, SyncType syncType, string initiatedByInstance = null)
        {
            this.ID = id;
            this.Type = type;
            this.SyncType = syncType;
            this.InitiatedByInstanceId = initiatedByInstance;
        }

        /// <summary>
        /// The serialized type name
        /// </summary>
        [DataMember]
        public string Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// The entity id that is to sync
        /// </summary>
        [DataMember]
        public string ID
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// The type of sync action: insert, update, or delete
        /// </summary>
        [DataMember]
        public SyncType SyncType
        {
            get => syncType;
            set => syncType = value;
        }

        /// <summary>
        /// The id of the instance that started the sync, or null when it was not given.
        /// </summary>
        [DataMember]
        public string InitiatedByInstanceId
        {
            get => initiatedByInstanceId;
            set => initiatedByInstanceId = value;
        }
    }
}
