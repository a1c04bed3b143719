using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Event sent to clients so that they refresh the startup dialog.
    /// </summary>
    [DataContract]
    public class RefreshStartupDialogEvent : IPlatformEvent, ILocalPlatformEvent
    {
        /// <summary>
        /// Must match the id string that the import-error handler passes to SendEvent.
        /// </summary>
        public const string ID = "RefreshStartupDialogEventID";
    }
}
