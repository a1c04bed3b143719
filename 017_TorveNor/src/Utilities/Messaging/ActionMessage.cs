using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.Utilities.Messaging
{
    /// <summary>
    /// Tells listeners that an action completed: which action (name, type, unique name), the
    /// folder it ran in, the entities it ran on and how much of the view to refresh.
    /// </summary>
    [DataContract]
    public class ActionMessage
    {
        [DataMember]
        public string FolderID { get; set; }

        [DataMember]
        public ActionRefreshScope RefreshScope { get; set; }

        [DataMember]
        public string ActionName { get; set; }

        [DataMember]
        public string ActionTypeName { get; set; }

        [DataMember]
        public bool RequiresLeaseCheck { get; set; }

        [DataMember]
        public string ActionUniqueName { get; set; }

        [DataMember]
        public EntityActionInfo[] Entities { get; set; }

        [DataMember]
        public string SenderSessionId { get; set; }
    }
}
