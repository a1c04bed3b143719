/*
 * Creates and edits server instances from an AddEditInstance form. Create builds a
 * CreateInstanceInfo, has InstanceCreator make the instance folder and then loads its
 * InstanceData. Edit instead updates the folder carried in the form along with its InstanceData.
 * Both copy shared flags through MapSettings, assign servers (a list when clustering, otherwise
 * one server), sync account and administrator emails through InstanceService, and persist the
 * InstanceData. Create can also migrate the database, and it raises a report refresh event for the
 * contract folder.
 */
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class AddEditInstanceHandler
    {
        private static Log log = new Log(typeof(InstanceFolderBehavior));

        public static string Create(AbstractUserContext userContext, AddEditInstance addInstance)
        {
            // The contract folder id becomes the new instance's CustomerId, so an empty one stops
            // creation before anything is made.
            if (string.IsNullOrEmpty(addInstance.ContractFolderId))
                throw new LoggedException("AddEditInstance has no contract folder Id specified");

            log.Debug("creating instance '{0}'", addInstance.InstanceName);


            CreateInstanceInfo createInstanceInfo = new CreateInstanceInfo()
            {
                CustomerId = addInstance.ContractFolderId,
                Name = addInstance.InstanceName,
                DatabaseName = addInstance.DatabaseName,
                DatabaseServerName = addInstance.DatabaseServerName,
                HostingConfigurationId = addInstance.HostingConfigurationId,
                Description = addInstance.Description,
                InstanceBaseUrl = addInstance.InstanceBaseUrl,
            };
          

            Folder.Folder instanceFolder = InstanceCreator.Create(createInstanceInfo);

            var newInstanceId = instanceFolder.FolderID;
            // The settings record is loaded by the new folder's ID. MapSettings then overwrites
            // its flags, and Store persists them before any server or account assignment runs.
            InstanceData instanceData = InstanceData.GetByFolderID(instanceFolder.FolderID);

            MapSettings(instanceData, addInstance);

            instanceData.Store();

            // With clustering, the Servers list is assigned only if it has entries. Otherwise a
            // single non-empty Server is used, and if both are empty no server assignment happens.
            if (addInstance.EnableClustering)
            {
                if (!ArrayUtilities.IsEmpty(addInstance.Servers))
                {
                    log.Debug("assigning instance '{0}' to servers", addInstance.InstanceName);

                    ServerInstanceService.Instance.SetInstanceToServers(userContext, newInstanceId, addInstance.Servers);
                }
            }
            else if (!String.IsNullOrEmpty(addInstance.Server))
            {
                log.Debug("assigning instance '{0}' to server '{1}'", addInstance.InstanceName, addInstance.Server);

                ServerInstanceService.Instance.SetInstanceToServers(userContext, newInstanceId, new string[] { addInstance.Server });
            }


            if (!ArrayUtilities.IsEmpty(addInstance.AccountEmails))
            {
                InstanceService.Instance.SetInstanceAccounts(userContext, newInstanceId, addInstance.AccountEmails);
            }

            if (!ArrayUtilities.IsEmpty(addInstance.AdministratorEmails))
            {
                foreach (var administrator in addInstance.AdministratorEmails)
                {
                    // An administrator missing from AccountEmails is first assigned as an account
                    // and then made admin. For example, accounts {a} and admins {a,b}: b is
                    // assigned, and both a and b become admins.
                    if (addInstance.AccountEmails == null || !addInstance.AccountEmails.Any(a => a == administrator))
                    {
                        InstanceService.Instance.AssignAccountToInstanceByEmail(userContext, newInstanceId, administrator);
                    }
                    InstanceService.Instance.SetInstanceAdminAccount(userContext, newInstanceId, administrator);
                }
            }

            // Migration runs after accounts and admins are set, and the form's flags switch
            // account and module migration on or off.
            if (addInstance.MigrateDatabase)
            {
                InstanceDatabaseMigration.Migrate(instanceData, new MigrateOptions { MigrateAccounts = addInstance.MigrateAccounts, MigrateModules = addInstance.MigrateModules });
            }

            // The refresh event is keyed by the contract folder and is sent last, after the
            // instance and its assignments exist.
            ClientEventsService.SendEvent(RefreshReportMessage.ReportRefreshEventId, new RefreshReportByFolderMessage() {FolderId = addInstance.ContractFolderId});

            return newInstanceId;
        }
        public static void Edit(AbstractUserContext userContext, AddEditInstance editInstance)
        {
            // Edit works on the folder object carried in the form rather than looking one up, so
            // that folder must be set.
            if (editInstance.EditInstanceFolder == null)
                throw new LoggedException("AddEditInstance has no instance folder to edit");

            Folder.Folder instanceFolder = editInstance.EditInstanceFolder;

            log.Debug("saving instance '{0}'", instanceFolder.FolderID);

            // The name and description are changed on the folder object here but are saved only
            // later, through InstanceService.Save.
            instanceFolder.EntityName = editInstance.InstanceName;
            instanceFolder.EntityDescription = editInstance.Description;

            InstanceData instanceData = InstanceData.GetByFolderID(instanceFolder.FolderID);
            instanceData.InstanceName = editInstance.InstanceName;
            instanceData.DatabaseName = editInstance.DatabaseName;
            instanceData.DatabaseServerName = editInstance.DatabaseServerName;

            MapSettings(instanceData, editInstance);

            // Unlike Create, this clustered branch passes Servers on as given, without an
            // emptiness check.
            if (editInstance.EnableClustering)
            {
                log.Debug("assigning instance '{0}' to servers", editInstance.InstanceName);
                ServerInstanceService.Instance.SetInstanceToServers(userContext, instanceFolder.FolderID, editInstance.Servers);
            }           
            else if (!String.IsNullOrEmpty(editInstance.Server))
            {
                log.Debug("assigning instance '{0}' to server", editInstance.InstanceName);
                ServerInstanceService.Instance.SetInstanceToServers(userContext, instanceFolder.FolderID, new string[] { editInstance.Server });
            }

          
            // A null AccountEmails leaves accounts unchanged, while an empty array is passed on to
            // SetInstanceAccounts.
            if (editInstance.AccountEmails != null)
            {
                InstanceService.Instance.SetInstanceAccounts(userContext, instanceFolder.FolderID, editInstance.AccountEmails);
            }

            // Admin rights are removed from every listed account that is not an administrator. For
            // example, accounts {a,b,c} with admins {b} unsets a and c, and the loop below then
            // sets b. With a null AccountEmails nothing is unset.
            foreach(string admin in (editInstance.AccountEmails ?? new string[] {}).Except(editInstance.AdministratorEmails ?? new string[] {}))
            {
                InstanceService.Instance.UnSetInstanceAdminAccount(userContext, instanceFolder.FolderID, admin);
            }

            foreach (string administrator in editInstance.AdministratorEmails ?? new string[] {})
            {
                InstanceService.Instance.SetInstanceAdminAccount(userContext, instanceFolder.FolderID, administrator);
            }


            // The data is updated and stored before settings are sent, and the folder and its data
            // are saved afterward.
            instanceData.UpdateAllInfoAndStore();

            //Send settings to this instance if this cluster server is running it
            InstanceSettingsDistributor.SendSettingsWhereStarted(instanceData.EntityId); 

            InstanceService.Instance.Save(userContext, instanceFolder);

            InstanceService.Instance.SaveFolderWithData(userContext, instanceFolder.FolderID, instanceData);

            // A final Store writes the InstanceData once more, after both folder saves.
            instanceData.Store();
        }

        /// <summary>
        /// Copies the form's flags and base URL, which Create and Edit share. The instance name and
        /// database fields are set by the callers themselves.
        /// </summary>
        private static void MapSettings(InstanceData instanceData, AddEditInstance view)
        {
            instanceData.EnableClustering = view.EnableClustering;
            instanceData.AutoStart = view.AutoStart;
            instanceData.EnableStatisticalTracking = view.EnableStatisticalTracking;
            instanceData.WorkQueueWorker = view.WorkQueueWorker;
            instanceData.IgnoreAllCertificateErrors = view.IgnoreAllCertificateErrors;
            instanceData.InstanceBaseUrl = view.InstanceBaseUrl;
        }
     
    }
}
