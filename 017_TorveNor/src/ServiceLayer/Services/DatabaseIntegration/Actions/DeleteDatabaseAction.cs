/*
 * Declares the action type that deletes a database definition, refreshing its owning folder and
 * naming the DeleteDatabaseActionHandler for the Silverlight client by assembly-qualified name.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.Actions
{
    [DataContract]
    public sealed class DeleteDatabaseAction : BaseActionType
    {
        public DeleteDatabaseAction() : base("Delete Database Definition", "Deletes database", null, ActionRefreshScope.OwningFolder) 
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DeleteDatabaseActionHandler");
        }
    }
}
