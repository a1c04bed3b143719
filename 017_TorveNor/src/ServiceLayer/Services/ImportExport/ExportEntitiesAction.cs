/*
 * Declares a serializable export action that routes to the default Silverlight handler type named
 * "ExportEntitiesActionHandler", is not offered on mobile, and carries three string settings that
 * are serialized with it.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    [DataContract]
    public class ExportEntitiesAction : BaseActionType
    {
        public ExportEntitiesAction(string name, string description, string category) : base(name, description, category) 
        {
            // The handler is given as a type name resolved by the helper, so this class holds no
            // handler instance.
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ExportEntitiesActionHandler");
            MobileSupportedAction = false;
        }

        [DataMember]
        public string DefaultServerFolderPath { get; set; }

        [DataMember]
        public string DefaultZipFileName { get; set; }

        [DataMember]
        public string ModuleName { get; set; }
    }
}
