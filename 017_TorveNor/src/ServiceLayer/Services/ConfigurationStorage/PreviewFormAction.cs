using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Client action that shows a form as its users see it, without running a flow.
    /// </summary>
    [DataContract]
    public class PreviewFormAction : TorveNor.ServiceLayer.Actions.BaseActionType
    {
        [DataMember]
        public string FormId { get; set; }

        public PreviewFormAction(string formId) : base("Preview", "Shows the form as its users see it", "Run")
        {
            this.FormId = formId;
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PreviewFormActionHandler");
            MvcActionHandler = new TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler("PreviewFormActionHandler", false);
        }
    }
}
