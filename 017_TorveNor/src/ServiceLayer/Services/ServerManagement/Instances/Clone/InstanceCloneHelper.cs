/*
 * Copies an existing instance into a new one. It checks that the source has a folder, clones its
 * data with the new name, database name and base URL, and validates those names. It then copies
 * the source database when it exists and creates the instance, passing the source folder's
 * EntityFolderID and description. The source's server assignments and user accounts are read by
 * its folder ID and replayed onto the new instance ID that Create returns. Any exception along the
 * way is rewrapped as a LoggedException naming the source instance, with the original as inner
 * exception.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Instances.Clone
{
    public static class InstanceCloneHelper
    {
        private static Log log = new Log(typeof(InstanceCloneHelper));

        public static void Clone(InstanceData instanceData, string newInstanceName, string newDatabaseName, string instanceBaseUrl)
        {
            try
            {
                AbstractUserContext context = UserContextHolder.GetCurrent();

                // The folder supplies the parent folder ID, the description and the key used below
                // to read the source's servers and users, so cloning cannot proceed without it.
                if (!instanceData.HasFolder())
                {
                    throw new LoggedException("Instance " + instanceData.InstanceName + " is missing the folder");
                }

                Folder.Folder master = instanceData.GetFolder();

                InstanceData clone = instanceData.Clone() as InstanceData;

                clone.InstanceName = newInstanceName;
                clone.DatabaseName = newDatabaseName;
                clone.InstanceBaseUrl = instanceBaseUrl;

                string validateErrorMessage;
                
                // Validation runs first, so a rejected name or database name stops the clone
                // before any database is copied or any instance is created.
                if (!InstanceValidation.Validate(newInstanceName, newDatabaseName, clone.DatabaseServerName, out validateErrorMessage))
                    throw new BusinessRuleException(String.Format("The instance with name '{0}' can not be created due to an error: {1}", clone.InstanceName, validateErrorMessage));

                // When the source has no database, the clone is created without a database copy.
                if (instanceData.DatabaseExists())
                {
                    DynamicORM.DatabaseDriver.CopyDatabase(instanceData.GetDatabaseConnectionString(), clone.DatabaseName);
                }

                String newInstanceId = InstanceService.Instance.Create(context, clone.InstanceName, master.EntityDescription, master.EntityFolderID, clone);

                // Legacy clustering invariants
                String[] newInstanceServerNames = null;

                // Non-clustering assignment routines
                String newInstanceServerName = null;

                // These are the servers currently assigned to the source. With none, both
                // variables above stay null and no server assignment happens.
                String[] newInstanceServerNamesCopy = ServerInstanceService.Instance.GetServersAssignedToInstance(UserContextHolder.GetCurrent(), master.FolderID)
                                                        .Select(s => s.ServerName)
                                                        .ToArray();

                if (newInstanceServerNamesCopy.Length > 0)
                {
                    newInstanceServerNames = newInstanceServerNamesCopy;
                    newInstanceServerName = newInstanceServerNamesCopy[0];
                }

                // User Assignment routines
                InstanceUserJoin[] instanceUsers = InstanceUserJoin.GetByInstance(master.FolderID);

                // All assigned users
                String[] newAllInstanceUserEmails = instanceUsers
                                                        .Select(iu => iu.AccountEmail)
                                                        .ToArray();
                
                // Admin users only
                String[] newAdminInstanceUserEmails = instanceUsers
                                                        .Where(iu => iu.IsAdmin)
                                                        .Select(iu => iu.AccountEmail)
                                                        .ToArray();

                // Clustered clones get every source server; otherwise they get only the first. For
                // example, a source on servers A and B yields A and B when clustering is on, and
                // just A when it is off.
                if (clone.EnableClustering == true)
                {
                    if (!ArrayUtilities.IsEmpty(newInstanceServerNames))
                    {
                        log.Debug("assigning instance '{0}' to servers", clone.InstanceName);
                        ServerInstanceService.Instance.SetInstanceToServers(context, newInstanceId, newInstanceServerNames);
                    }
                }
                else if (!String.IsNullOrEmpty(newInstanceServerName))
                {
                    log.Debug("assigning instance '{0}' to server '{1}'", clone.InstanceName, newInstanceServerName);
                    ServerInstanceService.Instance.SetInstanceToServers(context, newInstanceId, new string[] { newInstanceServerName });
                }

                if (!ArrayUtilities.IsEmpty(newAllInstanceUserEmails))
                {
                    InstanceService.Instance.SetInstanceAccounts(context, newInstanceId, newAllInstanceUserEmails);
                }

                // Admin rights are granted one account at a time after the full account list is
                // set, so each admin email is also among the accounts set above.
                if (!ArrayUtilities.IsEmpty(newAdminInstanceUserEmails))
                {
                    foreach (var email in newAdminInstanceUserEmails)
                    {
                        InstanceService.Instance.SetInstanceAdminAccount(context, newInstanceId, email);
                    }
                }

            }
            catch (Exception e)
            {
                throw new LoggedException("Error cloning instance '" + instanceData.InstanceName + "'", e);
            }
        }

        /// <summary>
        /// Cloning is refused while the instance is starting, when its database is detected as
        /// Amazon RDS, or whenever the configured database type is Azure.
        /// </summary>
        internal static bool CanBeCloned(InstanceData instance)
        {
            return !instance.IsStarting() &&
                !instance.IsAmazonRDSDatabase() &&
                Settings.GetSettings().DataBaseType != DataBaseTypeEnum.AZURE;
        }
    }
}
