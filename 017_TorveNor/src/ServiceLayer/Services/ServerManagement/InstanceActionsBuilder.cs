/*
 * Builds the set of UI actions offered for one hosted instance, based on the instance's settings
 * and where it currently runs. Either constructor resolves the instance data and its folder from
 * each other, then Initialize takes one snapshot of all servers and of this instance's server
 * placements. Every action getter reads that snapshot, so a builder shows the state at the moment
 * it was constructed and does not notice later start, stop or assignment changes. GetActions is
 * the entry point: prototype instances get a short fixed set, and user instances get a set
 * assembled from the assign, control, open, database, settings, clone and delete builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances.Clone;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class InstanceActionsBuilder
    {
        /// <summary>
        /// The same instance seen two ways. Each constructor derives one from the other before
        /// Initialize runs, because Initialize needs folder.FolderID.
        /// </summary>
        private InstanceData instanceData;
        private Folder.Folder folder;

        /// <summary>
        /// Filled once by Initialize and never refreshed. serverInstances holds every placement of
        /// this instance whatever its status; startedServerInstances is the Started subset;
        /// isStarting is true if any placement is Starting.
        /// </summary>
        private ServerInstance[] serverInstances;
        private ServerInstance[] startedServerInstances;
        private Server[] allServers;
        private bool isStarting;
        /// <summary>
        /// Lazily created action objects, one per property getter below, so repeated reads during
        /// one build hand out the same instance.
        /// </summary>
        private BaseActionType cloneAction;
        private BaseActionType deleteAction;
        private BaseActionType settingsAction;
        /// <summary>
        /// Used both as a grouping category and, on the single-server assign action and the account
        /// action, as the action's display name.
        /// </summary>
        private const string ASSIGN_SERVER_ACTIONS_CATEGORY = "Assign Server";

        private const string ASSIGN_ACCOUNT_ACTIONS_CATEGORY = "Assign Account";

        private const string DATABASE_ACTIONS_CATEGORY = "Database Management";

        public BaseActionType CloneAction
        {
            get
            {
                // The eligibility check runs on every read, before the cache is consulted, so the
                // property can return null even after an action has been cached.
                if (!InstanceCloneHelper.CanBeCloned(instanceData))
                {
                    return null;
                }
                if (this.cloneAction == null)
                {
                    // The settings object is seeded from the folder. The callback ignores its
                    // context argument and resolves the current user context when it runs; it
                    // clones by the captured instanceData.EntityId, not by any id the action
                    // framework passes.
                    this.cloneAction = new EditObjectAction(typeof(CloneInstanceSettings), "Clone", "Makes a clone of the instance with new name", null, "Clone Instance", new CloneInstanceSettings(this.folder), delegate(AbstractUserContext context, object obj)
                    {
                        CloneInstanceSettings cloneInstanceSettings = (CloneInstanceSettings)obj;
                        InstanceService.Instance.CloneInstance(UserContextHolder.GetCurrent(), this.instanceData.EntityId, cloneInstanceSettings.InstanceName, cloneInstanceSettings.DatabaseName, cloneInstanceSettings.InstanceBaseUrl);
                    })
                    {
                        DisplayType = ActionDisplayType.Secondary,
                        RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                        Order = 3,
                        OkActionName = "CLONE",
                        CancelActionName = null
                    };
                }
                return this.cloneAction;
            }
        }
        public BaseActionType DeleteAction
        {
            get
            {
                // A null result means no delete action; GetUserInstanceActions checks for null
                // before adding it.
                if (!instanceData.CanBeDeleted())
                {
                    return null;
                }

                if (this.deleteAction != null)
                {
                    return this.deleteAction;
                }

                // Built before choosing the action kind, so both variants show the same
                // confirmation text naming the instance.
                string message = "Are you sure you want to delete the instance " + this.instanceData.InstanceName + "?";
                // If the database may be dropped, the prompt gets an "Also delete database"
                // checkbox that defaults to unchecked and routes through
                // HandleDeleteWithDatabaseAction. Otherwise a plain yes/no removes only the
                // instance.
                if (InstanceDatabaseHelper.CanDropDatabase(this.instanceData))
                {
                    this.deleteAction = new ConfirmWithBoolAnswerAction("Delete", "Deletes the Instance", new InvokeServiceParamMethod<bool>(this.HandleDeleteWithDatabaseAction), "Delete Instace", message, "Also delete database", false, "Delete", null)
                    {
                        DisplayType = ActionDisplayType.Secondary,
                        RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                        Order = 99
                    };
                    return this.deleteAction;
                }
                // This fallback uses the user context and id supplied by the action framework when
                // invoked, unlike the clone callback.
                this.deleteAction = new YesNoAction("Delete", "Deletes the Instance", delegate (AbstractUserContext u, string id)
                {
                    InstanceService.Instance.DeleteInstance(u, id);
                }, "Delete Instace", message)
                {
                    DisplayType = ActionDisplayType.Secondary,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    Order = 99
                };
                return this.deleteAction;
            }
        }

        public BaseActionType SettingsAction
        {
            get
            {
                // Created on first read through the null-coalescing assignment. Saving passes the
                // edited AddEditInstance to AddEditInstanceHandler.Edit under the context that is
                // current when the action runs.
                return this.settingsAction ?? (this.settingsAction = new EditObjectAction(typeof(AddEditInstance), "Settings", "Edit instance settings", null, "Edit Instance Settings", new AddEditInstance(folder), delegate (AbstractUserContext context, object obj)
                {
                    AddEditInstanceHandler.Edit(UserContextHolder.GetCurrent(), (AddEditInstance)obj);
                })
                {
                    DisplayType = ActionDisplayType.Primary,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    Order = 99,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });

            }

        }

        /// <summary>
        /// Used when the caller starts from the instance's folder; the instance data is read from
        /// the folder's extension.
        /// </summary>
        public InstanceActionsBuilder(Folder.Folder instanceFolder)
        {
            this.folder = instanceFolder;
            this.instanceData = InstanceData.GetFromFolder(folder);

            Initialize();
        }

        /// <summary>
        /// Used when the caller already holds the instance data; the folder is looked up from it.
        /// </summary>
        public InstanceActionsBuilder(InstanceData instanceData)
        {
            this.instanceData = instanceData;
            this.folder = instanceData.GetFolder();

            Initialize();
        }

        /// <summary>
        /// Worked example: with three placements in states Started, Starting and Stopped,
        /// startedServerInstances holds one entry and isStarting is true. That combination hides
        /// the sync-accounts and database actions but still shows the move action.
        /// </summary>
        private void Initialize()
        {
            this.allServers = ServersService.Instance.GetAll(UserContextHolder.GetCurrent());
            this.serverInstances = ServerInstanceService.Instance.GetByInstance(UserContextHolder.GetCurrent(), this.folder.FolderID);
            // ToArray materialises the filter so later checks of Length see a fixed count rather
            // than re-evaluating the query.
            this.startedServerInstances = this.serverInstances.Where(si => si.Status == InstanceStatus.Started).ToArray();
            this.isStarting = serverInstances.Any(si => si.Status == InstanceStatus.Starting);
        }

        public BaseActionType[] GetActions()
        {
            // Prototype instances skip the assign, database, settings, clone and delete actions
            // entirely.
            if (instanceData.IsPrototype())
            {
                return GetPrototypeInstanceActions();
            }

            return GetUserInstanceActions();
        }

        private BaseActionType[] GetPrototypeInstanceActions()
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // Control actions here come from the prototype controller's own server instance, not
            // from the serverInstances snapshot taken in Initialize.
            actions.AddRange(ServerInstanceActionsHelper.GetControlActions(PrototypeInstanceController.GetServerInstance()));
            actions.AddRange(this.GetOpenActions());
            actions.Add(new NavigateToFolderAction("Go To Contract", "Opens contract folder", null, folder.EntityFolderID)
            {
                DisplayType = ActionDisplayType.Secondary,
                Order = 2
            });
            return actions.ToArray();
        }

        /// <summary>
        /// Actions are appended in this sequence: assign, control, open, database, settings,
        /// platform-server setup (only when something is started), go to contract, clone, delete.
        /// Each action also carries its own Order value.
        /// </summary>
        private BaseActionType[] GetUserInstanceActions()
        {
            // Captured while building, so the platform-server callback runs under this context
            // rather than whatever is current when it fires.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            List<BaseActionType> actions = new List<BaseActionType>();
            actions.AddRange(this.GetAssignActions());
            actions.AddRange(this.GetControlActions());
            actions.AddRange(this.GetOpenActions());
            actions.AddRange(this.GetDatabaseActions());
            actions.Add(this.SettingsAction);
            // Platform-server setup is offered only while at least one placement is Started. The
            // form is pre-filled with the instance's current WorkQueueWorker value.
            if (startedServerInstances.Length > 0)
            {
                actions.Add(new EditObjectAction(typeof(PlatformServerSettings), "Setup Platform Server", "set instance platform server settings", null, "Setup Platform Server", new PlatformServerSettings
                {
                    WorkQueueWorker = instanceData.WorkQueueWorker,
                }, delegate (AbstractUserContext context, object obj)
                {
                    InstanceService.Instance.SetupInstancePlatformServer(userContext, instanceData.EntityId, (PlatformServerSettings)obj);
                })
                {
                    DisplayType = ActionDisplayType.Secondary,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    Order = 4,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });
            }
            
            actions.Add(new NavigateToFolderAction("Go To Contract", "Opens contract folder", null, this.folder.EntityFolderID)
            {
                DisplayType = ActionDisplayType.Secondary,
                Order = 2
            });

            // Reading the property twice calls the eligibility check twice. The second read
            // returns the cached action created by the first.
            if (CloneAction != null)
            {
                actions.Add(CloneAction);
            }
            
            if (DeleteAction != null)
            {
                actions.Add(this.DeleteAction);
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Account assignment is always offered. Sync is offered only when nothing is Starting and
        /// at least one placement is Started. Server assignment differs between clustered and
        /// single-server instances. Move is offered while the instance runs somewhere.
        /// </summary>
        private IEnumerable<BaseActionType> GetAssignActions()
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            actions.Add(new SelectHostingAccountAction(ASSIGN_ACCOUNT_ACTIONS_CATEGORY, "Assigns account to the instance",
                                                       ASSIGN_ACCOUNT_ACTIONS_CATEGORY,
                                                       folder.EntityFolderID,
                                                       InstanceService.Instance.AssignAccountToInstance)
            {
                DisplayType = ActionDisplayType.Primary,
                Order = 0,
                RefreshScope = ActionRefreshScope.OwningFolder
            });


            if (!isStarting && startedServerInstances.Length > 0)
            {
                actions.Add(new YesNoAction("Sync Accounts", "Synchronizing accounts", ASSIGN_ACCOUNT_ACTIONS_CATEGORY,
                                           InstanceService.Instance.SyncAccounts,
                                           "Sync Accounts", "Synchronize accounts?"));
            }

            // Names of every current placement regardless of status; they serve as the preselected
            // values in the assign dialogs below.
            var serverNames = serverInstances.Select(s => s.ServerName).ToArray();

            // Only a value of exactly true selects the clustered branch; anything else falls
            // through to single-server assignment.
            if (instanceData.EnableClustering == true)
            {
                // Checked list: current placements are pre-checked, and the choices are all known
                // servers sorted by name.
                actions.Add(
                    new MakeMultiStringSelectionAction("Assign Servers", "Sets servers to instance", ASSIGN_SERVER_ACTIONS_CATEGORY, ServerInstanceService.Instance.SetInstanceToServers,
                                       MakeMultiSelectionType.CheckedListBox, "Set instance to servers", "Assign servers", "OK",
                                       serverNames,
                                       allServers.Select(s => s.ServerName).OrderBy(s => s).ToArray())
                    {
                        DisplayType = ActionDisplayType.Primary,
                        RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                        Order = 1
                    });
                // Group choice has no preselection, and the group names come from ServerGroupData
                // rather than from the server snapshot.
                actions.Add(new MakeStringSelectionAction("Assign Server Group",
                                                            "Assign instance to server group",
                                                            ASSIGN_SERVER_ACTIONS_CATEGORY,
                                                            ServerInstanceService.AssignInstanceToServerGroup,
                                                            MakeSelectionType.RadioGroup,
                                                            "Assign instance to server group",
                                                            "Assign To Server Group",
                                                            "OK", null,
                                                            ServerGroupData.GetAllGroupNames())
                                                            {
                                                                DisplayType = ActionDisplayType.Primary,
                                                                RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                                                                Order = 2
                                                            });
            }
            else
            {

                // Radio choice over all servers sorted by name. The first current placement is
                // preselected, or nothing when the instance is unassigned.
                actions.Add(new MakeStringSelectionAction(ASSIGN_SERVER_ACTIONS_CATEGORY, "Assign instance to server", ASSIGN_SERVER_ACTIONS_CATEGORY, ServerInstanceService.Instance.SetInstanceToServer,
                    MakeSelectionType.RadioGroup,
                    "Assign instance to server", "Assign To Server", "OK", serverNames.Length > 0 ? serverNames[0] : null,
                    allServers.Select(s => s.ServerName).OrderBy(s => s).ToArray())
                {
                    DisplayType = ActionDisplayType.Primary,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    Order = 1
                });
            }

            // If we are running it anywhere, we can migrate it.
            if (ArrayUtilities.IsNotEmpty(startedServerInstances))
            {
                string[] serversRunningAt = startedServerInstances.Select(s => s.ServerName).ToArray();
                // Move targets exclude servers where the instance is already Started. For example,
                // with servers A, B and C and the instance started on B, the choices are A and C.
                string[] availableServers = allServers.Select(s => s.ServerName).Where(s => serversRunningAt.Contains(s) == false).OrderBy(s => s).ToArray();

                actions.Add(new MakeStringSelectionAction("Move To Server", "Move instance to server", ASSIGN_SERVER_ACTIONS_CATEGORY, delegate (AbstractUserContext u, string id, string serverId)
                {
                    // Ignores the id argument and moves the captured instanceData to the chosen
                    // server.
                    ServerInstanceActionsHelper.Move(u, this.instanceData, serverId);
                }, MakeSelectionType.RadioGroup,
                    "Move instance to server", "Move To Server", "OK", null, availableServers)
                {
                    DisplayType = ActionDisplayType.Secondary,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    Order = 40
                });
            }

            return actions;
        }

        /// <summary>
        /// Clustered instances get one set of control actions per placement; otherwise only the
        /// first placement's set, or none when unassigned.
        /// </summary>
        public IEnumerable<BaseActionType> GetControlActions()
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            var userContext = UserContextHolder.GetCurrent();
            if (instanceData.EnableClustering == true)
            {
                foreach (var instance in serverInstances)
                {
                    actions.AddRange(ServerInstanceActionsHelper.GetControlActions(instance));
                }
            }
            else if (serverInstances.Length > 0)
            {
                actions.AddRange(ServerInstanceActionsHelper.GetControlActions(serverInstances[0]));
            }

            // Stop-everywhere is offered only for clustered instances started on two or more
            // servers; with one started server the per-placement stop already covers it.
            if (instanceData.EnableClustering == true && startedServerInstances.Length > 1)
            {
                actions.Add(new YesNoAction("Stop On All Servers", "Stops an instance everywhere", ServerInstanceActionsHelper.STATUS_ACTIONS_CATEGORY, delegate (AbstractUserContext context, string id)
                {
                    InstanceService.Instance.StopInstanceOnAllServers(context, id);
                }, "Stop on All Servers", "Are you sure you want to stop instance on all servers?")
                {
                    DisplayType = ActionDisplayType.Primary,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    Order = 50
                });
            }

            return actions;
        }

        private IEnumerable<BaseActionType> GetDatabaseActions()
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // Both database actions are withheld while any placement is Starting.
            if (!isStarting)
            {
                // Backup is offered only when the instance database exists. Migrate is offered
                // regardless, as long as nothing is starting.
                if (InstanceDatabaseHelper.DatabaseExists(instanceData))
                {
                    actions.Add(new SimpleAction("Backup Database To File", "Backups instance database to file", DATABASE_ACTIONS_CATEGORY, delegate (AbstractUserContext context, string id)
                    {
                        InstanceService.Instance.BackupInstanceDatabaseToFile(UserContextHolder.GetCurrent(), this.instanceData.EntityId, true);
                    })
                    {
                        DisplayType = ActionDisplayType.Secondary,
                        Order = 0
                    });
                }

                actions.Add(new EditObjectAction(typeof(MigrateOptions), "Migrate From Database", "migrates stuff from standalone database",
                                                 DATABASE_ACTIONS_CATEGORY, "Migrate From Database", new MigrateOptions(), (AbstractUserContext context, object obj) =>
                                                 {
                                                     // Runs against the instanceData captured by this
                                                     // builder, using the options the user filled in.
                                                     InstanceDatabaseMigration.Migrate(instanceData, (MigrateOptions)obj);
                                                 })
                {
                    DisplayType = ActionDisplayType.Secondary,
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    Order = 1,
                    OkActionName = "MIGRATE",
                    CancelActionName = null
                });
            }

            return actions;
        }

        /// <summary>
        /// Same placement rule as GetControlActions: every placement when clustered, otherwise only
        /// the first.
        /// </summary>
        public IEnumerable<BaseActionType> GetOpenActions()
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            var userContext = UserContextHolder.GetCurrent();
            if (instanceData.EnableClustering == true)
            {
                foreach (var instance in serverInstances)
                {
                    actions.AddRange(ServerInstanceActionsHelper.GetOpenActions(instance));
                }
            }
            else if (serverInstances.Length > 0)
            {
                actions.AddRange(ServerInstanceActionsHelper.GetOpenActions(serverInstances[0]));
            }

            return actions;
        }

        /// <summary>
        /// Target of the checkbox delete prompt; dropDatabase is the checkbox answer, which
        /// defaults to false.
        /// </summary>
        private void HandleDeleteWithDatabaseAction(AbstractUserContext userContext, string instanceId, bool dropDatabase)
        {
            if (dropDatabase)
            {
                InstanceService.Instance.DeleteInstanceWithDatabase(userContext, instanceId);
            }
            else
            {
                InstanceService.Instance.DeleteInstance(userContext, instanceId);
            }
        }
    }
}
