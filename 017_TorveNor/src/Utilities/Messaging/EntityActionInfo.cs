using System.Runtime.Serialization;

namespace TorveNor.Utilities.Messaging
{
    /// <summary>
    /// One entity an action ran on: its folder, its class name and id, and the id of the action.
    /// </summary>
    [DataContract]
    public class EntityActionInfo
    {
        [DataMember]
        public string FolderID { get; set; }

        [DataMember]
        public string EntityClassName { get; set; }

        [DataMember]
        public string EntityID { get; set; }

        [DataMember]
        public string ActionID { get; set; }
    }
}
