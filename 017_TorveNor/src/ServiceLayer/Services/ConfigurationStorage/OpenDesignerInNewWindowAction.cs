using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Client action that opens the designer of an element in a new window. The named handler type
    /// is resolved on each client.
    /// </summary>
    [DataContract]
    public class OpenDesignerInNewWindowAction : TorveNor.ServiceLayer.Actions.BaseActionType
    {
        [DataMember]
        public string ElementRegistrationId { get; set; }
        [DataMember]
        public ElementType[] ElementTypes { get; set; }

        public OpenDesignerInNewWindowAction(ElementRegistration registration) : base("Open In New Window", "Opens the designer in a new window", null)
        {
            this.ElementRegistrationId = registration.ComponentRegistrationId;
            this.ElementTypes = registration.ElementAttribute;
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("OpenDesignerInNewWindowActionHandler");
            MvcActionHandler = new TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler("OpenDesignerInNewWindowActionHandler", false);
        }
    }
}
