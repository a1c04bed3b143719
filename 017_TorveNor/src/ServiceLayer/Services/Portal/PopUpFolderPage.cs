using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// A page of a folder that the portal opens as a pop-up on startup.
    /// </summary>
    [DataContract]
    public class PopUpFolderPage
    {
        [DataMember]
        public string FolderID { get; set; }

        [DataMember]
        public string PageName { get; set; }
    }
}
