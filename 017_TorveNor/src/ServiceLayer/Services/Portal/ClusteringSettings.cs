/*
 * Portal clustering settings, stored in the clustering_settings table through three ORM boolean
 * fields and exposed as editable properties that raise PropertyChanged when set. GetActions offers
 * an edit action and a "Check Peers" action only when the caller passes a permission check.
 * CheckPeers may add a resource sync event for the cluster, then renders each server to be
 * notified as an HTML table row. After a save with clustering turned off, a peer cache change for
 * this entity is added to the cluster helper's list.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [DataContract]
    [ORMEntity("clustering_settings")]
    public class ClusteringSettings : AbstractModuleSettings, IInitializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Stored inverted: DoBaseURLCheck exposes the negation, so a field left at false means the
        /// check is done.
        /// </summary>
        [ORMField]
        private bool skipBaseURLCheck;
        [ORMField]
        private bool turnOnClustering;
        [ORMField]
        private bool useHttps;

        public ClusteringSettings()
        {
            EntityName = "Clustering Settings";
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var account = userContext.GetAccount();
            var systemUserContext = new SystemUserContext();
            // The permission is resolved through a new SystemUserContext rather than the caller's
            // context, but still for the caller's account ID and this entity's folder.
            var folderPermission = FolderService.GetAccountEffectivePermissionInternal(systemUserContext, this.EntityFolderID, account.AccountID);
            // Any one of three conditions grants both actions: the 64 bit set in the folder
            // permission, a PortalAdministratorModuleRight on the account, or administrator
            // status.
            if (((int)folderPermission & 64) == 64 ||
                account.GetUserRights<PortalAdministratorModuleRight>() != null ||
                account.IsAdministrator())
            {
                return new BaseActionType[]
                {
                    new EditEntityAction(typeof(ClusteringSettings), "Edit", "Edits the Portal Clustering Settings object")
                                    {
                                        MinEditorHeight = 550,
                                        MinEditorWidth = 500,
                                        IsDefaultGridAction = true
                                    },
                    new DisplayHtmlTextAction("Check Peers", "Manage",
                        new InvokeServiceMethodWithAnyReturn(CheckPeers))
                };
            }

            // Callers without access get an empty array, not null.
            return new BaseActionType[0];
        }

        [PropertyClassification(new[] { "Clustering Settings" }, "Do Base URL Check", 0)]
        public bool DoBaseURLCheck
        {
            // With skipBaseURLCheck false this returns true; setting true stores false.
            get => !skipBaseURLCheck;
            set
            {
                skipBaseURLCheck = !value;
                OnPropertyChanged(nameof(DoBaseURLCheck));
            }
        }

        [PropertyClassification(new[] { "Clustering Settings" }, "Turn On Clustering", 0)]
        public bool TurnOnClustering
        {
            get => turnOnClustering;
            set
            {
                turnOnClustering = value;
                OnPropertyChanged(nameof(TurnOnClustering));
            }
        }

        /// <summary>
        /// Uses order 2 in the classification, while the other two properties use 0.
        /// </summary>
        [PropertyClassification(new[] { "Clustering Settings" }, "Use Https", 2)]
        public bool UseHttps
        {
            get => useHttps;
            set
            {
                useHttps = value;
                OnPropertyChanged(nameof(UseHttps));
            }
        }

        [PropertyHidden]
        public bool ServerPing { get; private set; }

        public void Initialize()
        {
            // Calls the settings accessor for this type and discards its result.
            ModuleSettingsAccessor<ClusteringSettings>.GetSettings();
        }


        private string CheckPeers(AbstractUserContext userContext, string entityId)
        {
            // The sync event is added only when instance settings exist and the status is Started;
            // otherwise the table is still built from the current server data.
            if (Settings.InstanceSettings != null && Settings.InstanceSettings.Status == InstanceStatus.Started)
            {
                // All four sync flags are false, and false is also passed as the second argument.
                NotifyClusterHelper.AddServerEventToList(
                            new SyncResourcesServerEvent
                            {
                                SyncLocalModule = false,
                                SyncCodeBucketAssembly = false,
                                SyncLessStyles = false,
                                SyncOtherModules = false
                            }, false);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(
                @"<table><tr>
                            <th style='width:50%;border:solid black 1px;'>Server</th>
                            <th style='width:15%;border:solid black 1px;'>Is Alive</th>
                            <th style='width:15%;border:solid black 1px;'>Offline</th>
                            <th style='width:15%;border:solid black 1px;'>Notification Failure</th>
                        </tr>");

            // One row per server returned by the helper; with no servers the table holds only its
            // header row.
            foreach (PlatformServer server in NotifyClusterHelper.GetServersToBeNotified())
            {
                // The proxy is only read for its Failed() flag, shown in the last column.
                NotifyClusterHelper.ServerProxy proxy = NotifyClusterHelper.GetPeerCacheServiceProxy(server);
                // The flags are rendered with bool.ToString, so the cells read True or False.
                sb.Append(
                    @"<tr><td style='width:50%;border:solid darkgray 1px;text-align:left;'>" + server.EntityName + "(" + server.IpAddress + ")</td>"
                    + @"<td style='width:15%;border:solid darkgray 1px;text-align:center;'>" + server.IsAlive.ToString() + "</td>"
                    + @"<td style='width:15%;border:solid darkgray 1px;text-align:center;'>" + server.Offline.ToString() + "</td>"
                    + @"<td style='width:15%;border:solid darkgray 1px;text-align:center;'>" + proxy.Failed().ToString() + "</td>"
                    + "</tr>");
            }

            sb.Append("</table>");

            // The legend below the table explains what each flag column means.
            sb.Append(@"<br/><p><strong>Is Alive</strong> indicates that the server has checked in within the last 7 minutes.<br/>
                                <strong>Offline</strong> indicates whether the server has been taken offline through its Settings.xml file.<br/>
                                <strong>Notification Failure</strong> indicates whether notifications sent from this server to that server have failed, possibly due to the server being unreachable.</p>");

            return sb.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising safe when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override void AfterSave()
        {
            // Base save handling runs before the clustering check.
            base.AfterSave();

            // Only a save with clustering off adds a change; with clustering on nothing is added
            // here.
            if (this.TurnOnClustering == false)
            {
                // The entry carries this entity's Id, full type name and folder ID, with
                // AssumeRemove false; false and true are passed as the remaining arguments.
                NotifyClusterHelper.AddChangeToList(new PeerCacheData { CacheId = this.Id, AssumeRemove = false, TypeName = this.GetType().FullName, FolderId = this.EntityFolderID }, false, true);
            }
        }
    }
}
