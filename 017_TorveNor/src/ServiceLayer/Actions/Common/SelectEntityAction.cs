/*
 * Wraps a single-selection entity picker as a serializable action. The constructors pass display
 * data and allowed types to the base class, keep a callback, and set the Silverlight, Web Forms
 * and MVC handler properties to the single-select handlers. Process later hands the user's choice
 * to that callback.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectEntityAction :BaseSelectEntityAction
    {
        /// <summary>
        /// Receives the choice. It is not a data member, so it stays out of the serialized
        /// contract, and only the constructors set it.
        /// </summary>
        private InvokeServiceParamMethod<string> invokeSelectEntityParamMethod;

        [DataMember]
        public string SelectedEntityID { get; set; }

        public SelectEntityAction(string name, string description, string category,  string[] typeName, string rootFolderId, InvokeServiceParamMethod<string> invokeSelectEntityParamMethod)
            : base(name, description, category, typeName, rootFolderId)
        {
            this.invokeSelectEntityParamMethod = invokeSelectEntityParamMethod;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SelectEntityActionHandler");
            WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.SelectEntityActionHandler");
            MvcActionHandler = new MvcActionHandler("SelectEntityActionHandler", true);
        }

        /// <summary>
        /// Unlike the string[] overload, this one does not assign WebFormActionHandler, so that
        /// property keeps whatever the base constructor gives it; SelectFolderAction sets its own.
        /// </summary>
        public SelectEntityAction(string name, string description, string category, EntityTypeInfo[] entityTypeInfos, string rootFolderId, InvokeServiceParamMethod<string> invokeSelectEntityParamMethod)
            : base(name, description, category, entityTypeInfos, rootFolderId)
        {
            this.invokeSelectEntityParamMethod = invokeSelectEntityParamMethod;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SelectEntityActionHandler");
            MvcActionHandler = new MvcActionHandler("SelectEntityActionHandler", true);
        }

        public void Process(AbstractUserContext context, string entityID, string selectedEntityID)
        {
            // Forwards the arguments unchanged, in the order context, owning entity ID, selected
            // ID; a null callback throws NullReferenceException here.
            invokeSelectEntityParamMethod.Invoke(context, entityID, selectedEntityID);
        }
    }
}
