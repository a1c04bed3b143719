using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.Design.Form.JavaScriptControls;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// Tells the other servers that a JavaScript control's script changed, so each writes its own
    /// copy of the script file again from the stored registration.
    /// </summary>
    [Writable]
    [DataContract]
    public class SyncJSControl : NotifyServerEvent
    {
        public SyncJSControl()
        {
        }

        public SyncJSControl(string componentRegistrationId)
        {
            this.ComponentRegistrationId = componentRegistrationId;
        }

        [WritableValue]
        [DataMember]
        public string ComponentRegistrationId { get; set; }

        public override void Apply( string sourceIp )
        {
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(this.ComponentRegistrationId, false, false);
            if (registration != null)
            {
                // false: this server only writes its file and does not announce it again.
                JSControlUtils.UpdateScriptFile(registration, false);
            }
        }

        public override string ToString()
        {
            return "Sync JS Control - " + this.ComponentRegistrationId;
        }
    }
}
