/*
 * Adds a 'Create Container Manager' action to a folder's actions and saves a new ContainerManager
 * record from the submitted dialog. ContainerManagerSetupInfo is the dialog model and also the
 * base of ContainerManager's edit dialog; its validation attaches fixed warnings to the two
 * default-setting fields. AddContainerManager turns the model into a record with a new GUID id and
 * a fixed folder id, and registers the user context only while the ORM store runs.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using System;

namespace TorveNor.ServiceLayer.Containers
{
    /// <summary>
    /// Keeps whatever actions the default behavior proposes and appends one create action.
    /// </summary>
    public sealed class ContainerManagersFolderBehavior : DefaultFolderBehavior
    {
        public class ContainerManagerSetupInfo : IValidationSource
        {
            [PropertyClassification(10, "Manager Name", new String[] { "Manager Info" })]
            public String Name { get; set; }

            [Help("Base url to REST services", "Provide the base url to the REST services exported by this manager.")]
            [PropertyClassification(20, "Base REST Services URL", new String[] { "Manager Info" })]
            public String BaseSelfServicesUrl { get; set; }

            /// <summary>
            /// Saved as the record's PortalUrl, which later prefills ZALVOVEXRestBaseUrl in the
            /// start dialog.
            /// </summary>
            [PropertyClassification(10, "Base ZALVOVEX REST Services URL", new String[] { "Default Container Settings" })]
            public String BasePortalServicesUrl { get; set; }

            /// <summary>
            /// Returns the same five Warning-level issues every time, three on
            /// BasePortalServicesUrl and two on DatabaseConnectionString, whatever values were
            /// entered.
            /// </summary>
            public ValidationIssue[] GetValidationIssues()
            {
                return new ValidationIssue[]{
                    new ValidationIssue("Only used as default when starting a container.")
                        {
                            Level = BreakLevel.Warning,
                            ReferenceProperty = nameof(BasePortalServicesUrl)
                        },
                        new ValidationIssue("Make sure it's a network accessible URL.")
                        {
                            Level = BreakLevel.Warning,
                            ReferenceProperty = nameof(BasePortalServicesUrl)
                        },
                        new ValidationIssue("Usually something like: [http://{public ip}/decisions/Primary/REST].")
                        {
                            Level = BreakLevel.Warning,
                            ReferenceProperty = nameof(BasePortalServicesUrl)
                        },
                        new ValidationIssue("Only used as default when starting a container.")
                        {
                            Level = BreakLevel.Warning,
                            ReferenceProperty = nameof(DatabaseConnectionString)
                        }, new ValidationIssue("Make sure the database server address is accessible from network.")
                        {
                            Level = BreakLevel.Warning,
                            ReferenceProperty = nameof(DatabaseConnectionString)
                        }
                    };
            }

            /// <summary>
            /// Set from Settings each time a setup object is constructed, so every new create
            /// dialog starts with that connection string.
            /// </summary>
            [PropertyClassification(20, "Database Connection String", new String[] { "Default Container Settings" })]
            public string DatabaseConnectionString { get; set; }
                = Settings.GetSettings().GetDatabaseConnectionString();
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null base list is treated as empty, and the create action goes at the end.
            return (new List<BaseActionType>(
                base.GetFolderActions(folder, proposedActions, types)
                    ?? new BaseActionType[0]) {
                new EditObjectAction(
                        typeof(ContainerManagerSetupInfo),
                        "Create Container Manager",
                        "Sets up a new container manager instance.",
                        "Create Container Manager",
                        new ContainerManagerSetupInfo(),
                        null,
                        AddContainerManager)
                    {
                        // Shown as a primary action, and the owning folder is refreshed
                        // afterwards.
                        DisplayType = ActionDisplayType.Primary,
                        RefreshScope = ActionRefreshScope.OwningFolder,
                        OkActionName = "CREATE CONTAINER MANAGER",
                        CancelActionName = null
                    }
                }).ToArray();
        }

        /// <summary>
        /// BaseSelfServicesUrl becomes BaseUrl through the constructor; the other fields are copied
        /// in the initializer.
        /// </summary>
        private static void AddContainerManager(AbstractUserContext userContext, object obj)
        {
            if (!(obj is ContainerManagerSetupInfo cm))
                throw new InvalidOperationException("Provided object is not a container manager information object.");

            UserContextHolder.Register(userContext);

            try
            {
                // Each call gets a fresh GUID string as entity_id, so creating twice with the same
                // name gives two separate records filed under the literal folder id 'CONTAINER
                // MANAGERS FOLDER'.
                new ORM<ContainerManager>().Store(new ContainerManager(cm.BaseSelfServicesUrl)
                {
                    EntityId = Guid.NewGuid().ToString(),
                    EntityFolderID = "CONTAINER MANAGERS FOLDER",
                    EntityName = cm.Name,
                    PortalUrl = cm.BasePortalServicesUrl,
                    DatabaseConnectionString = cm.DatabaseConnectionString
                });
            }
            finally
            {
                // Unregistering in finally means a failed Store still leaves no context
                // registered.
                UserContextHolder.UnRegister(userContext);
            }
        }
    }
}
