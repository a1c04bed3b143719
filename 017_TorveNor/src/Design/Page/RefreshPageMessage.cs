/*
 * Client event asking clients to refresh a page, identified by page and folder ids;
 * REFRESH_EVENT_ID holds the event identifier string.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Page
{
    [DataContract]
    public class RefreshPageMessage : IPlatformEvent
    {
        public static readonly string REFRESH_EVENT_ID = "RefreshPage";
    
        [DataMember]
        public string PageId { get; set; }
        
        [DataMember]
        public string FolderId { get; set; }
    }
}
