/*
 * Multi-selection counterpart of SelectEntityAction: it lets a user pick several entities and
 * passes their IDs as a string array to a stored callback. The two constructors differ only in how
 * allowed types reach the base class. Each then sets the Silverlight, Web Forms and MVC handler
 * properties to the multiple-select handler names.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectMultipleEntityAction : BaseSelectEntityAction
    {
        /// <summary>
        /// Receives the array of chosen IDs. It is not a data member, so it is left out of
        /// serialization, and only the constructors set it.
        /// </summary>
        private InvokeServiceParamMethod<string[]> invokeSelectEntitiesParamMethod;

        [DataMember]
        public string[] SelectedEntityIDs { get; set; }

        public SelectMultipleEntityAction(string name, string description, string category, string[] typeName, string rootFolderId, InvokeServiceParamMethod<string[]> invokeSelectEntitiesParamMethod)
            : base(name, description, category, typeName, rootFolderId)
        {
            this.invokeSelectEntitiesParamMethod = invokeSelectEntitiesParamMethod;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SelectMultipleEntityActionHandler");
            WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.SelectMultipleEntityActionHandler");
            MvcActionHandler = new MvcActionHandler("SelectMultipleEntityActionHandler", true);
        }

        /// <summary>
        /// Same handler wiring as the string[] overload, including the Web Forms handler, so either
        /// form of type filter gives the same handlers.
        /// </summary>
        public SelectMultipleEntityAction(string name, string description, string category, EntityTypeInfo[] entityTypeInfos, string rootFolderId, InvokeServiceParamMethod<string[]> invokeSelectEntitiesParamMethod)
            : base(name, description, category, entityTypeInfos, rootFolderId)
        {
            this.invokeSelectEntitiesParamMethod = invokeSelectEntitiesParamMethod;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SelectMultipleEntityActionHandler");
            WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.SelectMultipleEntityActionHandler");
            MvcActionHandler = new MvcActionHandler("SelectMultipleEntityActionHandler", true);
        }

        public void Process(AbstractUserContext context, string entityID, string[] selectedEntityIDs)
        {
            // Passes the array reference straight through without checking it, so a null or empty
            // selection reaches the callback as given.
            invokeSelectEntitiesParamMethod.Invoke(context, entityID, selectedEntityIDs);
        }
    }
}
