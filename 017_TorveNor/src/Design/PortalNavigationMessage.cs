/*
 * Wraps a folder id and page name in a serializable client event. SendMe sends it under NAME to
 * the account and client event session of the given user context, or of the root user context when
 * none is given.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design
{
    [DataContract]
    public class PortalNavigationMessage : IPlatformEvent, ILocalPlatformEvent
    {
        /// <summary>
        /// SendMe sends the event under this public constant name.
        /// </summary>
        public const string NAME = "PortalNavigationEvent";

        public PortalNavigationMessage() { }
        public PortalNavigationMessage(string folderId, string pageName) 
        {
            this.FolderId = folderId;
            this.PageName = pageName;
        }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string PageName { get; set; }

        public static void SendMe(string folderId, string pageName, AbstractUserContext userContext = null)
        {
            // A null context falls back to the root context, so callers can leave the argument
            // out.
            if(userContext == null)
            {
                userContext = UserContextHolder.GetRootUserContext();
            }
            ClientEventsService.SendEvent(userContext.GetAccount().AccountID, userContext.ClientEventSessionId, NAME, new PortalNavigationMessage(folderId, pageName));
        }
    }
}
