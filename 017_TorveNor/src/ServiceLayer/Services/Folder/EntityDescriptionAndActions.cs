using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// What the portal shows for one entity in one call: its name and description, whether it
    /// provides images, and its actions (full and as headers).
    /// </summary>
    [DataContract]
    public class EntityDescriptionAndActions
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsImageProvider { get; set; }

        [DataMember]
        public BaseActionType[] Actions { get; set; }

        [DataMember]
        public ActionHeader[] ActionHeaders { get; set; }
    }
}
