/*
 * Deletes one persisted entity of a configured type by ID. DeleteEntity first looks up module
 * resource dependencies on the entity and, if any exist, sends a popup warning to the root user's
 * own account. It then confirms the entity exists, fetches it through DynamicORM and deletes it.
 * The warning does not stop the deletion.
 */
using System;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using RenroNix;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class DeleteEntityAction : BaseActionType
    {
        public DeleteEntityAction(Type forType, string name, string description)
            : this(forType, name, description, null)
        { }

        private readonly TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler cliHandler = new TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler("Decisions.CLI.Host.Actions.Common.DeleteEntityActionHandler");
        private readonly TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler webHandler = new TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.DeleteEntityActionHandler");

        public DeleteEntityAction(Type forType, string name, string description, string category)
            : base(name, description, category)
        {
            ForType = forType;
            base.CLIActionHandler = cliHandler;
            WebFormActionHandler = webHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DeleteEntityActionHandler");
            MvcActionHandler = new MvcActionHandler("DeleteEntityActionHandler", true);
        }

        /// <summary>
        /// Type whose FullName keys the dependency lookup and whose Name appears in the warning; it
        /// is not a data member.
        /// </summary>
        public Type ForType { get; set; }
        static Log log = new Log("Entities");
        /// <summary>
        /// Throws ArgumentNullException for a null ID and LoggedException when the entity does not
        /// exist. Example: a ForType named Account and ID "42" with three dependents produce the
        /// warning "Account:42 is used by 3 objects."
        /// </summary>
        public void DeleteEntity(string entityID)
        {
            if (entityID == null)
                throw new ArgumentNullException("entityID");
            // The dependency lookup runs again inside the message to get the count.
            if (ArrayUtilities.IsNotEmpty(ModuleResourceDependency.GetDependenciesToObject(ForType.FullName, entityID)))
            {
                NotificationService.Instance.SendPopupNotificationToAccount(UserContextHolder.GetRootUserContext(), UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                    UserIdentifierType.AccountID, new NotificationMessage("Delete Warning", string.Format("{0}:{1} is used by {2} objects.", ForType.Name, entityID, ModuleResourceDependency.GetDependenciesToObject(ForType.FullName, entityID).Length)));
            }
            // Existence is checked before Fetch, so a missing ID fails with a logged message
            // naming both the ID and the type.
            var persistence = new DynamicORM();
            if (!persistence.Exists(ForType, entityID, false,false))
                throw new LoggedException(String.Format("entity {0} of type {1} does not exist", entityID, ForType));

            var entity = persistence.Fetch(ForType, entityID,false,false);
            persistence.Delete(entity);
        }
    }
}
